/*
 * Tests the generic AzRepository over AzmanContext. Each test writes rows with one context and
 * SaveChanges, then opens a new context to read them back, so the assertions see what reached the
 * database rather than the first context's cache. Entities are built in memory with a fresh Guid,
 * and their checksum is set last, after every field that feeds it. The tests cover lookup with and
 * without change tracking, existence and count queries, deletion and update that take effect only
 * on SaveChanges, filtered and sorted listing, navigation properties, and rollback through
 * TransactionScope.
 */
using System;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Transactions;
using AzMan.EntityModel;
using Xunit;

namespace AzManEntityModel.Tests
{
    /// <summary>
    /// AzRepository over AzmanContext on the SQL Server stand-in, each test on a fresh database file
    /// (App.config names it).
    /// </summary>
    public class AzRepositoryTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so deleting the file here gives each test an
        /// empty database; the path is relative and resolves against the working directory.
        /// </summary>
        public AzRepositoryTests()
        {
            File.Delete("azman.db");
        }

        private static AzPermission NewPermission(string name)
        {
            var permission = new AzPermission
            {
                ID = Guid.NewGuid(),
                Name = name,
                CreationDate = new DateTime(2024, 1, 2, 3, 4, 5),
                LastModifiedDate = new DateTime(2024, 1, 2, 3, 4, 5)
            };
            // This is called after all fields are set, since any later change would invalidate the
            // checksum.
            permission.UpdateCheckSum();
            return permission;
        }

        private static void Save(params AzPermission[] permissions)
        {
            using (var context = new AzmanContext())
            {
                // The repository only stages additions; nothing is written until the SaveChanges
                // below, which commits all of them together.
                var repository = new AzRepository<AzPermission, Guid>(context);
                foreach (var permission in permissions)
                {
                    repository.Add(permission);
                }
                context.SaveChanges();
            }
        }

        [Fact]
        public void Add_ThenCommit_StoresTheRow()
        {
            var permission = NewPermission("Upload");
            Save(permission);

            using (var context = new AzmanContext())
            {
                var stored = new AzRepository<AzPermission, Guid>(context).Get(permission.ID);
                Assert.Equal("Upload", stored.Name);
                Assert.Equal(permission.CreationDate, stored.CreationDate);
                Assert.True(stored.ValidateCheckSum());
            }
        }

        [Fact]
        public void Get_FindsUnsavedAdditionsFirstAndTracks_GetNoTrackingDetaches()
        {
            var saved = NewPermission("Saved");
            Save(saved);

            using (var context = new AzmanContext())
            {
                var repository = new AzRepository<AzPermission, Guid>(context);
                var added = repository.Add(NewPermission("Added"));
                // An entity added but not yet saved is found by Get and returned as the same
                // instance, so Get consults the context's pending additions before the database.
                Assert.Same(added, repository.Get(added.ID));

                // A saved row read through Get is attached and Unchanged, so any change to it
                // would be written by a later SaveChanges.
                var tracked = repository.Get(saved.ID);
                Assert.Equal(EntityState.Unchanged, context.Entry(tracked).State);
                // GetNoTracking returns a separate detached object even though the same row is
                // already tracked.
                var detached = repository.GetNoTracking(saved.ID);
                Assert.NotSame(tracked, detached);
                Assert.Equal(EntityState.Detached, context.Entry(detached).State);

                // Both lookups give null for an unknown key instead of throwing.
                Assert.Null(repository.Get(Guid.NewGuid()));
                Assert.Null(repository.GetNoTracking(Guid.NewGuid()));
            }
        }

        [Fact]
        public void Exists_CountsMatchingRows()
        {
            Save(NewPermission("Upload"));

            using (var context = new AzmanContext())
            {
                var repository = new AzRepository<AzPermission, Guid>(context);
                Assert.True(repository.Exists(p => p.Name == "Upload"));
                Assert.False(repository.Exists(p => p.Name == "Download"));
            }
        }

        [Fact]
        public void Remove_ByEntityAndByKey_DeletesOnCommit_UnknownKeyThrows()
        {
            var first = NewPermission("First");
            var second = NewPermission("Second");
            var kept = NewPermission("Kept");
            Save(first, second, kept);

            using (var context = new AzmanContext())
            {
                var repository = new AzRepository<AzPermission, Guid>(context);
                repository.Remove(repository.Get(first.ID));
                // Removal by key works without the test first loading the entity.
                repository.Remove(second.ID);
                // An unknown key throws a plain Exception with the message "Item not exist"; the
                // two earlier removals stay staged and are committed below.
                var error = Assert.Throws<Exception>(() => repository.Remove(Guid.NewGuid()));
                Assert.Equal("Item not exist", error.Message);
                context.SaveChanges();
            }

            using (var context = new AzmanContext())
            {
                // Only the kept row remains, which shows that both forms of removal were applied
                // on commit.
                Assert.Equal(new[] { kept.ID }, context.AzPermissions.Select(p => p.ID).ToArray());
            }
        }

