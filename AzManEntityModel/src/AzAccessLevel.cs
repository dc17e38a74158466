/*
 * Maps an access-level record holding a name, a data string and a read-only flag. A SHA-256
 * checksum seals ID, Name, Data, both timestamps and ReadOnly. System key permissions point to it
 * through AccessLevel_ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace AzMan.EntityModel
{
    [Table("AzAccessLevel")]
    public class AzAccessLevel : EntityBase<System.Guid>
    {
        public AzAccessLevel()
        {
            // Starts the collection empty so permissions can be attached to a new access level
            // before it is saved.
            this.AzSystemKeyPermissions = new HashSet<AzSystemKeyPermission>();
        }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Data { get; set; }

        public bool ReadOnly { get; set; }

        [Required]
        public byte[] CheckSum { get; set; }

        public System.DateTime CreationDate { get; set; }

        public System.DateTime LastModifiedDate { get; set; }

        public virtual ICollection<AzSystemKeyPermission> AzSystemKeyPermissions { get; set; }

        /// <summary>
        /// Call after changing any hashed field and before saving, or ValidateCheckSum will return
        /// false for this row.
        /// </summary>
        public void UpdateCheckSum()
        {
            CheckSum = this.CalculateCheckSum();
        }

        public bool ValidateCheckSum()
        {
            // SequenceEqual throws if CheckSum is still null, so a new instance needs
            // UpdateCheckSum before it is validated.
            return this.CalculateCheckSum().SequenceEqual(CheckSum);
        }

        private byte[] CalculateCheckSum()
        {
            // Timestamps enter the hash only to the second, so a change in fractions of a second
            // leaves the checksum unchanged.
            string dateFormat = "yyyyMMddHHmmss";
            return CheckSumUtility.Calculate(ID.ToString(),
                Name, Data,
                CreationDate.ToString(dateFormat),
                LastModifiedDate.ToString(dateFormat),
                ReadOnly.ToString());
        }
    }
}
