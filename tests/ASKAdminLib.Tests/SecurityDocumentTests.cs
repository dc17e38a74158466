/*
 * Runs the static SecurityDocument calls against the store from
 * AzSystemKeyPermissionProvider.GetInstance, and checks each result both through
 * SecurityDocument's own lists and by reading rows back through the provider. Most tests first
 * call LoadAccessLevelsFromDB, because AccessLevelList and GetAccessRecord return what that load
 * holds, and a key given an unlimited level needs that level to be stored already. Keys are added
 * either with a limited record from AzSystemKeyPermissionProviderTests.Record or with an unlimited
 * record from GetAccessRecord. The tests then check refused name clashes, checksums, deletion of
 * limited levels along with their key, and refusal while a key is granted to a member.
 */
using System;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Xml;
using ASK.Core;
using ASK.Interface;
using AzMan.EntityModel;
using Pritatro.CommonCPS.ResourceRepository;
using Xunit;

namespace ASKAdminLib.Tests
{
    /// <summary>
    /// The session document of the system-key screen on the SQL Server stand-in, each test on a fresh
    /// database file.
    /// </summary>
    public class SecurityDocumentTests
    {
        /// <summary>
        /// Reads stored rows straight from the provider, so a test can compare them with what
        /// SecurityDocument reports.
        /// </summary>
        private readonly IAzSystemKeyPermissionProvider provider = AzSystemKeyPermissionProvider.GetInstance();

        public SecurityDocumentTests()
        {
            // xUnit makes a new instance for every test, so deleting the file here gives every
            // test an empty database; File.Delete does not throw when the file is absent.
            File.Delete("azman.db");
        }

        [Fact]
        public void LoadAccessLevelsFromDB_AddsTheUnlimitedLevelsOnce()
        {
            // Loading twice shows that the unlimited levels are inserted once: the second call
            // finds them and adds nothing, so the provider still holds two levels.
            Assert.True(SecurityDocument.LoadAccessLevelsFromDB());
            Assert.True(SecurityDocument.LoadAccessLevelsFromDB());

            // Ordering by name length makes the comparison independent of load order; the expected
            // array puts Unlimited_Access_ID first, so it has to be the shorter of the two
            // resource strings.
            Assert.Equal(new[] { Resources.Unlimited_Access_ID, Resources.Unlimited_Access_Without_Write_Protect_ID },
                SecurityDocument.AccessLevelList.Select(p => p.Name).OrderBy(p => p.Length));
            Assert.Equal(2, provider.GetAccessLevels().Count);
            // The record's primary key for the level without write protect is the integer value of
            // AccessLevelNames.UNLIMITEDWITHOUTWRITEPROTECT.
            Assert.Equal((int)AccessLevelNames.UNLIMITEDWITHOUTWRITEPROTECT,
                SecurityDocument.GetAccessRecord(Resources.Unlimited_Access_Without_Write_Protect_ID).PrimaryKey);
            // An unknown name gives null rather than an exception.
            Assert.Null(SecurityDocument.GetAccessRecord("Missing"));
        }

        [Fact]
        public void LoadAccessLevelsFromDB_ALevelChangedOutsideItsChecksum_IsCorrupted()
        {
            SecurityDocument.LoadAccessLevelsFromDB();
            // Editing Data and saving it through UpdateAccessLevel leaves a stored level whose
            // contents no longer match its checksum, and the test expects the next load to return
            // false for it.
            AzAccessLevel level = provider.GetAccessLevel(Resources.Unlimited_Access_ID);
            level.Data = level.Data.Replace("true", "false");
            provider.UpdateAccessLevel(level);

            Assert.False(SecurityDocument.LoadAccessLevelsFromDB());
        }

