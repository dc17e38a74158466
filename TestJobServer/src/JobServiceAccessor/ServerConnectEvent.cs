using System;

namespace JobServiceAccessor
{
    public delegate void ServerConnectEvent(object sender, ServerConnectEventArgs args);

    /// <summary>
    /// Tells whether the server is now connected.
    /// </summary>
    public class ServerConnectEventArgs : EventArgs
    {
        public ServerConnectEventArgs(bool connected)
        {
            Connected = connected;
        }

        public bool Connected { get; private set; }
    }
}
