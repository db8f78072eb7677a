using System;
using System.IO;
using System.Collections.Generic;
using System.Resources;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Dp.Client;

namespace Valmebex.Oem
{
    public class FmHelp
    {
        /// <summary>
        /// Each member names one console screen. The Get*Pg maps below turn it into a topic path
        /// inside fmux.chm. Adding a member without adding a case for it sends that screen to each
        /// map's default topic.
        /// </summary>
        public enum HelpPage  // this emum is used to declare which help page is used
        {
            startPage,
            dashboard,
            manageParent,
            configurationParent,
            localConfigWiz,
            tsmConfigWiz,
            configFiles,
            diagnosticParent,
            onlineSupport,
            traceLogFiles,
            systemInfo,
            learning,
            reporting,
            scheduling,
            favories,
            protectRecoverData,
            exchangeParent,
            exchangeBackup,
            exchangeRestore,
            exchangeIMR,
            exchangeIMRMailbox,
            exchangeIMRBrowser,
            automateTab,
            sqlParent,
            sqlBackup,
            sqlFileBackup,
            sqlRestore,
            sqlFileRestore,
            fsParent,
            fsBackup,
            fsRestore,
            propertiesParent,
        };

        /// <summary>
        /// Records which content was copied into fmux.chm, so topic lookups match the file that is
        /// actually open. The two fcm values differ only in whether a server connection was found.
        /// </summary>
        public enum HelpFileType // this enum is used to declare which help file is used, for FCM can be local or remote, for DP help files are copied as needed    
        {
            fcmOnly,
            dpExchange,
            dpSql,
            fcmAll,
        };

        /// <summary>
        /// Set only by GetHelpFilename, and GetHelpFilePage reads it to choose a topic map, so
        /// GetHelpFilename must run first. Until it does, the field keeps the enum default of
        /// fcmOnly. When neither or both DP licenses are installed, GetHelpFilename leaves the
        /// field unchanged from any earlier call.
        /// </summary>
        static HelpFileType helpFileType;  // local copy of type determined during help file copy

