using System.Windows;
using PluginResources.viewModels.controlsViewModels;

namespace PluginResources.views.tabs
{
    /// <summary>
    /// Interaction logic for SuggestedTreatmentsControlView.xaml
    /// This is to show suggested treatments dialog on issue creation
    /// </summary>
    internal partial class SuggestedTreatmentsControlView : Window
    {
        public SuggestedTreatmentsControlView(SuggestedTreatmentsControlViewModel suggestedTreatmentsControlViewModel)
        {
            InitializeComponent();
            // The view model closes the dialog through this callback, so it needs no reference to
            // the window.
            suggestedTreatmentsControlViewModel.CloseWindow = () => this.Close();
            this.DataContext = suggestedTreatmentsControlViewModel;
        }
    }
}
