using System.Windows;
using System.Windows.Controls;
using Pritatro.CommonCPS.ResourceRepository;

namespace ASKAdminLib
{
    /// <summary>
    /// Class for Help window
    /// </summary>
    public partial class HelpWindow : Window
    {
        private bool bFirst = true;
        private bool isClosed;

        /// <summary>
        /// Constructor
        /// </summary>
        public HelpWindow()
        {
            InitializeComponent();
            IsWindowBeingDisplayed = false;
        }

        /// <summary>
        /// IsClosed property
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return isClosed;
            }
            set
            {
                isClosed = value;
            }
        }

        /// <summary>
        /// Return whether a Help window is being displayed.
        /// </summary>
        public bool IsWindowBeingDisplayed { get; private set; }

        /// <summary>
        /// Navigate the help browser to a url
        /// </summary>
        public void Go(string url)
        {
            // On first use the browser only needs to navigate. Later calls first clear the current
            // document so the back history does not keep the previous topic, then navigate and
            // refresh.
            if (bFirst)
            {
                // first time the help winodw is loaded we need to navigate to a URL. 
                // This is not needed subsequently.
                MainHelpBrowser.Navigate(url);
                bFirst = false;

            }
            else
            {
                if (MainHelpBrowser.Document != null)
                {
                    // do not keep a history of the previous topic
                    MainHelpBrowser.Document.OpenNew(false);
                }

                MainHelpBrowser.Navigate(url);
                MainHelpBrowser.Refresh(System.Windows.Forms.WebBrowserRefreshOption.Normal);
            }

            // CloseHelpWindowIfOpen relies on this flag to tell whether this window was ever
            // shown.
            IsWindowBeingDisplayed = true;
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            MainHelpBrowser.GoBack();
        }

        private void OnForwardClick(object sender, RoutedEventArgs e)
        {
            MainHelpBrowser.GoForward();
        }

        /// <summary>
        /// Close the help window
        /// </summary>
        public void CloseWindow()
        {
            // Marking the window closed makes HelpUtility.GetHelpWindow build a new window next
            // time.
            IsClosed = true;
            IsWindowBeingDisplayed = false;
            this.Close();
        }

        /// <summary>
        /// This also covers the user closing the window directly. The browser is disposed, so this
        /// instance must never be navigated again.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Dispose of the html documnet to be on the safe side.
            isClosed = true;
            IsWindowBeingDisplayed = false;
            MainHelpBrowser.Dispose();
        }

    }
}
