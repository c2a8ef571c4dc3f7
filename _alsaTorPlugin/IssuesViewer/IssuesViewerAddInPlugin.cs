/*
 * Registers the Issues add-in, which the command handler runs for the Issues ribbon button; its
 * constructor only passes the issues dock pane id to the shared add-in base.
 */
using Autodesk.Navisworks.Api.Plugins;
using _alsaTorPlugin.BasePlugins;
using PluginResources;
using repoInterface.RepoController;
using System.Linq;
using PluginResources.viewModels;

namespace _alsaTorPlugin.IssuesViewer
{
    [Plugin(Constants.Issues.AddInPluginId, Constants.DevelopId, ToolTip = "View issues from alsaTor", DisplayName = "Issues")]
    [AddInPlugin(AddInLocation.AddIn)]
    class IssuesViewerAddInPlugin : BaseAddInPlugin
    {
        public IssuesViewerAddInPlugin() : base(Constants.Issues.DockPanePluginId)
        {
        }
    }
}
