/*
 * Picks which .chm help file to show and which page to open in it. GetHelpFilename chooses a
 * folder from the UI language and the installed language packs. Then, depending on the licenses
 * OemLayer reports, it copies one of several .chm variants over fmux.chm, keeps a backup in
 * fmux_orig.chm, and records the choice in the static helpFileType. GetHelpFilePage reads that
 * field to pick a per-license page mapping, so it should run after GetHelpFilename; until then the
 * field holds fcmOnly. Every mapping shown resolves each page to the same topic string.
 */
using System;
using System.Collections.Generic;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;


namespace Dp.Client
{
    /// <summary>
    /// All members are static; the only state is helpFileType, which every caller in the process
    /// shares.
    /// </summary>
    public class FmHelp
    {
        /// <summary>
        /// Written only by GetHelpFilename and read by GetHelpFilePage; it starts as fcmOnly, the
        /// enum's zero value, and keeps its last value when a later call matches no license branch.
        /// </summary>
        private static FmHelp.HelpFileType helpFileType;

        // Enum for help pages
        public enum HelpPage
        {
            /// <summary>
            /// These values serve only as switch keys in the page mappings; a member with no case
            /// of its own falls to the default branch and gets the start page.
            /// </summary>
            startPage,
            dashboard,
            manageParent,
           
            // ----------
            // configuration status tree group
            // ----------
            configurationParent,
            //------------
            // configuration wizards tree item
            // ------------
            localConfigWiz,
            tsmConfigWiz,
            // configuration files page
            configFiles,
 
            // ------------
            // diagnostic tree item
            // ------------
            diagnosticParent,

            // --------------
            // Online support tree item
            // -------------
            onlineSupport,
            // ---------
            // trace log files page
            // --------
            traceLogFiles,
            // ---------
            // system info page
            // --------
            systemInfo,
            // -------
            // learning tree item
            // ------
            learning,

            // ---------
            // reporting item
            // -------
            reporting,

            // ---------
            // scheduling item
            // -------
            scheduling,

            /// <summary>
            /// favories and protectRecoverData have no case of their own and are handled by the
            /// default branch of each mapping.
            /// </summary>
            favories,
            protectRecoverData,

            // -----------
            // Exchange
            // ----------
            exchangeParent,
            // Backup
            exchangeBackup,
            // restore
            exchangeRestore,
            // IMR
            exchangeIMR,
            exchangeIMRMailbox,
            exchangeIMRBrowser,

            // Exchange Automate Tab help
            automateTab,

            // -----------
            // SQL
            // ----------
            sqlParent,
            // SQL DB Backup
            sqlBackup,
            // SQL File Backup
            sqlFileBackup,
            // SQL Restore
            sqlRestore,
            sqlFileRestore,
            
            // ----------
            // FS
            // ---------
            fsParent,

            fsBackup,

            fsRestore,

            // Help page for properties settings.
            propertiesParent
            
         
        };

        public enum HelpFileType
        {
            /// <summary>
            /// fcmOnly is first, so it is also the value an unassigned HelpFileType field holds.
            /// </summary>
            fcmOnly,
            dpExchange,
            dpSql,
            fcmAll
        }

