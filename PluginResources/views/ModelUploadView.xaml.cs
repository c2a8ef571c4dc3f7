using System.Windows.Controls;

namespace PluginResources.views
{
    /// <summary>
    /// Upload-new-revision page, shown for a ModelUploadViewModel.
    /// </summary>
    public partial class ModelUploadView : UserControl
    {
        /// <summary>
        /// Constructor only loads the XAML layout; no logic lives here.
        /// </summary>
        public ModelUploadView()
        {
            InitializeComponent();
        }
    }
}
