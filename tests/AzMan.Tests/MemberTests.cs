/*
 * Tests AzManService member operations on the database and service that StoreFixture shares across
 * the "Store" collection; xUnit runs a collection's tests one at a time. Each test gives its
 * members and roles its own prefix (j9, j10) so that the data left behind by other tests in the
 * shared store does not collide with its own. The tests cover role placement by member type,
 * updates that also clear a lockout, password resets, deletion with its role and system-key link
 * cleanup, refusal to delete the last administrator, and member system-key links written by Link.
 */
using System;
using System.Linq;
using System.Web.Security;
using AzMan.EntityModel;
using Xunit;

namespace AzMan.Tests
{
    [Collection("Store")]
    public class MemberTests
    {
        private readonly StoreFixture store;
        private readonly AzManService service;

        /// <summary>
        /// xUnit passes in the collection's one StoreFixture, so state persists from test to test.
        /// </summary>
        public MemberTests(StoreFixture store)
        {
            this.store = store;
            this.service = store.Service;
        }

        [Fact]
        public void AddUserAndMachine_EachLandsInItsAllRole_GetByType()
        {
            // AddUser without a type gives a User member, which lands in AllUsers; a Machine
            // member lands in AllMachines.
            var user = store.AddUser("j9user");
            store.AddUser("j9machine", MemberType.Machine);

            Assert.Equal(MemberType.User, user.Type);
            Assert.Equal(new[] { AzDefinitions.AllUsers }, service.GetRolesForUser("j9user").Select(r => r.Name));
            Assert.Equal(new[] { AzDefinitions.AllMachines }, service.GetRolesForUser("j9machine").Select(r => r.Name));
            var machines = service.GetMembers(MemberType.Machine).Select(m => m.Name).ToList();
            Assert.Contains("j9machine", machines);
            Assert.DoesNotContain("j9user", machines);
            Assert.Contains("j9user", service.GetAllMembers().Select(m => m.Name));
            var stored = service.GetMember("j9user");
            // The test expects the comment StoreFixture.AddUser stored, and the member to start
            // activated.
            Assert.Equal("added", stored.Comment);
            Assert.True(stored.IsActivated);
            Assert.Null(service.GetMember("j9 nobody"));
        }

        [Fact]
        public void UpdateMember_SavesCommentEmailApprovalAndActivation_AndUnlocks()
        {
            store.AddUser("j9update");
            var member = service.GetMember("j9update");
            // Each ChangePassword with a wrong old password counts as a failed attempt; reaching
            // MaxInvalidPasswordAttempts locks the account out.
            for (int i = 0; i < Membership.Provider.MaxInvalidPasswordAttempts; i++)
            {
                Membership.Provider.ChangePassword("j9update", "wrong#pass", "other#pass1");
            }
            Assert.True(service.GetMember("j9update").IsLockedOut);

            member.Comment = "changed";
            member.Email = "j9@example.org";
            member.IsApproved = false;
            member.IsActivated = false;
            // Passing true makes the update also clear the lockout, as the last assert checks.
            service.UpdateMember(member, true);

            var stored = service.GetMember("j9update");
            Assert.Equal("changed", stored.Comment);
            // The stored Description follows the Comment.
            Assert.Equal("changed", stored.Description);
            Assert.Equal("j9@example.org", stored.Email);
            Assert.False(stored.IsApproved);
            Assert.False(stored.IsActivated);
            Assert.False(stored.IsLockedOut);
        }

        [Fact]
        public void ResetNonDomainPassword_SetsItAndDeactivates()
        {
            store.AddUser("j9reset");

            // After a reset the earlier password is rejected, the new one works, and the member is
            // left deactivated.
            Assert.True(service.ResetNonDomainMemberPassword("j9reset", StoreFixture.Password("reset#pass1")));

            Assert.False(service.GetMember("j9reset").IsActivated);
            Assert.False(Membership.Provider.ChangePassword("j9reset", "first#pass1", "third#pass1"));
            Assert.True(Membership.Provider.ChangePassword("j9reset", "reset#pass1", "third#pass1"));
            // An unknown member makes the reset throw rather than return false.
            Assert.Throws<Exception>(() => service.ResetNonDomainMemberPassword("j9 nobody", StoreFixture.Password("reset#pass1")));
        }

