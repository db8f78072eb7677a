using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Linq;

namespace Valmebex.Diagnostics.Tracing
{
  /// <summary>
  /// Process-wide tracing helper with three trace sources: Ux, Fm and Log. Every public member
  /// serializes on one lock, so the indent depth and the timing stack are shared by all threads and
  /// all sources.
  /// </summary>
  public class Tm
  {
    #region Singleton pattern
    /// <summary>
    /// Created eagerly when the type is first used. The constructor touches no other static, so
    /// field order does not matter here.
    /// </summary>
    private static readonly Tm _instance = new Tm();
    /// <summary>
    /// Object used to block/lock access to the singleton instance
    /// </summary>
    private static Object _thisLock = new Object();
    /// <summary>
    /// Indicates if trace has ended
    /// </summary>
    private static bool _traceIsEnded = false;
    #endregion

    #region Private members

    // TraceSource names; Must match the names specified in the configuration file
    private const string traceUxPrefix         = "Ux";
    /// <summary>
    /// These names must match the TraceSource names in the configuration file, and
    /// DisplayProperties switches on them.
    /// </summary>
    private const string traceFmPrefix         = "Fm";
    private const string traceLogPrefix        = "Log";

    /// <summary>
    /// Listener names. DisplayProperties looks up only the Xml ones, by name, in a source's
    /// Listeners collection.
    /// </summary>
    private const string traceListenerNameUxXml = "UxXml";
    private const string traceListenerNameUxTxt = "UxTxt";
    private const string traceListenerNameFmXml = "FmXml";
    private const string traceListenerNameFmTxt = "FmTxt";
    private const string traceListenerNameLogXml = "LogXml";
    private const string traceListenerNameLogTxt = "LogTxt";

    /// <summary>
    /// Only the .trc and .log names are rotated by TraceBegin. The Ux and Fm .trc names are the
    /// only ones given to listeners there.
    /// </summary>
    private const string traceFilenameUxXml = "TraceUx.xml";
    private const string traceFilenameUxTxt = "TraceUx.trc";
    private const string traceFilenameFmXml = "TraceFm.xml";
    private const string traceFilenameFmTxt = "TraceFm.trc";
    private const string traceFilenameLogXml = "LogFm.xml";
    private const string traceFilenameLogTxt = "LogFm.log";

    /// <summary>
    /// Event log source name handed to the EventLogTraceListener on the Log source.
    /// </summary>
    private const string traceEventLogName = "FlashCopyManagerMMC";

    private TraceSource _traceFm;
    private TraceSource _traceUx;
    private TraceSource _traceLog;
    private int _indent = 0;
    /// <summary>
    /// Entry i holds 2*i spaces for i from 0 to 20, so depth 3 gives 6 spaces. Indent only uses
    /// depths 1 through 20.
    /// </summary>
    private string[] _indentSpace = { "", "  ", "    ", "      ", "        ",
                                      "          ","            ","              ","                ","                  ",
                                      "                    ","                      ","                        ","                          ","                            ",
                                      "                              ","                                ","                                  ","                                    ","                                      ",
                                      "                                        " };
    /// <summary>
    /// Pad widths for the line-info and timestamp prefixes, so the message columns line up.
    /// </summary>
    private const int _methodWidth = 40;
    private const int _dateWidth = 25;
    private bool _displayTimeInfo = false;
    private bool _displayLineInfo = false;
    private bool _displayElapsed = false;
    /// <summary>
    /// Start times pushed by each TraceEnter and popped by each TraceReturn, whether or not
    /// elapsed time is shown, so any Enter pairs with any Return.
    /// </summary>
    private Stack<DateTime> _timeStack = new Stack<DateTime>();

    #endregion

    #region Ctors

    /// <summary>
    /// Class constructor. Note: This class should follow the Singleton pattern.
    /// </summary>
    private Tm()
    {
      _traceUx = new TraceSource(traceUxPrefix);
      _traceFm = new TraceSource(traceFmPrefix);
      _traceLog = new TraceSource(traceLogPrefix);
    }

    #endregion

