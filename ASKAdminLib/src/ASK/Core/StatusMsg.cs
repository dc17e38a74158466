namespace ASK.Core
{
    /// <summary>
    /// Kind of outcome that a StatusMsg reports.
    /// </summary>
    public enum AskStatusType
    {
        Success,
        DeviceError,
        FileError
    }

    /// <summary>
    /// Outcome of a key operation: its kind, a text and the return code that the pages map to a message.
    /// </summary>
    public class StatusMsg
    {
        #region Constructor

        public StatusMsg(AskStatusType statusType, string message, uint retCode)
        {
            StatusType = statusType;
            Message = message;
            RetCode = retCode;
        }

        #endregion

        #region Properties

        public AskStatusType StatusType { get; private set; }

        public string Message { get; private set; }

        public uint RetCode { get; private set; }

        #endregion
    }
}
