/*
 * Holds trace settings for the Exchange, SQL and file system workloads and for the agent, drawn
 * from two sources. Trace file and flags come from each workload's option file, and the enable
 * switches and workload flags come from the application properties settings. SetTraceProps writes
 * a diagnostic mode and flags for one workload back into the properties settings and saves them.
 * Both methods trace exceptions instead of throwing, so a failed Refresh can leave properties
 * partly filled.
 */
using System;
using System.DirectoryServices;
using Valmebex.Xml;
using Valmebex.Compression;
using Valmebex.Diagnostics.Tracing;
using Capability.Contracts.Common;

namespace Dp.Client
{
    public class TraceSettingsBase
    {
        #region Get/Set properties

        /// <summary>
        /// The enable switches, workload flags and MmcTraceEnabled come from the properties
        /// settings. The ApiTrace and AgentTrace file and flag values come from option files.
        /// </summary>
        public bool ExcDpTraceEnabled { get; set; }
        public string ExcDpTraceFlags { get; set; }

        public string ExchangeApiTraceFile { get; set; }
        public string ExchangeApiTraceFlags { get; set; }

        public bool SqlDpTraceEnabled { get; set; }
        public string SqlDpTraceFlags { get; set; }

        public string SqlApiTraceFile { get; set; }
        public string SqlApiTraceFlags { get; set; }

        public bool FsDpTraceEnabled { get; set; }
        public string FsDpTraceFlags { get; set; }

        public string FsApiTraceFile { get; set; }
        public string FsApiTraceFlags { get; set; }

        public string AgentTraceFile { get; set; }
        public string AgentTraceFlags { get; set; }

        public bool MmcTraceEnabled { get; set; }

        #endregion

        #region Public-Methods

