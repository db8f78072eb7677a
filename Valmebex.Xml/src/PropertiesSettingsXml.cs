/*
 * Holds the Fm.Ux.Properties.Settings values as plain auto-properties with no logic of their own.
 * AppSettingsXml.GetPropertiesSettings fills one instance from the installed config and then from
 * user.config, so a value found in the second file overwrites the first. SetPropertiesSettingsXml
 * turns each property back into one setting element of the user.config section.
 */
using System;

using Valmebex.Common;

namespace Valmebex.Xml
{
    /// <summary>
    /// String properties are kept as raw text. Int and bool properties keep their defaults of 0 and
    /// false when a setting is absent from both files. Every property is written back on save, so
    /// defaults become stored values after the first save. Each property needs a matching case in
    /// GetPropertiesSettings and a matching entry in SetPropertiesSettingsXml.
    /// </summary>
    [Serializable()]
    public class PropertiesSettingsXml
    {
        /// <summary>
        /// Stays null when neither file has this setting. A save then writes an empty value
        /// element, so after a save and reload the property reads as an empty string, not null.
        /// </summary>
        public string StatusDisplayPeriod { get; set; }
        public string MaxDisplayMb { get; set; }
        public string ReportingDisplayPeriod { get; set; }
        public string SqlImplementation { get; set; }
        public string ExcImplemetation { get; set; }
        public string FsImplemetation { get; set; }
        public int InitChartDisplayCount { get; set; }
        public int TaskCompletionChartIndex { get; set; }
        public int TypeOfActivityChartIndex { get; set; }
        public int ProtectChartIndex { get; set; }
        public int RecoverChartIndex { get; set; }
        public int IMRChartIndex { get; set; }
        public int ManagedCapacityChartIndex { get; set; }
        public int CompressionChartIndex { get; set; }
        public int DeduplicationChartIndex { get; set; }
        /// <summary>
        /// The setting key drops the Is prefix, so this property is stored as
        /// FsDisplayRefreshOptions. The same holds for every bool property in this class.
        /// </summary>
        public bool IsFsDisplayRefreshOptions { get; set; }
        public bool IsFsDisableAutoRefresh { get; set; }
        public bool IsSqlDisplayRefreshOptions { get; set; }
        public bool IsSqlDisableAutoRefresh { get; set; }
        public bool IsExcDisplayRefreshOptions { get; set; }
        public bool IsExcDisableAutoRefresh { get; set; }
        public bool IsSelectVssDiagnostics { get; set; }
        public bool IsFsProtectDisplayActivity { get; set; }
        public bool IsFsRecoverDisplayActivity { get; set; }
        public bool IsFsAutomateDisplayActivity { get; set; }
        public bool IsSqlProtectDisplayActivity { get; set; }
        public bool IsSqlRecoverDisplayActivity { get; set; }
        public bool IsSqlAutomateDisplayActivity { get; set; }
        public bool IsExcProtectDisplayActivity { get; set; }
        public bool IsExcRecoverDisplayActivity { get; set; }
        public bool IsExcAutomateDisplayActivity { get; set; }
        public bool IsFsTraceEnableDp { get; set; }
        /// <summary>
        /// Trace flag strings are copied as raw text. Nothing parses them on load or save, so their
        /// content round-trips unchanged.
        /// </summary>
        public string FsTraceFlags { get; set; }
        public string ExcTraceFlags { get; set; }
        public bool IsExcTraceEnableDp { get; set; }
        public string SqlTraceFlags { get; set; }
        public bool IsSqlTraceEnableDp { get; set; }
        public bool IsTracingEnabled { get; set; }
        public bool IsTracingDetailed { get; set; }
        public string ExcTraceFlagsAPI { get; set; }
        public string SqlTraceFlagsAPI { get; set; }
        public string FsTraceFlagsAPI { get; set; }
        public string TraceFlagsAgent { get; set; }
        public string ExcRestoreState { get; set; }
        public string SqlBackupState { get; set; }
        public string SqlRestoreState { get; set; }
        public bool IsExcTempMailboxInUsed { get; set; }
        public bool IsExchangeMRIsConfig { get; set; }

    }

}