    #region Properties
    public static TraceSource TraceFm
    {
      get { lock (_thisLock) { return _instance._traceFm; } }
    }
    public static TraceSource TraceUx
    {
      get { lock (_thisLock) { return _instance._traceUx; } }
    }
    public static TraceSource TraceLog
    {
      get { lock (_thisLock) { return _instance._traceLog; } }
    }
    public static Guid ActivityId
    {
      // The ambient correlation ActivityId of the calling thread, read under the shared lock.
      get { lock (_thisLock) { return System.Diagnostics.Trace.CorrelationManager.ActivityId; } }
    }
    public static string TraceEventLogName
    {
      get { lock (_thisLock) { return traceEventLogName; } }
    }
    public static bool DisplayTimeInfo
    {
      get { lock (_thisLock) { return _instance._displayTimeInfo; } }
      set { lock (_thisLock) { _instance._displayTimeInfo = value; } }
    }
    public static bool DisplayLineInfo
    {
      get { lock (_thisLock) { return _instance._displayLineInfo; } }
      set { lock (_thisLock) { _instance._displayLineInfo = value; } }
    }
    public static bool DisplayElapsed
    {
      get { lock (_thisLock) { return _instance._displayElapsed; } }
      set { lock (_thisLock) { _instance._displayElapsed = value; } }
    }
    #endregion

    /// <summary>
    /// Trace begin
    /// </summary>
    /// <param name="folder">Folder to store trace files</param>
    public static void TraceBegin(string folder, bool append)
    {
      // Does nothing when folder is null, so the sources keep whatever listeners configuration
      // gave them.
      lock (_thisLock)
      {
        if (folder != null)
        {
          // Without append, each existing file is rotated to Prev1/Prev2 before the listeners
          // create new ones. A rotation failure is ignored so tracing still starts.
          if (! append)
          {
            try
            {
              DeleteTraceFile(folder, traceFilenameUxTxt);
              DeleteTraceFile(folder, traceFilenameFmTxt);
              DeleteTraceFile(folder, traceFilenameLogTxt);
            }
            catch (System.Exception) { }
          }

          // Writes reach the files at once rather than being lost in a buffer if the process stops
          // without TraceEnd.
          System.Diagnostics.Trace.AutoFlush = true;

          // Create SourceSwitch and initialize it to trace all events.
          SourceSwitch switchUx = new System.Diagnostics.SourceSwitch("switchUx", "All");
          SourceSwitch switchFm = new System.Diagnostics.SourceSwitch("switchFm", "All");
          SourceSwitch switchLog = new System.Diagnostics.SourceSwitch("switchLog", "All");

          // Use the Ux, Fm and Log TraceSource objects to send event messages to the appropriate listeners
          TraceUx.Switch = switchUx;
          // Starts at All. SetTraceLevel changes it later.
          TraceUx.Switch.Level = SourceLevels.All;
          // Clearing first removes configuration listeners, so each source writes only to the
          // listener added next.
          TraceUx.Listeners.Clear();
          TraceUx.Listeners.Add(new TextWriterTraceListener(PathCombine(folder, traceFilenameUxTxt), traceListenerNameUxTxt));
          TraceStarted(TraceUx);

          TraceFm.Switch = switchFm;
          TraceFm.Switch.Level = SourceLevels.All;
          TraceFm.Listeners.Clear();
          TraceFm.Listeners.Add(new TextWriterTraceListener(PathCombine(folder, traceFilenameFmTxt), traceListenerNameFmTxt));
          TraceStarted(TraceFm);

          // The Log source goes to the Windows event log instead of a file, so the LogFm.log
          // rotation above affects no listener here.
          TraceLog.Listeners.Clear();
          TraceLog.Listeners.Add(new EventLogTraceListener(TraceEventLogName));
          TraceLog.Switch = switchLog;
          // Event log entries get date, process and thread IDs from the listener, not from the
          // TimeStamp prefix.
          foreach(var item in TraceLog.Listeners)
          {
            (item as TraceListener).TraceOutputOptions |=  TraceOptions.DateTime | TraceOptions.ProcessId | TraceOptions.ThreadId;
          }

          TraceStarted(TraceLog);

          // A trace begun again after TraceEnd, with new listeners, writes again.
          _traceIsEnded = false;
        }
      }
    }

