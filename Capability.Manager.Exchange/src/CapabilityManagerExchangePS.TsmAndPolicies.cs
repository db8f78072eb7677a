/*
 * Runs data-protection operations for Exchange by building PowerShell cmdlet lines and invoking
 * them: it reads connection and policy data, resets the TSM password, adds, copies, removes and
 * updates policies, and calls two private helper functions for mailboxes. Each public cmdlet
 * method traces entry and exit, puts a fresh status on context.Status, builds its argument list
 * from a private parameter builder, and quotes it with AddPsQuote. It stores a password-masked
 * copy in context.Command and invokes PowerShell only when GetCommandOnly is false. Exceptions are
 * caught into that status rather than thrown. The binding and task-status getters are plain
 * pass-throughs to _decorated_UseEngineInstead.
 */
using System;
using System.Linq;
using fm.PowerShellSupport;
using System.Collections.Generic;
using Valmebex.Common;
using System.Management.Automation;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Common;
using Capability.Implementations.Exchange;

namespace Capability.Manager.Exchange
{
    public partial class CapabilityManagerExchangePS : ICapabilityManagerExc
    {
        /// <summary>
        /// Returns the first TsmConnectionInfo object produced by Get-DpExcConnection, or null when
        /// context is null, when only the command is wanted, when nothing comes back, or when an
        /// exception occurs.
        /// </summary>
        public ITsmConnectionInfo GetFcmTsmConnectionInformation(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "GetFcmTsmConnectionInformation"));
            // The status starts at RC 0 and is handed to InvokePowerShell by ref, so any error
            // code it records shows up both on context.Status and in the exit trace.
            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
            ITsmConnectionInfo connection = null;
            try
            {
                if (context != null)
                {
                    // Attaching the status before building the command lets callers read errors
                    // from the context even though this method returns only the connection.
                    context.Status = status;
                    List<string> cmdlet = new List<string>();

                    // Here -Private is part of the first string. The policy methods instead append
                    // it as a separate entry after their parameters.
                    cmdlet.Add("Get-DpExcConnection -Private");
                    cmdlet.AddRange(GetCmdletParameters_Common(context));
                    cmdlet = new StringUtils().AddPsQuote(cmdlet);
                    // Only the display copy is masked; the unmasked, quoted list in cmdlet is what
                    // gets invoked, so context.Command must not be fed back into InvokePowerShell.
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay(cmdlet).ToArray();
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", context.Command.ToArray())));

                    // With GetCommandOnly set, the caller gets the masked command text in
                    // context.Command and nothing is executed.
                    if (!context.GetCommandOnly)
                    {
                        var result = InvokePowerShell(context, ref status, cmdlet);
                        // Extra result objects are ignored; only index 0 is returned.
                        var connectionResult = _ps.GetBaseObjectList<TsmConnectionInfo>(result);
                        if (connectionResult != null && connectionResult.Count > 0)
                            connection = connectionResult[0];
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors never propagate to the caller; they end up in status, which is also
                // context.Status when context was non-null.
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}", "GetFcmTsmConnectionInformation", status != null ? status.RC : -1));
            return connection;
        }

        /// <summary>
        /// Resets the TSM password through Reset-DpExcTsmPassword and returns the status, which
        /// keeps RC 0 when context is null or GetCommandOnly is set.
        /// </summary>
        public IExcStatus SetTsmPswd(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "SetTsmPswd"));
            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
            try
            {
                if (context != null)
                {
                    context.Status = status;
                    List<string> cmdlet = new List<string>();

                    cmdlet.Add("Reset-DpExcTsmPassword -Private");
                    // These parameters come only from SetTsmPswdGetParameters. Unlike the other
                    // commands here, GetCmdletParameters_Common is not added.
                    cmdlet.AddRange(SetTsmPswdGetParameters(context));
                    cmdlet = new StringUtils().AddPsQuote(cmdlet);
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay(cmdlet).ToArray();
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", context.Command.ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        var result = InvokePowerShell(context, ref status, cmdlet);

                        // Any non-null result is traced as unexpected, even an empty one; the
                        // status is not changed by this check.
                        if (result != null)
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}", "SetTsmPswd"));
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}", "SetTsmPswd", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// Emits one switch per non-empty context field, in a fixed order. For example, TsmPassword
        /// "a", newTsmPwd "b" and TsmNodename "n" give "-OldPassword a", "-NewPassword b",
        /// "-VerifyPassword b", "-TSMNODe n".
        /// </summary>
        private List<string> SetTsmPswdGetParameters(IExcContext context)
        {
            List<string> nativeCmdlet = new List<string>();
            if (context != null)
            {
                if (!string.IsNullOrEmpty(context.TsmPassword))
                    nativeCmdlet.Add(string.Format("-OldPassword {0}", context.TsmPassword));
                if (!string.IsNullOrEmpty(context.newTsmPwd))
                {
                    // The same new password is supplied twice, as the new value and as its
                    // confirmation, so both switches appear together or not at all.
                    nativeCmdlet.Add(string.Format("-NewPassword {0}", context.newTsmPwd));
                    nativeCmdlet.Add(string.Format("-VerifyPassword {0}", context.newTsmPwd));
                }
                if (!string.IsNullOrEmpty(context.ConfigFile))
                    nativeCmdlet.Add(string.Format("-CONFIGfile {0}", context.ConfigFile));
                if (!string.IsNullOrEmpty(context.LogFile))
                    nativeCmdlet.Add(string.Format("-LOGfile {0}", context.LogFile));
                if (!string.IsNullOrEmpty(context.LogPrune))
                    nativeCmdlet.Add(string.Format("-LOGPrune {0}", context.LogPrune));
                if (!string.IsNullOrEmpty(context.TsmNodename))
                    nativeCmdlet.Add(string.Format("-TSMNODe {0}", context.TsmNodename));
                if (!string.IsNullOrEmpty(context.TsmOptFile))
                    nativeCmdlet.Add(string.Format("-TSMOPTFile {0}", context.TsmOptFile));
                if (!string.IsNullOrEmpty(context.TraceFile))
                    nativeCmdlet.Add(string.Format("-Tracefile {0}", context.TraceFile));
                if (!string.IsNullOrEmpty(context.TraceFlags))
                    nativeCmdlet.Add(string.Format("-Traceflags {0}", context.TraceFlags));
            }
            return nativeCmdlet;
        }

