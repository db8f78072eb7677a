/*
 * Tracks the two configuration flags IsFcmConfiguredForLocal and IsFcmConfiguredForTsm, read
 * locally through the inherited Refresh or remotely through PowerShell. For a remote IComputer,
 * RefreshAsync runs a fixed Get-FcmMmcPrivateInfo query on that host and takes the first object it
 * yields. It calls DeserializeConfigurationStatus on that object and copies both flags onto this
 * instance. PowerShell errors are kept in Errors, and exceptions are traced, not thrown.
 */
using System;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using fm.PowerShellSupport;
using System.Collections.Generic;
using System.Management.Automation;
using System.Threading.Tasks;

namespace Dp.Client
{
    //**************************************************
    #region DpFsManagerHelper Class

    public class DpFsManagerHelper : DpFsManagerHelperBase
    {
        // private property
        private PoSh _ps = new PoSh();

        // public property
        public List<ErrorRecord> Errors { get; set; }
        public IComputer Computer { get; set; }


        // constructors
        public DpFsManagerHelper()
        {
            // get the infomation
            this.Refresh();
        }

        /// <summary>
        /// This constructor only stores the target; the flags stay unset until RefreshAsync runs.
        /// </summary>
        public DpFsManagerHelper(IComputer Computer)
        {
            this.Computer = Computer;
        }

        // public methods
        public async Task RefreshAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (this.Computer == null || this.Computer.IsLocalComputer == true)
                {
                    this.Refresh();
                    return;
                }
                
                var temp = await RefreshAsyncHelper(this.Computer.Credential, this.Computer.Name);

                // A null result leaves both flags as they were.
                if (temp != null)
                {
                    this.IsFcmConfiguredForLocal = temp.IsFcmConfiguredForLocal;
                    this.IsFcmConfiguredForTsm = temp.IsFcmConfiguredForTsm;
                }
            }
            catch (Exception e) { Tm.TraceException(Tm.TraceFm, e); }
        }

        //**************************************************
        #region private methods

        private async Task<DpFsManagerHelper> RefreshAsyncHelper(PSCredential credential, string computerName)
        {
            DpFsManagerHelper localObject = null;

            try
            {
                // Example
                // $R = Get-FcmMmcPrivateInfo -Name PiDpFsManagerHelper

                var computerNames = new List<string>();
                computerNames.Add(computerName);

                var cmd = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiDpFsManagerHelper");
                
                var tuple = await this._ps.GetPowerShellResultsAsync(false, false, false, true, cmd, computerNames, credential);

                // Errors is replaced on every remote call that returns, even if no object came
                // back.
                this.Errors = tuple.Item2;
                var objs = this._ps.GetBaseObjectList<DpFsManagerHelper>(tuple.Item1);

                if (objs.Count > 0)
                {
                    localObject = objs[0];
                }

                // DeserializeConfigurationStatus runs only on the object built from remote output,
                // before RefreshAsync reads its flags; an empty result skips it and the method
                // returns null.
                if (localObject != null)
                {
                    localObject.DeserializeConfigurationStatus();
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return localObject;
        }

        #endregion private methods
    }

    #endregion DpFsManagerHelper Class
}
