using Pritatro.Common.Communication.InterProcessCommunication;

namespace Pritatro.Common.Communication
{
    /// <summary>
    /// Common base of the messages: the reply copy and the read timeout that the executor applies.
    /// </summary>
    public abstract class BaseMessage : IMessage
    {
        protected byte[] _myReplyBuffer;

        /// <summary>
        /// Milliseconds to wait for the reply; messages that take long raise it.
        /// </summary>
        public int ReadTimeout { get; set; }

        protected BaseMessage()
        {
            ReadTimeout = 60 * 1000; // 1 minute
        }

        /// <summary>
        /// A message without a command of its own writes nothing and returns 0.
        /// </summary>
        public virtual int BuildCommandMessage(byte[] sendBuffer)
        {
            return 0;
        }

        public abstract void DecodeReplyMessage(byte[] replyBuffer, int offset, int length);
    }
}
