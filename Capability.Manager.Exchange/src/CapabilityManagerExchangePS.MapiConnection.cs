/*
 * Fetches MAPI connection details and the current user's mailbox details by building a
 * Get-DpExcPrivateInfo command, appending the common parameters taken from the context, running it
 * through InvokePowerShell and copying properties of the first returned object into the caller's
 * ref arguments. Both public methods catch and trace every exception without rethrowing, so on
 * failure or empty output the ref arguments keep their incoming values, or stay partly updated if
 * a cast fails midway. EscapePowerShellString backtick-escapes characters before a caller-supplied
 * server name is embedded in a double-quoted PowerShell string.
 */
using Capability.Contracts.Exchange;
using Capability.Contracts.Common;
using Capability.Implementations.Common;
using Capability.Implementations.Exchange;
using DpExcEngine;
using FmResM = Valmebex.Resources.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Resources;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;

namespace Capability.Manager.Exchange
{
    #region PS
    /// <summary>
    /// CapabilityManager part of data capability layer for interaction with Exchange
    /// Contains methods that specifically uses PowerShell
    /// </summary>
    public partial class CapabilityManagerExchangePS : ICapabilityManagerExc
    {
        #region getMAPIConnectionInfo
        public void getMAPIConnectionInfo(ref IExcVersion ver, ref string profileServer, ref string mailboxDN, ref string mailboxAlias, IExcContext context)
        {
            TraceMMC(string.Format("Enter={0} Profileserver={1} MailboxDN={2} MailboxAlias={3}", "getMAPIConnectionInfo()", profileServer, mailboxDN, mailboxAlias));

            try
            {
                //1. prepare cmdlet to execution
                ExcStatus excStatus = new ExcStatus() { RC=0, Messages = new List<string>()};
                List<string> cmdletPipeline = new List<string>();
                // A null or empty server lets the cmdlet use the local profile server name.
                // Otherwise the name goes into a hashtable literal, and the doubled braces in the
                // format string produce the literal braces.
                if (string.IsNullOrEmpty(profileServer)) //preBuild cmdlet (use local profileServerName)
                    cmdletPipeline.Add("Get-DpExcPrivateInfo -name getMAPIConnectionInfo");
                else //preBuild cmdlet (use given profileServerName)
                    cmdletPipeline.Add(string.Format("Get-DpExcPrivateInfo -name getMAPIConnectionInfo -FunctionParams @{{\"profileServerName\" = \"{0}\"}}", EscapePowerShellString(profileServer)));

                //add mandatory paramameters
                cmdletPipeline.AddRange(GetCmdletParameters_Common(context));
                
                TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdletPipeline.ToArray())));

                //2. execute cmdlet
                List<PSObject> psOutputCollection = InvokePowerShell(context, ref excStatus, cmdletPipeline);

                //3. return
                if (psOutputCollection != null)
                {
                    // Only the first output object is read, because of the break below. The casts
                    // through dynamic fail at runtime if a property is missing or has another
                    // type. Such an exception is caught below, and any fields already assigned
                    // keep their new values.
                    foreach (dynamic item in psOutputCollection)
                    {
                        profileServer = (string)item.profileServerName;
                        mailboxDN = (string)item.mailboxDN;
                        mailboxAlias = (string)item.mailboxAlias;
                        // ver must be non-null here. Otherwise the exception is thrown after the
                        // three string arguments have already been overwritten.
                        ver.level = (short)item.Exc_level;
                        ver.modification = (short)item.Exc_modification;
                        ver.release = (short)item.Exc_release;
                        ver.version = (short)item.Exc_version;

                        TraceMMC(string.Format("{0}() Server:{1} MailboxDN:{2} MailboxAlias:{3} ExcVersion:{4}.{5}.{6}.{7}", "getMAPIConnectionInfo()", profileServer, mailboxDN, mailboxAlias,
                        ver.level, ver.modification, ver.release, ver.version));
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is only traced. The caller gets no status and cannot tell an error
                // apart from empty output.
                TraceMMC(string.Format("{0} Exception caught: {1}", "getMAPIConnectionInfo()", e.ToString()));
            }

            TraceMMC(string.Format("{0} Exit.", "getMAPIConnectionInfo()"));
            return;
        }
        #endregion getMAPIConnectionInfo

        public void getCurUserMailbox(ref string profileServer, ref string mailboxAlias, ref string databaseName, ref string databaseStatus, IExcContext context)
        {
            TraceMMC($"Enter={"getCurUserMailbox()"} profileServer={profileServer} mailboxAlias={mailboxAlias} databaseName={databaseName} databaseStatus={databaseStatus}");

            try
            {
                //1. prepare cmdlet to execution
                ExcStatus excStatus = new ExcStatus() { RC = 0, Messages = new List<string>() };
                List<string> cmdletPipeline = new List<string>();

                // Unlike getMAPIConnectionInfo, no caller value is sent, so the incoming ref
                // values are used only for tracing.
                cmdletPipeline.Add("Get-DpExcPrivateInfo -name getCurUserMailbox");

                //add mandatory paramameters
                cmdletPipeline.AddRange(GetCmdletParameters_Common(context));

                TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdletPipeline.ToArray())));

                //2. execute cmdlet
                List<PSObject> psOutputCollection = InvokePowerShell(context, ref excStatus, cmdletPipeline);

                //3. return
                if (psOutputCollection != null)
                {
                    foreach (dynamic item in psOutputCollection)
                    {
                        // Reads the property profileServer here, whereas getMAPIConnectionInfo
                        // reads profileServerName from its output.
                        profileServer = (string)item.profileServer;
                        mailboxAlias = (string)item.mailboxAlias;
                        databaseName  = (string)item.databaseName;
                        databaseStatus = (string)item.databaseStatus;
                        
                        TraceMMC(string.Format("{0}() profileServer={1} mailboxAlias={2} databaseName={3} databaseStatus={4}", "getCurUserMailbox()", profileServer, mailboxAlias, databaseName, databaseStatus));
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "getCurUserMailbox()", e.ToString()));
            }

            TraceMMC(string.Format("{0} Exit.", "getCurUserMailbox()"));
            return;
        }

        /// <summary>
        /// Escapes a value for use inside a double-quoted PowerShell string
        /// </summary>
        private static string EscapePowerShellString(string value)
        {
            // A null value is returned unchanged, so the format call that uses it inserts an empty
            // string.
            if (value == null) return value;
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                // Each backtick, dollar sign or double quote gets a backtick in front, so a"b$c
                // becomes a`"b`$c and cannot end the string or start variable expansion. The curly
                // quote characters are escaped too, because PowerShell also treats them as
                // double-quote delimiters.
                if (c == '`' || c == '$' || c == '"' || c == '\u201C' || c == '\u201D' || c == '\u201E')
                    sb.Append('`');
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
    #endregion PS
}
