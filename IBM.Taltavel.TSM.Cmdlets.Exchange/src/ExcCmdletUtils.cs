/*
 * Singleton helper that turns internal engine names and dotted version strings into the wording
 * used on the command line. The single instance is built once with a fixed name table that
 * ConvertToCliName reads; ConvertToCliFormatVersion uses no shared state.
 */
using System;
using System.Collections.Generic;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    internal class ExcCmdletUtils
    {
        private static readonly ExcCmdletUtils _instance = new ExcCmdletUtils();

        public static ExcCmdletUtils Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The default comparer makes lookups case-sensitive, so "tsm" is not translated to "Srv".
        /// </summary>
        private Dictionary<string, string> engine2cli = new Dictionary<string, string>();

        private ExcCmdletUtils()
        {
            engine2cli.Add("TSM", "Srv");
            engine2cli.Add("Local", "Loc");
            engine2cli.Add("Incremental", "incr");
            engine2cli.Add("Full", "full");
            engine2cli.Add("Copy", "copy");
            engine2cli.Add("Differential", "diff");
            engine2cli.Add("DBCopy", "dbcopy");
        }

        /// <summary>
        /// Names missing from the table come back unchanged, and a null name throws from
        /// TryGetValue.
        /// </summary>
        public string ConvertToCliName(string name)
        {
            String cli;
            if (engine2cli.TryGetValue(name, out cli))
                return cli;
            else
                return name;
        }

        public string ConvertToCliFormatVersion(string versionWithDot)
        {
            string[] parts = versionWithDot.Split('.');
            string version = parts[0];
            string release = "0";
            string level = "0";
            string subLevel = "0";
            // Missing parts default to "0": "8.1" gives "Version 8, Release 1, Level 0.0". Parts
            // after the fourth are ignored.
            if (parts.Length > 1)
                release = parts[1];
            if (parts.Length > 2)
                level = parts[2];
            if (parts.Length > 3)
                subLevel = parts[3];
            return string.Format("Version {0}, Release {1}, Level {2}.{3}", version, release, level, subLevel);
        }
    }
}
