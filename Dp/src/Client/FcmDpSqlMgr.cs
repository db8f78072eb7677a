/*
 * Collects the SQL Server data-protection client's installation state, locally through the base
 * class and remotely through PowerShell. The base class fills its properties in one Refresh pass
 * from registry readers on DpCommon and from file checks on the install and media executables,
 * tracing failures instead of throwing. DpSqlServerManager adds a remote path: RefreshAsync either
 * falls back to the local Refresh or runs a PowerShell command on the target computer. In the
 * remote case it takes the first returned manager object, copies its properties onto itself and
 * records any PowerShell errors along the way.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System.Management.Automation;

using Valmebex.Model;
using fc = Valmebex.Common;

using fm.PowerShellSupport;

using Valmebex.Diagnostics.Tracing;
using ft = Valmebex.Diagnostics.Tracing.Tm;

using fr = Valmebex.Resources;

namespace Dp.Client
{
    // This class is only to hold the base information. You must to to the server to do actions.
    public class DpSqlServerManagerBase
    {
        public string Version { get; set; }
        public bool IsInstalled { get; set; }

        public string NodeName { get; set; }

        public string ServerName { get; set; }

        public DpCommon.TsmServerType ServerType { get; set; }

        public List<string> LanguagePacks { get; set; }

        public string FcmComponentName { get; set; }
        public string MediaPath { get; set; }
        public bool IsOnMedia { get; set; }
        public string VersionOnMediaString { get; set; }
        public Version VersionOnMedia { get; set; }
        public Version VersionInstalled { get; set; }
        public bool UpdateIsAvailableOnMedia { get; set; }

        /// <summary>
        /// Fills properties in order within one try, so a throwing getter leaves the later
        /// properties at their previous values.
        /// </summary>
        public void Refresh()
        {
            ft.TraceEnter(ft.TraceFm);
            try
            {
                Version = GetVersion();
                IsInstalled = GetIsInstalled();
                NodeName = GetNodeName();
                ServerName = GetServerName();
                ServerType = GetServerType();
                LanguagePacks = GetLanguagePacks();

                FcmComponentName = fr.Messages.FmString.DataProtectionForSQL;
                MediaPath = DpSqlMediaPath();
                IsOnMedia = IsDpSqlOnMedia();
                VersionOnMediaString = GetDpSqlVersionOnMediaString();
                VersionOnMedia = GetDpSqlVersionOnMedia();
                VersionInstalled = GetDpSqlVersionInstalled();
                UpdateIsAvailableOnMedia = UpdateAvailableOnMedia();
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            ft.TraceReturn(ft.TraceFm);
        }

        private static string GetVersion()
        {
            var dpCommon = new DpCommon();
            var version = dpCommon.GetTsmVersion("hkey_local_machine\\software\\ibm\\adsm\\currentversion\\tdpsql");
            return version;
        }

        private static bool GetIsInstalled()
        {
            var isInstalled = false;
            // With no install folder the result is false and no path is built.
            if (fc.Folders.DpSqlFolder != null)
            {
                var program = fc.Files.PathCombine(fc.Folders.DpSqlFolder, "tdpsqlc.exe");
                isInstalled = File.Exists(program);
            }
            return isInstalled;
        }

        private static string GetNodeName()
        {
            var dpCommon = new DpCommon();
            var nodeName = dpCommon.GetTsmNodeName(DpCommon.DpAppType.Sql);
            return nodeName;
        }

        private static string GetServerName()
        {
            var dpCommon = new DpCommon();
            var serverName = dpCommon.GetTsmServerName(DpCommon.DpAppType.Sql);
            return serverName;
        }

        private static DpCommon.TsmServerType GetServerType()
        {
            var dpCommon = new DpCommon();
            var tsmServerType = dpCommon.GetTsmServerType(DpCommon.DpAppType.Sql);
            return tsmServerType;
        }

        private static List<string> GetLanguagePacks()
        {
            var dpCommon = new DpCommon();
            // Passes the key without the hive prefix that GetVersion includes.
            var languagePacks = dpCommon.GetTsmLanguagePacks("software\\ibm\\adsm\\currentversion\\tdpsql");
            return languagePacks;
        }

        private string DpSqlMediaPath()
        {
            string componentPath = null;
            try
            {
                // The 64-bit tail is chosen only for an exact, case-sensitive "x64" platform
                // string.
                var tail = fc.StringUtils.GetPlatform().Equals("x64")
                    ? @"enu\Program Files 64\Taltavel\TSM\TDPSql\tdpsqlc.exe"
                    : @"enu\Program Files\Taltavel\TSM\TDPSql\tdpsqlc.exe";
                componentPath = fc.Files.PathCombine(fc.Folders.FmMediaFolderDpSql, tail);
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return componentPath;
        }

        /// <summary>
        /// No null check on the install folder here; any failure building the path is traced and
        /// yields null.
        /// </summary>
        private string DpSqlInstalledPath()
        {
            string componentPath = null;
            try
            {
                componentPath = fc.Files.PathCombine(fc.Folders.DpSqlFolder, "tdpsqlc.exe");
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return componentPath;
        }

        private bool IsDpSqlOnMedia()
        {
            var isMedia = false;
            try
            {
                var mediaPath = DpSqlMediaPath();
                isMedia = File.Exists(mediaPath);
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return isMedia;
        }

        /// <summary>
        /// The text form of the media version comes from its own helper call on a freshly built
        /// path.
        /// </summary>
        private string GetDpSqlVersionOnMediaString()
        {
            string versionOnMediaString = null;
            try
            {
                var mediaPath = DpSqlMediaPath();
                versionOnMediaString = fc.Files.GetFcmComponentFileVersionString(mediaPath);
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return versionOnMediaString;
        }

        private Version GetDpSqlVersionOnMedia()
        {
            Version versionOnMedia = null;
            try
            {
                var mediaPath = DpSqlMediaPath();
                versionOnMedia = fc.Files.GetFcmComponentFileVersion(mediaPath);
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return versionOnMedia;
        }

        /// <summary>
        /// Reads the installed executable's version through the same helper used for the media
        /// copy.
        /// </summary>
        private Version GetDpSqlVersionInstalled()
        {
            Version versionInstalled = null;
            try
            {
                var installedPath = DpSqlInstalledPath();
                versionInstalled = fc.Files.GetFcmComponentFileVersion(installedPath);
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return versionInstalled;
        }

        private bool UpdateAvailableOnMedia()
        {
            var updateAvailableOnMedia = false;
            try
            {
                var versionOnMedia = GetDpSqlVersionOnMedia();
                var versionInstalled = GetDpSqlVersionInstalled();
                // Non-null and Media > Installed
                if (((Version)null != versionInstalled) && (versionOnMedia.CompareTo(versionInstalled) > 0))
                {
                    updateAvailableOnMedia = true;
                }
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return updateAvailableOnMedia;
        }
    }

    public class DpSqlServerManager : DpSqlServerManagerBase
    {
        /// <summary>
        /// Set by each remote fetch to the PowerShell error records, even when no manager object
        /// comes back.
        /// </summary>
        public List<ErrorRecord> Errors { get; set; }
        /// <summary>
        /// Built from Errors with the shared error caption by the same PoSh instance.
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// One PowerShell helper per manager, used both to run the remote command and to format its
        /// errors.
        /// </summary>
        private readonly PoSh _ps = new PoSh();

        // Remote
        public IComputer Computer { get; set; }

        /// <summary>
        /// Reads the local machine at construction, so the object is populated without calling
        /// RefreshAsync.
        /// </summary>
        public DpSqlServerManager()
        {
            Refresh(); // already local
        }

        /// <summary>
        /// Stores the target only; properties stay at their defaults until RefreshAsync is awaited.
        /// </summary>
        public DpSqlServerManager(IComputer Computer)
        {
            this.Computer = Computer;
        }

        public async Task RefreshAsync()
        {
            try
            {
                // A missing computer or the local one is read directly, with no PowerShell round
                // trip.
                if ((Computer == null) || Computer.IsLocalComputer)
                {
                    Refresh();
                    return;
                }

                var dpSqlMgrObj = await RefreshAsyncHelper(Computer.Credential, Computer.Name);
                // When the remote call yields nothing, the properties keep their current values;
                // otherwise every property is copied, including the language packs the helper
                // attached.
                if (dpSqlMgrObj != null)
                {
                    Version = dpSqlMgrObj.Version;
                    IsInstalled = dpSqlMgrObj.IsInstalled;
                    NodeName = dpSqlMgrObj.NodeName;
                    ServerName = dpSqlMgrObj.ServerName;
                    ServerType = dpSqlMgrObj.ServerType;
                    LanguagePacks = dpSqlMgrObj.LanguagePacks;

                    FcmComponentName = dpSqlMgrObj.FcmComponentName;
                    MediaPath = dpSqlMgrObj.MediaPath;
                    IsOnMedia = dpSqlMgrObj.IsOnMedia;
                    VersionOnMediaString = dpSqlMgrObj.VersionOnMediaString;
                    VersionOnMedia = dpSqlMgrObj.VersionOnMedia;
                    VersionInstalled = dpSqlMgrObj.VersionInstalled;
                    UpdateIsAvailableOnMedia = dpSqlMgrObj.UpdateIsAvailableOnMedia;
                }
            }
            catch (Exception e)
            {
                // Failures are traced and swallowed; the caller sees the previous property values.
                ft.TraceException(ft.TraceFm, e);
            }
        }

        private async Task<DpSqlServerManager> RefreshAsyncHelper(PSCredential credential, string computerName)
        {
            DpSqlServerManager dpSqlMgrObj = null;
            try
            {
                var names = new List<string> { computerName };
                // The command asks the remote side for the private info item named
                // PiDpSqlServerManager.
                var psCmd = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiDpSqlServerManager");
                // Runs against the single named computer with the supplied credential; the tuple
                // holds results first and error records second.
                var t = await _ps.GetPowerShellResultsAsync(false, false, false, true, psCmd, names, credential, null, null, null);
                var psResults = t.Item1;
                Errors = t.Item2;
                ErrorMessage = _ps.GetErrorMessage(fr.Messages.FmString.Error, Errors);
                // Manager objects and plain string objects are both pulled from the same result
                // set; the strings become the language-pack list.
                var dpSqlMgrList = _ps.GetBaseObjectList<DpSqlServerManager>(psResults);
                var psLanguagePacks = _ps.GetPsObjectOfType<string>(psResults);
                var languagePacks = psLanguagePacks.Select(psObj => psObj.ToString()).ToList();

                // Only the first returned manager is used, and its LanguagePacks is replaced with
                // the strings found separately; with no manager, null is returned and the caller
                // leaves its state unchanged.
                if (dpSqlMgrList.Count > 0)
                {
                    dpSqlMgrObj = dpSqlMgrList[0];
                    dpSqlMgrObj.LanguagePacks = languagePacks;
                }
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return dpSqlMgrObj;
        }
    }
}
