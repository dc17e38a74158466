using System;
using System.IO;
using System.Windows;
using ASK.Core;
using ASKAdminLib;

namespace ASKAdminTool
{
    /// <summary>
    /// The system key admin tool: sets up the session state that the pages read, then shows the
    /// main page in a window.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            // SecurityDocument's master keys and access levels start empty with the session; the
            // System Key Management page loads the access levels and keys when it opens.
            Global.m_persistentData = new PersistentData();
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
