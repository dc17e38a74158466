using System.Windows;

namespace ASKAdminLib
{
    /// <summary>
    /// Carries a log line of a page or dialog up to the screen's message list.
    /// </summary>
    public class LogEventArgs : RoutedEventArgs
    {
        public LogEventArgs(RoutedEvent routedEvent, object source, OpResult result, string message)
            : base(routedEvent, source)
        {
            Result = result;
            Message = message;
        }

        public OpResult Result { get; private set; }

        public string Message { get; private set; }
    }
}
