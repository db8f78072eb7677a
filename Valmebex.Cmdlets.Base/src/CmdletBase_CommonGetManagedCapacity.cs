/*
 * Adds a Detailed switch and copies whether it was given onto the context that the base class's
 * GetContext builds.
 */
using Valmebex.Diagnostics.Tracing;
using System.Management.Automation;

namespace Valmebex.Cmdlets.Base
{
    public class CmdletBase_CommonGetManagedCapacity : CmdletBaseG1G2
    {
        [Parameter(Mandatory = false)]
        public SwitchParameter Detailed;

        /// <summary>
        /// Declared with new, so it hides the base method instead of overriding it, and only calls
        /// made through this type reach it.
        /// </summary>
        protected new Capability.Contracts.Common.IContext GetContext()
        {
            var context = base.GetContext();
            context.Detailed = Detailed.IsPresent;

            return context;
        }

    }

}
