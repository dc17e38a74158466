using System;
using Pritatro.Common.RMServer;

namespace Pritatro.Common.CommonCore
{
    /// <summary>
    /// Hands the server's events to the executor's listeners, one instance per process.
    /// </summary>
    public class ServerEventsManager
    {
        private static readonly ServerEventsManager _instance = new ServerEventsManager();

        public static ServerEventsManager Instance
        {
            get { return _instance; }
        }

        public event Action<IEventObject> ServerEventPushed;

        public void PushEvent(IEventObject eventObject)
        {
            var handler = ServerEventPushed;
            if (handler != null)
            {
                handler(eventObject);
            }
        }
    }
}
