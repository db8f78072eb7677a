/*
 * Drives the console's PowerShell module from .NET: each public call builds one command line and
 * hands it, with a target computer and credential, to a single PoSh instance, then turns what
 * comes back into a value or an IStatus. Private-info calls go through InvokePrivateInfoAsync,
 * which adds a quoted -Parameters hashtable, and then through InvokeAsync, which traces the masked
 * command and runs it. Getters take the first output object and let exceptions reach the caller,
 * except the computer-information call, which returns null. The Set, Prune and options calls catch
 * every exception into an RC -1 status, and the two synchronous methods block on their async
 * forms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using fm.PowerShellSupport;
using Capability.Contracts.Common;
using Capability.Contracts.Mmc;
using Capability.Implementations.Common;
using Capability.Implementations.Mmc;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.ManagedCapacity;
using Valmebex.Resources.Messages;
using Valmebex.Xml;

namespace Capability.Manager.Mmc
{
    /// <summary>
    /// Runs the console module's cmdlets (Get-FcmMmcComputerInformation, Get-FcmMmcPrivateInfo
    /// -Name Pi…, Clear-FcmMmc…History) through PoSh with the MMC module imported. A null or empty
    /// computer name means the local computer. Results come back as the module's objects copied
    /// into the local types; the error stream becomes a failed Status (RC -1, one message each).
    /// </summary>
    public class CapabilityManagerMmcPS : ICapabilityManagerMmc
    {
        /// <summary>
        /// The one PoSh instance that every call on this object runs through, including the
        /// GetBaseObjectList conversion in FirstOf.
        /// </summary>
        PoSh _ps = new PoSh();

        /// <summary>
        /// May stay null: every use here goes through ?.Invoke, so nothing is traced then.
        /// </summary>
        public Action<object> TraceMMC { get; set; }

        private static string Quote(string value)
        {
            // Makes a PowerShell single-quoted literal by doubling embedded quotes and turning
            // null into empty, so the value it's comes out as 'it''s' and null comes out as ''.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Runs one command line on the computer; output objects and errors as PoSh gives them.
        /// </summary>
        private async Task<Tuple<List<PSObject>, List<ErrorRecord>>> InvokeAsync(string command, string computerName, PSCredential credential, PSSession session = null)
        {
            var computerList = new List<string>();
            // A blank or whitespace-only name leaves the list empty rather than holding an empty
            // entry.
            if (!string.IsNullOrWhiteSpace(computerName))
                computerList.Add(computerName);

            // The trace gets the command after PoSh.MaskPasswords, never the raw line.
            TraceMMC?.Invoke(string.Format("InvokeAsync -> {0}", PoSh.MaskPasswords(command)));
            // ConfigureAwait(false) keeps the continuation off the caller's context, so the
            // blocking wrappers further down do not wait on a context they hold.
            return await _ps.GetPowerShellResultsAsync(false, false, false, true, command, computerList, credential, session).ConfigureAwait(false);
        }

        /// <summary>
        /// Get-FcmMmcPrivateInfo -Name name [-Parameters @{key='value';…}].
        /// </summary>
        private Task<Tuple<List<PSObject>, List<ErrorRecord>>> InvokePrivateInfoAsync(string computerName, PSCredential credential, string name, Dictionary<string, string> parameters = null)
        {
            // The name is inserted unquoted, so it has to be a bare word such as PiGetUtcOffset.
            var command = "Get-FcmMmcPrivateInfo -Name " + name;
            // Keys go in bare and values go through Quote: for A=1 and B=x the command ends in
            // -Parameters @{A='1';B='x'}, and a null or empty dictionary adds nothing.
            if (parameters != null && parameters.Count > 0)
                command += " -Parameters @{" + string.Join(";", parameters.Select(p => p.Key + "=" + Quote(p.Value))) + "}";
            return InvokeAsync(command, computerName, credential);
        }

        /// <summary>
        /// With no error records it returns a fresh Status as Status constructs it. Otherwise it
        /// sets RC to -1 and adds one password-masked message per record, prefixed with
        /// FmString.Error and a colon, so two records give two messages.
        /// </summary>
        private IStatus GetStatus(List<ErrorRecord> errorRecords)
        {
            var status = new Status();
            if (errorRecords != null && errorRecords.Count > 0)
            {
                status.RC = -1;
                foreach (var errorRecord in errorRecords)
                {
                    // Uses the exception's trimmed message when the record has an exception, and
                    // the record's own text otherwise.
                    var message = errorRecord.Exception != null ? errorRecord.Exception.Message.Trim() : errorRecord.ToString();
                    status.Messages.Add(string.Format("{0}: {1}", FmString.Error, PoSh.MaskPasswords(message)));
                }
                // The joined messages go to the trace as well as into the status.
                TraceMMC?.Invoke(string.Format("GetStatus PowerShell Cmdlet returned error -> {0}", string.Join(",", status.Messages)));
            }
            return status;
        }

        /// <summary>
        /// Handles exceptions thrown while building or running a command: it traces the exception
        /// through Tm and returns RC -1 with the exception's message as the only message.
        /// </summary>
        private IStatus GetStatus(Exception ex)
        {
            Tm.TraceException(Tm.TraceFm, ex);
            var status = new Status { RC = -1 };
            status.Messages.Add(ex.Message);
            return status;
        }

        private T FirstOf<T>(Tuple<List<PSObject>, List<ErrorRecord>> results) where T : new()
        {
            // The status built from the errors is not returned, so errors surface only in
            // TraceMMC.
            GetStatus(results.Item2);
            // The result is the first converted object, or default(T) when the converted list is
            // empty.
            return _ps.GetBaseObjectList<T>(results.Item1).FirstOrDefault();
        }

        public async Task<IFcmMmcComputerInformation> GetFcmMmcComputerInformationAsync(List<string> computerNames, PSCredential credential, PSSession session = null)
        {
            try
            {
                // Only the first name is used: for the list [a, b] the command goes to a alone,
                // and a null or empty list gives a null name.
                var computerName = computerNames != null && computerNames.Count > 0 ? computerNames[0] : null;
                return FirstOf<FcmMmcComputerInformation>(await InvokeAsync("Get-FcmMmcComputerInformation", computerName, credential, session));
            }
            catch (Exception ex)
            {
                // Any exception from the invocation or from FirstOf is traced and turned into null
                // rather than thrown.
                Tm.TraceException(Tm.TraceFm, ex);
                return null;
            }
        }

        /// <summary>
        /// The interface form has no session parameter, so it always passes null.
        /// </summary>
        Task<IFcmMmcComputerInformation> ICapabilityManagerMmc.GetFcmMmcComputerInformationAsync(List<string> computerNames, PSCredential credential)
        {
            return GetFcmMmcComputerInformationAsync(computerNames, credential, null);
        }

        public async Task<string> GetUtcOffsetAsync(string computerName, PSCredential credential)
        {
            // There is no try/catch here, so an exception from the invocation reaches the caller.
            var results = await InvokePrivateInfoAsync(computerName, credential, "PiGetUtcOffset");
            GetStatus(results.Item2);
            // Errors are traced but not returned; with no output object the method returns null,
            // and otherwise the first object's BaseObject as text.
            var first = results.Item1.FirstOrDefault();
            return first == null ? null : first.BaseObject.ToString();
        }

        public async Task<ActivityHistory> GetMmcLoggingConfigAsync(string computerName, PSCredential credential)
        {
            return FirstOf<ActivityHistory>(await InvokePrivateInfoAsync(computerName, credential, "PiGetMmcLoggingConfiguration"));
        }

        public async Task<IStatus> SetMmcLoggingConfigAsync(string computerName, PSCredential credential, bool pruneManagedCapacityHistory, uint daysManagedCapacityHistory, bool pruneScheduledActivityHistory, uint daysScheduledActivityHistory)
        {
            try
            {
                // Each value is turned into text and quoted, so true becomes 'True' and 30 days
                // becomes '30'.
                var results = await InvokePrivateInfoAsync(computerName, credential, "PiSetMmcLoggingConfiguration", new Dictionary<string, string>
                {
                    { "PiAutomaticPruningManagedCapacityHistory", pruneManagedCapacityHistory.ToString() },
                    { "PiRetentionDaysManagedCapacityHistory", daysManagedCapacityHistory.ToString() },
                    { "PiAutomaticPruningScheduledActivityHistory", pruneScheduledActivityHistory.ToString() },
                    { "PiRetentionDaysScheduledActivityHistory", daysScheduledActivityHistory.ToString() }
                });
                return GetStatus(results.Item2);
            }
            catch (Exception ex)
            {
                return GetStatus(ex);
            }
        }

        /// <summary>
        /// Clear-FcmMmc{what}History: stores the retention (and whether pruning stays automatic),
        /// then prunes once.
        /// </summary>
        private async Task<IStatus> PruneHistoryAsync(string what, string computerName, PSCredential credential, bool automaticPruning, uint retentionDays)
        {
            try
            {
                // For ManagedCapacity, 14 days and automaticPruning false, this builds
                // Clear-FcmMmcManagedCapacityHistory -RetentionDays 14 -NoAutomaticPruning; with
                // true the switch is left off.
                var command = string.Format("Clear-FcmMmc{0}History -RetentionDays {1}{2}", what, retentionDays, automaticPruning ? string.Empty : " -NoAutomaticPruning");
                return GetStatus((await InvokeAsync(command, computerName, credential)).Item2);
            }
            catch (Exception ex)
            {
                return GetStatus(ex);
            }
        }

        public Task<IStatus> PruneManagedCapacityHistoryAsync(string computerName, PSCredential credential, bool automaticPruning, uint retentionDays)
        {
            return PruneHistoryAsync("ManagedCapacity", computerName, credential, automaticPruning, retentionDays);
        }

        public Task<IStatus> PruneScheduledActivityHistoryAsync(string computerName, PSCredential credential, bool automaticPruning, uint retentionDays)
        {
            return PruneHistoryAsync("ScheduledActivity", computerName, credential, automaticPruning, retentionDays);
        }

        public async Task<TraceSettings> GetTracingConfigAsync(string computerName, PSCredential credential)
        {
            return FirstOf<TraceSettings>(await InvokePrivateInfoAsync(computerName, credential, "PiGetTracingConfiguration"));
        }

        public async Task<IStatus> SetTracingConfigAsync(string computerName, PSCredential credential, DpCommon.WorkloadType workloadType, Constants.FmDiagnosticMode diagnosticMode, string dpTraceFlags, string apiTraceFlags, string agentTraceFlags)
        {
            try
            {
                // Enums go as their names, and null flag strings become '' through Quote.
                var results = await InvokePrivateInfoAsync(computerName, credential, "PiSetTracingConfiguration", new Dictionary<string, string>
                {
                    { "PiParamWorkload", workloadType.ToString() },
                    { "PiParamDiagnosticsMode", diagnosticMode.ToString() },
                    { "PiParamDpTracingFlags", dpTraceFlags },
                    { "PiParamApiTracingFlags", apiTraceFlags },
                    { "PiParamAgentTracingFlags", agentTraceFlags }
                });
                return GetStatus(results.Item2);
            }
            catch (Exception ex)
            {
                return GetStatus(ex);
            }
        }

        /// <summary>
        /// Writes each non-empty trace file name as TRACEFIle into its option file on the computer,
        /// through the Dp.Client the module has loaded.
        /// </summary>
        public async Task<IStatus> TracingConfigSetOptionsAsync(string computerName, PSCredential credential, string excOptFile, string sqlOptFile, string fsOptFile, string excTraceFile, string sqlTraceFile, string fsTraceFile)
        {
            try
            {
                var lines = new List<string>();
                // Pairs each option file with its trace file in Exchange, SQL, file-system order;
                // a pair is written only when both halves are non-empty.
                foreach (var pair in new[] { Tuple.Create(excOptFile, excTraceFile), Tuple.Create(sqlOptFile, sqlTraceFile), Tuple.Create(fsOptFile, fsTraceFile) })
                {
                    if (!string.IsNullOrEmpty(pair.Item1) && !string.IsNullOrEmpty(pair.Item2))
                        lines.Add(string.Format("[Dp.Client.DpCommon]::SetOption({0}, 'TRACEFIle', {1})", Quote(pair.Item1), Quote(pair.Item2)));
                }
                // With no complete pair, PowerShell is not called and a new Status is returned.
                if (lines.Count == 0)
                    return new Status();
                // All lines run as one command joined by '; ', so a single invocation sets every
                // file. If only the SQL pair is set, the line is
                // [Dp.Client.DpCommon]::SetOption('<sql opt>', 'TRACEFIle', '<sql trace>').
                return GetStatus((await InvokeAsync(string.Join("; ", lines), computerName, credential)).Item2);
            }
            catch (Exception ex)
            {
                return GetStatus(ex);
            }
        }

        /// <summary>
        /// Turns the workload's DP, API and agent traces on (default flags) or off on the computer;
        /// all off is mode Off, any on is Custom with the flags of the traces that are on.
        /// The console's own trace is this process's and is not sent.
        /// </summary>
        public Task<IStatus> TracingConfigSetDiagnosticModeAsync(string computerName, PSCredential credential, DpCommon.WorkloadType workloadType, bool dpTrace, bool apiTrace, bool agentTrace, bool mmcTrace)
        {
            // dp off, api on and agent off give Custom with the flags '', 'service,api_detail' and
            // ''; all three off give Off with every flag empty.
            var mode = dpTrace || apiTrace || agentTrace ? Constants.FmDiagnosticMode.Custom : Constants.FmDiagnosticMode.Off;
            return SetTracingConfigAsync(computerName, credential, workloadType, mode,
                dpTrace ? "service" : string.Empty, apiTrace ? "service,api_detail" : string.Empty, agentTrace ? "service" : string.Empty);
        }

        public PropertiesSettingsXml GetAppPropertiesSettings(string computerName, PSCredential credential)
        {
            // Blocks until the async form finishes. GetAwaiter().GetResult() rethrows the
            // exception itself rather than wrapping it in an AggregateException, and nothing
            // catches it on this path.
            return GetAppPropertiesSettingsAsync(computerName, credential).GetAwaiter().GetResult();
        }

        public async Task<PropertiesSettingsXml> GetAppPropertiesSettingsAsync(string computerName, PSCredential credential)
        {
            return FirstOf<PropertiesSettingsXml>(await InvokePrivateInfoAsync(computerName, credential, "PiAppPropertySetting").ConfigureAwait(false));
        }

        public IStatus SetAppPropertiesSettings(PropertiesSettingsXml setting, string computerName, PSCredential credential)
        {
            // Blocks on the async form, whose catch already turns failures into a status.
            return SetAppPropertiesSettingsAsync(setting, computerName, credential).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends the settings binary-serialised in base 64, as PiSetAppPropertySetting reads them.
        /// </summary>
        public async Task<IStatus> SetAppPropertiesSettingsAsync(PropertiesSettingsXml setting, string computerName, PSCredential credential)
        {
            try
            {
                string encoded;
                using (var stream = new MemoryStream())
                {
                    // BinaryFormatter throws if PropertiesSettingsXml is not serialisable, and
                    // that exception lands in the catch below as an RC -1 status.
                    new BinaryFormatter().Serialize(stream, setting);
                    // Base 64 uses only letters, digits, +, / and =, so Quote has no quote to
                    // double in this value.
                    encoded = Convert.ToBase64String(stream.ToArray());
                }
                var results = await InvokePrivateInfoAsync(computerName, credential, "PiSetAppPropertySetting", new Dictionary<string, string> { { "PiParamAppPropertySetting", encoded } }).ConfigureAwait(false);
                return GetStatus(results.Item2);
            }
            catch (Exception ex)
            {
                return GetStatus(ex);
            }
        }
    }
}
