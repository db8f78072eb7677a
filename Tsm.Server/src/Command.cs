/*
 * Runs one invocation of the administrative client against a server Instance and collects what it
 * prints. Execute checks its inputs and creates an auto-reset wait handle. It then calls Start,
 * which writes the command text to a macro file for the text-based types, builds the argument
 * string and hands both to a new CommandMonitor. Execute then blocks until a completion handler or
 * its own catch signals the handle. Output lines accumulate into Output, and one marked line sets
 * ReturnCode. Error lines and failure messages accumulate into Errors, and each Execute replaces
 * the shared wait handle, monitor and status fields.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

using Valmebex.Common;
using Valmebex.ProcessUtils;
using Valmebex.Diagnostics.Tracing;

namespace Tsm.Server
{
  public class Command
  {
    #region Constants and Readonly Fields

    /// <summary>
    /// Receives every non-null stdout line from MonitorOutputHandler, and Output returns its
    /// current text as a string.
    /// </summary>
    private readonly StringBuilder _builderOutput = new StringBuilder();
    /// <summary>
    /// Collects stderr lines, exception messages and the monitor's Errors text, which Errors
    /// exposes.
    /// </summary>
    private readonly StringBuilder _builderError = new StringBuilder();
    #endregion

    #region Enums

    /// <summary>
    /// Command, Transaction and None write the text to a macro file, Monitor adds -console, and
    /// Interactive passes only the connection options.
    /// </summary>
    public enum CommandType
    {
      Command,
      Monitor,
      Interactive,
      Transaction,
      None
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Starts with empty Text and no server, so Execute on such an instance returns -2 until both
    /// are set.
    /// </summary>
    public Command()
    {
      ReturnCode = 0;
      Text = String.Empty;
      TsmServer = null;
      Type = CommandType.Command;
    }

    /// <summary>
    /// ReturnCode is not assigned here, so it keeps its default of 0.
    /// </summary>
    public Command(CommandType type, string text, Instance tsmServer)
    {
      Type = type;
      Text = text;
      TsmServer = tsmServer;
    }

    #endregion

    #region Properties

    public string Text { get; set; }

    public int ReturnCode { get; set; }

    public Instance TsmServer { get; set; }

    public CommandType Type { get; set; }

    public string Output
    {
      get { return _builderOutput.ToString(); }
    }

    public string Errors
    {
      get { return _builderError.ToString(); }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns -2 when the server or text is missing and -1 when Start throws. Otherwise it returns
    /// the current ReturnCode, which only a marked output line changes, and it blocks the calling
    /// thread until the run completes.
    /// </summary>
    public int Execute()
    {
      Tm.TraceEnter(Tm.TraceFm);

      var valid = true;

      if (TsmServer == null)
      {
        Tm.TraceError(Tm.TraceFm, 1, "tsm server is null");
        valid = false;
      }

      // An empty string counts as missing, just like null, and both checks run so that each
      // missing input is reported.
      if (Text == null || Text.Length == 0)
      {
        Tm.TraceError(Tm.TraceFm, 1, "command is null");
        valid = false;
      }

      if (!valid)
      {
        ReturnCode = -2;
      }
      else
      {
        // Created before Start because the completion handlers signal it, and auto-reset means one
        // Set releases the single WaitOne below.
        _selectWait = new EventWaitHandle(false, EventResetMode.AutoReset);

        Tm.TraceInformation(Tm.TraceFm, "Starting the command");

        try
        {
          Start(TsmServer, Type, Text, MonitorOutputHandler, MonitorErrorHandler, ProgressChanged,
            RunWorkerCompleted);
        }
        catch (Exception e)
        {
          Tm.TraceException(Tm.TraceFm, e);
          _status = e.Message;
          _builderError.AppendLine(e.Message);
          // Signalling here stops the WaitOne below from blocking when no completion handler will
          // run.
          _selectWait.Set();
          ReturnCode = -1;
        }

        Tm.TraceInformation(Tm.TraceFm, "Waiting for the command to complete");

        // Returns after the first Set from RunWorkerCompleted, CommandMonitorCompleted or the
        // catch above.
        _selectWait.WaitOne();

        Tm.TraceInformation(Tm.TraceFm, "The command completed");
      }

      Tm.TraceReturn(Tm.TraceFm);

      return ReturnCode;
    }

    /// <summary>
    /// Public, but its completion handler signals the handle that Execute creates, so it relies on
    /// Execute having created that handle first.
    /// </summary>
    public void Start(Instance server, CommandType cmdType, string command, DataReceivedEventHandler monitorOutputHandler,
      DataReceivedEventHandler monitorErrorHandler, ProgressChangedEventHandler progressChanged,
      RunWorkerCompletedEventHandler runWorkerCompleted)
    {
      Tm.TraceEnter(Tm.TraceFm);

      var cfg = new CustomConfiguration();

      var clientPath = string.Empty;
      var argStr = new StringBuilder();

      var snapinPath = Folders.FmSnapinScriptsFolder;
      var baPath = Folders.BAClientFolder;
      // The option file path is quoted so that a folder name with spaces stays one argument.
      var opt = StringUtils.Quoted(Files.PathCombine(Folders.BAClientFolder, cfg.Settings.ClientOptFilename));
      const string scriptName = "cmd.mac";
      var scriptPath = Files.PathCombine(snapinPath, scriptName);

      const string argCmdString =
        @" -id={0} -pa={1} -tcps={2} -tcpp={3} -optfile={4} -itemcommit -display=list macro ""{5}""";
      const string argMonString = " -id={0} -pa={1} -tcps={2} -tcpp={3} -optfile={4} -console";
      const string argIntString = " -id={0} -pa={1} -tcps={2} -tcpp={3} -optfile={4}";

      clientPath = Files.TsmAdminClient;

      // The default is written back into the caller's Instance, so the change persists on that
      // object.
      if (string.IsNullOrEmpty(server.ServerPort))
        server.ServerPort = "1500";

      switch (cmdType)
      {
        case CommandType.Command:
        case CommandType.Transaction:
        case CommandType.None:
          // The previous macro is deleted and recreated, so the file holds only this call's text.
          if (File.Exists(scriptPath))
            File.Delete(scriptPath);

          using (var file = File.CreateText(scriptPath))
            file.WriteLine(command);

          // The macro path ends the argument string inside quotes, after -itemcommit
          // -display=list, so a path with spaces survives.
          argStr.AppendFormat(argCmdString, server.Id, server.Pa, server.ServerAddress, server.ServerPort, opt,
            scriptPath);
          break;

        case CommandType.Monitor:
          argStr.AppendFormat(argMonString, server.Id, server.Pa, server.ServerAddress, server.ServerPort, opt);
          break;

        case CommandType.Interactive:
          argStr.AppendFormat(argIntString, server.Id, server.Pa, server.ServerAddress, server.ServerPort, opt);
          break;
      }

      // A new monitor is created per Start, and the subscription below lets its completion release
      // Execute's wait.
      _cm = new CommandMonitor();

      _cm.CommandMonitorCompleted += CommandMonitorCompleted;

      try
      {
        Tm.TraceInformation(Tm.TraceFm, "starting command monitor");

        // The caller's handlers receive output, error lines, progress and completion from the
        // monitor.
        _cm.Start(baPath, clientPath.ToString(), argStr.ToString(), monitorOutputHandler, monitorErrorHandler,
          progressChanged, runWorkerCompleted);

        Tm.TraceInformation(Tm.TraceFm, "completed command monitor");
      }
      catch (Exception e)
      {
        // The failure is recorded in Errors and the status, but it is not rethrown to Execute.
        Tm.TraceException(Tm.TraceFm, e);
        _status = e.Message;
        _builderError.AppendLine(e.Message);
      }

      Tm.TraceReturn(Tm.TraceFm);
    }

    #endregion

    #region Event Handlers

    private void MonitorOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
    {
      try
      {
        if (outLine != null && outLine.Data != null)
        {
          _builderOutput.AppendLine(outLine.Data);

          // Contains matches the marker anywhere in the line, but Substring drops the first eight
          // characters, which are the marker only when the line starts with it.
          if (outLine.Data.Contains("ANS8002I"))
          {
            var res = outLine.Data.Substring("ANS8002I".Length);
            var num = StringUtils.ExtractNumber(res, "0");
            // Convert.ToInt16 throws unless the extracted text is a number from -32768 to 32767.
            // The catch then leaves ReturnCode unchanged while the line stays in Output, and a
            // later marked line overwrites an earlier one.
            ReturnCode = Convert.ToInt16(num);

            Tm.TraceInformation(Tm.TraceFm, "result: {0}, value: {1}", num, ReturnCode);
          }
        }
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }
    }

    private void MonitorErrorHandler(object sendingProcess, DataReceivedEventArgs outLine)
    {
      Tm.TraceEnter(Tm.TraceFm);

      if (outLine != null && outLine.Data != null)
      {
        Tm.TraceInformation(Tm.TraceFm, "Error output from server: {0}", outLine.Data);
        _builderError.AppendLine(outLine.Data);
      }

      Tm.TraceReturn(Tm.TraceFm);
    }

    private void ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      _progress = e.ProgressPercentage;
    }

    private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      Tm.TraceEnter(Tm.TraceFm);
      try
      {
        // The branches are checked in order: error, then cancellation, then result. If Result is
        // null, ToString throws, the catch absorbs the exception and the finally still signals.
        if (e.Error != null)
        {
          Tm.TraceInformation(Tm.TraceFm, "Exception from server: {0}", e.Error.Message);
          _status = e.Error.Message;
          _builderError.AppendLine(e.Error.Message);
        }
        else if (e.Cancelled)
        {
          Tm.TraceInformation(Tm.TraceFm, "Operation canceled.");
          _status = "Cancelled";
        }
        else
        {
          Tm.TraceInformation(Tm.TraceFm, "Operation succeeded.");
          _status = e.Result.ToString();
        }
      }
      catch (Exception exc)
      {
        Tm.TraceException(Tm.TraceFm, exc);
      }
      finally
      {
        // Placed in finally so Execute's WaitOne is released even when reporting fails.
        _selectWait.Set();
      }

      Tm.TraceReturn(Tm.TraceFm);
    }

    private void CommandMonitorCompleted(object sender, CommandMonitorCompletedEventArgs args)
    {
      Tm.TraceEnter(Tm.TraceFm);

      try
      {
        // Success needs both an exit and status 0, and in either case the monitor's Errors text is
        // appended to Errors.
        if (args.Exited && args.Status == 0)
        {
          Tm.TraceInformation(Tm.TraceFm, "Completed successfully");
          _status = "Completed";
          _builderError.AppendLine(_cm.Errors.ToString());
        }
        else
        {
          _status = args.StatusMessage;
          _builderError.AppendLine(_cm.Errors.ToString());
          Tm.TraceInformation(Tm.TraceFm, "Command monitor completed with bad status. Exited: {0}, Status: {1}, Errors: {2}",
            args.Exited, args.Status, _builderError.ToString());
        }
      }
      catch (Exception e)
      {
        Tm.TraceException(Tm.TraceFm, e);
      }
      finally
      {
        // Whichever completion handler runs first is the one that releases Execute.
        _selectWait.Set();
      }

      Tm.TraceReturn(Tm.TraceFm);
    }

    #endregion

    #region Private Fields

    private CommandMonitor _cm;
    
    private int _progress;
    /// <summary>
    /// Holds the latest message from an exception, the worker or the monitor, and starts empty.
    /// </summary>
    private string _status = string.Empty;


    /// <summary>
    /// Replaced by each Execute and set by both completion handlers and by Execute's catch.
    /// </summary>
    private EventWaitHandle _selectWait;

    #endregion
  } // End of class Command
} // End of namespace Tsm.Server
