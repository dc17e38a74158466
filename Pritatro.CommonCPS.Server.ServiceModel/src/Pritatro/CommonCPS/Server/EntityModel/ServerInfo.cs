namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// Information about this server, kept in Globals.
    /// </summary>
    public class ServerInfo
    {
    }
}