        [Fact]
        public void AddSystemKeyPermissionToDB_SavesTheLevelThenTheKey_AndLoadsThemBack()
        {
            SecurityDocument.LoadAccessLevelsFromDB();

            // The limited record, with primary key 5, is named after the key plus "_Access Level";
            // the add stores that level, then the key that refers to it through AccessLevel_ID.
            AzSystemKeyPermission added = SecurityDocument.AddSystemKeyPermissionToDB("1A2_0000", 0x1A2, 1,
                AzSystemKeyPermissionProviderTests.Record("1A2_0000_Access Level", 5), false, new DateTime(2030, 1, 2), 0, "0000");

            // The new level shows up in AccessLevelList right after the add, found by the ID the
            // returned key carries.
            AzAccessLevel level = SecurityDocument.AccessLevelList.Single(p => p.ID == added.AccessLevel_ID);
            Assert.Equal("1A2_0000_Access Level", level.Name);
            // Reloading gives the one key with its AzAccessLevel filled in, and both rows pass
            // their checksum checks.
            AzSystemKeyPermission loaded = SecurityDocument.LoadSystemKeyPermissionsFromDB().Single();
            Assert.Equal(added.ID, loaded.ID);
            Assert.Equal("1A2_0000_Access Level", loaded.AzAccessLevel.Name);
            Assert.True(loaded.ValidateCheckSum() && loaded.AzAccessLevel.ValidateCheckSum());
        }

        [Fact]
        public void AddSystemKeyPermissionToDB_TakenName_IsRefusedWithItsMessage()
        {
            SecurityDocument.LoadAccessLevelsFromDB();
            AccessRecord unlimited = SecurityDocument.GetAccessRecord(Resources.Unlimited_Access_ID);
            SecurityDocument.AddSystemKeyPermissionToDB("LSWK_1A2", 0x1A2, 0, unlimited, true, null, 1);

            // "lswk_1a2" differs from the stored name only in case, so the clash check ignores
            // case. The refusal happens before the limited level "Other level" would be saved, as
            // the last assert confirms.
            Exception ex = Assert.Throws<Exception>(() =>
                SecurityDocument.AddSystemKeyPermissionToDB("lswk_1a2", 0x1A2, 0, AzSystemKeyPermissionProviderTests.Record("Other level", 5), true, null, 1));

            Assert.Equal(Resources.Exported_System_Key_Already_In_Database, ex.Message);
            Assert.Single(provider.GetSystemKeyPermissions());
            Assert.Null(provider.GetAccessLevel("Other level"));
        }

        [Fact]
        public void AddSystemKeyPermissionToDB_ALimitedLevelThatAStoredKeyUses_IsRefused()
        {
            SecurityDocument.LoadAccessLevelsFromDB();
            // Imported from a button, then renamed; the same button imported again.
            AzSystemKeyPermission imported = SecurityDocument.AddSystemKeyPermissionToDB("1A2_0000", 0x1A2, 0,
                AzSystemKeyPermissionProviderTests.Record("1A2_0000_Access Level", 5), true, null, 0);
            // Renames the key while keeping its limited level, so the level is still in use under
            // a key with another name.
            SecurityDocument.UpdateSystemKeyPermissionToDB(imported, "Renamed", SecurityDocument.GetAccessRecord("1A2_0000_Access Level"), true, null);

            // Importing "1A2_0000" again is refused even though no key has that name any more: its
            // level name belongs to a level a stored key uses. The refusal uses the same message
            // as a taken key name.
            Exception ex = Assert.Throws<Exception>(() => SecurityDocument.AddSystemKeyPermissionToDB("1A2_0000", 0x1A2, 0,
                AzSystemKeyPermissionProviderTests.Record("1A2_0000_Access Level", 6), true, null, 0));

            Assert.Equal(Resources.Exported_System_Key_Already_In_Database, ex.Message);
            Assert.Single(provider.GetSystemKeyPermissions());
            // Deleting the renamed key also removes the limited level it used.
            SecurityDocument.DeleteSystemKeyPermissionToDB(imported.ID);
            Assert.Empty(provider.GetSystemKeyPermissions());
            Assert.Null(provider.GetAccessLevel("1A2_0000_Access Level"));
        }

