/*
 * Reads the file-system component's settings on the local machine into public properties that the
 * manager subclass also fills from remote results. Refresh calls one static reader per property,
 * each backed by a new DpCommon or by a file check. It then derives the installation media path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using fm.PowerShellSupport;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.Xml;

namespace Dp.Client
{
    //**************************************************
    #region DpFsManagerBase Class

    public class DpFsManagerBase
    {
        // public property
        public string Version { get; set; }
        public bool IsInstalled { get; set; }
        public string NodeName { get; set; }
        public string ServerName { get; set; }
        public string MediaPath { get; set; }
        public DpCommon.TsmServerType ServerType { get; set; }
        public List<string> LanguagePacks { get; set; }

        // public methods
        public void Refresh()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // All reads share one try block, so if one throws, that property and every later
                // one keep their previous values and the exception is only traced.
                this.Version = GetVersion();
                this.IsInstalled = GetIsInstalled();
                this.NodeName = GetNodeName();
                this.ServerName = GetServerName();
                this.ServerType = GetServerType();
                this.LanguagePacks = GetLanguagePacks();

                this.MediaPath = DpFsMediaPath();
            }
            catch (Exception e) { Tm.TraceException(Tm.TraceFm, e); }

            Tm.TraceReturn(Tm.TraceFm);
        }
        

        // private static methods
        private static string GetVersion()
        {
            var dp = new DpCommon();

            // This registry path includes the hive, unlike the path passed for language packs
            // below.
            var regKey = dp.GetTsmVersion(@"hkey_local_machine\software\ibm\flashcopymanager\currentversion\mmc");

            return regKey;
        }

        private static bool GetIsInstalled()
        {
            // value to return
            bool IsInstalled = false;

            // With no snap-in folder known, the component counts as not installed; otherwise it is
            // installed exactly when fcmcli.exe exists in that folder.
            if (Folders.FmSnapinFolder != null)
            { 
                var gm = Files.PathCombine(Folders.FmSnapinFolder, "fcmcli.exe");

                IsInstalled = File.Exists(gm);
            }

            return IsInstalled;
        }

        private static string GetNodeName()
        {
            var dp = new DpCommon();

            // Node name, server name and server type are all read for the FileSystem application
            // type.
            var value = dp.GetTsmNodeName(DpCommon.DpAppType.FileSystem);

            return value;
        }

        private static string GetServerName()
        {
            var dp = new DpCommon();

            var value = dp.GetTsmServerName(DpCommon.DpAppType.FileSystem);

            return value;
        }

        private static DpCommon.TsmServerType GetServerType()
        {
            var dp = new DpCommon();

            var value = dp.GetTsmServerType(DpCommon.DpAppType.FileSystem);

            return value;
        }

        private static List<string> GetLanguagePacks()
        {
            var dp = new DpCommon();

            var value = dp.GetTsmLanguagePacks(@"software\ibm\flashcopymanager\currentversion\mmc");

            return value;
        }

        private string DpFsMediaPath()
        {
            string result = null;

            

            try
            {
                // The relative path depends on whether StringUtils.GetPlatform returns exactly
                // "x64"; any other value selects the plain Program Files folder.
                var tempPath = Valmebex.Common.StringUtils.GetPlatform().Equals("x64") ? @"enu\Program Files 64\Taltavel\FlashCopyManager\fcmcli.exe" : @"enu\Program Files\Taltavel\FlashCopyManager\fcmcli.exe";

                // The combined path is not checked for existence, and any exception while building
                // it leaves the result null.
                result = Files.PathCombine(Folders.FmMediaFolderMmc, tempPath);
            }
            catch (Exception e) { Tm.TraceException(Tm.TraceFm, e); }
            return result;
        }

        #endregion DpFsManagerBase Class
    }
}
