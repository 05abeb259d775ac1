namespace Privevex.Noah.RemoteHost.Server.Properties
{
    /// <summary>
    /// The gateway's application settings, read from the applicationSettings section of App.config.
    /// </summary>
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>Subject of the client certificate in the user's store; empty: CloudClient.pfx.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExternalEntityGUID
        {
            get { return ((string)(this["ExternalEntityGUID"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AppId
        {
            get { return ((string)(this["AppId"])); }
        }

        /// <summary>URL of the main (cloud) server, commas for '/'; empty: the configured endpoint.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CloudRef
        {
            get { return ((string)(this["CloudRef"])); }
        }
    }
}
