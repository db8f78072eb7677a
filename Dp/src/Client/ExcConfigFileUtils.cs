/*
 * Reads an options file into an IExcConfigFile, fills blank settings with defaults, and writes
 * such an object back one keyword at a time. Load returns null when the file is missing. Otherwise
 * it reads every option through DpCommon.GetOption and applies the defaults. It then forces the
 * backup destination into one of three accepted values and takes the VMC host and user from
 * Files.VssRequestorOptFile. Save mirrors this: a blank property removes its keyword, a non-blank
 * one sets it, and the VMC values go to saveBAOptions. saveBAOptions acts only when an environment
 * switch is on, and it passes the password to dsmc.exe on its command line instead of writing it
 * to a file.
 */
using System;
using System.Text.RegularExpressions;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Valmebex.Common;
using System.Diagnostics;
using Valmebex.Diagnostics.Tracing;

namespace Dp.Client
{
    /// <summary>
    /// Has no fields, so each call reads or rewrites the files it is given and nothing carries over
    /// from Load to Save.
    /// </summary>
    public class ExcConfigFileUtils
    {
        // Parse in the options file.
        public IExcConfigFile Load(string filename)
        {
            // Does it exist?
            IExcConfigFile configFile = null;

            // When the file is absent, no object is built and null is returned, so callers must
            // check for null before using the result.
            if (System.IO.File.Exists(filename))
            {
                // Each option is looked up by its mixed-case keyword exactly as written here, and
                // Save uses the same spellings, so a keyword renamed in one method must be renamed
                // in the other.
                configFile = new ExcConfigFile
                {
                    BackupDestination = DpCommon.GetOption(filename, "BACKUPDESTination"),
                    BackupMethod = DpCommon.GetOption(filename, "BACKUPMETHod"),
                    CapacityInfoInterval = DpCommon.GetOption(filename, "CAPACITYINFOINTerval"),
                    CapacityInfoLocation = DpCommon.GetOption(filename, "CAPACITYINFOLOCation"),
                    LocalDsmAgentNode = DpCommon.GetOption(filename, "LOCALDSMAgentnode"),
                    RemoteDsmAgentNode = DpCommon.GetOption(filename, "REMOTEDSMAgentnode"),
                    TempDbRestorePath = DpCommon.GetOption(filename, "TEMPDBRESTorepath"),
                    TempLogRestorePath = DpCommon.GetOption(filename, "TEMPLOGRESTorepath"),
                    ClientAcessServer = DpCommon.GetOption(filename, "CLIENTACcessserver"),
                    MailboxRestoreUnread = DpCommon.GetOption(filename, "MAILBOXRestoreunread"),
                    MountWait = DpCommon.GetOption(filename, "MOUNTWait"),
                    StoreMailboxInfo = DpCommon.GetOption(filename, "STOREMAILBOXInfo"),
                    ImportVssSnapshotOnlyWhenNeeded = DpCommon.GetOption(filename, "IMPORTVSSSNAPSHOTSONLYWhenneeded"),
                    StopServicesOnIr = DpCommon.GetOption(filename, "STOPservicesonir"),
                    Buffers = DpCommon.GetOption(filename, "BUFFers"),
                    BufferSize = DpCommon.GetOption(filename, "BUFFERSIze"),
                    ApplyAllLogs = DpCommon.GetOption(filename, "APPLYALLlogs"),
                    ApplyRestoredLogs = DpCommon.GetOption(filename, "APPLYRESToredlogs"),
                    MailboxBadItemLimit = DpCommon.GetOption(filename, "MAILBOXBADItemlimit"),
                    DagNode = DpCommon.GetOption(filename, "DAGNODe"),
                    Language = DpCommon.GetOption(filename, "LANGuage"),
                    DateFormat = DpCommon.GetOption(filename, "DATEformat"),
                    TimeFormat = DpCommon.GetOption(filename, "TIMEformat"),
                    NumberFormat = DpCommon.GetOption(filename, "NUMBERformat"),
                    LogFile = DpCommon.GetOption(filename, "LOGFile"),
                    LogPrune = DpCommon.GetOption(filename, "LOGPrune"),
                    LastPruneDate = DpCommon.GetOption(filename, "LastPruneDate"),
                    VEBACKUPNode = DpCommon.GetOption(filename, ExchangeSettingConstants.VEBACKUPNODENAME),
                    TempMailboxAlias = DpCommon.GetOption(filename, "TEMPMAILBOXAlias")
                };

                // Set defaults.
                if (String.IsNullOrEmpty(configFile.LogFile))
                {
                    // Defaults replace only null or empty values, and a value found in the file is
                    // kept; because Save writes every non-empty property, a load followed by a
                    // save persists these defaults into the file.
                    configFile.LogFile = GetLogFile();
                }
                if (String.IsNullOrEmpty(configFile.LogPrune))
                {
                    configFile.LogPrune = GetLogPrune();
                }
                if (String.IsNullOrEmpty(configFile.Language))
                {
                    // Language is defaulted before the three format settings below because each of
                    // them is derived from it; doing it later would hand the format helpers an
                    // empty language.
                    configFile.Language = GetLanguage();
                }
                if (String.IsNullOrEmpty(configFile.NumberFormat))
                {
                    // A language given in the file also drives these defaults, e.g. a file that
                    // names a language but has no NUMBERformat gets that language's default number
                    // format.
                    configFile.NumberFormat = GetNumberFormat(configFile.Language);
                }
                if (String.IsNullOrEmpty(configFile.TimeFormat))
                {
                    configFile.TimeFormat = GetMmcTimeFormat(configFile.Language);
                }
                if (String.IsNullOrEmpty(configFile.DateFormat))
                {
                    configFile.DateFormat = GetMmcDateFormat(configFile.Language);
                }
                if (String.IsNullOrEmpty(configFile.ImportVssSnapshotOnlyWhenNeeded))
                {
                    // These five switches default to the literal "Yes"; any value already in the
                    // file is left exactly as written, whatever its case.
                    configFile.ImportVssSnapshotOnlyWhenNeeded = "Yes";
                }
                if (String.IsNullOrEmpty(configFile.MountWait))
                {
                    configFile.MountWait = "Yes";
                }
                if (String.IsNullOrEmpty(configFile.MailboxRestoreUnread))
                {
                    configFile.MailboxRestoreUnread = "Yes";
                }
                if (String.IsNullOrEmpty(configFile.StoreMailboxInfo))
                {
                    configFile.StoreMailboxInfo = "Yes";
                }
                if (String.IsNullOrEmpty(configFile.StopServicesOnIr))
                {
                    configFile.StopServicesOnIr = "Yes";
                }

                //Ensure backupdestination is valid
                OemLayer oem = new OemLayer();
                // Runs after the defaults so that an empty or unrecognised destination is replaced
                // according to standalone mode.
                configFile.BackupDestination = GetValidBackupDestination(configFile.BackupDestination, oem);

                // The VMC host and user come from a separate options file and are read only when
                // that path is set; Load never assigns VMCPassword.
                if (String.IsNullOrEmpty(Files.VssRequestorOptFile) == false)
                {
                    configFile.VMCHost = DpCommon.GetOption(Files.VssRequestorOptFile, "VMCHost");
                    configFile.VMCUser = DpCommon.GetOption(Files.VssRequestorOptFile, "VMCUser");
                }
            }

            return configFile;
        }

