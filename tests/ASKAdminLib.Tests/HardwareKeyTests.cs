/*
 * Drives HardwareKey reads and writes against button folders under a temporary IBUTTON_HOME
 * directory, where a button is a folder named by port and ROM ID holding files such as KEYS.0,
 * DATA.0, OTAP.0 and MASK.0. Attach creates and selects a button through MultiBtnWrapper,
 * InitButton formats it, and Read and Write wrap ReadiBtnKey and WriteiBtnKey with fixed flags.
 * Several tests edit the button files between calls to reach corrupted, legacy, expired,
 * unformatted or clock-skewed states, then check the next read's status code and fields. The
 * environment variable is process-wide, so tests must not overlap.
 */
using System;
using System.IO;
using System.Xml;
using ASK.Core;
using ASK.Interface;
using RMIBtnWrapperLib;
using Xunit;

namespace ASKAdminLib.Tests
{
    /// <summary>
    /// The key on an iButton, on buttons laid out in a temporary IBUTTON_HOME folder for the
    /// adapter stand-in. AdvSysKeyConfigMgr holds a WPF field, so the tests make its wrapper and
    /// key calls themselves.
    /// </summary>
    public class HardwareKeyTests : IDisposable
    {
        /// <summary>
        /// Serves both as the button's folder name and as the serial number a read reports.
        /// </summary>
        private const string Rom1963 = "1800000012345600";
        /// <summary>
        /// The GUID keeps each test's folder apart, and the "N" format gives 32 hex digits without
        /// hyphens.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), "ibutton-" + Guid.NewGuid().ToString("N"));

        public HardwareKeyTests()
        {
            // Attach and ButtonFile build every path under this folder, and Dispose clears the
            // variable and removes the folder with all button files.
            Environment.SetEnvironmentVariable("IBUTTON_HOME", home);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("IBUTTON_HOME", null);
            Directory.Delete(home, true);
        }

        /// <summary>
        /// Attaches a button on port 2 and selects it as PrepareWrapper does for a single button.
        /// </summary>
        private MultiBtnWrapper Attach(string rom)
        {
            // The folder home/2/<rom> makes the button present on port 2. The wrapper is given
            // port type 6, creates its button, is set to port 2 and must find a button before any
            // key call.
            Directory.CreateDirectory(Path.Combine(home, "2", rom));
            MultiBtnWrapper wrapper = new MultiBtnWrapper { PortType = 6 };
            wrapper.CreateButton();
            wrapper.PortNumber = 2;
            Assert.True(wrapper.FindFirstBtn(255));
            return wrapper;
        }

        private string ButtonFile(string rom, string name)
        {
            return Path.Combine(home, "2", rom, name);
        }

        /// <summary>
        /// upgradeNeeded and passwordValid start true and their updated values are discarded. The
        /// last argument is true only when an access-level set is passed, and the read then fills
        /// that set.
        /// </summary>
        private static HardwareKey Read(MultiBtnWrapper wrapper, bool validatePassword, AccessLevelDataRecordSet rsAccess, out bool read, out StatusMsg statusMsg)
        {
            HardwareKey key = new HardwareKey();
            bool upgradeNeeded = true;
            bool passwordValid = true;
            read = key.ReadiBtnKey(wrapper, true, validatePassword, rsAccess, ref upgradeNeeded, ref passwordValid, out statusMsg, true, rsAccess != null);
            return key;
        }

        /// <summary>
        /// As AdvSysKeyConfigMgr.WriteKeysToDevice: the records through a new key.
        /// </summary>
        private static bool Write(MultiBtnWrapper wrapper, AccessLevelDataRecordSet rsAccess, out StatusMsg statusMsg, params KeyDataRecord[] records)
        {
            // Only KeyDataList is filled. Expiry and password come from what is already on the
            // button, as the upgrade and password tests show.
            IKeyRecord key = new HardwareKey();
            foreach (KeyDataRecord record in records)
                key.KeyDataList.Add(record);
            bool passed = true;
            return ((HardwareKey)key).WriteiBtnKey(wrapper, ref passed, false, 1, OpenMode.BTN_NO_FUNCTION, rsAccess, out statusMsg);
        }

