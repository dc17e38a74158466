namespace Pritatro.CommonCPS.Server.CommonDBConstants
{
    /// <summary>
    /// Kind of a task inside a job.
    /// </summary>
    public enum TaskType
    {
        FWDL
    }
}
