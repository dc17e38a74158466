/*
 * Gives one shared object that holds the role, permission, system-key permission and membership
 * store providers, and uses them to create and delete roles. The constructor only builds the
 * sub-providers. GetInstance runs Initialize once, under a lock, before the object is handed out.
 * Initialize sets the name and description, initializes the sub-providers, then gives each
 * existing non-machine role its default permissions through AzRoleAssignment. Role creation and
 * deletion check the name against the role provider before changing anything, and deletion removes
 * dependent permission rows inside one transaction.
 */
namespace AzMan
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Configuration.Provider;
    using System.Linq;
    using System.Web;
    using System.Transactions;
    using ASKAdminLib;
    using Pritatro.CommonCPS.ResourceRepository;

    /// <summary>
    /// Store providers class
    /// </summary>
    internal sealed class AzAuthorizationStoreProvider : AzProviderBase, IAzRoleAssignmentContainer
    {
        /// <summary>
        /// Holds the single shared provider; GetInstance creates it lazily on first call and every
        /// later call returns the same object. It is set only once the provider is initialized.
        /// </summary>
        private static AzAuthorizationStoreProvider instance;
        private static readonly object instanceLock = new object();
        private const string DefaultConnectionStringName = "AuthorizationServices";
        private readonly string DefaultProviderName = Resources.AzMan_DefaultAuthorizationStoreProviderName;
        private readonly string DefaultProviderDescription = Resources.AzMan_DefaultAuthorizationStoreProviderDescription;
        private AzRoleAssignment roleAssignment;
        private AzRoleProvider roleProvider;
        private AzSqlMembershipStoreProvider membershipStoreProvider;
        private AzPermissionProvider permissionProvider;
        private AzSystemKeyPermissionProvider sysKeyPermissionProvider;

        // All access to the StoreProviders should go trough store providers
        private AzAuthorizationStoreProvider()
        {
            // The sub-providers are only constructed here; their own Initialize calls happen
            // later, in Initialize.
            roleProvider = new AzRoleProvider();
            permissionProvider = new AzPermissionProvider();
            // The membership provider comes from its own shared instance; the `as` cast leaves
            // this field null if GetInstance returns some other type.
            membershipStoreProvider = AzSqlMembershipStoreProvider.GetInstance() as AzSqlMembershipStoreProvider;
            sysKeyPermissionProvider = new AzSystemKeyPermissionProvider();
            // The role assignment helper is built over this same roleProvider instance, which
            // Initialize later initializes.
            roleAssignment = new AzRoleAssignment(roleProvider);
        }

        internal static AzAuthorizationStoreProvider GetInstance()
        {
            // The check and the creation are locked, so two threads calling this at the same time
            // get one provider; one whose initialization fails is not kept, and the next call
            // builds it again.
            lock (instanceLock)
            {
                if (instance == null)
                {
                    AzAuthorizationStoreProvider provider = new AzAuthorizationStoreProvider();
                    // A null name and an empty collection make Initialize fall back to the default
                    // name and description.
                    provider.Initialize(null, new NameValueCollection());
                    instance = provider;
                }
            }

            return instance;
        }

        /// <summary>
        /// Name and Description return what base.Initialize stored, which is the default name and
        /// description when GetInstance creates the provider.
        /// </summary>
        public override string Name => base.Name;

        public override string Description => base.Description;

        public AzRoleProvider RoleProvider => this.roleProvider;

        public AzSqlMembershipStoreProvider MembershipStoreProvider => this.membershipStoreProvider;

        public IAzPermissionProvider PermissionProvider => this.permissionProvider;

        public IAzSystemKeyPermissionProvider SysKeyPermissionProvider => this.sysKeyPermissionProvider;

        public override void Initialize(string name, NameValueCollection config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            if (string.IsNullOrEmpty(name))
            {
                name = this.DefaultProviderName;
            }

            // Remove runs before Add because NameValueCollection.Add appends to a key that already
            // exists rather than replacing it. A present but empty "description" would otherwise
            // end up as a comma-joined value.
            if (string.IsNullOrEmpty(config["description"]))
            {
                config.Remove("description");
                config.Add("description", this.DefaultProviderDescription);
            }

            base.Initialize(name, config);

            // The order matters. Initializing the permission provider inserts its predefined
            // permissions, so they already exist when the last step adds default permissions to
            // roles.
            this.InitializeRoleProvider();
            this.InitializePermissionProvider();
            this.InitializeSystemKeyProvider();
            this.InitializeDefaultRolePermissions();
        }

        private void InitializeRoleProvider()
        {
            this.roleProvider.Initialize(null, new NameValueCollection());
        }

        private void InitializePermissionProvider()
        {
            this.permissionProvider.Initialize(null, new NameValueCollection());
        }

        private void InitializeSystemKeyProvider()
        {
            this.sysKeyPermissionProvider.Initialize(null, new NameValueCollection());
        }

        private void InitializeDefaultRolePermissions()
        {
            try
            {
                // Any exception propagates unchanged. GetInstance then never stores the instance,
                // and the next call starts over with a new provider.
                foreach (AzRoleSummary role in this.roleProvider.GetAllRoles())
                {
                    // Machine roles (AllMachines, DP, JP, RMC, JobServer, RMServer) never receive
                    // default permissions, here or in CreateRoleAssignment.
                    if (AzDefinitions.IsMachineRole(role.Name))
                    {
                        continue;
                    }

                    RoleAssignment.AddDefaultPermissions(role.Name);
                }
            }
            catch
            {
                throw;
            }
        }

        public void CreateRoleAssignment(string roleName, string description, RoleType type)
        {
            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(nameof(roleName));
            }

            // Rejects values outside the RoleType enum, such as a cast integer with no named
            // member.
            if (!Enum.IsDefined(typeof(RoleType), type))
            {
                throw new InvalidEnumArgumentException(nameof(type), (int)type, typeof(RoleType));
            }

            if (this.roleProvider.RoleExists(roleName))
            {
                // The message is the enum member name RoleNameExist, not a resource string.
                throw new InvalidOperationException(InvalidOpException.RoleNameExist.ToString());
            }

            try
            {
                this.roleProvider.CreateRole(roleName, description, type);

                // Default permissions are added only after the role exists, so
                // AddDefaultPermissions can find it by name.
                if (!AzDefinitions.IsMachineRole(roleName))
                {
                    RoleAssignment.AddDefaultPermissions(roleName);
                }
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void DeleteRoleAssignment(string roleName)
        {
            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(nameof(roleName));
            }

            if (!this.roleProvider.RoleExists(roleName))
            {
                throw new InvalidOperationException(Resources.Role_not_found);
            }

            // The three deletes take effect together only if Complete is reached. Any exception
            // before that rolls all of them back when the scope is disposed. Permission rows that
            // refer to the role are removed before the role itself.
            using (var scope = new TransactionScope())
            {
                this.roleAssignment.DeleteAllRolePermissions(roleName); // Remove all entries related to that role from RolePermission table first
                this.roleAssignment.DeleteAllRoleSystemKeyPermissions(roleName); // Remove all entries related to that role from RoleSysKeyPermission table second
                this.roleProvider.DeleteRole(roleName, false);
                scope.Complete();
            }
        }

        /// <summary>
        /// Initialize and CreateRoleAssignment reach AddDefaultPermissions through this property.
        /// </summary>
        public AzRoleAssignment RoleAssignment => this.roleAssignment;
    }
}