        [Fact]
        public void InitButton_ThenRead_GivesExpiryVersionAndFamily()
        {
            MultiBtnWrapper wrapper = Attach(Rom1963);
            bool open = true;
            // Formats the button with 30 days to expiry and the matching date.
            new HardwareKey().InitButton(wrapper, 30, DateTime.Today.AddDays(30));

            HardwareKey key = Read(wrapper, false, null, out bool read, out StatusMsg statusMsg);

            Assert.True(read);
            Assert.Equal(0u, statusMsg.RetCode);
            Assert.True(key.IsFormated(wrapper, ref open));
            Assert.Equal(DateTime.Today.AddDays(30), key.ExpirationDate);
            Assert.Equal(30, key.DaysToExpiration);
            Assert.Equal(6, key.Version);
            Assert.Equal(HardwareKeyFamily.kDS1963_Family, key.KeyFamily);
            Assert.Equal(Rom1963, key.SerialNumber);
            Assert.True(key.IsAdvancedSystemKey);
            Assert.False(key.IsMaster);
            Assert.Empty(key.KeyDataList);
        }

        [Fact]
        public void ReadiBtnKey_RefusesUnsupportedFamilyCorruptedOrMissingFilesAndNewerLayout()
        {
            // A button of an unsupported family is refused with its own code, and port 2 is then
            // removed so the next Attach finds only the 1963 button.
            MultiBtnWrapper other = Attach("0100000000000100");
            Read(other, false, null, out bool read, out StatusMsg statusMsg);
            Assert.False(read);
            Assert.Equal(0xA000800Bu, statusMsg.RetCode);
            Directory.Delete(Path.Combine(home, "2"), true);

            MultiBtnWrapper wrapper = Attach(Rom1963);
            // Each case below re-initialises the button first, so only the one edited file differs
            // from a fresh layout.
            new HardwareKey().InitButton(wrapper, 30, DateTime.Today.AddDays(30));
            // The second key garbled: the one read before it is not kept.
            File.WriteAllText(ButtonFile(Rom1963, "DATA.0"), "<Data><Key SystemID=\"10\" KeyType=\"0\"/><Key SystemID=\"x\" KeyType=\"0\"/></Data>");
            HardwareKey corrupted = Read(wrapper, false, null, out read, out statusMsg);
            Assert.False(read);
            Assert.Equal(0xE0008009u, statusMsg.RetCode);
            Assert.Empty(corrupted.KeyDataList);

            // A layout-6 key without its MASK file.
            new HardwareKey().InitButton(wrapper, 30, DateTime.Today.AddDays(30));
            File.Delete(ButtonFile(Rom1963, "MASK.0"));
            Read(wrapper, false, null, out read, out statusMsg);
            Assert.False(read);
            Assert.Equal(0xE0008009u, statusMsg.RetCode);

            new HardwareKey().InitButton(wrapper, 30, DateTime.Today.AddDays(30));
            // Raising the layout version above 6 in KEYS.0 gives a refusal code different from the
            // one for corrupted files.
            File.WriteAllText(ButtonFile(Rom1963, "KEYS.0"), File.ReadAllText(ButtonFile(Rom1963, "KEYS.0")).Replace("Version=6", "Version=7"));
            Read(wrapper, false, null, out read, out statusMsg);
            Assert.False(read);
            Assert.Equal(0xA0008008u, statusMsg.RetCode);
        }

