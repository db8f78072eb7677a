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
        /// Names without a mapping pass through unchanged. The lookup is case-sensitive, so "full"
        /// is not mapped the way "Full" is.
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
            // Missing parts default to "0" and parts after the fourth are ignored. For example,
            // "15.1" gives "Version 15, Release 1, Level 0.0".
            string[] nums = versionWithDot.Split('.');
            string num1 = nums[0];
            string num2 = "0";
            string num3 = "0";
            string num4 = "0";
            if (nums.Length > 1)
                num2 = nums[1];
            if (nums.Length > 2)
                num3 = nums[2];
            if (nums.Length > 3)
                num4 = nums[3];
            return string.Format("Version {0}, Release {1}, Level {2}.{3}", num1, num2, num3, num4);
        }
    }
}
