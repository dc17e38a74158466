/*
 * Manages the users and permissions of a role, where every operation takes the role name, so one
 * instance can serve any role. Users are added, checked and removed through the injected role
 * provider, and each user name is resolved to a member object through the membership store
 * provider singleton. Role permissions and system key permissions are read and written through an
 * AzPermissionRepository opened for each call, and each write commits before that repository is
 * disposed. Methods that write permission rows first turn the role name into a role id through
 * GetRoleId. The returned collections are read-only wrappers over lists built during the call, so
 * they show the store as it was at that moment.
 */
using AzMan.EntityModel;
using Pritatro.CommonCPS.ResourceRepository;
using System;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Linq;

namespace AzMan
{
    /*
     *  AZRole has 'n' AzRoleMember assigned
     *  AzRole has 'n' AzRolePermission assigned
     */
    internal sealed class AzRoleAssignment :
        AzAuthorizationStoreObjectBase,
        IAzRoleMemberContainer,
        IAzRolePermissionContainer,
        IAzRoleSystemKeyPermissionContainer
    {
        /// <summary>
        /// Supplied at construction; all role membership queries and changes in this class go
        /// through it.
        /// </summary>
        private IAzRoleProvider roleProvider;
        private string name;
        private string description;

        internal AzRoleAssignment(IAzRoleProvider provider)
        {
            roleProvider = provider;
            // The name is fixed here and the Name setter rejects changes, so it keeps this value
            // for the object's lifetime.
            this.name = "AzRoleAssignment";
            this.description = string.Empty;
        }

        #region Public Properties

        public override String Name
        {
            get { return name; }
            set
            {
                // Any attempt to rename throws, whatever value is passed.
                throw new NotSupportedException(Resources.Cannot_Update_Role_Name);
            }
        }

        public override string Description
        {
            get { return description; }
            // Starts empty and can be set freely, unlike Name.
            set { description = value; }
        }

        #endregion Public Properties

        #region Internal Methods

        /// <summary>
        /// Gets all Members contained in this Container
        /// </summary>
        /// <param name="roleName"></param>
        /// <returns></returns>
        internal ReadOnlyObservableCollection<AzRoleMember> GetRoleMembers(string roleName)
        {
            string[] users = null;
            ObservableCollection<AzRoleMember> tempList =
                new ObservableCollection<AzRoleMember>();
            try
            {
                // Exceptions from the provider propagate unchanged.
                users = roleProvider.GetUsersInRole(roleName);
            }
            catch (Exception) { throw; }

            // A null result from the provider gives an empty collection rather than an error.
            if (users != null)
            {
                foreach (string u in users)
                {
                    // GetAzMember returns null when no membership provider instance is available,
                    // and such a null is wrapped as-is. Each wrapper gets this container as its
                    // owner.
                    AzMember member = GetAzMember(u);
                    tempList.Add(new AzRoleMember(member, this));
                }
            }

            return new ReadOnlyObservableCollection<AzRoleMember>(tempList);
        }

        /// <summary>
        /// Gets RolePermissions
        /// </summary>
        /// <param name="roleName"></param>
        /// <returns></returns>
        internal ReadOnlyObservableCollection<AzRolePermission> GetRolePermissions(string roleName)
        {
            // Null, empty and whitespace-only names are rejected before any repository is opened.
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            ObservableCollection<AzRolePermission> tempList = new ObservableCollection<AzRolePermission>();

            using (AzPermissionRepository db = new AzPermissionRepository(DBOperation.Read))
            {
                // Rows are matched by the name of the related role, ordered by ID descending, and
                // materialized before the repository is disposed.
                var RolePermissionsList = db.RolePermissions.GetAll(p => p.aspnet_Roles.RoleName == roleName,x=>x.ID, SortOrder.Descending).ToList();

                if (RolePermissionsList == null) { throw new ArgumentNullException("RolePermissionsList"); }

                foreach (var rolePerm in RolePermissionsList)
                {
                    // Each row gets its AzPermission loaded by a separate query on Permission_ID,
                    // so a role with 4 permission rows costs 5 queries. When no permission
                    // matches, the property gets the default value.
                    rolePerm.AzPermission = db.Permissions.GetAll(p => p.ID == rolePerm.Permission_ID, x => x.ID, SortOrder.Descending).FirstOrDefault();

                    tempList.Add(rolePerm);
                }
            }

            return new ReadOnlyObservableCollection<AzRolePermission>(tempList);
        }

        /// <summary>
        /// Gets RoleSystemKeyPermissions
        /// </summary>
        /// <param name="roleName"></param>
        /// <returns></returns>
        internal ReadOnlyObservableCollection<AzRoleSystemKeyPermission> GetRoleSystemKeyPermissions(string roleName)
        {
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            ObservableCollection<AzRoleSystemKeyPermission> tempList =
                new ObservableCollection<AzRoleSystemKeyPermission>();

            using (AzPermissionRepository db = new AzPermissionRepository(DBOperation.Read))
            {
                // Uses the same role-name filter and ordering as GetRolePermissions, but returns
                // the rows without loading any related permission.
                var RoleSystemKeyPermissionsList =
                    db.RoleSystemKeyPermissions.GetAll(p => p.aspnet_Roles.RoleName == roleName,x=>x.ID, SortOrder.Descending).ToList();

                if (RoleSystemKeyPermissionsList == null) { throw new ArgumentNullException("RoleSysKeyPermissionsList"); }

                foreach (var rolePerm in RoleSystemKeyPermissionsList)
                {
                    tempList.Add(rolePerm);
                }
            }

            return new ReadOnlyObservableCollection<AzRoleSystemKeyPermission>(tempList);
        }
        
        #endregion Internal Methods

        #region IAzRoleMemberContainer Members

        /// <summary>
        /// Steps run in this order: validate the name, reject it if the provider already reports
        /// the user in the role, look the member up in the store, then add it through the provider.
        /// Any provider failure during the add is replaced by a generic exception naming the
        /// member, and the original exception is not attached.
        /// </summary>
        public AzRoleMember AddMember(string memberName, string roleName)
        {
            if (string.IsNullOrEmpty(memberName))
            {
                throw new ArgumentException("memberName");
            }

            if (ContainsMember(memberName, roleName))
            {
                throw new ArgumentException(Resources.AzMan_MemberAlreadyAdded + memberName);
            }

            // A member that is missing from the membership store is refused before the provider is
            // called.
            AzMember member = GetAzMember(memberName);

            if (member == null)
            {
                throw new Exception(Resources.User_Doesnt_Exist_Cant_Add_As_Member + memberName);
            }

            try
            {
                // The name from the store record is passed, not the caller's string.
                roleProvider.AddUserToRole(member.Name, roleName);
            }
            catch (Exception)
            {
                throw new Exception(Resources.Invalid_User_To_Add_To_Role + memberName);
            }

            return new AzRoleMember(member, this);
        }        

        /// <summary>
        /// Adds the given Member to this Container
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public AzRoleMember AddMember(AzMember member, string roleName)
        {
            // A null member is rejected here; a member with an empty name is rejected by the
            // string overload.
            if (member == null)
            {
                throw new ArgumentException("member");
            }

            // Checks for a duplicate here so the error names member.Name; the string overload then
            // checks again and looks the member up in the store a second time.
            if (ContainsMember(member.Name, roleName))
            {
                throw new ArgumentException(Resources.AzMan_MemberAlreadyAdded + member.Name);
            }

            AzRoleMember m = AddMember(member.Name, roleName);
            if (m == null)
            {
                throw new Exception(Resources.Could_Not_Add_Member_To_Role + member.Name);
            }

            return m;
        }

        /// <summary>
        /// Checks whether the given Member is contained in this Container
        /// </summary>
        /// <param name="memberName"></param>
        /// <returns></returns>
        public bool ContainsMember(string memberName, string roleName)
        {
            try
            {
                return roleProvider.IsUserInRole(memberName, roleName);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Deletes the specified Member from the Container
        /// </summary>
        /// <param name="memberName"></param>
        public void DeleteMember(string memberName, string roleName)
        {
            // DeleteMember requires the user to exist in the membership store. It does not check
            // whether the user is in the role and leaves that case to the provider.
            if (string.IsNullOrEmpty(memberName))
            {
                throw new ArgumentException("memberName");
            }

            if (GetAzMember(memberName) == null)
            {
                throw new Exception(Resources.Cannot_Delete_Nonexisting_User + memberName);
            }

            try
            {
                // Provider exceptions are rethrown unchanged, with their stack trace kept.
                roleProvider.RemoveUserFromRole(memberName, roleName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion IAzRoleMemberContainer Members

        #region IAzRolePermissionContainer Members

        /// <summary>
        /// Checks whether the given Permission is contained in this Container
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        public bool ContainsPermission(AzRolePermission permission)
        {
            bool contains = false;

            using (AzPermissionRepository db = new AzPermissionRepository(DBOperation.Read))
            {
                // Matches on the role-permission row's own ID, not on role or permission ids, so
                // it reports whether this exact row is in the store.
                var rolePerms = db.RolePermissions.GetAll(p => p.ID == permission.ID,x=>x.ID, SortOrder.Descending).ToList();
                if (rolePerms != null && rolePerms.Count > 0) { contains = true; }
            }

            return contains;
        }

        /// <summary>
        /// Commits the update at once. Any failure in Update or Commit is replaced by a generic
        /// exception, and the original details are lost.
        /// </summary>
        public void UpdateRolePermission(AzRolePermission permission)
        {
            using (AzPermissionRepository db = new AzPermissionRepository(DBOperation.Read))
            {
                try
                {
                    db.RolePermissions.Update(permission);    
                    db.Commit();
                }
                catch (Exception)
                {
                    throw new Exception(Resources.Could_not_update_Role_Permission);
                }
            }
        }

        #endregion IAzRolePermissionContainer Members

        #region IAzRoleSystemKeyPermissionContainer Members
        
        /// <summary>
        /// Resolves the role id, confirms no row yet links that role and key, then creates a row
        /// with a new ID and UTC creation and modification times, adds it and commits.
        /// </summary>
        public AzRoleSystemKeyPermission AddRoleSystemKeyPermission(AzSystemKeyPermission permission, string roleName)
        {
            if (permission == null) { throw new ArgumentNullException("permission"); }

            try
            {
                Guid roleId = GetRoleId(roleName);
                if (!ContainsSystemKeyPermission(permission, roleId))
                {
                    using (AzPermissionRepository db = new AzPermissionRepository(DBOperation.Read))
                    {
                        AzRoleSystemKeyPermission rolePermission = new AzRoleSystemKeyPermission
                        {
                            ID = Guid.NewGuid(),
                            Role_ID = roleId,
                            SystemKey_ID = permission.ID,
                            CreationDate = DateTime.UtcNow,
                            LastModifiedDate = DateTime.UtcNow
                        };
                        // Runs after every field is set and before the row is added.
                        rolePermission.UpdateCheckSum();
                        db.RoleSystemKeyPermissions.Add(rolePermission);
                        db.Commit();
                        return rolePermission;
                    }
                }
                else
                {
                    // This exception is also caught below, so callers receive it wrapped with the
                    // assignment-failed prefix.
                    throw new Exception(Resources.System_Key_Already_Assigned_To_Role);
                }
            }
            catch (Exception ex)
            {
                // Every failure becomes a general exception whose message is the resource prefix
                // plus the inner message; the inner exception object is not kept.
                throw new Exception(Resources.System_Key_Permission_Could_Not_Be_Assigned_To_Role + ex.Message);
            }
        }

        /// <summary>
        /// Checks whether the given SystemKeyPermission is contained in this Container
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        public bool ContainsSystemKeyPermission(AzSystemKeyPermission permission, string roleName)
        {
            // Resolves the role name to an id and delegates to the Guid overload. Any failure,
            // including the role lookup, becomes a generic could-not-process exception.
            bool contains = false;
            try
            {
                Guid roleId = GetRoleId(roleName);
                if (ContainsSystemKeyPermission(permission, roleId))
                {
                    contains = true;
                }
            }
            catch (Exception)
            {
                throw new Exception(Resources.Could_Not_Process_Request);
            }

            return contains;
        }

        /// <summary>
        /// Deletes the given SystemKeyPermission from this Container
        /// </summary>
        /// <param name="permission"></param>
        public void DeleteSystemKeyRolePermission(AzRoleSystemKeyPermission permission)
        {
            // Deletes by the row's ID. A row that is no longer in the store is skipped without
            // error.
            if (permission == null) { throw new ArgumentNullException("permission"); }

            using (AzPermissionRepository db = new AzPermissionRepository(DBOperation.Read))
            {
                try
                {
                    var exist = db.RoleSystemKeyPermissions.Exists(p => p.ID == permission.ID);
                    if (exist)
                    {
                        db.RoleSystemKeyPermissions.Remove(permission);
                        db.Commit();
                    }
                }
                catch (Exception)
                {
                    // Failures in the existence check, Remove or Commit all become one generic
                    // exception.
                    throw new Exception(Resources.Could_not_delete_SystemKeyRolePermission);
                }
            }
        }

        /// <summary>
        /// Deletes the given SystemKeyPermission from this Container
        /// </summary>
        /// <param name="permission"></param>
        public void DeleteSystemKeyRolePermission(AzSystemKeyPermission permission, string roleName)
        {
            // Works by key and role name rather than by row. If the role lacks the assignment it
            // throws, wrapped like any other failure. Every matching row, duplicates included, is
            // removed, and all are committed together.
            if (permission == null) { throw new ArgumentNullException("permission"); }

            try
            {
                Guid roleId = GetRoleId(roleName);

                if (ContainsSystemKeyPermission(permission, roleId))
                {

                    using (AzPermissionRepository db = new AzPermissionRepository(DBOperation.Read))
                    {
                        var rolePerms = db.RoleSystemKeyPermissions.GetAll(p => p.Role_ID == roleId
                                                                            && p.SystemKey_ID == permission.ID,x=>x.ID, SortOrder.Descending).ToList();
                        if (rolePerms != null && rolePerms.Count > 0)
                        {
                            foreach (AzRoleSystemKeyPermission rolePerm in rolePerms)
                            {
                                db.RoleSystemKeyPermissions.Remove(rolePerm);
                            }
                            // One commit for all removals, after the loop.
                            db.Commit();
                        }
                    }
                }
                else
                {
                    throw new Exception(Resources.System_Key_Perm_Not_Assigned_ToRole);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.System_Key_Could_Not_Be_Removed_From_Role + ex.Message);
            }
        }

        /// <summary>
        /// Checks whether the given SystemKeyPermission is contained in this Container
        /// </summary>
        /// <param name="perm"></param>
        /// <returns></returns>
        public bool ContainsSystemKeyPermission(AzSystemKeyPermission perm, Guid roleId)
        {
            // True when at least one row has both this role id and this key's ID.
            bool contains = false;
            using (AzPermissionRepository db = new AzPermissionRepository(DBOperation.Read))
            {
                var rolePerms = db.RoleSystemKeyPermissions.GetAll(p => p.Role_ID == roleId
                                                                    && p.SystemKey_ID == perm.ID,x=>x.ID, SortOrder.Descending).ToList();
                if (rolePerms != null && rolePerms.Count > 0) { contains = true; }
            }
            return contains;
        }

        #endregion IAzRoleSystemKeyPermissionContainer Members
                
        private Guid GetRoleId(string roleName)
        {
            // Queries AzmanContext directly rather than the repository. Returns Guid.Empty when no
            // role has this name.
            Guid roleId = Guid.Empty;

            using (AzmanContext db = new AzmanContext())
            {
                var role = db.aspnet_Roles.Where(p => p.RoleName == roleName).FirstOrDefault();
                if (role != null)
                {
                    roleId = role.RoleId;
                }
            }

            return roleId;
        }

        /// <summary>
        /// For every permission in the store, makes sure the role has a row, adding one with
        /// Granted false where it is missing. Existing rows are left unchanged whether granted or
        /// not, so a second run adds nothing. Example: with 5 permissions and 2 rows already
        /// present for the role, 3 rows are added.
        /// </summary>
        internal void AddDefaultPermissions(string roleName)
        {
            try
            {
                using (AzPermissionRepository db = new AzPermissionRepository(DBOperation.Read))
                {
                    var Permissions = db.Permissions.GetAll().ToList();

                    if (Permissions == null) { throw new Exception(Resources.Role_Permissions_Null); }

                    // Resolved once, before the loop, and reused for every permission.
                    Guid roleId = GetRoleId(roleName);

                    foreach (AzPermission permission in Permissions)
                    {
                        AzRolePermission rolePerm = db.RolePermissions.GetAll(p => p.Permission_ID == permission.ID
                                                                    && p.Role_ID == roleId,x=>x.ID, SortOrder.Descending).FirstOrDefault();
                        if (rolePerm == null)
                        {
                            rolePerm = new AzRolePermission
                            {
                                ID = Guid.NewGuid(),
                                Role_ID = roleId,
                                Permission_ID = permission.ID,
                                Granted = false,
                                CreationDate = DateTime.UtcNow,
                                LastModifiedDate = DateTime.UtcNow
                            };
                            db.RolePermissions.Add(rolePerm);
                            // The checksum is updated after Add and before Commit.
                            rolePerm.UpdateCheckSum();
                            // Commits once per added row, so if a later row fails, rows already
                            // committed stay saved while the error is wrapped and thrown.
                            db.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Resources._ErrorAddingDefaultPermissionsToRole + ex.Message);
            }
        }

        private AzMember GetAzMember(string name)
        {
            AzMember member = null;
            try
            {
                // The store provider is a shared instance. When it is null, the method returns
                // null instead of throwing.
                IAzSqlMembershipStoreProvider provider = AzSqlMembershipStoreProvider.GetInstance();
                if (provider != null)
                {
                    member = provider.GetMemberByName(name);
                }
            }
            catch (Exception)
            {
                // Any lookup failure is replaced by an exception naming the member; the original
                // is not attached.
                throw new Exception(String.Format("Error retriving the Member '{0}' from the store", name));
            }

            return member;
        }

        /// <summary>
        /// Removes every role permission row for the role and commits once after the loop; with no
        /// rows, nothing is removed.
        /// </summary>
        internal void DeleteAllRolePermissions(string roleName)
        {
            Guid roleId = GetRoleId(roleName);
            using (AzPermissionRepository db = new AzPermissionRepository(DBOperation.Read))
            {
                    foreach (var rolePerm in db.RolePermissions.GetAll(p => p.Role_ID == roleId,x=>x.ID, SortOrder.Descending).ToList())
                    {
                        db.RolePermissions.Remove(rolePerm);
                    }
                db.Commit();
            }
        }

        /// <summary>
        /// Same as DeleteAllRolePermissions, but for system key permission rows.
        /// </summary>
        internal void DeleteAllRoleSystemKeyPermissions(string roleName)
        {
            Guid roleId = GetRoleId(roleName);
            using (AzPermissionRepository db = new AzPermissionRepository(DBOperation.Read))
            {
                var rolePerms = db.RoleSystemKeyPermissions.GetAll(p => p.Role_ID == roleId,x=>x.ID, SortOrder.Descending).ToList();
                    foreach (var rolePerm in rolePerms)
                    {
                        db.RoleSystemKeyPermissions.Remove(rolePerm);
                    }
                db.Commit();
            }
        }
    }
}
