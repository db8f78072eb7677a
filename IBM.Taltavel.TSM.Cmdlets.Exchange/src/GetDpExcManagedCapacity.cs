/*
 * Implements Get-DpExcManagedCapacity, which reports how much storage Exchange data protection
 * manages. The capability manager's GetExcManagedCapacity returns a total plus per-volume items.
 * In private mode the raw result and its items are written. Otherwise, on success, either a single
 * total object or one detail object per volume is written, depending on the Detailed switch.
 * Status failures and exceptions are turned into PowerShell errors.
 */
using System;
using System.Management.Automation;

using Capability.Contracts.Exchange;
using Capability.Contracts.Common;
using FmCommon = Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Capability.Manager.Exchange;
using Capability.Implementations.Exchange;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    [Cmdlet(VerbsCommon.Get, "DpExcManagedCapacity")]
    public class GetDpExcManagedCapacity : Valmebex.Cmdlets.Base.CmdletBase_CommonGetManagedCapacity
    {
        private IExcContext GetContext()
        {
            IExcContext impl = new ExcContext(base.GetContext());
            return impl;
        }

        protected override void ProcessRecord()
        {
            const String CmdAlias = "Get-GetDpExcManagedCapacity";

            try
            {
                base.ProcessRecord();
                ICapabilityManagerExc capMgr = CapabilityManagerExcFactory.CreatePosh();
                IExcContext context = this.GetContext();
                context.commonStatusDelegate = new CommonTaskStatus(base.CallbackFromUnmanaged);
                ICommonManagedCapacity result = capMgr.GetExcManagedCapacity(context);
                // Private mode first writes the result object whole, then writes each
                // ManagedCapacity item separately because enumeration is on.
                if (context.Private)
                {
                    base.WriteObject(result, false);
                    base.WriteObject(result.ManagedCapacity, true);
                }
                else if (context.Status.RC == 0)
                {
                    // Detailed is not declared in this class. Without it, only the total is
                    // output.
                    if (!Detailed.IsPresent)
                    {
                        FcmExcManagedCapacity fcmExcManagedCapacity = new FcmExcManagedCapacity();
                        // Capacities are output as strings. For example, a Total of 1073741824
                        // appears as "1073741824".
                        fcmExcManagedCapacity.TotalManagedCapacity = result.Total.ToString();
                        base.WriteObject(fcmExcManagedCapacity, false);
                    }
                    else
                    {
                        // With -Detailed, one object is written per capacity item, mapping Bytes
                        // to ManagedCapacity and Name to Volume.
                        foreach (ICommonManagedCapacityItem item in result.ManagedCapacity)
                        {
                            FcmExcManagedCapacityDetails fcmExcMcdObject = new FcmExcManagedCapacityDetails();
                            fcmExcMcdObject.ManagedCapacity = item.Bytes.ToString();
                            fcmExcMcdObject.Volume = item.Name;
                            base.WriteObject(fcmExcMcdObject, false);
                        }
                    }
                }
                if (context.Status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.WriteError);
                }
            }
            catch (Exception e)
            {
                base.WriteError(new ErrorRecord(e, CmdAlias, ErrorCategory.InvalidArgument, null));
            }
        }
    }
}
