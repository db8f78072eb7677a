/*
 * Holds the logging and history-pruning settings of one computer, read either from the local
 * registry through the base class or, for a remote computer, by running a PowerShell command there
 * and copying five settings out of the first returned object. Exceptions on either path are handed
 * to Tm.TraceException and not rethrown.
 */
namespace Valmebex.ManagedCapacity
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Threading.Tasks;
    using fm.PowerShellSupport;
    using Valmebex.Diagnostics.Tracing;

    using Valmebex.Model;

    public class ActivityHistory : ActivityHistoryBase
    {
        PoSh _ps = new PoSh();
        public List<ErrorRecord> Errors { get; set; }
        public IComputer Computer { get; set; }

        /// <summary>
        /// Reads the local registry at once; the computer-specific constructor below does not, so
        /// its callers must await RefreshAsync before the settings hold anything.
        /// </summary>
        public ActivityHistory()
        {
            this.Refresh();
        }

        public ActivityHistory(Valmebex.Model.IComputer Computer)
        {
            this.Computer = Computer;
        }

        public async Task RefreshAsync()
        {
            try
            {
                // A null Computer is treated as the local machine, and the synchronous registry
                // read is used.
                if (this.Computer == null || this.Computer.IsLocalComputer)
                    Refresh();
                else
                {
                    ActivityHistory temp = await RefreshAsyncHelper(this.Computer.Credential, this.Computer.Name);

                    // A null result, from a caught exception in the helper or an empty result
                    // list, leaves the current settings unchanged.
                    if (temp != null)
                    {
                        this.FcmSnapinInstallationPath = temp.FcmSnapinInstallationPath;
                        this.AutomaticPruningManagedCapacityHistory = temp.AutomaticPruningManagedCapacityHistory;
                        this.RetentionDaysManagedCapacityHistory = temp.RetentionDaysManagedCapacityHistory;
                        this.AutomaticPruningScheduledActivityHistory = temp.AutomaticPruningScheduledActivityHistory;
                        this.RetentionDaysScheduledActivityHistory = temp.RetentionDaysScheduledActivityHistory;
                    }
                }
            }
            catch (Exception ex) { Tm.TraceException(Tm.TraceFm, ex); }
        }

        private async Task<ActivityHistory> RefreshAsyncHelper(PSCredential credential, string computerName)
        {
            ActivityHistory temp = null;

            try
            {
                var predicateName = new List<string>();
                predicateName.Add(computerName);
                string cmd = String.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiGetMmcLoggingConfiguration");

                // The computer name travels in a one-item list together with the credential; Item2
                // of the result is stored in Errors, which only this remote path sets, and only
                // the first converted object of Item1 is used.
                var results = await this._ps.GetPowerShellResultsAsync(false, false, false, true, cmd, predicateName, credential);
                
                this.Errors = results.Item2;
                var cmds = this._ps.GetBaseObjectList<ActivityHistory>(results.Item1);

                if (cmds.Count > 0)
                {
                    temp = cmds[0];
                }
            }
            catch (Exception ex) { Tm.TraceException(Tm.TraceFm, ex); }
            
            return temp;
        }
    }
}
