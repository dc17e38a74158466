using System;

namespace Pritatro.Common.CustomException
{
    /// <summary>
    /// The product's exception: a message and, where the thrower gives one, an error code.
    /// </summary>
    [Serializable]
    public class CommonException : Exception
    {
        public CommonErrorCode? ErrorCode { get; private set; }

        public CommonException(CommonErrorCode errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public CommonException(CommonErrorCode errorCode)
            : this(errorCode, errorCode.ToString())
        {
        }

        public CommonException(string message)
            : base(message)
        {
        }
    }
}
