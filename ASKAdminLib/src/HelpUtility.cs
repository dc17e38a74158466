/*
 * Manages one shared help window for the whole application and resolves help and tutorial pages
 * from folders built once in the static constructor. The folder paths depend on the current
 * culture's two-letter language code. DisplayCPSHelp and DisplayCPSTutorials reuse the current
 * window unless it has been closed, and otherwise create a new one. Each falls back to a home page
 * when the requested file is missing. CloseHelpWindowIfOpen drops the shared reference so the next
 * display call builds a fresh window.
 */
using System;
using System.IO;
using System.Globalization;
using Pritatro.CommonCPS.ResourceRepository;

namespace ASKAdminLib
{
    /// <summary>
    /// Help Utility Class
    /// </summary>
    public static class HelpUtility
    {
        /// <summary>
        /// The single help window shared by all callers; it is replaced whenever it is found closed
        /// or is closed through CloseHelpWindowIfOpen.
        /// </summary>
        private static HelpWindow helpWnd;

        public static String HelpRootDirRelative;
        public static String HelpRootDir;
        public static String TutorialRootDirRelative;
        public static String TutorialRootDir;

        private static String twoLetterCultureName;

        /// <summary>
        /// Two Letter Culture Name
        /// </summary>
        public static String TwoLetterCultureName
        {
            get
            {
                return twoLetterCultureName;
            }
        }

        /// <summary>
        /// Static Constructor
        /// </summary>
        static HelpUtility()
        {
            // Uses CurrentCulture, not CurrentUICulture, so an "en" culture gives the folder
            // Help\en\FlashHelp\AKAHelp\ under the base directory.
            twoLetterCultureName = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            HelpRootDirRelative = @"Help\" + twoLetterCultureName + @"\FlashHelp\AKAHelp\";
            HelpRootDir = AppDomain.CurrentDomain.BaseDirectory + HelpRootDirRelative;

            TutorialRootDirRelative = @"zzTutorials\";
            // Tutorials live under the help folder, so they also follow the culture's language.
            TutorialRootDir = AppDomain.CurrentDomain.BaseDirectory + HelpRootDirRelative + TutorialRootDirRelative;

        }

        /// <summary>
        /// Returns an existing help window if its open.
        /// If help window is closed (closed = hidden, not just closed) returns a new help window.
        /// </summary>
        public static HelpWindow GetHelpWindow()
        {
            // A window whose IsClosed flag is set cannot be shown again, so a new one is created
            // in its place.
            if (helpWnd != null && !helpWnd.IsClosed)
            {
                return helpWnd;
            }

            helpWnd = new HelpWindow();
            return helpWnd;
        }

        /// <summary>
        /// Load help window with a specified resource
        /// </summary>
        /// <param name="fragment">resource requested</param>
        public static void DisplayCPSHelp(string fragment)
        {
            helpWnd = GetHelpWindow();
            if (helpWnd != null)
            {
                string filePath = string.Empty;
                string htmlPath = string.Empty;

                if (fragment != null)
                {
                    // The fragment is used twice: as a file path to check that it exists, and as
                    // an anchor after AKA.htm. For example, "AKAdmin\AllTopics\X.htm" is checked
                    // as a file and loaded as AKA.htm#AKAdmin\AllTopics\X.htm.
                    filePath = HelpRootDir + fragment;
                    htmlPath = "file:///" + HelpRootDir + @"AKA.htm#" + fragment;
                    // A missing topic falls back to the AKA.htm home page without an anchor.
                    if (!File.Exists(filePath))
                    {
                        filePath = HelpRootDir + @"AKA.htm";
                        htmlPath = @"file:///" + filePath;
                    }
                }
                else
                {
                    filePath = HelpRootDir + @"AKA.htm";
                    htmlPath = @"file:///" + filePath;
                }

                // If even AKA.htm is absent, nothing is shown and no error is reported.
                if (File.Exists(filePath))
                {
                    helpWnd.Go(htmlPath);
                    helpWnd.Show();
                    helpWnd.Focus();
                }
            }
        
        }

        /// <summary>
        /// Close the Help Window if already open
        /// </summary>
        public static void CloseHelpWindowIfOpen()
        {
            if (helpWnd != null && helpWnd.IsWindowBeingDisplayed )
            {
                helpWnd.CloseWindow();
                // Clearing the reference makes the next GetHelpWindow call create a new window.
                helpWnd = null;
            }
        }

        /// <summary>
        /// Loads shortened help window in proper format for tutorial display, based on old resource files
        /// </summary>
        public static void DisplayCPSTutorials(string tutorialName)
        {
            helpWnd = GetHelpWindow();
            if (helpWnd != null)
            {
                string filePath = string.Empty;
                string htmlPath = string.Empty;

                if (tutorialName != null)
                {
                    filePath = TutorialRootDir + tutorialName;
                    htmlPath = @"file:///" + filePath;
                }
                // A null name or a missing tutorial file falls back to the tutorial home page.
                if (tutorialName == null || !File.Exists(filePath))
                {
                    filePath = TutorialRootDir+@"Tutorial_Home\Homepage.htm";
                    htmlPath = @"file:///" + filePath;
                }

                if (File.Exists(filePath))
                {
                    helpWnd.Go(htmlPath);
                    helpWnd.Show();
                    helpWnd.Focus();
                }
                else
                {
                    // With no tutorial pages installed at all, the general help home page is shown
                    // instead.
                    DisplayCPSHelp(null);
                }
            }
        }
    }
}