        [Fact]
        public void Update_WritesADetachedEntity_UnknownEntityThrows()
        {
            var permission = NewPermission("Upload");
            Save(permission);

            using (var context = new AzmanContext())
            {
                var repository = new AzRepository<AzPermission, Guid>(context);
                var copy = repository.GetNoTracking(permission.ID);
                copy.Description = "Changed";
                // Update accepts a detached copy of an existing row, while an entity with an
                // unknown ID is refused with the same "Item not exist" message.
                repository.Update(copy);
                var error = Assert.Throws<Exception>(() => repository.Update(NewPermission("Unknown")));
                Assert.Equal("Item not exist", error.Message);
                context.SaveChanges();
            }

            using (var context = new AzmanContext())
            {
                // Single works here because the database file was emptied before this test.
                Assert.Equal("Changed", context.AzPermissions.Single().Description);
            }
        }

        [Fact]
        public void GetAll_FiltersAndSortsBothWays_CountsAll()
        {
            Save(NewPermission("b"), NewPermission("x"), NewPermission("a"), NewPermission("c"));

            using (var context = new AzmanContext())
            {
                var repository = new AzRepository<AzPermission, Guid>(context);
                // GetAll without arguments returns every row, matching GetAllCount.
                Assert.Equal(4, repository.GetAll().Count());
                Assert.Equal(4, repository.GetAllCount());
                // The filter drops "x" before sorting, so the remaining names b, a and c come out
                // as a, b, c ascending and c, b, a descending.
                Assert.Equal(new[] { "a", "b", "c" },
                    repository.GetAll(p => p.Name != "x", p => p.Name, SortOrder.Ascending).Select(p => p.Name));
                Assert.Equal(new[] { "c", "b", "a" },
                    repository.GetAll(p => p.Name != "x", p => p.Name, SortOrder.Descending).Select(p => p.Name));
            }
        }

        [Fact]
        public void NavigationProperties_LoadTheOptionalRelations()
        {
            var level = new AzAccessLevel { ID = Guid.NewGuid(), Name = "Full", Data = "<AccessRecord />", CreationDate = DateTime.Now, LastModifiedDate = DateTime.Now };
            level.UpdateCheckSum();
            var key = new AzSystemKeyPermission { ID = Guid.NewGuid(), Name = "Key", AccessLevel_ID = level.ID, CreationDate = DateTime.Now, LastModifiedDate = DateTime.Now };
            key.UpdateCheckSum();
            // This key has no AccessLevel_ID, so its AzAccessLevel navigation is expected to be
            // null.
            var unleveled = new AzSystemKeyPermission { ID = Guid.NewGuid(), Name = "Bare", CreationDate = DateTime.Now, LastModifiedDate = DateTime.Now };
            unleveled.UpdateCheckSum();
            var role = new aspnet_Roles { RoleId = Guid.NewGuid(), ApplicationId = Guid.NewGuid(), RoleName = "Admins", LoweredRoleName = "admins" };
            var permission = NewPermission("Upload");
            var link = new AzRolePermission { ID = Guid.NewGuid(), Granted = true, Permission_ID = permission.ID, Role_ID = role.RoleId, CreationDate = DateTime.Now, LastModifiedDate = DateTime.Now };
            link.UpdateCheckSum();
            using (var context = new AzmanContext())
            {
                context.AzAccessLevels.Add(level);
                context.AzSystemKeyPermissions.Add(key);
                context.AzSystemKeyPermissions.Add(unleveled);
                context.aspnet_Roles.Add(role);
                context.AzPermissions.Add(permission);
                context.AzRolePermissions.Add(link);
                // All six rows are committed together in one SaveChanges.
                context.SaveChanges();
            }

            using (var context = new AzmanContext())
            {
                var keys = new AzRepository<AzSystemKeyPermission, Guid>(context);
                Assert.Equal("Full", keys.Get(key.ID).AzAccessLevel.Name);
                Assert.Null(keys.Get(unleveled.ID).AzAccessLevel);

                var granted = context.aspnet_Roles.Single(r => r.RoleName == "Admins").AzRolePermissions.Single();
                Assert.True(granted.Granted);
                Assert.Equal("Upload", granted.AzPermission.Name);
            }
        }

        [Fact]
        public void TransactionScope_KeepsWorkOnComplete_DropsItWithout()
        {
            var kept = NewPermission("Kept");
            using (var scope = new TransactionScope())
            {
                Save(kept);
                // Complete marks the first scope's work to be kept when the scope is disposed.
                scope.Complete();
            }
            // This scope is disposed without Complete, so the row saved inside it is rolled back.
            using (var scope = new TransactionScope())
            {
                Save(NewPermission("Dropped"));
            }

            using (var context = new AzmanContext())
            {
                Assert.Equal(new[] { "Kept" }, context.AzPermissions.Select(p => p.Name).ToArray());
            }
        }
    }
}
