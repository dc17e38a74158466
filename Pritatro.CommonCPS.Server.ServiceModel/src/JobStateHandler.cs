/*
 * Sets up the first job-and-cruncher status pair for a new job, and checks every later change to
 * that pair against a fixed list of allowed moves. Init picks the starting pair from the job type
 * and the start time, using IsDPProcessAtFirst to send each type down a crunch-first or
 * transfer-first path. IsStatusAllowed then scans StatesMap for an entry whose old values fit the
 * current pair and whose new values equal the requested pair; a null old value matches anything.
 * Job status and cruncher status are always judged together, never one alone. IsJobActive and
 * RadioHasAddedJob say whether a job, or a radio's last job, is still in progress. The class keeps
 * no state beyond the private static table, so its methods can be called in any order.
 */
using System;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;

namespace Pritatro.CommonCPS.Server.ServiceModel
{
    /// <summary>
    /// Every member is static and the class holds only the transition table, so callers use it
    /// without creating an instance. Init gives a job its first status pair, and IsStatusAllowed
    /// accepts or rejects each move from one pair to another.
    /// </summary>
    public class JobStateHandler
    {
        /// <summary>
        /// Chooses the first job status and cruncher status for a new job and returns them through
        /// the two out parameters. The branch comes from IsDPProcessAtFirst, so a job type it does
        /// not list throws NotImplementedException before either out value is set. The start time
        /// is compared with DateTime.UtcNow. DateTime comparison looks only at ticks and ignores
        /// Kind, so startTime must be given in UTC for the future-or-now test to mean what it says.
        /// </summary>
        public static void Init(JobType jobType, DateTime startTime, out JobStatus jobStatus, out CruncherStatus cruncherStatus)
        {
            // ConfigOnly and FullConfig take this branch and begin at the crunch stage. FileOnly
            // and SupplementaryData take the else branch and begin at the transfer stage. Each
            // starting pair has matching entries in StatesMap. For example, pending with
            // crunch_ready may move to release_ready, and release_ready with crunch_ready may move
            // to queued.
            if (IsDPProcessAtFirst(jobType))
            {
                // A start time strictly later than now holds the job in pending; a start time
                // equal to or earlier than now makes it release_ready at once. Example: a
                // FullConfig job with a start time one hour ahead gets pending with crunch_ready.
                // The same job with a start time one minute ago gets release_ready with
                // crunch_ready.
                jobStatus = startTime > DateTime.UtcNow ? JobStatus.pending : JobStatus.release_ready;
                // Only ConfigOnly gets crunch_pending. From there the table lets it go from
                // pending to release_ready while keeping crunch_pending. It can then reach queued
                // only with the cruncher switched to crunch_ready, or go to finished while keeping
                // crunch_pending.
                if (jobType == JobType.ConfigOnly)
                {
                    // No entry moves a pending or release_ready job with crunch_pending into
                    // crunching directly; it has to pass through queued with crunch_ready first.
                    cruncherStatus = CruncherStatus.crunch_pending;
                }
                else
                {
                    // FullConfig lands here with crunch_ready, so it can later be queued from
                    // release_ready without any cruncher change.
                    cruncherStatus = CruncherStatus.crunch_ready;
                }
            }
            else
            {
                // File-based jobs wait on a transfer first. They start as pending if the start
                // time is still ahead, otherwise as transfer_ready. The same strict greater-than
                // test applies, so a start time exactly equal to now yields transfer_ready.
                jobStatus = startTime > DateTime.UtcNow ? JobStatus.pending : JobStatus.transfer_ready;
                // The cruncher starts at transfer_ready in both cases. Trace through the table for
                // a FileOnly job that is due now: transfer_ready/transfer_ready, then
                // transfer_ready/transferring, then release_ready/crunch_ready, then
                // queued/crunch_ready, then queued/crunching. Each step is matched by its own
                // entry.
                cruncherStatus = CruncherStatus.transfer_ready;
            }
        }

