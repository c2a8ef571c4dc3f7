/*
 * Central ids and file names that tie the ribbon, its command buttons, the add-in plugins and
 * their dock panes together. Each nested class groups one feature's add-in plugin id, its ribbon
 * button id and, where the feature has a pane, its dock pane plugin id. The command handler maps a
 * button id to an add-in id, and each add-in is built with its feature's dock pane id.
 */
namespace _alsaTorPlugin
{
    public class Constants
    {
        /// <summary>
        /// Passed into the dock pane view models as the plugin version.
        /// </summary>
        public const string NAVIS_PLUGIN_VERSION = "5.10.2";
        /// <summary>
        /// Developer id in every Plugin attribute; the command handler also appends it after a dot
        /// to build the full add-in name it executes.
        /// </summary>
        public const string DevelopId = "BRAVIVEX";

        internal const string ExportIconName = "Export.png";
        internal const string PublishIconName = "Publish.png";
        internal const string IssuesIconName = "Issues.png";
        internal const string SafetiBaseIconName = "SafetiBase.png";
        internal const string CustomTicketsIconName = "CustomTickets.png";
        internal const string SupportIconName = "alsaTor ribbon.png";

        /// <summary>
        /// These three values are repeated as string literals in the command handler's attributes,
        /// so a change here has to be made there too.
        /// </summary>
        internal const string RibbonTabId = "_alsaTorTabId";
        internal const string RibbonLayoutFileName = "NavisworksRibbon.xaml";
        internal const string RibbonStringsFileName = "NavisworksRibbon.name";

        public static class CustomTickets
        {
            public const string AddInPluginId = "_alsaTorPlugin.CustomTicketsViewerAddInPlugin";
            /// <summary>
            /// Concatenation gives "_alsaTorPluginCustomTicketsViewerButtonId", the same id the
            /// ribbon Command attribute uses.
            /// </summary>
            public const string ButtonId = "_alsaTorPlugin" + "CustomTicketsViewer" + "ButtonId";
            public const string DockPanePluginId = "_alsaTorPlugin.CustomTicketsViewerDockPanelPlugin";
        }

        public static class Exporter
        {
            public const string AddInPluginId = "_alsaTorPlugin.ExporterAddInPlugin";
            public const string ButtonId = "_alsaTorPlugin" + "Exporter" + "ButtonId";
            public const string DockPanePluginId = "_alsaTorPlugin.ExporterDockPanelPlugin";
        }

        public static class Issues
        {
            public const string AddInPluginId = "_alsaTorPlugin.IssuesViewerAddInPlugin";
            public const string ButtonId = "_alsaTorPlugin" + "IssuesViewer" + "ButtonId";
            public const string DockPanePluginId = "_alsaTorPlugin.IssuesViewerDockPanelPlugin";
        }

        public static class SafetiBase
        {
            public const string AddInPluginId = "_alsaTorPlugin.SafetiBaseViewerAddInPlugin";
            public const string ButtonId = "_alsaTorPlugin" + "SafetiBaseViewer" + "ButtonId";
            public const string DockPanePluginId = "_alsaTorPlugin.SafetiBaseViewerDockPanelPlugin";
        }

        /// <summary>
        /// Has no dock pane id because this add-in opens a web page itself.
        /// </summary>
        public static class Support
        {
            public const string AddInPluginId = "_alsaTorPlugin.SupportLauncherAddInPlugin";
            public const string ButtonId = "_alsaTorPlugin" + "SupportLauncher" + "ButtonId";
        }

        public static class Uploader
        {
            public const string AddInPluginId = "_alsaTorPlugin.UploaderAddInPlugin";
            public const string ButtonId = "_alsaTorPlugin" + "Uploader" + "ButtonId";
            public const string DockPanePluginId = "_alsaTorPlugin.UploaderDockPanelPlugin";
        }
    }
}
