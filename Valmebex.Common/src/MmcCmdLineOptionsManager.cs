using System.Collections.Generic;

namespace Valmebex.Common
{
    /// <summary>
    /// Overrides given on the console's command line: the workloads' configuration and options
    /// files, the SQL instances to show, and what was wrong with the command line.
    /// </summary>
    public static class MmcCmdLineOptionsManager
    {
        public static string DpSqlCfgFile { get; set; }
        public static string DpSqlOptFile { get; set; }
        public static string DpExchangeCfgFile { get; set; }
        public static string DpExchangeOptFile { get; set; }
        public static string DpFileSystemCfgFile { get; set; }
        public static string DpFileSystemOptFile { get; set; }
        public static string FcmCustomConfigFile { get; set; }

        /// <summary>
        /// The first unknown parameter, and the first named file that does not exist.
        /// </summary>
        public static string BadCommandLineParameter { get; set; }
        public static string BadCommandLineFile { get; set; }

        public static List<string> SqlInstanceNames { get; } = new List<string>();
        public static List<string> AvailableSqlInstanceNames { get; } = new List<string>();
        public static List<string> UnavalabeSqlInstanceNames { get; } = new List<string>();
    }
}
