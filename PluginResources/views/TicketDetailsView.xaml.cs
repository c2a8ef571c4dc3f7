using System.Windows.Controls;

namespace PluginResources.views
{
    /// <summary>
    /// Details of an issue or risk, and the form of a new one: title, property tabs, comments.
    /// </summary>
    public partial class TicketDetailsView : UserControl
    {
        public TicketDetailsView()
        {
            InitializeComponent();
        }
    }
}