        // Get the appropriate help .chm file.
        public static string GetHelpFilename()
        {
            // Lower-cased with the invariant culture so it matches the "enu" test and the switch
            // cases below, which are all lower case.
            string languageCode = Valmebex.Common.I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();
            string subfolder = null;
            string resDllLanguageId = null;
            string resDllInstallFolder = null;
            // Stays false when no pack matches, which sends the code to the English folder branch
            // below.
            bool isLanguagePackHelpFileInstalled = false;
            DpCommon fmUtils = new DpCommon();

            // CODE TO DETERMINE WHICH, IF ANY, MUI PACK IS BEING USED
            // =======================================================
            // ========= Different Help Files for different parts/pkgs
            // =========   Which is set based on licensing
            // var mmc
            List<DpCommon.LanguagePack> lps = null;
            // Packs are listed from the given key path; a match on langAbbrev, ignoring case, only
            // marks that the UI language has a pack and ends the scan.
            lps = fmUtils.GetTsmLanguagePacksEx(@"software\ibm\flashcopymanager\currentversion\mmc");
            foreach (DpCommon.LanguagePack lp in lps)
            {
                if (lp.langAbbrev.Equals(languageCode, StringComparison.CurrentCultureIgnoreCase))
                {
                    // yes - this lang is installed. look in alt installation folder
                    // folder
                    isLanguagePackHelpFileInstalled = true;
                    break;
                }
            }
            // English, or any language without an installed pack, uses the base FmSnapinFolder
            // directly.
            if (languageCode.Equals("enu") || !isLanguagePackHelpFileInstalled)
            {
                // English won't be in tsmpkglist
                resDllInstallFolder = Valmebex.Common.Folders.FmSnapinFolder;
            }
            else
            {
                // Maps the code to a fixed folder ID, e.g. deu gives mui\0007\; an installed code
                // missing from this list leaves the ID null, which String.Format writes as empty,
                // so the path ends in mui\ alone.
                switch (languageCode)
                {
                    case "chs":
                        resDllLanguageId = "0004";
                        break;
                    case "cht":
                        resDllLanguageId = "7C04";
                        break;
                    case "deu":
                        resDllLanguageId = "0007";
                        break;
                    case "esp":
                        resDllLanguageId = "000A";
                        break;
                    case "fra":
                        resDllLanguageId = "000C";
                        break;
                    case "ita":
                        resDllLanguageId = "0010";
                        break;
                    case "kor":
                        resDllLanguageId = "0012";
                        break;
                    case "jpn":
                        resDllLanguageId = "0011";
                        break;
                    case "ptb":
                        resDllLanguageId = "0016";
                        break;
                }

                // The subfolder ends with a backslash before it is combined with FmSnapinFolder,
                // and every .chm name below is combined onto the result.
                subfolder = String.Format(@"mui\{0}\", resDllLanguageId);
                resDllInstallFolder = Valmebex.Common.Files.PathCombine(Valmebex.Common.Folders.FmSnapinFolder, subfolder);
            }
            // ==============================================
            // WHICH LICENCES ARE INSTALLED


            try
            {
                // Determine which were installed
                OemLayer oem = new OemLayer();
                // The branches are checked in order, so FcmLicenseInstalled wins over the two DP
                // licenses; with no FCM license and either both or neither DP license, no file is
                // copied and helpFileType is left unchanged.
                if (oem.FcmLicenseInstalled)
                {
                    //------------------------- FCM LICENSE INSTALLED ONLY------------------------------//
                    if (oem.IsConnectedToFcmServer)
                    {
                        // When IsConnectedToFcmServer is true, the original fmux.chm is restored
                        // from fmux_orig.chm if a backup exists, undoing an earlier overwrite by
                        // another branch.
                        helpFileType = HelpFileType.fcmOnly;
                        // For FCM only there is a different one anyway, so don't do anything
                        // less than overwritting the file with the common one, in case RDAC
                        // or FCMUI have been installed.
                        bool fileExist = System.IO.File.Exists(Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux_orig.chm"));
                        if(fileExist)
                        {
                            System.IO.File.Copy(Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux_orig.chm"), Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux.chm"), true);
                        }
                        // The trace states which content is meant to show and is written even when
                        // no backup existed to restore.
                        Tm.TraceInformation(Tm.TraceFm, "Display content of fmux.chm");
                    }
                    //---------------------------------DP WITH FCM LICENSE INSTALLED ALSO-------------------------------------///
                    else
                    {
                        helpFileType = HelpFileType.fcmAll;
                        // The backup is taken only when none exists, so later calls keep the first
                        // saved fmux.chm instead of backing up the file that has already been
                        // replaced.
                        bool fileExist = System.IO.File.Exists(Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux_orig.chm"));
                        if (!fileExist)
                        {
                            System.IO.File.Copy(Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux.chm"), Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux_orig.chm"), true);
                        }

                        // Overwrites fmux.chm with the combined help; the true argument lets Copy
                        // replace an existing target.
                        System.IO.File.Copy(Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmuxall.chm"), Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux.chm"), true);
                        Tm.TraceInformation(Tm.TraceFm, "Display content of fmuxall.chm");
                    }

                }// if Exchange packge with out FCM license is installed
                else if (oem.DpExchangeLicenseInstalled && !oem.DpSqlLicenseInstalled)
                {
                    // helpFileType is set before the copies, so it keeps the license choice even
                    // if a copy below throws.
                    helpFileType = HelpFileType.dpExchange;
                    

                    // Unlike the fcmAll branch, this backup is made on every call and overwrites
                    // any earlier fmux_orig.chm before fmuxexc.chm replaces fmux.chm.
                    System.IO.File.Copy(Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux.chm"), Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux_orig.chm"), true);
                    System.IO.File.Copy(Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmuxexc.chm"), Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux.chm"), true);
                    Tm.TraceInformation(Tm.TraceFm, "Display content of fmuxexc.chm");

                }
                else if (oem.DpSqlLicenseInstalled && !oem.DpExchangeLicenseInstalled)
                {
                    // The same two-step swap as the Exchange-only branch, using fmuxsql.chm as the
                    // source.
                    helpFileType = HelpFileType.dpSql;

                    System.IO.File.Copy(Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux.chm"), Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux_orig.chm"), true);
                    System.IO.File.Copy(Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmuxsql.chm"), Valmebex.Common.Files.PathCombine(resDllInstallFolder, @"fmux.chm"), true);
                    Tm.TraceInformation(Tm.TraceFm, "Display content of fmuxsql.chm");
                }
               
            }
            catch (Exception )
            {
                // File(s) may be open window help open and get exception
                Tm.TraceInformation(Tm.TraceFm, "Help file copies/rename may have failed due to open help file. Proceed without failing");
            }


