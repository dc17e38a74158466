namespace Pritatro.CommonCPS.Server.ServiceModel.CallBack
{
    /// <summary>
    /// One event the server fires to a subscribed client.
    /// </summary>
    public class ServerEventInfo
    {
    }
}
