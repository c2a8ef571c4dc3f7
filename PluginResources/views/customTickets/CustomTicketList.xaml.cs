/*
 * List of custom tickets; once the ListView finishes loading, the handler scrolls its current
 * selection into view so a preselected ticket is visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace PluginResources.views.customTickets
{
    /// <summary>
    /// List view for Custom Tickets
    /// </summary>
    public partial class CustomTicketList : UserControl
    {
        public CustomTicketList()
        {
            InitializeComponent();
        }

        private void ticketsList_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is ListView list)
            {
                list.ScrollIntoView(list.SelectedItem);
            }
        }
    }
}
