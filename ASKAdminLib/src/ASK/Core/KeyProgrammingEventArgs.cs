using System;

namespace ASK.Core
{
    /// <summary>
    /// Sent when the key programming mode changes.
    /// </summary>
    public class KeyProgrammingEventArgs : EventArgs
    {
    }
}
