/*
 * A dialog for choosing an expiration date whose message, label, title and button text come from
 * the caller. The date picker allows only dates from tomorrow onward, within a display range
 * ending ten years ahead. After the dialog closes, the caller reads SelectedOp and
 * SelectedExpirationDate. These stay ReplyCancel and DateTime.MinValue unless the initialize
 * button was clicked with a date selected. The help button chooses a topic by comparing the shown
 * message text with two resource strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Pritatro.CommonCPS.ResourceRepository;
using System.IO;
using CpsResources = Pritatro.CommonCPS.ResourceRepository.Resources;

namespace ASKAdminLib
{
    /// <summary>
    /// Interaction logic for iButtonInitialization.xaml
    /// </summary>
    public partial class iButtonInitialization : Window
    {
        /// <summary>
        /// Stays DateTime.MinValue unless btnInit_Click accepts a date, so callers should check
        /// SelectedOp first.
        /// </summary>
        private DateTime m_dtExpirationDate = DateTime.MinValue;
        /// <summary>
        /// Defaults to cancel, so closing the window by any means other than btnInit reports
        /// ReplyCancel.
        /// </summary>
        private ReplyState m_LastState = ReplyState.ReplyCancel;
        private ASKAdminMainPage m_parent;

        // enumerated type for last button having been chosen
        public enum ReplyState
        {
            ReplyInitialize,
            ReplyCancel
        }

        /// <summary>
        /// Set by SetDialogCulture and passed to every message box in this dialog.
        /// </summary>
        private MessageBoxOptions m_mbOptions;

        /// <summary>
        /// Constructor
        /// </summary>
        public iButtonInitialization(string textboxInfo, string label, string title, string buttonLabel, ASKAdminMainPage parent)
        {
            SetDialogCulture();
          // required to initialize variables             
            InitializeComponent();            
            myTextBlock.Text = textboxInfo;
            myLabel.Content = label;
            myWindow.Title = title;
            btnInit.Content  = buttonLabel;
            m_parent = parent;
            // The calendar opens on tomorrow, the first date that can be picked.
            dpMyPicker.DisplayDate = DateTime.Today.AddDays(1);
            // Blacking out today and all past dates makes tomorrow the earliest selectable
            // expiration.
            dpMyPicker.BlackoutDates.Add(new CalendarDateRange(DateTime.Today));
            dpMyPicker.BlackoutDates.AddDatesInPast();
            // Browsing starts at the first day of the current month, so earlier days of this month
            // are visible but blacked out.
            dpMyPicker.DisplayDateStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1); 
            // The range ends on the last day of the same month ten years ahead; DaysInMonth
            // handles month length, so February ends on the 28th or 29th depending on that future
            // year.
            dpMyPicker.DisplayDateEnd = new DateTime(DateTime.Today.Year+10, DateTime.Today.Month, 
                                                    DateTime.DaysInMonth(DateTime.Today.Year + 10, DateTime.Today.Month)); 
           
        }

        private void SetDialogCulture()
        {
            try
            {
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
                {
                    this.FlowDirection = FlowDirection.RightToLeft;
                    // Unlike the other dialogs, right-to-left cultures here also right-align
                    // message box text.
                    this.m_mbOptions = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
                }
                else
                {
                    this.FlowDirection = FlowDirection.LeftToRight;
                    this.m_mbOptions   = MessageBoxOptions.None;
                }
            }
            catch
            {
                m_parent.AddMessageToMessageBox(OpResult.Error, CpsResources.Text_Flow_Direction_ID);
            }
        }
        /// <summary>
        /// Selected Expiration Date
        /// </summary>
        public DateTime SelectedExpirationDate
        {
            get { return m_dtExpirationDate; }
        }

        /// <summary>
        /// SelectedOp
        /// </summary>
        public ReplyState SelectedOp
        {
            get { return m_LastState; }
        }
        
        // Clicking btnInit button always selects a new date
        private void btnInit_Click(object sender, RoutedEventArgs e)
        {

            // Without a selected date the dialog stays open and only shows an information message.
            if (dpMyPicker.SelectedDate.HasValue) 
            {
                m_dtExpirationDate = dpMyPicker.SelectedDate.Value;
                m_LastState = ReplyState.ReplyInitialize;
                // The date and state are stored before closing, so the caller can read them after
                // the dialog returns.
                Close();
            }
            else
            {
               MessageBox.Show(CpsResources.You_must_select_an_expiration_date, CpsResources.Information_ID, 
                                MessageBoxButton.OK, MessageBoxImage.Asterisk, 
                                MessageBoxResult.OK, m_mbOptions);
            }
         
        }

        /// <summary>
        /// Marks the key event handled and removes the context menu, so typed input is swallowed
        /// when this handler is attached.
        /// </summary>
        private void dpMyPicker_DisableKeys(object sender, KeyEventArgs e)
        {
            if (sender is DatePicker)
            {
                this.dpMyPicker.ContextMenu = null;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Swallows the right-button release and removes the context menu, so no context menu opens
        /// on the picker.
        /// </summary>
        private void dpMyPicker_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is DatePicker)
            {
                this.dpMyPicker.ContextMenu = null;
                e.Handled = true;
            }
        }
        private void btnInitHelp_Click(object sender, RoutedEventArgs e)
        {
            string HelpABSPath;

            // Builds the same folder as HelpUtility.HelpRootDir plus the AKAdmin\AllTopics\
            // subfolder.
            HelpABSPath = (AppDomain.CurrentDomain.BaseDirectory) +
                            (@"Help\" + HelpUtility.TwoLetterCultureName + @"\FlashHelp\AKAHelp\" + @"AKAdmin\AllTopics\");

            // The presence of the format topic serves as the install check for both help topics
            // chosen below.
            if (File.Exists(HelpABSPath + "Format_Device_AKA.htm"))
            {
                try
                {
                    // close out the last Help window (if open) prior to displaying a new one.
                    HelpUtility.CloseHelpWindowIfOpen();
                    // The topic is chosen by comparing the message the caller passed in with the
                    // two known resource strings.
                    if (myTextBlock.Text == CpsResources.ID_FormatExpDate)
                    {
                        HelpUtility.DisplayCPSHelp(@"AKAdmin\AllTopics\" + "Format_Device_AKA.htm");
                    }
                    else if (myTextBlock.Text == CpsResources.Change_Expiration_Date_ID)
                    {
                        HelpUtility.DisplayCPSHelp(@"AKAdmin\AllTopics\" + "Device_Expiration_Date_AKA.htm");
                    }
                    else
                    {
                        // A message that matches neither known text gets the "help not installed"
                        // message.
                        MessageBox.Show(CpsResources.Help_AKA_Not_Installed,
                                        CpsResources.Help,
                                        System.Windows.MessageBoxButton.OK,
                                        System.Windows.MessageBoxImage.Hand,
                                        System.Windows.MessageBoxResult.OK,
                                        m_mbOptions);
                    }
                }
                catch
                {
                    // Any exception while closing or opening the help window is shown as a
                    // "resource in use" message instead of propagating.
                    System.Windows.MessageBox.Show(CpsResources.Help_Window_could_not_be_opened_the_requested_resource_is_in_use,
                                                   CpsResources.Help,
                                                   System.Windows.MessageBoxButton.OK,
                                                   System.Windows.MessageBoxImage.Hand,
                                                   System.Windows.MessageBoxResult.OK,
                                                   m_mbOptions);
                }
            }
            else
            {
                System.Windows.MessageBox.Show(CpsResources.Help_AKA_Not_Installed,
                                        CpsResources.Help,
                                        System.Windows.MessageBoxButton.OK,
                                        System.Windows.MessageBoxImage.Hand,
                                        System.Windows.MessageBoxResult.OK,
                                        m_mbOptions);

            }
        }
        
        /// <summary>
        /// Closes without changing the state, so SelectedOp stays ReplyCancel.
        /// </summary>
        private void btnInitCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }



    }
}
