/*
 * This dialog is owned by the system key page's window. It closes with DialogResult true only
 * after a name that is not blank is entered; otherwise it shows a message and puts focus back in
 * the name box.
 */
using System.Windows;
using CpsResources = Pritatro.CommonCPS.ResourceRepository.Resources;

namespace ASKAdminLib
{
    /// <summary>
    /// Asks for the name under which an exported system key is imported.
    /// </summary>
    public partial class ImportExportedSystemKey : Window
    {
        public ImportExportedSystemKey(SystemKeyManagementPage parent)
        {
            InitializeComponent();
            Owner = Window.GetWindow(parent);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (txtBoxSysKeyName.Text.Trim().Length == 0)
            {
                MessageBox.Show(CpsResources.Enter_System_Key_Name);
                txtBoxSysKeyName.Focus();
                return;
            }
            DialogResult = true;
        }
    }
}
