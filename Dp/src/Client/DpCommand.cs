/*
 * Runs one of several command-line tools as a child process and blocks until it finishes. Execute
 * checks Text and Type, creates an auto-reset event, and then calls Start. Start maps the type to
 * a working folder and an executable and passes them, with this instance's handlers, to a new
 * CommandMonitor. While the process runs, the handlers collect output lines, error lines, progress
 * and status. Either completion callback sets the event, which lets Execute return ReturnCode.
 */
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.ProcessUtils;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Threading;

namespace Dp.Client
{
	public class DpCommand
	{
		public enum DpCommandType
		{
			DpSQL,
			DpExchange,
			FcmVolume,
			FcmFileSystem,
			DpUndefined
		}

		/// <summary>
		/// A new monitor is made by each Start, so Cancel needs Start to have run first.
		/// </summary>
		private CommandMonitor _cm;
		private StringBuilder _builderOutput = new StringBuilder();
		private StringBuilder _builderError = new StringBuilder();
		private int _progress;
		private string _status = String.Empty;
		/// <summary>
		/// Execute creates this before Start so that a completion callback can signal it at any
		/// time. It is auto-reset, so one Set releases the single WaitOne in Execute.
		/// </summary>
		private EventWaitHandle _selectWait;

		// default constructor
        public DpCommand()
		{
			this.ReturnCode = 0;
			this.Text = string.Empty;
			this.Type = DpCommandType.DpUndefined;
		}

		public DpCommand(DpCommandType type, string text)
		{
			this.Text = text;
			this.Type = type;
		}

		public string Text { get; set; }

		public string Output { get { return this._builderOutput.ToString(); } }

		public string Errors { get { return this._builderError.ToString(); } }

		public int ReturnCode { get; set; }

		public DpCommandType Type { get; set; }

		//-- Execution 
		public int Execute()
		{
			if (this.Text == null || this.Text.Length == 0)
			{
				throw new ArgumentNullException("command");
			}

			if (this.Type == DpCommandType.DpUndefined)
			{
				throw new ArgumentNullException("type");
			}

			_selectWait = new EventWaitHandle(false, EventResetMode.AutoReset);

			try
			{
				this.Start(this.Type, this.Text, this.MonitorOutputHandler, this.MonitorErrorHandler, this.ProgressChanged, this.RunWorkerCompleted);
			}
			catch (Exception ex)
			{
				_status = ex.Message;
				_selectWait.Set();
				this.ReturnCode = -1;
				throw;
			}

			// Blocks the calling thread until RunWorkerCompleted or CommandMonitorCompleted sets
			// the event, and the first of the two to arrive releases it.
			_selectWait.WaitOne();

			// ReturnCode is set to -1 on a start failure, else to the command's exit status.
			return this.ReturnCode;
		}

		public void Start(DpCommandType cmdType, string command, DataReceivedEventHandler monitorOutputHandler, DataReceivedEventHandler monitorErrorHandler, ProgressChangedEventHandler progressChanged, RunWorkerCompletedEventHandler runWorkerCompleted)
		{
			string workingDirectory = null, file = null;
			// FcmVolume has no case of its own, so it reaches default and throws. DpUndefined
			// leaves both paths null, a case that Execute rules out before it calls Start.
			switch (cmdType)
			{
				case DpCommandType.DpSQL:
					workingDirectory = Folders.DpSqlFolder;
					file = Files.PathCombine(Folders.DpSqlFolder, "tdpsqlc.exe");
					break;
                case DpCommandType.DpExchange:
					workingDirectory = Folders.DpExchangeFolder;
					file = Files.PathCombine(Folders.DpExchangeFolder, "tdpexcc.exe");
					break;
                case DpCommandType.FcmFileSystem:
					workingDirectory = Folders.FmSnapinFolder;
					file = Files.PathCombine(Folders.FmSnapinFolder, "fcmcli.exe");
					break;
				default:
					Tm.TraceError(Tm.TraceFm, 0, "Invalid command type");
					throw new ArgumentNullException("type");
				case DpCommandType.DpUndefined:
					break;
			}
			
			// Each call replaces the previous monitor and subscribes CommandMonitorCompleted,
			// which is the only place ReturnCode takes the command's result.
			this._cm = new CommandMonitor();
			this._cm.CommandMonitorCompleted += new CommandMonitorCompletedEventHandler(CommandMonitorCompleted);
			try
			{
				this._cm.Start(workingDirectory, file, command, monitorOutputHandler, monitorErrorHandler, progressChanged, runWorkerCompleted);
			}
			catch (Exception ex)
			{
				this._status = ex.Message;
				throw;
			}
		}

		// start monitoring the output from the command
		private void MonitorOutputHandler(Object sendingProcess, DataReceivedEventArgs outLine)
		{
			// Null Data marks the end of the stream, so only real lines are appended, each ending
			// with a newline.
			if (outLine.Data != null)
			{
				this._builderOutput.AppendLine(outLine.Data);
			}
		}

		private void MonitorErrorHandler(Object sendingProcess, DataReceivedEventArgs outLine)
		{
			if (outLine.Data != null)
			{
				this._builderError.AppendLine(outLine.Data);
			}
		}

		private void ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			this._progress = e.ProgressPercentage;
		}

		private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				this._status = e.Error.Message;
			}
			else if (e.Cancelled)
			{
				this._status = "Cancelled";
			}
			else
			{
				// With no error and no cancellation, the worker's Result text becomes the status.
				this._status = e.Result.ToString();
			}
			if (this._selectWait != null)
			{
				this._selectWait.Set();
			}
		}

		private void CommandMonitorCompleted(object sender, CommandMonitorCompletedEventArgs args)
		{
			// Example: the process exits with code 3 and the monitor reports Exited with Status 0.
			// The status becomes Completed, yet ReturnCode is taken from ExitCode and becomes 3.
			if (args.Exited && args.Status == 0)
				this._status = "Completed";
			else
				this._status = args.StatusMessage;
			// The monitor's Status is 1 only when it failed; otherwise the command's exit code is kept.
			this.ReturnCode = args.Status != 0 ? args.Status : this._cm.ExitCode;
			if (this._selectWait != null)
			{
				this._selectWait.Set();
			}
		}

		/// <summary>
		/// Needs Start to have run, because the monitor it cancels is created there. A cancelled
		/// worker then gets the status Cancelled in RunWorkerCompleted.
		/// </summary>
		public void Cancel()
		{
			this._cm.CancelBackgroundWorker();
		}
	}
}
