/*
 * Drives a native Exchange data-protection engine by handing it command lines. Each operation
 * builds its arguments with Args and passes them to RunCommand. RunCommand allocates and
 * constructs an engine, wires the status callback through Callback, records the quoted command in
 * the context, and marshals the arguments into a native argv. It then runs the command with cancel
 * enabled and lets a fill delegate read the results. Its finally block always releases the
 * password handle, the callback, the engine and the argv, in that order. Operations over several
 * components run one command each and keep the first nonzero RC. The recovery-database and mailbox
 * helpers use OnServer, which gives a delegate a temporary engine that has no command line.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Common;
using Capability.Implementations.Exchange;
using Valmebex.Mapi;

namespace DpExcEngine
{
    /// <summary>
    /// Trace sink the native engine writes to.
    /// </summary>
    public delegate void TraceHandler(string message);

    /// <summary>
    /// Wires the status and trace delegates to one native engine instance for the length of an
    /// operation.
    /// </summary>
    public unsafe class Callback : IDisposable
    {
        /// <summary>
        /// Holds the engine whose status callback this instance set; Dispose sets it back to null.
        /// </summary>
        private TdpExcApi* _api;
        private TraceHandler _trace;

        /// <summary>
        /// Gives the engine its status callback as soon as the object is built. With a null api
        /// there is nothing to set and nothing to undo.
        /// </summary>
        internal Callback(CommonTaskStatus statusFP, TSMLoginInfoCheck pwdFP, TraceHandler traceFP, TdpExcApi* api)
        {
            _api = api;
            _trace = traceFP;
            if (_api != null)
            {
                _api->SetCallbacks(statusFP);
            }
        }

        public void Dispose()
        {
            // Clears the engine's callback before the engine is destroyed, so the delegate is not
            // left registered on it. Nulling _api afterwards makes a second Dispose do nothing.
            if (_api != null)
            {
                _api->SetCallbacks(null);
            }
            _api = null;
        }
    }

    public unsafe partial class CapabilityManagerExc
    {
        /// <summary>
        /// Installs the password callback, then hands the arguments to the native engine as a
        /// native argv array that lives in m_argsNative until the next call.
        /// </summary>
        private int Initialize(string[] argv, TSMLoginInfoCheck pwdCb, TdpExcApi* api)
        {
            // The earlier password handle is released first, so repeated calls do not pile up
            // handles. The normal GCHandle keeps the delegate reachable while its address sits in
            // the static m_TsmPwdCallbackAddress, which every instance shares.
            UninstallPwdManagedCallback();
            if (null != pwdCb)
            {
                m_gchPwdManaged = GCHandle.Alloc(pwdCb);
                m_managedPwdCallbackInstalled = true;
                TdpExcApi.m_TsmPwdCallbackAddress = (long)GCHandle.ToIntPtr(m_gchPwdManaged);
            }

            // Frees any argv left from an earlier call before the new one is allocated.
            ClearArgv();
            // Math.Max keeps at least one slot, so an empty argv still gets a valid block. The
            // block is stored before the loop, and the count is raised after each string is
            // allocated. If an allocation throws partway, ClearArgv frees exactly the strings that
            // were made.
            IntPtr* args = (IntPtr*)Marshal.AllocHGlobal(IntPtr.Size * Math.Max(argv.Length, 1));
            m_argsNative = args;
            for (int i = 0; i < argv.Length; i++)
            {
                args[i] = Marshal.StringToHGlobalUni(argv[i]);
                m_argsNativeCount = i + 1;
            }
            // With a null engine this returns -1 without calling it; the argv stays allocated
            // until ClearArgv runs.
            return (api != null) ? api->SetArgs(m_argsNativeCount, args) : -1;
        }

        private void ClearArgv()
        {
            // Frees each string and then the array itself, and resets both fields, so a second
            // call does nothing.
            IntPtr* args = (IntPtr*)m_argsNative;
            if (args != null)
            {
                for (int i = 0; i < m_argsNativeCount; i++)
                {
                    Marshal.FreeHGlobal(args[i]);
                }
                Marshal.FreeHGlobal((IntPtr)args);
            }
            m_argsNative = null;
            m_argsNativeCount = 0;
        }

        /// <summary>
        /// Parses and runs one command line in a single step.
        /// </summary>
        private int ProcessCommand(string[] argv, TdpExcApi* api)
        {
            // No password callback is installed. Any nonzero RC from Initialize, including -1 for
            // a null engine, is returned without running the command.
            int rc = Initialize(argv, null, api);
            return (0 == rc) ? api->ProcessCommand() : rc;
        }

        /// <summary>
        /// Runs one command line on a fresh native engine as the implemented operations do:
        /// Initialize, ProcessCommand, then fill reads the result. The command goes to
        /// context.Command in its quoted form, the RC and messages to status.
        /// </summary>
        private int RunCommand(IExcContext context, List<string> args, IExcStatus status, Func<IntPtr, int> fill)
        {
            int rc = 0;
            // Raw memory of TdpExcApiSize bytes, in which the engine is constructed in place
            // below.
            byte* api = (byte*)NativeHeap.New(TdpExcApiSize);
            TdpExcApi* ptr;
            try
            {
                ptr = (api != null) ? TdpExcApi.Construct((TdpExcApi*)api) : null;
            }
            catch
            {
                // If construction throws, the raw block is freed and the exception is rethrown,
                // before any callback or argument exists.
                NativeHeap.Delete(api);
                throw;
            }
            Callback callback = new Callback(context.commonStatusDelegate, context.TsmPwdCallbackFunc, new TraceHandler(TraceMmc), ptr);
            try
            {
                // The command is recorded even when GetCommandOnly is set. In that case nothing
                // runs and rc stays 0.
                context.Command = AddQuote(args).ToArray();
                if (context.GetCommandOnly == false)
                {
                    rc = Initialize(args.ToArray(), context.TsmPwdCallbackFunc, ptr);
                    if (0 == rc)
                    {
                        // Cancel is enabled for this engine only around ProcessCommand.
                        EnableCancel(ptr);
                        rc = ptr->ProcessCommand();
                        DisableCancel();
                        TraceMmc(string.Format("{0} ProcessCommand() returned rc = {1}", args[0], rc));
                        // fill runs only after a successful command, and its return value becomes
                        // the RC. For example, a query that returns 0 and whose handler returns 3
                        // reports 3.
                        if (0 == rc && null != fill)
                        {
                            rc = fill((IntPtr)ptr);
                        }
                    }
                }
                // The engine's messages are collected even for a failed command, or one that was
                // only recorded.
                status.Messages.AddRange(ptr->GetMessages());
                status.RC = rc;
            }
            catch (Exception ex)
            {
                // An exception becomes RC -1, with its message added to the status.
                TraceMmc(string.Format("{0} threw exception {1}", args[0], ex.Message));
                status.RC = -1;
                status.Messages.Add(ex.Message);
            }
            finally
            {
                // Release order: password handle, then status callback, then the engine, and
                // finally the argv that the engine pointed at.
                UninstallPwdManagedCallback();
                ((IDisposable)callback).Dispose();
                if (ptr != null)
                {
                    ptr->Destruct();
                    NativeHeap.Delete(ptr);
                }
                ClearArgv();
            }
            // Each run overwrites context.Status with its own status; per-component callers
            // replace it again with the combined one.
            context.Status = status;
            return status.RC;
        }

        /// <summary>
        /// Flattens its parts into one list. String sequences are expanded, nulls are dropped, and
        /// anything else is cast to string. A plain string is not IEnumerable&lt;string&gt;, so it
        /// is added whole. For example, ("query", "exchange", ["/a", "/b"], null) gives [query,
        /// exchange, /a, /b].
        /// </summary>
        private static List<string> Args(params object[] parts)
        {
            List<string> list = new List<string>();
            foreach (object p in parts)
            {
                if (p is IEnumerable<string>)
                {
                    list.AddRange((IEnumerable<string>)p);
                }
                else if (null != p)
                {
                    list.Add((string)p);
                }
            }
            return list;
        }

        public virtual int Cancel()
        {
            // The flag is set even when no command is running; the engine is called only while
            // m_apiCancel is non-null.
            m_cancel = true;
            if (m_apiCancel != null)
            {
                m_apiCancel->Cancel();
            }
            return 0;
        }

        public virtual IExcStatus BackupExcComponent(IExcContext context)
        {
            IExcStatus status = new ExcStatus();
            // All components go into one comma-joined argument: ["DB1", "DB2"] becomes "DB1,DB2".
            RunCommand(context, Args("backup", string.Join(",", context.Components), BackupExcComponentGetParameters(context)), status, null);
            return status;
        }

        /// <summary>
        /// One restore command per component; the RC is that of the first failing one.
        /// </summary>
        public virtual int RestoreExcBackup(IExcContext context)
        {
            IExcStatus all = new ExcStatus();
            foreach (IExcRestoreComponent comp in context.RestoreComponents)
            {
                IExcStatus status = new ExcStatus();
                RunCommand(context, Args("restore", RestoreExcBackupGetParameters(context, comp)), status, null);
                all.Messages.AddRange(status.Messages);
                // The first nonzero RC sticks. Starting from 0, the RCs 0, 418, 0, 5 give 418.
                // Messages from every component are kept in order.
                all.RC = (0 == all.RC) ? status.RC : all.RC;
            }
            // Replaces the per-command status that RunCommand left on the context with the
            // combined one.
            context.Status = all;
            return all.RC;
        }

        public virtual int DeleteExcBackup(IExcContext context)
        {
            IExcStatus all = new ExcStatus();
            foreach (IExcRestoreComponent comp in context.RestoreComponents)
            {
                IExcStatus status = new ExcStatus();
                RunCommand(context, Args("delete", "backup", DeleteExcBackupGetParameters(context, comp)), status, null);
                all.Messages.AddRange(status.Messages);
                // Same aggregation as the restore: messages from every delete, and the first
                // nonzero RC.
                all.RC = (0 == all.RC) ? status.RC : all.RC;
            }
            context.Status = all;
            return all.RC;
        }

        public virtual List<IExcBackupItem> GetAllExcDbInfo(IExcContext context, string excServer)
        {
            List<IExcBackupItem> items = new List<IExcBackupItem>();
            // /EXCSERVer is added only when a server is given; otherwise Args drops the null. The
            // returned status is not kept here, but RunCommand still stores it on context.Status.
            RunCommand(context, Args("query", "exchange", GetAllExcDbInfoGetParameters(context), string.IsNullOrEmpty(excServer) ? null : string.Format("/EXCSERVer={0}", excServer)), new ExcStatus(), p => ((TdpExcApi*)p)->HandleQueryExchangeResult(items));
            return items;
        }

        public virtual IExcInfoItem GetExchangeInfo(IExcContext context)
        {
            ExcInfoItem info = new ExcInfoItem();
            // The agent nodes are the configuration's; its status gives way to that of the query below.
            IExcConfigFile cfg = GetTdpConfig(context);
            // Without a configuration, both agent node fields keep their initial values.
            if (cfg != null)
            {
                info.VSS_LocalDSMAgentNode = cfg.LocalDsmAgentNode ?? string.Empty;
                info.VSS_RemoteDSMAgentNode = cfg.RemoteDsmAgentNode ?? string.Empty;
            }
            List<IExcBackupItem> dbs = new List<IExcBackupItem>();
            RunCommand(context, Args("query", "exchange", GetAllExcDbInfoGetParameters(context)), new ExcStatus(), p =>
            {
                // The server name is read inside fill, while the engine still exists.
                info.ServerName = ((TdpExcApi*)p)->ServerName;
                return ((TdpExcApi*)p)->HandleQueryExchangeResult(dbs);
            });
            info.DataBases = dbs;
            // The selectable components are the database names joined by commas, such as
            // "DB1,DB2", or an empty string when the query found none.
            info.VSS_SelectableComponents = string.Join(",", dbs.ConvertAll(d => d.DbName));
            return info;
        }

        public virtual List<IExcRestoreItem> GetAllExcBackUps(IExcContext context)
        {
            List<IExcRestoreItem> items = new List<IExcRestoreItem>();
            RunCommand(context, Args("query", "tsm", GetAllExcBackUpsGetParameters(context)), new ExcStatus(), p => ((TdpExcApi*)p)->HandleQueryTsmResult(items));
            return items;
        }

        public virtual ICommonManagedCapacity GetExcManagedCapacity(IExcContext context)
        {
            ICommonManagedCapacity capacity = new CommonManagedCapacity();
            // The list is created first so the result handler has somewhere to add items.
            capacity.ManagedCapacity = new List<ICommonManagedCapacityItem>();
            RunCommand(context, Args("query", "managedcapacity", GetExcManagedCapacityGetParameters(context)), new ExcStatus(), p => ((TdpExcApi*)p)->HandleManagedCapacityResult(capacity));
            return capacity;
        }

        public virtual ITsmConnectionInfo GetFcmTsmConnectionInformation(IExcContext context)
        {
            ITsmConnectionInfo info = new TsmConnectionInfo();
            // Uses the same "query tsm" verb as the backup listing; only the parameters and the
            // result handler differ.
            RunCommand(context, Args("query", "tsm", GetFcmTsmConnectionInformationGetParameters(context)), new ExcStatus(), p => ((TdpExcApi*)p)->HandleConnectionResult(info));
            return info;
        }

        /// <summary>
        /// changetsmpassword &lt;old&gt; &lt;new&gt; &lt;new&gt;; like SQL, the passwords are not
        /// left in context.Command.
        /// </summary>
        public virtual IExcStatus SetTsmPswd(IExcContext context)
        {
            IExcStatus status = new ExcStatus();
            // Either password being null fails with RC -1 before any engine is created.
            if (null == context.TsmPassword || null == context.newTsmPwd)
            {
                status.RC = -1;
                status.Messages.Add(string.Format("Passwords are NULL; rc = {0}", status.RC));
                context.Status = status;
                return status;
            }
            // The new password is passed twice, once as its confirmation.
            RunCommand(context, Args("changetsmpassword", context.TsmPassword, context.newTsmPwd, context.newTsmPwd, SetTsmPswdGetParameters(context)), status, null);
            context.Command = null;
            return status;
        }

        public virtual List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(IExcContext context)
        {
            List<ITsmFcmPolicyInfo> policies = new List<ITsmFcmPolicyInfo>();
            // Falls back to "*" when there is no policy or it has no name.
            string name = (context.Policy != null && !string.IsNullOrEmpty(context.Policy.PolicyName)) ? context.Policy.PolicyName : "*";
            RunCommand(context, Args("query", "policy", name, GetFcmTsmPolicyInfoGetParameters(context)), new ExcStatus(), p => ((TdpExcApi*)p)->HandlePolicyResult(policies));
            return policies;
        }

        public virtual IExcStatus AddFcmPolicyInfo(IExcContext context)
        {
            IExcStatus status = new ExcStatus();
            // context.Policy must be set, because its name is read unconditionally here.
            RunCommand(context, Args("create", "policy", context.Policy.PolicyName, AddFcmPolicyInfoGetParameters(context)), status, null);
            return status;
        }

        public virtual IExcStatus CopyFcmPolicyInfo(IExcContext context)
        {
            IExcStatus status = new ExcStatus();
            List<ITsmFcmPolicyInfo> copied = new List<ITsmFcmPolicyInfo>();
            RunCommand(context, Args("copy", "policy", context.Policy.PolicyName, context.newPolicy.PolicyName, CopyFcmPolicyInfoGetParameters(context)), status, p => ((TdpExcApi*)p)->HandlePolicyResult(copied));
            if (copied.Count > 0)
            {
                // Only the first returned policy's versions and days are copied onto newPolicy; an
                // empty result leaves newPolicy as it was.
                context.newPolicy.PolicyVersions = copied[0].PolicyVersions;
                context.newPolicy.PolicyDays = copied[0].PolicyDays;
            }
            return status;
        }

        public virtual IExcStatus RemoveFcmPolicyInfo(IExcContext context)
        {
            IExcStatus status = new ExcStatus();
            RunCommand(context, Args("delete", "policy", context.Policy.PolicyName, RemoveFcmPolicyInfoGetParameters(context)), status, null);
            return status;
        }

        public virtual IExcStatus UpdateFcmPolicyInfo(IExcContext context)
        {
            IExcStatus status = new ExcStatus();
            RunCommand(context, Args("update", "policy", context.Policy.PolicyName, UpdateFcmPolicyInfoGetParameters(context)), status, null);
            return status;
        }

        public virtual int BatchMailboxRestore(IExcContext context)
        {
            // mailboxList must be a string, a string sequence or null, or Args throws on the cast.
            return RunCommand(context, Args("restoremailbox", context.mailboxList, BatchMailboxRestoreGetParameters(context)), new ExcStatus(), null);
        }

        public virtual List<IExcMailBoxInfoItem> queryMailboxHistory(IExcContext context)
        {
            List<IExcMailBoxInfoItem> items = new List<IExcMailBoxInfoItem>();
            RunCommand(context, Args("query", "mailboxhistory", queryMailboxHistoryGetParameters(context)), new ExcStatus(), p => ((TdpExcApi*)p)->HandleMailboxHistoryResult(items));
            return items;
        }

        public virtual int pruneLogFile(IExcContext context)
        {
            context.Status = new ExcStatus();
            // Pruning goes through a static engine call, with no engine instance or command line;
            // its messages land in the new status.
            context.Status.RC = TdpExcApi.PruneLog(context.LogFile, context.LogRetentionDays, context.Status.Messages);
            return context.Status.RC;
        }

        public virtual List<IExchangeTaskStatusDetailsProtect> FcmGetExchangeTaskStatusDetailsProtect()
        {
            // These task-status and binding queries return new, empty containers without
            // contacting the engine.
            return new List<IExchangeTaskStatusDetailsProtect>();
        }

        public virtual List<IExchangeTaskStatusDetailsRecover> FcmGetExchangeTaskStatusDetailsRecover()
        {
            return new List<IExchangeTaskStatusDetailsRecover>();
        }

        public virtual ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup()
        {
            return new TsmTaskStatusDetailsBackup();
        }

        public virtual ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore()
        {
            return new TsmTaskStatusDetailsRestore();
        }

        public virtual List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB()
        {
            return new List<ITsmFcmVssBindingDB>();
        }

        public virtual List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy()
        {
            return new List<ITsmFcmVssBindingPolicy>();
        }

        public virtual List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType()
        {
            return new List<ITsmFcmVssBindingBackupType>();
        }

        public virtual List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo()
        {
            return new List<ITsmFcmVssBindingInfo>();
        }

        // ------------------------------------------------------------------------------------
        // Recovery database and mailbox work on the Exchange server the native engine reaches.

        /// <summary>
        /// Runs work on a fresh native engine instance without a command line.
        /// </summary>
        private T OnServer<T>(Func<IntPtr, T> work)
        {
            // No callback, argv or cancel is set up here. The engine is destroyed in the finally
            // block even if work throws, so work must copy out what it needs before returning.
            byte* api = (byte*)NativeHeap.New(TdpExcApiSize);
            TdpExcApi* ptr = (api != null) ? TdpExcApi.Construct((TdpExcApi*)api) : null;
            try
            {
                return work((IntPtr)ptr);
            }
            finally
            {
                if (ptr != null)
                {
                    ptr->Destruct();
                    NativeHeap.Delete(ptr);
                }
            }
        }

        /// <summary>
        /// Restores the database backup into the recovery database (its name, else "RDB") and
        /// marks it so.
        /// </summary>
        public virtual void restoreMailboxDBintoRDB(IExcContext context, string mailbox, IExcRestoreItem mailboxDB, DateTime backupDate)
        {
            string rdb = getRDBName(context);
            // Falls back to "RDB" when no recovery database name is found.
            string name = string.IsNullOrEmpty(rdb) ? "RDB" : rdb;
            ExcRestoreComponent comp = new ExcRestoreComponent();
            comp.Component = mailboxDB.DatabaseName;
            comp.BackupType = mailboxDB.Type;
            comp.Object = mailboxDB.ObjectName;
            comp.IntoDB = name;
            IExcStatus status = new ExcStatus();
            // The restore into the recovery database runs with /REPlace. Only an RC of 0 leads to
            // marking that database as recovery on a second, temporary engine.
            if (0 == RunCommand(context, Args("restore", RestoreExcBackupGetParameters(context, comp), "/REPlace"), status, null))
            {
                OnServer(p => { ((TdpExcApi*)p)->SetRecovery(name, true, false); return 0; });
            }
        }

        public virtual void removeRDB(bool deleteFile, IExcContext context)
        {
            // getRDBName builds its own temporary engine first; the name it returns, which may be
            // null, is passed along with deleteFile.
            OnServer(p => { ((TdpExcApi*)p)->SetRecovery(getRDBName(context), false, deleteFile); return 0; });
        }

        public virtual string getRDBName(IExcContext context)
        {
            string path = getRDBPath(context);
            // Keeps only the file-name part: a path ending in \RDB1.edb gives "RDB1.edb", and a
            // null path gives null.
            return (null == path) ? null : System.IO.Path.GetFileName(path);
        }

        public virtual string getRDBPath(IExcContext context)
        {
            return OnServer(p => ((TdpExcApi*)p)->Database(null));
        }

        public virtual void getRecoveryTargetName(ref string recoveryTargetName, IExcContext context)
        {
            recoveryTargetName = getRDBName(context);
        }

        public virtual List<Mailbox> getRDBMailboxes(IExcContext context)
        {
            string rdb = getRDBName(context);
            List<Mailbox> list = new List<Mailbox>();
            if (null != rdb)
            {
                // Each tuple's Item2 becomes both the alias and the display name. Without a
                // recovery database name, the list is returned empty.
                foreach (Tuple<string, string> m in OnServer(p => ((TdpExcApi*)p)->Mailboxes(rdb)))
                {
                    Mailbox mb = new Mailbox();
                    mb.Alias = mb.DisplayName = m.Item2;
                    mb.InRDB = true;
                    list.Add(mb);
                }
            }
            return list;
        }

        public virtual void mountDatabase(string identity, bool mount, IExcContext context)
        {
            OnServer(p => { ((TdpExcApi*)p)->Mount(identity, mount); return 0; });
        }

        public virtual void getMailboxDN(ref Mailbox mailbox, IExcContext context)
        {
            string alias = mailbox.Alias;
            // The server name and the mailbox list come from two separate temporary engines.
            string server = OnServer(p => ((TdpExcApi*)p)->ServerName);
            foreach (Tuple<string, string> m in OnServer(p => ((TdpExcApi*)p)->Mailboxes(null)))
            {
                if (string.Equals(m.Item2, alias, StringComparison.OrdinalIgnoreCase))
                {
                    // With server "EX1", Item1 "DB1" and alias "user1", this gives
                    // "/o=EX1/ou=DB1/cn=Recipients/cn=user1" and "/o=EX1/cn=Servers/cn=EX1". The
                    // last match wins, and with no match both DNs keep their previous values.
                    mailbox.MailboxDN = string.Format("/o={0}/ou={1}/cn=Recipients/cn={2}", server, m.Item1, m.Item2);
                    mailbox.ServerDN = string.Format("/o={0}/cn=Servers/cn={0}", server);
                }
            }
        }

        public virtual void getMAPIConnectionInfo(ref IExcVersion ver, ref string profileServer, ref string mailboxDN, ref string mailboxAlias, IExcContext context)
        {
            string db = null, status = null;
            // Looks up the current user's mailbox first, then builds its DN from the alias found.
            // With no match, mailboxDN comes back as whatever the new Mailbox holds.
            getCurUserMailbox(ref profileServer, ref mailboxAlias, ref db, ref status, context);
            Mailbox mb = new Mailbox();
            mb.Alias = mailboxAlias;
            getMailboxDN(ref mb, context);
            mailboxDN = mb.MailboxDN;
        }

        /// <summary>
        /// The mailbox of the user running the engine.
        /// </summary>
        public virtual void getCurUserMailbox(ref string profileServer, ref string mailboxAlias, ref string databaseName, ref string databaseStatus, IExcContext context)
        {
            // Matches Environment.UserName against the aliases, ignoring case. The last match
            // wins, the status is the literal "Mounted", and without a match every output except
            // profileServer stays as it was.
            profileServer = OnServer(p => ((TdpExcApi*)p)->ServerName);
            foreach (Tuple<string, string> m in OnServer(p => ((TdpExcApi*)p)->Mailboxes(null)))
            {
                if (string.Equals(m.Item2, Environment.UserName, StringComparison.OrdinalIgnoreCase))
                {
                    mailboxAlias = m.Item2;
                    databaseName = m.Item1;
                    databaseStatus = "Mounted";
                }
            }
        }

        public virtual string getPersonalizedServer(string mailboxGuid, IExcContext context)
        {
            // Returns the server name the temporary engine reports.
            return OnServer(p => ((TdpExcApi*)p)->ServerName);
        }

        /// <summary>
        /// A mailbox is deleted when no database other than the recovery database holds it.
        /// </summary>
        public virtual bool isDeletedMailbox(string alias, IExcContext context)
        {
            string rdb = getRDBName(context);
            foreach (Tuple<string, string> m in OnServer(p => ((TdpExcApi*)p)->Mailboxes(null)))
            {
                // A match in any database other than the recovery one means the mailbox still
                // exists. An alias found only in the recovery database, or not found at all,
                // counts as deleted.
                if (m.Item1 != rdb && string.Equals(m.Item2, alias, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        public virtual bool isUserInOrganizationManagementGroup(IExcContext context)
        {
            return true;
        }

        public virtual int restoreMailboxToFolder(string targetAlias, string sourceDisplayName, ref string targetFolder, int mailboxBadItemLimit, IExcContext context)
        {
            // A null folder from the engine returns -1 and leaves targetFolder as it was.
            string folder = OnServer(p => ((TdpExcApi*)p)->CopyMailbox(sourceDisplayName, targetAlias));
            if (null == folder)
            {
                return -1;
            }
            targetFolder = folder;
            return 0;
        }

        public virtual void addADPermissionToDB(string identity, bool inputIsMailbox, IExcContext context)
        {
        }

        public virtual void unloadExchangePowershell(IExcContext context)
        {
        }

        public virtual void keepExchangePowershellSession(bool keepSession, IExcContext context)
        {
        }

        public virtual void openMailEDBFile(IExcContext context)
        {
        }

        public virtual void recoverEDB(IExcContext context)
        {
        }

        public virtual void repairEDB(IExcContext context)
        {
        }
    }
}