        public void Save(string filename, IExcConfigFile configFile)
        {
            // Does it exist?
            if (!System.IO.File.Exists(filename))
            {
                // File.Create returns an open stream; closing it at once releases the new empty
                // file so the DpCommon calls below can open it.
                System.IO.File.Create(filename).Close();
            }

            // Write config options if there is a value if not remove option if it exists in tsmmailexc.opt
            if (String.IsNullOrEmpty(configFile.BackupDestination))
            {
                // Every option follows the same rule: null or empty removes the keyword from the
                // file and anything else sets it, so clearing a property deletes the option
                // instead of writing an empty value.
                DpCommon.RemoveOption(filename, "BACKUPDESTination");
            }
            else
            {
                DpCommon.SetOption(filename, "BACKUPDESTination", configFile.BackupDestination);
            }

            if (String.IsNullOrEmpty(configFile.BackupMethod))
            {
                DpCommon.RemoveOption(filename, "BACKUPMETHod");
            }
            else
            {
                DpCommon.SetOption(filename, "BACKUPMETHod", configFile.BackupMethod);
            }

            if (String.IsNullOrEmpty(configFile.CapacityInfoInterval))
            {
                DpCommon.RemoveOption(filename, "CAPACITYINFOINTerval");
            }
            else
            {
                DpCommon.SetOption(filename, "CAPACITYINFOINTerval", configFile.CapacityInfoInterval);
            }

            if (String.IsNullOrEmpty(configFile.CapacityInfoLocation))
            {
                DpCommon.RemoveOption(filename, "CAPACITYINFOLOCation");
            }
            else
            {
                DpCommon.SetOption(filename, "CAPACITYINFOLOCation", configFile.CapacityInfoLocation);
            }

            if (String.IsNullOrEmpty(configFile.LocalDsmAgentNode))
            {
                DpCommon.RemoveOption(filename, "LOCALDSMAgentnode");
            }
            else
            {
                DpCommon.SetOption(filename, "LOCALDSMAgentnode", configFile.LocalDsmAgentNode);
            }

            if (String.IsNullOrEmpty(configFile.RemoteDsmAgentNode))
            {
                DpCommon.RemoveOption(filename, "REMOTEDSMAgentnode");
            }
            else
            {
                DpCommon.SetOption(filename, "REMOTEDSMAgentnode", configFile.RemoteDsmAgentNode);
            }

            if (String.IsNullOrEmpty(configFile.TempDbRestorePath))
            {
                DpCommon.RemoveOption(filename, "TEMPDBRESTorepath");
            }
            else
            {
                DpCommon.SetOption(filename, "TEMPDBRESTorepath", configFile.TempDbRestorePath);
            }

            if (String.IsNullOrEmpty(configFile.TempLogRestorePath))
            {
                DpCommon.RemoveOption(filename, "TEMPLOGRESTorepath");
            }
            else
            {
                DpCommon.SetOption(filename, "TEMPLOGRESTorepath", configFile.TempLogRestorePath);
            }

            if (String.IsNullOrEmpty(configFile.ClientAcessServer))
            {
                DpCommon.RemoveOption(filename, "CLIENTACcessserver");
            }
            else
            {
                DpCommon.SetOption(filename, "CLIENTACcessserver", configFile.ClientAcessServer);
            }

            if (String.IsNullOrEmpty(configFile.MailboxRestoreUnread))
            {
                DpCommon.RemoveOption(filename, "MAILBOXRestoreunread");
            }
            else
            {
                DpCommon.SetOption(filename, "MAILBOXRestoreunread", configFile.MailboxRestoreUnread);
            }

            if (String.IsNullOrEmpty(configFile.MountWait))
            {
                DpCommon.RemoveOption(filename, "MOUNTWait");
            }
            else
            {
                DpCommon.SetOption(filename, "MOUNTWait", configFile.MountWait);
            }

            if (String.IsNullOrEmpty(configFile.StoreMailboxInfo))
            {
                DpCommon.RemoveOption(filename, "STOREMAILBOXInfo");
            }
            else
            {
                DpCommon.SetOption(filename, "STOREMAILBOXInfo", configFile.StoreMailboxInfo);
            }

            if (String.IsNullOrEmpty(configFile.StopServicesOnIr))
            {
                DpCommon.RemoveOption(filename, "STOPservicesonir");
            }
            else
            {
                DpCommon.SetOption(filename, "STOPservicesonir", configFile.StopServicesOnIr);
            }

            if (String.IsNullOrEmpty(configFile.ImportVssSnapshotOnlyWhenNeeded))
            {
                DpCommon.RemoveOption(filename, "IMPORTVSSSNAPSHOTSONLYWhenneeded");
            }
            else
            {
                DpCommon.SetOption(filename, "IMPORTVSSSNAPSHOTSONLYWhenneeded", configFile.ImportVssSnapshotOnlyWhenNeeded);
            }

            if (String.IsNullOrEmpty(configFile.Buffers))
            {
                DpCommon.RemoveOption(filename, "BUFFers");
            }
            else
            {
                DpCommon.SetOption(filename, "BUFFers", configFile.Buffers);
            }

            if (String.IsNullOrEmpty(configFile.BufferSize))
            {
                DpCommon.RemoveOption(filename, "BUFFERSIze");
            }
            else
            {
                DpCommon.SetOption(filename, "BUFFERSIze", configFile.BufferSize);
            }

            if (String.IsNullOrEmpty(configFile.ApplyAllLogs))
            {
                DpCommon.RemoveOption(filename, "APPLYALLlogs");
            }
            else
            {
                DpCommon.SetOption(filename, "APPLYALLlogs", configFile.ApplyAllLogs);
            }

            if (String.IsNullOrEmpty(configFile.ApplyRestoredLogs))
            {
                DpCommon.RemoveOption(filename, "APPLYRESToredlogs");
            }
            else
            {
                DpCommon.SetOption(filename, "APPLYRESToredlogs", configFile.ApplyRestoredLogs);
            }

            if (String.IsNullOrEmpty(configFile.MailboxBadItemLimit))
            {
                DpCommon.RemoveOption(filename, "MAILBOXBADItemlimit");
            }
            else
            {
                DpCommon.SetOption(filename, "MAILBOXBADItemlimit", configFile.MailboxBadItemLimit);
            }

            if (String.IsNullOrEmpty(configFile.DagNode))
            {
                DpCommon.RemoveOption(filename, "DAGNODe");
            }
            else
            {
                DpCommon.SetOption(filename, "DAGNODe", configFile.DagNode);
            }

            if (String.IsNullOrEmpty(configFile.Language))
            {
                DpCommon.RemoveOption(filename, "LANGuage");
            }
            else
            {
                DpCommon.SetOption(filename, "LANGuage", configFile.Language);
            }

            if (String.IsNullOrEmpty(configFile.DateFormat))
            {
                DpCommon.RemoveOption(filename, "DATEformat");
            }
            else
            {
                DpCommon.SetOption(filename, "DATEformat", configFile.DateFormat);
            }

            if (String.IsNullOrEmpty(configFile.TimeFormat))
            {
                DpCommon.RemoveOption(filename, "TIMEformat");
            }
            else
            {
                DpCommon.SetOption(filename, "TIMEformat", configFile.TimeFormat);
            }

            if (String.IsNullOrEmpty(configFile.NumberFormat))
            {
                DpCommon.RemoveOption(filename, "NUMBERformat");
            }
            else
            {
                DpCommon.SetOption(filename, "NUMBERformat", configFile.NumberFormat);
            }

            if (String.IsNullOrEmpty(configFile.LogFile))
            {
                DpCommon.RemoveOption(filename, "LOGFile");
            }
            else
            {
                DpCommon.SetOption(filename, "LOGFile", configFile.LogFile);
            }


            if (String.IsNullOrEmpty(configFile.LogPrune))
            {
                DpCommon.RemoveOption(filename, "LOGPrune");
            }
            else
            {
                DpCommon.SetOption(filename, "LOGPrune", configFile.LogPrune);
            }

            if (String.IsNullOrEmpty(configFile.VEBACKUPNode))
            {
                // This keyword comes from ExchangeSettingConstants.VEBACKUPNODENAME instead of a
                // literal, so it matches the key that Load reads.
                DpCommon.RemoveOption(filename, ExchangeSettingConstants.VEBACKUPNODENAME);
            }
            else
            {
                DpCommon.SetOption(filename, ExchangeSettingConstants.VEBACKUPNODENAME, configFile.VEBACKUPNode);
            }

            if (String.IsNullOrEmpty(configFile.TempMailboxAlias))
            {
                DpCommon.RemoveOption(filename, "TEMPMAILBOXAlias");
            }
            else
            {
                DpCommon.SetOption(filename, "TEMPMAILBOXAlias", configFile.TempMailboxAlias);
            }

            // Save BAOptions
            BaOptions baOptions = new BaOptions()
            {
                VMCHost = configFile.VMCHost,
                VMCUser = configFile.VMCUser,
                VMCPassword = configFile.VMCPassword
            };
            // The VMC values go to Files.VssRequestorOptFile, not to filename; the bool result is
            // ignored, so a failure there shows only in the trace.
            saveBAOptions(Files.VssRequestorOptFile, baOptions);

        }

