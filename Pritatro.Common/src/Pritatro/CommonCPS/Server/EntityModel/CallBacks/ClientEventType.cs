namespace Pritatro.CommonCPS.Server.EntityModel.CallBacks
{
    /// <summary>
    /// Kind of event the server sends to its clients.
    /// </summary>
    public enum ClientEventType
    {
        DPJobListWasModified,
        DPJobListWasModifiedForAutoDownload,
        DPJobListWasModifiedForOffp,
        RMServerService_Stopped,
        JobStatusWasChangedToProcessing,
        JobStatusWasChangedToProcessingForAutoDownload,
        JobWasDeleted,
        DPJobWasDeleted_CanceledForOffp,
        DPJobWasDeletedForExpired
    }
}
