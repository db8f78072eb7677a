/*
 * Gathers diagnostic files, system details, event log extracts, database details and custom script
 * output into one problem determination folder, either on this machine or on a remote computer
 * through PowerShell. Each public async method checks Computer: when it is null or local, it calls
 * the synchronous local method; otherwise a private helper builds a script block, usually
 * Get-FcmMmcPrivateInfo with a hashtable of parameters, and runs it through the shared _ps runner.
 * The ErrorRecords returned by remote runs are kept in the Errors property, which some helpers
 * replace, some clear and refill, and some only append to, so ReInitialize (or an earlier
 * replacing call) has to give Errors a list before the appending calls run. Local generation
 * writes compressed .gz copies into the folder, then deletes the uncompressed working files and
 * any empty files. Nearly every method catches and traces exceptions instead of throwing them, so
 * a failure shows up only as a null, empty or partial result.
 */
using static Dp.Client.DpCommon;
using Valmebex.Common;
using Valmebex.Compression;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.ProcessUtils;
using Valmebex.Smo;
using Valmebex.Wmi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Tsm.Server;
using System.Management.Automation.Runspaces;
using fm.PowerShellSupport;
using Valmebex.Resources.Messages;

namespace Dp.Client
{
    public class DpProblemDetermination
    {
        /// <summary>
        /// Shared PowerShell runner for every remote helper and for SetTracing; ReInitialize
        /// replaces it, while the static methods and RunPowerShellScript each create their own PoSh
        /// instead.
        /// </summary>
        private PoSh _ps = new PoSh();

        #region Constructors/Destructor
        public DpProblemDetermination()
        {
        }

        /// <summary>
        /// Only WorkloadType is set, so Computer stays null and every routed operation runs
        /// locally.
        /// </summary>
        public DpProblemDetermination(WorkloadType workloadType)
        {
            WorkloadType = workloadType;
        }

        /// <summary>
        /// With a non-local Computer, the async methods send their work to Computer.Name using
        /// Computer.Credential.
        /// </summary>
        public DpProblemDetermination(WorkloadType workloadType, IComputer computer)
        {
            Computer = computer;
            WorkloadType = workloadType;
        }

        #endregion

        #region Properties
        /// <summary>
        /// No constructor sets this, so it stays null until a remote helper, a share or retrieve
        /// helper, or ReInitialize assigns it; methods that only call AddRange on it throw inside
        /// their own try blocks while it is null.
        /// </summary>
        public List<ErrorRecord> Errors { get; set; }

        public IComputer Computer { get; set; }

        /// <summary>
        /// Assigned only by GenerateFilesAsync on the remote path and only when the helper returned
        /// a list, so a failed remote call keeps the previous value.
        /// </summary>
        public List<DiagnosticFileInfo> DiagnosticFileInfoList { get; set; }

        public List<string> DiagnosticFileList { get; set; }

        public string NodeType { get; set; }

