/*
 * Maps a link between one system key permission and one ASP.NET user. Both foreign keys are
 * optional. A checksum seals the row's ID, both link IDs and both timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace AzMan.EntityModel
{
    [Table("AzMemberSystemKeyPermission")]
    public class AzMemberSystemKeyPermission : EntityBase<System.Guid>
    {
        public System.Nullable<System.Guid> SystemKey_ID { get; set; }
        public System.Nullable<System.Guid> Owner_UserId { get; set; }

        [Required]
        public byte[] CheckSum { get; set; }

        public System.DateTime CreationDate { get; set; }

        public System.DateTime LastModifiedDate { get; set; }

        public virtual aspnet_Users aspnet_Users { get; set; }

        public virtual AzSystemKeyPermission AzSystemKeyPermission { get; set; }

        /// <summary>
        /// Rerun after setting either link ID or a timestamp, because each of them feeds the hash.
        /// </summary>
        public void UpdateCheckSum()
        {
            CheckSum = this.CalculateCheckSum();
        }

        /// <summary>
        /// Compares a fresh hash with the stored one. It throws if CheckSum was never set.
        /// </summary>
        public bool ValidateCheckSum()
        {
            return this.CalculateCheckSum().SequenceEqual(CheckSum);
        }

        private byte[] CalculateCheckSum()
        {
            string dateFormat = "yyyyMMddHHmmss";
            // A null link ID still contributes its nullable ToString text, so clearing a link
            // changes the checksum.
            return CheckSumUtility.Calculate(ID.ToString(),
                SystemKey_ID.ToString(),
                Owner_UserId.ToString(),
                CreationDate.ToString(dateFormat),
                LastModifiedDate.ToString(dateFormat));
        }
    }
}
