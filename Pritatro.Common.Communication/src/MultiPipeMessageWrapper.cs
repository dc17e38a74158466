/*
 * Pairs another message with an ExecutorID and passes building and decoding straight through to
 * it. The reply lands in the wrapped message, and the wrapper keeps none itself.
 */
using Pritatro.Common.Communication.InterProcessCommunication;

namespace Pritatro.Common.Communication
{
    public class MultiPipeMessageWrapper : BaseMessage
    {
        public int ExecutorID { get; private set; }

        public IMessage Message { get; private set; }

        public MultiPipeMessageWrapper(int executorID, IMessage wrappedMessage)
        {
            ExecutorID = executorID;
            Message = wrappedMessage;
        }

        public override int BuildCommandMessage(byte[] sendBuffer)
        {
            return Message.BuildCommandMessage(sendBuffer);
        }

        public override void DecodeReplyMessage(byte[] replyBuffer, int offset, int length)
        {
            Message.DecodeReplyMessage(replyBuffer, offset, length);
        }
    }

}
