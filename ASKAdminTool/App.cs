using System;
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

            Window mainWindow = new Window();
            mainWindow.Title = "Advanced System Key Administration";
            mainWindow.Content = new ASKAdminMainPage();
            new App().Run(mainWindow);
        }
    }
}
