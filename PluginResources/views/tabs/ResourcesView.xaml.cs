using System.Windows.Controls;

namespace PluginResources.views.tabs
{
    /// <summary>
    /// Interaction logic for ResourcesView.xaml
    /// </summary>
    public partial class ResourcesView : UserControl
    {
        /// <summary>
        /// Constructor only loads the XAML layout; no logic lives here.
        /// </summary>
        public ResourcesView()
        {
            InitializeComponent();
        }
    }
}
