/*
 * Implements Restore-DpExcMailbox, which restores the named mailboxes from Exchange backups.
 * GetContext converts the parameters into an IExcContext, applying Yes/No defaults and formatting
 * an optional point in time with the Exchange locale settings. ProcessRecord runs the restore on a
 * separate MTA worker thread. PerformExecution calls DoWork and then signals waitHandle. After the
 * thread finishes, the sub-thread status and any captured error message are merged into the
 * context and reported, either as a failure or as a warning-style error.
 */
using System;
using System.Text;
using System.Management.Automation;
using System.Threading;
using System.Linq;

using Capability.Contracts.Exchange;
using Capability.Contracts.Common;
using FmCommon = Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Dp.Client;
using Capability.Manager.Exchange;
using Capability.Implementations.Exchange;

namespace IBM.Taltavel.TSM.Cmdlets.Exchange
{
    [Cmdlet(VerbsData.Restore, "DpExcMailbox")]
    public class RestoreDpExcMailbox : Valmebex.Cmdlets.Base.CmdletBaseG1G2
    {
        #region members

        /// <summary>
        /// These fields hold the raw text of the path parameters. The public properties resolve it
        /// on each read.
        /// </summary>
        private String _tempLogRestorePath;
        private String _tempDbRestorePath;
        /// <summary>
        /// Created in ProcessRecord before the worker thread starts, and set by PerformExecution
        /// once DoWork returns.
        /// </summary>
        private ManualResetEvent waitHandle;
        /// <summary>
        /// Locale settings for the Exchange workload. They are used to format
        /// MailboxRestoreDateTime into the date and time strings the restore expects.
        /// </summary>
        private FmCommon.NlsSettings _nls = DpCommon.GetNLSInfoForWorkload(DpCommon.WorkloadType.Exchange);

        #endregion

        #region Parameters

        /// <summary>
        /// Mandatory and positional, and at least one mailbox name is required.
        /// </summary>
        [ParameterAttribute(Position = 0, Mandatory = true)]
        [ValidateCount(1, Int32.MaxValue)]
        public string[] Name
        {
            get;
            set;
        }

        [ParameterAttribute]
        public string ClientAccessServer
        {
            get;
            set;
        }

        [ParameterAttribute]
        public string[] MailboxFilter
        {
            get;
            set;
        }

        [ValidateNotNullOrEmpty]
        [ParameterAttribute]
        public string MailboxOriglocation
        {
            get;
            set;
        }

        [ValidateNotNullOrEmpty]
        [ParameterAttribute]
        public string MailboxRestoreDestination
        {
            get;
            set;
        }

        [ParameterAttribute]
        public DateTime MailboxRestoreDateTime
        {
            get;
            set;
        }

        [ParameterAttribute]
        [ValidateSet("Yes", "No")]
        public string MailboxRestoreUnread
        {
            get;
            set;
        }

        [ParameterAttribute]
        [ValidateSet("Yes", "No")]
        public string UseExistingRDB
        {
            get;
            set;
        }

        [ValidateSet("Yes", "No")]
        [ParameterAttribute]
        public string KeepRDB
        {
            get;
            set;
        }

        [ValidateSet("Yes", "No")]
        [ParameterAttribute]
        public string ExcludeDumpster
        {
            get;
            set;
        }

        [ValidateSet("Yes", "No")]
        [ParameterAttribute]
        public string MountWait
        {
            get;
            set;
        }
        [ValidateNotNullOrEmpty]
        [ParameterAttribute]
        public string DAGNode
        {
            get;
            set;
        }


        [ValidateNotNullOrEmpty]
        [ParameterAttribute]
        public string TempLogRestorePath
        {
            // Each read passes the stored value through GetResolvedPathFromPS, while the setter
            // keeps the raw string, so resolution happens whenever GetContext reads the property.
            get { return GetResolvedPathFromPS(this._tempLogRestorePath); }
            set { this._tempLogRestorePath = value; }
        }

        [ParameterAttribute]
        [ValidateNotNullOrEmpty]
        public String TempMailboxAlias
        {
            get;
            set;
        }

        [ValidateNotNullOrEmpty]
        [ParameterAttribute]
        public string TempDbRestorePath
        {
            get { return GetResolvedPathFromPS(this._tempDbRestorePath); }
            set { this._tempDbRestorePath = value; }
        }

        #endregion

        #region CmdLets

        public RestoreDpExcMailbox()
            : base()
        {
            // DateTime.MaxValue serves as the "not given" marker. GetContext only sets a backup
            // date and time when the value differs from it.
            this.MailboxRestoreDateTime = DateTime.MaxValue;
        }

