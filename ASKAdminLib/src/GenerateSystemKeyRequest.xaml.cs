/*
 * Shows a dialog that turns a hexadecimal system ID and a chosen key type into an XML request,
 * then writes it encrypted to a .rmc file the user picks. The request names the current Windows
 * user and embeds a public key read from an RSA key container. The constructor sets
 * culture-dependent flow direction and message box options before InitializeComponent, fills the
 * key types and makes the window its own DataContext so the markup can reach SupportedKeyTypes.
 * Save_Click validates input, builds and parses the XML, asks for a path and encrypts. Only after
 * a successful write does it report to the parent page and close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Globalization;
using System.Management;
using System.Security.Principal;
using ASK.Interface;
using System.Xml;
using Pritatro.CommonCPS.ResourceRepository;
using Forms = System.Windows.Forms;
using System.Xml.Serialization;
using AcpCryptoLib;
using CpsResources = Pritatro.CommonCPS.ResourceRepository.Resources;



namespace ASKAdminLib
{
    /// <summary>
    /// Dialog that generates an encrypted system key request file
    /// </summary>
    public partial class GenerateSystemKeyRequest : Window
    {
        /// <summary>
        /// Filled in the constructor with three key types in a fixed order; the combo box selection
        /// is later cast back to KeyType from this list's values.
        /// </summary>
        private List<KeyType> supportedKeyTypes = new List<KeyType>();
        /// <summary>
        /// Set by SetDialogCulture; passed to the validation warnings so right-to-left cultures get
        /// RtlReading message boxes.
        /// </summary>
        private MessageBoxOptions m_mbOptions;
        public GenerateSystemKeyRequest(SystemKeyManagementPage parent)
        {
            // Runs before InitializeComponent, so the window's FlowDirection and m_mbOptions are
            // set before any element is built.
            SetDialogCulture();
            // required to initialize variables             
            InitializeComponent();
            // Lets bindings declared in the markup resolve SupportedKeyTypes on this window.
            DataContext = this;
            supportedKeyTypes.Add(KeyType.ADVSystemKey);
            supportedKeyTypes.Add(KeyType.ADVWAN_KMF_Id_Key);
            supportedKeyTypes.Add(KeyType.ADVConvKey);
            // Kept only to post the success message once the request file has been written.
            this.parent = parent;
        }

        /// <summary>
        /// Returns the live list, so changes made through it affect what the dialog offers.
        /// </summary>
        public List<KeyType> SupportedKeyTypes
        {
            get
            {
                return supportedKeyTypes;
            }
        }
        private SystemKeyManagementPage parent;

        /// <summary>
        /// The Log event bubbles up the element tree from this window, and handlers receive
        /// LogEventArgs carrying an OpResult and a message.
        /// </summary>
        public static readonly RoutedEvent LogEvent = EventManager.RegisterRoutedEvent("Log", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GenerateSystemKeyRequest));
        
        // routed event
        public event RoutedEventHandler Log
        {
            add { AddHandler(LogEvent, value); }
            remove { RemoveHandler(LogEvent, value); }
        }
        public void RaiseLogEvent(OpResult result, string message)
        {
            if (LogEvent != null)
            {
                LogEventArgs args = new LogEventArgs(LogEvent, this, result, message);
                RaiseEvent(args);
            }
        }


        private void SetDialogCulture()
        {
            try
            {
                // A right-to-left UI culture switches both the layout and the message box reading
                // order; any other culture resets both to left-to-right defaults.
                if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
                {
                    this.FlowDirection = FlowDirection.RightToLeft;
                    this.m_mbOptions = MessageBoxOptions.RtlReading;
                }
                else
                {
                    this.FlowDirection = FlowDirection.LeftToRight;
                    this.m_mbOptions   = MessageBoxOptions.None;
                }
            }
            catch
            {
                // If reading the culture throws, a Log event is raised with the resource text and
                // the window keeps its default layout.
                RaiseLogEvent(OpResult.Error, CpsResources.Text_Flow_Direction_ID);
            }
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

       
        // Generate a systemKey Request Here
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Parsed only to validate the input; the request stores the original text, not this
            // number.
            int sysId;
            
            Forms.SaveFileDialog fileDialog = new Forms.SaveFileDialog();
            // The ID must be plain hex digits that fit in an int, with no "0x" prefix: "1A2F"
            // passes, "0x1A" fails, and "FFFFFFFF" passes as the bit pattern -1, while "100000000"
            // fails on overflow.
            if ( string.IsNullOrEmpty(txtBoxSysID.Text) || !int.TryParse(txtBoxSysID.Text, NumberStyles.HexNumber, CultureInfo.InvariantCulture,out sysId))
            {
                MessageBox.Show( CpsResources.Enter_System_ID, 
                                CpsResources.Generate_Advanced_Key_Request_File,
                                MessageBoxButton.OK, MessageBoxImage.Warning, 
                                MessageBoxResult.OK, m_mbOptions);
                txtBoxSysID.Focus();
                return;
            }
            // SelectedIndex is -1 when nothing has been chosen in the combo box.
            if (this.cmboSysKeyType.SelectedIndex == -1) //to check if combobox is empty
            {
                MessageBox.Show(CpsResources.Select_Key_Type,
                CpsResources.Generate_Advanced_Key_Request_File,
                MessageBoxButton.OK, MessageBoxImage.Warning,
                MessageBoxResult.OK, m_mbOptions);
                cmboSysKeyType.Focus();
                return;
            }
            try
            {
                // The combo box holds the KeyType values themselves, and the request stores the
                // selected one's integer value.
                int keyType = (int) (KeyType) cmboSysKeyType.SelectedValue;
                string loggedInUser = WindowsIdentity.GetCurrent().Name;

                string publicKey = RsaEncryptionUtil.GetPublicKeyFromContainer("SYSKEY_RSA_ENC_KEY_CONTAINER", true);

                // The request is one SystemKeyRequest root with a Requester (Name attribute,
                // PublicKey child) and a System element whose ID is the typed hex text and whose
                // Type is the key type's integer.
                string reqdata = "<?xml version=\"1.0\"?>\n" +
                                  "<SystemKeyRequest>\n";
                reqdata +=        "\t<Requester Name=\"" + loggedInUser + "\">\n";
                reqdata += "\t\t<PublicKey>";
                reqdata += "\t\t\t" + publicKey + "\n";
                reqdata += "\t\t</PublicKey>\n";
                reqdata += "\t</Requester>\n"; 
                reqdata +=         "\t<System ID=\"" + txtBoxSysID.Text + "\" Type=\"" + keyType + "\"/>\n";
                reqdata +=        " </SystemKeyRequest>\n";

                XmlDocument doc = new XmlDocument();
                // Parsing the built text into an XmlDocument is the step that can reject it; any
                // exception here or later lands in the catch below.
                doc.LoadXml(reqdata);

                // The FileInfo is used only to split the default name into Name and Extension for
                // the dialog; no file is touched.
                FileInfo fileInfo = new FileInfo("SystemkeyRequest.rmc");
                // The save dialog opens in the current user's profile folder.
                string initialDir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                // Place the filename in the dialog's text box.
                fileDialog.InitialDirectory = initialDir;
                fileDialog.FileName = fileInfo.Name;
                fileDialog.DefaultExt = fileInfo.Extension;
                fileDialog.AddExtension = true;
                fileDialog.Filter = CpsResources.System_Key_Request_Files;
                // Displays a SaveFileDialog so the user can save the request at selected folder 
                if (fileDialog.ShowDialog() == Forms.DialogResult.OK)
                {
                    // Forces the .rmc extension whatever the user typed, so "req.txt" is saved as
                    // "req.rmc".
                    fileDialog.FileName = System.IO.Path.ChangeExtension(fileDialog.FileName, ".rmc");
                    AesCryptoUtil cryptoUtil = new AesCryptoUtil();
                    // Encryption and writing to disk are both done by AesCryptoUtil from the
                    // parsed document.
                    cryptoUtil.EncryptXMLDoc(doc, fileDialog.FileName);
                }
                else
                {
                    // Cancelling the save dialog leaves this window open and reports nothing to
                    // the parent.
                    return;
                }
            }
            catch (Exception)
            {
                // Show the exception. 
                MessageBox.Show(CpsResources.Cannot_Generate_SystemKey_Request_File);
                // On any failure the dialog stays open so the user can correct the input and
                // retry.
                return;
            }
            
            // Reached only after a successful write; the final path is formatted into the parent's
            // success message.
            parent.AddMessageToMessageBox(OpResult.Success, string.Format(CpsResources.System_Key_Request_Generated_Successfully, fileDialog.FileName));
            Close();
            
        }

        /// <summary>
        /// Maps localized column-header text back to a KeyType; an unrecognized non-empty string
        /// yields ADVSystemKey, and null or empty shows a warning and also returns ADVSystemKey.
        /// </summary>
        private KeyType ConvertBackToKeyType(string selectedStringValue)
        {
            KeyType selectedKeyType = KeyType.ADVSystemKey;

            if (!string.IsNullOrEmpty(selectedStringValue))
            {
                if (selectedStringValue == CpsResources.Adv_System_Key_Column_Header_ID)
                {
                    selectedKeyType = KeyType.ADVSystemKey;
                }
                else if (selectedStringValue == CpsResources.Adv_WACN_Key_Column_Header_ID)
                {
                    selectedKeyType = KeyType.ADVWAN_KMF_Id_Key;
                }
                else if (selectedStringValue == CpsResources.Adv_Conventional_Key_Column_Header_ID)
                {
                    selectedKeyType = KeyType.ADVConvKey;
                }
            }
            else
            {
                MessageBox.Show( CpsResources.Invalid_KeyType_Selection );
                return selectedKeyType;
            }
            return selectedKeyType;
        }

        /// <summary>
        /// Closes without writing anything or reporting to the parent.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }



    }
}
