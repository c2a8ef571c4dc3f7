using System.Windows.Input;
using System.Windows.Media;

namespace PluginResources.viewModels
{
    /// <summary>
    /// A page of a plug-in shell; the main view shows its title, back button, log-out button and
    /// background.
    /// </summary>
    public interface IModelView
    {
        string Title { get; }
        bool DisplayBackButton { get; }
        ICommand Back { get; }
        bool CanLogOut { get; }
        Brush BackgroundColor { get; }
    }
}
