/*
 * A WPF dialog that lets a user set, change or remove the password on an attached hardware key.
 * The constructor records whether the key needs a layout upgrade and whether a master key is
 * loaded for it. Window_Loaded reads the key's current password to choose which boxes are enabled
 * and whether the disable checkbox starts checked. Save_Click checks again that exactly one key
 * with the same serial number is attached, runs the boxes through Validatepassword, and may
 * upgrade device file versions before closing with a true DialogResult. After the dialog closes,
 * callers read LastPinState, PasswordDisabled and TempSerialNumber.
 */
#region Using Directives
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using RMIBtnWrapperLib;
using ASK.Core;
using CpsResources = Pritatro.CommonCPS.ResourceRepository.Resources;
#endregion

namespace ASKAdminLib
{
	///<summary>
	///The SetPassword class is responsible to
	/// Set/Update the password on the user's key
	///</summary>
	public partial class SetPassword : Window
	{
		#region Private Variables
		/// <summary>
		/// Outcome of the last Save or Cancel, exposed through LastPinState; PinSuccess is set only
		/// when Save_Click finishes with every check passed.
		/// </summary>
		public enum OperationState
		{
			PinSuccess,
			PinFailed,
			PinCancel
		}
		#region New Members
		/// <summary>
		/// Set once in the constructor; when true the old password is not asked for, and Save_Click
		/// accepts a disable or change without matching it.
		/// </summary>
		private bool bMasterLoaded = false;
		/// <summary>
		/// Taken from the key's IsPasswordUpgradeNeeded; it is only consulted when the key has no
		/// password yet.
		/// </summary>
		private bool bNeedUpgradeLayout = false;
		private HardwareKey localKey = null;
		/// <summary>
		/// The collection the caller passed by ref, kept so Save_Click can pass it to
		/// IsMasterLoadedForMyKey again.
		/// </summary>
		private ObservableCollection<KeyDataRecord> loadedMasterKeys = null;
		/// <summary>
		/// Set in Window_Loaded; chooses among the three Save_Click branches and the two behaviours
		/// of each checkbox handler.
		/// </summary>
		private bool bPasswordExist = false;

		/// <summary>
		/// Bubbling routed event, so handlers registered on ancestor elements are reached as well
		/// as those on this window.
		/// </summary>
		public static readonly RoutedEvent LogEvent = EventManager.RegisterRoutedEvent("Log", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SetPassword));

		public event RoutedEventHandler Log
		{
			add { AddHandler(LogEvent, value); }
			remove { RemoveHandler(LogEvent, value); }
		}

		/// <summary>
		/// Fires the log event, in response to the dynamic fire log events. 
		/// </summary>
		/// <param name="result">The result.</param>
		/// <param name="message">The message.</param>
		public void RaiseLogEvent(OpResult result, string message)
		{
			// When called from SetDialogCulture the constructor has not returned yet, so no
			// handler added through Log on this instance can be attached at that point.
			if (LogEvent != null)
			{
				LogEventArgs args = new LogEventArgs(LogEvent, this, result, message);
				RaiseEvent(args);
			}
		}
		#endregion New Members

		private AdvSysKeyConfigMgr AdvSysKeyManager = new AdvSysKeyConfigMgr();
		/// <summary>
		/// Static, so the value is shared by every SetPassword instance and read without an
		/// instance through GetPINOperationStatus.
		/// </summary>
		private static uint setPINOperationStatus = 0;
		/// <summary>
		/// Starts as PinCancel, so a dialog closed without either button click reports a cancel.
		/// </summary>
		private OperationState m_LastPinState = OperationState.PinCancel;
		/// <summary>
		/// Starts as the serial number of the key passed in; Save_Click and Cancel_Click overwrite
		/// it with the serial read from whatever key is attached at that moment.
		/// </summary>
		private string tempSerialNumber = string.Empty;
        private MultiBtnWrapper btnWrapper = null;
        /// <summary>
        /// Right-to-left reading options applied to every message box the dialog shows; set by
        /// SetDialogCulture.
        /// </summary>
        private MessageBoxOptions m_mbOptions = MessageBoxOptions.None;
		#endregion 

