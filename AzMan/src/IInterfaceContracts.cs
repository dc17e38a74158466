using AzMan.EntityModel;
using System;
using System.Collections.ObjectModel;
using System.Security;

namespace AzMan
{
    #region AzManService

    /// <summary>
    /// Service contract for roles, members, permissions, access levels and store-wide settings;
    /// implementations sit above the role, membership and permission providers.
    /// </summary>
    public interface IAzManService
    {
        #region Role

        // Gets all roles (if scope is defined as Computer or User, then just filter those roles; 
        // if scope is defined as all, then no filter)
        System.Collections.Generic.List<AzRoleSummary> GetRoles(RoleType scope);

        // Gets roles only with were set Role.IsAssignable = true (for SuperAdmin role, does not include it)
        // For example, this method can be used for gettings a list of roles in AdminGui > RoleManagement > HavePermissions page
        System.Collections.Generic.List<AzRoleSummary> GetAssignableRoles(RoleType scope);

        /// <summary>
        /// Roles are addressed by name throughout this contract, so a role name acts as its key
        /// here.
        /// </summary>
        AzRoleSummary GetRole(String roleName);
        System.Collections.Generic.List<AzRoleSummary> GetRolesForUser(String userName);

        /// <summary>
        /// Argument order is role then user, the reverse of IAzRoleProvider.IsUserInRole; check the
        /// order when forwarding calls.
        /// </summary>
        bool IsUserInRole(String roleName, String userName);

        // Gets role members in one role
        ReadOnlyObservableCollection<AzRoleMember> GetRoleMembers(String roleName);
        ReadOnlyObservableCollection<AzRolePermission> GetRolePermissions(String roleName);
        ReadOnlyObservableCollection<AzRoleSystemKeyPermission> GetRoleSystemKeyPermissions(String roleName);

        void AddRole(String roleName, String description, RoleType scope);
        void UpdateRole(String roleName, String newDescription);
        void RemoveRole(String roleName);

        /// <summary>
        /// Argument order is role then user, the reverse of IAzRoleProvider.AddUserToRole.
        /// </summary>
        void AddUserToRole(String roleName, String userName);
        void AddUserToRole(String roleName, AzMember member);
        /// <summary>
        /// The flag defaults to false, so by default a removal that would leave no role management
        /// administrator is not allowed through this call.
        /// </summary>
        void RemoveUserFromRole(String roleName, String userName, bool whetherRemoveLastRMAdmin = false);

        /// <summary>
        /// Lets a caller check beforehand whether removing an admin member is allowed, instead of
        /// relying on the removal call.
        /// </summary>
        bool CanRemoveAdminMember();

        void UpdateRolePermission(AzRolePermission perm);
        /// <summary>
        /// Returns the link entity that was created so the caller can pass it to
        /// RemoveSystemKeyPermissionsFromRole later.
        /// </summary>
        AzRoleSystemKeyPermission AddSystemKeyPermissionToRole(String roleName, AzSystemKeyPermission sysKeyPerm);
        bool ContainsSystemKeyPermission(String roleName, AzSystemKeyPermission sysKeyPerm);
        void RemoveSystemKeyPermissionsFromRole(AzRoleSystemKeyPermission sysKeyRolePerm);

        #endregion

        #region Member

        System.Collections.Generic.List<AzMember> GetAllMembers();
        System.Collections.Generic.List<AzMember> GetMembers(MemberType type);
        AzMember GetMember(String memberName);
        /// <summary>
        /// The password is a SecureString and the member is inactive unless activate is true.
        /// </summary>
        AzMember AddMemberToStore(AzMember member, SecureString pswd, bool activate = false);

        /// <summary>
        /// By default the active flag is written back and the lock state is left as it is; pass
        /// true for flg_UnlockUser to also unlock.
        /// </summary>
        void UpdateMember(AzMember member, bool flg_UnlockUser = false, bool flg_UpdateUserActive = true);
        /// <summary>
        /// The name limits this to non-domain members; domain account passwords are not handled by
        /// this store.
        /// </summary>
        bool ResetNonDomainMemberPassword(String memberName, SecureString newPswd);

        /// <summary>
        /// Delete a memeber.
        /// </summary>
        /// <param name="memberName">member name</param>
        /// <param name="whetherRemoveLastRMAdmin">whether remove last role management role administrator</param>
        void DeleteMember(String memberName, bool whetherRemoveLastRMAdmin = false);

        System.Collections.Generic.List<AzMemberSystemKeyPermission> GetAllMemberSystemKeyPermissions();
        System.Collections.Generic.List<AzMemberSystemKeyPermission> GetMemberSystemKeyPermissions(String memberName);
        /// <summary>
        /// Removes by the link's Guid rather than by member and permission names.
        /// </summary>
        void RemoveMemberSystemKeyPermission(System.Guid memberSysKeyPermissionID);

        #endregion

        #region Permission

        System.Collections.Generic.List<AzSystemKeyPermission> GetAllSystemKeyPermissions();
        AzSystemKeyPermission GetSystemKeyPermission(System.Guid id);

        #endregion

        #region Access Level

        System.Collections.Generic.List<AzAccessLevel> GetAllAccessLevels();
        AzAccessLevel GetAccessLevel(Guid id);

        #endregion

        #region Authorization Store Setting

        /// <summary>
        /// Store-wide switches; the machine and user settings are read and written separately.
        /// </summary>
        bool GetMachineAuthorizationSetting();
        void UpdateMachineAuthorizationSetting(bool value);

