// Example host: does Navisworks' part for the plug-in on the Navisworks stand-in. It opens a model file,
// registers the plug-in's classes from their attributes, shows one button per command of the command
// handler, runs ExecuteCommand on a click and docks the control a dock pane creates.
// Usage: NavisworksHost.exe [model.json] [_alsaTorPlugin.dll]
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;
using Nw = Autodesk.Navisworks.Api;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var dir = AppDomain.CurrentDomain.BaseDirectory;
        var document = Nw.Application.ActiveDocument;
        document.OpenFile(args.Length > 0 ? args[0] : Path.Combine(dir, "model.json"));
        var pluginPath = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(dir, "_alsaTorPlugin.dll"));
        Nw.Application.Plugins.AddPluginAssembly(pluginPath);
        var handler = (CommandHandlerPlugin)Nw.Application.Plugins.PluginRecords.OfType<CommandHandlerPluginRecord>().First().LoadPlugin();

        // Button texts come from the ribbon strings file ("<command id>.DisplayName=<text>" lines) in en-US beside the plug-in.
        var pluginDir = Path.GetDirectoryName(pluginPath);
        var stringsFile = Path.Combine(pluginDir, "en-US", handler.GetType().GetCustomAttribute<StringsAttribute>()?.FileName ?? "");
        var texts = (File.Exists(stringsFile) ? File.ReadAllLines(stringsFile) : new string[0])
            .Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));

        var form = new Form { Text = $"Navisworks host (stand-in) - {Path.GetFileName(document.FileName)} ({document.Units})", Width = 1000, Height = 750 };
        var panes = new TabControl { Dock = DockStyle.Fill };
        var status = new Label { Dock = DockStyle.Bottom, Height = 40, Text = $"{document.Models.RootItems.SelectMany(i => i.Descendants).Count()} model items, {Autodesk.Navisworks.Api.Clash.DocumentExtensions.GetClash(document).TestsData.Tests.Count} clash test(s)" };
        var ribbon = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 80 };
        foreach (var command in handler.GetType().GetCustomAttributes<CommandAttribute>())
        {
            var icon = Path.Combine(pluginDir, command.LargeIcon ?? "");
            var button = new Button
            {
                Text = texts.TryGetValue(command.Id + ".DisplayName", out var text) ? text : command.Id,
                Image = File.Exists(icon) ? new Bitmap(Image.FromFile(icon), 32, 32) : null,
                TextImageRelation = TextImageRelation.ImageAboveText,
                Size = new Size(90, 70)
            };
            button.Click += (s, e) =>
            {
                status.Text = "ExecuteCommand " + command.Id;
                try { handler.ExecuteCommand(command.Id); }
                catch (Exception ex) { status.Text = $"{command.Id}: {(ex.InnerException ?? ex).GetType().Name}: {(ex.InnerException ?? ex).Message}"; }
            };
            // F1 on a focused button asks the command handler for its help, as Navisworks does.
            button.HelpRequested += (s, e) =>
            {
                try { handler.TryShowCommandHelp(command.Id); }
                catch (Exception ex) { status.Text = $"{command.Id} help: {ex.GetType().Name}: {ex.Message}"; }
            };
            ribbon.Controls.Add(button);
        }
        var close = new Button { Text = "Close pane", Size = new Size(90, 70) };
        close.Click += (s, e) =>
        {
            if (panes.SelectedTab == null) return;
            var page = panes.SelectedTab;
            ((DockPanePlugin)page.Tag).DestroyControlPane(page.Controls[0]);
            panes.TabPages.Remove(page);
        };
        ribbon.Controls.Add(close);

        // ActivatePane hands over the pane's control: dock it in a tab (once per plug-in) and bring it forward.
        Nw.Application.Plugins.PaneActivated += (plugin, control) =>
        {
            var page = panes.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Tag == plugin);
            if (page == null)
            {
                page = new TabPage(plugin.PluginRecord.DisplayName) { Tag = plugin };
                control.Dock = DockStyle.Fill;
                page.Controls.Add(control);
                panes.TabPages.Add(page);
            }
            panes.SelectedTab = page;
        };

        form.Controls.Add(panes);
        form.Controls.Add(ribbon);
        form.Controls.Add(status);
        Application.Run(form);
    }
}
