// Stands in for the SQL Server stored procedures behind System.Web.Security.SqlRoleProvider
// (aspnet_Roles_* and aspnet_UsersInRoles_*): a SqlRoleProvider, configured in <roleManager>, that
// keeps the application's roles and their users in aspnet_Roles, aspnet_Users and
// aspnet_UsersInRoles of the database beside AzmanContext's tables.
using System;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Linq;
using System.Transactions;
using System.Web.Security;

namespace SqlServerStandIn
{
    public class SqlServerRoleProvider : SqlRoleProvider
    {
        private AspNetStore store;

        public override void Initialize(string name, NameValueCollection config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }
            this.store = new AspNetStore(config);
            base.Initialize(name, config);
        }

        public override void CreateRole(string roleName)
        {
            Check(roleName, "roleName");
            using (TransactionScope scope = new TransactionScope())
            {
                if (RoleId(roleName) != null)
                {
                    throw new ProviderException("The role '" + roleName + "' already exists.");
                }
                this.store.Execute("INSERT INTO aspnet_Roles (ApplicationId, RoleId, RoleName, LoweredRoleName) VALUES (@p0, @p1, @p2, @p3)",
                    this.store.ApplicationId(ApplicationName), Guid.NewGuid(), roleName, roleName.ToLowerInvariant());
                scope.Complete();
            }
        }

        /// <summary>
        /// False for an unknown role; a role with users is deleted with its user links unless
        /// throwOnPopulatedRole is set.
        /// </summary>
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            Check(roleName, "roleName");
            using (TransactionScope scope = new TransactionScope())
            {
                Guid? roleId = RoleId(roleName);
                if (roleId == null)
                {
                    return false;
                }
                if (throwOnPopulatedRole && this.store.Scalar("SELECT 1 FROM aspnet_UsersInRoles WHERE RoleId = @p0", roleId) != null)
                {
                    throw new ProviderException("This role cannot be deleted because there are users present in it.");
                }
                this.store.Execute("DELETE FROM aspnet_UsersInRoles WHERE RoleId = @p0", roleId);
                this.store.Execute("DELETE FROM aspnet_Roles WHERE RoleId = @p0", roleId);
                scope.Complete();
            }
            return true;
        }

        public override bool RoleExists(string roleName)
        {
            Check(roleName, "roleName");
            return RoleId(roleName) != null;
        }

        public override string[] GetAllRoles()
        {
            return Names("SELECT r.RoleName FROM aspnet_Roles r JOIN aspnet_Applications a ON a.ApplicationId = r.ApplicationId " +
                "WHERE a.LoweredApplicationName = @p0 ORDER BY r.RoleName", ApplicationName.ToLowerInvariant());
        }

        /// <summary>
        /// The user's roles; none for an unknown user.
        /// </summary>
        public override string[] GetRolesForUser(string username)
        {
            Check(username, "username");
            return Names("SELECT r.RoleName FROM aspnet_Roles r JOIN aspnet_UsersInRoles ur ON ur.RoleId = r.RoleId " +
                "WHERE ur.UserId = @p0 ORDER BY r.RoleName", this.store.UserId(ApplicationName, username));
        }

        public override string[] GetUsersInRole(string roleName)
        {
            Check(roleName, "roleName");
            return Names("SELECT u.UserName FROM aspnet_Users u JOIN aspnet_UsersInRoles ur ON ur.UserId = u.UserId " +
                "WHERE ur.RoleId = @p0 ORDER BY u.UserName", FoundRoleId(roleName));
        }

        /// <summary>
        /// False when the user or the role is unknown.
        /// </summary>
        public override bool IsUserInRole(string username, string roleName)
        {
            Check(username, "username");
            Check(roleName, "roleName");
            return IsInRole(this.store.UserId(ApplicationName, username), RoleId(roleName));
        }

        /// <summary>
        /// Adds each user to each role, all or none; a user not yet in aspnet_Users is added there.
        /// </summary>
        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            CheckAll(usernames, "usernames");
            CheckAll(roleNames, "roleNames");
            using (TransactionScope scope = new TransactionScope())
            {
                foreach (string roleName in roleNames)
                {
                    Guid roleId = FoundRoleId(roleName);
                    foreach (string username in usernames)
                    {
                        Guid userId = this.store.UserId(ApplicationName, username) ?? this.store.AddUser(ApplicationName, username, Guid.NewGuid());
                        if (IsInRole(userId, roleId))
                        {
                            throw new ProviderException("The user '" + username + "' is already in role '" + roleName + "'.");
                        }
                        this.store.Execute("INSERT INTO aspnet_UsersInRoles (UserId, RoleId) VALUES (@p0, @p1)", userId, roleId);
                    }
                }
                scope.Complete();
            }
        }

        /// <summary>
        /// Removes each user from each role, all or none.
        /// </summary>
        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            CheckAll(usernames, "usernames");
            CheckAll(roleNames, "roleNames");
            using (TransactionScope scope = new TransactionScope())
            {
                foreach (string roleName in roleNames)
                {
                    Guid roleId = FoundRoleId(roleName);
                    foreach (string username in usernames)
                    {
                        Guid? userId = this.store.UserId(ApplicationName, username);
                        if (userId == null)
                        {
                            throw new ProviderException("The user '" + username + "' was not found.");
                        }
                        if (!IsInRole(userId, roleId))
                        {
                            throw new ProviderException("The user '" + username + "' is not in role '" + roleName + "'.");
                        }
                        this.store.Execute("DELETE FROM aspnet_UsersInRoles WHERE UserId = @p0 AND RoleId = @p1", userId, roleId);
                    }
                }
                scope.Complete();
            }
        }

        private Guid? RoleId(string roleName)
        {
            return (Guid?)this.store.Scalar("SELECT r.RoleId FROM aspnet_Roles r JOIN aspnet_Applications a ON a.ApplicationId = r.ApplicationId " +
                "WHERE a.LoweredApplicationName = @p0 AND r.LoweredRoleName = @p1", ApplicationName.ToLowerInvariant(), roleName.ToLowerInvariant());
        }

        private Guid FoundRoleId(string roleName)
        {
            Guid? roleId = RoleId(roleName);
            if (roleId == null)
            {
                throw new ProviderException("The role '" + roleName + "' was not found.");
            }
            return roleId.Value;
        }

        private bool IsInRole(Guid? userId, Guid? roleId)
        {
            return this.store.Scalar("SELECT 1 FROM aspnet_UsersInRoles WHERE UserId = @p0 AND RoleId = @p1", userId, roleId) != null;
        }

        private string[] Names(string sql, params object[] values)
        {
            return this.store.Query(sql, values).Select(row => (string)row[0]).ToArray();
        }

        /// <summary>
        /// SqlRoleProvider trims the value and also throws ArgumentException for a name over 256
        /// characters or one that holds a comma; this stub checks only for null and blank, and the
        /// callers store and look up the name untrimmed.
        /// </summary>
        private static void Check(string value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
            if (value.Trim().Length == 0)
            {
                throw new ArgumentException("The parameter '" + name + "' must not be empty.", name);
            }
        }

        /// <summary>
        /// SqlRoleProvider also throws ArgumentException for an empty array or a repeated element.
        /// Here an empty array passes and changes nothing. A name given twice to AddUsersToRoles or
        /// RemoveUsersFromRoles fails with a ProviderException on its second pass: that pass finds
        /// the user already in the role, or no longer in it.
        /// </summary>
        private static void CheckAll(string[] values, string name)
        {
            if (values == null)
            {
                throw new ArgumentNullException(name);
            }
            foreach (string value in values)
            {
                Check(value, name);
            }
        }
    }
}
