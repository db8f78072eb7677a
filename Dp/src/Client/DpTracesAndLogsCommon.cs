/*
 * Finds the trace, log and configuration files of several backup components and removes them on
 * request, working either on this machine or on a remote computer. Locally, it searches a fixed
 * list of component folders with file-name patterns chosen by node type, keeps each match that
 * passes a validity check, and tags it with a component and a display group taken from its folder.
 * For a remote computer it runs a PowerShell command there and reads the returned items instead.
 * The folder-path fields are filled only by `LoadFolders`, so a search needs the parameterless
 * constructor or `Refresh` to run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Threading.Tasks;
using Capability.Implementations.FileSystem;
using fm.PowerShellSupport;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;

namespace Dp.Client
{
    /// <summary>
    /// Holds the found items in `DpFileItems`, and in `Errors` the PowerShell error records
    /// returned by the most recent remote call.
    /// </summary>
    public class DpTracesAndLogsCommon
    {
        #region Properties

        /// <summary>
        /// Replaced by each remote refresh or delete. Local operations never set it, so it can
        /// still hold the errors of an earlier remote call.
        /// </summary>
        public List<ErrorRecord> Errors { get; set; }

        /// <summary>
        /// When null or local, refresh and delete run in this process; otherwise they go through
        /// PowerShell on the named computer with its credential.
        /// </summary>
        public IComputer Computer { get; set; }

        /// <summary>
        /// Set by `Refresh` or `RefreshAsync`. A remote refresh that yields nothing leaves the
        /// previous value in place.
        /// </summary>
        public IEnumerable<DpFileItem> DpFileItems { get; set; }

        /// <summary>
        /// Chooses what a search returns: "configuration" or "diagnostics". Any other value gives
        /// an empty result.
        /// </summary>
        public string NodeType { get; set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Only this constructor loads the folder paths. Instances built with the other
        /// constructors get them on their first `Refresh`.
        /// </summary>
        public DpTracesAndLogsCommon()
        {
            LoadFolders();
        }

        public DpTracesAndLogsCommon(string nodeType)
        {
            NodeType = nodeType;
        }

        public DpTracesAndLogsCommon(IComputer Computer, string nodeType)
        {
            this.Computer = Computer;
            NodeType = nodeType;
        }

        /// <summary>
        /// Reloads the folder paths before searching, so a search never uses paths left unset by
        /// the constructors that skip `LoadFolders`.
        /// </summary>
        public void Refresh()
        {
            LoadFolders();
            DpFileItems = GetTraceAndLogFiles(NodeType);
        }

        /// <summary>
        /// Takes a snapshot of each folder path. Later searches and component lookups compare
        /// against these copies.
        /// </summary>
        private void LoadFolders()
        {
            _FmSnapinFolder = Folders.FmSnapinFolder;
            _FmSnapinProvisioningFolder = Folders.FmSnapinProvisioningFolder;
            _FmCmdletTraceFolder = Folders.FmCmdletTraceFolder;
            _DpSqlFolder = Folders.DpSqlFolder;
            _DpExchangeFolder = Folders.DpExchangeFolder;
            _BAClientFolder = Folders.BAClientFolder;
            _IbmVssProviderFolder = Folders.IbmVssProviderFolder;
            _IbmXivProviderFolder = Folders.IbmXivProviderFolder;
        }

        /// <summary>
        /// Chooses the local or remote path. Exceptions are traced and not rethrown, so callers see
        /// failure only as an unchanged `DpFileItems`.
        /// </summary>
        public async Task RefreshAsync()
        {
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    Refresh();
                }

                else
                {
                    var result = await RefreshAsyncHelper(Computer.Credential, Computer.Name);

                    // A null result means an error or zero items; either way the earlier list is
                    // kept.
                    if (result != null)
                    {
                        DpFileItems = result;
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Returns null when the remote command produced no items or threw, and otherwise returns
        /// the deserialized items.
        /// </summary>
        private async Task<List<DpFileItem>> RefreshAsyncHelper(PSCredential credential, string computerName)
        {
            List<DpFileItem> results = null;

            try
            {
                var computerNames = new List<string> {computerName};
                // Doubled braces in the format produce literal braces. For node type "diagnostics"
                // this builds the hashtable text @{'PiParamNodeType'='diagnostics'}.
                var piParamNodeType = string.Format("@{{'{0}'='{1}'}}", "PiParamNodeType", EscapePsSingleQuoted(NodeType));
                var commandText = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiLogAndTrace", piParamNodeType);

                var json = await _ps.GetPowerShellResultsAsync(false, false, false, true, commandText, computerNames, credential);

                // Item2 holds the error records and Item1 the output objects.
                Errors = json.Item2;

                var jsonResults = _ps.GetBaseObjectList<DpFileItem>(json.Item1);

                if (jsonResults.Count > 0)
                {
                    results = jsonResults;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return results;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Builds the list for one node type. Failures inside are traced and the files gathered so
        /// far are still returned, so the result is never null.
        /// </summary>
        public IEnumerable<DpFileItem> GetTraceAndLogFiles(string nodeType)
        {
            var files = new List<DpFileItem>();

            try
            {
                // The match is exact and case-sensitive, so "Diagnostics" is rejected. On
                // rejection the configuration branch below is also skipped and the result is
                // empty.
                if (string.IsNullOrEmpty(nodeType) || (nodeType.CompareTo("configuration") != 0 && nodeType.CompareTo("diagnostics") != 0))
                {
                    Tm.TraceInformation(Tm.TraceFm, "Error - invalid node type provided");
                }

                else
                {
                    // Collect the folders to search - order is important - do not change
                    var folders = new List<string> {_FmSnapinFolder, _FmSnapinProvisioningFolder, _DpSqlFolder, _DpExchangeFolder, _BAClientFolder, _IbmVssProviderFolder, _IbmXivProviderFolder};

                    // For trace or log files only
                    if (nodeType.CompareTo("diagnostics") == 0)
                    {
                        // Adds only the immediate subfolders of the cmdlet trace folder. If that
                        // folder can't be read, the error is traced and the fixed folders are
                        // still searched.
                        try
                        {
                            var di = new DirectoryInfo(_FmCmdletTraceFolder);
                            var subFolders = di.GetDirectories();
                            foreach (var subFolder in subFolders)
                            {
                                folders.Add(subFolder.FullName);
                            }
                        }
                        catch (Exception e)
                        {
                            Tm.TraceException(Tm.TraceFm, e);
                        }
                    }

                    // Collect the files to find - order is important - do not change
                    var fileTypes = new List<string>();

                    // Patterns are applied in this order within each folder, and that order sets
                    // the order of the results.
                    switch (nodeType)
                    {
                        case "configuration":
                            fileTypes.AddRange(new[] {"*.opt", "*.cfg", "fm.ux.config", "*.xml"});
                            break;

                        case "diagnostics":
                            // Only the file names of these trace-file paths are used, as
                            // exact-name patterns. An empty name is skipped, because an empty
                            // pattern would not name a file.
                            var tracefmFileName = Path.GetFileName(Files.TraceFileExc);
                            var tracesqlFileName = Path.GetFileName(Files.TraceFileSql);
                            var traceFileName = Path.GetFileName(Files.TraceFileFs);
                            fileTypes.AddRange(new[] {"*.log.*", "*.trc", "trace.out", "*.log.xml"});
                            if (!string.IsNullOrEmpty(tracefmFileName))
                            {
                                fileTypes.Add(tracefmFileName);
                            }
                            if (!string.IsNullOrEmpty(tracesqlFileName))
                            {
                                fileTypes.Add(tracesqlFileName);
                            }
                            if (!string.IsNullOrEmpty(traceFileName))
                            {
                                fileTypes.Add(traceFileName);
                            }
                            break;
                    }

                    files = FindFilesInFolders(nodeType, folders, fileTypes);
                }

                // Configuration searches also take config and option files of each installed
                // component, whose locations come from `MmcCmdLineOptionsManager` rather than from
                // the folder list.
                if (nodeType == "configuration")
                {
                    var customConfigFiles = new List<Tuple<string, string>>();

                    // Exchange custom config files
                    var dpExch = new DpExchangeManager();
                    if (dpExch.IsInstalled)
                    {
                        customConfigFiles.Add(new Tuple<string, string>("tdpexchange", MmcCmdLineOptionsManager.DpExchangeCfgFile));
                        customConfigFiles.Add(new Tuple<string, string>("tdpexchange", MmcCmdLineOptionsManager.DpExchangeOptFile));
                    }

                    // SQL custom config files
                    var dpSql = new DpSqlServerManager();
                    if (dpSql.IsInstalled)
                    {
                        customConfigFiles.Add(new Tuple<string, string>("tdpsql", MmcCmdLineOptionsManager.DpSqlCfgFile));
                        customConfigFiles.Add(new Tuple<string, string>("tdpsql", MmcCmdLineOptionsManager.DpSqlOptFile));
                    }

                    // FCM custom config files
                    var dpFcm = new FsManager();
                    if (dpFcm.IsInstalled)
                    {
                        customConfigFiles.Add(new Tuple<string, string>("fcm", MmcCmdLineOptionsManager.DpFileSystemCfgFile));
                        customConfigFiles.Add(new Tuple<string, string>("fcm", MmcCmdLineOptionsManager.DpFileSystemOptFile));
                        customConfigFiles.Add(new Tuple<string, string>("fcm", MmcCmdLineOptionsManager.FcmCustomConfigFile));
                    }

                    foreach (var ccf in customConfigFiles)
                    {
                        var customFileItem = GetCustomDpFileItem(ccf.Item1, ccf.Item2);
                        // Skips a file that the folder search already produced, as judged by
                        // `DpFileItem` equality.
                        if (customFileItem != null && !files.Contains(customFileItem))
                        {
                            files.Add(customFileItem);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return files;
        }

        /// <summary>
        /// Returns null unless both arguments are non-blank, the path is rooted and the file
        /// exists.
        /// </summary>
        private DpFileItem GetCustomDpFileItem(string component, string file)
        {
            DpFileItem customFileItem = null;

            try
            {
                if (!string.IsNullOrWhiteSpace(component) && !string.IsNullOrWhiteSpace(file) && Path.IsPathRooted(file) && File.Exists(file))
                {
                    // For "C:\cfg\dsm.opt", Type becomes "opt", Name "dsm.opt" and Path "C:\cfg".
                    // A file with no extension makes `Substring(1)` throw, and the item is then
                    // null after the trace.
                    var fi = new FileInfo(file);

                    customFileItem = new DpFileItem
                    {
                        Component = component,
                        Type = fi.Extension.Substring(1),
                        Group = LookupGroupFromComponent(component),
                        Name = fi.Name,
                        Path = fi.DirectoryName,
                        Description = ""
                    };
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return customFileItem;
        }

        /// <summary>
        /// Searches the folders in list order and skips null entries. Component and group are
        /// worked out once per folder, and each item's Path is the folder string exactly as given.
        /// </summary>
        private List<DpFileItem> FindFilesInFolders(string nodeType, List<string> folders, List<string> fileTypes)
        {
            var files = new List<DpFileItem>();

            foreach (var folder in folders)
            {
                if (folder != null)
                {
                    try
                    {
                        var di = new DirectoryInfo(folder);
                        var itemComponent = LookupComponentFromFolder(folder);
                        var itemGroup = LookupGroupFromComponent(itemComponent);

                        foreach (var fileType in fileTypes)
                        {
                            // Each pattern has its own try, so one failing pattern doesn't stop
                            // the rest. A missing folder therefore traces one exception per
                            // pattern.
                            try
                            {
                                // Each pattern is searched separately; a file another pattern
                                // already found (a.log.xml matches both "*.log.*" and "*.log.xml")
                                // is not added again.
                                var finfos = di.GetFiles(fileType);

                                // The validity check returns `object`, hence the cast to `bool`.
                                var rows = finfos.Select(el => new {el, valid = IsFileValid(el, nodeType)})
                                    .Where(e => (bool) e.valid);

                                var items = rows.Select(e => new DpFileItem
                                {
                                    Component = itemComponent,
                                    Type = e.el.Extension.Substring(1),
                                    Group = itemGroup,
                                    Name = e.el.Name,
                                    Path = folder,
                                    Description = ""
                                });

                                // `ToList` fixes the filtered items before `AddRange` changes
                                // `files`. Without it, `Contains` would enumerate `files` while it
                                // is being modified. Items from the same pattern are checked only
                                // against earlier results, not against each other.
                                files.AddRange(items.Where(item => !files.Contains(item)).ToList());
                            }
                            catch (Exception e)
                            {
                                Tm.TraceException(Tm.TraceFm, e);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Tm.TraceException(Tm.TraceFm, e);
                    }
                }
            }

            return files;
        }

        /// <summary>
        /// Every file that isn't .xml is accepted without inspection. The extension test lowercases
        /// first, so ".XML" counts as XML.
        /// </summary>
        private object IsFileValid(FileInfo el, string nodeType)
        {
            var valid = true;

            if (el.Extension.ToLowerInvariant().Equals(".xml"))
            {
                if (4 != el.Extension.Count())
                {
                    valid = false;
                }
                else if (el.Name.ToLowerInvariant().Contains(".log.xml") && nodeType.Equals("diagnostics"))
                {
                    valid = true;
                }
                else
                {
                    // Any other XML file is kept only if `FsConfigFileUtils.Load` returns an
                    // object for it. This is why a configuration search with "*.xml" drops XML
                    // files that don't load.
                    var fsMgr = new FsConfigFileUtils();
                    var cfg = fsMgr.Load(el.FullName);
                    valid = cfg != null;
                }
            }

            return valid;
        }

        /// <summary>
        /// Uses exact, case-sensitive comparisons, and the first match wins. The trace folder is
        /// matched by prefix, so with trace folder "C:\T" the subfolder "C:\T\s1" gives "ps". A
        /// folder matching nothing gives "unknown".
        /// </summary>
        public string LookupComponentFromFolder(string folder)
        {
            var retVal = string.Empty;

            if (folder.CompareTo(_BAClientFolder) == 0)
            {
                retVal = "baclient";
            }
            else if (folder.CompareTo(_DpExchangeFolder) == 0)
            {
                retVal = "tdpexchange";
            }
            else if (folder.CompareTo(_DpSqlFolder) == 0)
            {
                retVal = "tdpsql";
            }
            else if (folder.CompareTo(_IbmVssProviderFolder) == 0)
            {
                retVal = "ibmvss";
            }
            else if (folder.CompareTo(_IbmXivProviderFolder) == 0)
            {
                retVal = "ibmxiv";
            }
            else if (folder.CompareTo(_FmSnapinFolder) == 0 || folder.CompareTo(_FmSnapinProvisioningFolder) == 0)
            {
                retVal = "fcm";
            }
            else if (folder.StartsWith(_FmCmdletTraceFolder))
            {
                retVal = "ps";
            }
            else
            {
                retVal = "unknown";
            }

            return retVal;
        }

        /// <summary>
        /// Any component without a case here, including "unknown", gets the text "Error - Undefined
        /// group.".
        /// </summary>
        private string LookupGroupFromComponent(string component)
        {
            var retVal = string.Empty;

            switch (component)
            {
                case "baclient":
                    retVal = "VSS Requestor";
                    break;

                case "tdpexchange":
                    retVal = "Data Protection for Exchange";
                    break;

                case "tdpsql":
                    retVal = "Data Protection for SQL";
                    break;

                case "ibmvss":
                    retVal = "IBM VSS";
                    break;

                case "ibmxiv":
                    retVal = "IBM XIV";
                    break;

                case "fcm":
                    retVal = "FlashCopy Manager";
                    break;

                case "ps":
                    retVal = "FlashCopy Manager Cmdlets Trace";
                    break;

                default:
                    retVal = "Error - Undefined group.";
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Does nothing for a null or empty name, or when `Files.IsLocked` returns true. Exceptions
        /// are traced and not rethrown.
        /// </summary>
        public void DeleteFile(string filename)
        {
            try
            {
                if (!string.IsNullOrEmpty(filename) && !Files.IsLocked(filename))
                {
                    File.Delete(filename);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Uses the same local/remote choice as `RefreshAsync`. A remote deletion reports problems
        /// only through `Errors`.
        /// </summary>
        public async Task DeleteFileAsync(string filename)
        {
            try
            {
                if (Computer == null || Computer.IsLocalComputer)
                {
                    DeleteFile(filename);
                }

                else
                {
                    await DeleteFileAsyncHelper(filename, Computer.Credential, Computer.Name);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        private async Task DeleteFileAsyncHelper(string filename, PSCredential credential, string computerName)
        {
            try
            {
                var computerNames = new List<string> {computerName};
                // Sends the node type and the file name as two hashtable entries. The file name
                // C:\it's.log becomes 'C:\it''s.log' inside the quotes.
                var piParamNodeType = string.Format("@{{'{0}'='{1}';'{2}'='{3}'}}", "PiParamNodeType", EscapePsSingleQuoted(NodeType), "PiParamConfigFile", EscapePsSingleQuoted(filename));
                var commandText = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiDeleteFile", piParamNodeType);

                var json = await _ps.GetPowerShellResultsAsync(false, false, false, true, commandText, computerNames, credential);

                Errors = json.Item2;
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a single-quoted PowerShell string. A
        /// null value is formatted as an empty string, giving ''.
        /// </summary>
        private static string EscapePsSingleQuoted(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion Private Methods

        #region Private Data Members

        /// <summary>
        /// Folder paths copied by `LoadFolders`. They are null until it runs, and null entries are
        /// skipped when the folders are searched.
        /// </summary>
        private string _FmSnapinFolder;
        private string _FmSnapinProvisioningFolder;
        private string _FmCmdletTraceFolder;
        private string _DpSqlFolder;
        private string _DpExchangeFolder;
        private string _BAClientFolder;
        private string _IbmVssProviderFolder;
        private string _IbmXivProviderFolder;

        /// <summary>
        /// One PowerShell helper per instance, used by the remote refresh and the remote delete.
        /// </summary>
        private readonly PoSh _ps = new PoSh();

        #endregion Private Data Members
    }
}