        #region Constructors
        /// <summary>
        /// SetPassword Constructor
        /// Constructor makes the changes required to make SetPassword Dialog
        /// RightToLeft Compatible.
        /// </summary>
        public SetPassword(HardwareKey hkey, MultiBtnWrapper theWrapper, ref ObservableCollection<KeyDataRecord> masterKeys)
        {
			// Runs before InitializeComponent so FlowDirection and the message box options are
			// already set when the window's content is built.
			SetDialogCulture();
            InitializeComponent();
			localKey = hkey;
			bNeedUpgradeLayout = localKey.IsPasswordUpgradeNeeded;
			// masterKeys is passed by ref, and it is stored only after this call, so the field
			// holds any collection the call put in its place.
			bMasterLoaded = AdvSysKeyManager.IsMasterLoadedForMyKey(localKey, ref masterKeys);
			loadedMasterKeys = masterKeys;
			btnWrapper = theWrapper;
			// Initial value for TempSerialNumber, kept if the dialog closes without Save or Cancel
			// reading a serial again.
			tempSerialNumber = localKey.SerialNumber;
        }
        #endregion 

        #region Internal Methods
		/// <summary>
		/// Set the culture information for the Flow Direction and Language Attributes.
		/// </summary>
		private void SetDialogCulture()
		{
			try
			{
				// Decided by the current thread's UI culture; a right-to-left culture such as
				// Arabic turns on RightToLeft layout and right-aligned RTL message boxes.
				if (System.Threading.Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
				{
					FlowDirection = System.Windows.FlowDirection.RightToLeft;
					m_mbOptions = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
				}
				else
				{
					FlowDirection = System.Windows.FlowDirection.LeftToRight;
					m_mbOptions = MessageBoxOptions.None;
				}	
			}
			catch
			{
				// If the culture lookup throws, the failure is logged and m_mbOptions keeps its
				// field initializer value of None.
				RaiseLogEvent(OpResult.Error, CpsResources.Text_Flow_Direction_ID);
			}
		}

		/// <summary>
		/// Gets the password state. Returns true if the disable password option is checked.
		/// </summary>
		public bool PasswordDisabled
		{
			get
			{
				// The cast from bool? requires the checkbox not to be in its null (indeterminate)
				// state.
				return (bool)chkDisablePassword.IsChecked;
			}
		}

        /// <summary>
        /// Method to check the password state in the key and enable/disable
        /// the password textboxes accordingly.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string existingPassword = string.Empty;
			try 
			{ 
				// Only whether the key holds a password matters here; the value read is cleared
				// right after so it is not kept in this method.
				localKey.GetPswdFromIBtn(btnWrapper, ref existingPassword); 
				if (!string.IsNullOrEmpty (existingPassword))
				{
					bPasswordExist = true;
					existingPassword = string.Empty;
				}
			} 
			catch 
			{ 
				// A key whose password can't be read is taken as having one, so the old password
				// is still asked for.
				bPasswordExist = true;
				MessageBox.Show(CpsResources.Password_Update_Error, 
								CpsResources.Password_Update_Warning, 
								MessageBoxButton.OK, 
								MessageBoxImage.Asterisk, 
								MessageBoxResult.OK, 
								m_mbOptions);
			}
			// Clears all three boxes and enables them only when a password exists; with none, the
			// boxes start disabled and the checkbox starts checked.
			SwitchControlStatus (bPasswordExist);
			chkDisablePassword.IsChecked = !bPasswordExist;
			
			// With a master key loaded, the old password box is emptied and disabled even though a
			// password exists.
			if (bMasterLoaded)
			{
                OldPassword.Password = string.Empty; 
                OldPassword.IsEnabled = false; 
                lblOldPassword.IsEnabled = false;
            }
            else
                OldPassword.Focus();
            // Save starts disabled whenever the checkbox is checked, which here means the key had
            // no password; chkDisablePassword_UnChecked turns it back on.
            if ((bool)chkDisablePassword.IsChecked)
                Save.IsEnabled = false;
        }

		/// <summary>
		/// Switches the Password TextBox and label status enable/disable
		/// </summary>
		/// <param name="bEnable">Toggle flag true enable false disable</param>
		private void SwitchControlStatus (bool bEnable)
		{
			// Clearing as well as disabling keeps text typed into a box from surviving after the
			// box is turned off.
			OldPassword.Password = string.Empty; OldPassword.IsEnabled = bEnable;
			NewPassword.Password = string.Empty; NewPassword.IsEnabled = bEnable;
			ConfirmNewPassword.Password = string.Empty; ConfirmNewPassword.IsEnabled = bEnable;
			lblOldPassword.IsEnabled = bEnable;
			lblNewPassword.IsEnabled = bEnable;
			lblConfirmNewPassword.IsEnabled = bEnable;
		}