        /// <summary>
        /// Writes the VMC host and user to path and registers the password through dsmc.exe; when
        /// the VM_TEST_FOR_415 switch is off, nothing is written and true is returned.
        /// </summary>
        public static bool saveBAOptions(string path, BaOptions baOptions)
        {
            // Starts true and is cleared only for an empty path or an exception thrown while
            // running dsmc.
            bool bSucess = true;
            string testForSimulation = Environment.GetEnvironmentVariable("VM_TEST_FOR_415");
            // The comparison ignores case, so yes or Yes also turn the switch on; an unset
            // variable gives null, which compares unequal and skips all work.
            if (string.Compare(testForSimulation, "YES", true) == 0)
            {
                if (String.IsNullOrEmpty(path) == false)
                {
                    // As in Save, an empty host or user removes its keyword from the file.
                    if (String.IsNullOrEmpty(baOptions.VMCHost))
                    {
                        DpCommon.RemoveOption(path, "VMCHost");
                    }
                    else
                    {
                        DpCommon.SetOption(path, "VMCHost", baOptions.VMCHost);
                    }
                    if (String.IsNullOrEmpty(baOptions.VMCUser))
                    {
                        DpCommon.RemoveOption(path, "VMCUser");
                    }
                    else
                    {
                        DpCommon.SetOption(path, "VMCUser", baOptions.VMCUser);
                    }
                    // The password is never written to the options file; it reaches only dsmc, and
                    // only when host and user are also present, since all three go on the command
                    // line.
                    if (String.IsNullOrEmpty(baOptions.VMCPassword) == false)
                    {
                        if ((String.IsNullOrEmpty(baOptions.VMCHost) == false) && (String.IsNullOrEmpty(baOptions.VMCUser) == false))
                        {
                            try
                            {
                                Process process = new Process();
                                // dsmc.exe is started from Folders.BAClientFolder, which is also
                                // used as its working directory.
                                process.StartInfo.FileName = Files.PathCombine(Folders.BAClientFolder, "dsmc.exe");
                                // Each value is wrapped by QuoteArgument so that spaces or quotes
                                // keep it as one argument, e.g. the user my user is passed as "my
                                // user".
                                process.StartInfo.Arguments = String.Format("set password -type=vm {0} {1} {2}", QuoteArgument(baOptions.VMCHost), QuoteArgument(baOptions.VMCUser), QuoteArgument(baOptions.VMCPassword));
                                // UseShellExecute must be false for standard output to be
                                // redirected; CreateNoWindow and the Hidden style keep a console
                                // window from appearing.
                                process.StartInfo.UseShellExecute = false;
                                process.StartInfo.CreateNoWindow = true;
                                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                // The output is captured only so it can be added to the trace when
                                // dsmc exits with an error.
                                process.StartInfo.RedirectStandardOutput = true;
                                process.StartInfo.WorkingDirectory = Folders.BAClientFolder;
                                process.Start();
                                // All output is read before WaitForExit; waiting first could block
                                // forever if the child process fills the redirected output pipe
                                // while nothing reads it.
                                string msg = process.StandardOutput.ReadToEnd();
                                process.WaitForExit();
                                // A non-zero exit code is traced together with the captured output
                                // but leaves bSucess true.
                                if (process.ExitCode != 0)
                                {
                                    Tm.TraceError(Tm.TraceFm, process.ExitCode, "Error when call dsmc set password:{0}", msg);
                                }
                            }
                            catch (Exception e)
                            {
                                // The password is masked before tracing; Replace can run here
                                // because the password was checked non-empty above, and
                                // string.Replace throws on an empty search value.
                                string err = e.Message.Replace(baOptions.VMCPassword, "******");
                                Tm.TraceError(Tm.TraceFm, -1, "Exception when call dsmc set password: {0}", err);
                                bSucess = false;
                            }
                        }
                    }
                }
                else
                {
                    // Reached only when the switch is on but no path is configured.
                    Tm.TraceError(Tm.TraceFm, -1, "VssRequestorOptFile does not exist");
                    bSucess = false;
                }
            }
            return bSucess;
        }

