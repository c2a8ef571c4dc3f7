/*
 * Risk treatment view that focuses the Grid on a preview, or tunnelling, left-button press, so the
 * grid gets focus before child controls handle the click.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PluginResources.views.tabs
{
    /// <summary>
    /// Interaction logic for RiskTreatmentView.xaml
    /// </summary>
    public partial class RiskTreatmentView : UserControl
    {
        public RiskTreatmentView()
        {
            InitializeComponent();
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var grid = (Grid) sender;
            grid.Focus();
        }
    }
}
