/*
 * Cmdlets that create, update, remove and list named schedules through ScheduleManager.
 * FcmMmcScheduleUpdateBase holds every scheduling parameter and makes the single CreateSchedule
 * call. New-FcmMmcSchedule and Set-FcmMmcSchedule only pick a ScheduleManager.ScheduleAction (New
 * or Update) and then delegate to it, so that action must be assigned before the base
 * ProcessRecord runs. Remove and Get stand alone and call DeleteSchedule or GetSchedules directly.
 * Every cmdlet turns an exception into a non-terminating error record instead of ending the
 * pipeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

using Valmebex.Scheduler;
using IBM.Taltavel.TSM.Cmdlets.FileSystem;
using Valmebex.Diagnostics.Tracing;

namespace IBM.Taltavel.TSM.Cmdlets.MMC
{
    /// <summary>
    /// Shared parameters and processing for creating or updating a schedule. It has no Cmdlet
    /// attribute, so PowerShell reaches it only through the derived cmdlets.
    /// </summary>
    public class FcmMmcScheduleUpdateBase : MMCBaseCmdlet
    {
        /// <summary>
        /// Not a parameter; derived cmdlets set it to choose whether CreateSchedule creates or
        /// updates the task.
        /// </summary>
        protected ScheduleManager.ScheduleAction ScheduleAction { get; set; }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string TaskName { get; set; }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// StartDate and StartTime are separate DateTime values passed side by side; when omitted,
        /// each keeps default(DateTime) rather than null.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Nullable, so an omitted end time reaches CreateSchedule as null.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public DateTime? EndTime { get; set; }
        
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string TaskBody { get; set; }

        /// <summary>
        /// Whether this switch is present is forwarded as the asExe argument of CreateSchedule.
        /// </summary>
        [Parameter(Mandatory = false)]
        public SwitchParameter AsPowerShell { get; set; }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string Description { get; set; }

        [ValidateNotNullOrEmpty]
        [ValidateSet(new string[] {"Hourly", "Daily", "Weekly", "Monthly"} )]
        [Parameter(Mandatory = false)]
        public string Period { get; set; }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string RepeatEvery { get; set; }

        [ValidateNotNullOrEmpty]
        [ValidateSet(new string[] { "Hours", "Days", "Weeks", "Months" })]
        [Parameter(Mandatory = false)]
        public string Units { get; set; }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string[] Days { get; set; }

        [ValidateNotNullOrEmpty]
        [ValidateSet(new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec", "*" })]
        [Parameter(Mandatory = false)]
        public string[] Months { get; set; }

        /// <summary>
        /// RunAs, Username and Password belong to the RunAs parameter set; parameters without a set
        /// name are available in every set.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName="RunAs")]
        public SwitchParameter RunAs { get; set; }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false, ParameterSetName="RunAs")]
        public string Username { get; set; }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false, ParameterSetName="RunAs")]
        public string Password { get; set; }

        protected override void ProcessRecord()
        {
            const string cmdletName = "New-FcmMmcSchedule";
            try
            {
                base.ProcessRecord();

                // Starts empty and is passed by ref. Whatever CreateSchedule leaves in it is what
                // the cmdlet outputs, so an untouched value yields an empty string.
                String newPassword = String.Empty;

                // The literal text "null" given for TaskBody, Description, RepeatEvery, Units,
                // Username or Password becomes a real null below; Period skips this check. Equals
                // is called on the literal, so an unset parameter, already null, simply stays null
                // without a NullReferenceException.
                String nullText = "null";

                ScheduleManager.ScheduleAction scheduleAction= this.ScheduleAction;
                String taskName = this.TaskName;
                DateTime startDate = this.StartDate;
                DateTime startTime = this.StartTime;
                DateTime? endTime = this.EndTime;

                String taskBody = (nullText.Equals( this.TaskBody)) ? null : this.TaskBody;
                String description = (nullText.Equals(this.Description)) ? null : this.Description;
                String period = this.Period;
                String repeatEvery = (nullText.Equals(this.RepeatEvery)) ? null : this.RepeatEvery;
                String units = (nullText.Equals(this.Units)) ? null : this.Units;
                // Arrays are flattened to comma-separated text. For example, Days of Mon and Wed
                // becomes "Mon,Wed", and a null or empty array becomes null.
                String days = (this.Days == null || this.Days.Length == 0) ? null : String.Join(",", this.Days);
                // Months works the same way: Jan and Jul give "Jan,Jul", and "*" passes through as
                // an ordinary element.
                String months = (this.Months == null || this.Months.Length == 0) ? null : String.Join(",", this.Months);
                bool runAs = this.RunAs.IsPresent;
                String username = (nullText.Equals(this.Username)) ? null : this.Username;
                String password = (nullText.Equals(this.Password)) ? null : this.Password;
                bool asExe = this.AsPowerShell.IsPresent;

                ScheduleManager sm = new ScheduleManager();
                sm.CreateSchedule(scheduleAction, taskName, startDate, startTime, endTime, taskBody, asExe, description, period, repeatEvery, units, days, 
                    months, runAs, username, password, ref newPassword);

                base.WriteObject(newPassword, false);

            }
            catch (Exception ex)
            {
                base.WriteError(new ErrorRecord(ex, cmdletName, ErrorCategory.WriteError, null));
            }
        }
    }

    [Cmdlet(VerbsCommon.New, "FcmMmcSchedule")]
    public class NewFcmMmcSchedule : FcmMmcScheduleUpdateBase
    {
        protected override void ProcessRecord()
        {
            const string cmdletName = "New-FcmMmcSchedule";
            try
            {
                // The action must be set before calling the base, so that its ProcessRecord passes
                // New to CreateSchedule. The base catches its own exceptions, so this catch only
                // sees failures outside that call.
                this.ScheduleAction = ScheduleManager.ScheduleAction.New;
                base.ProcessRecord();
            }
            catch (Exception ex)
            {
                base.WriteError(new ErrorRecord(ex, cmdletName, ErrorCategory.WriteError, null));
            }
        }  
    }

    [Cmdlet(VerbsCommon.Set, "FcmMmcSchedule")]
    public class SetFcmMmcSchedule : FcmMmcScheduleUpdateBase
    {
        protected override void ProcessRecord()
        {
            const string cmdletName = "Set-FcmMmcSchedule";
            try
            {
                // Same flow as New-FcmMmcSchedule, but requests an update of the existing task.
                this.ScheduleAction = ScheduleManager.ScheduleAction.Update;
                base.ProcessRecord();
            }
            catch (Exception ex)
            {
                base.WriteError(new ErrorRecord(ex, cmdletName, ErrorCategory.WriteError, null));
            }
        }
    }

    [Cmdlet(VerbsCommon.Remove, "FcmMmcSchedule")]
    public class RemoveFcmMmcSchedule : MMCBaseCmdlet
    {
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true)]
        public string TaskName { get; set; }

        protected override void ProcessRecord()
        {
            const string cmdletName = "Remove-FcmMmcSchedule";
            try
            {
                base.ProcessRecord();

                ScheduleManager sm = new ScheduleManager();
                String sr = sm.DeleteSchedule(this.TaskName);

                base.WriteObject(sr, false);
            }
            catch (Exception ex)
            {
                base.WriteError(new ErrorRecord(ex, cmdletName, ErrorCategory.WriteError, null));
            }
        }
    }

    [Cmdlet(VerbsCommon.Get, "FcmMmcSchedule")]
    public class GetFcmMmcSchedule : MMCBaseCmdlet
    {
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string TaskName { get; set; }

        protected override void ProcessRecord()
        {
            const string cmdletName = "Get-FcmMmcSchedule";
            try
            {
                base.ProcessRecord();

                ScheduleManager sm = new ScheduleManager();
                // TaskName is optional here, so GetSchedules may receive null. The returned
                // ScheduleItemList is enumerated into separate pipeline objects.
                Valmebex.Ux.Scheduling.ScheduleItemList scheduleList = sm.GetSchedules(this.TaskName);

                base.WriteObject(scheduleList, true);
            }
            catch (Exception ex)
            {
                base.WriteError(new ErrorRecord(ex, cmdletName, ErrorCategory.WriteError, null));
            }
        }
    }
}
