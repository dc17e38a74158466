using System;
using System.IO;
using System.Windows;
using ASKAdminLib;

namespace ASKAdminTool
{
    /// <summary>
    /// The system key admin tool: makes the folder of the preferences file, then shows the
    /// main page in a window.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            // The folder of the preferences file, which the System Key Management page and the
            // Preferences dialog read and write.
            Directory.CreateDirectory(Path.GetDirectoryName(SystemKeyManagementPage.m_PreferencesFile));

            Window mainWindow = new Window();
            mainWindow.Title = "Advanced System Key Administration";
            mainWindow.Content = new ASKAdminMainPage();
            new App().Run(mainWindow);
        }
    }
}