            // Copy failures, for example from a help file held open, are traced and ignored by the
            // catch above; the returned path is always fmux.chm in the chosen folder, whichever
            // variant it now holds.
            return Valmebex.Common.Files.PathCombine(resDllInstallFolder, "fmux.chm");
        }

        /// <summary>
        /// Picks the mapping from the license type recorded by the last GetHelpFilename call; the
        /// result depends on that earlier call, not on current license state.
        /// </summary>
        public static string GetHelpFilePage(HelpPage pg)
        {
            string result = "";
            
            // License specific help pages
            switch(FmHelp.helpFileType)
            {
                case HelpFileType.dpExchange:
                    result = GetDpExchangePg(pg);
                    break;
                case HelpFileType.dpSql:
                    result = GetDpSqlPg(pg);
                    break;
                case HelpFileType.fcmAll:
                    result = GetFcmAllPg(pg);
                    break;
                case HelpFileType.fcmOnly:
                // fcmOnly and any value outside the enum share this arm.
                default:
                    result = GetFcmOnlyPg(pg);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Maps each page to one of three strings by area: Exchange pages get exchange, SQL pages
        /// get sql and the rest get fcmStart; the three strings are equal, so every page yields the
        /// same result.
        /// </summary>
        private static string GetFcmOnlyPg(HelpPage pg)
        {
            string result = "";
            string fcmStart = "com.ibm.itsm.fcm.win.doc/t_fcm_protecting.html";
            string exchange = "com.ibm.itsm.fcm.win.doc/t_fcm_protecting.html";
            string sql = "com.ibm.itsm.fcm.win.doc/t_fcm_protecting.html";

       
            switch (pg)
            {
                case HelpPage.automateTab:
                    result = fcmStart;
                    break;
                case HelpPage.configFiles:
                    result = fcmStart;
               
                    break;
                case HelpPage.configurationParent:
                    result = fcmStart;
                    break;
                case HelpPage.dashboard:
                    result = fcmStart;
                    break;
                case HelpPage.diagnosticParent:
                    result = fcmStart;

                    break;
                // Every Exchange page, including the three IMR views, uses the exchange string.
                case HelpPage.exchangeBackup:
                    result = exchange;
             
                    break;

                case HelpPage.exchangeIMR:
                    result = exchange;
                 
                    break;

                case HelpPage.exchangeIMRMailbox:
                    result = exchange;
                    
                    break;

                case HelpPage.exchangeIMRBrowser:
                    result = exchange;
                   
                    break;

                case HelpPage.exchangeParent:
                    result = exchange;
                    break;

                case HelpPage.exchangeRestore:
                    result = exchange;
                  
                    break;
                case HelpPage.fsParent:
                    result = fcmStart;
                  
                    break;

                case HelpPage.fsBackup:
                    result = fcmStart;
                 
                    break;

                case HelpPage.fsRestore:
                    result = fcmStart;
                   
                    break;
                case HelpPage.learning:
                    result = fcmStart;
                    break;
                case HelpPage.localConfigWiz:
                    result = fcmStart;

                    break;
                case HelpPage.onlineSupport:
                    result = fcmStart;
           
                    break;
                case HelpPage.propertiesParent:
                    result = fcmStart;
               
                    break;
                case HelpPage.reporting:
                    result = fcmStart;
                  
                    break;

                case HelpPage.scheduling:
                    result = fcmStart;
                  
                    break;

                // The database and file variants of SQL backup and restore all use the sql string.
                case HelpPage.sqlBackup:
                    result = sql;
               
                    break;

                case HelpPage.sqlFileBackup:
                    result = sql;
                
                    break;

                case HelpPage.sqlFileRestore:
                    result = sql;
                    
                    break;

                case HelpPage.sqlParent:
                    result = sql;
                    break;

                case HelpPage.sqlRestore:
                    result = sql;
                   
                    break;
                case HelpPage.systemInfo:
                    result = fcmStart;
                    break;
                case HelpPage.traceLogFiles:
                    result = fcmStart;
                  
                    break;
                case HelpPage.tsmConfigWiz:
                    result = fcmStart;
                   
                    break;
                // These four pages share the default arm with any value later added to HelpPage.
                case HelpPage.startPage:
                case HelpPage.manageParent:
                case HelpPage.favories:
                case HelpPage.protectRecoverData:
                default:
                    result = fcmStart;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Ignores pg and returns the same page for every request.
        /// </summary>
        private static string GetDpExchangePg(HelpPage pg)
        {
            string result = @"com.ibm.itsm.fcm.win.doc/t_fcm_protecting.html";
            return result;
        }

        /// <summary>
        /// Ignores pg and returns the same page for every request, like GetDpExchangePg.
        /// </summary>
        private static string GetDpSqlPg(HelpPage pg)
        {
            string result = @"com.ibm.itsm.fcm.win.doc/t_fcm_protecting.html";
            return result;

        }

        /// <summary>
        /// Has the same case layout and strings as GetFcmOnlyPg, so both give identical results,
        /// and a change meant for both must be made in each.
        /// </summary>
        private static string GetFcmAllPg(HelpPage pg)
        {
            string result = "";
            string fcmStart = "com.ibm.itsm.fcm.win.doc/t_fcm_protecting.html";
            string exchange = "com.ibm.itsm.fcm.win.doc/t_fcm_protecting.html";
            string sql = "com.ibm.itsm.fcm.win.doc/t_fcm_protecting.html";


            switch (pg)
            {
                case HelpPage.automateTab:
                    result = fcmStart;
                    break;
                case HelpPage.configFiles:
                    result = fcmStart;

                    break;
                case HelpPage.configurationParent:
                    result = fcmStart;
                    break;
                case HelpPage.dashboard:
                    result = fcmStart;
                    break;
                case HelpPage.diagnosticParent:
                    result = fcmStart;

                    break;
                case HelpPage.exchangeBackup:
                    result = exchange;

                    break;

                case HelpPage.exchangeIMR:
                    result = exchange;

                    break;

                case HelpPage.exchangeIMRMailbox:
                    result = exchange;

                    break;

                case HelpPage.exchangeIMRBrowser:
                    result = exchange;

                    break;

                case HelpPage.exchangeParent:
                    result = exchange;
                    break;

                case HelpPage.exchangeRestore:
                    result = exchange;

                    break;
                case HelpPage.fsParent:
                    result = fcmStart;

                    break;

                case HelpPage.fsBackup:
                    result = fcmStart;

                    break;

                case HelpPage.fsRestore:
                    result = fcmStart;

                    break;
                case HelpPage.learning:
                    result = fcmStart;
                    break;
                case HelpPage.localConfigWiz:
                    result = fcmStart;

                    break;
                case HelpPage.onlineSupport:
                    result = fcmStart;

                    break;
                case HelpPage.propertiesParent:
                    result = fcmStart;

                    break;
                case HelpPage.reporting:
                    result = fcmStart;

                    break;

                case HelpPage.scheduling:
                    result = fcmStart;

                    break;

                case HelpPage.sqlBackup:
                    result = sql;

                    break;

                case HelpPage.sqlFileBackup:
                    result = sql;

                    break;

                case HelpPage.sqlFileRestore:
                    result = sql;

                    break;

                case HelpPage.sqlParent:
                    result = sql;
                    break;

                case HelpPage.sqlRestore:
                    result = sql;

                    break;
                case HelpPage.systemInfo:
                    result = fcmStart;
                    break;
                case HelpPage.traceLogFiles:
                    result = fcmStart;

                    break;
                case HelpPage.tsmConfigWiz:
                    result = fcmStart;

                    break;
                // These pages and any unlisted value fall back to fcmStart.
                case HelpPage.startPage:
                case HelpPage.manageParent:
                case HelpPage.favories:
                case HelpPage.protectRecoverData:
                default:
                    result = fcmStart;
                    break;
            }

            return result;

        }
    }
}