        /// <summary>
        /// Each option file is queried with the same two keys for trace file and flags. An
        /// exception stops the remaining assignments, so later properties keep their earlier
        /// values.
        /// </summary>
        public void Refresh()
        {
            try
            {
                ExchangeApiTraceFile = DpCommon.GetOption(Valmebex.Common.Files.DpExchangeOptFile, "TRACEFIle");
                ExchangeApiTraceFlags = DpCommon.GetOption(Valmebex.Common.Files.DpExchangeOptFile, "TRACEFLags");

                SqlApiTraceFile = DpCommon.GetOption(Valmebex.Common.Files.DpSqlOptFile, "TRACEFIle");
                SqlApiTraceFlags = DpCommon.GetOption(Valmebex.Common.Files.DpSqlOptFile, "TRACEFLags");

                FsApiTraceFlags = DpCommon.GetOption(Valmebex.Common.Files.DpFileSystemOptFile, "TRACEFLags");
                FsApiTraceFile = DpCommon.GetOption(Valmebex.Common.Files.DpFileSystemOptFile, "TRACEFIle");

                AgentTraceFile = DpCommon.GetOption(Valmebex.Common.Files.VssRequestorOptFile, "TRACEFIle");
                AgentTraceFlags = DpCommon.GetOption(Valmebex.Common.Files.VssRequestorOptFile, "TRACEFLags");

                AppSettingsXml appXml = new AppSettingsXml();
                PropertiesSettingsXml xml = appXml.GetPropertiesSettings();

                ExcDpTraceEnabled = xml.IsExcTraceEnableDp;
                ExcDpTraceFlags = xml.ExcTraceFlags;

                SqlDpTraceEnabled = xml.IsSqlTraceEnableDp;
                SqlDpTraceFlags = xml.SqlTraceFlags;

                FsDpTraceEnabled = xml.IsFsTraceEnableDp;
                FsDpTraceFlags = xml.FsTraceFlags;

                MmcTraceEnabled = xml.IsTracingEnabled;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Loads the current properties settings, changes only the agent fields and those of
        /// eWorkloadType, and saves the whole set. Returns the save result, or false if any step
        /// throws.
        /// </summary>
        public bool SetTraceProps(DpCommon.WorkloadType eWorkloadType, Valmebex.Common.Constants.FmDiagnosticMode eDiagnosticsMode, string dpTraceFlags, string apiTraceFlags, string agentTraceFlags)
        {
            bool success = false;

            try
            {

                AppSettingsXml appSettingsXml = new AppSettingsXml();
                PropertiesSettingsXml xml = appSettingsXml.GetPropertiesSettings();
                
                // Agent flags are kept only in always-on diagnostic mode; any other mode clears
                // them, whatever the workload.
                if( eDiagnosticsMode == Valmebex.Common.Constants.FmDiagnosticMode.AlwaysOnDiagnostic )
                {
                    xml.TraceFlagsAgent = SetTraceFlags(agentTraceFlags, "service");
                }
                else
                {
                    xml.TraceFlagsAgent = string.Empty;
                }

                switch (eWorkloadType)
                {
                    case DpCommon.WorkloadType.Exchange:
                        // Off clears the global and Exchange switches and the Exchange flags but
                        // leaves ExcTraceFlagsAPI as it was. Any other mode sets both switches and
                        // fills both flag sets, using defaults when blank. IsTracingEnabled is
                        // shared, so turning one workload off also turns global tracing off.
                        if (eDiagnosticsMode == Valmebex.Common.Constants.FmDiagnosticMode.Off )
                        {
                            xml.IsTracingEnabled = false;
                            xml.IsExcTraceEnableDp = false;
                            xml.ExcTraceFlags = string.Empty;
                        }
                        else
                        {
                            xml.IsTracingEnabled = true;
                            xml.IsExcTraceEnableDp = true;
                            xml.ExcTraceFlags = SetTraceFlags(dpTraceFlags, "service");
                            xml.ExcTraceFlagsAPI = SetTraceFlags(apiTraceFlags, "service,api_detail");
                        }

                        break;
                    case DpCommon.WorkloadType.SQL:
                        // Same rules as Exchange, applied to the SQL fields.
                        if (eDiagnosticsMode ==  Valmebex.Common.Constants.FmDiagnosticMode.Off)
                        {
                            xml.IsTracingEnabled = false;
                            xml.IsSqlTraceEnableDp = false;
                            xml.SqlTraceFlags = string.Empty;
                        }
                        else
                        {
                            xml.IsTracingEnabled = true;
                            xml.IsSqlTraceEnableDp = true;
                            xml.SqlTraceFlags = SetTraceFlags(dpTraceFlags, "service");
                            xml.SqlTraceFlagsAPI = SetTraceFlags(apiTraceFlags, "service,api_detail");
                        }

                        break;
                    case DpCommon.WorkloadType.FileSystem:
                        if (eDiagnosticsMode == Valmebex.Common.Constants.FmDiagnosticMode.Off)
                        {
                            xml.IsTracingEnabled = false;
                            xml.IsFsTraceEnableDp = false;
                            xml.FsTraceFlags = string.Empty;
                        }
                        else
                        {
                            xml.IsTracingEnabled = true;
                            xml.IsFsTraceEnableDp = true;
                            xml.FsTraceFlags = SetTraceFlags(dpTraceFlags, "service");
                            xml.FsTraceFlagsAPI = SetTraceFlags(apiTraceFlags, "service,api_detail");
                        }

                        break;

                    case DpCommon.WorkloadType.Common:

                            // Common only sets the global switch: Off and On set it, and any other
                            // mode, such as AlwaysOnDiagnostic, leaves it unchanged.
                            switch (eDiagnosticsMode)
                            {
                                case Valmebex.Common.Constants.FmDiagnosticMode.Off:

                                    xml.IsTracingEnabled = false;
                                    break;

                                case Valmebex.Common.Constants.FmDiagnosticMode.On:
                                    xml.IsTracingEnabled = true;
                                    break;

                                default:
                                    break;
                            }

                            break;

                }

                // Workload types not handled above still reach the save, with only the agent flags
                // changed.
                success = appSettingsXml.SetPropertiesSettingsXml(xml);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return success;
        }

        /// <summary>
        /// Returns defaultFlags when traceFlags is null, empty or whitespace, otherwise traceFlags
        /// unchanged. For example, null with "service,api_detail" gives "service,api_detail", and "
        /// " with "service" gives "service".
        /// </summary>
        private static String SetTraceFlags(String traceFlags, String defaultFlags)
        {
            if (string.IsNullOrWhiteSpace(traceFlags))
            {
                return defaultFlags;
            }
            else
            {
                return traceFlags;
            }
        }
    }

    #endregion
}
