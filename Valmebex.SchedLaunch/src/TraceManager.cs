/*
 * Wraps a single TraceSource named SchedLaunch in a private singleton and offers static helpers to
 * start, write and stop tracing. TraceBegin must run first: it can delete the old trace file, sets
 * a switch that passes all levels, and replaces the listeners with one text-file listener that
 * stamps date-time and process id. TraceEnd writes a closing line, then flushes and closes the
 * source. TraceException and TraceXml emit error-level events.
 */
using System;
using System.IO;
using System.Text;

using System.Diagnostics;

namespace Valmebex.SchedLaunch
{
  // Trace Levels      Checked when 
  // ============      ============
  // All               Any
  // Verbose           (ActivityTracing | Verbose) 
  // Information       (Informational | Verbose)
  // Warning           (Warning | Information| Verbose)
  // Error             (Error | Warning | Information | Verbose)
  // Critical          (Critical | Error | Warning | Information | Verbose)
  public class TraceManager
  {
    private const string traceSchedLaunchPrefix = "SchedLaunch";
    private const string traceListenerNameSchedLaunchTxt = traceSchedLaunchPrefix + "Txt";

    private const string traceFilenameSchedLaunchTxt = "Trace" + traceSchedLaunchPrefix + ".trc";

    private const string traceSwitchName = "switch" + traceSchedLaunchPrefix;

    private TraceSource _traceSchedLaunch;

    /// <summary>
    /// Created once when the type is initialized, so TraceSchedLaunch always returns the same
    /// source.
    /// </summary>
    private readonly static TraceManager _instance = new TraceManager();

    private TraceManager()
    {
      _traceSchedLaunch = new TraceSource(traceSchedLaunchPrefix);
    }

    public static TraceSource TraceSchedLaunch { get { return _instance._traceSchedLaunch; } }

    public static Guid ActivityId { get { return Trace.CorrelationManager.ActivityId; } }

    public static void TraceBegin(string folder, bool append)
    {
      // When append is false the earlier trace file is removed, so each traced run starts a fresh
      // file; errors from the delete are swallowed.
      if (!append)
        DeleteTraceFile(Common.Files.PathCombine(folder, traceFilenameSchedLaunchTxt));

      Trace.AutoFlush = true;
      var sourceSwitch = new SourceSwitch(traceSwitchName, "All");

      TraceSchedLaunch.Switch = sourceSwitch;
      TraceSchedLaunch.Switch.Level = SourceLevels.All;
      // Clearing removes any listeners set up beforehand, so output goes only to the trace file.
      TraceSchedLaunch.Listeners.Clear();
      TraceSchedLaunch.Listeners.Add(new TextWriterTraceListener(Common.Files.PathCombine(folder, traceFilenameSchedLaunchTxt), traceListenerNameSchedLaunchTxt));
      TraceSchedLaunch.Listeners[traceListenerNameSchedLaunchTxt].TraceOutputOptions = TraceOptions.DateTime | TraceOptions.ProcessId;
      TraceStarted(TraceSchedLaunch);
    }

    public static void TraceEnd()
    {
      TraceEnded(TraceSchedLaunch);
      // Flushed before Close so buffered text reaches the file.
      TraceSchedLaunch.Flush();
      TraceSchedLaunch.Close();
    }

    private static void DeleteTraceFile(string fileName)
    {
      try
      {
        File.Delete(fileName);
      }
      catch (Exception) { }
    }

    public static void TraceException(TraceSource src, Exception ex)
    {
      TraceException(src, ex, null);
    }

    public static void TraceException(TraceSource src, Exception ex, string note)
    {
      var stack = new StringBuilder();
      // Passing true asks for file and line information; without symbols the file name is null and
      // the line number 0, giving lines like ": Method: 0".
      var st = new StackTrace(ex, true);
      StackFrame[] frames = st.GetFrames();
      foreach (StackFrame frame in frames)
      {
        stack.AppendLine(frame.GetFileName() + ": " + frame.GetMethod() + ": " + frame.GetFileLineNumber());
      }

      // A null or empty note picks the format without the Note field.
      if (string.IsNullOrEmpty(note))
        src.TraceEvent(TraceEventType.Error, 1, "\nException: {0}\nStack: {1}", ex.Message, stack.ToString());
      else
        src.TraceEvent(TraceEventType.Error, 1, "\nException: {0}\nStack: {1}\nNote: {2}", ex.Message, stack.ToString(), note);

    }

    public static void TraceXml(TraceSource src, string xml)
    {
      var data = new UnescapedXmlDiagnosticData(xml);
      // The XML is traced twice under event id 38: once as unescaped diagnostic data and once as a
      // plain message.
      src.TraceData(TraceEventType.Error, 38, data);

      src.TraceEvent(TraceEventType.Error, 38, xml);
    }

    public static void TraceStarted(TraceSource src)
    {
      src.TraceInformation("Trace Started {0} {1}", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
    }

    public static void TraceEnded(TraceSource src)
    {
      src.TraceInformation("Trace Ended {0} {1}", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
    }

    /// <summary>
    /// Calls are dropped from builds where DEBUG is not defined; frame 1 is the caller, so the
    /// printed method, file and line are the caller's.
    /// </summary>
    [Conditional("DEBUG")]
    public static void DebugPrintTrace()
    {
      var st = new StackTrace(true);
      var sf = st.GetFrame(1);
      Console.WriteLine("Trace {0} {1}:{2}\n", sf.GetMethod().Name, sf.GetFileName(), sf.GetFileLineNumber());
    }
  }
}