        /// <summary>
        /// Returns null when any conversion throws, after writing the error. ProcessRecord relies
        /// on that null to stop before starting the worker thread.
        /// </summary>
        private IExcContext GetContext()
        {
            IExcContext impl = new ExcContext(base.GetContext());

            try
            {
              
                // Mailbox names are sent as one comma-separated list, for example {"alice","bob"}
                // becomes "alice,bob".
                impl.mailboxList =  String.Join(",", this.Name);
                impl.ClientAccessServer = this.ClientAccessServer;

                if (this.MailboxFilter != null)
                {
                    // Each filter is prefixed as a command-line style option, for example "X"
                    // becomes "/MAILBOXFILTER=X".
                    impl.mailboxFilter = MailboxFilter
                        .Select(filter => "/MAILBOXFILTER=" + filter).ToList();
                }

                impl.mailboxOrigLocation = MailboxOriglocation;
                impl.mailboxDestination = MailboxRestoreDestination;

                if (this.MailboxRestoreDateTime != DateTime.MaxValue)
                {
                    // Date and time are formatted separately using the Exchange NLS short formats,
                    // so their text depends on the workload's locale settings.
                    impl.backupDate = FmCommon.I18N.GetNlsShortDateFormat(_nls,this.MailboxRestoreDateTime);
                    impl.backupTime = FmCommon.I18N.GetNlsShortTimeFormat(_nls, this.MailboxRestoreDateTime);
                }
                impl.TempDbRestorePath = this.TempDbRestorePath;
                impl.TempLogRestorePath = this.TempLogRestorePath;
                impl.TempMailboxAlias = this.TempMailboxAlias;

                if (!String.IsNullOrEmpty(MountWait))
                {
                    // The comparison ignores case. When MountWait is omitted, the context value is
                    // left unchanged.
                    impl.MountWait = String.Compare(MountWait, "Yes", true) == 0;
                }

                if (!String.IsNullOrEmpty(this.DAGNode))
                {
                    impl.DAGNode = this.DAGNode;
                }

                if (!String.IsNullOrEmpty(this.MailboxRestoreUnread))
                {
                    impl.MailboxRestoreUnread = String.Compare(MailboxRestoreUnread, "Yes", true) == 0;
                }

                // The defaults applied when a parameter is omitted are: UseExistingRDB is true,
                // and KeepRDB and ExcludeDumpster are false. Only a case-insensitive "Yes" turns
                // an option on.
                if (!String.IsNullOrEmpty(UseExistingRDB))
                {
                    impl.UseExistingRDB = String.Compare(this.UseExistingRDB, "Yes", true) == 0;
                }
                else
                {
                    impl.UseExistingRDB = true;
                }

                if (!String.IsNullOrEmpty(KeepRDB))
                {
                    impl.KeepRDB = String.Compare(this.KeepRDB, "Yes", true) == 0;
                }
                else
                {
                    impl.KeepRDB = false;
                }

                if (!String.IsNullOrEmpty(ExcludeDumpster))
                {
                    impl.ExcludeDumpster = String.Compare(this.ExcludeDumpster, "Yes", true) == 0;
                }
                else
                {
                    impl.ExcludeDumpster = false;
                }
            }
            catch (Exception e)
            {
                // Reported without throwing; no context is returned, so no restore runs.
                base.WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.InvalidArgument, this.ConfigFile));
                impl = null;
            }

            return impl;
        }

        protected override void ProcessRecord()
        {
            const String CmdAlias = "Restore-DpExcMailbox";

            try
            {
                base.ProcessRecord();

                IExcContext context = this.GetContext();
                // A null context means GetContext has already written the error, so nothing else
                // is done.
                if (context == null)
                {
                    return;
                }
                context.commonStatusDelegate = new CommonTaskStatus(base.CallbackFromUnmanaged);

                // Marks that work runs on a sub-thread, before HandleSubThreadStatus is consulted
                // below.
                hasSubThread = true;
                // The worker gets a 1048576-byte (1 MiB) stack and is set to the MTA apartment
                // before it starts.
                Thread thread = new Thread(new ParameterizedThreadStart(this.PerformExecution), 1048576);
                waitHandle = new ManualResetEvent(false);
                thread.TrySetApartmentState(ApartmentState.MTA);
                thread.Start(context);               
                // Join waits for the thread to finish. Because PerformExecution sets waitHandle
                // after DoWork, WaitOne then finds it already signalled in the normal path.
                thread.Join();
                waitHandle.WaitOne();

                // After the base class processes the sub-thread status, any message captured in
                // _Ctsd.ErrMsgString is added to the context's messages so that it appears in the
                // report.
                base.HandleSubThreadStatus();
                if (!String.IsNullOrEmpty(_Ctsd.ErrMsgString))
                {
                    context.Status.Messages.Add(_Ctsd.ErrMsgString);
                }

                if (context.Status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.WriteError);
                }
                else if (!String.IsNullOrEmpty(_Ctsd.ErrMsgString))
                {
                    StringBuilder warningMessage = new StringBuilder();
                    foreach (String msg in context.Status.Messages) warningMessage.AppendLine(msg);
                    Exception e = new Exception(warningMessage.ToString());
                    base.WriteError(new ErrorRecord(e, "0", ErrorCategory.WriteError, context));
                }

                // The footer is printed after both the success path and the error-reporting path,
                // but not when an exception is caught.
                base.PrintIMRVerboseFooter();
            }
            catch (Exception e)
            {
                base.WriteError(new ErrorRecord(e, CmdAlias, ErrorCategory.WriteError, null));
            }
        }

        /// <summary>
        /// The thread entry point receives the context as an object and casts it back. It signals
        /// waitHandle only after DoWork returns, and DoWork catches its own exceptions.
        /// </summary>
        private void PerformExecution(object outputToWriteTo)
        {
            IExcContext context = (IExcContext)outputToWriteTo;
            this.DoWork(context);
            if (waitHandle != null)
            {
                waitHandle.Set();
            }
        }


        /// <summary>
        /// Creates a new capability manager on the worker thread and runs the batch mailbox
        /// restore. Its outcome is reported through the context's status.
        /// </summary>
        private void DoWork(IExcContext context)
        {
            const string CmdAlias = "Restore-DpExcMailbox(DoWork)";
            try
            {
                ICapabilityManagerExc capMgr = CapabilityManagerExcFactory.CreatePosh();
                capMgr.BatchMailboxRestore(context);

            }
            catch (Exception e)
            {
                // Exceptions are written as errors here instead of escaping the worker thread, so
                // PerformExecution still reaches waitHandle.Set.
                base.WriteError(new ErrorRecord(e, CmdAlias, ErrorCategory.WriteError, null));
            }
        }

        #endregion CmdLets
    }
}
