/*
 * Maps a grant or denial of one permission to one ASP.NET role. Both foreign keys are optional.
 * The checksum also covers Granted, so flipping it without UpdateCheckSum fails validation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace AzMan.EntityModel
{
    [Table("AzRolePermission")]
    public class AzRolePermission : EntityBase<System.Guid>
    {
        public bool Granted { get; set; }

        public System.Nullable<System.Guid> Permission_ID { get; set; }

        public System.Nullable<System.Guid> Role_ID { get; set; }

        [Required]
        public byte[] CheckSum { get; set; }

        public System.DateTime CreationDate { get; set; }

        public System.DateTime LastModifiedDate { get; set; }

        public virtual aspnet_Roles aspnet_Roles { get; set; }

        public virtual AzPermission AzPermission { get; set; }

        /// <summary>
        /// Rerun after changing Granted, either link ID or a timestamp.
        /// </summary>
        public void UpdateCheckSum()
        {
            CheckSum = this.CalculateCheckSum();
        }

        public bool ValidateCheckSum()
        {
            // Throws if CheckSum is null. Otherwise returns true only when every hashed field
            // matches its state when the checksum was last set.
            return this.CalculateCheckSum().SequenceEqual(CheckSum);
        }

        private byte[] CalculateCheckSum()
        {
            string dateFormat = "yyyyMMddHHmmss";
            // Granted contributes its True or False text. A null link ID contributes its nullable
            // ToString text.
            return CheckSumUtility.Calculate(ID.ToString(),
                Granted.ToString(),
                Permission_ID.ToString(),
                Role_ID.ToString(),
                CreationDate.ToString(dateFormat),
                LastModifiedDate.ToString(dateFormat));
        }
    }
}
