/*
 * Declares the SafetiBase dock pane with a default size of 400 by 600 and a minimum of 300 by 600;
 * the pane is resizable and scrolls.
 */
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Autodesk.Navisworks.Api.Plugins;
using _alsaTorPlugin.BasePlugins;
using System.Windows.Forms;
using System.Windows.Threading;

using PluginResources.dataStructures;
using PluginResources.viewModels;

namespace _alsaTorPlugin.SafetiBaseViewer
{
    [Plugin(Constants.SafetiBase.DockPanePluginId, Constants.DevelopId, DisplayName = "alsaTor SafetiBase Viewer")]
    [DockPanePlugin(400, 600, AutoScroll = true, FixedSize = false, MinimumHeight = 600, MinimumWidth = 300)]
    class SafetiBaseViewerDockPanePlugin : BaseDockPanePlugin
    {
        public SafetiBaseViewerDockPanePlugin()
        {
            // Builds the risk viewer view model from inherited members plus this plugin's version
            // and stores it in the base class field.
            pluginViewModelBase = new RiskViewerApplicationViewModel(navisInteractionManager, repoInterface.RepoController.HostSoftware.Navisworks, NavisVersion, Constants.NAVIS_PLUGIN_VERSION);
        }
    }
}
