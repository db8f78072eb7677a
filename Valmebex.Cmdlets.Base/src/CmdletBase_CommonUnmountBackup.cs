/*
 * Builds an unmount context by adding one mount item for each entry in MountPoints to the list on
 * the context that the parent class's GetContext returns. Each item carries only a name.
 */
using Capability.Contracts.Common;
using Capability.Implementations.Common;
using Valmebex.Diagnostics.Tracing;
using System;
using System.Management.Automation;

namespace Valmebex.Cmdlets.Base
{
    public class CmdletBase_CommonUnmountBackup : CmdletBase_CommonMountAndUnmountBackup
    {
        [Parameter(Position = 0, Mandatory = true)]
        public string[] MountPoints { get; set; }

        protected new Capability.Contracts.Common.IContext GetContext()
        {
            Tm.TraceEnter(Tm.TraceFm);

            var context = base.GetContext();
            // No new list is made here, so the context from the base must already hold a
            // MountItemList that is not null.
            foreach (string mp in MountPoints)
            {
                context.MountItemList.Add(new MountItem() { Name = mp });
            }

            Tm.TraceInformation(Tm.TraceFm, String.Format("context.MountItemList:{0}",  context.MountItemList));
            Tm.TraceReturn(Tm.TraceFm);
            return context;
        }
    }

}
