using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace Valmebex.Ux
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class TsmSettings : ApplicationSettingsBase
    {
        private static TsmSettings defaultInstance = (TsmSettings) Synchronized(new TsmSettings());

        public static TsmSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string ServerName
        {
            get
            {
                return (string) this["ServerName"];
            }
            set
            {
                this["ServerName"] = value;
            }
        }

        [DefaultSettingValue("1500"), DebuggerNonUserCode, UserScopedSetting]
        public string ServerPort
        {
            get
            {
                return (string) this["ServerPort"];
            }
            set
            {
                this["ServerPort"] = value;
            }
        }

        [DebuggerNonUserCode, DefaultSettingValue(""), UserScopedSetting]
        public string Id
        {
            get
            {
                return (string) this["Id"];
            }
            set
            {
                this["Id"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string ServerAddress
        {
            get
            {
                return (string) this["ServerAddress"];
            }
            set
            {
                this["ServerAddress"] = value;
            }
        }

        [DebuggerNonUserCode, UserScopedSetting, DefaultSettingValue("")]
        public string Pa2
        {
            get
            {
                return (string) this["Pa2"];
            }
            set
            {
                this["Pa2"] = value;
            }
        }
    }
}