        bool GetUserAuthorizationSetting();
        void UpdateUserAuthorizationSetting(bool value);

        /// <summary>
        /// Records whether the admin role has been set up, so setup logic can tell a first run from
        /// a later one.
        /// </summary>
        bool IsAdminRoleInitialized();
        void UpdateAdminRoleInitializationSetting(bool value);

        #endregion
    }

    #endregion

    #region AzSqlMembershipStore

    public interface IAzSqlMembershipStoreProvider
    {
        /// <summary>
        /// Only name, type, source and password are required; email, comment, the password question
        /// and its SecureString answer are optional.
        /// </summary>
        AzMember AddMember(String name, MemberType type, MemberSourceType source, SecureString pwd, bool activate = false, String email = null, String comment = null, String pwdQuestion = null, SecureString pwdAnswer = null);
        void RemoveMember(AzMember user);
        void RemoveMember(String id);
        void RemoveAllMembers();
        void UpdateMember(AzMember user, bool flg_UnlockUser = false, bool flg_UpdateUserActive = true);
        bool ResetMemberPassword(String userName, SecureString newPassword);

        System.Collections.Generic.List<AzMember> GetAllMembers();
        System.Collections.Generic.List<AzMember> GetMembers(MemberType memberType);
        AzMember GetMemberByName(String name);
    }

    #endregion

    #region AzSqlRoleProvider

    #region Role Member

    /// <summary>
    /// Internal container that links existing members to roles by name.
    /// </summary>
    internal interface IAzRoleMemberContainer
    {
        /// <summary>
        /// Add a user or a nt user group to a role
        /// </summary>
        /// <param name="member">a user or a member group</param>
        /// <param name="roleName">role name
        /// </param>
        /// <returns>a role member added</returns>
        AzRoleMember AddMember(AzMember member, String roleName);

        /// <summary>
        /// Add a user or a nt user group to a role
        /// </summary>
        /// <param name="memberName">a user or a member's name</param>
        /// <param name="roleName">role name
        /// </param>
        /// <returns>a role member added</returns>
        AzRoleMember AddMember(String memberName, String roleName);

        /// <summary>
        /// delete a user or a nt user group from a role
        /// Note: role name wouldn't be validated from azRole; thus call must know what role you want to delete
        /// </summary>
        /// <param name="memberName">a user or a member group</param>
        /// <param name="roleName">the role name that this member is in</param>
        void DeleteMember(String memberName, String roleName);

        /// <summary>
        /// Tests membership in one named role only.
        /// </summary>
        bool ContainsMember(String memberName, String roleName);

        // Role-member(user/nt user group) related methods
    }

    #endregion

    #region Role Assignment

    // Role-assignment related methods
    internal interface IAzRoleAssignmentContainer
    {
        // Role-assignment related methods; 

        void CreateRoleAssignment(String roleName, String description, RoleType type);

        /// <summary>
        /// Takes only the role name, so the role name alone identifies the assignment to remove.
        /// </summary>
        void DeleteRoleAssignment(String roleName);
    }

    #endregion

    #region Role

    public interface IAzRoleProvider
    {
        // Role related methods
        void CreateRole(String roleName, String description, RoleType type);
        /// <summary>
        /// The flag decides whether a role that still has members may be deleted; the result
        /// reports whether a deletion took place.
        /// </summary>
        bool DeleteRole(String roleName, bool throwOnPopulatedRole);
        void UpdateRoleDescription(String roleName, String description);

        bool RoleExists(String roleName);
        System.Collections.Generic.List<AzRoleSummary> GetAllRoles();

        void AddUserToRole(String userName, String roleName);
        void RemoveUserFromRole(String userName, String roleName);

        /// <summary>
        /// Returns member names only, unlike the other queries, which return entity summaries.
        /// </summary>
        String[] GetUsersInRole(String roleName);
        System.Collections.Generic.List<AzRoleSummary> GetRolesForUser(String userName);

        bool IsUserInRole(String userName, String roleName);
    }

    #endregion

    #endregion

    #region AzSqlPermissionProvider

    #region Role Permission

    internal interface IAzRolePermissionContainer
    {
        void UpdateRolePermission(AzRolePermission permission);

        bool ContainsPermission(AzRolePermission permission);
    }

    public interface IAzPermissionProvider
    {
        System.Collections.Generic.List<AzPermission> GetAllPermissions();
        System.Collections.Generic.List<AzPermission> GetRolePermissions(Guid roleId);

        /// <summary>
        /// Takes the aspnet_Roles entity rather than a role name or id.
        /// </summary>
        AzRolePermission AddRolePermission(aspnet_Roles role, AzPermission permission);

        void UpdateRolePermission(AzRolePermission permission);

        void DeleteRolePermission(AzRolePermission permission);
        /// <summary>
        /// Takes the ids of the role and of the permission, both Guids.
        /// </summary>
        void DeleteRolePermission(Guid roleId, Guid permId);
    }

    #endregion

    #region Role System Key Permission

    internal interface IAzRoleSystemKeyPermissionContainer
    {
        AzRoleSystemKeyPermission AddRoleSystemKeyPermission(AzSystemKeyPermission permission, String roleName);

        void DeleteSystemKeyRolePermission(AzRoleSystemKeyPermission permission);
        void DeleteSystemKeyRolePermission(AzSystemKeyPermission permission, String roleName);

        /// <summary>
        /// Looks up by role id, while the add and delete methods take a role name.
        /// </summary>
        bool ContainsSystemKeyPermission(AzSystemKeyPermission permission, Guid roleId);
    }

    #endregion

    #endregion
}
