using System.Windows.Controls;

namespace PluginResources.views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// Constructor only loads the XAML layout; no logic lives here.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
