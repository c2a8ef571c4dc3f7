// Plain stand-in of the Navisworks API: plug-in base classes, their attributes and the plug-in
// registry a host fills from an assembly's attributes. Holds state, renders nothing.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;

namespace Autodesk.Navisworks.Api.Plugins
{
    public enum AddInLocation { None, AddIn, Help, Export, Import, CurrentSelectionContextMenu }
    public enum CallCanExecute { Always, DocumentNotClear, CurrentSelectionNotEmpty }

    public abstract class Plugin
    {
        public PluginRecord PluginRecord { get; internal set; }
    }

    public abstract class AddInPlugin : Plugin
    {
        public abstract int Execute(params string[] parameters);
    }

    public abstract class CommandHandlerPlugin : Plugin
    {
        public abstract int ExecuteCommand(string name, params string[] parameters);
        public virtual bool TryShowCommandHelp(string name) => false;
    }

    public abstract class DockPanePlugin : Plugin
    {
        Control pane;
        public virtual Control CreateControlPane() => null;
        public virtual void DestroyControlPane(Control pane) => pane.Dispose();

        /// <summary>Creates the pane on first use (or after it was disposed) and hands it to the host
        /// through Application.Plugins.PaneActivated.</summary>
        public void ActivatePane()
        {
            if (pane == null || pane.IsDisposed) pane = CreateControlPane();
            Application.Plugins.OnPaneActivated(this, pane);
        }
    }

    public class PluginRecord
    {
        internal Type type;
        /// <summary>"Name.DeveloperId"</summary>
        public string Id => Name + "." + DeveloperId;
        public string Name { get; internal set; }
        public string DeveloperId { get; internal set; }
        public string DisplayName { get; internal set; }
        public string ToolTip { get; internal set; }
        /// <summary>
        /// IsEnabled is fixed at true in this stub, whereas a Navisworks plug-in record reports
        /// false for a plug-in that has been disabled.
        /// </summary>
        public bool IsEnabled => true;
        /// <summary>Null until loaded.</summary>
        public Plugin LoadedPlugin { get; private set; }

        public Plugin LoadPlugin()
        {
            if (LoadedPlugin == null)
            {
                var p = (Plugin)Activator.CreateInstance(type, true);
                p.PluginRecord = this;
                LoadedPlugin = p;
            }
            return LoadedPlugin;
        }
    }

    public class AddInPluginRecord : PluginRecord { }
    public class DockPanePluginRecord : PluginRecord { }
    public class CommandHandlerPluginRecord : PluginRecord { }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name, string developerId) { Name = name; DeveloperId = developerId; }
        public string Name { get; }
        public string DeveloperId { get; }
        public string DisplayName { get; set; }
        public string ToolTip { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddInPluginAttribute : Attribute
    {
        public AddInPluginAttribute(AddInLocation location) { Location = location; }
        public AddInLocation Location { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DockPanePluginAttribute : Attribute
    {
        public DockPanePluginAttribute(int preferredWidth, int preferredHeight) { PreferredWidth = preferredWidth; PreferredHeight = preferredHeight; }
        public int PreferredWidth { get; }
        public int PreferredHeight { get; }
        public bool AutoScroll { get; set; }
        public bool FixedSize { get; set; }
        public int MinimumWidth { get; set; }
        public int MinimumHeight { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class StringsAttribute : Attribute
    {
        public StringsAttribute(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RibbonLayoutAttribute : Attribute
    {
        public RibbonLayoutAttribute(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RibbonTabAttribute : Attribute
    {
        public RibbonTabAttribute(string id) { Id = id; }
        public string Id { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CommandAttribute : Attribute
    {
        public CommandAttribute(string id) { Id = id; }
        public string Id { get; }
        public string LargeIcon { get; set; }
        public bool LoadForCanExecute { get; set; }
        public string Shortcut { get; set; }
        public string ShortcutWindowTypes { get; set; }
        public bool CanToggle { get; set; }
        public CallCanExecute CallCanExecute { get; set; }
    }
}

namespace Autodesk.Navisworks.Api.ApplicationParts
{
    public class ApplicationPlugins
    {
        readonly Dictionary<string, PluginRecord> records = new Dictionary<string, PluginRecord>();

        /// <summary>Stand-in: raised by DockPanePlugin.ActivatePane with the plug-in and the control its
        /// CreateControlPane returned; the host docks the control.</summary>
        public event Action<DockPanePlugin, Control> PaneActivated;

        public IEnumerable<PluginRecord> PluginRecords => records.Values;

        /// <summary>The record of "Name.DeveloperId", or null.</summary>
        public PluginRecord FindPlugin(string id) => records.TryGetValue(id, out var r) ? r : null;

        public int ExecuteAddInPlugin(string id, params string[] parameters)
        {
            var r = FindPlugin(id);
            return ((AddInPlugin)(r.LoadedPlugin ?? r.LoadPlugin())).Execute(parameters);
        }

        public void AddPluginAssembly(string fileName) => AddPluginAssembly(Assembly.LoadFrom(fileName));

        /// <summary>Stand-in: registers every class of the assembly that carries a PluginAttribute.</summary>
        public void AddPluginAssembly(Assembly assembly)
        {
            foreach (var t in assembly.GetTypes())
            {
                var a = t.GetCustomAttribute<PluginAttribute>(false);
                if (a == null || t.IsAbstract) continue;
                var r = typeof(DockPanePlugin).IsAssignableFrom(t) ? new DockPanePluginRecord()
                    : typeof(AddInPlugin).IsAssignableFrom(t) ? new AddInPluginRecord()
                    : typeof(CommandHandlerPlugin).IsAssignableFrom(t) ? new CommandHandlerPluginRecord() : new PluginRecord();
                r.type = t; r.Name = a.Name; r.DeveloperId = a.DeveloperId; r.DisplayName = a.DisplayName; r.ToolTip = a.ToolTip;
                records[r.Id] = r;
            }
        }

        internal void OnPaneActivated(DockPanePlugin plugin, Control pane) => PaneActivated?.Invoke(plugin, pane);
    }
}
