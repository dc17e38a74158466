/*
 * Maps a link between one system key permission and one ASP.NET role. Both foreign keys are
 * optional. A checksum seals the row's ID, both link IDs and both timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace AzMan.EntityModel
{
    [Table("AzRoleSystemKeyPermission")]
    public class AzRoleSystemKeyPermission : EntityBase<System.Guid>
    {
        public System.Nullable<System.Guid> SystemKey_ID { get; set; }
        public System.Nullable<System.Guid> Role_ID { get; set; }

        [Required]
        public byte[] CheckSum { get; set; }

        public System.DateTime CreationDate { get; set; }

        public System.DateTime LastModifiedDate { get; set; }

        public virtual aspnet_Roles aspnet_Roles { get; set; }

        public virtual AzSystemKeyPermission AzSystemKeyPermission { get; set; }

        /// <summary>
        /// Must follow any change to SystemKey_ID, Role_ID or a timestamp, or validation returns
        /// false.
        /// </summary>
        public void UpdateCheckSum()
        {
            CheckSum = this.CalculateCheckSum();
        }

        public bool ValidateCheckSum()
        {
            // Throws if CheckSum was never set.
            return this.CalculateCheckSum().SequenceEqual(CheckSum);
        }

        private byte[] CalculateCheckSum()
        {
            string dateFormat = "yyyyMMddHHmmss";
            // Field order fixes the hash, so passing the two IDs in the opposite order would give
            // a different checksum for the same row.
            return CheckSumUtility.Calculate(ID.ToString(),
                SystemKey_ID.ToString(),
                Role_ID.ToString(),
                CreationDate.ToString(dateFormat),
                LastModifiedDate.ToString(dateFormat));
        }
    }
}
