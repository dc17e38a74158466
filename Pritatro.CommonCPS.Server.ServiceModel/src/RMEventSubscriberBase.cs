using System.Collections.Generic;
using System.Linq;
using Pritatro.CommonCPS.Server.ServiceModel.CallBack;

namespace Pritatro.CommonCPS.Server.ServiceModel
{
    /// <summary>
    /// To be inherited by a subscribter who need to fire events from server.
    /// </summary>
    public abstract class RMEventSubscriberBase
    {
        /// <summary>
        /// Set by the derived subscriber; FireEvent implementations use it to reach the client's
        /// callback channel.
        /// </summary>
        protected SessionInfo sessionInfo;

        /// <summary>
        /// Notifies the client to synchronize the entities.
        /// </summary>
        public abstract void FireEvent(List<ServerEventInfo> events);
    }
}
