using System.Windows.Controls;

namespace PluginResources.views
{
    /// <summary>
    /// Export-to-file page, shown for an ExportFileViewModel.
    /// </summary>
    public partial class ExportFileView : UserControl
    {
        /// <summary>
        /// Constructor only loads the XAML layout; no logic lives here.
        /// </summary>
        public ExportFileView()
        {
            InitializeComponent();
        }
    }
}
