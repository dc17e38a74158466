namespace Pritatro.CommonCPS.Server.CommonDBConstants
{
    /// <summary>
    /// Level of the database size check.
    /// </summary>
    public enum DatabaseSpaceLevel
    {
        INFO
    }
}
