/*
 * Registers a resizable Navisworks dock pane that shows the issues viewer, 400 by 600 by default
 * and at least 300 by 600.
 */
using System.Windows.Forms;

using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;

using _alsaTorPlugin.BasePlugins;

namespace _alsaTorPlugin.IssuesViewer
{
    [Plugin("_alsaTorPlugin.IssuesViewerDockPanelPlugin", "BRAVIVEX", DisplayName = "alsaTor Issues Viewer")]
    [DockPanePlugin(400, 600, AutoScroll = true, FixedSize = false, MinimumHeight = 600, MinimumWidth = 300)]
    class IssuesViewerDockPanePlugin : BaseDockPanePlugin
    {
        public IssuesViewerDockPanePlugin()
        {
            // The view model receives the base class's interaction manager and Navisworks version,
            // with Navisworks as host software.
            pluginViewModelBase =
                new PluginResources.viewModels.IssueViewerApplicationViewModel(
                    navisInteractionManager, repoInterface.RepoController.HostSoftware.Navisworks, NavisVersion, Constants.NAVIS_PLUGIN_VERSION);
        }
    }
}
