namespace Pritatro.Common.Communication.CommonInterface
{
    /// <summary>
    /// Sends messages to one device; the sequence managers are built on one.
    /// </summary>
    public interface IMessageExecutor
    {
    }
}
