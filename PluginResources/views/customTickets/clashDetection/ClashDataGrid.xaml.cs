/*
 * Code-behind for a user control whose layout comes entirely from its XAML; the constructor only
 * loads that markup.
 */
using System.Windows.Controls;

namespace PluginResources.views.customTickets.clashDetection
{
    /// <summary>
    /// Interaction logic for ClashDataGrid.xaml
    /// </summary>
    public partial class ClashDataGrid : UserControl
    {
        public ClashDataGrid()
        {
            InitializeComponent();
        }
    }
}
