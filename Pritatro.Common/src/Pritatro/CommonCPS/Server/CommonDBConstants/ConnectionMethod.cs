namespace Pritatro.CommonCPS.Server.CommonDBConstants
{
    /// <summary>
    /// How a job reaches its radio.
    /// </summary>
    public enum ConnectionMethod
    {
        WIRED
    }
}
