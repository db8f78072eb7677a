/*
 * Base for changing a policy: it sends two TsmFcmPolicyInfo objects on the context, Policy naming
 * the existing policy and newPolicy carrying only the changes the caller gave. Retention values
 * are checked by pattern at binding time, and the option file is set from this class's own
 * TsmOptFile parameter on top of the CmdletBaseG1G2 context.
 */
using System;
using System.Management.Automation;

using Valmebex.Common;

using Capability.Contracts.Common;
using Capability.Implementations.Common;

namespace Valmebex.Cmdlets.Base
{
    /// <summary>
    /// implements common part of Set-
    /// </summary>
    public class CmdletBase_CommonSetPolicy : CmdletBaseG1G2
    {
        [Parameter(Mandatory = true, Position = 0)]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }
        /// <summary>
        /// The new name of the policy to use when updating the policy.
        /// </summary>
        [Parameter(Mandatory = false, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string NewName { get; set; }
        /// <summary>
        /// Accepts 1 to 9999 without a leading zero, or NoLimit; "0" and "05" are rejected.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        [ValidatePattern("^([1-9]\\d{0,3}|NoLimit)$")]
        public string VersRetain { get; set; }

        /// <summary>
        /// Accepts one to four digits including 0 and leading zeros, e.g. "0" or "0030", or
        /// NoLimit.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [ValidatePattern("^(\\d{1,4}|NoLimit)$")]
        [Parameter(Mandatory = false)]
        public string DaysRetain { get; set; }

        /// <summary>
        /// Raw value, resolved through the provider each time TsmOptFile is read.
        /// </summary>
        private string _tsmOptFile = null;
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string TsmOptFile
        {
            get
            {
                return GetResolvedPathFromPS(_tsmOptFile);
            }
            set
            {
                _tsmOptFile = value;
            }
        }

        /// <summary>
        /// Create context for initialize module from cmdlets
        /// </summary>
        /// <returns>Prepared context</returns>
        protected Capability.Contracts.Common.IContext GetContext()
        {
            Capability.Contracts.Common.IContext context = base.GetContext();

            try
            {
                // newPolicy starts empty and receives only the values supplied, so omitted
                // retention or name settings stay at a new TsmFcmPolicyInfo's values; e.g.
                // -DaysRetain 30 alone sets just PolicyDays to "30".
                ITsmFcmPolicyInfo newPolicy = new TsmFcmPolicyInfo();
                ITsmFcmPolicyInfo tsmFcmPolicyInfo = new TsmFcmPolicyInfo
                {
                    PolicyName = Name,
                };
                if (!string.IsNullOrEmpty(DaysRetain))
                {
                    newPolicy.PolicyDays = DaysRetain;
                }
                if (!string.IsNullOrEmpty(VersRetain))
                {
                    newPolicy.PolicyVersions = VersRetain;
                }
                if (!string.IsNullOrEmpty(NewName))
                {
                    newPolicy.PolicyName = NewName;
                }
                context.newPolicy = newPolicy;
                context.Policy = tsmFcmPolicyInfo;

                if (TsmOptFile != null && TsmOptFile.Length > 0)
                {
                    context.TsmOptFile = TsmOptFile;
                }
            }
            catch (Exception e)
            {
                // Errors are written as non-terminating and the context is returned as far as it
                // was filled.
                WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.ReadError, null));
            }

            return context;
        }
    }
}
