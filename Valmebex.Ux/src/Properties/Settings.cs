/*
 * Defines the console's per-user settings as typed properties over ApplicationSettingsBase. Each
 * property reads and writes the base indexer by a string key equal to its own name, and casts the
 * stored object to the property type. When no saved value exists, the DefaultSettingValue text is
 * converted to that type. All callers share one synchronized instance through Default, and changes
 * made there are kept by the settings provider only after Save is called.
 */
using System.Configuration;

namespace Valmebex.Ux.Properties
{
    /// <summary>
    /// The console's user settings (display, refresh and trace choices), kept per user by the
    /// settings provider; Save writes them back.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so the shared Default can be used from more than one
        /// thread; it is created once, when the class is first used.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The indexer key must equal the property name exactly; a mismatch fails at run time when
        /// the setting is read or written, not at compile time.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ExcAutomateDisplayActivity
        {
            // The cast unboxes the stored object, so the stored value must be a bool; the default
            // text "True" converts to true.
            get { return (bool)this["ExcAutomateDisplayActivity"]; }
            set { this["ExcAutomateDisplayActivity"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExcDisplayRefreshOptions
        {
            get { return (bool)this["ExcDisplayRefreshOptions"]; }
            set { this["ExcDisplayRefreshOptions"] = value; }
        }

        /// <summary>
        /// For each of Exc, Fs and Sql, the AutomateDisplayActivity, ProtectDisplayActivity and
        /// RecoverDisplayActivity settings start true, while DisplayRefreshOptions starts false.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ExcProtectDisplayActivity
        {
            get { return (bool)this["ExcProtectDisplayActivity"]; }
            set { this["ExcProtectDisplayActivity"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ExcRecoverDisplayActivity
        {
            get { return (bool)this["ExcRecoverDisplayActivity"]; }
            set { this["ExcRecoverDisplayActivity"] = value; }
        }

        /// <summary>
        /// ExcTempMailboxInUsed and ExchangeMRIsConfig start false until a caller sets and saves
        /// them.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExcTempMailboxInUsed
        {
            get { return (bool)this["ExcTempMailboxInUsed"]; }
            set { this["ExcTempMailboxInUsed"] = value; }
        }

        /// <summary>
        /// The TraceEnableDp setting of each component starts false.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExcTraceEnableDp
        {
            get { return (bool)this["ExcTraceEnableDp"]; }
            set { this["ExcTraceEnableDp"] = value; }
        }

        /// <summary>
        /// The TraceFlags setting of each component starts as the text "service", while the
        /// matching TraceFlagsAPI setting starts from an empty default.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("service")]
        public string ExcTraceFlags
        {
            get { return (string)this["ExcTraceFlags"]; }
            set { this["ExcTraceFlags"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ExcTraceFlagsAPI
        {
            get { return (string)this["ExcTraceFlagsAPI"]; }
            set { this["ExcTraceFlagsAPI"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExchangeMRIsConfig
        {
            get { return (bool)this["ExchangeMRIsConfig"]; }
            set { this["ExchangeMRIsConfig"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool FsAutomateDisplayActivity
        {
            get { return (bool)this["FsAutomateDisplayActivity"]; }
            set { this["FsAutomateDisplayActivity"] = value; }
        }

        /// <summary>
        /// FsDisableAutoRefresh and SqlDisableAutoRefresh both start false.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool FsDisableAutoRefresh
        {
            get { return (bool)this["FsDisableAutoRefresh"]; }
            set { this["FsDisableAutoRefresh"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool FsDisplayRefreshOptions
        {
            get { return (bool)this["FsDisplayRefreshOptions"]; }
            set { this["FsDisplayRefreshOptions"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool FsProtectDisplayActivity
        {
            get { return (bool)this["FsProtectDisplayActivity"]; }
            set { this["FsProtectDisplayActivity"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool FsRecoverDisplayActivity
        {
            get { return (bool)this["FsRecoverDisplayActivity"]; }
            set { this["FsRecoverDisplayActivity"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool FsTraceEnableDp
        {
            get { return (bool)this["FsTraceEnableDp"]; }
            set { this["FsTraceEnableDp"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("service")]
        public string FsTraceFlags
        {
            get { return (string)this["FsTraceFlags"]; }
            set { this["FsTraceFlags"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FsTraceFlagsAPI
        {
            get { return (string)this["FsTraceFlagsAPI"]; }
            set { this["FsTraceFlagsAPI"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SqlAutomateDisplayActivity
        {
            get { return (bool)this["SqlAutomateDisplayActivity"]; }
            set { this["SqlAutomateDisplayActivity"] = value; }
        }

        /// <summary>
        /// SqlBackupState and SqlRestoreState are plain strings; this class puts no format on their
        /// content.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string SqlBackupState
        {
            get { return (string)this["SqlBackupState"]; }
            set { this["SqlBackupState"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SqlDisableAutoRefresh
        {
            get { return (bool)this["SqlDisableAutoRefresh"]; }
            set { this["SqlDisableAutoRefresh"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SqlDisplayRefreshOptions
        {
            get { return (bool)this["SqlDisplayRefreshOptions"]; }
            set { this["SqlDisplayRefreshOptions"] = value; }
        }

        /// <summary>
        /// The SQL backup option strings start from an empty default; the class stores whatever
        /// text a caller assigns.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string SqlDpBackupOptions
        {
            get { return (string)this["SqlDpBackupOptions"]; }
            set { this["SqlDpBackupOptions"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SqlBackupOptionsBackupDestination
        {
            get { return (string)this["SqlBackupOptionsBackupDestination"]; }
            set { this["SqlBackupOptionsBackupDestination"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SqlBackupOptionsBackupMethod
        {
            get { return (string)this["SqlBackupOptionsBackupMethod"]; }
            set { this["SqlBackupOptionsBackupMethod"] = value; }
        }

        /// <summary>
        /// Integer settings default from the text "0" to 0, and the (int) cast requires the stored
        /// value to be an int.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int SqlBackupOptionsBuffers
        {
            get { return (int)this["SqlBackupOptionsBuffers"]; }
            set { this["SqlBackupOptionsBuffers"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SqlBackupOptionsBufferSize
        {
            get { return (int)this["SqlBackupOptionsBufferSize"]; }
            set { this["SqlBackupOptionsBufferSize"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SqlBackupOptionsLowDBChange
        {
            get { return (int)this["SqlBackupOptionsLowDBChange"]; }
            set { this["SqlBackupOptionsLowDBChange"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SqlBackupOptionsMountWaitForData
        {
            get { return (string)this["SqlBackupOptionsMountWaitForData"]; }
            set { this["SqlBackupOptionsMountWaitForData"] = value; }
        }

        /// <summary>
        /// SqlLastUserName and SqlLastUserToken are user-scoped strings, so each user keeps a
        /// separate value.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string SqlLastUserName
        {
            get { return (string)this["SqlLastUserName"]; }
            set { this["SqlLastUserName"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SqlLastUserToken
        {
            get { return (string)this["SqlLastUserToken"]; }
            set { this["SqlLastUserToken"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SqlProtectDisplayActivity
        {
            get { return (bool)this["SqlProtectDisplayActivity"]; }
            set { this["SqlProtectDisplayActivity"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SqlRecoverDisplayActivity
        {
            get { return (bool)this["SqlRecoverDisplayActivity"]; }
            set { this["SqlRecoverDisplayActivity"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SqlRestoreState
        {
            get { return (string)this["SqlRestoreState"]; }
            set { this["SqlRestoreState"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SqlTraceEnableDp
        {
            get { return (bool)this["SqlTraceEnableDp"]; }
            set { this["SqlTraceEnableDp"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("service")]
        public string SqlTraceFlags
        {
            get { return (string)this["SqlTraceFlags"]; }
            set { this["SqlTraceFlags"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SqlTraceFlagsAPI
        {
            get { return (string)this["SqlTraceFlagsAPI"]; }
            set { this["SqlTraceFlagsAPI"] = value; }
        }

        /// <summary>
        /// AgtTraceFlags, McapiTraceFlags and MmcTraceFlags start from an empty default, unlike the
        /// per-component TraceFlags settings that start as "service".
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string AgtTraceFlags
        {
            get { return (string)this["AgtTraceFlags"]; }
            set { this["AgtTraceFlags"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string McapiTraceFlags
        {
            get { return (string)this["McapiTraceFlags"]; }
            set { this["McapiTraceFlags"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MmcTraceFlags
        {
            get { return (string)this["MmcTraceFlags"]; }
            set { this["MmcTraceFlags"] = value; }
        }

        /// <summary>
        /// TracingEnabled starts false.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool TracingEnabled
        {
            get { return (bool)this["TracingEnabled"]; }
            set { this["TracingEnabled"] = value; }
        }

        /// <summary>
        /// ReportingDisplayPeriod is kept as text, starting as "NoLimit".
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("NoLimit")]
        public string ReportingDisplayPeriod
        {
            get { return (string)this["ReportingDisplayPeriod"]; }
            set { this["ReportingDisplayPeriod"] = value; }
        }

        /// <summary>
        /// SelectVssDiagnostics starts false; like every setting here it is user scoped, so its
        /// setter may be used and Save keeps the value per user.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SelectVssDiagnostics
        {
            get { return (bool)this["SelectVssDiagnostics"]; }
            set { this["SelectVssDiagnostics"] = value; }
        }
    }
}
