/*
 * Defines a disposable unit of work that exposes an AzmanContext, Guid-keyed repositories for
 * access levels, system key permissions and member key permissions, and a Commit method returning
 * an int.
 */
using AzMan.EntityModel;
using System;

namespace ASKAdminLib
{
    public interface IAzSystemKeyPermissionRepository : IDisposable
    {
        AzmanContext Context
        {
            get;
        }

        int Commit();

        AzRepository<AzAccessLevel,Guid> AccessLevels
        {
            get;
        }

        AzRepository<AzSystemKeyPermission, Guid> SystemKeyPermissions
        {
            get;
        }

        AzRepository<AzMemberSystemKeyPermission, Guid> MemberSystemKeyPermissions
        {
            get;
        }
    }
}
