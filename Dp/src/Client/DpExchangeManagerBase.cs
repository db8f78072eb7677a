/*
 * Gathers the local installation state of the Exchange data-protection client into public
 * properties that Refresh fills in one pass. Registry-backed values (version, node, server, server
 * type, language packs) come from fresh DpCommon instances. File checks compare the executable
 * under the install folder with the one under the media folder. Each media and version helper
 * builds its own path again, and failures are traced rather than thrown, so callers see null or
 * false instead of an exception.
 */
using System;
using System.IO;
using System.Collections.Generic;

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
    public class DpExchangeManagerBase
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
        /// Assigns the properties in order inside one try; if a getter throws, the exception is
        /// traced and the properties after it keep whatever values they held before this call,
        /// while earlier ones are already updated.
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

                FcmComponentName = fr.Messages.FmString.DataProtectionForExchange;
                MediaPath = DpExchangeMediaPath();
                IsOnMedia = IsDpExchangeOnMedia();
                VersionOnMediaString = GetDpExchangeVersionOnMediaString();
                VersionOnMedia = GetDpExchangeVersionOnMedia();
                VersionInstalled = GetDpExchangeVersionInstalled();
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
            // The registry key is passed with its hive prefix here, unlike GetLanguagePacks, which
            // passes the same key without it.
            var version = dpCommon.GetTsmVersion("hkey_local_machine\\software\\ibm\\adsm\\currentversion\\tdpexchange");
            return version;
        }

        private static bool GetIsInstalled()
        {
            var isInstalled = false;
            // A null install folder means not installed, without building a path; otherwise
            // installation is judged only by whether the command-line executable exists there.
            if (fc.Folders.DpExchangeFolder != null)
            {
                var program = fc.Files.PathCombine(fc.Folders.DpExchangeFolder, "tdpexcc.exe");
                isInstalled = File.Exists(program);
            }
            return isInstalled;
        }

        private static string GetNodeName()
        {
            var dpCommon = new DpCommon();
            var nodeName = dpCommon.GetTsmNodeName(DpCommon.DpAppType.Exchange);
            return nodeName;
        }

        private static string GetServerName()
        {
            var dpCommon = new DpCommon();
            var serverName = dpCommon.GetTsmServerName(DpCommon.DpAppType.Exchange);
            return serverName;
        }

        private static DpCommon.TsmServerType GetServerType()
        {
            var dpCommon = new DpCommon();
            var tsmServerType = dpCommon.GetTsmServerType(DpCommon.DpAppType.Exchange);
            return tsmServerType;
        }

        private static List<string> GetLanguagePacks()
        {
            var dpCommon = new DpCommon();
            var languagePacks = dpCommon.GetTsmLanguagePacks("software\\ibm\\adsm\\currentversion\\tdpexchange");
            return languagePacks;
        }

        private string DpExchangeMediaPath()
        {
            string componentPath = null;
            try
            {
                // Only an exact, case-sensitive "x64" from GetPlatform picks the 64-bit Program
                // Files layout; any other value, such as "X64" or "x86", picks the 32-bit layout.
                var tail = fc.StringUtils.GetPlatform().Equals("x64")
                    ? @"enu\Program Files 64\Taltavel\TSM\TDPExchange\tdpexcc.exe"
                    : @"enu\Program Files\Taltavel\TSM\TDPExchange\tdpexcc.exe";
                componentPath = fc.Files.PathCombine(fc.Folders.FmMediaFolderDpExchange, tail);
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return componentPath;
        }

        /// <summary>
        /// Unlike GetIsInstalled, this does not check the folder for null first; any exception from
        /// building the path is traced and null is returned.
        /// </summary>
        private string DpExchangeInstalledPath()
        {
            string componentPath = null;
            try
            {
                componentPath = fc.Files.PathCombine(fc.Folders.DpExchangeFolder, "tdpexcc.exe");
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return componentPath;
        }

        /// <summary>
        /// File.Exists returns false for a null path, so a failed media-path build reads as not on
        /// media.
        /// </summary>
        private bool IsDpExchangeOnMedia()
        {
            var isMedia = false;
            try
            {
                var mediaPath = DpExchangeMediaPath();
                isMedia = File.Exists(mediaPath);
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return isMedia;
        }

        /// <summary>
        /// Gets the media executable's version as text through a separate helper from the Version
        /// form, so the two are read independently and either may be null.
        /// </summary>
        private string GetDpExchangeVersionOnMediaString()
        {
            string versionOnMediaString = null;
            try
            {
                var mediaPath = DpExchangeMediaPath();
                versionOnMediaString = fc.Files.GetFcmComponentFileVersionString(mediaPath);
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return versionOnMediaString;
        }

        /// <summary>
        /// Reads the file version of the media executable; the path is built again on each call
        /// rather than taken from MediaPath.
        /// </summary>
        private Version GetDpExchangeVersionOnMedia()
        {
            Version versionOnMedia = null;
            try
            {
                var mediaPath = DpExchangeMediaPath();
                versionOnMedia = fc.Files.GetFcmComponentFileVersion(mediaPath);
            }
            catch (Exception e)
            {
                ft.TraceException(ft.TraceFm, e);
            }
            return versionOnMedia;
        }

        private Version GetDpExchangeVersionInstalled()
        {
            Version versionInstalled = null;
            try
            {
                var installedPath = DpExchangeInstalledPath();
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
                var versionOnMedia = GetDpExchangeVersionOnMedia();
                var versionInstalled = GetDpExchangeVersionInstalled();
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
}