        /// <summary>
        /// Whitelist of moves between status pairs. Each entry gives the pair a job must be in and
        /// a pair it may move to, and IsStatusAllowed returns true only when some entry fits both.
        /// A null old value matches any current value; in these entries only the cruncher side is
        /// ever null, on moves to canceled, finished and removed. Entry order never changes the
        /// answer, because the scan accepts any match, and an entry listed twice adds nothing.
        /// Adding an entry here is enough for IsStatusAllowed to accept the new move.
        /// </summary>
        private static readonly Status[] StatesMap = new Status[]
        {
            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = CruncherStatus.transfer_ready,
                    NewJobStatus = JobStatus.pending, NewCruncherStatus = CruncherStatus.transferring},                          // 0
            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = CruncherStatus.transferring,
                    NewJobStatus = JobStatus.pending, NewCruncherStatus = CruncherStatus.transfer_ready},                        // 1
            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = CruncherStatus.transfer_ready,
                    NewJobStatus = JobStatus.transfer_ready, NewCruncherStatus = CruncherStatus.transfer_ready},                 // 2
            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = CruncherStatus.transfer_ready,
                    NewJobStatus = JobStatus.transfer_ready, NewCruncherStatus = CruncherStatus.transferring},                   // 3
            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = CruncherStatus.transferring,
                    NewJobStatus = JobStatus.pending, NewCruncherStatus = CruncherStatus.crunch_ready},                          // 4
            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = CruncherStatus.transferring,
                    NewJobStatus = JobStatus.transfer_ready, NewCruncherStatus = CruncherStatus.transferring},                   // 5
            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = CruncherStatus.transferring,
                    NewJobStatus = JobStatus.release_ready, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 6
            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 7
            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued, NewCruncherStatus = CruncherStatus.crunch_ready},                           // 8
            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = CruncherStatus.crunch_pending,
                    NewJobStatus = JobStatus.release_ready, NewCruncherStatus = CruncherStatus.crunch_pending},                  // 9
            new Status { OldJobStatus = JobStatus.transfer_ready, OldCruncherStatus = CruncherStatus.transfer_ready,
                    NewJobStatus = JobStatus.transfer_ready, NewCruncherStatus = CruncherStatus.transferring},                   // 10
            new Status { OldJobStatus = JobStatus.transfer_ready, OldCruncherStatus = CruncherStatus.transferring,
                    NewJobStatus = JobStatus.transfer_ready, NewCruncherStatus = CruncherStatus.transfer_ready},                 // 11
            new Status { OldJobStatus = JobStatus.transfer_ready, OldCruncherStatus = CruncherStatus.transferring,
                    NewJobStatus = JobStatus.release_ready, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 12
            new Status { OldJobStatus = JobStatus.release_ready, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued, NewCruncherStatus = CruncherStatus.crunch_ready},                           // 13
            new Status { OldJobStatus = JobStatus.release_ready, OldCruncherStatus = CruncherStatus.crunch_pending,
                    NewJobStatus = JobStatus.queued, NewCruncherStatus = CruncherStatus.crunch_ready},                           // 14
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued, NewCruncherStatus = CruncherStatus.crunching},                              // 15
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 16
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_fail, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 17
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_pending, NewCruncherStatus = CruncherStatus.crunch_ready},                 // 18
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.waiting_for_file, NewCruncherStatus = CruncherStatus.crunch_ready},                 // 19
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.id_mapping, NewCruncherStatus = CruncherStatus.crunch_ready},                       // 20
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.filtering, NewCruncherStatus = CruncherStatus.crunch_ready},                        // 21
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.precrunching, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 22
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.processing, NewCruncherStatus = CruncherStatus.crunch_ready},                       // 23
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.analyzing, NewCruncherStatus = CruncherStatus.crunch_ready},                        // 24
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.tca, NewCruncherStatus = CruncherStatus.crunch_ready},                              // 25
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_pending, NewCruncherStatus = CruncherStatus.crunch_ready},                  // 26
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready_wait_analyze, NewCruncherStatus = CruncherStatus.crunch_ready},       // 27
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.waiting_for_file, NewCruncherStatus = CruncherStatus.crunch_ready},                 // 28
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.id_mapping, NewCruncherStatus = CruncherStatus.crunch_ready},                       // 29
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.id_mapping, NewCruncherStatus = CruncherStatus.crunch_ready},                       // 30
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.filtering, NewCruncherStatus = CruncherStatus.crunch_ready},                        // 31
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.precrunching, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 32
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.processing, NewCruncherStatus = CruncherStatus.crunch_ready},                       // 33
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.analyzing, NewCruncherStatus = CruncherStatus.crunch_ready},                        // 34
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.tca, NewCruncherStatus = CruncherStatus.crunch_ready},                              // 35
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_pending, NewCruncherStatus = CruncherStatus.crunch_ready},                  // 36
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready_wait_analyze, NewCruncherStatus = CruncherStatus.crunch_ready},       // 37
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.id_mapping, NewCruncherStatus = CruncherStatus.crunch_ready},                       // 38
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.id_mapping, NewCruncherStatus = CruncherStatus.crunch_ready},                       // 39
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.filtering, NewCruncherStatus = CruncherStatus.crunch_ready},                        // 40
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.precrunching, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 41
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.processing, NewCruncherStatus = CruncherStatus.crunch_ready},                       // 42
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.analyzing, NewCruncherStatus = CruncherStatus.crunch_ready},                        // 43
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.tca, NewCruncherStatus = CruncherStatus.crunch_ready},                              // 44
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_pending, NewCruncherStatus = CruncherStatus.crunch_ready},                  // 45
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready_wait_analyze, NewCruncherStatus = CruncherStatus.crunch_ready},       // 46
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.filtering, NewCruncherStatus = CruncherStatus.crunch_ready},                        // 47
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.precrunching, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 48
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.processing, NewCruncherStatus = CruncherStatus.crunch_ready},                       // 49
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.analyzing, NewCruncherStatus = CruncherStatus.crunch_ready},                        // 50
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.tca, NewCruncherStatus = CruncherStatus.crunch_ready},                              // 51
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_pending, NewCruncherStatus = CruncherStatus.crunch_ready},                  // 52
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready_wait_analyze, NewCruncherStatus = CruncherStatus.crunch_ready},       // 53
            new Status { OldJobStatus = JobStatus.filtering, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.precrunching, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 54
            new Status { OldJobStatus = JobStatus.filtering, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.processing, NewCruncherStatus = CruncherStatus.crunch_ready},                       // 55
            new Status { OldJobStatus = JobStatus.filtering, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.analyzing, NewCruncherStatus = CruncherStatus.crunch_ready},                        // 56
            new Status { OldJobStatus = JobStatus.filtering, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.tca, NewCruncherStatus = CruncherStatus.crunch_ready},                              // 57
            new Status { OldJobStatus = JobStatus.filtering, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_pending, NewCruncherStatus = CruncherStatus.crunch_ready},                  // 58
            new Status { OldJobStatus = JobStatus.filtering, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready_wait_analyze, NewCruncherStatus = CruncherStatus.crunch_ready},       // 59
            new Status { OldJobStatus = JobStatus.precrunching, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.processing, NewCruncherStatus = CruncherStatus.crunch_ready},                       // 60
            new Status { OldJobStatus = JobStatus.precrunching, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.analyzing, NewCruncherStatus = CruncherStatus.crunch_ready},                        // 61
            new Status { OldJobStatus = JobStatus.precrunching, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.tca, NewCruncherStatus = CruncherStatus.crunch_ready},                              // 62
            new Status { OldJobStatus = JobStatus.precrunching, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_pending, NewCruncherStatus = CruncherStatus.crunch_ready},                  // 63
            new Status { OldJobStatus = JobStatus.precrunching, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready_wait_analyze, NewCruncherStatus = CruncherStatus.crunch_ready},       // 64
            new Status { OldJobStatus = JobStatus.processing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.analyzing, NewCruncherStatus = CruncherStatus.crunch_ready},                        // 65
            new Status { OldJobStatus = JobStatus.processing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.tca, NewCruncherStatus = CruncherStatus.crunch_ready},                              // 66
            new Status { OldJobStatus = JobStatus.processing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_pending, NewCruncherStatus = CruncherStatus.crunch_ready},                  // 67
            new Status { OldJobStatus = JobStatus.processing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready_wait_analyze, NewCruncherStatus = CruncherStatus.crunch_ready},       // 68
            new Status { OldJobStatus = JobStatus.analyzing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.tca, NewCruncherStatus = CruncherStatus.crunch_ready},                              // 69
            new Status { OldJobStatus = JobStatus.analyzing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_pending, NewCruncherStatus = CruncherStatus.crunch_ready},                  // 70
            new Status { OldJobStatus = JobStatus.analyzing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready_wait_analyze, NewCruncherStatus = CruncherStatus.crunch_ready},       // 71
            new Status { OldJobStatus = JobStatus.tca, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_pending, NewCruncherStatus = CruncherStatus.crunch_ready},                  // 72
            new Status { OldJobStatus = JobStatus.tca, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready_wait_analyze, NewCruncherStatus = CruncherStatus.crunch_ready},       // 73
            new Status { OldJobStatus = JobStatus.release_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready_wait_analyze, NewCruncherStatus = CruncherStatus.crunch_ready},       // 74
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_fail, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 75
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_fail, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 76
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_fail, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 77
            new Status { OldJobStatus = JobStatus.filtering, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_fail, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 78
            new Status { OldJobStatus = JobStatus.precrunching, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_fail, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 79
            new Status { OldJobStatus = JobStatus.processing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_fail, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 80
            new Status { OldJobStatus = JobStatus.analyzing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_fail, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 81
            new Status { OldJobStatus = JobStatus.tca, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_fail, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 82
            new Status { OldJobStatus = JobStatus.release_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_fail, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 83
            new Status { OldJobStatus = JobStatus.release_ready_wait_analyze, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_fail, NewCruncherStatus = CruncherStatus.crunch_ready},                    // 84
            new Status { OldJobStatus = JobStatus.transfer_fail, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 85
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 86
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 87
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 88
            new Status { OldJobStatus = JobStatus.filtering, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 89
            new Status { OldJobStatus = JobStatus.precrunching, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 90
            new Status { OldJobStatus = JobStatus.processing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 91
            new Status { OldJobStatus = JobStatus.analyzing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 92
            new Status { OldJobStatus = JobStatus.tca, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 93
            new Status { OldJobStatus = JobStatus.release_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 94
            new Status { OldJobStatus = JobStatus.release_ready_wait_analyze, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     // 95
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_pending, NewCruncherStatus = CruncherStatus.crunch_ready},                 // 96
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.waiting_for_file, NewCruncherStatus = CruncherStatus.crunch_ready},                 // 97
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.id_mapping, NewCruncherStatus = CruncherStatus.crunch_ready},                       // 98
            new Status { OldJobStatus = JobStatus.filtering, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.filtering, NewCruncherStatus = CruncherStatus.crunch_ready},                        // 99
            new Status { OldJobStatus = JobStatus.precrunching, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.precrunching, NewCruncherStatus = CruncherStatus.crunch_ready},                     //100
            new Status { OldJobStatus = JobStatus.processing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.processing, NewCruncherStatus = CruncherStatus.crunch_ready},                       //101
            new Status { OldJobStatus = JobStatus.analyzing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.analyzing, NewCruncherStatus = CruncherStatus.crunch_ready},                        //102
            new Status { OldJobStatus = JobStatus.tca, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.tca, NewCruncherStatus = CruncherStatus.crunch_ready},                              //103
            new Status { OldJobStatus = JobStatus.release_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_pending, NewCruncherStatus = CruncherStatus.crunch_ready},                  //104
            new Status { OldJobStatus = JobStatus.release_ready_wait_analyze, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready_wait_analyze, NewCruncherStatus = CruncherStatus.crunch_ready},       //105
            new Status { OldJobStatus = JobStatus.transfer_fail, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.transfer_fail, NewCruncherStatus = CruncherStatus.crunch_ready},                    //106
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready, NewCruncherStatus = CruncherStatus.crunch_ready},                    //107
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready, NewCruncherStatus = CruncherStatus.crunch_pending},                  //108
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_pending},                   //109
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.release_ready, NewCruncherStatus = CruncherStatus.crunch_ready},                    //110
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_fail,
                    NewJobStatus = JobStatus.queued_retry, NewCruncherStatus = CruncherStatus.crunch_ready},                     //111
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunching,
                    NewJobStatus = JobStatus.queued, NewCruncherStatus = CruncherStatus.crunch_fail},                            //112
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_fail,
                    NewJobStatus = JobStatus.queued, NewCruncherStatus = CruncherStatus.crunching},                              //113

            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = null,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //114
            new Status { OldJobStatus = JobStatus.transfer_ready, OldCruncherStatus = null,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //115
            new Status { OldJobStatus = JobStatus.release_ready, OldCruncherStatus = null,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //116
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = null,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //117
            new Status { OldJobStatus = JobStatus.release_ready, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //118
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //119
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //120
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //121
            new Status { OldJobStatus = JobStatus.filtering, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //122
            new Status { OldJobStatus = JobStatus.precrunching, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //123
            new Status { OldJobStatus = JobStatus.processing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //124
            new Status { OldJobStatus = JobStatus.analyzing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //125
            new Status { OldJobStatus = JobStatus.tca, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //126
            new Status { OldJobStatus = JobStatus.release_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //127
            new Status { OldJobStatus = JobStatus.release_ready_wait_analyze, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.canceled, NewCruncherStatus = CruncherStatus.crunch_ready},                         //128

            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = CruncherStatus.crunch_pending,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_pending},                       //129
            new Status { OldJobStatus = JobStatus.transfer_ready, OldCruncherStatus = CruncherStatus.crunch_pending,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_pending},                       //130
            new Status { OldJobStatus = JobStatus.release_ready, OldCruncherStatus = CruncherStatus.crunch_pending,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_pending},                       //131
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_pending,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_pending},                       //132
            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = null,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //133
            new Status { OldJobStatus = JobStatus.transfer_ready, OldCruncherStatus = null,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //134
            new Status { OldJobStatus = JobStatus.release_ready, OldCruncherStatus = null,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //135
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = null,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //136
            new Status { OldJobStatus = JobStatus.queued_retry, OldCruncherStatus = CruncherStatus.crunch_pending,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //137
            new Status { OldJobStatus = JobStatus.release_ready, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //138
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //139
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //140
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //141
            new Status { OldJobStatus = JobStatus.filtering, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //142
            new Status { OldJobStatus = JobStatus.precrunching, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //143
            new Status { OldJobStatus = JobStatus.processing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //144
            new Status { OldJobStatus = JobStatus.analyzing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //145
            new Status { OldJobStatus = JobStatus.tca, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //146
            new Status { OldJobStatus = JobStatus.release_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //147
            new Status { OldJobStatus = JobStatus.release_ready_wait_analyze, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.finished, NewCruncherStatus = CruncherStatus.crunch_ready},                         //148

            new Status { OldJobStatus = JobStatus.pending, OldCruncherStatus = null,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //149
            new Status { OldJobStatus = JobStatus.transfer_ready, OldCruncherStatus = null,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //150
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = null,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //151
            new Status { OldJobStatus = JobStatus.queued, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //152
            new Status { OldJobStatus = JobStatus.transfer_fail, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //153
            new Status { OldJobStatus = JobStatus.transfer_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //154
            new Status { OldJobStatus = JobStatus.waiting_for_file, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //155
            new Status { OldJobStatus = JobStatus.id_mapping, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //156
            new Status { OldJobStatus = JobStatus.filtering, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //157
            new Status { OldJobStatus = JobStatus.precrunching, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //158
            new Status { OldJobStatus = JobStatus.processing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //159
            new Status { OldJobStatus = JobStatus.analyzing, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //160
            new Status { OldJobStatus = JobStatus.tca, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //161
            new Status { OldJobStatus = JobStatus.release_pending, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //162
            new Status { OldJobStatus = JobStatus.release_ready_wait_analyze, OldCruncherStatus = CruncherStatus.crunch_ready,
                    NewJobStatus = JobStatus.removed, NewCruncherStatus = CruncherStatus.crunch_ready},                          //163
        };

        /// <summary>
        /// One allowed move. Being a struct, each entry is copied as foreach in IsStatusAllowed
        /// walks the array, and its fields are only read there.
        /// </summary>
        private struct Status
        {
            /// <summary>
            /// Job status the job must have now. A null here would match any job status, but every
            /// entry in the table sets it.
            /// </summary>
            public JobStatus? OldJobStatus;
            /// <summary>
            /// Cruncher status the job must have now; null matches any. The null entries start from
            /// pending, transfer_ready and queued when moving to canceled, finished or removed, and
            /// from release_ready for canceled and finished only. So those jobs can be ended
            /// whatever the cruncher is doing; for example, queued with crunching may become
            /// canceled with crunch_ready.
            /// </summary>
            public CruncherStatus? OldCruncherStatus;
            /// <summary>
            /// Job status the move leads to. It must equal the requested job status exactly; there
            /// is no wildcard on the new side.
            /// </summary>
            public JobStatus NewJobStatus;
            /// <summary>
            /// Cruncher status the move leads to, also matched exactly. Every move to canceled or
            /// removed names crunch_ready here, so a caller ending a job must pass crunch_ready as
            /// the new cruncher status even if the cruncher was in another state. Finished also
            /// allows crunch_pending, but only when the job is coming from crunch_pending.
            /// </summary>
            public CruncherStatus NewCruncherStatus;
        }

        /// <summary>
        /// Returns whether the pair (myJobStatus, myCruncherStatus) may change to (jobStatus,
        /// cruncherStatus). It makes one linear pass over StatesMap and returns true at the first
        /// entry whose old values fit the current pair and whose new values equal the requested
        /// pair. Staying in the same pair is allowed only where an entry lists it: processing with
        /// crunch_ready may stay put, but queued with crunch_ready may not.
        /// </summary>
        public static bool IsStatusAllowed(JobStatus myJobStatus, CruncherStatus myCruncherStatus, JobStatus jobStatus, CruncherStatus cruncherStatus)
        {
            // Each entry is tested in turn. The loop is the whole check, and its cost grows with
            // the size of the table.
            foreach (Status testStatus in StatesMap)
            {
                // The explicit null test is what makes a null old value a wildcard. Comparing a
                // null nullable with a value using != yields true, so without this test a null
                // entry would be skipped for every job status.
                if (testStatus.OldJobStatus != null && testStatus.OldJobStatus != myJobStatus)
                {
                    // This entry needs a different current job status, so it cannot apply.
                    continue;
                }
                // Same wildcard rule for the cruncher side. Example: a current pair of pending
                // with transferring and a requested pair of canceled with crunch_ready pass here
                // through the entry whose old cruncher is null, and the call returns true.
                if (testStatus.OldCruncherStatus != null && testStatus.OldCruncherStatus != myCruncherStatus)
                {
                    // This entry needs a different current cruncher status.
                    continue;
                }
                // Both new values must come from the same entry; an entry with the right job
                // status but a different cruncher status does not count. Example: queued with
                // crunch_ready to queued with crunching matches and returns true. By contrast,
                // queued with crunching to queued with crunch_ready finds only moves to
                // crunch_fail, canceled, finished and removed, and falls through.
                if (testStatus.NewJobStatus == jobStatus && testStatus.NewCruncherStatus == cruncherStatus)
                {
                    // The first match is enough; later entries, including repeats of the same
                    // move, are not examined.
                    return true;
                }
            }

            // Reached when no entry matched. This includes the case where the current pair never
            // appears as an old pair, such as finished with crunch_ready, since the table lists no
            // moves out of finished, canceled or removed.
            return false;
        }

        /// <summary>
        /// Reports whether a radio's most recent job is still in progress. The radio itself must
        /// not be null, since LastJob is read from it directly. Example: a radio with no last job
        /// returns false, and so does one whose last job is queued_retry.
        /// </summary>
        public static bool RadioHasAddedJob(Radio radio)
        {
            // There is not job for this radio
            if (radio.LastJob == null)
                return false;

            // Only the last job is examined; the answer comes from IsJobActive on its job status.
            return IsJobActive(radio.LastJob.JobStatus);            
        }

        /// <summary>
        /// Treats a job as active unless its status is finished, canceled, removed or queued_retry.
        /// Every other value counts as active, including pending and transfer_fail. So a radio
        /// whose last job is in transfer_fail still counts as having an added job.
        /// </summary>
        public static bool IsJobActive(JobStatus jobstatus)
        {
            // job is completed, or canceled or requeued
            if (jobstatus == JobStatus.finished || jobstatus == JobStatus.canceled 
                || jobstatus == JobStatus.removed || jobstatus == JobStatus.queued_retry)
                return false;
            // Any JobStatus value not named in the condition above lands here and counts as
            // active.
            return true;

        }

        /// <summary>
        /// Splits job types into two groups for Init: true for types that start at the crunch
        /// stage, false for types that start with a transfer. Init calls this before assigning
        /// anything, so a throw here also aborts Init.
        /// </summary>
        public static bool IsDPProcessAtFirst(JobType jobType)
        {
            // The switch lists each handled JobType by name; there is no fallback group.
            switch (jobType)
            {
                // ConfigOnly and FullConfig share this result, and Init then tells them apart only
                // by the starting cruncher status.
                case JobType.ConfigOnly:
                case JobType.FullConfig:
                    return true;
                // FileOnly and SupplementaryData send Init to the transfer_ready start.
                case JobType.FileOnly:
                case JobType.SupplementaryData:
                    return false;
                // Any other JobType value throws NotImplementedException rather than picking a
                // path. This includes a number cast to the enum that names no member.
                default:
                    throw new NotImplementedException("Shall never come to here");
            }
        }

    }
}
