using System;
using System.IO;
using System.Linq;
using System.Web.Security;
using AzMan.EntityModel;
using Xunit;

namespace AzMan.Tests
{
    /// <summary>
    /// The first GetInstance on a database that already holds roles, in an application domain of its
    /// own (the service is a singleton) with its own database file.
    /// </summary>
    public class FirstUseTests
    {
        [Fact]
        public void FirstUseSeedsSettingsPermissionAndUserRolesDefaults()
        {
            InOwnDomain(FirstUse, true);
        }

        /// <summary>
        /// A first GetInstance that the store fails, for a database folder that is not there yet and
        /// then for a user role that lacks its AzRole row, is made again by the next call once the
        /// store is mended, with the settings row and the role defaults that a first use writes.
        /// </summary>
        [Fact]
        public void FirstUseThatTheStoreFailedIsMadeAgain()
        {
            InOwnDomain(FailedFirstUse, false);
        }

        private static void InOwnDomain(CrossAppDomainDelegate body, bool folderExists)
        {
            string folder = Path.Combine(Path.GetTempPath(), "azman-" + Guid.NewGuid());
            if (folderExists)
                Directory.CreateDirectory(folder);
            AppDomain domain = AppDomain.CreateDomain("FirstUse", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("DataDirectory", folder + Path.DirectorySeparatorChar);
                domain.DoCallBack(body);
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }

        private static void FailedFirstUse()
        {
            Assert.Throws<Exception>(() => AzManService.GetInstance());
            Directory.CreateDirectory((string)AppDomain.CurrentDomain.GetData("DataDirectory"));
            Roles.CreateRole(AzDefinitions.RMClientUser);
            Assert.Throws<Exception>(() => AzManService.GetInstance());
            StoredAzRole(AzDefinitions.RMClientUser, RoleType.User);

            AzManService.GetInstance();

            using (var context = new AzmanContext())
            {
                Assert.Equal(28, context.AzGlobalLookups.Single().CurrentRID);
                Assert.Equal(AzDefinitions.RMClientUser, context.AzRolePermissions.Include("aspnet_Roles").Single().aspnet_Roles.RoleName);
            }
        }

        private static void FirstUse()
        {
            StoredRole(AzDefinitions.RMClientUser, RoleType.User);
            StoredRole(AzDefinitions.DP, RoleType.Computer);

            AzManService.GetInstance();
            AzManService.GetInstance();

            using (var context = new AzmanContext())
            {
                Assert.Equal(28, context.AzGlobalLookups.Single().CurrentRID);
                var permission = context.AzPermissions.Single();
                Assert.Equal(AzDefinitions.UploadSystemKey, permission.Name);
                Assert.True(permission.ValidateCheckSum());
                var defaults = context.AzRolePermissions.Include("aspnet_Roles").ToList();
                var granted = Assert.Single(defaults);
                Assert.Equal(AzDefinitions.RMClientUser, granted.aspnet_Roles.RoleName);
                Assert.Equal(permission.ID, granted.Permission_ID);
                Assert.False(granted.Granted);
            }
        }

        /// <summary>
        /// A role as an earlier run of the store left it: the aspnet role and its AzRole row.
        /// </summary>
        private static void StoredRole(string name, RoleType type)
        {
            Roles.CreateRole(name);
            StoredAzRole(name, type);
        }

        private static void StoredAzRole(string name, RoleType type)
        {
            using (var context = new AzmanContext())
            {
                context.AzRoles.Add(new AzRole
                {
                    ID = Guid.NewGuid(), Type = (int)type, Owner_RoleId = context.aspnet_Roles.Single(r => r.RoleName == name).RoleId,
                    CreationDate = DateTime.UtcNow, LastModifiedDate = DateTime.UtcNow
                });
                context.SaveChanges();
            }
        }
    }
}
