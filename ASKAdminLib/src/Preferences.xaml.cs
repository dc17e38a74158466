namespace ASKAdminLib
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.Win32;
    using Pritatro.CommonCPS.ResourceRepository;
    using System.Diagnostics.CodeAnalysis;

    using Control = System.Windows.Controls.Control;
    using CpsResources = Pritatro.CommonCPS.ResourceRepository.Resources;

    /// <summary>
    ///     Preferences dialog.  User may select the language and the theme of the application
    /// </summary>
    /// <remarks>
    ///     Preferences dialog.  User may select the language and the theme of the application
    ///     and whether results are exported to CSV.  The selections are saved to the preferences file.
    /// </remarks>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This is only an initialization routine")]
    public partial class Preferences : Window
    {
        /// <summary>Routed event used to log messages</summary>
        public static readonly RoutedEvent LogEvent = EventManager.RegisterRoutedEvent("Log", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Preferences));

        /// <summary>Modality options for the message boxes</summary>
        private MessageBoxOptions m_mbOptions = MessageBoxOptions.None;

        /// <summary>Theme that was selected by the user - default is Silver</summary>
        public string m_strTheme = "Silver";

        //Default theme is Silver

        /// <summary>Localized name of the theme that was selected by the user</summary>
        public string m_strThemeLocalized = CpsResources.Silver_ID;

        /// <summary>List of available Themes for the UI</summary>
        public List<string> m_ThemesList = new List<string>();

        /// <summary>Language settings that was selected by the user - default is English</summary>
        public string m_strLangSelection = string.Empty;

        /// <summary>List of available languages for the UI</summary>
        public List<string> m_LanguageList = new List<string>();

        /// <summary>Application Name</summary>
        private readonly string APPLICATION_NAME = CpsResources.Application_Name;

        /// <summary>Preference file</summary>
        public static readonly string m_PreferencesFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\Pritatro\\SysKeyAdmin\\AKAData.txt";

        /// <summary>Export to CSV ststus</summary>
        public bool m_bExport;

        /// <summary>
        ///     Initializes a new instance of the <see cref="Preferences" /> class.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "String resources are retrieved in the function that actually calls MessageBox.Show")]
        public Preferences()
        {
            // Default values
            this.m_strLangSelection = CpsResources.English_Language_ID;

            // Set the culture information language
            this.SetDialogCulture();

            // Build the Preferences UI
            this.InitializeComponent();
            // The lists are filled before the selection is made; an empty combo box would leave
            // the selection at index 0.
            this.AddLanguageSelectionStrings();
            this.InitializeLanguageSelection();
            this.AddThemeSelectionStrings();
            this.m_strTheme = "Silver";
            this.InitializeThemeSelection();
            this.m_bExport = false;
            this.InitializeExportSelection();
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="Preferences" /> class.
        /// </summary>
        /// <param name="strLang">Language string</param>
        /// <param name="strTheme">Themes string</param>
        /// <param name="bExport">Export to CSV status</param>
        /// <remarks>This constructor is called by the main Admin Key App to retrieve values from this dialog</remarks>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "String resources are retrieved in the function that actually calls MessageBox.Show")]
        public Preferences(string strLang, string strTheme, bool bExport)
        {
            // Default values
            this.m_strLangSelection = this.MapCultureNameToSelection(strLang, false);

            // Set the culture information language
            this.SetDialogCulture();

            // Build the Preferences UI
            this.InitializeComponent();
            // The combo lists must be filled before the Initialize calls, because those calls
            // search the combo items for the current selection.
            this.AddLanguageSelectionStrings();
            this.InitializeLanguageSelection();
            this.AddThemeSelectionStrings();
            // The selection starts on the theme passed in.
            this.m_strTheme = strTheme;
            this.InitializeThemeSelection();
            // This must be set before InitializeExportSelection, which copies it into the check
            // box.
            this.m_bExport = bExport;
            this.InitializeExportSelection();
        }

        #region event log raises

        /// <summary>
        ///     Occurs when an event is logged.
        /// </summary>
        public event RoutedEventHandler Log
        {
            add { this.AddHandler(LogEvent, value); }
            remove { this.RemoveHandler(LogEvent, value); }
        }

        #endregion

        /// <summary>
        ///     Call to raise the Log event.
        /// </summary>
        /// <param name="result">Success Fail or Warning</param>
        /// <param name="message">String indicating the details to be displayed</param>
        [SuppressMessage("Microsoft.Xaml", "CA1200:AvoidCrefTagsInTextSpans", Justification = "Crefs are used for xml doc autogeneration")]
        public void RaiseLogEvent(OpResult result, string message)
        {
            if (LogEvent != null)
            {
                // The event bubbles from this window, so handlers added through Log receive the
                // result and the message.
                var eventData = new LogEventArgs(LogEvent, this, result, message);
                this.RaiseEvent(eventData);
            }
        }

        /// <summary>
        ///     Dispose of objects contained in this class
        /// </summary>
        public void Dispose()
        {
            // After this the language fields are empty, so the instance should not be read for a
            // selection again.
            this.m_strLangSelection = string.Empty;
            // Remove all previous Languages from the list
            while (this.m_LanguageList.Count > 0)
            {
                string strLanguages = this.m_LanguageList[0];
                this.m_LanguageList.Remove(strLanguages);
            }

            // Items were added directly rather than through ItemsSource, so they can be removed
            // one at a time here.
            while (this.adCmbLanguages.Items.Count > 0)
            {
                this.adCmbLanguages.Items.RemoveAt(0);
            }
        }

        /// <summary>
        ///     Add to ListBox the available languages for appication
        /// </summary>
        private void AddLanguageSelectionStrings()
        {
            // Add to internal list the language strings and then add to the combo list
            // Note, culture info names cannot contain spaces!
            this.m_LanguageList.Add(CpsResources.English_Language_ID);
            // The order here sets the combo indexes, and English must stay first because an
            // unmatched language selects index 0.
            this.m_LanguageList.Add(CpsResources.French_Language_ID);
            this.m_LanguageList.Add(CpsResources.Spanish_Language_ID);
            this.m_LanguageList.Add(CpsResources.Portuguese_Language_ID);
            this.m_LanguageList.Add(CpsResources.Hebrew_Language_ID);
            this.m_LanguageList.Add(CpsResources.Russian_Language_ID);
            this.m_LanguageList.Add(CpsResources.Chinese_Language_ID);
            this.m_LanguageList.Add(CpsResources.Arabic_Language_ID);

            foreach (string strLang in this.m_LanguageList)
            {
                this.adCmbLanguages.Items.Add(strLang);
            }
        }

        /// <summary>
        ///     Set the culture language information and text flow direction based on selected culture information
        ///     Occurs when user selects Language tab from main UI
        /// </summary>
        /// <exception cref="CultureNotFoundException">
        ///     Occurs when culture information language is not found in ISO  639-1
        ///     language code list
        /// </exception>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "String resources are retrieved in the function that actually calls MessageBox.Show")]
        private void SetDialogCulture()
        {
            try
            {
                // This must run before InitializeComponent and before any message box appears.
                // m_mbOptions is passed to every MessageBox.Show in this dialog so that
                // right-to-left cultures get right-aligned text.
                if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
                {
                    this.FlowDirection = FlowDirection.RightToLeft;
                    this.m_mbOptions = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
                }
                else
                {
                    this.FlowDirection = FlowDirection.LeftToRight;
                    this.m_mbOptions = MessageBoxOptions.None;
                }
            }
            catch
            {
                // The handler is attached only after construction, so a failure logged here while
                // the constructor runs may reach no handler.
                this.RaiseLogEvent(OpResult.Error, CpsResources.Text_Flow_Direction_ID);
            }
        }

        /// <summary>
        ///     Save to disk the settings for language selected, theme and export to CSV
        /// </summary>
        /// <param name="strLang">string for language</param>
        /// <param name="strTheme">string for theme</param>
        /// <param name="bExportSetting">bool for export</param>
        /// <returns>returns false if there is an error and true otherwise</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The writing and parsing of the file is not critical - just move on if there is a failure")]
        private bool SavePreferencesFile(string strLang, string strTheme, bool bExportSetting)
        {
            bool bRetVal = false;

            // The file stores the two-letter culture code, not the localized display name, so the
            // value survives a change of interface language; an unrecognised name is written
            // unchanged.
            strLang = this.MapCultureNameToSelection(strLang, true);

            try
            {
                // If there is a file, erase it, then create a new in it's place
                if (File.Exists(m_PreferencesFile))
                {
                    // The old file is deleted first, so a failure between here and the write
                    // leaves no preferences file at all.
                    File.Delete(m_PreferencesFile);
                }

                // Save to disk the current settings - for future calls
                using (FileStream s =
                    File.Open(m_PreferencesFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                {
                    // Write the new values
                    byte[] bData = new UTF8Encoding(true).GetBytes(strLang + ", " + strTheme + ", " + bExportSetting.ToString());
                    s.Write(bData, 0, bData.Length);
                    s.Close();
                    bRetVal = true;
                }
            }
            catch
            {
                bRetVal = false;
            }

            return bRetVal;
        }

        /// <summary>
        ///     Add to ListBox the available themes for the application
        /// </summary>
        private void AddThemeSelectionStrings()
        {
            // Add to internal list the theme strings and then add to the combo list
            this.m_ThemesList.Add(CpsResources.Silver_ID);
            // The order here sets the combo index that each theme gets; Silver is first, so it is
            // the fallback at index 0.
            this.m_ThemesList.Add(CpsResources.Black_Id);
            this.m_ThemesList.Add(CpsResources.Police_Id);
            this.m_ThemesList.Add(CpsResources.Fire_Id);
            this.m_ThemesList.Add(CpsResources.Military_Id);
            this.m_ThemesList.Add(CpsResources.Full_Color);

            foreach (string strThemes in this.m_ThemesList)
            {
                this.adCmbThemes.Items.Add(strThemes);
            }
        }

        /// <summary>
        ///     Highlight the language set by the user
        /// </summary>
        private void InitializeLanguageSelection()
        {
            int nComboIndex = 0;
            int nIndex = 0;

            nIndex = this.adCmbLanguages.Items.Count;
            // The search runs from the last item back to the first, and setting nIndex to 0 ends
            // the loop at the first match found. With no match, the index stays 0, which is
            // English because English is added to the list first.
            while (nIndex > 0)
            {
                string strCurrent = this.adCmbLanguages.Items.GetItemAt(nIndex - 1).ToString();
                --nIndex;
                if (strCurrent == this.m_strLangSelection)
                {
                    nComboIndex = nIndex;
                    nIndex = 0;
                }
            }
            this.adCmbLanguages.SelectedIndex = nComboIndex;
        }

        /// <summary>
        ///     Returns the two letter ISO culture name for user selected langauges
        /// </summary>
        /// <param name="strInput">string value of two letter ISO code</param>
        /// <param name="bDirection">T = from selection, false = to selection</param>
        /// <returns>output string value</returns>
        /// <remarks>this method is used to translate from ISO Language code to language selection mapping and vice versa</remarks>
        /// <exception cref="CultureNotFoundException">
        ///     Occurs when culture information language is not found in ISO  639-1
        ///     language code list
        /// </exception>
        private string MapCultureNameToSelection(string strInput, bool bDirection)
        {
            string strRetVal = strInput;

            // When false, a two-letter code becomes the localized language name shown in the combo
            // box. When true, the name becomes a code. Input that matches nothing is returned as
            // it came in.
            if (bDirection == false)
            {
                // These tests are separate ifs, not else-ifs. If two resources held the same text,
                // the last matching test would win.
                if (strInput == "ru")
                {
                    strRetVal = CpsResources.Russian_Language_ID;
                }

                if (strInput == "es")
                {
                    strRetVal = CpsResources.Spanish_Language_ID;
                }

                if (strInput == "zh")
                {
                    strRetVal = CpsResources.Chinese_Language_ID;
                }

                if (strInput == "fr")
                {
                    strRetVal = CpsResources.French_Language_ID;
                }

                if (strInput == "he")
                {
                    strRetVal = CpsResources.Hebrew_Language_ID;
                }

                if (strInput == "pt")
                {
                    strRetVal = CpsResources.Portuguese_Language_ID;
                }

                if (strInput == "en")
                {
                    strRetVal = CpsResources.English_Language_ID;
                }

                if (strInput == "ar")
                {
                    strRetVal = CpsResources.Arabic_Language_ID;
                }
            }
            else
            {
                if (strInput == CpsResources.Russian_Language_ID)
                {
                    strRetVal = "ru";
                }

                if (strInput == CpsResources.Spanish_Language_ID)
                {
                    strRetVal = "es";
                }

                if (strInput == CpsResources.Chinese_Language_ID)
                {
                    strRetVal = "zh";
                }

                if (strInput == CpsResources.French_Language_ID)
                {
                    strRetVal = "fr";
                }

                if (strInput == CpsResources.Hebrew_Language_ID)
                {
                    strRetVal = "he";
                }

                if (strInput == CpsResources.Portuguese_Language_ID)
                {
                    strRetVal = "pt";
                }

                if (strInput == CpsResources.English_Language_ID)
                {
                    strRetVal = "en";
                }

                if (strInput == CpsResources.Arabic_Language_ID)
                {
                    strRetVal = "ar";
                }
            }

            return strRetVal;
        }

        /// <summary>Highlight the theme selected by the user</summary>
        private void InitializeThemeSelection()
        {
            int nComboIndex = 0;
            int nIndex = 0;

            // Show the current theme
            if (this.m_strTheme == "Black")
            {
                this.m_strThemeLocalized = CpsResources.Black_Id;
            }
            else if (this.m_strTheme == "Police")
            {
                this.m_strThemeLocalized = CpsResources.Police_Id;
            }
            else if (this.m_strTheme == "Fire")
            {
                this.m_strThemeLocalized = CpsResources.Fire_Id;
            }
            else if (this.m_strTheme == "Military")
            {
                this.m_strThemeLocalized = CpsResources.Military_Id;
            }
            else if (this.m_strTheme == "Full Color")
            {
                this.m_strThemeLocalized = CpsResources.Full_Color;
            }
            else
            {
                this.m_strThemeLocalized = CpsResources.Silver_ID;
            }

            nIndex = this.adCmbThemes.Items.Count;
            while (nIndex > 0)
            {
                string strCurrent = this.adCmbThemes.Items.GetItemAt(nIndex - 1).ToString();
                --nIndex;
                // Contains is used rather than equality. Because the search runs backwards, a
                // localized name that is a substring of a later entry would select that later
                // entry.
                if (strCurrent.Contains(this.m_strThemeLocalized))
                {
                    nComboIndex = nIndex;
                    nIndex = 0;
                }
            }
            this.adCmbThemes.SelectedIndex = nComboIndex;
        }

        /// <summary>
        ///     Apply to the application the choices the users made for Language and Theme - this function is called when
        ///     the user presses Apply
        /// </summary>
        /// <param name="sender">Button that was just selected</param>
        /// <param name="e">Event specific arguments</param>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "This is only an initialization routine")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This is only an initialization routine")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Resource values are called in the function that uses the message box - not here.")]
        [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers", Justification = "This is only an initialization routine")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "String resources are retrieved in the function that actually calls MessageBox.Show")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Called by system - not user")]
        private void btnLanguages_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Apply the changes to the Application
                this.ApplyLanguageSelection();
                this.ApplyThemeSelection();
                // IsChecked is a nullable bool. If it were null, this cast would throw and the
                // catch below would show the theme warning.
                this.m_bExport = (bool)this.adCbExportEnable.IsChecked;

                // Save the settings to disk
                if (this.SavePreferencesFile(this.m_strLangSelection, this.m_strTheme, this.m_bExport) == false)
                {
                    MessageBox.Show(
                        CpsResources.Error_Saving_Langauge_Settings,
                        CpsResources.Language_Selection,
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk,
                        MessageBoxResult.OK,
                        this.m_mbOptions);
                }
            }
            catch
            {
                MessageBox.Show(
                    CpsResources.Unable_To_Set_Theme,
                    CpsResources.Warning_Id,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation,
                    MessageBoxResult.OK,
                    this.m_mbOptions);
            }
            finally
            {
                // The dialog closes on success, on a save failure and on an exception alike. The
                // caller reads the public fields afterwards to get the result.
                this.Close();
            }
        }

        /// <summary>
        ///     Apply the language selection made by the user.  Inform them that they must quit and restart
        ///     the application in order to see the changes applied because changing the Culture Info/Resouces
        ///     at runtime described in internet and microsoft sites are a bit unreliable.
        ///     <para>Refer to document: "Automatic Assembly Selection.doc" in Visual Studio 2008 documentation
        ///     for more information. http://msdn.microsoft.com/en-us/library/y99d1cd3(VS.80).aspx </para>
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "String resources are retrieved in the function that actually calls System.Windows.MessageBox.Show")]
        private void ApplyLanguageSelection()
        {
            // Restart the application and apply the changes that the user selects
            if (this.m_strLangSelection != (string)this.adCmbLanguages.SelectedItem)
            {
                // The notice appears only when the language actually changed, because the new
                // culture applies only after a restart.
                this.m_strLangSelection = (string)this.adCmbLanguages.SelectedItem;
                MessageBox.Show(
                    CpsResources.Langauge_Settings_Will_Take_Effect,
                    CpsResources.Language_Selection,
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk,
                    MessageBoxResult.OK,
                    this.m_mbOptions);
            }
        }

        /// <summary>
        ///     Just close the form upon selecting the Cancel button
        /// </summary>
        /// <param name="sender">Button that was just selected</param>
        /// <param name="e">Event specific arguments</param>
        [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers", Justification = "This is only an initialization routine")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Called by system - not user")]
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        ///     Launches the help file if found.  If not found, informs the user.  This event is called by the application
        ///     button being pressed.
        /// </summary>
        /// <param name="sender">object (button) that was just selected</param>
        /// <param name="e">Event specific arguments</param>
        [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers", Justification = "This is only an initialization routine")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "String resources are retrieved in the function that actually calls MessageBox.Show")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "In FindCPSHelpPath the code might throw a null reference if the registry key doesn't have the requested value.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Called by system - not user")]
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Check if help file exists
            string helpDirectory = @"Help\" + HelpUtility.TwoLetterCultureName + @"\FlashHelp\AKAHelp\AKAdmin\AllTopics\";
            // The path is relative to the application base folder and uses the current two-letter
            // culture, so each language needs its own help copy.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + helpDirectory + "Preferences_AKA.htm"))
            {
                // Close the help window if it is open
                HelpUtility.CloseHelpWindowIfOpen();

                // Attempt to launch the help window
                try
                {
                    HelpUtility.DisplayCPSHelp(@"AKAdmin\AllTopics\Preferences_AKA.htm");
                }
                catch
                {
                    MessageBox.Show(
                        CpsResources.Help_Window_could_not_be_opened_the_requested_resource_is_in_use,
                        CpsResources.Help,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand,
                        MessageBoxResult.OK,
                        this.m_mbOptions);
                }
            }
            else
            {
                MessageBox.Show(
                    CpsResources.Help_AKA_Not_Installed,
                    CpsResources.Help,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand,
                    MessageBoxResult.OK,
                    this.m_mbOptions);
            }
        }

        /// <summary>
        /// Handler for Enter and ESC keys for Change button
        /// </summary>
        /// <param name="sender">object (button) that was just selected</param>
        /// <param name="e">event parameters</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Called by system - not user")]
        private void EnterCommand_KeyUp(object sender, KeyEventArgs e)
        {
            // If the Enter key is pressed, apply the changes.
            if ((e.Key == Key.Return) || (e.Key == Key.Enter))
            {
                // The KeyEventArgs is passed as the RoutedEventArgs of the click handler, so Enter
                // follows the same apply, save and close path as the OK button.
                this.btnLanguages_Click(sender, e);
            }

            if (e.Key == Key.Escape)
            {
                // Escape closes the dialog without saving, the same as Cancel.
                this.btnCancel_Click(sender, e);
            }
        }

        /// <summary>
        /// Handler of query commands
        /// </summary>
        /// <param name="sender">object (button) that was just selected</param>
        /// <param name="e">event parameters</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Called by system - not user")]
        private void HandleCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disable Cut, Copy and Paste commands
            if (e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Paste)
            {
                e.CanExecute = false;
                // Marking the event handled stops it routing further, so cut, copy and paste stay
                // disabled in this window.
                e.Handled = true;
            }
        }

        /// <summary>
        ///     Apply to the application the choices the users made for Theme
        /// </summary>
        private void ApplyThemeSelection()
        {
            // Apply theme to user
            if (this.m_strThemeLocalized != this.adCmbThemes.Text)
            {
                // The combo box text is read, not its selected index, so the comparison depends on
                // the text exactly equalling one of the resource strings.
                this.m_strThemeLocalized = this.adCmbThemes.Text;
            }

            // This is the reverse of the mapping in InitializeThemeSelection. Both mappings and
            // the list in AddThemeSelectionStrings must name the same set of themes, or a theme
            // will save as Silver.
            if (this.m_strThemeLocalized == CpsResources.Black_Id)
            {
                this.m_strTheme = "Black";
            }
            else if (this.m_strThemeLocalized == CpsResources.Police_Id)
            {
                this.m_strTheme = "Police";
            }
            else if (this.m_strThemeLocalized == CpsResources.Fire_Id)
            {
                this.m_strTheme = "Fire";
            }
            else if (this.m_strThemeLocalized == CpsResources.Military_Id)
            {
                this.m_strTheme = "Military";
            }
            else if (this.m_strThemeLocalized == CpsResources.Full_Color)
            {
                this.m_strTheme = "Full Color";
            }
            else
            {
                this.m_strTheme = "Silver";
            }
        }

        private void InitializeExportSelection()
        {
            // The check box is two-state here; it never gets the null state from this method.
            if (m_bExport)
                this.adCbExportEnable.IsChecked = true;
            else
                this.adCbExportEnable.IsChecked = false;
        }
    }
}
