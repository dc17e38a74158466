namespace Pritatro.CommonCPS.Server.CommonDBConstants
{
    /// <summary>
    /// Kind of a job: the config types start on the crunch path, the file types on the transfer path.
    /// </summary>
    public enum JobType
    {
        ConfigOnly,
        FullConfig,
        FileOnly,
        SupplementaryData
    }
}
