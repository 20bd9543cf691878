// Stands in for the missing designer-generated settings class (Properties/Settings.settings); addresses default to those written in the code.
using System.Configuration;

namespace LorraRex.Properties
{
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SFToken
        {
            get { return (string)this["SFToken"]; }
            set { this["SFToken"] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://deleteconnections.example/api/DeleteConnections?code=YOUR_FUNCTION_KEY")]
        public string DeleteConnectionsURL
        {
            get { return (string)this["DeleteConnectionsURL"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://sheetstore.example/sheets2026/")]
        public string SheetStoreURL
        {
            get { return (string)this["SheetStoreURL"]; }
        }
    }
}
