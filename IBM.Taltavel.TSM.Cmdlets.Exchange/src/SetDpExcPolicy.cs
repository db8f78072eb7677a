/*
 * Implements the Set-DpExcPolicy cmdlet. It wraps the base context in an ExcContext, routes status
 * callbacks to CallbackFromUnmanaged and calls UpdateFcmPolicyInfo on a manager from
 * CapabilityManagerExcFactory.CreatePosh. A nonzero RC is sent to HandleErrorReporting, and
 * exceptions are written as non-terminating InvalidResult errors.
 */
using System;
using System.Management.Automation;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;
using Valmebex.Cmdlets.Base;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    [Cmdlet(VerbsCommon.Set, "DpExcPolicy")]
    public class SetDpExcPolicy : CmdletBase_CommonSetPolicy
    {
        /// <summary>
        /// <see cref="CmdletBase.GetContext"/>
        /// </summary>
        private IExcContext GetContext()
        {
            IExcContext context = new ExcContext(base.GetContext());
            return context;
        }

        protected override void ProcessRecord()
        {
            string cmdName = "Set-DpExcPolicy";
            try
            {
                base.ProcessRecord();
                IExcContext excContext = this.GetContext();
                // Set before UpdateFcmPolicyInfo so that callbacks raised while the update runs
                // reach CallbackFromUnmanaged.
                excContext.commonStatusDelegate = new CommonTaskStatus(CallbackFromUnmanaged);
                ICapabilityManagerExc credentialManager = CapabilityManagerExcFactory.CreatePosh();
                IExcStatus opstatus = credentialManager.UpdateFcmPolicyInfo(excContext);
                if (opstatus.RC != 0)
                {
                    // Error handling with calling function Name.
                    HandleErrorReporting(excContext, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception ex)
            {
                // Because WriteError is non-terminating, a failure on one input record does not
                // stop processing of the next.
                WriteError(new ErrorRecord(ex, cmdName, ErrorCategory.InvalidResult, null));
            }
        }
    }
}
