/*
 * Turns an IExcContext into command-line style argument lists and runs a native TdpExcApi object
 * with them for mount, unmount, query and set operations. The *GetParameters methods map context
 * fields to positional arguments and "/NAME=value" switches, and most of them add the shared
 * switches from CommonGetParameters. Each operation method builds its own TdpExcApi on the native
 * heap and wraps the context's delegates and TraceMmc in a Callback. It then stores a quoted copy
 * of the arguments in context.Command and, unless GetCommandOnly is set, calls Initialize or
 * ProcessCommand followed by the native operation. Results land in context.Status, and a finally
 * block removes the password callback and frees the native object.
 */
using System;
using System.Collections.Generic;
using Capability.Contracts.Exchange;
using Capability.Contracts.Common;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using DpExcEngine;
using msclr.interop;
using System.Text;

namespace DpExcEngine
{
    public unsafe partial class CapabilityManagerExc : ICapabilityManagerExc, IDisposable
    {
        // size in bytes of a native TdpExcApi instance
        private const ulong TdpExcApiSize = 116800;

        private marshal_context m_context;
        private void* m_argsNative; // the command line {argv) a char** array
        private int m_argsNativeCount; // number of items in argsNative
        private bool m_cancel; // passed to native API for cancellation
        private TdpExcApi* m_apiCancel; // passed to native API for cancellation

        /// <summary>
        /// Holds the managed password callback. UninstallPwdManagedCallback frees it only while
        /// m_managedPwdCallbackInstalled is true, because freeing a GCHandle that is not allocated
        /// throws InvalidOperationException.
        /// </summary>
        private GCHandle m_gchPwdManaged;
        /// <summary>
        /// UninstallPwdManagedCallback resets this to false right after freeing the handle, so
        /// later uninstall calls skip the Free.
        /// </summary>
        private bool m_managedPwdCallbackInstalled;

        // callback tracing
        public Action <object> m_MmcTrace;

        /// <summary>
        /// Records which native object a cancel request applies to and clears m_cancel, so each
        /// enabled period begins with no cancel pending.
        /// </summary>
        private void EnableCancel (TdpExcApi* api)
        {
            m_apiCancel = api;
            m_cancel = false;
        }
        /// <summary>
        /// Clears the target and the flag together. m_apiCancel is a raw pointer, so it should be
        /// cleared before the object it points to is destructed and freed.
        /// </summary>
        private void DisableCancel()
        {
            m_apiCancel = null;
            m_cancel = false;
        }

