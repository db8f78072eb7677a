/*
 * Holds the tracing configuration for a computer, read either locally or from a remote computer
 * through PowerShell. RefreshAsync picks the path. For a remote computer it runs
 * Get-FcmMmcPrivateInfo with PiGetTracingConfiguration, turns the first returned object into a
 * TraceSettings, and copies its Exchange, SQL and file-system trace file and flag values into this
 * instance. Otherwise it calls the inherited Refresh. The parameterless constructor loads local
 * values at once, while the computer constructor leaves all loading to RefreshAsync.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Threading.Tasks;
using fm.PowerShellSupport;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Vss;



namespace Dp.Client
{

    public class TraceSettings : TraceSettingsBase
    {
        public async Task RefreshAsync()
        {
            try
            {
                // A null Computer counts as local. When the remote call fails or returns no
                // object, the current trace values are kept unchanged.
                if (null != Computer && !Computer.IsLocalComputer)
                {
                    var credential = Computer.Credential;
                    var computerName = Computer.Name;
                    var data = await RefreshAsyncHelper(credential, computerName);

                    if (null != data)
                    {
                        ExchangeApiTraceFile = data.ExchangeApiTraceFile;
                        ExchangeApiTraceFlags = data.ExchangeApiTraceFlags;
                        SqlApiTraceFile = data.SqlApiTraceFile;
                        SqlApiTraceFlags = data.SqlApiTraceFlags;
                        FsApiTraceFile = data.FsApiTraceFile;
                        FsApiTraceFlags = data.FsApiTraceFlags;
                    }
                }
                else
                    Refresh();
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Queries the single named computer with the given credential and returns the first
        /// converted object, or null when nothing comes back or any step throws.
        /// </summary>
        private async Task<TraceSettings> RefreshAsyncHelper(System.Management.Automation.PSCredential credential,
            string computerName)
        {
            TraceSettings traceSettings = null;
            try
            {
                var computerNames = new List<string>();
                computerNames.Add(computerName);
                var methodName = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiGetTracingConfiguration");
                var data = await _ps.GetPowerShellResultsAsync(false, false, false, true, methodName,
                    computerNames, credential);
                // Errors is set only on this remote path, and before the results are parsed, so it
                // keeps the remote error records even when no settings object is produced.
                Errors = data.Item2;
                var traceSettingsList = _ps.GetBaseObjectList<TraceSettings>(data.Item1);
                if (traceSettingsList.Count > 0)
                    traceSettings = traceSettingsList[0];
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return traceSettings;
        }

        public List<ErrorRecord> Errors { get; set; }

        private PoSh _ps = new PoSh();


        public Valmebex.Model.IComputer Computer { get; set; }

        /// <summary>
        /// Reads the local settings immediately, unlike the constructor that takes a computer.
        /// </summary>
        public TraceSettings()
        {
            Refresh();
        }

        public TraceSettings(Valmebex.Model.IComputer Computer)
        {
            this.Computer = Computer;
        }
    }


}
