namespace Pritatro.Common.Communication.InterProcessCommunication
{
    /// <summary>
    /// A message that writes its command into a send buffer and reads its reply from a receive
    /// buffer.
    /// </summary>
    public interface IMessage
    {
        int BuildCommandMessage(byte[] sendBuffer);

        void DecodeReplyMessage(byte[] replyBuffer, int offset, int length);
    }
}
