/*
 * Refreshes the properties describing a VSS requestor installation, either locally through the
 * inherited Refresh or on a remote computer through PowerShell. RefreshAsync chooses the path from
 * Computer. For a remote computer, RefreshAsyncHelper runs one command with the computer's
 * credential and builds a temporary instance from the output. RefreshAsync then copies that
 * instance's fields onto this one.
 */
using Valmebex;
using Valmebex.Diagnostics.Tracing;
using fm.PowerShellSupport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading.Tasks;

namespace Dp.Client
{
    public class VssRequestorManager : VssRequestorManagerBase
    {
        /// <summary>
        /// Replaced with the error records from each remote query; the local path leaves it
        /// unchanged.
        /// </summary>
        public List<ErrorRecord> Errors { get; set; }
        public Valmebex.Model.IComputer Computer { get; set; }
        PoSh _ps = new PoSh();

        /// <summary>
        /// Computer stays null here, so later RefreshAsync calls also take the local path.
        /// </summary>
        public VssRequestorManager()
        {
            Refresh();
        }
        /// <summary>
        /// No refresh happens here; callers must await RefreshAsync to populate properties.
        /// </summary>
        public VssRequestorManager(Valmebex.Model.IComputer Computer)
        {
            this.Computer = Computer;
        }

        public async Task RefreshAsync()
        {
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    Refresh();
                }
                else
                {
                    var ret = await RefreshAsyncHelper(Computer.Credential, Computer.Name);

                    // Null means the query threw or returned no object, so the existing property
                    // values are kept.
                    if (ret != null)
                    {
                        Version = ret.Version;
                        IsInstalled = ret.IsInstalled;
                        NodeName = ret.NodeName;
                        ServerName = ret.ServerName;
                        ServerType = ret.ServerType;
                        LanguagePacks = ret.LanguagePacks;
                        FcmComponentName = ret.FcmComponentName;
                        MediaPath = ret.MediaPath;
                        IsOnMedia = ret.IsOnMedia;
                        VersionOnMediaString = ret.VersionOnMediaString;
                        VersionOnMedia = ret.VersionOnMedia;
                        VersionInstalled = ret.VersionInstalled;
                        UpdateIsAvailableOnMedia = ret.UpdateIsAvailableOnMedia;
                        IsInstalledAdminClient = ret.IsInstalledAdminClient;
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions are traced and swallowed, so callers cannot tell a failure from an
                // unchanged result.
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }

        private async Task<VssRequestorManager> RefreshAsyncHelper(PSCredential credential, string computerName)
        {
            VssRequestorManager vssRequestorManager = null;

            try
            {
                var computers = new List<string>();
                computers.Add(computerName);
                var command = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiVssRequestorManager");
                var tuple = await _ps.GetPowerShellResultsAsync(false, false, false, true, command, computers, credential);
                
                // Assigned before parsing, so errors are kept even if a later step throws.
                Errors = tuple.Item2;
                var VssRequestorManagers = _ps.GetBaseObjectList<VssRequestorManager>(tuple.Item1);

                // String outputs of the same command become the language packs, e.g. one object
                // plus two strings gives two packs.
                var results = _ps.GetPsObjectOfType<string>(tuple.Item1);
                var LanguagePacks = results.Select(psObj => psObj.ToString()).ToList();

                if (VssRequestorManagers.Count > 0)
                {
                    // Only the first returned object is used; any others are ignored.
                    vssRequestorManager = VssRequestorManagers[0];
                    vssRequestorManager.LanguagePacks = LanguagePacks;
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            return vssRequestorManager;
        }
    }
}
