/*
 * Implements Get-DpExcPolicy. It builds an IExcContext whose Policy carries the requested name,
 * asks the manager from CapabilityManagerExcFactory.CreatePosh for matching policy records, and
 * writes them out. When the context's Private flag is set, the raw ITsmFcmPolicyInfo list is
 * enumerated to the pipeline; otherwise each item is mapped to an FcmExcPolicy. The result code is
 * read from excContext.Status only after the output has been written.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Implementations.Common;
using Capability.Implementations.Exchange;
using Capability.Manager.Exchange;
using Valmebex.Cmdlets.Base;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    [Cmdlet(VerbsCommon.Get, "DpExcPolicy")]
    public class GetDpExcPolicy : CmdletBaseG1G2
    {
        [Parameter(Mandatory = false, Position = 0)]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// Name stays "*" unless the caller binds it, and ValidateNotNullOrEmpty rejects a bound
        /// null or empty value, so through binding the PolicyName sent is never empty.
        /// </summary>
        public GetDpExcPolicy()
        {
            Name = "*";
        }

        /// <summary>
        /// <see cref="CmdletBase.GetContext"/>
        /// </summary>
        private IExcContext GetContext()
        {
            IExcContext context = new ExcContext(base.GetContext());
            context.Policy = new TsmFcmPolicyInfo() { PolicyName = this.Name };
            return context;
        }

        protected override void ProcessRecord()
        {
            string cmdName = "Get-DpExcPolicy";
            try
            {
                base.ProcessRecord();
                IExcContext excContext = this.GetContext();
                excContext.commonStatusDelegate = new CommonTaskStatus(CallbackFromUnmanaged);
                ICapabilityManagerExc credentialManager = CapabilityManagerExcFactory.CreatePosh();
                List<ITsmFcmPolicyInfo> PolicyDetails = credentialManager.GetFcmTsmPolicyInfo(excContext);
                if (excContext.Private)
                {
                    // The second argument true enumerates the list, writing each item as its own
                    // pipeline object.
                    WriteObject(PolicyDetails, true);
                }
                else
                {
                    if (PolicyDetails != null)
                    {
                        foreach (ITsmFcmPolicyInfo item in PolicyDetails)
                        {
                            // PolicyVersions fills NumberOfSnapshotsToKeep and PolicyDays fills
                            // NumberOfDaysToRetainSnapshot, with the strings copied unchanged.
                            FcmExcPolicy policy = new FcmExcPolicy();
                            policy.PolicyName = item.PolicyName;
                            policy.NumberOfSnapshotsToKeep = item.PolicyVersions;
                            policy.NumberOfDaysToRetainSnapshot = item.PolicyDays;
                            WriteObject(policy, false);
                        }
                    }
                }

                // GetFcmTsmPolicyInfo returns a list rather than a status, so the result code is
                // taken from the context; objects already written stay in the output even when RC
                // is nonzero.
                if (excContext.Status.RC != 0)
                {
                    // Error handling with calling function Name.
                    HandleErrorReporting(excContext, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(ex, cmdName, ErrorCategory.InvalidResult, null));
            }
        }
    }
}
