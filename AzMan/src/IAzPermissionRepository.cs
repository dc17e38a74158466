/*
 * Declares a disposable internal contract exposing an AzmanContext, a Commit returning Int32, and
 * four Guid-keyed repositories for role, system-key and member permissions.
 */
using AzMan.EntityModel;
using System;

namespace AzMan
{
    internal interface IAzPermissionRepository: IDisposable
    {
        AzmanContext Context { get; }
        Int32 Commit();

        AzRepository<AzPermission, Guid> Permissions { get; }
        AzRepository<AzRolePermission, Guid> RolePermissions { get; }
        AzRepository<AzRoleSystemKeyPermission, Guid> RoleSystemKeyPermissions { get; }
        AzRepository<AzMemberSystemKeyPermission, Guid> MemberSystemKeyPermissions { get; }
    }
}
