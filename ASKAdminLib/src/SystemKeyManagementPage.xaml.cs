/*
 * Drives the system key administration page. It loads stored system key permissions from the
 * database, reads hardware keys attached through the button wrapper, and imports keys from an
 * attached device, legacy key files or encrypted exported key files into the database and the
 * bound lists. The page is its own DataContext and shares that context with the list page it hosts
 * in SysKeyFrame, so both bind to MasterkeysList, AdvancedKeysOnConnectedDeviceList and
 * SystemKeyPermissionList. OnLoaded must run before any device read, because LoadSystemKeys
 * creates AdvSysKeyManager, which every read and parameter query uses. Outcomes are posted through
 * AddMessageToMessageBox, which prepends a timestamped line with an icon to the message list and
 * logs it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using ASK.Core;
using RMIBtnWrapperLib;
using System.IO;
using System.Xml.Linq;
using System.Threading;
using System.Text;
using System.Windows.Threading;
using System.Windows.Ink;
using System.Globalization;
using System.Windows.Media;
using Microsoft.Win32;
using System.Linq;
using System.Data.OleDb;
using System.Management;
using Pritatro.CommonCPS.ResourceRepository;
using System.Windows.Input;
using System.Xml.XPath;
using System.Xml.Serialization;
using ASK.Interface;
using System.Runtime.InteropServices;
using AzMan.EntityModel;
using DataGridCell = System.Windows.Controls.DataGridCell;
using DataGrid = System.Windows.Controls.DataGrid;
using Path = System.IO.Path;
using AcpCryptoLib;
using DataTable = System.Data.DataTable;
using AppResources = Pritatro.CommonCPS.ResourceRepository.Resources;

namespace ASKAdminLib
{
    /// <summary>
    /// Interaction logic for SystemKeyManagementPage.xaml
    /// </summary>
    public partial class SystemKeyManagementPage : Page, IDeviceAccessLevel
    {
        /// <summary>
        /// Fallback culture name that SetAppCulture uses when the language read from the
        /// preferences file cannot form a CultureInfo.
        /// </summary>
        public static readonly string mainAssemblyCulture = "en";
        /// <summary>
        /// Preferences file read by SetAppCulture. It holds up to three comma-separated values:
        /// language, theme and export flag, for example "fr, Silver, True". When absent, it is
        /// created holding only the current language.
        /// </summary>
        public static readonly string m_PreferencesFile = Constants.COMMON_APPLICATION_PATH + "\\Pritatro\\SysKeyAdmin\\AKAData.txt";
        private const string ACCESS_LIST_FILE = "AccessListFile";

        private string mEnvFolderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        //define observable collection so that any changes in list are refelected on UI
        private ObservableCollection<KeyDataRecord> mMasterkeysList = SecurityDocument.MasterkeysList;
        /// <summary>
        /// Keys read from the last attached non-master device. ReadiButton refills it, and
        /// ClearKeyListOfConnectedDevice empties it when a read or query fails or a different
        /// device is found.
        /// </summary>
        private ObservableCollection<KeyDataRecord> mAdvancedKeysOnConnectedDeviceList = new ObservableCollection<KeyDataRecord>();
        //record set containing key data
        private KeyRecordSet mLoadedkey = new KeyRecordSet();
        private DateTime m_dtExpirationDate = System.DateTime.Now;

        ////instance of class containing all keys
        public AdvSysKeyConfigMgr AdvSysKeyManager;

        //collection of access level in access level database
        private ObservableCollection<AccessRecord> accessLevelRecordList = new ObservableCollection<AccessRecord>();
        /// <summary>
        /// Snapshot of the system-wide access list, taken at construction and passed to every
        /// LoadKey call. AccessLevelRecords instead reads the global value on each access.
        /// </summary>
        private AccessLevelDataRecordSet RsAccess = Global.m_persistentData.SystemWideACLRecSet;

        /// <summary>
        /// Database permissions shown on the page. LoadSystemKeys fills it once and the three
        /// import handlers append to it; it is never reloaded as a whole.
        /// </summary>
        private ObservableCollection<AzUISystemKeyPermission> mSystemKeyPermissionList = new ObservableCollection<AzUISystemKeyPermission>();

        /// <summary>
        /// Language, theme and export flag from the preferences file. SetAppCulture overwrites
        /// these defaults and then forces the theme back to Silver.
        /// </summary>
        public string m_strInitialLanguage = "en";
        public string m_strNewLanguage = "en";
        public string m_strThemeSelection = "Silver";
        public bool   m_bExportSetting = false;
        /// <summary>
        /// Serial of the non-master device read most recently. GetKeyParameters compares the
        /// attached serial against it to decide whether the listed device keys still belong to the
        /// attached device.
        /// </summary>
        public string serialNumOfLastAccessedDevice = string.Empty;
        /// <summary>
        /// Logs every message that AddMessageToMessageBox shows.
        /// </summary>
        private ErrorDefinition mErrorDef;

        /// <summary>
        /// List page created in OnLoaded. OnLoadMasterKeyClick asks it whether the master key for
        /// an edited record is loaded.
        /// </summary>
        private SystemKeyListPage sysKeyListPage;

        /// <summary>
        /// Passed through to every LoadKey call. It is never assigned elsewhere in this class, so
        /// it stays true.
        /// </summary>
        private bool bASKCalling = true;

        //constructor
        public SystemKeyManagementPage()
        {
            // Created before InitializeComponent so AddMessageToMessageBox can log. SetAppCulture
            // runs last because its failure path writes to the message list that
            // InitializeComponent builds.
            mErrorDef = new ErrorDefinition(this);
            InitializeComponent();
            this.DataContext = this;
            // The language chosen in Preferences applies from the next start.
            SetAppCulture();
        }
        /// <summary>
        /// Fills SystemKeyPermissionList from the database and creates AdvSysKeyManager. Access
        /// levels are loaded first because each permission is matched to an entry of
        /// AccessLevelList by ID. If that load fails, only a warning is shown and no permissions
        /// are added. An exception stops the loop, keeps the permissions added so far and reports
        /// one generic load error. AdvSysKeyManager is created after the try block in every case,
        /// so later device reads have a manager even when loading failed.
        /// </summary>
        private void LoadSystemKeys()
        {

            try
            {
                if (!SecurityDocument.LoadAccessLevelsFromDB())
                {
                    AddMessageToMessageBox(OpResult.Warning, AppResources.Acl_Rec_Corrupted);
                }
                else
                {
                    // A null result adds nothing and posts no message.
                    List<AzMan.EntityModel.AzSystemKeyPermission> systemKeyPermList = SecurityDocument.LoadSystemKeyPermissionsFromDB();
                    if (systemKeyPermList != null)
                    {
                        foreach (var sysKey in systemKeyPermList)
                        {
                            // A permission counts as valid only when its own checksum and the
                            // checksum of the access level it was loaded with both pass. A failing
                            // key is still listed, flagged through validStatus, after an error
                            // that names it.
                            bool validStatus = sysKey.ValidateCheckSum();

                            bool accesslevelStatus = sysKey.AzAccessLevel.ValidateCheckSum();

                            validStatus &= accesslevelStatus;

                            if (!validStatus)
                            {
                                AddMessageToMessageBox(OpResult.Error, string.Format(AppResources.Key_Data_Validation_Fail, sysKey.Name));
                            }

                            // A null expiration date means the key never expires. Otherwise the
                            // key is expired once that date is earlier than the current time, so a
                            // key dated yesterday is shown as expired today.
                            bool isExpired = sysKey.ExpirationDate != null && sysKey.ExpirationDate < System.DateTime.Now;

                            // The checksum above used the access level loaded with the permission.
                            // That level is then replaced by the matching AccessLevelList entry,
                            // or by null when the ID is null or unmatched, so the permission
                            // refers to the same entry the page lists.
                            var accessLevel = AccessLevelList.Where(p => (sysKey.AccessLevel_ID != null && p.ID == sysKey.AccessLevel_ID)).FirstOrDefault();
                            sysKey.AzAccessLevel = accessLevel;
                            var  newPerm = new AzUISystemKeyPermission(sysKey, validStatus, isExpired);
                            mSystemKeyPermissionList.Add(newPerm);
                        }
                    }

                }
            }
            catch
            {
                AddMessageToMessageBox(OpResult.Error, AppResources.Error_Loading_SysKey_From_DB);
            }
            AdvSysKeyManager = new AdvSysKeyConfigMgr();

        }

        /// <summary>
        /// Permissions are loaded before the list page is built, so that page starts with filled
        /// collections and AdvSysKeyManager already exists. The list page binds to this page, and
        /// its Log events end up in the message list.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadSystemKeys();
            
            sysKeyListPage = new SystemKeyListPage(this);
            sysKeyListPage.DataContext = this;
            sysKeyListPage.Log += new RoutedEventHandler(EventMessage_Log);
            SysKeyFrame.Navigate(sysKeyListPage);
        }
       
        /// <summary>
        /// Only LogEventArgs carry a result and a text; null or any other argument type is ignored.
        /// </summary>
        public void EventMessage_Log(object sender, RoutedEventArgs e)
        {
            if (e != null)
            {
                if (e is LogEventArgs)
                {
                    LogEventArgs log_e = (LogEventArgs)e;
                    AddMessageToMessageBox(log_e.Result, log_e.Message);
                }
            }
        }
   
        /*Interactions with UI*/

        private void ReadiButton_Click(object sender, RoutedEventArgs e)
        {         
            // An interactive read: it is not silent, so a success message is posted.
            ReadiButton(false, bASKCalling);
            
        }

        /// <summary>
        /// Reads the single attached device and loads its keys. A master device's keys go into
        /// MasterkeysList; any other device's keys go into AdvancedKeysOnConnectedDeviceList.
        /// Returns the HardwareKey built by LoadKey, or the fresh one created below when the read
        /// stopped before LoadKey. Each stage posts its own error and skips the later ones, and
        /// most failures also empty the connected device list. bSilent mutes only the final success
        /// message. The cursor, the device handle and the last accessed serial are settled in the
        /// finally block whatever the outcome.
        /// </summary>
        private HardwareKey ReadiButton(bool bSilent, bool bASKCalling)
        {
            /*standard ASK Desktop Suite processing for reading ibutton data*/
            Mouse.OverrideCursor = Cursors.Wait;

            MultiBtnWrapper wrapper = null;
            bool bOpenButton = true;
            bool bCorrectFamily = true;

            StatusMsg statusMsg = null;
            bool bReturn = false;
            bool goodLockStatus = true;

            // Replaced by LoadKey's out value; until then it is a fresh key object, and that
            // object is returned on any earlier failure.
            HardwareKey tempHKey = new HardwareKey();

            string serialNumFromAttachedDevice = string.Empty;

            try
            {
                // Found a ibutton that could have a system key on it
                // Allocate our wrapper to access it
                wrapper = new MultiBtnWrapper();

                // PrepareWrapper returns how many devices are attached. Exactly one is required;
                // zero or a negative count falls through to the no-device message.
                int attachedButtons = AdvSysKeyManager.PrepareWrapper(ref wrapper);
                if (attachedButtons > 1)
                {
                    ClearKeyListOfConnectedDevice();
                    AddMessageToMessageBox(OpResult.Error, AppResources.Multiple_iButton_Attched);
                    
                }
                else if (attachedButtons == 1)
                {
                    // The first device ever read seeds the last accessed serial; after that it
                    // changes only in the finally block.
                    if (SerialNumOfLastAccessedDevice == string.Empty)
                    {
                        SerialNumOfLastAccessedDevice = ((IBtnWrapperBase)wrapper).GetROMSerialNumString();
                    }
                    serialNumFromAttachedDevice = ((IBtnWrapperBase)wrapper).GetROMSerialNumString();
                    byte[] rom = ((IBtnWrapperBase)wrapper).GetROMSerialNum();
                    // Only three first ROM bytes are accepted, the ones GetKeyParameters names
                    // DS1994, DS1963 and DS1996. Any other device is rejected before formatting or
                    // keys are examined.
                    if ((rom[0] != 0x18) && (rom[0] != 0x04) && (rom[0] != 0x0c) && bCorrectFamily)
                    {
                        ClearKeyListOfConnectedDevice();
                        AddMessageToMessageBox(OpResult.Error, AppResources.Not_Supported_Device);
                        bCorrectFamily = false;
                        
                    }

                    if (bCorrectFamily)
                    {
                        // An unformatted device is rejected here, before LoadKey is tried on it.
                        if (!tempHKey.IsFormated(wrapper, ref bOpenButton))
                        {
                            ClearKeyListOfConnectedDevice();
                            AddMessageToMessageBox(OpResult.Error, AppResources.UnFormatted_Device);
                            bCorrectFamily = false;
                        }
                    }

                    if (bCorrectFamily)
                    {
                        Mouse.OverrideCursor = null;
                        // Loads the device's keys against the access list snapshot. On failure,
                        // statusMsg carries the code that readFailed turns into a message.
                        bReturn = AdvSysKeyManager.LoadKey(wrapper, RsAccess,  true, out tempHKey, out statusMsg, bASKCalling, true);
                        Mouse.OverrideCursor = Cursors.Wait;
                        if (bReturn == true)
                        {
                            // The high water mark is checked only on devices that support it. A
                            // failed validation skips every key check below and leads to the data
                            // erase in the else branch.
                            if (tempHKey.HighWaterMarkSupported(ref tempHKey, ref wrapper))
                            {
                                if (tempHKey.HighWaterMarkValidation(tempHKey.LastDateProgrammed) == false)
                                {
                                    goodLockStatus = false;
                                }
                            }

                            if (goodLockStatus == true)
                            {
                                // Expired non-master devices are rejected, except DS1963 devices
                                // below version 5. For example, a DS1963 version 4 at -3 days
                                // passes, while a version 5 DS1963 or a device of any other family
                                // is rejected. Master devices are never rejected for expiry.
                                if (bReturn && tempHKey.DaysToExpiration < 0 && !tempHKey.IsMaster)
                                {
                                    // check for legacy v4 exception (IDS do not expire)
                                    // check for ignore "fix" on 1963 products
                                    if (tempHKey.KeyFamily != HardwareKeyFamily.kDS1963_Family || tempHKey.Version >= 5)
                                    {
                                        ClearKeyListOfConnectedDevice();
                                        AddMessageToMessageBox(OpResult.Error, AppResources.Expired_iButton);
                                        bReturn = false;
                                    }
                                }

                                // A device that loaded but carries no keys is rejected, and so is
                                // one that is neither an advanced system key nor a master.
                                if (bReturn && tempHKey.KeyDataList.Count == 0)
                                {
                                    ClearKeyListOfConnectedDevice();
                                    AddMessageToMessageBox(OpResult.Error, AppResources.No_Advanced_System_Key_loaded_Attach_IButton);
                                    bReturn = false;
                                }

                                if (bReturn && !tempHKey.IsAdvancedSystemKey && !tempHKey.IsMaster)
                                {
                                    ClearKeyListOfConnectedDevice();
                                    AddMessageToMessageBox(OpResult.Error, AppResources.Invalid_Device);
                                    bReturn = false;
                                }

                                // Set our Advanced key easy access variable
                                if (bReturn)
                                {
                                    // Master keys accumulate across reads, skipping duplicates.
                                    // The attached serial is blanked so that a master device is
                                    // never recorded as the last accessed device.
                                    if (tempHKey.IsMaster)
                                    {
                                        foreach (KeyDataRecord keyDataRecord in tempHKey.KeyDataList)
                                        {
                                            if (AdvSysKeyManager.checkForDuplicateKey(mMasterkeysList, keyDataRecord) == false)
                                            {
                                                mMasterkeysList.Add(keyDataRecord);
                                            }
                                        }
                                        serialNumFromAttachedDevice = string.Empty;
                                    }
                                    else
                                    {
                                        // A non-master device replaces the previous device's keys
                                        // instead of adding to them.
                                        ClearKeyListOfConnectedDevice();
                                        foreach (KeyDataRecord keyDataRecord in tempHKey.KeyDataList)
                                        {
                                            if (AdvSysKeyManager.checkForDuplicateKey(mAdvancedKeysOnConnectedDeviceList, keyDataRecord) == false)
                                            {
                                                mAdvancedKeysOnConnectedDeviceList.Add(keyDataRecord);
                                            }
                                        }
                                    }

                                    // After a good read, version 5 devices outside the DS1994
                                    // family get their high water mark mask rewritten with the
                                    // current days to expiry. Versions above 5 get their file
                                    // versions updated instead, and a failed update cancels the
                                    // success message. Version 4 and below, and DS1994 devices,
                                    // are left untouched.
                                    if (tempHKey.KeyFamily != HardwareKeyFamily.kDS1994_Family && tempHKey.Version > 4)
                                    {
                                        if (tempHKey.Version == 5)
                                        {
                                           
                                            HighWaterMarkUpdateMask(ref wrapper, ref tempHKey, ref bOpenButton, tempHKey.DaysToExpiration);
                                            
                                        }
                                        else if (!AdvSysKeyManager.UpdateDeviceFileVersions(ref wrapper, ref tempHKey, out statusMsg))
                                        {
                                            AddMessageToMessageBox(OpResult.Error, AppResources.Operation_Failed);
                                            bReturn = false;
                                        }
                                    }

                                    // Errors are always posted; only this success line depends on
                                    // bSilent.
                                    if (bReturn && !bSilent)
                                    {
                                        AddMessageToMessageBox(OpResult.Success, AppResources.iButton_Read_Successful);
                                    }

                                }

                            }
                            else //Security Excpetion
                            {
                                // On a high water mark violation, the device data is erased
                                // through the manager before the violation is reported.
                                ClearKeyListOfConnectedDevice();
                                AdvSysKeyManager.EraseData(ref wrapper);
                                AddMessageToMessageBox(OpResult.Error, AppResources.HighWaterMark_Security_Violation);
                            }


                        }
                        else
                        {
                            ClearKeyListOfConnectedDevice();
                            // readFailed maps the LoadKey failure code to a message; an unknown
                            // code gets the generic access error.
                            readFailed(statusMsg.RetCode);

                        }
                    }
                }
                else
                {
                    ClearKeyListOfConnectedDevice();
                    AddMessageToMessageBox(OpResult.Error, AppResources.No_iButton_Attached);
                }

            }
            catch
            {
                // Any exception during the read ends with the connected device list emptied and a
                // generic access error.
                ClearKeyListOfConnectedDevice();
                AddMessageToMessageBox(OpResult.Error, AppResources.Error_Accessing_Attached_iButton);
            }
            finally
            {
                // Records the serial of the non-master device just read. An empty value, from a
                // master device or from a failure before the serial was read, leaves the last
                // accessed serial unchanged.
                if(serialNumFromAttachedDevice != string.Empty)
                {
                    SerialNumOfLastAccessedDevice = serialNumFromAttachedDevice;
                }
                ((IBtnWrapperBase)wrapper).CloseButton();
                RefreshUIForWindows7OS();
                Mouse.OverrideCursor = null;
            }
            
            // Callers inspect this result, which is the fresh key object when LoadKey was never
            // reached.
            return tempHKey;
        }
        private void GenerateSysKeyRequest_Click(object sender, RoutedEventArgs e)
        {
            // The request dialog is modal and receives this page as its owner argument.
            GenerateSystemKeyRequest generateSysKeyReqPage = new GenerateSystemKeyRequest(this);
            generateSysKeyReqPage.ShowDialog();
        }

        /// <summary>
        /// Lets the user pick one encrypted system key request file and opens AddSystemKey in
        /// export mode for it. This happens only when a loaded master key matches the requested
        /// system ID and type. The file is decrypted with AesCryptoUtil, and the requester's name,
        /// its public key and the System ID and Type feed the page. Any failure while decrypting or
        /// parsing posts a single cannot-load error.
        /// </summary>
        private void ExportSysKey_Click(object sender, RoutedEventArgs e)
        {

            XmlDocument xmlDoc = new XmlDocument();

            // The dialog starts in the common application data key folder when it exists,
            // otherwise in the user profile; both file import handlers below use the same rule.
            string target_Dir = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Pritatro\\SysKeys");
            if (!Directory.Exists(target_Dir))
                target_Dir = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.InitialDirectory = target_Dir;
            dialog.Filter = AppResources.System_Key_Request_Files;
            dialog.Multiselect = false;
            dialog.RestoreDirectory = true;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    string csrFile = dialog.FileName;
            
                    AesCryptoUtil cryptoUtil = new AesCryptoUtil();
                    xmlDoc = cryptoUtil.DecryptXMLFile(csrFile);

                    XmlNode requesterElement = xmlDoc.DocumentElement.SelectSingleNode("//SystemKeyRequest/Requester");
                    XmlNode requesterPublicKeyElement = xmlDoc.DocumentElement.SelectSingleNode("//SystemKeyRequest/Requester/PublicKey");
                    XmlNode sysElement = xmlDoc.DocumentElement.SelectSingleNode("//SystemKeyRequest/System");
                    AddSystemKey addSysKeyPage = new AddSystemKey(this);
                    addSysKeyPage.requesterName = requesterElement.Attributes["Name"].Value;
                    addSysKeyPage.rsaPublicKey = requesterPublicKeyElement.InnerXml;
                    // Export mode shows the requested ID, upper-cased, in the text box in place of
                    // the system ID combo, and hides the never-expires label and check box.
                    addSysKeyPage.exportSysKey = true;
                    addSysKeyPage.txtBoxSysKeyID.Text = sysElement.Attributes["ID"].Value.ToUpper();
                    addSysKeyPage.txtBoxSysKeyID.Visibility = System.Windows.Visibility.Visible;
                    addSysKeyPage.cmboSysId.Visibility = System.Windows.Visibility.Collapsed;
                    addSysKeyPage.lblNeverExpires.Visibility = System.Windows.Visibility.Collapsed;
                    addSysKeyPage.chkBoxNeverExpires.Visibility = System.Windows.Visibility.Collapsed;
                    addSysKeyPage.DataContext = this.DataContext;

                    bool doesMasterKeyExists = false;
                    foreach (KeyDataRecord masterKey in mMasterkeysList)
                    {
                        // ID and Type are parsed as hexadecimal. An ID of "1A2" gives 418, which
                        // must equal a master key's SystemID, and the parsed type must equal that
                        // key's KeyType.
                        if (masterKey.SystemID == (int)Convert.ToUInt32(sysElement.Attributes["ID"].Value, 16) && masterKey.KeyType == Convert.ToUInt32(sysElement.Attributes["Type"].Value, 16))
                        {
                            doesMasterKeyExists = true;
                            break;
                        }
                    }

                    if (doesMasterKeyExists)
                    {
                        // The raw type text chooses the label: "0" is a system key, "1" a WACN
                        // key, anything else a conventional key.
                        if (sysElement.Attributes["Type"].Value == "0")
                        {
                            addSysKeyPage.txtBoxSysKeyType.Text = AppResources.Adv_System_Key_Column_Header_ID;
                        }
                        else if (sysElement.Attributes["Type"].Value == "1")
                        {
                            addSysKeyPage.txtBoxSysKeyType.Text = AppResources.Adv_WACN_Key_Column_Header_ID;
                        }
                        else
                        {
                            addSysKeyPage.txtBoxSysKeyType.Text = AppResources.Adv_Conventional_Key_Column_Header_ID;
                        }
                        // An exported key starts with today as its expiration date and
                        // never-expires unchecked.
                        addSysKeyPage.dpExpirationDate.Text = DateTime.Today.ToShortDateString();
                        addSysKeyPage.chkBoxNeverExpires.IsChecked = false;


                        // The add page replaces the list page in the frame only when the master
                        // key is present; otherwise the user is told that master keys must be
                        // loaded first.
                        SysKeyFrame.Navigate(addSysKeyPage);
                    }
                    else
                    {
                        AddMessageToMessageBox(OpResult.Error, AppResources.Master_keys_must_be_loaded_for_exported_key);
                    }
                }
                catch
                {
                    AddMessageToMessageBox(OpResult.Error, AppResources.Cannot_Load_SystemKey_Request_File);
                }
                

            }
        }

        /// <summary>
        /// Queries the attached device through GetKeyParameters and turns its name-value pairs into
        /// one info message. An empty list posts nothing here, because GetKeyParameters has already
        /// reported why. Exceptions are classified by comparing their text with resource strings:
        /// the multiple-device and high water mark cases get their own messages, and everything
        /// else gets the view failure message.
        /// </summary>
        private void ViewiButton_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            string message = string.Empty, days = string.Empty, date = string.Empty, formatted = string.Empty,
            family = string.Empty, serial = string.Empty, master = string.Empty, version = string.Empty;
            try
            {
                List<KeyValuePair<string, string>> parameterList1;


                parameterList1 = GetKeyParameters();

                if (parameterList1 != null && parameterList1.Count > 0)
                {
                    // Keys are matched by substring and the first matching test wins, so each pair
                    // name must contain only its own tag; for example, "SerialNumber" fills serial
                    // and "Days" fills days.
                    foreach (var parameterValuePair in parameterList1)
                    {
                        if(parameterValuePair.Key.Contains("SerialNumber"))
                        {
                            serial = parameterValuePair.Value;
                        }
                        else if(parameterValuePair.Key.Contains("Family"))
                        {
                            family = parameterValuePair.Value;
                        }
                        else if (parameterValuePair.Key.Contains("Days"))
                        {
                            days = parameterValuePair.Value;
                        }
                        else if (parameterValuePair.Key.Contains("Date"))
                        {
                            date = parameterValuePair.Value;
                        }
                        else if (parameterValuePair.Key.Contains("Formatted"))
                        {
                            formatted = parameterValuePair.Value;
                        }
                        else if (parameterValuePair.Key.Contains("Version"))
                        {
                            version = parameterValuePair.Value;
                        }
                        else if (parameterValuePair.Key.Contains("MasterKey"))
                        {
                            master = parameterValuePair.Value;
                        }
                    }
                   
                    // A master device is reported as such whatever its expiry. Other devices get a
                    // parameter message only for the three known families.
                    if(master == "True" )
                    {
                        message = string.Format(AppResources.View_Parameters_Master_Keys, family, serial);
                    }
                    else if(family.Contains("1963") || family.Contains("1996") || family.Contains("1994"))
                    {
                        // Unformatted takes priority over expiry. Only the exact text "-1" takes
                        // the expired path, where a DS1963 below version 5 gets the legacy
                        // message. "0" and "1" get the today and one-day messages, and any other
                        // value, for example "30", gets the days-remaining message with the date.
                        if (formatted == "False")
                        {
                            message = string.Format(AppResources.View_Parameters_Not_Formatted_ID, family, serial);
                        }
                        else if (days == "-1")
                        {
                            if(formatted == "False")
                            {
                                message = string.Format(AppResources.View_Parameters_Not_Formatted_ID, family, serial);
                            }
                            else if (family.Contains("1963") && int.Parse(version) < 5)
                            {
                                message = string.Format(AppResources.View_Parameters_Legacy_1963_Keys, serial);
                            }
                            else
                            {
                                message = string.Format(AppResources.View_Parameters_Expired_ID, family, serial);
                            }
                        }
                        else if (days == "0")
                        {
                            message = string.Format(AppResources.View_Parameters_Expiring_Today, family, serial, date);
                        }
                        else if (days == "1")
                        {
                            message = string.Format(AppResources.View_Parameters_1_Day_Expire, family, serial, date);
                        }
                        else
                        {
                            message = string.Format(AppResources.View_Parameters_Days_Expire, family, serial, days, date);
                        }
                    }
                    else if (string.Empty == family)
                    {
                        message = string.Format(AppResources.ID_ViewParamFail);
                    }
                    else
                    {
                        message = string.Format(AppResources.Invalid_Device);
                    }
                    AddMessageToMessageBox(OpResult.Info, message);
                }

            }
            catch (Exception ex)
            {
                if (ex.Message.Contains(AppResources.Multiple_devices_found))
                {
                    message = AppResources.Multiple_iButton_Attched;
                }
                else if (ex.Message.Contains(AppResources.HighWaterMark_Security_Violation))
                {
                    message = AppResources.HighWaterMark_Security_Violation; 
                }
                else
                {
                    message = AppResources.ID_ViewParamFail;
                }
                AddMessageToMessageBox(OpResult.Error, message);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

        }

  
        /// <summary>
        /// Reads the attached device's parameters as name-value pairs (MasterKey, SerialNumber,
        /// Family, Days, Date, Formatted and Version) for ViewiButton_Click. It also validates the
        /// high water mark and, for devices that are still current, refreshes the mask or the file
        /// versions, erasing the device data on a violation. Errors are posted here and normally
        /// leave the list empty. The exception is a LoadKey failure with a code other than
        /// 0xE000800C, where the list can still hold the MasterKey pair.
        /// </summary>
        public List<KeyValuePair<string, string>> GetKeyParameters()
        {
            bool bReturn = true;
            string family = string.Empty;
            List<KeyValuePair<string, string>> parameterList = new List<KeyValuePair<string, string>>();

            bool goodLockStatus = true;

            HardwareKey tempHKey = new HardwareKey();
            StatusMsg statusMsg = null;

            MultiBtnWrapper wrapper = null;

            bool bReadTheKey = true;
            string serialNumFromAttachedDevice = string.Empty;

           try
            {
                // Found a ibutton that could have a system key on it
                // Allocate our wrapper to access it
                wrapper = new MultiBtnWrapper();

                //Close any opened button, if any. This will release the resource
                ((IBtnWrapperBase)wrapper).CloseButton();

                // Zero or a negative count means no device; a device is opened only when exactly
                // one is attached.
                int attachedButtons = AdvSysKeyManager.PrepareWrapper(ref wrapper);

                if (attachedButtons <= 0) // Nothing next, no button attached!
                {
                    AddMessageToMessageBox(OpResult.Error, AppResources.No_iButton_Attached);
                }
                else if (attachedButtons > 1)
                {
                    AddMessageToMessageBox(OpResult.Error, AppResources.Multiple_iButton_Attched);
                }
                else
                {
                    // Open to access device data
                    ((IBtnWrapperBase)wrapper).OpenNonMotoBtn(255);
                    // The serial is read before anything else, so the finally block can compare it
                    // even when a later step throws.
                    serialNumFromAttachedDevice = ((IBtnWrapperBase)wrapper).GetROMSerialNumString();

                    byte[] rom = ((IBtnWrapperBase)wrapper).GetROMSerialNum();
                    // Family names for the three accepted first ROM bytes. Any other byte leaves
                    // family empty, which ViewiButton_Click reports as a view failure.
                    if (rom[0] == 0x04) { family = "DS1994"; }
                    else if (rom[0] == 0x18) { family = "DS1963"; }
                    else if (rom[0] == 0x0c) { family = "DS1996"; }

                    // Load the key; an unformatted device still has its parameters shown.
                    Mouse.OverrideCursor = null;
                    // Because || stops at the first true operand, IsFormated is called only when
                    // LoadKey returns false. A formatted device whose load failed therefore gives
                    // false, and it reaches accessDeviceFailed unless its code is 0xE000800C.
                    bReadTheKey = AdvSysKeyManager.LoadKey(wrapper, RsAccess, false, out tempHKey, out statusMsg, bASKCalling, false) || !tempHKey.IsFormated(wrapper, ref bReturn);
                    Mouse.OverrideCursor = Cursors.Wait;

                    // The master flag is added before the read result is checked, so it can be
                    // present even when the other pairs are not.
                    if (tempHKey.IsMaster)
                    {
                        KeyValuePair<string, string> masterPair = new KeyValuePair<string, string>("MasterKey", "True");
                        parameterList.Add(masterPair);
                    }
                    // A failed load still yields parameters when its code is 0xE000800C, the code
                    // readFailed reports as an expired device.
                    if (bReadTheKey || (bReadTheKey == false && statusMsg.RetCode == 0xE000800C))
                    {
                        bool bFormatted = tempHKey.IsFormated(wrapper, ref bReturn);
                        KeyValuePair<string, string> formatPair = new KeyValuePair<string, string>("Formatted", "False");
                        if (bFormatted == true)
                            formatPair = new KeyValuePair<string, string>("Formatted", "True");
                        KeyValuePair<string, string> serialPair = new KeyValuePair<string, string>("SerialNumber", serialNumFromAttachedDevice);
                        KeyValuePair<string, string> keyFamilyPair = new KeyValuePair<string, string>("Family", family);
                        KeyValuePair<string, string> daysPair = new KeyValuePair<string, string>("Days", tempHKey.DaysToExpiration.ToString());
                        KeyValuePair<string, string> datePair = new KeyValuePair<string, string>("Date", tempHKey.ExpirationDate.ToShortDateString());
                        KeyValuePair<string, string> versionPair = new KeyValuePair<string, string>("Version", tempHKey.Version.ToString());

                        // Pairs are added in a fixed order, but ViewiButton_Click looks them up by
                        // name, not by position.
                        parameterList.Add(serialPair);
                        parameterList.Add(keyFamilyPair);
                        parameterList.Add(daysPair);
                        parameterList.Add(datePair);
                        parameterList.Add(formatPair);
                        parameterList.Add(versionPair);

                        // Check high security to make sure that the key is valid
                        if (tempHKey.HighWaterMarkSupported(ref tempHKey, ref wrapper))
                        {
                            // Validation runs only for a device that has not expired; an expired
                            // device keeps goodLockStatus true.
                            if (tempHKey.DaysToExpiration >= 0)
                            {
                                goodLockStatus = tempHKey.HighWaterMarkValidation(tempHKey.LastDateProgrammed);
                            }
                        }
                        // Expired, legacy and DS1994 devices do not get their masks updated
                        if (tempHKey.DaysToExpiration >= 0 && tempHKey.KeyFamily != HardwareKeyFamily.kDS1994_Family && tempHKey.Version > 4)
                        {
                            // Version 5 devices get the mask rewritten only when the lock check
                            // passed. Later versions update their file versions, and a failed
                            // update throws, which the catch below turns into the generic error
                            // with an empty list.
                            if (tempHKey.Version == 5)
                            {
                                if (goodLockStatus)
                                    HighWaterMarkUpdateMask(ref wrapper, ref tempHKey, ref bReturn, tempHKey.DaysToExpiration);
                            }
                            else if (!AdvSysKeyManager.UpdateDeviceFileVersions(ref wrapper, ref tempHKey, out statusMsg))
                            {
                                throw new Exception(AppResources.ID_ViewParamFail);
                            }
                        }

                        if(goodLockStatus == false)
                        {
                            ClearKeyListOfConnectedDevice();
                            // As on a read, the device data is erased and the violation reported,
                            // and no parameters are shown.
                            AdvSysKeyManager.EraseData(ref wrapper);
                            AddMessageToMessageBox(OpResult.Error, AppResources.HighWaterMark_Security_Violation);
                            parameterList.Clear();
                        }
                    }
                    else
                    {
                        accessDeviceFailed(statusMsg.RetCode);
                        
                    }

                    
                }
            }
            catch
            {
                AddMessageToMessageBox(OpResult.Error, AppResources.Error_Accessing_Attached_iButton);
                // Parameters added before the failure are not shown.
                parameterList.Clear();
            }
            finally
            {
                // Querying a different device, or none, empties the keys listed for the last
                // accessed device. The last accessed serial itself is not updated here.
                if(serialNumFromAttachedDevice != SerialNumOfLastAccessedDevice)
                {
                    ClearKeyListOfConnectedDevice();
                }
                ((IBtnWrapperBase)wrapper).CloseButton();
                
            }
            return parameterList;
           
        }

        /// <summary>
        /// Forces ibutton within DS1963ID to update high water mark security mask in ibutton
        /// </summary>
        /// <param name="btnWrapper"></param>
        /// <param name="hkey"></param>
        /// <param name="bOpen"></param>
        /// <param name="days"></param>
        public void HighWaterMarkUpdateMask(ref MultiBtnWrapper btnWrapper, ref HardwareKey hkey, ref bool bOpen, short days)
        {
            // The mask is written only when the device password could be read, which
            // GetPswdFromIBtn signals by returning 0; otherwise nothing is written and no error is
            // raised. Any exception is passed unchanged to the caller, and ReadiButton or
            // GetKeyParameters report it through their own catch blocks.
            try
            {
                string pswd = null;
                if (hkey.GetPswdFromIBtn(btnWrapper, ref pswd) == 0)
                {
                    hkey.WriteMASKToIBtn(btnWrapper, pswd, hkey.ExpirationType, days, 0, ref bOpen);
                }
            }
            catch
            {
                throw;
            }



        }
        
       
        /***********************Log error messages****************************************/

        /*
        //this function logs the log message passed by the user when called with time stamp in 
        // standard format
        // INFO:      13:25:40 message
        // ERROR:     13:25:40 message
        // WARNING:   13:25:40 message
        // SUCCESS:   13:25:40 message
        // */
        public void AddMessageToMessageBox(OpResult res, string str2Display)
        {
            //create image
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            // Builds a 15-pixel icon for the result from the assembly's embedded resources.
            // DecodePixelWidth makes the bitmap decode at that display width.
            image.Width = 15;
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();

            // get resource stream
            Assembly asm = Assembly.GetExecutingAssembly();
            // Only the four listed results pick an icon stream; any other value sets none.
            switch (res)
            {
                case OpResult.Error:
                    bitmap.StreamSource = asm.GetManifestResourceStream("ASKAdminLib.Icons.Error.ico");
                    break;
                case OpResult.Info:
                    bitmap.StreamSource = asm.GetManifestResourceStream("ASKAdminLib.Icons.Information.ico");
                    break;
                case OpResult.Success:
                    bitmap.StreamSource = asm.GetManifestResourceStream("ASKAdminLib.Icons.Success.ico");
                    break;
                case OpResult.Warning:
                    bitmap.StreamSource = asm.GetManifestResourceStream("ASKAdminLib.Icons.Warning.ico");
                    break;
            }
            bitmap.DecodePixelWidth = 15;
            bitmap.EndInit();
            image.Source = bitmap;

            TextBlock message = new TextBlock();
            // Each line is the time, two tabs and the text, for example "9:05:07", then two tabs,
            // then the message.
            message.Text = GetNow() + "\t\t" + str2Display;
            Thickness thickness = new Thickness(2);
            message.Margin = thickness;


            WrapPanel panel = new WrapPanel();
            panel.Children.Add(image);
            panel.Children.Add(message);


            // Selecting the messages tab brings each new message into view, even when another tab
            // was open.
            messageTab.IsSelected = true;

            ListViewItem item = new ListViewItem();
            item.Content = panel;

            // The newest message goes first, so index 0 is the latest line and is the one scrolled
            // into view.
            lstWarning.Items.Insert(0, item);

            lstWarning.ScrollIntoView(lstWarning.Items[0]);

            //log error message
            mErrorDef.LogErrorMsg(str2Display);
        }
        #region functions to handle clear all buttons in Messages and Masterkeys sections

        /// <summary>
        /// clear Master key collection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMasterKeyClearAll_Click(object sender, RoutedEventArgs e)
        {
            // Clears the collection taken from SecurityDocument.MasterkeysList at construction, so
            // any other holder of that same collection also sees it emptied.
            MasterkeysList.Clear();
        }

        /// <summary>
        /// clear message box lines collection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMessageClearAll_Click(object sender, RoutedEventArgs e)
        {
            // Clears only the lines on screen; messages already logged through mErrorDef are
            // unaffected.
            lstWarning.Items.Clear();
        }
        #endregion

        /***********************************************************/
        //return string containing the time with hour minutes and seconds
        //format e.g. 13:25:40
        private string GetNow()
        {
            return FormatDateTime(DateTime.Now);
        }
        // handles the formatting of hour minutes and seconds
        private string FormatDateTime(DateTime date)
        {
            // Hours are not padded, but minutes and seconds are: 9 h 5 min 7 s gives "9:05:07",
            // and 13:25:40 stays unchanged. TimeOfDay.Hours runs from 0 to 23, so the clock is
            // 24-hour.
            int hours = date.TimeOfDay.Hours;
            string minutes = date.TimeOfDay.Minutes.ToString();
            string seconds = date.TimeOfDay.Seconds.ToString();

            if (minutes.Length < 2)
                minutes = minutes.Insert(0, "0");
            if (seconds.Length < 2)
                seconds = seconds.Insert(0, "0");
            return hours.ToString() + ":" + minutes + ":" + seconds;
        }
        /*************************************************************/

        /*This function extracts visual child of given type from parent child control*/
        private childItem FindVisualChild<childItem>(DependencyObject obj)
          where childItem : DependencyObject
        {
            // Depth-first search: each child is tested, then its whole subtree is searched before
            // the next sibling. The first match in that order is returned, or null when the tree
            // holds none.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;

                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }


        public ObservableCollection<KeyDataRecord> MasterkeysList
        {
            get { return mMasterkeysList; }
        }
        /// <summary>
        /// The setter swaps the whole collection; ReadiButton and ClearKeyListOfConnectedDevice
        /// then work on the new one through the field.
        /// </summary>
        public ObservableCollection<KeyDataRecord> AdvancedKeysOnConnectedDeviceList
        {
            get { return mAdvancedKeysOnConnectedDeviceList; }
            set { mAdvancedKeysOnConnectedDeviceList = value; }
        }

        /// <summary>
        /// Read from the global data on each access, unlike the RsAccess snapshot passed to
        /// LoadKey.
        /// </summary>
        public AccessLevelDataRecordSet AccessLevelRecords
        {
            get { return Global.m_persistentData.SystemWideACLRecSet; }
        }

        public string SerialNumOfLastAccessedDevice
        {
            get { return serialNumOfLastAccessedDevice; }
            set { serialNumOfLastAccessedDevice = value; }
        }

        public ObservableCollection<AzUISystemKeyPermission> SystemKeyPermissionList
        {
            get { return mSystemKeyPermissionList; }
        }

        /// <summary>
        /// Reads SecurityDocument.AccessLevelList on each access. LoadSystemKeys and the import
        /// handlers match permissions against it by ID.
        /// </summary>
        public ObservableCollection<AzAccessLevel> AccessLevelList
        {
            get
            {
                return SecurityDocument.AccessLevelList;
            }
        }



        #region "Error reporting State machine"
        /// <summary>
        /// Maps a LoadKey return code from a device read to a message. The two abort codes are
        /// reported as information, the other known codes as errors, and any unknown code as the
        /// generic access error. It differs from accessDeviceFailed only in the text used for
        /// 0xE000800C.
        /// </summary>
        public void readFailed(uint retCode)
        {
            if (retCode == 0xE0008009) { AddMessageToMessageBox(OpResult.Error, AppResources.Device_Corrupted); }
            else if (retCode == 0xA0008008 || retCode == 0xA000800B) { AddMessageToMessageBox(OpResult.Error, AppResources.Device_Incompatible_Version); }
            else if (retCode == 0xA000800C) { AddMessageToMessageBox(OpResult.Info, AppResources.Device_write_Abort); }
            else if (retCode == 0xE000800C) { AddMessageToMessageBox(OpResult.Error, AppResources.Expired_iButton); }
            else if (retCode == 0xA0008007) { AddMessageToMessageBox(OpResult.Info, AppResources.Device_Access_Password_Abort); }
            else if (retCode == 0xA0008001) { AddMessageToMessageBox(OpResult.Error, AppResources.Account_Locked_Out); }
            else if (retCode == 0xA0008004) { AddMessageToMessageBox(OpResult.Error, AppResources.Incorrect_Password_Lockout); }
            else { AddMessageToMessageBox(OpResult.Error, AppResources.Error_Accessing_Attached_iButton); }
        }
        /// <summary>
        /// The same mapping, used for parameter queries. GetKeyParameters never passes 0xE000800C
        /// here, because that code still produces parameters.
        /// </summary>
        public void accessDeviceFailed(uint retCode)
        {
            if (retCode == 0xE0008009) { AddMessageToMessageBox(OpResult.Error, AppResources.Device_Corrupted); }
            else if (retCode == 0xA0008008 || retCode == 0xA000800B) { AddMessageToMessageBox(OpResult.Error, AppResources.Device_Incompatible_Version); }
            else if (retCode == 0xA000800C) { AddMessageToMessageBox(OpResult.Info, AppResources.Device_write_Abort); }
            else if (retCode == 0xE000800C) { AddMessageToMessageBox(OpResult.Error, AppResources.Device_is_expired); }
            else if (retCode == 0xA0008007) { AddMessageToMessageBox(OpResult.Info, AppResources.Device_Access_Password_Abort); }
            else if (retCode == 0xA0008001) { AddMessageToMessageBox(OpResult.Error, AppResources.Account_Locked_Out); }
            else if (retCode == 0xA0008004) { AddMessageToMessageBox(OpResult.Error, AppResources.Incorrect_Password_Lockout); }
            else { AddMessageToMessageBox(OpResult.Error, AppResources.Error_Accessing_Attached_iButton); }
        }

        #endregion

        #region " Language relates functions"
        /*Following function Set up application language */
        private void SetAppCulture()
        {

            // Reads the language, theme and export flag from the preferences file, creating the
            // file with the current language when it is missing. It then applies the culture to
            // the thread, to the resources and to the page's flow direction. Any file error resets
            // the values to English, Silver and no export. A language that cannot form a culture
            // falls back to mainAssemblyCulture.
            string prefFilePath = m_PreferencesFile;
            string strLanguage = m_strInitialLanguage;
            CultureInfo cultureInfo;

            try
            {
                // A missing file is created holding only the language code, "en" by default, so
                // the read below finds a file to open.
                if (!File.Exists(prefFilePath))
                {
                    using (FileStream fs = File.Create(prefFilePath))
                    {
                        byte[] initLanguage = new UTF8Encoding(true).GetBytes(strLanguage);
                        fs.Write(initLanguage, 0, initLanguage.Length);
                        fs.Close();
                    }
                }

                // Open the stream and read it back.
                using (FileStream fs = File.Open(prefFilePath, FileMode.Open,
                    FileAccess.Read, FileShare.None))
                {
                    int len = 0, i = 0;
                    int maxParam = 3;
                    byte[] b = new byte[1024];
                    UTF8Encoding temp = new UTF8Encoding(true);

                    // read the language code
                    string applanVal = string.Empty;
                    // Only one read of up to 1024 bytes is made, and each byte becomes one char,
                    // so any text beyond that length is ignored.
                    len = fs.Read(b, 0, b.Length);

                    while (i < len)
                    {
                        applanVal += ((char)b[i++]).ToString();

                    }

                    char[] delimiters = new char[] { ',' };

                    // The text is split into at most three parts: "fr, Silver, True" gives fr,
                    // Silver and true. A fourth comma stays inside the third part, which then no
                    // longer equals "True".
                    string[] parameters = applanVal.Split(delimiters, maxParam);

                    int j = 0;

                    foreach (string str in parameters)
                    {
                        if (j == 0)
                        {
                            m_strInitialLanguage = str.Trim();
                            m_strNewLanguage = m_strInitialLanguage;
                            strLanguage = m_strInitialLanguage;
                        }
                        if (j == 1)
                        {
                            m_strThemeSelection = str.Trim();
                        }
                        if (j == 2)
                        {
                            // Only the exact text True, after trimming, enables export.
                            if (str.Trim() == "True")
                                m_bExportSetting = true;
                            else
                                m_bExportSetting = false;
                        }
                        j++;
                    }
                    fs.Close();
                }
            }
            catch
            {
                strLanguage = "en";
                m_strThemeSelection = "Silver";
                m_bExportSetting = false;
            
            }

            /*************************UI style is fixed to silver only *********************/
            m_strThemeSelection = "Silver";



            cultureInfo = null;

            try
            {
                // we currently do not have specific support for the ar-KW culture
                if (strLanguage == "ar")
                    strLanguage = "ar-KW";
                // A plain "ar" has already been widened to "ar-KW" by the line above; any other
                // code is used as read.
                cultureInfo = new CultureInfo(strLanguage);

                // For any Arabic culture, digit substitution is set to None, so digits are left
                // unsubstituted.
                if (cultureInfo.TwoLetterISOLanguageName == "ar")
                {
                    cultureInfo.NumberFormat.DigitSubstitution = DigitShapes.None;
                }

            }
            catch
            {
                cultureInfo = new CultureInfo(SystemKeyManagementPage.mainAssemblyCulture);
            }
            // The culture, the UI culture and the resource culture are all set from the same
            // CultureInfo, and a right-to-left culture turns the whole page right to left.
            try
            {
                //culture info for Data Display pane
                System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;

                //culture info for UI of Master view pane
                System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;

                //culture information used to fetch string from resource file at any time
                AppResources.Culture = cultureInfo;

                //For arabic culture change the text flow direction accoordingly
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft == true)
                    this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                else
                    this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
            catch
            {
                // A failure here is posted to the message list, which exists because the
                // constructor calls this method after InitializeComponent.
                AddMessageToMessageBox(OpResult.Error, AppResources.Text_Flow_Direction_ID);
            }


        }
        #endregion

        #region "Clear get key parameters"
        public void ClearKeyListOfConnectedDevice()
        {
            // Safe on a null list, and clears only a list that is not empty.
            if (AdvancedKeysOnConnectedDeviceList != null && AdvancedKeysOnConnectedDeviceList.Count > 0)
            {
                AdvancedKeysOnConnectedDeviceList.Clear();
            }

        }
        #endregion

        // This function is to prapare SysKeyMangaementpage layout well on Windows 7.
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // Opening a combo box drop-down runs the same width refresh that follows every device
            // read.
            RefreshUIForWindows7OS();
        }

        /// <summary>
        /// Reads the first computer system record from WMI. On machines with less than 2 GB of
        /// physical memory, it raises Width by 2 and lowers it again, leaving the value as it was.
        /// For example, 1,500,000,000 bytes / 1,073,741,824 ≈ 1.40, which is below 2. Any WMI error
        /// is swallowed.
        /// </summary>
        private void RefreshUIForWindows7OS()
        {
            try
            {
                const double GB_SIZE = 1073741824;
                ManagementObjectSearcher moSearcher = new ManagementObjectSearcher("Select * From Win32_ComputerSystem");
                foreach (ManagementObject manObj in moSearcher.Get())
                {
                    if ((Convert.ToDouble(manObj["TotalPhysicalMemory"]) / GB_SIZE) < 2)
                    {
                        Width = Width + 2;
                        Width = Width - 2;
                    }
                    break;
                }
            }
            catch
            {
            }
        }


        #region "OnMasterKeyClick,import1 and import 2 Click"

        /// <summary>
        /// Reads the attached device and, if it is a master and master keys are now loaded, updates
        /// whichever add or edit page the frame is showing. Otherwise it adds a not-attached error
        /// naming the family and serial of what was read, after the read's own message.
        /// </summary>
        public void OnLoadMasterKeyClick(object sender, RoutedEventArgs e)
        {
            HardwareKey tempHKey = ReadiButton(false,bASKCalling);
            if (tempHKey.IsMaster && this.mMasterkeysList != null && this.mMasterkeysList.Count > 0)
            {
                if (this.SysKeyFrame.Content is EditSystemKey)
                {
                    EditSystemKey editSysKeyPage = this.SysKeyFrame.Content as EditSystemKey;
                    // The edit page enables its name, expiration, never-expires and permission
                    // controls only when the master for the edited record is among the loaded
                    // keys; the record keeps that result.
                    editSysKeyPage.rec.IsMasterLoaded = this.sysKeyListPage.IsMasterLoadedForMyKey(editSysKeyPage.rec,this.mMasterkeysList);
                    editSysKeyPage.txtBoxSysKeyName.IsEnabled = editSysKeyPage.rec.IsMasterLoaded;
                    editSysKeyPage.dpExpirationDate.IsEnabled = editSysKeyPage.rec.IsMasterLoaded;
                    editSysKeyPage.chkBoxNeverExpires.IsEnabled = editSysKeyPage.rec.IsMasterLoaded;

                    PageAccessLevelEditor accessLevelEditorPage = editSysKeyPage.frameSysKey.Content as PageAccessLevelEditor;
                    accessLevelEditorPage.permissionsButtonsSection.IsEnabled = editSysKeyPage.rec.IsMasterLoaded;
                    accessLevelEditorPage.ExpCpgFunction.IsEnabled = editSysKeyPage.rec.IsMasterLoaded;
                    accessLevelEditorPage.permissionsCpgFieldsSection.IsEnabled = editSysKeyPage.rec.IsMasterLoaded;
                }
                else if(this.SysKeyFrame.Content is AddSystemKey)
                {
                    AddSystemKey addSysKeyPage = this.SysKeyFrame.Content as AddSystemKey;
                    // The add page gets the master keys as its system ID choices, with the first
                    // one selected.
                    addSysKeyPage.cmboSysId.ItemsSource = this.mMasterkeysList;
                    addSysKeyPage.cmboSysId.SelectedIndex = 0;
                }
                AddMessageToMessageBox(OpResult.Success, AppResources.Master_Keys_Loaded);
                masterKeyTab.IsSelected = true;
            }
            else
            {

                AddMessageToMessageBox(OpResult.Error, String.Format(AppResources.Master_Key_Not_Attached, tempHKey.KeyFamily, tempHKey.SerialNumber));
                messageTab.IsSelected = true;
            }
        }

        /// <summary>
        /// Imports each key on an attached non-master device as a database permission named by the
        /// system ID in hex and the device serial; for example, SystemID 418 on serial S gives
        /// "1A2_S". The device list is emptied first, so only keys from this read are imported.
        /// Each key is added independently: a failure posts an error and the loop moves on to the
        /// next key.
        /// </summary>
        private void OnImportButtonAskClick(object sender, RoutedEventArgs e)
        {
            AzMan.EntityModel.AzSystemKeyPermission sysKeyPerm = null;
            AccessRecord accessRecord = null;
            this.mAdvancedKeysOnConnectedDeviceList.Clear();
            HardwareKey tempHKey = ReadiButton(false,bASKCalling);

            if (tempHKey.IsMaster)
            {
                AddMessageToMessageBox(OpResult.Error, string.Format(AppResources.Master_Key_Attached, tempHKey.KeyFamily, tempHKey.SerialNumber));
                return;
            }

            if (this.mAdvancedKeysOnConnectedDeviceList != null && this.mAdvancedKeysOnConnectedDeviceList.Count > 0)
            {
                foreach (KeyDataRecord keyDataRecord in this.mAdvancedKeysOnConnectedDeviceList)
                {
                    sysKeyPerm = null;
                    try
                    {

                        // Full write-protect keys map to the stored
                        // unlimited-without-write-protect record, and kNergal keys to the
                        // unlimited record. Any other key keeps its own access record, renamed to
                        // "<ID hex>_<serial>_" followed by the access level suffix.
                        if (keyDataRecord.AccessLevel.GetKeyAccessLevelType() == KeyAccessLevelType.kFullWriteProtect)
                        {
                            accessRecord = SecurityDocument.GetAccessRecord(AppResources.Unlimited_Access_Without_Write_Protect_ID);
                        }
                        else if (keyDataRecord.AccessLevel.GetKeyAccessLevelType() == KeyAccessLevelType.kNergal)
                        {
                            accessRecord = SecurityDocument.GetAccessRecord(AppResources.Unlimited_Access_ID);
                        }
                        else
                        {
                            accessRecord = keyDataRecord.AccessLevel;
                            accessRecord.Name = keyDataRecord.SystemID.ToString("X")+"_"+tempHKey.SerialNumber+"_"+AppResources.System_Key_Access_Level;
                        }

                        // Stored with the device's expiration date, the IBUTTON_IMPORT source and
                        // the device serial.
                        sysKeyPerm = SecurityDocument.AddSystemKeyPermissionToDB(keyDataRecord.SystemID.ToString("X")+"_"+tempHKey.SerialNumber, 
                                                                                keyDataRecord.SystemID, keyDataRecord.KeyType,
                                                                                accessRecord, false, tempHKey.ExpirationDate, (int)KeyDataSource.IBUTTON_IMPORT, tempHKey.SerialNumber);
                        
                    }
                    catch(Exception ex)
                    {
                        // A duplicate is recognised by an exception text equal to the
                        // already-in-database resource; any other exception gets the generic add
                        // failure.
                        if (ex.Message == AppResources.Exported_System_Key_Already_In_Database)
                            AddMessageToMessageBox(OpResult.Error, string.Format(AppResources.System_Key_Already_In_Database, keyDataRecord.SystemID.ToString("X") + "_" + tempHKey.SerialNumber));
                        else
                            AddMessageToMessageBox(OpResult.Error, AppResources.Adding_system_key_to_database_failed);
                        
                        continue;
                    }
                    if (sysKeyPerm != null)
                    {
                        // DataContext is this page, set in the constructor, so the cast holds. The
                        // new permission is linked to the matching AccessLevelList entry, or to
                        // null, before it is listed.
                        var accessLevel = ((SystemKeyManagementPage)this.DataContext).AccessLevelList.
                                        Where(p => (sysKeyPerm.AccessLevel_ID != null && p.ID == sysKeyPerm.AccessLevel_ID)).FirstOrDefault();
                        sysKeyPerm.AzAccessLevel = accessLevel;
                        ((SystemKeyManagementPage)this.DataContext).SystemKeyPermissionList.Add(new AzUISystemKeyPermission(sysKeyPerm));
                        AddMessageToMessageBox(OpResult.Success, string.Format(AppResources.System_Key_Successfully_Imported, keyDataRecord.SystemID.ToString("X") + "_" + tempHKey.SerialNumber));
                    }
                    else
                    {
                        AddMessageToMessageBox(OpResult.Error, string.Format(AppResources.Adding_system_key_to_database_failed));
                    }


                }
            }

        }
        /// <summary>
        /// Imports one or more legacy software key files. Only a positive key ID from
        /// readASystemKey is imported. It is stored as "&lt;LSWK&gt;_&lt;ID hex&gt;" with key type
        /// 0, the unlimited-without-write-protect access record, no expiration and source 1. A zero
        /// or negative ID reports that file as unreadable. Each file is handled on its own, so one
        /// failure does not stop the rest.
        /// </summary>
        private void OnImportButtonSwKeyClick(object sender, RoutedEventArgs e)
        {
            LegacySoftwareKey legacySWKey = new LegacySoftwareKey();
            string target_Dir = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Pritatro\\SysKeys");
            if (!Directory.Exists(target_Dir))
                target_Dir = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.InitialDirectory = target_Dir;
            dialog.Filter = AppResources.key_files_Filter;
            dialog.Multiselect = true;
            dialog.RestoreDirectory = true;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string[] fileNames = dialog.FileNames;
                // One status collection is shared by all files read in this call.
                Collection<StatusMsg> readStatus = new Collection<StatusMsg>();
                foreach (string file in fileNames)
                {
                   int keyID =  legacySWKey.readASystemKey(file, readStatus);
                   if (keyID > 0)
                   {
                       AccessRecord accessEveryThing = SecurityDocument.GetAccessRecord(AppResources.Unlimited_Access_Without_Write_Protect_ID);
                       AzMan.EntityModel.AzSystemKeyPermission sysKeyPerm = null;
                       try
                       {
                           sysKeyPerm = SecurityDocument.AddSystemKeyPermissionToDB(AppResources.LSWK + "_" + keyID.ToString("X"), keyID, 0,
                                                    accessEveryThing, true, null,1);
                       }
                       catch (Exception ex)
                       {
                           if (ex.Message == AppResources.Exported_System_Key_Already_In_Database)
                               AddMessageToMessageBox(OpResult.Error, string.Format(AppResources.System_Key_Already_In_Database, AppResources.LSWK + "_" + keyID.ToString("X")));
                           else
                               AddMessageToMessageBox(OpResult.Error, AppResources.Adding_system_key_to_database_failed);

                           continue;
                       }
                       if (sysKeyPerm != null)
                       {
                           var accessLevel = ((SystemKeyManagementPage)this.DataContext).AccessLevelList.
                                           Where(p => (sysKeyPerm.AccessLevel_ID != null && p.ID == sysKeyPerm.AccessLevel_ID)).FirstOrDefault();
                           sysKeyPerm.AzAccessLevel = accessLevel;
                           ((SystemKeyManagementPage)this.DataContext).SystemKeyPermissionList.Add(new AzUISystemKeyPermission(sysKeyPerm));
                           AddMessageToMessageBox(OpResult.Success, string.Format(AppResources.System_Key_Successfully_Imported, AppResources.LSWK + "_" + keyID.ToString("X")));
                       }
                       else
                       {
                           AddMessageToMessageBox(OpResult.Error, string.Format(AppResources.Adding_system_key_to_database_failed));
                       }
                   }
                   else
                   {
                       AddMessageToMessageBox(OpResult.Error, String.Format(AppResources.Error_Reading_Legacy_Software_System_Key, file));
                   }
                }
            }
        }
        /// <summary>
        /// Imports encrypted exported key files. Each file is AES-decrypted and checked against the
        /// HashCode in its Metadata. It is then RSA-decrypted with the named key container and
        /// checked again against the inner HashCode before it is parsed. A hash mismatch posts an
        /// error and stops the remaining files, while any other failure posts an error and moves on
        /// to the next file. A key whose GUID already has a stored permission is refused; otherwise
        /// the user names it in a dialog before it is added.
        /// </summary>
        private void OnImportButtonExportedSysKeyClick(object sender, RoutedEventArgs e)
        {
            XmlDocument xmlDoc = new XmlDocument();
            string target_Dir = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Pritatro\\SysKeys");
            if (!Directory.Exists(target_Dir))
                target_Dir = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.InitialDirectory = target_Dir;
            dialog.Filter = AppResources.Generated_Key_File_Filter;
            dialog.Multiselect = true;
            dialog.RestoreDirectory = true;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string[] fileNames = dialog.FileNames;
                foreach (string file in fileNames)
                {
                    try
                    {
                        AesCryptoUtil aesCryptoUtil = new AesCryptoUtil();
                        xmlDoc = aesCryptoUtil.DecryptXMLFile(file);


                        XmlNode metaDataElement = xmlDoc.DocumentElement.SelectSingleNode("//SystemKeyContainer/Metadata");
                        // The outer hash covers the text of the first EncryptedData element, so it
                        // is checked before that data is decrypted.
                        string computedHashCode = HashUtil.Hash(xmlDoc.GetElementsByTagName("EncryptedData")[0].InnerText);

                        string hashCode = metaDataElement.Attributes["HashCode"].Value;

                        if (String.Compare(computedHashCode, hashCode) != 0)
                        {
                            AddMessageToMessageBox(OpResult.Error, AppResources.Adding_system_key_to_database_failed);
                            break;
                        }

                        XmlEncryptionUtil.DecryptXmlDoc(xmlDoc, "SYSKEY_RSA_ENC_KEY_CONTAINER");

                        XmlElement xmlDocElement = xmlDoc.DocumentElement;

                        XmlNode requesterElement = xmlDocElement.SelectSingleNode("//SystemKeyContainer/SystemKey/Requester");
                        XmlNode systemElement = xmlDocElement.SelectSingleNode("//SystemKeyContainer/SystemKey/System");
                        XmlNode recordElement = xmlDocElement.SelectSingleNode("//SystemKeyContainer/SystemKey/Record");
                        XmlNode computedHashCodeNode = xmlDocElement.SelectSingleNode("//SystemKeyContainer/SystemKey/HashCode");

                        // The inner hash covers the Requester, System and Record elements,
                        // concatenated in that order. Any change to their markup gives a different
                        // input string.
                        computedHashCode = HashUtil.Hash(requesterElement.OuterXml + systemElement.OuterXml + recordElement.OuterXml);


                        if (String.Compare(computedHashCodeNode.InnerText, computedHashCode) != 0)
                        {
                            AddMessageToMessageBox(OpResult.Error, AppResources.Adding_system_key_to_database_failed);
                            break;
                        }


                        string systemName = systemElement.Attributes["Name"].Value;
                        // Here ID and Type are parsed as decimal, unlike the hexadecimal parsing
                        // of request files in ExportSysKey_Click.
                        int systemID = int.Parse(systemElement.Attributes["ID"].Value);
                        int systemType = int.Parse(systemElement.Attributes["Type"].Value);
                        DateTime? expirationDate = null;
                        // An empty ExpirationDate attribute leaves the key without an expiration
                        // date.
                        if (systemElement.Attributes["ExpirationDate"].Value != "")
                            expirationDate = Convert.ToDateTime(systemElement.Attributes["ExpirationDate"].Value);
                        
                        AccessRecord accessLevel = new AccessRecord(recordElement, false);
                        // A stored permission found under this GUID is reported as already in the
                        // database, and the file is not imported again.
                        Guid sysKeyPermGUID = new Guid(systemElement.Attributes["GUID"].Value);
                        
                        AzMan.EntityModel.AzSystemKeyPermission sysKeyPerm = null;

                        IAzSystemKeyPermissionProvider sysKeyProvider = AzSystemKeyPermissionProvider.GetInstance();
                        if (sysKeyProvider != null)
                            sysKeyPerm = sysKeyProvider.GetSystemKeyPermission(sysKeyPermGUID);

                        if(sysKeyPerm == null)
                        {
                            ImportExportedSystemKey importExSysKeyPage = new ImportExportedSystemKey(this);

                            // Nothing is imported when the naming dialog is not confirmed.
                            if (importExSysKeyPage.ShowDialog() == true)
                            {

                                AzMan.EntityModel.AzSystemKeyPermission newSystemKeyPerm = null;

                                // The name is trimmed after the dialog closes and is used both for
                                // the permission and for its access level name.
                                importExSysKeyPage.txtBoxSysKeyName.Text = importExSysKeyPage.txtBoxSysKeyName.Text.Trim();
                                // The two unlimited access levels keep their names. Any other
                                // level becomes "<name>_<ID hex>_" followed by the access level
                                // suffix.
                                if (!(accessLevel.Name == AppResources.Unlimited_Access_ID || accessLevel.Name == AppResources.Unlimited_Access_Without_Write_Protect_ID))
                                {
                                   accessLevel.Name = importExSysKeyPage.txtBoxSysKeyName.Text + "_" +systemID.ToString("X") + "_" + AppResources.System_Key_Access_Level;
                                }

                                try
                                {
                                    // Stored with the file's expiration date and the FILE_IMPORT
                                    // source.
                                    newSystemKeyPerm = SecurityDocument.AddSystemKeyPermissionToDB(importExSysKeyPage.txtBoxSysKeyName.Text, systemID, systemType,
                                                accessLevel, false, expirationDate, (int)KeyDataSource.FILE_IMPORT);
                                }
                                catch(Exception ex) 
                                {
                                    if (ex.Message == AppResources.Exported_System_Key_Already_In_Database)
                                        AddMessageToMessageBox(OpResult.Error, string.Format(AppResources.System_Key_Already_In_Database, importExSysKeyPage.txtBoxSysKeyName.Text));
                                    else
                                        AddMessageToMessageBox(OpResult.Error, AppResources.Adding_system_key_to_database_failed);
                                    
                                    // Moves on to the next selected file, unlike the break after a
                                    // hash mismatch.
                                    continue;
                                }

                                if (newSystemKeyPerm != null)
                                {
                                    var accessLevelNew = ((SystemKeyManagementPage)this.DataContext).AccessLevelList.
                                                Where(p => (newSystemKeyPerm.AccessLevel_ID != null && p.ID == newSystemKeyPerm.AccessLevel_ID)).FirstOrDefault();
                                    newSystemKeyPerm.AzAccessLevel = accessLevelNew;
                                    ((SystemKeyManagementPage)this.DataContext).SystemKeyPermissionList.Add(new AzUISystemKeyPermission(newSystemKeyPerm));
                                    AddMessageToMessageBox(OpResult.Success, string.Format(AppResources.System_Key_Successfully_Imported, importExSysKeyPage.txtBoxSysKeyName.Text));
                                }
                                else
                                {
                                    AddMessageToMessageBox(OpResult.Error, string.Format(AppResources.Adding_system_key_to_database_failed));
                                }
                            }
                        }
                        else
                        {
                            AddMessageToMessageBox(OpResult.Error, AppResources.Exported_System_Key_Already_In_Database);
                        }
                    }
                    catch
                    {
                        AddMessageToMessageBox(OpResult.Error, AppResources.Error_Reading_Requested_Syskey);
                    }
                }
            }

        }
        #endregion

        /// <summary>
        /// Reports false for every access record.
        /// </summary>
        public bool checkAttachedDeviceAccessLevel(AccessRecord selectedAccessLevel)
        {
            return false;
        }

        public bool checkIfAccessLevelInUseBySystemKey(AccessRecord selectedAccessLevel)
        {
            // The match is by access level name only; the record's other fields are not consulted.
            return SecurityDocument.IsAccessLevelInUseInDB(selectedAccessLevel.Name);
        }
    }


}
