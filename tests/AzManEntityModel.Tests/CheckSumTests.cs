/*
 * Shows that the checksum on system keys and access levels covers individual fields: after
 * UpdateCheckSum the entity validates, and changing one field without recomputing makes validation
 * fail.
 */
using System;
using AzMan.EntityModel;
using Xunit;

namespace AzManEntityModel.Tests
{
    public class CheckSumTests
    {
        [Fact]
        public void SystemKeyPermission_ChecksumValidatesUntilAFieldChanges()
        {
            var key = new AzSystemKeyPermission
            {
                ID = Guid.NewGuid(),
                Name = "Key",
                SystemID = 7,
                KeyType = 1,
                SerialNumber = "SN1",
                ExpirationDate = new DateTime(2030, 1, 2, 3, 4, 5),
                CreationDate = DateTime.Now,
                LastModifiedDate = DateTime.Now
            };
            key.UpdateCheckSum();
            Assert.True(key.ValidateCheckSum());

            // A one-second shift in ExpirationDate is enough to fail, so the checksum takes the
            // time at least to the second.
            key.ExpirationDate = key.ExpirationDate.Value.AddSeconds(1);
            Assert.False(key.ValidateCheckSum());
        }

        [Fact]
        public void AccessLevel_ChecksumValidatesUntilAFieldChanges()
        {
            var level = new AzAccessLevel
            {
                ID = Guid.NewGuid(),
                Name = "Level",
                Data = "<AccessRecord />",
                CreationDate = DateTime.Now,
                LastModifiedDate = DateTime.Now
            };
            level.UpdateCheckSum();
            Assert.True(level.ValidateCheckSum());

            // ReadOnly was not set before UpdateCheckSum, so switching it to true shows that this
            // field is included.
            level.ReadOnly = true;
            Assert.False(level.ValidateCheckSum());
        }
    }
}
