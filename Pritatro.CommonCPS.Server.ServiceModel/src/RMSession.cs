using System;
using System.ServiceModel;
using Pritatro.CommonCPS.Server.EntityModel;

namespace Pritatro.CommonCPS.Server.ServiceModel
{
    public class RMSession
    {
        public delegate void ChannelEvent(string sessionId);

        public delegate void SubscriberEvent(RMEventSubscriberBase Subscriber);


        public bool NeedCallback { get; private set; }
        /// <summary>
        /// the latest time when received client keep alive message
        /// </summary>
        public DateTime LatestActiveTime { get; set; }

        public SessionInfo SessionInfo { get; set; }


        public RMEventSubscriberBase Subscriber { get; set; }

        /// <summary>
        /// The callback must implement ICommunicationObject; otherwise the cast yields null and
        /// subscribing to Faulted throws.
        /// </summary>
        public RMSession(string clientGuid, string sessionId, IServerCallback eventCallback, ClientInfo clientInfo, bool needCallback)
        {
            // Starts the keep-alive clock at creation so a new session is not judged stale before
            // its first message.
            LatestActiveTime = DateTime.Now;
            NeedCallback = needCallback;
            SessionInfo = new SessionInfo()
            {
                ClientGuid = clientGuid,
                ClientInfo = clientInfo,
                EventCallback = eventCallback,
                SessionId = sessionId
            };

            (eventCallback as ICommunicationObject).Faulted += OnChannelFaulted;
            (eventCallback as ICommunicationObject).Closed += OnChannelClosed;
        }

        /// <summary>
        /// When the callback channel faulted, service channel will remove this session.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
            OnChannelUnavailable();
        }

        /// <summary>
        /// When the callback channel close, service channel will remove this session.
        /// </summary>
        private void OnChannelClosed(object sender, EventArgs e)
        {
            OnChannelUnavailable();
        }

        /// <summary>
        /// Set by the owner to drop the session from its table, keyed by session id.
        /// </summary>
        public ChannelEvent ChannelUnavailable { get; set; }

        /// <summary>
        /// Set by the owner to unregister the subscriber from event publishing.
        /// </summary>
        public SubscriberEvent SubscriberRemove { get; set; }

        public RMServiceBase Service { get; set; }

        /// <summary>
        /// Close the session.
        /// </summary>
        public void Close()
        {
            // Sessions without a callback never registered a subscriber, so there is nothing to
            // remove.
            if (NeedCallback && SubscriberRemove != null)
            {
                SubscriberRemove(Subscriber);
            }
        }

        /// <summary>
        /// When the channel is not available, remove the session.
        /// </summary>
        private void OnChannelUnavailable()
        {
            // Close checks NeedCallback again itself; this check just skips the call.
            if (NeedCallback)
            {
                Close();
            }

            // Runs after subscriber removal so no event is fired to a session already gone from
            // the table.
            if (ChannelUnavailable != null)
            {
                ChannelUnavailable(SessionInfo.SessionId);
            }
        }
    }
}
