/*
 * Two thin cmdlets enable or disable a named schedule through ScheduleManager and emit the status
 * string it returns. Both follow one pattern: run the base ProcessRecord, create a fresh
 * ScheduleManager, call it once, and convert any exception into a non-terminating error tagged
 * with the cmdlet's name.
 */
using System;
using System.Management.Automation;

using Valmebex.Scheduler;
using IBM.Taltavel.TSM.Cmdlets.FileSystem;
using Valmebex.Diagnostics.Tracing;

namespace IBM.Taltavel.TSM.Cmdlets.MMC
{
    [Cmdlet(VerbsLifecycle.Enable, "FcmMmcSchedule")]
    public class EnableFcmMmcSchedule : MMCBaseCmdlet
    {
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true)]
        public string TaskName { get; set; }

        protected override void ProcessRecord()
        {
            const string cmdletName = "Enable-FcmMmcSchedule";
            try
            {
                base.ProcessRecord();

                ScheduleManager sm = new ScheduleManager();
                String sr = sm.EnableSchedule(this.TaskName);

                // Passing false writes the string as one object rather than enumerating it.
                base.WriteObject(sr, false);
            }
            catch (Exception ex)
            {
                base.WriteError(new ErrorRecord(ex, cmdletName, ErrorCategory.WriteError, null));
            }
        }
    }

    [Cmdlet(VerbsLifecycle.Disable, "FcmMmcSchedule")]
    public class DisableFcmMmcSchedule : MMCBaseCmdlet
    {
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true)]
        public string TaskName { get; set; }

        protected override void ProcessRecord()
        {
            const string cmdletName = "Disable-FcmMmcSchedule";
            try
            {
                base.ProcessRecord();

                ScheduleManager sm = new ScheduleManager();
                // Mirrors Enable-FcmMmcSchedule but calls DisableSchedule; the returned string is
                // written unchanged.
                String sr = sm.DisableSchedule(this.TaskName);

                base.WriteObject(sr, false);
            }
            catch (Exception ex)
            {
                base.WriteError(new ErrorRecord(ex, cmdletName, ErrorCategory.WriteError, null));
            }
        }
    }
}
