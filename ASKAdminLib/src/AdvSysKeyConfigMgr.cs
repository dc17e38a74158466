/*
 * Administers hardware key devices reached through a MultiBtnWrapper: it reads a key into a
 * HardwareKey, writes key data records back, formats or erases device files, and changes the
 * device password. PrepareWrapper scans the USB ports and leaves the wrapper open on the device
 * only when exactly one is attached. FormatIbtnOperation relies on it to read the serial number
 * before formatting. Several helpers compare KeyDataRecord collections by SystemID and KeyType to
 * find duplicates, missing access levels or missing master records. Message boxes use
 * right-to-left options chosen from the UI culture at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;
using System.Globalization;
using System.Threading;
using RMIBtnWrapperLib;
using ASK.Core;
using ASK.Interface;
using Pritatro.CommonCPS.ResourceRepository;

namespace ASKAdminLib
{
    public sealed class AdvSysKeyConfigMgr
    {
        // Private Fields
        MultiBtnWrapper btnWrapper;
        /// <summary>
        /// PrepareWrapper scans ports from this value through INT_USB_MAX_PORT_NUM inclusive, 14
        /// ports in all. Because scanning starts at 2, a stored port of 0 can safely mean "none
        /// found yet".
        /// </summary>
        readonly short INT_USB_MIN_PORT_NUM = 2;
        readonly short INT_USB_PORT_TYPE = 6;
        readonly short INT_USB_MAX_PORT_NUM = 15;
        private string serialNumber;
        private string keyFamily;
        private string keyType;
        private DateTime expirationDate;

        /// <summary>
        /// Computed once in the constructor from the current thread's UI culture, so a later
        /// culture change on the thread is not reflected in the dialogs this instance shows.
        /// </summary>
        private System.Windows.MessageBoxOptions m_mbOptions;

        // Public Properties
        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }
        public string KeyFamily
        {
            get { return keyFamily; }
            set { keyFamily = value; }
        }
        public string KeyType
        {
            get { return keyType; }
            set { keyType = value; }
        }
        public DateTime ExpirationDate
        {
            get { return expirationDate; }
            set { expirationDate = value; }
        }
        // Contructor
        public AdvSysKeyConfigMgr()
        {
            // Methods below that take a wrapper parameter named btnWrapper use that parameter, not
            // this field, because the parameter hides it.
            btnWrapper = new MultiBtnWrapper();
            SetDialogCulture();
        }

        private void SetDialogCulture()
        {
            try
            {
                // Right-to-left cultures get right-aligned, RTL-reading message boxes. If reading
                // the culture throws, the catch leaves m_mbOptions at its default value, None.
                if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft == true)
                    this.m_mbOptions = System.Windows.MessageBoxOptions.RightAlign | System.Windows.MessageBoxOptions.RtlReading;
                else
                    this.m_mbOptions = System.Windows.MessageBoxOptions.None;
            }
            catch
            {
            }
        }

        /// <summary>
        /// LoadKey()Read and process the button information 
        /// </summary>
        /// <returns></returns>
        /// 
        public bool LoadKey(MultiBtnWrapper spIBtnWrapper, AccessLevelDataRecordSet RsAccess, bool bValidatePassword, out HardwareKey hKey, out StatusMsg statusMsg, bool bASKCalling, bool bAddAccessLevel)
        {
            // The key object is created before reading, so the caller always gets a HardwareKey
            // even when ReadiBtnKey returns false. The upgrade and password flags it sets by
            // reference are not passed back to the caller.
            hKey = new HardwareKey();
            bool isUpgradeNeeded = true;
            bool isPasswordValid = true;
            bool isKeyLoaded = false;
            try
            {
                isKeyLoaded = hKey.ReadiBtnKey(spIBtnWrapper, true, bValidatePassword, RsAccess, ref isUpgradeNeeded, ref isPasswordValid, out statusMsg, bASKCalling, bAddAccessLevel);
            }
            catch (Exception ex)
            {
                // Any exception from the read reaches the caller, and statusMsg is then not
                // returned.
                throw ex;
            }
            return isKeyLoaded;
        }

        /// <summary>
        /// Each element is cast to HardwareKey, so a collection holding another IKeyRecord type
        /// throws InvalidCastException. An empty collection returns false.
        /// </summary>
        public bool CheckDuplicateiButtonDeviceKey(ObservableCollection<IKeyRecord> coll, HardwareKey item)
        {
            bool bKeyPresent = false;
            foreach (IKeyRecord eachItem in coll)
            {
                if (((HardwareKey)eachItem).SerialNumber == item.SerialNumber)
                {
                    bKeyPresent = true;
                    break;
                }
            }
            return bKeyPresent;
        }

        /// <summary>
        /// A record counts as a duplicate only when SystemID and KeyType both match. For example,
        /// the same SystemID with a different KeyType is not a duplicate.
        /// </summary>
        public bool checkForDuplicateKey(ObservableCollection<KeyDataRecord> coll, KeyDataRecord item)
        {
            bool bKeyPresent = false;
            foreach (IKeyDataRecord eachItem in coll)
            {
                if (eachItem.SystemID == item.SystemID && eachItem.KeyType == item.KeyType)
                {
                    bKeyPresent = true;
                    break;
                }
            }
            return bKeyPresent;
        }

        /// <summary>
        /// Removes only the first matching record. The break right after Remove is required,
        /// because continuing to enumerate a collection after changing it throws
        /// InvalidOperationException.
        /// </summary>
        public void removeDuplicateKey(ref ObservableCollection<KeyDataRecord> coll, KeyDataRecord item)
        {
            foreach (KeyDataRecord eachItem in coll)
            {
                if (eachItem.SystemID == item.SystemID && eachItem.KeyType == item.KeyType)
                {
                    coll.Remove(eachItem);
                    break;
                }
            }
        }

        public bool checkAccessLevelAssigned(ObservableCollection<KeyDataRecord> coll)
        {
            // Starts true, so an empty collection counts as fully assigned. The first record with
            // a null AccessLevel makes the result false.
            bool bAccessLevelAssigned = true;
            foreach (KeyDataRecord eachItem in coll)
            {
                if (eachItem.AccessLevel == null)
                {
                    bAccessLevelAssigned = false;
                    break;
                }
            }
            return bAccessLevelAssigned;
        }

        /// <summary>
        /// FormatIButton() - Format the button on asking user for confirmation
        ///                   to preserve old data if any
        /// </summary>
        /// <returns></returns>
        public bool FormatIbtnOperation(short daysToFinalExpiration, DateTime expirationDate, ref string message, IKeyRecord key, MultiBtnWrapper btnWrapper, bool keyIsFormatted, ref string tempSerialNumber)
        {
            // The device is formatted only when the answer is Yes and the serial number just read
            // equals tempSerialNumber. Deletion and InitButton act on the btnWrapper parameter,
            // while myWrapper serves only to read the serial number and is closed on every path.
            bool opSuccessful = true;
            MessageBoxResult btnFormatResult = MessageBoxResult.No;
            string btnFile = null;
            // Stays empty when PrepareWrapper finds zero devices or more than one, because the
            // serial number is read only when the count is exactly 1.
            string serialNumber = "";
            MultiBtnWrapper myWrapper = new MultiBtnWrapper();

            try
            {
                // A key that is not yet formatted skips the prompt and is treated as if the user
                // had answered Yes.
                if (keyIsFormatted == false)
                {
                    btnFormatResult = MessageBoxResult.Yes;
                }
                else
                {
                    // An expired key, with a negative DaysToExpiration, of version 5 or later gets
                    // the expired-device wording. Every other formatted key gets the plain
                    // reformat prompt. Both prompts default to Yes.
                    if (((HardwareKey)key).DaysToExpiration < 0 && ((HardwareKey)key).Version >= 5)
                    {
                        btnFormatResult = System.Windows.MessageBox.Show(String.Format(Resources.Do_you_want_to_reformat_expired_device), Resources.Warning_Id, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes, m_mbOptions);
                    }
                    else
                    {
                        btnFormatResult = System.Windows.MessageBox.Show(String.Format(Resources.Do_you_want_to_reformat_device), Resources.Warning_Id, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes, m_mbOptions);
                    }
                }

                //before formatting get the serial number
                if (PrepareWrapper(ref myWrapper) == 1)
                    serialNumber = myWrapper.GetROMSerialNumString();

                if (btnFormatResult == MessageBoxResult.Yes)
                {
                    // On a mismatch, tempSerialNumber is updated to the serial number just read,
                    // so a repeat call on the same device passes this check. For example, if
                    // tempSerialNumber is "" and the device reads "X", the first call fails and
                    // stores "X", and the next call proceeds.
                    if (tempSerialNumber != serialNumber)
                    {
                        message = Resources.Password_Serial_Number_Mismatch;
                        tempSerialNumber = serialNumber;
                        opSuccessful = false;
                        myWrapper.CloseButton();
                        return opSuccessful;
                    }

                    //order of file deletion is important to prevent indexing
                    btnFile = "KEYS.0";
                    // Each file is deleted only if it exists, so a device that lacks some of these
                    // files is still formatted without error.
                    if (btnWrapper.DoesFileExist(btnFile))
                        btnWrapper.DeleteFile(btnFile);
                    btnFile = "DATA.0";
                    if (btnWrapper.DoesFileExist(btnFile))
                        btnWrapper.DeleteFile(btnFile);
                    btnFile = "OTAP.0";
                    if (btnWrapper.DoesFileExist(btnFile))
                        btnWrapper.DeleteFile(btnFile);
                    btnFile = "MASK.0";
                    if (btnWrapper.DoesFileExist(btnFile))
                        btnWrapper.DeleteFile(btnFile);

                    ((HardwareKey)key).InitButton(btnWrapper, daysToFinalExpiration, expirationDate);
                    opSuccessful = true;
                    message = Resources.Formatting_device_completed_successfully;
                }
                else
                {
                    opSuccessful = false;
                    message = Resources.Device_not_reformatted;
                    // Declining also records the current serial number, so a later format of the
                    // same device does not fail the serial check.
                    tempSerialNumber = serialNumber;
                }
                myWrapper.CloseButton();
            }
            catch (System.Exception)
            {
                // Any exception, including Device_not_found from PrepareWrapper or a failed
                // deletion, becomes this generic message and a false result.
                message = Resources.ID_FormatDeviceFailed;
                opSuccessful = false;
                myWrapper.CloseButton();
            }
            return opSuccessful;
        }

        /// <summary>
        /// WriteKeys() - Write the button
        /// </summary>
        /// <returns></returns>
        public bool WriteKeysToDevice(MultiBtnWrapper tempbtnWrapper, ObservableCollection<KeyDataRecord> keyRec, bool bValidatePin, out StatusMsg statusMessage)
        {
            // A new HardwareKey receives copies of the record references. Its write uses the
            // system-wide access level set from Global.m_persistentData, not a set passed in by
            // the caller.
            IKeyRecord key = new HardwareKey();
            AccessLevelDataRecordSet RsAccess = Global.m_persistentData.SystemWideACLRecSet;
            bool writeButtonPassed = true;
            bool bOperationSuccessful = false;

            try
            {
                foreach (KeyDataRecord keyDataRecord in keyRec)
                {
                    key.KeyDataList.Add(keyDataRecord);
                }
                // writeButtonPassed is updated by reference but not returned, so only the boolean
                // result and statusMessage reach the caller.
                bOperationSuccessful = ((HardwareKey)key).WriteiBtnKey(tempbtnWrapper, ref writeButtonPassed, bValidatePin, 1, OpenMode.BTN_NO_FUNCTION, RsAccess, out statusMessage);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bOperationSuccessful;
        }

        /// <summary>
        /// Prepares iButton wrapper, removes any button handles from the wrapper
        /// </summary>
        /// <param name="btnWrapper"> created wrapper</param>
        /// <returns>Returns the number of devices found</returns>
        public int PrepareWrapper(ref MultiBtnWrapper btnWrapper)
        {
            // deviceCount totals devices across every scanned port. productIndex keeps the first
            // port where any device was found.
            int deviceCount = 0;
            short productIndex = 0;
            bool success = false;

            try
            {
                btnWrapper.PortType = INT_USB_PORT_TYPE; //Port to use is an iButton USB. 6 -> One-Wire USB (DS1410E only)

                // CreateButton must come before the port loop, because each port's search runs on
                // the handle it creates.
                btnWrapper.CreateButton();
                for (short portNum = INT_USB_MIN_PORT_NUM; portNum <= INT_USB_MAX_PORT_NUM; portNum++) //Smart Card USB comes up on port 1
                {
                    try
                    {
                        btnWrapper.PortNumber = portNum;
                        success = btnWrapper.FindFirstBtn(255); // Look for all iButton types. Will return FALSE if no more devices are detected.
                        if (success == true)
                        {
                            // FindNextBtn walks the remaining devices on the same port until it
                            // returns false. This leaves the search cursor past the last device,
                            // which the finally block corrects.
                            while (success == true)
                            {
                                deviceCount++;
                                if (productIndex == 0)
                                {
                                    productIndex = portNum;
                                }
                                success = btnWrapper.FindNextBtn();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        btnWrapper.CloseButton();
                        // A failure on one port closes the wrapper and stops the whole scan. The
                        // outer catch then wraps this exception again, so the caller sees
                        // Device_not_found with nested inner exceptions.
                        throw new Exception(Resources.Device_not_found, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                btnWrapper.CloseButton();
                throw new Exception(Resources.Device_not_found, ex);
            }
            finally
            {
                // The wrapper stays open only for exactly one device. Zero or several devices
                // close it, and the count tells the caller which case occurred.
                if (deviceCount != 1)
                {
                    btnWrapper.CloseButton();
                }
                else // restore the cursor 
                {
                    // The wrapper is re-pointed at the single device. For example, with one device
                    // on port 4, the loop ends with the cursor past it, and here port 4 is
                    // selected and FindFirstBtn finds it again.
                    btnWrapper.PortNumber = productIndex;
                    btnWrapper.FindFirstBtn(255);
                }
            }

            return deviceCount;
        }

        /// <summary>
        /// SetPassword() - Function to update the Hardware key password.
        /// </summary>
        /// <returns></returns>
        public uint SetPassword(HardwareKey hkey, ref MultiBtnWrapper theWrapper, ref ObservableCollection<KeyDataRecord> masterKeys, ref string tempSerialNum)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            bool bState = true;
            uint retValue = 0;
            if (hkey.IsPasswordUpgradeNeeded)
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
                MessageBoxResult result = System.Windows.MessageBox.Show(Resources.Password_Update_To_Latest_Version, Resources.Password_Update_Warning, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes, m_mbOptions);
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                // Declining the upgrade prompt returns the cancel code without opening the
                // password window.
                if (result == MessageBoxResult.No)
                {
                    bState = false;
                    retValue = StatusCode.E_SET_PIN_CANCEL;
                }
            }
            if (bState == true)
            {
                SetPassword setPasswordWindow = new SetPassword(hkey, theWrapper, ref masterKeys);
                setPasswordWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                System.Windows.Input.Mouse.OverrideCursor = null;
                // ShowDialog returns true only on success. False and null both take the cancel
                // branch.
                bool? setPassState = setPasswordWindow.ShowDialog();
                if (setPassState == true)
                {
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    //when PIN is cancelled in the middle of operation
                    tempSerialNum = setPasswordWindow.TempSerialNumber;
                    try
                    {
                        // The new password is written through the same wrapper the window used.
                        // Any exception shows an error box and returns the failed code instead of
                        // propagating.
                        hkey.UpdatePassword(theWrapper, setPasswordWindow.NewPassword.Password);
                        retValue = StatusCode.E_SET_PIN_SUCCESS;
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show(Resources.Password_Update_Error, Resources.Password_Update_Warning, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, m_mbOptions);
                        retValue = StatusCode.E_ERROR_SET_PIN_FAILED;
                    }
                    finally
                    {
                        System.Windows.Input.Mouse.OverrideCursor = null;
                    }
                }
                else//user has cancelled the operation
                {
                    // A LastPinState other than PinCancel or PinFailed leaves retValue at 0. In
                    // both branches tempSerialNum is copied from the window, so the caller can
                    // detect a device swap.
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    //SetPassword Window handles the Cancel so just return TS PIN Canceled value
                    if (setPasswordWindow.LastPinState == ASKAdminLib.SetPassword.OperationState.PinCancel)
                        retValue = StatusCode.E_SET_PIN_CANCEL;
                    //PIN FAIL received so retain the same PIN
                    //SetPassword Window handles the PIN FAIL sreen so just return PIN Canceled value
                    if (setPasswordWindow.LastPinState == ASKAdminLib.SetPassword.OperationState.PinFailed)
                        retValue = StatusCode.E_ERROR_SET_PIN_FAILED;
                    //when PIN is cancelled in the middle of operation
                    tempSerialNum = setPasswordWindow.TempSerialNumber;
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }
            }
            System.Windows.Input.Mouse.OverrideCursor = null;
            return retValue;
        }

        public bool IsMasterLoadedForMyKey(HardwareKey hKey, ref ObservableCollection<KeyDataRecord> masterKeys)
        {
            // Returns true only if every record in the key's KeyDataList has a master record with
            // the same SystemID and KeyType. A null or empty master list, a null key, a null list
            // or an empty list all give false.
            bool bMasterFound = false;
            if (masterKeys == null || masterKeys.Count < 1)
            {
                return bMasterFound;
            }
            if (hKey != null && hKey.KeyDataList != null)
            {
                foreach (IKeyDataRecord eachItem in hKey.KeyDataList)
                {
                    foreach (IKeyDataRecord masterRecord in masterKeys)
                    {
                        // For example, with key records A and B and masters holding only A: A
                        // matches and the inner loop breaks with true. B finds no match, so the
                        // flag ends false and the outer loop stops.
                        if (masterRecord.SystemID == eachItem.SystemID && masterRecord.KeyType == eachItem.KeyType)
                        {
                            bMasterFound = true;
                            break;
                        }
                        else
                        {
                            // The reset on each non-match means the flag reflects only the record
                            // being searched when the inner loop runs out without a match.
                            bMasterFound = false;
                        }
                    }
                    if (bMasterFound == false)
                    {
                        break;
                    }
                }
            }
            return bMasterFound;
        }

        /// <summary>
        /// Password Validations - Not empty: 6 <= length <=10: Accept; otherwise, Reject
        /// </summary>
        /// <param name="pswd"></param>
        /// <returns></returns>
        public static bool ValidatePasswordString(System.Windows.Controls.PasswordBox pswd)
        {
            bool isValid = true;
            int passwordLen = pswd.Password.Length;
            // The method is static and cannot use m_mbOptions, so it computes its own options from
            // the current culture. Unlike the constructor, it throws ThreadStateException if the
            // culture cannot be read.
            MessageBoxOptions mbOption = MessageBoxOptions.None;

            try
            {
                if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft == true)
                    mbOption = System.Windows.MessageBoxOptions.RightAlign | System.Windows.MessageBoxOptions.RtlReading;
                else
                    mbOption = System.Windows.MessageBoxOptions.None;
            }
            catch
            {
                throw new ThreadStateException(Resources.Text_Flow_Direction_ID);
            }


            // Accepted lengths are 6 through 10 inclusive. For example, 5 characters is too short,
            // 11 is too long, and 10 is accepted.
            if (passwordLen == 0)
            {
                isValid = false;
                // The message is chosen by the control's Name. A PasswordBox with any other name
                // is still rejected, but without a message.
                if (pswd.Name.Equals("OldPassword"))
                    System.Windows.MessageBox.Show(Resources.PasswordOld_Is_Empty, Resources.Password_Update_Warning, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, mbOption);
                else if (pswd.Name.Equals("NewPassword"))
                    System.Windows.MessageBox.Show(Resources.PasswordNew_Is_Empty, Resources.Password_Update_Warning, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, mbOption);
                else if (pswd.Name.Equals("ConfirmNewPassword"))
                    System.Windows.MessageBox.Show(Resources.PasswordConfirmNew_Is_Empty, Resources.Password_Update_Warning, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, mbOption);
            }
            else if (passwordLen < 6)
            {
                isValid = false;
                if (pswd.Name.Equals("OldPassword"))
                    System.Windows.MessageBox.Show(Resources.PasswordOld_Too_Short, Resources.Password_Update_Warning, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, mbOption);
                else if (pswd.Name.Equals("NewPassword"))
                    System.Windows.MessageBox.Show(Resources.PasswordNew_Too_Short, Resources.Password_Update_Warning, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, mbOption);
                else if (pswd.Name.Equals("ConfirmNewPassword"))
                    System.Windows.MessageBox.Show(Resources.PasswordConfirmNew_Too_Short, Resources.Password_Update_Warning, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, mbOption);
            }
            else if (passwordLen > 10)
            {
                isValid = false;
                if (pswd.Name.Equals("OldPassword"))
                    System.Windows.MessageBox.Show(Resources.PasswordOld_Too_Long, Resources.Password_Update_Warning, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, mbOption);
                else if (pswd.Name.Equals("NewPassword"))
                    System.Windows.MessageBox.Show(Resources.PasswordNew_Too_Long, Resources.Password_Update_Warning, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, mbOption);
                else if (pswd.Name.Equals("ConfirmNewPassword"))
                    System.Windows.MessageBox.Show(Resources.PasswordConfirmNew_Too_Long, Resources.Password_Update_Warning, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, mbOption);
            }

            return isValid;
        }

        /// <summary>
        /// Character Validations - Accepts hexadecimal digits and control characters
        /// </summary>
        /// <param name="nChar"></param>
        /// <returns></returns>
        private static bool ValidateChar(char nChar)
        {
            // Accepts hexadecimal digits in either case plus any character below space, such as
            // backspace. For example, 'G' is rejected and '\b' is accepted.
            if ((nChar >= '0' && nChar <= '9') // 0 - 9;
                || (nChar >= 'A' && nChar <= 'F') // A - F;
                || (nChar >= 'a' && nChar <= 'f') // a - f;
                || nChar < ' ')
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Implement the interim solution to update the applicaiton files, customer option files and mask file,
        /// if license file version is different from the device.
        /// </summary>
        /// <param name="statusMsg"></param>
        public bool UpdateDeviceFileVersions(ref MultiBtnWrapper btnWrapper, ref HardwareKey localKey, out StatusMsg statusMsg)
        {
            bool isCpsKeyUpdated = true;
            // The out parameter is assigned up front because the refresh-only path never sets it.
            // That path returns true with this DeviceError status, which has empty text.
            statusMsg = new StatusMsg(AskStatusType.DeviceError, "", 0);
            try
            {
                ObservableCollection<KeyDataRecord> keyRec = new ObservableCollection<KeyDataRecord>();
                foreach (KeyDataRecord eachrec in localKey.KeyDataList)
                {
                    keyRec.Add(eachrec);
                }

                // Keys that have records are rewritten in full with PIN validation off. A key with
                // no records only has its MASK file layout refreshed.
                if (keyRec.Count > 0)
                    isCpsKeyUpdated = WriteKeysToDevice(btnWrapper, keyRec, false, out statusMsg);
                else
                    localKey.RefreshMASKFileLayout(btnWrapper);
            }
            catch (Exception ex)
            {
                isCpsKeyUpdated = false;
                // The result is set to false, but the exception is rethrown, so the caller never
                // sees that value.
                throw ex;
            }
            return isCpsKeyUpdated;
        }

        public void EraseData(ref MultiBtnWrapper btnWrapper)
        {
            string btnFile = string.Empty;
            // Files are deleted in the same order as in FormatIbtnOperation. A failed deletion
            // is passed on to the caller.
            try
            {
                btnFile = "KEYS.0";
                // Unlike FormatIbtnOperation, no serial-number check or InitButton follows, so the
                // device is left without these files.
                if (btnWrapper.DoesFileExist(btnFile))
                    btnWrapper.DeleteFile(btnFile);
                btnFile = "DATA.0";
                if (btnWrapper.DoesFileExist(btnFile))
                    btnWrapper.DeleteFile(btnFile);
                btnFile = "OTAP.0";
                if (btnWrapper.DoesFileExist(btnFile))
                    btnWrapper.DeleteFile(btnFile);
                btnFile = "MASK.0";
                if (btnWrapper.DoesFileExist(btnFile))
                    btnWrapper.DeleteFile(btnFile);
            }
            catch
            {
                throw;
            }
        }

    }
}
