/*
 * A data holder with no logic: each property is settable text, stored as read, with no parsing of
 * times, dates, results or durations, so callers convert and check values themselves.
 */
namespace Valmebex.Ux.Scheduling
{
    /// <summary>
    /// One scheduled task: the columns of a verbose "schtasks /query" row, plus its task XML.
    /// </summary>
    public class ScheduleItem
    {
        public string HostName { get; set; }
        public string TaskName { get; set; }
        /// <summary>
        /// Kept as text in whatever form the source gave, so sorting or comparing two items by it
        /// works on text, not on time.
        /// </summary>
        public string NextRunTime { get; set; }
        public string Status { get; set; }
        public string LogonMode { get; set; }
        public string LastRunTime { get; set; }
        public string LastResult { get; set; }
        public string Author { get; set; }
        public string TaskToRun { get; set; }
        public string StartIn { get; set; }
        public string Comment { get; set; }
        public string ScheduledTaskState { get; set; }
        public string IdleTime { get; set; }
        public string PowerManagement { get; set; }
        public string RunAsUser { get; set; }
        public string DeleteTaskIfNotRescheduled { get; set; }
        public string StopTaskIfRunsXHoursAndXMins { get; set; }
        public string Schedule { get; set; }
        public string ScheduleType { get; set; }
        public string StartTime { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Days { get; set; }
        public string Months { get; set; }
        public string RepeatEvery { get; set; }
        public string RepeatUntilTime { get; set; }
        public string RepeatUntilDuration { get; set; }
        public string RepeatStopIfStillRunning { get; set; }
        /// <summary>
        /// Unlike the other properties, this holds the task's XML rather than a query column, and
        /// nothing here checks that it is well-formed.
        /// </summary>
        public string TriggerXML { get; set; }
    }
}
