/*
 * Fetches activity records for several schedules in one call. The task names are copied into a
 * List, passed to ScheduleManager.GetListActivitiesForSchedules, and the resulting SchTasksResults
 * are written to the pipeline one by one.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;

using Valmebex.Scheduler;
using IBM.Taltavel.TSM.Cmdlets.FileSystem;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.Scheduling;
using Valmebex.Xml;

namespace IBM.Taltavel.TSM.Cmdlets.MMC
{
    [Cmdlet(VerbsCommon.Get, "FcmMmcScheduledActivity")]
    public class GetFcmMmcScheduledActivity : MMCBaseCmdlet
    {
        /// <summary>
        /// ValidateNotNull rejects a null array before ProcessRecord runs, so AddRange never
        /// receives null.
        /// </summary>
        [ValidateNotNull()]
        [Parameter(Mandatory = true)]
        public String[] TaskNameList { get; set; }

        protected override void ProcessRecord()
        {
            const string cmdletName = "Get-FcmMmcScheduledActivity";
            try
            {
                base.ProcessRecord();
                List<String> scheduleList = new List<String>();
                scheduleList.AddRange(this.TaskNameList);

                ScheduleManager scheduleManager = new ScheduleManager();
                List<Valmebex.Scheduler.SchTasksResults> schTasksResults = scheduleManager.GetListActivitiesForSchedules(scheduleList);

                // Enumerating the list writes each result as its own pipeline object; an empty
                // list writes nothing.
                base.WriteObject(schTasksResults, true);
            }
            catch (Exception ex)
            {
                base.WriteError(new ErrorRecord(ex, cmdletName, ErrorCategory.WriteError, null));
            }
        }

    }
}
