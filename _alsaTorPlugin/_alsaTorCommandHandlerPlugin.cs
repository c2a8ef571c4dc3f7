/*
 * Owns the alsaTor ribbon tab: the attributes load the ribbon layout and strings and register six
 * toggleable commands with icons and Alt shortcuts. On construction it indexes the DLLs in a
 * Dependencies folder two levels above the plugin assembly and hooks AssemblyResolve so the
 * runtime can find them. ExecuteCommand turns a ribbon button id into the matching add-in and runs
 * it, and help requests open an online help page.
 */
using Autodesk.Navisworks.Api;
using _alsaTorPlugin.IssuesViewer;
using Autodesk.Navisworks.Api.Plugins;
using PluginResources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using _alsaTorPlugin.SupportLauncher;

namespace _alsaTorPlugin
{
    // The attribute strings repeat Constants values as literals, and the cases in ExecuteCommand
    // must match the button ids.
    [Plugin("_alsaTorCommandHandlerPlugin", Constants.DevelopId, DisplayName = "alsaTor", ToolTip = "alsaTor")]
    [Strings("NavisworksRibbon.name")]
    [RibbonLayout("NavisworksRibbon.xaml")]
    [RibbonTab("_alsaTorTabId")]
    [Command("_alsaTorPluginIssuesViewerButtonId", LargeIcon = "Issues.png", LoadForCanExecute = true, Shortcut = "Alt+5", ShortcutWindowTypes = "", CanToggle = true, CallCanExecute = CallCanExecute.DocumentNotClear)]
    [Command("_alsaTorPluginSafetiBaseViewerButtonId", LargeIcon = "SafetiBase.png", LoadForCanExecute = true, Shortcut = "Alt+6", ShortcutWindowTypes = "", CanToggle = true, CallCanExecute = CallCanExecute.DocumentNotClear)]
    [Command("_alsaTorPluginCustomTicketsViewerButtonId", LargeIcon = "CustomTickets.png", LoadForCanExecute = true, Shortcut = "Alt+7", ShortcutWindowTypes = "", CanToggle = true, CallCanExecute = CallCanExecute.DocumentNotClear)]
    [Command("_alsaTorPluginExporterButtonId", LargeIcon = "Export.png", LoadForCanExecute = true, Shortcut = "Alt+4", ShortcutWindowTypes = "", CanToggle = true, CallCanExecute = CallCanExecute.DocumentNotClear)]
    [Command("_alsaTorPluginUploaderButtonId", LargeIcon = "Publish.png", LoadForCanExecute = true, Shortcut = "Alt+3", ShortcutWindowTypes = "", CanToggle = true, CallCanExecute = CallCanExecute.DocumentNotClear)]
    [Command("_alsaTorPluginSupportLauncherButtonId", LargeIcon = "alsaTor ribbon.png", LoadForCanExecute = true, Shortcut = "Alt+2", ShortcutWindowTypes = "", CanToggle = true, CallCanExecute = CallCanExecute.DocumentNotClear)]
    class _alsaTorCommandHandlerPlugin : CommandHandlerPlugin
    {
        private const string PluginId = "_alsaTorCommandHandlerPlugin";
        // Maps a simple assembly name to the DLL path found for it; the constructor fills it once
        // and the resolve handler reads it.
        private Dictionary<string, string> referencedAssemblies = new Dictionary<string, string>();

        public _alsaTorCommandHandlerPlugin()
        {
            InitKnownAssemblies();
            // The map is filled before the handler is hooked, so the first resolve request already
            // sees every DLL that was found.
            AppDomain.CurrentDomain.AssemblyResolve += LoadKnownDependencies;
        }

        private Assembly LoadKnownDependencies(object sender, ResolveEventArgs args)
        {
            // Only the simple name is compared, so a request for any version of a known assembly
            // gets the one file on disk; unknown names return null.
            var assemblyName = new AssemblyName(args.Name).Name;
            if (referencedAssemblies.TryGetValue(assemblyName, out string filepath))
            {
                return Assembly.LoadFrom(filepath);
            }
            return null;
        }

        private void InitKnownAssemblies()
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            // The folder is relative to the plugin assembly: for an assembly in A\B\C this
            // resolves to A\Dependencies.
            var dependencyFolder = Path.Combine(Path.GetDirectoryName(executingAssembly.Location), $@"..\..\Dependencies");
            // Walks the reference graph breadth-first. Each DLL that is found gets loaded so its
            // own references join the queue, while ContainsKey stops repeats and cycles and
            // references with no file in the folder are skipped.
            var refAssemblies = executingAssembly.GetReferencedAssemblies().OfType<AssemblyName>().ToList();
            while (refAssemblies.Count > 0)
            {
                var refAssembly = refAssemblies[0];
                refAssemblies.RemoveAt(0);
                var expectedLocation = Path.Combine(dependencyFolder, $"{refAssembly.Name}.dll");
                if (File.Exists(expectedLocation) && !referencedAssemblies.ContainsKey(refAssembly.Name))
                {
                    referencedAssemblies.Add(refAssembly.Name, expectedLocation);
                    var dllFile = Assembly.LoadFrom(expectedLocation);
                    refAssemblies.AddRange(dllFile.GetReferencedAssemblies());
                }
            }
        }

        public override int ExecuteCommand(string name, params string[] parameters)
        {
            var addInName = string.Empty;
            switch (name)
            {
                case "_alsaTorPluginIssuesViewerButtonId":
                    addInName = Constants.Issues.AddInPluginId;
                    break;
                case "_alsaTorPluginSafetiBaseViewerButtonId":
                    addInName = Constants.SafetiBase.AddInPluginId;
                    break;
                case "_alsaTorPluginCustomTicketsViewerButtonId":
                    addInName = Constants.CustomTickets.AddInPluginId;
                    break;
                case "_alsaTorPluginExporterButtonId":
                    addInName = Constants.Exporter.AddInPluginId;
                    break;
                case "_alsaTorPluginUploaderButtonId":
                    addInName = Constants.Uploader.AddInPluginId;
                    break;
                case "_alsaTorPluginSupportLauncherButtonId":
                    addInName = Constants.Support.AddInPluginId;
                    break;
                default:
                    // An unknown id shows an error and leaves addInName empty, so no add-in runs.
                    Utility.ShowError($@"Addin is not supported. Button Id is {name}.", "Unsupported Addin");
                    break;
            }

            if (!string.IsNullOrEmpty(addInName))
            {
                // The full plugin name is the add-in id, a dot, then the developer id, for example
                // _alsaTorPlugin.UploaderAddInPlugin.BRAVIVEX.
                Application.Plugins.ExecuteAddInPlugin($"{addInName}.{Constants.DevelopId}", parameters);
            }

            return 0;
        }

        public override bool TryShowCommandHelp(string name)
        {
            // Opens the same help page for every command name and always reports that help was
            // shown.
            Process.Start("https://help.vendor.example/en/collections/plugins");
            return true;
        }
    }
}
