/*
 * Maps a named permission with an optional description. Roles get the permission through
 * AzRolePermission rows. Its checksum hashes ID, Name and the two timestamps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace AzMan.EntityModel
{
    [Table("AzPermission")]
    public class AzPermission : EntityBase<System.Guid>
    {
        public AzPermission()
        {
            // Empty collection lets role grants be added to a new permission before it is saved.
            this.AzRolePermissions = new HashSet<AzRolePermission>();
        }

        [Required]
        public string Name { get; set; }

        public string Description { get; set; }

        [Required]
        public byte[] CheckSum { get; set; }

        public System.DateTime CreationDate { get; set; }

        public System.DateTime LastModifiedDate { get; set; }

        public virtual ICollection<AzRolePermission> AzRolePermissions { get; set; }

        /// <summary>
        /// Needed after renaming the permission or changing a timestamp, or validation fails.
        /// </summary>
        public void UpdateCheckSum()
        {
            CheckSum = this.CalculateCheckSum();
        }

        public bool ValidateCheckSum()
        {
            return this.CalculateCheckSum().SequenceEqual(CheckSum);
        }

        private byte[] CalculateCheckSum()
        {
            string dateFormat = "yyyyMMddHHmmss";
            // Description is not passed in, so editing it leaves ValidateCheckSum true.
            return CheckSumUtility.Calculate(ID.ToString(),
                Name,
                CreationDate.ToString(dateFormat),
                LastModifiedDate.ToString(dateFormat));
        }
    }
}
