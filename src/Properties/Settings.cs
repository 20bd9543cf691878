// The add-in's application settings, as Properties/Settings.settings would generate them; addresses default to those written in the code.
using System.Configuration;

namespace LorraRex.Properties
{
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// A single synchronized wrapper, so all code reading or writing settings shares one
        /// thread-safe instance.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// A user-scoped value is writable at run time and starts empty. It is stored per user only
        /// when the settings are saved.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SFToken
        {
            get { return (string)this["SFToken"]; }
            set { this["SFToken"] = value; }
        }

        /// <summary>
        /// Application-scoped settings have only getters, so their values come from the
        /// configuration or the default here and cannot be changed by the code.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("https://deleteconnections.example/api/DeleteConnections?code=YOUR_FUNCTION_KEY")]
        public string DeleteConnectionsURL
        {
            get { return (string)this["DeleteConnectionsURL"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://api.fyi.app/v1/")]
        public string FYIApiURL
        {
            get { return (string)this["FYIApiURL"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://sheetstore.example/sheets2026/")]
        public string SheetStoreURL
        {
            get { return (string)this["SheetStoreURL"]; }
        }

        /// <summary>
        /// The address settings are used as base addresses that callers append paths to. The
        /// identity address, for example, gets "connect/token" appended, so each value must end
        /// with a slash.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("https://login.xero.com/")]
        public string XeroLoginURL
        {
            get { return (string)this["XeroLoginURL"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://identity.xero.com/")]
        public string XeroIdentityURL
        {
            get { return (string)this["XeroIdentityURL"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://api.xero.com/")]
        public string XeroApiURL
        {
            get { return (string)this["XeroApiURL"]; }
        }

        /// <summary>
        /// R_TokenRequest builds both its authorisation and token endpoints from this value.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("https://identity.reckon.com/")]
        public string ReckonIdentityURL
        {
            get { return (string)this["ReckonIdentityURL"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://api.reckon.com/")]
        public string ReckonApiURL
        {
            get { return (string)this["ReckonApiURL"]; }
        }
    }
}
