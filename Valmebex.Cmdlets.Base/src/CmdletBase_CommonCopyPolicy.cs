/*
 * Base for copying a policy: binds the source Name and target NewName as the first two positional
 * parameters and puts each into its own TsmFcmPolicyInfo on the context. It builds on the TSM
 * context from CmdletBaseG1G2 and sets the option file again from its own TsmOptFile parameter.
 */
using System;
using System.Management.Automation;

using Valmebex.Common;

using Capability.Contracts.Common;
using Capability.Implementations.Common;

namespace Valmebex.Cmdlets.Base
{
    public class CmdletBase_CommonCopyPolicy : CmdletBaseG1G2
    {
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, Position = 0)]
        public string Name { get; set; }
        [Parameter(Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string NewName { get; set; }

        /// <summary>
        /// Raw value for this class's TsmOptFile, resolved through the provider when read.
        /// </summary>
        private string _tsmOptFile = null;
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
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
                // Only PolicyName is set on both objects; other policy fields keep the values of a
                // new TsmFcmPolicyInfo.
                context.Policy = new TsmFcmPolicyInfo
                {
                    PolicyName = Name,
                };
                context.newPolicy = new TsmFcmPolicyInfo
                {
                    PolicyName = NewName,
                };

                if (TsmOptFile != null && TsmOptFile.Length > 0)
                {
                    context.TsmOptFile = TsmOptFile;
                }

            }
            catch (Exception e)
            {
                // Errors are written as non-terminating and the context is returned with whatever
                // was set.
                WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.ReadError, null));
            }

            return context;
        }
    }
}
