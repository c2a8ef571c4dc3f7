/*
 * Tickets list view whose Loaded handler scrolls the ListView so that the item already selected
 * when the list first appears is brought into view.
 */
using System.Windows;
using System.Windows.Controls;
using PluginResources.helpers;
using PluginResources.helpers.userControls;

namespace PluginResources.views
{
    /// <summary>
    /// Interaction logic for TicketsList.xaml
    /// </summary>
    public partial class TicketsList : UserControl
    {
        public TicketsList()
        {
            InitializeComponent();
        }

        private void ticketsList_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is ListView asListView)
            {
                asListView.ScrollIntoView(asListView.SelectedItem);
            }
        }
    }
}