        // Quote a value so that it is passed to the command line client as a single argument.
        private static string QuoteArgument(string value)
        {
            // Each run of backslashes before a double quote is doubled and the quote is escaped,
            // e.g. pa"ss becomes pa\"ss, which the usual Windows argument parsing reads back as
            // pa"ss.
            value = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they cannot escape the closing quote added next,
            // e.g. C:\dir\ becomes "C:\dir\\" after wrapping and parses back to C:\dir\.
            value = Regex.Replace(value, @"(\\+)$", @"$1$1");
            return "\"" + value + "\"";
        }

        /// <summary>
        /// Valid backupdestination should be Local,TSM,Both
        /// </summary>
        /// <param name="backupDestination"></param>
        /// <returns></returns>
        private string GetValidBackupDestination(string backupDestination, OemLayer oem)
        {
            // The comparison ignores case and keeps the caller's spelling, so both is returned as
            // both; any other value, including an empty string, is replaced, e.g. Cloud becomes
            // Local in standalone mode and TSM otherwise.
            if (backupDestination.Equals("Local", StringComparison.CurrentCultureIgnoreCase) == false &&
                 backupDestination.Equals("Both", StringComparison.CurrentCultureIgnoreCase) == false &&
                 backupDestination.Equals("TSM", StringComparison.CurrentCultureIgnoreCase) == false)
            {
                //In stand alone mode default value should be Local else should be TSM
                if (oem.InStandaloneMode)
                {
                    backupDestination = "Local";
                }
                else
                {
                    backupDestination = "TSM";
                }
            }

            return backupDestination;
        }

        private string GetLogFile()
        {
            // A bare file name with no folder.
            return "tdpexc.log";
        }

        private string GetLogPrune()
        {
            // The default prune setting, kept as the string "60" like every other option value.
            return "60";
        }

        private string GetLanguage()
        {
            // The three-letter Windows name of the current UI language, the same kind of code the
            // three format helpers below receive.
            string language = Valmebex.Common.I18N.GetThreeLetterWindowsLanguageNameForUI();

            return language;
        }

        private string GetNumberFormat(string language)
        {
            // The number, time and date defaults are looked up per language in DpCommon, so they
            // follow whatever language Load has settled on.
            return DpCommon.GetDefaultNumberFormat(language);
        }

        private string GetMmcTimeFormat(string language)
        {
            return DpCommon.GetDefaultTimeFormat(language);
        }

        private string GetMmcDateFormat(string language)
        {
            return DpCommon.GetDefaultDateFormat(language);
        }
    }
}
