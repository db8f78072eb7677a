/*
 * Gathers diagnostic material into the problem determination folder
 * (Folders.FmSnapinProblemDeterminationFolder) and stores it as .gz files. GenerateFiles is the
 * main path: it can clear the folder, compresses each trace, log and setup file through
 * HandleFileItem, and adds a system report built by GetSystemInformation through
 * LogSystemInformation. It then deletes the uncompressed copies and empty files and returns the
 * list of .gz paths. The event log and SQL Server log savers each write a text file, compress it
 * and delete the text, but do not add to that list. Because GenerateFiles can empty the whole
 * folder first, those savers must run after it or their output is lost.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using Valmebex.Common;
using Valmebex.Compression;
using fm.PowerShellSupport;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Wmi;
using Dp.Client;

namespace Valmebex.Ux.Diagnostics
{
    /// <summary>
    /// Holds no instance state: every method is static, and the only thing they share is the target
    /// folder.
    /// </summary>
    public class ProblemDetermination
    {
        //---------------------------------------------------------------------
        // Create problem determination files

        /// <summary>
        /// This is our work horse in creating our problem determination files.
        /// Optionally cleans the FM snapin problem determination folder first,
        /// then compresses the FM traces, logs and setup files into that folder
        /// and appends the gzip names into a list of file names.
        /// A system information file is added as well.  Uncompressed text files
        /// and files of length 0 are removed from the folder at the end.
        /// </summary>
        /// <returns>The list of compressed files</returns>
        public static List<string> GenerateFiles(bool removeOldFiles = true)
        {
            // Collects the destination .gz paths. It is returned even when an exception stops the
            // run partway, so a caller can get a partial list.
            List<string> filenames = new List<string>();
            try
            {
                // Clean up any temp files the FM snapin problem determination folder
                if (removeOldFiles)
                {
                    // The "*.*" pattern also deletes .gz files left by earlier runs and by the
                    // event log and SQL savers. With removeOldFiles false those files stay, but
                    // they are never added to the returned list.
                    string[] files = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.*");
                    RemoveFiles(files);
                }

                // Get file information for the FM traces and logs and setup files
                //
                DpTracesAndLogsCommon m = new DpTracesAndLogsCommon();
                // Diagnostics items are processed before configuration items, which sets their
                // order in the returned list.
                IEnumerable<DpFileItem> diagFiles = m.GetTraceAndLogFiles("diagnostics");
                IEnumerable<DpFileItem> setupFiles = m.GetTraceAndLogFiles("configuration");

                // Compress these FM trace, logs and setup files see HandleFileItem function which gets called back
                //
                string SrcFilename = null;
                // These are passed by ref, so after each call they hold the names HandleFileItem
                // built for the last item processed.
                string DstFilename = null;
                string tmpFilename = null;
                foreach (DpFileItem item in diagFiles)
                {
                    // Two items that map to the same destination name write the same .gz file, and
                    // that path is added to the list twice.
                    HandleFileItem(filenames, ref SrcFilename, ref DstFilename, ref tmpFilename, item);
                }
                foreach (DpFileItem item in setupFiles)
                {
                    HandleFileItem(filenames, ref SrcFilename, ref DstFilename, ref tmpFilename, item);
                }

                // Generate text version of system information as well as compressed version add to our running list of files
                //
                LogSystemInformation(filenames);

                // Remove the uncompressed files, only the compressed versions are kept
                //
                {
                    // Only the .gz outputs survive these passes, since each compressed name ends
                    // in ".gz". Any other file in the folder with one of these five extensions is
                    // deleted as well.
                    string[] files = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.log");
                    RemoveFiles(files);
                    string[] files1 = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.trc");
                    RemoveFiles(files1);
                    string[] files2 = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.xml");
                    RemoveFiles(files2);
                    string[] files3 = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.txt");
                    RemoveFiles(files3);
                    string[] files4 = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.jpg");
                    RemoveFiles(files4);
                }

                // Remove anything that is length 0, must do at the end of this process
                {
                    List<string> removeList = new List<string>();
                    // This scan has to come after every write above so that it sees each output.
                    // Empty files that are not in the list are deleted too.
                    string[] files = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.*");
                    foreach (string f in files)
                    {
                        FileInfo fi = new FileInfo(f);
                        if (fi.Length == 0)
                        {
                            removeList.Add(f);
                            // Remove compares the path strings exactly, so an entry is dropped
                            // only when its text matches the path GetFiles returns for that file.
                            filenames.Remove(f);
                        }
                    }

                    if (removeList.Count > 0)
                    {
                        RemoveFiles(removeList.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception skips all remaining steps. For example, a compression failure on
                // the first setup file means no system report and no cleanup.
                Tm.TraceException(Tm.TraceFm, e);
            }

            return filenames;
        }

        /// <summary>
        /// Does nothing for a null array. Each delete has its own try block, so one locked file is
        /// traced and the rest are still deleted.
        /// </summary>
        public static void RemoveFiles(string[] files)
        {
            if (files != null)
            {
                foreach (string f in files)
                {
                    try
                    {
                        System.IO.File.Delete(f);
                    }
                    catch (Exception e)
                    {
                        Tm.TraceException(Tm.TraceFm, e);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the destination name from the item's component and file name. For example,
        /// Component "db" and Name "a.trc" give "db_a.trc.gz". For the "ps" component, Path
        /// "C:\x\logs" and Name "a.trc" give "ps_logs_a.trc.gz". The ref parameters carry the built
        /// names back to the caller.
        /// </summary>
        private static void HandleFileItem(List<string> filenames, ref string SrcFilename, ref string DstFilename, ref string tmpFilename, DpFileItem item)
        {
            // CompareTo is a culture-sensitive comparison that respects case, so only a component
            // that compares equal to lowercase "ps" takes this branch.
            if (item.Component.CompareTo("ps") == 0)
            {
                //
                // For 'ps' items the name of the folder holding the file is added
                // to the target filename.
                //
                try
                {
                    DirectoryInfo info = new DirectoryInfo(item.Path);
                    tmpFilename = item.Component + "_" + info.Name  + "_" + item.Name + ".gz";
                }
                catch (Exception e)
                {
                    Tm.TraceException(Tm.TraceFm, e);
                }
            }
            else
            {
                tmpFilename = item.Component + "_" + item.Name + ".gz";
            }

            // Exceptions from compression are not caught in this method, so they end the whole
            // GenerateFiles run. When compression returns normally, the destination path is added
            // whether or not the file has any content. Empty results are pruned later by
            // GenerateFiles.
            SrcFilename = Files.PathCombine(item.Path, item.Name);
            DstFilename = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, tmpFilename);
            GZip.CompressAndCopyFile(SrcFilename, DstFilename);
            filenames.Add(DstFilename);
        }

        //---------------------------------------------------------------------
        // Save SystemInformation

        public static string LogSystemInformation(List<string> filenames)
        {
            // Returns the path of the uncompressed .txt on success and null on failure. The
            // filenames argument may be null, in which case the .gz is written but not recorded.
            string SystemInformationFilename = null;

            try
            {
                string sysInfo = GetSystemInformation();
                string sFilename = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, "systeminformation.txt");
                string sFilenameGz = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, "systeminformation.txt.gz");

                // Uses Encoding.Default, while the event log text below is written as ASCII.
                File.WriteAllText(sFilename, sysInfo, Encoding.Default);
                GZip.CompressAndCopyFile(sFilename, sFilenameGz);
                if (filenames != null)
                {
                    filenames.Add(sFilenameGz);
                }
                SystemInformationFilename = sFilename;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return SystemInformationFilename;
        }
        
        //---------------------------------------------------------------------
        // Get all kind of system information
        //

        /// <summary>
        /// This is our current set of system state information.
        /// It consists of some very basic machine information such as name,
        /// current user, cluster, operating system, cpu type and count,
        /// memory installed and free.
        /// It also provides the data for each data protection application installed
        /// and what version is on the machine.
        /// </summary>
        /// <returns></returns>
        public static string GetSystemInformation()
        {
            // Returns whatever text was appended before an exception, so a failure partway through
            // gives a truncated report instead of an error.
            StringBuilder sb = new StringBuilder();
            try
            {
                // Setup our data protection readers
                SqlServerManager sm = new SqlServerManager();
                DpSqlServerManager dm = new DpSqlServerManager();
                ExchangeManager em = new ExchangeManager();
                DpExchangeManager dem = new DpExchangeManager();

                // Conversion calls
                Conversions cv = new Conversions();

                // Setup our Wmi Reader
                FmWmi wmi = new FmWmi();

                // Get our dynamic value first
                string PhysicalmemStr = null;
                string OSName = null;
                string OSArch = null;
                string OSversion = null;
                string osFreememStr = null;
                string osProductType = null;
                // Filled by the WMI reader. A value it leaves null concatenates as empty text
                // below.
                wmi.GetOsInfo(out OSName, out osFreememStr, out osProductType, out OSArch, out OSversion);
                // Both WMI calls run before anything is appended. If either throws, the method
                // returns an empty string.
                wmi.GetTotalPhysicalMemory(out PhysicalmemStr);

                // Get basic computer information
                string envMachineName = System.Environment.MachineName;

                // OS
                string envOSservicepack = System.Environment.OSVersion.ServicePack.Length == 0 ? FmString.None : System.Environment.OSVersion.ServicePack;

                // Processor
                string envSystemType = System.Environment.ExpandEnvironmentVariables("%PROCESSOR_ARCHITECTURE%");
                string envCoreCount = System.Environment.ProcessorCount.ToString();

                // Format the memory values
                // Convert from Kb to Mb
                PhysicalmemStr = cv.GetMbStringFromString(PhysicalmemStr);
                string freeMem = cv.GetMbStringFromKbString(osFreememStr);

                // Get current user as DOMAIN\User
                string envCurrentUser = string.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);

                // Get the cluster info
                string clustername = wmi.GetClusterName();
                // Trimming and lower-casing turn any casing or padding of "none" into the
                // localized FmString.None. A null cluster name makes Trim throw, and the report
                // comes back empty because nothing has been appended yet.
                if(clustername.Trim().ToLower().Equals("none"))
                {
                    clustername = FmString.None;
                }

                // Major version 6 and above is Vista or later. Only then is the OS Architecture
                // line written. On older systems the blank line after the OS section is also
                // skipped, so "Processor" follows "Service Pack" directly.
                bool isVistaOrNewerOs = (System.Environment.OSVersion.Version.Major >= 6);

                //
                // Start to build our output string summary.
                //

                sb.AppendLine();

                // Data protection summary table information
                sb.Append(FmString.Application.PadRight(20));
                // Columns are padded to 20, 15, 20 and 15 characters, and the DP version runs to
                // the end of the line.
                sb.Append(FmString.Status.PadRight(15));
                sb.Append(FmString.Version.PadRight(20));
                sb.Append("DP Status".PadRight(15));
                sb.AppendLine(FmString.DpVersion);
                sb.AppendLine("----------------------------------------------------------------------------------------");

                // SQLserver
                string sTmp1 = ((SqlServerManagerBase)sm).IsInstalled ? FmString.InstalledTrue : FmString.InstalledFalse;
                string sTmp2 = ((SqlServerManagerBase)sm).Version;
                string dTmp1 = ((DpSqlServerManagerBase)dm).IsInstalled ? FmString.InstalledTrue : FmString.InstalledFalse;
                string dTmp2 = ((DpSqlServerManagerBase)dm).Version;
                sb.Append(FmString.SQLServer.PadRight(20));
                sb.Append(sTmp1.PadRight(15));
                sb.Append(sTmp2.PadRight(20));
                sb.Append(dTmp1.PadRight(15));
                sb.Append(dTmp2);
                sb.AppendLine();

                // Exchange
                string sTmp3 = ((ExchangeManagerBase)em).IsInstalled ? FmString.InstalledTrue : FmString.InstalledFalse;
                string sTmp4 = ((ExchangeManagerBase)em).Version;
                string dTmp3 = ((DpExchangeManagerBase)dem).IsInstalled ? FmString.InstalledTrue : FmString.InstalledFalse;
                string dTmp4 = ((DpExchangeManagerBase)dem).Version;
                sb.Append(FmString.ExchangeServer.PadRight(20));
                sb.Append(sTmp3.PadRight(15));
                sb.Append(sTmp4.PadRight(18));
                sb.Append(dTmp3.PadRight(15));
                sb.Append(dTmp4);
                sb.AppendLine();
                sb.AppendLine();

                // Computer Information
                sb.AppendLine("Computer Information");
                sb.Append("  Computer Name:");
                sb.AppendLine("  " + envMachineName);
                sb.Append("  Current User:");
                sb.AppendLine("  " + envCurrentUser);
                sb.Append("  Cluster:");
                sb.AppendLine("  " + clustername);
                sb.AppendLine();

                // OS
                sb.AppendLine("Operating System");
                sb.Append("  OS Name:");
                sb.AppendLine("  " + OSName);
                sb.Append("  OS Version:");
                sb.AppendLine("  " + OSversion);
                sb.Append("  Service Pack:");
                sb.AppendLine("  " + envOSservicepack);
                if(isVistaOrNewerOs)
                {
                    sb.Append("  OS Architecture:");
                    sb.AppendLine("  " + OSArch);
                    sb.AppendLine();
                }
				//
                // Processor
                sb.AppendLine("Processor");
                sb.Append("  System Type:");
                sb.AppendLine("  " + envSystemType);
                sb.Append("  Processor Count:");
                sb.AppendLine("  " + envCoreCount);
                sb.AppendLine();

                //
                // Memory
                sb.AppendLine("Physical Memory");
                sb.Append("  Total Memory:");
                sb.AppendLine("  " + PhysicalmemStr);
                sb.Append("  Available Memory:");
                sb.AppendLine("  " + freeMem);

            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return sb.ToString();
        }


        //----------------------------------------------------------------------------
        #region Eventlog

        /// <summary>
        /// This grabs system exchange and vss related information from the computer's eventlog,
        /// the last 500 entries anyway.
        /// </summary>
        public static void SaveEventlogExc()
        {
            StringBuilder sb = new StringBuilder();
            // Builds a PowerShell pipeline. The 500 newest application entries are taken before
            // the where filter runs, so the result holds only the matches among those 500,
            // possibly none.
            sb.Append("get-eventlog -newest 500 -logname application | ");
            sb.Append("where {");
            // PowerShell -like is a case-insensitive wildcard match, so any source containing
            // "exchange" in any casing is included. The other sources must match exactly, although
            // -eq is also case-insensitive.
            sb.Append("($_.Source -like '*Exchange*') -or ");
            sb.Append("($_.Source -eq 'ESE') -or ");
            sb.Append("($_.Source -eq 'VSS') -or ");
            sb.Append("($_.Source -eq 'AdsmClientService') -or ");
            sb.Append("($_.Source -eq 'TsmVssWriter') -or ");
            sb.Append("($_.Source -eq 'TsmVssPlugin')");
            sb.Append("} | ");
            sb.Append("select TimeGenerated,EntryType,EventId,Message,Source,UserName | ");
            sb.Append("format-list");
            sb.AppendLine();
            // Only EventlogInfoExc.txt.gz remains after SaveEventlog, and the path is not returned
            // to the caller.
            string filename = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, "EventlogInfoExc.txt");
            SaveEventlog(sb.ToString(), filename);
        }

        /// <summary>
        /// Same pipeline as the Exchange version, but filtered to SQL Server, VDI and VSS-related
        /// sources, and saved as EventlogInfoSql.txt.gz.
        /// </summary>
        public static void SaveEventlogSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("get-eventlog -newest 500 -logname application | ");
            sb.Append("where {");
            sb.Append("($_.Source -eq 'SQLVDI') -or ");
            sb.Append("($_.Source -eq 'MSSQLSERVER') -or ");
            sb.Append("($_.Source -eq 'VSS') -or ");
            sb.Append("($_.Source -eq 'AdsmClientService') -or ");
            sb.Append("($_.Source -eq 'TsmVssWriter') -or ");
            sb.Append("($_.Source -eq 'TsmVssPlugin')");
            sb.Append("} | ");
            sb.Append("select TimeGenerated,EntryType,EventId,Message,Source,UserName | ");
            sb.Append("format-list");
            sb.AppendLine();
            string filename = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, "EventlogInfoSql.txt");
            SaveEventlog(sb.ToString(), filename);
        }

        /// <summary>
        /// Same pipeline restricted to the VSS and client service sources, and saved as
        /// EventlogInfoFs.txt.gz.
        /// </summary>
        public static void SaveEventlogFs()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("get-eventlog -newest 500 -logname application | ");
            sb.Append("where {");
            sb.Append("($_.Source -eq 'TsmVssWriter') -or ");
            sb.Append("($_.Source -eq 'VSS') -or ");
            sb.Append("($_.Source -eq 'AdsmClientService') -or ");
            sb.Append("($_.Source -eq 'TsmVssPlugin')");
            sb.Append("} | ");
            sb.Append("select TimeGenerated,EntryType,EventId,Message,Source,UserName | ");
            sb.Append("format-list");
            sb.AppendLine();
            string filename = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, "EventlogInfoFs.txt");
            SaveEventlog(sb.ToString(), filename);
        }

        /// <summary>
        /// Runs the script and writes the text only when the output and the path are both
        /// non-empty. An empty result, such as no matching entries, leaves no file at all.
        /// </summary>
        private static void SaveEventlog(string scriptBlock, string path)
        {
            try
            {
                string s = GetEventLogEntries(scriptBlock);
                if (!string.IsNullOrEmpty(s) && !string.IsNullOrEmpty(path))
                {
                    // The ASCII encoding replaces characters outside 7-bit ASCII in event messages
                    // with '?'.
                    File.WriteAllText(path, s, System.Text.Encoding.ASCII);

                    // Compress file and remove the original text file
                    string zippedFilename = path + ".gz";
                    GZip.CompressAndCopyFile(path, zippedFilename);
                    // Deleting the text copy leaves only the .gz. If compression throws, the text
                    // file stays and the exception is traced.
                    File.Delete(path);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Returns null when the script fails, which SaveEventlog treats the same as empty output.
        /// </summary>
        private static string GetEventLogEntries(string scriptBlock)
        {
            string results = null;
            try
            {
                PoSh posh = new PoSh();
                results = posh.RunScriptBlockString(scriptBlock);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return results;
        }

        #endregion
        //-------------------------------------------------------------------------------
        #region SQL server log file

        public static void SaveSqlLogFile(string instanceName)
        {
            try
            {
                string errMsg = null;
                SqlServerManager smgr = new SqlServerManager();
                string spath = smgr.GetInstanceLogName(instanceName);
                // Covers two separate cases: the manager gives no log path for the instance, or
                // the path names a file that does not exist.
                if (string.IsNullOrEmpty(spath))
                {
                    errMsg = FmString.TheSqlServerLogFilePathIsNotAvailable;
                }
                else if (!File.Exists(spath))
                {
                    errMsg = string.Format(FmString.UnableToOpen, spath);
                }

                if (!string.IsNullOrEmpty(errMsg))
                {
                    // A missing log is only traced as information and produces no file.
                    Tm.TraceInformation(Tm.TraceFm, errMsg);
                }
                else
                {
                    string dpath = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, "SqlServerLogFile.txt");
                    // File.Copy without overwrite throws if SqlServerLogFile.txt is already in the
                    // folder, for example from an earlier call whose compression failed. That
                    // exception is caught below and nothing is saved.
                    File.Copy(spath, dpath);
                    if (File.Exists(dpath))
                    {
                        string zippedFilename = dpath + ".gz";
                        // Leaves only SqlServerLogFile.txt.gz. GenerateFiles does not add this
                        // file to its list, and it deletes the file when run later with
                        // removeOldFiles true.
                        GZip.CompressAndCopyFile(dpath, zippedFilename);
                        File.Delete(dpath);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }
        #endregion
    }
}
