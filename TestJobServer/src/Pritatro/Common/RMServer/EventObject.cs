using Pritatro.CommonCPS.Server.EntityModel.CallBacks;

namespace Pritatro.Common.RMServer
{
    /// <summary>
    /// A server event entry and the action the executor takes on it.
    /// </summary>
    public class EventObject : IEventObject
    {
        public readonly ClientEventEntry eventEntry;

        public EventObject(ClientEventEntry entry)
        {
            eventEntry = entry;
        }

        public EventContent jobAction { get; set; }
    }
}