        [Fact]
        public void UpdateSystemKeyPermissionToDB_SavesNameAndExpiry_RefusesAnotherKeysName()
        {
            SecurityDocument.LoadAccessLevelsFromDB();
            AccessRecord unlimited = SecurityDocument.GetAccessRecord(Resources.Unlimited_Access_ID);
            AzSystemKeyPermission first = SecurityDocument.AddSystemKeyPermissionToDB("First", 0x1A2, 0, unlimited, true, null, 0);
            SecurityDocument.AddSystemKeyPermissionToDB("Second", 0x1A3, 0, unlimited, true, null, 0);

            // "FIRST" is the key's own name in other case, so it is accepted, together with the
            // new expiry and flag.
            SecurityDocument.UpdateSystemKeyPermissionToDB(first, "FIRST", unlimited, false, new DateTime(2031, 2, 3));
            // "second" matches the other key's name apart from case, so it is refused with the
            // taken-name message.
            Exception ex = Assert.Throws<Exception>(() => SecurityDocument.UpdateSystemKeyPermissionToDB(first, "second", unlimited, true, null));

            Assert.Equal(Resources.Exported_System_Key_Already_In_Database, ex.Message);
            // The stored row keeps the first update, and its checksum still validates, so the
            // update rewrites the checksum along with the fields.
            AzSystemKeyPermission stored = provider.GetSystemKeyPermission(first.ID);
            Assert.Equal("FIRST", stored.Name);
            Assert.Equal(new DateTime(2031, 2, 3), stored.ExpirationDate);
            Assert.True(stored.ValidateCheckSum());
        }

        [Fact]
        public void DeleteSystemKeyPermissionToDB_RemovesTheKeyAndItsLimitedLevel()
        {
            SecurityDocument.LoadAccessLevelsFromDB();
            AzSystemKeyPermission added = SecurityDocument.AddSystemKeyPermissionToDB("1A2_0000", 0x1A2, 0,
                AzSystemKeyPermissionProviderTests.Record("1A2_0000_Access Level", 5), true, null, 0);

            // Deleting removes the key and its limited level, both in the store and in the cached
            // AccessLevelList, which is left with just the two unlimited levels.
            SecurityDocument.DeleteSystemKeyPermissionToDB(added.ID);

            Assert.Empty(SecurityDocument.LoadSystemKeyPermissionsFromDB());
            Assert.DoesNotContain(SecurityDocument.AccessLevelList, p => p.Name == "1A2_0000_Access Level");
            Assert.Equal(2, SecurityDocument.AccessLevelList.Count);
        }

        [Fact]
        public void DeleteSystemKeyPermissionToDB_AKeyGrantedToAMember_IsRecordInUse()
        {
            SecurityDocument.LoadAccessLevelsFromDB();
            AzSystemKeyPermission granted = SecurityDocument.AddSystemKeyPermissionToDB("Granted", 0x1A2, 0,
                SecurityDocument.GetAccessRecord(Resources.Unlimited_Access_ID), true, null, 0);
            // The grant creates a member link that still refers to the key when the delete runs.
            AzSystemKeyPermissionProviderTests.Grant("alice", granted);

            // The store refuses to delete a key a member link points to, and the error comes out
            // as a DbUpdateException that SqlErrorDefinition.IsRecordInUse recognises.
            DbUpdateException ex = Assert.Throws<DbUpdateException>(() => SecurityDocument.DeleteSystemKeyPermissionToDB(granted.ID));

            Assert.True(SqlErrorDefinition.IsRecordInUse(ex));
        }

        [Fact]
        public void IsAccessLevelInUseInDB_OnlyForALevelThatAKeyUses()
        {
            SecurityDocument.LoadAccessLevelsFromDB();
            // Only the level without write protect gets a key, so the other unlimited level is
            // stored but unused.
            SecurityDocument.AddSystemKeyPermissionToDB("LSWK_1A2", 0x1A2, 0,
                SecurityDocument.GetAccessRecord(Resources.Unlimited_Access_Without_Write_Protect_ID), true, null, 1);

            Assert.True(SecurityDocument.IsAccessLevelInUseInDB(Resources.Unlimited_Access_Without_Write_Protect_ID));
            Assert.False(SecurityDocument.IsAccessLevelInUseInDB(Resources.Unlimited_Access_ID));
        }
    }
}
