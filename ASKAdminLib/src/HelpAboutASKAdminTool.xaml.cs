/*
 * About dialog that sets its layout direction from the UI culture and shows the product version
 * read from ASKAdminTool.exe in the application's base directory.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Pritatro.CommonCPS.ResourceRepository;
using System.Globalization;

namespace ASKAdminLib
{
    /// <summary>
    /// About Dialog
    /// </summary>
    public partial class HelpAboutASKAdminTool : Window
    {
        /// <summary>
        /// constructor
        /// </summary>
        public HelpAboutASKAdminTool()
        {
            SetDialogCulture();
            InitializeComponent();
            // Getting the version info of an executable file. 
            FileVersionInfo fileVerInfo = FileVersionInfo.GetVersionInfo(AppDomain.CurrentDomain.BaseDirectory + @"\ASKAdminTool.exe");
           
            // ProductVersion comes from the executable's version resource, so the label shows the
            // tool's version rather than this library's.
            Version.Content = fileVerInfo.ProductVersion.ToString();
        }

        /// <summary>
        /// Any exception while reading the culture is swallowed, leaving the default flow
        /// direction.
        /// </summary>
        private void SetDialogCulture()
        {
            try
            {
                if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
                {
                    this.FlowDirection = FlowDirection.RightToLeft;
                }
                else
                {
                    this.FlowDirection = FlowDirection.LeftToRight;
                }
            }
            catch { }
        }

        /// <summary>
        /// The OK button only closes the dialog.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
