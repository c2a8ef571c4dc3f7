using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using _alsaTorPlugin.Helper;
using PluginResources.viewModels;
using PluginResources.views;
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace _alsaTorPlugin.BasePlugins
{
    class BaseAddInPlugin:AddInPlugin
    {
        private readonly string dockPanePluginId;
        public BaseAddInPlugin(string dockPanePluginId)
        {
            // Plugin records are looked up by id plus developer id, so the developer id from the
            // Plugin attribute is appended.
            this.dockPanePluginId = dockPanePluginId + '.' + "BRAVIVEX";
        }

        public override int Execute(params string[] parameters)
        {
            // A missing, disabled or non dock-pane record does nothing; the pane is loaded on
            // first use and then activated.
            var plugin = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin(dockPanePluginId);
            if ((plugin is DockPanePluginRecord) && plugin.IsEnabled)
            {
                ((DockPanePlugin)(plugin.LoadedPlugin ?? plugin.LoadPlugin())).ActivatePane();
            }

            // Zero is returned whether or not a pane was shown.
            return 0;
        }
    }

    /// <summary>
    /// Class with the basic DockPanePlugin set-up
    /// </summary>
    class BaseDockPanePlugin: DockPanePlugin
    {
        protected PluginViewModelBase pluginViewModelBase;
        protected NavisInteractionManager navisInteractionManager;
        protected string NavisVersion;

        //DO NOT FORGET TO INSTANTIATE THIS WITH THE CORRECT VIEWMODEL IN THE CONSTRUCTOR OF YOUR DockPanePlugin!!!

        public BaseDockPanePlugin()
        {
            // Binds to the document active when the plugin is constructed; later file changes are
            // picked up by the callback.
            navisInteractionManager = new NavisInteractionManager(Autodesk.Navisworks.Api.Application.ActiveDocument);
            NavisVersion = $"{Autodesk.Navisworks.Api.Application.Version.RuntimeMajor}.{Autodesk.Navisworks.Api.Application.Version.RuntimeMinor}";
        }

        /// <summary>
        /// Creates the control pane for the plugin. This function is called when the plugin
        /// is called for the first time.
        /// </summary>
        /// <returns></returns>
        public override System.Windows.Forms.Control CreateControlPane()
        {
            // Subscribed on creation and removed on destroy so a closed pane stops receiving
            // file-change events.
            Autodesk.Navisworks.Api.Application.ActiveDocument.FileNameChanged += ActiveDocumentChangedCallback;
            return GetMainViewControl();
        }
        
        /// <summary>
        /// Destroys the control pane for the plugin, occurs when the panel is closed
        /// </summary>
        /// <param name="pane"></param>
        public override void DestroyControlPane(Control pane)
        {
            // Unsubscribes from the document active now, which may differ from the one subscribed
            // to.
            Autodesk.Navisworks.Api.Application.ActiveDocument.FileNameChanged -= ActiveDocumentChangedCallback;
            pane.Dispose();
        }

        private void ActiveDocumentChangedCallback(object sender, EventArgs args)
        {
            // Keeps the manager pointing at the active document after a file is opened or renamed.
            navisInteractionManager.SetCurrentDoc(Autodesk.Navisworks.Api.Application.ActiveDocument);
        }

        /// <summary>
        /// Returns a MainView containtainer with the fitting view-model
        /// </summary>
        /// <returns></returns>
        private Control GetMainViewControl()
        {
            // The WPF main view is wrapped in an ElementHost because the pane must return a
            // Windows Forms control.
            return new Control
            {
                Dock = DockStyle.Fill,
                Controls = {
                    new ElementHost()
                    {
                        Dock = DockStyle.Fill,
                        AutoSize = true,
                        Child = new MainView()
                        { DataContext = pluginViewModelBase }
                    }
                }
            };
        }
    }
}
