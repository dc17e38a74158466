/*
 * Maps a role record with a numeric type and a description. It can be owned by an ASP.NET role
 * through Owner_RoleId. It carries no checksum.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AzMan.EntityModel
{
    [Table("AzRole")]
    public class AzRole : EntityBase<System.Guid>
    {
        public int Type { get; set; }

        public string Description { get; set; }

        public System.Nullable<System.Guid> Owner_RoleId { get; set; }

        public System.DateTime CreationDate { get; set; }

        public System.DateTime LastModifiedDate { get; set; }

        public virtual aspnet_Roles aspnet_Roles { get; set; }
    }
}