        [Fact]
        public void DeleteMember_RemovesItFromRolesStoreAndMembership()
        {
            service.AddRole("J9 Role", "Deleted member's role", RoleType.User);
            store.AddUser("j9delete");
            service.AddUserToRole("J9 Role", "j9delete");

            service.DeleteMember("j9delete");

            Assert.Null(service.GetMember("j9delete"));
            Assert.Null(Membership.GetUser("j9delete"));
            Assert.Empty(service.GetRoleMembers("J9 Role"));
            Assert.DoesNotContain("j9delete", service.GetAllMembers().Select(m => m.Name));
        }

        [Fact]
        public void DeleteMember_LastAdministratorRefused()
        {
            // Removes every current administrator with the true flag, so the member added next is
            // the only one.
            foreach (var admin in service.GetRoleMembers(AzDefinitions.RMAdministrator).Select(m => m.Name).ToList())
            {
                service.RemoveUserFromRole(AzDefinitions.RMAdministrator, admin, true);
            }
            store.AddUser("j9admin");
            service.AddUserToRole(AzDefinitions.RMAdministrator, "j9admin");

            // Without the extra argument the delete is refused and the member stays; passing true
            // at the next step lets it through.
            var refused = Assert.Throws<Exception>(() => service.DeleteMember("j9admin"));

            Assert.EndsWith(Pritatro.CommonCPS.ResourceRepository.Resources.Error_Cannot_Remove_Last_Admin, refused.Message);
            Assert.NotNull(service.GetMember("j9admin"));
            service.DeleteMember("j9admin", true);
            Assert.Null(service.GetMember("j9admin"));
        }

        [Fact]
        public void MemberSystemKeyLinks_ReadRemoved_AndGoneWithTheMember()
        {
            store.AddUser("j10user");
            store.AddUser("j10other");
            // Two links for one member and one for another, so the test can show that deletion
            // only removes the deleted member's links.
            var kept = Link("j10user", "J10 key 1");
            var removed = Link("j10user", "J10 key 2");
            var other = Link("j10other", "J10 key 3");

            // Both sides are sorted by ID, so the order in which the service returns links does
            // not matter.
            Assert.Equal(new[] { kept, removed }.OrderBy(id => id), service.GetMemberSystemKeyPermissions("j10user").Select(p => p.ID).OrderBy(id => id));
            Assert.Contains(other, service.GetAllMemberSystemKeyPermissions().Select(p => p.ID));

            // The link is removed by its own ID; the member's other link stays.
            service.RemoveMemberSystemKeyPermission(removed);
            Assert.Equal(kept, Assert.Single(service.GetMemberSystemKeyPermissions("j10user")).ID);

            // Deleting the member also removes its remaining link, while the other member's link
            // survives.
            service.DeleteMember("j10user");
            var left = service.GetAllMemberSystemKeyPermissions().Select(p => p.ID).ToList();
            Assert.DoesNotContain(kept, left);
            Assert.Contains(other, left);
        }

        /// <summary>
        /// Gives the member a system key; nothing in the product writes these links, so the test
        /// does.
        /// </summary>
        private static Guid Link(string memberName, string keyName)
        {
            var key = StoreFixture.AddSystemKey(keyName);
            using (var context = new AzmanContext())
            {
                var link = new AzMemberSystemKeyPermission
                {
                    ID = Guid.NewGuid(), SystemKey_ID = key.ID, Owner_UserId = context.aspnet_Users.Single(u => u.UserName == memberName).UserId,
                    CreationDate = DateTime.UtcNow, LastModifiedDate = DateTime.UtcNow
                };
                // The checksum is computed before the row is saved, so the stored link carries a
                // valid checksum like rows the service writes.
                link.UpdateCheckSum();
                context.AzMemberSystemKeyPermissions.Add(link);
                context.SaveChanges();
                return link.ID;
            }
        }
    }
}
