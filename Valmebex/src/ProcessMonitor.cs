/*
 * Runs one external program with its standard output, error and input redirected, and blocks the
 * calling thread until the program exits. StartMonitoring reads its settings from a WorkerArgs
 * passed as the BackgroundWorker argument and wires that object's two handlers to the output and
 * error streams. It then records the exit code and, if starting or waiting throws, a text report
 * in Errors. IssueCommand and Kill act on the same Process instance, so they only reach the child
 * while StartMonitoring is waiting on it.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using Valmebex.Diagnostics.Tracing;
using System.Text;

namespace Valmebex
{
    public class ProcessMonitor
    {
        /// <summary>
        /// StartMonitoring configures, starts and closes this Process; IssueCommand and Kill reach
        /// the child through it.
        /// </summary>
        private Process _monitorProcess = new Process();
        /// <summary>
        /// Holds only the report built when starting or waiting throws. Lines the child writes to
        /// stderr go to the error handler instead.
        /// </summary>
        private StringBuilder _errors = new StringBuilder();

        public string Errors
        {
            get { return _errors.ToString(); }
        }

        public int ExitCode { get; set; }

        /// <summary>
        /// Works only after Start has run and before Close, because standard input is redirected
        /// only for that run.
        /// </summary>
        public void IssueCommand(string command)
        {
            _monitorProcess.StandardInput.WriteLine(command);
        }

        public void Kill()
        {
            _monitorProcess.Kill();
        }

        // runs on a BackgroundWorker thread.
        public bool StartMonitoring(BackgroundWorker worker, DoWorkEventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            bool success = true;
            // e.Argument must be a WorkerArgs. Its Application and Parameters are used as given
            // unless the batch-file rule below rewrites them.
            WorkerArgs workerArgs = e.Argument as WorkerArgs;
            _monitorProcess.StartInfo.FileName = workerArgs.Application;
            _monitorProcess.StartInfo.Arguments = workerArgs.Parameters;
            // Where there is no cmd.exe (non-Windows), a batch file goes to the cmd stand-in beside this assembly.
            if (Environment.OSVersion.Platform == PlatformID.Unix && Regex.IsMatch(workerArgs.Application ?? "", @"\.(cmd|bat)$", RegexOptions.IgnoreCase))
            {
                _monitorProcess.StartInfo.FileName = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ProcessMonitor).Assembly.CodeBase).LocalPath), "cmd.exe");
                _monitorProcess.StartInfo.Arguments = String.Format("/c \"{0}\" {1}", workerArgs.Application, workerArgs.Parameters);
                // Outside Mono (in pwsh), the stand-in, a .NET Framework program, runs under mono.
                if (Type.GetType("Mono.Runtime") == null)
                {
                    _monitorProcess.StartInfo.Arguments = "\"" + _monitorProcess.StartInfo.FileName + "\" " + _monitorProcess.StartInfo.Arguments;
                    _monitorProcess.StartInfo.FileName = "mono";
                }
            }
            if (String.IsNullOrEmpty(workerArgs.WorkingDir) == false)
            {
                _monitorProcess.StartInfo.WorkingDirectory = workerArgs.WorkingDir;
            }
            _monitorProcess.StartInfo.CreateNoWindow = true;
            // UseShellExecute must be false for any of the three redirections below to be allowed.
            _monitorProcess.StartInfo.UseShellExecute = false;
            _monitorProcess.StartInfo.RedirectStandardOutput = true;
            _monitorProcess.StartInfo.RedirectStandardError = true;
            _monitorProcess.StartInfo.RedirectStandardInput = true;

            // The handlers are attached before Start so no line is missed once reading begins.
            // They are called on thread-pool threads, one line per call, with null Data at the end
            // of each stream.
            _monitorProcess.OutputDataReceived += new DataReceivedEventHandler(workerArgs.MonitorOutputHandler);
            _monitorProcess.ErrorDataReceived += new DataReceivedEventHandler(workerArgs.MonitorErrorHandler);

            try
            {

                _errors.Length = 0;

                _monitorProcess.Start();

                // Asynchronous reading can only begin after Start. It keeps both pipes drained, so
                // the child does not stall on a full buffer while WaitForExit waits.
                _monitorProcess.BeginOutputReadLine();
                _monitorProcess.BeginErrorReadLine();

                // With no timeout, this also waits until the asynchronous output and error events
                // have been delivered.
                _monitorProcess.WaitForExit();

            }
            catch (Exception x)
            {
                Tm.TraceException(Tm.TraceFm, x);
                try
                {
                    // The report holds the message, stack trace, application, masked parameters
                    // and working directory. If building it fails, the failure is traced and the
                    // partial report is kept.
                    _errors.AppendFormat("{0}{1}", x.Message, Environment.NewLine);
                    _errors.Append(Environment.NewLine);
                    _errors.AppendFormat("{0}{1}", x.StackTrace, Environment.NewLine);
                    _errors.AppendFormat("app: {0}{1}", workerArgs.Application, Environment.NewLine);
                    _errors.AppendFormat("params: {0}{1}", RemovePwd(workerArgs.Parameters), Environment.NewLine);
                    _errors.AppendFormat("workingdir: {0}{1}", workerArgs.WorkingDir, Environment.NewLine);
                }
                catch (Exception y)
                {
                    Tm.TraceException(Tm.TraceFm, y);
                }
                success = false;
            }
            finally
            {
                // ExitCode is reset first. Reading Process.ExitCode throws when the process never
                // started, and that exception is swallowed here, leaving 0.
                ExitCode = 0;
                try
                {
                    if (_monitorProcess != null)
                    {
                        ExitCode = _monitorProcess.ExitCode;
                        _monitorProcess.Close();
                    }
                }
                catch (Exception)
                {
                }

            }
            Tm.TraceInformation(Tm.TraceFm,"StartMonitoring ExitCode {0}", ExitCode);

            Tm.TraceReturn(Tm.TraceFm);

            return success;
        }

        /// <summary>
        /// Returns p with the value after the first -pa= masked up to the next space or the end,
        /// keeping the length. For -id=x -pa=secret -q, -pa= is at index 6 and the value spans 10
        /// to 15, giving -id=x -pa=****** -q. Only the first occurrence is masked.
        /// </summary>
        private string RemovePwd(string p)
        {


            StringBuilder sb = new StringBuilder(p);

            int startOfPwd = p.IndexOf("-pa=");

            if (-1 != startOfPwd)
            {
                startOfPwd += "-pa=".Length;
                int endOfPwd = p.IndexOf(" ", startOfPwd);
                if (endOfPwd == -1)
                    endOfPwd = p.Length;

                for (int i = startOfPwd; i < endOfPwd; i++)
                    sb[i] = '*';
            }
            return sb.ToString();
        }
    }
    /// <summary>
    /// Settings for one StartMonitoring run, carried through RunWorkerAsync as e.Argument.
    /// StartMonitoring reads every property except Worker.
    /// </summary>
    public class WorkerArgs
    {
        private string _workingDir;
        private string _application;
        private string _parameters;
        private BackgroundWorker _worker;
        private DataReceivedEventHandler _monitorOutputHandler;
        private DataReceivedEventHandler _monitorErrorHandler;

        public WorkerArgs(string workingDir, string application, string parameters, BackgroundWorker worker, DataReceivedEventHandler monitorOutputHandler, DataReceivedEventHandler monitorErrorHandler)
        {
            _workingDir = workingDir;
            _application = application;
            _parameters = parameters;
            _worker = worker;
            _monitorOutputHandler = monitorOutputHandler;
            _monitorErrorHandler = monitorErrorHandler;
        }

        public string WorkingDir
        {
            get { return _workingDir; }
            set { _workingDir = value; }
        }
        public string Application
        {
            get { return _application; }
            set { _application = value; }
        }
        public string Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }
        public BackgroundWorker Worker
        {
            get { return _worker; }
            set { _worker = value; }
        }
        public DataReceivedEventHandler MonitorOutputHandler
        {
            get { return _monitorOutputHandler; }
            set { _monitorOutputHandler = value; }
        }
        public DataReceivedEventHandler MonitorErrorHandler
        {
            get { return _monitorErrorHandler; }
            set { _monitorErrorHandler = value; }
        }
    }
}
