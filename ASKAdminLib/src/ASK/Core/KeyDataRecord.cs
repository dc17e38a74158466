using ASK.Interface;

namespace ASK.Core
{
    /// <summary>
    /// One system key on a key container: system ID, key type and the access level it grants.
    /// </summary>
    public class KeyDataRecord : IKeyDataRecord
    {
        #region Properties

        public int SystemID { get; set; }

        /// <summary>
        /// 0 = advanced system key, 1 = WACN key, otherwise a conventional key.
        /// </summary>
        public int KeyType { get; set; }

        /// <summary>
        /// Null when no access level is assigned.
        /// </summary>
        public AccessRecord AccessLevel { get; set; }

        #endregion
    }
}
