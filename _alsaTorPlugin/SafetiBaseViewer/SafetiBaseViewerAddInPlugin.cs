/*
 * Registers the SafetiBase add-in, which the command handler runs for the SafetiBase ribbon
 * button; its constructor only passes the SafetiBase dock pane id to the shared add-in base.
 */
using _alsaTorPlugin.BasePlugins;
using _alsaTorPlugin.IssuesViewer;
using Autodesk.Navisworks.Api.Plugins;
using PluginResources;
using PluginResources.viewModels;
using repoInterface.RepoController;

namespace _alsaTorPlugin.SafetiBaseViewer
{
    [Plugin(Constants.SafetiBase.AddInPluginId, Constants.DevelopId, ToolTip = "SafetiBase from alsaTor", DisplayName = "SafetiBase")]
    [AddInPlugin(AddInLocation.AddIn)]
    class SafetiBaseViewerAddInPlugin : BaseAddInPlugin
    {
        public SafetiBaseViewerAddInPlugin() : base(Constants.SafetiBase.DockPanePluginId)
        {
        }
    }
}