        public WorkloadType WorkloadType { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Any exception from either path is traced and the empty list created first is returned;
        /// the remote helper can still give back null when its own call throws or returns nothing.
        /// </summary>
        public async Task<List<DiagnosticFileInfo>> GetFilesAsync(bool removeOldFiles = true)
        {
            List<DiagnosticFileInfo> files = new List<DiagnosticFileInfo>();
            try
            {
                // Computer left null counts as local, the same test each routed method uses.
                if (Computer == null || Computer.IsLocalComputer)
                {
                    files = GetFiles();
                }
                else
                {
                    files = await GetFilesAsyncHelper(Computer.Credential, Computer.Name);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            return files;
        }


        /// <summary>
        /// Runs one script block against the single named computer; Item1 of the result holds the
        /// output objects, unwrapped here to DiagnosticFileInfo, and Item2 holds the error records,
        /// which replace Errors outright.
        /// </summary>
        private async Task<List<DiagnosticFileInfo>> GetFilesAsyncHelper(PSCredential credential = null, string computerName = null)
        {
            List<DiagnosticFileInfo> diagnosticFileInfoList = null;
            try
            {
                List<string> computers = new List<string>();
                computers.Add(computerName);
                // This request passes no -Parameters argument, unlike the generate, remove and
                // folder requests further down.
                string scriptBlock = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiDiagnosticsGetFiles");
                Tuple<List<PSObject>, List<ErrorRecord>> results = await _ps.GetPowerShellResultsAsync(false, false, false, true, scriptBlock, computers, credential);
                if (results != null)
                {
                    Errors = results.Item2;
                    diagnosticFileInfoList = _ps.GetBaseObjectList<DiagnosticFileInfo>(results.Item1);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            return diagnosticFileInfoList;
        }

        /// <summary>
        /// Lists every file in the local folder and reports its size in kilobytes as a double, for
        /// example 2048 bytes gives 2.0 and 1500 bytes gives 1.46484375; a missing folder throws,
        /// which GetFilesAsync catches.
        /// </summary>
        public List<DiagnosticFileInfo> GetFiles()
        {
            List<DiagnosticFileInfo> files = new List<DiagnosticFileInfo>();
            DirectoryInfo dirInfo = new DirectoryInfo(Folders.FmSnapinProblemDeterminationFolder);
            FileInfo[] fileList = dirInfo.GetFiles("*.*");
            foreach (FileInfo file in fileList)
            {
                files.Add(new DiagnosticFileInfo { Name = file.Name, FullName = file.FullName, Length = file.Length/1024d, LastWriteTime = file.LastWriteTime });
            }
            return files;
        }

        /// <summary>
        /// The local branch discards the file name list that GenerateFiles returns; only the remote
        /// branch stores its result, in DiagnosticFileInfoList.
        /// </summary>
        public async Task GenerateFilesAsync(bool removeOldFiles = true)
        {
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    GenerateFiles(removeOldFiles);
                }
                else
                {
                    List<DiagnosticFileInfo> files = await GenerateFilesAsyncHelper(removeOldFiles, Computer.Credential, Computer.Name);
                    if (files != null)
                    {
                        DiagnosticFileInfoList = files;
                    }
                }
            }
            catch(Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }

        private async Task<List<DiagnosticFileInfo>> GenerateFilesAsyncHelper(bool removeOldFiles = true, PSCredential credential = null, string computerName = null)
        {
            List<DiagnosticFileInfo> diagnosticFileInfoList = null;
            try
            {
                List<string> computers = new List<string>();
                computers.Add(computerName);
                // With WorkloadType SQL and removeOldFiles true this yields
                // @{'PiParamWorkload'='SQL';'PiParamRemoveOldFiles'='True'}, since bool.ToString
                // gives True; the doubled braces in the format string produce the literal
                // hashtable braces.
                string parameters = string.Format("@{{'{0}'='{1}';'{2}'='{3}'}}", "PiParamWorkload", WorkloadType.ToString(), "PiParamRemoveOldFiles", removeOldFiles.ToString());
                string scriptBlock = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiDiagnosticsGenerateFiles", parameters);
                Tuple<List<PSObject>, List<ErrorRecord>> results = await _ps.GetPowerShellResultsAsync(false, false, false, true, scriptBlock, computers, credential);
                if (results != null)
                {
                    Errors = results.Item2;
                    diagnosticFileInfoList = _ps.GetBaseObjectList<DiagnosticFileInfo>(results.Item1);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            return diagnosticFileInfoList;
        }

        /// <summary>
        /// The order of steps matters: old files are removed first so the folder holds only this
        /// run's output, the diagnostic and configuration items are compressed in, system
        /// information is added, and then uncompressed working files and empty files are deleted.
        /// Returns the .gz paths written by this run; an exception part way through returns the
        /// names collected so far.
        /// </summary>
        public List<string> GenerateFiles(bool removeOldFiles = true)
        {
            List<string> filenames = new List<string>();
            try
            {
                string[] files;
                if (removeOldFiles)
                {
                    // With removeOldFiles false, files from earlier runs stay in the folder, but
                    // the returned list still names only the files written by this run.
                    files = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.*");
                    DpProblemDetermination.RemoveFiles(files);
                }

                // The two sets are taken from DpTracesAndLogsCommon by the strings shown, and each
                // is refreshed before its DpFileItems is read.
                DpTracesAndLogsCommon diagnosticFiles = new DpTracesAndLogsCommon("diagnostics");
                diagnosticFiles.Refresh();
                IEnumerable<DpFileItem> dpDiagnosticFiles = diagnosticFiles.DpFileItems;

                DpTracesAndLogsCommon configurationFiles = new DpTracesAndLogsCommon("configuration");
                configurationFiles.Refresh();
                IEnumerable<DpFileItem> dpConfigurationFiles = configurationFiles.DpFileItems;

                // These three names are passed by ref into HandleFileItem, so each call overwrites
                // them and the values are shared across both loops.
                string srcFilename = null;
                string dstFilename = null;
                string tmpFilename = null;
                foreach (DpFileItem item in dpDiagnosticFiles)
                {
                    DpProblemDetermination.HandleFileItem(filenames, ref srcFilename, ref dstFilename, ref tmpFilename, item);
                }

                foreach (DpFileItem item in dpConfigurationFiles)
                {
                    DpProblemDetermination.HandleFileItem(filenames, ref srcFilename, ref dstFilename, ref tmpFilename, item);
                }

                // Writes systeminformation.txt and its .gz copy, adding only the .gz path to
                // filenames.
                LogSystemInformation(filenames);

                // remove unneeded files
                files = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.log");
                // Each pattern is listed and deleted in turn; RemoveFiles traces and skips a file
                // it cannot delete, so one locked file does not stop the rest, and none of these
                // patterns match the .gz outputs.
                DpProblemDetermination.RemoveFiles(files);
                files = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.trc");
                DpProblemDetermination.RemoveFiles(files);
                files = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.xml");
                DpProblemDetermination.RemoveFiles(files);
                // This also deletes systeminformation.txt written just above, so only its
                // compressed copy remains.
                files = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.txt");
                DpProblemDetermination.RemoveFiles(files);
                files = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.jpg");
                DpProblemDetermination.RemoveFiles(files);

                // remove 0k files
                List<string> filesToRemove = new List<string>();
                // A zero-length file is deleted and also dropped from filenames; List.Remove
                // matches only an identical path string, so a name written differently stays in
                // the returned list.
                files = Directory.GetFiles(Folders.FmSnapinProblemDeterminationFolder, "*.*");
                foreach (string file in files)
                {
                    FileInfo info = new FileInfo(file);
                    if (info.Length == 0)
                    {
                        filesToRemove.Add(file);
                        filenames.Remove(file);
                    }
                }
                if (filesToRemove.Count > 0)
                {
                    files = filesToRemove.ToArray();
                    DpProblemDetermination.RemoveFiles(files);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            return filenames;
        }

        private void InitializeFileList()
        {
            // DiagnosticFileInfoList must be non-null before this runs, since Clear is called on
            // it; the entries are then rebuilt with the same kilobyte conversion as GetFiles.
            DiagnosticFileInfoList.Clear();
            DirectoryInfo dirInfo = new DirectoryInfo(Folders.FmSnapinProblemDeterminationFolder);
            FileInfo[] files = dirInfo.GetFiles("*.*");
            foreach (FileInfo file in files)
            {
                DiagnosticFileInfoList.Add(new DiagnosticFileInfo { Name = file.Name, FullName = file.FullName, Length = file.Length/1024d, LastWriteTime = file.LastWriteTime});
            }
        }

        /// <summary>
        /// A null array does nothing, and each delete has its own try block so one failure does not
        /// end the loop; File.Delete does not throw for a file that is already gone.
        /// </summary>
        public static void RemoveFiles(string[] files)
        {
            if (files != null)
            {
                foreach (string file in files)
                {
                    try
                    {
                        System.IO.File.Delete(file);
                    }
                    catch (Exception exception)
                    {
                        Tm.TraceException(Tm.TraceFm, exception);
                    }
                }
            }
        }
                
        /// <summary>
        /// Same routing as the other async wrappers: local deletes by path, remote sends the list
        /// to the computer.
        /// </summary>
        public async Task RemoveFilesAsync(string[] files)
        {
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    RemoveFiles(files);
                }
                else
                {
                    await RemoveFilesAsyncHelper(files, Computer.Credential, Computer.Name);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }
                
        /// <summary>
        /// All paths go out in one parameter: they are joined with commas and single quotes are
        /// doubled, so C:\pd\a.gz and C:\pd\o'b.gz become 'C:\pd\a.gz,C:\pd\o''b.gz'. A null array
        /// throws in the foreach and is traced. Errors is replaced when results come back, and no
        /// output objects are read.
        /// </summary>
        private async Task RemoveFilesAsyncHelper(string[] files, PSCredential credential, string computerName)
        {
            try
            {
                List<string> filesToRemove = new List<string>();
                foreach (string file in files)
                {
                    filesToRemove.Add(file);
                }
                string joinedFiles = String.Join(",", filesToRemove.ToArray());
    
                List<string> computers = new List<string>();
                computers.Add(computerName);
                string parameters = String.Format("@{{'{0}'='{1}'}}", "PiParamFilesToRemove", EscapeSingleQuoted(joinedFiles));
                string scriptBlock = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiDiagnosticsRemoveFiles", parameters);
                Tuple<List<PSObject>, List<ErrorRecord>> results = await _ps.GetPowerShellResultsAsync(false, false, false, true, scriptBlock, computers, credential);
                if (results != null)
                {
                    Errors = results.Item2;
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }

        private static void HandleFileItem(List<string> filenames, ref string srcFilename, ref string dstFilename, ref string tmpFilename, DpFileItem item)
        {
            // Items of the ps component get the name of their containing folder in the file name,
            // so Component ps, Path C:\x\logs, Name t.log gives ps_logs_t.log.gz, while Component
            // api with Name a.trc gives api_a.trc.gz.
            if (item.Component.CompareTo("ps") == 0)
            {
                try
                {
                    DirectoryInfo subfolder = new DirectoryInfo(item.Path);
                    tmpFilename = item.Component + "_" + subfolder.Name + "_" + item.Name + ".gz";
                }
                catch (Exception exception)
                {
                    Tm.TraceException(Tm.TraceFm, exception);
                }
            }
            else
            {
                tmpFilename = item.Component + "_" + item.Name + ".gz";
            }

            // The source is compressed straight into the problem determination folder, and the
            // destination path is added to filenames without any check of the outcome.
            srcFilename = Files.PathCombine(item.Path, item.Name);
            dstFilename = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, tmpFilename);
            GZip.CompressAndCopyFile(srcFilename, dstFilename);
            filenames.Add(dstFilename);
        }

        /// <summary>
        /// Writes the report as text using Encoding.Default and keeps the plain .txt beside its .gz
        /// copy; it returns the .txt path, not the .gz, or null when anything throws. Passing null
        /// for filenames skips recording the .gz path.
        /// </summary>
        public static string LogSystemInformation(List<string> filenames)
        {
            string fullPath = null;
            try
            {
                string strSystemInformation = GetSystemInformation();
                string path = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, "systeminformation.txt");
                string zippedFullPath = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, "systeminformation.txt.gz");
                File.WriteAllText(path, strSystemInformation, Encoding.Default);
                GZip.CompressAndCopyFile(path, zippedFullPath);
                if (filenames != null)
                {
                    filenames.Add(zippedFullPath);
                }
                fullPath = path;
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            return fullPath;
        }

        /// <summary>
        /// The report is a table of install status and versions for SQL Server and Exchange and for
        /// the matching DP component, followed by computer, operating system, processor and memory
        /// sections. Because a single try wraps it, an exception returns whatever was appended
        /// before it, which is an empty string when one of the WMI calls fails first.
        /// </summary>
        public static string GetSystemInformation()	// returns a multi-line string with the system info
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                SqlServerManager sqlServerManager = new SqlServerManager();
                DpSqlServerManager dpSqlServerManager = new DpSqlServerManager();
                ExchangeManager exchangeManager = new ExchangeManager();
                DpExchangeManager dpExchangeManager = new DpExchangeManager();
                Conversions conversions = new Conversions();
                FmWmi fmWmi = new FmWmi();

                string totalMemSize = null;
                string osName = null;
                string osArchitecture = null;
                string osVersion = null;
                string freePhysicalMemory = null;
                string osServicePack = null;
                fmWmi.GetOsInfo(out osName, out freePhysicalMemory, out osServicePack, out osArchitecture, out osVersion);
                fmWmi.GetTotalPhysicalMemory(out totalMemSize);

                // system
                string systemname = System.Environment.MachineName;
                // An empty service pack string is shown as the localized None text.
                string servicepack = (System.Environment.OSVersion.ServicePack.Length == 0) ? Valmebex.Resources.Messages.FmString.None : System.Environment.OSVersion.ServicePack;
                // If PROCESSOR_ARCHITECTURE is not set, ExpandEnvironmentVariables returns the
                // text %PROCESSOR_ARCHITECTURE% unchanged and that is what gets reported.
                string systemtype = Environment.ExpandEnvironmentVariables("%PROCESSOR_ARCHITECTURE%");
                string processorCount = System.Environment.ProcessorCount.ToString();

                // The total goes through the plain converter and the free memory through the
                // kilobyte converter, so the two WMI values are read in different units before
                // both are shown in megabytes.
                totalMemSize = conversions.GetMbStringFromString(totalMemSize);
                string availablememory = conversions.GetMbStringFromKbString(freePhysicalMemory);
                string currentUser = string.Format("{0}\\{1}", System.Environment.UserDomainName, System.Environment.UserName);
                string clusterName = fmWmi.GetClusterName();
                // The cluster name is trimmed and compared in lowercase, so None, NONE or  none
                // all become the localized None; a null name throws here and ends the report at
                // this point.
                if (clusterName.Trim().ToLower().Equals("none"))
                {
                    clusterName = Valmebex.Resources.Messages.FmString.None;
                }

                // Major version 6 or higher turns on the OS Architecture lines, and the blank line
                // after the operating system section is written only inside that branch, so on
                // older versions Processor follows directly.
                bool isOsVistaOrSevenOrLater = (6 <= System.Environment.OSVersion.Version.Major);


                sb.AppendLine();
                // Header columns are padded to 20, 15, 20 and 15 characters, so a version such as
                // 15.0 takes up the full 20-character column before the DP status.
                sb.Append(Valmebex.Resources.Messages.FmString.Application.PadRight(20));
                sb.Append(Valmebex.Resources.Messages.FmString.Status.PadRight(15));
                sb.Append(Valmebex.Resources.Messages.FmString.Version.PadRight(20));
                sb.Append("DP Status".PadRight(15));
                sb.AppendLine(Valmebex.Resources.Messages.FmString.DpVersion);
                sb.AppendLine("----------------------------------------------------------------------------------------");

                string applicationInstalled = sqlServerManager.IsInstalled ? Valmebex.Resources.Messages.FmString.InstalledTrue : Valmebex.Resources.Messages.FmString.InstalledFalse;
                string applicationVersion = sqlServerManager.Version;

                string fcmInstalled = dpSqlServerManager.IsInstalled ? Valmebex.Resources.Messages.FmString.InstalledTrue : Valmebex.Resources.Messages.FmString.InstalledFalse;
                string fcmVersion = dpSqlServerManager.Version;

                sb.Append(Valmebex.Resources.Messages.FmString.SQLServer.PadRight(20));
                sb.Append(applicationInstalled.PadRight(15));
                // A null Version makes PadRight throw, and the report then stops at the last
                // completed line.
                sb.Append(applicationVersion.PadRight(20));
                sb.Append(fcmInstalled.PadRight(15));
                sb.Append(fcmVersion);
                sb.AppendLine();

                applicationInstalled = exchangeManager.IsInstalled ? Valmebex.Resources.Messages.FmString.InstalledTrue : Valmebex.Resources.Messages.FmString.InstalledFalse;
                applicationVersion = exchangeManager.Version;

                fcmInstalled = dpExchangeManager.IsInstalled ? Valmebex.Resources.Messages.FmString.InstalledTrue : Valmebex.Resources.Messages.FmString.InstalledFalse;
                fcmVersion = dpExchangeManager.Version;


                sb.Append(Valmebex.Resources.Messages.FmString.ExchangeServer.PadRight(20));
                sb.Append(applicationInstalled.PadRight(15));
                sb.Append(applicationVersion.PadRight(18));
                sb.Append(fcmInstalled.PadRight(15));
                sb.Append(fcmVersion);
                sb.AppendLine();
                sb.AppendLine();

                

                sb.AppendLine("Computer Information");
                sb.Append("  Computer Name:");
                sb.AppendLine("  " + systemname);
                sb.Append("  Current User:");
                sb.AppendLine("  " + currentUser);
                sb.Append("  Cluster:");
                sb.AppendLine("  " + clusterName);
                sb.AppendLine();

                sb.AppendLine("Operating System");
                sb.Append("  OS Name:");
                sb.AppendLine("  " + osName);
                sb.Append("  OS Version:");
                sb.AppendLine("  " + osVersion);
                sb.Append("  Service Pack:");
                sb.AppendLine("  " + servicepack);

                if (isOsVistaOrSevenOrLater)
                {
                    sb.Append("  OS Architecture:");
                    sb.AppendLine("  " + osArchitecture);
                    sb.AppendLine();
                }

                sb.AppendLine("Processor");
                sb.Append("  System Type:");
                sb.AppendLine("  " + systemtype);
                sb.Append("  Processor Count:");
                sb.AppendLine("  " + processorCount);
                sb.AppendLine();

                sb.AppendLine("Physical Memory");
                sb.Append("  Total Memory:");
                sb.AppendLine("  " + totalMemSize);
                sb.Append("  Available Memory:");
                sb.AppendLine("  " + availablememory);
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the newest 500 Application log entries before filtering by source, so the saved
        /// list can hold fewer than 500 entries or none; Exchange sources are matched by wildcard
        /// and the others by exact name. The result becomes EventlogInfoExc.txt.gz.
        /// </summary>
        public static void SaveEventlogExc()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(@"get-eventlog -newest 500 -logname application | ");
            sb.Append(@"where {");
            sb.Append(@"($_.Source -like '*Exchange*') -or ");
            sb.Append(@"($_.Source -eq 'ESE') -or ");
            sb.Append(@"($_.Source -eq 'VSS') -or ");
            sb.Append(@"($_.Source -eq 'AdsmClientService') -or ");
            sb.Append(@"($_.Source -eq 'TsmVssWriter') -or ");
            sb.Append(@"($_.Source -eq 'TsmVssPlugin')");
            sb.Append(@"} | ");
            sb.Append(@"select TimeGenerated,EntryType,EventId,Message,Source,UserName | ");
            sb.Append(@"format-list");
            sb.AppendLine();

            string fullPath = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, "EventlogInfoExc.txt");
            SaveEventlog(sb.ToString(), fullPath);
        }

        /// <summary>
        /// Same pipeline as the Exchange variant, but with the SQL Server sources in place of the
        /// Exchange ones, saved as EventlogInfoSql.txt.gz.
        /// </summary>
        public static void SaveEventlogSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(@"get-eventlog -newest 500 -logname application | ");
            sb.Append(@"where {");
            sb.Append(@"($_.Source -eq 'SQLVDI') -or ");
            sb.Append(@"($_.Source -eq 'MSSQLSERVER') -or ");
            sb.Append(@"($_.Source -eq 'VSS') -or ");
            sb.Append(@"($_.Source -eq 'AdsmClientService') -or ");
            sb.Append(@"($_.Source -eq 'TsmVssWriter') -or ");
            sb.Append(@"($_.Source -eq 'TsmVssPlugin')");
            sb.Append(@"} | ");
            sb.Append(@"select TimeGenerated,EntryType,EventId,Message,Source,UserName | ");
            sb.Append(@"format-list");
            sb.AppendLine();

            string fullPath = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, "EventlogInfoSql.txt");
            SaveEventlog(sb.ToString(), fullPath);
        }

        /// <summary>
        /// Keeps only the four sources the three variants share, saved as EventlogInfoFs.txt.gz.
        /// </summary>
        public static void SaveEventlogFs()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(@"get-eventlog -newest 500 -logname application | ");
            sb.Append(@"where {");
            sb.Append(@"($_.Source -eq 'TsmVssWriter') -or ");
            sb.Append(@"($_.Source -eq 'VSS') -or ");
            sb.Append(@"($_.Source -eq 'AdsmClientService') -or ");
            sb.Append(@"($_.Source -eq 'TsmVssPlugin')");
            sb.Append(@"} | ");
            sb.Append(@"select TimeGenerated,EntryType,EventId,Message,Source,UserName | ");
            sb.Append(@"format-list");
            sb.AppendLine();

            string fullPath = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, "EventlogInfoFs.txt");
            SaveEventlog(sb.ToString(), fullPath);
        }

        /// <summary>
        /// Empty or null output writes nothing. ASCII encoding turns any character outside ASCII
        /// into a question mark, and the plain file is deleted after compression so only the .gz
        /// remains.
        /// </summary>
        private static void SaveEventlog(string scriptBlock, string path)
        {
            try
            {
                string sEventlogInfo = GetEventLogEntries(scriptBlock);
                if (!string.IsNullOrEmpty(sEventlogInfo) && !string.IsNullOrEmpty(path))
                {
                    File.WriteAllText(path, sEventlogInfo, Encoding.ASCII);
                    string zippedFullPath = path + ".gz";
                    GZip.CompressAndCopyFile(path, zippedFullPath);
                    File.Delete(path);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }
                
        /// <summary>
        /// Uses a fresh PoSh rather than the instance runner, since the callers are static; null is
        /// returned when the run throws.
        /// </summary>
        private static string GetEventLogEntries(string scriptBlock)
        {
            string output = null;
            try
            {
                PoSh ps = new PoSh();
                output = ps.RunScriptBlockString(scriptBlock);
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            return output;
        }

        /// <summary>
        /// A missing log path or a log file that does not exist is traced as information and ends
        /// the method. File.Copy does not overwrite, so if SqlServerLogFile.txt is already in the
        /// folder the copy throws and is traced, and no new .gz is made.
        /// </summary>
        public static void SaveSqlLogFile(string instanceName)
        {
            try
            {
                string msgError = null;
                SqlServerManager ssm = new SqlServerManager();
                string path = ssm.GetInstanceLogName(instanceName);
                if (string.IsNullOrEmpty(path))
                {
                    msgError = Valmebex.Resources.Messages.FmString.TheSqlServerLogFilePathIsNotAvailable;
                }
                else if (!File.Exists(path))
                {
                    msgError = string.Format(Valmebex.Resources.Messages.FmString.UnableToOpen, path);
                }
                if (!string.IsNullOrEmpty(msgError))
                {
                    Tm.TraceInformation(Tm.TraceFm, msgError);
                    return;
                }

                // copy sql logs to pd folder
                string fullPath = Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, "SqlServerLogFile.txt");
                File.Copy(path, fullPath);
                if (File.Exists(fullPath))
                {
                    string zippedFullPath = fullPath + ".gz";
                    GZip.CompressAndCopyFile(fullPath, zippedFullPath);
                    File.Delete(fullPath);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }

        /// <summary>
        /// Creates the folder when it is missing; a null or empty folder setting is returned as it
        /// is, without creating anything.
        /// </summary>
        public static string GetProblemDeterminationFolder()
        {
            string folder = Folders.FmSnapinProblemDeterminationFolder;
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }
                
        /// <summary>
        /// Returns a local path from the local branch, or the path reported by the remote computer;
        /// null when the remote call fails or returns nothing.
        /// </summary>
        public async Task<string> GetProblemDeterminationFolderAsync()
        {
            string dest = null;
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    dest = GetProblemDeterminationFolder();
                }
                else
                {
                    dest = await GetProblemDeterminationFolderAsyncHelper(Computer.Credential, Computer.Name);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            return dest;
        }
                
        private async Task<string> GetProblemDeterminationFolderAsyncHelper(PSCredential credential, string computerName)
        {
            string destinationPath = null;
            try
            {
                List<string> computers = new List<string>();
                computers.Add(computerName);
                // Produces @{'PiParamFolder'='ProblemDetermination'} as the request parameters.
                string parameters = string.Format("@{{'{0}'='{1}'}}", "PiParamFolder", "ProblemDetermination");
                string scriptBlock = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiGetProblemDeterminationFolder", parameters);
                Tuple<List<PSObject>, List<ErrorRecord>> results = await _ps.GetPowerShellResultsAsync(false, false, false, true, scriptBlock, computers, credential);
                if (results != null)
                {
                    Errors = results.Item2;
                    // Only the first output object is used, converted to a string; any further
                    // objects are ignored.
                    if (results.Item1.Count > 0)
                    {
                        destinationPath = Convert.ToString(results.Item1[0]);
                    }
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
            return destinationPath;
        }

        /// <summary>
        /// Unlike the other wrappers, the local branch also goes through PowerShell, passing null
        /// for both the computer name and the credential.
        /// </summary>
        public async Task CreateShareAsync(string shareFolder, string shareName)
        {
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    await CreateShareAsyncHelper(shareFolder, shareName, null, null);
                }
                else
                {
                    await CreateShareAsyncHelper(shareFolder, shareName, Computer.Credential, Computer.Name);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }
        
        private async Task CreateShareAsyncHelper(string shareFolder, string shareName, PSCredential credential, string computerName)
        {
            // Errors is created here when no earlier remote call has set it, so a first call on a
            // fresh instance starts with an empty list.
            Errors = Errors ?? new List<ErrorRecord>();
            Errors.Clear();
            // Creates the share only when no Win32_Share with that name exists, with type 0 (disk
            // drive), so an existing share of the same name is left as it is even if it points to
            // another folder.
            string scriptBlock = String.Format("if (!(GET-WMIOBJECT Win32_Share -filter \"name=\"{0}\"\")) {{ $share = [WMICLASS]\"WIN32_Share\"; $share.Create({1},{2},0); }}", StringUtils.Quoted(shareName), StringUtils.Quoted(shareFolder), StringUtils.Quoted(shareName));
            List<string> computers = new List<string>();
            computers.Add(computerName);
            Tuple<List<PSObject>, List<ErrorRecord>> results = await _ps.GetPowerShellResultsAsync(false, false, false, false, scriptBlock, computers, credential);
            // Errors is replaced only when errors came back; after a clean run it stays the list
            // that was cleared above.
            if (results != null && results.Item2 != null && results.Item2.Count > 0)
            {
                Errors = results.Item2;
            }
        }

        /// <summary>
        /// Mirrors CreateShareAsync; the local branch passes null for the name and credential.
        /// </summary>
        public async Task RemoveShareAsync(string shareName)
        {
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    await RemoveShareAsyncHelper(shareName, null, null);
                }
                else
                {
                    await RemoveShareAsyncHelper(shareName, Computer.Credential, Computer.Name);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }
                
        private async Task RemoveShareAsyncHelper(string shareName, PSCredential credential, string computerName)
        {
            // Errors is created here too when it is still null. An exception thrown before the
            // await is caught and traced by RemoveShareAsync.
            Errors = Errors ?? new List<ErrorRecord>();
            Errors.Clear();
            // Looks up the share by name and deletes it through WMI in a single script.
            string scriptBlock = String.Format("$share = GET-WMIOBJECT Win32_Share -filter \"name=\"{0}\"\"; $share.Delete();", StringUtils.Quoted(shareName));
            
            List<string> computers = new List<string>();
            computers.Add(computerName);
            Tuple<List<PSObject>, List<ErrorRecord>> results = await _ps.GetPowerShellResultsAsync(false, false, false, false, scriptBlock, computers, credential);
            if (results != null && results.Item2 != null && results.Item2.Count > 0)
            {
                Errors = results.Item2;
            }
        }

        /// <summary>
        /// Each copy overwrites the target and has its own try block, so one failed copy does not
        /// stop the rest; a null array does nothing.
        /// </summary>
        public static void RetrieveFiles(string[] files, string destination)
        {
            bool overwrite = true;
            if (files != null)
            {
                foreach (string file in files)
                {
                    try
                    {
                        File.Copy(file, Files.PathCombine(destination, file), overwrite);
                    }
                    catch (Exception exception)
                    {
                        Tm.TraceException(Tm.TraceFm, exception);
                    }
                }
            }
        }
                
        /// <summary>
        /// Same routing as the other async wrappers; the remote branch copies through a share on
        /// the remote computer.
        /// </summary>
        public async Task RetrieveFilesAsync(string[] files, string destination)
        {
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    RetrieveFiles(files, destination);
                }
                else
                {
                    await RetrieveFilesAsyncHelper(files, destination, Computer.Credential, Computer.Name);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }
                
        /// <summary>
        /// Each file is copied in its own PowerShell run, which maps drive FcmPdShare to
        /// \\computer\FcmPdShare and then copies from it; for SRV1, a.gz and C:\out the parts read
        /// New-PSDrive -Name FcmPdShare -PSProvider FileSystem -Root \\SRV1\FcmPdShare ; Copy-Item
        /// -Force -Path FcmPdShare:\a.gz -Destination C:\out before AddPsQuote is applied. The
        /// remote computer must expose a share with that exact name, such as one made by
        /// CreateShareAsync, before this runs.
        /// </summary>
        private async Task RetrieveFilesAsyncHelper(string[] files, string destination, PSCredential credential, string computerName)
        {
            try
            {
                Errors = Errors ?? new List<ErrorRecord>();
                // Errors is cleared once, and the errors from every file are then added to it, so
                // after the loop it holds the failures of all copies together.
                Errors.Clear();
                foreach (string file in files)
                {
                    List<string> PSDrive = new List<string>();
                    PSDrive.Add("New-PSDrive");
                    PSDrive.Add(String.Format("-Name {0}", "FcmPdShare"));
                    PSDrive.Add("-PSProvider FileSystem");
                    PSDrive.Add(String.Format("-Root \\\\{0}\\{1}", computerName, "FcmPdShare"));
                    List<string> psDriveStr = new StringUtils().AddPsQuote(PSDrive);
                    // The credential argument refers to the script variable $credentialForScript,
                    // and the credential object itself is passed as the last argument of the run
                    // below.
                    if (credential != null)
                    {
                        psDriveStr.Add("-Credential $credentialForScript");
                    }

                    // The same list is reused for the copy command once its quoted copy has been
                    // added to psDriveStr; the leading ; separates the two commands in the joined
                    // text.
                    PSDrive.Clear();
                    PSDrive.Add(";");
                    PSDrive.Add("Copy-Item");
                    PSDrive.Add("-Force");
                    PSDrive.Add(String.Format("-Path {0}:\\{1}", "FcmPdShare", file));
                    PSDrive.Add(String.Format("-Destination {0}", destination));

                    psDriveStr.AddRange(new StringUtils().AddPsQuote(PSDrive));
                    string scriptBlock = String.Join(" ", psDriveStr);

                    // The computer list is null here, so the script runs where this process runs
                    // and reaches the remote files only through the mapped drive.
                    Tuple<List<PSObject>, List<ErrorRecord>> results = await _ps.GetPowerShellResultsAsync(false, false, false, true, scriptBlock, null, null, null, null, credential);
                    if (results != null && results.Item2 != null && results.Item2.Count > 0)
                    {
                        Errors.AddRange(results.Item2);
                    }
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }
                
        public async Task ProcessCustomDiagnosticScriptAsync()
        {
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    ProcessCustomDiagnosticScript();
                }
                else
                {
                    await ProcessCustomDiagnosticScriptAsyncHelper(Computer.Credential, Computer.Name);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }
                
        /// <summary>
        /// Does nothing when CustomDiagnostics.cmd is missing or holds only whitespace; otherwise
        /// it writes its text to CustomDiagnosticsTmp.cmd, runs that with the snap-in folder as
        /// working directory, and saves the output as CustomDiagnostics.txt.gz in the problem
        /// determination folder.
        /// </summary>
        public void ProcessCustomDiagnosticScript()
        {
            string fileName = "CustomDiagnostics.cmd";
            string fullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder, fileName);
            bool exists = File.Exists(fullPath);
            if (exists)
            {
                string content = File.ReadAllText(fullPath);
                if (!string.IsNullOrWhiteSpace(content))
                {
                    string path = Path.Combine(Folders.FmSnapinScriptsFolder, "CustomDiagnosticsTmp.cmd");
                    StringUtils.Quoted(path);

                    // Empty output from the script leads SaveResults to write no file.
                    string results = ExecuteScript(content, path, Folders.FmSnapinFolder);
                    path = Path.Combine(Folders.FmSnapinProblemDeterminationFolder, "CustomDiagnostics.txt");
                    SaveResults(path, results);
                }
            }
        }
        
        /// <summary>
        /// Errors is only appended to here, so it has to be non-null first; while it is null, the
        /// AddRange throws, and the exception is traced and the remote errors are lost.
        /// </summary>
        private async Task ProcessCustomDiagnosticScriptAsyncHelper(PSCredential credential, string computerName)
        {
            try
            {
                List<string> computers = new List<string>();
                computers.Add(computerName);
                string scriptBlock = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiDiagnosticsProcessCustomDiagnosticScript");
                Tuple<List<PSObject>, List<ErrorRecord>> results = await _ps.GetPowerShellResultsAsync(false, false, false, true, scriptBlock, computers, credential);
                if (results != null)
                {
                    Errors.AddRange(results.Item2);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }
                
        // executes text and returns results. As a side effect, a dos batch file is created, so that sample scripts can be manually executed from a command line
        // text       -- the dos batch text lines that are to be written to the file
        // fullPath   -- the full path to the batch file that is to be created, has not quotes around imbedded spaces
        // workingDir -- the full path to the directory that is to become the working directory when the dos batch file executes
        private string ExecuteScript(string text, string fullPath, string workingDir)
        {
            Tm.TraceEnter(Tm.TraceFm);
            string results = string.Empty;
            try
            {
                // FileMode.Create truncates any existing file at this path, so each run replaces
                // the previous temporary script, and WriteLine adds a trailing newline.
                using (System.IO.FileStream fs = new System.IO.FileStream(fullPath, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default)) // write in .NET's default (ANSI)
                    {
                        sw.WriteLine(text); // write the text to the file
                    }
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }

            // execute the file and return the results
            if (File.Exists(fullPath))
            {
                // The script is run only if the file exists, and the output is read from Output
                // after Execute returns; results stays empty when the file is absent.
                WinCommand wc = new WinCommand();
                wc.Cmd = fullPath;
                wc.WorkingDir = workingDir;
                wc.Execute();
                results = wc.Output;
            }

            Tm.TraceReturn(Tm.TraceFm);
            return results;
        }

        // writes the results to the file at path and compresses it
        private static void SaveResults(string path, string results)
        {
            try
            {
                // Empty results or an empty path write nothing; otherwise the plain text is
                // written as ASCII, compressed beside itself with a .gz suffix, and the plain file
                // is then deleted.
                if (!string.IsNullOrEmpty(results) && !string.IsNullOrEmpty(path))
                {
                    File.WriteAllText(path, results, Encoding.ASCII);
                    string zippedfullPath = path + ".gz";
                    GZip.CompressAndCopyFile(path, zippedfullPath);
                    File.Delete(path);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }

        /// <summary>
        /// Has no try block, so a PowerShell failure propagates to the caller; it uses its own
        /// PoSh, not the shared runner.
        /// </summary>
        private string RunPowerShellScript(string scriptBlock)
        {
            string strOutput = null;
            PoSh ps = new PoSh();
            strOutput = ps.RunScriptBlockString(scriptBlock);
            return strOutput;
        }

        // doubles single quotes so that the value can be placed inside a single-quoted PowerShell string
        private static string EscapeSingleQuoted(string value)
        {
            // O'Brien becomes O''Brien; a null stays null, and string.Format renders that as
            // nothing between the quotes.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The local branch runs the SMO script in this process; the remote branch asks the
        /// computer to do the same and save the result there.
        /// </summary>
        public async Task GetAndSaveSqlDbInfoAsync(string sqlInstance, string sqlDb)
        {
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    GetAndSaveSqlDbInfo(sqlInstance, sqlDb);
                }
                else
                {
                    await GetAndSaveSqlDbInfoAsyncHelper(sqlInstance, sqlDb, Computer.Credential, Computer.Name);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }
                
        /// <summary>
        /// Builds a script that loads the SMO assemblies, opens the named instance and selects
        /// every property of the database whose name matches; for instance SRV\INST and database
        /// Sales the filter reads where {$_.Name -eq 'Sales'} and the output goes to Sales.txt.gz.
        /// Empty output writes no file, and since there is no try block here, exceptions reach the
        /// caller.
        /// </summary>
        public void GetAndSaveSqlDbInfo(string sqlInstance, string sqlDb)
        {
            StringBuilder sb = new StringBuilder();
            // The database name is used as the file name as it stands.
            string filename = string.Format("{0}.txt", sqlDb);
            string path = System.IO.Path.Combine(Folders.FmSnapinProblemDeterminationFolder, filename);
            sb.AppendLine("[System.Reflection.Assembly]::LoadWithPartialName('Microsoft.SqlServer.Smo') | Out-Null");
            sb.AppendLine("[System.Reflection.Assembly]::LoadWithPartialName('Microsoft.SqlServer.SqlEnum') | Out-Null");
            sb.AppendLine("[System.Reflection.Assembly]::LoadWithPartialName('Microsoft.SqlServer.SmoEnum') | Out-Null");
            sb.AppendLine("[System.Reflection.Assembly]::LoadWithPartialName('Microsoft.SqlServer.ConnectionInfo') | Out-Null");
            string s = string.Format("$srv = New-Object ('Microsoft.SqlServer.Management.Smo.Server') '{0}'", EscapeSingleQuoted(sqlInstance));
            sb.AppendLine(s);
            string s1 = "$srv.get_databases() | select * | where {$_.Name -eq '";
            s1 += EscapeSingleQuoted(sqlDb);
            s1 += "'}";
            sb.Append(s1);
            string output = RunPowerShellScript(sb.ToString());
            StringUtils.Quoted(path);
            SaveResults(path, output);
        }

        /// <summary>
        /// Both names have their single quotes doubled before being put into the parameter
        /// hashtable; as with the custom script helper, Errors must already be non-null for the
        /// errors to be kept.
        /// </summary>
        private async Task GetAndSaveSqlDbInfoAsyncHelper(string sqlInstance, string sqlDb, PSCredential credential, string computerName)
        {
            try
            {
                List<string> computers = new List<string>();
                computers.Add(computerName);
                string parameters = string.Format("@{{'{0}'='{1}';'{2}'='{3}'}}", "PiParamSqlInstanceName", EscapeSingleQuoted(sqlInstance), "PiParamSqlDatabaseName", EscapeSingleQuoted(sqlDb));
                string scriptBlock = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiGetAndSaveSqlDbInfo", parameters);
                Tuple<List<PSObject>, List<ErrorRecord>> results = await _ps.GetPowerShellResultsAsync(false, false, false, true, scriptBlock, computers, credential);
                if (results != null)
                {
                    Errors.AddRange(results.Item2);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }

        #endregion

        #region Tracing
        /// <summary>
        /// Starts a fresh error list and PowerShell session before the tracing calls below.
        /// </summary>
        public void ReInitialize()
        {
            // A fresh runner and an empty Errors list let the methods that only append to Errors,
            // such as SetTracing, keep their results instead of failing on null.
            _ps = new PoSh();
            Errors = new List<ErrorRecord>();
        }

        /// <summary>
        /// Uses the instance WorkloadType and leaves agent flags out; the End variant does the same
        /// with mode Off.
        /// </summary>
        public void StartTracing(string computer)
        {
            SetTracing(computer, WorkloadType, Constants.FmDiagnosticMode.Custom, false);
        }

        public void EndTracing(string computer)
        {
            SetTracing(computer, WorkloadType, Constants.FmDiagnosticMode.Off, false);
        }

        /// <summary>
        /// The agent variants take the workload as an argument rather than from the property and
        /// also send the local agent trace flags.
        /// </summary>
        public void StartAgentTracing(WorkloadType workloadType, string computer)
        {
            SetTracing(computer, workloadType, Constants.FmDiagnosticMode.Custom, true);
        }

        public void EndAgentTracing(WorkloadType workloadType, string computer)
        {
            SetTracing(computer, workloadType, Constants.FmDiagnosticMode.Off, true);
        }

        /// <summary>
        /// The state of the client acceptor service on Computer (local when Computer is null).
        /// </summary>
        public async Task<ServiceManagerCAD> GetAgentStateInfoAsync()
        {
            // The state object is built for Computer and refreshed before it is returned;
            // exceptions are not caught here and reach the caller.
            var agentState = new ServiceManagerCAD(Computer);
            await agentState.RefreshAsync();
            return agentState;
        }

        /// <summary>
        /// Locally (no computer name) this switches the live trace level of this process; the
        /// option files were already written by the caller. Remotely it hands the API and agent
        /// flags of the local option files to the computer, which writes its own option files.
        /// </summary>
        private void SetTracing(string computer, WorkloadType workloadType, Constants.FmDiagnosticMode mode, bool withAgent)
        {
            try
            {
                if (string.IsNullOrEmpty(computer))
                {
                    // Locally only the trace level of this process changes: mode Off gives
                    // SourceLevels.Off and every other mode gives All, while workloadType and
                    // withAgent are ignored.
                    Tm.SetTraceLevel(Constants.FmDiagnosticMode.Off == mode ? System.Diagnostics.SourceLevels.Off : System.Diagnostics.SourceLevels.All);
                    return;
                }

                var local = new TraceSettings();
                // Exchange picks the Exchange API flags, SQL the SQL flags, and any other workload
                // the FS flags.
                string apiFlags = WorkloadType.Exchange == workloadType ? local.ExchangeApiTraceFlags : WorkloadType.SQL == workloadType ? local.SqlApiTraceFlags : local.FsApiTraceFlags;
                string agentFlags = withAgent ? local.AgentTraceFlags : null;
                // The DP flags slot is always sent empty, and when withAgent is false the null
                // agent flags format as '' too, so the agent slot is empty as well.
                string parameters = string.Format("@{{'PiParamWorkload'='{0}';'PiParamDiagnosticsMode'='{1}';'PiParamDpTracingFlags'='';'PiParamApiTracingFlags'='{2}';'PiParamAgentTracingFlags'='{3}'}}",
                    workloadType, mode, EscapeSingleQuoted(apiFlags), EscapeSingleQuoted(agentFlags));
                string scriptBlock = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiSetTracingConfiguration", parameters);
                // This call is synchronous and blocks the caller; the target is the computer
                // argument, not Computer.Name, and the credential comes from Computer when it is
                // set and is null otherwise.
                var results = _ps.GetPowerShellResults(false, false, false, true, scriptBlock, new List<string> { computer }, Computer?.Credential);
                if (results != null && results.Item2 != null)
                {
                    // Errors is only appended to here, so ReInitialize needs to have run first;
                    // while it is null, the exception is traced and the returned errors are
                    // dropped.
                    Errors.AddRange(results.Item2);
                }
            }
            catch (Exception exception)
            {
                Tm.TraceException(Tm.TraceFm, exception);
            }
        }
        #endregion
    }
}
