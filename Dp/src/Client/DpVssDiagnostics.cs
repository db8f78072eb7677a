/*
 * Collects Volume Shadow Copy diagnostics (volumes, providers, writers and snapshots) and runs
 * persistent, non-persistent and resync snapshot tests against a volume, either on this machine or
 * on another one. Each public entry point checks Computer. When it is null or local, the work is
 * done here: a .cmd file (and, for diskshadow, a .dsh script) is written into
 * Folders.FmSnapinScriptsFolder, run through WinCommand, and its console text is parsed by small
 * line-by-line state machines. Otherwise a "Get-FcmMmcPrivateInfo -Name ..." command is sent
 * through the shared _ps object with the computer's credential, the returned objects are unwrapped
 * into typed lists or an IssueInfo, and the call's error records are kept in Errors. The list
 * getters and the dispatching and remote test methods trace exceptions instead of throwing them;
 * the local Test* methods have no handler of their own.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Threading.Tasks;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Model;
using Valmebex.ProcessUtils;
using Valmebex.Vss;
using Dp.Common;
using fm.PowerShellSupport;
using Valmebex.Resources.Messages;

namespace Dp.Client
{
    /// <summary>
    /// One instance holds one target Computer, the Errors of its most recent remote request, and
    /// one PoSh object in _ps used by every remote call. Local runs write fixed file names into the
    /// scripts folder, so each run overwrites the scripts left by the previous run of the same
    /// kind. Errors is replaced, never appended to, by each remote request that gets a result back,
    /// and local runs leave it untouched.
    /// </summary>
    public class DpVssDiagnostics
    {
        // =================================================================
        //
        // public properties
        // 

        public List<ErrorRecord> Errors { get; set; }
        /// <summary>
        /// Target machine. When it is null or IsLocalComputer is true, every dispatching method
        /// works on this machine. Otherwise the request goes to Computer.Name using
        /// Computer.Credential.
        /// </summary>
        public IComputer Computer { get; set; }


        // =================================================================
        // 
        // constructors
        //
        public DpVssDiagnostics()
        {
        }

        /// <summary>
        /// Sets only Computer. Passing null gives the same local behaviour as the parameterless
        /// constructor.
        /// </summary>
        public DpVssDiagnostics(IComputer Computer)
        {
            this.Computer = Computer;
        }


        // =================================================================
        //
        // public methods
        // 
        public async Task<VssVolumeList> GetVolumeListAsync()
        {
            // Stays null only when the dispatch below throws. Both branches otherwise hand back a
            // list object.
            VssVolumeList vssVolumeList = null;

            try
            {
                // Dispatch rule shared by every public entry point. The local branch calls the
                // synchronous GetVolumeList, so vssadmin runs to completion on the caller's thread
                // before the task is returned; only the remote branch really awaits.
                if ((Computer == null) || (Computer.IsLocalComputer))
                {
                    vssVolumeList = GetVolumeList();
                }
                else
                {
                    // The remote helper never returns null: on failure it returns an empty list,
                    // so a null result here can only come from an exception in this method.
                    vssVolumeList = await GetVolumeListAsyncHelper(Computer.Credential, Computer.Name);
                }
            }
            catch (Exception e)
            {
                // Exceptions from either branch are traced and swallowed, and the method then
                // returns null.
                Tm.TraceException(Tm.TraceFm, e);
            }

            return vssVolumeList;
        }

        /// <summary>
        /// Asks the remote computer for its volumes with "Get-FcmMmcPrivateInfo -Name
        /// PiGetVolumeList", unwraps the returned objects as VssVolume and copies them into a new
        /// list. The returned list is never null, though it may be empty.
        /// </summary>
        private async Task<VssVolumeList> GetVolumeListAsyncHelper(PSCredential credential, string computerName)
        {
            VssVolumeList vssVolumeList = new VssVolumeList();

            try
            {
                // The request takes a list of target names; a one-element list limits it to this
                // computer.
                List<string> computerNames = new List<string> { computerName };
                // The name is inserted at {0}, giving the exact text "Get-FcmMmcPrivateInfo -Name
                // PiGetVolumeList".
                string text = String.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiGetVolumeList");
                // The three false flags, the true flag and the three trailing nulls are passed
                // identically by every remote request in this class. Item1 of the result is
                // unwrapped into objects and Item2 is stored as Errors.
                var results = await _ps.GetPowerShellResultsAsync(false, false, false, true, text,
                    computerNames, credential, null, null, null);
                if (results != null)
                {
                    // Errors is replaced here, so a caller must read it right after the request it
                    // cares about. When results is null, the previous value stays.
                    Errors = results.Item2;
                    // GetBaseObjectList converts the returned output into VssVolume instances. A
                    // null answer leaves the list empty.
                    var volumes = _ps.GetBaseObjectList<VssVolume>(results.Item1);
                    if (volumes != null)
                    {
                        // Copying element by element puts the objects into the VssVolumeList type
                        // the caller expects, rather than returning the helper's list.
                        foreach (var volume in volumes)
                        {
                            vssVolumeList.Add(volume);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On an exception, the list built so far is returned instead of null.
                Tm.TraceException(Tm.TraceFm, e);
            }

            return vssVolumeList;
        }

        /// <summary>
        /// Same dispatch as GetVolumeListAsync, but for VSS providers: locally through a diskshadow
        /// "list providers" script, remotely through PiGetProviderList. Returns null only when the
        /// dispatch throws.
        /// </summary>
        public async Task<VssProviderList> GetProviderListAsync()
        {
            VssProviderList vssProviderList = null;

            try
            {
                if ((Computer == null) || (Computer.IsLocalComputer))
                {
                    vssProviderList = GetProviderList();
                }
                else
                {
                    vssProviderList = await GetProviderListAsyncHelper(Computer.Credential, Computer.Name);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return vssProviderList;
        }

        /// <summary>
        /// Remote counterpart of GetProviderList. Sends "Get-FcmMmcPrivateInfo -Name
        /// PiGetProviderList" and returns a non-null, possibly empty, VssProviderList.
        /// </summary>
        private async Task<VssProviderList> GetProviderListAsyncHelper(PSCredential credential, string computerName)
        {
            VssProviderList vssProviderList = new VssProviderList();

            try
            {
                List<string> computerNames = new List<string> { computerName };
                string text = String.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiGetProviderList");
                // Same fixed flags and nulls as the other remote requests; only the command text
                // differs.
                var results = await _ps.GetPowerShellResultsAsync(false, false, false, true, text,
                    computerNames, credential, null, null, null);
                if (results != null)
                {
                    // Replaces Errors with this request's records; a null result leaves the
                    // previous ones in place.
                    Errors = results.Item2;
                    // Unwraps the returned objects as VssProvider. A null answer adds nothing.
                    var providers = _ps.GetBaseObjectList<VssProvider>(results.Item1);
                    if (providers != null)
                    {
                        foreach (var provider in providers)
                        {
                            vssProviderList.Add(provider);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The partially filled or empty list is still returned after a traced exception.
                Tm.TraceException(Tm.TraceFm, e);
            }

            return vssProviderList;
        }

        /// <summary>
        /// Same dispatch for VSS writers: locally "vssadmin list writers", remotely
        /// PiGetWriterList. Returns null only when the dispatch throws.
        /// </summary>
        public async Task<VssWriterList> GetWriterListAsync()
        {
            VssWriterList vssWriterList = null;

            try
            {
                if ((Computer == null) || (Computer.IsLocalComputer))
                {
                    vssWriterList = GetWriterList();
                }
                else
                {
                    // Remote writers come back as objects, so none of the text parsing used by the
                    // local branch applies to them.
                    vssWriterList = await GetWriterListAsyncHelper(Computer.Credential, Computer.Name);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return vssWriterList;
        }

        /// <summary>
        /// Remote counterpart of GetWriterList. Returns a non-null, possibly empty, VssWriterList
        /// built from "Get-FcmMmcPrivateInfo -Name PiGetWriterList".
        /// </summary>
        private async Task<VssWriterList> GetWriterListAsyncHelper(PSCredential credential, string computerName)
        {
            VssWriterList vssWriterList = new VssWriterList();

            try
            {
                List<string> computerNames = new List<string> { computerName };
                string text = String.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiGetWriterList");
                var results = await _ps.GetPowerShellResultsAsync(false, false, false, true, text,
                    computerNames, credential, null, null, null);
                if (results != null)
                {
                    // Replaces Errors with this request's error records.
                    Errors = results.Item2;
                    // Unwraps the returned objects as VssWriter; null means no writers are added.
                    var writers = _ps.GetBaseObjectList<VssWriter>(results.Item1);
                    if (writers != null)
                    {
                        foreach (var writer in writers)
                        {
                            vssWriterList.Add(writer);
                        }
                    }
                }
            } catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return vssWriterList;
        }

        /// <summary>
        /// Same dispatch for snapshots. The local branch runs two diskshadow scripts (shadows, then
        /// providers for name lookup) and adds a placeholder entry when no snapshot is found. The
        /// remote branch returns whatever objects come back, possibly none.
        /// </summary>
        public async Task<VssSnapshotList> GetSnapshotListAsync()
        {
            VssSnapshotList vssSnapshotList = null;

            try
            {
                if ((Computer == null) || (Computer.IsLocalComputer))
                {
                    vssSnapshotList = GetSnapshotList();
                }
                else
                {
                    vssSnapshotList = await GetSnapshotListAsyncHelper(Computer.Credential, Computer.Name);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return vssSnapshotList;
        }

        /// <summary>
        /// Remote counterpart of GetSnapshotList using PiGetSnapshotList. Unlike the local parser,
        /// it adds no placeholder when the list is empty.
        /// </summary>
        private async Task<VssSnapshotList> GetSnapshotListAsyncHelper(PSCredential credential, string computerName)
        {
            VssSnapshotList vssSnapshotList = new VssSnapshotList();

            try
            {
                List<string> computerNames = new List<string> { computerName };
                string text = String.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiGetSnapshotList");
                var results = await _ps.GetPowerShellResultsAsync(false, false, false, true, text,
                    computerNames, credential, null, null, null);
                if (results != null)
                {
                    // Replaces Errors with this request's error records.
                    Errors = results.Item2;
                    // Unwraps the returned objects as VssSnapshot; null means nothing is added.
                    var snapshots = _ps.GetBaseObjectList<VssSnapshot>(results.Item1);
                    if (snapshots != null)
                    {
                        foreach (var snapshot in snapshots)
                        {
                            vssSnapshotList.Add(snapshot);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return vssSnapshotList;
        }

        /// <summary>
        /// Runs "vssadmin list volumes" on this machine through a generated vssVolumes.cmd and
        /// parses its console output into volumes. The result is null only when something throws
        /// before parsing finishes; otherwise ParseVolumeInfo always supplies a list.
        /// </summary>
        public VssVolumeList GetVolumeList()
        {
            VssVolumeList vssVolumeList = null;

            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // 1. create cmd script to capture volumes information
                string commandText = "vssadmin list volumes";
                // The .cmd file lives in the same scripts folder that is used as working
                // directory, so relative paths used by the script resolve there.
                string fullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder,
                    "vssVolumes.cmd");
                string workingDir = Folders.FmSnapinScriptsFolder;
                // ExecuteScript returns an empty string when the .cmd file is absent after the
                // write attempt, and that parses to an empty list.
                string results = ExecuteScript(commandText, fullPath, workingDir);
                // 2. extract volumes information from results
                vssVolumeList = ParseVolumeInfo(results);

                // The "n/a" text appears only for a null list. The count is used for the trace
                // line alone.
                var count = vssVolumeList != null ? vssVolumeList.Count.ToString() : "n/a";
                Tm.TraceInformation(Tm.TraceFm, "number of volumes found = {0}",
                                    count);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return vssVolumeList;
        }

        /// <summary>
        /// Lists VSS providers on this machine. A one-line diskshadow script ("list providers")
        /// goes into vssListProviders.dsh, a .cmd file runs "diskshadow /s" on it, and the console
        /// output is parsed by ParseProviderInfo. Returns null only when a step throws.
        /// GetSnapshotList also calls this to resolve provider names.
        /// </summary>
        public VssProviderList GetProviderList()
        {
            VssProviderList vssProviderList = null;

            Tm.TraceEnter(Tm.TraceFm);
            try
            {

                // 1. save location to run diskshadow and cmd script
                string workingDir = Folders.FmSnapinScriptsFolder;

                // 2. create diskshadow script to list providers
                string fullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder,
                    "vssListProviders.cmd");
                // The .dsh file is the diskshadow script, and the .cmd file only launches
                // diskshadow on it. Both are overwritten on every call.
                string dshFullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder,
                    "vssListProviders.dsh");
                var builder = new System.Text.StringBuilder();
                builder.AppendLine("list providers");
                // Written with Encoding.Default, the same encoding ExecuteScript uses for the .cmd
                // file, so a quoted path with non-ASCII characters is written consistently in both
                // files.
                System.IO.File.WriteAllText(dshFullPath, builder.ToString(), System.Text.Encoding.Default);

                // 3. create cmd script to write a cmd file to run diskshadow
                string commandText = String.Format("diskshadow /s {0}", dshFullPath.Quoted());

                // 4. execute script
                string results = ExecuteScript(commandText, fullPath, workingDir);

                // 5. extract providers information from results
                vssProviderList = ParseProviderInfo(results);

                // The count of parsed providers goes to the trace only.
                var count = vssProviderList != null ? vssProviderList.Count.ToString() : "n/a";
                Tm.TraceInformation(Tm.TraceFm, "number of providers found = {0}",
                                    count);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return vssProviderList;
        }

        /// <summary>
        /// Runs "vssadmin list writers" on this machine through vssWriters.cmd and parses the
        /// output with ParseWriterInfo. Returns null only when something throws before the parse
        /// result is assigned.
        /// </summary>
        public VssWriterList GetWriterList()
        {
            VssWriterList vssWriterList = null;

            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // 1. create cmd script to capture writers information
                string commandText = "vssadmin list writers";
                // Fixed file name in the scripts folder, overwritten on each call.
                string fullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder,
                    "vssWriters.cmd");
                string workingDir = Folders.FmSnapinScriptsFolder;
                // An empty result string, when the script could not be written, parses to an empty
                // writer list.
                string results = ExecuteScript(commandText, fullPath, workingDir);

                // 2. extract writers information from results
                vssWriterList = ParseWriterInfo(results);

                // The count of parsed writers is traced; "n/a" appears only for a null list.
                var count = vssWriterList != null ? vssWriterList.Count.ToString() : "n/a";
                Tm.TraceInformation(Tm.TraceFm, "number of writers found = {0}",
                                    count);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return vssWriterList;
        }

        /// <summary>
        /// Lists snapshots on this machine. Writes "list shadows all" into vssListShadows.dsh, runs
        /// diskshadow on it through vssListShadows.cmd, and parses the output. ParseSnapshotInfo
        /// also runs GetProviderList, so one call launches diskshadow twice.
        /// </summary>
        public VssSnapshotList GetSnapshotList()
        {
            VssSnapshotList vssSnapshotList = null;

            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                // 1. save location to run diskshadow and cmd script
                string workingDir = Folders.FmSnapinScriptsFolder;

                // 2. create diskshadow script to list shadows
                string fullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder,
                    "vssListShadows.cmd");
                // Separate .dsh and .cmd names from the provider listing, so the nested
                // GetProviderList call inside ParseSnapshotInfo does not overwrite these files.
                string dshFullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder,
                    "vssListShadows.dsh");
                var builder = new System.Text.StringBuilder();
                builder.AppendLine("list shadows all");
                // Same encoding as the .cmd file written by ExecuteScript.
                System.IO.File.WriteAllText(dshFullPath, builder.ToString(), System.Text.Encoding.Default);

                // 3. create cmd script to write a cmd file to run diskshadow
                string commandText = String.Format("diskshadow /s {0}", dshFullPath.Quoted());

                // 4. execute script
                string results = ExecuteScript(commandText, fullPath, workingDir);

                // 5. extract snapshots information from results
                vssSnapshotList = ParseSnapshotInfo(results);

                // The count includes the placeholder entry that ParseSnapshotInfo adds when no
                // snapshot was parsed.
                var count = vssSnapshotList != null ? vssSnapshotList.Count.ToString() : "n/a";
                Tm.TraceInformation(Tm.TraceFm, "number of snapshots found = {0}",
                                    count);
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return vssSnapshotList;
        }

        /// <summary>
        /// Writes a two-line .cmd file (a chcp line, then the given command), runs it from
        /// workingDir through WinCommand, and returns the command's Output text. The return code is
        /// traced but not acted on, and the command's Errors text is not read here. It is used by
        /// the four list getters.
        /// </summary>
        private string ExecuteScript(string text, string fullPath, string workingDir)
        {
            // Remains empty when the script file does not exist after the write attempt, so the
            // parsers then produce empty lists.
            string results = string.Empty;

            Tm.TraceEnter(Tm.TraceFm);
            Tm.TraceInformation(Tm.TraceFm, "command to execute: '{0}'", text);
            Tm.TraceInformation(Tm.TraceFm, "full path         : '{0}'", fullPath);

            // write command to script
            try
            {
                // FileMode.Create truncates an existing file of the same name, so nothing from a
                // previous longer script survives.
                using (var stream = new System.IO.FileStream(fullPath, System.IO.FileMode.Create))
                {
                    // use current system default ANSI code page to write all Unicode characters not
                    // supported by cmd.exe; command will default to CodePage 437
                    using (var writer = new System.IO.StreamWriter(stream, System.Text.Encoding.Default))
                    {
                        // set cmd.exe code page to the system default ANSI code page
                        string chcp = String.Format(@"chcp {0}", System.Text.Encoding.Default.CodePage);
                        // Example: with an active ANSI code page of 1252, the first script line is
                        // "chcp 1252".
                        Tm.TraceInformation(Tm.TraceFm, "chcp command: '{0}'", chcp);
                        writer.WriteLine(chcp);

                        // now write the command
                        writer.WriteLine(text);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            // invoke command
            if (System.IO.File.Exists(fullPath))
            {
                // Runs the generated .cmd with the scripts folder as working directory. Output is
                // the text handed back for parsing.
                var command = new WinCommand() { Cmd = fullPath, WorkingDir = workingDir };
                // The return code is only traced, so a failing tool still has whatever text it
                // produced parsed.
                var rc = command.Execute();
                results = command.Output;

                // Both the code and the full output are traced, which is the main way to see raw
                // tool output when a parse yields nothing.
                Tm.TraceInformation(Tm.TraceFm, "execute script rc = {0}", rc);
                Tm.TraceInformation(Tm.TraceFm, "execute script result: \n{0}",
                    results);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return results;
        }

        /// <summary>
        /// Turns "vssadmin list volumes" text into VssVolume entries with a small state machine.
        /// Everything up to the first line containing "(C)" is skipped. After that, non-blank lines
        /// are read in pairs, path first and name second, and each value is taken after the first
        /// colon by GetValue. Paths starting with "\\?" are left out.
        /// </summary>
        private VssVolumeList ParseVolumeInfo(string results)
        {
            VssVolumeList vssVolumeList = new VssVolumeList();

            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                int i = 0;
                string path = string.Empty;
                string name = string.Empty;
                // Carriage returns become spaces and the text is split on line feeds, so "a\r\nb"
                // becomes "a " and "b"; the later Trim calls remove the extra space.
                results = results.Replace('\r', ' ');
                var lines = results.Split('\n');
                var count = lines != null ? lines.Length.ToString() : "n/a";
                Tm.TraceInformation(Tm.TraceFm, "number of lines = {0}",
                                    count);

                // Blank lines are skipped without changing state, so a pair may be separated by
                // blank lines and still match up.
                StateVolumes state = StateVolumes.start;
                foreach (string line in lines)
                {
                    i++; // handy for knowing what line you're on
                    if (line.Trim().Length > 0)
                        switch (state)
                        {
                            case StateVolumes.end:
                                break;
                            // Header lines are ignored until one containing "(C)" appears. If none
                            // does, no volume is ever produced.
                            case StateVolumes.start:
                                if (line.Trim().Contains("(C)"))
                                    state = StateVolumes.path;
                                break;
                            // Example: "Volume path: C:\" followed by "Volume name:
                            // \\?\Volume{...}\" gives VolumePath "C:\" and VolumeName
                            // "\\?\Volume{...}\".
                            case StateVolumes.path:
                                path = GetValue(line);
                                state = StateVolumes.name;
                                break;
                            case StateVolumes.name:
                                name = GetValue(line);
                                // note: system volumes have around of "\\?" as part of their path
                                //       however, they do not support backup via image or file system
                                //       we will not add them to our list of volumes
                                if (!path.Trim().StartsWith(@"\\?"))
                                {
                                    // Only the path is tested against "\\?", so a name in that
                                    // form, as in the example above, does not exclude the entry.
                                    var volume = new VssVolume()
                                    {
                                        VolumeName = name,
                                        VolumePath = path
                                    };
                                    vssVolumeList.Add(volume);
                                }

                                // Returns to path so the next non-blank line starts a new pair. A
                                // trailing unpaired line is stored as a path but never emitted.
                                state = StateVolumes.path;
                                break;
                        }
                }
            }
            catch (Exception e)
            {
                // Volumes added before an exception are still returned.
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return vssVolumeList;
        }

        /// <summary>
        /// Turns diskshadow "list providers" text into VssProvider entries. Each block starts at a
        /// line whose trimmed text begins with "*", and its value after the first colon becomes Id.
        /// The next three non-blank lines are taken in order as type, name and version, then one
        /// more non-blank line is consumed before waiting for the next "*" line.
        /// </summary>
        private VssProviderList ParseProviderInfo(string results)
        {
            VssProviderList vssProviderList = new VssProviderList();

            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                int i = 0;
                string id = string.Empty;
                string type = string.Empty;
                string name = string.Empty;
                string version = string.Empty;
                string clsid = string.Empty;
                results = results.Replace('\r', ' ');
                var lines = results.Split('\n');
                var count = lines != null ? lines.Length.ToString() : "n/a";
                Tm.TraceInformation(Tm.TraceFm, "number of lines = {0}",
                                    count);

                StateProviders state = StateProviders.start;
                foreach (string line in lines)
                {
                    i++; // handy for knowing what line you're on
                    if (line.Trim().Length > 0)
                        switch (state)
                        {
                            case StateProviders.end:
                                break;
                            case StateProviders.start:
                                // Lines before the first "*" line, such as tool banners, are
                                // ignored.
                                if (line.Trim().StartsWith("*"))
                                {
                                    id = GetValue(line);
                                    state = StateProviders.type;
                                }
                                break;
                            // Fields are taken by position, not by label, so the tool must print
                            // them in exactly this order.
                            case StateProviders.type:
                                type = GetValue(line);
                                state = StateProviders.name;
                                break;
                            case StateProviders.name:
                                name = GetValue(line);
                                state = StateProviders.version;
                                break;
                            case StateProviders.version:
                                version = GetValue(line);
                                // Example: "* Provider ID: {...}", "Provider type: System",
                                // "Provider name: X", "Provider version: 1.0" gives Id "{...}",
                                // Type "System", Name "X", Version "1.0".
                                var provider = new VssProvider()
                                {
                                    Name = name,
                                    Type = type,
                                    Id = id,
                                    Version = version
                                };
                                // The provider is added as soon as the version line is read,
                                // before the line that follows it.
                                vssProviderList.Add(provider);
                                state = StateProviders.CLSID;
                                break;
                            // The line after the version is consumed without being stored, then
                            // the parser waits for the next "*" line.
                            case StateProviders.CLSID:
                                state = StateProviders.start;
                                break;
                        }
                }
            }
            catch (Exception e)
            {
                // Providers parsed before an exception are still returned.
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return vssProviderList;
        }

        /// <summary>
        /// Turns "vssadmin list writers" text into VssWriter entries. After the first line
        /// containing "(C)", non-blank lines are read in fixed cycles of five (name, id, instance,
        /// state, last error), each value taken after its first colon.
        /// </summary>
        private VssWriterList ParseWriterInfo(string results)
        {
            VssWriterList vssWriterList = new VssWriterList();

            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                int i = 0;
                results = results.Replace('\r', ' ');
                var lines = results.Split('\n');
                string name = string.Empty;
                string id = string.Empty;
                string instance = string.Empty;
                string state = string.Empty;
                string error = string.Empty;
                var count = lines != null ? lines.Length.ToString() : "n/a";
                Tm.TraceInformation(Tm.TraceFm, "number of lines = {0}",
                                    count);

                StateWriters stateWriter = StateWriters.start;
                foreach (string line in lines)
                {
                    i++; // handy for knowing what line you're on
                    if (line.Trim().Length > 0)
                        switch (stateWriter)
                        {
                            case StateWriters.end:
                                break;
                            case StateWriters.start:
                                // Header lines up to the first one containing "(C)" are skipped.
                                if (line.Trim().Contains("(C)"))
                                {
                                    stateWriter = StateWriters.name;
                                }
                                break;
                            // The cycle begins here for every writer. A block with more or fewer
                            // than five non-blank lines shifts all later fields.
                            case StateWriters.name:
                                name = GetValue(line);
                                stateWriter = StateWriters.id;
                                break;
                            case StateWriters.id:
                                id = GetValue(line);
                                stateWriter = StateWriters.instance;
                                break;
                            case StateWriters.instance:
                                // The instance value is read so the five-line cycle stays aligned;
                                // VssWriter receives only Name, Id, State and LastError.
                                instance = GetValue(line);
                                stateWriter = StateWriters.state;
                                break;
                            case StateWriters.state:
                                state = GetValue(line);
                                stateWriter = StateWriters.lastError;
                                break;
                            case StateWriters.lastError:
                                error = GetValue(line);
                                // Example cycle: "Writer name: 'X'", "Writer Id: {...}", "Writer
                                // Instance Id: {...}", "State: [1] Stable", "Last error: No error"
                                // gives Name "'X'", State "[1] Stable", LastError "No error".
                                var writer = new VssWriter()
                                {
                                    Name = name,
                                    Id = id,
                                    State = state,
                                    LastError = error
                                };
                                vssWriterList.Add(writer);
                                // Returns straight to name, with no header check, for the next
                                // writer.
                                stateWriter = StateWriters.name;
                                break;
                            default:
                                break;
                        }
                }
            }
            catch (Exception e)
            {
                // Writers parsed before an exception are still returned.
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return vssWriterList;
        }

        /// <summary>
        /// Turns diskshadow "list shadows all" text into VssSnapshot entries. A block starts at a
        /// line whose trimmed text begins with "*", whose ID is taken after "=". A fixed sequence
        /// of non-blank lines follows, two of which are skipped, and the block ends with the
        /// attributes line. Provider IDs are mapped to names using a fresh local provider listing.
        /// When nothing is parsed, a single placeholder entry is returned.
        /// </summary>
        private VssSnapshotList ParseSnapshotInfo(string results)
        {
            VssSnapshotList vssSnapshotList = new VssSnapshotList();

            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                int i = 0;
                results = results.Replace('\r', ' ');
                var lines = results.Split('\n');
                string shadowCopySetId = null;
                string shadowCopyId = null;
                string creationTime = null;
                string originalVolume = null;
                string shadowCopyVolume = null;
                string originatingMachine = null;
                string serviceMachine = null;
                string provider = null;
                string providerId = null;
                string type = null;
                string attributes = null;
                // Launches a complete local GetProviderList, another diskshadow run, before
                // parsing, so that each snapshot's provider ID can be shown as a provider name.
                var vssProviderList = GetProviderList();
                var count = lines != null ? lines.Length.ToString() : "n/a";
                Tm.TraceInformation(Tm.TraceFm, "number of lines = {0}",
                                    count);

                StateShadowCopies stateShadowCopy = StateShadowCopies.start;
                foreach (string line in lines)
                {
                    i++; // handy for knowing what line you're on
                    if (line.Trim().Length > 0)
                        switch (stateShadowCopy)
                        {
                            case StateShadowCopies.end:
                                break;
                            case StateShadowCopies.start:
                                // Lines before the first "*" line are ignored.
                                if (line.Trim().StartsWith("*"))
                                {
                                    // This line's value is taken after the first "=" rather than
                                    // after a colon.
                                    shadowCopyId = GetCopyIdValue(line);
                                    stateShadowCopy = StateShadowCopies.shadowCopySetId;
                                }
                                break;
                            // The next non-blank line after the ID line holds the shadow copy set
                            // ID.
                            case StateShadowCopies.shadowCopySetId:
                                shadowCopySetId = GetValue(line);
                                stateShadowCopy = StateShadowCopies.originalCount;
                                break;
                            // The line after the set ID is consumed without being stored.
                            case StateShadowCopies.originalCount:
                                stateShadowCopy = StateShadowCopies.originalVolume;
                                break;
                            // The following five non-blank lines are read in order as original
                            // volume, creation time, shadow copy volume, originating machine and
                            // service machine.
                            case StateShadowCopies.originalVolume:
                                originalVolume = GetValue(line);
                                stateShadowCopy = StateShadowCopies.creationTime;
                                break;
                            case StateShadowCopies.creationTime:
                                creationTime = GetValue(line);
                                stateShadowCopy = StateShadowCopies.shadowCopyVolume;
                                break;
                            case StateShadowCopies.shadowCopyVolume:
                                shadowCopyVolume = GetValue(line);
                                stateShadowCopy = StateShadowCopies.originatingMachine;
                                break;
                            case StateShadowCopies.originatingMachine:
                                originatingMachine = GetValue(line);
                                stateShadowCopy = StateShadowCopies.serviceMachine;
                                break;
                            case StateShadowCopies.serviceMachine:
                                serviceMachine = GetValue(line);
                                stateShadowCopy = StateShadowCopies.type;
                                break;
                            // The non-blank line after the service machine is consumed without
                            // being stored.
                            case StateShadowCopies.type:
                                stateShadowCopy = StateShadowCopies.providerId;
                                break;
                            // The line after that holds the provider ID, used below for the name
                            // lookup.
                            case StateShadowCopies.providerId:
                                providerId = GetValue(line);
                                stateShadowCopy = StateShadowCopies.attributes;
                                break;
                            // The attributes line closes the block. Each field is taken by
                            // position, so the tool must keep this exact line order.
                            case StateShadowCopies.attributes:
                                attributes = GetValue(line);
                                foreach (var p in vssProviderList)
                                {
                                    // Exact, case-sensitive comparison with each provider's Id;
                                    // the first match supplies the name.
                                    if (providerId.Equals(p.Id))
                                    {
                                        provider = p.Name;
                                        break;
                                    }
                                }
                                var shadowcopy = new VssSnapshot()
                                {
                                    ShadowCopySetId = shadowCopySetId,
                                    CreationTime = creationTime,
                                    ShadowCopyId = shadowCopyId,
                                    OriginalVolume = originalVolume,
                                    ShadowCopyVolume = shadowCopyVolume,
                                    OriginatingMachine = originatingMachine,
                                    ServiceMachine = serviceMachine,
                                    Provider = provider,
                                    Type = type,
                                    Attributes = attributes
                                };
                                // The snapshot is added only when the attributes line is reached,
                                // so a truncated final block is dropped.
                                vssSnapshotList.Add(shadowcopy);
                                // Returns to start so the next "*" line opens a new block.
                                stateShadowCopy = StateShadowCopies.start;
                                break;
                        }
                }

                // When no block was parsed, one entry whose CreationTime carries the
                // NoSnapshotsDetected text is returned, so this list is empty only when an
                // exception skips this step.
                if (vssSnapshotList.Count == 0)
                {
                    vssSnapshotList.Add(new VssSnapshot()
                    {
                        CreationTime = FmString.NoSnapshotsDetected
                    });
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);

            return vssSnapshotList;
        }

        /// <summary>
        /// Returns the trimmed text after the first colon, or "" for a blank line or one without a
        /// colon. Example: "   Volume path: C:\" gives "C:\". Only the first colon splits, so
        /// "Time: 10:15" gives "10:15".
        /// </summary>
        private static string GetValue(String line)
        {
            string value = string.Empty;

            if (line.Trim().Length > 0)
            {
                int i = line.IndexOf(":");
                if (-1 != i)
                {
                    value = line.Substring(i + 1).Trim();
                }
            }

            return value;
        }

        /// <summary>
        /// Same as GetValue but splits at the first "=". Example: "* Shadow copy ID = {...}" gives
        /// "{...}".
        /// </summary>
        private static string GetCopyIdValue(String line)
        {
            string value = string.Empty;

            if (line.Trim().Length > 0)
            {
                int i = line.IndexOf("=");
                if (-1 != i)
                {
                    value = line.Substring(i + 1).Trim();
                }
            }

            return value;
        }

        // escape a value for use inside a PowerShell single-quoted string
        private static string QuotePsValue(string value)
        {
            // Doubles every single quote, so "it's" becomes "it''s". Null passes through, and
            // String.Format then inserts it as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Synchronous dispatch for the persistent snapshot test. Runs TestPersistentSnapshot
        /// locally or the credentialed overload remotely. A null result means the test passed or an
        /// exception was traced here.
        /// </summary>
        public IssueInfo TestPersistentSnapshotHelper(string volume)
        {
            IssueInfo issueInfo = null;

            try
            {
                if ((Computer == null) || (Computer.IsLocalComputer))
                {
                    issueInfo = TestPersistentSnapshot(volume);
                }
                else
                {
                    issueInfo = TestPersistentSnapshotHelper(volume, Computer.Credential,
                        Computer.Name);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return issueInfo;
        }

        /// <summary>
        /// Asynchronous version of the same dispatch. The local branch still runs diskshadow
        /// synchronously before the task completes.
        /// </summary>
        public async Task<IssueInfo> TestPersistentSnapshotAsync(string volume)
        {
            IssueInfo issueInfo = null;

            try
            {
                if ((Computer == null) || (Computer.IsLocalComputer))
                {
                    issueInfo = TestPersistentSnapshot(volume);
                }
                else
                {
                    issueInfo = await TestPersistentSnapshotAsyncHelper(volume, Computer.Credential,
                        Computer.Name);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return issueInfo;
        }

        /// <summary>
        /// The issue a remote test returned: only the first object the remote call wrote is used.
        /// A passed remote test writes no object (null); a failed call leaves its errors.
        /// </summary>
        private IssueInfo RemoteTestIssue(List<IssueInfo> issueInfoList)
        {
            // Only the first returned object is used, even if several came back.
            if (issueInfoList != null && issueInfoList.Count > 0)
                return issueInfoList[0];
            // Reports only the first error record's text, with the standard "examine output"
            // resolution.
            if (Errors.Count > 0)
                return new IssueInfo() { Issue = Errors[0].ToString(), Resolution = FmString.ExamineOutputForErrors };
            return null;
        }

        /// <summary>
        /// Sends the persistent test to the remote computer and interprets the reply through
        /// RemoteTestIssue. Unlike the non-persistent and resync helpers, an exception here becomes
        /// an IssueInfo carrying the exception message, so the caller sees a failure rather than
        /// null.
        /// </summary>
        private async Task<IssueInfo> TestPersistentSnapshotAsyncHelper(string volume, PSCredential credential,
            string computerName)
        {
            IssueInfo issueInfo = null;

            try
            {
                List<string> computerNames = new List<string> { computerName };
                // Builds a PowerShell hashtable literal; "{{" and "}}" are format escapes for the
                // braces. Example: volume "C:" gives "@{'PiParamVolume'='C:'}", and the full
                // command becomes "Get-FcmMmcPrivateInfo -Name PiTestPersistentSnapshot
                // -Parameters @{'PiParamVolume'='C:'}".
                string parametersAsXml = String.Format(@"@{{'{0}'='{1}'}}",
                    "PiParamVolume", QuotePsValue(volume));
                string text = String.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}",
                    "PiTestPersistentSnapshot", parametersAsXml);
                var results = await _ps.GetPowerShellResultsAsync(false, false, false, true, text,
                    computerNames, credential, null, null, null);
                // Errors must be set before RemoteTestIssue runs, because it falls back to Errors
                // when no object came back.
                Errors = results.Item2;
                issueInfo = RemoteTestIssue(_ps.GetBaseObjectList<IssueInfo>(results.Item1));
            }
            catch (Exception e)
            {
                // The exception message becomes the Issue, so a failed request is reported as a
                // failed test.
                Tm.TraceException(Tm.TraceFm, e);
                issueInfo = new IssueInfo()
                {
                    Issue = e.Message,
                    Resolution = FmString.ExamineOutputForErrors
                };
            }

            return issueInfo;
        }

        /// <summary>
        /// Blocking twin of TestPersistentSnapshotAsyncHelper, using GetPowerShellResults instead
        /// of the async call. It builds the same command and maps exceptions to an IssueInfo in the
        /// same way.
        /// </summary>
        private IssueInfo TestPersistentSnapshotHelper(string volume, PSCredential credential,
            string computerName)
        {
            IssueInfo issueInfo = null;

            try
            {
                List<string> computerNames = new List<string> { computerName };
                string parametersAsXml = String.Format(@"@{{'{0}'='{1}'}}",
                    "PiParamVolume", QuotePsValue(volume));
                string text = String.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}",
                    "PiTestPersistentSnapshot", parametersAsXml);
                var results = _ps.GetPowerShellResults(false, false, false, true, text,
                    computerNames, credential, null, null, null);
                Errors = results.Item2;
                // Same interpretation as the async helper: the first object, otherwise the first
                // error record, otherwise null for a pass.
                issueInfo = RemoteTestIssue(_ps.GetBaseObjectList<IssueInfo>(results.Item1));
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                issueInfo = new IssueInfo()
                {
                    Issue = e.Message,
                    Resolution = FmString.ExamineOutputForErrors
                };
            }

            return issueInfo;
        }

        /// <summary>
        /// Synchronous dispatch for the non-persistent (volatile context) test. Returns null when
        /// the test passes or when an exception is traced here.
        /// </summary>
        public IssueInfo TestNonPersistentSnapshotHelper(string volume)
        {
            IssueInfo issueInfo = null;

            try
            {
                if ((Computer == null) || (Computer.IsLocalComputer))
                {
                    issueInfo = TestNonPersistentSnapshot(volume);
                }
                else
                {
                    issueInfo = TestNonPersistentSnapshotHelper(volume, Computer.Credential,
                        Computer.Name);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return issueInfo;
        }

        /// <summary>
        /// Asynchronous dispatch for the non-persistent test. The local branch completes
        /// synchronously.
        /// </summary>
        public async Task<IssueInfo> TestNonPersistentSnapshotAsync(string volume)
        {
            IssueInfo issueInfo = null;

            try
            {
                if ((Computer == null) || (Computer.IsLocalComputer))
                {
                    issueInfo = TestNonPersistentSnapshot(volume);
                }
                else
                {
                    issueInfo = await TestNonPersistentSnapshotAsyncHelper(volume, Computer.Credential,
                        Computer.Name);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return issueInfo;
        }

        /// <summary>
        /// Sends "Get-FcmMmcPrivateInfo -Name PiTestNonPersistentSnapshot" with the quoted volume
        /// as parameter and interprets the reply through RemoteTestIssue.
        /// </summary>
        private async Task<IssueInfo> TestNonPersistentSnapshotAsyncHelper(string volume, PSCredential credential,
            string computerName)
        {
            IssueInfo issueInfo = null;

            try
            {
                List<string> computerNames = new List<string> { computerName };
                // Same hashtable form as the persistent test, e.g. "@{'PiParamVolume'='C:'}".
                string parametersAsXml = String.Format(@"@{{'{0}'='{1}'}}",
                    "PiParamVolume", QuotePsValue(volume));
                string text = String.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}",
                    "PiTestNonPersistentSnapshot", parametersAsXml);
                var results = await _ps.GetPowerShellResultsAsync(false, false, false, true, text,
                    computerNames, credential, null, null, null);
                Errors = results.Item2;
                issueInfo = RemoteTestIssue(_ps.GetBaseObjectList<IssueInfo>(results.Item1));
            }
            catch (Exception e)
            {
                // Exceptions are traced only, and issueInfo stays at its starting null.
                Tm.TraceException(Tm.TraceFm, e);
            }

            return issueInfo;
        }

        /// <summary>
        /// Blocking twin of the non-persistent async helper. Exceptions are traced and null is
        /// returned.
        /// </summary>
        private IssueInfo TestNonPersistentSnapshotHelper(string volume, PSCredential credential,
            string computerName)
        {
            IssueInfo issueInfo = null;

            try
            {
                List<string> computerNames = new List<string> { computerName };
                string parametersAsXml = String.Format(@"@{{'{0}'='{1}'}}",
                    "PiParamVolume", QuotePsValue(volume));
                string text = String.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}",
                    "PiTestNonPersistentSnapshot", parametersAsXml);
                var results = _ps.GetPowerShellResults(false, false, false, true, text,
                    computerNames, credential, null, null, null);
                Errors = results.Item2;
                issueInfo = RemoteTestIssue(_ps.GetBaseObjectList<IssueInfo>(results.Item1));
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return issueInfo;
        }

        /// <summary>
        /// Synchronous dispatch for the resync test. Returns null when the test passes or when an
        /// exception is traced here.
        /// </summary>
        public IssueInfo TestResyncSnapshotHelper(string volume)
        {
            IssueInfo issueInfo = null;

            try
            {
                if ((Computer == null) || (Computer.IsLocalComputer))
                {   
                    issueInfo = TestResyncSnapshot(volume);
                }
                else
                {
                    issueInfo = TestResyncSnapshotHelper(volume, Computer.Credential,
                        Computer.Name);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return issueInfo;
        }

        /// <summary>
        /// Asynchronous dispatch for the resync test. The local branch runs the whole diskshadow
        /// backup-and-restore script synchronously.
        /// </summary>
        public async Task<IssueInfo> TestResyncSnapshotAsync(string volume)
        {
            IssueInfo issueInfo = null;

            try
            {
                if ((Computer == null) || (Computer.IsLocalComputer))
                {
                    issueInfo = TestResyncSnapshot(volume);
                }
                else
                {
                    issueInfo = await TestResyncSnapshotAsyncHelper(volume, Computer.Credential,
                        Computer.Name);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return issueInfo;
        }

        /// <summary>
        /// Sends "Get-FcmMmcPrivateInfo -Name PiTestResyncSnapshot" with the quoted volume and
        /// interprets the reply through RemoteTestIssue. Exceptions are traced and null is
        /// returned.
        /// </summary>
        private async Task<IssueInfo> TestResyncSnapshotAsyncHelper(string volume, PSCredential credential,
            string computerName)
        {
            IssueInfo issueInfo = null;

            try
            {
                List<string> computerNames = new List<string> { computerName };
                string parametersAsXml = String.Format(@"@{{'{0}'='{1}'}}",
                    "PiParamVolume", QuotePsValue(volume));
                string text = String.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}",
                    "PiTestResyncSnapshot", parametersAsXml);
                var results = await _ps.GetPowerShellResultsAsync(false, false, false, true, text,
                    computerNames, credential, null, null, null);
                Errors = results.Item2;
                issueInfo = RemoteTestIssue(_ps.GetBaseObjectList<IssueInfo>(results.Item1));
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return issueInfo;
        }

        /// <summary>
        /// Blocking twin of the resync async helper, with the same command and reply handling.
        /// </summary>
        private IssueInfo TestResyncSnapshotHelper(string volume, PSCredential credential,
            string computerName)
        {
            IssueInfo issueInfo = null;

            try
            {
                List<string> computerNames = new List<string> { computerName };
                string parametersAsXml = String.Format(@"@{{'{0}'='{1}'}}",
                    "PiParamVolume", QuotePsValue(volume));
                string text = String.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}",
                    "PiTestResyncSnapshot", parametersAsXml);
                var results = _ps.GetPowerShellResults(false, false, false, true, text,
                    computerNames, credential, null, null, null);
                Errors = results.Item2;
                issueInfo = RemoteTestIssue(_ps.GetBaseObjectList<IssueInfo>(results.Item1));
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return issueInfo;
        }

        /// <summary>
        /// Runs a diskshadow script that creates a persistent snapshot of the volume and deletes it
        /// again. Returns the command's Errors text as an issue if there was any, otherwise the
        /// result of checking the output, where null means success. There is no exception handler
        /// here: failures writing the .dsh file propagate to the caller, and the dispatchers above
        /// trace them.
        /// </summary>
        public IssueInfo TestPersistentSnapshot(string volume)
        {
            string output = null;

            // 1. save location to run diskshadow and cmd script
            string workingDir = Folders.FmSnapinScriptsFolder;

            // 2. create diskshadow script to create a snapshot
            string fullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder,
                "PersistentSnapshotTest.cmd");
            string dshFullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder,
                "PersistentSnapshotTest.dsh");
            var builder = new System.Text.StringBuilder();
            // The volume text goes into the script as given, e.g. "add volume C:".
            builder.AppendFormat("add volume {0}{1}", volume, Environment.NewLine);
            builder.AppendLine("set context persistent");
            builder.AppendLine("create");
            // Deletes the shadow set just created, referenced through the %VSS_SHADOW_SET%
            // variable, within the same script run.
            builder.AppendLine("delete shadows set %VSS_SHADOW_SET%");
            // The script ends with reset; ValidateOutput looks for a line containing "-> reset" to
            // judge the run.
            builder.AppendLine("reset");
            System.IO.File.WriteAllText(dshFullPath, builder.ToString(), System.Text.Encoding.Default);

            // 3. create cmd script to write a cmd file to run diskshadow
            string commandText = String.Format("diskshadow /s {0}", dshFullPath.Quoted());

            // 4. execute script
            var issueInfo = ExecuteScript(commandText, fullPath, workingDir, ref output);

            // 5. if no issues encountered, analyze output of diskshadow script to determine
            //    if snapshot was created
            if (issueInfo == null)
            {
                // Output is analysed only when the command produced no Errors text; any such text
                // already counts as the failure.
                issueInfo = AnalyzePersistentOutput(output);
            }

            return issueInfo;
        }

        /// <summary>
        /// Same test as TestPersistentSnapshot, except that the snapshot is created in the volatile
        /// context, with its own .dsh and .cmd file names.
        /// </summary>
        public IssueInfo TestNonPersistentSnapshot(string volume)
        {
            string output = null;

            // 1. save location to run diskshadow and cmd script
            string workingDir = Folders.FmSnapinScriptsFolder;

            // 2. create diskshadow script to create a snapshot
            string fullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder,
                "NonPersistentSnapshotTest.cmd");
            string dshFullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder,
                "NonPersistentSnapshotTest.dsh");
            var builder = new System.Text.StringBuilder();
            builder.AppendFormat("add volume {0}{1}", volume, Environment.NewLine);
            // The context line is the only difference in the script from the persistent test.
            builder.AppendLine("set context volatile");
            builder.AppendLine("create");
            builder.AppendLine("delete shadows set %VSS_SHADOW_SET%");
            builder.AppendLine("reset");
            System.IO.File.WriteAllText(dshFullPath, builder.ToString(), System.Text.Encoding.Default);

            // 3. create cmd script to write a cmd file to run diskshadow
            string commandText = String.Format("diskshadow /s {0}", dshFullPath.Quoted());

            // 4. execute script
            var issueInfo = ExecuteScript(commandText, fullPath, workingDir, ref output);

            // 5. if no issues encountered, analyze output of diskshadow script to determine
            //    if snapshot was created
            if (issueInfo == null)
            {
                // The persistent and non-persistent tests share ValidateOutput, so both pass on
                // the same output pattern.
                issueInfo = AnalyzeNonPersistentOutput(output);
            }

            return issueInfo;
        }

        /// <summary>
        /// Runs a three-phase diskshadow script: a transportable persistent backup of the volume
        /// saved with metadata, a restore that resyncs that shadow back onto the volume, then an
        /// import and deletion of the shadow. Success is judged by AnalyzeResyncOutput. Like the
        /// other local tests, it has no exception handler of its own.
        /// </summary>
        public IssueInfo TestResyncSnapshot(string volume)
        {
            string output = null;

            // 1. save location to run diskshadow and cmd script
            string workingDir = Folders.FmSnapinScriptsFolder;

            // 2. create diskshadow script to test volume snapshot resync
            string fullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder,
                "ResyncSnapshotTest.cmd");
            string dshFullPath = Files.PathCombine(Folders.FmSnapinScriptsFolder,
                "ResyncSnapshotTest.dsh");
            var builder = new System.Text.StringBuilder();
            // Starts from reset so no state from earlier commands in the session affects the
            // backup.
            builder.AppendLine("reset");
            builder.AppendLine("set context persistent");
            builder.AppendLine("set option TRANSPORTABLE");
            // The metadata file name is relative, so it is created in the diskshadow working
            // directory, which is the scripts folder.
            builder.AppendLine("set METADATA test_meta_file.save");
            builder.AppendLine("begin backup");
            // The alias TESTSHADOW lets the later phases refer to the same shadow as %TESTSHADOW%.
            builder.AppendFormat("add volume {0} alias TESTSHADOW{1}", volume, Environment.NewLine);
            builder.AppendLine("create");
            builder.AppendLine("end backup");
            builder.AppendLine("reset");
            // After the reset, the saved metadata is loaded again so the restore phase can find
            // the shadow by its alias.
            builder.AppendLine("LOAD METADATA test_meta_file.save");
            builder.AppendLine("begin restore");
            // Resyncs the shadow back onto the same volume it was taken from.
            builder.AppendFormat("ADD SHADOW %TESTSHADOW% {0}{1}", volume, Environment.NewLine);
            builder.AppendLine("resync");
            builder.AppendLine("end restore");
            builder.AppendLine("reset");
            // The third phase reloads the metadata, imports the shadow and deletes it by ID,
            // ending the test.
            builder.AppendLine("LOAD METADATA test_meta_file.save");
            builder.AppendLine("import");
            builder.AppendLine("delete shadows ID %TESTSHADOW%");
            System.IO.File.WriteAllText(dshFullPath, builder.ToString(), System.Text.Encoding.Default);

            // 3. create cmd script to write a cmd file to run diskshadow
            string commandText = String.Format("diskshadow /s {0}", dshFullPath.Quoted());

            // 4. execute script
            var issueInfo = ExecuteScript(commandText, fullPath, workingDir, ref output);

            // 5. if no issues encountered, analyze output of diskshadow script to determine
            //    results of 'resync' test
            if (issueInfo == null)
            {
                // Resync success is detected by a completion message, not by the reset pattern
                // used for the other two tests.
                issueInfo = AnalyzeResyncOutput(output);
            }

            return issueInfo;
        }

        /// <summary>
        /// Returns null when ValidateOutput finds the success pattern; otherwise returns an
        /// IssueInfo whose Issue is the whole raw output.
        /// </summary>
        private IssueInfo AnalyzePersistentOutput(string output)
        {
            IssueInfo issueInfo = null;

            output.Trim().ToLower();

            bool success = ValidateOutput(output);

            if (!success)
            {
                // The full diskshadow output becomes the issue text, so the user can see where the
                // script stopped.
                issueInfo = new IssueInfo() { Issue = output,
                    Resolution = FmString.ExamineOutputForErrors };
            }

            return issueInfo;
        }

        /// <summary>
        /// Same analysis as AnalyzePersistentOutput, applied to the volatile-context test.
        /// </summary>
        private IssueInfo AnalyzeNonPersistentOutput(string output)
        {
            IssueInfo issueInfo = null;

            output.Trim().ToLower();

            bool success = ValidateOutput(output);

            if (!success)
            {
                issueInfo = new IssueInfo()
                {
                    Issue = output,
                    Resolution = FmString.ExamineOutputForErrors
                };
            }

            return issueInfo;
        }

        /// <summary>
        /// Succeeds when any line after the first contains "the resynchronization operation
        /// successfully completed", compared in lower case. Otherwise the raw output is returned as
        /// the issue.
        /// </summary>
        private IssueInfo AnalyzeResyncOutput(string output)
        {
            IssueInfo issueInfo = null;

            output.Trim().ToLower();

            bool success = false;

            try
            {
                // Splitting on "\n" alone leaves a "\r" at the end of each line, which does not
                // affect the Contains check.
                var regex = new System.Text.RegularExpressions.Regex("\\n");
                var lines = regex.Split(output);
                // Starts at index 1, so the very first line is never examined.
                for (int i = 1; i < lines.Length; i++)
                {
                    if (lines[i].ToLower().Contains("the resynchronization operation successfully completed"))
                    {
                        success = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception leaves success false, so it is reported as a failed test with the
                // raw output.
                Tm.TraceException(Tm.TraceFm, e);
            }

            if (!success)
            {
                issueInfo = new IssueInfo()
                {
                    Issue = output,
                    Resolution = FmString.ExamineOutputForErrors
                };
            }

            return issueInfo;
        }

        /// <summary>
        /// Reports success when some line after the first contains "-&gt; reset" and the line just
        /// before it contains the character "1" anywhere. Example: lines [..., "... 1 ...", "-&gt;
        /// reset"] pass, while a "-&gt; reset" line preceded by a line without any "1" does not.
        /// </summary>
        private bool ValidateOutput(string output)
        {
            bool success = false;

            try
            {
                var regex = new System.Text.RegularExpressions.Regex("\\n");
                var lines = regex.Split(output);
                for (int i = 1; i < lines.Length; i++)
                {
                    // Both checks are case-insensitive through ToLower, and the loop stops at the
                    // first matching pair.
                    if (lines[i].ToLower().Contains("-> reset")
                        && lines[i - 1].ToLower().Contains("1"))
                    {
                        success = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is traced and treated as failure.
                Tm.TraceException(Tm.TraceFm, e);
            }

            return success;
        }

        /// <summary>
        /// Variant of ExecuteScript used by the snapshot tests. It writes and runs the same
        /// two-line .cmd file, returns the command's Output through the ref parameter, and turns
        /// any non-blank Errors text into an IssueInfo. A null return means nothing was reported in
        /// Errors.
        /// </summary>
        private IssueInfo ExecuteScript(string text, string fullPath, string workingDir,
            ref string output)
        {
            IssueInfo issueInfo = null;

            Tm.TraceEnter(Tm.TraceFm);

            // write command to script
            try
            {
                // FileMode.Create truncates any previous script with this name before the new
                // lines are written.
                using (var stream = new System.IO.FileStream(fullPath, System.IO.FileMode.Create))
                {
                    // use current system default ANSI code page to write all Unicode characters not
                    // supported by cmd.exe; command will default to CodePage 437
                    using (var writer = new System.IO.StreamWriter(stream, System.Text.Encoding.Default))
                    {
                        // set cmd.exe code page to the system default ANSI code page
                        string chcp = String.Format(@"chcp {0}", System.Text.Encoding.Default.CodePage);
                        // The chcp line comes first so the command line that follows runs under
                        // the system's default code page, e.g. "chcp 1252".
                        writer.WriteLine(chcp);

                        // now write the command
                        writer.WriteLine(text);
                    }
                }
            }
            catch (Exception e)
            {
                // A write failure is only traced. Execution then depends on whether a file with
                // this name exists.
                Tm.TraceException(Tm.TraceFm, e);
            }

            // invoke command
            if (System.IO.File.Exists(fullPath))
            {
                // Runs the .cmd from the scripts folder, so diskshadow resolves relative paths
                // such as the metadata file there.
                var command = new WinCommand() { Cmd = fullPath, WorkingDir = workingDir };
                command.Execute();
                // The ref output is set only when the script file exists; otherwise the caller's
                // value is left unchanged.
                output = command.Output;

                // Any non-blank Errors text counts as a failure even if the output looks
                // successful, and the exit code is not checked at all.
                if (command.Errors.Trim().Length > 0)
                {
                    issueInfo = new IssueInfo()
                    {
                        Issue = command.Errors,
                        Resolution = FmString.ExamineOutputForErrors
                    };
                }
            }

            Tm.TraceReturn(Tm.TraceFm);

            return issueInfo;
        }

        // =================================================================
        //
        // private data
        //
        private PoSh _ps = new PoSh();


        // =================================================================
        //
        // private types(s)
        //
        private enum StateVolumes
        {
            /// <summary>
            /// States of ParseVolumeInfo. Every transition is written out in the switch, so member
            /// order carries no meaning.
            /// </summary>
            start,
            path,
            name,
            end
        }

        private enum StateProviders
        {
            /// <summary>
            /// States of ParseProviderInfo. Transitions are explicit in the switch, so the order of
            /// members here does not set the order fields are read in.
            /// </summary>
            start,
            name,
            type,
            id,
            version,
            CLSID,
            end
        }

        private enum StateWriters
        {
            /// <summary>
            /// States of ParseWriterInfo, cycling from name through lastError and back to name for
            /// each writer.
            /// </summary>
            start,
            name,
            id,
            instance,
            state,
            lastError,
            end
        }

        private enum StateShadowCopies
        {
            /// <summary>
            /// States of ParseSnapshotInfo. The switch sets the order in which lines are read; the
            /// order of members here does not.
            /// </summary>
            start,
            shadowCopyId,
            shadowCopySetId,
            creationTime,
            originalCount,
            originalVolume,
            shadowCopyVolume,
            originatingMachine,
            serviceMachine,
            providerId,
            type,
            attributes,
            end
        }
    }
}
