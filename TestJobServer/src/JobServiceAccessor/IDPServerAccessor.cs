/*
 * Declares the calls a DP executor makes to the server about its radios' jobs. It covers querying
 * jobs by device id, listing pending and running jobs, locking, starting, rolling back and
 * finishing a job, reporting download progress, and fetching PBAs, packages, licences and key
 * lists.
 */
using System;
using System.Collections.Generic;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;

namespace JobServiceAccessor
{
    /// <summary>
    /// Jobs of the DP executor: finding, locking, running and finishing the jobs of its radios.
    /// </summary>
    public interface IDPServerAccessor
    {
        List<DPJobQueryResult> QueryJobForDevice(DeviceIDType idType, List<String> idList);

        /// <summary>
        /// connectionMethod is a ConnectionMethod value passed as an int, the same form as
        /// JobSummary.ConnectionMethod.
        /// </summary>
        List<JobSummary> ListPendingDPJobs(int connectionMethod);

        /// <summary>
        /// JobSummary.PbaUuid is documented as the PBA this call downloads; the uuid arrives here
        /// as a string, not a Guid.
        /// </summary>
        byte[] DownloadLastPBA(String uuid, TaskOpType taskType);

        List<Package> GetVAPacakgesList(PACType pacType);

        void FinishJob(UpdateDPJobData dpJobData);

        JobStatusUpdateResult UpdateFWDLProgressJob(UpdateDPJobData dpJobData);

        List<JobSummary> ListRunningFwdlDPJobs();

        Boolean LockJob(ExecutorJobBase jobInfo);

        void UnlockJob(ExecutorJobBase jobInfo);

        /// <summary>
        /// Callers that leave out the second argument pass true.
        /// </summary>
        JobStatusUpdateResult StartExecutingJob(ExecutorJobBase jobInfo, bool autoRevertJobStatus = true);

        JobStatusUpdateResult RollbackJob(ExecutorJobBase jobInfo);

        byte[] DeleteCompletedTaskFromJob(Guid jobUuid, Guid taskUuid, int sessionId);

        bool CheckRadioFeatures(string radioSN, List<int> featureNames);

        /// <summary>
        /// The licence comes back through the out parameter, not as a return value.
        /// </summary>
        void GetLicense(string ID, out byte[] response);

        bool PerformAutoAddDevice(AutoAddRadioRequest request);

        Guid ReplaceCVNWithOMAP(Guid cvnFileUuid);

        List<String> CheckCanceledOrRemovedJobs(List<String> downloadedStatusOffJobUuids);

        List<JobSummary> ListWiredPendingAndSchedulingDPJob();

        JobSummary GetJobSummaryForDP(Guid jobUuid);

        List<KeyValuePair<int, Int64>> ListOTAPKeyKettle();

        List<KeyValuePair<string, string>> ListPBBPasswords();

        /// <summary>
        /// The call returns at once; the IAsyncResult is what a caller holds to wait on or check
        /// the download.
        /// </summary>
        IAsyncResult AsyncDownloadPackages(string JobUuid, KeyValuePair<String, DownlaodItemParam>[] itemlist);
    }
}
