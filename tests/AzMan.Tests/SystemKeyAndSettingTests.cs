/*
 * Checks reading system keys and access levels through AzManService, and writing and reading the
 * three stored on/off switches, on the shared "Store" database.
 */
using System;
using System.Linq;
using Pritatro.CommonCPS.ResourceRepository;
using Xunit;

namespace AzMan.Tests
{
    [Collection("Store")]
    public class SystemKeyAndSettingTests
    {
        private readonly AzManService service;

        public SystemKeyAndSettingTests(StoreFixture store)
        {
            this.service = store.Service;
        }

        [Fact]
        public void SystemKeysAndAccessLevelsRead_UnknownKeyRefused()
        {
            var key = StoreFixture.AddSystemKey("J11 key");

            Assert.Contains(key.ID, service.GetAllSystemKeyPermissions().Select(k => k.ID));
            Assert.Equal("J11 key", service.GetSystemKeyPermission(key.ID).Name);
            Assert.Equal(Resources.Invalid_SysKey_Perm, Assert.Throws<Exception>(() => service.GetSystemKeyPermission(Guid.NewGuid())).Message);
            // AddSystemKey created this access level under the key's name plus " level".
            Assert.Contains(key.AccessLevel_ID.Value, service.GetAllAccessLevels().Select(l => l.ID));
            Assert.Equal("J11 key level", service.GetAccessLevel(key.AccessLevel_ID.Value).Name);
            Assert.Null(service.GetAccessLevel(Guid.NewGuid()));
        }

        [Fact]
        public void SwitchesReadAndWritten()
        {
            // All three switches are expected to be off at the start, so this test depends on no
            // other test in the collection having set them.
            Assert.False(service.GetMachineAuthorizationSetting());
            Assert.False(service.GetUserAuthorizationSetting());
            Assert.False(service.IsAdminRoleInitialized());

            service.UpdateMachineAuthorizationSetting(true);
            service.UpdateAdminRoleInitializationSetting(true);
            Assert.True(service.GetMachineAuthorizationSetting());
            Assert.False(service.GetUserAuthorizationSetting());
            Assert.True(service.IsAdminRoleInitialized());

            // Each switch is stored separately: turning the user setting on leaves the others as
            // they were, and the final state is user on, machine and admin off.
            service.UpdateUserAuthorizationSetting(true);
            service.UpdateMachineAuthorizationSetting(false);
            service.UpdateAdminRoleInitializationSetting(false);
            Assert.False(service.GetMachineAuthorizationSetting());
            Assert.True(service.GetUserAuthorizationSetting());
            Assert.False(service.IsAdminRoleInitialized());
        }
    }
}
