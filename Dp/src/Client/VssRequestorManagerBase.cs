/*
 * Gathers the state of the backup-archive client used as the VSS requestor: installed version and
 * files, node and server configuration, language packs, and whether the installation media carries
 * a newer dsmc.exe. Refresh calls one getter per property in a fixed order inside a single try
 * block and traces entry and return. Installed state comes from BAClientFolder, and media state
 * comes from a platform-specific path under FmMediaFolderVssRequestor. The update flag compares
 * the file versions of dsmc.exe in those two places.
 */
using System;
using System.Collections.Generic;

using Valmebex.Resources.Messages;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Common;
using Microsoft.Win32;
using fm.PowerShellSupport;
using System.IO;
using System.Management.Automation;

namespace Dp.Client
{
    public class VssRequestorManagerBase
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
        /// True only when IsInstalled is already true and the admin client file exists.
        /// </summary>
        public bool IsInstalledAdminClient { get; set; }

        public VssRequestorManagerBase()
        {
        }

        public void Refresh()
        {
            Tm.TraceEnter(Tm.TraceFm);
            // The static getters have no try block, so an exception from one skips every later
            // assignment. The exception is traced, and TraceReturn still runs.
            try
            {
                Version = GetVersion();
                IsInstalled = GetIsInstalled();
                NodeName = GetNodeName();
                ServerName = GetServerName();
                ServerType = GetServerType();
                LanguagePacks = GetLanguagePacks();
                FcmComponentName = FmString.VSSRequestor;
                MediaPath = VssRequestorMediaPath();
                IsOnMedia = IsVssRequestorOnMedia();
                VersionOnMediaString = GetVssRequestorVersionOnMediaString();
                VersionOnMedia = GetVssRequestorVersionOnMedia();
                VersionInstalled = GetVssRequestorVersionInstalled();
                UpdateIsAvailableOnMedia = UpdateAvailableOnMedia();
                // Must stay after the IsInstalled assignment, because GetIsInstalledAdminClient
                // reads that property instead of checking the files again.
                IsInstalledAdminClient = GetIsInstalledAdminClient();
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }

        private static string GetVersion()
        {
            var common = new DpCommon();
            // This version string comes from the registry, whereas VersionInstalled is the file
            // version of dsmc.exe, so the two can differ.
            return common.GetTsmVersion(@"hkey_local_machine\software\ibm\adsm\currentversion\backupclient");
        }

        /// <summary>
        /// Requires both dsmagent.exe and dsmcutil.exe in BAClientFolder. The second file is
        /// checked only when the first exists, and a null folder gives false.
        /// </summary>
        private static bool GetIsInstalled()
        {
            bool isInstalled = false;
            if (Folders.BAClientFolder != null)
            {
                string path = Files.PathCombine(Folders.BAClientFolder, "dsmagent.exe");

                isInstalled = File.Exists(path);

                if (isInstalled)
                {
                    path = Files.PathCombine(Folders.BAClientFolder, "dsmcutil.exe");
                    isInstalled = File.Exists(path);
                }
            }
            return isInstalled;
        }

        private bool GetIsInstalledAdminClient()
        {
            bool isInstalled = false;
            var i = IsInstalled;
            if (i)
            {
                var path = Files.TsmAdminClient;
                isInstalled = File.Exists(path);
            }
            return isInstalled;
        }

        private static string GetNodeName()
        {
            DpCommon common = new DpCommon();
            return common.GetTsmNodeName(DpCommon.DpAppType.VssRequestor);
        }

        private static string GetServerName()
        {
            DpCommon common = new DpCommon();
            return common.GetTsmServerName(DpCommon.DpAppType.VssRequestor);
        }

        private static DpCommon.TsmServerType GetServerType()
        {
            DpCommon common = new DpCommon();
            return common.GetTsmServerType(DpCommon.DpAppType.VssRequestor);
        }

        private static List<string> GetLanguagePacks()
        {
            DpCommon common = new DpCommon();
            return common.GetTsmLanguagePacks(@"software\ibm\adsm\currentversion\backupclient");
        }

        private string VssRequestorMediaPath()
        {
            string media = null;
            try
            {
                // On an x64 platform the sub-path goes through Program Files 64, otherwise through
                // Program Files, and it is then joined to the media folder.
                string subPath = StringUtils.GetPlatform().Equals("x64")
                    ? "enu\\Program Files 64\\Taltavel\\TSM\\baclient\\dsmc.exe"
                    : "enu\\Program Files\\Taltavel\\TSM\\baclient\\dsmc.exe";
                media = Files.PathCombine(Folders.FmMediaFolderVssRequestor, subPath);
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return media;
        }

        private string VssRequestorInstalledPath()
        {
            string path = null;
            try
            {
                path = Files.PathCombine(Folders.BAClientFolder, "dsmc.exe");
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return path;
        }

        private bool IsVssRequestorOnMedia()
        {
            bool ret = false;
            try
            {
                string reqMediaPath = VssRequestorMediaPath();
                // File.Exists returns false for a null or unusable path, so a failed path lookup
                // also reports the requestor as not on media.
                ret = File.Exists(reqMediaPath);
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return ret;
        }

        private string GetVssRequestorVersionOnMediaString()
        {
            string ver = null;
            try
            {
                string reqMediaPath = VssRequestorMediaPath();
                ver = Files.GetFcmComponentFileVersionString(reqMediaPath);
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return ver;
        }

        private Version GetVssRequestorVersionOnMedia()
        {
            Version ver = null;
            try
            {
                // Uses the same media path as IsVssRequestorOnMedia, so both describe the same
                // dsmc.exe.
                string reqMediaPath = VssRequestorMediaPath();
                ver = Files.GetFcmComponentFileVersion(reqMediaPath);
            }
            catch (System.Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return ver;
        }

        private Version GetVssRequestorVersionInstalled()
        {
            Version ver = null;
            try
            {
                string reqInstalledPath = VssRequestorInstalledPath();
                // The installed path is BAClientFolder joined with dsmc.exe. A failure leaves
                // null, which makes UpdateAvailableOnMedia return false.
                ver = Files.GetFcmComponentFileVersion(reqInstalledPath);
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
                var verMedia = GetVssRequestorVersionOnMedia();
                var verInstalled = GetVssRequestorVersionInstalled();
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
}
