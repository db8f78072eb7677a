/*
 * Implements Get-DpExcConnection, which reports the data-protection server connection details for
 * Exchange. ProcessRecord builds a traced context, attaches both the trace and status callbacks,
 * and asks the capability manager for the connection information. In private mode the raw result
 * is written. Otherwise, and only on success, the result is written as an FcmExcConnection.
 * Failures are reported from context.Status, and exceptions become WriteError records.
 */
using System;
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
    [Cmdlet(VerbsCommon.Get, "DpExcConnection")]
    public class GetDpExcConnection : Valmebex.Cmdlets.Base.CmdletBaseG1G2
    {
        #region Private methods

        private IExcContext GetContext()
        {
            // Entry and return are traced around context creation, and the built context is logged
            // by its string form for diagnostics.
            Tm.TraceEnter(Tm.TraceFm);

            IExcContext impl = new ExcContext(base.GetContext());


            Tm.TraceInformation(Tm.TraceFm, string.Format("Context -> {0}", impl));

            Tm.TraceReturn(Tm.TraceFm);

            return impl;
        }

        protected override void ProcessRecord()
        {
            Tm.TraceEnter(Tm.TraceFm);
            const String CmdAlias = "Get-DpExcConnection";

            try
            {
                base.ProcessRecord();

                ICapabilityManagerExc capMgr = CapabilityManagerExcFactory.CreatePosh();
                // Routes the manager's trace output back through this cmdlet's TraceCallback.
                capMgr.TraceMMC = this.TraceCallback;

                IExcContext context = this.GetContext();
                context.commonStatusDelegate = new CommonTaskStatus(base.CallbackFromUnmanaged);
                Tm.TraceInformation(Tm.TraceFm, "Calling GetFcmTsmConnectionInformation");
                ITsmConnectionInfo result = capMgr.GetFcmTsmConnectionInformation(context);
                // In private mode the raw result is written whatever the return code is. With
                // enumerate set to true, PowerShell unrolls it if it is a collection.
                if (context.Private)
                {
                    base.WriteObject(result, true);
                }
                else if (context.Status.RC == 0)
                {
                    // Renames fields for display, for example DefaultMgmtClass becomes
                    // DefaultManagementClass and ServerNetworkHostName becomes
                    // NetWorkHostNameofServer.
                    FcmExcConnection obj = new FcmExcConnection
                    {
                          ActivePolicySet = result.ActivePolicySet,
                          CompressionMode = result.CompressionMode,
                          DefaultManagementClass = result.DefaultMgmtClass,
                          DomainName = result.DomainName,
                          NetWorkHostNameofServer = result.ServerNetworkHostName,
                          Nodename = result.Nodename,
                          ServerName = result.ServerName,
                          ServerType = result.ServerType,
                          ServerVersion = result.ServerVersion,
                          TSMAPIVersion = result.TsmApiVersion
                    };
                    base.WriteObject(obj);
                }

                // Runs on both paths, so a failed call in private mode is still reported after the
                // raw result has been written.
                if (context.Status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.WriteError);
                }
            }
            catch (Exception e)
            {
                base.WriteError(new ErrorRecord(e, CmdAlias, ErrorCategory.WriteError, null));
            }

            Tm.TraceReturn(Tm.TraceFm);

        }
        #endregion
    }
}
