/*
 * Runs an external command to completion on a background thread and hands back its output, errors
 * and return codes. WinCommand.Execute checks its settings, then Start creates a CommandMonitor
 * whose BackgroundWorker calls ProcessMonitor.StartMonitoring, and stdout and stderr lines come
 * back through WinCommand's handlers into two StringBuilders. The calling thread blocks on an
 * auto-reset event, which is set either by CommandMonitorCompleted after a run with status 0 or by
 * the worker's RunWorkerCompleted. Launcher starts a program with no monitoring at all.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Security.AccessControl;
using System.Security.Principal;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.ProcessUtils
{
    public class WinCommand
    {
        private StringBuilder _builderOutput = new StringBuilder();
        private StringBuilder _builderError = new StringBuilder();
        /// <summary>
        /// The CommandMonitor of the latest Start. Both completion handlers read its ExitCode and
        /// Errors.
        /// </summary>
        private CommandMonitor _cm;
        private int _progress;
        private string _status = String.Empty;
        /// <summary>
        /// The event of the Execute call in progress, replaced on each call under _runLock. The
        /// completion handlers signal it to release that call.
        /// </summary>
        private System.Threading.EventWaitHandle _selectWait;
        private readonly object _runLock = new object();

        public WinCommand()
        {
            TsmReturnCode = 0;
            Cmd = String.Empty;
            Args = String.Empty;
            WorkingDir = String.Empty;
            ExitCode = 0;
        }

        public string Cmd { get; set; }
        public string Args { get; set; }
        public string Output { get { return _builderOutput.ToString(); } }
        public string Errors { get { return _builderError.ToString(); } }
        public int Progress { get { return _progress; } }
        /// <summary>
        /// Set from an ANS8002I output line, or to 1 when Execute rejects its settings. Execute
        /// returns this value.
        /// </summary>
        public int TsmReturnCode { get; set; }
        public int ExitCode { get; set; }
        public string WorkingDir { get; set; }

        public int Execute(string cmd, string args, string workingDir)
        {
            Cmd = cmd;
            Args = args;
            WorkingDir = workingDir;

            int rc = Execute();

            return rc;
        }

        public int Execute()
        {
            bool isValid = true;
            // Both checks run before returning, so every missing setting is traced. Args may stay
            // empty.
            if (Cmd == null || Cmd.Length == 0)
            {
                Tm.TraceError(Tm.TraceFm, 1, "Execute: A Command must be specified.");
                isValid = false;
            }

            if (WorkingDir == null || WorkingDir.Length == 0)
            {
                Tm.TraceError(Tm.TraceFm, 1, "Execute: A Working Directory must be specified.");
                isValid = false;
            }

            if (isValid == false)
            {
                TsmReturnCode = 1;
                return TsmReturnCode;
            }
            else
            {
                // Each call gets a fresh event, which the completion lambda captures to tell
                // whether it still belongs to the current call. If a later Execute has already
                // replaced _selectWait, a late RunWorkerCompleted from this run is dropped and
                // does not release the newer wait.
                EventWaitHandle wait = new EventWaitHandle(false, EventResetMode.AutoReset);
                // Holding the lock while assigning and starting keeps the completion lambda from
                // comparing against _selectWait before it is set.
                lock (_runLock)
                {
                    _selectWait = wait;
                    Start(Cmd, Args, WorkingDir, new DataReceivedEventHandler(MonitorOutputHandler), new DataReceivedEventHandler(MonitorErrorHandler), new ProgressChangedEventHandler(ProgressChanged), new RunWorkerCompletedEventHandler((s, e) => { lock (_runLock) { if (_selectWait == wait) RunWorkerCompleted(s, e); } }));
                }
                // Blocks until one completion path signals. A second Set from the other path lands
                // on this call's own event, which no later call waits on.
                _selectWait.WaitOne();

                // Returns the code parsed from the output, not the process exit code, which stays
                // in ExitCode.
                return TsmReturnCode;
            }
        }

        /// <summary>
        /// Returns as soon as the worker is started. The given handlers receive lines, progress and
        /// completion, while CommandMonitorCompleted is always wired to this instance.
        /// </summary>
        public void Start(string command, string arguments, string workingDir, DataReceivedEventHandler monitorOutputHandler, DataReceivedEventHandler monitorErrorHandler, ProgressChangedEventHandler progressChanged, RunWorkerCompletedEventHandler runWorkerCompleted)
        {
            _cm = new CommandMonitor();
            _cm.CommandMonitorCompleted += new CommandMonitorCompletedEventHandler(CommandMonitorCompleted);
            
            _cm.Start(workingDir, command, arguments, monitorOutputHandler, monitorErrorHandler, progressChanged, runWorkerCompleted);

        }

        private void MonitorOutputHandler(object sendingProcess, System.Diagnostics.DataReceivedEventArgs outLine)
        {
            // Null Data marks the end of the stream and is skipped. This handler runs on a
            // thread-pool thread while the process is still writing.
            if (outLine.Data != null)
            {
                _builderOutput.AppendLine(outLine.Data);

                if (outLine.Data.Contains("ANS8002I"))
                {
                    string line = outLine.Data;
                    //ANS8002I Highest return code was 11.
                    string[] tokens = line.Split(' ');
                    // The last token, 11. in the sample below, becomes "11 " once the dot is
                    // replaced. Convert.ToInt16 accepts the trailing space and yields 11.
                    string returnCode = tokens[tokens.Length - 1];
                    returnCode = returnCode.Replace(".", " ");
                    TsmReturnCode = Convert.ToInt16(returnCode);
                }
            }
        }
        private void MonitorErrorHandler(object sendingProcess, System.Diagnostics.DataReceivedEventArgs outLine)
        {
            if (outLine.Data != null)
            {
                _builderError.AppendLine(outLine.Data);
            }
        }
        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            _progress = e.ProgressPercentage;
            
        }
        /// <summary>
        /// Raised after DoWork returns, so it follows CommandMonitorCompleted. It always signals
        /// the wait, which covers runs where that handler did not.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // First, handle the case where an exception was thrown. 
            if (e.Error != null)
            {
                _status = e.Error.Message;
                _builderError.AppendLine(e.Error.Message);
            }
            else if (e.Cancelled)
            {
                // Next, handle the case where the user canceled 
                // the operation. 
                // Note that due to a race condition in 
                // the DoWork event handler, the Cancelled 
                // flag may not have been set, even though 
                // CancelAsync was called.
                _status = "Cancelled";
            }
            else
            {
                // Finally, handle the case where the operation 
                // succeeded.
                _status = e.Result != null ? e.Result.ToString() : _status;
                // ExitCode is taken from the monitor only when the worker neither failed nor was
                // cancelled.
                ExitCode = _cm.ExitCode;
            }
            _selectWait.Set();
        }

        private void CommandMonitorCompleted(object sender, CommandMonitorCompletedEventArgs args)
        {
            try
            {
                // Exited is always true as raised by backgroundWorker_DoWork, and Status is 1 only
                // when an exception escaped StartMonitoring. A process that fails to start still
                // arrives with Status 0, because StartMonitoring reports that failure through its
                // return value and Errors.
                if (args.Exited && args.Status == 0)
                {
                    ExitCode = _cm.ExitCode;
                    _builderError.AppendLine(_cm.Errors.ToString());
                    _status = "Completed";
                    // Releases Execute before RunWorkerCompleted runs.
                    _selectWait.Set();
                }
                else
                {
                    // No Set happens here; this case leaves the release to RunWorkerCompleted.
                    _status = args.StatusMessage;
                    _builderError.AppendLine(_cm.Errors.ToString());


                    Tm.TraceInformation(Tm.TraceFm, 
                        "Command monitor completed with bad status. Exited: {0}, Status: {1}, Errors: {2}", 
                        args.Exited, 
                        args.Status,
                        _builderError.ToString() );
                }
            }
            catch (Exception x)
            {
                Tm.TraceException(Tm.TraceFm, x);
            }
        }
    }
    /// <summary>
    /// Owns one BackgroundWorker and one ProcessMonitor per Start and reports the end of each run
    /// through CommandMonitorCompleted, raised on the worker thread.
    /// </summary>
    public class CommandMonitor
    {
        public event CommandMonitorCompletedEventHandler CommandMonitorCompleted;

        private ProcessMonitor _process;
        private StringBuilder _errors = new StringBuilder();
        private MyBackgroundWorker _backgroundWorker;
        /// <summary>
        /// Set true by IssueCommand and false when DoWork ends, besides the public setter.
        /// </summary>
        private bool _isRunning;   

        public CommandMonitor()
        {
            _process = null;
            _backgroundWorker = null;
            _isRunning = false;
            ExitCode = 0;

        }

        public string Errors
        {
            get { return _errors.ToString(); }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            set { _isRunning = value; }
        }
        public int ExitCode { get; set; }

        public void IssueCommand(string command)
        {
            _process.IssueCommand(command);
            _isRunning = true;
        }

        public void Kill()
        {
            _process.Kill();
        }

        public void Start(string workingDir, string application, string parameters, DataReceivedEventHandler monitorOutputHandler, System.Diagnostics.DataReceivedEventHandler monitorErrorHandler, ProgressChangedEventHandler progressChanged, RunWorkerCompletedEventHandler runWorkerCompleted)
        {
            Tm.TraceEnter(Tm.TraceFm);
            WorkerArgs workerArgs = new WorkerArgs(workingDir, application, parameters, _backgroundWorker,
                monitorOutputHandler, monitorErrorHandler);

            // Every Start creates a new worker and ProcessMonitor, so no earlier run's objects are
            // reused.
            _backgroundWorker = new MyBackgroundWorker();
            _backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(runWorkerCompleted);
            _backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(progressChanged);
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.WorkerReportsProgress = true;
            _process = new ProcessMonitor();

            try
            {
                // RunWorkerAsync returns at once. Exceptions raised while starting the worker are
                // kept in Errors instead of being thrown.
                Tm.TraceInformation(Tm.TraceFm, "starting async");
                // Kick off the asynchronous operation. 
                _backgroundWorker.RunWorkerAsync(workerArgs);
                Tm.TraceInformation(Tm.TraceFm, "returned from async");
            }
            catch (Exception x)
            {
                _errors.AppendLine(x.Message);
                _errors.AppendLine(x.StackTrace);
            }



            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Only sets CancellationPending. Neither DoWork nor StartMonitoring reads it, so the
        /// running child is ended only through Kill.
        /// </summary>
        public void CancelBackgroundWorker()
        {
            _backgroundWorker.CancelAsync();
        }

        /// <summary>
        /// Runs on the worker thread and blocks inside StartMonitoring until the child exits.
        /// ExitCode and Errors are copied before the completion event is raised, so its handlers
        /// see them.
        /// </summary>
        private void backgroundWorker_DoWork(object sender,DoWorkEventArgs e)
        {
             
            BackgroundWorker worker = sender as BackgroundWorker;
            int status = 0;
            string message = String.Empty;
            
            try
            {
                Tm.TraceInformation(Tm.TraceFm, "starting process monitor");
                // start the monitor
                e.Result = _process.StartMonitoring(worker, e);
                ExitCode = _process.ExitCode;
                _errors.AppendLine(_process.Errors);

                Tm.TraceInformation(Tm.TraceFm, "after process monitor {0}", ExitCode);
            }
            catch (Exception x)
            {
                Tm.TraceException(Tm.TraceFm, x);
                status = 1;
                message = x.Message;
                _errors.AppendLine(x.Message);
                _errors.AppendLine(x.StackTrace);
            }

            _isRunning = false;

            try
            {
                Tm.TraceInformation(Tm.TraceFm, "raising completed event");
                // Exited is passed as true whether or not StartMonitoring threw; status and
                // message tell the two cases apart.
                CommandMonitorCompletedEventArgs cmcea = new CommandMonitorCompletedEventArgs(true, status, message);
                if (this.CommandMonitorCompleted != null)
                    CommandMonitorCompleted(this, cmcea);
                Tm.TraceInformation(Tm.TraceFm, "after raising completed event");
            }
            catch (Exception x)
            {
                Tm.TraceException(Tm.TraceFm, x);
                _errors.AppendLine(x.Message);
                _errors.AppendLine(x.StackTrace);
            }

        }

    }

    public delegate void CommandMonitorCompletedEventHandler(object sender, CommandMonitorCompletedEventArgs args);

    /// <summary>
    /// Immutable result handed to CommandMonitorCompleted handlers.
    /// </summary>
    public class CommandMonitorCompletedEventArgs : EventArgs
    {
        private readonly bool _exited;
        private readonly int _status;
        private readonly string _statusMessage;

        public CommandMonitorCompletedEventArgs(bool exited, int status, string message)
        {
            _exited = exited;
            _status = status;
            _statusMessage = message;
        }

        public bool Exited
        {
            get { return _exited; }
        }

        public int Status
        {
            get { return _status; }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
        }
    }

    public class Launcher
    {
        public Launcher()
        {
        }

        /// <summary>
        /// Applies arguments, working directory and the minimized style only when given, and
        /// neither waits nor redirects anything. Process.Start can return null when no new process
        /// is started.
        /// </summary>
        public static Process Launch(string application, string arguments,
            string workingDir, bool minimized)
        {
            ProcessStartInfo si = new ProcessStartInfo(application);
            if (String.IsNullOrEmpty(arguments) == false)
            {
                si.Arguments = arguments;
            }
            if (String.IsNullOrEmpty(workingDir) == false)
            {
                si.WorkingDirectory = workingDir;
            }
            if (minimized == true)
            {
                si.WindowStyle = ProcessWindowStyle.Minimized;
            }

            return Process.Start(si);
        }

    }

    /// <summary>
    /// Its one override only forwards to the base class, so it behaves as a plain BackgroundWorker.
    /// </summary>
    public class MyBackgroundWorker: BackgroundWorker
    {
        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            base.OnRunWorkerCompleted(e);
        }
    }
}
