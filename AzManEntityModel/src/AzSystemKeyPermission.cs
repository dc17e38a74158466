/*
 * Maps a system key permission: a named key with system, type, source, serial number and expiry
 * settings. It can be tied to an access level and is linked to users and roles through the member
 * and role link entities. A SHA-256 checksum covers every scalar field except CheckSum itself. Any
 * edit therefore needs UpdateCheckSum before saving for ValidateCheckSum to hold.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace AzMan.EntityModel
{
    [Table("AzSystemKeyPermission")]
    public class AzSystemKeyPermission : EntityBase<System.Guid>
    {
        /// <summary>
        /// Both link collections start empty so user and role links can be added before the key is
        /// saved.
        /// </summary>
        public AzSystemKeyPermission()
        {
            this.AzMemberSystemKeyPermissions = new HashSet<AzMemberSystemKeyPermission>();
            this.AzRoleSystemKeyPermissions = new HashSet<AzRoleSystemKeyPermission>();
        }

        [Required]
        public string Name { get; set; }
        public int SystemID { get; set; }
        public int KeyType { get; set; }
        public System.Nullable<System.Guid> AccessLevel_ID { get; set; }
        public int Source { get; set; }
        public string SerialNumber { get; set; }
        public bool NeverExpires { get; set; }
        /// <summary>
        /// Hashed independently of NeverExpires, so changing either one alone alters the checksum.
        /// </summary>
        public Nullable<System.DateTime> ExpirationDate { get; set; }

        [Required]
        public byte[] CheckSum { get; set; }

        public System.DateTime CreationDate { get; set; }

        public System.DateTime LastModifiedDate { get; set; }

        public virtual AzAccessLevel AzAccessLevel { get; set; }

        public virtual ICollection<AzMemberSystemKeyPermission> AzMemberSystemKeyPermissions { get; set; }

        public virtual ICollection<AzRoleSystemKeyPermission> AzRoleSystemKeyPermissions { get; set; }

        /// <summary>
        /// Call after editing any scalar field, including the expiry settings or the access-level
        /// link.
        /// </summary>
        public void UpdateCheckSum()
        {
            CheckSum = this.CalculateCheckSum();
        }

        public bool ValidateCheckSum()
        {
            // Throws if CheckSum is null. Otherwise it returns false after any unhashed edit.
            return this.CalculateCheckSum().SequenceEqual(CheckSum);
        }

        private byte[] CalculateCheckSum()
        {
            string dateFormat = "yyyyMMddHHmmss";
            // A missing ExpirationDate contributes the empty nullable's ToString text. A present
            // one uses the same second-precision format as the timestamps. A null SerialNumber
            // adds nothing to the joined text.
            return CheckSumUtility.Calculate(ID.ToString(),
                Name,
                SystemID.ToString(),
                KeyType.ToString(),
                AccessLevel_ID.ToString(),
                Source.ToString(),
                SerialNumber,
                NeverExpires.ToString(),
                !ExpirationDate.HasValue ? ExpirationDate.ToString() : ExpirationDate.Value.ToString(dateFormat),
                CreationDate.ToString(dateFormat),
                LastModifiedDate.ToString(dateFormat));
        }
    }
}
