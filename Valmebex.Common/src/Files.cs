/*
 * Builds the full paths of the product's configuration, option, trace, log, license, provisioning
 * and program files by joining a file name to a folder from Folders. Each property is recomputed
 * on every read, so it follows the current VALMEBEX_HOME and media folder. PathCombine keeps a
 * path in the separator style of its first part, and the helpers at the end read a file's version
 * and test whether another process holds it.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Valmebex.Common
{
    /// <summary>
    /// Full paths of the product's files, derived from <see cref="Folders"/>.
    /// </summary>
    public static class Files
    {
        public static string DpSqlCfgFile => PathCombine(Folders.DpSqlFolder, "tdpsql.cfg");
        public static string DpSqlOptFile => PathCombine(Folders.DpSqlFolder, "dsm.opt");
        public static string DefaultDpSqlOptFile => PathCombine(Folders.DpSqlFolder, "dsm_default.opt");
        public static string DpExchangeCfgFile => PathCombine(Folders.DpExchangeFolder, "tdpexc.cfg");
        public static string DpExchangeOptFile => PathCombine(Folders.DpExchangeFolder, "dsm.opt");
        public static string DefaultDpExchangeOptFile => PathCombine(Folders.DpExchangeFolder, "dsm_default.opt");
        /// <summary>
        /// The file-system workload has no folder of its own: DpFileSystemFolder is the snap-in
        /// folder, so its configuration, trace and log files sit beside the snap-in's.
        /// </summary>
        public static string DpFileSystemCfgFile => PathCombine(Folders.DpFileSystemFolder, "fcm.xml");
        /// <summary>
        /// Another name for the same fcm.xml path.
        /// </summary>
        public static string FsConfigFile => DpFileSystemCfgFile;
        public static string DpFileSystemOptFile => PathCombine(Folders.DpFileSystemFolder, "dsm.opt");
        public static string DefaultDpFileSystemOptFile => PathCombine(Folders.DpFileSystemFolder, "dsm_default.opt");
        /// <summary>
        /// The VSS requestor's options are the dsm.opt in the baclient folder.
        /// </summary>
        public static string VssRequestorOptFile => PathCombine(Folders.BAClientFolder, "dsm.opt");

        public static string TraceFileSql => PathCombine(Folders.DpSqlFolder, "TraceFileSql.trc");
        public static string TraceFileSqlAPI => PathCombine(Folders.DpSqlFolder, "TraceFileSqlAPI.trc");
        public static string TraceFileExc => PathCombine(Folders.DpExchangeFolder, "TraceFileExc.trc");
        public static string TraceFileExcAPI => PathCombine(Folders.DpExchangeFolder, "TraceFileExcAPI.trc");
        public static string TraceFileFs => PathCombine(Folders.DpFileSystemFolder, "TraceFileFs.trc");
        public static string TraceFileFsAPI => PathCombine(Folders.DpFileSystemFolder, "TraceFileFsAPI.trc");
        public static string TraceFileAgent => PathCombine(Folders.BAClientFolder, "TraceFileAgent.trc");
        public static string FileSystemSnapinTraceFile => PathCombine(Folders.FmSnapinFolder, "TraceFileSnapinFs.trc");

        public static string DpSqlXmlLogFile => PathCombine(Folders.DpSqlFolder, "tdpsql.log.xml");
        public static string DpExchangeXmlLogFile => PathCombine(Folders.DpExchangeFolder, "tdpexc.log.xml");
        public static string DpFileSystemXmlLogFile => PathCombine(Folders.DpFileSystemFolder, "fcm.log.xml");

        public static string FcmLicenseFile => PathCombine(Folders.FmSnapinFolder, "fcm.lic");
        public static string DpSqlLicenseFile => PathCombine(Folders.DpSqlFolder, "tdpsql.lic");
        public static string DpExchangeLicenseFile => PathCombine(Folders.DpExchangeFolder, "tdpexc.lic");
        public static string DpVmwLicenseFile => PathCombine(Folders.DpVmwFolder, "tdpvmware.lic");
        /// <summary>
        /// Paths on the installation media follow Folders.FmMediaFolder, which a caller may set;
        /// unset, it is the media folder under the home folder. Unlike the installed folders, these
        /// are not created on read.
        /// </summary>
        public static string FcmLicenseFileOnMedia => PathCombine(Folders.FmMediaFolderMmc, "fcm.lic");
        public static string DpSqlLicenseFileOnMedia => PathCombine(Folders.FmMediaFolderDpSql, "tdpsql.lic");
        public static string DpExchangeLicenseFileOnMedia => PathCombine(Folders.FmMediaFolderDpExchange, "tdpexc.lic");
        /// <summary>
        /// Default license copies sit directly in the home folder.
        /// </summary>
        public static string DpSqlLicenseFileDefault => PathCombine(Folders.ComponentRoot, "tdpsql.lic");
        public static string DpExchangeLicenseFileDefault => PathCombine(Folders.ComponentRoot, "tdpexc.lic");

        public static string DpSqlProvisioningLogFile => PathCombine(Folders.FmSnapinProvisioningFolder, "DpSqlProvisioning.log");
        public static string DpExcProvisioningLogFile => PathCombine(Folders.FmSnapinProvisioningFolder, "DpExcProvisioning.log");
        public static string VssProvisioningLogFile => PathCombine(Folders.FmSnapinProvisioningFolder, "VssProvisioning.log");
        public static string DpVmWareProvisioningLogFile => PathCombine(Folders.FmSnapinProvisioningFolder, "DpVmWareProvisioning.log");
        public static string DpSqlLangPackProvisioningLogFile => PathCombine(Folders.FmSnapinProvisioningFolder, "DpSqlLangPackProvisioning.log");
        public static string DpExcLangPackProvisioningLogFile => PathCombine(Folders.FmSnapinProvisioningFolder, "DpExcLangPackProvisioning.log");
        public static string VssLangPackProvisioningLogFile => PathCombine(Folders.FmSnapinProvisioningFolder, "VssLangPackProvisioning.log");

        public static string TsmConfigurationMacroFile => PathCombine(Folders.FmSnapinScriptsFolder, "TsmConfiguration.mac");
        /// <summary>
        /// Named as a folder but built like the file paths; reading it creates the snap-in folder,
        /// not FileCopy itself.
        /// </summary>
        public static string DpFileCopyFolder => PathCombine(Folders.FmSnapinFolder, "FileCopy");
        public static string LocalInstallPath => Folders.FmSnapinFolder;

        /// <summary>
        /// Files shipped with the programs in their own folder.
        /// </summary>
        public static string FactorySettings => PathCombine(Folders.BinFolder, "FactorySettings.xml");
        /// <summary>
        /// Like FactorySettings above, these resolve in BinFolder, where Valmebex.Common.dll was
        /// loaded from, whatever VALMEBEX_HOME holds.
        /// </summary>
        public static string FactorySettingsPowerShell => PathCombine(Folders.BinFolder, "FactorySettingsPowerShell.xml");
        public static string FmSchedLaunchExe => PathCombine(Folders.BinFolder, "SchedLaunch.exe");
        public static string FmSnapinDll => PathCombine(Folders.BinFolder, "Fm.Ux.dll");
        public static string TsmAdminClient => PathCombine(Folders.BinFolder, "dsmadmc.exe");

        /// <summary>
        /// Path.Combine in the separator style of the first path: a '\' path (such as a registry
        /// key) stays '\', any other is written with the platform's separator.
        /// </summary>
        public static string PathCombine(string path1, string path2)
        {
            // Path.Combine returns path2 alone when it is rooted and throws on a null part; on
            // Windows its result is kept as is.
            var path = Path.Combine(path1, path2);
            if (Path.DirectorySeparatorChar == '\\')
            {
                return path;
            }
            // Elsewhere a path1 with '\' and no '/' keeps backslashes:
            // PathCombine(@"SOFTWARE\Key", "Sub") on Linux turns Path.Combine's "SOFTWARE\Key/Sub"
            // into "SOFTWARE\Key\Sub". Any other path1 turns backslashes to slashes: "/opt/x" with
            // @"a\b" gives "/opt/x/a/b".
            return path1.Contains("\\") && !path1.Contains("/") ? path.Replace('/', '\\') : path.Replace('\\', '/');
        }

        /// <summary>
        /// The file version of a component's executable; throws when the file is missing.
        /// </summary>
        public static Version GetFcmComponentFileVersion(string filename)
        {
            // GetVersionInfo throws FileNotFoundException for a missing file. The Version is built
            // from the four numeric parts rather than parsed from the free-form FileVersion text.
            var info = FileVersionInfo.GetVersionInfo(filename);
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
        }

        public static string GetFcmComponentFileVersionString(string filename)
        {
            // Null for a missing file instead of an exception; FileVersion is the free-form text,
            // which can also be null when the file has no version resource.
            return File.Exists(filename) ? FileVersionInfo.GetVersionInfo(filename).FileVersion : null;
        }

        /// <summary>
        /// True when another process holds the file open.
        /// </summary>
        public static bool IsLocked(string filename)
        {
            try
            {
                // Opening for read and write with FileShare.None fails with an IOException while
                // any other handle is open; leaving the using block closes this handle before
                // false is returned.
                using (new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return false;
                }
            }
            catch (IOException)
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
                // a missing file also gives true; UnauthorizedAccessException is no IOException
                // and reaches the caller.
                return true;
            }
        }
    }
}
