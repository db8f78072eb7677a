/*
 * Drives a native SQL backup engine through a TdpSqlApi pointer by turning each managed request
 * into a command-line style argument list. Most public methods follow one sequence. They build a
 * verb plus options from the ISqlContext with the *GetParameters helpers, record a quoted copy in
 * context.CommandList through AddQuote, allocate the native API if m_api is null, and wire the
 * delegates through a Callback. They then call Initialize and a Module1 handler and copy the rc
 * and native messages into context.Status. EngineCleanup runs in a finally block after each native
 * run and leaves m_api null, so native state does not carry from one request to the next. Long
 * native steps sit between EnableCancel and DisableCancel, which manage the shared m_apiCancel and
 * m_cancel fields, while Match and the two GetMatched* methods filter query results by wildcard
 * name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Common;
using Capability.Implementations.Sql;
using System.Text;
using System.Globalization;

namespace DpSqlEngine
{
    public partial class CapabilityManagerSql : ICapabilityManagerSql, IDisposable
    {
        /// <summary>
        /// Native API object for the operation in progress. Each operation method allocates it on
        /// demand when it is null and hands it to Module1 calls, and EngineCleanup frees it and
        /// sets it back to null.
        /// </summary>
        private unsafe TdpSqlApi* m_api;

        /// <summary>
        /// EngineCleanup sets this to null at the end of every operation it runs.
        /// </summary>
        private msclr.interop.marshal_context m_context;

        /// <summary>
        /// Native argv array built by Initialize and released by ClearArgv inside EngineCleanup.
        /// Its length is kept in m_argsNativeCount.
        /// </summary>
        private unsafe System.IntPtr* m_argsNative;

        /// <summary>
        /// Element count of m_argsNative. It has to stay in step with that array for ClearArgv.
        /// </summary>
        private int m_argsNativeCount;

        private StatusEventHandler m_statusUnmanagedFP;

        private System.Runtime.InteropServices.GCHandle m_gchStatusUnmanaged;

        private System.Runtime.InteropServices.GCHandle m_gchStatusManaged;

        /// <summary>
        /// Set outside this file while a cancellable native call runs. BackupSqlDbGroupFileSetItems
        /// reads it after each command to stop the batch with RC 415.
        /// </summary>
        private bool m_cancel = false;

        /// <summary>
        /// Target of a pending cancel request. It is non-null only between EnableCancel and
        /// DisableCancel, and BackupSqlDbGroupFileSetItems keeps it null for its whole batch.
        /// </summary>
        private unsafe TdpSqlApi* m_apiCancel;

        /// <summary>
        /// Public backing field for the TraceMMC property. Assigning it directly has the same
        /// effect as setting the property, because TraceMmc reads it through the property getter.
        /// </summary>
        public Action<object> m_MmcTrace;

        /// <summary>
        /// Records which native API instance a cancel request applies to and resets the cancel
        /// flag. Each long native call sits between EnableCancel and DisableCancel in a
        /// try/finally, so the pointer never outlives the call.
        /// </summary>
        private unsafe void EnableCancel(TdpSqlApi* api)
        {
            // The pointer is stored before the flag is cleared, so a cancel check between these
            // two lines still sees a valid target.
            this.m_apiCancel = api;
            // Clearing the flag here means a cancel raised during an earlier operation does not
            // stop this one.
            this.m_cancel = false;
        }

        /// <summary>
        /// Cleared in a finally block so that a cancel arriving after the call has returned does
        /// not target an API object that EngineCleanup is about to delete.
        /// </summary>
        private unsafe void DisableCancel()
        {
            // Pointer first, then flag, in the same order as EnableCancel.
            this.m_apiCancel = null;
            this.m_cancel = false;
        }

        /// <summary>
        /// Builds the form of each argument that is recorded in CommandList. The caller still
        /// passes its own unquoted list to Initialize, so quoting here only affects the recorded
        /// command and the traces.
        /// </summary>
        private List<string> AddQuote(List<string> args)
        {
            // Enter and exit traces take the method name through reflection, so they follow a
            // rename without being edited.
            this.TraceMmc(string.Format("Enter={0}", MethodInfo.GetCurrentMethod().Name));
            // Traces use the masked copy, so /SQLP..., /TSMP... and /REMOTECOMPUTERP... values
            // never reach the trace sink. The unmasked list is what gets quoted and returned.
            var maskedArgs = MaskPasswordArgs(args);
            // Example trace: In Parameters -> Query Sql db1 /SQLP=****** when the input held
            // /SQLPassword=secret.
            this.TraceMmc(string.Format("[AddQuote] In Parameters -> {0}", string.Join(" ", maskedArgs.ToArray())));
            // The output keeps the input's order and has exactly one entry per input argument.
            var newArgsList = new List<string>();
            foreach (var s in args)
            {
                // An argument already wrapped in quotes is trimmed and kept as it is, so it is not
                // quoted twice. For example, "\"a b\"" stays "\"a b\"".
                if (s.Trim().StartsWith("\"") && s.Trim().EndsWith("\""))
                {
                    // Trim also strips whitespace outside the quotes, so an argument such as  "a
                    // b"  with outer spaces is recorded as "a b".
                    newArgsList.Add(s.Trim());
                }
                else if (s.Contains(" "))
                {
                    // Only a space triggers quoting. Tabs or other whitespace leave the argument
                    // unquoted.
                    var c = "\"";
                    // Inner quotes are escaped before wrapping. For example, a b"c becomes "a
                    // b\"c" with an outer pair of quotes added.
                    newArgsList.Add(c + s.Replace(c, "\\\"") + c);
                }
                else
                {
                    // Arguments without spaces pass through unchanged, even if they hold a quote
                    // in the middle or at only one end.
                    newArgsList.Add(s);
                }
            }

            // argsQ exists only for the trace below. The method returns newArgsList, which still
            // holds any password values in clear text.
            var argsQ = MaskPasswordArgs(newArgsList);
            this.TraceMmc(string.Format(
                "[AddQuote] Out Parameters -> {0}",
                string.Join(" ", argsQ.ToArray())));
            this.TraceMmc(string.Format("Exit={0}", MethodInfo.GetCurrentMethod().Name));
            // The caller gets the unmasked quoted list, and that list is the form stored in
            // CommandList.
            return newArgsList;
        }

        /// <summary>
        /// Replaces the value of every argument whose name starts with /SQLP, /TSMP or
        /// /REMOTECOMPUTERP with "******". The prefix test ignores case and surrounding quotes.
        /// Prefixes are matched, not exact names, so /SQLPassword=x and /TSMPassword=x both become
        /// &lt;prefix&gt;=******. Any argument that starts with these letters is masked, whatever
        /// it holds.
        /// </summary>
        private List<string> MaskPasswordArgs(List<string> args)
        {
            // Holds the prefix being tested so the masked replacement can be built from it.
            string argument;
            // The result has one entry per input argument, in the same order, unless an exception
            // ends the loop early.
            var maskArgs = new List<string>();
            try
            {
                // A null args list makes this foreach throw, and the catch below then returns an
                // empty list.
                foreach (var s in args)
                {
                    argument = string.Empty;
                    // The masked output uses this fixed spelling, not the caller's. For example,
                    // /sqlpassword=x is traced as /SQLP=******.
                    argument = @"/SQLP";
                    // Quotes are stripped before the prefix test, so a quoted "/SQLPassword=a b"
                    // is masked too. In that case the output keeps its surrounding quotes.
                    if (s.Replace("\"", "").Trim().StartsWith(argument, true, CultureInfo.InvariantCulture))
                    {
                        // Only the quoting of the whole argument is kept in the masked form, so
                        // "/SQLPassword=a b" becomes "/SQLP=******".
                        if (s.Trim().StartsWith("\"") && s.Trim().EndsWith("\""))
                        {
                            maskArgs.Add("\"" + argument + "=******\"");
                        }
                        else
                        {
                            // The value is dropped entirely, so its length cannot be read from the
                            // trace.
                            maskArgs.Add(argument + "=******");
                        }
                    }
                    else
                    {
                        // Tested only when /SQLP did not match. A single argument gets at most one
                        // masking.
                        argument = @"/TSMP";
                        // Example: /TSMPassword=abc becomes /TSMP=******, and /TSMNODe=N1 is left
                        // alone because its fifth letter is N, not P.
                        if (s.Replace("\"", "").Trim().StartsWith(argument, true, CultureInfo.InvariantCulture))
                        {
                            if (s.Trim().StartsWith("\"") && s.Trim().EndsWith("\""))
                            {
                                maskArgs.Add("\"" + argument + "=******\"");
                            }
                            else
                            {
                                maskArgs.Add(argument + "=******");
                            }
                        }
                        else
                        {
                            // /REMOTECOMPUTERP matches /REMOTECOMPUTERPassword but not
                            // /REMOTECOMPUTERUser or /REMOTEComputer, because the test needs the P
                            // right after REMOTECOMPUTER.
                            argument = @"/REMOTECOMPUTERP";
                            if (s.Replace("\"", "").Trim().StartsWith(argument, true, CultureInfo.InvariantCulture))
                            {
                                if (s.Trim().StartsWith("\"") && s.Trim().EndsWith("\""))
                                {
                                    maskArgs.Add("\"" + argument + "=******\"");
                                }
                                else
                                {
                                    maskArgs.Add(argument + "=******");
                                }
                            }
                            else
                            {
                                // Anything that matched none of the three prefixes is copied as it
                                // is, quotes included.
                                maskArgs.Add(s);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // If a null entry made s.Replace throw, the list holds only the entries before it, so
            // traces built from it can be shorter than the real command.
            return maskArgs;
        }

        /// <summary>
        /// The args array is not read. This constructor sets the same state as the parameterless
        /// one.
        /// </summary>
        public CapabilityManagerSql(String[] args)
        {
            this.m_cancel = false;
            this.TraceMMC = null;
        }

        /// <summary>
        /// Neither constructor allocates native memory. That happens lazily in each operation
        /// method.
        /// </summary>
        public CapabilityManagerSql()
        {
            this.m_cancel = false;
            this.TraceMMC = null;
        }

        /// <summary>
        /// The body is empty and the caller argument is not read, so calling this has no effect on
        /// native state.
        /// </summary>
        public void HandleDestructor(string caller)
        {
        }

        /// <summary>
        /// Runs after every native operation in a finally block. It releases the native API object
        /// and sets m_api to null, so the next public call always allocates a fresh one, and state
        /// never carries over between calls.
        /// </summary>
        public unsafe void EngineCleanup()
        {
            // Runs on both success and failure paths, because every caller places it in a finally
            // block.
            this.TraceMmc(string.Format("Enter={0}", MethodInfo.GetCurrentMethod().Name));
            // The Module1.Destruct step runs only when an API object exists. The argv cleanup and the
            // delete below run in every case, including when m_api is already null.
            if (this.m_api != null)
            {
                // Destruct is called on the live object before its argv is cleared and its memory
                // is released.
                Module1.Destruct(this.m_api);
            }

            // The native argv array is cleared before the API object is deleted. The API object
            // may still refer to those arguments until it is freed.
            this.ClearArgv();
            // Here the size argument is 0, while the allocation-failure paths in the operation
            // methods pass sizeof(TdpSqlApi).
            Module1.delete(this.m_api, 0UL);
            this.m_api = null;
            // The marshal context is dropped so that strings marshalled for this call are not kept
            // alive into the next one.
            this.m_context = null;
            // The exit trace is written only after m_api and m_context are null, so a trace seen
            // means the cleanup steps above returned without throwing.
            this.TraceMmc(string.Format("Exit={0}", MethodInfo.GetCurrentMethod().Name));
        }

        /// <summary>
        /// The result list is filled in place by Module1.HandleQuerySqlResult. It stays empty for a
        /// null context, in command-only mode, and whenever Initialize fails.
        /// </summary>
        public virtual unsafe List<ISqlBackupItem> GetSqlBackupItemInfo(ISqlContext context)
        {
            List<string> argsList;
            int rc;
            TdpSqlApi* newApi;
            // Created before the null check so that every return path hands back a non-null list.
            var sqlBackupItems = new List<ISqlBackupItem>();

            // The replacement context is local. The caller's null is not changed, so the error
            // status it holds cannot be seen outside this method.
            if (null == context)
            {
                context = new SqlContext();
                context.Status = new SqlStatus();
                context.Status.RC = -1;
                context.Status.Messages.Add("Error:Context object not created.");
                return sqlBackupItems;
            }

            // With GetCommandOnly set, nothing is recorded or run here, and an empty list is
            // returned.
            if (!context.GetCommandOnly)
            {
                if (this.m_api == null)
                {
                    // Lazily allocates native storage and hands it to Module1.Construct. If Construct yields
                    // null, the finally block frees the raw allocation so it cannot leak. When Construct
                    // succeeds, the object is owned by m_api and is freed later by EngineCleanup.
                    newApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                    try
                    {
                        // Construct runs only on a non-null allocation, so a failed @new leaves
                        // m_api null and the finally block below runs delete.
                        this.m_api = newApi != null ? Module1.Construct(newApi) : null;
                    }
                    finally
                    {
                        if (this.m_api == null)
                        {
                            Module1.delete(newApi, (uint)sizeof(TdpSqlApi));
                        }
                    }
                }

                // The Callback object is not stored. It is created for its constructor, which
                // wires the status and password delegates to this.m_api. It must therefore be
                // created after m_api is assigned and before Initialize runs.
                new Callback(
                    context.commonStatusDelegate, 
                    context.TsmPwdCallbackFunc, 
                    null, 
                    this.m_api);
                // The outer try exists only for the finally. The inner try/catch turns any
                // exception into RC -1 before EngineCleanup frees the API.
                try
                {
                    try
                    {
                        // Argument order is verb, optional component list, then options. For
                        // example: Query Sql db1,db2 /COMPATibilityinfo /CONFIGfile=a.cfg
                        // /SQLSERVer=inst.
                        argsList = new List<string>();
                        argsList.Add("Query");
                        argsList.Add("Sql");

                        // Components are joined into one comma-separated argument. For example,
                        // ["db1","db2"] becomes "db1,db2". With no components the query covers
                        // whatever the native side defaults to.
                        if (context.Components.Count > 0)
                        {
                            argsList.Add(string.Join(",", context.Components));
                        }

                        // Adds the compatibility flag, the common options and the SQL
                        // authentication options, in that order.
                        argsList.AddRange(this.GetSqlComponentGetParameters(context));

                        if (context.CommandList == null)
                        {
                            // Created on demand, so repeated calls on the same context append one
                            // entry each instead of replacing earlier ones.
                            context.CommandList = new List<string[]>();
                        }

                        // The quoted copy is recorded for display or replay. Initialize receives
                        // the unquoted argsList, so its arguments reach the native layer without
                        // added quote characters.
                        context.CommandList.Add(this.AddQuote(argsList).ToArray());
                        // Initialize receives a fresh array built from argsList, not the quoted
                        // array stored in CommandList.
                        rc = this.Initialize(argsList.ToArray());
                        // The item query only runs if initialization returned 0. Status.Messages
                        // is read from the API afterwards in both cases, so initialization errors
                        // also reach the caller.
                        if (0 == rc)
                        {
                            // Items are added to sqlBackupItems in place. The returned rc replaces
                            // the Initialize rc of 0.
                            rc = Module1.HandleQuerySqlResult(this.m_api, sqlBackupItems);
                        }

                        // A new SqlStatus replaces the context's previous status, so messages from
                        // an earlier call on this context are not kept.
                        context.Status = new SqlStatus();
                        // Messages are read before the finally block runs EngineCleanup, while the
                        // API object still exists.
                        context.Status.Messages = Module1.GetMessages(this.m_api);
                        context.Status.RC = rc;
                    }
                    catch (Exception ex)
                    {
                        rc = -1;
                        context.Status = new SqlStatus();
                        context.Status.RC = -1;
                        // On this path only the exception text is reported, and native messages
                        // are not read.
                        context.Status.Messages.Add(ex.Message);
                    }
                }
                finally
                {
                    // Frees the API even when the catch handled an exception, so the next call
                    // starts with m_api null.
                    this.EngineCleanup();
                }
            }

            // May hold items added before an exception, because the list is filled in place.
            return sqlBackupItems;
        }

        /// <summary>
        /// Unlike GetSqlBackupItemInfo, this method ignores GetCommandOnly and always runs the
        /// native query. It builds the same "Query Sql" arguments but fills group/file items
        /// through Module1.HandleQueryFileGroupResult.
        /// </summary>
        public virtual unsafe List<ISqlBackupItemGroupFile> GetSqlBackupItemGroupFileInfo(ISqlContext context)
        {
            // GetCommandOnly is never read here, so a command-only context still gets a native
            // run.
            List<string> argsList;
            int rc;
            TdpSqlApi* newApi;
            // The same list instance is returned on every path, empty unless the native handler
            // filled it.
            var backupItemGroupFiles = new List<ISqlBackupItemGroupFile>();
            if (null == context)
            {
                context = new SqlContext();
                context.Status = new SqlStatus();
                context.Status.RC = -1;
                context.Status.Messages.Add("Error:Context object not created.");
                return backupItemGroupFiles;
            }

            // Allocation happens before any argument is built, so a failed allocation still
            // reaches Initialize with m_api null.
            if (this.m_api == null)
            {
                newApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                try
                {
                    this.m_api = newApi != null ? Module1.Construct(newApi) : null;
                }
                finally
                {
                    if (this.m_api == null)
                    {
                        Module1.delete(newApi, (uint)sizeof(TdpSqlApi));
                    }
                }
            }

            // Only status and password delegates are attached. No interactive delegate is given to
            // this query.
            new Callback(
                context.commonStatusDelegate,
                context.TsmPwdCallbackFunc,
                null,
                this.m_api);
            try
            {
                try
                {
                    argsList = new List<string>();
                    argsList.Add("Query");
                    argsList.Add("Sql");

                    // Components is read without a null check, so a null list throws inside the
                    // try and is reported as RC -1.
                    if (context.Components.Count > 0)
                    {
                        argsList.Add(string.Join(",", context.Components));
                    }

                    // Uses the same option builder as GetSqlBackupItemInfo, so both queries send
                    // identical arguments for the same context.
                    argsList.AddRange(this.GetSqlComponentGetParameters(context));

                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }

                    // Each call adds one entry to CommandList, even when the native query later
                    // fails.
                    context.CommandList.Add(this.AddQuote(argsList).ToArray());
                    rc = this.Initialize(argsList.ToArray());
                    if (0 == rc)
                    {
                        // Called only when Initialize returned 0, and it fills
                        // backupItemGroupFiles in place.
                        rc = Module1.HandleQueryFileGroupResult(this.m_api, backupItemGroupFiles);
                    }

                    // Status is rebuilt after the query, so RC is the handler's rc, or the
                    // Initialize rc if the handler was skipped.
                    context.Status = new SqlStatus();
                    context.Status.Messages = Module1.GetMessages(this.m_api);
                    context.Status.RC = rc;
                }
                catch (Exception ex)
                {
                    rc = -1;
                    context.Status = new SqlStatus();
                    context.Status.RC = -1;
                    context.Status.Messages.Add(ex.Message);
                }
            }
            finally
            {
                // Runs after the catch, so an exception never leaves the native API allocated.
                this.EngineCleanup();
            }

            // Returned even when Status.RC is non-zero, so callers must check context.Status and
            // not only the list's count.
            return backupItemGroupFiles;
        }

        /// <summary>
        /// Lists restorable backups with "Query tsm". For a mixed node, items from both node kinds
        /// are merged. If RefreshFilterName is set, the result is then filtered with the wildcard
        /// rules of Match.
        /// </summary>
        public virtual unsafe List<ISqlRestoreItem> GetSqlRestoreItems(ISqlContext context)
        {
            // Shared by the null-context path, the command-only path and the query path, so
            // filtering at the end sees whichever list was built.
            var sqlRestoreItems = new List<ISqlRestoreItem>();
            // A null context skips the query and also the filter check below, and the empty list
            // is returned.
            if (context != null)
            {
                if (!context.GetCommandOnly)
                {
                    TdpSqlApi* restoreItemApi;
                    if (this.m_api == null)
                    {
                        restoreItemApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                        try
                        {
                            this.m_api = restoreItemApi != null ? Module1.Construct(restoreItemApi) : null;
                        }
                        finally
                        {
                            if (this.m_api == null)
                            {
                                Module1.delete(restoreItemApi, (uint)sizeof(TdpSqlApi));
                            }
                        }
                    }

                    // Wired after m_api is set and before Initialize, matching the other
                    // operations.
                    new Callback(
                        context.commonStatusDelegate, 
                        context.TsmPwdCallbackFunc, 
                        null, 
                        this.m_api);
                    int rc;
                    try
                    {
                        try
                        {
                            // Command shape: Query tsm <components> <type> /All or /Active and
                            // further options, for example Query tsm db1 Full /Active
                            // /CONFIGfile=a.cfg.
                            var list = new List<string>();
                            list.Add("Query");
                            list.Add("tsm");
                            int num;
                            // A null Components list is treated as empty here, so no component
                            // argument is added.
                            if (context.Components != null)
                            {
                                num = context.Components.Count;
                            }
                            else
                            {
                                num = 0;
                            }

                            if (num > 0)
                            {
                                list.Add(string.Join(",", context.Components));
                            }

                            // Supplies the backup type first, then query flags, then the common
                            // options.
                            list.AddRange(this.GetSqlRestoreItemsParameters(context));
                            if (context.CommandList == null)
                            {
                                context.CommandList = new List<string[]>();
                            }

                            // The quoted command is recorded before the native call, so it appears
                            // in CommandList even if Initialize fails.
                            context.CommandList.Add(this.AddQuote(list).ToArray());
                            rc = this.Initialize(list.ToArray());
                            if (rc == 0)
                            {
                                // The backup node kind decides which source or sources are
                                // queried. backupNodeMix_s queries the Dp source first and then
                                // the NetP source, and any other value queries Dp only.
                                backupNode_s backupNode;
                                // EnableCancel and GetBackupNode use this local copy. The handlers
                                // below read m_api, which points to the same object for the whole
                                // call.
                                TdpSqlApi* api = this.m_api;
                                // The query may take a long time, so it is made cancellable for
                                // its duration. DisableCancel in the finally block clears the
                                // target even if the query throws.
                                this.EnableCancel(api);
                                try
                                {
                                    // The node kind is read from the initialized API, so it
                                    // reflects the arguments passed to Initialize.
                                    backupNode = Module1.GetBackupNode(api);
                                    Nullable<DateTime> fromDateTime;
                                    // When date filtering is off, both bounds are empty Nullable
                                    // values, so the handler gets no dates even if the context
                                    // holds some.
                                    if (context.bRefreshFilterDateEnabled)
                                    {
                                        fromDateTime = context.RefreshFilterFromDateTime;
                                    }
                                    else
                                    {
                                        fromDateTime = new Nullable<DateTime>();
                                    }

                                    Nullable<DateTime> toDateTime;
                                    if (context.bRefreshFilterDateEnabled)
                                    {
                                        toDateTime = context.RefreshFilterToDateTime;
                                    }
                                    else
                                    {
                                        toDateTime = new Nullable<DateTime>();
                                    }

                                    switch (backupNode)
                                    {
                                        case backupNode_s.backupNodeNetP_s:
                                            // Only the NetP source is queried for a pure NetP
                                            // node.
                                            rc = Module1.HandleQueryTsmResult(
                                                this.m_api, 
                                                sqlRestoreItems, 
                                                context.bFileInfo, 
                                                context.bFileInfoMountWait, 
                                                context.bRefreshFilterDateEnabled, 
                                                fromDateTime, 
                                                toDateTime, 
                                                backupNode_s.backupNodeNetP_s);
                                            break;
                                        case backupNode_s.backupNodeMix_s:
                                            {
                                                // NetP results go into a separate list and are
                                                // appended after the Dp items, so Dp items always
                                                // come first. The NetP query runs only if the Dp
                                                // query returned 0, and its rc replaces the Dp rc.
                                                List<ISqlRestoreItem> sqlRestoreItems2;
                                                sqlRestoreItems2 = new List<ISqlRestoreItem>();
                                                // Dp items go straight into the main result list.
                                                rc = Module1.HandleQueryTsmResult(
                                                    this.m_api, 
                                                    sqlRestoreItems, 
                                                    context.bFileInfo, 
                                                    context.bFileInfoMountWait, 
                                                    context.bRefreshFilterDateEnabled, 
                                                    fromDateTime, 
                                                    toDateTime, 
                                                    backupNode_s.backupNodeDp_s);
                                                if (rc == 0)
                                                {
                                                    // This rc overwrites the Dp rc, so a failed NetP
                                                    // query makes the whole call report failure even
                                                    // though Dp items are already in the list.
                                                    rc = Module1.HandleQueryTsmResult(
                                                        this.m_api, 
                                                        sqlRestoreItems2, 
                                                        context.bFileInfo, 
                                                        context.bFileInfoMountWait, 
                                                        context.bRefreshFilterDateEnabled, 
                                                        fromDateTime, 
                                                        toDateTime, 
                                                        backupNode_s.backupNodeNetP_s);
                                                    if (sqlRestoreItems2.Count > 0)
                                                    {
                                                        // Example: 3 Dp items and 2 NetP items give a list
                                                        // of 5, Dp first.
                                                        sqlRestoreItems.AddRange(sqlRestoreItems2);
                                                    }
                                                }

                                                break;
                                            }

                                        default:
                                            // Any node kind other than NetP and Mix, including
                                            // unknown values, is queried as Dp.
                                            rc = Module1.HandleQueryTsmResult(
                                                this.m_api, 
                                                sqlRestoreItems, 
                                                context.bFileInfo, 
                                                context.bFileInfoMountWait, 
                                                context.bRefreshFilterDateEnabled, 
                                                fromDateTime, 
                                                toDateTime, 
                                                backupNode_s.backupNodeDp_s);
                                            break;
                                    }
                                }
                                finally
                                {
                                    // Runs even if a handler throws. The exception then reaches
                                    // the catch below with m_apiCancel already cleared.
                                    this.DisableCancel();
                                }
                            }

                            // Built after the cancel window closes. Messages come from the same
                            // API object before EngineCleanup frees it.
                            context.Status = new SqlStatus();
                            context.Status.RC = rc;
                            context.Status.Messages = Module1.GetMessages(this.m_api);
                        }
                        catch (Exception ex)
                        {
                            // The exception message replaces anything the handlers reported, and
                            // items already added stay in the list.
                            rc = -1;
                            context.Status = new SqlStatus();
                            context.Status.RC = -1;
                            context.Status.Messages.Add(ex.Message);
                        }
                    }
                    finally
                    {
                        // Frees the API for both the success path and the exception path.
                        this.EngineCleanup();
                    }
                }
            }

            // Filtering applies even when GetCommandOnly skipped the query. In that case it runs
            // over an empty list.
            if (context != null && context.RefreshFilterName != null)
            {
                // Example: a filter of db* keeps items named db1 and dbX from the merged list and
                // keeps their original order.
                return this.GetMatchedRestoreItemList(context.RefreshFilterName, sqlRestoreItems);
            }

            // Returned unfiltered when RefreshFilterName is null.
            return sqlRestoreItems;
        }

        /// <summary>
        /// Reads configuration values with "Query Tdp". Only the common parameters are added, so no
        /// SQL server or authentication arguments are sent.
        /// </summary>
        public virtual unsafe List<ISqlCfgItem> GetSqlCfgDataFromCfgFile(ISqlContext context)
        {
            List<string> argsList;
            int rc;
            TdpSqlApi* newApi;
            // Filled in place by Module1.HandleQueryTdpResult and returned on every path.
            var sqlCfgItems = new List<ISqlCfgItem>();

            if (null == context)
            {
                context = new SqlContext();
                context.Status = new SqlStatus();
                context.Status.RC = -1;
                context.Status.Messages.Add("Error:Context object not created.");
                return sqlCfgItems;
            }

            // With GetCommandOnly set, no command is recorded here, so CommandList gets no entry
            // for this request.
            if (!context.GetCommandOnly)
            {
                if (this.m_api == null)
                {
                    newApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                    try
                    {
                        this.m_api = newApi != null ? Module1.Construct(newApi) : null;
                    }
                    finally
                    {
                        if (this.m_api == null)
                        {
                            Module1.delete(newApi, (uint)sizeof(TdpSqlApi));
                        }
                    }
                }

                // The delegates are attached before argument building, so they are already in
                // place when Initialize runs.
                new Callback(
                    context.commonStatusDelegate, 
                    context.TsmPwdCallbackFunc, 
                    null, 
                    (TdpSqlApi*)this.m_api);
                try
                {
                    try
                    {
                        // Example command: Query Tdp /CONFIGfile=a.cfg /LOGfile=a.log. No
                        // components, SQL server or authentication options are sent.
                        argsList = new List<string>();
                        argsList.Add("Query");
                        argsList.Add("Tdp");

                        argsList.AddRange(this.CommonGetParameters(context));
                        if (context.CommandList == null)
                        {
                            context.CommandList = new List<string[]>();
                        }

                        // The quoted copy is recorded, and Initialize below gets the unquoted
                        // list.
                        context.CommandList.Add(this.AddQuote(argsList).ToArray());
                        rc = this.Initialize(argsList.ToArray());
                        if (0 == rc)
                        {
                            // Runs only when initialization succeeded. Its rc becomes Status.RC.
                            rc = Module1.HandleQueryTdpResult(this.m_api, sqlCfgItems);
                        }

                        // The status is replaced after the query, so earlier messages on this
                        // context are dropped.
                        context.Status = new SqlStatus();
                        context.Status.Messages = Module1.GetMessages(this.m_api);
                        context.Status.RC = rc;
                    }
                    catch (Exception ex)
                    {
                        rc = -1;
                        context.Status = new SqlStatus();
                        context.Status.RC = -1;
                        context.Status.Messages.Add(ex.Message);
                    }
                }
                finally
                {
                    // The native API is freed before the list is returned.
                    this.EngineCleanup();
                }
            }

            // Empty when GetCommandOnly is set, when the context is null, or when the query failed
            // before filling it.
            return sqlCfgItems;
        }

        /// <summary>
        /// Runs the verb from context.Command followed by the common parameters. context.Command is
        /// then overwritten with the quoted form, so calling this twice on the same context adds
        /// the common parameters again.
        /// </summary>
        public virtual unsafe int SetSqlCfgDataToCfgFile(ISqlContext context)
        {
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    MethodBase.GetCurrentMethod().Name));

            // -1 is returned as it is only for a null context. Every other path assigns num from
            // Initialize, ProcessCommand or the catch.
            var num = -1;
            if (null == context)
            {
                context = new SqlContext();
                context.Status = new SqlStatus();
                context.Status.RC = -1;
                context.Status.Messages.Add("Error:Context object not created.");
                return -1;
            }

            List<string> argsList;
            // Unlike the query methods, this one allocates without checking GetCommandOnly, so it
            // always runs the command.
            if (this.m_api == null)
            {
                var temp = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                try
                {
                    this.m_api = temp != null ? Module1.Construct(temp) : null;
                }
                finally
                {
                    if (this.m_api == null)
                    {
                        Module1.delete(temp, (uint)sizeof(TdpSqlApi));
                    }
                }
            }

            // The status and password delegates are wired for the configuration write. No
            // interactive delegate is passed.
            new Callback(
                context.commonStatusDelegate, 
                context.TsmPwdCallbackFunc, 
                null, 
                this.m_api);
            try
            {
                try
                {
                    argsList = new List<string>();
                    // context.Command must be non-null and must supply the verb. AddRange throws
                    // on null, and that exception becomes RC -1 through the catch below.
                    argsList.AddRange(context.Command);
                    // The common options are appended after the caller's verb. For example,
                    // Command [set, BUFFers=3] gives set BUFFers=3 /CONFIGfile=a.cfg.
                    argsList.AddRange(this.CommonGetParameters(context));
                    // The merged list is traced in masked form, so a /TSMPassword value from the
                    // common options does not appear.
                    this.TraceMmc(string.Format(
                        "[SetSqlCfgDataToCfgFile] Parameters -> {0}",
                        string.Join(" ", this.MaskPasswordArgs(argsList).ToArray())));
                    // This happens before Initialize, so the caller sees the recorded command even
                    // if initialization fails.
                    context.Command = this.AddQuote(argsList).ToArray();
                    // This traces context.Command, which is the quoted form. Masking still applies
                    // because quotes are stripped before the prefix test.
                    this.TraceMmc(string.Format(
                        "[SetSqlCfgDataToCfgFile] Command -> {0}",
                        string.Join(" ", this.MaskPasswordArgs(new List<string>(context.Command)).ToArray())));
                    // The same masked list as the first trace, written again just before
                    // initialization.
                    this.TraceMmc(string.Format(
                        "[SetSqlCfgDataToCfgFile] Parameters -> {0}", 
                        string.Join(
                            " ", 
                            this.MaskPasswordArgs(argsList).ToArray())));
                    // Initialize gets the unquoted argsList, not the quoted array just stored in
                    // context.Command.
                    num = this.Initialize(argsList.ToArray());
                    if (0 == num)
                    {
                        // ProcessCommand performs the write, and its rc replaces the Initialize
                        // rc.
                        num = Module1.ProcessCommand(this.m_api);
                        this.TraceMmc(string.Format(
                                "[SetSqlCfgDataToCfgFile] PrcessCommand exited with RC -> {0}",
                                num));
                    }
                    else
                    {
                        // When initialization fails, ProcessCommand is skipped and its rc is
                        // traced instead.
                        this.TraceMmc(string.Format(
                                "[SetSqlCfgDataToCfgFile] Initializing failed with RC -> {0}", 
                                num));
                    }

                    // Messages are collected whether initialization or the command failed, so the
                    // caller sees the native error text.
                    context.Status = new SqlStatus();
                    context.Status.Messages = Module1.GetMessages(this.m_api);
                    context.Status.RC = num;
                }
                catch (Exception ex)
                {
                    // Exceptions, including the one from a null context.Command, end here with RC
                    // -1 and the exception message.
                    num = -1;
                    context.Status = new SqlStatus();
                    context.Status.RC = -1;
                    context.Status.Messages.Add(ex.Message);
                }
            }
            finally
            {
                // Frees the API before the exit trace, so the trace follows the cleanup.
                this.EngineCleanup();
            }

            this.TraceMmc(string.Format("Exit={0}", MethodBase.GetCurrentMethod().Name));

            // The same value as context.Status.RC on every path except the null-context path,
            // where the local context is discarded.
            return num;
        }

        /// <summary>
        /// Returns a new empty list on each call. taskId is not read and no native call is made.
        /// </summary>
        public virtual List<ISqlTaskStatusDetailsProtect> GetSqlTaskStatusDetailsProtect(string taskId)
        {
            List<ISqlTaskStatusDetailsProtect> sqlTaskStsDetailsPro;
            sqlTaskStsDetailsPro = new List<ISqlTaskStatusDetailsProtect>();
            return sqlTaskStsDetailsPro;
        }

        /// <summary>
        /// Same as the protect variant: a new empty list, with no native work and no use of taskId.
        /// </summary>
        public virtual List<ISqlTaskStatusDetailsRecover> GetSqlTaskStatusDetailsRecover(string taskId)
        {
            List<ISqlTaskStatusDetailsRecover> sqlTaskStsDetailsRev;
            sqlTaskStsDetailsRev = new List<ISqlTaskStatusDetailsRecover>();
            return sqlTaskStsDetailsRev;
        }

        /// <summary>
        /// Runs "backup" for the listed components. A null context, or a context with no
        /// components, gets RC -1 and no native call is made.
        /// </summary>
        public virtual unsafe int BackupSqlDbItems(ISqlContext context)
        {
            // -1 is also the value returned when GetCommandOnly skips the native work.
            var num = -1;
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    "CapabilityManagerSql::BackupSqlDbItems"));

            // context.Components is dereferenced before the inner null check at the list join, so
            // a null Components list throws here instead of being treated as empty.
            if (null != context && 0 != context.Components.Count)
            {
                // In command-only mode no argument list is built and nothing is added to
                // CommandList.
                if (!context.GetCommandOnly)
                {
                    List<string> argsList;
                    TdpSqlApi* backupItemApi;
                    TdpSqlApi* api;
                    // A fresh API object is expected here, because the previous operation's
                    // EngineCleanup left m_api null.
                    if (this.m_api == null)
                    {
                        backupItemApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                        try
                        {
                            this.m_api = backupItemApi != null ? Module1.Construct(backupItemApi) : null;
                        }
                        finally
                        {
                            if (this.m_api == null)
                            {
                                Module1.delete(backupItemApi, (uint)sizeof(TdpSqlApi));
                            }
                        }
                    }

                    // Backup passes InteractiveCallBack as well, unlike the query paths, which
                    // pass null. The native side can therefore prompt during a backup.
                    new Callback(
                        context.commonStatusDelegate, 
                        context.TsmPwdCallbackFunc, 
                        context.InteractiveCallBack, 
                        this.m_api);
                    try
                    {
                        try
                        {
                            // Command shape: backup <components> <type and options>, for example
                            // backup db1,db2 Full /Quiet /SQLSERVer=inst /CONFIGfile=a.cfg.
                            argsList = new List<string>();
                            argsList.Add("backup");
                            // This repeats the outer count check, so it always holds at this
                            // point.
                            if (context.Components != null && context.Components.Count > 0)
                            {
                                argsList.Add(string.Join(",", context.Components));
                            }

                            // The type keyword comes first, then type-specific options, tuning
                            // options, SQL authentication and common options.
                            argsList.AddRange(this.BackupSqlComponentGetParameters(context));
                            if (context.CommandList == null)
                            {
                                context.CommandList = new List<string[]>();
                            }

                            // Recorded before initialization, so a failed backup still leaves its
                            // command in CommandList.
                            context.CommandList.Add(this.AddQuote(argsList).ToArray());
                            // Initialize gets the unquoted list.
                            num = this.Initialize(argsList.ToArray());
                            if (0 == num)
                            {
                                // Only ProcessCommand is inside the cancel window. Initialize and
                                // message collection are not cancellable.
                                api = this.m_api;
                                this.EnableCancel(api);
                                try
                                {
                                    // A cancel request during this call can target api through
                                    // m_apiCancel until DisableCancel runs.
                                    num = Module1.ProcessCommand(api);
                                }
                                finally
                                {
                                    this.DisableCancel();
                                }
                            }

                            // RC is set first and then messages, which are read from the API
                            // before EngineCleanup frees it.
                            context.Status = new SqlStatus();
                            context.Status.RC = num;
                            context.Status.Messages = Module1.GetMessages(this.m_api);
                        }
                        catch (Exception ex)
                        {
                            // The exception text becomes the only message, and the API is still
                            // freed by the finally block.
                            num = -1;
                            context.Status = new SqlStatus();
                            context.Status.RC = -1;
                            context.Status.Messages.Add(ex.Message);
                        }
                    }
                    finally
                    {
                        // Runs once per call, after either the success path or the catch.
                        this.EngineCleanup();
                    }
                }

                // The exit trace is written even when GetCommandOnly skipped the work. num then
                // keeps its initial -1.
                this.TraceMmc(
                    string.Format(
                        "Exit={0} with rc = {1}", 
                        "CapabilityManagerSql::BackupSqlDbItems", 
                        num));

                // Returned after the exit trace. The value equals context.Status.RC when the
                // backup ran.
                return num;
            }

            // These error paths return -1 for both a null context and an empty Components list,
            // and the same message is used for both.
            context = new SqlContext();
            context.Status = new SqlStatus();
            context.Status.RC = -1;
            context.Status.Messages.Add("Error: Context object not created.");
            return -1;
        }

        /// <summary>
        /// Replays every command already stored in context.CommandList, one native API instance per
        /// command. A Start status event is sent before the first command, and a Finish event with
        /// ObjectIndex counting up from 1 is sent after each one. The return value is the rc of the
        /// last command that ran.
        /// </summary>
        public virtual unsafe int BackupSqlDbGroupFileSetItems(ISqlContext context)
        {
            // Finish events are sent only when a Start event was sent first, so a caller never
            // gets a Finish without a Start.
            var isStatusStarted = false;
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    "CapabilityManagerSql::BackupSqlDbGroupFileSetItems"));

            // num starts at 0, so a null context, command-only mode or an empty CommandList all
            // return 0.
            var num = 0;
            if (null != context)
            {
                // Stays null unless a Start event is sent. It is then used only under
                // isStatusStarted.
                ICommonTaskStatusDetails commonTaskStatusDetails = null;
                // Status events are sent only when a delegate exists and the batch will really
                // run.
                if (null != context.commonStatusDelegate && !context.GetCommandOnly)
                {
                    // CommonTaskStatusDetails is copied into the interface variable once (boxed if
                    // it is a struct). The later Type and ObjectIndex updates change that single
                    // shared instance, so the index keeps counting across iterations.
                    commonTaskStatusDetails = default(CommonTaskStatusDetails);
                    commonTaskStatusDetails.Type = CommonStatusType.Start;
                    // CommandList must be non-null here. ObjectTotal is the number of commands, so
                    // the last Finish event reports ObjectIndex == ObjectTotal.
                    commonTaskStatusDetails.ObjectTotal = (uint)context.CommandList.Count;
                    commonTaskStatusDetails.ObjectIndex = 0u;
                    isStatusStarted = true;
                    // Example: 3 stored commands give Start 0/3 here, then Finish 1/3, 2/3 and 3/3
                    // if none is cancelled.
                    context.commonStatusDelegate(commonTaskStatusDetails);
                }

                if (!context.GetCommandOnly)
                {
                    // m_apiCancel stays null for the whole batch, and only the flag is reset. A
                    // cancel is detected between commands through m_cancel, not by targeting the
                    // running API.
                    this.m_apiCancel = null;
                    this.m_cancel = false;
                    // CommandList.Count is read again on each pass, and this loop does not add to
                    // it.
                    var i = 0;
                    while (i < context.CommandList.Count)
                    {
                        // m_api is null again after each EngineCleanup, so every command gets its
                        // own freshly allocated native API.
                        if (this.m_api == null)
                        {
                            var temp = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                            try
                            {
                                this.m_api = temp != null ? Module1.Construct(temp) : null;
                            }
                            finally
                            {
                                if (this.m_api == null)
                                {
                                    Module1.delete(temp, (uint)sizeof(TdpSqlApi));
                                }
                            }
                        }

                        // Each command gets a new Callback on its own API object, including the
                        // interactive delegate.
                        new Callback(
                            context.commonStatusDelegate, 
                            context.TsmPwdCallbackFunc, 
                            context.InteractiveCallBack, 
                            this.m_api);
                        try
                        {
                            try
                            {
                                // CommandList.ToArray() builds a full array on every pass. Each
                                // stored entry is already a quoted string[] from AddQuote and goes
                                // to Initialize as it is.
                                num = this.Initialize(context.CommandList.ToArray()[i]);
                                // Neither a non-zero rc nor a caught exception ends the loop. Only
                                // the cancel check below does.
                                if (num == 0)
                                {
                                    num = Module1.ProcessCommand(this.m_api);
                                }

                                // The Finish event is sent before the cancel check, so a cancelled
                                // command is still counted as finished.
                                if (isStatusStarted)
                                {
                                    commonTaskStatusDetails.Type = CommonStatusType.Finish;
                                    var objectIndex = commonTaskStatusDetails.ObjectIndex;
                                    // Counts the Finish events sent so far.
                                    commonTaskStatusDetails.ObjectIndex = objectIndex + 1u;
                                    context.commonStatusDelegate(commonTaskStatusDetails);
                                }

                                // The status is replaced for each command, so after the loop it
                                // holds only the last command's result.
                                context.Status = new SqlStatus();
                                // A cancel stops the remaining commands and reports RC 415 with no
                                // messages. The finally block still frees the API before the break
                                // leaves the loop.
                                if (this.m_cancel)
                                {
                                    // The cancelled command's own rc and messages are discarded in
                                    // favour of RC 415.
                                    context.Status.RC = 415;
                                    context.Status.Messages = new List<string>();
                                    break;
                                }
                                else
                                {
                                    // A command that failed without cancellation reports its own
                                    // rc, and the loop goes on to the next command.
                                    context.Status.RC = num;
                                    context.Status.Messages = Module1.GetMessages(this.m_api);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A caught exception is recorded for this command only, and the
                                // next command still runs.
                                context.Status = new SqlStatus();
                                context.Status.RC = -1;
                                context.Status.Messages.Add(ex.Message);
                            }
                        }
                        finally
                        {
                            // Runs for every command, including the one that hit the cancel break,
                            // so no API object is left allocated.
                            this.EngineCleanup();
                        }

                        // Advanced only after cleanup, so each index is initialized and freed
                        // exactly once unless a cancel breaks out first.
                        i++;
                    }

                    // The cancel state is reset after the batch, so a late cancel flag cannot
                    // affect the next operation.
                    this.m_apiCancel = null;
                    this.m_cancel = false;
                }
            }

            // Traces num, the rc of the last command processed, which after a cancel is that
            // command's native rc, not 415.
            this.TraceMmc(
                string.Format(
                    "Exit={0} with rc= {1}", 
                    "CapabilityManagerSql::BackupSqlDbGroupFileSetItems", 
                    num));

            return num;
        }

        /// <summary>
        /// Runs "restore" for the listed components, with parameters from
        /// RestoreSqlBackupGetParameters. That method is defined elsewhere in this partial class.
        /// </summary>
        public virtual unsafe int RestoreSqlDbItems(ISqlContext context)
        {
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    "CapabilityManagerSql::RestoreSqlDbItems"));

            // num starts at 0, so command-only mode returns 0 without any native work.
            var num = 0;
            // Components is read without a null check, so a null list throws here, before any
            // native allocation.
            if (null != context && 0 != context.Components.Count)
            {
                if (!context.GetCommandOnly)
                {
                    List<string> argsList;
                    TdpSqlApi* restoreItemApi;
                    TdpSqlApi* currentApi;
                    if (this.m_api == null)
                    {
                        restoreItemApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                        try
                        {
                            this.m_api = restoreItemApi != null ? Module1.Construct(restoreItemApi) : null;
                        }
                        finally
                        {
                            if (this.m_api == null)
                            {
                                Module1.delete(restoreItemApi, (uint)sizeof(TdpSqlApi));
                            }
                        }
                    }

                    // No interactive delegate is given for restore, unlike backup.
                    new Callback(
                        context.commonStatusDelegate, 
                        context.TsmPwdCallbackFunc, 
                        null, 
                        this.m_api);
                    try
                    {
                        try
                        {
                            argsList = new List<string>();
                            // Command shape: restore <components> <options from
                            // RestoreSqlBackupGetParameters>.
                            argsList.Add("restore");
                            if (context.Components != null && context.Components.Count > 0)
                            {
                                argsList.Add(string.Join(",", context.Components));
                            }

                            // The option list comes from a builder defined elsewhere in this
                            // partial class.
                            argsList.AddRange(this.RestoreSqlBackupGetParameters(context));
                            if (context.CommandList == null)
                            {
                                context.CommandList = new List<string[]>();
                            }

                            // One CommandList entry is added per call, quoted for display.
                            context.CommandList.Add(this.AddQuote(argsList).ToArray());
                            // The unquoted list goes to the native layer.
                            num = this.Initialize(argsList.ToArray());
                            if (0 == num)
                            {
                                currentApi = this.m_api;
                                // The restore command can be cancelled while ProcessCommand runs.
                                this.EnableCancel(currentApi);
                                try
                                {
                                    // Its rc replaces the Initialize rc of 0.
                                    num = Module1.ProcessCommand(currentApi);
                                }
                                finally
                                {
                                    this.DisableCancel();
                                }
                            }

                            // Messages are collected on both success and failure.
                            context.Status = new SqlStatus();
                            context.Status.Messages = Module1.GetMessages(this.m_api);
                            context.Status.RC = num;
                        }
                        catch (Exception ex)
                        {
                            // The exception text is reported with RC -1, and cleanup follows in
                            // the finally block.
                            num = -1;
                            context.Status = new SqlStatus();
                            context.Status.RC = -1;
                            context.Status.Messages.Add(ex.Message);
                        }
                    }
                    finally
                    {
                        // Frees the API in every case where it was allocated here.
                        this.EngineCleanup();
                    }
                }

                this.TraceMmc(
                    string.Format(
                        "Exit={0} with rc= {1}", 
                        "CapabilityManagerSql::RestoreSqlDbItems", 
                        num));

                // Returns 0 in command-only mode, and otherwise the native or exception rc.
                return num;
            }

            // A null context or an empty Components list returns 0 here, with RC 0 in a local
            // status the caller never receives.
            context = new SqlContext();
            context.Status = new SqlStatus();
            context.Status.RC = 0;
            context.Status.Messages.Add("Error:Context object not created.");
            return 0;
        }

        /// <summary>
        /// Runs "Inactivate" for the components. It uses the same shape as restore: cancellable
        /// native execution, with messages always collected afterwards.
        /// </summary>
        public virtual unsafe int InactivateSqlBackups(ISqlContext context)
        {
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    "CapabilityManagerSql::InactivateSqlBackups"));

            // Starts at 0, and command-only mode returns it unchanged.
            var num = 0;
            // Components must be non-null, because Count is read before the inner null check.
            if (null != context && 0 != context.Components.Count)
            {
                if (!context.GetCommandOnly)
                {
                    List<string> argsList;
                    TdpSqlApi* deleteItemApi;
                    TdpSqlApi* api;
                    if (this.m_api == null)
                    {
                        deleteItemApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                        try
                        {
                            this.m_api = deleteItemApi != null ? Module1.Construct(deleteItemApi) : null;
                        }
                        finally
                        {
                            if (this.m_api == null)
                            {
                                Module1.delete(deleteItemApi, (uint)sizeof(TdpSqlApi));
                            }
                        }
                    }

                    // Only the status and password delegates are attached for this command.
                    new Callback(
                        context.commonStatusDelegate, 
                        context.TsmPwdCallbackFunc, 
                        null, 
                        this.m_api);
                    try
                    {
                        try
                        {
                            argsList = new List<string>();
                            // Command shape: Inactivate <components> <options>, for example
                            // Inactivate db1 with the options from
                            // InactivateBackupSqlComponentGetParameters.
                            argsList.Add("Inactivate");
                            if (context.Components != null && context.Components.Count > 0)
                            {
                                argsList.Add(string.Join(",", context.Components));
                            }

                            // The option builder is defined elsewhere in this partial class.
                            argsList.AddRange(this.InactivateBackupSqlComponentGetParameters(context));
                            if (context.CommandList == null)
                            {
                                context.CommandList = new List<string[]>();
                            }

                            // Recorded before Initialize, so the entry stays even if the run
                            // fails.
                            context.CommandList.Add(this.AddQuote(argsList).ToArray());
                            num = this.Initialize(argsList.ToArray());
                            if (0 == num)
                            {
                                api = this.m_api;
                                // Cancellable only while ProcessCommand runs.
                                this.EnableCancel(api);
                                try
                                {
                                    num = Module1.ProcessCommand(api);
                                }
                                finally
                                {
                                    this.DisableCancel();
                                }
                            }

                            // Messages are read before cleanup, whatever the rc.
                            context.Status = new SqlStatus();
                            context.Status.Messages = Module1.GetMessages(this.m_api);
                            context.Status.RC = num;
                        }
                        catch (Exception ex)
                        {
                            num = -1;
                            context.Status = new SqlStatus();
                            context.Status.RC = -1;
                            context.Status.Messages.Add(ex.Message);
                        }
                    }
                    finally
                    {
                        // Frees the API after success or after the catch.
                        this.EngineCleanup();
                    }
                }

                this.TraceMmc(
                    string.Format(
                        "Exit={0} with rc= {1}", 
                        "CapabilityManagerSql::InactivateSqlBackups", 
                        num));

                // The native rc, -1 after an exception, or 0 in command-only mode.
                return num;
            }

            // A null context or no components returns 0 without any native call.
            context = new SqlContext();
            context.Status = new SqlStatus();
            context.Status.RC = 0;
            context.Status.Messages.Add("Error:Context object not created.");
            return 0;
        }

        /// <summary>
        /// Builds "Delete Backup &lt;components&gt; &lt;type&gt; ..." and runs it as a cancellable
        /// command.
        /// </summary>
        public virtual unsafe int DeleteSqlBackups(ISqlContext context)
        {
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    "CapabilityManagerSql::DeleteSqlBackups"));

            // 0 is returned unchanged when GetCommandOnly skips the deletion.
            var num = 0;
            // A null Components list throws at this Count read before any native allocation.
            if (null != context && 0 != context.Components.Count)
            {
                if (!context.GetCommandOnly)
                {
                    List<string> argsList;
                    TdpSqlApi* deleteItemApi;
                    TdpSqlApi* api;
                    if (this.m_api == null)
                    {
                        deleteItemApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                        try
                        {
                            this.m_api = deleteItemApi != null ? Module1.Construct(deleteItemApi) : null;
                        }
                        finally
                        {
                            if (this.m_api == null)
                            {
                                Module1.delete(deleteItemApi, (uint)sizeof(TdpSqlApi));
                            }
                        }
                    }

                    // No interactive delegate is passed, so prompts are not routed to the caller
                    // during deletion.
                    new Callback(
                        context.commonStatusDelegate, 
                        context.TsmPwdCallbackFunc, 
                        null, 
                        this.m_api);
                    try
                    {
                        try
                        {
                            argsList = new List<string>();
                            // The two verb tokens are sent as separate arguments, Delete then
                            // Backup.
                            argsList.Add("Delete");
                            argsList.Add("Backup");
                            if (context.Components != null && context.Components.Count > 0)
                            {
                                argsList.Add(string.Join(",", context.Components));
                            }

                            // Example: Delete Backup db1 Full /OBJect=a,b /Quiet
                            // /CONFIGfile=a.cfg, with the type right after the components.
                            argsList.AddRange(this.DeleteBackupSqlComponentGetParameters(context));
                            if (context.CommandList == null)
                            {
                                context.CommandList = new List<string[]>();
                            }

                            // The quoted copy is recorded, and the unquoted list is initialized
                            // next.
                            context.CommandList.Add(this.AddQuote(argsList).ToArray());
                            num = this.Initialize(argsList.ToArray());
                            if (0 == num)
                            {
                                api = this.m_api;
                                // Deletion is cancellable only during ProcessCommand.
                                this.EnableCancel(api);
                                try
                                {
                                    num = Module1.ProcessCommand(api);
                                }
                                finally
                                {
                                    this.DisableCancel();
                                }
                            }

                            // Messages are always collected after a run.
                            context.Status = new SqlStatus();
                            context.Status.Messages = Module1.GetMessages(this.m_api);
                            context.Status.RC = num;
                        }
                        catch (Exception ex)
                        {
                            num = -1;
                            context.Status = new SqlStatus();
                            context.Status.RC = -1;
                            context.Status.Messages.Add(ex.Message);
                        }
                    }
                    finally
                    {
                        // The API is freed whether or not an exception occurred.
                        this.EngineCleanup();
                    }
                }

                this.TraceMmc(
                    string.Format(
                        "Exit={0} with rc= {1}", 
                        "CapabilityManagerSql::DeleteSqlBackups", 
                        num));

                // The rc of the deletion, or 0 in command-only mode.
                return num;
            }

            // A null context or no components returns 0 without any native call.
            context = new SqlContext();
            context.Status = new SqlStatus();
            context.Status.RC = 0;
            context.Status.Messages.Add("Error:Context object not created.");
            return 0;
        }

        /// <summary>
        /// Queries managed capacity. /detailed and /raw are optional flags before the common
        /// parameters. The command is recorded before initialization, so a failed run still appears
        /// in CommandList.
        /// </summary>
        public virtual unsafe ICommonManagedCapacity GetSqlManagedCapacity(ISqlContext context)
        {
            var argsList = new List<string>();
            // rc is used only for the exit trace. The caller reads the result from context.Status.
            var rc = 0;
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    "CapabilityManagerSql::GetSqlManagedCapacity"));

            // The capacity object and its list are created up front, so callers always get a
            // non-null result, including on a null context or a failure.
            ICommonManagedCapacity commonManagedCapacity = new CommonManagedCapacity();
            // The list exists before the native call, so the handler can append to it directly.
            commonManagedCapacity.ManagedCapacity = new List<ICommonManagedCapacityItem>();
            if (null == context)
            {
                context = new SqlContext();
                context.Status = new SqlStatus();
                context.Status.RC = -1;
                context.Status.Messages.Add("Error: context object is invalid");
                return commonManagedCapacity;
            }

            TdpSqlApi* newApi;
            // GetCommandOnly is not read, so this method always runs the query.
            if (this.m_api == null)
            {
                newApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                try
                {
                    this.m_api = newApi != null ? Module1.Construct(newApi) : null;
                }
                finally
                {
                    if (this.m_api == null)
                    {
                        Module1.delete(newApi, (uint)sizeof(TdpSqlApi));
                    }
                }
            }

            // The delegates are wired before the argument list is built.
            new Callback(
                context.commonStatusDelegate, 
                context.TsmPwdCallbackFunc, 
                null, 
                this.m_api);
            // Example command: query managedcapacity /detailed /raw /CONFIGfile=a.cfg when both
            // flags are set.
            argsList.Add("query");
            argsList.Add("managedcapacity");

            if (context.Detailed)
            {
                argsList.Add("/detailed");
            }

            if (context.Raw)
            {
                argsList.Add("/raw");
            }

            argsList.AddRange(this.CommonGetParameters(context));
            if (context.CommandList == null)
            {
                context.CommandList = new List<string[]>();
            }

            // The command is recorded outside the try, so it is stored before any native call is
            // attempted.
            context.CommandList.Add(this.AddQuote(argsList).ToArray());
            try
            {
                try
                {
                    rc = this.Initialize(argsList.ToArray());
                    if (rc == 0)
                    {
                        // Fills commonManagedCapacity.ManagedCapacity through the object passed
                        // in, and its rc replaces the Initialize rc.
                        rc = Module1.HandleManagedCapacityResult(this.m_api, commonManagedCapacity);
                    }

                    // Messages are collected for both success and failure.
                    context.Status = new SqlStatus();
                    context.Status.Messages = Module1.GetMessages(this.m_api);
                    context.Status.RC = rc;
                }
                catch (Exception ex)
                {
                    context.Status = new SqlStatus();
                    context.Status.RC = -1;
                    context.Status.Messages.Add(ex.Message);
                }
            }
            finally
            {
                // Frees the API once the query has finished.
                this.EngineCleanup();
            }

            this.TraceMmc(
                string.Format(
                    "Exit={0} with rc = {1}", 
                    "CapabilityManagerSql::GetSqlManagedCapacity", 
                    rc));

            // Non-null on every return path. Items are present only when the handler added them.
            return commonManagedCapacity;
        }

        /// <summary>
        /// Runs "create policy &lt;name&gt; [/VERSretain=n] [/DAYSretain=n]". Empty retention
        /// values are left out, so the native defaults apply. Returns context.Status, which is null
        /// if context is null.
        /// </summary>
        public virtual unsafe ISqlStatus AddFcmPolicyInfo(ISqlContext context)
        {
            // Needs both a context and a Policy. Otherwise nothing runs and the context's existing
            // status is returned as it is.
            if (context != null && context.Policy != null)
            {
                List<string> argsList;
                int rc;
                if (this.m_api == null)
                {
                    var temp = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                    try
                    {
                        this.m_api = temp != null ? Module1.Construct(temp) : null;
                    }
                    finally
                    {
                        if (this.m_api == null)
                        {
                            Module1.delete(temp, (uint)sizeof(TdpSqlApi));
                        }
                    }
                }

                new Callback(
                    context.commonStatusDelegate, 
                    context.TsmPwdCallbackFunc, 
                    null, 
                    this.m_api);
                try
                {
                    try
                    {
                        argsList = new List<string>();
                        // Example: create policy Gold /VERSretain=3 /DAYSretain=30
                        // /CONFIGfile=a.cfg.
                        argsList.Add("create");
                        argsList.Add("policy");
                        if (context.Policy != null)
                        {
                            // An empty PolicyName is left out, so the command goes out with no
                            // name.
                            if (!string.IsNullOrEmpty(context.Policy.PolicyName))
                            {
                                argsList.Add(context.Policy.PolicyName);
                            }

                            // Retention values are passed as the caller's strings, without numeric
                            // checks.
                            if (!string.IsNullOrEmpty(context.Policy.PolicyVersions))
                            {
                                argsList.Add(string.Format("{0}{1}", "/VERSretain=", context.Policy.PolicyVersions));
                            }

                            if (!string.IsNullOrEmpty(context.Policy.PolicyDays))
                            {
                                argsList.Add(string.Format("{0}{1}", "/DAYSretain=", context.Policy.PolicyDays));
                            }
                        }

                        // The common options follow the policy options.
                        argsList.AddRange(this.CommonGetParameters(context));
                        if (context.CommandList == null)
                        {
                            context.CommandList = new List<string[]>();
                        }

                        // Recorded before Initialize, so CommandList shows the attempt even if it
                        // fails.
                        context.CommandList.Add(this.AddQuote(argsList).ToArray());
                        rc = this.Initialize(argsList.ToArray());
                        if (rc == 0)
                        {
                            // Runs only when initialization succeeded. Its rc is the final result.
                            rc = Module1.ProcessCommand(this.m_api);
                        }

                        // The status is replaced, so messages from an earlier policy call on this
                        // context are not kept.
                        context.Status = new SqlStatus();
                        context.Status.RC = rc;
                        // For policy commands, native messages are fetched only on failure, so a
                        // successful call returns a status with no messages.
                        if (rc != 0)
                        {
                            context.Status.Messages = Module1.GetMessages(this.m_api);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception text is reported with RC -1.
                        context.Status = new SqlStatus();
                        context.Status.RC = -1;
                        context.Status.Messages.Add(ex.Message);
                    }
                }
                finally
                {
                    // Frees the API once the command has run or failed.
                    this.EngineCleanup();
                }
            }

            // Returns the status object stored on the context, so the caller and the context share
            // it.
            return context != null ? context.Status : null;
        }

        /// <summary>
        /// Copies a policy. It requires a non-null new policy name and runs "copy policy
        /// &lt;old&gt; &lt;new&gt;".
        /// </summary>
        public virtual unsafe ISqlStatus CopyFcmPolicyInfo(ISqlContext context)
        {
            // An empty new name passes this null check but is then left out of the arguments
            // below.
            if (context != null && context.Policy != null && context.newPolicy != null && null != context.newPolicy.PolicyName)
            {
                List<string> argsList;
                int rc;
                if (this.m_api == null)
                {
                    var temp = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                    try
                    {
                        this.m_api = temp != null ? Module1.Construct(temp) : null;
                    }
                    finally
                    {
                        if (this.m_api == null)
                        {
                            Module1.delete(temp, (uint)sizeof(TdpSqlApi));
                        }
                    }
                }

                new Callback(
                    context.commonStatusDelegate, 
                    context.TsmPwdCallbackFunc, 
                    null, 
                    this.m_api);
                try
                {
                    try
                    {
                        argsList = new List<string>();
                        // Example: copy policy Gold Silver /CONFIGfile=a.cfg, with the old name
                        // before the new one.
                        argsList.Add("copy");
                        argsList.Add("policy");
                        if (context.Policy != null && !string.IsNullOrEmpty(context.Policy.PolicyName))
                        {
                            argsList.Add(context.Policy.PolicyName);
                        }

                        if (context.newPolicy != null && !string.IsNullOrEmpty(context.newPolicy.PolicyName))
                        {
                            argsList.Add(context.newPolicy.PolicyName);
                        }

                        // The common options follow the two positional names.
                        argsList.AddRange(this.CommonGetParameters(context));
                        if (context.CommandList == null)
                        {
                            context.CommandList = new List<string[]>();
                        }

                        context.CommandList.Add(this.AddQuote(argsList).ToArray());
                        rc = this.Initialize(argsList.ToArray());
                        if (rc == 0)
                        {
                            // The copy itself. Its rc decides whether newPolicy is filled.
                            rc = Module1.ProcessCommand(this.m_api);
                            // context.newPolicy is handed to Module1.FillNewPolicy only after the copy
                            // succeeded.
                            if (rc == 0)
                            {
                                Module1.FillNewPolicy(this.m_api, context.newPolicy);
                            }
                        }

                        // RC is set in all cases, and messages only when it is non-zero.
                        context.Status = new SqlStatus();
                        context.Status.RC = rc;
                        if (rc != 0)
                        {
                            context.Status.Messages = Module1.GetMessages(this.m_api);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception replaces any status already set and reports RC -1.
                        context.Status = new SqlStatus();
                        context.Status.RC = -1;
                        context.Status.Messages.Add(ex.Message);
                    }
                }
                finally
                {
                    // Frees the API after the copy and after FillNewPolicy.
                    this.EngineCleanup();
                }
            }

            // Null only when context itself is null.
            return context != null ? context.Status : null;
        }

        /// <summary>
        /// Runs "delete policy &lt;name&gt;". If PolicyName is empty, the command goes out with no
        /// name argument.
        /// </summary>
        public virtual unsafe ISqlStatus RemoveFcmPolicyInfo(ISqlContext context)
        {
            // Needs a Policy object, though its name may be empty.
            if (context != null && context.Policy != null)
            {
                List<string> argsList;
                int rc;
                if (this.m_api == null)
                {
                    var temp = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                    try
                    {
                        this.m_api = temp != null ? Module1.Construct(temp) : null;
                    }
                    finally
                    {
                        if (this.m_api == null)
                        {
                            Module1.delete(temp, (uint)sizeof(TdpSqlApi));
                        }
                    }
                }

                new Callback(
                    context.commonStatusDelegate, 
                    context.TsmPwdCallbackFunc, 
                    null, 
                    this.m_api);
                try
                {
                    try
                    {
                        argsList = new List<string>();
                        // Example: delete policy Gold /CONFIGfile=a.cfg.
                        argsList.Add("delete");
                        argsList.Add("policy");
                        if (context.Policy != null && !string.IsNullOrEmpty(context.Policy.PolicyName))
                        {
                            argsList.Add(context.Policy.PolicyName);
                        }

                        argsList.AddRange(this.CommonGetParameters(context));
                        if (context.CommandList == null)
                        {
                            context.CommandList = new List<string[]>();
                        }

                        context.CommandList.Add(this.AddQuote(argsList).ToArray());
                        // Initialize gets the unquoted list.
                        rc = this.Initialize(argsList.ToArray());
                        if (rc == 0)
                        {
                            // Runs the deletion when initialization succeeded.
                            rc = Module1.ProcessCommand(this.m_api);
                        }

                        // Messages are attached only when the rc is non-zero.
                        context.Status = new SqlStatus();
                        context.Status.RC = rc;
                        if (rc != 0)
                        {
                            context.Status.Messages = Module1.GetMessages(this.m_api);
                        }
                    }
                    catch (Exception ex)
                    {
                        context.Status = new SqlStatus();
                        context.Status.RC = -1;
                        context.Status.Messages.Add(ex.Message);
                    }
                }
                finally
                {
                    // The API is freed before the status is returned.
                    this.EngineCleanup();
                }
            }

            return context != null ? context.Status : null;
        }

        /// <summary>
        /// Runs "update policy &lt;name&gt;" and sends /NEWname, /VERSretain and /DAYSretain only
        /// for the fields that are non-empty in newPolicy, so unset fields stay unchanged.
        /// </summary>
        public virtual unsafe ISqlStatus UpdateFcmPolicyInfo(ISqlContext context)
        {
            // Both the current Policy and newPolicy are required, but every newPolicy field may be
            // empty.
            if (context != null && context.Policy != null && context.newPolicy != null)
            {
                List<string> argsList;
                int rc;
                if (this.m_api == null)
                {
                    var temp = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                    try
                    {
                        this.m_api = temp != null ? Module1.Construct(temp) : null;
                    }
                    finally
                    {
                        if (this.m_api == null)
                        {
                            Module1.delete(temp, (uint)sizeof(TdpSqlApi));
                        }
                    }
                }

                new Callback(
                    context.commonStatusDelegate, 
                    context.TsmPwdCallbackFunc, 
                    null, 
                    this.m_api);
                try
                {
                    try
                    {
                        argsList = new List<string>();
                        // Example: update policy Gold /NEWname=Silver /DAYSretain=30 when only the
                        // name and days are set in newPolicy.
                        argsList.Add("update");
                        argsList.Add("policy");
                        if (context.Policy != null && !string.IsNullOrEmpty(context.Policy.PolicyName))
                        {
                            // The current name is positional, and the new name travels as
                            // /NEWname=.
                            argsList.Add(context.Policy.PolicyName);
                        }

                        if (context.newPolicy != null)
                        {
                            if (!string.IsNullOrEmpty(context.newPolicy.PolicyName))
                            {
                                argsList.Add(string.Format("{0}{1}", "/NEWname=", context.newPolicy.PolicyName));
                            }

                            if (!string.IsNullOrEmpty(context.newPolicy.PolicyVersions))
                            {
                                argsList.Add(string.Format("{0}{1}", "/VERSretain=", context.newPolicy.PolicyVersions));
                            }

                            if (!string.IsNullOrEmpty(context.newPolicy.PolicyDays))
                            {
                                argsList.Add(string.Format("{0}{1}", "/DAYSretain=", context.newPolicy.PolicyDays));
                            }
                        }

                        // The common options come after the update options.
                        argsList.AddRange(this.CommonGetParameters(context));
                        if (context.CommandList == null)
                        {
                            context.CommandList = new List<string[]>();
                        }

                        context.CommandList.Add(this.AddQuote(argsList).ToArray());
                        rc = this.Initialize(argsList.ToArray());
                        if (rc == 0)
                        {
                            // The update runs only when initialization succeeded.
                            rc = Module1.ProcessCommand(this.m_api);
                        }

                        // The status replaces the previous one, with messages only on failure.
                        context.Status = new SqlStatus();
                        context.Status.RC = rc;
                        if (rc != 0)
                        {
                            context.Status.Messages = Module1.GetMessages(this.m_api);
                        }
                    }
                    catch (Exception ex)
                    {
                        context.Status = new SqlStatus();
                        context.Status.RC = -1;
                        context.Status.Messages.Add(ex.Message);
                    }
                }
                finally
                {
                    // Frees the API whether or not the update succeeded.
                    this.EngineCleanup();
                }
            }

            // The context's status, or null for a null context.
            return context != null ? context.Status : null;
        }

        /// <summary>
        /// Runs "query sql" first. Module1.HandleSqlInformationResult fills sqlInformation only if both Initialize and the
        /// command itself returned 0. Otherwise the returned object stays in its default state.
        /// </summary>
        public virtual unsafe ISqlInformation GetSqlInformation(ISqlContext context)
        {
            List<string> argsList;
            // rc is local and only feeds context.Status.
            var rc = 0;
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    "GetSqlInformaiton"));

            TdpSqlApi* getSqlInformationItemApi;
            TdpSqlApi* api;
            // Created up front, so callers get a non-null object for a null context too.
            ISqlInformation sqlInformation = new SqlInformation();
            // A null context skips allocation and returns the default object.
            if (context != null)
            {
                if (this.m_api == null)
                {
                    getSqlInformationItemApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                    try
                    {
                        this.m_api = getSqlInformationItemApi != null ? Module1.Construct(getSqlInformationItemApi) : null;
                    }
                    finally
                    {
                        if (this.m_api == null)
                        {
                            Module1.delete(getSqlInformationItemApi, (uint)sizeof(TdpSqlApi));
                        }
                    }
                }

                new Callback(
                    context.commonStatusDelegate, 
                    context.TsmPwdCallbackFunc, 
                    null, 
                    this.m_api);
                // The native API is allocated and the callback wired before this check, so with
                // GetCommandOnly set it is neither used nor freed by EngineCleanup here.
                if (!context.GetCommandOnly)
                {
                    try
                    {
                        try
                        {
                            argsList = new List<string>();
                            // Options are the optional /COMPATibilityinfo, then the common
                            // options, then SQL authentication. For example: query sql
                            // /COMPATibilityinfo /CONFIGfile=a.cfg /SQLSERVer=inst.
                            argsList.Add("query");
                            argsList.Add("sql");

                            if (context.bCOMPATibilityinfo)
                            {
                                argsList.Add("/COMPATibilityinfo");
                            }

                            argsList.AddRange(this.CommonGetParameters(context));
                            argsList.AddRange(this.GetSqlAuthInfoParameters(context));
                            if (context.CommandList == null)
                            {
                                context.CommandList = new List<string[]>();
                            }

                            // Recorded before the native call.
                            context.CommandList.Add(this.AddQuote(argsList).ToArray());
                            rc = this.Initialize(argsList.ToArray());
                            if (rc == 0)
                            {
                                // The command runs once through ProcessCommand. The result is read
                                // afterwards inside a cancel window.
                                rc = Module1.ProcessCommand(this.m_api);
                                if (rc == 0)
                                {
                                    api = this.m_api;
                                    this.EnableCancel(api);
                                    try
                                    {
                                        // Receives the context as well as the target object, and
                                        // fills sqlInformation in place.
                                        rc = Module1.HandleSqlInformationResult(api, context, sqlInformation);
                                    }
                                    finally
                                    {
                                        this.DisableCancel();
                                    }
                                }
                            }

                            // Messages are attached only on a non-zero rc.
                            context.Status = new SqlStatus();
                            context.Status.RC = rc;
                            if (rc != 0)
                            {
                                context.Status.Messages = Module1.GetMessages(this.m_api);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions give RC -1, and sqlInformation keeps whatever was filled
                            // before the throw.
                            context.Status = new SqlStatus();
                            context.Status.RC = -1;
                            context.Status.Messages.Add(ex.Message);
                        }
                    }
                    finally
                    {
                        // Frees the API that was allocated above.
                        this.EngineCleanup();
                    }
                }
            }

            // The same instance is returned on every path.
            return sqlInformation;
        }

        /// <summary>
        /// Mounts backup items passed as one comma-separated spec. Each entry is
        /// Name(ObjectId)=Value, or Name=Value when there is no object id. For example,
        /// [db1(7)=D:\m, db2=E:\m] becomes "db1(7)=D:\m,db2=E:\m".
        /// </summary>
        public virtual unsafe ISqlStatus MountSqlBackup(ISqlContext context)
        {
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    MethodBase.GetCurrentMethod().Name));

            // Returned to the caller and also stored as context.Status, so both refer to the same
            // object after a normal run.
            ISqlStatus sqlStatus = new SqlStatus();
            // Allocation does not depend on GetCommandOnly, so an API object exists even for
            // command-only requests.
            if (this.m_api == null)
            {
                var mountSqlBackupItemApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                try
                {
                    this.m_api = mountSqlBackupItemApi != null ? Module1.Construct(mountSqlBackupItemApi) : null;
                }
                finally
                {
                    if (this.m_api == null)
                    {
                        Module1.delete(mountSqlBackupItemApi, (uint)sizeof(TdpSqlApi));
                    }
                }
            }

            // context is dereferenced here, before the null check inside the try block.
            new Callback(
                context.commonStatusDelegate, 
                context.TsmPwdCallbackFunc, 
                null, 
                this.m_api);
            try
            {
                try
                {
                    // Only the null check guards the argument building. When it is false, nothing
                    // is recorded and sqlStatus keeps its defaults.
                    if (null != context)
                    {
                        var num = 0;
                        var args = new List<string>();
                        var builder = new StringBuilder();
                        // MountItemList must be non-null. A null list throws here and becomes RC
                        // -1 in sqlStatus.
                        foreach (var item in context.MountItemList)
                        {
                            // An item whose ObjectId is null or empty drops the parentheses
                            // entirely.
                            if (!string.IsNullOrEmpty(item.ObjectId))
                            {
                                builder.Append(string.Format("{0}({1})={2},", item.Name, item.ObjectId, item.Value));
                            }
                            else
                            {
                                builder.Append(string.Format("{0}={1},", item.Name, item.Value));
                            }
                        }

                        // Removes the trailing comma added after the last entry. If MountItemList
                        // is empty, the spec argument is an empty string.
                        if (builder.Length > 0)
                        {
                            // Example: "db1=D:\m," loses its last character and becomes
                            // "db1=D:\m".
                            var length = builder.Length - 1;
                            builder.Remove(length, 1);
                        }

                        // Command: mount backup <spec> <options from MountSqlBackupGetParameters>.
                        args.Add("mount");
                        args.Add("backup");
                        args.Add(builder.ToString());
                        args.AddRange(this.MountSqlBackupGetParameters(context));
                        if (context.CommandList == null)
                        {
                            context.CommandList = new List<string[]>();
                        }

                        // Recorded whether or not the command runs.
                        context.CommandList.Add(this.AddQuote(args).ToArray());
                        // The command is recorded even in command-only mode. Messages are still
                        // read from the API afterwards, so num stays 0 with whatever messages the
                        // API object holds.
                        if (!context.GetCommandOnly)
                        {
                            // The unquoted args go to Initialize, and ProcessCommand runs only on
                            // success.
                            num = this.Initialize(args.ToArray());
                            if (0 == num)
                            {
                                num = Module1.ProcessCommand(this.m_api);
                            }
                        }

                        // AddRange appends to the new status's list, while UnmountSqlBackup
                        // assigns the list instead.
                        sqlStatus.Messages.AddRange(Module1.GetMessages(this.m_api));
                        sqlStatus.RC = num;
                        // The context's status is set only on this path. After an exception, the
                        // context keeps its previous status.
                        context.Status = sqlStatus;
                    }
                }
                catch (Exception ex)
                {
                    // The exception message is traced as well as added to the returned status.
                    this.TraceMmc(
                        string.Format(
                            "{0} threw exception {1}", 
                            "CapabilityManagerSql::MountSqlBackup", 
                            ex.Message));
                    if (null != sqlStatus)
                    {
                        sqlStatus.RC = -1;
                        sqlStatus.Messages.Add(ex.Message);
                    }
                }
            }
            finally
            {
                // Frees the API allocated above, including in command-only mode.
                this.EngineCleanup();
            }

            int rc;
            if (null != sqlStatus)
            {
                rc = sqlStatus.RC;
            }
            else
            {
                rc = -1;
            }

            // Traces the RC of the status being returned.
            this.TraceMmc(
                string.Format(
                    "Exit={0} with rc = {1}", 
                    MethodBase.GetCurrentMethod().Name, 
                    rc));
            // Non-null on every path that returns.
            return sqlStatus;
        }

        /// <summary>
        /// Unmounts by name only: Name values from MountItemList are joined with commas. With an
        /// empty list, no target argument is passed.
        /// </summary>
        public virtual unsafe ISqlStatus UnmountSqlBackup(ISqlContext context)
        {
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    MethodBase.GetCurrentMethod().Name));

            // This status is returned and, on the normal path, also stored on the context.
            ISqlStatus sqlStatus = new SqlStatus();
            // Allocated even for command-only contexts, and freed by the finally block below.
            if (this.m_api == null)
            {
                var unmountSqlBackupItemApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                try
                {
                    this.m_api = unmountSqlBackupItemApi != null ? Module1.Construct(unmountSqlBackupItemApi) : null;
                }
                finally
                {
                    if (this.m_api == null)
                    {
                        Module1.delete(unmountSqlBackupItemApi, (uint)sizeof(TdpSqlApi));
                    }
                }
            }

            // No interactive delegate is passed for unmount.
            new Callback(
                context.commonStatusDelegate, 
                context.TsmPwdCallbackFunc, 
                null, 
                this.m_api);
            try
            {
                try
                {
                    if (null != context)
                    {
                        var num = 0;
                        var args = new List<string>();
                        args.Add("unmount");
                        args.Add("backup");
                        // Example: items db1 and db2 give "db1,db2". ObjectId and Value are
                        // ignored here.
                        var mountedObjects = new List<string>();
                        if (context.MountItemList != null && context.MountItemList.Count > 0)
                        {
                            foreach (var item in context.MountItemList)
                            {
                                mountedObjects.Add(item.Name);
                            }

                            args.Add(string.Join(",", mountedObjects));
                        }

                        // The common options come first, then /QUERYNode=, then the remote
                        // computer options.
                        args.AddRange(this.UnmountSqlBackupGetParameters(context));
                        if (context.CommandList == null)
                        {
                            context.CommandList = new List<string[]>();
                        }

                        // Recorded before the command runs, also in command-only mode.
                        context.CommandList.Add(this.AddQuote(args).ToArray());
                        if (!context.GetCommandOnly)
                        {
                            // Skipped in command-only mode, so num stays 0.
                            num = this.Initialize(args.ToArray());
                            if (0 == num)
                            {
                                num = Module1.ProcessCommand(this.m_api);
                            }
                        }

                        // The list is replaced here, not appended to.
                        sqlStatus.Messages = Module1.GetMessages(this.m_api);
                        sqlStatus.RC = num;
                        context.Status = sqlStatus;
                    }
                }
                catch (Exception ex)
                {
                    // Traced with the method name, and also added to the returned status.
                    this.TraceMmc(
                        string.Format(
                            "{0} threw exception {1}", 
                            "CapabilityManagerSql::UnmountSqlBackup", 
                            ex.Message));
                    if (null != sqlStatus)
                    {
                        sqlStatus.RC = -1;
                        sqlStatus.Messages.Add(ex.Message);
                    }
                }
            }
            finally
            {
                // Frees the API whether or not the command ran.
                this.EngineCleanup();
            }

            int rc;
            if (null != sqlStatus)
            {
                rc = sqlStatus.RC;
            }
            else
            {
                rc = -1;
            }

            this.TraceMmc(
                string.Format(
                    "Exit={0} with rc = {1}", 
                    MethodBase.GetCurrentMethod().Name, 
                    rc));
            // The status object also held by context.Status after a normal run.
            return sqlStatus;
        }

        /// <summary>
        /// Uses the same "mount backup" verb and spec format as MountSqlBackup. The clone
        /// parameters add /MOUNTRW=Yes and optional point-in-time values.
        /// </summary>
        public virtual unsafe ISqlStatus MountSqlClone(ISqlContext context)
        {
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    MethodBase.GetCurrentMethod().Name));

            // Returned to the caller and stored on the context on the normal path.
            ISqlStatus sqlStatus = new SqlStatus();
            if (this.m_api == null)
            {
                var mountSqlCloneItemApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                try
                {
                    this.m_api = mountSqlCloneItemApi != null ? Module1.Construct(mountSqlCloneItemApi) : null;
                }
                finally
                {
                    if (this.m_api == null)
                    {
                        Module1.delete(mountSqlCloneItemApi, (uint)sizeof(TdpSqlApi));
                    }
                }
            }

            // Wired before the spec is built, so the delegates are in place when Initialize runs.
            new Callback(
                context.commonStatusDelegate, 
                context.TsmPwdCallbackFunc, 
                null, 
                this.m_api);
            try
            {
                try
                {
                    if (null != context)
                    {
                        var num = 0;
                        var args = new List<string>();
                        var builder = new StringBuilder();
                        // A null MountItemList throws here and becomes RC -1 in sqlStatus.
                        foreach (var item in context.MountItemList)
                        {
                            if (!string.IsNullOrEmpty(item.ObjectId))
                            {
                                // Example entry: db1(7)=D:\clone, with the object id in
                                // parentheses.
                                builder.Append(string.Format("{0}({1})={2},", item.Name, item.ObjectId, item.Value));
                            }
                            else
                            {
                                builder.Append(string.Format("{0}={1},", item.Name, item.Value));
                            }
                        }

                        if (builder.Length > 0)
                        {
                            var length = builder.Length - 1;
                            // Drops the final comma, so n items give n-1 separators.
                            builder.Remove(length, 1);
                        }

                        args.Add("mount");
                        args.Add("backup");
                        args.Add(builder.ToString());
                        // Example: mount backup db1=D:\c /CONFIGfile=a.cfg /FROMSQLSERVER=srv
                        // /MOUNTRW=Yes /PITDate=... in the order the clone builder adds them.
                        args.AddRange(this.MountSqlCloneGetParameters(context));
                        if (context.CommandList == null)
                        {
                            context.CommandList = new List<string[]>();
                        }

                        context.CommandList.Add(this.AddQuote(args).ToArray());
                        // Only the native run is skipped in command-only mode. The command is
                        // still recorded.
                        if (!context.GetCommandOnly)
                        {
                            num = this.Initialize(args.ToArray());
                            if (0 == num)
                            {
                                num = Module1.ProcessCommand(this.m_api);
                            }
                        }

                        // Appends native messages to the new status.
                        sqlStatus.Messages.AddRange(Module1.GetMessages(this.m_api));
                        sqlStatus.RC = num;
                        context.Status = sqlStatus;
                    }
                }
                catch (Exception ex)
                {
                    this.TraceMmc(
                        string.Format(
                            "{0} threw exception {1}", 
                            "CapabilityManagerSql::MountSqlClone", 
                            ex.Message));
                    if (null != sqlStatus)
                    {
                        sqlStatus.RC = -1;
                        sqlStatus.Messages.Add(ex.Message);
                    }
                }
            }
            finally
            {
                // Frees the API in every case.
                this.EngineCleanup();
            }

            int rc;
            if (null != sqlStatus)
            {
                rc = sqlStatus.RC;
            }
            else
            {
                rc = -1;
            }

            this.TraceMmc(
                string.Format(
                    "Exit={0} with rc = {1}", 
                    MethodBase.GetCurrentMethod().Name, 
                    rc));
            // The same object stored on the context after a normal run.
            return sqlStatus;
        }

        /// <summary>
        /// Runs "query tsm". Module1.HandleConnectionResult fills the connection info only when the command succeeds.
        /// With GetCommandOnly set, nothing is run and the default object is returned.
        /// </summary>
        public virtual unsafe ITsmConnectionInfo GetFcmTsmConnectionInformation(ISqlContext context)
        {
            // Starts at 0 and only feeds context.Status.
            var num = 0;
            List<string> argsList;
            TdpSqlApi* getTsmConnectionInformationItemApi;
            TdpSqlApi* api;
            // Non-null result on every path, filled only after a successful command.
            ITsmConnectionInfo tsmConnectionInfo = new TsmConnectionInfo();
            // Allocation and the callback are skipped entirely for null or command-only contexts.
            if (context != null && !context.GetCommandOnly)
            {
                if (this.m_api == null)
                {
                    getTsmConnectionInformationItemApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                    try
                    {
                        this.m_api = getTsmConnectionInformationItemApi != null ? Module1.Construct(getTsmConnectionInformationItemApi) : null;
                    }
                    finally
                    {
                        if (this.m_api == null)
                        {
                            Module1.delete(getTsmConnectionInformationItemApi, (uint)sizeof(TdpSqlApi));
                        }
                    }
                }

                new Callback(
                    context.commonStatusDelegate, 
                    context.TsmPwdCallbackFunc, 
                    null, 
                    this.m_api);
                try
                {
                    try
                    {
                        argsList = new List<string>();
                        // Example: query tsm /CONFIGfile=a.cfg /TSMNODe=N1, with no components or
                        // type.
                        argsList.Add("query");
                        argsList.Add("tsm");
                        argsList.AddRange(this.CommonGetParameters(context));
                        if (context.CommandList == null)
                        {
                            context.CommandList = new List<string[]>();
                        }

                        context.CommandList.Add(this.AddQuote(argsList).ToArray());
                        num = this.Initialize(argsList.ToArray());
                        if (num == 0)
                        {
                            // The command runs first. The connection data is read afterwards
                            // inside a cancel window.
                            num = Module1.ProcessCommand(this.m_api);
                            if (num == 0)
                            {
                                api = this.m_api;
                                this.EnableCancel(api);
                                try
                                {
                                    // Fills tsmConnectionInfo in place, and its rc becomes
                                    // Status.RC.
                                    num = Module1.HandleConnectionResult(api, tsmConnectionInfo);
                                }
                                finally
                                {
                                    this.DisableCancel();
                                }
                            }
                        }

                        // Messages are attached only on failure.
                        context.Status = new SqlStatus();
                        context.Status.RC = num;
                        if (num != 0)
                        {
                            context.Status.Messages = Module1.GetMessages(this.m_api);
                        }
                    }
                    catch (Exception ex)
                    {
                        context.Status = new SqlStatus();
                        context.Status.RC = -1;
                        context.Status.Messages.Add(ex.Message);
                    }
                }
                finally
                {
                    // Frees the API before the result is returned.
                    this.EngineCleanup();
                }
            }

            return tsmConnectionInfo;
        }

        /// <summary>
        /// Parameters for changing the storage-server password. Unlike CommonGetParameters, it
        /// leaves out /TSMPassword and the capacity options, because the passwords already travel
        /// as positional arguments.
        /// </summary>
        public virtual List<string> SetTsmPswdGetParameters(ISqlContext context)
        {
            // Seven options at most, in a fixed order, each added only when its value is
            // non-empty.
            var getSetTsmPwdParams = new List<string>();
            if (null != context)
            {
                if (!string.IsNullOrEmpty(context.ConfigFile))
                {
                    // For example, ConfigFile=a.cfg gives /CONFIGfile=a.cfg.
                    getSetTsmPwdParams.Add(string.Format("{0}{1}", @"/CONFIGfile=", context.ConfigFile));
                }

                if (!string.IsNullOrEmpty(context.LogFile))
                {
                    getSetTsmPwdParams.Add(string.Format("{0}{1}", @"/LOGfile=", context.LogFile));
                }

                if (!string.IsNullOrEmpty(context.LogPrune))
                {
                    getSetTsmPwdParams.Add(string.Format("{0}{1}", @"/LOGPrune=", context.LogPrune));
                }

                if (!string.IsNullOrEmpty(context.TsmNodename))
                {
                    // The node option lets the password change target a node named in the context.
                    getSetTsmPwdParams.Add(string.Format("{0}{1}", @"/TSMNODe=", context.TsmNodename));
                }

                if (!string.IsNullOrEmpty(context.TsmOptFile))
                {
                    getSetTsmPwdParams.Add(string.Format("{0}{1}", @"/TSMOPTFile=", context.TsmOptFile));
                }

                if (!string.IsNullOrEmpty(context.TraceFile))
                {
                    getSetTsmPwdParams.Add(string.Format("{0}{1}", @"/Tracefile=", context.TraceFile));
                }

                if (!string.IsNullOrEmpty(context.TraceFlags))
                {
                    getSetTsmPwdParams.Add(string.Format("{0}{1}", @"/Traceflags=", context.TraceFlags));
                }
            }

            return getSetTsmPwdParams;
        }

        /// <summary>
        /// Runs "changetsmpassword &lt;old&gt; &lt;new&gt; &lt;confirm&gt;". Old and new must be
        /// non-null. confirmTsmPwd is not checked, and a null value goes on to Initialize as it is.
        /// </summary>
        public virtual unsafe ISqlStatus SetTsmPswd(ISqlContext context)
        {
            // Returned on every path, and also stored as context.Status.
            ISqlStatus sqlStatus = new SqlStatus();
            if (this.m_api == null)
            {
                var setTsmPwdItemApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                try
                {
                    this.m_api = setTsmPwdItemApi != null ? Module1.Construct(setTsmPwdItemApi) : null;
                }
                finally
                {
                    if (this.m_api == null)
                    {
                        Module1.delete(setTsmPwdItemApi, (uint)sizeof(TdpSqlApi));
                    }
                }
            }

            // The context is dereferenced here, before the null check inside the try.
            new Callback(
                context.commonStatusDelegate, 
                context.TsmPwdCallbackFunc, 
                null, 
                this.m_api);
            try
            {
                try
                {
                    // The old and new passwords must be non-null. An empty string passes this
                    // check.
                    if (context != null && context.TsmPassword != null && context.newTsmPwd != null)
                    {
                        var setTsmPwdParams = new List<string>();
                        // Example: changetsmpassword old new new /CONFIGfile=a.cfg, where all
                        // three password values are positional.
                        setTsmPwdParams.Add("changetsmpassword");
                        setTsmPwdParams.Add(context.TsmPassword);
                        setTsmPwdParams.Add(context.newTsmPwd);
                        setTsmPwdParams.Add(context.confirmTsmPwd);
                        // The common password option is not included, so /TSMPassword= never
                        // appears beside the positional values.
                        setTsmPwdParams.AddRange(this.SetTsmPswdGetParameters(context));
                        // This command is never added to CommandList or passed through AddQuote,
                        // so the plain-text passwords are not stored on the context.
                        var rc = this.Initialize(setTsmPwdParams.ToArray());
                        if (rc == 0)
                        {
                            rc = Module1.ProcessCommand(this.m_api);
                        }

                        // The rc and native messages go into the status that is returned.
                        sqlStatus.RC = rc;
                        sqlStatus.Messages = Module1.GetMessages(this.m_api);
                        context.Status = sqlStatus;
                    }
                    else
                    {
                        // The rc is set before formatting, so the message reads "Passwords are
                        // NULL; rc = -1".
                        sqlStatus.RC = -1;
                        sqlStatus.Messages.Add(string.Format("Passwords are NULL; rc = {0}", sqlStatus.RC));
                        context.Status = sqlStatus;
                    }
                }
                catch (Exception ex)
                {
                    context.Status.RC = -1;
                    context.Status.Messages.Add(ex.Message);
                }
            }
            finally
            {
                // Frees the API whether or not the password change ran.
                this.EngineCleanup();
            }

            // The same object as context.Status on the normal paths.
            return sqlStatus;
        }

        /// <summary>
        /// Trace sink used by TraceMmc. Null means tracing is off, and both constructors start with
        /// it null.
        /// </summary>
        public virtual Action<object> TraceMMC
        {
            get
            {
                // The getter is virtual, so a subclass can supply a sink without touching
                // m_MmcTrace.
                return this.m_MmcTrace;
            }

            set
            {
                this.m_MmcTrace = value;
            }
        }

        /// <summary>
        /// Every trace goes through here, so a null sink makes all trace calls no-ops. Callers mask
        /// password arguments before passing them in.
        /// </summary>
        public void TraceMmc(string message)
        {
            // The sink is read through the property on each call, so changing it takes effect at
            // the next trace.
            if (null != this.TraceMMC)
            {
                this.TraceMMC(message);
            }
        }

        /// <summary>
        /// Returns a new default object on each call, with no native call.
        /// </summary>
        public virtual ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup()
        {
            ITsmTaskStatusDetailsBackup tsmTaskStatsDetailsBkp;
            tsmTaskStatsDetailsBkp = new TsmTaskStatusDetailsBackup();
            return tsmTaskStatsDetailsBkp;
        }

        /// <summary>
        /// Same as the backup variant: a new default object, with no native work.
        /// </summary>
        public virtual ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore()
        {
            ITsmTaskStatusDetailsRestore tsmTaskStatsDetailsRst;
            tsmTaskStatsDetailsRst = new TsmTaskStatusDetailsRestore();
            return tsmTaskStatsDetailsRst;
        }

        /// <summary>
        /// Each of these four methods returns a new empty list, and none of them makes a native
        /// query.
        /// </summary>
        public virtual List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB()
        {
            return new List<ITsmFcmVssBindingDB>();
        }

        public virtual List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType()
        {
            return new List<ITsmFcmVssBindingBackupType>();
        }

        public virtual List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy()
        {
            return new List<ITsmFcmVssBindingPolicy>();
        }

        public virtual List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo()
        {
            return new List<ITsmFcmVssBindingInfo>();
        }

        /// <summary>
        /// Recursive wildcard match in which '*' matches one or more characters, never zero, and
        /// every other character must match exactly, case included. For example, "db*" matches
        /// "db1" but not "db", and "*" matches any non-empty string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Match(string filterStrPattern, string currentStr)
        {
            // An empty pattern matches only an empty string. This is the base case that ends the
            // recursion once the pattern has been used up.
            if (filterStrPattern.Length == 0)
            {
                return currentStr.Length == 0;
            }

            // A non-empty pattern never matches an empty string, so a trailing '*' cannot match
            // zero characters.
            if (currentStr.Length == 0)
            {
                return false;
            }

            // A lone '*' at this point has at least one character left to match, so it matches the
            // rest of the string.
            if (filterStrPattern[0] == '*' && filterStrPattern.Length == 1)
            {
                return true;
            }

            // A leading '*' tries every start position for the rest of the pattern. The loop
            // starts at 0, so the '*' still consumes at least the first character: Match("ab",
            // "ab") with the '*' dropped from "*ab" is tried on "ab", but the remainder must also
            // be non-empty. The cost grows quickly with each extra '*'.
            if (filterStrPattern[0] == '*' && filterStrPattern.Length > 1)
            {
                // Example: Match("a*c", "abc") reaches Match("*c", "bc"). i=0 tries Match("c",
                // "bc"), which fails, and i=1 tries Match("c", "c"), which succeeds.
                for (var i = 0; i < currentStr.Length; i++)
                {
                    // Substring(1) drops the '*', and Substring(i) drops i leading characters of
                    // the string.
                    if (Match(filterStrPattern.Substring(1), currentStr.Substring(i)))
                    {
                        return true;
                    }
                }
            }
            else if (filterStrPattern[0] == currentStr[0])
            {
                // Literal characters are compared one by one with case-sensitive char equality, so
                // "DB1" does not match "db1".
                return Match(filterStrPattern.Substring(1), currentStr.Substring(1));
            }

            // Reached when the first characters differ, or when no start position worked for the
            // rest of a pattern that begins with '*'.
            return false;
        }

        public List<ISqlRestoreItem> GetMatchedRestoreItemList(string filterNamePattern, List<ISqlRestoreItem> restoreItemList)
        {
            // A new list unless the pattern is exactly "*".
            var matchedRestoreItemList = new List<ISqlRestoreItem>();
            try
            {
                // A filter of exactly "*" returns the same list instance, not a copy. Callers who
                // change the result also change the input list.
                if (filterNamePattern.Equals("*"))
                {
                    // The pattern is compared with ordinal Equals, so a pattern such as "**" takes
                    // the matching path below.
                    matchedRestoreItemList = restoreItemList;
                }
                else
                {
                    // Item names are matched with Match, so a null Name or a null pattern throws.
                    // The catch below then traces the exception and returns whatever had matched
                    // before it.
                    foreach (var sqlRestoreItem in restoreItemList)
                    {
                        // Name is the field being filtered. Items keep their input order in the
                        // result.
                        var sqlRestoreItemName = sqlRestoreItem.Name;
                        if (Match(filterNamePattern, sqlRestoreItemName))
                        {
                            matchedRestoreItemList.Add(sqlRestoreItem);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions are traced, not rethrown, so callers see a partial list and no error
                // status.
                TraceMmc(exception.Message);
            }

            // May be the input list itself, a filtered copy, or a partial copy after an exception.
            return matchedRestoreItemList;
        }

        /// <summary>
        /// Returns an empty list and traces rc 0. The context is not read.
        /// </summary>
        public virtual List<ISqlVeBackupDatabaseLevelItem> GetSqlVeBackupDatabaseItems(ISqlContext context)
        {
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    "CapabilityManagerSql::GetSqlVeBackupDatabaseItems"));

            var result = new List<ISqlVeBackupDatabaseLevelItem>();
            this.TraceMmc(
                string.Format(
                    "Exit={0} with rc= {1}",
                    "CapabilityManagerSql::GetSqlVeBackupDatabaseItems",
                    0));

            return result;
        }

        /// <summary>
        /// Always returns 0 without a native call. The context is not read.
        /// </summary>
        public virtual int RestoreSqlVeBackupDatabaseItems(ISqlContext context)
        {
            this.TraceMmc(
                string.Format(
                    "Enter={0}",
                    "CapabilityManagerSql::RestoreSqlVeBackupDatabaseItems"));

            var num = 0;
            this.TraceMmc(
                string.Format(
                    "Exit={0} with rc= {1}",
                    "CapabilityManagerSql::RestoreSqlVeBackupDatabaseItems",
                    num));

            return num;
        }

        public List<ISqlVeBackupDatabaseLevelItem> GetMatchedVeRestoreItemList(
            string filterNamePattern,
            List<ISqlVeBackupDatabaseLevelItem> restoreItemList)
        {
            // Replaced by the input list itself when the pattern is "*".
            List<ISqlVeBackupDatabaseLevelItem> matchedRestoreItemList = new List<ISqlVeBackupDatabaseLevelItem>();
            try
            {
                // As in GetMatchedRestoreItemList, "*" hands back the input list itself, and any
                // other pattern builds a new list.
                if (filterNamePattern.Equals("*"))
                {
                    matchedRestoreItemList = restoreItemList;
                }
                else
                {
                    // DatabaseName is matched here, not Name. An exception part-way leaves a
                    // partial result, which is still returned.
                    List<ISqlVeBackupDatabaseLevelItem>.Enumerator it = restoreItemList.GetEnumerator();
                    // Walks the list with an explicit enumerator, so changing restoreItemList
                    // during the loop throws and the catch returns the partial result.
                    while (it.MoveNext())
                    {
                        ISqlVeBackupDatabaseLevelItem sqlRestoreItem = it.Current;
                        string sqlRestoreItemName = sqlRestoreItem.DatabaseName;
                        if (Match(filterNamePattern, sqlRestoreItemName))
                        {
                            matchedRestoreItemList.Add(sqlRestoreItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is traced only, and the caller gets no error indication.
                TraceMmc(ex.Message);
            }

            return matchedRestoreItemList;
        }

        /// <summary>
        /// Options shared by most commands, always in the same order. /TSMPassword is added but,
        /// unlike the others, not traced on its own. The final trace of the full list passes
        /// through MaskPasswordArgs.
        /// </summary>
        public virtual List<string> CommonGetParameters(ISqlContext context)
        {
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    MethodBase.GetCurrentMethod().Name));
            // A new list on each call, so callers can append to it without affecting other calls.
            var commonGetParameters = new List<string>();
            // A null context gives an empty list, which is still traced.
            if (null != context)
            {
                // Example: CapacityInfoInterval=5 and ConfigFile=a.cfg give
                // [/CAPACITYINFOINTerval=5, /CONFIGfile=a.cfg], in the order of the checks below.
                if (!string.IsNullOrEmpty(context.CapacityInfoInterval))
                {
                    commonGetParameters.Add(
                        string.Format("{0}{1}", "/CAPACITYINFOINTerval=", context.CapacityInfoInterval));
                    this.TraceMmc(
                        string.Format(
                            "[CommonGetParameters] Added Parameter -> /CAPACITYINFOINTerval={0}", 
                            context.CapacityInfoInterval));
                }

                if (!string.IsNullOrEmpty(context.CapacityInfoLocation))
                {
                    commonGetParameters.Add(string.Format("{0}{1}", "/CAPACITYINFOLOCation=", context.CapacityInfoLocation));
                    this.TraceMmc(string.Format(
                            "[CommonGetParameters] Added Parameter -> /CAPACITYINFOLOCation={0}",
                            context.CapacityInfoLocation));
                }

                if (!string.IsNullOrEmpty(context.ConfigFile))
                {
                    commonGetParameters.Add(string.Format("{0}{1}", "/CONFIGfile=", context.ConfigFile));
                    this.TraceMmc(
                        string.Format(
                            "[CommonGetParameters] Added Parameter -> /CONFIGfile={0}", 
                            context.ConfigFile));
                }

                if (!string.IsNullOrEmpty(context.LogFile))
                {
                    commonGetParameters.Add(string.Format("{0}{1}", "/LOGfile=", context.LogFile));
                    this.TraceMmc(
                        string.Format(
                            "[CommonGetParameters] Added Parameter -> /LOGfile={0}", 
                            context.LogFile));
                }

                if (!string.IsNullOrEmpty(context.LogPrune))
                {
                    commonGetParameters.Add(string.Format("{0}{1}", "/LOGPrune=", context.LogPrune));
                    this.TraceMmc(
                        string.Format(
                            "[CommonGetParameters] Added Parameter -> /LOGPrune={0}", 
                            context.LogPrune));
                }

                if (!string.IsNullOrEmpty(context.TsmNodename))
                {
                    commonGetParameters.Add(string.Format("{0}{1}", "/TSMNODe=", context.TsmNodename));
                    this.TraceMmc(
                        string.Format(
                            "[CommonGetParameters] Added Parameter -> /TSMNODe={0}", 
                            context.TsmNodename));
                }

                if (!string.IsNullOrEmpty(context.TsmOptFile))
                {
                    commonGetParameters.Add(string.Format("{0}{1}", "/TSMOPTFile=", context.TsmOptFile));
                    this.TraceMmc(
                        string.Format(
                            "[CommonGetParameters] Added Parameter -> /TSMOPTFile={0}", 
                            context.TsmOptFile));
                }

                // This value is masked in traces by the /TSMP prefix rule. In CommandList it is
                // stored unmasked.
                if (!string.IsNullOrEmpty(context.TsmPassword))
                {
                    commonGetParameters.Add(string.Format("{0}{1}", "/TSMPassword=", context.TsmPassword));
                }

                // The trace options come last, after the password, in every list built here.
                if (!string.IsNullOrEmpty(context.TraceFile))
                {
                    commonGetParameters.Add(string.Format("{0}{1}", "/Tracefile=", context.TraceFile));
                    this.TraceMmc(
                        string.Format(
                            "[CommonGetParameters] Added Parameter -> /Tracefile={0}", 
                            context.TraceFile));
                }

                if (!string.IsNullOrEmpty(context.TraceFlags))
                {
                    commonGetParameters.Add(string.Format("{0}{1}", "/Traceflags=", context.TraceFlags));
                    this.TraceMmc(
                        string.Format(
                            "[CommonGetParameters] Added Parameter -> /Traceflags={0}", 
                            context.TraceFlags));
                }
            }

            // The full list is masked before tracing, so /TSMPassword shows as /TSMP=******.
            this.TraceMmc(
                string.Format(
                    "[CommonGetParameters] Parameters -> {0}", 
                    string.Join(" ", this.MaskPasswordArgs(commonGetParameters).ToArray())));
            this.TraceMmc(
                string.Format(
                    "Exit={0}", 
                    MethodBase.GetCurrentMethod().Name));
            // Builders that append to this list change only this call's copy.
            return commonGetParameters;
        }

        /// <summary>
        /// The common parameters come first, then /QUERYNode, then the remote computer options.
        /// CommonGetParameters returns a new list, so adding to it here is local to this call.
        /// </summary>
        public virtual List<string> UnmountSqlBackupGetParameters(ISqlContext context)
        {
            var unmountSqlBackupParams = this.CommonGetParameters(context);
            if (null != context)
            {
                if (!string.IsNullOrEmpty(context.QueryNodeType))
                {
                    // Example: QueryNodeType=DP gives /QUERYNode=DP after the common options.
                    unmountSqlBackupParams.Add(string.Format("{0}{1}", "/QUERYNode=", context.QueryNodeType));
                }

                // The remote options come last and are masked in traces by the /REMOTECOMPUTERP
                // rule.
                unmountSqlBackupParams.AddRange(this.GetSqlRemoteComputerParameters(context));
            }

            return unmountSqlBackupParams;
        }

        /// <summary>
        /// Runs a backup the same way as BackupSqlDbItems, then returns Module1.GetLastBackupId on success, or
        /// an empty string on failure. In command-only mode it returns null, and for a null context
        /// or no components it returns an empty string.
        /// </summary>
        public virtual unsafe string NewCloneItem(ISqlContext context)
        {
            var num = -1;
            // Stays null when GetCommandOnly skips the backup, and after an exception, because the
            // catch does not set it.
            string result = null;
            this.TraceMmc(
                string.Format(
                    "Enter={0}", 
                    "CapabilityManagerSql::NewCloneItem"));

            // A null Components list throws here, before any native allocation.
            if (null != context && 0 != context.Components.Count)
            {
                if (!context.GetCommandOnly)
                {
                    List<string> argsList;
                    TdpSqlApi* backupItemApi;
                    TdpSqlApi* api;
                    if (this.m_api == null)
                    {
                        backupItemApi = (TdpSqlApi*)Module1.@new((uint)sizeof(TdpSqlApi));
                        try
                        {
                            this.m_api = backupItemApi != null ? Module1.Construct(backupItemApi) : null;
                        }
                        finally
                        {
                            if (this.m_api == null)
                            {
                                Module1.delete(backupItemApi, (uint)sizeof(TdpSqlApi));
                            }
                        }
                    }

                    // The interactive delegate is passed, as in BackupSqlDbItems, so the native
                    // side can prompt.
                    new Callback(
                        context.commonStatusDelegate, 
                        context.TsmPwdCallbackFunc, 
                        context.InteractiveCallBack, 
                        this.m_api);
                    try
                    {
                        try
                        {
                            argsList = new List<string>();
                            // Builds the same backup command as BackupSqlDbItems, including the
                            // type keyword from BackupSqlComponentGetParameters.
                            argsList.Add("backup");
                            if (context.Components != null && context.Components.Count > 0)
                            {
                                argsList.Add(string.Join(",", context.Components));
                            }

                            argsList.AddRange(this.BackupSqlComponentGetParameters(context));
                            if (context.CommandList == null)
                            {
                                context.CommandList = new List<string[]>();
                            }

                            // The backup command is recorded before it runs.
                            context.CommandList.Add(this.AddQuote(argsList).ToArray());
                            num = this.Initialize(argsList.ToArray());
                            if (0 == num)
                            {
                                api = this.m_api;
                                // The backup can be cancelled while ProcessCommand runs.
                                this.EnableCancel(api);
                                try
                                {
                                    num = Module1.ProcessCommand(api);
                                }
                                finally
                                {
                                    this.DisableCancel();
                                }
                            }

                            // The status is filled as in BackupSqlDbItems, before the id is read.
                            context.Status = new SqlStatus();
                            context.Status.RC = num;
                            context.Status.Messages = Module1.GetMessages(this.m_api);
                            if (num == 0)
                            {
                                // Read from the same API object before EngineCleanup frees it, so
                                // this has to stay inside the try.
                                result = Module1.GetLastBackupId(this.m_api);
                            }
                            else
                            {
                                // A failed backup returns an empty string, not null.
                                result = string.Empty;
                            }
                        }
                        catch (Exception ex)
                        {
                            num = -1;
                            context.Status = new SqlStatus();
                            context.Status.RC = -1;
                            context.Status.Messages.Add(ex.Message);
                        }
                    }
                    finally
                    {
                        this.EngineCleanup();
                    }
                }

                // Traces the rc and the backup id, which may be null or empty.
                this.TraceMmc(
                    string.Format(
                        "Exit={0} with rc = {1}, backupID = {2}", 
                        "CapabilityManagerSql::NewCloneItem", 
                        num, 
                        result));

                // The id, null in command-only mode, or an empty string on failure.
                return result;
            }

            context = new SqlContext();
            context.Status = new SqlStatus();
            context.Status.RC = -1;
            context.Status.Messages.Add("Error: Context object not created.");
            // Returned for a null context or an empty component list.
            return string.Empty;
        }

        /// <summary>
        /// Adds /COMPATibilityinfo, then the common parameters, then the SQL authentication
        /// options. The native side receives them in that order.
        /// </summary>
        public List<string> GetSqlComponentGetParameters(ISqlContext context)
        {
            TraceMmc(string.Format("Enter={0}", MethodBase.GetCurrentMethod().Name));
            // Stays empty for a null context.
            var sqlComponentGetParams = new List<string>();
            if (null != context)
            {
                if (context.bCOMPATibilityinfo)
                {
                    // Placed first, so it follows the verb and components directly.
                    sqlComponentGetParams.Add("/COMPATibilityinfo");
                }

                // Common options, then SQL authentication. For example: /CONFIGfile=a.cfg
                // /SQLSERVer=inst /SQLAUTHentication=SqlServer.
                sqlComponentGetParams.AddRange(CommonGetParameters(context));
                sqlComponentGetParams.AddRange(GetSqlAuthInfoParameters(context));
            }

            TraceMmc(string.Format("Exit={0}", MethodBase.GetCurrentMethod().Name));
            return sqlComponentGetParams;
        }

        /// <summary>
        /// These options are added whenever the value is non-null, even if it is empty. For
        /// example, SqlPassword = "" still sends /SQLPassword=, unlike the IsNullOrEmpty checks
        /// used elsewhere.
        /// </summary>
        public List<string> GetSqlAuthInfoParameters(ISqlContext context)
        {
            TraceMmc(string.Format("Enter={0}", MethodBase.GetCurrentMethod().Name));
            // Up to four options, each added when its value is non-null.
            var sqlComponentGetAuthParams = new List<string>();
            if (null != context)
            {
                if (context.SqlInstanceName != null)
                {
                    // SqlInstanceName is sent as /SQLSERVer=.
                    sqlComponentGetAuthParams.Add(string.Format("{0}{1}", @"/SQLSERVer=", context.SqlInstanceName));
                }

                if (context.SqlAuthentication != null)
                {
                    sqlComponentGetAuthParams.Add(string.Format(
                            "{0}{1}",
                            @"/SQLAUTHentication=",
                            context.SqlAuthentication));
                }

                if (context.SqlUser != null)
                {
                    sqlComponentGetAuthParams.Add(string.Format("{0}{1}", @"/SQLUSer=", context.SqlUser));
                }

                if (context.SqlPassword != null)
                {
                    // Masked in traces by the /SQLP prefix rule, but stored unmasked in
                    // CommandList.
                    sqlComponentGetAuthParams.Add(string.Format("{0}{1}", @"/SQLPassword=", context.SqlPassword));
                }
            }

            TraceMmc(string.Format("Exit={0}", MethodBase.GetCurrentMethod().Name));
            return sqlComponentGetAuthParams;
        }

        /// <summary>
        /// The remote password is masked in traces by the /REMOTECOMPUTERP prefix rule.
        /// </summary>
        public List<string> GetSqlRemoteComputerParameters(ISqlContext context)
        {
            TraceMmc(string.Format("Enter={0}", MethodBase.GetCurrentMethod().Name));
            // Up to three options, in the fixed order computer, user, password.
            var sqlRemoteComputerParams = new List<string>();
            if (null != context)
            {
                // Unlike the SQL authentication options, these use IsNullOrEmpty, so empty values
                // are left out.
                if (!string.IsNullOrEmpty(context.RemoteComputer))
                {
                    sqlRemoteComputerParams.Add(string.Format("{0}{1}", @"/REMOTEComputer=", context.RemoteComputer));
                }

                if (!string.IsNullOrEmpty(context.RemoteComputerUser))
                {
                    sqlRemoteComputerParams.Add(string.Format(
                            "{0}{1}",
                            @"/REMOTECOMPUTERUser=",
                            context.RemoteComputerUser));
                }

                if (!string.IsNullOrEmpty(context.RemoteComputerPwd))
                {
                    sqlRemoteComputerParams.Add(string.Format(
                            "{0}{1}",
                            @"/REMOTECOMPUTERPassword=",
                            context.RemoteComputerPwd));
                }
            }

            TraceMmc(string.Format("Exit={0}", MethodBase.GetCurrentMethod().Name));
            return sqlRemoteComputerParams;
        }

        /// <summary>
        /// The first argument is the backup type. "All" becomes "*". File, Group, Log and Set
        /// become Type=logical,names, for example Log=a,b. Any other value goes through unchanged.
        /// Comparisons ignore case.
        /// </summary>
        public List<string> GetSqlRestoreItemsParameters(ISqlContext context)
        {
            TraceMmc(string.Format("Enter={0}", MethodBase.GetCurrentMethod().Name));
            // The backup type is the first argument, and the common options are the last.
            var getSqlRestoreItemsParams = new List<string>();
            if (null != context)
            {
                // Compare ignores case, so "all", "ALL" and "All" all become "*".
                if (string.Compare(context.BackupType, "All", true) == 0)
                {
                    getSqlRestoreItemsParams.Add("*");
                }
                else if (string.Compare(context.BackupType, "File", true) == 0
                         || string.Compare(context.BackupType, "Group", true) == 0
                         || string.Compare(context.BackupType, "Log", true) == 0
                         || string.Compare(context.BackupType, "Set", true) == 0)
                {
                    // LogicName must be non-null for these types, because string.Join throws on
                    // null.
                    getSqlRestoreItemsParams.Add(
                        string.Format(
                            "{0}{1}{2}",
                            context.BackupType,
                            @"=",
                            string.Join(",", context.LogicName)));
                }
                else
                {
                    // Other types such as Full or DiffFull are sent exactly as given.
                    getSqlRestoreItemsParams.Add(context.BackupType);
                }

                // /All and /Active exclude each other, and exactly one of them is always sent.
                if (context.All)
                {
                    getSqlRestoreItemsParams.Add(@"/All");
                }
                else
                {
                    getSqlRestoreItemsParams.Add(@"/Active");
                }

                if (context.bCOMPATibilityinfo)
                {
                    getSqlRestoreItemsParams.Add(@"/COMPATibilityinfo");
                }

                // /FILEInfo is not sent for type "All", whatever bFileInfo holds.
                if (string.Compare(context.BackupType, "All", true) != 0 && context.bFileInfo)
                {
                    // Example: BackupType Full with bFileInfo set adds /FILEInfo, while All with
                    // bFileInfo set does not.
                    getSqlRestoreItemsParams.Add(@"/FILEInfo");
                }

                if (!string.IsNullOrEmpty(context.FromServer))
                {
                    getSqlRestoreItemsParams.Add(string.Format("{0}{1}", @"/FROMSQLserver=", context.FromServer));
                }

                if (!string.IsNullOrEmpty(context.Object))
                {
                    getSqlRestoreItemsParams.Add(string.Format("{0}{1}", @"/OBJect=", context.Object));
                }

                if (!string.IsNullOrEmpty(context.QueryNodeType))
                {
                    getSqlRestoreItemsParams.Add(string.Format("{0}{1}", @"/QUERYNode=", context.QueryNodeType));
                }

                // /MOUNTWait=Yes is sent only for types other than All, DiffFull and Types.
                if (string.Compare(context.BackupType, "All", true) != 0
                    && string.Compare(context.BackupType, "DiffFull", true) != 0
                    && string.Compare(context.BackupType, "Types", true) != 0 && context.bFileInfoMountWait)
                {
                    // Example: Full with bFileInfoMountWait set adds /MOUNTWait=Yes, and DiffFull
                    // never does.
                    getSqlRestoreItemsParams.Add(@"/MOUNTWait=Yes");
                }

                // Added last, so the trace and configuration options follow the query options.
                getSqlRestoreItemsParams.AddRange(CommonGetParameters(context));
            }

            TraceMmc(string.Format("Exit={0}", MethodBase.GetCurrentMethod().Name));
            return getSqlRestoreItemsParams;
        }

        /// <summary>
        /// The backup type keyword comes first, followed by its own options, then the general
        /// tuning options, then SQL authentication, then the common parameters. An unknown
        /// BackupTypeConstant adds no type keyword.
        /// </summary>
        public List<string> BackupSqlComponentGetParameters(ISqlContext context)
        {
            TraceMmc(string.Format("Enter={0}", MethodBase.GetCurrentMethod().Name));
            // The type keyword is first. Options whose value means "not set" are left out.
            var getSqldBkpItemsParams = new List<string>();
            if (null != context)
            {
                // Only the seven listed constants add a keyword. Other values go straight to the
                // shared options.
                switch (context.BackupTypeConstant)
                {
                    case SqlSettingConstants.BackupType.bkptypFull:
                        // Full and CopyFull carry no options of their own.
                        getSqldBkpItemsParams.Add(@"Full");
                        break;

                    case SqlSettingConstants.BackupType.bkptypCopyFull:
                        getSqldBkpItemsParams.Add(@"CopyFull");
                        break;

                    case SqlSettingConstants.BackupType.bkptypDiff:
                        getSqldBkpItemsParams.Add(@"DiffFull");
                        // For DiffEstimate, 0 is the "not set" value. LogEstimate, SqlBuffers and
                        // the Adjust values below use -1 for this instead, so their 0 is still
                        // sent.
                        if (context.DiffEstimate != 0)
                        {
                            // Example: DiffEstimate=20 adds /DiffEstimate=20.
                            getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/DiffEstimate=", context.DiffEstimate));
                        }

                        break;

                    case SqlSettingConstants.BackupType.bkptypLog:
                        getSqldBkpItemsParams.Add(@"Log");
                        // For Log, /Truncate=, /LogEstimate= and /backuptaillog follow in that
                        // order.
                        if (!string.IsNullOrEmpty(context.Truncate))
                        {
                            getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/Truncate=", context.Truncate));
                        }

                        if (context.LogEstimate != -1)
                        {
                            // A LogEstimate of 0 is still sent as /LogEstimate=0, because only -1
                            // is treated as "not set".
                            getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/LogEstimate=", context.LogEstimate));
                        }

                        if (context.bBackupTailLog)
                        {
                            getSqldBkpItemsParams.Add(@"/backuptaillog");
                        }

                        break;

                    case SqlSettingConstants.BackupType.bkptypGroup:
                        // An empty or null group list backs up all groups as "Group=*". File and
                        // Set handle their lists the same way.
                        if (context.GroupList != null && context.GroupList.Count > 0)
                        {
                            // Example: GroupList [PRIMARY, FG2] gives Group=PRIMARY,FG2 as a
                            // single argument.
                            getSqldBkpItemsParams.Add(
                                string.Format("{0}{1}", @"Group=", string.Join(",", context.GroupList)));
                        }
                        else
                        {
                            getSqldBkpItemsParams.Add(@"Group=*");
                        }

                        break;

                    case SqlSettingConstants.BackupType.bkptypFile:
                        if (context.FileList != null && context.FileList.Count > 0)
                        {
                            // Example: FileList [f1, f2] gives File=f1,f2, and an empty list gives
                            // File=*.
                            getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"File=", string.Join(",", context.FileList)));
                        }
                        else
                        {
                            getSqldBkpItemsParams.Add(@"File=*");
                        }

                        break;

                    case SqlSettingConstants.BackupType.bkptypSet:
                        // Set is sent as a keyword, followed by /Files= and /Groups= options, each
                        // defaulting to * when its list is empty.
                        getSqldBkpItemsParams.Add(@"Set");
                        if (context.FileList != null && context.FileList.Count > 0)
                        {
                            getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/Files=", string.Join(",", context.FileList)));
                        }
                        else
                        {
                            getSqldBkpItemsParams.Add(@"/Files=*");
                        }

                        if (context.GroupList != null && context.GroupList.Count > 0)
                        {
                            getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/Groups=", string.Join(",", context.GroupList)));
                        }
                        else
                        {
                            getSqldBkpItemsParams.Add(@"/Groups=*");
                        }

                        break;

                    case SqlSettingConstants.BackupType.bkptypCopyClone:
                        // CopyClone carries no options of its own.
                        getSqldBkpItemsParams.Add(@"CopyClone");
                        break;
                }

                // Both Adjust values treat only -1 as "not set", so 0 is sent.
                if (context.AdjustKbTsmEstimate != -1)
                {
                    getSqldBkpItemsParams.Add(string.Format(
                            "{0}{1}",
                            @"/AdjustKbTsmEstimate=",
                            context.AdjustKbTsmEstimate));
                }

                if (context.AdjustPercentTsmEstimate != -1)
                {
                    getSqldBkpItemsParams.Add(string.Format(
                            "{0}{1}",
                            @"/AdjustPercentTsmEstimate=",
                            context.AdjustPercentTsmEstimate));
                }

                // The AlwaysOn options follow the adjust options in a fixed order.
                if (context.AlwaysOnPriority)
                {
                    getSqldBkpItemsParams.Add(@"/AlwaysOnPriority");
                }

                if (!string.IsNullOrEmpty(context.AlwaysOnNode))
                {
                    getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/AlwaysOnNode=", context.AlwaysOnNode));
                }

                if (context.ExcludeAlwaysOnDbs)
                {
                    getSqldBkpItemsParams.Add(@"/ExcludeAlwaysOnDbs");
                }

                if (context.ExcludeStandardDbs)
                {
                    getSqldBkpItemsParams.Add(@"/ExcludeStandardDbs");
                }

                if (!string.IsNullOrEmpty(context.AAGName))
                {
                    getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/AAGName=", context.AAGName));
                }

                if (!string.IsNullOrEmpty(context.BackupDestination))
                {
                    getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/BackupDestination=", context.BackupDestination));
                }

                if (!string.IsNullOrEmpty(context.BackupMethod))
                {
                    getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/BackupMethod=", context.BackupMethod));
                }

                // Buffers and BufferSize are sent only when non-zero.
                if (context.Buffers != 0)
                {
                    getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/Buffers=", context.Buffers));
                }

                if (context.BufferSize != 0)
                {
                    getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/BufferSize=", context.BufferSize));
                }

                if (context.ExcludeDbs != null && context.ExcludeDbs.Count > 0)
                {
                    // Example: ExcludeDbs [tmp, test] gives /ExcludeDb=tmp,test.
                    getSqldBkpItemsParams.Add(
                        string.Format("{0}{1}", @"/ExcludeDb=", string.Join(",", context.ExcludeDbs)));
                }

                if (!string.IsNullOrEmpty(context.SqlCompression))
                {
                    getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/SqlCompression=", context.SqlCompression));
                }

                if (!string.IsNullOrEmpty(context.SqlChecksum))
                {
                    getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/SqlChecksum=", context.SqlChecksum));
                }

                if (!string.IsNullOrEmpty(context.MountWaitForData))
                {
                    // MountWaitForData is sent as /MountWAit=.
                    getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/MountWAit=", context.MountWaitForData));
                }

                if (context.OffLoad)
                {
                    getSqldBkpItemsParams.Add(@"/OffLoad");
                }

                if (context.bQuiet)
                {
                    getSqldBkpItemsParams.Add(@"/Quiet");
                }

                // The SQL authentication options sit in the middle of the list, before the SQL
                // buffer options.
                getSqldBkpItemsParams.AddRange(GetSqlAuthInfoParameters(context));

                // SqlBuffers treats only -1 as "not set".
                if (context.SqlBuffers != -1)
                {
                    getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/SqlBuffers=", context.SqlBuffers));
                }

                // For SqlBufferSize, Buffers, BufferSize and Stripes, 0 means "leave it out".
                if (context.SqlBufferSize != 0)
                {
                    getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/SqlBufferSize=", context.SqlBufferSize));
                }

                if (context.Stripes != 0)
                {
                    getSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/Stripes=", context.Stripes));
                }

                if (context.UseAlwaysOnNode)
                {
                    getSqldBkpItemsParams.Add(@"/UseAlwaysOnNode");
                }

                // The common options come last.
                getSqldBkpItemsParams.AddRange(CommonGetParameters(context));
            }

            TraceMmc(string.Format("Exit={0}", MethodBase.GetCurrentMethod().Name));
            // Example for Log: Log /Truncate=Yes /Quiet /SQLSERVer=inst /CONFIGfile=a.cfg,
            // depending on which values are set.
            return getSqldBkpItemsParams;
        }

        /// <summary>
        /// The backup type is passed through as given and must follow the components argument. The
        /// object names are joined with commas into one /OBJect= value.
        /// </summary>
        public List<string> DeleteBackupSqlComponentGetParameters(ISqlContext context)
        {
            TraceMmc(string.Format("Enter={0}", MethodBase.GetCurrentMethod().Name));
            // The backup type first, then the delete options, then the common options.
            var deleteSqldBkpItemsParams = new List<string>();
            if (null != context)
            {
                if (!string.IsNullOrEmpty(context.BackupType))
                {
                    // Passed as given, for example Full or Log.
                    deleteSqldBkpItemsParams.Add(context.BackupType);
                }

                if (!string.IsNullOrEmpty(context.BackupDestination))
                {
                    deleteSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/BackupDestination=", context.BackupDestination));
                }

                if (!string.IsNullOrEmpty(context.FromServer))
                {
                    // Spelled /FromSQLserver= here, while the restore-query builder uses
                    // /FROMSQLserver=.
                    deleteSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/FromSQLserver=", context.FromServer));
                }

                if (context.ObjectNames != null && context.ObjectNames.Count > 0)
                {
                    // Example: ObjectNames [a, b] gives /OBJect=a,b.
                    deleteSqldBkpItemsParams.Add(string.Format(
                            "{0}{1}",
                            @"/OBJect=",
                            string.Join(",", context.ObjectNames)));
                }

                if (!string.IsNullOrEmpty(context.QueryNodeType))
                {
                    deleteSqldBkpItemsParams.Add(string.Format("{0}{1}", @"/QUERYNode=", context.QueryNodeType));
                }

                if (context.bQuiet)
                {
                    deleteSqldBkpItemsParams.Add(@"/Quiet");
                }

                // The common options are added last.
                deleteSqldBkpItemsParams.AddRange(CommonGetParameters(context));
            }

            TraceMmc(string.Format("Exit={0}", MethodBase.GetCurrentMethod().Name));
            return deleteSqldBkpItemsParams;
        }

        public List<string> MountSqlCloneGetParameters(ISqlContext context)
        {
            // Here the common options come first, unlike the backup and restore builders where
            // they come last.
            var mountSqlBackupParams = this.CommonGetParameters(context);
            if (null != context)
            {
                if (!string.IsNullOrEmpty(context.FromServer))
                {
                    // Spelled /FROMSQLSERVER= here, in capitals throughout.
                    mountSqlBackupParams.Add(string.Format("{0}{1}", "/FROMSQLSERVER=", context.FromServer));
                }

                // Clone mounts are always read/write.
                mountSqlBackupParams.Add("/MOUNTRW=Yes");

                if (!string.IsNullOrEmpty(context.QueryNodeType))
                {
                    mountSqlBackupParams.Add(string.Format("{0}{1}", "/QUERYNode=", context.QueryNodeType));
                }

                if (!string.IsNullOrEmpty(context.PITDate))
                {
                    // The point-in-time date and time are passed as the caller's strings, without
                    // checks.
                    mountSqlBackupParams.Add(string.Format("{0}{1}", "/PITDate=", context.PITDate));
                }

                if (!string.IsNullOrEmpty(context.PITTime))
                {
                    mountSqlBackupParams.Add(string.Format("{0}{1}", "/PITTime=", context.PITTime));
                }

                // The remote computer options come last, with the password masked in traces.
                mountSqlBackupParams.AddRange(this.GetSqlRemoteComputerParameters(context));
            }

            return mountSqlBackupParams;
        }

        /// <summary>
        /// Builds "date time" from numeric format codes. Date codes 1–7 each select a layout, and
        /// anything else, including non-numeric input, falls back to MM/dd/yyyy. Time codes 1–4
        /// work the same way, with HH:mm:ss as the fallback. For example, ("3","4", 2020-01-02
        /// 13:05:09) gives "2020-01-02 01:05:09 PM".
        /// </summary>
        public string GetNlsShortDateTimeFormat(string nlsdateformat, string nlstimeformat, DateTime dt)
        {
            string temp;
            string str_time;
            int time_index;
            // A value of 0 selects the default layout when parsing fails.
            var num = 0;
            // Also 0 by default, which selects HH:mm:ss when the time code cannot be parsed.
            time_index = 0;
            try
            {
                // A parse failure is traced and leaves num at 0, which selects the default layout.
                num = Convert.ToInt32(nlsdateformat);
            }
            catch (Exception ex)
            {
                TraceMmc(ex.Message);
            }

            // Example: date code "2" with 2020-01-02 gives "02-01-2020".
            switch (num)
            {
                case 1:
                    // In .NET custom formats '/' is the current culture's date separator, so
                    // layouts with '/' can show another separator on some locales.
                    temp = string.Format("{0:MM/dd/yyyy}", dt);
                    break;

                case 2:
                    // '-' and '.' are literal characters in these formats, so these layouts do not
                    // depend on the culture.
                    temp = string.Format("{0:dd-MM-yyyy}", dt);
                    break;

                case 3:
                    temp = string.Format("{0:yyyy-MM-dd}", dt);
                    break;

                case 4:
                    temp = string.Format("{0:dd.MM.yyyy}", dt);
                    break;

                case 5:
                    temp = string.Format("{0:yyyy.MM.dd}", dt);
                    break;

                case 6:
                    temp = string.Format("{0:yyyy/MM/dd}", dt);
                    break;

                case 7:
                    temp = string.Format("{0:dd/MM/yyyy}", dt);
                    break;

                default:
                    temp = string.Format("{0:MM/dd/yyyy}", dt);
                    break;
            }

            try
            {
                // A parse failure is traced and leaves time_index at 0.
                time_index = Convert.ToInt32(nlstimeformat);
            }
            catch (Exception e)
            {
                TraceMmc(e.Message);
            }

            switch (time_index)
            {
                case 1:
                    {
                        // ':' is the current culture's time separator in .NET custom formats.
                        str_time = string.Format("{0:HH:mm:ss}", dt);
                        break;
                    }

                case 2:
                    {
                        // The commas are literal separators. For example, 13:05:09 becomes
                        // 13,05,09.
                        str_time = string.Format("{0:HH,mm,ss}", dt);
                        break;
                    }

                case 3:
                    {
                        // Example: 13:05:09 becomes 13.05.09.
                        str_time = string.Format("{0:HH.mm.ss}", dt);
                        break;
                    }

                case 4:
                    {
                        // "tt" takes the AM/PM designator from the current culture, so this output
                        // depends on the locale.
                        str_time = string.Format("{0:hh:mm:ss tt}", dt);
                        break;
                    }

                default:
                    {
                        str_time = string.Format("{0:HH:mm:ss}", dt);
                        break;
                    }
            }

            // A single space joins the parts. For example, codes 3 and 1 give "2020-01-02
            // 13:05:09".
            return temp + " " + str_time;
        }

        /// <summary>
        /// Dispose releases nothing itself. Native resources are freed by EngineCleanup at the end
        /// of each operation.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            // Calls the virtual overload with true, which a subclass can override to release its
            // own resources.
            this.Dispose(true);
            // Stops a finalizer from running later for this object.
            GC.SuppressFinalize(this);
        }
    }
}
