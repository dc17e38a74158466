/*
 * Maps the ASP.NET user table. It is keyed by UserId rather than EntityBase.ID, so it does not
 * meet AzRepository's type constraint. It is the principal for member key links and AzUser rows
 * through their Owner_UserId properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace AzMan.EntityModel
{
    public class aspnet_Users
    {
        /// <summary>
        /// Collections start empty so links can be added to a new user before it is saved.
        /// </summary>
        public aspnet_Users()
        {
            this.AzMemberSystemKeyPermissions = new HashSet<AzMemberSystemKeyPermission>();
            this.AzUsers = new HashSet<AzUser>();
        }

        public System.Guid ApplicationId { get; set; }

        [Key]
        public System.Guid UserId { get; set; }

        [Required]
        [StringLength(256)]
        public string UserName { get; set; }

        [Required]
        [StringLength(256)]
        public string LoweredUserName { get; set; }

        /// <summary>
        /// The mobile alias is optional but limited to 16 characters.
        /// </summary>
        [StringLength(16)]
        public string MobileAlias { get; set; }

        public bool IsAnonymous { get; set; }

        public System.DateTime LastActivityDate { get; set; }

        public virtual ICollection<AzMemberSystemKeyPermission> AzMemberSystemKeyPermissions { get; set; }
        public virtual ICollection<AzUser> AzUsers { get; set; }
    }
}
