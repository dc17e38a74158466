/*
 * Backs a WPF page that lists system key permissions in a grid and lets the user add, edit or
 * delete them. The add and edit handlers build an AddSystemKey or EditSystemKey page, pass it this
 * page's DataContext, fill in and enable its fields, and then navigate to it through the nearest
 * enclosing Frame. Delete asks for confirmation, removes each selected key from the database and
 * then from the parent page's SystemKeyPermissionList. Selection mistakes and failures are
 * reported through the bubbling Log routed event. Message box options come from the UI culture,
 * set when the page is constructed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Win32;
using ASK.Core;
using ASK.Interface;
using ResourceRepository = Pritatro.CommonCPS.ResourceRepository;

namespace ASKAdminLib
{
    /// <summary>
    /// Interaction logic for SystemKeyListPage.xaml
    /// </summary>
    public partial class SystemKeyListPage : Page
    {
        #region vars
        /// <summary>
        /// Bubbling routed event that carries status and error messages up the element tree, so an
        /// ancestor with a Log handler can show or record them.
        /// </summary>
        public static readonly RoutedEvent LogEvent =
            EventManager.RegisterRoutedEvent("Log", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(SystemKeyListPage));

        /// <summary>
        /// Reading-order options for message boxes, chosen once by SetDialogCulture; the delete
        /// confirmation dialog uses them.
        /// </summary>
        MessageBoxOptions m_mbOptions;
        /// <summary>
        /// Owning management page, whose SystemKeyPermissionList and MasterkeysList the handlers
        /// read and change, and which is handed on to the add and edit pages.
        /// </summary>
        SystemKeyManagementPage parent;
        #endregion

        #region Event Handeling
        /// <summary>
        /// Routes subscriptions through the element's routed-handler store, so handlers registered
        /// on ancestors for LogEvent also receive these messages.
        /// </summary>
        public event RoutedEventHandler Log
        {
            add { AddHandler(LogEvent, value); }
            remove { RemoveHandler(LogEvent, value); }
        }

        /// <summary>
        /// Wraps the result and message in LogEventArgs and raises it from this page, so it bubbles
        /// to ancestors.
        /// </summary>
        public void RaiseLogEvent(OpResult result, String message)
        {
            if (LogEvent == null)
            {
                return;
            }

            LogEventArgs args = new LogEventArgs(LogEvent, this, result, message);
            this.RaiseEvent(args);
        }
        #endregion
        /// <summary>
        /// Culture is applied before InitializeComponent, so FlowDirection and the message box
        /// options are set before the XAML content is built.
        /// </summary>
        public SystemKeyListPage(SystemKeyManagementPage parentPage)
        {
            SetDialogCulture();
            InitializeComponent();
            parent = parentPage;
        }

        #region Internal Methods
        private string GetNow()
        {
            return FormatDateTime(DateTime.Now);
        }

        /// <summary>
        /// Builds an unpadded hour with two-digit minutes and seconds; for example 9 h 5 min 7 s
        /// gives "9:05:07" and 14 h 30 min 0 s gives "14:30:00".
        /// </summary>
        private string FormatDateTime(DateTime date)
        {
            string minute = "";
            string second = "";

            int hr = date.TimeOfDay.Hours;

            minute = date.TimeOfDay.Minutes.ToString();
            second = date.TimeOfDay.Seconds.ToString();
            if (minute.Length < 2)
            {
                minute = minute.Insert(0, "0");
            }

            if (second.Length < 2)
            {
                second = second.Insert(0, "0");
            }

            return hr.ToString() + ":" + minute + ":" + second;
        }

        /// <summary>
        /// Depth-first search of the visual tree below obj; returns the first descendant of the
        /// requested type, or null when no descendant matches.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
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

        /// <summary>
        /// A right-to-left UI culture mirrors the page and makes message boxes right-aligned with
        /// RTL reading; any exception is logged rather than thrown.
        /// </summary>
        private void SetDialogCulture()
        {
            //Following try catch handles globalization
            try
            {
                if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
                {
                    this.FlowDirection = FlowDirection.RightToLeft;
                    m_mbOptions = MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign;
                }
                else
                {
                    this.FlowDirection = FlowDirection.LeftToRight;
                    m_mbOptions = MessageBoxOptions.None;
                }
            }
            catch
            {
                RaiseLogEvent(OpResult.Error, ResourceRepository.Resources.Text_Flow_Direction_ID);
            }
        }


        /// <summary>
        /// Queries WMI for the computer's total physical memory and divides it by 2^30 bytes to get
        /// GiB. Under 2 GiB, it changes the page width and sets it back, which invalidates layout
        /// and makes WPF measure and arrange the page again. Exceptions, including WMI failures,
        /// are swallowed.
        /// </summary>
        private void RefreshUIForWindows7OS()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new
                ManagementObjectSearcher("Select * From Win32_ComputerSystem"))
                using (ManagementObjectCollection mObjects = searcher.Get())
                foreach (ManagementObject mObject in mObjects)
                {
                    if (Convert.ToDouble(mObject["TotalPhysicalMemory"]) / 1.073741824e+009 < 2)
                    {
                        this.Width += 2;
                        this.Width -= 2;
                        break;
                    }

                }
            }
            catch
            { }
        }   
        #endregion

        /// <summary>
        /// Every grid sort triggers the low-memory layout refresh.
        /// </summary>
        private void AdvKeyDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            RefreshUIForWindows7OS();
        }

        /// <summary>
        /// The new page shares this page's DataContext, and a system ID is picked from the combo
        /// box instead of typed into the text box.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            AddSystemKey addSystemKey = new AddSystemKey(parent);
            addSystemKey.DataContext = this.DataContext;
            addSystemKey.txtBoxSysKeyID.Visibility = Visibility.Collapsed;
            addSystemKey.cmboSysId.Visibility = Visibility.Visible;
            NavigateToPage(addSystemKey);
        }
        /// <summary>
        /// Deletes each selected key on its own, so one failure does not stop the rest. Only
        /// DbUpdateException is caught here; other exceptions leave the method.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // ToList copies the selection, so the loop does not depend on the grid's selection
            // while keys are removed from the parent's list.
            List<AzUISystemKeyPermission> selectedItemsList = AdvKeyDataGrid.SelectedItems.Cast<AzUISystemKeyPermission>().ToList();

            if (selectedItemsList == null || selectedItemsList.Count == 0)
            {
                RaiseLogEvent(OpResult.Error, ResourceRepository.Resources.Delete_System_Key_Permission);
                return;
            }
            // The three newline characters fill the resource string's format slots, and No is the
            // default button, so pressing Enter cancels.
            if (MessageBox.Show(string.Format(ResourceRepository.Resources.Delete_System_Key_Data, '\n', '\n', '\n'), ResourceRepository.Resources.Delete_System_Key,
                MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No, m_mbOptions) == MessageBoxResult.No)
            {
                return;
            }

            foreach (AzUISystemKeyPermission obj in selectedItemsList)
            {
                bool deleteFailed = true;
                try
                {
                    SecurityDocument.DeleteSystemKeyPermissionToDB(obj.DBObject.ID);
                    deleteFailed = false;
                }
                catch (DbUpdateException keyProblem)
                {
                    // A key still referenced elsewhere gets its own message; any other database
                    // update error gets the general one, and both name the key.
                    if (SqlErrorDefinition.IsRecordInUse(keyProblem))
                    {
                        RaiseLogEvent(OpResult.Error, string.Format(ResourceRepository.Resources.System_key_cannot_be_deleted, obj.Name));
                    }
                    else
                    {
                        RaiseLogEvent(OpResult.Error, string.Format(ResourceRepository.Resources.System_key_cannot_be_deleted_error, obj.Name));
                    }
                    deleteFailed = true;
                }
                finally
                {
                    // The key leaves the parent's list only when its database delete succeeded.
                    if (!deleteFailed && parent.SystemKeyPermissionList != null)
                    {
                        parent.SystemKeyPermissionList.Remove(obj);
                    }
                }
            }

        }
        /// <summary>
        /// Editing needs exactly one selected row. None and more than one are each logged with
        /// their own message and nothing opens.
        /// </summary>
        private void OnEditSysKeyClick(object sender, RoutedEventArgs e)
        {
            List<AzUISystemKeyPermission> selectedItemsList = AdvKeyDataGrid.SelectedItems.Cast<AzUISystemKeyPermission>().ToList();

            if (selectedItemsList == null || selectedItemsList.Count == 0)
            {
                RaiseLogEvent(OpResult.Error, ResourceRepository.Resources.Edit_System_Key_Permissions);
                return;
            }

            if (selectedItemsList.Count > 1)
            {
                RaiseLogEvent(OpResult.Error, ResourceRepository.Resources.Edit_One_System_Key);
                return;
            }

            AzUISystemKeyPermission editableSystemKey = selectedItemsList[0];

            if (editableSystemKey != null && parent != null)
            {
                // Stores on the key whether a master record with the same KeyType and SystemID is
                // loaded, for the edit page's use.
                editableSystemKey.IsMasterLoaded = this.IsMasterLoadedForMyKey(editableSystemKey, parent.MasterkeysList);
                EditSystemKey editSystemKey = new EditSystemKey(parent, editableSystemKey);
                editSystemKey.DataContext = this.DataContext;
                editSystemKey.txtBoxSysKeyName.Text = editableSystemKey.Name;
                // The system ID is shown in uppercase hexadecimal, for example 255 becomes "FF".
                editSystemKey.txtBoxSysKeyID.Text = editableSystemKey.SystemID.ToString("X");
                editSystemKey.txtBoxSysKeyType.Text = editableSystemKey.KeyType.ToString();
                editSystemKey.chkBoxNeverExpires.IsChecked = editableSystemKey.NeverExpires;
                // For imported rows, disable all Date & Date-controlling fields.
                if (editableSystemKey.Source == KeyDataSource.FILE_IMPORT)
                {
                    editSystemKey.dpExpirationDate.IsEnabled = false;
                    editSystemKey.chkBoxNeverExpires.IsEnabled = false;
                }
                else // For database created (non-imported) rows, set fields & enabledness from row data.
                {
                    if (editableSystemKey.NeverExpires)
                    {
                        // A never-expiring key leaves the date unselected and only opens the
                        // calendar on tomorrow.
                        editSystemKey.dpExpirationDate.DisplayDate = DateTime.Today.AddDays(1);
                    }
                    else
                    {
                        DateTime? exp = editableSystemKey.ExpirationDate;
                        // Only an expiration date after today is preselected. A past or current
                        // date leaves the picker empty, so the old date is not offered again.
                        if (exp.Value.Date > DateTime.Today.Date)
                        {
                            editSystemKey.dpExpirationDate.SelectedDate = editableSystemKey.ExpirationDate.Value;
                            editSystemKey.dpExpirationDate.DisplayDate = editableSystemKey.ExpirationDate.Value;
                        }
                    }

                    // The name, date and never-expires fields are editable only when a matching
                    // master record is loaded; otherwise all three are disabled.
                    if (this.IsMasterLoadedForMyKey(editableSystemKey, parent.MasterkeysList) == false)
                    {
                        // Individual system keys derived from masters must match master values for all Date & Date-controlling fields.
                        // Disable them.
                        editSystemKey.txtBoxSysKeyName.IsEnabled = false;
                        editSystemKey.dpExpirationDate.IsEnabled = false;
                        editSystemKey.chkBoxNeverExpires.IsEnabled = false;
                    }
                    else
                    {
                        editSystemKey.txtBoxSysKeyName.IsEnabled = true;
                        editSystemKey.dpExpirationDate.IsEnabled = true;
                        editSystemKey.chkBoxNeverExpires.IsEnabled = true;
                    }
                }
                NavigateToPage(editSystemKey);
            }
            else
            {
                RaiseLogEvent(OpResult.Error, ResourceRepository.Resources.Edit_System_Key_Permissions);
            }
        }

        /// <summary>
        /// Returns true only when masterKeys has a record whose KeyType and SystemID both equal the
        /// key's. A null or empty list, or a null key, gives false.
        /// </summary>
        public bool IsMasterLoadedForMyKey(AzUISystemKeyPermission systemKey, ObservableCollection<KeyDataRecord> masterKeys)
        {
            if (masterKeys == null || masterKeys.Count < 1)
            {
                return false;
            }
            if (systemKey == null)
            {
                return false;
            }
            KeyDataRecord myKey = (from p in masterKeys
                                   where p.KeyType == systemKey.KeyType && p.SystemID == systemKey.SystemID
                                   select p).FirstOrDefault<KeyDataRecord>();
            if (myKey != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Climbs at most 10 visual parents to find a hosting Frame and navigates it to the page.
        /// If no Frame is found within that range, it logs a navigation failure instead.
        /// </summary>
        private void NavigateToPage(Page page)
        {
            DependencyObject currentPage = this;
            int tryCount = 10;
            int currentTry = 0;

            Frame frameControl = null;
            while (frameControl == null && currentTry < tryCount)
            {
                currentPage = VisualTreeHelper.GetParent(currentPage);
                frameControl = currentPage as Frame;
                if (frameControl != null)
                    break;
                currentTry++;
            }

            if (frameControl != null)
            {
                frameControl.Navigate(page);
            }
            else
            {
                RaiseLogEvent(OpResult.Error, ResourceRepository.Resources.Page_Navigation_Failed);
            }
        }

        /// <summary>
        /// Handles the Unloaded event and takes no action.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
