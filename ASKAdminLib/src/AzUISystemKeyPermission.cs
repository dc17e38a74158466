using System;
using AzMan.EntityModel;
using ASK.Interface;

namespace ASKAdminLib
{
    /// <summary>
    /// A stored system key as the system key list shows it, with the checks made when it was loaded.
    /// </summary>
    public class AzUISystemKeyPermission
    {
        #region Constructors

        public AzUISystemKeyPermission(AzSystemKeyPermission sysKeyPermission, bool isValid, bool isExpired)
        {
            DBObject = sysKeyPermission;
            IsValid = isValid;
            IsExpired = isExpired;
        }

        /// <summary>
        /// A key just saved: its checksum is fresh, and it is expired only when its date has passed.
        /// </summary>
        public AzUISystemKeyPermission(AzSystemKeyPermission sysKeyPermission)
            : this(sysKeyPermission, true, sysKeyPermission.ExpirationDate != null && sysKeyPermission.ExpirationDate < DateTime.Now)
        {
        }

        #endregion

        #region Properties

        public AzSystemKeyPermission DBObject { get; private set; }

        public bool IsValid { get; private set; }

        public bool IsExpired { get; private set; }

        /// <summary>
        /// Set when a loaded master key has this key's system ID and type.
        /// </summary>
        public bool IsMasterLoaded { get; set; }

        public string Name
        {
            get { return DBObject.Name; }
        }

        public int SystemID
        {
            get { return DBObject.SystemID; }
        }

        public int KeyType
        {
            get { return DBObject.KeyType; }
        }

        public bool NeverExpires
        {
            get { return DBObject.NeverExpires; }
        }

        public DateTime? ExpirationDate
        {
            get { return DBObject.ExpirationDate; }
        }

        public KeyDataSource Source
        {
            get { return (KeyDataSource)DBObject.Source; }
        }

        #endregion
    }
}
