/*
 * Logs error messages, tagged with the current Windows account name, to the Windows event log, and
 * can also show them in a stop dialog. The constructors compute the dialog's right-to-left options
 * once from the UI culture, and every dialog shown by LogErrorMsg reuses them.
 */
using System;
using System.Windows;

using System.Diagnostics;
using Pritatro.CommonCPS.ResourceRepository;
using System.Security.Principal;
using System.Security.AccessControl;

namespace ASKAdminLib
{
    public class ErrorDefinition
    {
        /// <summary>
        /// Holds RightAlign | RtlReading for right-to-left UI cultures and None otherwise; it stays
        /// None if the culture check throws.
        /// </summary>
        private MessageBoxOptions m_mbOptions;
        private ASKAdminMainPage m_parent;

        public const string RecordNotFound = "RecordNotFound";

        /// <summary>
        /// This is to set dialog's RightToLeft option
        /// </summary>
        private void SetDialogCulture()
        {
            /**********************************************
            *   +-------------------------+-----------------+
            |   | RightToLeft = Yes       |     No          |
            +---+-------------------------+-----------------+
            |Ar | RightAlign, RtlReading  |     None        |
            +---+-------------------------+-----------------+
            |En |             None        |     None        |
            +---+-------------------------+-----------------+*/

            try
            {
                // For example, an Arabic UI culture reports IsRightToLeft as true, so dialogs
                // align and read right to left.
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
                {
                    m_mbOptions = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
                }
                else
                {
                    m_mbOptions = MessageBoxOptions.None;
                }
            }
            catch
            {
                // Reports the failure only when a parent page is set.
                if (m_parent != null)
                {
                    m_parent.AddMessageToMessageBox(OpResult.Error, Resources.Text_Flow_Direction_ID);
                }
            }
        }

        public ErrorDefinition(ASKAdminMainPage parent)
        {
            SetDialogCulture();
            m_parent = parent;
        }

        public ErrorDefinition(SystemKeyManagementPage parent)
        {
            SetDialogCulture();
        }
        public void LogErrorMsg(String ErrorMsg)
        {
            // Logs without showing a dialog.
            LogErrorMsg(ErrorMsg, false);
        }
        public void LogErrorMsg(String ErrorMsg, bool ShowMsgBox)
        {
            String sMsg = String.Empty;
            try
            {
                // The resource format string receives the account name and the caller's message as
                // its two arguments.
                sMsg = String.Format(Resources.User_Final_Msg_ID, WindowsIdentity.GetCurrent().Name, ErrorMsg);
                // The event source has to exist before WriteEntry can use it. Any failure in
                // formatting, creating or writing falls through to the catch.
                if (!EventLog.SourceExists(Resources.Windows_Event_Log_Source))
                {
                    EventLog.CreateEventSource(Resources.Windows_Event_Log_Source, Resources.Windows_Event_Log);
                }
                EventLog.WriteEntry(Resources.Windows_Event_Log_Source, sMsg);
            }
            catch
            {
                // Only says that event logging is unavailable; the caller's message appears below
                // only when ShowMsgBox is true.
                System.Windows.MessageBox.Show(Resources.Event_Logger_Not_Enabled, Resources.Error_Information,
                    MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK, m_mbOptions);
            }

            // Runs whether or not logging succeeded.
            if (ShowMsgBox)
            {
                System.Windows.MessageBox.Show(ErrorMsg, Resources.Error_Information,
                    MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK, m_mbOptions);
            }
        }
    }
}
