/*
 * Looks up a mailbox's distinguished names by building a PowerShell command as a list of tokens,
 * running it, and copying the first usable result back into the caller's mailbox. The mailbox is
 * identified by Guid, or by Alias when no Guid is set. Each value is escaped for a double-quoted
 * PowerShell string. Exceptions are traced and not rethrown.
 */
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Mapi;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Capability.Manager.Exchange
{
    public partial class CapabilityManagerExchangePS : ICapabilityManagerExc
    {
        public void getMailboxDN(ref Mailbox mailbox, IExcContext context)
        {
            TraceMMC(string.Format("Enter={0}", "getMailboxDN"));
            try
            {
                var status = new ExcStatus() { RC = 0, Messages = new List<string>() };
                var cmdlet = new List<string>();
                cmdlet.Add(string.Format("Get-DpExcPrivateInfo -name getMailboxDN -FunctionParams @{{"));
                // Guid takes priority over Alias; if both are empty, the hashtable is sent empty.
                if (!string.IsNullOrEmpty(mailbox.Guid))
                {
                    cmdlet.Add(string.Format("\"Guid\" = \"{0}\"", EscapeDoubleQuoted(mailbox.Guid)));
                }
                else if (!string.IsNullOrEmpty(mailbox.Alias))
                {
                    cmdlet.Add(string.Format("\"Alias\" = \"{0}\"", EscapeDoubleQuoted(mailbox.Alias)));
                }
                cmdlet.Add(string.Format("}}"));
                cmdlet.AddRange(GetCmdletParameters_Common(context));
                TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", cmdlet.ToArray())));

                var outputPso = InvokePowerShell(context, ref status, cmdlet);

                if (outputPso != null)
                {
                    foreach (dynamic item in outputPso)
                    {
                        // Only an item with both MailboxDN and ServerDN set is accepted; the first
                        // one overwrites all four fields, Alias and Guid included.
                        if (!string.IsNullOrEmpty(item.MailboxDN) && !string.IsNullOrEmpty(item.ServerDN))
                        {
                            mailbox.Alias = (string)item.Alias;
                            mailbox.MailboxDN = (string)item.MailboxDN;
                            mailbox.ServerDN = (string)item.ServerDN;
                            mailbox.Guid = (string)item.Guid;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMMC(string.Format("{0} Exception caught: {1}", "getMailboxDN", ex.ToString()));
            }

            TraceMMC(string.Format("{0} Exit. mailbox : {1}", "getMailboxDN", mailbox.ToString()));
            return;
        }

        private static string EscapeDoubleQuoted(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Prefixes each backtick, dollar sign, straight or typographic double quote with a
            // backtick, PowerShell's escape character, so a"b becomes a`"b.
            return Regex.Replace(value, "[`\"$\u201C\u201D\u201E]", "`$0");
        }
    }
}
