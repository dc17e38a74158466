namespace Pritatro.CommonCPS.Server.CommonDBConstants
{
    /// <summary>
    /// Status of a job's data on the cruncher side: transferred first, then crunched.
    /// </summary>
    public enum CruncherStatus
    {
        transfer_ready,
        transferring,
        crunch_pending,
        crunch_ready,
        crunching,
        crunch_fail
    }
}
