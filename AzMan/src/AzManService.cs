using AzMan.EntityModel;
using Pritatro.CommonCPS.ResourceRepository;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Transactions;

namespace AzMan
{
    /// <summary>
    /// Singleton facade over AzAuthorizationStoreProvider. It validates arguments, then calls the
    /// provider. Most methods replace provider exceptions with a new Exception carrying a resource
    /// message.
    /// </summary>
    public class AzManService : IAzManService
    {
        /// <summary>
        /// Set on the first call to GetInstance and returned unchanged on every later call.
        /// </summary>
        private static AzManService instance;

        /// <summary>
        /// Locks the creation of the instance, so that two first calls at once get one instance.
        /// </summary>
        private static readonly object instanceLock = new object();

        private AzAuthorizationStoreProvider azmanStoreProvider;

        /// <summary>
        /// Private so that instances come only from GetInstance. The provider is looked up once,
        /// here, and reused by every method.
        /// </summary>
        private AzManService()
        {
            try
            {
                //Get Azman Store Provider instance which is connected to DB withing the Framework
                azmanStoreProvider = AzAuthorizationStoreProvider.GetInstance();
                // A null provider would make every later call fail with NullReferenceException, so
                // it is rejected here.
                if (azmanStoreProvider == null)
                {
                    throw new Exception(string.Format(Resources.RMSU_Error_Could_not_initialize_DB));
                }
            }
            catch (Exception e)
            {
                // Every failure ends here with the same DB initialisation message, including the
                // null case thrown just above. The original exception is not attached.
                throw new Exception(string.Format(Resources.RMSU_Error_Could_not_initialize_DB));
            }
        }

