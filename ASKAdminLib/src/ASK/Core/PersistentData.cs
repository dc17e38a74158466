namespace ASK.Core
{
    /// <summary>
    /// Data that the application keeps for its whole run.
    /// </summary>
    public class PersistentData
    {
        #region Properties

        /// <summary>
        /// The system-wide access records that key reads add to and key writes take access levels from.
        /// </summary>
        public AccessLevelDataRecordSet SystemWideACLRecSet { get; set; } = new AccessLevelDataRecordSet();

        #endregion
    }
}
