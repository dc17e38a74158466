using System.Windows.Controls;

namespace ASKAdminLib
{
    /// <summary>
    /// Interaction logic for PageAccessLevelEditor.xaml: the access level of the system key being edited.
    /// </summary>
    public partial class PageAccessLevelEditor : Page
    {
        public PageAccessLevelEditor()
        {
            InitializeComponent();
        }
    }
}
