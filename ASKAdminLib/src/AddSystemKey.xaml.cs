/*
 * Saves a new system key built from a loaded master key, or in export mode writes it to an
 * encrypted file for a requester. Save_Click checks the name and expiry and gives the key the
 * unlimited access record. It then either calls ExportSystemKey or stores the key through
 * SecurityDocument and adds it to the parent page's list. Export builds the key XML with an inner
 * hash, encrypts SystemKey for the requester's RSA key, hashes that into Metadata and AES-encrypts
 * the file.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using ASK.Core;
using ASK.Interface;
using AzMan.EntityModel;
using AcpCryptoLib;
using Forms = System.Windows.Forms;
using AppResources = Pritatro.CommonCPS.ResourceRepository.Resources;

namespace ASKAdminLib
{
    /// <summary>
    /// Adds a system key made from a loaded master key or, in export mode, writes it to a file for the
    /// requester of a system key request.
    /// </summary>
    public partial class AddSystemKey : Page
    {
        /// <summary>
        /// Read only when exportSysKey is true: the name goes into the Requester element, and
        /// rsaPublicKey is the RSA public key XML that SystemKey is encrypted for.
        /// </summary>
        public string requesterName;
        public string rsaPublicKey;
        public bool exportSysKey = false;

        private SystemKeyManagementPage parent;

        public AddSystemKey(SystemKeyManagementPage parent)
        {
            InitializeComponent();
            this.parent = parent;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            string name = txtBoxSysKeyName.Text.Trim();
            // Only an explicitly checked box counts; unchecked or indeterminate means the key
            // expires and needs a date.
            bool neverExpires = chkBoxNeverExpires.IsChecked == true;
            if (name.Length == 0)
            {
                parent.AddMessageToMessageBox(OpResult.Error, AppResources.Enter_System_Key_Name);
                return;
            }
            if (!neverExpires && dpExpirationDate.SelectedDate == null)
            {
                parent.AddMessageToMessageBox(OpResult.Error, AppResources.You_must_select_an_expiration_date);
                return;
            }

            // A key made from a master key has the master's unlimited access until its level is edited.
            AccessRecord accessRecord = SecurityDocument.GetAccessRecord(AppResources.Unlimited_Access_ID);
            if (exportSysKey)
            {
                ExportSystemKey(name, accessRecord);
                return;
            }

            // Outside export mode the key takes its system ID and key type from the master key
            // chosen in the combo box; no choice is reported as no master key loaded.
            KeyDataRecord masterKey = cmboSysId.SelectedItem as KeyDataRecord;
            if (masterKey == null)
            {
                parent.AddMessageToMessageBox(OpResult.Error, AppResources.No_Advanced_System_Key_loaded_Attach_IButton);
                return;
            }
            AzSystemKeyPermission sysKeyPerm = null;
            try
            {
                sysKeyPerm = SecurityDocument.AddSystemKeyPermissionToDB(name, masterKey.SystemID, masterKey.KeyType, accessRecord,
                                                                         neverExpires, dpExpirationDate.SelectedDate, (int)KeyDataSource.IBUTTON_IMPORT);
            }
            catch (Exception ex)
            {
                // SecurityDocument refuses a duplicate by throwing a plain Exception with this
                // resource text, so the message text is what tells a duplicate from any other
                // failure.
                if (ex.Message == AppResources.Exported_System_Key_Already_In_Database)
                    parent.AddMessageToMessageBox(OpResult.Error, string.Format(AppResources.System_Key_Already_In_Database, name));
                else
                    parent.AddMessageToMessageBox(OpResult.Error, AppResources.Adding_system_key_to_database_failed);
                return;
            }
            if (sysKeyPerm == null)
            {
                parent.AddMessageToMessageBox(OpResult.Error, AppResources.Adding_system_key_to_database_failed);
                return;
            }
            // The stored key gets the access level with its AccessLevel_ID from the parent's list,
            // or null if none matches, before it is wrapped for the on-screen list.
            sysKeyPerm.AzAccessLevel = parent.AccessLevelList.Where(p => p.ID == sysKeyPerm.AccessLevel_ID).FirstOrDefault();
            parent.SystemKeyPermissionList.Add(new AzUISystemKeyPermission(sysKeyPerm));
            parent.AddMessageToMessageBox(OpResult.Success, string.Format(AppResources.System_Key_Successfully_Added, name));
            NavigationService.GoBack();
        }

        /// <summary>
        /// Writes the exported key file: the SystemKey element encrypted for the requester's public
        /// key, its hash in Metadata, and the whole document encrypted with AES.
        /// </summary>
        private void ExportSystemKey(string name, AccessRecord accessRecord)
        {
            Forms.SaveFileDialog fileDialog = new Forms.SaveFileDialog();
            fileDialog.Filter = AppResources.Generated_Key_File_Filter;
            fileDialog.FileName = name;
            if (fileDialog.ShowDialog() != Forms.DialogResult.OK)
            {
                return;
            }
            try
            {
                // ID and Type are written in decimal, as the import reads them.
                int keyType = (int)KeyType.ADVConvKey;
                // The type comes from the displayed text: the system key header gives 0, the WACN
                // header gives 1, and any other text gives ADVConvKey, 2.
                if (txtBoxSysKeyType.Text == AppResources.Adv_System_Key_Column_Header_ID)
                    keyType = (int)KeyType.ADVSystemKey;
                else if (txtBoxSysKeyType.Text == AppResources.Adv_WACN_Key_Column_Header_ID)
                    keyType = (int)KeyType.ADVWAN_KMF_Id_Key;

                XmlDocument doc = new XmlDocument();
                // SystemKeyContainer holds Metadata and then SystemKey, which holds Requester,
                // System, the access record and HashCode in that order.
                XmlElement container = (XmlElement)doc.AppendChild(doc.CreateElement("SystemKeyContainer"));
                XmlElement metadata = (XmlElement)container.AppendChild(doc.CreateElement("Metadata"));
                XmlElement systemKey = (XmlElement)container.AppendChild(doc.CreateElement("SystemKey"));
                XmlElement requester = (XmlElement)systemKey.AppendChild(doc.CreateElement("Requester"));
                requester.SetAttribute("Name", requesterName);
                XmlElement system = (XmlElement)systemKey.AppendChild(doc.CreateElement("System"));
                system.SetAttribute("Name", name);
                // The ID box holds hex: "1A" is written as "26".
                system.SetAttribute("ID", Convert.ToInt32(txtBoxSysKeyID.Text, 16).ToString());
                system.SetAttribute("Type", keyType.ToString());
                system.SetAttribute("ExpirationDate", dpExpirationDate.SelectedDate.Value.ToString("s", CultureInfo.InvariantCulture));
                // A new GUID per export makes each exported key distinct even for the same name
                // and ID.
                system.SetAttribute("GUID", Guid.NewGuid().ToString());
                XmlDocument recordDoc = new XmlDocument();
                recordDoc.LoadXml(accessRecord.ToXMLString());
                XmlNode record = systemKey.AppendChild(doc.ImportNode(recordDoc.DocumentElement, true));
                // The inner hash covers the Requester, System and access record markup joined in
                // that order. It is computed before encryption, so it travels inside the encrypted
                // element.
                systemKey.AppendChild(doc.CreateElement("HashCode")).InnerText = HashUtil.Hash(requester.OuterXml + system.OuterXml + record.OuterXml);

                XmlEncryptionUtil.EncryptXmlDoc(doc, "SystemKey", rsaPublicKey);
                // SystemKey is now an EncryptedData element; Metadata, outside it, gets the hash
                // of that element's text, the wrapped session key and cipher text.
                metadata.SetAttribute("HashCode", HashUtil.Hash(doc.GetElementsByTagName("EncryptedData")[0].InnerText));
                // The whole document, Metadata included, is written AES-encrypted over any file of
                // the chosen name.
                new AesCryptoUtil().EncryptXMLDoc(doc, fileDialog.FileName);
            }
            catch
            {
                parent.AddMessageToMessageBox(OpResult.Error, AppResources.Operation_Failed);
                return;
            }
            parent.AddMessageToMessageBox(OpResult.Success, string.Format(AppResources.System_Key_Successfully_Exported, fileDialog.FileName));
            NavigationService.GoBack();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
