namespace Pritatro.CommonCPS.Server.CommonDBConstants
{
    /// <summary>
    /// Kind of client connected to the server.
    /// </summary>
    public enum ClientType
    {
        DP,
        JP,
        RMC
    }
}