        /// <summary>
        /// Returns the instance of RMAzManService
        /// </summary>
        /// <returns></returns>
        public static AzManService GetInstance()
        {
            // The constructor and the provider lookup run only on the first call. Later calls
            // return the same object without touching the database.
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new AzManService();
                }
            }
            return instance;
        }

        #region Role

        /// <summary>
        /// Returns the List of Roles for the specified Scope/RoleType
        /// </summary>
        /// <param name="scope"></param>
        /// <returns></returns>
        public List<AzRoleSummary> GetRoles(RoleType scope)
        {
            //Validate scope
            if (!Enum.IsDefined(typeof(RoleType), scope))
            {
                // Enum.IsDefined rejects numbers that match no RoleType member, for example a cast
                // integer. Such a value is reported as ArgumentNullException with the scope
                // message.
                throw new ArgumentNullException(Resources.Role_Scope_Cannot_Be_Null);
            }

            // Every role is fetched and then filtered in memory by Type.
            return azmanStoreProvider.RoleProvider.GetAllRoles().Where(p => p.Type == scope).ToList();
        }

        /// <summary>
        /// Returns the List of Assignable Roles for the specified Scope/RoleType
        /// </summary>
        /// <param name="scope"></param>
        /// <returns></returns>
        public List<AzRoleSummary> GetAssignableRoles(RoleType scope)
        {
            //Validate scope
            if (!Enum.IsDefined(typeof(RoleType), scope))
            {
                throw new ArgumentNullException(Resources.Role_Scope_Cannot_Be_Null);
            }

            // AddMemberToStore puts every new machine into AllMachines and every new user into
            // AllUsers. These two roles are therefore left out of the roles offered for manual
            // assignment.
            var unAssignableRole = new string[]{
                AzDefinitions.AllMachines,
                AzDefinitions.AllUsers            
            };

            // The names are compared with default string equality, so the exclusion is exact and
            // case-sensitive.
            return azmanStoreProvider.RoleProvider.GetAllRoles().Where(p => p.Type == scope && (!unAssignableRole.Contains(p.Name))).ToList();
        }

        /// <summary>
        /// Get All Roles for the given username
        /// </summary>
        /// <param name="userName">Username for which the roles are needed</param>
        /// <returns>List of Roles for the given username</returns>
        public List<AzRoleSummary> GetRolesForUser(string userName)
        {
            //Validate userName
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrEmpty(userName))
            {
                // Null, empty and whitespace-only names, for example "  ", are all rejected before
                // the provider is called.
                throw new ArgumentNullException(Resources.AzMan_UserNameCannotBeNullOrBlank);
            }

            return azmanStoreProvider.RoleProvider.GetRolesForUser(userName);
        }

        /// <summary>
        /// Will check whether the given username is a member of the given roles
        /// </summary>
        /// <param name="roleName">Name of the Role</param>
        /// <param name="userName">Username to check whether he is a member of the given role</param>
        /// <returns>boolean value indicating whether the given user is part of the role</returns>
        public bool IsUserInRole(string roleName, string userName)
        {
            //Validating role name
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            //Validate userName
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException(Resources.AzMan_UserNameCannotBeNullOrBlank);
            }

            // The provider takes the user name first and the role name second, the reverse of this
            // method's parameters.
            return azmanStoreProvider.RoleProvider.IsUserInRole(userName, roleName);
        }

        /// <summary>
        /// Get role details for the roleName passed
        /// </summary>
        /// <param name="roleName">Role Name</param>
        /// <returns>Role details for the passed Role Name</returns>
        public AzRoleSummary GetRole(string roleName)
        {
            //Validating RoleName
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            AzRoleSummary resultRole = null;
            List<AzRoleSummary> allRolesList = azmanStoreProvider.RoleProvider.GetAllRoles();

            //Get the role
            if (allRolesList != null)
            {
                // Exact, case-sensitive name match. If several roles share the name, the first one
                // in the provider's list is used.
                resultRole = allRolesList.Where(p => p.Name == roleName).FirstOrDefault();
            }

            if (resultRole == null)
            {
                // Both an unknown role name and a null list from the provider end here, so this
                // method never returns null.
                throw new Exception(Resources.Role_not_found);
            }

            return resultRole;
        }

        /// <summary>
        /// Will return the members (Users / Machines) of the specified Role
        /// </summary>
        /// <param name="roleName">Role Name</param>
        /// <returns>Members of the specified Role</returns>
        public ReadOnlyObservableCollection<AzRoleMember> GetRoleMembers(string roleName)
        {
            //Validating RoleName
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            // Role name is checked only for blankness here. What happens for an unknown role is
            // decided by the provider.
            return azmanStoreProvider.RoleAssignment.GetRoleMembers(roleName);
        }

        /// <summary>
        /// Will Return Role Permissions for the given Role Name
        /// </summary>
        /// <param name="roleName"></param>
        /// <returns></returns>
        public ReadOnlyObservableCollection<AzRolePermission> GetRolePermissions(string roleName)
        {
            //Validating RoleName
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            return azmanStoreProvider.RoleAssignment.GetRolePermissions(roleName);
        }

        /// <summary>
        /// Will Return Role System Key Permissions for the given Role Name
        /// </summary>
        /// <param name="roleName"></param>
        /// <returns></returns>
        public ReadOnlyObservableCollection<AzRoleSystemKeyPermission> GetRoleSystemKeyPermissions(string roleName)
        {
            //Validating RoleName
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            return azmanStoreProvider.RoleAssignment.GetRoleSystemKeyPermissions(roleName);
        }

        /// <summary>
        /// Wil help to Add New Role to the System
        /// </summary>
        /// <param name="roleName">Role Name</param>
        /// <param name="description">Role Description</param>
        /// <param name="scope">Role Type Scope - Assignable / System</param>        
        public void AddRole(string roleName, string description, RoleType scope)
        {
            //Validating role
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            try
            {
                // The provider creates the role with its scope. Each provider exception type below
                // maps to its own resource message.
                azmanStoreProvider.CreateRoleAssignment(roleName, description, scope);
            }
            catch (ArgumentNullException)
            {
                throw new Exception(string.Format(Resources.RMSU_Error_Could_not_create_role_RoleName_null));
            }
            catch (InvalidEnumArgumentException)
            {
                // The rejected scope is appended to the message, for example "<message> - 7" for
                // an undefined numeric value.
                throw new Exception(string.Format("{0} - {1}", Resources.RMSU_Error_Invalid_Role_Type, scope.ToString()));
            }
            catch (InvalidOperationException ex)
            {
                string exceptionMessage = String.Empty;
                // The provider reports a duplicate name through the exception message, which must
                // equal the enum member's name text. This comparison depends on that exact string.
                if (ex.Message == InvalidOpException.RoleNameExist.ToString())
                {
                    exceptionMessage = string.Format(Resources.RMSU_Error_RoleName_Already_Exist);
                }
                else
                {
                    exceptionMessage = string.Format(Resources.RMSU_Error_Could_not_create_role_Invalid_operation);
                }
                throw new Exception(exceptionMessage);
            }
            catch (Exception)
            {
                // Any other provider failure maps to the generic create-role message.
                throw new Exception(string.Format(Resources.RMSU_Error_Could_not_create_role));
            }
        }

        /// <summary>
        /// Wil help to Update Existing Role's Description
        /// </summary>
        /// <param name="roleName">Role Name</param>
        /// <param name="newDescription">New Role Description</param>
        public void UpdateRole(string roleName, string newDescription)
        {
            //Validating role name
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            try
            {
                // newDescription is not checked and is passed to the provider as given, including
                // null or empty.
                azmanStoreProvider.RoleProvider.UpdateRoleDescription(roleName, newDescription);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.RMSU_Error_Could_not_update_role));
            }
        }

        /// <summary>
        /// Will help to Remove an Existing Role
        /// </summary>
        /// <param name="roleName">Role Name</param>
        public void RemoveRole(string roleName)
        {
            //Validating role name
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            try
            {
                azmanStoreProvider.DeleteRoleAssignment(roleName);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.RMSU_Error_Could_not_delete_role));
            }
        }

        /// <summary>
        /// Will help to add a Member (Username) to the Role
        /// </summary>
        /// <param name="roleName">Role Name</param>
        /// <param name="userName">Username to add to role</param>
        public void AddUserToRole(string roleName, string userName)
        {
            //Validating role name
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            //Validate userName
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException(Resources.AzMan_UserNameCannotBeNullOrBlank);
            }

            //Check whether role present
            if (azmanStoreProvider.RoleProvider.RoleExists(roleName))
            {
                try
                {
                    azmanStoreProvider.RoleAssignment.AddMember(userName, roleName);
                }
                catch (Exception ex)
                {
                    // A bare throw rethrows the provider exception unchanged, with its stack
                    // trace.
                    throw;
                }
            }
            else
            {
                throw new Exception(Resources.Role_not_found);
            }
        }

        /// <summary>
        /// Will help to add a Member to the Role
        /// </summary>
        /// <param name="roleName">Role Name</param>
        /// <param name="member">Member to add to role</param>
        public void AddUserToRole(string roleName, AzMember member)
        {
            //Validating role name
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            //Validate member
            if (member == null)
            {
                // A null member is rejected with the parameter name "User".
                throw new ArgumentNullException("User");
            }

            //Check whether role present
            if (azmanStoreProvider.RoleProvider.RoleExists(roleName))
            {
                try
                {
                    azmanStoreProvider.RoleAssignment.AddMember(member, roleName);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Will help to remove a Member (Username) from the Role
        /// </summary>
        /// <param name="roleName">Role Name</param>
        /// <param name="userName">Username to remove from role</param>
        /// <param name="whetherRemoveLastRMAdmin">Whether flag to override RMAdmin role check true/false</param>
        public void RemoveUserFromRole(string roleName, string userName, bool whetherRemoveLastRMAdmin = false)
        {
            //Validating role name
            if (string.IsNullOrWhiteSpace(roleName) || string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(Resources.RoleName_Cannot_Be_Null);
            }

            //Validating username
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException(Resources.AzMan_UserNameCannotBeNullOrBlank);
            }

            //Check whether role present
            if (azmanStoreProvider.RoleProvider.RoleExists(roleName))
            {
                //Check whether the role to be deleted is RMAdmin,
                //if yes then check whether there is any other RMAdmin
                //If No, then throw exception, else delete the RmAdmin'
                if (roleName == AzDefinitions.RMAdministrator && !whetherRemoveLastRMAdmin && (!CanRemoveAdminMember()))
                {
                    // The guard applies only to the exact name "RM Administrator" and only when
                    // the override flag is false. The message is the enum member's name, so
                    // DeleteMember can recognise it by string comparison. The guard does not check
                    // that userName is actually in the role.
                    throw new InvalidOperationException(InvalidOpException.CannotRemoveLastAdmin.ToString());
                }

                // Reached only for an existing role. For an unknown role the method returns
                // without doing anything.
                try
                {
                    azmanStoreProvider.RoleAssignment.DeleteMember(userName, roleName);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Whether RM Admin members count reaches one after removing one
        /// </summary>
        /// <returns>whether RM Admin members count reaches one</returns>
        /// <exception cref="System.NullReferenceException">
        /// Invalid Function Argument
        /// </exception> 
        ///  <exception cref="System.Exception">
        /// Generic Exception
        /// </exception> 
        public bool CanRemoveAdminMember()
        {
            // The count is taken before removal. With 2 admins this returns true, leaving 1 after
            // the delete. With 1 admin it returns false, so the last admin stays.
            bool whetherAdminLeftInSystem = false;

            //If Admin count is more than 1, then only allow deletion
            //else throw exception - Atleast 1 RM Admin should be present
            if (GetRoleMembers(AzDefinitions.RMAdministrator).Count > 1)
            {
                whetherAdminLeftInSystem = true;
            }

            return whetherAdminLeftInSystem;
        }


        #region PermissionsContent

        /// <summary>
        /// Passes the permission to the provider unchanged. Only null is rejected here.
        /// </summary>
        public void UpdateRolePermission(AzRolePermission perm)
        {
            //Validating input
            if (perm == null)
            {
                throw new ArgumentNullException("Role Permission");
            }

            try
            {
                azmanStoreProvider.RoleAssignment.UpdateRolePermission(perm);
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Will help to Add a System Key Permission to the Role
        /// </summary>
        /// <param name="roleName">Role Name</param>
        /// <param name="sysKeyPerm">System key permission to add to the role</param>
        public AzRoleSystemKeyPermission AddSystemKeyPermissionToRole(string roleName, AzSystemKeyPermission sysKeyPerm)
        {
            //Validate role name            
            AzRoleSystemKeyPermission roleSysKeyPerm = null;
            // Only null and empty are rejected here. A whitespace-only name goes on to RoleExists,
            // unlike the role methods above.
            if ((string.IsNullOrEmpty(roleName)))
            {
                throw new ArgumentNullException(Resources.AzMan_RoleNameCannotBeNullOrBlank);
            }

            //Validate Sys Key Perm
            if (sysKeyPerm == null)
            {
                throw new ArgumentNullException(Resources.System_Key_Perm_Cannot_Be_Null);
            }

            //Check whether role present
            if (azmanStoreProvider.RoleProvider.RoleExists(roleName))
            {
                try
                {
                    roleSysKeyPerm = azmanStoreProvider.RoleAssignment.AddRoleSystemKeyPermission(sysKeyPerm, roleName);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            // Null when the role does not exist. Otherwise this is whatever the provider returned.
            return roleSysKeyPerm;
        }

        /// <summary>
        /// Whether Role already has System Key Permission set
        /// </summary>
        /// <param name="roleName"></param>
        /// <param name="sysKeyPerm"></param>
        /// <returns> Whether System Key Permission exists for the Role </returns>
        public bool ContainsSystemKeyPermission(string roleName, AzSystemKeyPermission sysKeyPerm)
        {
            bool systemKeyPermissionExists = false;

            //Validate role name            
            if ((string.IsNullOrEmpty(roleName)))
            {
                throw new ArgumentNullException(Resources.AzMan_RoleNameCannotBeNullOrBlank);
            }

            //Validate Sys Key Perm
            if (sysKeyPerm == null)
            {
                throw new ArgumentNullException(Resources.System_Key_Perm_Cannot_Be_Null);
            }

            //Check whether role present
            if (azmanStoreProvider.RoleProvider.RoleExists(roleName))
            {
                try
                {
                    systemKeyPermissionExists = azmanStoreProvider.RoleAssignment.ContainsSystemKeyPermission(sysKeyPerm, roleName);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            // False both when the role does not exist and when the role lacks the permission.
            // Callers cannot tell these two cases apart from the result.
            return systemKeyPermissionExists;
        }

        /// <summary>
        /// Will remove the System Key Permission from the Role atomically.
        /// This will internally remove the Role Permission also for the same Role, 
        /// in addition to this process.
        /// </summary>
        /// <param name="sysKeyRolePerm">Role System Key Permission to remove</param>
        /// <exception cref="System.Exception">
        /// Generic Exception
        /// </exception> 
        ///  <exception cref="System.ArgumentNullException">
        /// Non Nullable Value Exception
        /// </exception> 
        ///  <exception cref="System.InvalidOperationException">
        /// Invalid Operation
        /// </exception> 
        ///  <exception cref="System.Data.UpdateException">
        /// Error occured while updating context to Database
        /// </exception>
        public void RemoveSystemKeyPermissionsFromRole(AzRoleSystemKeyPermission sysKeyRolePerm)
        {
            //Validate Sys Key Perm
            if (sysKeyRolePerm == null)
            {
                // Null is rejected before the provider is called. Provider exceptions propagate
                // unchanged.
                throw new ArgumentNullException(Resources.System_Key_Role_Perm_Cannot_Be_Null);
            }

            try
            {
                azmanStoreProvider.RoleAssignment.DeleteSystemKeyRolePermission(sysKeyRolePerm);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion PermissionsContent

        #endregion Role


        #region Member

        /// <summary>
        /// Get All Membership List, irrespective of the Type (Workstation/Machine, User)
        /// </summary>        
        /// <returns>List of Aggregated Membership Type Object</returns>
        public List<AzMember> GetAllMembers()
        {
            List<AzMember> allMembersToReturn = null;

            try
            {
                // Provider exceptions become a generic message. A null list from the provider is
                // returned as is.
                allMembersToReturn = azmanStoreProvider.MembershipStoreProvider.GetAllMembers();
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Could_not_retrieve_members);
            }

            return allMembersToReturn;
        }

        /// <summary>
        /// Get All Membership List of users / machines
        /// </summary>
        /// <param name="type">Membership Type (users / machines)</param>
        /// <returns>List of Specified Membership Type</returns>
        public List<AzMember> GetMembers(MemberType type)
        {
            List<AzMember> membersToReturn = null;

            //Validate enum argument value type
            if (!Enum.IsDefined(typeof(MemberType), type))
            {
                // Undefined numeric values are rejected before the provider is called.
                throw new InvalidEnumArgumentException("type", (int)type, typeof(MemberType));
            }

            try
            {
                membersToReturn = azmanStoreProvider.MembershipStoreProvider.GetMembers(type);
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Could_not_retrieve_users);
            }

            return membersToReturn;
        }

        /// <summary>
        /// Add new member (Workstation/Machine or User) to Database with associated Membership details
        /// </summary>
        /// <param name="member">Member Details with Type</param>
        /// <param name="pswd">Secure Password</param>
        /// <param name="activate">to Activate the member or not</param>
        /// <returns>Added User Reference</returns>
        public AzMember AddMemberToStore(AzMember member, SecureString pswd, bool activate = false)
        {
            AzMember addedMember = null;
            string roleName = null;

            if (member == null)
            {
                throw new ArgumentNullException("member");
            }

            if (pswd == null)
            {
                throw new ArgumentNullException("pswd");
            }

            // The member type decides which catch-all role the new member joins. Any other type is
            // rejected before anything is written.
            if (MemberType.Machine == member.Type)
            {
                roleName = AzDefinitions.AllMachines;
            }
            else if (MemberType.User == member.Type)
            {
                roleName = AzDefinitions.AllUsers;
            }
            else
            {
                throw new ArgumentOutOfRangeException("member.Type");
            }

            try
            {
                // The member insert and the role membership are committed together only if
                // Complete runs. Disposing the scope without Complete rolls back the work enlisted
                // in it.
                using (var scope = new TransactionScope())
                {
                    // The last two arguments are always null from this method.
                    addedMember = azmanStoreProvider.MembershipStoreProvider.AddMember(member.Name, member.Type, member.Source, pswd, activate, member.Email, member.Comment, null, null);
                    // When the provider returns null, Complete is never called, the scope rolls
                    // back, and the method returns null.
                    if (addedMember != null)
                    {
                        //We have added the member, next we need to add him to the "AllUsers" or "AllMachines" role
                        //If we fail, we should remove the member from the membership store and throw an exception

                        //individual processes are transactional in itself, no need to nested them inside another transaction scope here.
                        AddUserToRole(roleName, addedMember);

                        //  * Transaction Complete was not invoked if any Exception was raised above.
                        //  * Once it is invoked, the transaction will be committed atomically, unless any subsequent exceptions raised.                                                                  
                        scope.Complete();
                    }
                }
            }
            catch (Exception ex)
            {
                //If we have failed to add User or Machine reference into Membership Store
                //throw original exception
                if (ex.Message.Contains(Resources.AzMan_MemberAlreadyAdded))
                {
                    // A duplicate member is recognised by its message containing the resource
                    // text, and is rethrown unchanged. Every other failure, including one from the
                    // role step, becomes the generic message below.
                    throw;
                }

                //If adding the to the specified role failed for reason not identifiable
                throw new Exception(Resources.User_could_not_be_added);
            }

            // Null when the provider returned null. Otherwise this is the stored member.
            return addedMember;
        }

        /// <summary>
        /// Updates member's email, comments and enable/disable active status
        /// </summary>
        /// <param name="member">Member Object</param>
        public void UpdateMember(AzMember member, bool flg_UnlockUser = false, bool flg_UpdateUserActive = true)
        {
            if (member == null)
            {
                throw new ArgumentNullException("member");
            }
            try
            {
                // With the defaults, the member is not unlocked and the active status is updated
                // from the member object.
                azmanStoreProvider.MembershipStoreProvider.UpdateMember(member, flg_UnlockUser, flg_UpdateUserActive);
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.User_not_updated);
            }
        }

        /// <summary>
        /// Resets the User Specific Membership Password
        /// </summary>
        /// <param name="memberName">Membership Provider User Instance</param>
        /// <param name="newPswd">New Secure Password</param>
        /// <returns>Whether Reset succeeded or failed</returns>
        public bool ResetNonDomainMemberPassword(string memberName, SecureString newPswd)
        {
            if (String.IsNullOrEmpty(memberName))
            {
                throw new ArgumentNullException("memberName");
            }

            if (newPswd == null)
            {
                throw new ArgumentNullException("password");
            }

            try
            {
                // The provider's boolean result is returned. Only exceptions are replaced by the
                // resource message.
                return azmanStoreProvider.MembershipStoreProvider.ResetMemberPassword(memberName, newPswd);
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.User_password_not_updated);
            }
        }


        /// <summary>
        /// Delete the given member (either machine or user) from all the Roles and Membership,
        /// before cleaning up
        /// </summary>
        /// <param name="memberName">Member name of either type (machine or user)</param>
        public void DeleteMember(string memberName, bool whetherRemoveLastRMAdmin = false)
        {
            if (String.IsNullOrEmpty(memberName))
            {
                throw new ArgumentNullException("memberName");
            }

            try
            {
                // The steps run in a fixed order: role links first, then member permissions, then
                // the membership record. Links and permissions that refer to the member are gone
                // before the member itself is deleted. Any exception skips Complete, and the whole
                // scope rolls back.
                using (var scope = new TransactionScope())
                {
                    //First removing member itself from all the roles which the member is attached
                    try
                    {
                        //Get List of roles and iterate and call removefromrole for each role name
                        var rolesForMember = GetRolesForUser(memberName);

                        //Remove User from all the roles
                        foreach (var role in rolesForMember)
                        {
                            //Remove the User from Role
                            RemoveUserFromRole(role.Name, memberName, whetherRemoveLastRMAdmin);
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        //If we have failed due to Admin Role
                        string exceptionMessage = String.Empty;
                        // RemoveUserFromRole raises the last-admin refusal as an
                        // InvalidOperationException whose message is the enum member's name. Any
                        // other InvalidOperationException gets the generic role-removal message.
                        if (ex.Message == InvalidOpException.CannotRemoveLastAdmin.ToString())
                        {
                            exceptionMessage = Resources.Error_Cannot_Remove_Last_Admin;
                        }
                        else
                        {
                            //If we have failed due to "all other reasons"  
                            exceptionMessage = Resources.Unable_To_Remove_User_From_Roles;
                        }
                        // This is thrown inside the scope. The outer catch then wraps it again by
                        // appending its message to User_not_updated.
                        throw new Exception(exceptionMessage);
                    }
                    catch (Exception ex)
                    {
                        //If we have failed due to "all other reasons"                    
                        throw new Exception(Resources.Unable_To_Remove_User_From_Roles);
                    }

                    //Next we need to remove Member specific permissions, if any exist
                    try
                    {
                        //Get List of user specific permissions for removal
                        List<AzMemberSystemKeyPermission> allMemberSysKeyPerms = GetMemberSystemKeyPermissions(memberName);
                        // A null list from the provider means there is nothing to remove, and the
                        // step is skipped.
                        if (allMemberSysKeyPerms != null)
                        {
                            foreach (var sysKeyPerm in allMemberSysKeyPerms)
                            {
                                //Remove the System Key Permission from the Member
                                RemoveMemberSystemKeyPermission(sysKeyPerm.ID);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        //If we have failed due to "all other reasons"                    
                        throw new Exception(Resources.Unable_To_Remove_User_Specific_SysKeys);
                    }


                    try
                    {
                        /*Next we need to delete the membership details as well, 
                        let the provider internally decide what needs to be done,
                        we just need to take care of errors here, if any*/
                        azmanStoreProvider.MembershipStoreProvider.RemoveMember(memberName);

                        //* Transaction Complete was not invoked if any Exception was raised above.
                        //* Once it is invoked, the transaction will be committed atomically, unless any subsequent exceptions raised.                                                                
                        scope.Complete();
                    }
                    catch (Exception ex)
                    {
                        //If we have failed due to "all other reasons"                    
                        throw new Exception(Resources.Unable_To_Delete_User);
                    }
                }
            }
            catch (Exception ex)
            {
                // The inner message is appended with no separator. For a refused last-admin
                // removal, the text is User_not_updated immediately followed by
                // Error_Cannot_Remove_Last_Admin.
                throw new Exception(Resources.User_not_updated + ex.Message);
            }
        }

        /// <summary>
        /// Get Membership details for the specified member name
        /// </summary>
        /// <param name="memberName">member name</param>
        public AzMember GetMember(string memberName)
        {
            AzMember memberToReturn = null;

            if (String.IsNullOrEmpty(memberName))
            {
                throw new ArgumentNullException("memberName");
            }

            try
            {
                // The provider may return null for an unknown name. That null is returned to the
                // caller as is.
                memberToReturn = azmanStoreProvider.MembershipStoreProvider.GetMemberByName(memberName);
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.User_not_updated);
            }

            return memberToReturn;
        }

        #endregion Member


        #region Member - System Key Permissions

        /// <summary>
        /// Get All System Key Permissions already assigned to Members
        /// </summary>
        /// <returns></returns>
        public List<AzMemberSystemKeyPermission> GetAllMemberSystemKeyPermissions()
        {
            // Not wrapped, so provider exceptions reach the caller unchanged.
            return azmanStoreProvider.SysKeyPermissionProvider.GetMemberSystemKeyPermissions();
        }

        /// <summary>
        /// Get Member's (Username) specific System Key Permissions
        /// </summary>
        /// <param name="memberName">Member Name to get the resources for</param>
        /// <returns>List of System Key Objects to return</returns>
        public List<AzMemberSystemKeyPermission> GetMemberSystemKeyPermissions(string memberName)
        {
            if (string.IsNullOrWhiteSpace(memberName))
            {
                // Null, empty and whitespace-only names are rejected.
                throw new ArgumentNullException("memberName");
            }

            return azmanStoreProvider.SysKeyPermissionProvider.GetMemberSystemKeyPermissions(memberName);
        }

        /// <summary>
        /// Remove the Member (User) - System Key Permission Instance from the Table (Atomic Action)
        /// </summary>
        /// <param name="memberSysKeyPermissionID">Member System Key Permissions record's ID</param>    
        public void RemoveMemberSystemKeyPermission(Guid memberSysKeyPermissionID)
        {
            // The ID is passed to the provider without any check here.
            azmanStoreProvider.SysKeyPermissionProvider.DeleteMemberSystemKeyPermission(memberSysKeyPermissionID);
        }

        #endregion Member - System Key Permissions


        #region  System Key Permissions

        /// <summary>
        /// Get All System Key Permissions if exist
        /// </summary>
        /// <returns></returns>
        public List<AzSystemKeyPermission> GetAllSystemKeyPermissions()
        {
            List<AzSystemKeyPermission> allSysKeyPerms = null;

            try
            {
                allSysKeyPerms = azmanStoreProvider.SysKeyPermissionProvider.GetSystemKeyPermissions();
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Error_Retrieving_SysKey_Perms);
            }

            // Unlike GetAllMembers, a null list from the provider is treated as an error.
            if (allSysKeyPerms == null)
            {
                throw new Exception(Resources.SystemKey_Permissions_Null);
            }

            return allSysKeyPerms;
        }

        /// <summary>
        /// Get System Key Permissions for the Id passed
        /// </summary>
        /// <returns></returns>
        public AzSystemKeyPermission GetSystemKeyPermission(Guid id)
        {
            AzSystemKeyPermission sysKeyPerm = null;

            try
            {
                sysKeyPerm = azmanStoreProvider.SysKeyPermissionProvider.GetSystemKeyPermission(id);
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Error_Retrieving_SysKey_Perm);
            }

            if (sysKeyPerm == null)
            {
                // An unknown ID raises an exception, whereas GetAccessLevel returns null for the
                // same case.
                throw new Exception(Resources.Invalid_SysKey_Perm);
            }

            return sysKeyPerm;
        }

        #endregion    System Key Permissions


        #region Access Level

        /// <summary>
        /// Gets the Access Level record instance from the Id value passed
        /// </summary>
        /// <param name="id">Access Level Instance Id value</param>
        /// <returns>Access Level Record</returns>
        public AzAccessLevel GetAccessLevel(Guid id)
        {
            AzAccessLevel accLevelRecord = null;

            try
            {
                accLevelRecord = azmanStoreProvider.SysKeyPermissionProvider.GetAccessLevel(id);
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Error_Retrieving_AccessLevels);
            }

            // May be null when no access level has the ID.
            return accLevelRecord;
        }

        /// <summary>
        /// Get All System Access Levels, if exist
        /// </summary>
        /// <returns></returns>
        public List<AzAccessLevel> GetAllAccessLevels()
        {
            List<AzAccessLevel> allAccLevels = null;

            try
            {
                allAccLevels = azmanStoreProvider.SysKeyPermissionProvider.GetAccessLevels();
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Error_Retrieving_AccessLevels);
            }

            if (allAccLevels == null)
            {
                throw new Exception(Resources.AccessLevels_List_Null);
            }

            return allAccLevels;
        }

        #endregion Access Level


        #region Machine Access Authorization Setting

        /// <summary>
        /// Returns whether Machine athorization flag is set or not
        /// </summary>
        /// <returns>
        /// True or False
        /// </returns>
        public bool GetMachineAuthorizationSetting()
        {
            bool isMachineAuthEnabled = false;

            try
            {
                // The global settings live in the first GlobalLookup row. If no row exists, the
                // result stays false.
                using (var retrieveMachineAuthSetting = new AzGlobalSettingRepository(DBOperation.Read))
                {
                    //Get corresponding globalLookup record
                    AzGlobalLookup storeAuthSettings = retrieveMachineAuthSetting.GlobalLookups.GetAll().FirstOrDefault();

                    //If record is found, then check whether authorization for machines is enabled
                    if (storeAuthSettings != null)
                    {
                        isMachineAuthEnabled = storeAuthSettings.EnableMachineAuth;
                    }
                }
            }
            catch
            {
                // The bare catch covers every failure, including one while opening or disposing
                // the repository.
                throw new Exception(Resources.Unable_To_Retrieve_Machine_Authorization_Status);
            }

            //Return Value
            return isMachineAuthEnabled;
        }

        /// <summary>
        /// Update Machine authorization setting
        /// </summary>
        /// <param name="value">Value to update with</param>
        public void UpdateMachineAuthorizationSetting(bool value)
        {
            try
            {
                // If no settings row exists, nothing is changed, yet Commit still runs and the
                // call returns normally.
                using (AzGlobalSettingRepository updateMachineSetting = new AzGlobalSettingRepository(DBOperation.Write))
                {
                    //Get store properties record
                    AzGlobalLookup authStoreSettings = updateMachineSetting.GlobalLookups.GetAll().FirstOrDefault();

                    //If record found, then set it to the value passed
                    if (authStoreSettings != null)
                    {
                        authStoreSettings.EnableMachineAuth = value;
                    }

                    /* Commit. This will ensure that ANY changes to the record
                     * for whichever context we retrieved earlier is saved/commited 
                     * atomically to the DB to avoid disjoint changes being committed */
                    updateMachineSetting.Commit();
                }
            }
            catch
            {
                throw new Exception(Resources.Unable_To_Update_Machine_Authorization_Status);
            }
        }

        #endregion Machine Access Authorization Setting


        #region User Access Authorization Setting

        /// <summary>
        /// Returns whether User athorization flag is set or not
        /// </summary>
        /// <returns>
        /// True or False
        /// </returns>
        public bool GetUserAuthorizationSetting()
        {
            bool isUserAuthEnabled = false;

            try
            {
                // Same single-row lookup as the machine setting. If no row exists, the result is
                // false.
                using (var retrieveUserAuthSetting = new AzGlobalSettingRepository(DBOperation.Read))
                {
                    //Get corresponding globalLookup record
                    AzGlobalLookup storeAuthSettings = retrieveUserAuthSetting.GlobalLookups.GetAll().FirstOrDefault();

                    //If record is found, then check whether authorization for users is enabled
                    if (storeAuthSettings != null)
                    {
                        isUserAuthEnabled = storeAuthSettings.EnableUserAuth;
                    }
                }
            }
            catch
            {
                throw new Exception(Resources.Unable_To_Retrieve_User_Authorization_Status);
            }

            //Return Value
            return isUserAuthEnabled;
        }


        /// <summary>
        /// Update User authorization setting
        /// </summary>
        /// <param name="value">Value to update with</param>
        public void UpdateUserAuthorizationSetting(bool value)
        {
            try
            {
                // If no settings row exists, the call changes nothing and returns normally.
                using (AzGlobalSettingRepository updateUserSetting = new AzGlobalSettingRepository(DBOperation.Write))
                {
                    //Get store properties record
                    AzGlobalLookup authStoreSettings = updateUserSetting.GlobalLookups.GetAll().FirstOrDefault();

                    //If record found, then set it to the value passed
                    if (authStoreSettings != null)
                    {
                        authStoreSettings.EnableUserAuth = value;
                    }

                    /*  Commit. This will ensure that ANY changes to the record
                     * for whichever context we retrieved earlier is saved/commited 
                     * atomically to the DB to avoid disjoint changes being committed  */
                    updateUserSetting.Commit();
                }
            }
            catch
            {
                throw new Exception(Resources.Unable_To_Update_User_Authorization_Status);
            }
        }

        #endregion User Access Authorization Setting   


        #region RM Admin Role Initialization Setting

        /// <summary>
        /// Returns whether Admin Role Initialized or not
        /// </summary>
        /// <returns>True or False</returns>
        public bool IsAdminRoleInitialized()
        {
            bool isAdminRoleInitialized = false;

            try
            {
                using (var retrieveAdminRoleSetting = new AzGlobalSettingRepository(DBOperation.Read))
                {
                    //Get corresponding globalLookup record
                    AzGlobalLookup storeAuthSettings = retrieveAdminRoleSetting.GlobalLookups.GetAll().FirstOrDefault();

                    //If record is found, then check whether the Admin Role has been initialized
                    if (storeAuthSettings != null)
                    {
                        // Any CurrentRID other than 28 counts as initialised. The update method
                        // writes 1 for true and 28 for false, so a stored value such as 5 also
                        // reads as initialised.
                        isAdminRoleInitialized = (storeAuthSettings.CurrentRID != AzDefinitions.InitialRIDSeed);
                    }
                }
            }
            catch
            {
                throw new Exception(Resources.Unable_To_Retrieve_Admin_Role_Status);
            }

            //Return Value
            return isAdminRoleInitialized;
        }

        /// <summary>
        /// Update Admin Role initialized setting
        /// </summary>
        /// <param name="value">Value to update with</param>
        public void UpdateAdminRoleInitializationSetting(bool value)
        {
            try
            {
                // If no settings row exists, the call changes nothing and returns normally.
                using (AzGlobalSettingRepository updateAdminRoleSetting = new AzGlobalSettingRepository(DBOperation.Write))
                {
                    //Update Admin Role Initialize status
                    AzGlobalLookup azUpdateRoleInitSettings = updateAdminRoleSetting.GlobalLookups.GetAll().FirstOrDefault();

                    //If record found, then set it to true or false based on the value
                    if (azUpdateRoleInitSettings != null)
                    {
                        // true stores 1 and false stores 28. This matches the test in
                        // IsAdminRoleInitialized.
                        azUpdateRoleInitSettings.CurrentRID = (value == true ? 1 : AzDefinitions.InitialRIDSeed);
                    }

                    /*  Commit. This will ensure that ANY changes to the record
                    * for whichever context we retrieved earlier is saved/commited 
                    * atomically to the DB to avoid disjoint changes being committed  */
                    updateAdminRoleSetting.Commit();
                }
            }
            catch
            {
                throw new Exception(Resources.Unable_To_Update_Admin_Role_Status);
            }
        }

        #endregion RM Admin Role Initialization Setting   

    }
}
