/*
 * Starts a named schedule at once through ScheduleManager.RunSchedule and writes the returned
 * status string as one pipeline object. Failures become non-terminating errors that carry the
 * cmdlet name as their identifier.
 */
using System;
using System.Management.Automation;

using Valmebex.Scheduler;
using IBM.Taltavel.TSM.Cmdlets.FileSystem;
using Valmebex.Diagnostics.Tracing;

namespace IBM.Taltavel.TSM.Cmdlets.MMC
{
    [Cmdlet(VerbsLifecycle.Start, "FcmMmcSchedule")]
    public class StartFcmMmcSchedule : MMCBaseCmdlet
    {
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true)]
        public string TaskName { get; set; }

        protected override void ProcessRecord()
        {
            const string cmdletName = "Start-FcmMmcSchedule";
            try
            {
                base.ProcessRecord();

                ScheduleManager sm = new ScheduleManager();
                // TaskName is mandatory and validated as non-empty before this point, so
                // RunSchedule always gets a non-empty name.
                String sr = sm.RunSchedule(this.TaskName);

                base.WriteObject(sr, false);
            }
            catch (Exception ex)
            {
                base.WriteError(new ErrorRecord(ex, cmdletName, ErrorCategory.WriteError, null));
            }
        }
    }
}
