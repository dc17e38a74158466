using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using AzMan.EntityModel;
using ASK.Interface;
using ASKAdminLib;
using Pritatro.CommonCPS.ResourceRepository;

namespace ASK.Core
{
    /// <summary>
    /// The admin session's document: the master keys loaded in this session, and the access levels
    /// and system keys of the database, reached through the system-key permission provider.
    /// </summary>
    public static class SecurityDocument
    {
        #region Fields

        private static ObservableCollection<KeyDataRecord> masterkeysList = new ObservableCollection<KeyDataRecord>();
        private static ObservableCollection<AzAccessLevel> accessLevelList = new ObservableCollection<AzAccessLevel>();

        #endregion

        #region Properties

        /// <summary>
        /// Master keys loaded from iButtons in this session.
        /// </summary>
        public static ObservableCollection<KeyDataRecord> MasterkeysList
        {
            get { return masterkeysList; }
        }

        /// <summary>
        /// Access levels of the database, as last loaded or saved in this session.
        /// </summary>
        public static ObservableCollection<AzAccessLevel> AccessLevelList
        {
            get { return accessLevelList; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Loads the access levels, first adding the two unlimited levels when the database lacks them.
        /// </summary>
        /// <returns>false when a stored access level fails its checksum</returns>
        public static bool LoadAccessLevelsFromDB()
        {
            IAzSystemKeyPermissionProvider provider = AzSystemKeyPermissionProvider.GetInstance();
            if (provider.GetAccessLevel(Resources.Unlimited_Access_ID) == null)
            {
                provider.AddDefaultAccessLevels(Resources.Unlimited_Access_ID, ((int)AccessLevelNames.UNLIMITED).ToString());
            }
            if (provider.GetAccessLevel(Resources.Unlimited_Access_Without_Write_Protect_ID) == null)
            {
                provider.AddDefaultAccessLevels(Resources.Unlimited_Access_Without_Write_Protect_ID, ((int)AccessLevelNames.UNLIMITEDWITHOUTWRITEPROTECT).ToString());
            }

            bool isValid = true;
            accessLevelList.Clear();
            foreach (AzAccessLevel accessLevel in provider.GetAccessLevels())
            {
                isValid &= accessLevel.ValidateCheckSum();
                accessLevelList.Add(accessLevel);
            }
            return isValid;
        }

        /// <summary>
        /// All system keys, each with its access level loaded.
        /// </summary>
        public static List<AzSystemKeyPermission> LoadSystemKeyPermissionsFromDB()
        {
            return AzSystemKeyPermissionProvider.GetInstance().GetDetailedSystemKeyPermissions();
        }

        /// <summary>
        /// The record of a loaded access level, or null when no level has this name.
        /// </summary>
        public static AccessRecord GetAccessRecord(string name)
        {
            AzAccessLevel accessLevel = accessLevelList.FirstOrDefault(p => p.Name == name);
            if (accessLevel == null)
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(accessLevel.Data);
            return new AccessRecord(doc.DocumentElement, accessLevel.ReadOnly);
        }

        /// <summary>
        /// Saves the key's access level, then the key. A key name already in the database, or a limited
        /// access level whose name a stored key uses, is refused with the message
        /// Exported_System_Key_Already_In_Database.
        /// </summary>
        public static AzSystemKeyPermission AddSystemKeyPermissionToDB(string name, int systemId, int keyType, AccessRecord rec, bool neverExpires, DateTime? expDate, int source, string serialNumber = null)
        {
            IAzSystemKeyPermissionProvider provider = AzSystemKeyPermissionProvider.GetInstance();
            if (provider.GetSystemKeyPermissions(name).Count > 0 || (rec.GetKeyAccessLevelType() == KeyAccessLevelType.kLimited && provider.IsAccessLevelAssigned(rec.Name)))
            {
                throw new Exception(Resources.Exported_System_Key_Already_In_Database);
            }

            SaveAccessLevel(provider, rec);

            return provider.AddSystemKeyPermission(name, systemId, keyType, rec, neverExpires, expDate, source, serialNumber);
        }

        /// <summary>
        /// Saves a key's new name, access level and expiry, the access level first. A name that another
        /// key has is refused as on adding.
        /// </summary>
        public static AzSystemKeyPermission UpdateSystemKeyPermissionToDB(AzSystemKeyPermission sysKeyPermission, string name, AccessRecord rec, bool neverExpires, DateTime? expDate)
        {
            IAzSystemKeyPermissionProvider provider = AzSystemKeyPermissionProvider.GetInstance();
            if (provider.GetSystemKeyPermissions(name).Any(p => p.ID != sysKeyPermission.ID))
            {
                throw new Exception(Resources.Exported_System_Key_Already_In_Database);
            }
            SaveAccessLevel(provider, rec);
            return provider.UpdateSystemKeyPermission(sysKeyPermission, name, rec, neverExpires, expDate);
        }

        /// <summary>
        /// Deletes a key; the provider also deletes its access level unless that is an unlimited one.
        /// </summary>
        public static void DeleteSystemKeyPermissionToDB(Guid id)
        {
            IAzSystemKeyPermissionProvider provider = AzSystemKeyPermissionProvider.GetInstance();
            AzSystemKeyPermission sysKeyPermission = provider.GetSystemKeyPermission(id);
            provider.DeleteSystemKeyPermission(id);
            if (sysKeyPermission != null && provider.GetAccessLevel(sysKeyPermission.AccessLevel_ID.Value) == null)
            {
                AzAccessLevel accessLevel = accessLevelList.FirstOrDefault(p => p.ID == sysKeyPermission.AccessLevel_ID);
                accessLevelList.Remove(accessLevel);
            }
        }

        /// <summary>
        /// True when a system key uses the access level of this name.
        /// </summary>
        public static bool IsAccessLevelInUseInDB(string name)
        {
            return AzSystemKeyPermissionProvider.GetInstance().IsAccessLevelAssigned(name);
        }

        #endregion

        #region Private methods

        private static void SaveAccessLevel(IAzSystemKeyPermissionProvider provider, AccessRecord rec)
        {
            AzAccessLevel accessLevel = provider.AddSaveAccessLevel(rec);
            // The saved level replaces its earlier copy, so the pages find the key's level in the list.
            AzAccessLevel oldAccessLevel = accessLevelList.FirstOrDefault(p => p.ID == accessLevel.ID);
            if (oldAccessLevel != null)
            {
                accessLevelList.Remove(oldAccessLevel);
            }
            accessLevelList.Add(accessLevel);
        }

        #endregion
    }
}
