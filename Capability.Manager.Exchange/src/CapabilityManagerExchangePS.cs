/*
 * Builds PowerShell command lines for Exchange data-protection tasks (reading and writing
 * configuration, backing up components, listing components and backups, restoring and deleting
 * backups) and runs them through the shared _ps helper unless context.GetCommandOnly is set. Each
 * command-building method joins a cmdlet name, parameters from a GetCmdletParameters_* helper and
 * "-Private", quotes the tokens, and stores a password-masked copy in context.Command for display.
 * InvokePowerShell runs the unmasked tokens and sends any progress objects found in the output to
 * context.commonStatusDelegate. On error it appends masked messages to an ExcStatus, sets RC to -1
 * and points context.Status at that status. A few members only forward to
 * _decorated_UseEngineInstead.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Management.Automation;

using Valmebex.Diagnostics.Tracing;
using Valmebex.Mapi;
using Valmebex.Common;
using fm.PowerShellSupport;

using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Capability.Implementations.Common;
using Capability.Contracts.Common;

namespace Capability.Manager.Exchange
{
    public partial class CapabilityManagerExchangePS : ICapabilityManagerExc
    {
        /// <summary>
        /// Returns the raw output objects even when error records were produced, so each caller
        /// decides whether to use them. status is passed by ref so that a fresh object created for
        /// a null argument reaches the caller. On success neither status nor context.Status is
        /// touched here.
        /// </summary>
        private List<PSObject> InvokePowerShell(IExcContext context, ref ExcStatus status, List<string> parameters)
        {
            // if passed in status is null assume something has gone wrong.
            if (status == null)
            {
                // Creating a status here keeps the error branch below from dereferencing null.
                status = new ExcStatus { RC = 0, Messages = new List<string>() };
            }

            // Just join cmds togerther into string format
            string psCmd = string.Join(" ", parameters.ToArray());

            // setup computerList.  This is a list of remotes servers to execute cmdlets on.
            List<string> computerList = new List<string>();
            // Only a non-blank name is added, so at most one remote target is ever passed.
            if (!string.IsNullOrWhiteSpace(context.ComputerName))
            {
                computerList.Add(context.ComputerName);
            }


            // Invoke powershell, this invokation allows for common status objects to be
            // returned in the results.
            Tuple<List<PSObject>, List<ErrorRecord>> results
                = _ps.GetPowerShellItems(psCmd, computerList, context.Credential, null);

            // Convert the common objects into the correct type
            List<SerializedCommonTaskStatusDetails> commonObjects
                = _ps.GetBaseObjectList<SerializedCommonTaskStatusDetails>(results.Item1);

            TraceMMC($"{nameof(InvokePowerShell)} Found {commonObjects.Count} CommonTaskStatusDetails objects in PS stream");

            // Send those status to the delegate
            foreach (SerializedCommonTaskStatusDetails commonObject in commonObjects)
            {
                // Deserialize is called before Value is read. Objects whose Value is empty, and
                // every object when no delegate is set, are dropped without notice.
                commonObject.Deserialize();

                // Allow client side code to get progress/status info
                if (commonObject.Value.HasValue && context.commonStatusDelegate != null)
                {
                    context.commonStatusDelegate(commonObject.Value.Value);
                }
            }

            // The Count check below requires _ps to return a non-null error list.
            List<ErrorRecord> errorRecords = results.Item2;

            // check for error messages and record them in our return object
            if (errorRecords.Count > 0)
            {
                // Messages are appended, never replacing earlier ones, so a status shared across
                // several calls collects the errors of each.
                List<string> errorMessages = _ps.GetErrorMessages(Valmebex.Resources.Messages.FmString.Error, errorRecords);
                foreach (string entry in errorMessages)
                {
                    // remove any passwords that were in the cli
                    status.Messages.Add(PoSh.MaskPasswords(entry));
                }
                // RC is only ever set to -1 here, never reset, so once one call in a loop fails
                // the shared status stays failed for the later calls.
                status.RC = -1;

                // add any errors to the context status too for inter process comms
                context.Status = status;

                TraceMMC($"{nameof(InvokePowerShell)} PowerShell Cmdlet returned error -> {string.Join(",", status.Messages.ToArray())}");
            }

            return results.Item1;
        }

        /// <summary>
        /// Records only ex.Message, not the stack trace, and ignores a null status; a non-null
        /// status must already have a Messages list.
        /// </summary>
        private void AddExceptionToStatus(ExcStatus status, Exception ex)
        {
            if (status != null)
            {
                status.RC = -1;
                status.Messages.Add(ex.Message);
            }
        }

        /// <summary>
        /// Offers the current TsmPassword to TsmPwdCallbackFunc as an in/out value for the node
        /// TsmNodename. The returned value is stored only when the callback reports Error_Succeed.
        /// </summary>
        private void SetTsmPassword(ref IExcContext context)
        {
            string oldPwd = context.TsmPassword;
            // Starting at Error_Fail means that a missing callback leaves TsmPassword unchanged.
            int rc = CommonError.Error_Fail;

            if (context.TsmPwdCallbackFunc != null)
            {
                rc = context.TsmPwdCallbackFunc(PasswordCheckType.PC_Backup, context.TsmNodename,
                    ref oldPwd);
            }

            if (rc == CommonError.Error_Succeed)
            {
                context.TsmPassword = oldPwd;
            }
        }

        /// <summary>
        /// Returns the first ExcConfigFile in the Get-DpExcConfig output. A new empty ExcConfigFile
        /// is returned when the context is null, GetCommandOnly is true, an error was recorded, no
        /// objects came back, or an exception was caught. context.Status is set to mgrStatus first,
        /// so errors that InvokePowerShell records are visible to the caller.
        /// </summary>
        public IExcConfigFile GetTdpConfig(IExcContext context)
        {
            Tm.TraceEnter(Tm.TraceFm);
            ExcStatus mgrStatus = new ExcStatus { RC = 0, Messages = new List<string>() };
            IExcConfigFile config = new ExcConfigFile();

            try
            {
                if (context != null)
                {
                    context.Status = mgrStatus;

                    List<string> cmdlet = new List<string>();

                    // TsmOptFile is cleared on the caller's context as a side effect, before the
                    // parameters are built from that context.
                    context.TsmOptFile = String.Empty;

                    cmdlet.Add("Get-DpExcConfig");
                    cmdlet.AddRange(GetCmdletParameters_Common(context));
                    cmdlet.Add("-Private");

                    // AddPsQuote returns a new list, which replaces cmdlet. The quoted, unmasked
                    // list is what runs; context.Command only receives a masked copy for display.
                    cmdlet = new StringUtils().AddPsQuote (cmdlet);
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay (cmdlet).ToArray();
                    TraceMMC($"Constructed cmdlet: {string.Join(" ", context.Command.ToArray())}");
                    
                    if (!context.GetCommandOnly)
                    {
                        // mgrStatus is the same object held in context.Status, so errors recorded
                        // by the call show through both.
                        List<PSObject> pSObjects = InvokePowerShell(context, ref mgrStatus, cmdlet);

                        if (mgrStatus.RC == 0)
                        {
                            List<ExcConfigFile> cfgList = _ps.GetBaseObjectList<ExcConfigFile>(pSObjects);

                            // Only the first object is used; any further objects are ignored.
                            if (cfgList != null && cfgList.Count > 0)
                            {
                                config = cfgList[0];
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are not rethrown; they only mark mgrStatus, which the caller sees
                // through context.Status.
                AddExceptionToStatus(mgrStatus, e);
            }

            // mgrStatus is set at the start and never replaced, so the -1 fallback is not reached.
            TraceMMC($"rc = {((mgrStatus != null) ? mgrStatus.RC : -1)}");
            Tm.TraceReturn(Tm.TraceFm);
            return config;
        }

        /// <summary>
        /// Returns nothing; the caller reads the outcome from context.Status, which is assigned
        /// before the command is built.
        /// </summary>
        public void SetTdpConfig(IExcContext context, IExcConfigFile configFile)
        {
            Tm.TraceEnter(Tm.TraceFm);
            ExcStatus mgrStatus = new ExcStatus { RC = 0, Messages = new List<string>() };

            try
            {
                if (context != null)
                {
                    context.Status = mgrStatus;

                    List<string> cmdlet = new List<string>();

                    cmdlet.Add("Set-DpExcConfig");
                    cmdlet.AddRange(GetCmdletParameters_setconfig(configFile, context));
                    cmdlet.Add("-Private");

                    cmdlet = new StringUtils().AddPsQuote(cmdlet);
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay (cmdlet).ToArray();
                    TraceMMC($"Constructed cmdlet: {string.Join(" ", context.Command.ToArray())}");

                    if (!context.GetCommandOnly)
                    {
                        // The output is discarded; only the error records affect the status.
                        InvokePowerShell(context, ref mgrStatus, cmdlet);
                    }
                }
            }
            catch (Exception e)
            {
                AddExceptionToStatus(mgrStatus, e);
            }

            TraceMMC($"rc = {((mgrStatus != null) ? mgrStatus.RC : -1)}");
            Tm.TraceReturn(Tm.TraceFm);
        }

        public void SetExcCfgItemToCfgFile(IExcContext context, string Name, string Value)
        {
            // Forwards unchanged, with no tracing or status handling here.
            _decorated_UseEngineInstead.SetExcCfgItemToCfgFile(context, Name, Value);
        }

        /// <summary>
        /// Builds one Remove-DpExcBackup per entry of RestoreComponents, stores all of them joined
        /// by ";" in context.Command, then runs them in order and returns context.Status.RC.
        /// Progress goes out as one START with ObjectTotal set to the component count, then one
        /// COMPLETED per command; with 3 components the indexes are 0, then 1, 2 and 3.
        /// </summary>
        public int DeleteExcBackup(IExcContext context)
        {
            string fName = nameof(DeleteExcBackup);

            TraceMMC($"{fName} Enter");

            if (context != null)
            {
                ICommonTaskStatusDetails cmnStatus = null;
                bool status = false;

                // Progress is reported only when a delegate exists and the commands will actually
                // run. The status flag remembers this choice so that the loop does not need
                // cmnStatus null checks.
                if (context.commonStatusDelegate != null && false == context.GetCommandOnly)
                {
                    cmnStatus = new CommonTaskStatusDetails();
                    cmnStatus.Type = CommonStatusType.STATUSTYPESTART;
                    cmnStatus.ObjectTotal = (uint)context.RestoreComponents.Count;
                    cmnStatus.ObjectIndex = 0;
                    status = true;

                    context.commonStatusDelegate(cmnStatus);
                }

                try
                {
                    // One status is shared by all components. An error in any of them leaves RC at
                    // -1 for the whole call, and error records do not stop the remaining commands.
                    ExcStatus mgrStatus = new ExcStatus { RC = 0, Messages = new List<string>() };
                    List<List<string>> cmdlets = new List<List<string>>();

                    List<string> cmnds = new List<string>();

                    // The password is refreshed once, before any command is built, so every
                    // component uses the same value.
                    SetTsmPassword(ref context);

                    foreach (ExcRestoreComponent component in context.RestoreComponents)
                    {
                        // Re-assigned on each pass to the same object. With no components,
                        // context.Status is not set here and the return value is whatever status
                        // the caller left.
                        context.Status = mgrStatus;

                        List<string> cmdlet = new List<string>();

                        cmdlet.Add("Remove-DpExcBackup");
                        cmdlet.AddRange(GetCmdletParameters_removedpexcbackup(context, component));
                        cmdlet.Add("-Private");

                        cmdlet = new StringUtils().AddPsQuote (cmdlet);
                        TraceMMC($"Constructed cmdlet: {string.Join(" ", StringUtils.MaskPasswordInCmdletForDisplay(cmdlet).ToArray())}");

                        // save this cmdlet in case we have more than one component to restore.
                        cmdlets.Add(cmdlet);

                        // build a command string for client display
                        cmnds.AddRange(cmdlet);
                        // The ";" separates statements in the display string; two components give
                        // "Remove-DpExcBackup ... -Private ; Remove-DpExcBackup ... -Private ;",
                        // ending with a ";".
                        cmnds.Add(";");
                    }

                    // The masked copy is only for display; the unmasked lists saved in cmdlets are
                    // the ones that run.
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay (cmnds).ToArray();

                    foreach (List<string> cmdlet in cmdlets)
                    {
                        if (!context.GetCommandOnly)
                        {
                            List<PSObject> pSObjects = InvokePowerShell(context, ref mgrStatus, cmdlet);

                            // Any output objects are only traced; nothing is read from them.
                            if (pSObjects != null && pSObjects.Count > 0)
                            {
                                TraceMMC($"unexpected objects returned from powershell in {fName}");
                            }

                            // COMPLETED is sent after every command, whether or not it recorded an
                            // error. The same cmnStatus instance is changed and sent again, so a
                            // delegate that keeps the reference sees its later values.
                            if (status)
                            {
                                cmnStatus.Type = CommonStatusType.STATUSTYPECOMPLETED;
                                cmnStatus.ObjectIndex += 1;
                                context.commonStatusDelegate(cmnStatus);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    TraceMMC($"{fName} Exception caught: {e.ToString()}");

                    // Replaces context.Status with a new object, which drops the messages already
                    // gathered in mgrStatus. This needs the parameterless ExcStatus constructor to
                    // create Messages, and it stores the full exception text including the stack
                    // trace.
                    context.Status = new ExcStatus();
                    context.Status.RC = -1;
                    context.Status.Messages.Add(e.ToString());
                }
            }
            else
            {
                TraceMMC($"{fName} Context is NULL. Doing nothing");
            }

            TraceMMC($"{fName} Exit");

            return context.Status.RC;
        }

        /// <summary>
        /// Follows the same flow as DeleteExcBackup, but with Restore-DpExcBackup: one command per
        /// component, one shared status, and per-component progress. It also traces the final RC
        /// and messages before returning RC.
        /// </summary>
        public int RestoreExcBackup(IExcContext context)
        {
            string fName = nameof(RestoreExcBackup);

            TraceMMC($"{fName} Enter");

            if (context != null)
            {
                ICommonTaskStatusDetails cmnStatus = null;
                bool status = false;

                if (context.commonStatusDelegate != null && false == context.GetCommandOnly)
                {
                    cmnStatus = new CommonTaskStatusDetails();
                    cmnStatus.Type = CommonStatusType.STATUSTYPESTART;
                    cmnStatus.ObjectTotal = (uint)context.RestoreComponents.Count;
                    cmnStatus.ObjectIndex = 0;
                    status = true;

                    context.commonStatusDelegate(cmnStatus);
                }

                try
                {
                    ExcStatus mgrStatus = new ExcStatus { RC = 0, Messages = new List<string>() };
                    List<List<string>> cmdlets = new List<List<string>>();

                    List<string> cmnds = new List<string>();

                    SetTsmPassword(ref context);

                    foreach (ExcRestoreComponent component in context.RestoreComponents)
                    {
                        context.Status = mgrStatus;

                        List<string> cmdlet = new List<string>();

                        cmdlet.Add("Restore-DpExcBackup");
                        cmdlet.AddRange(GetCmdletParameters_restoreexcbackup(context, component));
                        cmdlet.Add("-Private");

                        cmdlet = new StringUtils().AddPsQuote (cmdlet);
                        TraceMMC($"Constructed cmdlet: {string.Join(" ", StringUtils.MaskPasswordInCmdletForDisplay(cmdlet).ToArray())}");

                        // save this cmdlet in case we have more than one component to restore.
                        cmdlets.Add(cmdlet);

                        // build a command string for client display
                        cmnds.AddRange(cmdlet);
                        cmnds.Add(";");
                    }

                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay(cmnds).ToArray();

                    foreach (List<string> cmdlet in cmdlets)
                    {
                        if (!context.GetCommandOnly)
                        {
                            List<PSObject> pSObjects = InvokePowerShell(context, ref mgrStatus, cmdlet);

                            if (pSObjects != null && pSObjects.Count > 0)
                            {
                                TraceMMC($"unexpected objects returned from powershell in {fName}");
                            }

                            if (status)
                            {
                                cmnStatus.Type = CommonStatusType.STATUSTYPECOMPLETED;
                                cmnStatus.ObjectIndex += 1;
                                context.commonStatusDelegate(cmnStatus);
                            }
                        }
                    }
                    
                }
                catch (Exception e)
                {
                    TraceMMC($"{fName} Exception caught: {e.ToString()}");

                    context.Status = new ExcStatus();
                    context.Status.RC = -1;
                    context.Status.Messages.Add(e.ToString());
                }
            }
            else
            {
                TraceMMC($"{fName} Context is NULL. Doing nothing");
            }

            // Reads context.Status directly, so a status must exist by this point.
            TraceMMC($"{fName} Restore operation RC: {context.Status.RC}");
            TraceMMC($"{fName} Restore operation Messages: {string.Join(" ", context.Status.Messages.ToArray())}");
            TraceMMC($"{fName} Exit");

            return context.Status.RC;
        }

        public IExcInfoItem GetExchangeInfo(IExcContext context)
        {
            string fName = nameof(GetExchangeInfo);

            TraceMMC($"{fName} Enter");

            // Only traces the entry; all of the work is forwarded.
            return _decorated_UseEngineInstead.GetExchangeInfo(context);
        }

        /// <summary>
        /// Runs a single Backup-DpExcComponent and returns context.Status. Unlike the config
        /// methods, it never assigns mgrStatus to context.Status up front. context.Status therefore
        /// changes only when InvokePowerShell records errors or an exception is caught; otherwise
        /// the caller's own status is returned as it was.
        /// </summary>
        public IExcStatus BackupExcComponent(IExcContext context)
        {
            string fName = nameof(BackupExcComponent);

            TraceMMC($"{fName} Enter");

            if (context != null)
            {
                try
                {
                    ExcStatus mgrStatus = new ExcStatus { RC = 0, Messages = new List<string>() };

                    List<string> cmdlet = new List<string>();

                    SetTsmPassword(ref context);

                    cmdlet.Add("Backup-DpExcComponent");
                    cmdlet.AddRange(GetCmdletParameters_backupdpexccomponent(context));
                    cmdlet.Add("-Private");

                    cmdlet = new StringUtils().AddPsQuote (cmdlet);
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay (cmdlet).ToArray();
                    TraceMMC($"Constructed cmdlet: {string.Join(" ", context.Command.ToArray())}");

                    if (!context.GetCommandOnly)
                    {
                        InvokePowerShell(context, ref mgrStatus, cmdlet);
                    }
                }
                catch (Exception e)
                {
                    TraceMMC($"{fName} Exception caught: {e.ToString()}");

                    context.Status = new ExcStatus();
                    context.Status.RC = -1;
                    context.Status.Messages.Add(e.ToString());
                }
            }
            else
            {
                TraceMMC($"{fName} Context is NULL. Doing nothing");
            }

            TraceMMC($"{fName} Exit");

            return context.Status;
        }

        /// <summary>
        /// Runs Get-DpExcComponent, optionally limited to one server, and returns the ExcBackupItem
        /// objects found in the output. The list is empty when the context is null, GetCommandOnly
        /// is true, or an exception is caught. Items are still added when error records were
        /// produced.
        /// </summary>
        public List<IExcBackupItem> GetAllExcDbInfo(IExcContext context, string excServer)
        {
            string fName = nameof(GetAllExcDbInfo);
            TraceMMC($"Enter={fName}");

            List<IExcBackupItem> ret = new List<IExcBackupItem>();

            if (context != null)
            {
                try
                {
                    ExcStatus mgrStatus = new ExcStatus { RC = 0, Messages = new List<string>() };

                    List<string> cmdlet = new List<string>();

                    SetTsmPassword(ref context);

                    cmdlet.Add("Get-DpExcComponent");
                    cmdlet.AddRange(GetCmdletParameters_getdpexccomponent(context));
                    if (!String.IsNullOrEmpty(excServer))
                    {
                        // Flag and value go into a single token, which AddPsQuote then handles
                        // like any other; "EX01" yields "-FromExcServer EX01". A null or empty
                        // server adds no filter.
                        cmdlet.Add(string.Format("-FromExcServer {0}", excServer));
                    }
                    cmdlet.Add("-Private");

                    cmdlet = new StringUtils().AddPsQuote (cmdlet);
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay (cmdlet).ToArray();
                    TraceMMC($"Constructed cmdlet: {string.Join(" ", context.Command.ToArray())}");

                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> pSObjects = InvokePowerShell(context, ref mgrStatus, cmdlet);

                        if (pSObjects != null)
                        {
                            List<ExcBackupItem> objs = _ps.GetBaseObjectList<ExcBackupItem>(pSObjects);
                            TraceMMC($"{fName} Found {objs.Count} ExcRestoreItem objects in PS stream");
                            // Objects of other types are filtered out by GetBaseObjectList, so
                            // only the matching items reach the result.
                            ret.AddRange(objs);
                        }
                    }
                }
                catch (Exception e)
                {
                    TraceMMC($"{fName} Exception caught: {e.ToString()}");

                    context.Status = new ExcStatus();
                    context.Status.RC = -1;
                    context.Status.Messages.Add(e.ToString());
                }
            }
            else
            {
                TraceMMC($"{fName} Context is NULL. Doing nothing");
            }

            TraceMMC($"{fName} Exit. Result count: {ret.Count()}");
            return ret;
        }
        
        /// <summary>
        /// Same flow as GetAllExcDbInfo, but runs Get-DpExcBackup with no server filter and
        /// collects ExcRestoreItem objects. An empty list comes back on a null context, when
        /// GetCommandOnly is true, or on an exception.
        /// </summary>
        public List<IExcRestoreItem> GetAllExcBackUps(IExcContext context)
        {
            string fName = nameof(GetAllExcBackUps);
            TraceMMC($"Enter={fName}");

            List<IExcRestoreItem> ret = new List<IExcRestoreItem>();

            if (context != null)
            {
                try
                {
                    ExcStatus mgrStatus = new ExcStatus { RC = 0, Messages = new List<string>() };

                    List<string> cmdlet = new List<string>();

                    SetTsmPassword(ref context);

                    cmdlet.Add("Get-DpExcBackup");
                    cmdlet.AddRange(GetCmdletParameters_getdpexcbackup(context));
                    cmdlet.Add("-Private");

                    cmdlet = new StringUtils().AddPsQuote (cmdlet);
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay (cmdlet).ToArray();
                    TraceMMC($"Constructed cmdlet: {string.Join(" ", context.Command.ToArray())}");

                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> pSObjects = InvokePowerShell(context, ref mgrStatus, cmdlet);

                        if (pSObjects != null)
                        {
                            // Items are kept even if InvokePowerShell recorded errors, so callers
                            // should also check context.Status.
                            List<ExcRestoreItem> objs = _ps.GetBaseObjectList<ExcRestoreItem>(pSObjects);
                            TraceMMC($"{fName} Found {objs.Count} ExcRestoreItem objects in PS stream");
                            ret.AddRange(objs);
                        }
                    }
                }
                catch (Exception e)
                {
                    TraceMMC($"{fName} Exception caught: {e.ToString()}");

                    context.Status = new ExcStatus();
                    context.Status.RC = -1;
                    context.Status.Messages.Add(e.ToString());
                }
            }
            else
            {
                TraceMMC($"{fName} Context is NULL. Doing nothing");
            }

            TraceMMC($"{fName} Exit. Result count: {ret.Count()}");
            return ret;
        }

        public List<IExchangeTaskStatusDetailsProtect> FcmGetExchangeTaskStatusDetailsProtect()
        {
            // Forwards unchanged to the decorated instance.
            return _decorated_UseEngineInstead.FcmGetExchangeTaskStatusDetailsProtect();
        }

        public List<IExchangeTaskStatusDetailsRecover> FcmGetExchangeTaskStatusDetailsRecover()
        {
            // Forwards unchanged to the decorated instance.
            return _decorated_UseEngineInstead.FcmGetExchangeTaskStatusDetailsRecover();
        }
    }
}
