/*
 * Base for removing a policy: the mandatory positional Name becomes a TsmFcmPolicyInfo holding
 * only the policy name, set on the context built by CmdletBaseG1G2, together with the option file
 * from this class's own TsmOptFile parameter when given.
 */
using System;
using System.Management.Automation;

using Valmebex.Common;

using Capability.Contracts.Common;
using Capability.Implementations.Common;

namespace Valmebex.Cmdlets.Base
{
    public class CmdletBase_CommonRemovePolicy : CmdletBaseG1G2
    {
        [Parameter(Mandatory = true, Position = 0)]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// Raw value, resolved through the PowerShell provider each time TsmOptFile is read.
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
                context.Policy = new TsmFcmPolicyInfo
                {
                    PolicyName = Name,
                };

                if (TsmOptFile != null && TsmOptFile.Length > 0)
                {
                    context.TsmOptFile = TsmOptFile;
                }
            }
            catch (Exception e)
            {
                // Resolution errors are written as non-terminating; if the policy was already set,
                // the returned context then lacks only the option file.
                WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.ReadError, null));
            }

            return context;
        }
    }
}