        /// <summary>
        /// This procedure is called to copy the appropriate help file replacing the master help file
        /// based on type of FM product, For TSM installations help files are not copied and opened directly,
        /// for FCM Standalone and FCMu Default, help file with content for connected or standalone will be used,
        /// for FCMu connected to server help file with content relative to DP installed. Help path to copy from is located
        /// in i18n folder based on language
        /// </summary>
        /// <returns>file name of master file to be opened</returns>
        public static string GetHelpFilename()
        {
            // Lowercased so the "enu" test and the switch below, which both compare exactly, match
            // whatever case the UI call returns.
            String ThreeCharLang = I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();
            String mui = null;
            String MiFolder = null;
            String helpFolder = null;
            String file = null;
            bool doesFileExist;
            bool langSupported = false;

            // FCM, need to determine if this language is supported in installation
            DpCommon dpc = new DpCommon();
            List<DpCommon.LanguagePack> langs = null;
            // The installed language packs are read from this registry key. A UI language missing
            // from the list falls back to the root help folder even if the switch below has a case
            // for it.
            langs = dpc.GetTsmLanguagePacksEx("software\\ibm\\flashcopymanager\\currentversion\\mmc");
            // Look for language support for UI
            foreach (DpCommon.LanguagePack l in langs)
            {
                // The comparison ignores case, unlike the exact checks on ThreeCharLang further
                // down.
                if (l.langAbbrev.Equals(ThreeCharLang, StringComparison.CurrentCultureIgnoreCase))
                {
                    langSupported = true;
                    break;
                }
            }

            // FCM or FCMu, language directories
            if (ThreeCharLang.Equals("enu") || langSupported == false)
            {
                helpFolder = Folders.FmSnapinFolder;
            }
            else
            {
                // Each supported three-letter code maps to a fixed subfolder name. A code with no
                // case leaves mui null, and the path is still built from it.
                switch (ThreeCharLang)
                {
                    case "chs":
                        mui = "0004";
                        break;
                    case "cht":
                        mui = "7C04";
                        break;
                    case "deu":
                        mui = "0007";
                        break;
                    case "esp":
                        mui = "000A";
                        break;
                    case "fra":
                        mui = "000C";
                        break;
                    case "ita":
                        mui = "0010";
                        break;
                    case "kor":
                        mui = "0012";
                        break;
                    case "jpn":
                        mui = "0011";
                        break;
                    case "ptb":
                        mui = "0016";
                        break;
                }
                // For example, "deu" gives "mui\0007\", which is combined with
                // Folders.FmSnapinFolder to give the localized help folder.
                MiFolder = @"mui\" + mui + @"\";
                helpFolder = Files.PathCombine(Folders.FmSnapinFolder, MiFolder);
            }

            {  // try/catch below not to allow standard exceptions to occur, usually since another window may already
                // open with file being referenced and the rename is necessary for Exists and Process.Start functions.

                try
                {
                    OemLayer OemLayer = new OemLayer();
                    // When an FCM license is present it always takes precedence, and the DP
                    // license flags are ignored. After any branch, fmux.chm is the file the viewer
                    // opens, so every branch works by replacing or restoring that one name.
                    if (OemLayer.FcmLicenseInstalled)
                    {
                        // Connected means the master fmux.chm content is wanted. An earlier
                        // standalone call may have overwritten it, so it is restored from the
                        // saved original.
                        if (OemLayer.IsConnectedToFcmServer)  // FCMu connected, use master connected help file
                        {
                            // The type is recorded before any copy. If a copy then throws, the
                            // topic map can disagree with what is in fmux.chm.
                            helpFileType = HelpFileType.fcmOnly;
                            // if fmux_orig.chm file exists, need to rename back to fmux.chm before copies
                            doesFileExist = File.Exists(Files.PathCombine(helpFolder, "fmux_orig.chm"));
                            if (doesFileExist) // undo first
                            {
                                // Overwrite is allowed because fmux.chm normally exists already
                                // and must be replaced.
                                File.Copy(Files.PathCombine(helpFolder, "fmux_orig.chm"), Files.PathCombine(helpFolder, "fmux.chm"), true);
                            }
                            // no copy needed, but need to know if connected or standalone for direct links
                            Tm.TraceInformation(Tm.TraceFm, "Display content of fmux.chm");
                        }
                        else
                        {  // FCM or FCMu  Standalone, use master standalone help file
                            // Standalone overwrites fmux.chm with fmuxall.chm. The master is saved
                            // first, so a later connected call can restore it.
                            helpFileType = HelpFileType.fcmAll;
                            // if fmux_orig.chm file does not exist yet, save master fmux.chm to it before copies
                            doesFileExist = File.Exists(Files.PathCombine(helpFolder, "fmux_orig.chm"));
                            // The original is saved only once. Saving again on a later call would
                            // capture the fmuxall content and lose the master.
                            if (!doesFileExist) 
                            {
                                // This must run before the fmuxall copy below, or the master
                                // content would be gone.
                                File.Copy(Files.PathCombine(helpFolder, "fmux.chm"), Files.PathCombine(helpFolder, "fmux_orig.chm"), true);
                            }
                            File.Copy(Files.PathCombine(helpFolder, "fmuxall.chm"), Files.PathCombine(helpFolder, "fmux.chm"), true);
                            Tm.TraceInformation(Tm.TraceFm, "Display content of fmuxall.chm");
                        }
                    }

                    // For OEM Setups we have TSM but not FCM
                    else
                    {
                        // Exactly one DP license selects its content. When both or neither are
                        // installed, no copy is made, and helpFileType is not updated in this
                        // call.
                        if (OemLayer.DpExchangeLicenseInstalled && !OemLayer.DpSqlLicenseInstalled)
                        {
                            helpFileType = HelpFileType.dpExchange;
                            // use embedded help file with main content for dp email, no need to undo since all copies from master file
                            File.Copy(Files.PathCombine(helpFolder, "fmux.chm"), Files.PathCombine(helpFolder, "fmux_orig.chm"), true);
                            // This overwrites the master name with the Exchange content. The
                            // preceding line keeps a copy under fmux_orig.chm, which the FCM
                            // connected branch restores from.
                            File.Copy(Files.PathCombine(helpFolder, "fmuxexc.chm"), Files.PathCombine(helpFolder, "fmux.chm"), true);
                            Tm.TraceInformation(Tm.TraceFm, "Display content of fmuxexc.chm");
                        }
                        else
                        {
                            if (OemLayer.DpSqlLicenseInstalled && !OemLayer.DpExchangeLicenseInstalled)
                            {
                                helpFileType = HelpFileType.dpSql;
                                // use embedded help file with main content for db sql, no need to undo since all copies from master file
                                File.Copy(Files.PathCombine(helpFolder, "fmux.chm"), Files.PathCombine(helpFolder, "fmux_orig.chm"), true);
                                // This is the same pattern as the Exchange branch, using the SQL
                                // content file.
                                File.Copy(Files.PathCombine(helpFolder, "fmuxsql.chm"), Files.PathCombine(helpFolder, "fmux.chm"), true);
                                Tm.TraceInformation(Tm.TraceFm, "Display content of fmuxsql.chm");
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure here is logged and then ignored, usually because a viewer still
                    // holds fmux.chm open. The caller still gets the path below, showing whatever
                    // content the file holds at that point.
                    Tm.TraceInformation(Tm.TraceFm, "Help file copies/rename may have failed due to open help file. Proceed without failing");
                } // end of catch

                // The same file name is returned on every path, including after a failed copy.
                // Only its contents vary by license and connection.
                return Files.PathCombine(helpFolder, "fmux.chm");
            }

        } // end of GetHelpFilename

        /// <summary>
        /// This procedure will take enum of page to load and return text string used to navigate CHM file
        /// </summary>
        /// <param name="pg"></param>
        /// <returns></returns>
        public static string GetHelpFilePage(HelpPage pg)
        {
            // The result is a topic path relative to the root of the CHM, in the form
            // "doc-folder/topic.html".
            string pgstr = "";
            //returns a string to use to navigate to a particular help page

            switch (helpFileType)
            {
                case HelpFileType.dpExchange:

                    pgstr = GetDpExchangePg(pg);
                    break;

                case HelpFileType.dpSql:

                    pgstr = GetDpSqlPg(pg);
                    break;

                case HelpFileType.fcmAll:

                    pgstr = GetFcmAllPg(pg);
                    break;
                // fcmOnly is also the value used when GetHelpFilename has never run, because it is
                // the enum default.
                default:// fcmOnly and any other type
                    pgstr = GetFcmOnlyPg(pg);
                    break;

            } // end of switch
            return pgstr;

        } // end of GetHelpFilePage

        /// <summary>
        /// this functions takes help page enum and returns string for help topic used to navigate in CHM file
        /// page is for common FCM interface, but does have parms within since this is remote help that could be
        /// relative to different DP type or if no DP is installed or selected
        /// </summary>
        /// <param name="pg"></param>
        /// <returns></returns>
        static string GetFcmOnlyPg(HelpPage pg)
        {
            string pgstr = "";

            // This map is used when connected to an FCM server. Exchange and SQL screens mostly
            // point at fcm.win.doc topics, while the mailbox restore screen uses a mail.exc.doc
            // topic.
            switch (pg)
            {
                // All the FCU Standalone & Default pages
                case HelpPage.automateTab:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcmw_automating_tasks.html";
                    break;
                case HelpPage.configFiles:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_gui_cfg_viewcfgfiles.html";
                    break;
                case HelpPage.configurationParent:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_configuring_fcmw.html";
                    break;
                case HelpPage.dashboard:
                    pgstr = "com.ibm.itsm.fcm.win.doc/c_fcm_protection_overview_summaryinfo.html";
                    break;
                case HelpPage.diagnosticParent:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_diagnosing.html";
                    break;
                case HelpPage.exchangeBackup:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_exc_gui_bup_vss.html";
                    break;
                case HelpPage.exchangeIMR:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_exc_gui_res_mailbox2007.html";
                    break;
                case HelpPage.exchangeIMRMailbox:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_gui_restoremailbox.html";
                    break;
                case HelpPage.exchangeIMRBrowser:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_exc_gui_res_mailboxinteract.html";
                    break;
                case HelpPage.exchangeParent:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_exc_gui.html";
                    break;
                case HelpPage.exchangeRestore:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_exc_gui_res_data.html";
                    break;
                case HelpPage.fsParent:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_cus_gui.html";
                    break;
                case HelpPage.fsBackup:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_gui_bup_custapp.html";
                    break;
                case HelpPage.fsRestore:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_gui_res_custapp.html";
                    break;
                case HelpPage.learning:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_gui_learning.html";
                    break;
                case HelpPage.localConfigWiz:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_wizard_configfcm.html";
                    break;
                case HelpPage.onlineSupport:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_diag_onlinesupport.html";
                    break;
                case HelpPage.propertiesParent:
                    pgstr = "com.ibm.itsm.fcm.win.doc/r_fcm_exc_and_sql_gui_cfg_propsheets.html";
                    break;
                case HelpPage.reporting:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_gui_reporting.html";
                    break;
                case HelpPage.scheduling:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_scheduling.html";
                    break;
                case HelpPage.sqlBackup:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_sql_gui_bup_vss.html";
                    break;
                case HelpPage.sqlFileBackup:
                    // The two SQL file screens have no case body, so they return the empty string
                    // that pgstr starts with, not the default topic.
                    break;
                case HelpPage.sqlFileRestore:
                    break;
                case HelpPage.sqlParent:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_sql_gui.html";
                    break;
                case HelpPage.sqlRestore:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_sql_gui_res_dbs.html";
                    break;
                case HelpPage.systemInfo:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_diag_sysinfo.html";
                    break;
                case HelpPage.traceLogFiles:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_diag_traceandlogfiles.html";
                    break;
                case HelpPage.tsmConfigWiz:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_config_tsmsupport.html";
                    break;
                case HelpPage.startPage:
                case HelpPage.manageParent:
                case HelpPage.favories:
                case HelpPage.protectRecoverData:
                // The start page, manage, favorites and protect screens all share the general
                // protecting topic with any unmapped page.
                default:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_protecting.html";
                    break;
            } // end of switch
            return pgstr;
        } // end of getpage

        /// <summary>
        /// used to get help topic from enum for DP Email (Exchange Basic) help file
        /// </summary>
        /// <param name="pg"></param>
        /// <returns></returns>
        static string GetDpExchangePg(HelpPage pg)
        {
            string pgstr = "";

            // This map is used with the Exchange-only content. Several screens, such as dashboard,
            // learning, scheduling and exchangeParent, share the mail.exc protecting overview. The
            // mailbox browser and property pages still point into fcm.win.doc.
            switch (pg)
            {
                    // All the dp email file pages
                case HelpPage.automateTab:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_automating_tasks.html";
                    break;

                case HelpPage.configFiles:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpe_config_tsmsupport.html";
                    break;

                case HelpPage.configurationParent:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpe_config_tsmsupport.html";
                    break;

                case HelpPage.dashboard:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_protecting.html";
                    break;

                case HelpPage.diagnosticParent:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_diagnosing.html";
                    break;

                case HelpPage.exchangeBackup:
                    pgstr = "com.ibm.itsm.mail.exc.doc/dpe_tsk_gui_vssbup.html";
                    break;

                case HelpPage.exchangeIMR:
                    pgstr = "com.ibm.itsm.mail.exc.doc/dpe_gen_advrestore_imr.html";
                    break;

                case HelpPage.exchangeIMRMailbox:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_gui_restoremailbox.html";
                    break;

                case HelpPage.exchangeIMRBrowser:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_exc_gui_res_mailboxinteract.html";
                    break;

                case HelpPage.exchangeParent:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_protecting.html";
                    break;

                case HelpPage.exchangeRestore:
                    pgstr = "com.ibm.itsm.mail.exc.doc/dpe_tsk_gui_restorestrggrps.html";
                    break;

                case HelpPage.learning:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_protecting.html";
                    break;

                case HelpPage.onlineSupport:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_diag_onlinesupport.html";
                    break;

                case HelpPage.propertiesParent:
                    pgstr = "com.ibm.itsm.fcm.win.doc/r_fcm_exc_and_sql_gui_cfg_propsheets.html";
                    break;

                case HelpPage.reporting:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_gui_reporting.html";
                    break;

                case HelpPage.scheduling:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_protecting.html";
                    break;

                case HelpPage.systemInfo:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_diag_sysinfo.html";
                    break;

                case HelpPage.traceLogFiles:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_diag_traceandlogfiles.html";
                    break;

                case HelpPage.tsmConfigWiz:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpe_config_tsmsupport.html";
                    break;


                case HelpPage.startPage:
                // SQL and file-system screens have no Exchange topic, so they land on the
                // protecting overview.
                default:
                    pgstr = pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_protecting.html";
                    break;
            }
            return pgstr;
        } // end of GetDpExchangePg

        /// <summary>
        /// used to get help topic from enum for DP SQL (SQL Enterprise) help file
        /// </summary>
        /// <param name="pg"></param>
        /// <returns></returns>
        static string GetDpSqlPg(HelpPage pg)
        {
            string pgstr = "";

            // This map is used with the SQL-only content. Exchange and file-system screens are
            // absent and fall to the default. Property pages still use the shared fcm.win.doc
            // topic.
            switch (pg)
            {
                    // All the dp sql file pages
                case HelpPage.automateTab:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dpsql_automating_tasks.html";
                    break;

                case HelpPage.configFiles:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dps_config_tsmsupport.html";
                    break;

                case HelpPage.configurationParent:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dps_config_tsmsupport.html";
                    break;

                case HelpPage.dashboard:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dpsql_protecting.html";
                    break;

                case HelpPage.diagnosticParent:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dpsql_diagnosing.html";
                    break;

                case HelpPage.learning:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dpsql_protecting.html";
                    break;

                case HelpPage.onlineSupport:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dpsql_diag_onlinesupport.html";
                    break;

                case HelpPage.propertiesParent:
                    pgstr = "com.ibm.itsm.fcm.win.doc/r_fcm_exc_and_sql_gui_cfg_propsheets.html";
                    break;

                case HelpPage.reporting:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dpsql_gui_reporting.html";
                    break;

                case HelpPage.scheduling:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dpsql_protecting.html";
                    break;

                case HelpPage.sqlBackup:
                    pgstr = "com.ibm.itsm.db.sql.doc/dps_tsk_gui_backup.html";
                    break;
                case HelpPage.sqlFileBackup:
                    pgstr = "com.ibm.itsm.db.sql.doc/dps_tsk_gui_backupgroupsfiles.html";
                    break;
                case HelpPage.sqlFileRestore:
                    pgstr = "com.ibm.itsm.db.sql.doc/dps_tsk_gui_restoregroupsfiles.html";
                    break;

                case HelpPage.sqlParent:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dpsql_protecting.html";
                    break;

                case HelpPage.sqlRestore:
                    pgstr = "com.ibm.itsm.db.sql.doc/dps_tsk_gui_restore.html";
                    break;

                case HelpPage.systemInfo:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dpsql_diag_sysinfo.html";
                    break;

                case HelpPage.traceLogFiles:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dpsql_diag_traceandlogfiles.html";
                    break;

                case HelpPage.tsmConfigWiz:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dps_config_tsmsupport.html";
                    break;

                case HelpPage.startPage:
                // This covers the start page and every screen without a SQL topic.
                default:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dpsql_protecting.html";
                    break;
            }
            return pgstr;
        } // end of GetDpSqlPg

        /// <summary>
        /// this functions takes help page enum and returns string for help topic used to navigate in CHM file
        /// page is for common FCM interface, but does have parms within since this is remote help that could be
        /// relative to all FCMu connected content from DP or standalone FCMu, unlike the FCMuOnly 
        /// without parms - was being used for FCMu Default, but uses content for a standalone FCM use case only
        /// </summary>
        /// <param name="pg"></param>
        /// <returns></returns>
        static string GetFcmAllPg(HelpPage pg)
        {
            string pgstr = "";

            // This map is used for standalone FCM with fmuxall.chm. It mixes the general
            // fcm.win.doc topics with mail.exc and db.sql topics for Exchange and SQL screens,
            // because the combined file contains all three doc folders.
            switch (pg)
            {
                // All the FCM pages
                case HelpPage.automateTab:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcmw_automating_tasks.html";
                    break;

                case HelpPage.configFiles:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_gui_cfg_viewcfgfiles.html";
                    break;

                case HelpPage.configurationParent:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_configuring_fcmw.html";
                    break;

                case HelpPage.dashboard:
                    pgstr = "com.ibm.itsm.fcm.win.doc/c_fcm_protection_overview_summaryinfo.html";
                    break;

                case HelpPage.diagnosticParent:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_diagnosing.html";
                    break;

                case HelpPage.exchangeBackup:
                    pgstr = "com.ibm.itsm.mail.exc.doc/dpe_tsk_gui_vssbup.html";
                    break;

                case HelpPage.exchangeIMR:
                    pgstr = "com.ibm.itsm.mail.exc.doc/dpe_gen_advrestore_imr.html";
                    break;

                case HelpPage.exchangeIMRMailbox:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_gui_restoremailbox.html";
                    break;

                case HelpPage.exchangeIMRBrowser:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_exc_gui_res_mailboxinteract.html";
                    break;

                case HelpPage.exchangeParent:
                    pgstr = "com.ibm.itsm.mail.exc.doc/t_dpexc_protecting.html";
                    break;

                case HelpPage.exchangeRestore:
                    pgstr = "com.ibm.itsm.mail.exc.doc/dpe_tsk_gui_restorestrggrps.html";
                    break;

                case HelpPage.fsParent:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_cus_gui.html";
                    break;

                case HelpPage.fsBackup:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_gui_bup_custapp.html";
                    break;

                case HelpPage.fsRestore:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_gui_res_custapp.html";
                    break;

                case HelpPage.learning:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_gui_learning.html";
                    break;

                case HelpPage.localConfigWiz:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_wizard_configfcm.html";
                    break;

                case HelpPage.onlineSupport:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_diag_onlinesupport.html";
                    break;

                case HelpPage.propertiesParent:
                    pgstr = "com.ibm.itsm.fcm.win.doc/r_fcm_exc_and_sql_gui_cfg_propsheets.html";
                    break;

                case HelpPage.reporting:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_gui_reporting.html";
                    break;

                case HelpPage.scheduling:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_scheduling.html";
                    break;

                // Unlike the fcmOnly map, all SQL screens here, including the file backup and
                // restore screens, get db.sql topics.
                case HelpPage.sqlBackup:
                    pgstr = "com.ibm.itsm.db.sql.doc/dps_tsk_gui_backup.html";
                    break;
                case HelpPage.sqlFileBackup:
                    pgstr = "com.ibm.itsm.db.sql.doc/dps_tsk_gui_backupgroupsfiles.html";
                    break;
                case HelpPage.sqlFileRestore:
                    pgstr = "com.ibm.itsm.db.sql.doc/dps_tsk_gui_restoregroupsfiles.html";
                    break;

                case HelpPage.sqlParent:
                    pgstr = "com.ibm.itsm.db.sql.doc/t_dpsql_protecting.html";
                    break;

                case HelpPage.sqlRestore:
                    pgstr = "com.ibm.itsm.db.sql.doc/dps_tsk_gui_restore.html";
                    break;

                case HelpPage.systemInfo:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_diag_sysinfo.html";
                    break;

                case HelpPage.traceLogFiles:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_diag_traceandlogfiles.html";
                    break;

                case HelpPage.tsmConfigWiz:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_config_tsmsupport.html";
                    break;


                case HelpPage.startPage:
                case HelpPage.manageParent:
                case HelpPage.favories:
                case HelpPage.protectRecoverData:
                // This default matches the fcmOnly map, so both FCM modes open the same topic for
                // unmapped screens.
                default:
                    pgstr = "com.ibm.itsm.fcm.win.doc/t_fcm_protecting.html";
                    break;
            }
            return pgstr;
        } // end of getpage
    } // end of class FmHelp
} // end of namespace Fm.Oem
