/*
 * Checks JobStateHandler's static rules for job and cruncher statuses. These cover the first pair
 * of statuses chosen from the job type and start time, whether a move from one pair to another is
 * allowed, and which statuses count as active. Two helpers are also checked, one on radios and one
 * on job types. The theories give one case per InlineData row.
 */
using System;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;
using Pritatro.CommonCPS.Server.ServiceModel;
using Xunit;

namespace Pritatro.CommonCPS.Server.ServiceModel.Tests
{
    public class JobStateHandlerTests
    {
        /// <summary>
        /// A start time one hour ahead or behind picks the row: future ConfigOnly gives pending and
        /// crunch_pending, past FullConfig goes straight to release_ready and crunch_ready, future
        /// FileOnly gives pending and transfer_ready, and past SupplementaryData starts at
        /// transfer_ready for both.
        /// </summary>
        [Theory]
        [InlineData(JobType.ConfigOnly, 1, JobStatus.pending, CruncherStatus.crunch_pending)]
        [InlineData(JobType.FullConfig, -1, JobStatus.release_ready, CruncherStatus.crunch_ready)]
        [InlineData(JobType.FileOnly, 1, JobStatus.pending, CruncherStatus.transfer_ready)]
        [InlineData(JobType.SupplementaryData, -1, JobStatus.transfer_ready, CruncherStatus.transfer_ready)]
        public void Init_GivesFirstStatusByTypeAndStartTime(JobType type, int startInHours, JobStatus job, CruncherStatus cruncher)
        {
            JobStatus jobStatus;
            CruncherStatus cruncherStatus;
            // The one-hour offsets keep each row clearly on one side of the current time even if
            // the call runs late.
            JobStateHandler.Init(type, DateTime.UtcNow.AddHours(startInHours), out jobStatus, out cruncherStatus);

            Assert.Equal(job, jobStatus);
            Assert.Equal(cruncher, cruncherStatus);
        }

        [Fact]
        public void Init_UnknownJobType_Throws()
        {
            JobStatus jobStatus;
            CruncherStatus cruncherStatus;
            // An undefined JobType made by casting 99 is expected to throw
            // NotImplementedException.
            Assert.Throws<NotImplementedException>(() => JobStateHandler.Init((JobType)99, DateTime.UtcNow, out jobStatus, out cruncherStatus));
        }

        /// <summary>
        /// Each row gives the current job and cruncher status, the requested pair, and whether the
        /// move is allowed. Rows two and three differ only in the requested cruncher status, so the
        /// result turns on that value alone.
        /// </summary>
        [Theory]
        // entry 0
        [InlineData(JobStatus.pending, CruncherStatus.transfer_ready, JobStatus.pending, CruncherStatus.transferring, true)]
        // entry 114: any cruncher status may be canceled from pending
        [InlineData(JobStatus.pending, CruncherStatus.crunching, JobStatus.canceled, CruncherStatus.crunch_ready, true)]
        // the new pair has no wildcard
        [InlineData(JobStatus.pending, CruncherStatus.crunching, JobStatus.canceled, CruncherStatus.crunch_pending, false)]
        // entry 1 needs transferring as the old cruncher status
        [InlineData(JobStatus.pending, CruncherStatus.transfer_ready, JobStatus.pending, CruncherStatus.transfer_ready, false)]
        // no entry leaves finished
        [InlineData(JobStatus.finished, CruncherStatus.crunch_ready, JobStatus.queued, CruncherStatus.crunch_ready, false)]
        public void IsStatusAllowed_FollowsStatesMap(JobStatus myJob, CruncherStatus myCruncher, JobStatus job, CruncherStatus cruncher, bool allowed)
        {
            Assert.Equal(allowed, JobStateHandler.IsStatusAllowed(myJob, myCruncher, job, cruncher));
        }

        [Fact]
        public void IsJobActive_FalseOnlyForEndedOrRequeuedJobs()
        {
            // queued_retry counts as inactive along with finished, canceled and removed, while
            // transfer_fail still counts as active.
            Assert.False(JobStateHandler.IsJobActive(JobStatus.finished));
            Assert.False(JobStateHandler.IsJobActive(JobStatus.canceled));
            Assert.False(JobStateHandler.IsJobActive(JobStatus.removed));
            Assert.False(JobStateHandler.IsJobActive(JobStatus.queued_retry));
            Assert.True(JobStateHandler.IsJobActive(JobStatus.transfer_fail));
        }

        [Fact]
        public void RadioHasAddedJob_LooksAtTheLastJob()
        {
            // A radio with no LastJob is expected to give false rather than throw; a queued last
            // job counts as added and a finished one does not.
            Assert.False(JobStateHandler.RadioHasAddedJob(new Radio()));
            Assert.True(JobStateHandler.RadioHasAddedJob(new Radio { LastJob = new Job { JobStatus = JobStatus.queued } }));
            Assert.False(JobStateHandler.RadioHasAddedJob(new Radio { LastJob = new Job { JobStatus = JobStatus.finished } }));
        }

        [Fact]
        public void IsDPProcessAtFirst_ConfigTypesOnly()
        {
            Assert.True(JobStateHandler.IsDPProcessAtFirst(JobType.ConfigOnly));
            Assert.False(JobStateHandler.IsDPProcessAtFirst(JobType.SupplementaryData));
        }
    }
}
