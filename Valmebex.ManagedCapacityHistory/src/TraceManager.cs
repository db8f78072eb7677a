/*
 * Wraps one TraceSource named ManagedCapacityHistory in a private singleton exposed through
 * TraceMC. TraceBegin must run first: unless appending, it deletes the old trace file, then
 * attaches a text listener for TraceManagedCapacityHistory.trc in the given folder and logs a
 * start line. The other methods write exceptions, XML, or start and end markers to whichever
 * source they are given.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using Valmebex.Common;

namespace Valmebex.ManagedCapacityHistory
{
    public class TraceManager
    {
        // Filenames for trace files.
        private const string traceManagedCapacityHistoryPrefix = "ManagedCapacityHistory";
        private const string traceListenerNameManagedCapacityHistoryTxt = "ManagedCapacityHistoryTxt";
        private const string traceFilenameManagedCapacityHistoryTxt = "TraceManagedCapacityHistory.trc";

        // Trace switch names.
        private const string traceSwitchName = "switchManagedCapacityHistory";

        // TraceSource declarations.
        private TraceSource _traceManagedCapacityHistory;

        /// <summary>
        /// Created on first use of the class; TraceMC returns this instance's source, so what
        /// TraceBegin configures is seen by every caller.
        /// </summary>
        private static readonly TraceManager _instance = new TraceManager();

        private TraceManager()
        {
            _traceManagedCapacityHistory = new TraceSource(traceManagedCapacityHistoryPrefix);
        }

        static public TraceSource TraceMC
        {
            get
            {
                return _instance._traceManagedCapacityHistory;
            }
        }


        /// <summary>
        /// Returns the correlation activity id of the current logical operation, Guid.Empty when
        /// none has been set.
        /// </summary>
        public static Guid ActivityId
        {
            get
            {
                return Trace.CorrelationManager.ActivityId;
            }
        }

        // Create a logfile
        public static void TraceBegin(String folder, bool append)
        {
            if (!append)
            {
                // Remove the current logfiles
                DeleteTraceFile(Files.PathCombine(folder, traceFilenameManagedCapacityHistoryTxt));
            }

            // Turn on auto flushing.
            Trace.AutoFlush = true;

            // Created with "All" and set to All again below, so every event type passes the
            // switch.
            SourceSwitch switchManagedCapacityHistory = new SourceSwitch(traceSwitchName, "All");

            // Configure each of the sources. Each configuration applies to a log file.
            TraceMC.Switch = switchManagedCapacityHistory;
            TraceMC.Switch.Level = SourceLevels.All;
            // Clearing first drops any listeners the source already holds, such as the
            // DefaultTraceListener, so output goes only to the trace file.
            TraceMC.Listeners.Clear();

            TraceMC.Listeners.Add(new TextWriterTraceListener(Files.PathCombine(folder, traceFilenameManagedCapacityHistoryTxt), traceListenerNameManagedCapacityHistoryTxt));
            // Prefixes every entry with its timestamp and process id.
            TraceMC.Listeners[traceListenerNameManagedCapacityHistoryTxt].TraceOutputOptions = TraceOptions.DateTime | TraceOptions.ProcessId;

            TraceStarted(TraceMC);
        }

        // End Tracing to close all log files
        public static void TraceEnd()
        {
            // Writes the end marker before Flush and Close so it reaches the file.
            TraceEnded(TraceMC);
            TraceMC.Flush();
            TraceMC.Close();
        }

        // Delete one logfile
        static void DeleteTraceFile(string fileName)
        {
            try
            {
                // File.Delete does not throw for a missing file; other failures, such as a file
                // held open, are swallowed.
                File.Delete(fileName);
            }
            catch (Exception)
            {
            }
        }

        // Write an exception with stack to a TraceSource
        public static void TraceException(TraceSource src, Exception ex)
        {
            TraceException(src, ex, null);
        }

        // Write an exception with stack to a TraceSource
        public static void TraceException(TraceSource src, Exception ex, string note)
        {
            StringBuilder sb = new StringBuilder();
            StackTrace st = new StackTrace(ex, true);

            foreach (StackFrame sf in st.GetFrames())
            {
                sb.AppendLine(sf.GetFileName() + ": " + sf.GetMethod() + ": " + sf.GetFileLineNumber());
            }

            // Both branches log an Error event with id 1; a null or empty note only omits the Note
            // part.
            if (String.IsNullOrEmpty(note))
            {
                src.TraceEvent(TraceEventType.Error, 1, "\nException: {0}\nStack: {1}", ex.Message, sb.ToString());
            }
            else
            {
                src.TraceEvent(TraceEventType.Error, 1, "\nException: {0}\nStack: {1}\nNote: {2}", ex.Message, sb.ToString(), note);
            }
        }

        public static void TraceXml(TraceSource src, String xml)
        {
            // Logs the XML twice with id 38: as unescaped data, which XML-writing listeners emit
            // as markup, and as a plain message.
            UnescapedXmlDiagnosticData d2 = new UnescapedXmlDiagnosticData(xml);

            src.TraceData(TraceEventType.Error, 38, d2);
            src.TraceEvent(TraceEventType.Error, 38, xml);
        }

        /// <summary>
        /// Trace a message about tracing being Started.
        /// </summary>
        /// <param name="src"></param>
        public static void TraceStarted(TraceSource src)
        {
            src.TraceInformation("Trace Started {0} {1}", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
        }

        /// <summary>
        /// Trace a message about tracing being Ended.
        /// </summary>
        /// <param name="src"></param>
        public static void TraceEnded(TraceSource src)
        {
            src.TraceInformation("Trace Ended {0} {1}", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
        }

        /// <summary>
        /// Calls are dropped from builds without DEBUG defined; frame 1 is the caller, whose
        /// method, file and line are printed.
        /// </summary>
        [Conditional("DEBUG")]
        public static void DebugPrintTrace()
        {
            StackTrace stacktrace = new StackTrace(true);
            StackFrame frame = stacktrace.GetFrame(1);
            Console.WriteLine("Trace " + frame.GetMethod().Name + " " + frame.GetFileName() + ":" + frame.GetFileLineNumber() + "\n");
        }

        /// <summary>
        /// Traces the exception and returns null instead of throwing when Path.Combine rejects its
        /// arguments.
        /// </summary>
        static private String PathCombine(String folder, String file)
        {
            String pathname = null;

            try
            {
                pathname = Path.Combine(folder, file);
            }
            catch (Exception e)
            {
                TraceException(TraceManager.TraceMC, e);
            }

            return pathname;
        }
    }
}
