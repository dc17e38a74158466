/*
 * Maps an application user record with numeric source and type, a description and an activation
 * flag. It can be owned by an ASP.NET user through Owner_UserId. It carries no checksum.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace AzMan.EntityModel
{
    [Table("AzUser")]
    public class AzUser : EntityBase<System.Guid>
    {
        public int Source { get; set; }
        public int Type { get; set; }
        public string Description { get; set; }
        public System.Nullable<System.Guid> Owner_UserId { get; set; }
        public bool IsActivated { get; set; }
        public System.DateTime CreationDate { get; set; }
        public System.DateTime LastModifiedDate { get; set; }
        public virtual aspnet_Users aspnet_Users { get; set; }
    }
}
