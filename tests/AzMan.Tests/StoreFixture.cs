using System;
using System.IO;
using System.Security;
using AzMan;
using AzMan.EntityModel;
using ASKAdminLib;
using Xunit;

namespace AzMan.Tests
{
    /// <summary>
    /// AzManService is a singleton, so the tests share one store: a fresh database file (App.config
    /// names it in the test folder) opened by GetInstance, with the fixed roles that the member jobs
    /// need added through the service, as a setup would. Each test uses names of its own.
    /// </summary>
    public class StoreFixture
    {
        public StoreFixture()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "azman.db"));
            Service = AzManService.GetInstance();
            Service.AddRole(AzDefinitions.AllUsers, "Every user", RoleType.User);
            Service.AddRole(AzDefinitions.AllMachines, "Every machine", RoleType.Computer);
            Service.AddRole(AzDefinitions.RMAdministrator, "Administrators", RoleType.User);
        }

        public AzManService Service { get; private set; }

        public static SecureString Password(string text)
        {
            var password = new SecureString();
            foreach (char c in text)
            {
                password.AppendChar(c);
            }
            return password;
        }

        public AzMember AddUser(string name, MemberType type = MemberType.User)
        {
            return Service.AddMemberToStore(new AzMember { Name = name, Type = type, Source = MemberSourceType.NonDomain, Comment = "added" },
                Password("first#pass1"), true);
        }

        /// <summary>
        /// A system key with its access level, added through the system-key provider as its admin
        /// pages do.
        /// </summary>
        public static AzSystemKeyPermission AddSystemKey(string name)
        {
            IAzSystemKeyPermissionProvider keys = AzSystemKeyPermissionProvider.GetInstance();
            var level = new AzAccessLevel { ID = Guid.NewGuid(), Name = name + " level", Data = "<AccessRecord />", CreationDate = DateTime.UtcNow, LastModifiedDate = DateTime.UtcNow };
            level.UpdateCheckSum();
            keys.AddAccessLevel(level);
            var key = new AzSystemKeyPermission
            {
                ID = Guid.NewGuid(), Name = name, SystemID = 7, KeyType = 1, AccessLevel_ID = level.ID, NeverExpires = true,
                CreationDate = DateTime.UtcNow, LastModifiedDate = DateTime.UtcNow
            };
            key.UpdateCheckSum();
            return keys.AddSystemKeyPermission(key);
        }
    }

    [CollectionDefinition("Store")]
    public class StoreCollection : ICollectionFixture<StoreFixture>
    {
    }
}
