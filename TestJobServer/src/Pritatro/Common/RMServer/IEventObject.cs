namespace Pritatro.Common.RMServer
{
    /// <summary>
    /// A server event as the executor handles it.
    /// </summary>
    public interface IEventObject
    {
        EventContent jobAction { get; }
    }
}
