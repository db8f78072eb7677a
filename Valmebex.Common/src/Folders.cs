using System;
using System.IO;

namespace Valmebex.Common
{
    /// <summary>
    /// Product folders, laid out as installed under VALMEBEX_HOME (unset: the folder of this
    /// assembly). Each folder is created when it is asked for.
    /// </summary>
    public static class Folders
    {
        private static string _fmMediaFolder;

        /// <summary>
        /// The folder of the installed programs, next to Valmebex.Common.dll (where it was loaded
        /// from, even when run from a shadow copy).
        /// </summary>
        internal static string BinFolder => Path.GetDirectoryName(new Uri(typeof(Folders).Assembly.CodeBase).LocalPath);

        public static string ComponentRoot => Home();
        public static string FmSnapinFolder => Home("FlashCopyManager");
        public static string FmSnapinSchedulerFolder => Home("FlashCopyManager", "ScheduledTasks");
        public static string FmSnapinSchedulerCmdsFolder => Home("FlashCopyManager", "ScheduledTasks", "Cmds");
        public static string FmSnapinSchedulerResultsFolder => Home("FlashCopyManager", "ScheduledTasks", "Results");
        public static string FmSnapinManagedCapacityFolder => Home("FlashCopyManager", "ManagedCapacity");
        public static string FmSnapinScriptsFolder => Home("FlashCopyManager", "Scripts");
        public static string FmSnapinDiagScriptsFolder => Home("FlashCopyManager", "Scripts", "Diagnostics");
        public static string FmSnapinProblemDeterminationFolder => Home("FlashCopyManager", "ProblemDetermination");
        public static string FmSnapinProvisioningFolder => Home("FlashCopyManager", "Provisioning");
        public static string FmSnapinFilterFileFolder => Home("FlashCopyManager", "Filters");
        public static string FmCmdletTraceFolder => Home("FlashCopyManager", "CmdletTraces");
        public static string DpFileSystemFolder => FmSnapinFolder;
        public static string DpSqlFolder => Home("TDPSql");
        public static string DpExchangeFolder => Home("TDPExchange");
        public static string DpVmwFolder => Home("TDPVMware");
        public static string BAClientFolder => Home("baclient");
        public static string IbmVssProviderFolder => Home("VssProvider");
        public static string IbmXivProviderFolder => Home("XivProvider");

        /// <summary>
        /// The installation media; its sub-folders hold each component's setup.
        /// </summary>
        public static string FmMediaFolder
        {
            get { return _fmMediaFolder ?? Path.Combine(Home(), "media"); }
            set { _fmMediaFolder = value; }
        }

        public static string FmMediaFolderMmc => Path.Combine(FmMediaFolder, "FlashCopyManager");
        public static string FmMediaFolderDpSql => Path.Combine(FmMediaFolder, "TDPSql");
        public static string FmMediaFolderDpExchange => Path.Combine(FmMediaFolder, "TDPExchange");
        public static string FmMediaFolderVssRequestor => Path.Combine(FmMediaFolder, "baclient");

        /// <summary>
        /// The install folder recorded under a registry key (its "Path" value), or null.
        /// </summary>
        public static string GetPath(string registryKeyPath)
        {
            return RegistryUtils.GetValueHelper(registryKeyPath, "Path") as string;
        }

        private static string Home(params string[] parts)
        {
            var home = Environment.GetEnvironmentVariable("VALMEBEX_HOME");
            var path = Path.Combine(Path.GetFullPath(string.IsNullOrEmpty(home) ? BinFolder : home), Path.Combine(parts));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
