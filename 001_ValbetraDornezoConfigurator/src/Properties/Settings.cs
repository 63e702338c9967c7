using System.Configuration;

namespace Valbetra.Dornezo.Configurator.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>Folder of the settings files, appended to the program's folder.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"\Resource\systemSettings")]
        public string SysytemSettingsRelativePath
        {
            get { return (string)this["SysytemSettingsRelativePath"]; }
        }

        /// <summary>Culture name of the interface language; "en" is the neutral one.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("en")]
        public string UICulture
        {
            get { return (string)this["UICulture"]; }
            set { this["UICulture"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastDataBaseShearchRequest
        {
            get { return (string)this["LastDataBaseShearchRequest"]; }
            set { this["LastDataBaseShearchRequest"] = value; }
        }

        /// <summary>Where units are looked for: host:port addresses separated by ';'.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1:5020")]
        public string UnitAddresses
        {
            get { return (string)this["UnitAddresses"]; }
            set { this["UnitAddresses"] = value; }
        }
    }
}
