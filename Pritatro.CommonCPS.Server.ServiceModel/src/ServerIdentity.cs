namespace Pritatro.CommonCPS.Server.ServiceModel
{
    /// <summary>
    /// Identity of the server
    /// </summary>
    public enum ServerIdentity
    {
        /// <summary>
        /// Server is RM
        /// </summary>
        RMServer,

        /// <summary>
        /// Server is a Job
        /// </summary>
        JobServer

    }
}
