/*
 * PowerShell cmdlet that queries Exchange server information through a capability manager and
 * writes it to the pipeline. For each record it runs the base processing, creates the manager,
 * wraps the base context in an Exchange context and asks for the info item. A private context gets
 * the raw item. Otherwise a successful result is flattened into an FcmExcangInfo with a combined
 * version string. A nonzero return code is reported through HandleErrorReporting, and any
 * exception becomes an error record.
 */
using Valmebex.Cmdlets.Base;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;
using Valmebex.Diagnostics.Tracing;
using System;
using System.Management.Automation;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    [Cmdlet("Get", "DpExcInformation")]
    public class GetDpExcInformation : CmdletBaseG1
    {
        private IExcContext GetContext()
        {
            Tm.TraceEnter(Tm.TraceFm);
            // The base context is wrapped in an ExcContext, and its string form is traced.
            IExcContext context = new ExcContext(base.GetContext());
            Tm.TraceInformation(Tm.TraceFm, string.Format("Context -> {0}", context));
            Tm.TraceReturn(Tm.TraceFm);
            return context;
        }

        protected override void ProcessRecord()
        {
            const string commandName = "Get-DpExcInformation";
            try
            {
                base.ProcessRecord();
                ICapabilityManagerExc excMgr = CapabilityManagerExcFactory.CreatePosh();
                IExcContext excCtx = GetContext();
                IExcInfoItem excInfo = excMgr.GetExchangeInfo(excCtx);
                // Private is read through the IContext interface, so the cast is needed on the
                // Exchange context.
                if (((IContext)excCtx).Private)
                {
                    WriteObject(excInfo, true);
                }
                else
                {
                    if (excCtx.Status.RC == 0)
                    {
                        // The version fields are joined with dots and followed by the name in
                        // brackets, e.g. 15, 1, 2507, 6 and "EX1" give "15.1.2507.6   (EX1)".
                        FcmExcangInfo keyValues = new FcmExcangInfo()
                        {
                            DomainName = excInfo.DomainName,
                            ExchangeServerVersion = string.Format("{0}.{1}.{2}.{3}   ({4})", excInfo.ExcVersion.version, excInfo.ExcVersion.release, excInfo.ExcVersion.level, excInfo.ExcVersion.modification, excInfo.ExcName),
                            LocalDSMAgentNode = excInfo.VSS_LocalDSMAgentNode,
                            RemoteDSMAgentNode = excInfo.VSS_RemoteDSMAgentNode,
                            SelectableComponents = excInfo.VSS_SelectableComponents,
                            ServerName = excInfo.ServerName,
                            WriterName = excInfo.VSS_WriterName,
                            WriterStatus = excInfo.VSS_WriterStatus
                        };
                        WriteObject(keyValues, true);
                    }
                }

                // This check runs after either branch, so a private caller can receive the raw
                // item and an error report.
                if (excCtx.Status.RC != 0)
                {
                    HandleErrorReporting(excCtx, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception e)
            {
                // WriteError does not terminate the pipeline, so later records are still processed
                // after a failure.
                WriteError(new ErrorRecord(e, commandName, ErrorCategory.InvalidResult, null));
            }
        }
    }
}