        /// <summary>
        /// Both task-status getters skip tracing, status handling and PowerShell and return
        /// whatever _decorated_UseEngineInstead returns.
        /// </summary>
        public ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup()
        {
            return _decorated_UseEngineInstead.GetFcmTsmTaskStatusDetailsBackup();
        }

        public ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore()
        {
            return _decorated_UseEngineInstead.GetFcmTsmTaskStatusDetailsRestore();
        }

        /// <summary>
        /// Runs Get-DpExcPolicy and returns the policies found. The list is created up front, so
        /// callers get an empty list rather than null on failure, on null context or in
        /// command-only mode.
        /// </summary>
        public List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "GetFcmTsmPolicyInfo"));
            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
            List<ITsmFcmPolicyInfo> policies = new List<ITsmFcmPolicyInfo>();
            try
            {
                if (context != null)
                {
                    context.Status = status;
                    List<string> cmdlet = new List<string>();

                    // This runs before the parameter builder reads context, so anything it sets on
                    // context, or a replacement context passed back by ref, is what the builders
                    // see.
                    SetTsmPassword(ref context);
                    cmdlet.Add("Get-DpExcPolicy");
                    cmdlet.AddRange(GetFcmTsmPolicyInfoGetParameters(context));
                    // -Private goes after the builder's parameters, so it follows the common
                    // parameters at the end of the line.
                    cmdlet.Add("-Private");
                    cmdlet = new StringUtils().AddPsQuote(cmdlet);
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay(cmdlet).ToArray();
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", context.Command.ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        var result = InvokePowerShell(context, ref status, cmdlet);
                        var policyInfoResult = _ps.GetBaseObjectList<TsmFcmPolicyInfo>(result);
                        // A null or empty result only adds a trace line; policies stays empty and
                        // the status is left as InvokePowerShell set it.
                        if (policyInfoResult != null && policyInfoResult.Count > 0)
                            policies.AddRange(policyInfoResult);
                        else
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}", "GetFcmTsmPolicyInfo"));
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}", "GetFcmTsmPolicyInfo", status != null ? status.RC : -1));
            return policies;
        }

        /// <summary>
        /// Adds -Name only when a policy with a non-empty name is present. The common parameters
        /// are added whenever context is non-null, even with no policy.
        /// </summary>
        private List<string> GetFcmTsmPolicyInfoGetParameters(IExcContext context)
        {
            List<string> nativeCmdlet = new List<string>();
            if (context != null)
            { 
                if (context.Policy != null && !string.IsNullOrEmpty(context.Policy.PolicyName))
                    nativeCmdlet.Add(string.Format("-Name {0}", context.Policy.PolicyName));
                             
                nativeCmdlet.AddRange(GetCmdletParameters_Common(context));
            }
            return nativeCmdlet;
        }

        /// <summary>
        /// The four VSS binding getters are pass-throughs to _decorated_UseEngineInstead with no
        /// context or status.
        /// </summary>
        public List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB()
        {
            return _decorated_UseEngineInstead.GetTsmFcmVSSBindingDB();
        }

        public List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy()
        {
            return _decorated_UseEngineInstead.GetTsmFcVSSBindingPolicy();
        }

        public List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType()
        {
            return _decorated_UseEngineInstead.GetTsmFcmVSSBindingBackupType();
        }

        public List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo()
        {
            return _decorated_UseEngineInstead.GetTsmFcmVSSBindingInfo();
        }

        /// <summary>
        /// Creates a policy through Add-DpExcPolicy from the fields of context.Policy and returns
        /// the status.
        /// </summary>
        public IExcStatus AddFcmPolicyInfo(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "AddFcmPolicyInfo"));
            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
            try
            {
                if (context != null)
                {
                    context.Status = status;
                    List<string> cmdlet = new List<string>();

                    SetTsmPassword(ref context);
                    cmdlet.Add("Add-DpExcPolicy");
                    cmdlet.AddRange(AddFcmPolicyInfoGetParameters(context));
                    cmdlet.Add("-Private");
                    cmdlet = new StringUtils().AddPsQuote(cmdlet);
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay(cmdlet).ToArray();
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", context.Command.ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        var result = InvokePowerShell(context, ref status, cmdlet);

                        // The add command is expected to return no objects; any returned ones are
                        // only traced and do not alter the returned status.
                        if (result != null && result.Count > 0)
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}", "AddFcmPolicyInfo"));
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}", "AddFcmPolicyInfo", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// Example: PolicyName "P1", PolicyVersions "3" and empty PolicyDays give "-Name P1",
        /// "-VersRetain 3", then the common parameters. With no context.Policy, the list is empty
        /// and even the common parameters are left out.
        /// </summary>
        private List<string> AddFcmPolicyInfoGetParameters(IExcContext context)
        {
            List<string> nativeCmdlet = new List<string>();
            if (context != null && context.Policy != null)
            {
                ITsmFcmPolicyInfo policy = context.Policy;
                if (!string.IsNullOrEmpty(policy.PolicyName))
                    nativeCmdlet.Add(string.Format("-Name {0}", policy.PolicyName));
                if (!string.IsNullOrEmpty(policy.PolicyVersions))
                    nativeCmdlet.Add(string.Format("-VersRetain {0}", policy.PolicyVersions));
                if (!string.IsNullOrEmpty(policy.PolicyDays))
                    nativeCmdlet.Add(string.Format("-DaysRetain {0}", policy.PolicyDays));
                
                nativeCmdlet.AddRange(GetCmdletParameters_Common(context));
            }
            return nativeCmdlet;
        }

        /// <summary>
        /// Copies the policy named in context.Policy to the name in context.newPolicy through
        /// Copy-DpExcPolicy and returns the status.
        /// </summary>
        public IExcStatus CopyFcmPolicyInfo(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "CopyFcmPolicyInfo"));
            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
            try
            {
                if (context != null)
                {
                    context.Status = status;
                    List<string> cmdlet = new List<string>();

                    SetTsmPassword(ref context);
                    cmdlet.Add("Copy-DpExcPolicy");
                    cmdlet.AddRange(CopyFcmPolicyInfoGetParameters(context));
                    cmdlet.Add("-Private");
                    cmdlet = new StringUtils().AddPsQuote(cmdlet);
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay(cmdlet).ToArray();
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", context.Command.ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        var result = InvokePowerShell(context, ref status, cmdlet);

                        if (result != null && result.Count > 0)
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}", "CopyFcmPolicyInfo"));
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}", "CopyFcmPolicyInfo", status != null ? status.RC : -1));
            return status;
        }

        private List<string> CopyFcmPolicyInfoGetParameters(IExcContext context)
        {
            List<string> nativeCmdlet = new List<string>();
            // Both the source and target policy objects are required. If either is null the list
            // stays empty, and the cmdlet is sent with only -Private.
            if (context != null && context.Policy != null && context.newPolicy != null)
            {
                if (!string.IsNullOrEmpty(context.Policy.PolicyName))
                    nativeCmdlet.Add(string.Format("-Name {0}", context.Policy.PolicyName));
                if (!string.IsNullOrEmpty(context.newPolicy.PolicyName))
                    nativeCmdlet.Add(string.Format("-NewName {0}", context.newPolicy.PolicyName));
                
                nativeCmdlet.AddRange(GetCmdletParameters_Common(context));
            }
            return nativeCmdlet;
        }

        /// <summary>
        /// Deletes the policy named in context.Policy through Remove-DpExcPolicy and returns the
        /// status.
        /// </summary>
        public IExcStatus RemoveFcmPolicyInfo(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "RemoveFcmPolicyInfo"));
            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
            try
            {
                if (context != null)
                {
                    context.Status = status;
                    List<string> cmdlet = new List<string>();

                    SetTsmPassword(ref context);
                    cmdlet.Add("Remove-DpExcPolicy");
                    cmdlet.AddRange(RemoveFcmPolicyInfoGetParameters(context));
                    cmdlet.Add("-Private");
                    cmdlet = new StringUtils().AddPsQuote(cmdlet);
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay(cmdlet).ToArray();
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", context.Command.ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        var result = InvokePowerShell(context, ref status, cmdlet);

                        if (result != null && result.Count > 0)
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}", "RemoveFcmPolicyInfo"));
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}", "RemoveFcmPolicyInfo", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// Without context.Policy, no parameters at all are returned, not even the common ones.
        /// </summary>
        private List<string> RemoveFcmPolicyInfoGetParameters(IExcContext context)
        {
            List<string> nativeCmdlet = new List<string>();
            if (context != null && context.Policy != null)
            {
                ITsmFcmPolicyInfo policy = context.Policy;
                if (!string.IsNullOrEmpty(policy.PolicyName))
                    nativeCmdlet.Add(string.Format("-Name {0}", policy.PolicyName));
                
                nativeCmdlet.AddRange(GetCmdletParameters_Common(context));
            }
            return nativeCmdlet;
        }

        /// <summary>
        /// Changes the policy named in context.Policy using the values in context.newPolicy through
        /// Set-DpExcPolicy, and returns the status.
        /// </summary>
        public IExcStatus UpdateFcmPolicyInfo(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "UpdateFcmPolicyInfo"));
            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
            try
            {
                if (context != null)
                {
                    context.Status = status;
                    List<string> cmdlet = new List<string>();

                    SetTsmPassword(ref context);
                    cmdlet.Add("Set-DpExcPolicy");
                    cmdlet.AddRange(UpdateFcmPolicyInfoGetParameters(context));
                    cmdlet.Add("-Private");
                    cmdlet = new StringUtils().AddPsQuote(cmdlet);
                    context.Command = StringUtils.MaskPasswordInCmdletForDisplay(cmdlet).ToArray();
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", context.Command.ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        var result = InvokePowerShell(context, ref status, cmdlet);

                        if (result != null && result.Count > 0)
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}", "UpdateFcmPolicyInfo"));
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}", "UpdateFcmPolicyInfo", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// The name identifies the existing policy and the other values come from newPolicy. For
        /// example, Policy "P1" and newPolicy {Versions "3", Days "", Name "P2"} give "-Name P1",
        /// "-VersRetain 3", "-NewName P2" plus common parameters. Empty values are omitted, which
        /// leaves those settings out of the command.
        /// </summary>
        private List<string> UpdateFcmPolicyInfoGetParameters(IExcContext context)
        {
            List<string> nativeCmdlet = new List<string>();
            if (context != null && context.Policy != null && context.newPolicy != null)
            {
                if (!string.IsNullOrEmpty(context.Policy.PolicyName))
                    nativeCmdlet.Add(string.Format("-Name {0}", context.Policy.PolicyName));
                
                if (!string.IsNullOrEmpty(context.newPolicy.PolicyVersions))
                    nativeCmdlet.Add(string.Format("-VersRetain {0}", context.newPolicy.PolicyVersions));
                
                if (!string.IsNullOrEmpty(context.newPolicy.PolicyDays))
                    nativeCmdlet.Add(string.Format("-DaysRetain {0}", context.newPolicy.PolicyDays));
                
                if (!string.IsNullOrEmpty(context.newPolicy.PolicyName))
                    nativeCmdlet.Add(string.Format("-NewName {0}", context.newPolicy.PolicyName));
                
                nativeCmdlet.AddRange(GetCmdletParameters_Common(context));
            }
            return nativeCmdlet;
        }

        /// <summary>
        /// Private powershell function to determine if the mailbox is a deleted mailbox
        /// </summary>
        public bool isDeletedMailbox(string alias, IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "isDeletedMailbox"));
            // The result defaults to false, so any failure, null result or empty list reads as
            // "not deleted".
            Boolean retVal = false;
            try
            {
                // This status stays local: it is not put on context, and its RC is never returned,
                // so errors from this call are visible only in the trace.
                ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
                List<string> procCmdlet = new List<string>();
                // Doubled braces in the format string yield literal braces, forming a PowerShell
                // hashtable such as @{"alias" = "x"}. The alias is escaped because it sits inside
                // a double-quoted string. Unlike the policy methods, this does not run AddPsQuote,
                // does not set context.Command and does not check GetCommandOnly.
                procCmdlet.Add(string.Format("Get-DpExcPrivateInfo -name isDeletedMailbox -FunctionParams @{{\"alias\" = \"{0}\"}}", EscapePsDoubleQuoted(alias)));
                procCmdlet.AddRange(GetCmdletParameters_Common(context));
                TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", procCmdlet.ToArray())));
                var result = InvokePowerShell(context, ref status, procCmdlet);
                if (result != null)
                {
                    // Only the first Boolean returned is used.
                    var isDeleted = _ps.GetBaseObjectList<Boolean>(result);
                    if (isDeleted.Count > 0)
                        retVal = isDeleted[0];
                }
            }
            catch (Exception ex)
            {
                // The exception is traced and swallowed, so the method returns whatever retVal
                // held at that point.
                TraceMMC(string.Format("{0} Exception caught: {1}", "isDeletedMailbox", ex.ToString()));
            }
            TraceMMC(string.Format("{0} Exit. Result:{1}", "isDeletedMailbox", retVal));

            return retVal;
        }

        /// <summary>
        /// Private powershell function restore Exchange mailbox to folder to support single item restore
        /// </summary>
        public int restoreMailboxToFolder(string targetAlias, string sourceDisplayName, ref string targetFolder,
            int mailboxBadItemLimit, IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "restoreMailboxToFolder"));
            // Any negative limit becomes 100; zero and positive values pass through. For example,
            // -1 becomes 100 and 0 stays 0.
            if (mailboxBadItemLimit < 0) mailboxBadItemLimit = 100;
            // This status is local and is not attached to context, and its RC is the one
            // returned below.
            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
            try
            {
                List<string> procCmdlet = new List<string>();
                // The command is split into two entries, the function call and its hashtable
                // argument, which are joined by a space in the trace. For example, targetAlias
                // "u1", sourceDisplayName "Src" and limit 100 give @{"targetAlias" =
                // "u1";"sourceDisplayName" = "Src";"mailboxBadItemLimit" = "100"}.
                procCmdlet.AddRange(new string[] { "Get-DpExcPrivateInfo -name restoreMailboxToFolder -FunctionParams", 
                    string.Format("@{{\"targetAlias\" = \"{0}\";\"sourceDisplayName\" = \"{1}\";\"mailboxBadItemLimit\" = \"{2}\"}}", 
                    EscapePsDoubleQuoted(targetAlias), EscapePsDoubleQuoted(sourceDisplayName), mailboxBadItemLimit)});
                procCmdlet.AddRange(GetCmdletParameters_Common(context));
                TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", procCmdlet.ToArray())));
                var result = InvokePowerShell(context, ref status, procCmdlet);
                if (result != null)
                {
                    // Only the first returned row is used, converted with ToString. If no rows
                    // come back, targetFolder keeps the value the caller passed in.
                    foreach (dynamic row in result)
                    {
                        targetFolder = row.ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are traced and recorded in the local status, whose RC is returned.
                TraceMMC(string.Format("{0} Exception caught: {1}", "restoreMailboxToFolder", ex.ToString()));
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("{0} Exit. targetFolder:{1}", "restoreMailboxToFolder", targetFolder));

            // RC is 0 unless InvokePowerShell or AddExceptionToStatus changed it, so callers
            // should check the return value before trusting targetFolder.
            return status.RC;
        }

        /// <summary>
        /// Makes a value safe inside a PowerShell double-quoted string by prefixing the escape
        /// character to backticks, dollar signs and the straight and typographic double quotes that
        /// PowerShell also treats as string delimiters. Null and empty input are returned
        /// unchanged.
        /// </summary>
        private static string EscapePsDoubleQuoted(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            // Backticks are doubled first, so the backticks added by the later replacements are
            // not doubled again. For example, a$b" becomes a`$b`" and a`b becomes a``b.
            return value.Replace("`", "``")
                        .Replace("$", "`$")
                        .Replace("\"", "`\"")
                        .Replace("\u201C", "`\u201C")
                        .Replace("\u201D", "`\u201D")
                        .Replace("\u201E", "`\u201E");
        }
    }
}
