namespace Garsatra.Properties
{
    /// <summary>
    /// The library's own application settings, kept in the user's config file.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Set once the update server allowed this copy to download an EXE update; cleared when
        /// the update is installed.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AllowQuoteForUpdate
        {
            get { return ((bool)(this["AllowQuoteForUpdate"])); }
            set { this["AllowQuoteForUpdate"] = value; }
        }

        /// <summary>
        /// The address of the update feed that the library's update check reads.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://updates.example/windows/update2.xml")]
        public string UpdateAddress
        {
            get { return ((string)(this["UpdateAddress"])); }
            set { this["UpdateAddress"] = value; }
        }

        /// <summary>
        /// When set (for example "http://127.0.0.1:8085"), every request to the account service
        /// goes to this address instead, with the same path and query.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ServiceAddress
        {
            get { return ((string)(this["ServiceAddress"])); }
            set { this["ServiceAddress"] = value; }
        }

        /// <summary>
        /// Where the Google Analytics events are posted (Measurement Protocol form fields). While
        /// empty, that channel stays off.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string GoogleAnalyticsAddress
        {
            get { return ((string)(this["GoogleAnalyticsAddress"])); }
            set { this["GoogleAnalyticsAddress"] = value; }
        }
    }
}
