/*
 * Builds PowerShell command lines as lists of string tokens for recovery-database,
 * mailbox-restore, log-pruning and capacity operations, runs them through InvokePowerShell and
 * turns the returned PSObjects into typed results. Most methods follow the same sequence: trace
 * entry, create a fresh ExcStatus, assemble a cmdlet name and its parameters, append shared or
 * operation-specific parameters, trace the built command, invoke it, convert the output with
 * _ps.GetBaseObjectList, and trace exit. The Get-DpExcPrivateInfo calls pick a function with -name
 * and pass its arguments as a hashtable literal built by string formatting. Values placed inside
 * quoted hashtable strings go through the two escape helpers at the end of the class. Methods that
 * check context.GetCommandOnly store a password-masked copy of the command in context.Command, and
 * run it only when that flag is false.
 */
namespace Capability.Manager.Exchange
{
    using Capability.Contracts.Exchange;
    using Capability.Implementations.Exchange;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using fm.PowerShellSupport;
    using System.Management.Automation;

    public partial class CapabilityManagerExchangePS : ICapabilityManagerExc
    {
        /// <summary>
        /// Every method calls this delegate unconditionally, and the entry trace sits outside each
        /// try block, so it must be set before any method runs; invoking it while null throws a
        /// NullReferenceException to the caller.
        /// </summary>
        public System.Action<object> TraceMMC { set; get; }

        /// <summary>
        /// Query mailbox restore location history
        /// </summary>
        public List<IExcMailBoxInfoItem> queryMailboxHistory(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "queryMailboxHistory"));

            // Created before any work so the caller always gets a list, which stays empty when the
            // context is null, the command fails, only the command text is requested, or no
            // objects come back.
            List<IExcMailBoxInfoItem> returnitems = new List<IExcMailBoxInfoItem>();

