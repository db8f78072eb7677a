/*
 * Holds node names for several data-protection components and password-access settings for three
 * of them as plain strings, with no logic of its own.
 */
using Microsoft.Win32;

using fcm = Valmebex.Common;
using fr = Valmebex.Resources;
using ft = Valmebex.Diagnostics.Tracing.Tm;

namespace Dp.Client
{
    // Component support
    public class TsmNodeNameInformation
    {
        public string DpSqlNodeName { get; set; }
        public string DpExcNodeName { get; set; }
        public string DpExcCommonNode { get; set; }
        public string DpFsNodeName { get; set; }
        public string VssNodeName { get; set; }
        public string AlwaysOnNodeName { get; set; }
        public string VeBackupNodeName { get; set; }
        /// <summary>
        /// Password-access values stay strings here, with no parsing.
        /// </summary>
        public string DpSqlPasswordAccess { get; set; }
        public string DpExcPasswordAccess { get; set; }
        public string DpFsPasswordAccess { get; set; }
    }
}
