using System.Windows.Forms;
using System.Windows.Forms.Integration;
using PluginResources.views;
using PluginResources.viewModels;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Api;
using _alsaTorPlugin.Helper;
using repoInterface.RepoController;

namespace _alsaTorPlugin.CustomTicketsViewer
{
    /// <summary>
    /// This is a AddInPlugin class for Navisworks. It is the only thing initially visible from the Navisworks plugin interface.
    /// 
    /// In Navisworks 64-bits for a non-ribbon tab, a submenu item is created for this Plugin with the name:
    /// {Tab name} → {Panel name} → {Plugin CommandName}
    ///
    /// The attributes define the name of the plugin and the ID for the plugin class.
    /// The "Execute" function only brings forward the main window.
    /// </summary>
    [Plugin("_alsaTorPlugin.CustomTicketsViewerAddInPlugin", "BRAVIVEX",
    ToolTip = "View custom tickets from alsaTor",
    DisplayName = "Tickets")]
    [AddInPlugin(AddInLocation.AddIn)]
    class CustomTicketsViewerAddInPlugin : BasePlugins.BaseAddInPlugin
    {
        /// <summary>
        /// This id must match the Plugin id of CustomTicketsViewerDockPanePlugin, or the pane is
        /// never found.
        /// </summary>
        public CustomTicketsViewerAddInPlugin() : base("_alsaTorPlugin.CustomTicketsViewerDockPanelPlugin") { }
    }

    /// <summary>
    /// This is a DockPanePlugin class for Navisworks. It represents the window that docks on Navisworks' interface when is called.
    /// 
    /// In Navisworks 64-bits if can be accessed through the 'Plugins' tab in the settings ribbon, with the name {panelName}.
    /// The CommandId name defines the ID for the plugin class.
    ///
    /// The DockPanePluginAttribute is used to optionally define the minimum size of the window   
    /// </summary>
    [Plugin("_alsaTorPlugin.CustomTicketsViewerDockPanelPlugin", "BRAVIVEX",
    DisplayName = "alsaTor Custom Ticket Viewer")]
    [DockPanePlugin(400, 600, MinimumWidth = 300, MinimumHeight = 600, FixedSize = false, AutoScroll = true)]
    class CustomTicketsViewerDockPanePlugin : BasePlugins.BaseDockPanePlugin
    {
        public CustomTicketsViewerDockPanePlugin()
        {

            // Relies on the base constructor having already set the interaction manager and the
            // Navisworks version.
            pluginViewModelBase = new CustomTicketsApplicationViewModel(
                navisInteractionManager,
                HostSoftware.Navisworks,
                NavisVersion,
                Constants.NAVIS_PLUGIN_VERSION
                );
        }
    }

}
