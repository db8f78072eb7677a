/*
 * Holds the command settings for one application type: option and configuration file names, silent
 * install and uninstall command lines, and a working directory; CmdInfoList is a plain list of
 * them.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

using static Dp.Client.DpCommon;

namespace Dp.Client
{
   public class CmdInfo
   {
      public DpAppType ApplicationType { get; set; }
      public string OptFilename { get; set; }
      public string CfgFilename { get; set; }
      public string SilentInstallCmd { get; set; }
      public string SilentUninstallCmd { get; set; }
      public string WorkingDir { get; set; }
   }

   public class CmdInfoList : List<CmdInfo>
   {
   }
}