            if (context != null)
            {
                try
                {
                    ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
                    List<string> cmd = new List<string>();

                    // Called before any parameter is read from the context, so the parameter
                    // builders below see whatever this call leaves in it.
                    SetTsmPassword(ref context);

                    cmd.Add("Get-DpExcMailboxLocationHistory");
                    cmd.AddRange(GetCmdletParameters_getdpexcmailbox(context));
                    cmd.Add("-Private");

                    // Quoting is applied once to the whole token list after every token is in
                    // place, so the masked copy and the executed command both contain the quoted
                    // values.
                    cmd = new Valmebex.Common.StringUtils().AddPsQuote(cmd);

                    // Only the masked copy is exposed through context.Command and the trace; the
                    // unmasked cmd list is the one actually passed to InvokePowerShell.
                    context.Command = Valmebex.Common.StringUtils.MaskPasswordInCmdletForDisplay(cmd).ToArray();
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", context.Command.ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        List<System.Management.Automation.PSObject> psOj = InvokePowerShell(context, ref status, cmd);
                        if (psOj != null)
                        {
                            // Only objects whose base object converts to ExcMailBoxInfoItem are
                            // kept.
                            var psOut = _ps.GetBaseObjectList<ExcMailBoxInfoItem>(psOj);
                            TraceMMC(string.Format("{0} Found {1} ExcMailBoxInfoItem objects in PS stream", "queryMailboxHistory", psOut.Count));
                            returnitems.AddRange(psOut);
                        }
                    }
                }
                catch (Exception ex)
                {
                    TraceMMC(string.Format("{0} Exception caught: {1}", "queryMailboxHistory", ex.ToString()));
                    // On failure the context status is replaced with a new one carrying RC -1 and
                    // the full exception text; the local status object is not used here.
                    context.Status = new ExcStatus();
                    context.Status.RC = -1;
                    context.Status.Messages.Add(ex.ToString());
                }
            }
            else
            {
                TraceMMC(string.Format("{0} Context is NULL. Doing nothing", "queryMailboxHistory"));
            }

            TraceMMC(string.Format("{0} Exit. Result count: {1}", "queryMailboxHistory", returnitems.Count()));

            return returnitems;
        }
        /// <summary>
        /// Restore mailbox DB into RDB Database
        /// </summary>
        public void restoreMailboxDBintoRDB(IExcContext context, string mailbox, IExcRestoreItem mailboxDB, DateTime backupDate)
        {
            TraceMMC(string.Format("{0} Enter", "restoreMailboxDBintoRDB"));
            // Created outside the try block so the catch handler can still record an exception in
            // it.
            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
            try
            {
                // Assigned before any context field is read, so context.Status is the same object
                // the catch handler writes to; a null context throws here and is recorded as an
                // exception.
                context.Status = status;
                List<string> cmd = new List<string>();
                List<string> cmdInput = new List<string>();

                // Doubled braces are escapes in string.Format, so this token ends in a literal
                // "@{" that opens the hashtable; the closing token below uses the same rule.
                cmd.Add(string.Format("Get-DpExcPrivateInfo -name restoreMailboxDBintoRDB -FunctionParams @{{"));

                // Each optional key is added only when its context value is set, so the hashtable
                // carries just the supplied settings.
                if (!string.IsNullOrEmpty(context.mailboxDestination))
                {
                    cmdInput.Add(string.Format("\"mailboxDestination\" = \"{0}\"", EscapeForPsDoubleQuotes(context.mailboxDestination)));
                }
                if (!string.IsNullOrEmpty(context.backupDate))
                {
                    cmdInput.Add(string.Format("\"backupDate\" = \"{0}\"", EscapeForPsDoubleQuotes(context.backupDate)));
                }
                if (!string.IsNullOrEmpty(context.backupTime))
                {
                    cmdInput.Add(string.Format("\"backupTime\" = \"{0}\"", EscapeForPsDoubleQuotes(context.backupTime)));
                }
                if (context.mailboxFilter != null && context.mailboxFilter.Count > 0)
                {
                    // All filter values become a single comma-separated string, so ["a","b"]
                    // produces "mailboxFilter" = "a,b"; an empty or null filter list adds no key.
                    cmdInput.Add(string.Format("\"mailboxFilter\" = \"{0}\"", string.Join(",", context.mailboxFilter.Select(f => EscapeForPsDoubleQuotes(f)).ToArray())));
                }
                if (!string.IsNullOrEmpty(context.mailboxOrigLocation))
                {
                    cmdInput.Add(string.Format("\"mailboxOrigLocation\" = \"{0}\"", EscapeForPsDoubleQuotes(context.mailboxOrigLocation)));
                }

                // Boolean flags are sent only when true and are rendered by string.Format as
                // "True".
                if (context.MailboxRestoreUnread == true)
                {
                    cmdInput.Add(string.Format("\"mailboxRestoreUnread\" = \"{0}\"", context.MailboxRestoreUnread));
                }
                if (!string.IsNullOrEmpty(context.ClientAccessServer))
                {
                    cmdInput.Add(string.Format("\"clientAccessServer\" = \"{0}\"", EscapeForPsDoubleQuotes(context.ClientAccessServer)));
                }
                if (!string.IsNullOrEmpty(context.TempDbRestorePath))
                {
                    cmdInput.Add(string.Format("\"tempDbrestorePath\" = \"{0}\"", EscapeForPsDoubleQuotes(context.TempDbRestorePath)));
                }
                if (!string.IsNullOrEmpty(context.TempLogRestorePath))
                {
                    cmdInput.Add(string.Format("\"tempLogRestorePath\" = \"{0}\"", EscapeForPsDoubleQuotes(context.TempLogRestorePath)));
                }
                if (!string.IsNullOrEmpty(context.TempMailboxAlias))
                {
                    cmdInput.Add(string.Format("\"tempMailboxAlias\" = \"{0}\"", EscapeForPsDoubleQuotes(context.TempMailboxAlias)));
                }
                if (!string.IsNullOrEmpty(context.DAGNode))
                {
                    cmdInput.Add(string.Format("\"dagNode\" = \"{0}\"", EscapeForPsDoubleQuotes(context.DAGNode)));
                }
                if (context.MountWait == true)
                {
                    cmdInput.Add(string.Format("\"mountWait\" = \"{0}\"", context.MountWait));
                }

                if (!string.IsNullOrEmpty(mailbox))
                {
                    cmdInput.Add(string.Format("\"mailbox\" = \"{0}\"", EscapeForPsDoubleQuotes(mailbox)));
                }

                // Always sent, even when the backup date equals default(DateTime); the text comes
                // from DateTime.ToString() and so follows the current culture's date format.
                cmdInput.Add(string.Format("\"backupDateParam\" = \"{0}\"", EscapeForPsDoubleQuotes(backupDate.ToString())));

                if (mailboxDB != null && !string.IsNullOrEmpty(mailboxDB.BackupLocation))
                {
                    // One entry carries three keys joined by semicolons; Server and DatabaseName
                    // are included even when empty, because a null from the escape helper formats
                    // as an empty string.
                    cmdInput.Add(string.Format("\"backupLocation\" = \"{0}\";\"server\" = \"{1}\";\"databaseName\" = \"{2}\""
                        , EscapeForPsDoubleQuotes(mailboxDB.BackupLocation), EscapeForPsDoubleQuotes(mailboxDB.Server), EscapeForPsDoubleQuotes(mailboxDB.DatabaseName)));
                }

                // Inserts a ";" token between entries but not before the first, so entries A and B
                // become the tokens A ; B inside the braces.
                bool commacmd = false;
                foreach (string item in cmdInput)
                {
                    if (commacmd.Equals(true)) cmd.Add(";");
                    cmd.Add(item);
                    commacmd = true;
                }

                cmd.Add(string.Format("}}"));

                // The shared parameters follow the closing brace, so they become cmdlet parameters
                // rather than hashtable entries. Unlike the methods that check GetCommandOnly,
                // this one always runs the command and does not set context.Command.
                cmd.AddRange(GetCmdletParameters_Common(context));
                TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", cmd.ToArray())));
                InvokePowerShell(context, ref status, cmd);
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "restoreMailboxDBintoRDB", ex.ToString()));
                // The exception is appended to the status that context.Status points to, so the
                // caller sees it there.
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("{0} Exit", "restoreMailboxDBintoRDB"));
        }

        public void removeRDB(bool deleteFile, IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "removeRDB"));

            try
            {
                ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
                List<string> cmd = new List<string>();
                cmd.Add("Get-DpExcPrivateInfo -name removeRDB");
                // The flag only chooses between the literal strings "True" and "False" in the
                // hashtable.
                if (deleteFile.Equals(true))
                {
                    cmd.Add(string.Format("-FunctionParams @{{\"deleteFile\" = \"True\"}}"));
                }
                else
                {
                    cmd.Add(string.Format("-FunctionParams @{{\"deleteFile\" = \"False\"}}"));
                }
                cmd.AddRange(GetCmdletParameters_Common(context));
                TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", cmd.ToArray())));
                InvokePowerShell(context, ref status, cmd);
            }
            catch (Exception ex)
            {
                // Exceptions are only traced; the method returns nothing and writes nothing to the
                // context itself.
                TraceMMC(string.Format("{0} Exception caught: {1}", "removeRDB", ex.ToString()));
            }
            TraceMMC(string.Format("{0} Exit. ", "removeRDB"));
        }

        public List<Valmebex.Mapi.Mailbox> getRDBMailboxes(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "getRDBMailboxes"));

            // Stays empty when the command fails or returns null, so callers cannot tell an error
            // from a database with no mailboxes.
            List<Valmebex.Mapi.Mailbox> returnitems = new List<Valmebex.Mapi.Mailbox>();

            try
            {
                ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
                List<string> cmd = new List<string>();
                cmd.Add("Get-DpExcPrivateInfo -name getRDBMailboxes");
                cmd.AddRange(GetCmdletParameters_Common(context));
                TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", cmd.ToArray())));

                List<System.Management.Automation.PSObject> psOj = InvokePowerShell(context, ref status, cmd);
                if (psOj != null)
                {
                    // Only objects whose base object converts to Valmebex.Mapi.Mailbox are kept.
                    var psOut = _ps.GetBaseObjectList<Valmebex.Mapi.Mailbox>(psOj);
                    TraceMMC(string.Format("{0} Found {1} Fm.Mapi.Mailbox objects in PS stream", "getRDBMailboxes", psOut.Count));
                    returnitems.AddRange(psOut);
                }
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "getRDBMailboxes", ex.ToString()));
            }

            TraceMMC(string.Format("{0} Exit. Result count: {1}", "getRDBMailboxes", returnitems.Count()));

            return returnitems;
        }
        /// <summary>
        ///  Prune Log Files
        /// </summary>
        public int pruneLogFile(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "pruneLogFile"));

            // Declared outside the try block so the return statement and the exit trace can read
            // it after a caught exception.
            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };

            try
            {
                // With a null context nothing is built or run and the method returns 0.
                if (context != null)
                {
                    context.Status = status;

                    List<string> cmd = new List<string>();

                    cmd.Add("Get-DpExcPrivateInfo");
                    cmd.Add(string.Format("-Name {0}", "PiPruneLog"));
                    // Builds a single-quoted hashtable; for log file C:\logs\x.log and 30
                    // retention days it yields
                    // @{'PiParamLogFile'='C:\logs\x.log';'PiParamLogRetentionDays'='30'}. A quote
                    // in the path, as in O'Brien, is doubled to O''Brien.
                    string PiParams = string.Format("@{{'{0}'='{1}';'{2}'='{3}'}}", "PiParamLogFile", EscapeForPsSingleQuotes(context.LogFile), "PiParamLogRetentionDays", context.LogRetentionDays);
                    cmd.Add(string.Format("-FunctionParams {0}", PiParams));

                    if (!string.IsNullOrEmpty(context.TraceFile))
                    {
                        // Trace options are added only when set, each value quoted on its own
                        // because this method does not pass the whole list through AddPsQuote.
                        cmd.Add(string.Format("-TraceFile {0}", new Valmebex.Common.StringUtils().AddPsQuote(context.TraceFile)));
                    }
                    if (!string.IsNullOrEmpty(context.TraceFlags))
                    {
                        cmd.Add(string.Format("-TraceFlags {0}", new Valmebex.Common.StringUtils().AddPsQuote(context.TraceFlags)));
                    }

                    context.Command = Valmebex.Common.StringUtils.MaskPasswordInCmdletForDisplay(cmd).ToArray();
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", context.Command.ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        // Execute the functions
                        List<System.Management.Automation.PSObject> psOj = InvokePowerShell(context, ref status, cmd);
                        // This operation is expected to produce no pipeline output; any objects
                        // returned are only traced and otherwise ignored.
                        if (psOj != null && psOj.Count > 0)
                        {
                            TraceMMC(string.Format("Unexpected objects returned from powershell in {0}", "pruneLogFile"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "pruneLogFile", status == null ? -1 : status.RC));

            // The return code is whatever InvokePowerShell or AddExceptionToStatus left in the
            // status, and stays 0 if nothing changed it.
            return status.RC;
        }

        /// <summary>
        /// Get RDB name
        /// </summary>
        public string getRDBName(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "getRDBName"));

            // Returned unchanged when the command fails or produces no objects, so an empty string
            // means no name was obtained.
            string returnValus = string.Empty;

            try
            {
                ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
                List<string> cmd = new List<string>();
                cmd.Add("Get-DpExcPrivateInfo -name getRDBName");
                cmd.AddRange(GetCmdletParameters_Common(context));
                TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", cmd.ToArray())));

                List<System.Management.Automation.PSObject> psOj = InvokePowerShell(context, ref status, cmd);
                if (psOj != null)
                {
                    // Only the first object in the output is used, through its ToString(); any
                    // further objects are ignored.
                    foreach (dynamic item in psOj)
                    {
                        returnValus = item.ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "getRDBName", ex.ToString()));
            }

            TraceMMC(string.Format("{0} Exit. rdbName:{1}", "getRDBName", returnValus));

            return returnValus;
        }

        public string getRDBPath(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "getRDBPath"));

            // Same contract as getRDBName: an empty string when nothing came back or an exception
            // was caught.
            string returnValus = string.Empty;

            try
            {
                ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
                List<string> cmd = new List<string>();
                cmd.Add("Get-DpExcPrivateInfo -name getRDBPath");
                cmd.AddRange(GetCmdletParameters_Common(context));
                TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", cmd.ToArray())));

                List<System.Management.Automation.PSObject> psOj = InvokePowerShell(context, ref status, cmd);
                if (psOj != null)
                {
                    // Takes the first output object's text as the path and stops.
                    foreach (dynamic item in psOj)
                    {
                        returnValus = item.ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "getRDBPath", ex.ToString()));
            }

            TraceMMC(string.Format("{0} Exit. rdbPath:{1}", "getRDBPath", returnValus));

            return returnValus;
        }

        public string getPersonalizedServer(string mailboxGuid, IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "getPersonalizedServer"));

            string returnValus = string.Empty;

            try
            {
                ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
                List<string> cmd = new List<string>();
                // The GUID is escaped because it goes inside a double-quoted hashtable value; a
                // null GUID formats as an empty value.
                cmd.Add(string.Format("Get-DpExcPrivateInfo -name getPersonalizedServer -FunctionParams @{{\"mailboxGuid\" = \"{0}\"}}", EscapeForPsDoubleQuotes(mailboxGuid)));
                cmd.AddRange(GetCmdletParameters_Common(context));
                TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", cmd.ToArray())));

                List<System.Management.Automation.PSObject> psOj = InvokePowerShell(context, ref status, cmd);
                if (psOj != null)
                {
                    // The first output object's text is taken as the server name.
                    foreach (dynamic item in psOj)
                    {
                        returnValus = item.ToString();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "getPersonalizedServer", ex.ToString()));
            }

            TraceMMC(string.Format("{0} Exit. personalizedServer:{1}", "getPersonalizedServer", returnValus));

            return returnValus;
        }

        /// <summary>
        /// Perform BatchMailboxRestore
        /// </summary>
        public int BatchMailboxRestore(IExcContext context)
        {
            TraceMMC(string.Format("{0} Enter", "BatchMailboxRestore"));

            if (context != null)
            {
                try
                {
                    ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
                    List<string> cmd = new List<string>();

                    // Runs before the batch parameters are built, so those parameters read the
                    // context as this call leaves it.
                    SetTsmPassword(ref context);

                    cmd.Add("Restore-DpExcMailbox");
                    // The mailbox list goes in without escaping; it is quoted only by the
                    // AddPsQuote pass over the whole token list below.
                    cmd.Add(string.Format("-Name {0}", context.mailboxList));
                    cmd.AddRange(GetCmdletParameters_BatchMailboxRestore(context));

                    cmd.Add("-Private");

                    cmd = new Valmebex.Common.StringUtils().AddPsQuote(cmd);

                    context.Command = Valmebex.Common.StringUtils.MaskPasswordInCmdletForDisplay(cmd).ToArray();
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", context.Command.ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        // Output objects are not read; the result is reported only through the
                        // return code.
                        InvokePowerShell(context, ref status, cmd);
                    }

                }
                catch (Exception ex)
                {
                    TraceMMC(string.Format("{0} Exception caught: {1}", "BatchMailboxRestore", ex.ToString()));
                    // On failure the context status is replaced with one carrying RC -1 and the
                    // exception text, which the return statement then reports.
                    context.Status = new ExcStatus();
                    context.Status.RC = -1;
                    context.Status.Messages.Add(ex.ToString());
                }
            }
            else
            {
                TraceMMC(string.Format("{0} Context is NULL. Doing nothing", "BatchMailboxRestore"));
            }

            TraceMMC(string.Format("{0} Exit", "BatchMailboxRestore"));

            // Returns -1 for a null context. Otherwise it returns the RC stored on context.Status,
            // not the local status passed to InvokePowerShell.
            return context == null ? -1 : context.Status.RC;
        }
        /// <summary>
        /// Get Exchange Managed Capacity 
        /// </summary>
        public Capability.Contracts.Common.ICommonManagedCapacity GetExcManagedCapacity(IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "GetExcManagedCapacity"));

            ExcStatus status = new ExcStatus() { RC = 0, Messages = new List<string>() };
            // The default result has an empty item list, so the caller gets a non-null object even
            // when the context is null, only the command is requested, or nothing is returned.
            Capability.Implementations.Common.CommonManagedCapacity returnitem = new Capability.Implementations.Common.CommonManagedCapacity() { ManagedCapacity = new List<Capability.Contracts.Common.ICommonManagedCapacityItem>() };

            try
            {
                if (context != null)
                {
                    // Assigned before the command is built so the status given to the caller is
                    // the same object the catch handler writes to.
                    context.Status = status;

                    List<string> cmd = new List<string>();

                    SetTsmPassword(ref context);

                    cmd.Add("Get-DpExcManagedCapacity -private");
                    cmd.AddRange(GetCmdletParameters_ManagedCapacity(context));

                    cmd = new Valmebex.Common.StringUtils().AddPsQuote(cmd);

                    // Unlike the other builders in this class, the constructed command is not
                    // traced here.
                    context.Command = Valmebex.Common.StringUtils.MaskPasswordInCmdletForDisplay(cmd).ToArray();

                    if (!context.GetCommandOnly)
                    {
                        // Execute the functions
                        List<System.Management.Automation.PSObject> psOj = InvokePowerShell(context, ref status, cmd);

                        // Deal with outputs
                        var psOut = _ps.GetBaseObjectList<Capability.Implementations.Common.CommonManagedCapacity>(psOj);
                        if (psOut != null && psOut.Count > 0)
                        {
                            // The first CommonManagedCapacity object in the stream becomes the
                            // result, and any later ones are ignored.
                            returnitem = psOut[0];

                            // Item objects are read from the same output stream; when any are
                            // found they replace the result's list, otherwise the list from the
                            // first object is kept.
                            var psOutMsg = _ps.GetBaseObjectList<Capability.Implementations.Common.CommonManagedCapacityItem>(psOj);
                            if (psOutMsg != null && psOutMsg.Count > 0)
                            {
                                returnitem.ManagedCapacity = new List<Capability.Contracts.Common.ICommonManagedCapacityItem>();
                                returnitem.ManagedCapacity.AddRange(psOutMsg);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception goes into the status that context.Status points to. The method
                // still returns the default or partly filled result.
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}", "GetExcManagedCapacity", status == null ? -1 : status.RC));

            return returnitem;
        }

        /// <summary>
        /// Escapes text for a PowerShell double-quoted string. The backtick is doubled first so the
        /// backticks added for quotes and dollar signs are not doubled again; a"b$c becomes
        /// a`"b`$c. Null stays null and formats as empty text.
        /// </summary>
        private static string EscapeForPsDoubleQuotes(string value)
        {
            if (value == null) return null;
            return value.Replace("`", "``").Replace("\"", "`\"").Replace("$", "`$");
        }

        /// <summary>
        /// Escapes text for a PowerShell single-quoted string by doubling each single quote, the
        /// only character special there; null stays null.
        /// </summary>
        private static string EscapeForPsSingleQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
