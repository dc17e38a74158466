using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;
using System.Xml;
using ASK.Interface;
using RMIBtnWrapperLib;
using Pritatro.CommonCPS.ResourceRepository;

namespace ASK.Core
{
    /// <summary>
    /// The key container on one iButton. Its files:
    /// KEYS.0 - the header, "Name=Value" lines: Version, Master, AdvancedSystemKey, ExpirationDate (yyyy-MM-dd);
    /// DATA.0 - the keys: &lt;Data&gt; holding a &lt;Key SystemID="" KeyType=""&gt; per key, with the
    ///          &lt;Record&gt; of its access level (AccessRecord.ToXMLString) when it has one;
    /// OTAP.0 - written empty by the format;
    /// MASK.0 - from version 5 on, "Name=Value" lines: Password ("" = none), ExpirationType, Days
    ///          (days to expiration when written) and LastDateProgrammed, the high-water mark.
    /// </summary>
    public class HardwareKey : IKeyRecord
    {
        #region Constants

        /// <summary>
        /// Layout that this class writes: below 5 legacy (no MASK file), 5 the MASK high-water mark.
        /// </summary>
        private const int CURRENT_LAYOUT_VERSION = 6;

        private const string KEYS_FILE = "KEYS.0";
        private const string DATA_FILE = "DATA.0";
        private const string OTAP_FILE = "OTAP.0";
        private const string MASK_FILE = "MASK.0";
        private const string DATE_FORMAT = "yyyy-MM-dd";
        private const short ANY_FAMILY = 255;

        // Return codes of StatusMsg.RetCode
        private const uint RC_SUCCESS = 0;
        private const uint RC_INCORRECT_PASSWORD = 0xA0008004;
        private const uint RC_PASSWORD_ABORT = 0xA0008007;
        private const uint RC_INCOMPATIBLE_VERSION = 0xA0008008;
        private const uint RC_INCOMPATIBLE_DEVICE = 0xA000800B;
        private const uint RC_WRITE_ABORT = 0xA000800C;
        private const uint RC_CORRUPTED = 0xE0008009;
        private const uint RC_EXPIRED = 0xE000800C;

        #endregion

        #region Properties

        public KeyRecordSet KeyDataList { get; } = new KeyRecordSet();

        public string SerialNumber { get; private set; } = string.Empty;

        public HardwareKeyFamily KeyFamily { get; private set; }

        public int Version { get; private set; }

        public bool IsMaster { get; private set; }

        public bool IsAdvancedSystemKey { get; private set; }

        public DateTime ExpirationDate { get; private set; }

        /// <summary>
        /// Days left until ExpirationDate; -1 once it has passed.
        /// </summary>
        public short DaysToExpiration
        {
            get
            {
                int days = (ExpirationDate.Date - DateTime.Today).Days;
                return (short)(days < 0 ? -1 : Math.Min(days, short.MaxValue));
            }
        }

        public ExpirationType ExpirationType { get; private set; }

        public DateTime LastDateProgrammed { get; private set; }

