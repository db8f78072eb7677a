/*
 * Implements Get-DpExcMailboxLocationHistory, which lists mailbox location history entries
 * obtained from the capability manager's queryMailboxHistory. In private mode the raw list is
 * written with enumeration, so each item goes down the pipeline as is. Otherwise each entry is
 * copied into an FcmExcMailbox. A non-zero return code is reported afterwards. ProcessRecord has
 * no try/catch, so exceptions raised here propagate out of the cmdlet.
 */
using System.Collections.Generic;
using System.Management.Automation;

using Capability.Contracts.Exchange;
using Capability.Contracts.Common;
using FmCommon = Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using System.Management.Automation.Runspaces;
using Capability.Manager.Exchange;
using Capability.Implementations.Exchange;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    [Cmdlet(VerbsCommon.Get, "DpExcMailboxLocationHistory")]
    public class GetDpExcMailbox : Valmebex.Cmdlets.Base.CmdletBaseG1G2
    {
        private IExcContext GetContext()
        {
            Tm.TraceEnter(Tm.TraceFm);

            IExcContext impl = new ExcContext(base.GetContext());


            Tm.TraceInformation(Tm.TraceFm, string.Format("Context -> {0}", impl));

            Tm.TraceReturn(Tm.TraceFm);

            return impl;
        }

        protected override void ProcessRecord()
        {
            Tm.TraceEnter(Tm.TraceFm);
            base.ProcessRecord();
            ICapabilityManagerExc capMgr = CapabilityManagerExcFactory.CreatePosh();
            capMgr.TraceMMC = this.TraceCallback;
            IExcContext context = this.GetContext();
            context.commonStatusDelegate = new CommonTaskStatus(base.CallbackFromUnmanaged);
            // The returned list is used directly by both branches below.
            List<IExcMailBoxInfoItem> mailboxHistory = capMgr.queryMailboxHistory(context);

            if (context.Private)
            {
                base.WriteObject(mailboxHistory, true);
            }
            else
            {
                // Each history entry becomes one pipeline object, written without enumeration. The
                // raw mailboxTypeRaw value is copied into MailboxType.
                foreach (IExcMailBoxInfoItem item in mailboxHistory)
                {
                    FcmExcMailbox fcmObj = new FcmExcMailbox();
                    fcmObj.MailboxDisplayName = item.mailboxDisplayName;
                    fcmObj.MailboxAlias = item.mailboxAlias;
                    fcmObj.MailboxGUID = item.mailboxGUID;
                    fcmObj.DomainName = item.domainName;
                    fcmObj.ServerName = item.serverName;
                    fcmObj.MailboxType = item.mailboxTypeRaw;
                    fcmObj.DatabaseName = item.databaseName;
                    fcmObj.HistoryTimeStamp = item.historyTimestamp;
                    fcmObj.HistoryVersion = item.historyVersion;
                    base.WriteObject(fcmObj, false);
                }
            }

            // Checked after output, so entries already written stay in the pipeline even when the
            // call reports failure.
            if (context.Status.RC != 0)
            {
                this.HandleErrorReporting(context, ErrorCategory.WriteError);
            }
        }
    }
}
