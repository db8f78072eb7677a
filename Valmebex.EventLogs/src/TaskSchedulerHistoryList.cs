/*
 * Reads the Task Scheduler operational event log and adds each entry generated within a time range
 * to this list, one dictionary per entry, keyed by field name. GetTaskSchedulerHistory appends to
 * the list, so repeated calls add up. If an exception occurs while reading, the scan stops, the
 * error goes to Tm tracing, and entries already added stay in the list.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.EventLogs 
{
    public class TaskSchedulerHistoryList :
        List<Dictionary<string, object>>
    {
        public TaskSchedulerHistoryList()
        { }

        public void GetTaskSchedulerHistory(DateTime startTime, DateTime endTime, string msgMatch)
        {
            string logName = "Microsoft-Windows-TaskScheduler/Operational";
            EventLog[] logs = EventLog.GetEventLogs();
            foreach (EventLog log in logs)
            {
            }

            EventLog evtLog = new EventLog(logName);
            try
            {
                foreach (EventLogEntry log in evtLog.Entries)
                {
                    // Both bounds are inclusive. With a range of 10:00 to 11:00, an entry
                    // generated at exactly 11:00 is kept.
                    if (log.TimeGenerated >= startTime && log.TimeGenerated <= endTime)
                    {
                        Dictionary<string,object> details = new Dictionary<string,object>();
                        details.Add("Category", log.Category);
                        details.Add("Message", log.Message);
                        details.Add("Source", log.Source);
                        // Values are stored as object, so callers must cast them. For example,
                        // EntryType keeps its EventLogEntryType enum value.
                        details.Add("EntryType", log.EntryType);
                        details.Add("TimeGenerated", log.TimeGenerated);
                        details.Add("UserName", log.UserName);
                        details.Add("ReplacementStrings", log.ReplacementStrings);
                        this.Add(details);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

        }
    }
}
