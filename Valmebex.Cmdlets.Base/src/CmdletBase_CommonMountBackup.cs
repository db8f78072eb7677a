/*
 * Turns the MountPair strings of a mount cmdlet into mount items on the context, after the parent
 * class has applied its remote settings. StringUtils.SplitUpMountComponent splits each string into
 * a name, an id and a mount location. A string that fails to split is traced and skipped, and the
 * cmdlet carries on. Optional point-in-time time and date values are copied only when they are
 * given.
 */
using Capability.Contracts.Common;
using Capability.Implementations.Common;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace Valmebex.Cmdlets.Base
{
    public class CmdletBase_CommonMountBackup : CmdletBase_CommonMountAndUnmountBackup
    {
        [Parameter(Mandatory = true, Position = 0)]
        public string[] MountPair { get; set; }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string PITTime { get; set; }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string PITDate { get; set; }

        protected new Capability.Contracts.Common.IContext GetContext()
        {
            Tm.TraceEnter(Tm.TraceFm);

            var context = base.GetContext();
            try
            {
                // A new list replaces any list on the base context, so the items come only from
                // MountPair.
                context.MountItemList = new List<IMountItem>();

                string name = "";
                string piitId = "";
                string mountLocation = "";
                foreach (string mountComponent in MountPair)
                {
                    // The three values go in by ref, so they are cleared on each pass and no value
                    // from the item before can carry over into this one.
                    name = "";
                    piitId = "";
                    mountLocation = "";
                    if (StringUtils.SplitUpMountComponent(mountComponent, ref name, ref piitId, ref mountLocation))
                    {
                        // A blank or whitespace-only id leaves ObjectId unset, so the item carries
                        // only a name and a location.
                        if (string.IsNullOrWhiteSpace(piitId))
                        {
                            context.MountItemList.Add(new MountItem() { Name = name, Value = mountLocation });
                        }
                        else
                        {
                            context.MountItemList.Add(new MountItem() { Name = name, Value = mountLocation, ObjectId = piitId });
                        }
                    }
                    else
                    {
                        Tm.TraceInformation(Tm.TraceFm, String.Format("Cannot parse mount item: {0}", mountComponent));
                    }
                }

                // An empty or missing value leaves the context's value as the base set it.
                if (!string.IsNullOrEmpty(PITTime))
                {
                    context.PITTime = PITTime;
                }

                if (!string.IsNullOrEmpty(PITDate))
                {
                    context.PITDate = PITDate;
                }
            }
            catch (Exception exception)
            {
                // An exception here stops filling the list, but the context is still traced and
                // returned, with the items added so far.
                WriteError(new ErrorRecord(exception, "GetContext", ErrorCategory.ReadError, ConfigFile));
            }

            Tm.TraceInformation(Tm.TraceFm, String.Format("context.MountItemList:{0} context.PITTime:{1} context.PITDate:{2}", String.Join(",",context.MountItemList), context.PITTime, context.PITDate));
            Tm.TraceReturn(Tm.TraceFm);
            return context;
        }
    }
}
