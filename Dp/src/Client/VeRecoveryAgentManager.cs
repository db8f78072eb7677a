/*
 * Describes the VMware recovery agent component: whether it is installed, its installed version,
 * and the node, server, server type and language packs it is configured with.
 * VeRecoveryAgentManagerBase.Refresh fills every property in a fixed order from local folders, a
 * configuration file and DpCommon lookups. Most getters trace and swallow their own exceptions and
 * return a default, so one failed lookup rarely stops the rest. VeRecoveryAgentManager adds remote
 * support. Its RefreshAsync runs Get-FcmMmcPrivateInfo with PiVeRecoveryAgentManager on a
 * non-local computer and copies the first returned object's properties, or else falls back to the
 * local Refresh.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using PoSh = fm.PowerShellSupport.PoSh;
using System.Threading.Tasks;
using Valmebex.Resources.Messages;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Common;
using System.IO;
using Microsoft.Win32;
using fm.PowerShellSupport;

namespace Dp.Client
{
    /// <summary>
    /// Properties have protected setters, so they change only through Refresh here or through a
    /// subclass such as VeRecoveryAgentManager.
    /// </summary>
    public class VeRecoveryAgentManagerBase
    {
        public string Version { get; protected set; }

        public bool IsInstalled { get; protected set; }

        public string NodeName { get; protected set; }

        public string ServerName { get; protected set; }

        public DpCommon.TsmServerType ServerType { get; protected set; }

        public List<string> LanguagePacks { get; protected set; }

        public string FcmComponentName { get; protected set; }

        public string MediaPath { get; protected set; }

        public bool IsOnMedia { get; protected set; }

        public string VersionOnMediaString { get; protected set; }

        public Version VersionOnMedia { get; protected set; }

        public Version VersionInstalled { get; protected set; }

        public bool UpdateIsAvailableOnMedia { get; protected set; }

        public VeRecoveryAgentManagerBase()
        {
        }

        public void Refresh()
        {
            // Version and VersionInstalled both come from the same executable probe. An exception
            // from a getter without its own try block, such as GetNodeName or GetServerName, skips
            // every later assignment and leaves those properties at their previous values.
            try
            {
                Version = GetVersion();
                IsInstalled = GetIsInstalled();
                NodeName = GetNodeName();
                ServerName = GetServerName();
                ServerType = GetServerType();
                LanguagePacks = GetLanguagePacks();
                FcmComponentName = GetFcmComponentName();
                MediaPath = VeRaMediaPath();
                IsOnMedia = IsVeRaOnMedia();
                VersionOnMediaString = GetVeRaVersionOnMediaString();
                VersionOnMedia = GetVeRaVersionOnMedia();
                VersionInstalled = GetVeRaVersionInstalled();
                UpdateIsAvailableOnMedia = UpdateAvailableOnMedia();
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        private string GetVersion()
        {
            // Returns an empty string, not null, when no complete executable pair is found or the
            // version lookup fails.
            string ver = string.Empty;
            try
            {
                Version v = GetVeRaVersionInstalled();
                if (null != v)
                {
                    ver = v.ToString();
                }
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return ver;
        }

        /// <summary>
        /// The agent counts as installed only when a complete shell and mount executable pair
        /// exists under DpVmwFolder. The first pair is recoveryagentshell.exe with
        /// recoveryagent.exe, and the second is tdpvmwareshell.exe with tdpvmwaremount.exe. One
        /// file of a pair alone is not enough, and a null folder yields false.
        /// </summary>
        private bool GetIsInstalled()
        {
            bool isInstalled = false;
            try
            {
                if (Folders.DpVmwFolder != null)
                {
                    string shellpath = null;
                    string mountpath = null;

                    shellpath = Files.PathCombine(Folders.DpVmwFolder, "shell\\recoveryagentshell.exe");
                    mountpath = Files.PathCombine(Folders.DpVmwFolder, "mount\\recoveryagent.exe");
                    if (File.Exists(shellpath) && File.Exists(mountpath))
                    {
                        isInstalled = true;
                    }
                    else
                    {
                        // Checked only when the first pair is incomplete.
                        shellpath = Files.PathCombine(Folders.DpVmwFolder, "shell\\tdpvmwareshell.exe");
                        mountpath = Files.PathCombine(Folders.DpVmwFolder, "mount\\tdpvmwaremount.exe");
                        if (File.Exists(shellpath) && File.Exists(mountpath))
                        {
                            isInstalled = true;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return isInstalled;
        }

        private string GetNodeName()
        {
            // The node name comes from the VEBACKUPNode option in the SQL data protection
            // configuration file.
            return DpCommon.GetOption(Files.DpSqlCfgFile, "VEBACKUPNode");
        }

        private string GetServerName()
        {
            DpCommon common = new DpCommon();
            // The server name and server type are looked up with the Sql application type.
            return common.GetTsmServerName(DpCommon.DpAppType.Sql);
        }

        private DpCommon.TsmServerType GetServerType()
        {
            DpCommon common = new DpCommon();
            return common.GetTsmServerType(DpCommon.DpAppType.Sql);
        }

        private List<string> GetLanguagePacks()
        {
            DpCommon common = new DpCommon();
            // Language packs are read from the tdpsql key under the current-version software path.
            return common.GetTsmLanguagePacks("software\\ibm\\adsm\\currentversion\\tdpsql");
        }

        private string GetFcmComponentName()
        {
            return FmString.DpVMwareRecoveryAgent;
        }

        private string VeRaMediaPath()
        {
            string media = null;
            return media;
        }

        private string VeRaInstalledPath()
        {
            string path = null;
            try
            {
                path = Folders.DpVmwFolder;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return path;
        }

        private bool IsVeRaOnMedia()
        {
            bool ret = false;
            return ret;
        }

        private string GetVeRaVersionOnMediaString()
        {
            string ver = null;
            return ver;
        }

        private Version GetVeRaVersionOnMedia()
        {
            Version ver = null;
            return ver;
        }

        /// <summary>
        /// Probes the same two executable pairs as GetIsInstalled, in the same order, and reads the
        /// file version of the shell executable from the first complete pair. It returns null when
        /// neither pair is complete or the lookup throws. Keep it in step with GetIsInstalled so
        /// that IsInstalled and Version agree.
        /// </summary>
        private Version GetVeRaVersionInstalled()
        {
            Version ver = null;
            try
            {
            if (Folders.DpVmwFolder != null)
            {
            string shellpath = null;
            string mountpath = null;

            shellpath = Files.PathCombine(Folders.DpVmwFolder, "shell\\recoveryagentshell.exe");
            mountpath = Files.PathCombine(Folders.DpVmwFolder, "mount\\recoveryagent.exe");
            if (File.Exists(shellpath) && File.Exists(mountpath))
            {
                ver = Files.GetFcmComponentFileVersion(shellpath);
            }
            else
            {
                    shellpath = Files.PathCombine(Folders.DpVmwFolder, "shell\\tdpvmwareshell.exe");
                    mountpath = Files.PathCombine(Folders.DpVmwFolder, "mount\\tdpvmwaremount.exe");
                    if (File.Exists(shellpath) && File.Exists(mountpath))
                {
                    ver = Files.GetFcmComponentFileVersion(shellpath);
                }
               }
           }
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return ver;
        }

        private bool UpdateAvailableOnMedia()
        {
            bool ret = false;
            try
            {
                var verMedia = GetVeRaVersionOnMedia();
                var verInstalled = GetVeRaVersionInstalled();
                if (null != verInstalled)
                {
                    if (verMedia.CompareTo(verInstalled) > 0)
                    {
                        ret = true;
                    }
                }
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return ret;
        }
    }

    /// <summary>
    /// Adds refreshing over PowerShell for remote computers on top of the local logic in the base
    /// class.
    /// </summary>
    public class VeRecoveryAgentManager : VeRecoveryAgentManagerBase
    {
        public async Task RefreshAsync()
        {
            try
            {
                // A null Computer, or the local computer, uses the local Refresh. For a remote
                // computer, the properties keep their previous values when the helper returns
                // null.
                if (null != Computer && !Computer.IsLocalComputer)
                {
                    var credential = Computer.Credential;
                    var computerName = Computer.Name;
                    var data = await RefreshAsyncHelper(credential, computerName);

                    if (null != data)
                    {
                        // All thirteen base properties are copied one by one. A property added to
                        // the base class must also be copied here, or it keeps its old value on
                        // the remote path.
                        Version = data.Version;
                        IsInstalled = data.IsInstalled;
                        NodeName = data.NodeName;
                        ServerName = data.ServerName;
                        ServerType = data.ServerType;
                        LanguagePacks = data.LanguagePacks;
                        FcmComponentName = data.FcmComponentName;
                        MediaPath = data.MediaPath;
                        IsOnMedia = data.IsOnMedia;
                        VersionOnMediaString = data.VersionOnMediaString;
                        VersionOnMedia = data.VersionOnMedia;
                        VersionInstalled = data.VersionInstalled;
                        UpdateIsAvailableOnMedia = data.UpdateIsAvailableOnMedia;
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
        /// Runs the command on the one named computer with the given credential and converts the
        /// result objects to VeRecoveryAgentManager instances, returning only the first. It returns
        /// null when no object comes back or any step throws.
        /// </summary>
        private async Task<VeRecoveryAgentManager> RefreshAsyncHelper(System.Management.Automation.PSCredential credential, string computerName)
        {
            VeRecoveryAgentManager spm = null;
            try
            {
                var computerNames = new List<string>();
                computerNames.Add(computerName);
                var methodName = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiVeRecoveryAgentManager");
                var data = await _ps.GetPowerShellResultsAsync(false, false, false, true, methodName,
                    computerNames, credential);
                // Errors is assigned before the results are converted, so it holds the remote
                // error records even if conversion fails afterwards. The local Refresh path never
                // sets it.
                Errors = data.Item2;
                var spmList = _ps.GetBaseObjectList<VeRecoveryAgentManager>(data.Item1);
                if (spmList.Count > 0)
                    spm = spmList[0];
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return spm;
        }

        public List<System.Management.Automation.ErrorRecord> Errors { get; set; }

        /// <summary>
        /// Each instance owns its own PoSh helper, used only by RefreshAsyncHelper.
        /// </summary>
        private PoSh _ps = new PoSh();


        public Valmebex.Model.IComputer Computer { get; set; }

        /// <summary>
        /// Refreshes from the local machine immediately.
        /// </summary>
        public VeRecoveryAgentManager()
        {
            Refresh();
        }

        /// <summary>
        /// Loads nothing, so call RefreshAsync to fill the properties for this computer.
        /// </summary>
        public VeRecoveryAgentManager(Valmebex.Model.IComputer Computer)
        {
            this.Computer = Computer;
        }
    }
}
