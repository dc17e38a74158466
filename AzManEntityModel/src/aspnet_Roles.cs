/*
 * Maps the ASP.NET role table. It is keyed by RoleId rather than EntityBase.ID, so it does not
 * meet AzRepository's type constraint. It is the principal for AzRole, AzRolePermission and
 * AzRoleSystemKeyPermission rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace AzMan.EntityModel
{
    public class aspnet_Roles
    {
        /// <summary>
        /// Collections start empty so related rows can be added to a new role before it is saved.
        /// </summary>
        public aspnet_Roles()
        {
            this.AzRoles = new HashSet<AzRole>();
            this.AzRolePermissions = new HashSet<AzRolePermission>();
            this.AzRoleSystemKeyPermissions = new HashSet<AzRoleSystemKeyPermission>();
        }

        public System.Guid ApplicationId { get; set; }

        [Key]
        public System.Guid RoleId { get; set; }

        /// <summary>
        /// Both name columns are required and capped at 256 characters by annotation.
        /// </summary>
        [Required]
        [StringLength(256)]
        public string RoleName { get; set; }

        [Required]
        [StringLength(256)]
        public string LoweredRoleName { get; set; }

        [StringLength(256)]
        public string Description { get; set; }

        public virtual ICollection<AzRole> AzRoles { get; set; }
        public virtual ICollection<AzRolePermission> AzRolePermissions { get; set; }
        public virtual ICollection<AzRoleSystemKeyPermission> AzRoleSystemKeyPermissions { get; set; }
    }
}