        [Fact]
        public void WriteiBtnKey_RecordsReadBackWithTheirAccessLevels()
        {
            MultiBtnWrapper wrapper = Attach(Rom1963);
            new HardwareKey().InitButton(wrapper, 30, DateTime.Today.AddDays(30));
            // The set passed to the write holds a level with the first record's name but key 5.
            // The read back shows 5 rather than the record's own 7.
            AccessLevelDataRecordSet systemWide = new AccessLevelDataRecordSet { AzSystemKeyPermissionProviderTests.Record("R&D <limited>", 5) };

            // Three records: a limited level, the unlimited level by its enum key, and one with no
            // level, which reads back with a null AccessLevel.
            bool written = Write(wrapper, systemWide, out StatusMsg statusMsg,
                new KeyDataRecord { SystemID = 0x1A2, KeyType = 0, AccessLevel = AzSystemKeyPermissionProviderTests.Record("R&D <limited>", 7) },
                new KeyDataRecord { SystemID = 0x3F, KeyType = 1, AccessLevel = AzSystemKeyPermissionProviderTests.Record("Unlimited", (int)AccessLevelNames.UNLIMITED) },
                new KeyDataRecord { SystemID = 0x40, KeyType = 2 });

            Assert.True(written);
            Assert.Equal(0u, statusMsg.RetCode);
            AccessLevelDataRecordSet readSet = new AccessLevelDataRecordSet();
            HardwareKey key = Read(wrapper, false, readSet, out bool read, out statusMsg);
            Assert.True(read);
            Assert.Equal(3, key.KeyDataList.Count);
            Assert.Equal(0x1A2, key.KeyDataList[0].SystemID);
            Assert.Equal(0, key.KeyDataList[0].KeyType);
            // The system-wide level of the same name was written, not the record's own.
            Assert.Equal("R&D <limited>", key.KeyDataList[0].AccessLevel.Name);
            Assert.Equal(5, key.KeyDataList[0].AccessLevel.PrimaryKey);
            Assert.Equal(KeyAccessLevelType.kLimited, key.KeyDataList[0].AccessLevel.GetKeyAccessLevelType());
            Assert.Equal(1, key.KeyDataList[1].KeyType);
            Assert.Equal(KeyAccessLevelType.kNergal, key.KeyDataList[1].AccessLevel.GetKeyAccessLevelType());
            Assert.Null(key.KeyDataList[2].AccessLevel);
            // The read set gains one entry for each of the two levels on the button; the record
            // without a level adds none.
            Assert.Equal(2, readSet.Count);
            Assert.Equal(DateTime.Today.AddDays(30), key.ExpirationDate);
        }

        [Fact]
        public void WriteiBtnKey_UpgradesALegacyKeyKeepingItsExpiry()
        {
            MultiBtnWrapper wrapper = Attach(Rom1963);
            // Writes a version-4 layout by hand: plain KEYS text, one key in DATA, an empty OTAP
            // and no MASK. The read accepts it but reports a password upgrade and no
            // high-water-mark support.
            File.WriteAllText(ButtonFile(Rom1963, "KEYS.0"), "Version=4\nMaster=False\nAdvancedSystemKey=True\nExpirationDate=2030-01-31\n");
            File.WriteAllText(ButtonFile(Rom1963, "DATA.0"), "<Data><Key SystemID=\"10\" KeyType=\"0\"/></Data>");
            File.WriteAllText(ButtonFile(Rom1963, "OTAP.0"), "");
            HardwareKey legacy = Read(wrapper, false, null, out bool read, out StatusMsg statusMsg);
            Assert.True(read);
            Assert.True(legacy.IsPasswordUpgradeNeeded);
            Assert.False(legacy.HighWaterMarkSupported(ref legacy, ref wrapper));

            // Rewriting that key through a new HardwareKey raises the button to layout 6, keeps
            // the expiry from KEYS.0 and adds mark support.
            Assert.True(Write(wrapper, null, out statusMsg, legacy.KeyDataList[0]));

            HardwareKey key = Read(wrapper, false, null, out read, out statusMsg);
            Assert.True(read);
            Assert.Equal(6, key.Version);
            Assert.False(key.IsPasswordUpgradeNeeded);
            Assert.Equal(new DateTime(2030, 1, 31), key.ExpirationDate);
            Assert.Equal(10, key.KeyDataList[0].SystemID);
            Assert.True(key.HighWaterMarkSupported(ref key, ref wrapper));
        }

        [Fact]
        public void UpdatePassword_SetsChecksAndDisablesThePassword()
        {
            MultiBtnWrapper wrapper = Attach(Rom1963);
            HardwareKey key = new HardwareKey();
            key.InitButton(wrapper, 30, DateTime.Today.AddDays(30));
            string pswd = null;

            key.UpdatePassword(wrapper, "A1B2C3");
            // A write through a new key keeps the password on the button.
            Assert.True(Write(wrapper, null, out StatusMsg statusMsg, new KeyDataRecord { SystemID = 1, KeyType = 0 }));

            Assert.Equal(0u, key.GetPswdFromIBtn(wrapper, ref pswd));
            Assert.Equal("A1B2C3", pswd);
            // The check ignores letter case. A wrong password and a null one give two different
            // codes.
            Assert.Equal(0u, key.CheckPassword(wrapper, "a1b2c3"));
            Assert.Equal(0xA0008004u, key.CheckPassword(wrapper, "A1B2C4"));
            Assert.Equal(0xA0008007u, key.CheckPassword(wrapper, null));

            // An empty string disables the password: it reads back empty, and a read with
            // validatePassword true still succeeds.
            key.UpdatePassword(wrapper, "");
            Assert.Equal(0u, key.GetPswdFromIBtn(wrapper, ref pswd));
            Assert.Equal("", pswd);
            // No password: a read that validates it asks for none.
            Read(wrapper, true, null, out bool read, out statusMsg);
            Assert.True(read);
        }

