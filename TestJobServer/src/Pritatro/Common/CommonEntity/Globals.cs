using System.Threading;

namespace Pritatro.Common.CommonEntity
{
    /// <summary>
    /// State an executor process shares between its threads.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Whether the RM server is connected; null until first checked.
        /// </summary>
        public static bool? bRMServerConnected;

        /// <summary>
        /// Set to wake the server connection monitor before its next check is due.
        /// </summary>
        public static EventWaitHandle ServerConnectionMonitorEvent = new AutoResetEvent(false);

        public static bool stopCommandReceived;
    }
}
