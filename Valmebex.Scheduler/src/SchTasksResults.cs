using System;

namespace Valmebex.Scheduler
{
    /// <summary>
    /// One run of a scheduled task, as SchedLaunch records it in ScheduledTaskHistory.xml.
    /// </summary>
    public class SchTasksResults
    {
        public string Command { get; set; }
        public string Description { get; set; }
        public TimeSpan ExecutionTime { get; set; }
        public string Name { get; set; }
        public int RC { get; set; }
        public DateTime TimeStamp { get; set; }
        public string ResultsFilename { get; set; }
    }
}
