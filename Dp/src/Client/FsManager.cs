/*
 * Keeps this object's install details for a file system manager. Locally they come from the
 * inherited Refresh; for a remote IComputer, a PowerShell command runs on that machine and the
 * properties of the first object it returns are copied in. RefreshAsync chooses the path, and
 * RefreshAsyncHelper makes the remote call and records its PowerShell errors in Errors. Exceptions
 * on either path are traced rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management.Automation;
using System.Threading.Tasks;

using fm.PowerShellSupport;

using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;

namespace Dp.Client
{
    public class FsManager : FsManagerBase, IApplication
    {
        /// <summary>
        /// Holds the error records from the most recent remote query and stays unset until
        /// RefreshAsyncHelper has run.
        /// </summary>
        public List<ErrorRecord> Errors { get; set; }
        public IComputer Computer { get; set; }

        private PoSh _ps = new PoSh();

        public FsManager() : base()
        {
            Refresh();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one does not call Refresh, so the details are
        /// only filled by a later RefreshAsync.
        /// </summary>
        public FsManager(IComputer Computer)
        {
            this.Computer = Computer;
        }

        public async Task RefreshAsync()
        {
            try
            {
                // A null Computer or a local one falls back to the synchronous local Refresh.
                if (Computer != null && !Computer.IsLocalComputer)
                {
                    var fsManager = await RefreshAsyncHelper(Computer.Credential, Computer.Name);

                    IsModel = fsManager.IsModel;
                    ModelFilename = fsManager.ModelFilename;
                    Name = fsManager.Name;
                    Version = fsManager.Version;
                    IsInstalled = fsManager.IsInstalled;
                    MachineName = fsManager.MachineName;
                }
                else
                {
                    Refresh();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Returns null when the command yields no objects or throws; only the first returned
        /// object is kept.
        /// </summary>
        private async Task<FsManager> RefreshAsyncHelper(PSCredential credential, string computerName)
        {
            FsManager fsManager = null;

            try
            {
                var computerNameParameter = new List<string>();
                computerNameParameter.Add(computerName);

                var pInvokeString = string.Format(CultureInfo.InvariantCulture,
                    "Get-FcmMmcPrivateInfo -Name {0}", "PiFsManager");

                var results = await _ps.GetPowerShellResultsAsync(
                    false,
                    false,
                    false,
                    true,
                    pInvokeString,
                    computerNameParameter,
                    credential
                    );

                Errors = results.Item2;

                var fsManagers = _ps.GetBaseObjectList<FsManager>(results.Item1);
                if (fsManagers.Count > 0)
                {
                    fsManager = fsManagers[0];
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return fsManager;
        }
    }
}
