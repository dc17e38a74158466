/*
 * Exercises the system-key permission provider against a database file that the constructor
 * deletes before every test, so each test starts with no keys, access levels or grants. Helpers
 * build access-level records as small XML elements, save a level before adding a key that names
 * it, and parse stored level XML back into records. Most tests therefore add through the provider,
 * fetch through it again, and compare the fields, the checksum or the parsed record. Member grants
 * are written directly through an AzmanContext, because the tests only read and delete grants
 * through the provider. Parallel runs are switched off for the assembly because all tests share
 * the one database file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using ASK.Core;
using ASK.Interface;
using ASKAdminLib;
using AzMan.EntityModel;
using Pritatro.CommonCPS.ResourceRepository;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ASKAdminLib.Tests
{
    /// <summary>
    /// The system-key permission provider on the SQL Server stand-in, each test on a fresh database
    /// file (App.config names it).
    /// </summary>
    public class AzSystemKeyPermissionProviderTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so this initializer and the constructor
        /// below run once per test.
        /// </summary>
        private readonly IAzSystemKeyPermissionProvider provider = AzSystemKeyPermissionProvider.GetInstance();

        public AzSystemKeyPermissionProviderTests()
        {
            // File.Delete does not throw when the file is absent, so the first test runs too;
            // removing the file gives every test an empty database.
            File.Delete("azman.db");
        }

        /// <summary>
        /// Builds a Record element with AccessName and FieldCode children, writing the key as
        /// decimal text: Record("Level", 5) gives FieldCode 5, which the PrimaryKey assertions
        /// compare after a round trip. The second constructor argument is the read-only flag, false
        /// for every record the tests make.
        /// </summary>
        internal static AccessRecord Record(string name, int primaryKey)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement record = doc.CreateElement("Record");
            record.AppendChild(doc.CreateElement("AccessName")).InnerText = name;
            record.AppendChild(doc.CreateElement("FieldCode")).InnerText = primaryKey.ToString();
            return new AccessRecord(record, false);
        }

        /// <summary>
        /// Reverses the storage by parsing the level's Data XML and wrapping its root element with
        /// the level's own ReadOnly flag, so tests can compare Name and PrimaryKey as stored.
        /// </summary>
        private static AccessRecord ReadBack(AzAccessLevel level)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(level.Data);
            return new AccessRecord(doc.DocumentElement, level.ReadOnly);
        }

        /// <summary>
        /// The provider returns null for a key whose level was never saved, so the level is saved
        /// first. Every key made here gets system 0x1A2, key type 0, never-expires, no date, source
        /// 0 and serial "0000".
        /// </summary>
        private AzSystemKeyPermission AddKey(string name, AccessRecord rec)
        {
            provider.AddSaveAccessLevel(rec);
            return provider.AddSystemKeyPermission(name, 0x1A2, 0, rec, true, null, 0, "0000");
        }

        /// <summary>
        /// Stores the two shared unlimited levels under their resource names, keyed by their enum
        /// values. Tests that add keys on those names, or check that the levels survive deletions,
        /// call this first.
        /// </summary>
        private void AddDefaults()
        {
            provider.AddDefaultAccessLevels(Resources.Unlimited_Access_ID, ((int)AccessLevelNames.UNLIMITED).ToString());
            provider.AddDefaultAccessLevels(Resources.Unlimited_Access_Without_Write_Protect_ID, ((int)AccessLevelNames.UNLIMITEDWITHOUTWRITEPROTECT).ToString());
        }

        #region System key permissions

        [Fact]
        public void AddSystemKeyPermission_FromParts_StoresAValidRow()
        {
            AccessRecord rec = Record("1A2_0000_Access Level", 5);
            AzAccessLevel level = provider.AddSaveAccessLevel(rec);
            DateTime expDate = new DateTime(2030, 5, 6, 7, 8, 9);

            // Argument order is name, system ID, key type, access record, never-expires flag,
            // expiry, source and serial. The second call leaves out the serial and sets
            // never-expires while still passing a date.
            AzSystemKeyPermission added = provider.AddSystemKeyPermission("1A2_0000", 0x1A2, 1, rec, false, expDate, 2, "0000");
            AzSystemKeyPermission neverExpiring = provider.AddSystemKeyPermission("LSWK_1A2", 0x1A2, 0, rec, true, expDate, 1);

            AzSystemKeyPermission stored = provider.GetSystemKeyPermission(added.ID);
            Assert.Equal("1A2_0000", stored.Name);
            Assert.Equal(0x1A2, stored.SystemID);
            Assert.Equal(1, stored.KeyType);
            Assert.Equal(level.ID, stored.AccessLevel_ID);
            Assert.Equal(2, stored.Source);
            Assert.Equal("0000", stored.SerialNumber);
            Assert.Equal(expDate, stored.ExpirationDate);
            // The checksum is validated on the row as read back, so every field it covers must
            // survive storage unchanged.
            Assert.True(stored.ValidateCheckSum());
            // A key that never expires keeps no date.
            stored = provider.GetSystemKeyPermission(neverExpiring.ID);
            Assert.True(stored.NeverExpires);
            Assert.Null(stored.ExpirationDate);
            Assert.True(stored.ValidateCheckSum());
        }

        [Fact]
        public void AddSystemKeyPermission_UnknownAccessLevel_AddsNothing()
        {
            // "Missing" was never saved as a level, so the add returns null and the table stays
            // empty.
            Assert.Null(provider.AddSystemKeyPermission("1A2_0000", 0x1A2, 0, Record("Missing", 5), true, null, 0));
            Assert.Empty(provider.GetSystemKeyPermissions());
        }

        [Fact]
        public void AddSystemKeyPermission_FromEntity_StoresIt()
        {
            // The entity is built by hand and its checksum is computed only after all fields are
            // set, so it matches the fields the provider stores.
            AzSystemKeyPermission perm = new AzSystemKeyPermission
            {
                ID = Guid.NewGuid(),
                Name = "Entity key",
                SystemID = 7,
                NeverExpires = true,
                CreationDate = DateTime.UtcNow,
                LastModifiedDate = DateTime.UtcNow
            };
            perm.UpdateCheckSum();

            provider.AddSystemKeyPermission(perm);

            Assert.Equal("Entity key", provider.GetSystemKeyPermission(perm.ID).Name);
        }

        [Fact]
        public void UpdateSystemKeyPermission_ChangesNameLevelAndExpiry_UnknownLevelLeavesItAlone()
        {
            AzSystemKeyPermission perm = AddKey("Old", Record("Level A", 5));
            AccessRecord recB = Record("Level B", 6);
            AzAccessLevel levelB = provider.AddSaveAccessLevel(recB);
            DateTime expDate = new DateTime(2031, 1, 2, 3, 4, 5);

            // Update takes the stored key, a new name, an access record, the never-expires flag
            // and the expiry. A non-null result means the row was changed.
            Assert.NotNull(provider.UpdateSystemKeyPermission(perm, "New", recB, false, expDate));

            AzSystemKeyPermission stored = provider.GetSystemKeyPermission(perm.ID);
            Assert.Equal("New", stored.Name);
            Assert.Equal(levelB.ID, stored.AccessLevel_ID);
            Assert.False(stored.NeverExpires);
            Assert.Equal(expDate, stored.ExpirationDate);
            Assert.True(stored.ValidateCheckSum());

            // A level that was never saved makes the update return null, and the reread name shows
            // the row kept its earlier values.
            Assert.Null(provider.UpdateSystemKeyPermission(stored, "Other", Record("Missing", 7), true, null));
            Assert.Equal("New", provider.GetSystemKeyPermission(perm.ID).Name);
        }

        [Fact]
        public void GetSystemKeyPermission_ByID_NullWhenUnknown()
        {
            AzSystemKeyPermission perm = AddKey("Key", Record("Level", 5));

            Assert.Equal("Key", provider.GetSystemKeyPermission(perm.ID).Name);
            // A random GUID matches no key, so the lookup gives null rather than throwing.
            Assert.Null(provider.GetSystemKeyPermission(Guid.NewGuid()));
        }

        [Fact]
        public void GetSystemKeyPermissions_ReturnsAll()
        {
            AddKey("Key 1", Record("Level 1", 5));
            AddKey("Key 2", Record("Level 2", 6));

            // Names are sorted before comparing, so the assertion does not depend on the order the
            // provider returns rows in.
            Assert.Equal(new[] { "Key 1", "Key 2" }, provider.GetSystemKeyPermissions().Select(p => p.Name).OrderBy(n => n));
        }

        [Fact]
        public void GetDetailedSystemKeyPermissions_LoadsTheAccessLevel()
        {
            AddKey("Key", Record("Level", 5));

            // Read after the provider's context is gone.
            Assert.Equal("Level", provider.GetDetailedSystemKeyPermissions().Single().AzAccessLevel.Name);
        }

        [Fact]
        public void GetLimitedSystemKeyPermission_LeavesOutTheUnlimitedLevels()
        {
            AddDefaults();
            // AddDefaults must run first: these keys name the shared levels, and a key whose level
            // is unknown is not added.
            provider.AddSystemKeyPermission("Unlimited", 1, 0, Record(Resources.Unlimited_Access_ID, 0), true, null, 0);
            provider.AddSystemKeyPermission("No write protect", 2, 0, Record(Resources.Unlimited_Access_Without_Write_Protect_ID, 1), true, null, 0);
            AddKey("Limited", Record("Level", 5));

            // Of the three keys, only the one on an ordinary level is left once keys on the two
            // unlimited levels are left out.
            Assert.Equal("Limited", provider.GetLimitedSystemKeyPermission().Single().Name);
        }

        [Fact]
        public void GetSystemKeyPermissions_ByName_IgnoresCase()
        {
            AddKey("Site Key", Record("Level 1", 5));
            AddKey("SITE KEY", Record("Level 2", 6));
            AddKey("Other", Record("Level 3", 7));

            // Two names differ only in case and both match the lower-case query. "Other" does not
            // match.
            Assert.Equal(2, provider.GetSystemKeyPermissions("site key").Count);
        }

        [Fact]
        public void DeleteSystemKeyPermission_RemovesALimitedLevelWithIt_KeepsUnlimitedOnes()
        {
            AddDefaults();
            AzSystemKeyPermission limited = AddKey("Limited", Record("Level", 5));
            AzSystemKeyPermission unlimited = provider.AddSystemKeyPermission("Unlimited", 1, 0, Record(Resources.Unlimited_Access_ID, 0), true, null, 0);

            // Deleting the key on its own level also removes that level, as the null lookup shows.
            // The key on the unlimited level leaves that shared level in place.
            provider.DeleteSystemKeyPermission(limited.ID);
            provider.DeleteSystemKeyPermission(unlimited.ID);

            Assert.Empty(provider.GetSystemKeyPermissions());
            Assert.Null(provider.GetAccessLevel("Level"));
            Assert.NotNull(provider.GetAccessLevel(Resources.Unlimited_Access_ID));
        }

        #endregion

        #region Access levels

        [Fact]
        public void AddSaveAccessLevel_InsertsThenUpdatesTheSameName()
        {
            AzAccessLevel inserted = provider.AddSaveAccessLevel(Record("Level", 5));
            // Saving a record whose name already exists updates that level instead of adding a
            // second one. Both calls return the same ID, and Single finds one row holding the
            // second key, 6.
            AzAccessLevel saved = provider.AddSaveAccessLevel(Record("Level", 6));

            AzAccessLevel stored = provider.GetAccessLevels().Single();
            Assert.Equal(inserted.ID, saved.ID);
            Assert.Equal(6, ReadBack(stored).PrimaryKey);
            Assert.Equal("Level", ReadBack(stored).Name);
            Assert.True(stored.ValidateCheckSum());
        }

        [Fact]
        public void AddSaveAccessLevel_EscapesTheNameInTheStoredXml_OnInsertAndUpdate_AndRestoresTheRecord()
        {
            // The name holds & and <, which must be escaped in stored XML. The checks show that
            // the caller's record still holds the raw name after both the insert and the following
            // update, and that reading back restores it.
            AccessRecord rec = Record("R&D <lab>", 5);

            AzAccessLevel level = provider.AddSaveAccessLevel(rec);

            Assert.Equal("R&D <lab>", rec.Name);
            Assert.Equal("R&D <lab>", ReadBack(provider.GetAccessLevel(level.ID)).Name);

            provider.AddSaveAccessLevel(rec);

            Assert.Equal("R&D <lab>", rec.Name);
            Assert.Equal("R&D <lab>", ReadBack(provider.GetAccessLevel(level.ID)).Name);
        }

        [Fact]
        public void AddAccessLevel_StoresTheEntity()
        {
            // Data is given directly as XML text, and the checksum is computed after every field
            // is set.
            AzAccessLevel level = new AzAccessLevel { ID = Guid.NewGuid(), Name = "Level", Data = "<Record />", CreationDate = DateTime.UtcNow, LastModifiedDate = DateTime.UtcNow };
            level.UpdateCheckSum();

            provider.AddAccessLevel(level);

            Assert.Equal("<Record />", provider.GetAccessLevel("Level").Data);
        }

        [Fact]
        public void AddDefaultAccessLevels_StoresReadOnlyRecordsOfTheSharedLevels()
        {
            AddDefaults();

            AzAccessLevel unlimited = provider.GetAccessLevel(Resources.Unlimited_Access_ID);
            AzAccessLevel noWriteProtect = provider.GetAccessLevel(Resources.Unlimited_Access_Without_Write_Protect_ID);
            // Default levels are stored read-only and with valid checksums.
            Assert.True(unlimited.ReadOnly);
            Assert.True(unlimited.ValidateCheckSum());
            Assert.Equal((int)AccessLevelNames.UNLIMITED, ReadBack(unlimited).PrimaryKey);
            Assert.Equal(Resources.Unlimited_Access_Without_Write_Protect_ID, ReadBack(noWriteProtect).Name);
            Assert.Equal((int)AccessLevelNames.UNLIMITEDWITHOUTWRITEPROTECT, ReadBack(noWriteProtect).PrimaryKey);
        }

        [Fact]
        public void GetAccessLevels_ReturnsAll()
        {
            AddDefaults();
            provider.AddSaveAccessLevel(Record("Level", 5));

            // Two defaults plus one saved level give three rows.
            Assert.Equal(3, provider.GetAccessLevels().Count);
        }

        [Fact]
        public void GetAccessLevel_ByIDAndByName_NullWhenUnknown()
        {
            AzAccessLevel level = provider.AddSaveAccessLevel(Record("Level", 5));

            Assert.Equal("Level", provider.GetAccessLevel(level.ID).Name);
            Assert.Equal(level.ID, provider.GetAccessLevel("Level").ID);
            Assert.Null(provider.GetAccessLevel(Guid.NewGuid()));
            Assert.Null(provider.GetAccessLevel("Missing"));
        }

        [Fact]
        public void UpdateAccessLevel_SavesTheChange()
        {
            AzAccessLevel level = provider.AddSaveAccessLevel(Record("Level", 5));
            level.Name = "Renamed";
            // The checksum is refreshed after the rename so the updated row still validates when
            // read back.
            level.UpdateCheckSum();

            provider.UpdateAccessLevel(level);

            Assert.True(provider.GetAccessLevel(level.ID).ValidateCheckSum());
            Assert.Equal("Renamed", provider.GetAccessLevel(level.ID).Name);
        }

        [Fact]
        public void IsAccessLevelAssigned_OnlyWhileAKeyUsesIt()
        {
            AddKey("Key", Record("Used", 5));
            provider.AddSaveAccessLevel(Record("Unused", 6));

            // A level counts as assigned only while some key refers to it; "Unused" is saved but
            // no key names it.
            Assert.True(provider.IsAccessLevelAssigned("Used"));
            Assert.False(provider.IsAccessLevelAssigned("Unused"));
        }

        [Fact]
        public void DeleteAccessLevel_ByIDAndByName()
        {
            AzAccessLevel first = provider.AddSaveAccessLevel(Record("First", 5));
            provider.AddSaveAccessLevel(Record("Second", 6));

            // One level is removed through each delete overload, and together the two calls empty
            // the table.
            provider.DeleteAccessLevel(first.ID);
            provider.DeleteAccessLevel("Second");

            Assert.Empty(provider.GetAccessLevels());
        }

        [Fact]
        public void DeleteAccessLevel_Unknown_ThrowsRecordNotFound()
        {
            // Assert.Throws matches the exact type Exception, not a subtype. Both overloads mark
            // the failure in the exception's Data under RecordNotFound, and the name overload also
            // formats the resource message with the name.
            Exception byID = Assert.Throws<Exception>(() => provider.DeleteAccessLevel(Guid.NewGuid()));
            Exception byName = Assert.Throws<Exception>(() => provider.DeleteAccessLevel("Missing"));

            Assert.Equal("RecordNotFound", byID.Data["RecordNotFound"]);
            Assert.Equal("RecordNotFound", byName.Data["RecordNotFound"]);
            Assert.Equal(string.Format(Resources.Access_Record_Not_Found, "Missing"), byName.Message);
        }

        [Fact]
        public void Repository_Serializable_RollsBackWorkNotCommitted()
        {
            // The repository is opened in serializable read-write mode and disposed without
            // committing. SaveChanges alone does not make the row visible, so afterwards the
            // provider sees no levels.
            using (AzSystemKeyPermissionRepository repository = new AzSystemKeyPermissionRepository(DBOperation.ReadWriteSerializable))
            {
                AzAccessLevel level = new AzAccessLevel { ID = Guid.NewGuid(), Name = "Level", Data = "<Record />", CreationDate = DateTime.UtcNow, LastModifiedDate = DateTime.UtcNow };
                level.UpdateCheckSum();
                repository.AccessLevels.Add(level);
                repository.Context.SaveChanges();
            }

            Assert.Empty(provider.GetAccessLevels());
        }

        #endregion

        #region Member grants

        /// <summary>
        /// Adds a grant of the key through a new context, creating the user row only when no user
        /// has that UserName; the user and the grant go in one SaveChanges. The returned grant's ID
        /// lets tests select or delete that grant.
        /// </summary>
        internal static AzMemberSystemKeyPermission Grant(string userName, AzSystemKeyPermission perm)
        {
            using (AzmanContext context = new AzmanContext())
            {
                // Looking the user up first lets one user hold several grants, as the delete test
                // does with three.
                aspnet_Users user = context.aspnet_Users.FirstOrDefault(u => u.UserName == userName);
                if (user == null)
                {
                    user = new aspnet_Users { UserId = Guid.NewGuid(), UserName = userName, LoweredUserName = userName.ToLower(), LastActivityDate = DateTime.UtcNow };
                    context.aspnet_Users.Add(user);
                }
                AzMemberSystemKeyPermission grant = new AzMemberSystemKeyPermission
                {
                    ID = Guid.NewGuid(),
                    SystemKey_ID = perm.ID,
                    Owner_UserId = user.UserId,
                    CreationDate = DateTime.UtcNow,
                    LastModifiedDate = DateTime.UtcNow
                };
                // The checksum is set after all fields, before the grant is added.
                grant.UpdateCheckSum();
                context.AzMemberSystemKeyPermissions.Add(grant);
                context.SaveChanges();
                return grant;
            }
        }

        [Fact]
        public void GetMemberSystemKeyPermissions_ReturnsAll()
        {
            AzSystemKeyPermission perm = AddKey("Key", Record("Level", 5));
            Grant("alice", perm);
            // Two users on the same key give two grant rows.
            Grant("bob", perm);

            Assert.Equal(2, provider.GetMemberSystemKeyPermissions().Count);
        }

        [Fact]
        public void GetMemberSystemKeyPermissions_ByMemberName()
        {
            AzSystemKeyPermission perm = AddKey("Key", Record("Level", 5));
            AzMemberSystemKeyPermission alices = Grant("alice", perm);
            Grant("bob", perm);

            // Filtering by member name returns only the first user's grant.
            Assert.Equal(alices.ID, provider.GetMemberSystemKeyPermissions("alice").Single().ID);
        }

        [Fact]
        public void DeleteMemberSystemKeyPermission_RemovesTheGrantAndItsKey_AndALevelNoOtherKeyUses_KeepsUnlimitedOnes()
        {
            AddDefaults();
            AccessRecord shared = Record("Shared", 5);
            AzSystemKeyPermission sharing1 = AddKey("Sharing 1", shared);
            // This key shares the level with "Sharing 1" but is never granted, so the level stays
            // in use after the granted key is deleted.
            AzSystemKeyPermission sharing2 = provider.AddSystemKeyPermission("Sharing 2", 2, 0, shared, true, null, 0);
            AzSystemKeyPermission own = AddKey("Own", Record("Own level", 6));
            AzSystemKeyPermission unlimited = provider.AddSystemKeyPermission("Unlimited", 1, 0, Record(Resources.Unlimited_Access_ID, 0), true, null, 0);
            AzMemberSystemKeyPermission sharedGrant = Grant("alice", sharing1);
            AzMemberSystemKeyPermission ownGrant = Grant("alice", own);
            AzMemberSystemKeyPermission unlimitedGrant = Grant("alice", unlimited);

            // Deleting a grant also deletes its key, and the key's level goes too only when no
            // other key uses it and it is not an unlimited level.
            provider.DeleteMemberSystemKeyPermission(sharedGrant.ID);
            provider.DeleteMemberSystemKeyPermission(ownGrant.ID);
            provider.DeleteMemberSystemKeyPermission(unlimitedGrant.ID);

            Assert.Empty(provider.GetMemberSystemKeyPermissions());
            // Only the ungranted key sharing the level remains.
            Assert.Equal(sharing2.ID, provider.GetSystemKeyPermissions().Single().ID);
            Assert.NotNull(provider.GetAccessLevel("Shared"));
            Assert.Null(provider.GetAccessLevel("Own level"));
            // The shared unlimited level stays for the next key, though its only key is gone.
            Assert.NotNull(provider.AddSystemKeyPermission("Next", 1, 0, Record(Resources.Unlimited_Access_ID, 0), true, null, 0));
        }

        #endregion
    }
}
