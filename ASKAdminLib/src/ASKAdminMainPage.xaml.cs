/*
 * Hosts the System Key Management page in its frame and runs the device menu commands against a
 * single attached iButton. Each device command makes a MultiBtnWrapper and passes it by ref to
 * ReadAttachedKey, which prepares and opens the device and loads its key through the management
 * page's key manager. The command then closes the wrapper in a finally block. Results go to the
 * management page's message box, and the Preferences command copies the dialog's choices back into
 * that page's fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ASK.Core;
using RMIBtnWrapperLib;
using AppResources = Pritatro.CommonCPS.ResourceRepository.Resources;

namespace ASKAdminLib
{
    /// <summary>
    /// The admin tool's main page: the System Key Management screen and the device menu.
    /// </summary>
    public partial class ASKAdminMainPage : Page
    {
        private SystemKeyManagementPage sysKeyMgmtPage;

        public ASKAdminMainPage()
        {
            InitializeComponent();
            // The page is made once and kept, so messages, master keys and preferences all reach
            // the instance the frame shows.
            sysKeyMgmtPage = new SystemKeyManagementPage();
            MainFrame.Navigate(sysKeyMgmtPage);
        }

        public void AddMessageToMessageBox(OpResult res, string str2Display)
        {
            sysKeyMgmtPage.AddMessageToMessageBox(res, str2Display);
        }

        /// <summary>
        /// Opens the one attached device and reads its key without a password; null when not exactly
        /// one device is attached, or, with bReportReadFailure, when the key can't be read (reported).
        /// </summary>
        private HardwareKey ReadAttachedKey(ref MultiBtnWrapper wrapper, bool bReportReadFailure)
        {
            HardwareKey hKey = null;
            StatusMsg statusMsg = null;
            // PrepareWrapper returns how many devices it found: 0 reports No_iButton_Attached, 2
            // or more report Multiple_iButton_Attched, and both return null before any device is
            // opened.
            int attachedButtons = sysKeyMgmtPage.AdvSysKeyManager.PrepareWrapper(ref wrapper);
            if (attachedButtons != 1)
            {
                AddMessageToMessageBox(OpResult.Error, attachedButtons < 1 ? AppResources.No_iButton_Attached : AppResources.Multiple_iButton_Attched);
                return null;
            }
            ((IBtnWrapperBase)wrapper).OpenNonMotoBtn(255);
            // LoadKey adds what it reads to the system-wide access records kept for the run. With
            // bReportReadFailure a failed load is reported from its return code and null is
            // returned. Without it the failure is not reported here, and hKey is returned as
            // LoadKey left it.
            if (!sysKeyMgmtPage.AdvSysKeyManager.LoadKey(wrapper, Global.m_persistentData.SystemWideACLRecSet, false, out hKey, out statusMsg, true, false) && bReportReadFailure)
            {
                sysKeyMgmtPage.readFailed(statusMsg.RetCode);
                return null;
            }
            return hKey;
        }

        private void FormatDevice_Click(object sender, RoutedEventArgs e)
        {
            iButtonInitialization initDialog = new iButtonInitialization(AppResources.ID_FormatExpDate, AppResources.Expiration_Date_ID,
                                                                         AppResources.Format_Device_ID, AppResources.Format_ID, this);
            initDialog.ShowDialog();
            // Any reply but initialize, including closing the dialog, ends the command before a
            // device is touched.
            if (initDialog.SelectedOp != iButtonInitialization.ReplyState.ReplyInitialize)
            {
                return;
            }

            MultiBtnWrapper wrapper = new MultiBtnWrapper();
            try
            {
                HardwareKey hKey = ReadAttachedKey(ref wrapper, false);
                if (hKey != null)
                {
                    bool bOpen = false;
                    string message = string.Empty;
                    // The device read here is the one that may be formatted.
                    string serialNumber = wrapper.GetROMSerialNumString();
                    // Whole days from today to the chosen date, cast to short: a date ten days
                    // ahead gives 10, today gives 0 and a past date a negative count.
                    short days = (short)(initDialog.SelectedExpirationDate.Date - DateTime.Today).Days;
                    // Whether the device is already formatted is read from the key as an argument.
                    // The serial number and message go by ref, and message is what is shown
                    // afterwards.
                    bool formatted = sysKeyMgmtPage.AdvSysKeyManager.FormatIbtnOperation(days, initDialog.SelectedExpirationDate, ref message, hKey, wrapper,
                                                                                          hKey.IsFormated(wrapper, ref bOpen), ref serialNumber);
                    AddMessageToMessageBox(formatted ? OpResult.Success : OpResult.Error, message);
                }
            }
            catch
            {
                AddMessageToMessageBox(OpResult.Error, AppResources.ID_FormatDeviceFailed);
            }
            finally
            {
                // Runs on every path, including the null-key case and the catch, so CloseButton is
                // called whatever happened.
                wrapper.CloseButton();
            }
        }

        private void SetPassword_Click(object sender, RoutedEventArgs e)
        {
            MultiBtnWrapper wrapper = new MultiBtnWrapper();
            try
            {
                // Unlike formatting, a failed key read is reported here and ends the command.
                HardwareKey hKey = ReadAttachedKey(ref wrapper, true);
                if (hKey != null)
                {
                    string serialNumber = wrapper.GetROMSerialNumString();
                    ObservableCollection<KeyDataRecord> masterKeys = sysKeyMgmtPage.MasterkeysList;
                    uint status = sysKeyMgmtPage.AdvSysKeyManager.SetPassword(hKey, ref wrapper, ref masterKeys, ref serialNumber);
                    string statusText = StatusCode.GetCodeMsg(status);
                    // A code without text shows nothing; set-PIN success maps to Success, cancel
                    // to Info and any other code to Error.
                    if (statusText != null)
                    {
                        AddMessageToMessageBox(status == StatusCode.E_SET_PIN_SUCCESS ? OpResult.Success
                                             : status == StatusCode.E_SET_PIN_CANCEL ? OpResult.Info : OpResult.Error, statusText);
                    }
                }
            }
            catch
            {
                AddMessageToMessageBox(OpResult.Error, AppResources.Error_Accessing_Attached_iButton);
            }
            finally
            {
                wrapper.CloseButton();
            }
        }

        private void Preferences_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the page's current language, theme and export setting, and
            // its Log event goes to the page's log handler.
            Preferences preferences = new Preferences(sysKeyMgmtPage.m_strNewLanguage, sysKeyMgmtPage.m_strThemeSelection, sysKeyMgmtPage.m_bExportSetting);
            preferences.Owner = Window.GetWindow(this);
            preferences.Log += sysKeyMgmtPage.EventMessage_Log;
            preferences.ShowDialog();
            // The dialog has written the preferences file; its language applies from the next start.
            // It is kept as the dialog names it, which the dialog's constructor takes as it takes a code.
            sysKeyMgmtPage.m_strNewLanguage = preferences.m_strLangSelection;
            sysKeyMgmtPage.m_strThemeSelection = preferences.m_strTheme;
            sysKeyMgmtPage.m_bExportSetting = preferences.m_bExport;
        }

        private void HelpContents_Click(object sender, RoutedEventArgs e)
        {
            HelpUtility.DisplayCPSHelp(null);
        }

        private void HelpAbout_Click(object sender, RoutedEventArgs e)
        {
            HelpAboutASKAdminTool about = new HelpAboutASKAdminTool();
            about.Owner = Window.GetWindow(this);
            about.ShowDialog();
        }
    }
}
