/*
 * Drives TestDPServer through the IDPServerAccessor and IExecutorJobService that StructureMap
 * resolves from TestDPServerAccessorRegistry. The server loads job packages from the test data
 * folder when it is built, so the constructor writes three packages, SN1 to SN3, before resolving.
 * Tests then lock, start, finish or fail jobs and read back files that the server writes into Dir:
 * a job's output package, and small files such as "0.2" that each hold one serialized int. When an
 * OffP subfolder exists, tests prepare result files there and the server is expected to answer
 * from them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using JobServiceAccessor;
using Pritatro.Common.CommonConfigFiles;
using Pritatro.Common.CustomException;
using Pritatro.Common.RMServer;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;
using Pritatro.Executor.CommonUtility;
using StructureMap;
using Xunit;

namespace TestJobServer.Tests
{
    // Three jobs are loaded and at most two are ended, unless a second round is asked for: at none
    // left in the last round the server ends the process.
    public class TestDPServerTests : TestDatasFolder
    {
        private readonly IDPServerAccessor dp;
        private readonly IExecutorJobService service;

        public TestDPServerTests()
        {
            for (int i = 1; i <= 3; i++)
            {
                // The packages must exist before the container builds the server; building reads
                // the folder, as PackageNotIntact_StopsLoading shows.
                SerializationHelper.DataContract_SerializeToFile(Package(i), Path.Combine(Dir, "SN" + i + ".DpTestDataPackage"));
            }
            var container = new Container(new TestDPServerAccessorRegistry());
            dp = container.GetInstance<IDPServerAccessor>();
            service = container.GetInstance<IExecutorJobService>();
        }

        /// <summary>
        /// A Guid built from the int with every other part zero gives each job a distinct,
        /// repeatable id, so tests can refer to job i without storing ids.
        /// </summary>
        private static Guid JobUuid(int i)
        {
            return new Guid(i, 0, 0, new byte[8]);
        }

        /// <summary>
        /// Summary, status result, PBA bytes {9, i} and update data share one JobUuid. PbaUuid uses
        /// the same int with 1 as its second part, so job 2's PBA is asked for as new Guid(2, 1, 0,
        /// ...).
        /// </summary>
        private static DpTestDataPackage Package(int i)
        {
            return new DpTestDataPackage
            {
                JobSummary = new JobSummary { JobUuid = JobUuid(i), SerialNumber = "SN" + i, PbaUuid = new Guid(i, 1, 0, new byte[8]), ConnectionMethod = (int)ConnectionMethod.WIRED },
                JobStatusUpdateResult = new JobStatusUpdateResult(),
                XPbaData = new byte[] { 9, (byte)i },
                UpdateDPJobData = new UpdateDPJobData { JobUuid = JobUuid(i) }
            };
        }

        private T Read<T>(string name)
        {
            return SerializationHelper.DataContract_DeSerialize<T>(Path.Combine(Dir, name));
        }

        [Fact]
        public void QueryJobForDevice_AndListPendingDPJobs_GiveTheLoadedJobs()
        {
            // A known serial gets its summary. An unknown one still gets an entry, with its ID and
            // a null JobSummary, in request order.
            var found = dp.QueryJobForDevice(default(DeviceIDType), new List<string> { "SN2", "SN9" });

            Assert.Equal(JobUuid(2), found[0].JobSummary.JobUuid);
            Assert.Equal("SN9", found[1].ID);
            Assert.Null(found[1].JobSummary);
            Assert.Equal(new[] { "SN1", "SN2", "SN3" }, dp.ListPendingDPJobs((int)ConnectionMethod.WIRED).Select(j => j.SerialNumber).OrderBy(s => s));
            // Pending jobs are handed out once, so a second call for the same connection method is
            // expected to return nothing.
            Assert.Empty(dp.ListPendingDPJobs((int)ConnectionMethod.WIRED));
        }

        [Fact]
        public void OneJobRun_WritesItsOutputAndTheRoundFile()
        {
            var job = new ExecutorJobBase { JobUuid = JobUuid(2) };

            Assert.True(dp.LockJob(job));
            Assert.NotNull(dp.StartExecutingJob(job));
            Assert.Equal(new byte[] { 9, 2 }, dp.DownloadLastPBA(new Guid(2, 1, 0, new byte[8]).ToString(), default(TaskOpType)));
            // An unknown PBA uuid is expected to give an empty array rather than null or an
            // exception.
            Assert.Empty(dp.DownloadLastPBA(Guid.NewGuid().ToString(), default(TaskOpType)));
            dp.FinishJob(new UpdateDPJobData { JobUuid = JobUuid(2) });

            Assert.Equal(JobUuid(2), Read<DpTestDataPackage>(JobUuid(2) + ".DpTestDataPackage.output").UpdateDPJobData.JobUuid);
            // After job 2 finishes, "0.2" is expected to hold the value 2.
            Assert.Equal(2, Read<int>("0.2"));
        }

        [Fact]
        public void JobFailed_WritesTheFailedRoundFile()
        {
            service.JobFailed(JobUuid(1), CommonErrorCode.WRITECODEPLUG_FAILED);
            dp.FinishJob(new UpdateDPJobData { JobUuid = JobUuid(2) });

            Assert.Equal(2, Read<int>("0.2.failed"));
            // Failing job 1 and then finishing job 2 is expected to leave "0.1" holding 1 and
            // "0.2.failed" holding 2.
            Assert.Equal(1, Read<int>("0.1"));
        }

        [Fact]
        public void LastJobFailed_EndsTheRoundAsAFinishedOneDoes()
        {
            ((TestDPServer)dp).SetNeedRunTimes(2);
            // The cast reaches SetNeedRunTimes, which the interface lacks. With a second round
            // asked for, failing all three jobs ends the first round.
            for (int i = 1; i <= 3; i++)
            {
                service.JobFailed(JobUuid(i), CommonErrorCode.WRITECODEPLUG_FAILED);
            }
            // The next round is loaded 15 s after the last job of this one.
            for (int wait = 0; wait < 300 && !File.Exists(Path.Combine(Dir, "PushEvent.eventObj")); wait++)
            {
                Thread.Sleep(100);
            }
            // Finishing job 1 in the second round is expected to write "1.2" holding 2.
            dp.FinishJob(new UpdateDPJobData { JobUuid = JobUuid(1) });

            Assert.Equal(2, Read<int>("1.2"));
        }

        [Fact]
        public void PackageNotIntact_StopsLoading()
        {
            var package = Package(4);
            package.UpdateDPJobData.JobUuid = JobUuid(5);
            SerializationHelper.DataContract_SerializeToFile(package, Path.Combine(Dir, "SN4.DpTestDataPackage"));

            Assert.Throws<ArgumentException>(() => new TestDPServer(new AppConfiguration()));
        }

        [Fact]
        public void OffPMode_ReadsItsResultFiles()
        {
            var offP = Directory.CreateDirectory(Path.Combine(Dir, "OffP")).FullName;
            var job = new ExecutorJobBase { JobUuid = Guid.NewGuid() };
            SerializationHelper.DataContract_SerializeToFile(new JobSummary { JobUuid = job.JobUuid }, Path.Combine(offP, job.JobUuid + ".PendingDP.JobSummary"));
            SerializationHelper.DataContract_SerializeToFile(new JobStatusUpdateResult(), Path.Combine(offP, "start.Executing.JobStatusUpdateResult"));
            File.WriteAllBytes(Path.Combine(offP, "radio.LastPBA"), new byte[] { 7, 7 });

            Assert.NotNull(dp.StartExecutingJob(job));
            // Starting the job is expected to move its summary from .PendingDP to .Executing. The
            // first rollback returns null because no RollbackJob result file exists yet, but it
            // still moves the summary back to .PendingDP.
            Assert.True(File.Exists(Path.Combine(offP, job.JobUuid + ".Executing.JobSummary")));
            Assert.Null(dp.RollbackJob(job));
            Assert.True(File.Exists(Path.Combine(offP, job.JobUuid + ".PendingDP.JobSummary")));
            SerializationHelper.DataContract_SerializeToFile(new JobStatusUpdateResult(), Path.Combine(offP, "back.RollbackJob.JobStatusUpdateResult"));
            // Once a RollbackJob result file is present, the rollback is expected to return a
            // result, and the PBA bytes then come from radio.LastPBA.
            Assert.NotNull(dp.RollbackJob(job));
            Assert.Equal(new byte[] { 7, 7 }, dp.DownloadLastPBA(job.JobUuid.ToString(), default(TaskOpType)));
        }

        [Fact]
        public void OffPMode_GetJobSummaryForDP_ReadsItsFileInTheOffPFolder()
        {
            var offP = Directory.CreateDirectory(Path.Combine(Dir, "OffP")).FullName;
            var uuid = Guid.NewGuid();
            // The file name joins the uuid with "_GetJobSummaryForDP", and the server is expected
            // to find the summary by that name in OffP.
            SerializationHelper.DataContract_SerializeToFile(new JobSummary { JobUuid = uuid }, Path.Combine(offP, uuid + "_GetJobSummaryForDP.JobSummary"));

            Assert.Equal(uuid, dp.GetJobSummaryForDP(uuid).JobUuid);
        }
    }
}
