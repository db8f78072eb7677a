/*
 * Base for Set- configuration cmdlets: declares configuration parameters, including log pruning
 * and capacity-information settings, on top of CmdletBaseG1G2. Its GetContext adds only the
 * resolved ConfigFile to the context built by the base chain.
 */
using System;
using System.Management.Automation;

using Valmebex.Common;

namespace Valmebex.Cmdlets.Base
{
    /// <summary>
    /// implements common part of Set-
    /// </summary>
    public class CmdletBase_CommonSetConfig : CmdletBaseG1G2
    {
        /// <summary>
        /// Raw value; the ConfigFile getter resolves it through the provider.
        /// </summary>
        private string _configFile = null;

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string ConfigFile
        {
            get
            {
                return GetResolvedPathFromPS(_configFile);
            }
            set
            {
                _configFile = value;
            }
        }

        /// <summary>
        /// Unlike LogFile in CmdletBaseG1, this is a plain value with no provider path resolution.
        /// </summary>
        [Parameter(Mandatory = false)]
        public string LogFile { get; set; }

        /// <summary>
        /// Both patterns accept one to four digits or No, e.g. "7", "0120" or "No".
        /// </summary>
        [ValidatePattern("(^[0-9]{1,4}$|^No$)")]
        [Parameter(Mandatory = false)]
        public string LogPrune { get; set; }

        [ValidatePattern("(^[0-9]{1,4}$|^No$)")]
        [Parameter(Mandatory = false)]
        public string CapacityInfoInterval { get; set; }

        /// <summary>
        /// Raw value, resolved through the provider when CapacityInfoLocation is read.
        /// </summary>
        private string _capacityInfoLocation = null;
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string CapacityInfoLocation
        {
            get
            {
                return GetResolvedPathFromPS(_capacityInfoLocation);
            }
            set
            {
                _capacityInfoLocation = value;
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
                if (ConfigFile != null && ConfigFile.Length > 0)
                {
                    context.ConfigFile = ConfigFile;
                }
            }
            catch (Exception e)
            {
                // A failure to resolve the path is written as non-terminating with the context as
                // target.
                WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.ReadError, context));
            }

            return context;
        }
    }
}
