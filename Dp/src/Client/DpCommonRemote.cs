/*
 * Runs file, folder, registry, drive, event-log and share-path operations on a named Windows
 * computer. It builds PowerShell command text and executes it through one shared PoSh helper. Most
 * synchronous methods build a token list, put the cmdlet name first, quote tokens with
 * StringUtils, and hand the list to InvokePowerShell, which joins the tokens with spaces and turns
 * reported errors into an RC of -1 with messages; values come back through out parameters beside
 * the returned status. The async methods build similar command text but call the helper directly,
 * return the value itself and leave error records in the Errors property. Exceptions inside the
 * try blocks are traced and swallowed, so callers see defaults such as empty lists, null or false
 * instead of a thrown error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Language;
using System.Threading.Tasks;
using Capability.Contracts.Common;
using Capability.Implementations.Common;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using fm.PowerShellSupport;
using static Valmebex.Diagnostics.Tracing.Tm;

namespace Dp.Client
{
    #region Remote Windows calls

    /// <summary>
    /// Keeps no connection: every call passes the computer and credential anew. The only
    /// per-instance state is the PoSh helper and the Errors list written by the async methods.
    /// </summary>
    public class DpCommonRemote
    {
        /// <summary>
        /// Filled only by the async methods, which return a bare value instead of a status. Each
        /// such call replaces the list whenever the helper returns a result, so read it right after
        /// awaiting the call whose errors you want, before another async call on the same instance.
        /// </summary>
        public List<ErrorRecord> Errors { get; set; }

        /// <summary>
        /// Joins the tokens with single spaces into one command line, e.g. {"Get-ChildItem",
        /// "C:\Temp"} becomes "Get-ChildItem C:\Temp", so each token must already be quoted as
        /// needed. A blank computer name gives an empty target list. Reported errors set RC to -1
        /// and replace Messages, and the output objects are returned either way.
        /// </summary>
        private List<PSObject> InvokePowerShell(string computer, PSCredential credential, out Status status, List<string> parameters)
        {
            var outputObjects = new List<PSObject>();
            // Status starts as success and only the error branch below changes it, so an exception
            // thrown before that check leaves RC at 0 and returns the empty list created above.
            status = new Status { RC = 0, Messages = new List<string>() };
            try
            {
                var cmd = string.Join(" ", parameters.ToArray());
                var computers = new List<string>();
                if (!string.IsNullOrWhiteSpace(computer))
                {
                    computers.Add(computer);
                }
                // Item1 of the helper's result holds the output objects and Item2 the error
                // records.
                var results = _ps.GetPowerShellResults(false, false, false, false, cmd, computers, credential);
                var errors = results.Item2;
                if (errors.Count > 0)
                {
                    status.Messages = _ps.GetErrorMessages(FmString.Error, errors);
                    status.RC = -1;
                }

                outputObjects = results.Item1;
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return outputObjects;
        }

        /// <summary>
        /// One helper instance serves every method here, sync and async alike.
        /// </summary>
        private PoSh _ps = new PoSh();

        // renders a value as a single-quoted PowerShell string literal
        private static string PsLiteral(string value)
        {
            // Uses the PowerShell parser's escaping helper to double embedded single quotes, so
            // O'Brien becomes 'O''Brien'; a null value is treated as an empty string.
            return "'" + CodeGeneration.EscapeSingleQuotedStringContent(value ?? string.Empty) + "'";
        }

        #region File system stuff

        /// <summary>
        /// Splits one Get-ChildItem listing of directory into folder names and file entries holding
        /// name, size and last-access time. The directory token passes through AddPsQuote here, and
        /// the whole list, including this token, passes through it again inside Cmdet_GetChildItem.
        /// Both lists stay empty when the call fails, and directory itself is not modified.
        /// </summary>
        public IStatus GetDirsAndFiles(out List<DpFileInfo> files, out List<DpDirectoryInfo> dirs, ref string directory, string computer, PSCredential credential)
        {
            IStatus status = new Status { RC = 0, Messages = new List<string>() };
            files = new List<DpFileInfo>();
            dirs = new List<DpDirectoryInfo>();
            try
            {
                var parameters = new List<string> {directory};
                parameters = new StringUtils().AddPsQuote(parameters);
                status = Cmdet_GetChildItem(out List<PSObject> items, ref parameters, computer, credential);
                // Type filtering runs before the status check, but its results are only used when
                // RC is 0.
                var fileItems = _ps.GetPsObjectOfType<FileInfo>(items);
                var dirItems = _ps.GetPsObjectOfType<DirectoryInfo>(items);
                if (status.RC == 0 && items != null)
                {
                    // The members are bound dynamically at run time. A member that is missing
                    // throws, the catch traces it, and the lists keep the entries added before
                    // that point.
                    foreach (dynamic dirItem in dirItems)
                    {
                        var dir = new DpDirectoryInfo
                                  {
                                      Name = dirItem.Name
                                  };
                        dirs.Add(dir);
                    }

                    foreach (dynamic fileItem in fileItems)
                    {
                        var file = new DpFileInfo
                                   {
                                       Name = fileItem.Name,
                                       Length = fileItem.Length,
                                       LastAccessTime = fileItem.LastAccessTime
                                   };
                        files.Add(file);
                    }
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return status;
        }

        /// <summary>
        /// Puts the cmdlet name in front of the caller's tokens, quotes the whole list and returns
        /// the raw output objects. Because parameters is passed by ref, the caller's variable ends
        /// up holding the quoted list that includes Get-ChildItem, so passing the same list in
        /// again would put a second cmdlet name in front.
        /// </summary>
        public IStatus Cmdet_GetChildItem(out List<PSObject> items, ref List<string> parameters, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            items = new List<PSObject>();
            try
            {                
                // The cmdlet must be at index 0 for the joined command line to start with it. This
                // insert also changes the caller's original list object in place.
                parameters.Insert(0, "Get-ChildItem");
                parameters = new StringUtils().AddPsQuote(parameters);
                items = InvokePowerShell(computer, credential, out status, parameters);
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return status;
        }

        // get dir()
        public IStatus GetChildItem(out List<string> files, ref List<string> parameters, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            files = new List<string>();

            // The insert and the quoting run outside the try, so a null parameters list throws to
            // the caller instead of being traced.
            parameters.Insert(0, "Get-ChildItem");
            parameters = new StringUtils().AddPsQuote(parameters);
            try
            {
                var items = InvokePowerShell(computer, credential, out status, parameters);
                if (status.RC == 0 && items != null)
                {
                    // Each output object is converted with ToString, giving one string per item in
                    // the order PowerShell emitted them.
                    foreach (dynamic item in items)
                    {
                        string result = item.ToString();
                        files.Add(result);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return status;
        }

        /// <summary>
        /// Only the first element, the path, is trimmed and wrapped by StringUtils.Quoted. Later
        /// elements go into the command text as given, so switches such as -ItemType and their
        /// values must be supplied ready to use. Output objects are discarded and only the status
        /// reports success. An empty list makes the index throw, and the catch traces it.
        /// </summary>
        public IStatus NewItemCmdlet(ref List<string> parameters, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            try
            {
                parameters[0] = StringUtils.Quoted(parameters[0].Trim());
                parameters.Insert(0, "New-Item");
                InvokePowerShell(computer, credential, out status, parameters);
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return status;
        }

        /// <summary>
        /// Same shape as NewItemCmdlet: the path at index 0 is quoted, and later elements, such as
        /// a destination, follow unchanged. The caller's list ends up with Copy-Item at index 0.
        /// </summary>
        public IStatus CopyItemCmdlet(ref List<string> parameters, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            try
            {
                parameters[0] = StringUtils.Quoted(parameters[0].Trim());
                parameters.Insert(0, "Copy-Item");
                InvokePowerShell(computer, credential, out status, parameters);
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return status;
        }

        /// <summary>
        /// Quotes only the path at index 0; further elements, e.g. -Recurse, follow unquoted.
        /// Output is discarded, so the returned status is the only sign of success.
        /// </summary>
        public IStatus RemoveItemCmdlet(ref List<string> parameters, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            try
            {
                parameters[0] = StringUtils.Quoted(parameters[0].Trim());
                parameters.Insert(0, "Remove-Item");
                InvokePowerShell(computer, credential, out status, parameters);
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return status;
        }

        /// <summary>
        /// texists takes the first output value read as a bool. With no output, a failed status or
        /// an exception it stays false, so callers must check the returned status to tell a missing
        /// path from one that could not be checked.
        /// </summary>
        public IStatus TestPathCmdlet(out bool texists, ref List<string> parameters, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            texists = false;
            try
            {
                // The cmdlet is inserted before quoting, so AddPsQuote sees the cmdlet name as
                // well as the path. Cmdet_GetChildItem uses the same order.
                parameters.Insert(0, "Test-Path");
                parameters = new StringUtils().AddPsQuote(parameters);
                var items = InvokePowerShell(computer, credential, out status, parameters);
                if (status.RC == 0 && items != null)
                {
                    var results = _ps.GetBaseObjectList<bool>(items);
                    if (results.Count > 0)
                    {
                        texists = results[0];
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return status;
        }

        /// <summary>
        /// Calls the .NET DriveInfo.GetDrives method as a PowerShell expression on the target and
        /// copies each drive's members into DpDriveInfo. Drives are converted whether or not the
        /// status reports errors, because only a null list is checked.
        /// </summary>
        public IStatus GetDriveInfo(out List<DpDriveInfo> driveInfos, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            driveInfos = new List<DpDriveInfo>();
            try
            {
                var parameters = new List<string>();
                parameters.Add("[system.io.driveinfo]::getdrives()");
                var drives = InvokePowerShell(computer, credential, out status, parameters);
                if (drives != null)
                {
                    foreach (dynamic drive in drives)
                    {
                        // Size members that come back null are stored as 0. DriveType and
                        // RootDirectory are stored as their string forms.
                        var driveInfo = new DpDriveInfo
                                        {
                                            AvailableFreeSpace = drive.AvailableFreeSpace == null ? 0 : drive.AvailableFreeSpace,
                                            DriveFormat = drive.DriveFormat,
                                            DriveType = drive.DriveType.ToString(),
                                            IsReady = drive.IsReady,
                                            Name = drive.Name,
                                            RootDirectory = drive.RootDirectory.ToString(),
                                            TotalFreeSpace = drive.TotalFreeSpace == null? 0 : drive.TotalFreeSpace,
                                            TotalSize = drive.TotalSize == null ? 0 : drive.TotalSize,
                                            VolumeLabel = drive.VolumeLabel
                                        };
                        driveInfos.Add(driveInfo);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(TraceFm, e);
            }
            return status;
        }
        #endregion

        #region get/set registry entry

        /// <summary>
        /// Expects parameters[0] as the registry path and parameters[1] as the value name. The name
        /// is used both for -Name and as the member read from the result, e.g. name Version gives
        /// (Get-ItemProperty -Path &lt;quoted path&gt; -Name 'Version').'Version'. result is the
        /// string form of the first output object.
        /// </summary>
        public IStatus GetRegistryValue(out string result, ref List<string> parameters, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            result = null;
            try
            {
                var regkey = StringUtils.Quoted(parameters[0].Trim());
                // PsLiteral escapes embedded single quotes, so a name like it's becomes 'it''s' in
                // both places it appears in the command.
                var regEntry = PsLiteral(parameters[1].Trim());
                var cmd = string.Format("(Get-ItemProperty -Path {0} -Name {1}).{2}", regkey, regEntry, regEntry);
                var cmds = new List<string>();
                cmds.Add(cmd);
                var items = InvokePowerShell(computer, credential, out status, cmds);
                if (status.RC == 0 && items != null)
                {
                    result = items[0].ToString();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return status;
        }

        /// <summary>
        /// Builds the same command as GetRegistryValue but returns the value directly and puts
        /// error records in Errors instead of a status. The computer name is always added to the
        /// target list, even when null or empty, unlike LoadFileContentAsync. Returns null when the
        /// helper yields no result or an exception is traced.
        /// </summary>
        public async Task<string> GetRegistryValueAsync(List<string> parameters, string computer, PSCredential credential)
        {
            string result = null;
            try
            {
                var regkey = StringUtils.Quoted(parameters[0].Trim());
                var regEntry = PsLiteral(parameters[1].Trim());
                var cmd = string.Format("(Get-ItemProperty -Path {0} -Name {1}).{2}", regkey, regEntry, regEntry);
                var clist = new List<string>();
                clist.Add(computer);
                var results = await _ps.GetPowerShellResultsAsync(false, false, false, false, cmd, clist, credential);
                if (results != null)
                {
                    Errors = results.Item2;
                    // Output objects are unwrapped through GetBaseObjectList before the first one
                    // is converted to a string.
                    var items = _ps.GetBaseObjectList<PSObject>(results.Item1);
                    if (items != null)
                    {
                        result = items[0].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return result;
        }

        /// <summary>
        /// parameters[2] is the new value, wrapped by StringUtils.Quoted without trimming, so
        /// surrounding spaces in the value are kept. result becomes true only when no error record
        /// came back and the helper returned a list.
        /// </summary>
        public IStatus SetRegistryValue(out bool result, ref List<string> parameters, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            result = false;
            try
            {
                var regkey = StringUtils.Quoted(parameters[0].Trim());
                var regEntry = PsLiteral(parameters[1].Trim());
                var regEntryValue = StringUtils.Quoted(parameters[2]);
                var cmd = string.Format("Set-ItemProperty -Path {0} -Name {1} -Value {2}", regkey, regEntry, regEntryValue);
                var cmds = new List<string>();
                cmds.Add(cmd);
                var items = InvokePowerShell(computer, credential, out status, cmds);
                if (status.RC == 0 && items != null)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return status;
        }

        /// <summary>
        /// Creates a registry value, with parameters[3] as an optional property type such as DWord
        /// or String. When the type is missing, null or empty, the -PropertyType switch is left
        /// out. Unlike SetRegistryValue, the value goes through PsLiteral, so it is sent as a
        /// single-quoted string literal.
        /// </summary>
        public IStatus NewRegistryValue(out bool result, ref List<string> parameters, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            result = false;
            try
            {
                var regkey = StringUtils.Quoted(parameters[0].Trim());
                var regEntry = PsLiteral(parameters[1].Trim());
                string regEntryValue = PsLiteral(parameters[2]);
                string regEntrytype = null;
                // The count check lets callers pass only three elements.
                if (parameters.Count > 3 && !string.IsNullOrEmpty(parameters[3]))
                {
                    regEntrytype = PsLiteral(parameters[3]);
                }

                var cmds = new List<string>();
                if (string.IsNullOrEmpty(regEntrytype))
                {
                    cmds.Add(string.Format("New-ItemProperty -Path {0} -Name {1} -Value {2}", regkey, regEntry, regEntryValue));
                }
                else
                {
                    cmds.Add(string.Format("New-ItemProperty -Path {0} -Name {1} -Value {2} -PropertyType {3}", regkey, regEntry, regEntryValue, regEntrytype));
                }

                var items = InvokePowerShell(computer, credential, out status, cmds);
                if (status.RC == 0 && items != null)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return status;
        }

        #endregion // get/set registry entry

        /// <summary>
        /// parameters[0] is the folder and parameters[1] the -Filter pattern, e.g. *.log. The -name
        /// switch makes Get-ChildItem emit names rather than file objects. result stays null on
        /// failure and becomes a possibly empty list on success, so null and empty mean different
        /// things.
        /// </summary>
        public IStatus GetFilesInFolder(out List<string> result, ref List<string> parameters, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            result = null;
            try
            {
                var parms = new List<string>();
                parms.Add("Get-ChildItem");
                parms.Add(parameters[0].Trim());
                parms.Add("-Filter");
                parms.Add(parameters[1].Trim());
                parms.Add("-name");
                parms = new StringUtils().AddPsQuote(parms);
                var items = InvokePowerShell(computer, credential, out status, parms);
                if (status.RC == 0 && items != null)
                {
                    result = new List<string>();
                    foreach (dynamic item in items)
                    {
                        result.Add(item.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return status;
        }

        /// <summary>
        /// Needs at least three elements: path, encoding and tail count. A blank encoding or tail
        /// leaves that switch out. Get-Content emits one object per line, and the lines are joined
        /// with Environment.NewLine, so a tail of 20 returns the last 20 lines as one string.
        /// result stays null on failure.
        /// </summary>
        public IStatus LoadFileContent(out string result, ref List<string> parameters, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            result = null;
            try
            {
                var parms = new List<string>();
                // cat <file>
                parms.Add("Get-Content");
                parms.Add(parameters[0].Trim());

                // add encoding
                if (!string.IsNullOrWhiteSpace(parameters[1]))
                {
                    parms.Add("-Encoding");
                    parms.Add(parameters[1].Trim());
                }
                if (!string.IsNullOrWhiteSpace(parameters[2]))
                {
                    parms.Add("-Tail");
                    parms.Add(parameters[2].Trim());
                }
                parms = new StringUtils().AddPsQuote(parms);

                var items = InvokePowerShell(computer, credential, out status, parms);
                if (status.RC == 0 && items != null)
                {
                    var tmp = new List<string>();
                    foreach (dynamic item in items)
                    {                        
                        tmp.Add(item.ToString());
                    }
                    result = string.Join(Environment.NewLine, tmp.ToArray());
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(TraceFm, e);
            }
            return status;
        }

        /// <summary>
        /// Writes parameters[1] to the file at parameters[0] with -Force, adding -Encoding when
        /// parameters[2] is not blank; all three elements must exist. The content is not trimmed,
        /// so leading and trailing whitespace in the text is kept. result is the string form of the
        /// first object the command emits and stays null when it emits nothing.
        /// </summary>
        public IStatus SaveFileContent(out string result, ref List<string> parameters, string computer, PSCredential credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };
            result = null;
            try
            {
                var parms = new List<string>();
                // set-content -path <file> -value <filecontents>
                parms.Add("Set-Content");
                parms.Add("-Path");
                parms.Add(parameters[0].Trim());
                parms.Add("-Value");
                parms.Add(parameters[1]);
                parms.Add("-Force");

                // add encoding
                if (!string.IsNullOrWhiteSpace(parameters[2]))
                {
                    parms.Add("-Encoding");
                    parms.Add(parameters[2].Trim());
                }
                parms = new StringUtils().AddPsQuote(parms);

                parms[1] = parms[1].Replace("\n", "`r`n");
                parms[1] = parms[1].Replace(Environment.NewLine, "`r`n");
                var items = InvokePowerShell(computer, credential, out status, parms);
                if (status.RC == 0 && items != null)
                {
                    var tmp = _ps.GetBaseObjectList<PSObject>(items);
                    if (tmp.Count > 0)
                    {
                        result = tmp[0].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(TraceFm, e);
            }
            return status;
        }

        // read all content in a file
        public async Task<string> LoadFileContentAsync(string filename, string encoding, uint maxLines, string computer, PSCredential credential)
        {
            string result = null;
            try
            {
                var parms = new List<string>();
                parms.Add("Get-Content");
                parms.Add(filename.Trim());
                if (!string.IsNullOrWhiteSpace(encoding))
                {
                    parms.Add("-Encoding");
                    parms.Add(encoding.Trim());
                }
                // maxLines is unsigned, so only 0 means read the whole file. Any other value keeps
                // just that many trailing lines.
                if (maxLines > 0)
                {
                    parms.Add("-Tail");
                    parms.Add(maxLines.ToString());
                }
                parms = new StringUtils().AddPsQuote(parms);
                var cmd = string.Join(" ", parms);
                var computers = new List<string>();
                // An empty computer name leaves the target list empty. GetRegistryValueAsync and
                // GetEventsAsync add the name without this check.
                if (!string.IsNullOrEmpty(computer))
                {
                    computers.Add(computer);
                }                
                var psResults = await _ps.GetPowerShellResultsAsync(false, false, false, false, cmd, computers, credential);
                if (psResults != null)
                {
                    // Replaced whenever the helper returns a result, so errors from an earlier
                    // call do not linger past a successful one.
                    Errors = psResults.Item2;
                    if (psResults.Item1 != null)
                    {
                        var tmp = new List<string>();
                        foreach (dynamic obj in psResults.Item1)
                        {
                            tmp.Add(obj.ToString());
                        }
                        // Lines are joined in the order Get-Content emitted them. A file with no
                        // lines gives an empty string rather than null.
                        result = string.Join(Environment.NewLine, tmp.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(TraceFm, e);
            }
            return result;
        }

        // save all content to a file
        public async Task SaveFileContentAsync(List<string> parameters, string computer, PSCredential credential)
        {            
            // Builds the same Set-Content command as SaveFileContent, so parameters needs path,
            // content and encoding. Nothing is returned, so the outcome is visible only through
            // Errors or a traced exception.
            try
            {
                var parms = new List<string>();
                // set-content -path <file> -value <filecontents>
                parms.Add("Set-Content");
                parms.Add("-Path");
                parms.Add(parameters[0].Trim());
                parms.Add("-Value");
                parms.Add(parameters[1]);
                parms.Add("-Force");

                // add encoding
                if (!string.IsNullOrWhiteSpace(parameters[2]))
                {
                    parms.Add("-Encoding");
                    parms.Add(parameters[2].Trim());
                }
                parms = new StringUtils().AddPsQuote(parms);
                // for some reason it does not seem to like unix line breaks so make them into windows ones
                parms[1] = parms[1].Replace("\n", "`r`n");
                
                parms[1] = parms[1].Replace(Environment.NewLine, "`r`n");

                // The command text is built here and passed straight to the async helper, so the
                // error-to-status mapping in InvokePowerShell does not apply.
                var cmd = string.Join(" ", parms);
                var computers = new List<string>();
                if (!string.IsNullOrEmpty(computer))
                {
                    computers.Add(computer);
                }
                var psResults = await _ps.GetPowerShellResultsAsync(false, false, false, false, cmd, computers, credential);
                if (psResults != null)
                {
                    Errors = psResults.Item2;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(TraceFm, e);
            }
        }
        #region Events

        /// <summary>
        /// Reads the Windows event log named logName on the target computer and maps each entry to
        /// MyEventLog. after is compared as text with DateTime.MinValue formatted in the current
        /// culture. A match asks only for the newest entry; otherwise every entry after that time
        /// is requested. The caller must format a "no date" value the same way for the first branch
        /// to be taken.
        /// </summary>
        public async Task<List<MyEventLog>> GetEventsAsync(string logName, string after, string computer, PSCredential credential)
        {
            var myEventLogs = new List<MyEventLog>();
            try
            {               
                var cmd = string.Empty;
                // just get most recent event
                if (string.Compare(after, DateTime.MinValue.ToString()) == 0)
                {
                    // -Newest 1 returns just the latest entry.
                    cmd = string.Format("Get-EventLog -LogName {0} -Newest 1", PsLiteral(logName));
                }
                else
                {
                    // get by date
                    var str = new StringUtils().AddPsQuote(after);
                    // The date text goes through AddPsQuote's string overload and is handed to
                    // -After as is.
                    cmd = string.Format("Get-EventLog -LogName {0} -After {1}", PsLiteral(logName), str);                    
                }

                var computers = new List<string>();
                // The name is added even when empty.
                computers.Add(computer);
                var psResults = await _ps.GetPowerShellResultsAsync(false, false, false, false, cmd, computers, credential);

                if (psResults != null)
                {
                    Errors = psResults.Item2;
                    foreach (var result in psResults.Item1)
                    {
                        // Each entry is parsed on its own. An entry with a missing or unparsable
                        // property is traced and skipped, and the rest are still returned.
                        try
                        {
                            var eventLog = new MyEventLog();
                            // EntryType is parsed case-insensitively from its string form, so
                            // error and Error both give EventLogEntryType.Error. TimeGenerated is
                            // kept as text.
                            eventLog.EntryType = (EventLogEntryType)Enum.Parse(typeof(EventLogEntryType), result.Properties["EntryType"].Value.ToString(), true);
                            eventLog.TimeGenerated = result.Properties["TimeGenerated"].Value.ToString();
                            eventLog.Source = result.Properties["Source"].Value.ToString();
                            eventLog.EventID = Convert.ToInt32(result.Properties["EventID"].Value);
                            eventLog.Message = result.Properties["Message"].Value.ToString();
                            myEventLogs.Add(eventLog);
                        }
                        catch (Exception e)
                        {
                            Tm.TraceException(TraceFm, e);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }

            return myEventLogs;
        }
        #endregion

        // translates remote path to hosting server's local path
        public IStatus GetUNCLocalPath(string unc, out string path, string computer, PSCredential  credential)
        {
            var status = new Status { RC = 0, Messages = new List<string>() };            
            path = string.Empty;
            var parameters = new List<string>();
            try
            {
                // For \\server\share1\mydir, GetPathRoot gives \\server\share1, and the last
                // backslash-separated part, share1, is the share name to look up.
                var drive = Path.GetPathRoot(unc).Split(new char[] {'\\'}).Last();
                // compose a new 'unc' where machine name is removed... \\machine\share1\mydir => share1\mydir
                var newUnc = string.Empty;
                // The UNC becomes a file URI whose Segments are "/", "share1/", "mydir". Only
                // segments from index 2 onward are kept, each with its slash turned into a
                // backslash, so newUnc is "mydir\" here, and \\server\share1\a\b gives "a\b\".
                var uri = new Uri(unc);
                var segments = uri.Segments;
                for (int i = 0; i < segments.Length; i++)
                {
                    // segment 0 is '/'
                    // but lets keep 'share name'
                    if (i > 1)
                    {
                        // add rest of the path
                        newUnc = newUnc + segments[i].TrimEnd(new char[]{'/'}) + @"\";
                    }
                }                
                // Single quotes in the share name are doubled because it sits inside a
                // single-quoted literal in the Where-Object filter. The doubled braces are
                // string.Format escapes for the script block braces.
                var cmd = string.Format(@"GET-WMIOBJECT Win32_Share | where-object {{$_.Name -eq '{0}'}}", drive.Replace("'", "''"));                                
                parameters.Add(cmd);
                // data will be on form: \\COMPUTER\<share>\<path> or <drive>:\<path>                
                var items = InvokePowerShell(computer, credential, out status, parameters);
                if (items != null)
                {
                    // Only the first matching share is used. Its local Path, e.g. D:\Data, loses
                    // any trailing backslash before the remainder is added, giving D:\Data\mydir\.
                    // With no match, path stays empty and the status is returned as
                    // InvokePowerShell left it.
                    foreach (dynamic item in items)
                    {                        
                        path = item.Path;
                        // should be filename, but not 100% sure so we just do best effort
                        path = path.TrimEnd(new char [] {'\\'}) + @"\"+newUnc;                        
                        break;
                    }                    
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(TraceFm, ex);
            }
            return status;
        }
    }
    #endregion  // remote windows
}
