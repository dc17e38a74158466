/*
 * Exercises role handling in AzManService against the store shared by every class in the "Store"
 * collection. Each test creates roles and users under its own prefix (J2 to J8), performs one
 * operation and reads the result back through the same service. The service and its database
 * persist from test to test, so the assertions check whether particular names are present or
 * absent rather than exact totals, except where a role is new to the test. Users come from
 * StoreFixture.AddUser and system keys from StoreFixture.AddSystemKey.
 */
using System;
using System.Linq;
using AzMan.EntityModel;
using Pritatro.CommonCPS.ResourceRepository;
using Xunit;

namespace AzMan.Tests
{
    /// <summary>
    /// Joining the "Store" collection makes xUnit hand this class the single StoreFixture instance
    /// and run its tests one at a time alongside the other classes in that collection.
    /// </summary>
    [Collection("Store")]
    public class RoleTests
    {
        private readonly StoreFixture store;
        private readonly AzManService service;

        public RoleTests(StoreFixture store)
        {
            this.store = store;
            // This is the same singleton the fixture created, kept here only for shorter calls.
            this.service = store.Service;
        }

        [Fact]
        public void RolesByScope_Assignable_OneRole_AndRolesForUser()
        {
            service.AddRole("J2 Operators", "Operate", RoleType.User);
            service.AddRole("J2 Kiosks", "Kiosk machines", RoleType.Computer);
            store.AddUser("j2user");
            service.AddUserToRole("J2 Operators", "j2user");

            var userRoles = service.GetRoles(RoleType.User).Select(r => r.Name).ToList();
            Assert.Contains("J2 Operators", userRoles);
            Assert.Contains(AzDefinitions.AllUsers, userRoles);
            Assert.DoesNotContain("J2 Kiosks", userRoles);
            // Filtering is by RoleType, so the computer role shows up only under
            // RoleType.Computer.
            Assert.Contains("J2 Kiosks", service.GetRoles(RoleType.Computer).Select(r => r.Name));

            var assignable = service.GetAssignableRoles(RoleType.User).Select(r => r.Name).ToList();
            Assert.Contains("J2 Operators", assignable);
            Assert.DoesNotContain(AzDefinitions.AllUsers, assignable);

            var role = service.GetRole("J2 Kiosks");
            Assert.Equal("Kiosk machines", role.Description);
            Assert.Equal(RoleType.Computer, role.Type);
            // An unknown role name throws a plain Exception whose message is the Role_not_found
            // resource, rather than returning null.
            Assert.Equal(Resources.Role_not_found, Assert.Throws<Exception>(() => service.GetRole("J2 none")).Message);

            // The user was put only in "J2 Operators", yet AllUsers is also reported, so AllUsers
            // membership comes without an explicit add; sorting makes the comparison independent
            // of the order the service returns.
            Assert.Equal(new[] { AzDefinitions.AllUsers, "J2 Operators" }, service.GetRolesForUser("j2user").Select(r => r.Name).OrderBy(n => n));
        }

        [Fact]
        public void AddRole_GetsDefaultPermissions_DuplicateRefused_MachineRoleWithout()
        {
            service.AddRole("J3 Auditors", "Audit", RoleType.User);

            // A new user-type role starts with exactly one permission row, for UploadSystemKey,
            // not granted, while the computer role AllMachines has none.
            var permission = Assert.Single(service.GetRolePermissions("J3 Auditors"));
            Assert.Equal(AzDefinitions.UploadSystemKey, permission.AzPermission.Name);
            Assert.False(permission.Granted);
            Assert.Empty(service.GetRolePermissions(AzDefinitions.AllMachines));

            var duplicate = Assert.Throws<Exception>(() => service.AddRole("J3 Auditors", "Again", RoleType.User));
            Assert.Equal(Resources.RMSU_Error_RoleName_Already_Exist, duplicate.Message);
            // The refused duplicate leaves the first role's description in place.
            Assert.Equal("Audit", service.GetRole("J3 Auditors").Description);
        }

        [Fact]
        public void UpdateRole_ChangesTheDescription()
        {
            service.AddRole("J4 Role", "Before", RoleType.User);

            service.UpdateRole("J4 Role", "After");

            Assert.Equal("After", service.GetRole("J4 Role").Description);
        }

        [Fact]
        public void RemoveRole_DeletesItWithPermissionsKeyLinksAndMemberships()
        {
            service.AddRole("J5 Role", "Doomed", RoleType.User);
            store.AddUser("j5user");
            service.AddUserToRole("J5 Role", "j5user");
            // The membership and the key link exist before removal so the test can show that
            // removal clears both.
            service.AddSystemKeyPermissionToRole("J5 Role", StoreFixture.AddSystemKey("J5 key"));

            service.RemoveRole("J5 Role");

            Assert.Throws<Exception>(() => service.GetRole("J5 Role"));
            // Asking for the permissions of a removed role yields empty collections rather than an
            // exception, unlike GetRole.
            Assert.Empty(service.GetRolePermissions("J5 Role"));
            Assert.Empty(service.GetRoleSystemKeyPermissions("J5 Role"));
            using (var context = new AzmanContext())
            {
                // The check goes straight to the database by description, since the role name can
                // no longer be looked up through the service.
                Assert.False(context.AzRoles.Any(r => r.Description == "Doomed"));
            }
            Assert.Equal(new[] { AzDefinitions.AllUsers }, service.GetRolesForUser("j5user").Select(r => r.Name));
            // A second removal of the same role fails with the Could_not_delete_role message.
            Assert.Equal(Resources.RMSU_Error_Could_not_delete_role, Assert.Throws<Exception>(() => service.RemoveRole("J5 Role")).Message);
        }

