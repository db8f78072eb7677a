using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace Valmebex.Ux
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class SmtpSettings : ApplicationSettingsBase
    {
        private static SmtpSettings defaultInstance = (SmtpSettings) Synchronized(new SmtpSettings());

        public static SmtpSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [DefaultSettingValue(""), UserScopedSetting, DebuggerNonUserCode]
        public string MailEmailAddress
        {
            get
            {
                return (string) this["MailEmailAddress"];
            }
            set
            {
                this["MailEmailAddress"] = value;
            }
        }

        [DefaultSettingValue(""), DebuggerNonUserCode, UserScopedSetting]
        public string MailSmtpPa2
        {
            get
            {
                return (string) this["MailSmtpPa2"];
            }
            set
            {
                this["MailSmtpPa2"] = value;
            }
        }

        [DebuggerNonUserCode, UserScopedSetting, DefaultSettingValue("False")]
        public bool MailRequiresAuthentication
        {
            get
            {
                return (bool) this["MailRequiresAuthentication"];
            }
            set
            {
                this["MailRequiresAuthentication"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool MailSendAsHTML
        {
            get
            {
                return (bool) this["MailSendAsHTML"];
            }
            set
            {
                this["MailSendAsHTML"] = value;
            }
        }

        [UserScopedSetting, DefaultSettingValue(""), DebuggerNonUserCode]
        public string MailSmtpServer
        {
            get
            {
                return (string) this["MailSmtpServer"];
            }
            set
            {
                this["MailSmtpServer"] = value;
            }
        }

        [DebuggerNonUserCode, DefaultSettingValue("0"), UserScopedSetting]
        public string MailSmtpPort
        {
            get
            {
                return (string) this["MailSmtpPort"];
            }
            set
            {
                this["MailSmtpPort"] = value;
            }
        }

        [UserScopedSetting, DefaultSettingValue("False"), DebuggerNonUserCode]
        public bool MailRequiresSSL
        {
            get
            {
                return (bool) this["MailRequiresSSL"];
            }
            set
            {
                this["MailRequiresSSL"] = value;
            }
        }

        [UserScopedSetting, DefaultSettingValue(""), DebuggerNonUserCode]
        public string MailSmtpUserName
        {
            get
            {
                return (string) this["MailSmtpUserName"];
            }
            set
            {
                this["MailSmtpUserName"] = value;
            }
        }

        [DefaultSettingValue(""), DebuggerNonUserCode, UserScopedSetting]
        public string MailYourName
        {
            get
            {
                return (string) this["MailYourName"];
            }
            set
            {
                this["MailYourName"] = value;
            }
        }
    }
}
