using System;
using Pritatro.CommonCPS.Server.EntityModel;

namespace Pritatro.CommonCPS.Server.ServiceModel
{
    /// <summary>
    /// Session Information
    /// </summary>
    public class SessionInfo
    {
        /// <summary>
        /// Rm client Guid
        /// </summary>
        public String ClientGuid { get; set; }

        /// <summary>
        /// Session Id
        /// </summary>
        public String SessionId { get; set; }

        /// <summary>
        /// Client Information
        /// </summary>
        public ClientInfo ClientInfo { get; set; }

        /// <summary>
        /// Callback Instance, return null for session without callback
        /// </summary>
        public IServerCallback EventCallback { get; set; }

    }
}
