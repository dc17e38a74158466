using System;

namespace Pritatro.Common.CommonCore
{
    /// <summary>
    /// Carries messages from worker threads to whoever listens, one instance per process.
    /// </summary>
    public class ThreadCommunicationHelper
    {
        private static readonly ThreadCommunicationHelper _instance = new ThreadCommunicationHelper();

        public static ThreadCommunicationHelper GetInstance()
        {
            return _instance;
        }

        public event Action<string> ThreadCommunicationEvent;

        public void RaiseThreadCommunicationEvent(string message)
        {
            var handler = ThreadCommunicationEvent;
            if (handler != null)
            {
                handler(message);
            }
        }
    }
}
