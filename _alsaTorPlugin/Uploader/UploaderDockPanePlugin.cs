/*
 * Declares the model uploader dock pane with a default size of 400 by 600 and a minimum of 300 by
 * 600; the pane is resizable and scrolls.
 */
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Autodesk.Navisworks.Api.Plugins;
using _alsaTorPlugin.BasePlugins;
using System.Windows.Forms;
using System.Windows.Threading;

using PluginResources.dataStructures;
using PluginResources.viewModels;

namespace _alsaTorPlugin.Uploader
{
    [Plugin(Constants.Uploader.DockPanePluginId, Constants.DevelopId, DisplayName = "alsaTor Model Uploader")]
    [DockPanePlugin(400, 600, AutoScroll = true, FixedSize = false, MinimumHeight = 600, MinimumWidth = 300)]
    class UploaderDockPanePlugin : BaseDockPanePlugin
    {
        public UploaderDockPanePlugin()
        {
            // Builds the publish view model from inherited members plus this plugin's version and
            // stores it in the base class field.
            pluginViewModelBase = new PublishModelApplicationViewModel(navisInteractionManager, repoInterface.RepoController.HostSoftware.Navisworks, NavisVersion, Constants.NAVIS_PLUGIN_VERSION);
        }
    }
}
