/*
 * Defines a disposable contract for storing and querying system key permissions, member key
 * permissions and access levels. It also defines an event handler delegate that carries only the
 * sender. A permission can be added either from separate fields plus an AccessRecord or from a
 * ready-made entity, and it can be updated the same two ways. Access levels can be fetched or
 * deleted by Guid or by name, and IsAccessLevelAssigned reports on a name.
 */
using System;
using System.Collections.Generic;
using AzMan.EntityModel;
using ASK.Core;

namespace ASKAdminLib
{
    public delegate void AccessLevelChangedEventHandler(object sender);

    public interface IAzSystemKeyPermissionProvider : IDisposable
    {
        /// <summary>
        /// serialNumber defaults to null when omitted, and expDate is nullable alongside the
        /// neverExpires flag.
        /// </summary>
        AzSystemKeyPermission AddSystemKeyPermission(string name, int systemId, int systemType, AccessRecord rec, bool neverExpires, DateTime? expDate, int source, string serialNumber = null);

        AzSystemKeyPermission AddSystemKeyPermission(AzSystemKeyPermission sysKeyPermission);

        AzSystemKeyPermission UpdateSystemKeyPermission(AzSystemKeyPermission sysKeyPermission);

        AzSystemKeyPermission UpdateSystemKeyPermission(AzSystemKeyPermission sysKeyPermission, string name, AccessRecord rec, bool neverExpires, System.DateTime? expDate);

        List<AzSystemKeyPermission> GetSystemKeyPermissions();

        List<AzSystemKeyPermission> GetDetailedSystemKeyPermissions();

        List<AzSystemKeyPermission> GetLimitedSystemKeyPermission();

        /// <summary>
        /// This overload narrows the parameterless GetSystemKeyPermissions to one name.
        /// </summary>
        List<AzSystemKeyPermission> GetSystemKeyPermissions(string name);

        AzSystemKeyPermission GetSystemKeyPermission(Guid sysKeyPermissionID);

        void DeleteSystemKeyPermission(Guid sysKeyPermissionID);

        List<AzMemberSystemKeyPermission> GetMemberSystemKeyPermissions();

        List<AzMemberSystemKeyPermission> GetMemberSystemKeyPermissions(string memberName);

        void DeleteMemberSystemKeyPermission(Guid id);        

        AzAccessLevel AddSaveAccessLevel(AccessRecord rec);

        AzAccessLevel AddAccessLevel(AzAccessLevel accessLevel);

        AzAccessLevel AddDefaultAccessLevels(string name, string fldCode);

        List<AzAccessLevel> GetAccessLevels();

        AzAccessLevel GetAccessLevel(Guid accessLevelID);

        AzAccessLevel GetAccessLevel(string name);

        AzAccessLevel UpdateAccessLevel(AzAccessLevel accessLevel);

        bool IsAccessLevelAssigned(string name);

        void DeleteAccessLevel(Guid accessLevelID);

        /// <summary>
        /// Mirrors the name-based GetAccessLevel lookup for deletion.
        /// </summary>
        void DeleteAccessLevel(string name);

    }
}
