using System.Windows.Controls;

namespace PluginResources.views
{
    /// <summary>
    /// Interaction logic for ModelSelect.xaml
    /// </summary>
    public partial class ModelSelect : UserControl
    {
        /// <summary>
        /// Constructor only loads the XAML layout; no logic lives here.
        /// </summary>
        public ModelSelect()
        {
            InitializeComponent();
        }
    }
}
