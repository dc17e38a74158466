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
            DBOject = sysKeyPermission;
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

        public AzSystemKeyPermission DBOject { get; private set; }

        public bool IsValid { get; private set; }

        public bool IsExpired { get; private set; }

        /// <summary>
        /// Set when a loaded master key has this key's system ID and type.
        /// </summary>
        public bool IsMasterLoaded { get; set; }

        public string Name
        {
            get { return DBOject.Name; }
        }

        public int SystemID
        {
            get { return DBOject.SystemID; }
        }

        public int KeyType
        {
            get { return DBOject.KeyType; }
        }

        public bool NeverExpires
        {
            get { return DBOject.NeverExpires; }
        }

        public DateTime? ExpirationDate
        {
            get { return DBOject.ExpirationDate; }
        }

        public KeyDataSource Source
        {
            get { return (KeyDataSource)DBOject.Source; }
        }

        #endregion
    }
}
