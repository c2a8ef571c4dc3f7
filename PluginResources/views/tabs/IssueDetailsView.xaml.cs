using System.Windows.Controls;

namespace PluginResources.views.tabs
{
    /// <summary>
    /// Interaction logic for IssueDetailsView.xaml
    /// </summary>
    public partial class IssueDetailsView : UserControl
    {
        /// <summary>
        /// Constructor only loads the XAML layout; no logic lives here.
        /// </summary>
        public IssueDetailsView()
        {
            InitializeComponent();
        }
    }
}