		/// <summary>
		/// Gets the Operation Status.
		/// </summary>
		/// <returns>The operation Status</returns>
		public static uint GetPINOperationStatus()
		{
			return setPINOperationStatus;
		}

		/// <summary>
		/// Gets the state of the operation.
		/// </summary>
		/// <value>The state of the PIN operation.</value>
		public OperationState LastPinState
		{
			get  { return m_LastPinState; } 
		}

		/// <summary>
		/// Gets the iButton's temp serial number after SetPasswordDialog execution
		/// </summary>
		/// <value>The temp serial number of the attached iButton</value>
		public string TempSerialNumber
		{
			get { return tempSerialNumber; }
		}
		#endregion

		#region Event Methods
        /// <summary>
        /// Method encapsulates the functionality of the Save Button.
        /// Depending on the state of the Save button i.e whether the
        /// "Disable Password Protection" the password is set in the iButton.
        /// </summary>
        void Save_Click(object sender, RoutedEventArgs e)
        {
            StatusMsg sMsg = null;
            try
            {
                bool bValidate = false;
                // The result is read as a count of attached keys: 1 goes on with a serial number
                // check, any value above 1 shows the multiple-keys warning, and 0 or less shows
                // the access warning. For example, 2 keys attached give iRes 2, and Save stops
                // with bWrapperReady false.
                int iRes = AdvSysKeyManager.PrepareWrapper(ref btnWrapper);
                bool bWrapperReady = true;
                if (iRes > 0)
                {
                    if (iRes == 1)
                    {
                        tempSerialNumber = btnWrapper.GetROMSerialNumString();

                        // Stops the save if a different key was attached after the dialog opened;
                        // tempSerialNumber still keeps the serial just read.
                        if (tempSerialNumber != localKey.SerialNumber)
                        {
                            MessageBox.Show(CpsResources.Password_Serial_Number_Mismatch, 
											CpsResources.Password_Update_Warning, 
											MessageBoxButton.OK, 
											MessageBoxImage.Exclamation, 
											MessageBoxResult.OK, 
											m_mbOptions);
                            bWrapperReady = false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(CpsResources.Multiple_iButton_Attched, 
								        CpsResources.Password_Update_Warning, 
								        MessageBoxButton.OK, 
								        MessageBoxImage.Exclamation, 
								        MessageBoxResult.OK, 
								        m_mbOptions);
                        bWrapperReady = false;
                    }
                }
                else
                {
                    MessageBox.Show(CpsResources.issue_Accessing_Attached_iButton, 
									CpsResources.Password_Update_Warning, 
									MessageBoxButton.OK, 
									MessageBoxImage.Exclamation, 
									MessageBoxResult.OK, 
									m_mbOptions);
                    bWrapperReady = false;
                }
                if (bWrapperReady)
                {
                    // Only Title Lock Text... Wants to change the layout and set password in the iButton
                    if (! bPasswordExist)
                    {
                        // Checked with no existing password means there is nothing to save, so the
                        // dialog closes through Cancel_Click with DialogResult false.
                        if ((bool)chkDisablePassword.IsChecked)
							Cancel_Click(this, null); // No Layout Change or Password Set Required
                        else
                        {
                            // Confirm is checked only after New passes, because its check compares
                            // against NewPassword's text.
                            bValidate = Validatepassword(NewPassword);
                            if (bValidate) bValidate = Validatepassword(ConfirmNewPassword);
                            // Change Layout
                            if (bValidate && ((bNeedUpgradeLayout == true) || (localKey.Version < 5)))
                            {
                                if (! AdvSysKeyManager.UpdateDeviceFileVersions(ref btnWrapper, ref localKey, out sMsg))
                                {
                                    MessageBox.Show(CpsResources.Password_Update_Error, 
													CpsResources.Password_Update_Warning, 
													MessageBoxButton.OK, 
													MessageBoxImage.Asterisk, 
													MessageBoxResult.OK, 
													m_mbOptions);
                                    bValidate = false;
                                    m_LastPinState = OperationState.PinFailed;
                                }
                            }
                        }
                    }
                    // Both Title Lock and Password Key... Wants to disable the password from the iButton.
                    else if ((bool)chkDisablePassword.IsChecked)
                    {
                        string existingPassword = string.Empty; 
                        bValidate = Validatepassword (OldPassword);
                        if (bValidate)
                        {
                            try 
							{ 
								localKey.GetPswdFromIBtn(btnWrapper, ref existingPassword); 
							} 
							catch 
							{ 
								bValidate = false;
								MessageBox.Show(CpsResources.Password_Update_Error, 
												CpsResources.Password_Update_Warning, 
												MessageBoxButton.OK, 
												MessageBoxImage.Asterisk, 
												MessageBoxResult.OK, 
												m_mbOptions);
							}
                        }
						// Accepts when the old password matches the stored one, compared in lower
						// case, or when a master key is loaded for this key whatever was typed.
						if ((bValidate && OldPassword.Password.ToLower() == existingPassword.ToLower()) || AdvSysKeyManager.IsMasterLoadedForMyKey(localKey, ref loadedMasterKeys))
						{
							NewPassword.Password = string.Empty;
							// In this branch only the key version decides the upgrade;
							// bNeedUpgradeLayout is not consulted.
							if (localKey.Version < 5)
							{
								if (!AdvSysKeyManager.UpdateDeviceFileVersions(ref btnWrapper, ref localKey, out sMsg))
								{
									MessageBox.Show(CpsResources.Password_Update_Error, 
													CpsResources.Password_Update_Warning, 
													MessageBoxButton.OK, 
													MessageBoxImage.Asterisk, 
													MessageBoxResult.OK, 
													m_mbOptions);
									bValidate = false;
									m_LastPinState = OperationState.PinFailed;
								}
							}
						}
                    }
                    // Both Title Lock and Password Key... Wants to Change the password in the iButton.
                    else
                    {
                        string existingPassword = string.Empty;
                        bValidate = Validatepassword(OldPassword);
                        if (bValidate)
                        {
                            try
                            {
                                localKey.GetPswdFromIBtn(btnWrapper, ref existingPassword);
                            }
                            catch 
                            {
                                bValidate = false;
                                MessageBox.Show(CpsResources.Password_Update_Error, 
												CpsResources.Password_Update_Warning, 
												MessageBoxButton.OK, 
												MessageBoxImage.Asterisk, 
												MessageBoxResult.OK, 
												m_mbOptions);
                            }
                        }
                        // Compared in lower case, so "ab12" against "AB12" counts as unchanged and
                        // fails.
                        if (OldPassword.Password.ToLower() == NewPassword.Password.ToLower())
                        {
                            MessageBox.Show(CpsResources.PasswordNew_Is_Old, 
											CpsResources.Password_Update_Warning, 
								            MessageBoxButton.OK, 
											MessageBoxImage.Asterisk, 
											MessageBoxResult.OK,
											m_mbOptions);
                            bValidate = false;
                            m_LastPinState = OperationState.PinFailed;
                        }

                        if ((bValidate && OldPassword.Password.ToLower() == existingPassword.ToLower()) || AdvSysKeyManager.IsMasterLoadedForMyKey(localKey, ref loadedMasterKeys))
                        {
                            // New and Confirm are checked only once the old password, or a loaded
                            // master key, has been accepted.
                            bValidate = Validatepassword(NewPassword);
                            if (bValidate) bValidate = Validatepassword(ConfirmNewPassword);
                            if (bValidate && (localKey.Version < 5))
                            {
								if (!AdvSysKeyManager.UpdateDeviceFileVersions(ref btnWrapper, ref localKey, out sMsg))
								{
									MessageBox.Show(CpsResources.Password_Update_Error, 
													CpsResources.Password_Update_Warning, 
													MessageBoxButton.OK, 
													MessageBoxImage.Asterisk, 
													MessageBoxResult.OK, 
													m_mbOptions);
									bValidate = false;
									m_LastPinState = OperationState.PinFailed;
								}
                            }
                        }
                    }
                }
                // Reached for every branch; only a true bValidate records success and closes the
                // dialog with DialogResult true.
                if (bValidate)
                {
					m_LastPinState = OperationState.PinSuccess;
					DialogResult = true;
					this.Close();
				}
				else
					m_LastPinState = OperationState.PinFailed;
            }
            catch
            {
                // Any exception inside Save leaves the dialog open with the state set to
                // PinFailed.
                m_LastPinState = OperationState.PinFailed;
                MessageBox.Show(CpsResources.Password_Update_Error, 
							    CpsResources.Password_Update_Warning, 
							    MessageBoxButton.OK, 
							    MessageBoxImage.Asterisk, 
							    MessageBoxResult.OK, 
							    m_mbOptions);
            }
        }

        /// <summary>
        /// Encapsulates the functionality of the Cancel button
        /// Exits the Dialog and sets the PinStatus to Cancel.
        /// </summary>
        void Cancel_Click(object sender, RoutedEventArgs e)
        {
			try
			{
				// The attached keys are probed again so TempSerialNumber describes the key present
				// at cancel; it stays empty unless exactly one key is attached.
				int iRes = AdvSysKeyManager.PrepareWrapper(ref btnWrapper);
				tempSerialNumber = string.Empty;
				if (iRes == 1)
				{
					tempSerialNumber = btnWrapper.GetROMSerialNumString();
				}
			}
			catch
			{
				MessageBox.Show(CpsResources.Password_Update_Error, 
                                CpsResources.Password_Update_Warning, 
                                MessageBoxButton.OK, 
                                MessageBoxImage.Asterisk, 
                                MessageBoxResult.OK, 
                                m_mbOptions);
			}
			finally
			{
				// In finally so the dialog closes as a cancel even when probing the key throws.
				m_LastPinState = OperationState.PinCancel;
				DialogResult = false;
				this.Close();
			}
        }

		private void btnHelp_Click(object sender, RoutedEventArgs e)
		{
			// Built from the two-letter culture name; with "en" the file checked is BaseDirectory
			// + "Help\en\FlashHelp\AKAHelp\AKAdmin\AllTopics\Device_PIN_AKA.htm".
			String sHelpPath = "Help\\" + HelpUtility.TwoLetterCultureName + "\\FlashHelp\\AKAHelp\\AKAdmin\\AllTopics\\";
			String welcomePath = AppDomain.CurrentDomain.BaseDirectory + sHelpPath + "Device_PIN_AKA.htm";

			if (File.Exists(welcomePath))
			{
				// Any help window already open is closed before the PIN topic is shown.
				HelpUtility.CloseHelpWindowIfOpen();

				try
				{
					HelpUtility.DisplayCPSHelp("AKAdmin\\AllTopics\\Device_PIN_AKA.htm");
				}
				catch
				{
					MessageBox.Show(CpsResources.Help_Window_could_not_be_opened_the_requested_resource_is_in_use, 
									CpsResources.Help, 
									MessageBoxButton.OK, 
									MessageBoxImage.Hand, 
									MessageBoxResult.OK, 
									m_mbOptions);
				}
			}
			else
			{
				MessageBox.Show(CpsResources.Help_AKA_Not_Installed, 
								CpsResources.Help, 
								MessageBoxButton.OK, 
								MessageBoxImage.Hand, 
								MessageBoxResult.OK, 
								m_mbOptions);
			}
		}

        void chkDisablePassword_Checked(object sender, RoutedEventArgs e)
        {
            // With a password on the key, the old password box and Save stay enabled, because
            // removing the password still needs the old one.
            if (bPasswordExist)
            {
                ConfirmNewPassword.IsEnabled = false;
                NewPassword.IsEnabled = false;
                lblConfirmNewPassword.IsEnabled = false;
                lblNewPassword.IsEnabled = false;
            }
            else
            {
                // With no password, checking means nothing will be saved, so every box and Save
                // are turned off.
                ConfirmNewPassword.IsEnabled = false; 
                OldPassword.IsEnabled = false;  
                NewPassword.IsEnabled = false; 
                Save.IsEnabled = false;
                lblConfirmNewPassword.IsEnabled = false; 
                lblOldPassword.IsEnabled = false; 
                lblNewPassword.IsEnabled = false;
            }
        }

        void chkDisablePassword_UnChecked(object sender, RoutedEventArgs e)
        {
            if (bPasswordExist)
            {
                // The old password box is re-enabled only when no master key is loaded, which
                // matches the earlier rule that a master key makes it unnecessary.
                if (bMasterLoaded)
                {
                    OldPassword.IsEnabled = false;
                    lblOldPassword.IsEnabled = false;
                }
                else
                {
                    OldPassword.IsEnabled = true;
                    lblOldPassword.IsEnabled = true;
                }
                ConfirmNewPassword.IsEnabled = true;
                NewPassword.IsEnabled = true;
                lblConfirmNewPassword.IsEnabled = true;
                lblNewPassword.IsEnabled = true;
            }
            else
            {
                NewPassword.IsEnabled = true; ConfirmNewPassword.IsEnabled = true;
                lblNewPassword.IsEnabled = true; lblConfirmNewPassword.IsEnabled = true;
            }

            // Save is turned back on in both cases, undoing the Window_Loaded and
            // chkDisablePassword_Checked states that disabled it.
            if (!Save.IsEnabled)
                Save.IsEnabled = true;
        }

        /// <summary>
        /// Wrapper Method to validate the password
        /// Wrapper encapsulates all the checks and balances on the password entered
        /// </summary>
        private bool Validatepassword(PasswordBox pswdBox)
        {
            bool bResult = true;
            // A disabled box passes without checks; for example, OldPassword is disabled when a
            // master key is loaded, so it returns true.
            if (pswdBox.IsEnabled)
            {
                // On a format failure the box is cleared and focused; for NewPassword, the confirm
                // box is cleared too so the pair is entered again together.
                if (!AdvSysKeyConfigMgr.ValidatePasswordString(pswdBox))
                {
                    bResult = false;
                    pswdBox.Clear();
                    if (pswdBox.Name == "NewPassword") ConfirmNewPassword.Clear();
                    pswdBox.Focus();
                }
                else
                {
                    if (pswdBox.Name == "OldPassword")
                    {
                        string existingPassword = string.Empty;
                        // If reading the key throws, existingPassword stays empty, so any entry
                        // other than an empty one fails the comparison below after the error box.
                        try { localKey.GetPswdFromIBtn(btnWrapper, ref existingPassword); }
                        catch { MessageBox.Show(CpsResources.Password_Update_Error, 
												CpsResources.Password_Update_Warning, 
												MessageBoxButton.OK, 
												MessageBoxImage.Asterisk, 
												MessageBoxResult.OK, 
												m_mbOptions); }
                        // Lower-case comparison, so letter case in the password is ignored.
                        if (pswdBox.Password.ToLower() != existingPassword.ToLower())
                        {
                            bResult = false;
                            MessageBox.Show(CpsResources.PasswordOld_Incorrect, 
											CpsResources.Password_Update_Warning, 
											MessageBoxButton.OK, 
											MessageBoxImage.Asterisk,
											MessageBoxResult.OK, 
											m_mbOptions);
                            pswdBox.Clear();
                            pswdBox.Focus();
                        }
                    }
                    else if (pswdBox.Name == "ConfirmNewPassword")
                    {
                        // Confirm must equal NewPassword ignoring case; only the confirm box is
                        // cleared on a mismatch.
                        if (pswdBox.Password.ToLower() != NewPassword.Password.ToLower())
                        {
                            MessageBox.Show(CpsResources.Password_Mismatch, 
											CpsResources.Password_Update_Warning, 
											MessageBoxButton.OK, 
											MessageBoxImage.Asterisk, 
											MessageBoxResult.OK, 
											m_mbOptions);
                            bResult = false;
                            pswdBox.Clear();
                            pswdBox.Focus();
                        }
                    }
                }
            }
			return bResult;
        }

		/// <summary>
		/// Handles Key Down Event Handling.
		/// </summary>
		void OnPassword_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (sender is PasswordBox)
			{
				// Only unshifted top-row digits pass, so Shift+digit symbols are blocked, while
				// numeric keypad digits pass under any modifier.
				if (e.Key >= Key.D0 && e.Key <= Key.D9 && Keyboard.Modifiers == ModifierKeys.None)
				{
					e.Handled = false;
				}
				else if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
				{
					e.Handled = false;
				}
				else if ((e.Key >= Key.A) && (e.Key <= Key.F))
				{
					e.Handled = false;
				}
				else if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.End || e.Key == Key.Home || e.Key == Key.Tab || e.Key == Key.Right || e.Key == Key.Left)
				{
					e.Handled = false;
				}
				else if (e.Key == Key.Enter || e.Key == Key.Return)
				{
					//Trigger the save button click event
					Save.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
				}
				else
				{
					// Handled set to true stops every other key from reaching the password box.
					e.Handled = true;
				}
			}
		}
		#endregion
	}
}
