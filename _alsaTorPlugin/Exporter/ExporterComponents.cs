using System.Windows.Forms;
using System.Windows.Forms.Integration;
using PluginResources.views;
using PluginResources.viewModels;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Api;
using _alsaTorPlugin.Helper;
using repoInterface.RepoController;

namespace _alsaTorPlugin.Exporter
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
    [Plugin("_alsaTorPlugin.ExporterAddInPlugin", "BRAVIVEX",
    ToolTip = "Export a .bim file",
    DisplayName = "Export")]
    [AddInPlugin(AddInLocation.AddIn)]
    class ExporterAddInPlugin : BasePlugins.BaseAddInPlugin
    {
        /// <summary>
        /// The dock pane id must equal the Plugin id of ExporterDockPanePlugin, or Execute finds
        /// nothing to open.
        /// </summary>
        public ExporterAddInPlugin() : base("_alsaTorPlugin.ExporterDockPanelPlugin") { }
    }

    /// <summary>
    /// This is a DockPanePlugin class for Navisworks. It represents the window that docks on Navisworks' interface when is called.
    /// 
    /// In Navisworks 64-bits if can be accessed through the 'Plugins' tab in the settings ribbon, with the name {panelName}.
    /// The CommandId name defines the ID for the plugin class.
    ///
    /// The DockPanePluginAttribute is used to optionally define the minimum size of the window   
    /// </summary>
    [Plugin("_alsaTorPlugin.ExporterDockPanelPlugin", "BRAVIVEX",
    DisplayName = "Export")]
    [DockPanePlugin(400, 600, MinimumWidth = 300, MinimumHeight = 600, FixedSize = false, AutoScroll = true)]
    class ExporterDockPanePlugin : BasePlugins.BaseDockPanePlugin
    {
        public ExporterDockPanePlugin()
        {

            // The base constructor has already built the interaction manager and version string
            // passed here.
            pluginViewModelBase = new FileExporterApplicationViewModel(
              navisInteractionManager,
              HostSoftware.Navisworks,
              NavisVersion,
              Constants.NAVIS_PLUGIN_VERSION
              );
        }
    }

}