        /// <summary>
        /// True when the key's layout is older than the one this class writes.
        /// </summary>
        public bool IsPasswordUpgradeNeeded { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Reads the key on the selected button. Fails with a RetCode for an unsupported family,
        /// unreadable or missing files (corrupted, leaving no records), a newer layout, an expired
        /// key (not for masters, nor for DS1963 keys below version 5, whose IDs do not expire), and,
        /// when bValidatePassword is set and the key has a password, an aborted prompt or a wrong
        /// password. The properties hold what was read even when it fails for expiry. bASKCalling is
        /// taken as the callers pass it.
        /// </summary>
        public bool ReadiBtnKey(MultiBtnWrapper btnWrapper, bool bOpen, bool bValidatePassword, AccessLevelDataRecordSet rsAccess,
                                ref bool isUpgradeNeeded, ref bool isPasswordValid, out StatusMsg statusMsg, bool bASKCalling, bool bAddAccessLevel)
        {
            if (bOpen)
                btnWrapper.OpenNonMotoBtn(ANY_FAMILY);
            if (!ReadRom(btnWrapper))
            {
                statusMsg = new StatusMsg(AskStatusType.DeviceError, Resources.Not_Supported_Device, RC_INCOMPATIBLE_DEVICE);
                return false;
            }
            try
            {
                ReadHeader(btnWrapper);
                ReadData(btnWrapper);
            }
            catch (Exception)
            {
                KeyDataList.Clear();
                statusMsg = new StatusMsg(AskStatusType.DeviceError, Resources.Device_Corrupted, RC_CORRUPTED);
                return false;
            }
            isUpgradeNeeded = IsPasswordUpgradeNeeded;

            if (Version > CURRENT_LAYOUT_VERSION)
            {
                statusMsg = new StatusMsg(AskStatusType.DeviceError, Resources.Device_Incompatible_Version, RC_INCOMPATIBLE_VERSION);
                return false;
            }
            if (DaysToExpiration < 0 && !IsMaster && (KeyFamily != HardwareKeyFamily.kDS1963_Family || Version >= 5))
            {
                statusMsg = new StatusMsg(AskStatusType.DeviceError, Resources.Expired_iButton, RC_EXPIRED);
                return false;
            }
            if (bValidatePassword && !ValidateWithPrompt(btnWrapper, out statusMsg))
            {
                isPasswordValid = false;
                return false;
            }

            // Access levels read from the key join the given set unless it has one of that name.
            if (bAddAccessLevel && rsAccess != null)
            {
                foreach (KeyDataRecord key in KeyDataList)
                {
                    if (key.AccessLevel != null && FindAccessLevel(rsAccess, key.AccessLevel.Name) == null)
                        rsAccess.Add(key.AccessLevel);
                }
            }
            statusMsg = new StatusMsg(AskStatusType.Success, Resources.iButton_Read_Successful, RC_SUCCESS);
            return true;
        }

        /// <summary>
        /// Writes KeyDataList to the selected formatted button in the current layout. Header,
        /// expiry and password are those on the button; each key's access level is the one of the
        /// same name in rsAccess, else its own. With bValidatePin a password on the button is asked for.
        /// nReserved and openMode are taken as the callers pass them (1, BTN_NO_FUNCTION).
        /// </summary>
        public bool WriteiBtnKey(MultiBtnWrapper btnWrapper, ref bool writeButtonPassed, bool bValidatePin, int nReserved, OpenMode openMode,
                                 AccessLevelDataRecordSet rsAccess, out StatusMsg statusMsg)
        {
            writeButtonPassed = false;
            try
            {
                ReadRom(btnWrapper);
                ReadHeader(btnWrapper);
            }
            catch (Exception)
            {
                statusMsg = new StatusMsg(AskStatusType.DeviceError, Resources.Device_Corrupted, RC_CORRUPTED);
                return false;
            }
            if (bValidatePin && !ValidateWithPrompt(btnWrapper, out statusMsg))
                return false;

            try
            {
                string pswd = string.Empty;
                GetPswdFromIBtn(btnWrapper, ref pswd);
                bool bOpen = false;
                WriteMASKToIBtn(btnWrapper, pswd, ExpirationType, DaysToExpiration, 0, ref bOpen);
                WriteData(btnWrapper, rsAccess);
                Version = CURRENT_LAYOUT_VERSION;
                IsPasswordUpgradeNeeded = false;
                WriteHeader(btnWrapper);
            }
            catch (Exception)
            {
                statusMsg = new StatusMsg(AskStatusType.DeviceError, Resources.Device_write_Abort, RC_WRITE_ABORT);
                return false;
            }
            writeButtonPassed = true;
            statusMsg = new StatusMsg(AskStatusType.Success, string.Empty, RC_SUCCESS);
            return true;
        }

        /// <summary>
        /// Formats the selected button: an empty key of the current layout, without password,
        /// that expires on expirationDate.
        /// </summary>
        public void InitButton(MultiBtnWrapper btnWrapper, short daysToFinalExpiration, DateTime expirationDate)
        {
            ReadRom(btnWrapper);
            Version = CURRENT_LAYOUT_VERSION;
            IsMaster = false;
            IsAdvancedSystemKey = true;
            IsPasswordUpgradeNeeded = false;
            ExpirationDate = expirationDate.Date;
            KeyDataList.Clear();

            // KEYS.0 goes last, so that a button is only taken as formatted once all files are there.
            bool bOpen = false;
            WriteMASKToIBtn(btnWrapper, string.Empty, ExpirationType.kExpirationDate, daysToFinalExpiration, 0, ref bOpen);
            btnWrapper.WriteFile(OTAP_FILE, string.Empty);
            WriteData(btnWrapper, null);
            WriteHeader(btnWrapper);
        }

        /// <summary>
        /// Sets the password of the key on the selected button; "" removes it.
        /// </summary>
        public void UpdatePassword(MultiBtnWrapper btnWrapper, string newPassword)
        {
            ReadHeader(btnWrapper);
            bool bOpen = false;
            WriteMASKToIBtn(btnWrapper, newPassword, ExpirationType, DaysToExpiration, 0, ref bOpen);
        }

        /// <summary>
        /// Reads the password stored on the selected button ("" when there is none).
        /// </summary>
        /// <returns>0, or the RetCode of a corrupted MASK file</returns>
        public uint GetPswdFromIBtn(MultiBtnWrapper btnWrapper, ref string pswd)
        {
            pswd = string.Empty;
            if (btnWrapper.DoesFileExist(MASK_FILE) && !ReadValues(btnWrapper, MASK_FILE).TryGetValue("Password", out pswd))
            {
                pswd = string.Empty;
                return RC_CORRUPTED;
            }
            return RC_SUCCESS;
        }

        /// <summary>
        /// Checks a password given for the key on the selected button, without case; null stands for
        /// an aborted prompt.
        /// </summary>
        /// <returns>0, or the RetCode of an aborted prompt or a wrong password</returns>
        public uint CheckPassword(MultiBtnWrapper btnWrapper, string password)
        {
            if (password == null)
                return RC_PASSWORD_ABORT;
            string pswd = string.Empty;
            uint retCode = GetPswdFromIBtn(btnWrapper, ref pswd);
            if (retCode != RC_SUCCESS)
                return retCode;
            return string.Equals(password, pswd, StringComparison.OrdinalIgnoreCase) ? RC_SUCCESS : RC_INCORRECT_PASSWORD;
        }

        /// <summary>
        /// True when the selected button has the key files.
        /// </summary>
        public bool IsFormated(MultiBtnWrapper btnWrapper, ref bool bOpen)
        {
            if (bOpen)
                bOpen = btnWrapper.OpenNonMotoBtn(ANY_FAMILY);
            return btnWrapper.DoesFileExist(KEYS_FILE) && btnWrapper.DoesFileExist(DATA_FILE) && btnWrapper.DoesFileExist(OTAP_FILE);
        }

        /// <summary>
        /// True when the key keeps a high-water mark: version 5 on, with its MASK file.
        /// </summary>
        public bool HighWaterMarkSupported(ref HardwareKey hKey, ref MultiBtnWrapper btnWrapper)
        {
            return hKey.Version >= 5 && btnWrapper.DoesFileExist(MASK_FILE);
        }

        /// <summary>
        /// False when the clock is behind the last time the key was programmed (set back).
        /// </summary>
        public bool HighWaterMarkValidation(DateTime lastDateProgrammed)
        {
            return lastDateProgrammed <= DateTime.Now;
        }

        /// <summary>
        /// Writes the MASK file: password, expiry and as the high-water mark the later of now and the
        /// mark read from the key, so that a clock set back does not lower it.
        /// </summary>
        public void WriteMASKToIBtn(MultiBtnWrapper btnWrapper, string pswd, ExpirationType expirationType, short days, int nReserved, ref bool bOpen)
        {
            if (bOpen)
                bOpen = btnWrapper.OpenNonMotoBtn(ANY_FAMILY);
            ExpirationType = expirationType;
            if (LastDateProgrammed < DateTime.Now)
                LastDateProgrammed = DateTime.Now;
            btnWrapper.WriteFile(MASK_FILE, "Password=" + pswd + "\n" +
                                            "ExpirationType=" + expirationType + "\n" +
                                            "Days=" + days.ToString(CultureInfo.InvariantCulture) + "\n" +
                                            "LastDateProgrammed=" + LastDateProgrammed.ToString("o", CultureInfo.InvariantCulture) + "\n");
        }

        /// <summary>
        /// Rewrites the header and MASK file of the key on the selected button in the current layout,
        /// keeping its expiry and password.
        /// </summary>
        public void RefreshMASKFileLayout(MultiBtnWrapper btnWrapper)
        {
            string pswd = string.Empty;
            GetPswdFromIBtn(btnWrapper, ref pswd);
            ReadHeader(btnWrapper);
            bool bOpen = false;
            WriteMASKToIBtn(btnWrapper, pswd, ExpirationType, DaysToExpiration, 0, ref bOpen);
            Version = CURRENT_LAYOUT_VERSION;
            IsPasswordUpgradeNeeded = false;
            WriteHeader(btnWrapper);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Serial number and family from the ROM id; false for a family that holds no keys.
        /// </summary>
        private bool ReadRom(MultiBtnWrapper btnWrapper)
        {
            SerialNumber = btnWrapper.GetROMSerialNumString();
            switch (btnWrapper.GetROMSerialNum()[0])
            {
                case 0x18: KeyFamily = HardwareKeyFamily.kDS1963_Family; return true;
                case 0x04: KeyFamily = HardwareKeyFamily.kDS1994_Family; return true;
                case 0x0C: KeyFamily = HardwareKeyFamily.kDS1996_Family; return true;
                default: return false;
            }
        }

        private void ReadHeader(MultiBtnWrapper btnWrapper)
        {
            Dictionary<string, string> header = ReadValues(btnWrapper, KEYS_FILE);
            Version = int.Parse(header["Version"], CultureInfo.InvariantCulture);
            IsMaster = bool.Parse(header["Master"]);
            IsAdvancedSystemKey = bool.Parse(header["AdvancedSystemKey"]);
            ExpirationDate = DateTime.ParseExact(header["ExpirationDate"], DATE_FORMAT, CultureInfo.InvariantCulture);
            IsPasswordUpgradeNeeded = Version < CURRENT_LAYOUT_VERSION;
            // Layouts 5 and later hold the MASK file: without it the key is taken as corrupted.
            if (Version >= 5 || btnWrapper.DoesFileExist(MASK_FILE))
            {
                Dictionary<string, string> mask = ReadValues(btnWrapper, MASK_FILE);
                ExpirationType = (ExpirationType)Enum.Parse(typeof(ExpirationType), mask["ExpirationType"]);
                LastDateProgrammed = DateTime.Parse(mask["LastDateProgrammed"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
        }

        private void WriteHeader(MultiBtnWrapper btnWrapper)
        {
            btnWrapper.WriteFile(KEYS_FILE, "Version=" + Version.ToString(CultureInfo.InvariantCulture) + "\n" +
                                            "Master=" + IsMaster + "\n" +
                                            "AdvancedSystemKey=" + IsAdvancedSystemKey + "\n" +
                                            "ExpirationDate=" + ExpirationDate.ToString(DATE_FORMAT, CultureInfo.InvariantCulture) + "\n");
        }

        private void ReadData(MultiBtnWrapper btnWrapper)
        {
            XmlDocument data = new XmlDocument();
            data.LoadXml(btnWrapper.ReadFile(DATA_FILE));
            KeyDataList.Clear();
            foreach (XmlElement key in data.DocumentElement.SelectNodes("Key"))
            {
                KeyDataList.Add(new KeyDataRecord
                {
                    SystemID = int.Parse(key.GetAttribute("SystemID"), CultureInfo.InvariantCulture),
                    KeyType = int.Parse(key.GetAttribute("KeyType"), CultureInfo.InvariantCulture),
                    AccessLevel = key["Record"] == null ? null : new AccessRecord(key["Record"], false)
                });
            }
        }

        private void WriteData(MultiBtnWrapper btnWrapper, AccessLevelDataRecordSet rsAccess)
        {
            StringBuilder data = new StringBuilder("<Data>\n");
            foreach (KeyDataRecord key in KeyDataList)
            {
                data.AppendFormat(CultureInfo.InvariantCulture, "<Key SystemID=\"{0}\" KeyType=\"{1}\">\n", key.SystemID, key.KeyType);
                AccessRecord accessLevel = key.AccessLevel == null ? null : (FindAccessLevel(rsAccess, key.AccessLevel.Name) ?? key.AccessLevel);
                if (accessLevel != null)
                {
                    // ToXMLString writes the name as it is, so it is escaped for the file meanwhile.
                    string name = accessLevel.Name;
                    accessLevel.Name = SecurityElement.Escape(name);
                    data.Append(accessLevel.ToXMLString());
                    accessLevel.Name = name;
                }
                data.Append("</Key>\n");
            }
            data.Append("</Data>\n");
            btnWrapper.WriteFile(DATA_FILE, data.ToString());
        }

        private static AccessRecord FindAccessLevel(AccessLevelDataRecordSet rsAccess, string name)
        {
            if (rsAccess != null)
            {
                foreach (AccessRecord rec in rsAccess)
                {
                    if (rec.Name == name)
                        return rec;
                }
            }
            return null;
        }

        private static Dictionary<string, string> ReadValues(MultiBtnWrapper btnWrapper, string fileName)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in btnWrapper.ReadFile(fileName).Split('\n'))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                    values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
            return values;
        }

        /// <summary>
        /// When the key on the selected button has a password, asks for it and checks it.
        /// </summary>
        private bool ValidateWithPrompt(MultiBtnWrapper btnWrapper, out StatusMsg statusMsg)
        {
            string pswd = string.Empty;
            uint retCode = GetPswdFromIBtn(btnWrapper, ref pswd);
            if (retCode == RC_SUCCESS && pswd.Length > 0)
                retCode = CheckPassword(btnWrapper, PromptForPassword());

            if (retCode == RC_PASSWORD_ABORT)
                statusMsg = new StatusMsg(AskStatusType.DeviceError, Resources.Device_Access_Password_Abort, retCode);
            else if (retCode == RC_INCORRECT_PASSWORD)
                statusMsg = new StatusMsg(AskStatusType.DeviceError, Resources.Incorrect_Password_Lockout, retCode);
            else if (retCode != RC_SUCCESS)
                statusMsg = new StatusMsg(AskStatusType.DeviceError, Resources.Device_Corrupted, retCode);
            else
                statusMsg = null;
            return retCode == RC_SUCCESS;
        }

        /// <summary>
        /// Asks for the key's password in a modal dialog; null when it is closed without OK. The
        /// only use of WPF in this class, so that the rest runs without it.
        /// </summary>
        private string PromptForPassword()
        {
            System.Windows.Controls.PasswordBox passwordBox = new System.Windows.Controls.PasswordBox { MaxLength = 10, Margin = new System.Windows.Thickness(10) };
            System.Windows.Controls.Button okButton = new System.Windows.Controls.Button { Content = "OK", IsDefault = true, Width = 75, Margin = new System.Windows.Thickness(10) };
            System.Windows.Controls.Button cancelButton = new System.Windows.Controls.Button { Content = "Cancel", IsCancel = true, Width = 75, Margin = new System.Windows.Thickness(10) };
            System.Windows.Controls.StackPanel buttons = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);
            System.Windows.Controls.StackPanel panel = new System.Windows.Controls.StackPanel();
            panel.Children.Add(passwordBox);
            panel.Children.Add(buttons);

            System.Windows.Window prompt = new System.Windows.Window
            {
                Title = SerialNumber,
                Content = panel,
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                ResizeMode = System.Windows.ResizeMode.NoResize,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
            };
            okButton.Click += (sender, e) => prompt.DialogResult = true;
            passwordBox.Focus();
            return prompt.ShowDialog() == true ? passwordBox.Password : null;
        }

        #endregion
    }
}
