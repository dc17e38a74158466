namespace Pritatro.CommonCPS.Server.CommonDBConstants
{
    /// <summary>
    /// Status of a job as the server keeps it. The job rules use the lower-case names, the
    /// firmware download jobs the FWDL names.
    /// </summary>
    public enum JobStatus
    {
        pending,
        transfer_ready,
        transfer_pending,
        transfer_fail,
        waiting_for_file,
        id_mapping,
        filtering,
        precrunching,
        processing,
        analyzing,
        tca,
        queued,
        queued_retry,
        release_pending,
        release_ready,
        release_ready_wait_analyze,
        finished,
        canceled,
        removed,
        ExecutingFWDL,
        FWDLDataSavingforModeChange,
        FWDLPreProcessing,
        FWDLPreProcessingComplete,
        FWDLPreProcessingFailed,
        FWDLPreProcessingFailedDuetoException,
        FWDLPreProcessingFailedDuetoTimedout,
        FWDLPostProcessing,
        FWDLPostProcessingComplete,
        FWDLPostProcessingFailed,
        FWDLPostProcessingFailedDuetoException,
        FWDLPostProcessingFailedDuetoTimedout
    }
}
