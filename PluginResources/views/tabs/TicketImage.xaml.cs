using System.Windows.Controls;

namespace PluginResources.views.tabs
{
    /// <summary>
    /// Interaction logic for TicketImage.xaml
    /// </summary>
    public partial class TicketImage : UserControl
    {
        /// <summary>
        /// Constructor only loads the XAML layout; no logic lives here.
        /// </summary>
        public TicketImage()
        {
            InitializeComponent();
        }
    }
}
