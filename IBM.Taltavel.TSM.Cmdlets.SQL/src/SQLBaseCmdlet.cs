/*
 * Builds the SQL capability context from the common cmdlet parameters, wires the password
 * callback, and relays progress and errors back to PowerShell. GetContext fills trace settings and
 * the -Private flag, then calls TsmPasswordCheck unless -Private is given. That installs a
 * callback that, on request, either records a security error (with -Force) or prompts the host for
 * a password. CallbackFromUnmanaged keeps the last reported counters in TaskStatusDetails and
 * reports only values that grow. InSeparateThread, DisplayErrorMessage and ErrorMsglst are shared
 * between these callbacks and subclasses so that output can be held back when not on the pipeline
 * thread.
 */
#region using

using System;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Security;
using System.Text;
using Valmebex.Common;
using Valmebex.Cmdlets.Base;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using System.Collections.Generic;
using Capability.Contracts.Sql;
using Capability.Contracts.Common;
using Capability.Implementations.Sql;
using Capability.Implementations.Common;
using System.Linq;

#endregion

//
// Contains definition of the FM SQL Base Cmdlet
//
namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
	/// <summary>
	/// Public class for SQL base cmdlet.
	/// </summary>
	public class SQLBaseCmdlet : CmdletMmcBase
	{
        /// <summary>
        /// ISqlContext: Context obj from Sql Capability
        /// </summary>
		internal ISqlContext GetContext()
		{
            // A new context is built on every call, and each property is set only when its
            // parameter was supplied, so the context's own defaults apply otherwise.
            ISqlContext context = new SqlContext();

			// A failure here becomes a non-terminating error, and the partly filled context is
			// still returned.
			try
			{
				#region Context Tracing Parameters
				if (!string.IsNullOrEmpty(TraceFile))
				{
                    context.TraceFile = TraceFile;
				}
				if (TraceFlags != null && TraceFlags.Length > 0)
				{
                    // Several flags become one comma-separated value, e.g. {"a","b"} gives "a,b".
                    context.TraceFlags = string.Join(",", TraceFlags);
				}
                //Check for -private
                context.Private = Private.IsPresent;
				#endregion

                //Server side password check for secure LAN free
                if (!Private.IsPresent)
                {
                    // bFirst is true so that the first password request under -Force is recorded
                    // as an error.
                    TsmPasswordCheck(context, Force.IsPresent, true);
                }
			}
			catch (Exception ex)
			{
				WriteError(new ErrorRecord(ex, "GetContext", ErrorCategory.ReadError, null));
			}

			return context;
		}

		internal class FmCmdletStatus
		{
			public int RC { get; set; }
			public List<string> Messages { get; set; }
		}

        
        /// <summary>
        /// Merges the status into one exception whose message is "RC: n" followed by each status
        /// message on its own line, e.g. RC 402 with messages A and B gives "RC: 402", "A", "B". It
        /// is written as a non-terminating error, with the RC text as its id and the context as its
        /// target.
        /// </summary>
        public void HandleErrorReporting(ISqlContext context, ErrorCategory errorCategory)
        {
            // The same text is used both in the first message line and as the ErrorRecord id.
            string strRc = string.Format("{0}", context.Status.RC);
            StringBuilder strMsgs = new StringBuilder();
            strMsgs.AppendLine(string.Format("RC: {0}", strRc));
            //
            // The old FHCMD based stuff didn't concatenate messages, so we'll emulate that here...
            //
            foreach (string strMsg in context.Status.Messages)
            {
                strMsgs.AppendLine(strMsg);
            }
            //
            // Now handle it as before...which is throw an exception
            //
            {
                Exception ex = new Exception(strMsgs.ToString());
                WriteError(new ErrorRecord(ex, strRc, errorCategory, context));
            }
        }

		#region Server Side TSM Password Prompting
        /// <summary>
        /// Check whether the password is set.
        /// </summary>
        /// <param name="context">ISqlContext: SQL capability context object</param>
        /// <param name="bForce">bool: without -force argument, the first time get password will throw out error - so that cmdlet can ask for passowrd </param>
        /// <param name="bFirst">bool: 'true' while the password error has not been reported yet </param>
		public void TsmPasswordCheck(ISqlContext context, bool bForce, bool bFirst = true)
		{
			//Server side password check using TSMPwdCallbackFunc 
            if (context.TsmPwdCallbackFunc == null)
            {
                // The lambda captures bForce and bFirst, so setting bFirst to false persists for
                // later calls of this callback. Only the first -Force request is recorded. The
                // return value is 0 in every branch.
                context.TsmPwdCallbackFunc = (PasswordCheckType checkType, string strNodeName, ref string strPwd) =>
                    {
                        int iRC = 0;
                        // With -Force nothing is prompted and strPwd is left as passed in.
                        if (bForce == true)
                        {
                            if (bFirst)
                            {
                                ErrorRecord err = new ErrorRecord(new Exception(), "TsmPasswordCheck", ErrorCategory.SecurityError, strNodeName);
                                if (ErrorMsglst == null)
                                    ErrorMsglst = new List<ErrorRecord>();
                                ErrorMsglst.Add(err);
                                // Cmdlet write methods may only be called from the pipeline
                                // thread, so off that thread the error is only flagged through
                                // DisplayErrorMessage and kept in ErrorMsglst.
                                if (InSeparateThread)
                                    DisplayErrorMessage = true;
                                else
                                    WriteError(err);
                                bFirst = false;
                            }
                        }
                        else if (checkType == PasswordCheckType.Password)
                        {
                            // The context is read when the callback runs, not when it was
                            // installed, so a TsmPassword assigned after GetContext still takes
                            // effect.
                            if (string.IsNullOrEmpty((context).TsmPassword))
                            {
                                //prompt for password, not get it from command argument
                                Host.UI.WriteLine(string.Format(I18N.NlsLookupFmString("FmString.CmdletInputPassword"), strNodeName, "TSM"));
                                // ReadLineAsSecureString masks the typed input; the text is then
                                // converted to a plain string because the ref parameter is a
                                // string.
                                SecureString dest = Host.UI.ReadLineAsSecureString();
                                strPwd = StringUtilsEx.ConvertToUnsecureString(dest);
                            }
                            else
                                //From command input argument too
                                strPwd = (context).TsmPassword;
                        }
                        else if (checkType == PasswordCheckType.NewPassword)
                        {
                            string password = null;
                            string confirm = null;
                            //New Password for QUERY TSM
                            //Repeat until the passwords entered match
                            do
                            {
                                // Both prompts repeat until string.Compare reports the two entries
                                // equal.
                                Host.UI.WriteLine(string.Format(I18N.NlsLookupFmString("FmString.CmdletInputNewPassword"), strNodeName, "TSM"));
                                SecureString password_dest = Host.UI.ReadLineAsSecureString();
                                Host.UI.WriteLine(string.Format(I18N.NlsLookupFmString("FmString.CmdletConfirmPassword"), strNodeName, "TSM"));
                                SecureString confirm_dest = Host.UI.ReadLineAsSecureString();
                                password = StringUtilsEx.ConvertToUnsecureString(password_dest);
                                confirm = StringUtilsEx.ConvertToUnsecureString(confirm_dest);
                            } while (string.Compare(password, confirm) != 0);
                            // strPwd is only overwritten when a password was read.
                            if (password != null)
                                strPwd = password;
                        }

                        return iRC;
                    };
            }
		}
        /// <summary>
        /// Unmanaged code for C# call back function.
        /// </summary>
        /// <param name="taskStatus">ICommonTaskStatusDetails</param>
		public void CallbackFromUnmanaged(ICommonTaskStatusDetails taskStatus)
		{
			// The cast requires the concrete CommonTaskStatusDetails; any other
			// ICommonTaskStatusDetails implementation throws InvalidCastException.
			CommonTaskStatusDetails Ctsd = (CommonTaskStatusDetails)taskStatus;
			// Counters are reported only when they rise past the stored value. For example, with
			// 100 stored, an incoming 150 is stored and shown as ":150", and a repeated 150
			// produces nothing.
			if (Ctsd.TotalBytesTransferred > TaskStatusDetails.TotalBytesTransferred)
			{
				TaskStatusDetails.TotalBytesTransferred = Ctsd.TotalBytesTransferred;
				// The stored value is updated even when verbose output is suppressed off the
				// pipeline thread.
				if (!this.InSeparateThread)
					WriteVerbose(string.Format("{0}:{1}", FmString.TotalBytesTransfered, Ctsd.TotalBytesTransferred.ToString()));
			}
            // The mailbox counters follow the same rise-only rule, but they write verbose output
            // without the thread check.
            if (Ctsd.TotalMailboxItemsRestored > TaskStatusDetails.TotalMailboxItemsRestored)
            {
                TaskStatusDetails.TotalMailboxItemsRestored = Ctsd.TotalMailboxItemsRestored;
                WriteVerbose(string.Format("{0}:{1}", FmString.MailboxItemsRestored, Ctsd.TotalMailboxItemsRestored.ToString()));
            }
            if (Ctsd.TotalMailboxesRequested > TaskStatusDetails.TotalMailboxesRequested)
            {
                TaskStatusDetails.TotalMailboxesRequested = Ctsd.TotalMailboxesRequested;
                WriteVerbose(string.Format("{0}:{1}", FmString.MailboxesRequested, Ctsd.TotalMailboxesRequested.ToString()));
            }
            if (Ctsd.TotalMailboxesRestored > TaskStatusDetails.TotalMailboxesRestored)
            {
                TaskStatusDetails.TotalMailboxesRestored = Ctsd.TotalMailboxesRestored;
                WriteVerbose(string.Format("{0}:{1}", FmString.MailboxesRestored, Ctsd.TotalMailboxesRestored.ToString()));
            }

			// A message is stored and shown only when it is non-empty and differs, ignoring case,
			// from the last stored one.
			if (!string.IsNullOrEmpty(Ctsd.MsgString) && !Ctsd.MsgString.Equals(TaskStatusDetails.MsgString, StringComparison.OrdinalIgnoreCase))
			{
				TaskStatusDetails.MsgString = Ctsd.MsgString;
				if (!this.InSeparateThread)
					WriteVerbose(string.Format("{0}", Ctsd.MsgString));
			}
			if (!string.IsNullOrEmpty(Ctsd.ErrMsgString) && !Ctsd.ErrMsgString.Equals(TaskStatusDetails.ErrMsgString, StringComparison.OrdinalIgnoreCase))
			{
				TaskStatusDetails.ErrMsgString = Ctsd.ErrMsgString;
				if (!this.InSeparateThread)
					WriteVerbose(string.Format("{0}:{1}", FmString.Error, Ctsd.ErrMsgString));
			}
			if (Ctsd.PercentComplete > TaskStatusDetails.PercentComplete)
			{
				TaskStatusDetails.PercentComplete = Ctsd.PercentComplete;
				if (!this.InSeparateThread)
					WriteVerbose(string.Format("%{0}", Ctsd.PercentComplete.ToString()));
			}
			if (Ctsd.Inspected > TaskStatusDetails.Inspected)
			{
				TaskStatusDetails.Inspected = Ctsd.Inspected;
				if (!this.InSeparateThread)
					WriteVerbose(string.Format("{0}:{1}", FmString.FilesExamined, Ctsd.Inspected.ToString()));
			}
			if (Ctsd.Completed > TaskStatusDetails.Completed)
			{
				TaskStatusDetails.Completed = Ctsd.Completed;
				if (!this.InSeparateThread)
					WriteVerbose(string.Format("{0}:{1}", FmString.FilesCompleted, Ctsd.Completed.ToString()));
			}
			if (Ctsd.Failed > TaskStatusDetails.Failed)
			{
				TaskStatusDetails.Failed = Ctsd.Failed;
				if (!this.InSeparateThread)
					WriteVerbose(string.Format("{0}:{1}", FmString.FilesFailed, Ctsd.Failed.ToString()));
			}

            // Under -Private, and only on the pipeline thread, each status is also written to the
            // pipeline as a serialized object.
            if (Private.IsPresent & !this.InSeparateThread) // TSO
            {
                if (Ctsd.Type == StatusDetailsObjectType.TSO_File)
                {
                    // TSO_File statuses are capped at 256 per cmdlet instance, while other types
                    // are not limited. The counter is private and never reset in this class.
                    if (this._statusObjNumber < 256)
                    {
                        this._statusObjNumber++;
                        WriteObject(new SerializedCommonTaskStatusDetails(Ctsd), true);
                    }
                }
                else
                    WriteObject(new SerializedCommonTaskStatusDetails(Ctsd), true);


            }
		}
        /// <summary>
        /// Log the message into log file.
        /// </summary>
        /// <param name="message">string</param>
        public void TraceCallback(object message)
 		{
            // The message is cast with "as", so a non-string argument is traced as null.
            Tm.TraceInformation(Tm.TraceFm, message as string);
		}

		#endregion

		#region Member Variables (property)

        #region Common Parms
		/// <summary>
		/// -Private skips the password callback setup and enables pipeline output of status
		/// objects.
		/// </summary>
		[Parameter(Mandatory = false)]
		public SwitchParameter Private;

        //Local variable for TraceFile
        private string _traceFile;
		/// <summary>
		/// string: Custom trace file full path
		/// </summary>
		[Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string TraceFile
        {
            get
            {
                // The raw value is kept, and it is passed through GetResolvedPathFromPS on every
                // read.
                return (GetResolvedPathFromPS(_traceFile));
            }

            set { _traceFile = value; }
        }

		/// <summary>
		/// string[]: Custom Capability Trace flag(s)
		/// </summary>
        [Parameter(Mandatory = false)]
        public string[] TraceFlags { get; set; }
        #endregion

        #region common

        /// <summary>
        /// SwitchParameter: 'true' to report a password error instead of prompting for the password
        /// </summary>
        [Parameter(Mandatory = false)]
		public SwitchParameter Force;
        #endregion

		#region non parm member variables
        /// <summary>
        /// Holds the last reported values, which serve as the baseline for the rise-only
        /// comparisons in CallbackFromUnmanaged.
        /// </summary>
        protected CommonTaskStatusDetails TaskStatusDetails = default(CommonTaskStatusDetails);
        /// <summary>
        /// Counts the TSO_File status objects written so far, for the 256 cap.
        /// </summary>
        private int _statusObjNumber = 0;
		/// <summary>
		/// When true, verbose output, WriteError and status objects are held back because the work
		/// is not on the pipeline thread.
		/// </summary>
		protected bool InSeparateThread{ get; set; }
		/// <summary>
		/// Set by the password callback when an error was recorded off the pipeline thread.
		/// </summary>
		protected bool DisplayErrorMessage{ get; set; }
		/// <summary>
		/// Created on first use by the password callback, which appends each recorded security
		/// error.
		/// </summary>
		protected List<ErrorRecord> ErrorMsglst{ get; set; }

		#endregion
		#endregion // private variables

		#region Cmdlet overrides
		protected override void BeginProcessing()
		{
			base.BeginProcessing();
		}

		protected override void EndProcessing()
		{
			base.EndProcessing();

		}
		#endregion 

	}
}
