namespace Pritatro.CommonCPS.Server.ServiceModel
{
    /// <summary>
    /// Callback contract of a client session; at run time the channel object also implements
    /// ICommunicationObject.
    /// </summary>
    public interface IServerCallback
    {
    }
}