        [Fact]
        public void ReadiBtnKey_RefusesAnExpiredKeyButNotALegacy1963One()
        {
            MultiBtnWrapper wrapper = Attach(Rom1963);
            // Zero days and a date three days past make the read fail. DaysToExpiration reports
            // -1, not -3.
            new HardwareKey().InitButton(wrapper, 0, DateTime.Today.AddDays(-3));

            HardwareKey key = Read(wrapper, false, null, out bool read, out StatusMsg statusMsg);

            Assert.False(read);
            Assert.Equal(0xE000800Cu, statusMsg.RetCode);
            Assert.Equal(-1, key.DaysToExpiration);

            // Relabelling the same files as version 4 takes the key out of the expiry refusal, so
            // the read succeeds.
            File.WriteAllText(ButtonFile(Rom1963, "KEYS.0"), File.ReadAllText(ButtonFile(Rom1963, "KEYS.0")).Replace("Version=6", "Version=4"));
            Read(wrapper, false, null, out read, out statusMsg);
            Assert.True(read);
        }

        [Fact]
        public void EraseData_Calls_LeaveNoKeyFiles()
        {
            MultiBtnWrapper wrapper = Attach(Rom1963);
            HardwareKey key = new HardwareKey();
            key.InitButton(wrapper, 30, DateTime.Today.AddDays(30));
            bool open = false;

            // The calls of AdvSysKeyConfigMgr.EraseData, in its order.
            foreach (string btnFile in new[] { "KEYS.0", "DATA.0", "OTAP.0", "MASK.0" })
            {
                // Each file is deleted only if present. Afterwards the folder is empty and
                // IsFormated reports false.
                if (wrapper.DoesFileExist(btnFile))
                    wrapper.DeleteFile(btnFile);
            }

            Assert.Empty(Directory.GetFiles(Path.Combine(home, "2", Rom1963)));
            Assert.False(key.IsFormated(wrapper, ref open));
        }

        [Fact]
        public void HighWaterMarkValidation_RefusesAClockSetBack_WhichWritesDoNotHide()
        {
            MultiBtnWrapper wrapper = Attach(Rom1963);
            new HardwareKey().InitButton(wrapper, 30, DateTime.Today.AddDays(30));
            HardwareKey key = Read(wrapper, false, null, out bool read, out StatusMsg statusMsg);
            Assert.True(key.HighWaterMarkSupported(ref key, ref wrapper));
            // Right after programming, the stored LastDateProgrammed is not ahead of the clock, so
            // validation passes.
            Assert.True(key.HighWaterMarkValidation(key.LastDateProgrammed));

            // Programmed at a time that the clock has not reached: the clock was set back since.
            string mask = File.ReadAllText(ButtonFile(Rom1963, "MASK.0"));
            // Everything after "LastDateProgrammed=" to the end of the text, trimmed, is taken as
            // the mark and replaced by a round-trip ("o") timestamp two hours ahead.
            string mark = mask.Substring(mask.IndexOf("LastDateProgrammed=") + "LastDateProgrammed=".Length).Trim();
            File.WriteAllText(ButtonFile(Rom1963, "MASK.0"), mask.Replace(mark, DateTime.Now.AddHours(2).ToString("o")));
            key = Read(wrapper, false, null, out read, out statusMsg);

            Assert.True(read);
            Assert.False(key.HighWaterMarkValidation(key.LastDateProgrammed));

            // Writes by Set Password and by the layout refresh keep the mark ahead of the clock.
            key.UpdatePassword(wrapper, "A1B2C3");
            Assert.True(Write(wrapper, null, out statusMsg, new KeyDataRecord { SystemID = 1, KeyType = 0 }));
            key = Read(wrapper, false, null, out read, out statusMsg);
            Assert.False(key.HighWaterMarkValidation(key.LastDateProgrammed));
        }
    }
}
