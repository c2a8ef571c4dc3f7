/*
 * Risk details view whose click handler moves keyboard focus onto the clicked Grid; the hard cast
 * requires the handler to be attached only to Grid elements.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PluginResources.views.tabs
{
    /// <summary>
    /// Interaction logic for RiskDetailsView.xaml
    /// </summary>
    public partial class RiskDetailsView : UserControl
    {
        public RiskDetailsView()
        {
            InitializeComponent();
        }

        private void GridClick(object sender, MouseButtonEventArgs e)
        {
            ((Grid)sender).Focus();
        }
    }
}
