/*
 * Tests the JP test job server by writing serialized job packages into the TestDatas folder from
 * the base class and reading back what the server hands out and writes. Most tests build the
 * server through a StructureMap container after the inputs exist, so it loads them at
 * construction. They check the hand-out order, where result files go and that duplicate inputs
 * fail. The last test runs the built executable in a child process over a copied folder and checks
 * its exit code and outputs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using JobServiceAccessor;
using Pritatro.Common.CruncherModel;
using Pritatro.Common.RMServer;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;
using Pritatro.Executor.CommonUtility;
using StructureMap;
using Xunit;

namespace TestJobServer.Tests
{
    // No test here lets the server run out of jobs: it would end the test process.
    public class TestJPJobServerTests : TestDatasFolder
    {
        /// <summary>
        /// Builds a FullConfig job whose only distinguishing data is the radio serial number; the
        /// tests use that serial to match a job with its input and output files.
        /// </summary>
        private static JPJobData Job(string serialNumber)
        {
            return new JPJobData { JobType = JobType.FullConfig, JPData = new JPData { Radio = new Radio { SerialNumber = serialNumber } } };
        }

        /// <summary>
        /// The ".JpTestDataPackage" extension must match the pattern the first test lists with
        /// GetFiles.
        /// </summary>
        private static void WriteInput(string dir, string name, JPJobData job)
        {
            SerializationHelper.DataContract_SerializeToFile(new JpTestDataPackage { Input = job }, Path.Combine(dir, name + ".JpTestDataPackage"));
        }

        private static IJPServerAccessor Server()
        {
            // Each call builds a new container and accessor, which reads the folder as it is then,
            // so inputs must be written before calling this.
            return new Container(new TestJPServerAccessorRegistry()).GetInstance<IJPServerAccessor>();
        }

        [Fact]
        public void GetJPJob_HandsOutJobsInFileOrder_ThenAnEmptyJob()
        {
            WriteInput(Dir, "SN1", Job("SN1"));
            WriteInput(Dir, "SN2", Job("SN2"));
            // The expected order comes from the directory listing rather than a fixed "SN1",
            // "SN2", so the test holds for whatever order the file system returns.
            var fileOrder = new DirectoryInfo(Dir).GetFiles("*.JpTestDataPackage").Select(f => Path.GetFileNameWithoutExtension(f.Name));
            var server = Server();

            var handedOut = new[] { server.GetJPJob(), server.GetJPJob() }.Select(j => j.JPData.Radio.SerialNumber);

            Assert.Equal(fileOrder, handedOut);
            // With both jobs handed out, a third call returns a job with null JPData instead of
            // throwing.
            Assert.Null(server.GetJPJob().JPData);
        }

        [Fact]
        public void FinishJPJob_WritesTheResultBesideItsInput()
        {
            WriteInput(Dir, "SN1", Job("SN1"));
            WriteInput(Dir, "SN2", Job("SN2"));
            var server = Server();
            var job = server.GetJPJob();
            server.GetJPJob();

            job.JobStatus = JobStatus.finished;
            server.FinishJPJob(job);

            var serial = job.JPData.Radio.SerialNumber;
            // The result is named after the serial plus ".output", and matches its input file only
            // because the inputs here are named after their serials.
            var output = SerializationHelper.DataContract_DeSerialize<JpTestDataPackage>(Path.Combine(Dir, serial + ".JpTestDataPackage.output"));
            Assert.Equal(serial, output.Output.JPData.Radio.SerialNumber);
            Assert.Equal(JobStatus.finished, output.Output.JobStatus);
            Assert.Null(output.Input);
        }

        [Fact]
        public void SameJobTypeAndSerialTwice_MakesLoadingThrow()
        {
            // The static instance loads the folder too: let it do so while the folder is empty.
            RuntimeHelpers.RunClassConstructor(typeof(TestJPJobServer).TypeHandle);
            // Different file names but the same job type and serial.
            WriteInput(Dir, "first", Job("SN1"));
            WriteInput(Dir, "second", Job("SN1"));

            Assert.Throws<ArgumentException>(() => new TestJPJobServer());
        }

        [Fact]
        public void WholeRun_ServesBothInputs_AndEndsTheProcessWithCodeZero()
        {
            // A fresh temp folder keeps this run apart from the folder the base class made; the
            // finally block removes all of it.
            var run = Path.Combine(Path.GetTempPath(), "TestJobExecutor-" + Guid.NewGuid());
            var data = Path.Combine(run, Utility.TEST_FOLDER_NAME);
            Directory.CreateDirectory(data);
            try
            {
                // The Release net48 build of the example server must already exist under the first
                // ancestor folder holding "examples".
                var bin = Path.Combine(FindUp("examples"), "TestJobServer", "bin", "Release", "net48");
                foreach (var file in Directory.GetFiles(bin))
                {
                    File.Copy(file, Path.Combine(run, Path.GetFileName(file)));
                }
                WriteInput(data, "SN1", Job("SN1"));
                WriteInput(data, "SN2", Job("SN2"));

                var start = new ProcessStartInfo("mono", "TestJobExecutor.exe JP") { WorkingDirectory = run, UseShellExecute = false, RedirectStandardOutput = true };
                using (var process = Process.Start(start))
                {
                    // Draining stdout before WaitForExit keeps the child from blocking on a full
                    // pipe; the wait is capped at 60 seconds.
                    process.StandardOutput.ReadToEnd();
                    Assert.True(process.WaitForExit(60000));
                    Assert.Equal(0, process.ExitCode);
                }
                foreach (var serial in new[] { "SN1", "SN2" })
                {
                    var output = SerializationHelper.DataContract_DeSerialize<JpTestDataPackage>(Path.Combine(data, serial + ".JpTestDataPackage.output"));
                    Assert.Equal(JobStatus.finished, output.Output.JobStatus);
                }
            }
            finally
            {
                Directory.Delete(run, true);
            }
        }

        private static string FindUp(string name)
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(TestJPJobServerTests).Assembly.Location));
            // If no ancestor holds the folder, dir becomes null at the root and the loop throws
            // NullReferenceException.
            while (!Directory.Exists(Path.Combine(dir.FullName, name)))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, name);
        }
    }
}
