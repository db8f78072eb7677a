/*
 * Shared base for the product's cmdlets: it turns common switches and trace parameters into an
 * IContext, reports failed Exchange, SQL and file-system operations as PowerShell errors, and
 * receives progress callbacks. CallbackFromUnmanaged folds each status into the running totals in
 * _Ctsd and, unless hasSubThread is set, writes verbose lines as values grow. With -Private,
 * status objects go to the pipeline, or are buffered in _tsList while hasSubThread is set until
 * HandleSubThreadStatus emits them. PrintIMRVerboseFooter later summarizes the same _Ctsd totals,
 * and TsmPasswordCheck installs the prompt used when a TSM password is needed.
 */
using Capability.Implementations.Common;
using Capability.Implementations.Exchange;
using Capability.Implementations.FileSystem;
using Capability.Implementations.Sql;

using System;
using System.Collections.Generic;
using System.Text;
using System.Management.Automation;

using Capability.Contracts.Common;

using Valmebex.Common;

namespace Valmebex.Cmdlets.Base
{
    public class CmdletBase : CmdletMmcBase
    {
        [Parameter(Mandatory = false)]
        public SwitchParameter Private;

        /// <summary>
        /// Raw value as typed; the TraceFile getter resolves it through the PowerShell provider on
        /// every read, so a relative path follows the session's current location.
        /// </summary>
        private string _traceFile = null;

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string TraceFile
        {
            get
            {
                return GetResolvedPathFromPS(_traceFile);
            }
            set
            {
                _traceFile = value;
            }
        }

        [Parameter(Mandatory = false)]
        public string[] TraceFlags { get; set; }

        /// <summary>
        /// When true, status updates are buffered in _tsList instead of being written at once, and
        /// the verbose progress lines in CallbackFromUnmanaged are suppressed.
        /// </summary>
        protected bool hasSubThread = false;
        /// <summary>
        /// Status objects collected by CallbackFromUnmanaged under -Private while hasSubThread is
        /// set; HandleSubThreadStatus writes them out but does not clear the list, so a second call
        /// writes them again.
        /// </summary>
        protected List<Capability.Implementations.Common.CommonTaskStatusDetails> _tsList =
            new List<Capability.Implementations.Common.CommonTaskStatusDetails>();

        /// <summary>
        /// Counts LOGQUERY status objects already written, capping them at 256 per cmdlet instance.
        /// </summary>
        private Int32 _statusObjNumber = 0;

        /// <summary>
        /// Emits the buffered sub-thread statuses in arrival order, wrapped as
        /// SerializedCommonTaskStatusDetails; without -Private or without hasSubThread it writes
        /// nothing, which is the same condition under which CallbackFromUnmanaged fills the list.
        /// </summary>
        public void HandleSubThreadStatus()
        {
            if (Private.IsPresent && hasSubThread)
            {
                foreach (Capability.Implementations.Common.CommonTaskStatusDetails ct in _tsList)
                {
                    WriteObject(new SerializedCommonTaskStatusDetails(ct), true);
                }
            }
        }

        /// <summary>
        /// Create context for initialize module from cmdlets
        /// </summary>
        /// <returns>Prepared context</returns>
        protected IContext GetContext()
        {
            // Each optional value is copied only when given, so unset parameters leave the
            // context's own defaults in place.
            IContext context = new Context();

            // Reading TraceFile resolves the path and can throw; the error is written as
            // non-terminating and the partly filled context is still returned, so later steps such
            // as setting the Private flag are skipped.
            try
            {
                // The getter runs twice here, resolving the path on each read.
                if (TraceFile != null && TraceFile.Length > 0)
                {
                    context.TraceFile = TraceFile;
                }
                if (TraceFlags != null && TraceFlags.Length > 0)
                {
                    // Multiple flags become one comma-separated string, e.g. {"a","b"} gives
                    // "a,b".
                    context.TraceFlags = String.Join(",", TraceFlags);
                }
                context.Private = Private.IsPresent;
            }
            catch (Exception e)
            {
                WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.ReadError, null));
            }