    /// <summary>
    /// Sets the trace level.
    /// </summary>
    /// <param name="sourceLevel">The trace source level</param>
    public static void SetTraceLevel(System.Diagnostics.SourceLevels sourceLevel)
    {
      try
      {
        lock (_thisLock)
        {
          string msg = string.Format("Trace source level set to {0}", sourceLevel);
          // Written before switching off, because once the level is Off the message would be
          // filtered out.
          if (System.Diagnostics.SourceLevels.Off == sourceLevel)
          {
            // When setting trace off, output a message to the current traces first ...
            WriteMessageToTraceSources(msg);
          }

          // All three sources always share one level. Setting Off also mutes the Log event log
          // source.
          TraceUx.Switch.Level = sourceLevel;
          TraceFm.Switch.Level = sourceLevel;
          TraceLog.Switch.Level = sourceLevel;

          // Written after switching on, so it passes the new level. Levels other than All and Off
          // change the switches silently.
          if (System.Diagnostics.SourceLevels.All == sourceLevel)
          {
            // When setting traces on, ouput a message now that they are on ...
            WriteMessageToTraceSources(msg);
          }
        }
      }
      catch (System.Exception) { }
    }

    /// <summary>
    /// Writes a messagee to the trace sources
    /// </summary>
    /// <param name="msg">Message to send to traces</param>
    private static void WriteMessageToTraceSources(string msg)
    {
      TraceUx.TraceEvent(TraceEventType.Information, 0, msg);
      TraceFm.TraceEvent(TraceEventType.Information, 0, msg);
      TraceLog.TraceEvent(TraceEventType.Information, 0, msg);
    }

    /// <summary>
    /// Trace end
    /// </summary>
    public static void TraceEnd()
    {
      lock (_thisLock)
      {
        // Set first so that calls arriving after the flush and close are dropped rather than
        // written to closed listeners.
        _traceIsEnded = true;

        // TraceEnded writes directly to the source, so the closing lines still go out after the
        // flag is set.
        TraceEnded(TraceUx);
        TraceEnded(TraceFm);
        TraceEnded(TraceLog);

        // Send message and close the trace
        TraceUx.Flush();
        TraceUx.Close();

        TraceFm.Flush();
        TraceFm.Close();

        TraceLog.Flush();
        TraceLog.Close();
      }
    }

    /// <summary>
    /// Makes a time stamp
    /// </summary>
    /// <returns>The time stamp as a string</returns>
    private static string TimeStamp()
    {
      DateTime dt = DateTime.Now;
      // The fields are not zero-padded: 9 h 5 min 3 s 7 ms prints as "9:5:3:7". The date part
      // follows the current culture.
      string msg = dt.ToShortDateString() + " " + string.Format("{0}:{1}:{2}:{3}", dt.Hour, dt.Minute, dt.Second, dt.Millisecond) + " ";
      return msg.PadRight(_dateWidth);
    }

    /// <summary>
    /// Creates a line of information
    /// </summary>
    /// <returns>The line info as a string</returns>
    private static string LineInfo()
    {
      // Skips frame 0 (this method) and frame 1 (the Tm method calling it), so the
      // reported file and line belong to that method's caller. It must be called directly from a
      // public trace method to stay correct. File and line come only from frames that have debug
      // symbols.
      StackTrace st = new StackTrace(2, true);
      StackFrame sf = st.GetFrame(0);
      string msg = string.Format("[{0}]{1} : ({2}) ", System.Threading.Thread.CurrentThread.ManagedThreadId,
                                                      System.IO.Path.GetFileName(sf.GetFileName()),
                                                      sf.GetFileLineNumber());
      return msg.PadRight(_methodWidth);
    }

    /// <summary>
    /// Makes a method information string
    /// </summary>
    /// <returns>String containing the method information</returns>
    private static string MethodInfo()
    {
      // Same two-frame skip as LineInfo. The reported method is whoever called the public trace
      // method.
      StackTrace st = new StackTrace(2, true);
      StackFrame sf = st.GetFrame(0);
      string methodName = string.Format("{0}", sf.GetMethod());
      string msgRedacted = RemoveDetails(methodName);

      return msgRedacted;
    }

