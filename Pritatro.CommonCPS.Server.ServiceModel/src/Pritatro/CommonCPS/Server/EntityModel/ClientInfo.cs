namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// Information about a connected client, kept with its session.
    /// </summary>
    public class ClientInfo
    {
    }
}
