/*
 * Reports the configuration status of the SQL workload, either for the local machine or for a
 * remote computer. The local path reuses the base class's Refresh. The remote path runs a
 * PowerShell command on the named computer and takes the first returned object. It rebuilds that
 * object's status values from their string forms and copies both values onto this instance.
 * Exceptions are traced and swallowed, and the command's error records are kept in Errors.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Management.Automation.Runspaces;
using System.Management.Automation;

using Tm = Valmebex.Diagnostics.Tracing.Tm;

namespace Dp.Client
{
    public class DpSqlServerManagerHelper : DpSqlServerManagerHelperBase
    {
        #region Construction

        /// <summary>
        /// Evaluates the local status immediately, so a new instance is populated without an
        /// awaited call.
        /// </summary>
        public DpSqlServerManagerHelper()
        {
            Refresh();
        }
        #endregion Construction

        #region Attributes

        private fm.PowerShellSupport.PoSh _ps = new fm.PowerShellSupport.PoSh();

        public List<ErrorRecord> Errors { get; set; }
        public Valmebex.Model.IComputer Computer { get; set; }

        /// <summary>
        /// Only stores the target computer; both statuses keep their defaults until RefreshAsync is
        /// awaited.
        /// </summary>
        public DpSqlServerManagerHelper(Valmebex.Model.IComputer Computer)
        {
            this.Computer = Computer;            
        }
        #endregion

        #region Methods


        public async Task RefreshAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // A null Computer counts as local, so it takes the synchronous in-process path.
                if (Computer == null || Computer.IsLocalComputer)
                {
                    Refresh();
                }
                else
                {
                    var obj = await RefreshAsyncHelper(Computer.Credential, Computer.Name);
                    // When nothing came back, the previous status values are left as they were.
                    if (obj != null)
                    {
                        IsFcmConfiguredForLocal = obj.IsFcmConfiguredForLocal;
                        IsFcmConfiguredForTsm = obj.IsFcmConfiguredForTsm;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }
        /// <summary>
        /// Returns null when the command yields no objects or throws; callers must handle null.
        /// </summary>
        private async Task<DpSqlServerManagerHelper> RefreshAsyncHelper(PSCredential credential, string computerName)
        {
            DpSqlServerManagerHelper obj = null;
            try
            {
              

                List<string> computers = new List<string>();
                computers.Add(computerName);
                string command = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiDpSqlServerManagerHelper");
                var res = await _ps.GetPowerShellResultsAsync(false, false, false, true, command, computers, credential);
                // Replaced on every remote call, so it holds only the latest run's error records.
                Errors = res.Item2;
                var objList = _ps.GetBaseObjectList<DpSqlServerManagerHelper>(res.Item1);
                if (objList.Count > 0)
                {
                    obj = objList[0];
                }
                if (obj != null)
                {
                    // The returned statuses are rebuilt from its _serialized strings, because
                    // RefreshAsync copies the enum properties.
                    obj.DeserializeConfigurationStatus();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return obj;
        }
        #endregion
    }
}