        [Fact]
        public void AddAndRemoveMember_IsInRole_Members()
        {
            service.AddRole("J6 Role", "Members", RoleType.User);
            store.AddUser("j6user");

            service.AddUserToRole("J6 Role", "j6user");
            Assert.True(service.IsUserInRole("J6 Role", "j6user"));
            var member = Assert.Single(service.GetRoleMembers("J6 Role"));
            Assert.Equal("j6user", member.Name);
            // Adding an existing member throws ArgumentException, while an unknown user name
            // throws a plain Exception, so callers catching errors from AddUserToRole must allow
            // for both types.
            Assert.Throws<ArgumentException>(() => service.AddUserToRole("J6 Role", "j6user"));
            Assert.Throws<Exception>(() => service.AddUserToRole("J6 Role", "j6 nobody"));

            service.RemoveUserFromRole("J6 Role", "j6user");
            Assert.False(service.IsUserInRole("J6 Role", "j6user"));
            Assert.Empty(service.GetRoleMembers("J6 Role"));
        }

        [Fact]
        public void LastAdministratorStaysUnlessOverridden()
        {
            store.AddUser("j6admin1");
            service.AddUserToRole(AzDefinitions.RMAdministrator, "j6admin1");
            // With only one administrator in the store, removal is reported as not allowed; this
            // relies on no other test having left members in RMAdministrator.
            Assert.False(service.CanRemoveAdminMember());

            var refused = Assert.Throws<InvalidOperationException>(() => service.RemoveUserFromRole(AzDefinitions.RMAdministrator, "j6admin1"));
            // The message is the enum member's name as text, not a resource string.
            Assert.Equal(InvalidOpException.CannotRemoveLastAdmin.ToString(), refused.Message);
            Assert.True(service.IsUserInRole(AzDefinitions.RMAdministrator, "j6admin1"));

            store.AddUser("j6admin2");
            service.AddUserToRole(AzDefinitions.RMAdministrator, "j6admin2");
            Assert.True(service.CanRemoveAdminMember());
            service.RemoveUserFromRole(AzDefinitions.RMAdministrator, "j6admin1");
            // With one administrator left, passing true as the third argument overrides the
            // last-administrator check and empties the role, so later tests start without
            // administrators.
            service.RemoveUserFromRole(AzDefinitions.RMAdministrator, "j6admin2", true);
            Assert.Empty(service.GetRoleMembers(AzDefinitions.RMAdministrator));
        }

        [Fact]
        public void ReadAndGrantARolePermission()
        {
            service.AddRole("J7 Role", "Uploaders", RoleType.User);
            var permission = Assert.Single(service.GetRolePermissions("J7 Role"));

            permission.Granted = true;
            // The checksum must be recomputed after changing Granted, because the stored row is
            // expected to validate; updating without this step would save a row whose checksum no
            // longer matches.
            permission.UpdateCheckSum();
            service.UpdateRolePermission(permission);

            var stored = Assert.Single(service.GetRolePermissions("J7 Role"));
            Assert.True(stored.Granted);
            Assert.True(stored.ValidateCheckSum());
        }

        [Fact]
        public void DeleteARolePermissionByRoleAndPermission()
        {
            service.AddRole("J7 Removed", "Uploaders", RoleType.User);
            var permission = Assert.Single(service.GetRolePermissions("J7 Removed"));

            // The permission is deleted through the provider directly by role and permission IDs;
            // both are nullable on the entity, hence .Value.
            new AzPermissionProvider().DeleteRolePermission(permission.Role_ID.Value, permission.Permission_ID.Value);

            Assert.Empty(service.GetRolePermissions("J7 Removed"));
        }

        [Fact]
        public void AddCheckAndRemoveASystemKeyOnARole_DuplicateRefused()
        {
            service.AddRole("J8 Role", "Key holders", RoleType.User);
            var key = StoreFixture.AddSystemKey("J8 key");

            var link = service.AddSystemKeyPermissionToRole("J8 Role", key);
            Assert.True(service.ContainsSystemKeyPermission("J8 Role", key));
            Assert.Equal(link.ID, Assert.Single(service.GetRoleSystemKeyPermissions("J8 Role")).ID);
            Assert.True(link.ValidateCheckSum());
            var duplicate = Assert.Throws<Exception>(() => service.AddSystemKeyPermissionToRole("J8 Role", key));
            // The duplicate message is the two resource strings joined with nothing between them.
            Assert.Equal(Resources.System_Key_Permission_Could_Not_Be_Assigned_To_Role + Resources.System_Key_Already_Assigned_To_Role, duplicate.Message);
            // For an unknown role the service returns null instead of throwing, unlike the
            // duplicate case above.
            Assert.Null(service.AddSystemKeyPermissionToRole("J8 none", key));

            // Removal takes the link returned by the add, not the role name and key.
            service.RemoveSystemKeyPermissionsFromRole(link);
            Assert.False(service.ContainsSystemKeyPermission("J8 Role", key));
            Assert.Empty(service.GetRoleSystemKeyPermissions("J8 Role"));
        }
    }
}
