namespace Pritatro.Common.RMServer
{
    /// <summary>
    /// What an executor does on a server event.
    /// </summary>
    public enum EventContent
    {
        ListWasModified,
        RMServer_Stopped,
        StatusChangedToProcessing,
        SkipIt,
        JobDeletedByUser
    }
}
