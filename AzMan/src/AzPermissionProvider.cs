namespace AzMan
{
    using AzMan.EntityModel;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data.SqlClient;
    using System.Linq;

    /// <summary>
    /// AzPermissionProvider class
    /// </summary>
    /// 

    /* 
     * Primary key of 'Permissions' table is 'ID' not 'PermissionId'
     */
    public class AzPermissionProvider : AzProviderBase, IAzPermissionProvider
    {
        private readonly string DefaultProviderName = "Permission Provider"; // Pritatro.CommonCPS.ResourceRepository.Resources.AzMan_PermissionProviderName
        private readonly string DefaultProviderDescription = "RM Authorization Manager Permission Provider"; // Pritatro.CommonCPS.ResourceRepository.Resources.AzMan_PermissionProviderDescription

        // These permissions always have to exist on the server
        private readonly string[] PredefinedPermissions = new string[] { AzDefinitions.UploadSystemKey };

        public AzPermissionProvider()
        {
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            // validate arguments
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            // use our default name
            if (string.IsNullOrEmpty(name))
            {
                name = DefaultProviderName;
            }

            // use our default description
            if (string.IsNullOrEmpty(config["description"]))
            {
                config.Remove("description");
                config.Add("description", DefaultProviderDescription);
            }

            // initialize base class
            base.Initialize(name, config);

            // initialize permissions
            this.InitializePermissions();
        }

        protected void InitializePermissions()
        {
            using (AzPermissionRepository repository = new AzPermissionRepository())
            {
                // Initialize and add predefined permissions
                foreach (var permissionName in this.PredefinedPermissions)
                {
                    // Record exist, this will happen after first time
                    if (repository.Permissions.Exists(p => p.Name == permissionName))
                        continue;

                    AzPermission itemToAdd = new AzPermission()
                    {
                        ID = Guid.NewGuid(),
                        Name = permissionName,
                        CreationDate = DateTime.UtcNow,
                        LastModifiedDate = DateTime.UtcNow
                    };

                    repository.Permissions.Add(itemToAdd);
                    // The checksum is computed after the entity is added and before Commit saves
                    // it.
                    itemToAdd.UpdateCheckSum();

                    // Each permission is committed on its own, so one that was already saved stays
                    // saved even if a later one fails.
                    repository.Commit();
                }
            }
        }

        /// <summary>
        /// Gets the available permissions from the store.
        /// </summary>
        /// <returns>The available permissions.</returns>
        public List<AzPermission> GetAllPermissions()
        {
            using (AzPermissionRepository repository = new AzPermissionRepository())
            {
                // ToList reads the rows before Commit and before the context is disposed; a lazy
                // query used after disposal would fail.
                List<AzPermission> permissions = repository.Permissions.GetAll().ToList();
                repository.Commit();

                return permissions;
            }
        }

        /// <summary>
        /// Gets Role Permissions
        /// </summary>
        /// <param name="roleId">Guid roleId</param>
        /// <returns>retrun Permissions</returns>
        public List<AzPermission> GetRolePermissions(Guid roleId)
        {
            List<AzPermission> permissions = new List<AzPermission>();

            using (AzPermissionRepository repository = new AzPermissionRepository())
            {
                // Get database entries
                var rolePermissions = repository.RolePermissions.GetAll(p => 
                    p.aspnet_Roles.RoleId == roleId, 
                    x => x.ID, 
                    SortOrder.Descending
                ).ToList();
                repository.Commit();

                // Create and poulate AzPermissions from the above database entries
                foreach (var rolePermission in rolePermissions)
                {
                    // Reads the permission through navigation while the context is still alive
                    // inside the using block.
                    permissions.Add(rolePermission.AzPermission);
                }

                return permissions;
            }
        }

        /// <summary>
        /// Adds a particular permissions to a given role.
        /// </summary>
        /// <param name="role">The given role.</param>
        /// <param name="permission">Permissions to add.</param>
        /// <returns>Azrole permission object</returns>
        public AzRolePermission AddRolePermission(aspnet_Roles role, AzPermission permission)
        {
            // The role and permission objects are used only for their IDs, which are copied as
            // foreign keys; both must be non-null.
            using (AzPermissionRepository repository = new AzPermissionRepository())
            {
                // Create an entity
                AzRolePermission azRolePermission = new AzRolePermission()
                {
                    ID = Guid.NewGuid(),
                    CreationDate = DateTime.UtcNow,
                    LastModifiedDate = DateTime.UtcNow,
                    Role_ID = role.RoleId,
                    Permission_ID = permission.ID,
                };

                repository.RolePermissions.Add(azRolePermission);
                azRolePermission.UpdateCheckSum();
                repository.Commit();

                return azRolePermission;
            }
        }

        /// <summary>
        /// Updates a particular permissions from a given role.
        /// </summary>
        /// <param name="permission">Permissions to update.</param>
        public void UpdateRolePermission(AzRolePermission permission)
        {
            using (AzPermissionRepository repository = new AzPermissionRepository())
            {
                // A new repository and context are used, so the passed entity is attached here
                // rather than tracked from an earlier read.
                repository.RolePermissions.Update(permission);
                repository.Commit();
            }
        }

        /// <summary>
        /// Remove a particular operations from a given role
        /// </summary>
        /// <param name="permission">Permissions to remove</param>
        public void DeleteRolePermission(AzRolePermission permission)
        {
            using (AzPermissionRepository repository = new AzPermissionRepository())
            {
                repository.RolePermissions.Remove(permission);
                repository.Commit();
            }
        }

        /// <summary>
        ///  Remove assigned permission from role
        /// </summary>
        /// <param name="roleId">Guid roleId</param>
        /// <param name="permId">Guid permId</param>
        public void DeleteRolePermission(Guid roleId, Guid permId)
        {
            using (AzPermissionRepository repository = new AzPermissionRepository())
            {
                // Every row that matches this role and permission ID is removed, and none is an
                // error; all are saved by one Commit.
                var rolePermissions = repository.RolePermissions.GetAll(p =>
                    p.aspnet_Roles.RoleId == roleId && p.AzPermission.ID.Equals(permId),
                    x => x.ID,
                    SortOrder.Descending);

                foreach (var rolePermission in rolePermissions.ToList())
                {
                    repository.RolePermissions.Remove(rolePermission);
                }

                repository.Commit();
            }
        }
    }
}
