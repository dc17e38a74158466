/*
 * Runs a test job executor: it picks the JP or DP registry from its single argument, connects
 * through the container's IExecutorJobService, then polls the matching server accessor for work in
 * an endless loop. JP jobs are fetched one at a time and handed back marked finished. DP jobs are
 * listed, then each is locked, started, has its last PBA downloaded, and is finished and unlocked,
 * in that order. Both loops sleep one second, either when there is nothing to do or after each
 * pass.
 */
using System;
using System.Threading;
using JobServiceAccessor;
using Pritatro.Common.CruncherModel;
using Pritatro.Common.RMServer;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;
using StructureMap;

namespace TestJobExecutor
{
    /// <summary>
    /// The executor's part: builds its container from the JP or DP test registry, connects and
    /// runs every job the server hands out until the server ends the process.
    /// Usage: TestJobExecutor.exe JP|DP
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 || (args[0] != "JP" && args[0] != "DP"))
            {
                Console.WriteLine("usage: TestJobExecutor.exe JP|DP");
                return 2;
            }

            Registry registry = args[0] == "JP" ? (Registry)new TestJPServerAccessorRegistry() : new TestDPServerAccessorRegistry();
            var container = new Container(registry);
            var jobService = container.GetInstance<IExecutorJobService>();
            Console.WriteLine("connected: " + jobService.Connect());

            if (args[0] == "JP")
            {
                RunJP(container.GetInstance<IJPServerAccessor>());
            }
            else
            {
                RunDP(container.GetInstance<IDPServerAccessor>());
            }
            return 1;
        }

        private static void RunJP(IJPServerAccessor server)
        {
            while (true)
            {
                JPJobData job = server.GetJPJob();
                // A job with no JPData means the server had nothing to hand out, so the loop waits
                // a second and asks again without reporting anything.
                if (job.JPData == null)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                Console.WriteLine("JP job " + job.JobType + " for " + job.JPData.Radio.SerialNumber);
                job.JobStatus = JobStatus.finished;
                server.FinishJPJob(job);
            }
        }

        private static void RunDP(IDPServerAccessor server)
        {
            while (true)
            {
                foreach (JobSummary job in server.ListPendingDPJobs((int)ConnectionMethod.WIRED))
                {
                    var jobInfo = new ExecutorJobBase { JobUuid = job.JobUuid };
                    // A job whose lock fails is skipped; only locked jobs are started, finished
                    // and unlocked.
                    if (!server.LockJob(jobInfo))
                    {
                        continue;
                    }
                    server.StartExecutingJob(jobInfo);
                    // default(TaskOpType) passes the enum's zero value as the operation type.
                    byte[] pba = server.DownloadLastPBA(job.PbaUuid.ToString(), default(TaskOpType));
                    Console.WriteLine("DP job " + job.JobUuid + " for " + job.SerialNumber + ", PBA of " + pba.Length + " bytes");
                    server.FinishJob(new UpdateDPJobData { JobUuid = job.JobUuid });
                    // The unlock comes after FinishJob, so the lock is held for the whole run of
                    // the job.
                    server.UnlockJob(jobInfo);
                }
                Thread.Sleep(1000);
            }
        }
    }
}