        /// <summary>
        /// Builds the display copy of an argument list. Every operation method here stores the
        /// result in context.Command and passes the unquoted list to the native call. An argument
        /// that is already wrapped in quotes after trimming is kept in trimmed form. One containing
        /// a space is wrapped in quotes, with its inner quotes backslash-escaped. Anything else
        /// passes through. Examples: 'a b' becomes '"a b"', '  "x y"  ' becomes '"x y"', and
        /// 'plain' stays 'plain'. Only the space character triggers quoting, so a value with tabs
        /// but no spaces stays bare. A null entry throws at Trim.
        /// </summary>
        private List<string> AddQuote(List<string> args)
        {
            List<string> newargs = new List<string>();
            foreach(var arg in args)
            {
                // Tests the trimmed form at both ends, so whitespace outside the quotes is dropped
                // and the quoted text is left untouched, including any spaces or quotes inside it.
                // A lone quote character passes both tests and is kept as is.
                if (arg.Trim().StartsWith("\"") && arg.Trim().EndsWith("\""))
                {
                    newargs.Add(arg.Trim());
                    continue;
                }
                // Tests the untrimmed argument, so a leading or trailing space alone forces
                // quoting, and the space is kept inside the quotes: ' abc' becomes '" abc"'.
                if (arg.Contains(" "))
                {
                    var quote = "\"";
                    // Escapes embedded quotes before wrapping, so 'say "hi" now' becomes '"say
                    // \"hi\" now"' and the wrapping quotes are the only unescaped ones.
                    newargs.Add(quote + arg.Replace(quote , @"\" + quote) + quote);
                }
                else
                {
                    newargs.Add(arg);
                }
            }
            return newargs;
        }

        /// <summary>
        /// Sets the same starting state as the parameterless constructor: no native argv, no trace
        /// sink and no pending cancel.
        /// </summary>
        public CapabilityManagerExc(String[] args)
        {
            m_context = new marshal_context();
            m_argsNative = (void *) 0;
            m_argsNativeCount = 0;
            // With no sink, every TraceMmc call does nothing until a caller assigns TraceMMC.
            TraceMMC = null; 
            m_cancel = false;
        }

        public CapabilityManagerExc()
        {
            m_context = new marshal_context();
            m_argsNative = (void *) 0;
            m_argsNativeCount = 0;
            TraceMMC = null; 
            m_cancel = false;
        }

        /// <summary>
        /// Only removes the managed password callback, because native TdpExcApi objects are already
        /// freed at the end of each operation. A second call does nothing, since the first one
        /// clears the installed flag.
        /// </summary>
        public void EngineCleanup()
        {
            UninstallPwdManagedCallback();
        }

        /// <summary>
        /// Produces the shared switches in a fixed order: config file, log file, log prune, node
        /// name, option file, password, trace file, trace flags. Each switch appears only when its
        /// value is non-empty. A null context yields an empty list, so callers can append the
        /// result without checking. Values are not quoted here; AddQuote later wraps the whole
        /// switch, so a LogFile of 'C:\my logs\a.log' becomes '"/LOGfile=C:\my logs\a.log"' in
        /// context.Command.
        /// </summary>
        public List<string> CommonGetParameters(IExcContext context)
        {
            List<string> list = new List<string>();
            if (null != context)
            {
                if (!string.IsNullOrEmpty(context.ConfigFile))
                {
                    list.Add(string.Format("/CONFIGfile={0}", context.ConfigFile));
                }
                
                if (!string.IsNullOrEmpty(context.LogFile))
                {
                    list.Add(string.Format("/LOGfile={0}", context.LogFile));
                }
                
                if (!string.IsNullOrEmpty(context.LogPrune))
                {
                    list.Add(string.Format("/LOGPrune={0}", context.LogPrune));
                }

                if (!string.IsNullOrEmpty(context.TsmNodename))
                {
                    list.Add(string.Format("/TSMNODe={0}", context.TsmNodename));
                }
                
                if (!string.IsNullOrEmpty(context.TsmOptFile))
                {
                    list.Add(string.Format("/TSMOPTFile={0}", context.TsmOptFile));
                }
                
                if (!string.IsNullOrEmpty(context.TsmPassword))
                {
                    list.Add(string.Format("/TSMPassword={0}", context.TsmPassword));
                }
                
                if (!string.IsNullOrEmpty(context.TraceFile))
                {
                    list.Add(string.Format("/Tracefile={0}", context.TraceFile));
                }

                if (!string.IsNullOrEmpty(context.TraceFlags))
                {
                    list.Add(string.Format("/Traceflags={0}", context.TraceFlags));
                }
            }
            return list;
        }
        /// <summary>
        /// Tears the managed password callback down in three steps: free the GCHandle, clear the
        /// installed flag, then zero the address the native side reads. Each operation method calls
        /// this from its finally block, so whatever callback is installed when an operation ends is
        /// removed, whether the operation succeeded or threw.
        /// </summary>
        public void UninstallPwdManagedCallback()
        {
            if (true == m_managedPwdCallbackInstalled)
            {
                m_gchPwdManaged.Free();
                m_managedPwdCallbackInstalled = false;
                // m_TsmPwdCallbackAddress is a static member of TdpExcApi, so this reset applies
                // to every TdpExcApi instance, not only the one used by the current call.
                TdpExcApi.m_TsmPwdCallbackAddress = 0;
            }
        }

        /// <summary>
        /// Virtual so that a derived manager can supply its own sink. The getter and setter read
        /// and write the public field m_MmcTrace, so assigning either one has the same effect.
        /// </summary>
        public virtual Action <object> TraceMMC 
        { 
            get 
            { 
                return m_MmcTrace; 
            }
            set 
            { 
                m_MmcTrace = value; 
            }
        }

        /// <summary>
        /// Overload for native callers. new string(sbyte*) reads up to the first zero byte and
        /// decodes the bytes with the platform default encoding, then the text goes through the
        /// managed overload.
        /// </summary>
        public void TraceMmc (sbyte* msg)
        {
            String msgmanaged = new string (msg);
            TraceMmc (msgmanaged);
        }

        /// <summary>
        /// Forwards to the sink only when one is set, so tracing costs only the null check when no
        /// sink is assigned.
        /// </summary>
        public void TraceMmc (String message)
        {
            if (null != TraceMMC)
                TraceMMC(message);
        }

        /// <summary>
        /// Returns a new list holding only the shared switches, so a context with no fields set
        /// gives an empty argument list.
        /// </summary>
        public List<string> GetFcmTsmConnectionInformationGetParameters(IExcContext context)
        {
            List<string> list = new List<string>();
            list.AddRange(CommonGetParameters(context));
            return list;
        }

        /// <summary>
        /// Emits the same switches, in the same order, as CommonGetParameters, except that
        /// /TSMPassword is never added, even when context.TsmPassword is set. Virtual, so a derived
        /// manager can change the set.
        /// </summary>
        public virtual List<string> SetTsmPswdGetParameters(IExcContext context) 
        {
            List<string> list = new List<string>();
            if (null != context)
            {
                String arg;

                if (!String.IsNullOrEmpty (context.ConfigFile))
                {
                    arg = String.Format ("/CONFIGfile={0}", context.ConfigFile);
                    list.Add(arg);
                }

                if (!String.IsNullOrEmpty (context.LogFile))
                {
                    arg = String.Format ("/LOGfile={0}", context.LogFile);
                    list.Add(arg);
                }

                if (!String.IsNullOrEmpty (context.LogPrune))
                {
                    arg = String.Format ("/LOGPrune={0}", context.LogPrune);
                    list.Add(arg);
                }

                if (!String.IsNullOrEmpty (context.TsmNodename))
                {
                    arg = String.Format ("/TSMNODe={0}", context.TsmNodename);
                    list.Add(arg);
                }

                if (!String.IsNullOrEmpty (context.TsmOptFile))
                {
                    arg = String.Format ("/TSMOPTFile={0}", context.TsmOptFile);
                    list.Add(arg);
                }

                if (!String.IsNullOrEmpty (context.TraceFile))
                {
                    arg = String.Format ("/Tracefile={0}", context.TraceFile);
                    list.Add(arg);
                }

                if (!String.IsNullOrEmpty (context.TraceFlags))
                {
                    arg = String.Format ("/Traceflags={0}", context.TraceFlags);
                    list.Add(arg);
                }
            }
            return list;
        }

        /// <summary>
        /// Puts the shared switches first, then /VERSretain and /DAYSretain from context.Policy
        /// when each is non-empty. For example, PolicyVersions '3' with an empty PolicyDays appends
        /// only '/VERSretain=3'. Unlike CommonGetParameters, this reads context.Policy directly, so
        /// both context and context.Policy must be non-null.
        /// </summary>
        public List<string> AddFcmPolicyInfoGetParameters(IExcContext context)
        {
            List<string> list = CommonGetParameters(context);
            if (!string.IsNullOrEmpty(context.Policy.PolicyVersions))
            {
                list.Add ("/VERSretain=" + context.Policy.PolicyVersions);
            }
            if (!String.IsNullOrEmpty(context.Policy.PolicyDays))
            {
                list.Add ("/DAYSretain=" + context.Policy.PolicyDays);
            }
            return list;
        }

        /// <summary>
        /// Returns the shared switches unchanged. The get and remove policy builders below do the
        /// same.
        /// </summary>
        public List<string> CopyFcmPolicyInfoGetParameters(IExcContext context)
        {
            List<string> list = CommonGetParameters(context);
            return list;
        }

        public List<string> GetFcmTsmPolicyInfoGetParameters(IExcContext context)
        {
            List<string> list = CommonGetParameters(context);
            return list;
        }

        public List<string> RemoveFcmPolicyInfoGetParameters(IExcContext context)
        {
            List<string> list = CommonGetParameters(context);
            return list;
        }

        /// <summary>
        /// Reads context.newPolicy, not context.Policy, and adds /NEWname ahead of the retention
        /// switches, so context and newPolicy must be non-null. For example, name 'P2', empty
        /// versions and days '30' append '/NEWname=P2' and '/DAYSretain=30'.
        /// </summary>
        public List<string> UpdateFcmPolicyInfoGetParameters(IExcContext context)
        {
            List<string> list = CommonGetParameters(context);
            if (!string.IsNullOrEmpty(context.newPolicy.PolicyName))
            {
                list.Add ("/NEWname=" + context.newPolicy.PolicyName);
            }
            if (!String.IsNullOrEmpty(context.newPolicy.PolicyVersions))
            {
                list.Add ("/VERSretain=" + context.newPolicy.PolicyVersions);
            }
            if (!String.IsNullOrEmpty(context.newPolicy.PolicyDays))
            {
                list.Add ("/DAYSretain=" + context.newPolicy.PolicyDays);
            }
            return list;
        }

        /// <summary>
        /// Shared switches only.
        /// </summary>
        public List<string> GetAllExcDbInfoGetParameters(IExcContext context)
        {
            List<string> list = CommonGetParameters(context);
            return list;
        }

        /// <summary>
        /// Positional arguments come first: the filter name, or '*' when it is empty so a first
        /// positional is always present, then the backup type when set. /SHOWMCInfo is added
        /// unconditionally, even for a null context, and the shared switches follow. A null context
        /// therefore yields just ['/SHOWMCInfo']. For example, an empty filter, type 'FULL' and All
        /// true give ['*', 'FULL', '/All', '/SHOWMCInfo', then the shared switches].
        /// </summary>
        public virtual List<string> GetAllExcBackUpsGetParameters(IExcContext context)
        {
            List<string> list = new List<string>();

            if (null != context)
            {
                if (String.IsNullOrEmpty(context.RefreshFilterName))
                {
                    list.Add ("*");
                }
                else
                {
                    list.Add (context.RefreshFilterName);
                }
                if (!String.IsNullOrEmpty(context.BackupType))
                {
                    list.Add (context.BackupType);
                }
                if (context.All)
                {
                    list.Add(String.Format ("/All"));
                }
                if (!String.IsNullOrEmpty(context.ExcServer))
                {
                    list.Add(String.Format ("/FROMEXCSERVER={0}", context.ExcServer));
                }
                if (!String.IsNullOrEmpty(context.DAGNode))
                {
                    list.Add(String.Format ("/DAGNODe={0}", context.DAGNode));
                }
            }

            list.Add(String.Format ("/SHOWMCInfo"));
            list.AddRange(CommonGetParameters(context));
            return list;
        }

        /// <summary>
        /// The backup type is the only positional argument and leads the list. Switches follow in a
        /// fixed order. /MOUNTWait is always present as Yes or No, while the other flags appear
        /// only when they are true or non-empty. A null context yields an empty list, because the
        /// shared switches are also empty for null.
        /// </summary>
        public List<string> BackupExcComponentGetParameters(IExcContext context)
        {
            List<string> list = new List<string>();

            if (null != context)
            {
                // Tested for null only, not for empty, so an empty BackupType is still added as an
                // empty first argument.
                if (context.BackupType != null)
                    list.Add(context.BackupType);

                if (!String.IsNullOrEmpty(context.BackupDestination))
                {
                    list.Add(String.Format("/BACKUPDESTINATION={0}", context.BackupDestination));
                }

                if (context.Offload)
                {
                    list.Add(String.Format ("/OFFLOAD"));
                }

                if (!string.IsNullOrEmpty(context.SkipIntegrityCheck))
                {
                    list.Add(string.Format("/SKIPINTEGRITYCHECK={0}", context.SkipIntegrityCheck));
                }

                if (!String.IsNullOrEmpty(context.DAGNode))
                {
                    list.Add(String.Format("/DAGNODe={0}", context.DAGNode));
                }

                if (!String.IsNullOrEmpty(context.ExcludeDB))
                {
                    list.Add(String.Format("/EXCLUDEDB={0}", context.ExcludeDB));
                }

                if (context.ExcludeDAGActive)
                {
                    list.Add("/EXCLUDEDAGACTive");
                }

                if (context.ExcludeDAGPassive)
                {
                    list.Add ("/EXCLUDEDAGPASsive");
                }

                if (context.ExcludeNonDAGDbs)
                {
                    list.Add ("/EXCLUDENONDAGDbs");
                }

                if (context.MountWait)
                {
                    list.Add("/MOUNTWait=Yes"); 
                }
                else
                {
                    list.Add("/MOUNTWait=No");
                }

                // Only positive intervals are passed: 15 gives '/MINimumbackupinterval=15', while
                // 0 or a negative value leaves the switch out.
                if (context.MinimunBackupInterval > 0)
                {
                    list.Add(String.Format ("/MINimumbackupinterval={0}", context.MinimunBackupInterval));
                }

                if (context.PreferDAGPassive)
                {
                    list.Add(String.Format ("/PREFERDAGPASSIVE"));
                }

                if (context.UpdateMailboxInfoOnly)
                {
                    list.Add(String.Format ("/UPDATEMAILBOXINFOONLY"));
                }
            }
            list.AddRange(CommonGetParameters(context));
            return list;
        }

        /// <summary>
        /// Builds the restore arguments from the component first and the context second. The
        /// component name and backup type become positionals, then come the component switches,
        /// then /MOUNTWait, the temp log path and the DAG node from the context. If either argument
        /// is null, only the shared switches are returned.
        /// </summary>
        public List<string> RestoreExcBackupGetParameters(IExcContext context, IExcRestoreComponent comp)
        {
            List<string> list = new List<string>();

            if (null != context && null != comp)
            {
                if (!string.IsNullOrEmpty(comp.Component))
                {
                    list.Add(comp.Component);
                }
                if (!string.IsNullOrEmpty(comp.BackupType))
                {
                    list.Add(comp.BackupType);
                }

                if (!string.IsNullOrEmpty(comp.BackupDestination))
                {
                    list.Add(string.Format("/BACKUPDESTINATION={0}", comp.BackupDestination));
                }

                if (!string.IsNullOrEmpty(comp.BackupMethod))
                {
                    list.Add(string.Format("/BACKUPMETHOD={0}", comp.BackupMethod));
                }

                if (!string.IsNullOrEmpty(comp.FromExcServer))
                {
                    list.Add(string.Format("/FROMEXCSERVer={0}", comp.FromExcServer));
                }

                if (!string.IsNullOrEmpty(comp.Object))
                {
                    list.Add(string.Format("/OBJect={0}", comp.Object));
                }

                // /ERASEexistinglogs is emitted only for FULL or COPY backups, compared
                // case-insensitively. So 'copy' with EraseExistingLogs false adds
                // '/ERASEexistinglogs=NO', while any other type adds nothing. comp.BackupType must
                // be non-null here, because Equals is called on it.
                if (comp.BackupType.Equals("FULL", StringComparison.OrdinalIgnoreCase) 
                    || comp.BackupType.Equals("COPY", StringComparison.OrdinalIgnoreCase))
                {
                    if (comp.EraseExistingLogs)
                    {
                        list.Add("/ERASEexistinglogs=Yes");
                    }
                    else
                    {
                        list.Add("/ERASEexistinglogs=NO");
                    }
                }
                // The flag is negative: InstantRestore_NO true produces '/INSTANTRestore=NO' and
                // false produces '=Yes', so the switch is always present.
                if (comp.InstantRestore_NO)
                {
                    list.Add("/INSTANTRestore=NO");
                }
                else
                {
                    list.Add("/INSTANTRestore=Yes");
                }

                if (!string.IsNullOrEmpty(comp.IntoDB))
                {
                    list.Add(string.Format("/INTODB={0}", comp.IntoDB));
                }
                // Always emitted from the component, as Yes or NO.
                if (comp.MountDatabases)
                {
                    list.Add("/MOUNTDAtabases=Yes");
                }
                else
                {
                    list.Add("/MOUNTDAtabases=NO");
                }
                // Mount wait comes from the context rather than the component, so every component
                // restored with the same context gets the same value.
                if (context.MountWait)
                {
                    list.Add("/MOUNTWait=Yes");
                }
                else
                {
                    list.Add("/MOUNTWait=No");
                }

                if (!string.IsNullOrEmpty(comp.Recover))
                {
                    list.Add(string.Format("/RECOVer={0}", comp.Recover));
                }

                if (!string.IsNullOrEmpty(comp.StopServicesOnIr))
                {
                    list.Add(string.Format("/STOPservicesonir={0}", comp.StopServicesOnIr));
                }
                if (!string.IsNullOrEmpty(context.TempLogRestorePath))
                {
                    list.Add(string.Format("/TEMPLOGRESTorepath={0}", context.TempLogRestorePath));
                }

                if (!String.IsNullOrEmpty(context.DAGNode))
                {
                    list.Add(string.Format("/DAGNODe={0}", context.DAGNode));
                }
            }
            list.AddRange(CommonGetParameters(context));
            return list;
        }

        /// <summary>
        /// Uses the same component positionals and location switches as restore, without the
        /// restore-only options, and adds an age filter from the context.
        /// </summary>
        public List<string> DeleteExcBackupGetParameters(IExcContext context, IExcRestoreComponent comp)
        {
            List<string> list = new List<string>();
            if (null != context && null != comp)
            {
                if (!string.IsNullOrEmpty(comp.Component))
                {
                    list.Add(comp.Component);
                }
                if (!string.IsNullOrEmpty(comp.BackupType))
                {
                    list.Add(comp.BackupType);
                }

                if (!string.IsNullOrEmpty(comp.BackupDestination))
                {
                    list.Add(string.Format("/BACKUPDESTINATION={0}", comp.BackupDestination));
                }

                if (!string.IsNullOrEmpty(comp.FromExcServer))
                {
                    list.Add(string.Format("/FROMEXCSERVer={0}", comp.FromExcServer));
                }

                if (!string.IsNullOrEmpty(comp.Object))
                {
                    list.Add(string.Format("/OBJect={0}", comp.Object));
                }

                if (!string.IsNullOrEmpty(context.DAGNode))
                {
                    list.Add(string.Format("/DAGNode={0}", context.DAGNode));
                }

                // Zero counts as a value: OlderThan 0 adds '/OLDerthan=0', while any negative
                // number leaves the switch out.
                if (context.OlderThan >= 0)
                {
                    list.Add (string.Format("/OLDerthan={0}", context.OlderThan));
                }
            }
            list.AddRange(CommonGetParameters(context));
            return list;

        }

        /// <summary>
        /// Shared switches only, copied into a new list.
        /// </summary>
        public List<string> queryMailboxHistoryGetParameters(IExcContext context)
        {
            List<string> list = new List<string>();
            list.AddRange(CommonGetParameters(context));
            return list;
        }

        /// <summary>
        /// Here the shared switches come first, followed by the mailbox options. Context must be
        /// non-null, because its fields are read without a check. /MAILBOXRestoreunread,
        /// /USEEXISTINGRDB, /KEEPRDB, /MOUNTWait and /EXCLUDEDUMPSTER are always emitted with an
        /// explicit yes or no value. The other switches appear only when their fields are
        /// non-empty.
        /// </summary>
        public List<string> BatchMailboxRestoreGetParameters(IExcContext context)
        {
            List<string> list = CommonGetParameters(context);
            if (!string.IsNullOrEmpty(context.mailboxDestination))
            {
                list.Add(string.Format("/MAILBOXRESTOREDESTination={0}", context.mailboxDestination));
            }
            if (!string.IsNullOrEmpty(context.backupDate))
            {
                list.Add(string.Format("/MAILBOXRESTOREDAte={0}", context.backupDate));
            }
            if (!string.IsNullOrEmpty(context.backupTime))
            {
                list.Add(string.Format("/MAILBOXRESTORETIme={0}", context.backupTime));
            }
            // Filter entries are inserted verbatim after the date and time switches and before
            // /MAILBOXOriglocation. An empty list adds nothing and a null one is skipped.
            if (null != context.mailboxFilter )
            {
                list.AddRange (context.mailboxFilter);
            }
            if (!string.IsNullOrEmpty(context.mailboxOrigLocation))
            {
                list.Add(string.Format("/MAILBOXOriglocation={0}", context.mailboxOrigLocation));
            }

            if (context.MailboxRestoreUnread)
            {
                list.Add(string.Format("/MAILBOXRestoreunread=YES", context.MailboxRestoreUnread));
            }
            else
            {
                list.Add(string.Format("/MAILBOXRestoreunread=NO", context.MailboxRestoreUnread));
            }

            if (context.UseExistingRDB)
            {
                list.Add(string.Format("/USEEXISTINGRDB=YES", context.UseExistingRDB));
            }
            else
            {
                list.Add(string.Format("/USEEXISTINGRDB=NO", context.UseExistingRDB));
            }

            if (context.KeepRDB)
            {
                list.Add(string.Format("/KEEPRDB=YES", context.KeepRDB));
            }
            else
            {
                list.Add(string.Format("/KEEPRDB=NO", context.KeepRDB));
            }
            if (!string.IsNullOrEmpty(context.ClientAccessServer))
            {
                list.Add(string.Format("/CLIENTACcessserver={0}", context.ClientAccessServer));
            }
            if (!string.IsNullOrEmpty(context.TempDbRestorePath))
            {
                list.Add(string.Format("/TEMPDBRESTorepath={0}", context.TempDbRestorePath));
            }
            if (!string.IsNullOrEmpty(context.TempLogRestorePath))
            {
                list.Add(string.Format("/TEMPLOGRESTorepath={0}", context.TempLogRestorePath));
            }
            if (!string.IsNullOrEmpty(context.TempMailboxAlias))
            {
                list.Add(string.Format("/TEMPMAILBOXAlias={0}", context.TempMailboxAlias));
            }
            if (!String.IsNullOrEmpty(context.DAGNode))
            {
                list.Add(string.Format("/DAGNode={0}", context.DAGNode));
            }
            if (context.MountWait)
            {
                list.Add("/MOUNTWait=Yes");
            }
            else
            {
                list.Add("/MOUNTWait=No");
            }
            if (context.ExcludeDumpster)
            {
                list.Add(string.Format("/EXCLUDEDUMPSTER=YES", context.ExcludeDumpster));
            }
            else
            {
                list.Add(string.Format("/EXCLUDEDUMPSTER=NO", context.ExcludeDumpster));
            }
 
            return list;
        }

        /// <summary>
        /// Adds lower-case /detailed and /raw when those flags are set, then the shared switches. A
        /// null context gives an empty list.
        /// </summary>
        public virtual List<string> GetExcManagedCapacityGetParameters(IExcContext context)
        {
            List<string> list = new List<string>();
            if (null != context)
            {
                if (context.Detailed)
                {
                    list.Add("/detailed");
                }
                if (context.Raw)
                {
                    list.Add("/raw");
                }
            }
            list.AddRange(CommonGetParameters(context));
            return list;
        }

        /// <summary>
        /// Returns null without touching context.Status when context is null. Otherwise any
        /// exception inside the main try block becomes a status with RC -1 and the exception
        /// message. Exceptions from constructing the native object are not caught: they propagate
        /// after the raw memory is freed.
        /// </summary>
        public virtual unsafe IExcStatus MountExcBackup(IExcContext context)
        {
            TraceMmc (string.Format ("Enter={0}", "MountExcBackup"));

            if (null == context)
            {
                TraceMmc (string.Format ("Exit={0} context is null", "MountExcBackup"));
                return null;
            }
            
            // Return value
            IExcStatus RC = new Capability.Implementations.Exchange.ExcStatus();

            // call native, convert output to expected type
            int rc = 0;

            // Allocates raw storage of TdpExcApiSize bytes, and Construct then builds the native
            // object in that storage, so the constant must be at least the size of the native
            // type. A null allocation leaves apiptr null.
            byte * api = (byte *) NativeHeap.New(TdpExcApiSize);
            TdpExcApi * apiptr;
            // If Construct throws, the raw bytes are freed and the exception is rethrown. Nothing
            // else has been created at that point, so nothing more needs undoing.
            try
            {
                apiptr = (api != null) ? TdpExcApi.Construct((TdpExcApi *) api) : null;
            }
            catch
            {
                NativeHeap.Delete(api);
                throw;
            }
            // Created before the try block so the finally block can dispose it. It receives the
            // context's status delegate, the password callback, TraceMmc as its trace handler and
            // the native object.
            Callback callback = new Callback(context.commonStatusDelegate, context.TsmPwdCallbackFunc, new TraceHandler(TraceMmc), apiptr);

            try
            {
                // bring the container up
                rc = 0;
                var args = new List<string>();
                var item = new StringBuilder();
                // Joins the mount items into a single argument. Each item becomes
                // 'Name(ObjectId)=Value' when an object id is present, otherwise 'Name=Value',
                // followed by a comma. For example, items (db1, '', x) and (db2, '7', y) give
                // 'db1=x,db2(7)=y' once the last comma is removed. MountItemList must be non-null.
                foreach (var mi in context.MountItemList)
                {
                    if (!string.IsNullOrWhiteSpace(mi.ObjectId))
                    {
                        item.Append (string.Format("{0}({1})={2},", mi.Name , mi.ObjectId , mi.Value));
                    }
                    else
                    {
                        item.Append(string.Format("{0}={1},", mi.Name, mi.Value));
                    }
                }

                // An empty item list leaves the builder empty, and the empty string is still added
                // as the third argument.
                if (item.Length > 0)
                {
                    var i = item.Length - 1;
                    item.Remove(i, 1); // remove the last comma
                }
                // The argument order is fixed: verb 'mount', object 'backup', the joined items,
                // then the mount switches.
                args.Add("mount");
                args.Add("backup");
                args.Add(item.ToString());
                args.AddRange(MountExcBackupGetParameters(context));
                // context.Command receives the quoted copy for display, while Initialize below
                // receives the unquoted args.
                var all = AddQuote(args);
                context.Command = all.ToArray();
                // With GetCommandOnly set, no native call is made. rc stays 0, and the caller gets
                // the built command with a success status.
                if (context.GetCommandOnly == false)
                {
                    rc = Initialize(args.ToArray(), context.TsmPwdCallbackFunc, apiptr);
                    TraceMmc (string.Format("{0} Initialize() returned rc = {1}", "MountExcBackup", rc));
                    if (0 == rc)
                    {
                        // The remote variant runs only when computer, user and password are all
                        // non-empty. If any one is missing, the local MountBackup runs, although
                        // the remote switches that were set are still in the argument list.
                        if (!String.IsNullOrEmpty(context.RemoteComputer) && 
                            !String.IsNullOrEmpty(context.RemoteComputerUser) &&
                            !String.IsNullOrEmpty(context.RemoteComputerPwd))
                        {
                            TraceMmc(string.Format("{0} Calling TdpExcApi::MountBackup_Remote()", "MountExcBackup"));
                            rc = apiptr->MountBackup_Remote();
                            TraceMmc(string.Format("{0} TdpExcApi::MountBackup_Remote() returned rc = {1}", "MountExcBackup", rc));
                        }
                        else
                        {
                            TraceMmc(string.Format("{0} Calling TdpExcApi::MountBackup()", "MountExcBackup"));
                            rc = apiptr->MountBackup();
                            TraceMmc(string.Format("{0} TdpExcApi::MountBackup() returned rc = {1}", "MountExcBackup", rc));
                        }
                    }
                }

                // Appends the native messages to the existing list, whereas the other operation
                // methods replace their status's Messages.
                RC.Messages.AddRange(apiptr->GetMessages());
                RC.RC = rc;
            }
            catch (Exception ex)
            {
                // Any exception after construction, including one from Initialize or the native
                // call, becomes RC -1 with its message appended, so the caller gets a status
                // instead of an exception.
                TraceMmc(string.Format("{0} threw exception {1}", "CapabilityManagerExc::MountExcBackup", ex.Message));
                if (null != RC)
                {
                    RC.RC = -1;
                    RC.Messages.Add(ex.Message);
                }
            }
            finally
            {
                // First removes the password callback. Then it disposes the Callback, which was
                // given apiptr, while that object still exists. It runs the native destructor
                // before returning the memory, because freeing first would leave Destruct running
                // on released storage.
                UninstallPwdManagedCallback();
                if (null != callback) ((IDisposable) callback).Dispose();
                if (apiptr != null)
                {
                    apiptr->Destruct();
                    NativeHeap.Delete(apiptr);
                }
            }

            // The status is stored on the context even after a failure, so callers can read it
            // from either the return value or context.Status.
            context.Status = RC;
            int returncode = (null != RC) ? RC.RC : -1;

            TraceMmc (string.Format ("Exit={0} with rc = {1}", "MountExcBackup", returncode));
            return (RC);
        }

        /// <summary>
        /// Shared switches come first, then the source server, the point-in-time date and time, and
        /// the three remote-computer switches, each only when non-empty.
        /// </summary>
        public virtual List<string> MountExcBackupGetParameters(IExcContext context)
        {
            List<string> list = CommonGetParameters(context);
            if (null != context)
            {
                if (!String.IsNullOrEmpty(context.ExcServer))
                {
                    list.Add(String.Format("/FROMEXCSERVER={0}", context.ExcServer));
                }
                if (!String.IsNullOrEmpty(context.PITDate))
                {
                    list.Add(String.Format("/PITDate={0}", context.PITDate));
                }
                if (!String.IsNullOrEmpty(context.PITTime))
                {
                    list.Add(String.Format("/PITTime={0}", context.PITTime));
                }

                if (!String.IsNullOrEmpty(context.RemoteComputer))
                {
                    list.Add(String.Format("/REMOTEComputer={0}", context.RemoteComputer));
                }

                if (!String.IsNullOrEmpty(context.RemoteComputerUser))
                {
                    list.Add(String.Format("/REMOTECOMPUTERUser={0}", context.RemoteComputerUser));
                }

                if (!String.IsNullOrEmpty(context.RemoteComputerPwd))
                {
                    list.Add(String.Format("/REMOTECOMPUTERPassword={0}", context.RemoteComputerPwd));
                }
            }
            return list;
        }

        /// <summary>
        /// Has the same structure as MountExcBackup, but the item argument lists names only, and
        /// the native call is UnmountBackup or UnmountBackup_Remote.
        /// </summary>
        public virtual unsafe IExcStatus UnmountExcBackup(IExcContext context)
        {
            TraceMmc(string.Format("Enter={0}", "UnmountExcBackup"));
            if (null == context)
            {
                TraceMmc(string.Format("Exit={0} context is null", "MountExcBackup"));
                return null;
            }

            IExcStatus status = new Capability.Implementations.Exchange.ExcStatus();

            // call native, convert output to expected type
            int rc = 0;

            List<string> list = new List<string>();
            byte* api = (byte*)NativeHeap.New(TdpExcApiSize);
            TdpExcApi* ptr;
            try
            {
                ptr = (api != null) ? TdpExcApi.Construct((TdpExcApi*)api) : null;
            }
            catch
            {
                NativeHeap.Delete(api);
                throw;
            }
            Callback callback = new Callback(context.commonStatusDelegate, context.TsmPwdCallbackFunc, new TraceHandler(TraceMmc), ptr);

            try
            {
                // bring the container up
                rc = 0;
                var item = new StringBuilder();
                // Names only, comma-separated: items db1 and db2 give 'db1,db2'. Values and object
                // ids are not used for unmount.
                foreach (var mi in context.MountItemList)
                {
                    item.Append(string.Format("{0},", mi.Name));
                }
                if (item.Length > 0)
                {
                    var i = item.Length - 1;
                    item.Remove(i, 1);
                }
                list.Clear();
                list.Add("unmount");
                list.Add("backup");
                list.Add(item.ToString());
                // The full order is 'unmount', 'backup', the names, then the shared and
                // remote-computer switches.
                list.AddRange(UnmountExcBackupGetParameters(context));
                var all = AddQuote(list);
                context.Command = all.ToArray();
                if (context.GetCommandOnly == false)
                {
                    rc = Initialize(list.ToArray(), context.TsmPwdCallbackFunc, ptr);
                    TraceMmc(string.Format("{0} Initialize() returned rc = {1}", "UnmountExcBackup", rc));
                    if (0 == rc)
                    {
                        // Same rule as mount: all three remote fields must be non-empty for the
                        // remote call.
                        if (!String.IsNullOrEmpty(context.RemoteComputer) &&
                            !String.IsNullOrEmpty(context.RemoteComputerUser) &&
                            !String.IsNullOrEmpty(context.RemoteComputerPwd))
                        {
                            TraceMmc(string.Format("{0} Calling TdpExcApi::UnmountBackup_Remote()", "UnmountExcBackup"));
                            rc = ptr->UnmountBackup_Remote();
                            TraceMmc(string.Format("{0} TdpExcApi::UnmountBackup_Remote() returned rc = {1}", "UnmountExcBackup", rc));
                        }
                        else
                        {
                            TraceMmc(string.Format("{0} Calling TdpExcApi::UnmountBacku()", "UnmountExcBackup"));
                            rc = ptr->UnmountBackup();
                            TraceMmc(string.Format("{0} TdpExcApi::UnmountBackup() returned rc = {1}", "UnmountExcBackup", rc));
                        }
                    }
                }
                // Replaces the status's message list with the native one. If something throws, the
                // catch block adds to whichever list is current at that moment.
                status.Messages = ptr->GetMessages();
                status.RC = rc;
            }
            catch (Exception ex)
            {
                TraceMmc(string.Format("{0} threw exception {1}", "CapabilityManagerExc::UnmountExcBackup", ex.Message));
                if (null != status)
                {
                    status.RC = -1;
                    status.Messages.Add(ex.Message);
                }

            }
            finally
            {
                UninstallPwdManagedCallback();
                if (null != callback) ((IDisposable)callback).Dispose();
                if (ptr != null)
                {
                    ptr->Destruct();
                    NativeHeap.Delete(ptr);
                }
            }

            if (null != context)
            {
                context.Status = status;
            }

            int returncode = (null != status) ? status.RC : -1;
            TraceMmc(string.Format("Exit={0} with rc = {1}", "UnmountExcBackup", returncode));
            return status;
        }

        public virtual List<string> UnmountExcBackupGetParameters(IExcContext context)
        {
            List<string> list = CommonGetParameters(context);
            if (null != context)
            {
                if (!String.IsNullOrEmpty(context.RemoteComputer))
                {
                    list.Add(String.Format("/REMOTEComputer={0}", context.RemoteComputer));
                }

                if (!String.IsNullOrEmpty(context.RemoteComputerUser))
                {
                    list.Add(String.Format("/REMOTECOMPUTERUser={0}", context.RemoteComputerUser));
                }

                if (!String.IsNullOrEmpty(context.RemoteComputerPwd))
                {
                    list.Add(String.Format("/REMOTECOMPUTERPassword={0}", context.RemoteComputerPwd));
                }
            }

            return list;
        }

        /// <summary>
        /// Runs 'query tdp' with the shared switches through ProcessCommand and, when that returns
        /// 0, lets the native side fill a new ExcConfigFile. It returns null when GetCommandOnly is
        /// set, when ProcessCommand fails, or when an exception is caught before cfg is assigned.
        /// Context must be non-null, because it is read when the Callback is built.
        /// </summary>
        public virtual IExcConfigFile GetTdpConfig(IExcContext context)
        {
            IExcStatus status = new Capability.Implementations.Exchange.ExcStatus();

            // call native, convert output to expected type
            int rc = 0;

            byte * api = (byte *) NativeHeap.New(TdpExcApiSize);
            TdpExcApi * ptr;
            try
            {
                ptr = (api != null) ? TdpExcApi.Construct((TdpExcApi *) api) : null;
            }
            catch
            {
                NativeHeap.Delete(api);
                throw;
            }
            Callback callback = new Callback(context.commonStatusDelegate, context.TsmPwdCallbackFunc, new TraceHandler(TraceMmc), ptr);
            IExcConfigFile cfg;
            cfg = null;

            try
            {
                if (null != context)
                {
                    List<string> list = new List<string>();
                    list.Add("query");
                    list.Add("tdp");
                    list.AddRange(CommonGetParameters(context));
                    var all = AddQuote(list);
                    context.Command = all.ToArray();
                    if (context.GetCommandOnly == false)
                    {
                        // Uses ProcessCommand rather than Initialize, passing the unquoted list.
                        rc = ProcessCommand(list.ToArray(), ptr);
                        TraceMmc(string.Format("{0} ProcessCommand() returned rc = {1}", "GetTdpConfig", rc));
                        if (0 == rc)
                        {
                            // cfg is assigned before the native fill, so a failing
                            // HandleQueryTdpResult still returns a non-null object. Callers should
                            // check context.Status.RC, not just test for null.
                            cfg = new Capability.Implementations.Exchange.ExcConfigFile();
                            rc = ptr->HandleQueryTdpResult(cfg);
                            TraceMmc(string.Format("{0} TdpExcApi::HandleQueryTdpResult() returned rc = {1}", "GetTdpConfig", rc));
                        }
                    }

                    status.Messages = ptr->GetMessages();
                    status.RC = rc;
                }
            }
            catch (Exception ex)
            {
                TraceMmc(string.Format("{0} threw exception {1}", "CapabilityManagerExc::GetTdpConfig", ex.Message));
                if (null != status)
                {
                    status.RC = -1;
                    status.Messages.Add(ex.Message);
                }
            }
            finally
            {
                UninstallPwdManagedCallback();
                if (null != callback) ((IDisposable)callback).Dispose();
                if (ptr != null)
                {
                    ptr->Destruct();
                    NativeHeap.Delete(ptr);
                }
            }

            if (null != context)
            {
                context.Status = status;
            }

            int returncode = (null != status) ? status.RC : -1;
            TraceMmc(string.Format("Exit={0} with rc = {1}", "GetTdpConfig", returncode));

            return (cfg);
        }

        /// <summary>
        /// Unlike the other operations, this builds no argument list and leaves context.Command
        /// untouched. It calls Initialize with an empty argv and then passes configFile to the
        /// native SetTdpConfig. With GetCommandOnly set, nothing native runs and the status reports
        /// rc 0.
        /// </summary>
        public virtual unsafe void SetTdpConfig(IExcContext context, IExcConfigFile configFile)
        {
            IExcStatus status = new Capability.Implementations.Exchange.ExcStatus();

            // call native, convert output to expected type
            int rc = 0;

            byte * api = (byte *) NativeHeap.New(TdpExcApiSize);
            TdpExcApi * ptr;
            try
            {
                ptr = (api != null) ? TdpExcApi.Construct((TdpExcApi *) api) : null;
            }
            catch
            {
                NativeHeap.Delete(api);
                throw;
            }
            Callback callback = new Callback(context.commonStatusDelegate, context.TsmPwdCallbackFunc, new TraceHandler(TraceMmc), ptr);

            try
            {
                if (null != context)
                {
                    rc = 0;
                    if (!(context.GetCommandOnly == true))
                    {
                        // Passes an empty array rather than null, so Initialize gets a zero-length
                        // argv.
                        rc = Initialize(new string[0], context.TsmPwdCallbackFunc, ptr);
                        TraceMmc(string.Format("{0} Initialize() returned rc = {1}", "GetTdpConfig", rc));
                        if (0 == rc)
                        {
                            rc = ptr->SetTdpConfig(configFile);
                            TraceMmc(string.Format("{0} TdpExcApi::SetTdpConfig() returned rc = {1}", "SetTdpConfig", rc));
                        }
                    }

                    // Messages are read from the native object even when no native call ran.
                    status.Messages = ptr->GetMessages();
                    status.RC = rc;

                }
            }
            catch (Exception ex)
            {
                TraceMmc(string.Format("{0} threw exception {1}", "CapabilityManagerExc::SetTdpConfig", ex.Message));
                if (null != status)
                {
                    status.RC = -1;
                    status.Messages.Add(ex.Message);
                }
            }
            finally
            {
                UninstallPwdManagedCallback();
                if (null != callback) ((IDisposable)callback).Dispose();
                if (ptr != null)
                {
                    ptr->Destruct();
                    NativeHeap.Delete(ptr);
                }
            }

            if (null != context)
            {
                context.Status = status;
            }
            int returncode = (null != status) ? status.RC : -1;

            TraceMmc(string.Format("Exit={0} with rc = {1}", "SetTdpConfig", returncode));
        }
        /// <summary>
        /// Writes one setting by running 'set name=value' through ProcessCommand, followed by the
        /// switches from UnmountExcBackupGetParameters, that is, the shared switches plus any
        /// remote-computer ones. For example, name 'x' and value 'a b' give the native list ['set',
        /// 'x=a b', ...] and the context.Command entry '"x=a b"'.
        /// </summary>
        public virtual unsafe void SetExcCfgItemToCfgFile(IExcContext context, string name, string value)
        {
            IExcStatus status = new Capability.Implementations.Exchange.ExcStatus();

            int rc = 0;

            byte * api = (byte *) NativeHeap.New(TdpExcApiSize);
            TdpExcApi * ptr;
            try
            {
                ptr = (api != null) ? TdpExcApi.Construct((TdpExcApi *) api) : null;
            }
            catch
            {
                NativeHeap.Delete(api);
                throw;
            }
            Callback callback = new Callback(context.commonStatusDelegate, context.TsmPwdCallbackFunc, new TraceHandler(TraceMmc), ptr);

            try
            {
                if (null != context)
                {
                    List<string> list = new List<string>();
                    list.Add("set");
                    // name and value are joined as they are, so an '=' or a space inside either is
                    // passed through unchanged.
                    list.Add(name + "=" + value);
                    list.AddRange(UnmountExcBackupGetParameters(context));
                    var all = AddQuote(list);
                    context.Command = all.ToArray();
                    rc = 0;

                    // call native, convert output to expected type
                    if (context.GetCommandOnly == false)
                    {
                        // Runs only when GetCommandOnly is false and, unlike SetTdpConfig, goes
                        // through ProcessCommand with the unquoted list.
                        rc = ProcessCommand (list.ToArray(), ptr);
                        TraceMmc(string.Format("{0} Initialize() returned rc = {1}", "GetTdpConfig", rc)); 
                    }

                    status.Messages = ptr->GetMessages();
                    status.RC = rc;
                }
            }
            catch (Exception ex)
            {
                TraceMmc(string.Format("{0} threw exception {1}", "CapabilityManagerExc::SetExcCfgItemToCfgFile", ex.Message));
                if (null != status)
                {
                    status.RC = -1;
                    status.Messages.Add(ex.Message);
                }
            }
            finally
            {
                UninstallPwdManagedCallback();
                if (null != callback) ((IDisposable)callback).Dispose();
                if (ptr != null)
                {
                    ptr->Destruct();
                    NativeHeap.Delete(ptr);
                }
            }

            if (null != context)
            {
                context.Status = status;
            }
            int returncode = (null != status) ? status.RC : -1;

            TraceMmc(string.Format("Exit={0} with rc = {1}", "SetExcCfgItemToCfgFile", returncode));
        }

        /// <summary>
        /// Does nothing: native objects are released inside each operation, and the password
        /// callback is released by UninstallPwdManagedCallback or EngineCleanup.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        /// <summary>
        /// Standard dispose pattern: runs the disposing path, then tells the garbage collector that
        /// no finalizer needs to run for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
