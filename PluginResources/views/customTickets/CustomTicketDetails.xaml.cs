using System.Windows.Controls;

namespace PluginResources.views.customTickets
{
    /// <summary>
    /// Details view for a custom type Ticket
    /// </summary>
    public partial class CustomTicketDetails : UserControl
    {
        /// <summary>
        /// Constructor only loads the XAML layout; no logic lives here.
        /// </summary>
        public CustomTicketDetails()
        {
            InitializeComponent();
        }
    }
}
