/*
 * Opens the support web page when the Support ribbon command runs. A failure to start the process
 * is shown in a message box instead of being thrown, and Execute returns 0 in every case.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;

namespace _alsaTorPlugin.SupportLauncher
{
    [Plugin(Constants.Support.AddInPluginId, Constants.DevelopId, ToolTip = "Launch alsaTor support webpage", DisplayName = "Support")]
    [AddInPlugin(AddInLocation.AddIn)]
    class SupportLauncherAddInPlugin : AddInPlugin
    {
        public override int Execute(params string[] parameters)
        {
            try
            {
                Process.Start("http://www.vendor.example/support");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to launch the web page: " + ex.Message);
            }
            return 0;
        }
    }
}
