/*
 * Turns an ISqlContext into argument lists for the native SQL engine and passes them to the native
 * API. Initialize copies the arguments into an unmanaged argv array that the native side reads,
 * and ClearArgv frees it; Initialize calls ClearArgv first, so each call replaces the previous
 * array. GetFcmTsmPolicyInfo follows the usual order: it creates the native API if there is none,
 * installs the callbacks, records the command in context.CommandList, calls Initialize, reads the
 * results into managed objects and ends with EngineCleanup. The *GetParameters methods only build
 * option strings and do not touch the native API. Cancel sets the managed flag and passes the
 * request on to the native cancel object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;

namespace DpSqlEngine
{
    /// <summary>
    /// Native status callback shapes; the native API takes the managed delegates through
    /// Module1.SetCallbacks.
    /// </summary>
    public delegate int StatusEventHandler(IntPtr statusData);

    /// <summary>
    /// Has the same signature as StatusEventHandler, but it is a separate delegate type, so an
    /// instance of one cannot be assigned to the other without wrapping it.
    /// </summary>
    public delegate int StatusEventHandler_new(IntPtr statusData);

    public partial class CapabilityManagerSql
    {
        /// <summary>
        /// Hands the argument list to the native API as a native argv array, which stays alive in
        /// m_argsNative until ClearArgv. Returns 0 or the native parse RC.
        /// </summary>
        public unsafe int Initialize(string[] argv)
        {
            // Frees any array left from an earlier call before the field is overwritten, so
            // repeated Initialize calls do not leak the old strings.
            this.ClearArgv();
            // Math.Max keeps the allocation non-empty, so m_argsNative is never null after this
            // line, even for an empty argv, and ClearArgv frees it the same way. For three
            // arguments on a 64-bit process this is 8 * 3 = 24 bytes; for none it is 8.
            this.m_argsNative = (IntPtr*)Marshal.AllocHGlobal(IntPtr.Size * Math.Max(argv.Length, 1));
            for (var i = 0; i < argv.Length; i++)
            {
                this.m_argsNative[i] = Marshal.StringToHGlobalUni(argv[i]);
                // The count grows one slot at a time because AllocHGlobal memory is not
                // initialised. If StringToHGlobalUni throws partway through, ClearArgv frees only
                // the slots that were actually written.
                this.m_argsNativeCount = i + 1;
            }

            // Only the trace goes through MaskPasswordArgs, and it works on a copy of argv. The
            // native side gets the strings exactly as given.
            this.TraceMmc(string.Format("[Initialize] Parameters -> {0}", string.Join(" ", this.MaskPasswordArgs(new List<string>(argv)).ToArray())));
            // The native side reads its arguments from m_argsNative, so that array must stay
            // allocated until the next ClearArgv. The method returns whatever SetArgs returns.
            return Module1.SetArgs(this.m_api, this.m_argsNativeCount, this.m_argsNative);
        }

        public unsafe void ClearArgv()
        {
            // Frees every string before the array that holds their pointers, because those
            // pointers are read from the array.
            if (this.m_argsNative != null)
            {
                for (var i = 0; i < this.m_argsNativeCount; i++)
                {
                    Marshal.FreeHGlobal(this.m_argsNative[i]);
                }

                Marshal.FreeHGlobal((IntPtr)this.m_argsNative);
            }

            // With the pointer back to null and the count back to zero, a second ClearArgv does
            // nothing.
            this.m_argsNative = null;
            this.m_argsNativeCount = 0;
        }

        /// <summary>
        /// Sets the flag BackupSqlDbGroupFileSetItems checks between commands, and cancels the
        /// native call that is running, if any.
        /// </summary>
        public virtual unsafe int Cancel()
        {
            // The flag is set even when no native cancel object exists, so managed loops can still
            // stop.
            this.m_cancel = true;
            if (this.m_apiCancel != null)
            {
                // Reached only when m_apiCancel is set. Whatever happens, the method returns 0.
                Module1.Cancel(this.m_apiCancel);
            }

            return 0;
        }

        /// <summary>
        /// Prunes context.LogFile to the last context.LogRetentionDays days through the log API.
        /// </summary>
        public virtual int PruneLogFile(ISqlContext context)
        {
            this.TraceMmc(string.Format("Enter={0}", MethodBase.GetCurrentMethod().Name));
            // A new SqlStatus replaces any status left from an earlier call. PruneLog's RC and
            // messages go into this new status.
            context.Status = new SqlStatus();
            context.Status.RC = Module1.PruneLog(context.LogFile, context.LogRetentionDays, context.Status.Messages);
            this.TraceMmc(string.Format("Exit={0} with rc = {1}", MethodBase.GetCurrentMethod().Name, context.Status.RC));
            return context.Status.RC;
        }

        /// <summary>
        /// Runs "query policy &lt;name|*&gt;" and returns the policies found.
        /// </summary>
        public virtual unsafe List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(ISqlContext context)
        {
            var policies = new List<ITsmFcmPolicyInfo>();
            // With a null context, or with GetCommandOnly set, the method returns an empty list.
            // It then builds no command, adds nothing to CommandList and does not create the
            // native API.
            if (context != null && !context.GetCommandOnly)
            {
                if (this.m_api == null)
                {
                    // Reserves raw native memory the size of TdpSqlApi and builds the object in
                    // it. If Construct throws or returns null, m_api is still null, so the finally
                    // block frees the raw block.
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

                // The instance is not kept, because its constructor already passes the status and
                // password delegates to the native API through SetCallbacks. The interactive
                // delegate is null.
                new Callback(
                    context.commonStatusDelegate,
                    context.TsmPwdCallbackFunc,
                    null,
                    this.m_api);
                try
                {
                    try
                    {
                        var argsList = new List<string>();
                        argsList.Add("query");
                        argsList.Add("policy");
                        // Without a policy name the query covers every policy. For example, a null
                        // Policy gives "query policy *" followed by the common parameters.
                        argsList.Add(context.Policy != null && !string.IsNullOrEmpty(context.Policy.PolicyName) ? context.Policy.PolicyName : "*");
                        argsList.AddRange(this.CommonGetParameters(context));
                        if (context.CommandList == null)
                        {
                            context.CommandList = new List<string[]>();
                        }

                        // The quoted command is recorded before it runs, so CommandList holds it
                        // even when Initialize or FillPolicies fails. The list is created here if
                        // the caller did not supply one.
                        context.CommandList.Add(this.AddQuote(argsList).ToArray());
                        // Initialize's RC decides whether FillPolicies runs. A nonzero RC skips it
                        // and leaves the list empty.
                        var rc = this.Initialize(argsList.ToArray());
                        if (rc == 0)
                        {
                            rc = Module1.FillPolicies(this.m_api, policies);
                        }

                        context.Status = new SqlStatus();
                        context.Status.RC = rc;
                        // Native messages are read only when the RC is nonzero.
                        if (rc != 0)
                        {
                            context.Status.Messages = Module1.GetMessages(this.m_api);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception replaces the status with RC -1 and the exception text. The
                        // list returned may then still be empty.
                        context.Status = new SqlStatus();
                        context.Status.RC = -1;
                        context.Status.Messages.Add(ex.Message);
                    }
                }
                finally
                {
                    // EngineCleanup runs whether the query succeeded, failed or threw.
                    this.EngineCleanup();
                }
            }

            return policies;
        }

        /// <summary>
        /// The backup type comes first: File, Group, Log and Set carry their names as
        /// Type=n1,n2. Then the restore options, SQL authentication and the common parameters.
        /// </summary>
        public List<string> RestoreSqlBackupGetParameters(ISqlContext context)
        {
            TraceMmc(string.Format("Enter={0}", MethodBase.GetCurrentMethod().Name));
            var restoreParams = new List<string>();
            if (null != context)
            {
                // An empty or missing BackupType means a full restore.
                var type = string.IsNullOrEmpty(context.BackupType) ? "Full" : context.BackupType;
                // Type names are matched without regard to case, and each kind takes its own name
                // list. For example, type "group" with GroupList [G1, G2] gives "group=G1,G2",
                // while "Full" has no list and stays "Full".
                var names = string.Compare(type, "File", true) == 0 ? context.FileList
                    : string.Compare(type, "Group", true) == 0 ? context.GroupList
                    : string.Compare(type, "Log", true) == 0 ? context.LogObjectNames
                    : string.Compare(type, "Set", true) == 0 ? context.SetObjectNames : null;
                // A null or empty name list leaves the bare type, for example "File".
                restoreParams.Add(names != null && names.Count > 0 ? string.Format("{0}={1}", type, string.Join(",", names)) : type);

                if (!string.IsNullOrEmpty(context.RestoreIntoNewDB))
                {
                    restoreParams.Add(string.Format("{0}{1}", @"/INTO=", context.RestoreIntoNewDB));
                }

                if (context.Relocatefiles != null && context.Relocatefiles.Count > 0)
                {
                    // The pairs are split into two lists in the same order, so the nth /RELocate
                    // name goes with the nth /TO path. For example, [(a, x), (b, y)] gives
                    // "/RELocate=a,b" and "/TO=x,y".
                    restoreParams.Add(string.Format("{0}{1}", @"/RELocate=", string.Join(",", context.Relocatefiles.ConvertAll(t => t.Item1))));
                    restoreParams.Add(string.Format("{0}{1}", @"/TO=", string.Join(",", context.Relocatefiles.ConvertAll(t => t.Item2))));
                }

                if (!string.IsNullOrEmpty(context.RelocateDir))
                {
                    restoreParams.Add(string.Format("{0}{1}", @"/RELOCATEDir=", context.RelocateDir));
                }

                if (context.bReplace)
                {
                    restoreParams.Add(@"/REPlace");
                }

                if (!string.IsNullOrEmpty(context.Recovery))
                {
                    restoreParams.Add(string.Format("{0}{1}", @"/RECOVery=", context.Recovery));
                }

                if (!string.IsNullOrEmpty(context.StandbyUndofileName))
                {
                    restoreParams.Add(string.Format("{0}{1}", @"/STANDby=", context.StandbyUndofileName));
                }

                if (context.bPartial)
                {
                    restoreParams.Add(@"/PARTial");
                }

                if (context.bVerifyOnly)
                {
                    restoreParams.Add(@"/VERIFYOnly");
                }

                if (context.bDBOonly)
                {
                    restoreParams.Add(@"/DBOonly");
                }

                // A mark names the point to stop at; otherwise the date and time do.
                if (context.sqlRestorePITOption != null)
                {
                    if (!string.IsNullOrEmpty(context.sqlRestorePITOption.MarkName))
                    {
                        // If the name of PITType contains "Before", the restore stops before the
                        // mark; any other type stops at the mark.
                        restoreParams.Add(string.Format(
                            "{0}{1}",
                            context.sqlRestorePITOption.PITType.ToString().Contains("Before") ? @"/STOPBEFOREMark=" : @"/STOPATMark=",
                            context.sqlRestorePITOption.MarkName));
                    }
                    else
                    {
                        // The value is PITDateTime in whatever form its ToString produces.
                        restoreParams.Add(string.Format("{0}{1}", @"/STOPAT=", context.sqlRestorePITOption.PITDateTime.ToString()));
                    }
                }

                if (!string.IsNullOrEmpty(context.FromServer))
                {
                    restoreParams.Add(string.Format("{0}{1}", @"/FROMSQLserver=", context.FromServer));
                }

                if (!string.IsNullOrEmpty(context.Object))
                {
                    restoreParams.Add(string.Format("{0}{1}", @"/OBJect=", context.Object));
                }

                if (!string.IsNullOrEmpty(context.QueryNodeType))
                {
                    restoreParams.Add(string.Format("{0}{1}", @"/QUERYNode=", context.QueryNodeType));
                }

                if (!string.IsNullOrEmpty(context.BackupDestination))
                {
                    restoreParams.Add(string.Format("{0}{1}", @"/BACKUPDESTination=", context.BackupDestination));
                }

                if (!string.IsNullOrEmpty(context.BackupMethod))
                {
                    restoreParams.Add(string.Format("{0}{1}", @"/BACKUPMethod=", context.BackupMethod));
                }

                if (!string.IsNullOrEmpty(context.strInstantRestore))
                {
                    restoreParams.Add(string.Format("{0}{1}", @"/INSTANTRestore=", context.strInstantRestore));
                }

                if (!string.IsNullOrEmpty(context.RestoreDate))
                {
                    restoreParams.Add(string.Format("{0}{1}", @"/RESTOREDate=", context.RestoreDate));
                }

                if (!string.IsNullOrEmpty(context.RestoreTime))
                {
                    restoreParams.Add(string.Format("{0}{1}", @"/RESTORETime=", context.RestoreTime));
                }

                // SQL authentication comes after every restore option, and the common parameters
                // come last. A null context gives an empty list.
                restoreParams.AddRange(GetSqlAuthInfoParameters(context));
                restoreParams.AddRange(CommonGetParameters(context));
            }

            TraceMmc(string.Format("Exit={0}", MethodBase.GetCurrentMethod().Name));
            return restoreParams;
        }

        /// <summary>
        /// The backup type, then the objects to inactivate, their age in days and the server they
        /// came from, then the common parameters.
        /// </summary>
        public List<string> InactivateBackupSqlComponentGetParameters(ISqlContext context)
        {
            var inactivateParams = new List<string>();
            if (null != context)
            {
                // The backup type goes in only when it is given, and always as the first entry.
                if (!string.IsNullOrEmpty(context.BackupType))
                {
                    inactivateParams.Add(context.BackupType);
                }

                if (context.ObjectNames != null && context.ObjectNames.Count > 0)
                {
                    // All object names go into one comma-joined option. For example, [db1, db2]
                    // gives "/OBJect=db1,db2".
                    inactivateParams.Add(string.Format("{0}{1}", @"/OBJect=", string.Join(",", context.ObjectNames)));
                }

                // Zero or a negative value leaves the age out. For example, 30 gives
                // "/OLDerthan=30".
                if (context.OlderthanDays > 0)
                {
                    inactivateParams.Add(string.Format("{0}{1}", @"/OLDerthan=", context.OlderthanDays));
                }

                if (!string.IsNullOrEmpty(context.FromServer))
                {
                    inactivateParams.Add(string.Format("{0}{1}", @"/FROMSQLserver=", context.FromServer));
                }

                inactivateParams.AddRange(CommonGetParameters(context));
            }

            return inactivateParams;
        }

        /// <summary>
        /// As MountSqlCloneGetParameters, without /MOUNTRW: a mounted backup is read-only.
        /// </summary>
        public List<string> MountSqlBackupGetParameters(ISqlContext context)
        {
            // Here the common parameters come first and the mount options follow, which is the
            // reverse of the restore and inactivate lists.
            var mountSqlBackupParams = this.CommonGetParameters(context);
            if (null != context)
            {
                if (!string.IsNullOrEmpty(context.FromServer))
                {
                    mountSqlBackupParams.Add(string.Format("{0}{1}", "/FROMSQLSERVER=", context.FromServer));
                }

                if (!string.IsNullOrEmpty(context.QueryNodeType))
                {
                    mountSqlBackupParams.Add(string.Format("{0}{1}", "/QUERYNode=", context.QueryNodeType));
                }

                if (!string.IsNullOrEmpty(context.PITDate))
                {
                    mountSqlBackupParams.Add(string.Format("{0}{1}", "/PITDate=", context.PITDate));
                }

                if (!string.IsNullOrEmpty(context.PITTime))
                {
                    mountSqlBackupParams.Add(string.Format("{0}{1}", "/PITTime=", context.PITTime));
                }

                // The remote computer parameters always come last.
                mountSqlBackupParams.AddRange(this.GetSqlRemoteComputerParameters(context));
            }

            return mountSqlBackupParams;
        }
    }
}
