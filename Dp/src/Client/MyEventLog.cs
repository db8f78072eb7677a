using System.Diagnostics;

namespace Dp.Client
{
    /// <summary>
    /// One event log entry as read back from Get-EventLog.
    /// </summary>
    public class MyEventLog
    {
        public EventLogEntryType EntryType { get; set; }
        public string TimeGenerated { get; set; }
        public string Source { get; set; }
        public int EventID { get; set; }
        public string Message { get; set; }
    }
}
