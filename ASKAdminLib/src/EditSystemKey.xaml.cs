/*
 * Edits one row of the system key list. The constructor looks up the access record named by the
 * key's access level and hosts a PageAccessLevelEditor for it in the frame. Save_Click checks the
 * name and expiry, then asks that editor for the access record. It writes the key through
 * SecurityDocument and swaps the row in the parent's list for a new AzUISystemKeyPermission. Each
 * failure is reported in the parent's message box and keeps the page open; only a successful save
 * or Cancel navigates back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ASK.Core;
using AzMan.EntityModel;
using AppResources = Pritatro.CommonCPS.ResourceRepository.Resources;

namespace ASKAdminLib
{
    /// <summary>
    /// Edits the name, expiry and access level of a stored system key.
    /// </summary>
    public partial class EditSystemKey : Page
    {
        /// <summary>
        /// Save_Click finds this exact instance in the parent's list by IndexOf in order to replace
        /// it.
        /// </summary>
        public AzUISystemKeyPermission rec;

        private SystemKeyManagementPage parent;

        private PageAccessLevelEditor accessLevelEditorPage;

        public EditSystemKey(SystemKeyManagementPage parent, AzUISystemKeyPermission rec)
        {
            InitializeComponent();
            this.parent = parent;
            this.rec = rec;

            // The parent is also passed as the editor's device access level checker, so a level
            // that the attached device holds is locked.
            accessLevelEditorPage = new PageAccessLevelEditor(parent, SecurityDocument.GetAccessRecord(rec.DBObject.AzAccessLevel.Name));
            // The range fields' log lines go to the screen's message list.
            accessLevelEditorPage.AddHandler(Controls.UCRangeField.LogEvent, new RoutedEventHandler(parent.EventMessage_Log));
            // As after loading a master key, the access level can be changed only with the key's master loaded.
            accessLevelEditorPage.permissionsButtonsSection.IsEnabled = rec.IsMasterLoaded;
            accessLevelEditorPage.ExpCpgFunction.IsEnabled = rec.IsMasterLoaded;
            accessLevelEditorPage.permissionsCpgFieldsSection.IsEnabled = rec.IsMasterLoaded;
            frameSysKey.Navigate(accessLevelEditorPage);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            string name = txtBoxSysKeyName.Text.Trim();
            // An unchecked or indeterminate (null) box both count as false.
            bool neverExpires = chkBoxNeverExpires.IsChecked == true;
            // A locked date (an imported key, or no master loaded) stays as stored.
            DateTime? expDate = dpExpirationDate.IsEnabled ? dpExpirationDate.SelectedDate : rec.ExpirationDate;
            // The name is trimmed first, so a name of only spaces is rejected like an empty one.
            if (name.Length == 0)
            {
                parent.AddMessageToMessageBox(OpResult.Error, AppResources.Enter_System_Key_Name);
                return;
            }
            if (!neverExpires && expDate == null)
            {
                parent.AddMessageToMessageBox(OpResult.Error, AppResources.You_must_select_an_expiration_date);
                return;
            }

            // Null means a checked range field holds an invalid range; the editor has already
            // logged that error, so nothing more is shown here.
            AccessRecord accessRecord = accessLevelEditorPage.GetAccessRecord();
            if (accessRecord == null)
            {
                return;
            }

            AzSystemKeyPermission sysKeyPerm = null;
            try
            {
                sysKeyPerm = SecurityDocument.UpdateSystemKeyPermissionToDB(rec.DBObject, name, accessRecord, neverExpires, expDate);
            }
            catch (Exception ex)
            {
                // Only an exception whose message equals the already-in-database resource text
                // gets the specific message with the name; any other exception gets the generic
                // failure.
                if (ex.Message == AppResources.Exported_System_Key_Already_In_Database)
                    parent.AddMessageToMessageBox(OpResult.Error, string.Format(AppResources.System_Key_Already_In_Database, name));
                else
                    parent.AddMessageToMessageBox(OpResult.Error, AppResources.Operation_Failed);
                return;
            }
            // A null result from the update is treated as a failure, just like an exception.
            if (sysKeyPerm == null)
            {
                parent.AddMessageToMessageBox(OpResult.Error, AppResources.Operation_Failed);
                return;
            }
            // Replacing the row shows the saved values in the list.
            parent.SystemKeyPermissionList[parent.SystemKeyPermissionList.IndexOf(rec)] = new AzUISystemKeyPermission(sysKeyPerm);
            // The new row has IsValid true and IsExpired recomputed from its date, while
            // IsMasterLoaded starts false because this constructor does not set it.
            parent.AddMessageToMessageBox(OpResult.Success, string.Format(AppResources.System_Key_Successfully_Updated, name));
            NavigationService.GoBack();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
