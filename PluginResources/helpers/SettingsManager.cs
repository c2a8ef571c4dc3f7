using Microsoft.Win32;
using System.Linq;

namespace PluginResources.helpers
{
    /// <summary>
    /// Sets and retrieves information that is needed on startup.
    /// Preferences are stored in the registry in a location outside
    /// hive /plugin/wizard since settings are at a user level.
    /// </summary>
    internal class SettingsManager
    {
        /// <summary>
        /// All settings will be stored under a package with the plugin name
        /// </summary>
        private readonly string pluginName;

        internal SettingsManager(string pluginName)
        {
            this.pluginName = pluginName;
        }

        //Setters

        internal void SetStringValue(string key, string value) => SetValue(key, value);

        internal void SetIntValue(string key, int value) => SetValue(key, value);

        internal void SetBoolValue(string key, bool value)
        {
            // Bools are stored as "True" or "False" strings and read back by comparing the string.
            var stringValue = value ? "True" : "False";
            SetValue(key, stringValue);
        }

        private void SetValue(string key, object value)
        {
            // CreateSubKey opens the key if it exists or makes it, so the first write sets up the
            // plugin's key.
            var reg = Registry.CurrentUser.CreateSubKey(pluginName);
            reg.SetValue(key, value);
            reg.Close();
        }

        //Getters

        internal string GetStringValue(string key, string defaultValue = "") => (string) GetValue(key, defaultValue);

        /// <summary>
        /// The cast throws if the stored value is not a registry DWORD.
        /// </summary>
        internal int GetIntValue(string key, int defaultValue = -1) => (int) GetValue(key, defaultValue);

        internal bool GetBoolValue(string key, bool defaultValue = false)
        {
            var defaultValueStr = defaultValue ? "True" : "False";
            return GetStringValue(key, defaultValueStr) == "True";
        }

        private object GetValue(string key, object defaultValue)
        {
            var value = defaultValue;
            // Returns the default without opening anything when the plugin key is missing or the
            // key name is blank.
            if (ValueExists(pluginName) && !string.IsNullOrWhiteSpace(key))
            {
                var reg = Registry.CurrentUser.OpenSubKey(pluginName);
                value = reg.GetValue(key, defaultValue);
                reg.Close();
            }

            return value;
        }

        /// <summary>
        /// Checks only the top-level key names under the current user, so it fits only a plugin key
        /// that sits directly at the root.
        /// </summary>
        internal bool ValueExists(string key) => Registry.CurrentUser.GetSubKeyNames().Contains(key);
    }
}
