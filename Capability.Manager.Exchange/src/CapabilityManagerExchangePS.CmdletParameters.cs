/*
 * Builds command lines for the Exchange data-protection PowerShell cmdlets from an IExcContext and
 * runs them through InvokePowerShell. Each command is a list of strings: a cmdlet name, an
 * optional positional argument, then switches from a GetCmdletParameters_* helper. Every helper
 * except GetCmdletParameters_Common appends the shared options that GetCmdletParameters_Common
 * builds (config, log, TSM node and password, trace). Mount and unmount also quote the pieces,
 * keep a password-masked copy in context.Command for display, and record the outcome in
 * context.Status. When GetCommandOnly is set they only build the command and do not run it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Capability.Contracts.Exchange;
using Capability.Contracts.Common;
using Capability.Implementations.Exchange;
namespace Capability.Manager.Exchange
{
    public partial class CapabilityManagerExchangePS : ICapabilityManagerExc
    {
        /// <summary>
        /// Runs Get-DpExcPrivateInfo with only the common options and copies the string form of the
        /// first result object into recoveryTargetName. If the call returns null or no objects, the
        /// ref argument keeps the value the caller passed in. The status object is local and is
        /// never returned, and exceptions are only traced, so a caller cannot tell a failure from
        /// an empty answer.
        /// </summary>
        public void getRecoveryTargetName(ref string recoveryTargetName, IExcContext context)
        {
            TraceMMC(String.Format("Enter={0}", "getRecoveryTargetName"));
            try
            {
                ExcStatus status = new ExcStatus
                {
                    RC = 0,
                    Messages = new List<string>()
                };
                List<string> cmdlets = new List<string>();
                cmdlets.Add("Get-DpExcPrivateInfo -name getRecoveryTargetName");
                cmdlets.AddRange(GetCmdletParameters_Common(context));
                // The masked copy is used only for this trace line; the unmasked list is the one
                // passed to InvokePowerShell.
                TraceMMC(String.Format("Constructed cmdlet: {0}", String.Join(" ", StringUtils.MaskPasswordInCmdletForDisplay(cmdlets).ToArray())));
                List<PSObject> results = InvokePowerShell(context, ref status, cmdlets);
                if (results != null)
                {
                    // Only the first returned object is used; the break stops the loop before any
                    // later objects could overwrite the value.
                    foreach (dynamic line in results)
                    {
                        recoveryTargetName = line.ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMMC(String.Format("{0} Exception caught: {1}", "getRecoveryTargetName", ex.ToString()));
            }
            TraceMMC(String.Format("{0} Exit. recoveryTargetName:{1}", "getRecoveryTargetName", recoveryTargetName));
        }
        /// <summary>
        /// Forwards the cancel request to _decorated_UseEngineInstead and returns its result
        /// unchanged.
        /// </summary>
        public int Cancel()
        {
            return _decorated_UseEngineInstead.Cancel();
        }
        /// <summary>
        /// Builds a single Mount-DpExcBackup command from the context's mount items and runs it,
        /// unless GetCommandOnly is set. Exceptions are traced, not rethrown, and the returned
        /// status RC is set to a non-zero value when one occurs.
        /// </summary>
        public IExcStatus MountExcBackup(IExcContext context)
        {
            TraceMMC(String.Format("Enter={0}", "MountExcBackup"));
            ExcStatus status = new ExcStatus
            {
                RC = 0,
                Messages = new List<string>()
            };
            try
            {
                // With a null context, no command is built and RC stays 0.
                if (context != null)
                {
                    List<string> cmdlets = new List<string>();
                    StringBuilder sbStr = new StringBuilder();

                    // This runs before any parameter helper reads the context, so whatever it
                    // changes on the context is seen when the TSM options are built below.
                    SetTsmPassword(ref context);
                    // Each mount item becomes "Name(ObjectId)=Value," or, without an ObjectId,
                    // "Name=Value,". For example, items DB1 with id 7 and value X, and DB2 with no
                    // id and value Y, give "DB1(7)=X,DB2=Y,", and the trailing comma is cut below.
                    foreach (IMountItem item in ((IContext)context).MountItemList)
                    {
                        if (!String.IsNullOrWhiteSpace(item.ObjectId))
                        {
                            sbStr.Append(String.Format("{0}({1})={2},", item.Name, item.ObjectId, item.Value));
                        }
                        else
                        {
                            sbStr.Append(String.Format("{0}={1},", item.Name, item.Value));
                        }
                    }
                    // Strips the single trailing comma. With no mount items the builder stays
                    // empty and an empty positional argument is still added to the command.
                    if (sbStr.Length > 0)
                    {
                        int pos = sbStr.Length - 1;
                        sbStr.Remove(pos, 1);
                    }
                    // The cmdlet name comes first and the item list second, so the item list is
                    // the cmdlet's positional argument. The mount-specific and common switches
                    // follow it.
                    cmdlets.Add("Mount-DpExcBackup -Private");
                    cmdlets.Add(sbStr.ToString());
                    cmdlets.AddRange(GetCmdletParameters_mountdpexcbackup(context));
                    // AddPsQuote returns a new list that replaces the old one, so quoting applies
                    // to both the displayed command and the executed command.
                    cmdlets = new StringUtils().AddPsQuote(cmdlets);
                    // Callers see only the masked form in context.Command. This is also the only
                    // output when GetCommandOnly is set.
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay(cmdlets).ToArray();
                    TraceMMC(String.Format("Constructed cmdlet: {0}", String.Join(" ", context.Command.ToArray())));
                    if (!context.GetCommandOnly)
                    {
                        // The returned objects are discarded; results and errors reach the caller
                        // only through the status that InvokePowerShell fills by ref.
                        InvokePowerShell(context, ref status, cmdlets);
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMMC(String.Format("{0} Exception caught: {1}", "MountExcBackup", ex.ToString()));
                AddExceptionToStatus(status, ex);
            }
            // Assigned on both the success and exception paths, so context.Status always matches
            // the returned object.
            context.Status = status;
            TraceMMC(String.Format("Exit={0} with rc = {1}", "MountExcBackup", status.RC));
            return status;
        }
        /// <summary>
        /// Follows the same steps as MountExcBackup, but each mount item adds only its name to the
        /// positional argument. Values and object ids are not used, and the dismount helper adds
        /// remote-computer options only.
        /// </summary>
        public IExcStatus UnmountExcBackup(IExcContext context)
        {
            TraceMMC(String.Format("Enter={0}", "UnmountExcBackup"));
            ExcStatus status = new ExcStatus
            {
                RC = 0,
                Messages = new List<string>()
            };
            try
            {
                if (context != null)
                {
                    List<string> cmdlets = new List<string>();
                    StringBuilder sbStr = new StringBuilder();

                    SetTsmPassword(ref context);
                    foreach (IMountItem item in ((IContext)context).MountItemList)
                    {
                        // For example, items DB1 and DB2 give "DB1,DB2," and the trailing comma is
                        // removed just below.
                        sbStr.Append(String.Format("{0},", item.Name));
                    }
                    if (sbStr.Length > 0)
                    {
                        int pos = sbStr.Length - 1;
                        sbStr.Remove(pos, 1);
                    }
                    cmdlets.Add("Dismount-DpExcBackup -Private");
                    cmdlets.Add(sbStr.ToString());
                    cmdlets.AddRange(GetCmdletParameters_dismountexcbackup(context));
                    cmdlets = new StringUtils().AddPsQuote(cmdlets);
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay(cmdlets).ToArray();
                    TraceMMC(String.Format("Constructed cmdlet: {0}", String.Join(" ", context.Command.ToArray())));
                    if (!context.GetCommandOnly)
                    {
                        InvokePowerShell(context, ref status, cmdlets);
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMMC(String.Format("{0} Exception caught: {1}", "UnmountExcBackup", ex.ToString()));
                AddExceptionToStatus(status, ex);
            }
            context.Status = status;
            TraceMMC(String.Format("Exit={0} with rc = {1}", "UnmountExcBackup", status.RC));
            return status;
        }
        /// <summary>
        /// Starts from the common options and appends the mount-specific ones, so here the common
        /// switches come before the others. In the restore, backup and query helpers they come
        /// last. Each option is added only when its context value is non-empty, and values are
        /// inserted unquoted; quoting is left to AddPsQuote in the caller.
        /// </summary>
        List<string> GetCmdletParameters_mountdpexcbackup(IExcContext context)
        {
            TraceMMC(String.Format("Enter={0}", "GetCmdletParameters_mountdpexcbackup"));
            List<string> exc_common_params = GetCmdletParameters_Common(context);
            if (context != null)
            {
                if (!String.IsNullOrEmpty(context.ExcServer)) exc_common_params.Add(String.Format("-FROMEXCSERVER {0}", context.ExcServer));
                if (!String.IsNullOrEmpty(((IContext)context).PITDate)) exc_common_params.Add(String.Format("-PITDate {0}", ((IContext)context).PITDate));
                if (!String.IsNullOrEmpty(((IContext)context).PITTime)) exc_common_params.Add(String.Format("-PITTime {0}", ((IContext)context).PITTime));
                if (!String.IsNullOrEmpty(((IContext)context).RemoteComputer)) exc_common_params.Add(String.Format("-REMOTEComputer {0}", ((IContext)context).RemoteComputer));
                if (!String.IsNullOrEmpty(((IContext)context).RemoteComputerUser)) exc_common_params.Add(String.Format("-REMOTECOMPUTERUser {0}", ((IContext)context).RemoteComputerUser));
                if (!String.IsNullOrEmpty(((IContext)context).RemoteComputerPwd)) exc_common_params.Add(String.Format("-REMOTECOMPUTERPassword {0}", ((IContext)context).RemoteComputerPwd));
            }
            else
            {
                TraceMMC("Context is NULL. Do nothing");
            }
            return exc_common_params;
        }
        /// <summary>
        /// Returns the common options plus only the remote computer, user and password. The source
        /// server and point-in-time values are not sent on dismount.
        /// </summary>
        List<string> GetCmdletParameters_dismountexcbackup(IExcContext context)
        {
            TraceMMC(String.Format("Enter={0}", "GetCmdletParameters_mountdpexcbackup"));
            List<string> exc_common_params = GetCmdletParameters_Common(context);
            if (context != null)
            {
                if (!String.IsNullOrEmpty(((IContext)context).RemoteComputer)) exc_common_params.Add(String.Format("-REMOTEComputer {0}", ((IContext)context).RemoteComputer));
                if (!String.IsNullOrEmpty(((IContext)context).RemoteComputerUser)) exc_common_params.Add(String.Format("-REMOTECOMPUTERUser {0}", ((IContext)context).RemoteComputerUser));
                if (!String.IsNullOrEmpty(((IContext)context).RemoteComputerPwd)) exc_common_params.Add(String.Format("-REMOTECOMPUTERPassword {0}", ((IContext)context).RemoteComputerPwd));
            }
            else
            {
                TraceMMC("Context is NULL. Do nothing");
            }
            return exc_common_params;
        }
        /// <summary>
        /// Builds the mailbox-restore switches. Unlike most option switches, the destination,
        /// date-time, filters and original location are wrapped in double quotes here. Five yes/no
        /// options are always emitted with an explicit value, so the cmdlet never falls back to its
        /// own default for them. The common options come last.
        /// </summary>
        List<string> GetCmdletParameters_BatchMailboxRestore(IExcContext context)
        {
            TraceMMC(String.Format("Enter={0}", "GetCmdletParameters_BatchMailboxRestore"));
            List<string> exc_common_params = new List<string>();
            if (context != null)
            {
                if (!String.IsNullOrEmpty(context.mailboxDestination)) exc_common_params.Add(String.Format("-MailboxRestoreDestination \"{0}\"", context.mailboxDestination));
                // A date-time switch is sent if either part is given. A missing date defaults to
                // today, and a missing time defaults to 23:59:59, the end of that day.
                if (!String.IsNullOrEmpty(context.backupDate) || !String.IsNullOrEmpty(context.backupTime))
                {
                    DateTime dtbackupdate = DateTime.MaxValue;
                    DateTime dtbackuptime = DateTime.MaxValue;
                    DateTime dtbackup = DateTime.MaxValue;
                    if (!String.IsNullOrEmpty(context.backupDate)) {
                        // DateTime.Parse uses the current culture and throws FormatException on
                        // text it cannot read. There is no catch in this method, so that exception
                        // reaches the caller.
                        dtbackupdate = DateTime.Parse(context.backupDate);
                    }
                    else {
                        dtbackupdate = DateTime.Today;
                    }
                    if (!String.IsNullOrEmpty(context.backupTime)) {
                        dtbackuptime = DateTime.Parse(context.backupTime);
                    }
                    else {
                        dtbackuptime = DateTime.Parse("23:59:59");
                    }
                    // Only the TimeOfDay of the parsed time is added, because parsing a time-only
                    // string also attaches today's date. For example, backupTime "10:30" with no
                    // date gives today at 10:30:00.
                    dtbackup = dtbackupdate.Add(dtbackuptime.TimeOfDay);
                    // The value is formatted with the current culture's default DateTime format.
                    exc_common_params.Add(String.Format("-MailboxRestoreDateTime \"{0}\"", dtbackup.ToString()));
                }
                // Each filter has every occurrence of "/MAILBOXFILTER=" removed and is wrapped in
                // double quotes, and the results are joined with commas. For example,
                // ["/MAILBOXFILTER=a", "b"] gives -MailboxFilter "a","b".
                if (context.mailboxFilter != null && context.mailboxFilter.Count > 0)
                {
                    List<string> filters = new List<string>();
                    foreach (string filter in context.mailboxFilter)
                    {
                        string str = filter.Replace("/MAILBOXFILTER=", "");
                        filters.Add(String.Format("{0}{1}{2}", "\"", str, "\""));
                    }
                    exc_common_params.Add(String.Format("-MailboxFilter {0}", String.Join(",", filters.ToArray())));
                }
                if (!String.IsNullOrEmpty(context.mailboxOrigLocation)) exc_common_params.Add(String.Format("-MailboxOriglocation {0}", String.Format("{0}{1}{2}", "\"", context.mailboxOrigLocation, "\"")));
                // These flags always produce a switch, with YES or NO spelled out, whatever the
                // context holds.
                if (context.MailboxRestoreUnread)
                    exc_common_params.Add("-MailboxRestoreUnread YES");
                else
                    exc_common_params.Add("-MailboxRestoreUnread NO");
                if (context.UseExistingRDB)
                    exc_common_params.Add("-UseExistingRDB YES");
                else
                    exc_common_params.Add("-UseExistingRDB NO");
                if (context.KeepRDB)
                    exc_common_params.Add("-KeepRDB YES");
                else
                    exc_common_params.Add("-KeepRDB NO");
                if (context.ExcludeDumpster)
                    exc_common_params.Add("-ExcludeDumpster YES");
                else
                    exc_common_params.Add("-ExcludeDumpster NO");
                if (!String.IsNullOrEmpty(context.ClientAccessServer)) exc_common_params.Add(String.Format("-ClientAccessServer {0}", context.ClientAccessServer));
                if (!String.IsNullOrEmpty(context.TempDbRestorePath)) exc_common_params.Add(String.Format("-TempDbRestorePath {0}", context.TempDbRestorePath));
                if (!String.IsNullOrEmpty(context.TempLogRestorePath)) exc_common_params.Add(String.Format("-TempLogRestorePath {0}", context.TempLogRestorePath));
                if (!String.IsNullOrEmpty(context.TempMailboxAlias)) exc_common_params.Add(String.Format("-TempMailboxAlias {0}", context.TempMailboxAlias));
                if (!String.IsNullOrEmpty(context.DAGNode)) exc_common_params.Add(String.Format("-DAGNode {0}", context.DAGNode));
                // Unlike the flags above, MountWait is written as Yes/No in mixed case.
                if (context.MountWait)
                    exc_common_params.Add("-MountWait Yes");
                else
                    exc_common_params.Add("-MountWait No");
                // Common options go last, after all mailbox-specific switches.
                exc_common_params.AddRange(GetCmdletParameters_Common(context));
            }
            else
            {
                TraceMMC("Context is NULL. Do nothing");
            }
            TraceMMC(String.Format("Exit={0}", "GetCmdletParameters_BatchMailboxRestore"));
            return exc_common_params;
        }
        /// <summary>
        /// Builds the restore switches for one component. Nothing is added unless both the context
        /// and the component are non-null. Options come from the component, except MountWait,
        /// TempLogRestorePath and DAGNode, which come from the context. The common options follow.
        /// </summary>
        List<string> GetCmdletParameters_restoreexcbackup(IExcContext context, IExcRestoreComponent comp)
        {
            TraceMMC(String.Format("Enter={0}", "GetCmdletParameters_restoreexcbackup"));
            List<string> exc_restore_params = new List<string>();
            if (context != null && comp != null)
            {
                // The component name is passed through the -Name switch here, whereas the remove
                // helper passes it as a bare positional value.
                if (!String.IsNullOrEmpty(comp.Component)) exc_restore_params.Add(String.Format("-Name {0}", comp.Component));
                // The backup type is emitted as a switch of its own name; for example, "FULL"
                // becomes "-FULL".
                if (!String.IsNullOrEmpty(comp.BackupType)) exc_restore_params.Add(String.Format("-{0}", comp.BackupType));
                if (!String.IsNullOrEmpty(comp.BackupDestination)) exc_restore_params.Add(String.Format("-BACKUPDESTINATION {0}", comp.BackupDestination));
                if (!String.IsNullOrEmpty(comp.BackupMethod)) exc_restore_params.Add(String.Format("-BACKUPMethod {0}", comp.BackupMethod));
                if (!String.IsNullOrEmpty(comp.FromExcServer)) exc_restore_params.Add(String.Format("-FROMEXCSERVer {0}", comp.FromExcServer));
                if (!String.IsNullOrEmpty(comp.Object)) exc_restore_params.Add(String.Format("-OBJect {0}", comp.Object));
                // EraseExistingLogs is honoured only for FULL or COPY backups, compared
                // case-insensitively. For any other type the flag is dropped without notice.
                if (comp.BackupType.Equals("FULL", StringComparison.OrdinalIgnoreCase) || comp.BackupType.Equals("COPY", StringComparison.OrdinalIgnoreCase))
                {
                    if (comp.EraseExistingLogs) exc_restore_params.Add("-ERASEexistinglogs");
                }
                if (comp.InstantRestore_NO) exc_restore_params.Add("-NoInstantRestore");
                if (!String.IsNullOrEmpty(comp.IntoDB)) exc_restore_params.Add(String.Format("-INTODB {0}", comp.IntoDB));
                if (comp.MountDatabases) exc_restore_params.Add("-MountDatabases");
                // MountWait is always emitted, with an explicit Yes or No.
                if (context.MountWait)
                    exc_restore_params.Add("-MOUNTWait Yes");
                else
                    exc_restore_params.Add("-MOUNTWait No");
                if (!String.IsNullOrEmpty(comp.Recover)) exc_restore_params.Add(String.Format("-RECOVer {0}", comp.Recover));
                if (!String.IsNullOrEmpty(comp.StopServicesOnIr)) exc_restore_params.Add(String.Format("-StopServicesOnIr {0}", comp.StopServicesOnIr));
                if (!String.IsNullOrEmpty(context.TempLogRestorePath)) exc_restore_params.Add(String.Format("-TEMPLOGRESTorepath {0}", context.TempLogRestorePath));
                if (!String.IsNullOrEmpty(context.DAGNode)) exc_restore_params.Add(String.Format("-DAGNODe {0}", context.DAGNode));
                exc_restore_params.AddRange(GetCmdletParameters_Common(context));
            }
            else
            {
                TraceMMC("Context or Comp is NULL. Do nothing");
            }
            TraceMMC(String.Format("Exit={0}", "GetCmdletParameters_restoreexcbackup"));
            return exc_restore_params;
        }
        /// <summary>
        /// Builds the backup switches. The comma-joined component list is the first, positional,
        /// value; for example, ["DB1","DB2"] gives "DB1,DB2". The backup type becomes a switch of
        /// its own name, most flags are added only when true, and the common options come last.
        /// </summary>
        List<string> GetCmdletParameters_backupdpexccomponent(IExcContext context)
        {
            TraceMMC(String.Format("Enter={0}", "GetCmdletParameters_backupdpexccomponent"));
            List<string> exc_bkup_params = new List<string>();
            if (context != null)
            {
                if (context.Components.Count() > 0) exc_bkup_params.Add(String.Join(",", context.Components));
                if (!String.IsNullOrEmpty(context.BackupType)) exc_bkup_params.Add(String.Format("-{0}", context.BackupType));
                if (!String.IsNullOrEmpty(context.BackupDestination)) exc_bkup_params.Add(String.Format("-BACKUPDESTINATION {0}", context.BackupDestination));
                if (context.Offload) exc_bkup_params.Add("-OFFLOAD");
                if (!String.IsNullOrEmpty(context.SkipIntegrityCheck)) exc_bkup_params.Add(String.Format("-SKIPINTEGRITYCHECK {0}", context.SkipIntegrityCheck));
                if (!String.IsNullOrEmpty(context.DAGNode)) exc_bkup_params.Add(String.Format("-DAGNODe {0}", context.DAGNode));
                if (!String.IsNullOrEmpty(context.ExcludeDB)) exc_bkup_params.Add(String.Format("-EXCLUDEDB {0}", context.ExcludeDB));
                if (context.ExcludeDAGActive) exc_bkup_params.Add("-EXCLUDEDAGACTive");
                if (context.ExcludeDAGPassive) exc_bkup_params.Add("-EXCLUDEDAGPASsive");
                if (context.ExcludeNonDAGDbs) exc_bkup_params.Add("-EXCLUDENONDAGDbs");
                // Always emitted, with Yes or No, like the other helpers that send MountWait.
                if (context.MountWait)
                    exc_bkup_params.Add("-MOUNTWait Yes");
                else
                    exc_bkup_params.Add("-MOUNTWait No");
                // The interval is sent only when it is positive, so 0 or a negative value leaves
                // the switch out.
                if (context.MinimunBackupInterval > 0) exc_bkup_params.Add(String.Format("-MINimumbackupinterval {0}", context.MinimunBackupInterval));
                if (context.PreferDAGPassive) exc_bkup_params.Add("-PREFERDAGPASSIVE");
                if (context.UpdateMailboxInfoOnly) exc_bkup_params.Add("-UPDATEMAILBOXINFOONLY");
                exc_bkup_params.AddRange(GetCmdletParameters_Common(context));
            }
            else
            {
                TraceMMC("Context is NULL. Do nothing");
            }
            TraceMMC(String.Format("Exit={0}", "GetCmdletParameters_getdpexcbackup"));
            return exc_bkup_params;
        }
        /// <summary>
        /// Builds the delete switches. The component name is the bare positional value, followed by
        /// type, destination, DAG node, source server, age and object. Only the context is checked
        /// for null before the component's properties are read.
        /// </summary>
        List<string> GetCmdletParameters_removedpexcbackup(IExcContext context, IExcRestoreComponent comp)
        {
            TraceMMC(String.Format("Enter={0}", "GetCmdletParameters_removedpexcbackup"));
            List<string> exc_remove_params = new List<string>();
            if (context != null)
            {
                if (!String.IsNullOrEmpty(comp.Component)) exc_remove_params.Add(comp.Component);
                if (!String.IsNullOrEmpty(comp.BackupType)) exc_remove_params.Add(String.Format("-{0}", comp.BackupType));
                if (!String.IsNullOrEmpty(comp.BackupDestination)) exc_remove_params.Add(String.Format("-BACKUPDESTINATION {0}", comp.BackupDestination));
                if (!String.IsNullOrEmpty(context.DAGNode)) exc_remove_params.Add(String.Format("-DAGNODe {0}", context.DAGNode));
                if (!String.IsNullOrEmpty(comp.ExcServer)) exc_remove_params.Add(String.Format("-FromExcServer {0}", comp.ExcServer));
                // The guard is greater than -1, so an age of 0 is still sent and -1 or less leaves
                // the switch out.
                if (context.OlderThan > -1) exc_remove_params.Add(String.Format("-OlderThan {0}", context.OlderThan));
                if (!String.IsNullOrEmpty(comp.Object)) exc_remove_params.Add(String.Format("-OBJect {0}", comp.Object));
                exc_remove_params.AddRange(GetCmdletParameters_Common(context));
            }
            else
            {
                TraceMMC("Context is NULL. Do nothing");
            }
            TraceMMC(String.Format("Exit={0}", "GetCmdletParameters_removedpexcbackup"));
            return exc_remove_params;
        }
        /// <summary>
        /// Builds the query switches for listing backups. The first value is either the default
        /// "-Name *" or the raw RefreshFilterName, inserted exactly as given.
        /// </summary>
        List<string> GetCmdletParameters_getdpexcbackup(IExcContext context)
        {
            TraceMMC(String.Format("Enter={0}", "GetCmdletParameters_getdpexcbackup"));
            List<string> exc_get_params = new List<string>();
            if (context != null)
            {
                if (String.IsNullOrEmpty(context.RefreshFilterName))
                {
                    // With no filter, "-Name *" asks for every component.
                    exc_get_params.Add("-Name *"); //Optional parameter. NT00416305
                }
                else
                {
                    exc_get_params.Add(context.RefreshFilterName);
                }
                if (context.All) exc_get_params.Add("-All");
                if (!String.IsNullOrEmpty(context.ExcServer)) exc_get_params.Add(String.Format("-FromExcServer {0}", context.ExcServer));
                // This helper joins the DAG node to its switch with "=" instead of a space.
                if (!String.IsNullOrEmpty(context.DAGNode)) exc_get_params.Add(String.Format("-DAGNODe={0}", context.DAGNode));
                if (context.bIMRQuery) exc_get_params.Add("-IMR");
                exc_get_params.AddRange(GetCmdletParameters_Common(context));
            }
            else
            {
                TraceMMC("Context is NULL. Do nothing");
            }
            TraceMMC(String.Format("Exit={0}", "GetCmdletParameters_getdpexcbackup"));
            return exc_get_params;
        }
        /// <summary>
        /// Sends only the common options; a null context gives an empty list.
        /// </summary>
        List<string> GetCmdletParameters_getdpexcmailbox(IExcContext context)
        {
            TraceMMC(String.Format("Enter={0}", "GetCmdletParameters_getdpexcmailbox"));
            List<string> exc_get_params = new List<string>();
            if (context != null)
            {
                exc_get_params.AddRange(GetCmdletParameters_Common(context));
            }
            else
            {
                TraceMMC("Context is NULL. Do nothing");
            }
            TraceMMC(String.Format("Exit={0}", "GetCmdletParameters_getdpexcmailbox"));
            return exc_get_params;
        }
        /// <summary>
        /// Same as the mailbox query helper: only the common options, or an empty list when the
        /// context is null.
        /// </summary>
        List<string> GetCmdletParameters_getdpexccomponent(IExcContext context)
        {
            TraceMMC(String.Format("Enter={0}", "GetCmdletParameters_getdpexccomponent"));
            List<string> exc_get_params = new List<string>();
            if (context != null)
            {
                exc_get_params.AddRange(GetCmdletParameters_Common(context));
            }
            else
            {
                TraceMMC("Context is NULL. Do nothing");
            }
            TraceMMC(String.Format("Exit={0}", "GetCmdletParameters_getdpexccomponent"));
            return exc_get_params;
        }
        /// <summary>
        /// Builds the options shared by every command. With a null context it returns an empty
        /// list, so callers that append it add nothing. The capacity options are skipped when blank
        /// or whitespace, while the other options are skipped only when null or empty.
        /// </summary>
        List<string> GetCmdletParameters_Common(IExcContext context)
        {
            TraceMMC(String.Format("Enter={0}", "GetCmdletParameters_Common"));
            List<string> exc_ret_params = new List<string>();
            if (context != null)
            {
                if (!String.IsNullOrWhiteSpace(((IContext)context).CapacityInfoInterval)) exc_ret_params.Add(String.Format("-CAPACITYINFOINTerval {0}", ((IContext)context).CapacityInfoInterval));
                if (!String.IsNullOrWhiteSpace(((IContext)context).CapacityInfoLocation)) exc_ret_params.Add(String.Format("-CAPACITYINFOLOCation {0}", ((IContext)context).CapacityInfoLocation));
                if (!String.IsNullOrEmpty(((IContext)context).ConfigFile)) exc_ret_params.Add(String.Format("-ConfigFile {0}", ((IContext)context).ConfigFile));
                if (!String.IsNullOrEmpty(((IContext)context).LogFile)) exc_ret_params.Add(String.Format("-LogFile {0}", ((IContext)context).LogFile));
                if (!String.IsNullOrEmpty(((IContext)context).LogPrune)) exc_ret_params.Add(String.Format("-LogPrune {0}", ((IContext)context).LogPrune));
                if (!String.IsNullOrEmpty(((IContext)context).TsmNodename)) exc_ret_params.Add(String.Format("-TsmNode {0}", ((IContext)context).TsmNodename));
                if (!String.IsNullOrEmpty(((IContext)context).TsmOptFile)) exc_ret_params.Add(String.Format("-TsmOptFile {0}", ((IContext)context).TsmOptFile));
                // This password goes into the returned list in plain form. Only the trace below
                // and the displayed commands use the masked copy.
                if (!String.IsNullOrEmpty(((IContext)context).TsmPassword)) exc_ret_params.Add(String.Format("-TsmPassword {0}", ((IContext)context).TsmPassword));
                // A trace file turns on -TraceCmdlet as well. TraceFlags is sent only together
                // with a trace file and is ignored without one.
                if (!String.IsNullOrEmpty(((IContext)context).TraceFile))
                {
                    exc_ret_params.Add(String.Format("-TraceFile {0}", ((IContext)context).TraceFile));
                    exc_ret_params.Add("-TraceCmdlet");
                    if (!String.IsNullOrEmpty(((IContext)context).TraceFlags)) exc_ret_params.Add(String.Format("-TraceFlags {0}", ((IContext)context).TraceFlags));
                }
            }
            else
            {
                TraceMMC("Context is NULL. Do nothing");
            }
            // The trace shows the masked copy joined with commas; the returned list itself is not
            // changed.
            TraceMMC(String.Format("Constructed paranmeters: {0}", String.Join(",", StringUtils.MaskPasswordInCmdletForDisplay(exc_ret_params).ToArray())));
            TraceMMC(String.Format("Exit={0}", "GetCmdletParameters_Common"));
            return exc_ret_params;
        }

        /// <summary>
        /// Puts the common options first and then adds -DETAILED when requested. A null context
        /// gives an empty list, because the common helper returns nothing and the Detailed check is
        /// skipped.
        /// </summary>
        List<string> GetCmdletParameters_ManagedCapacity(IExcContext context)
        {
            List<string> exc_mc_params = new List<string>();
            exc_mc_params.AddRange(GetCmdletParameters_Common(context));
            if (context != null)
            {
                if (((IContext)context).Detailed)
                    exc_mc_params.Add("-DETAILED");
            }
            return exc_mc_params;
        }
    }
}