    /// <summary>
    /// Removes details from line
    /// </summary>
    /// <param name="rawLine">Line to remove details from</param>
    /// <returns>The redacted line</returns>
    private static string RemoveDetails(string rawLine)
    {
      // Any failure returns the input unchanged.
      string methodName = rawLine;  // Worse case=return the unmodified line
      try
      {
        // Convert the method signature from when method arguments are provided, like:
        //  void TraceBegin(String aFolder, Boolean aAppend);
        // to where the argument is simply nothing
        //  void TraceBegin();

        // Example line:
        // Void TraceException(System.Diagnostics.TraceSource, System.Exception, System.String, System.String, UInt32)
        int parenthesisLocation = rawLine.IndexOf('(');
        if (-1 != parenthesisLocation)
        {
          // Keeps everything up to and including '(' and closes it. "Void Foo(System.String,
          // Int32)" becomes "Void Foo()". Text with no '(' is returned as is.
          methodName = rawLine.Substring(0, parenthesisLocation+1) + ")";
        }
      }
      catch (System.Exception) { }

      return methodName;
    }

    /// <summary>
    /// Trace enter
    /// </summary>
    /// <param name="src">The TraceSource</param>
    public static void TraceEnter(TraceSource src)
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }

        try
        {
          StringBuilder sb = new StringBuilder();
          if (_instance._displayTimeInfo)
          {
            sb.Append(TimeStamp());
          }

          if (_instance._displayLineInfo)
          {
            sb.Append(LineInfo());
          }

          // Indent reads the depth before the increment, so the Enter line sits at the caller's
          // depth and nested calls go one level deeper.
          sb.AppendFormat(Indent("Enter {0}"), MethodInfo().Trim());
          src.TraceEvent(TraceEventType.Information, 0, sb.ToString());
          // Each Enter must be matched by one TraceReturn, which decrements the depth.
          _instance._indent++;

          // Pushed after the write, so the write's own time is not counted in the elapsed time.
          _instance._timeStack.Push(DateTime.Now);
        }
        catch (System.Exception){}
      }
    }

    /// <summary>
    /// Trace enter, but method name passed in (useful for event handlers)
    /// </summary>
    /// <param name="src">The TraceSource</param>
    /// <param name="methodName">The name of the method</param>
    public static void TraceEnter(TraceSource src, string methodName)
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }
        try
        {
          StringBuilder sb = new StringBuilder();
          if (_instance._displayTimeInfo)
          {
            sb.Append(TimeStamp());
          }

          if (_instance._displayLineInfo)
          {
            sb.Append(LineInfo());
          }

          // The name is used as given.
          sb.AppendFormat(Indent("Enter {0}"), methodName);
          src.TraceEvent(TraceEventType.Information, 0, sb.ToString());
          _instance._indent++;
          _instance._timeStack.Push(DateTime.Now);
        }
        catch (System.Exception){}
      }
    }

    /// <summary>
    /// Track the Ux
    /// </summary>
    public static void TrackUx()
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }
        try
        {
          StringBuilder sb = new StringBuilder();
          if (_instance._displayTimeInfo)
          {
            sb.Append(TimeStamp());
          }

          if (_instance._displayLineInfo)
          {
            sb.Append(LineInfo());
          }

          // Goes to TraceUx regardless of the caller's source and is not indented.
          sb.AppendFormat("In: {0}", MethodInfo());
          TraceUx.TraceEvent(TraceEventType.Information, 0, sb.ToString());
        }
        catch (System.Exception){}
      }
    }

    /// <summary>
    /// Track usage of the Ux component, with a short message (message can not be NULL, use TrackUx() instead)
    /// </summary>
    /// <param name="message">A message to trace along with the tracking</param>
    public static void TrackUx(string message)
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }
        try
        {
          StringBuilder sb = new StringBuilder();
          if (_instance._displayTimeInfo)
          {
            sb.Append(TimeStamp());
          }

          if (_instance._displayLineInfo)
          {
            sb.Append(LineInfo());
          }

          sb.AppendFormat("In: {0} Message: {1}", MethodInfo(), message);
          TraceUx.TraceEvent(TraceEventType.Information, 0, sb.ToString());
        }
        catch (System.Exception){}
      }
    }

    /// <summary>
    /// Trace exit return
    /// </summary>
    /// <param name="src">The TraceSource</param>
    public static void TraceReturn(TraceSource src)
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }
        try
        {
          // Placeholder value. Only tsString is written.
          TimeSpan ts = TimeSpan.MinValue;
          string tsString = string.Empty;
          if (_instance._displayElapsed)
          {
            try
            {
              // An empty stack makes Pop throw, which is caught below and shown as "...".
              ts = DateTime.Now - _instance._timeStack.Pop();
              tsString = ts.ToString();
            }
            catch (Exception)
            {
              tsString = "...";
            }
          }
          else if (_instance._timeStack.Count > 0)
          {
            _instance._timeStack.Pop();
          }
          // Decremented before Indent so the Return line lines up with its Enter line.
          _instance._indent--;

          StringBuilder sb = new StringBuilder();
          if (_instance._displayTimeInfo)
          {
            sb.Append(TimeStamp());
          }

          if (_instance._displayLineInfo)
          {
            sb.Append(LineInfo());
          }

          if (_instance._displayElapsed)
          {
            sb.AppendFormat(Indent("Return {0}. Elapsed: {1}"),MethodInfo(), tsString);
          }
          else
          {
            sb.AppendFormat(Indent("Return {0}"), MethodInfo());
          }

          src.TraceEvent(TraceEventType.Information, 0, sb.ToString());
        }
        catch (System.Exception){}
      }
    }

    /// <summary>
    /// Trace exit return with a method name and a message
    /// </summary>
    /// <param name="src">The TraceSource</param>
    /// <param name="methodName">The method name</param>
    /// <param name="message">A message</param>
    public static void TraceReturn(TraceSource src, string methodName, string message)
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }
        try
        {
          // Decrements the depth and pops the start time like the other overload, but the
          // message is not passed through Indent, so this line is not indented.
          _instance._indent--;
          if (_instance._timeStack.Count > 0)
          {
            _instance._timeStack.Pop();
          }
          StringBuilder sb = new StringBuilder();
          if (_instance._displayTimeInfo)
          {
            sb.Append(TimeStamp());
          }

          if (_instance._displayLineInfo)
          {
            sb.Append(LineInfo());
          }

          sb.AppendFormat("Return {0} {1}", methodName, message);
          src.TraceEvent(TraceEventType.Information, 0, sb.ToString());
        }
        catch (System.Exception){}
      }
    }

    /// <summary>
    /// Traces an error event with an integer value and a string message (no formatting embedded in the message)
    /// </summary>
    /// <param name="src">The TraceSource</param>
    /// <param name="value">The integer value for the message</param>
    /// <param name="message">The message</param>
    public static void TraceError(TraceSource src, int value, string message)
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }
        try
        {
            StringBuilder sb = new StringBuilder();
            if (_instance._displayTimeInfo)
            {
                sb.Append(TimeStamp());
            }

            if (_instance._displayLineInfo)
            {
                sb.Append(LineInfo());
            }

            // The message goes in as data, so braces in it are not treated as format placeholders.
            sb.AppendFormat("{0}", Indent(message));
            src.TraceEvent(TraceEventType.Error, value, sb.ToString());
        }
        catch (System.Exception){}
      }
    }

    /// <summary>
    /// Traces an error event with an integer value and a string message (message supports formatting)
    /// </summary>
    /// <param name="src">The TraceSource</param>
    /// <param name="value">The integer value for the message</param>
    /// <param name="message">The message</param>
    /// <param name="args">Message arguments</param>
    public static void TraceError(TraceSource src, int value, string message, params object[] args)
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }
        try
        {
          StringBuilder sb = new StringBuilder();
          if (_instance._displayTimeInfo)
          {
            sb.Append(TimeStamp());
          }

          if (_instance._displayLineInfo)
          {
            sb.Append(LineInfo());
          }

          sb.AppendFormat("{0}", Indent(message));
          // Here the whole composed line, prefix included, becomes the format string for args. A
          // mismatch between placeholders and args throws and is swallowed.
          src.TraceEvent(TraceEventType.Error, value, sb.ToString(), args);
        }
        catch (System.Exception){}
      }
    }

    /// <summary>
    /// Traces an informational event with a string message (no formatting embedded in the message)
    /// </summary>
    /// <param name="src">The TraceSource</param>
    /// <param name="message">The message</param>
    public static void TraceInformation(TraceSource src, string message)
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }
        try
        {
          StringBuilder sb = new StringBuilder();
          if (_instance._displayTimeInfo)
          {
            sb.Append(TimeStamp());
          }

          if (_instance._displayLineInfo)
          {
            sb.Append(LineInfo());
          }

          sb.AppendFormat("{0}", Indent(message));
          src.TraceEvent(TraceEventType.Information, 0, sb.ToString());
        }
        catch (System.Exception){}
      }
    }

    /// <summary>
    /// Traces an informational event with a string message (message supports formatting)
    /// </summary>
    /// <param name="src">The TraceSource</param>
    /// <param name="message">The message</param>
    /// <param name="args">Message arguments</param>
    public static void TraceInformation(TraceSource src, string message, params object[] args)
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }
        try
        {
          // A FormatException from mismatched placeholders is caught below and the message is
          // dropped.
          string msg = string.Format(message, args);

          StringBuilder sb = new StringBuilder();
          if (_instance._displayTimeInfo)
          {
            sb.Append(TimeStamp());
          }

          if (_instance._displayLineInfo)
          {
            sb.Append(LineInfo());
          }

          sb.AppendFormat("{0}", Indent(msg));
          src.TraceEvent(TraceEventType.Information, 0, sb.ToString());
        }
        catch (System.Exception){}
      }
    }

    /// <summary>
    /// Traca an exception
    /// </summary>
    /// <param name="src">The TraceSource</param>
    /// <param name="ex">The exception object</param>
    public static void TraceException(TraceSource src, Exception ex)
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }
        // The lock is reentrant for the same thread, so calling the other overload while holding
        // it does not block.
        TraceException(src, ex, null);
      }
    }

    /// <summary>
    /// Trace a detected exception
    /// </summary>
    /// <param name="src">The TraceSource</param>
    /// <param name="ex">The exception</param>
    /// <param name="note">A note to append to the trace message</param>
    public static void TraceException(TraceSource src, Exception ex, string note)
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }
        try
        {
          StringBuilder sb = new StringBuilder();
          // The timestamp becomes the start of the format string below. The exception text and
          // stack go in as arguments, so braces in them are safe.
          string msg = _instance._displayTimeInfo ? TimeStamp() : string.Empty;

          // Obtain a StackTrace object for a new exception
          StackTrace st = new StackTrace(ex, true);

          // Get a StackFrame object for each method on the stack trace
          foreach (StackFrame sf in st.GetFrames())
          {
            // One line per frame, as "file: method: line". File and line are empty or 0 for frames
            // without symbols.
            sb.AppendLine(sf.GetFileName() + ": " + sf.GetMethod() + ": " + sf.GetFileLineNumber());
          }

          if (string.IsNullOrEmpty(note))
          {
            // Event id 1 is used for every exception trace.
            src.TraceEvent(TraceEventType.Error, 1, msg + "\nException: {0}\nStack: {1}", ex.Message, sb.ToString());
          }
          else 
          { 
            src.TraceEvent(TraceEventType.Error, 1, msg + "\nException: {0}\nStack: {1}\nNote: {2}", ex.Message, sb.ToString(), note);
          }
        }
        catch (System.Exception){}
      }
    }

    /// <summary>
    /// Trace an XML string.
    /// Will output with XML formatting (XML representation of the XML in the string).
    /// NOTE: If want XML formatting, can not use message formatting
    /// </summary>
    /// <param name="src">The TraceSource</param>
    /// <param name="xml">The string containing the XML</param>
    public static void TraceXml(TraceSource src, string xml)
    {
      lock (_thisLock)
      {
        if (_traceIsEnded)
        {
          return;
        }
        try
        {
          // Trace with XML formatting
          // The UnescapedXmlDiagnosticData class does not escape the XML
          // Traced as raw XML data rather than escaped text.
          UnescapedXmlDiagnosticData uedd = new UnescapedXmlDiagnosticData(xml);

          src.TraceData(TraceEventType.Error, 38, uedd);

          // Alternatively, trace like this, which also 'escapes' the XML
          src.TraceEvent(TraceEventType.Error, 38, xml);

          // DisplayProperties throws unless the source has the matching Xml listener as an
          // EventSchemaTraceListener. That exception is swallowed here.
          DisplayProperties(src);
        }
        catch (System.Exception){}
      }
    }

    /// <summary>
    /// Trace started
    /// </summary>
    /// <param name="src">The TraceSource</param>
    public static void TraceStarted(TraceSource src)
    {
      lock (_thisLock)
      {
        // Writes directly, with no ended check, so it works while TraceBegin holds the lock.
        src.TraceEvent(TraceEventType.Information, 0, "Trace Started {0}", TimeStamp());

        // The folder of the assembly containing Tm, not the current directory.
        string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        src.TraceEvent(TraceEventType.Information, 0, "Starting folder: {0}", folder);
      }
    }

    /// <summary>
    /// Traces the 'ended' message
    /// </summary>
    /// <param name="src">The TraceSource</param>
    public static void TraceEnded(TraceSource src)
    {
      lock (_thisLock)
      {
        // Output a trace message, but don't call TraceInformation (which checks for ended 'state') to avoid deadlock
        src.TraceEvent(TraceEventType.Information, 0, "Trace Ended {0}", TimeStamp());
      }
    }

    /// <summary>
    /// Display the TraceSource properties
    /// </summary>
    /// <param name="src"></param>
    public static void DisplayProperties(TraceSource src)
    {
      lock (_thisLock)
      {
        string tmp = null;
        // Only the three known source names are accepted. Any other name throws ArgumentException.
        switch (src.Name)
        {
          case traceUxPrefix: tmp = traceListenerNameUxXml; break;
          case traceFmPrefix: tmp = traceListenerNameFmXml; break;
          case traceLogPrefix: tmp = traceListenerNameLogXml; break;
          default: throw new ArgumentException("invalid trace source name");
        }

        Console.WriteLine();
        Console.WriteLine("Properties for {0}", src.Name);
        // The cast throws if the named listener is missing or is another listener type.
        Console.WriteLine("  IsThreadSafe?           : " + ((EventSchemaTraceListener)src.Listeners[tmp]).IsThreadSafe);
        Console.WriteLine("  BufferSize              : " + ((EventSchemaTraceListener)src.Listeners[tmp]).BufferSize);
        Console.WriteLine("  MaximumFileSize         : " + ((EventSchemaTraceListener)src.Listeners[tmp]).MaximumFileSize);
        Console.WriteLine("  MaximumNumberOfFiles    : " + ((EventSchemaTraceListener)src.Listeners[tmp]).MaximumNumberOfFiles);
        Console.WriteLine("  Name                    : " + ((EventSchemaTraceListener)src.Listeners[tmp]).Name);
        Console.WriteLine("  TraceLogRetentionOption : " + ((EventSchemaTraceListener)src.Listeners[tmp]).TraceLogRetentionOption);
        Console.WriteLine("  TraceOutputOptions      : " + ((EventSchemaTraceListener)src.Listeners[tmp]).TraceOutputOptions);
        Console.WriteLine();
      }
    }

    /// <summary>
    /// Works with the DEBUG symbol to output the trace
    /// </summary>
    [Conditional("DEBUG")]
    public static void DebugPrintTrace()
    {
      lock (_thisLock)
      {
        StackTrace st = new StackTrace(true);
        // Get calling stack frame
        StackFrame sf = st.GetFrame(1);
        Console.WriteLine("Trace " + sf.GetMethod().Name + " " + sf.GetFileName() + ":" + sf.GetFileLineNumber() + "\n");
      }
    }

    /// <summary>
    /// Deletes a trace file given the filename with the entire path
    /// </summary>
    /// <param name="filename">The traces filename</param>
    public static void DeleteTraceFile(string filename)
    {
      try
      {
        // Blank names are ignored. A bare file name with no folder part is ignored too, because
        // both parts must be non-blank.
        if (!string.IsNullOrWhiteSpace(filename))
        {
          string folder = Path.GetDirectoryName(filename);
          string file = Path.GetFileName(filename);

          if (!string.IsNullOrWhiteSpace(folder) && !string.IsNullOrWhiteSpace(file))
          {
            DeleteTraceFile(folder, file);
          }
        }
      }
      catch (System.Exception ex)
      {
        // Runs only after the rotation's own handler, so this is reached only by failures in
        // splitting the path.
        Tm.TraceException(Tm.TraceFm, ex);
      }
    }

    /// <summary>
    /// Deletes a trace file given the filename and folder
    /// </summary>
    /// <param name="folder">The traces folder</param>
    /// <param name="file">The traces file</param>
    public static void DeleteTraceFile(string folder, string file)
    {
      try
      {
        string fileTarget = PathCombine(folder, file);
        if (File.Exists(fileTarget))
        {
          // use the following for naming : TEST1.trc --> TEST1Prev1.trc --> TEST1Prev2.trc
          string extension = Path.GetExtension(fileTarget);
          string fileNoExt = Path.GetFileNameWithoutExtension(fileTarget);
          // Example: TraceFm.trc rotates to TraceFmPrev1.trc, and TraceFmPrev1.trc to
          // TraceFmPrev2.trc.
          string filePrev1 = PathCombine(folder, fileNoExt + "Prev1" + extension);
          string filePrev2 = PathCombine(folder, fileNoExt + "Prev2" + extension);

          // The oldest file goes first, then each file moves up one slot. File.Move throws when
          // the target exists, so this order is required. Any failure stops the rotation part-way,
          // and the error is ignored.
          if (File.Exists(filePrev2))
          {
            File.Delete(filePrev2);
          }
          if (File.Exists(filePrev1))
          {
            File.Move(filePrev1, filePrev2);
          }
          if (File.Exists(fileTarget))
          {
            File.Move(fileTarget, filePrev1);
          }
        }
      }
      catch (System.Exception) { }
    }

    /// <summary>
    /// Creates an XML file
    /// </summary>
    /// <param name="fileName">The file name (include the full path)</param>
    private static void CreateXml(string fileName)
    {
      XElement xmlDoc = new XElement("FmTrace", new XElement("TraceItems"));
      xmlDoc.Save(fileName);
    }

    private static string PathCombine(string folder, string file)
    {
      string fileTarget = null;

      try
      {
        // Throws on invalid path characters. The error is traced and null is returned, which later
        // makes the listener or file calls fail.
        fileTarget = Path.Combine(folder, file);
      }
      catch (Exception ex)
      {
        TraceException(TraceFm, ex);
      }

      return fileTarget;
    }

    /// <summary>
    /// Makes the indentation string
    /// </summary>
    /// <param name="message">The message to indent</param>
    /// <returns>Indentation string</returns>
    private static string Indent(string message)
    {
      // Left starting point for display aesthetics

      // Guard against _indent being so high we overrun the _indentSpace
      if (_instance._indent > _instance._indentSpace.Length)
      {
        _instance._indent = _instance._indentSpace.Length;
      }

      // Indent the message
      if (_instance._indent > 0 && _instance._indent <= 20)
      {
        return _instance._indentSpace[_instance._indent] + message;
      }
      else
      {
        return message;
      }
    }
  }

  /// <summary>
  /// A trace method enter/exit pair of objects with which 'using' statements can be used
  /// </summary>
  public class Tm_EnterExit : IDisposable
  {
    private DateTime _startTime;
    private System.Diagnostics.TraceSource _trcSrc;
    private string _methodName;
    private string _message;

    /// <summary>
    /// Trace Enter-Exit construction calls TraceEnter
    /// </summary>
    public Tm_EnterExit()
    {
      _startTime = DateTime.Now;
      // The parameterless form always traces to the Fm source and names the calling method (the
      // frame above this constructor) on both the Enter and the Return line.
      _trcSrc = Tm.TraceFm;
      _methodName = new StackFrame(1).GetMethod().Name + "()";
      _message = string.Empty;
      Tm.TraceEnter(_trcSrc, _methodName);
    }

    /// <summary>
    /// Trace Enter-Exit construction calls TraceEnter passing a method name
    /// </summary>
    public Tm_EnterExit(TraceSource traceSource, string methodName)
    {
      _startTime = DateTime.Now;
      _trcSrc = traceSource;
      _methodName = methodName;
      // The message field stays null unless AddMessage is called, and it formats as empty.
      Tm.TraceEnter(_trcSrc, methodName);
    }

    /// <summary>
    /// Add a message to append to duration message
    /// </summary>
    /// <param name="msg">The message to append to the trace duration statement</param>
    public void AddMessage(string msg)
    {
      // Replaces any earlier message. Only the last one is appended at Dispose.
      _message = msg;
    }

    /// <summary>
    /// Trace method duration (in TraceExit)
    /// </summary>
    public void Dispose()
    {
      TraceExit();
    }

    /// <summary>
    /// The finalizer does nothing, so an instance that is never disposed writes no Return line and
    /// the indent depth stays one level too deep.
    /// </summary>
    ~Tm_EnterExit()
    {
    }

    private void TraceExit()
    {
      // Measured from construction, independently of Tm's time stack.
      TimeSpan duration = (DateTime.Now - _startTime);
      Tm.TraceReturn (_trcSrc, _methodName, string.Format("Duration:{0} {1}", duration.TotalMilliseconds, _message));
    }
  }
}
