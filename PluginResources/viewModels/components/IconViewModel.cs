/*
 * Holds two brushes for an icon; they raise no PropertyChanged, so set them before binding.
 */
using System.Windows.Media;
using PluginResources.helpers;

namespace PluginResources.viewModels.components
{
    public class IconViewModel : ViewModelBase
    {
        public SolidColorBrush PrimaryColor { get; set; }

        public SolidColorBrush SecondaryColor { get; set; }

        public IconViewModel()
        {
        }
    }
}
