using System;
using System.Linq;
using System.Reflection;
using _alsaTorPlugin;
using _alsaTorPlugin.CustomTicketsViewer;
using _alsaTorPlugin.Exporter;
using _alsaTorPlugin.IssuesViewer;
using _alsaTorPlugin.SafetiBaseViewer;
using _alsaTorPlugin.Uploader;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Xunit;

namespace alsaTor.Tests
{
    /// <summary>
    /// A ribbon button, through the plug-in registry filled from the plug-in's attributes, up to
    /// the add-in it runs. The add-in then loads its dock pane, whose view model needs WPF.
    /// </summary>
    [Collection("Navisworks application")]
    public class CommandHandlerTests
    {
        [Theory]
        [InlineData("_alsaTorPluginIssuesViewerButtonId", typeof(IssuesViewerAddInPlugin))]
        [InlineData("_alsaTorPluginSafetiBaseViewerButtonId", typeof(SafetiBaseViewerAddInPlugin))]
        [InlineData("_alsaTorPluginCustomTicketsViewerButtonId", typeof(CustomTicketsViewerAddInPlugin))]
        [InlineData("_alsaTorPluginExporterButtonId", typeof(ExporterAddInPlugin))]
        [InlineData("_alsaTorPluginUploaderButtonId", typeof(UploaderAddInPlugin))]
        public void AButtonRunsItsAddIn(string buttonId, Type addIn)
        {
            Application.Plugins.AddPluginAssembly(typeof(_alsaTorCommandHandlerPlugin).Assembly);
            var handler = (CommandHandlerPlugin)Application.Plugins.FindPlugin("_alsaTorCommandHandlerPlugin.BRAVIVEX").LoadPlugin();

            try
            {
                handler.ExecuteCommand(buttonId);
            }
            catch (TargetInvocationException)
            {
                // The dock pane's constructor builds its view model, which Mono can't load.
            }

            Assert.IsType(addIn, Assert.Single(Application.Plugins.PluginRecords, r => r.LoadedPlugin is AddInPlugin).LoadedPlugin);
        }
    }
}
