/*
 * Builds the context for adding a policy. base.GetContext first fills the trace, config, log and
 * backup-server options. This class then attaches a policy holding Name, VersRetain and
 * DaysRetain, and applies its own option file path. Any exception is written as a non-terminating
 * error, and the partly filled context is still returned.
 */
using System;
using System.Management.Automation;

using Valmebex.Common;

namespace Valmebex.Cmdlets.Base
{
    /// <summary>
    /// implements common part of Add-
    /// </summary>
    public class CmdletBase_CommonAddPolicy : CmdletBaseG1G2
    {
        [Parameter(Mandatory = true, Position = 0)]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// Defaults when not given: keep 30 days and 2 versions.
        /// </summary>
        public CmdletBase_CommonAddPolicy()
        {
            DaysRetain = "30";
            VersRetain = "2";
        }

        /// <summary>
        /// Accepts 1 to 9999 without a leading zero, or NoLimit. For example, 0 and 05 are both
        /// rejected.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [ValidatePattern("^([1-9]\\d{0,3}|NoLimit)$")]
        [Parameter(Mandatory = false)]
        public string VersRetain { get; set; }

        /// <summary>
        /// Accepts one to four digits, so 0 and 0030 both pass, or NoLimit.
        /// </summary>
        [ValidatePattern("^(\\d{1,4}|NoLimit)$")]
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string DaysRetain { get; set; }

        /// <summary>
        /// This hides the TsmOptFile of CmdletBaseG1G2, whose GetContext reads only its own field.
        /// The value is therefore copied into the context after base.GetContext.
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

        [Parameter(Mandatory = false)]
        public SwitchParameter PassThru;


        /// <summary>
        /// Create context for initialize module from cmdlets
        /// </summary>
        /// <returns>Prepared context</returns>
        protected Capability.Contracts.Common.IContext GetContext()
        {
            Capability.Contracts.Common.IContext context = base.GetContext();

            try
            {
                Capability.Contracts.Common.ITsmFcmPolicyInfo tsmFcmPolicyInfo = null;
                Capability.Implementations.Common.TsmFcmPolicyInfo info = new Capability.Implementations.Common.TsmFcmPolicyInfo();
                info.PolicyName = Name;
                // Always set. Without the switch the constructor defaults are used.
                info.PolicyVersions = VersRetain;
                info.PolicyDays = DaysRetain;
                tsmFcmPolicyInfo = info;
                context.Policy = tsmFcmPolicyInfo;

                if (TsmOptFile != null && TsmOptFile.Length > 0)
                {
                    context.TsmOptFile = TsmOptFile;
                }
            }
            catch (Exception e)
            {
                WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.ReadError, null));
            }

            return context;
        }
    }
}