            return context;
        }

        /// <summary>
        /// Turns a failed operation's status into one non-terminating ErrorRecord. The three
        /// context types are handled alike: the message is "RC: &lt;code&gt;" followed by each
        /// status message on its own line, the error id is the return code as text, and the context
        /// itself is the target object. For example RC 12 with messages "x" and "y" gives the lines
        /// "RC: 12", "x", "y". Any other object, including null, produces no output.
        /// </summary>
        public void HandleErrorReporting(Object inContext, ErrorCategory errorCategory)
        {
            if (inContext is ExcContext)
            {
                ExcContext exceptionContext = (ExcContext)inContext;
                string RC = string.Format("{0}", exceptionContext.Status.RC);

                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format("RC: {0}", RC));
                foreach (string message in exceptionContext.Status.Messages)
                {
                    sb.AppendLine(message);
                }

                Exception e = new Exception(sb.ToString());

                WriteError(new ErrorRecord(e, RC, errorCategory, exceptionContext));
            }
            else if (inContext is SqlContext)
            {
                SqlContext sqlContext = (SqlContext)inContext;
                string RC = string.Format("{0}", sqlContext.Status.RC);

                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format("RC: {0}", RC));
                foreach (string message in sqlContext.Status.Messages)
                {
                    sb.AppendLine(message);
                }

                Exception e = new Exception(sb.ToString());

                WriteError(new ErrorRecord(e, RC, errorCategory, sqlContext));
            }
            else if (inContext is FsContext)
            {
                FsContext fsContext = (FsContext)inContext;
                string RC = string.Format("{0}", fsContext.Status.RC);

                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format("RC: {0}", RC));
                foreach (string message in fsContext.Status.Messages)
                {
                    sb.AppendLine(message);
                }

                Exception e = new Exception(sb.ToString());

                WriteError(new ErrorRecord(e, RC, errorCategory, fsContext));
            }
        }

        /// <summary>
        /// Installs a TSM password callback on the context only if none is set yet, so the first
        /// one installed stays. The delegate always returns 0 and captures bForce, bFirst and the
        /// context, reading context.TsmPassword when it runs rather than when it is installed.
        /// </summary>
        public void TsmPasswordCheck(IContext context, bool bForce, bool bFirst = true)
        {
            if (context.TsmPwdCallbackFunc == null)
            {
                context.TsmPwdCallbackFunc = delegate(Capability.Contracts.Common.PasswordCheckType checkType, string strNodeName, ref string strPwd)
                    {
                        int ret = 0;
                        // With -Force nothing is prompted: strPwd is left unchanged and a
                        // SecurityError naming the node is written only on the first call, because
                        // the captured bFirst is then cleared for later calls.
                        if (bForce)
                        {
                            if (bFirst)
                            {
                                WriteError(new ErrorRecord(new Exception(), "TsmPasswordCheck", ErrorCategory.SecurityError, strNodeName));
                                bFirst = false;
                            }
                        }
                        else
                        {
                            // Check types other than ExistingPassword and NewPassword leave strPwd
                            // unchanged.
                            if (checkType == PasswordCheckType.ExistingPassword)
                            {
                                // An existing password comes from the context when one was
                                // supplied; otherwise it is read from the host as a SecureString
                                // and converted to plain text.
                                if (string.IsNullOrEmpty(context.TsmPassword))
                                {
                                    Host.UI.WriteLine(string.Format(Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletInputPassword"), strNodeName, "TSM"));
                                    System.Security.SecureString ss = Host.UI.ReadLineAsSecureString();
                                    strPwd = StringUtilsEx.ConvertToUnsecureString(ss);
                                }
                                else
                                {
                                    strPwd = context.TsmPassword;
                                }
                            }
                            else if (checkType == PasswordCheckType.NewPassword)
                            {
                                string newpwd = null;
                                string newpwd_confirm = null;
                                // Prompts for the new password and a confirmation until both match
                                // under String.Compare, which is culture-sensitive and
                                // case-sensitive; there is no retry limit, so the loop ends only
                                // on a match.
                                do
                                {
                                    Host.UI.WriteLine(string.Format(Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletInputNewPassword"), strNodeName, "TSM"));
                                    System.Security.SecureString ss = Host.UI.ReadLineAsSecureString();
                                    Host.UI.WriteLine(string.Format(Valmebex.Common.I18N.NlsLookupFmString("FmString.CmdletConfirmPassword"), strNodeName, "TSM"));
                                    System.Security.SecureString ss1 = Host.UI.ReadLineAsSecureString();
                                    newpwd = StringUtilsEx.ConvertToUnsecureString(ss);
                                    newpwd_confirm = StringUtilsEx.ConvertToUnsecureString(ss1);
                                } while (String.Compare(newpwd, newpwd_confirm) != 0);

                                if (newpwd != null)
                                {
                                    strPwd = newpwd;
                                }
                            }
                        }
                        return ret;
                    };
            }
        }

        /// <summary>
        /// Merges one progress report into _Ctsd. Numeric counters only move forward: a field is
        /// copied and announced only when the new value is larger, so Completed 5 arriving after 7
        /// prints nothing, while 7 after 5 writes "&lt;FilesCompleted&gt;:7". Message strings
        /// replace the stored one when non-empty and different ignoring case. Verbose lines are
        /// written only when hasSubThread is false.
        /// </summary>
        public void CallbackFromUnmanaged(ICommonTaskStatusDetails taskStatus)
        {
            // The interface is cast to the concrete type, so any other implementation throws
            // InvalidCastException here.
            CommonTaskStatusDetails status = (CommonTaskStatusDetails)taskStatus;
            if (status.TotalBytesTransferred > _Ctsd.TotalBytesTransferred)
            {
                _Ctsd.TotalBytesTransferred = status.TotalBytesTransferred;
                if (!hasSubThread) WriteVerbose(string.Format("{0}:{1}", Valmebex.Resources.Messages.FmString.TotalBytesTransfered,
                                    status.TotalBytesTransferred.ToString()));
            }
            if (status.TotalMailboxItemsRestored > _Ctsd.TotalMailboxItemsRestored)
            {
                _Ctsd.TotalMailboxItemsRestored = status.TotalMailboxItemsRestored;
                if (!hasSubThread) WriteVerbose(string.Format("{0}:{1}", Valmebex.Resources.Messages.FmString.MailboxItemsRestored,
                                    status.TotalMailboxItemsRestored.ToString()));
            }
            if (status.TotalMailboxesRequested > _Ctsd.TotalMailboxesRequested)
            {
                _Ctsd.TotalMailboxesRequested = status.TotalMailboxesRequested;
                if (!hasSubThread) WriteVerbose(string.Format("{0}:{1}", Valmebex.Resources.Messages.FmString.MailboxesRequested,
                                    status.TotalMailboxesRequested.ToString()));
            }
            if (status.TotalMailboxesRestored > _Ctsd.TotalMailboxesRestored)
            {
                _Ctsd.TotalMailboxesRestored = status.TotalMailboxesRestored;
                if (!hasSubThread) WriteVerbose(string.Format("{0}:{1}", Valmebex.Resources.Messages.FmString.MailboxesRestored,
                                    status.TotalMailboxesRestored.ToString()));
            }
            // The comparison ignores case, so a message that differs only in case is neither
            // stored nor printed again.
            if (!string.IsNullOrEmpty(status.MsgString) &&
                !status.MsgString.Equals(_Ctsd.MsgString, StringComparison.OrdinalIgnoreCase))
            {
                _Ctsd.MsgString = status.MsgString;
                if (!hasSubThread) WriteVerbose(string.Format("{0}", status.MsgString));
            }
            if (!string.IsNullOrEmpty(status.ErrMsgString) &&
                !status.ErrMsgString.Equals(_Ctsd.ErrMsgString, StringComparison.OrdinalIgnoreCase))
            {
                _Ctsd.ErrMsgString = status.ErrMsgString;
                if (!hasSubThread) WriteVerbose(string.Format("{0}:{1}", Valmebex.Resources.Messages.FmString.Error, status.ErrMsgString));
            }
            if (status.PercentComplete > _Ctsd.PercentComplete)
            {
                _Ctsd.PercentComplete = status.PercentComplete;
                if (!hasSubThread) WriteVerbose(string.Format("%{0}", status.PercentComplete.ToString()));
            }

            if (status.Inspected > _Ctsd.Inspected)
            {
                _Ctsd.Inspected = status.Inspected;
                if (!hasSubThread) WriteVerbose(string.Format("{0}:{1}", Valmebex.Resources.Messages.FmString.FilesExamined, status.Inspected.ToString()));
            }

            if (status.Completed > _Ctsd.Completed)
            {
                _Ctsd.Completed = status.Completed;
                if (!hasSubThread) WriteVerbose(string.Format("{0}:{1}", Valmebex.Resources.Messages.FmString.FilesCompleted, status.Completed.ToString()));
            }

            if (status.Failed > _Ctsd.Failed)
            {
                _Ctsd.Failed = status.Failed;
                if (!hasSubThread) WriteVerbose(string.Format("{0}:{1}", Valmebex.Resources.Messages.FmString.FilesFailed, status.Failed.ToString()));
            }

            // Pipeline output happens only with -Private: sub-thread statuses are kept for
            // HandleSubThreadStatus, while the rest are written immediately.
            if (Private.IsPresent)
            {
                if (hasSubThread)
                {
                    CommonTaskStatusDetails ctsd = new CommonTaskStatusDetails();
                    ctsd = status;
                    _tsList.Add(ctsd);
                }
                else
                {
                    // LOGQUERY entries are limited to the first 256 per cmdlet instance; the 257th
                    // is dropped silently although its counters were still merged above. Other
                    // types are written without limit.
                    if (status.Type == CommonTaskStatusDetails.TaskDetailType.LOGQUERY)
                    {
                        if (_statusObjNumber < 256) 
                        {
                            _statusObjNumber++;
                            WriteObject(new SerializedCommonTaskStatusDetails(status), true); 
                        }
                    }
                    else
                    {
                        WriteObject(new SerializedCommonTaskStatusDetails(status), true);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a summary of the totals accumulated in _Ctsd with localized labels, first as one
        /// line like "Examined/Completed/Failed: [ 10 / 8 / 2 ]   TotalBytes: 4096", then one value
        /// per line, then the mailbox requested and restored counts; the numbers reflect only
        /// callbacks received so far.
        /// </summary>
        public void PrintIMRVerboseFooter()
        {
            WriteVerbose(string.Format("{0}/{1}/{2}: [ {3} / {4} / {5} ]   {6}: {7}", Valmebex.Resources.Messages.FmString.FilesExamined, 
                                Valmebex.Resources.Messages.FmString.Completed, Valmebex.Resources.Messages.FmString.Failed,
                                _Ctsd.Inspected, _Ctsd.Completed, _Ctsd.Failed, 
                                Valmebex.Resources.Messages.FmString.TotalBytes, _Ctsd.TotalBytesTransferred));
            WriteVerbose("");
            WriteVerbose(string.Format("{0} : {1}", Valmebex.Resources.Messages.FmString.FilesExamined, _Ctsd.Inspected.ToString()));
            WriteVerbose(string.Format("{0} : {1}", Valmebex.Resources.Messages.FmString.FilesCompleted, _Ctsd.Completed.ToString()));
            WriteVerbose(string.Format("{0} : {1}", Valmebex.Resources.Messages.FmString.FilesFailed, _Ctsd.Failed.ToString()));
            WriteVerbose(string.Format("{0} : {1}", Valmebex.Resources.Messages.FmString.TotalBytes, _Ctsd.TotalBytesTransferred.ToString()));

            WriteVerbose("");
            WriteVerbose(string.Format("{0} : {1}", Valmebex.Resources.Messages.FmString.TotalMailboxesRequestedForRestore, _Ctsd.TotalMailboxesRequested.ToString()));
            WriteVerbose(string.Format("{0} : {1}", Valmebex.Resources.Messages.FmString.TotalMailboxesRestored, _Ctsd.TotalMailboxesRestored.ToString()));
        }
        /// <summary>
        /// Forwards a trace message to the Fm trace source; a non-string argument becomes null
        /// through the as cast.
        /// </summary>
        public void TraceCallback(object message)
        {
            Valmebex.Diagnostics.Tracing.Tm.TraceInformation(
                Valmebex.Diagnostics.Tracing.Tm.TraceFm, message as string);
        }

        /// <summary>
        /// Only forwards to CmdletMmcBase, which may start per-cmdlet tracing.
        /// </summary>
        protected override void BeginProcessing()
        {
            base.BeginProcessing();
        }

        /// <summary>
        /// Forwards to CmdletMmcBase, which ends tracing if it began.
        /// </summary>
        protected override void EndProcessing()
        {
            base.EndProcessing();
        }

        /// <summary>
        /// Running totals that CallbackFromUnmanaged compares against and PrintIMRVerboseFooter
        /// reads; created per cmdlet instance, so each run starts from a new object's values.
        /// </summary>
        protected CommonTaskStatusDetails _Ctsd;
        public CmdletBase()
        {
            _Ctsd = new CommonTaskStatusDetails();
        }
    }

}
