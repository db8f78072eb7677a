/*
 * Runs PowerShell text and commands in runspaces it creates and closes itself, on the local
 * machine or on remote computers through Invoke-Command. It returns the output as formatted
 * strings, raw PSObjects, typed objects, or a tuple of output objects and ErrorRecords. For a
 * batch of computers, GetPowerShellResultsParallelAsync groups them by credential and starts one
 * GetPowerShellResultsAsync per group. That method runs GetPowerShellResults on the thread pool,
 * which either wraps the script in a remote script block that imports the selected module DLLs
 * there, or imports them into the local runspace. The callers then turn the tuples into text with
 * GetErrorMessage(s), or into typed objects with GetPsObjectOfType and GetBaseObjectList.
 * MaskPasswords hides password option values before script text is traced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;
using System.Threading;
using System.Reflection;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Valmebex.Model;
using Valmebex.Diagnostics.Tracing;

namespace fm.PowerShellSupport
{
    /// <summary>
    /// Has no fields, so every method works only from its arguments and a runspace it opens for
    /// that call; helpers create extra PoSh instances freely because no state is carried between
    /// them.
    /// </summary>
    public class PoSh
    {
        /// <summary>
        /// Runs the text as one script and returns its output rendered as list-formatted text, one
        /// appended line per Out-String result.
        /// </summary>
        public string RunScriptBlockString(string scriptBlock)
        { 
            // Check parameters
            if (String.IsNullOrEmpty(scriptBlock))
            {
                // Null and empty both fail here, before any runspace is created; whitespace-only
                // text passes the check and is run.
                Tm.TraceError(Tm.TraceFm, 1, "RunScriptBlockString throwing exception");
                throw new ArgumentNullException("scriptblock", "A scriptblock must be provided.");
            }

            // Any exception during the run is traced and swallowed, so callers get whatever text
            // was appended before the failure, possibly an empty string.
            StringBuilder output = new StringBuilder();

            Runspace runspace = RunspaceFactory.CreateRunspace();
            try
            {

                // Run script
                Collection<PSObject> psOutput = null;

                // Ensure last command is "format-list"

                var scriptBlockLower = scriptBlock.ToLower();
                // The test is a case-insensitive substring search over the whole text, so
                // "Format-List" anywhere, even inside a string or comment, stops the pipe from
                // being added.
                if (!scriptBlockLower.Contains("format-list"))
                {
                    // For example, "Get-Service" becomes "Get-Service | format-list", so each
                    // object is printed as name/value lines before Out-String turns it into text.
                    scriptBlock = scriptBlock + " | format-list";
                }

                runspace.Open();

                Pipeline pipeline = runspace.CreatePipeline();

                // Command for running the script
                pipeline.Commands.AddScript(scriptBlock);

                // Convert the output to a string.
                pipeline.Commands.Add("Out-String");

                // Out-String comes last in the pipeline, so each returned PSObject wraps text
                // rather than a live object, and ToString below yields that text.
                psOutput = pipeline.Invoke();

                foreach (PSObject line in psOutput)
                {
                    output.AppendLine(line.ToString());
                }
            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }
            finally
            {
                runspace.Close();
            }

            return output.ToString();
        }

        // The objects the script writes, unformatted; failures are left to the caller.
        public Collection<PSObject> RunScriptBlockObjects(string scriptBlock)
        {
            Runspace runspace = RunspaceFactory.CreateRunspace();
            try
            {
                runspace.Open();

                Pipeline pipeline = runspace.CreatePipeline();

                // Command for running the script
                pipeline.Commands.AddScript(scriptBlock);

                return pipeline.Invoke();
            }
            finally
            {
                // Invoke has already returned its whole collection before this runs, so closing
                // the runspace here does not empty the returned objects.
                runspace.Close();
            }
        }

        /// <summary>
        /// Collects the first, most specific entry of each object's TypeNames, without duplicates
        /// and in first-seen order; null input or objects with no type names give an empty list.
        /// </summary>
        public List<String> GetPsObjectTypeNames(IEnumerable<PSObject> objs)
        {
            List<String> typeNames = new List<string>();

            try
            {
                if (objs != null)
                {
                    foreach (PSObject obj in objs)
                    {
                        if (obj.TypeNames.Count > 0)
                        {
                            var typeName = obj.TypeNames[0];
                            // List.Contains is a linear scan, which keeps insertion order at the
                            // cost of one pass per object.
                            if (!typeNames.Contains(typeName))
                            {
                                typeNames.Add(typeName);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }

            return typeNames;
        }

        /// <summary>
        /// Filters to objects whose TypeNames contain T's full name or the "Deserialized." form
        /// that PowerShell remoting gives objects rebuilt on the calling side; for example, T =
        /// System.IO.FileInfo also matches "Deserialized.System.IO.FileInfo".
        /// </summary>
        public List<PSObject> GetPsObjectOfType<T>(IEnumerable<PSObject> objs)
        {
            List<PSObject> psObjectList = new List<PSObject>();
            try
            {
                if (objs != null)
                {
                    var type = typeof(T);
                    var typeName = type.FullName;

                    var typeNameSerialized = $"Deserialized.{typeName}";
                    foreach (PSObject obj in objs)
                    {
                        // Any position in TypeNames counts, so objects of types derived from T
                        // also match, because the base type names appear further down the list.
                        if (obj.TypeNames.Contains(typeName) || obj.TypeNames.Contains(typeNameSerialized))
                        {
                            psObjectList.Add(obj);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }

            return psObjectList;
        }

        /// <summary>
        /// Returns a T per matching object, either the wrapped .NET object itself or a new T filled
        /// from the PSObject's properties by name.
        /// </summary>
        public List<T> GetBaseObjectList<T>(IEnumerable<PSObject> objs) where T : new()
        {
            List<T> objList = new List<T>();
            try
            {
                var type = typeof(T);

                var psObjectList = GetPsObjectOfType<T>(objs);

                // Try to get this object
                foreach (PSObject obj in psObjectList)
                {
                    // The test is an exact runtime type match, so a base object of a subclass of T
                    // is not cast but goes through the property copy below.
                    if (obj.BaseObject != null && obj.BaseObject.GetType() == type)
                    {
                        objList.Add((T)obj.BaseObject);
                    }
                    else
                    {
                        // Try to extract the properties
                        var newObj = new T();

                        // Update the properties
                        var properties = type.GetProperties();

                        // Only public writable properties are copied; read-only ones keep whatever
                        // the parameterless constructor set.
                        foreach (var pI in properties)
                        {
                            if (pI.CanWrite)
                            {
                                // Get the property of the class.
                                // We need this due to enummerations being different type, they are a string from remote objects.
                                var prop = type.GetProperty(pI.Name);

                                var pT = pI.PropertyType;

                                if (pT.IsEnum)
                                {
                                    // Enum values are parsed by name from the property's string
                                    // form; if the remote property is missing, the indexer gives
                                    // null and the resulting exception reaches the outer catch,
                                    // ending the loop with the objects built so far.
                                    var val = Enum.Parse(pT, obj.Properties[pI.Name].Value.ToString());
                                    prop.SetValue(newObj, val);
                                }
                                else
                                {
                                    // Generic list properties, and any type name containing
                                    // "List`1", are left untouched and keep their constructor
                                    // value.
                                    if (!pI.PropertyType.Name.Contains("List`1"))
                                    {
                                        // Match is used only to test whether the property exists,
                                        // so a missing property is logged rather than causing a
                                        // null dereference in the indexer below.
                                        var remoteProp = obj.Properties.Match(pI.Name);
                                        if (remoteProp != null && remoteProp.Count > 0)
                                        {
                                            // Trying to get an non serialized property throws errors, so pass if we get them.
                                            try
                                            {
                                                // Convert.ChangeType handles IConvertible values
                                                // such as strings and numbers; a value it cannot
                                                // convert is logged and the property keeps its
                                                // default, while the object is still added.
                                                prop.SetValue(newObj, Convert.ChangeType(obj.Properties[pI.Name].Value, pI.PropertyType));
                                            }
                                            catch (Exception)
                                            {
                                                Tm.TraceInformation(Tm.TraceFm, $"Not handling non serialized property {pI.Name}");
                                            }
                                        }
                                        else
                                        {
                                            Tm.TraceInformation(Tm.TraceFm, $"Expected property {pI.Name} does not exist on remote object");
                                        }
                                    }
                                }
                            }
                        }

                        objList.Add(newObj);
                    }
                }
            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }

            return objList;
        }


        //// Use whenAll to orchestrate concurrent tasks
        public async Task<Tuple<List<PSObject>, List<ErrorRecord>>> GetPowerShellResultsParallelAsync(
            bool fs,
            bool sql,
            bool exc,
            bool mmc,
            string script,
            CancellationToken cancel,
            List<IComputer> icomputerList = null,
            PSSession session = null,
            string postScript = null,
            IProgress<string> progress = null)
        {
            // Wraps the progress reporter so the continuation lambda reads it through one captured
            // object; a null reporter disables reporting through the null-conditional call below.
            var progressHandler = new
            {
                progress = progress
            };

            // Stays null if anything reaches the outer catch, including an exception that WhenAll
            // rethrows from a continuation, so callers must handle a null tuple.
            Tuple<List<PSObject>, List<ErrorRecord>> results = null;
            try
            {
                //// Dictionary has a key PSCredential and A computer list for that credential
                var iComputersByCredential = Computer.GetIComputersByCredential(icomputerList);

                PSCredential credential = null;

                var errorLists = new List<List<ErrorRecord>>();
                var errorList = new List<ErrorRecord>();
                var psObjectLists = new List<List<PSObject>>();
                var psObjectList = new List<PSObject>();
                // Guards psObjectList, errorList and computersProcessed, which continuations
                // finishing on different thread-pool threads all update.
                var resultsLock = new object();

                var poSh = new PoSh();

                // Keep track of progress
                int computersTotal;
                int computersProcessed;
                int computersActive;

                // Computed before the loop because the loop reassigns icomputerList per credential
                // group; a null list counts as one computer, the local one.
                computersTotal = icomputerList == null ? 1 : icomputerList.Count;
                computersProcessed = 0;
                computersActive = 0;

                // All tasks
                List<Task> tasks = new List<Task>();

                // Loop through all computers by credential and execute that task.
                foreach (var key in iComputersByCredential.Keys)
                {
                    //// Has this thread been canceled
                    if (cancel.IsCancellationRequested)
                    {
                        // Cancellation only stops further groups from starting; groups already
                        // started are not cancelled and are still awaited below.
                        break;
                    }

                    //// Clear for next set of computers
                    if ("LocalComputer".Equals(key))
                    {
                        // Process the local computer
                        credential = null;
                        // The "LocalComputer" key runs with no credential and no computer list,
                        // which makes GetPowerShellResults take its local branch.
                        icomputerList = null;
                        computersActive = 1;
                    }
                    else
                    {
                        // Each group's value pairs one credential with the computers that use it,
                        // so every group becomes one Invoke-Command call across all of its
                        // computers.
                        credential = iComputersByCredential[key].Item1;
                        icomputerList = iComputersByCredential[key].Item2;
                        computersActive = icomputerList == null ? 1 : icomputerList.Count;
                    }

                    //// Create the computer name list
                    List<string> computerList = null;
                    if (icomputerList != null)
                    {
                        computerList = new List<string>();
                        foreach (var computer in icomputerList)
                        {
                            computerList.Add(computer.Name);
                        }
                    }

                    // The last argument is null, so no $credentialForScript variable is set in
                    // these runs, and the cancellation token is not passed on.
                    var task = GetPowerShellResultsAsync(fs, sql, exc, mmc, script, computerList, credential, session, postScript, null);
                    // Copied into a loop-local variable because computersActive is reassigned on
                    // the next iteration before the continuation runs.
                    var groupComputers = computersActive;

                    // Update progress
                    // The continuation runs after each task finishes and merges that task's output
                    // and errors into the shared lists. Because of this, progress is reported in
                    // completion order, for example "3/5" after a group of three finishes.
                    // The continuations are what is awaited below, so every merge is done before
                    // the results are consolidated, and they take a lock because tasks finishing on
                    // different threads would otherwise update the lists and the count at once.
                    tasks.Add(task.ContinueWith
                    (
                        completed =>
                        {
                            lock (resultsLock)
                            {
                                // Get the datasets returned by the remote tasks to consolidate later
                                var taskResults = task.Result;
                                if (taskResults != null)
                                {
                                    if (taskResults.Item1 != null)
                                    {
                                        psObjectList.AddRange(taskResults.Item1);
                                    }

                                    if (taskResults.Item2 != null)
                                    {
                                        errorList.AddRange(taskResults.Item2);
                                    }
                                }

                                // groupComputers is copied per iteration, so each continuation adds
                                // the computer count of its own group.
                                computersProcessed += groupComputers;
                                var text = $"{computersProcessed}/{computersTotal}";
                                progressHandler.progress?.Report(text);
                            }
                        }
                    ));
                }

                //// Wait for all tasks to complete
                await Task.WhenAll(tasks.ToArray());

                //// Consolidate results.
                foreach (var list in psObjectLists)
                {
                    psObjectList.AddRange(list);
                }

                foreach (var list in errorLists)
                {
                    errorList.AddRange(list);
                }

                results = new Tuple<List<PSObject>, List<ErrorRecord>>(psObjectList, errorList);
            }
            catch (Exception eX)
            {
                Tm.TraceException(Tm.TraceFm, eX);
            }

            return results;
        }

        /// <summary>
        /// Runs GetPowerShellResults on the thread pool with the same arguments and returns the
        /// task directly; the task cannot be cancelled.
        /// </summary>
        public Task<Tuple<List<PSObject>, List<ErrorRecord>>> GetPowerShellResultsAsync(
            bool fs,
            bool sql,
            bool exc,
            bool mmc,
            string script,
            List<string> computerList = null,
            PSCredential credential = null,
            PSSession session = null,
            string postScript = null,
            PSCredential credentialForScript = null)
        {
            var task =  Task.Run
            (
                () =>
                {
                    var results = GetPowerShellResults
                    (
                        fs,
                        sql,
                        exc,
                        mmc,
                        script,
                        computerList,
                        credential,
                        session,
                        postScript,
                        credentialForScript
                    );
                    return results;
                });

            return task;
        }

        /// <summary>
        /// Returns a tuple of output objects and ErrorRecords that is never null; exceptions are
        /// traced or swallowed, leaving the lists holding whatever was collected before the
        /// failure.
        /// </summary>
        public Tuple<List<PSObject>, List<ErrorRecord>> GetPowerShellResults(
            bool fs,
            bool sql,
            bool exc,
            bool mmc,
            string script,
            List<string> computerList = null,
            PSCredential credential = null,
            PSSession session = null,
            string postScript = null,
            PSCredential credentialForScript = null)
        {
            // The using declaration disposes the tracer when the method returns, after the masked
            // script text has been added to its messages.
            using var enterExit = new Tm_EnterExit(Tm.TraceUx, $"{nameof(GetPowerShellResults)}()");
            Collection<PSObject> psOutput = null;
            var psObjectList = new List<PSObject>();
            var modules = new List<string>();
            var errorList = new List<ErrorRecord>();
            var isLocalComputer = false;

            Tuple<List<PSObject>, List<ErrorRecord>> results;

            try
            {
                // Create the default initial session state
                var iss = InitialSessionState.CreateDefault();
                // Only a single-name list is tested for the local machine; two or more names
                // always take the remote path, even if one of them is local.
                if (computerList != null && 1 == computerList.Count)
                {
                    var c = new Computer
                    { Name = computerList[0] };
                    isLocalComputer = c.IsLocalComputer;
                }

                // Null or empty computer lists, and a single local name, fall through to the local
                // branch, which loads modules into this process's runspace instead.
                if (computerList != null && computerList.Count > 0 && !isLocalComputer)
                {
                    // Now create the new powershell script and pass it in
                    var computerListSB = new StringBuilder();
                    foreach (string x in computerList)
                    {
                        // Each name is single-quoted with embedded quotes doubled, so O'Hara
                        // becomes 'O''Hara'; a null name formats as ''.
                        computerListSB.AppendFormat("'{0}',", x == null ? x : x.Replace("'", "''"));
                    }

                    var computerNames = computerListSB.ToString();
                    // Every name adds a trailing comma, so the last character is always a comma
                    // here; for example "'a','b'," becomes "'a','b'".
                    if (computerNames[computerListSB.Length - 1] == ',')
                    {
                        computerNames = computerNames.Substring(0, computerListSB.Length - 1);
                    }

                    var remoteScript = new StringBuilder();

                    //// invoke-command -ComputerName {computerName} -credential {credential} -scriptblock {$script}
                    remoteScript.AppendFormat("invoke-command -ComputerName {0}", computerNames);
                    if (credential != null)
                    {
                        // Refers to the $credential variable that Set-Variable creates in the
                        // runspace below, so the credential object never appears in the script
                        // text.
                        remoteScript.Append(" -credential $credential");
                    }

                    if (exc)
                    {
                        // The exc flag both switches authentication to CredSSP and adds the
                        // matching module import below.
                        remoteScript.Append(" -Authentication Credssp");
                    }

                    remoteScript.Append(" -scriptblock {");

                    // Setup environment to load modules from install location
                    remoteScript.Append("$path = (get-itemproperty -path 'HKLM:\\SOFTWARE\\IBM\\flashcopymanager\\currentversion\\mmc' -ea SilentlyContinue).path;");
                    remoteScript.Append("if ($null -ne $path)");
                    remoteScript.Append("{");

                    // Load all modules on the remote computer
                    if (fs)
                    {
                        // Each flag adds one import inside the if block, so the modules load only
                        // on machines where the install path was found.
                        remoteScript.Append("import-module (join-path $path fmmodulefs.dll) -force -Global;");
                    }

                    if (sql)
                    {
                        remoteScript.Append("import-module (join-path $path fmmodulesql.dll) -force -Global;");
                    }

                    if (exc)
                    {
                        remoteScript.Append("import-module (join-path $path fmmoduleexc.dll) -force -Global;");
                    }

                    if (mmc)
                    {
                        remoteScript.Append("import-module (join-path $path fmmodulemmc.dll) -force -Global;");
                    }

                    remoteScript.Append("};");

                    // Pass in the script
                    remoteScript.Append(script);
                    // Closes the script block, so the caller's script runs on each remote
                    // computer.
                    remoteScript.Append("}");

                    if (postScript != null)
                    {
                        // Appended after the closing brace, so this text runs in the local
                        // runspace as part of the Invoke-Command line, not on the remote
                        // computers.
                        remoteScript.Append(postScript);
                    }

                    // Remote script will have 1 script result.
                    script = remoteScript.ToString();
                }
                else
                {
                    // Not using remote commands
                    // Need to get the local path for the modules.
                    string codeBase = Assembly.GetExecutingAssembly().GetName().CodeBase;
                    // The module DLLs are expected next to this assembly; CodeBase is a URI, so it
                    // goes through Uri.LocalPath before Path.GetDirectoryName.
                    var executablePath = Path.GetDirectoryName(new Uri(codeBase).LocalPath);
                    
                    if (fs)
                    {
                        modules.Add(Path.Combine(executablePath, "fmmodulefs.dll"));
                    }

                    if (sql)
                    {
                        modules.Add(Path.Combine(executablePath, "fmmodulesql.dll"));
                    }

                    if (exc)
                    {
                        modules.Add(Path.Combine(executablePath, "fmmoduleexc.dll"));
                    }

                    if (mmc)
                    {
                        modules.Add(Path.Combine(executablePath, "fmmodulemmc.dll"));
                    }

                    // Modules registered on the initial session state are imported when the
                    // runspace opens, before the script runs.
                    iss.ImportPSModule(modules.ToArray());

                    if (postScript != null)
                    {
                        // Concatenated with no separator, so postScript must begin with whatever
                        // it needs to join the script, such as a pipe or semicolon.
                        script = script + postScript;
                    }
                }

                // Create a runspace with the appropriate iss
                using (var rs = RunspaceFactory.CreateRunspace(iss))
                {
                    try
                    {
                        // Together they will result in 1 result being returned from this function from the runspace script.
                        rs.Open();
                        using (PowerShell ps = PowerShell.Create())
                        {
                            // Create variable to contain the credential object.
                            if (credential != null)
                            {
                                // The Set-Variable commands are queued ahead of the script in the
                                // same command list, with names that match those used in the
                                // remote script text.
                                ps.AddCommand("Set-Variable");
                                ps.AddParameter("Name", "credential");
                                ps.AddParameter("Value", credential);
                            }

                            if (credentialForScript != null)
                            {
                                ps.AddCommand("Set-Variable");
                                ps.AddParameter("Name", "credentialForScript");
                                ps.AddParameter("Value", credentialForScript);
                            }

                            // Create variable to contain the session.
                            if (session != null)
                            {
                                ps.AddCommand("Set-Variable");
                                ps.AddParameter("Name", "session");
                                ps.AddParameter("Value", session);
                            }

                            // Masked before tracing so password option values never reach the log
                            // or the enter/exit message.
                            Tm.TraceInformation(Tm.TraceUx, MaskPasswords(script.Trim()));
                            enterExit.AddMessage(MaskPasswords(script.Trim()));
                            // Add the script to invoke
                            ps.AddScript(script);

                            // use runspace
                            ps.Runspace = rs;

                            // invoke execution on the pipeline (collecting output)
                            psOutput = ps.Invoke();

                            //// Convert the output to PsObject
                            psObjectList.AddRange(psOutput);

                            // Check for errors from a remote command, and display them
                            if (ps.Streams.Error.Count > 0)
                            {
                                // Non-terminating errors, including those relayed from remote
                                // computers, land in the error stream rather than throwing, so
                                // they are returned to the caller alongside the output.
                                errorList.AddRange(ps.Streams.Error);
                            }
                        }

                    }
                    catch (Exception exc1)
                    {
                        // A terminating error or a failure to open the runspace is traced here,
                        // and the method still returns the partly filled lists.
                        Tm.TraceException(Tm.TraceFm, exc1);
                    }
                    finally
                    {
                        rs.Close();
                    }
                }
            }
            catch (Exception exc2)
            {
                // Exceptions from building the script or creating the runspace are swallowed, and
                // the empty lists are returned.
                var message = exc2.Message;
            }

            results = new Tuple<List<PSObject>, List<ErrorRecord>>(psObjectList, errorList);

            return results;
        }

        /// <summary>
        /// Formats each non-null record as "header: message\rAt line\rcategory\rid" followed by a
        /// newline; fields missing from the record are left empty, so a record with only an
        /// exception gives "Copy: denied\r\r\r".
        /// </summary>
        public string GetErrorMessage(string header, List<ErrorRecord> errorRecords)
        {
            StringBuilder errorMsg = new StringBuilder();
            try
            {

                // Check for errors from a remote command or exceptions
                foreach (ErrorRecord x in errorRecords)
                {
                    if (x != null)
                    {
                        // A failure while formatting one record skips only that record, and later
                        // records are still formatted.
                        try
                        {
                            var ci = "";
                            var exception = "";
                            var fq = "";
                            var il = "";

                            if (x.CategoryInfo != null)
                            {
                                ci = x.CategoryInfo.ToString();
                            }

                            if (x.Exception != null)
                            {
                                exception = x.Exception.Message.Trim();
                            }

                            if (x.FullyQualifiedErrorId != null)
                            {
                                fq = x.FullyQualifiedErrorId;
                            }

                            if (x.InvocationInfo != null)
                            {
                                il = $"At {x.InvocationInfo.Line}";
                            }

                            var errorFormat = $"{header}: {exception}\r{il}\r{ci}\r{fq}";

                            errorMsg.Append(errorFormat);
                            errorMsg.AppendLine();
                        }
                        catch (Exception)
                        {
                            // Could be an exception object being passed here
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // A null errorRecords list throws on enumeration and lands here, so the result is
                // an empty string.
                Tm.TraceException(Tm.TraceFm, exc);
            }

            return errorMsg.ToString();
        }

        /// <summary>
        /// Returns one string per input record, in order, by formatting each record alone; a null
        /// record gives an empty string, so indexes still line up with the input.
        /// </summary>
        public List<string> GetErrorMessages(string header, List<ErrorRecord> errorRecords)
        {
            List<string> errorMsg = new List<string>();
            try
            {
                // Check for errors from a remote command or exceptions
                foreach (ErrorRecord x in errorRecords)
                {
                    List<ErrorRecord> errors = new List<ErrorRecord>();
                    errors.Add(x);
                    var msg = GetErrorMessage(header, errors);
                    errorMsg.Add(msg);
                }
            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }

            return errorMsg;
        }

        /// <summary>
        /// Builds a pipeline of up to four commands, each with up to two named parameters, runs it
        /// in a fresh local runspace on the thread pool, and returns its output objects and error
        /// records.
        /// </summary>
        public Task<Tuple<List<PSObject>, List<ErrorRecord>>> RunLocalCommandAsync
        (
            string command1,
            string c1Name1 = null,
            object c1Value1 = null,
            string c1Name2 = null,
            object c1Value2 = null,
            string command2 = null,
            string c2Name1 = null,
            object c2Value1 = null,
            string c2Name2 = null,
            object c2Value2 = null,
            string command3 = null,
            string c3Name1 = null,
            object c3Value1 = null,
            string c3Name2 = null,
            object c3Value2 = null,
            string command4 = null,
            string c4Name1 = null,
            object c4Value1 = null,
            string c4Name2 = null,
            object c4Value2 = null)
        {
            var task =  Task.Run
            (
               () =>
               {
                   // Nothing here is shared between calls, so concurrent tasks each get their own
                   // runspace and lists.
                   Collection<PSObject> psOutput = null;
                   var psObjectList = new List<PSObject>();
                   var errorList = new List<ErrorRecord>();

                   try
                   {
                       // Create the default initial session state
                       var iss = InitialSessionState.CreateDefault();

                       // Create a runspace with the appropriate iss
                       using (var rs = RunspaceFactory.CreateRunspace(iss))
                       {
                           try
                           {
                               // Together they will result in 1 result being returned from this function from the runspace script.
                               rs.Open();
                               using (PowerShell ps = PowerShell.Create())
                               {
                                   // Add the command1
                                   ps.AddCommand(command1);

                                   // Add the parameter(s) for command1
                                   if (c1Name1 != null && c1Value1 != null)
                                   {
                                       // A parameter is added only when both its name and value
                                       // are non-null, so a null value cannot be used to pass
                                       // $null explicitly.
                                       ps.AddParameter(c1Name1, c1Value1);
                                   }

                                   if (c1Name2 != null && c1Value2 != null)
                                   {
                                       ps.AddParameter(c1Name2, c1Value2);
                                   }

                                   // Add an optional command2
                                   if (command2 != null)
                                   {
                                       // AddParameter binds to the most recently added command, so
                                       // c2 parameters given while command2 is null attach to
                                       // command1 instead.
                                       ps.AddCommand(command2);
                                   }

                                   // Add the parameter(s) for command2
                                   if (c2Name1 != null && c2Value1 != null)
                                   {
                                       ps.AddParameter(c2Name1, c2Value1);
                                   }

                                   if (c2Name2 != null && c2Value2 != null)
                                   {
                                       ps.AddParameter(c2Name2, c2Value2);
                                   }

                                   // Add an optional command3
                                   if (command3 != null)
                                   {
                                       ps.AddCommand(command3);
                                   }

                                   // Add the parameter(s) for command3
                                   if (c3Name1 != null && c3Value1 != null)
                                   {
                                       ps.AddParameter(c3Name1, c3Value1);
                                   }

                                   if (c3Name2 != null && c3Value2 != null)
                                   {
                                       ps.AddParameter(c3Name2, c3Value2);
                                   }

                                   // Add an optional command4
                                   if (command4 != null)
                                   {
                                       ps.AddCommand(command4);
                                   }

                                   // Add the parameter(s) for command4
                                   if (c4Name1 != null && c4Value1 != null)
                                   {
                                       ps.AddParameter(c4Name1, c4Value1);
                                   }

                                   if (c4Name2 != null && c4Value2 != null)
                                   {
                                       ps.AddParameter(c4Name2, c4Value2);
                                   }

                                   // use runspace
                                   ps.Runspace = rs;

                                   // invoke execution on the pipeline (collecting output)
                                   psOutput = ps.Invoke();

                                   //// Convert the output to PsObject
                                   psObjectList.AddRange(psOutput);

                                   // Check for errors from a remote command, and display them
                                   if (ps.Streams.Error.Count > 0)
                                   {
                                       // Errors that do not stop the pipeline are returned here,
                                       // while terminating ones are traced below and leave the
                                       // lists as they stood.
                                       errorList.AddRange(ps.Streams.Error);
                                   }
                               }

                           }
                           catch (Exception exc1)
                           {
                               Tm.TraceException(Tm.TraceFm, exc1);
                           }
                           finally
                           {
                               rs.Close();
                           }
                       }
                   }
                   catch (Exception exc2)
                   {
                       Tm.TraceException(Tm.TraceFm, exc2);
                   }

                   // Always a non-null tuple, even after a failure, so callers can read Item1 and
                   // Item2 without a null check.
                   var results = new Tuple<List<PSObject>, List<ErrorRecord>>(psObjectList, errorList);
                   return results;
               });

            return task;
        }

        /// <summary>
        /// Renders inputObject as text by piping select-object into an optional format-list and
        /// then into out-string at the given width, with any error text appended after it.
        /// </summary>
        public async Task<string> GetPowerShellFormattedResultsAsync(string errorHeader, object inputObject, List<string> properties, bool asList, int width = 100)
        {
            var results = string.Empty;

            // Format the object requested.
            try
            {
                // Process array
                var psh = new PoSh();
                // A null property list leaves the -property parameter off, because
                // RunLocalCommandAsync skips null values, so select-object passes the objects
                // through whole.
                var props = properties == null ? null : properties.ToArray();
                // With asList true and width 100 this runs "select-object -inputobject X -property
                // P | format-list | out-string -width 100"; with asList false command2 is null, so
                // select-object feeds out-string directly.
                var task = psh.RunLocalCommandAsync("select-object"
                    , "inputobject"
                    , inputObject
                    , "property"
                    , props
                    , asList ? "format-list" : null
                    , null
                    , null
                    , null
                    , null
                    , "out-string"
                    , "width"
                    , width
                    , null
                    , null
                    , null
                    , null
                    , null
                    , null
                    , null
                );
                var data = await task;

                if (data.Item1 != null && data.Item1.Count > 0)
                {
                    // Out-String without -Stream emits all of its text as one string, so the first
                    // object holds the whole rendering.
                    results = data.Item1[0].ToString().Trim();
                }

                var errors = data.Item2;
                if (errors.Count > 0)
                {
                    var exceptions = psh.GetErrorMessage(errorHeader, errors);
                    if (!string.IsNullOrWhiteSpace(exceptions))
                    {
                        // Error text is appended directly after the output, with no separator
                        // between them.
                        results += exceptions.Trim();
                    }
                }
            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }

            // An exception leaves results as whatever had been built so far, and an empty string
            // if nothing was built.
            return results.Trim();
        }

        /// <summary>
        /// Returns the text with every password option value replaced by six asterisks; on any
        /// exception, including a null input, the unmodified argument is returned.
        /// </summary>
        public static string MaskPasswords(string str)
        {
            string masked = str;
            try
            {
                // The option must start the string or follow whitespace. Its value, after
                // whitespace or a colon, is a whole quoted string ('' or "" inside it stays part of
                // it) or else the first non-space token, so "-TsmPassword 'se cret'" and
                // "-TsmPassword:secret" both become "-TsmPassword ******". The empty alternative
                // also matches a plain "-Password". The whitespace before the option is kept.
                string pattern = @"(?<=^|\s)(?<Option>-(RemoteComputer|Tsm|SQL|New|Old|Verify|)Password)(:\s*|\s+)('([^']|'')*'|""([^""]|"""")*""|\S+)";
                // The value is replaced by a fixed six asterisks, so the length of the real
                // password is not revealed.
                string substitue = "${Option} ******";
                // IgnoreCase also masks forms such as "-password" or "-TSMPASSWORD";
                // ExplicitCapture makes the unnamed groups non-capturing, so only Option is
                // available to the substitution.
                masked = Regex.Replace(str, pattern, substitue, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);
            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }
            return masked;
        }
    }
    
}
