using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Dp.Client;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Properties;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    /// Whether a server's agent controls it, and bringing the agent's and the console's trace
    /// state up to date after the diagnostics options change.
    /// </summary>
    public static class ControlManager
    {
        /// <summary>
        /// The server is under control when the client acceptor service is installed on it, or,
        /// with mustBeRunning, when that service is running.
        /// </summary>
        public static async Task<bool> IsServerUnderControlAsync(DpProblemDetermination dppd, bool mustBeRunning)
        {
            try
            {
                var agentState = await dppd.GetAgentStateInfoAsync();
                return mustBeRunning ? agentState.IsRunning : agentState.IsInstalled;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return false;
        }

        /// <summary>
        /// The console's trace follows Settings.TracingEnabled; a local agent gets the workload's
        /// trace switches in the shared application settings; both nodes reload their children.
        /// </summary>
        public static void RefreshAgentAndMmc(FmScopeNode computerNode, FmScopeNode logFilesScopeNode, DpCommon.WorkloadType workloadType, bool isLocal)
        {
            try
            {
                Tm.SetTraceLevel(Settings.Default.TracingEnabled ? SourceLevels.All : SourceLevels.Off);

                if (isLocal)
                {
                    string dpTraceFlags = DpCommon.WorkloadType.Exchange == workloadType ? Settings.Default.ExcTraceFlags
                        : DpCommon.WorkloadType.SQL == workloadType ? Settings.Default.SqlTraceFlags : Settings.Default.FsTraceFlags;
                    new TraceSettingsBase().SetTraceProps(workloadType,
                        Settings.Default.TracingEnabled ? Valmebex.Common.Constants.FmDiagnosticMode.On : Valmebex.Common.Constants.FmDiagnosticMode.Off,
                        dpTraceFlags, Settings.Default.McapiTraceFlags, Settings.Default.AgtTraceFlags);
                }

                computerNode.RefreshChildNodes();
                logFilesScopeNode.RefreshChildNodes();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
    }
}
