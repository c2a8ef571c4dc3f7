/*
 * Registers the Publish add-in run for the Uploader ribbon button; its constructor only passes the
 * uploader dock pane id to the shared add-in base.
 */
using _alsaTorPlugin.BasePlugins;
using Autodesk.Navisworks.Api.Plugins;
using PluginResources.viewModels;
using repoInterface.RepoController;

namespace _alsaTorPlugin.Uploader
{
    [Plugin(Constants.Uploader.AddInPluginId, Constants.DevelopId, ToolTip = "Upload your model to alsaTor", DisplayName = "Publish")]
    [AddInPlugin(AddInLocation.AddIn)]
    class UploaderAddInPlugin : BaseAddInPlugin
    {
        public UploaderAddInPlugin() : base(Constants.Uploader.DockPanePluginId)
        {
        }
    }
}
