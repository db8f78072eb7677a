/*
 * Runs a SQL backup as a PowerShell cmdlet. The chosen parameter set picks the backup type, and
 * the other switches and lists are copied into a context that a capability manager then executes.
 * When the pipeline thread's apartment state is not MTA, ProcessRecord starts a worker thread with
 * a configurable stack and blocks on a ManualResetEvent until the worker finishes; it then writes
 * any errors the worker queued. Both the worker path and the direct path call DoWork, which checks
 * InSeparateThread to decide whether to queue or write an error. A tail-log backup outside Private
 * mode first installs an interactive callback so the engine can ask the user for confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

using Capability.Manager.Sql;
using Capability.Contracts.Sql;
using Capability.Contracts.Common;
using System.Threading;
using Valmebex.Resources.Messages;

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    /// <summary>
    /// With DefaultParameterSetName set to Full, a call that gives no backup-type switch resolves
    /// to the Full set and runs a full backup. Each backup-type switch sits in its own parameter
    /// set, so at most one can be given.
    /// </summary>
    [Cmdlet(VerbsData.Backup, "DpSqlComponent", DefaultParameterSetName = "Full")]
    public class BackupDpSqlComponent : BaseCmdletSQLG1G2G3G6G7
    {
        /// <summary>
        /// Component names to back up. DoWork replaces a null or empty array with the single
        /// pattern "*".
        /// </summary>
        [Parameter(Mandatory = false, Position = 0)]
        public string[] Name { get; set; }

        [Parameter(Position = 1, Mandatory = false, ParameterSetName = "Full")]
        public SwitchParameter Full;

        [Parameter(Position = 1, Mandatory = false, ParameterSetName = "DiffFull")]
        public SwitchParameter DiffFull;

        [Parameter(Position = 1, Mandatory = false, ParameterSetName = "CopyFull")]
        public SwitchParameter CopyFull;

        [Parameter(Position = 1, Mandatory = false, ParameterSetName = "Log")]
        public SwitchParameter Log;

        [Parameter(Position = 1, Mandatory = false, ParameterSetName = "File")]
        public SwitchParameter File;

        [Parameter(Position = 1, Mandatory = false, ParameterSetName = "Group")]
        public SwitchParameter Group;

        [Parameter(Position = 1, Mandatory = false, ParameterSetName = "Set")]
        public SwitchParameter Set;

        /// <summary>
        /// The File and Set parameter sets share this parameter at position 2. DoWork appends its
        /// values to the context's FileList.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ParameterSetName = "File")]
        [Parameter(Position = 2, Mandatory = false, ParameterSetName = "Set")]
        public string[] LogicalFileName;

        /// <summary>
        /// GroupName is at position 2 in the Group set and at position 3 in the Set set, after
        /// LogicalFileName.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ParameterSetName = "Group")]
        [Parameter(Position = 3, Mandatory = false, ParameterSetName = "Set")]
        public string[] GroupName;

        /// <summary>
        /// DoWork parses this value with Convert.ToUInt16. A non-numeric or out-of-range value
        /// throws there, and the exception is reported through DoWork's catch rather than during
        /// parameter binding.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ParameterSetName = "DiffFull")]
        [ValidateRange(1, 99)]
        [ValidateNotNullOrEmpty()]
        public string DiffEstimate;

        /// <summary>
        /// Accepted only in the Log set. When present, DoWork sets context.Truncate to "No"; when
        /// absent, the context keeps its existing value.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ParameterSetName = "Log")]
        [ValidateNotNullOrEmpty()]
        public SwitchParameter NoTruncate;

        /// <summary>
        ///Gets or sets the value that specifies the estimated percentage
        ///complete for the backup operation.
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ParameterSetName = "Log")]
        [ValidateRange(0, 99)]
        public string LogEstimate;

        /// <summary>
        /// Position 4 in the Log set. Together with the Log set and no Private switch, it makes
        /// DoWork install the interactive callback before the backup runs.
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ParameterSetName = "Log")]
        public SwitchParameter BackupTailLog;

        /// <summary>
        /// Gets or sets the maximum stack size.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "Log")]
        [Parameter(Mandatory = false, ParameterSetName = "DiffFull")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [Parameter(Mandatory = false, ParameterSetName = "File")]
        [Parameter(Mandatory = false, ParameterSetName = "Set")]
        [Parameter(Mandatory = false, ParameterSetName = "Group")]
        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        [ValidateRange(512, 4 * 1024)]
        public string MaxStackSize;

        /// <summary>
        /// Copied into the context only when non-empty, so without it the context keeps its own
        /// default destination.
        /// </summary>
        [ValidateNotNullOrEmpty()]
        [ValidateSet("TSM", "Local", "Both")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        public string BackupDestination { get; set; }

        /// <summary>
        /// Like BackupDestination, this applies only to the Full and CopyFull sets and is copied
        /// only when given.
        /// </summary>
        [ValidateSet("Legacy", "VSS")]
        [ValidateNotNullOrEmpty()]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        public string BackupMethod { get; set; }

        /// <summary>
        /// Always copied as a boolean, so an absent switch explicitly writes false into the
        /// context.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        public SwitchParameter OffLoad { get; set; }

        /// <summary>
        /// Created anew on each thread-path call in ProcessRecord and set by PerformExecution once
        /// DoWork returns or throws.
        /// </summary>
        ManualResetEvent waitHandle = null;
        /// <summary>
        /// Target apartment for the backup work. If the pipeline thread is already MTA, no extra
        /// thread is started.
        /// </summary>
        System.Threading.ApartmentState apartment = System.Threading.ApartmentState.MTA;
        /// <summary>
        /// Holds the pipeline thread's default runspace so that the worker thread can install the
        /// same runspace.
        /// </summary>
        private System.Management.Automation.Runspaces.Runspace runspace;

        private System.Management.Automation.Runspaces.Runspace Runspace
        {
            get { return runspace; }
            set { runspace = value; }
        }

        #region overrides
        /// <summary>
        /// DefaultRunspace is per-thread, so it must be read here on the pipeline thread; the
        /// worker thread reads it back through the Runspace property.
        /// </summary>
        protected override void BeginProcessing()
        {
            Runspace = System.Management.Automation.Runspaces.Runspace.DefaultRunspace;
        }

        /// <summary>
        /// Builds the context and then runs DoWork either inline or on an MTA worker thread.
        /// Afterwards it reports the status, which it reads from the context that DoWork filled.
        /// </summary>
        protected override void ProcessRecord()
        {
            string LocalCommandId = "Backup-DpSqlComponent";
            try
            {
                // The status delegate is attached before any thread starts, so both execution
                // paths report progress through the same callback.
                ISqlContext context = GetContext();
                context.commonStatusDelegate = CallbackFromUnmanaged;

                // Only an apartment mismatch triggers the separate thread; an MTA pipeline thread
                // goes straight to DoWork.
                if (System.Threading.Thread.CurrentThread.GetApartmentState() != apartment)
                #region InDifferentThread
                {
                    // MaxStackSize is given in KB. For example, "2048" becomes 2048 * 1024 =
                    // 2,097,152 bytes. A non-numeric value makes Convert.ToInt32 throw, and the
                    // outer catch reports it.
                    int stackSize = 0;
                    if (!string.IsNullOrEmpty(MaxStackSize))
                    {
                        stackSize = Convert.ToInt32(MaxStackSize) * 1024;
                    }
                    // An empty value, or a product of zero or less, falls back to 1.5 MB, which is
                    // 1,572,864 bytes.
                    if (stackSize <= 0)
                    {
                        stackSize = (int)(1.5 * 1024 * 1024);
                    }
                    System.Threading.Thread thread = new System.Threading.Thread(PerformExecution, stackSize);
                    // The apartment has to be set before Start. The result of TrySetApartmentState
                    // is ignored, so a failed request still starts the thread.
                    thread.TrySetApartmentState(apartment);
                    // The event is created before Start, so the worker's finally block always
                    // finds a handle to signal.
                    this.waitHandle = new ManualResetEvent(false);
                    thread.Start(context);
                    // This blocks until PerformExecution signals.
                    this.waitHandle.WaitOne();

                    // Errors raised on the worker thread were only queued in ErrorMsglst; they are
                    // written here, back on the pipeline thread, where WriteError is allowed.
                    if (this.DisplayErrorMessage)
                    {
                        if (this.ErrorMsglst != null)
                        {
                            foreach (ErrorRecord err in this.ErrorMsglst)
                            {
                                WriteError(err);
                            }
                        }
                    }
                }
                #endregion InDifferentThread
                else
                {
                    // The pipeline thread is already MTA, so DoWork runs inline. InSeparateThread
                    // stays as it was, so DoWork's errors are written directly.
                    DoWork(context);
                }

                // In Private mode the return code and messages are emitted as one status object;
                // enumerate is false, so it is written as a single object.
                if (context.Private)
                {
                    var status = new SQLBaseCmdlet.FmCmdletStatus();
                    status.RC = context.Status.RC;
                    status.Messages = context.Status.Messages;
                    WriteObject(status, false);
                }
                // A non-zero engine return code is turned into an error report, even when the
                // Private status object was already written.
                if (context.Status.RC != 0)
                {
                    HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }

            }
            catch (Exception ex)
            {
                // Catches failures from GetContext, the stack-size parsing or thread start-up;
                // exceptions inside DoWork are caught within DoWork itself.
                WriteError(new ErrorRecord(ex, LocalCommandId, ErrorCategory.ReadError, ""));
            }
        }
        /// <summary>
        /// Worker-thread entry point. It takes an object because that is what a parameterized
        /// thread start receives; the value is the context passed to Start.
        /// </summary>
        private void PerformExecution(object outputToWriteTo)
        {
            ISqlContext CSqlHandler = (ISqlContext)outputToWriteTo;
            // Installs the captured runspace on this thread so that PowerShell calls made during
            // the backup have a default runspace.
            System.Management.Automation.Runspaces.Runspace.DefaultRunspace = this.Runspace;
            // Setting this flag before DoWork makes DoWork and the interactive callback queue
            // their errors instead of writing them from this thread.
            InSeparateThread = true;
            try
            {
                DoWork(CSqlHandler);
            }
            finally
            {
                // The event is set however DoWork ends.
                if (this.waitHandle != null)
                    this.waitHandle.Set();
            }
        }
        /// <summary>
        /// Copies the bound parameters into the context, maps the parameter set to a backup type
        /// constant and calls BackupSqlDbItems. Any exception is turned into an ErrorRecord.
        /// </summary>
        private void DoWork(ISqlContext context)
        {
            string LocalCommandId = "Backup-DpSqlComponent(DoWork)";
            try
            {
                // The base processing runs before the manager is created and before the context
                // fields are filled.
                base.ProcessRecord();
                ICapabilityManagerSql manager = CapabilityManagerSqlFactory.CreatePosh();
                manager.TraceMMC = TraceCallback;

                // A fresh list replaces any components already in the context, so only this call's
                // names or "*" are used.
                context.Components = new List<string>();
                if ( (Name == null) || (Name.Count() == 0) )
                {
                    context.Components.Add("*");   //case insensitive
                }
                else
                {
                    context.Components.AddRange(Name);
                }
                // The raw set name is stored, and the switch upper-cases it to compare
                // case-insensitively. The default branch falls back to a full backup for any name
                // not listed.
                context.BackupType = base.ParameterSetName;
                switch (base.ParameterSetName.ToUpper())
                {
                    case "FULL":
                    {
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.SQLBACKUPMETHOD_FULL;
                        break;
                    }
                    case "DIFFFULL":
                    {
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.SQLBACKUPMETHOD_DIFFERENTIAL;
                        break;
                    }
                    case "COPYFULL":
                    {
                       context.BackupTypeConstant = SqlSettingConstants.BackupType.SQLBACKUPMETHOD_COPY;
                        break;
                    }
                    case "FILE":
                    {
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.SQLBACKUPMETHOD_FILE;
                        break;
                    }
                    case "GROUP":
                    {
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.SQLBACKUPMETHOD_FILEGROUP;
                        break;
                    }
                    case "LOG":
                    {
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.SQLBACKUPMETHOD_LNPG;
                        break;
                    }
                    case "SET":
                    {
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.SQLBACKUPMETHOD_FILEGROUPALL;
                        break;
                    }
                    default:
                    {
                        context.BackupTypeConstant = SqlSettingConstants.BackupType.SQLBACKUPMETHOD_FULL;
                        break;
                    }
                }
                // Logical file names are appended to FileList, which is created only if missing,
                // so entries already in the context are kept.
                if ((LogicalFileName != null) && (LogicalFileName.Count() > 0))
                {
                    if (context.FileList == null)
                    {
                        context.FileList = new List<string>();
                    }
                    context.FileList.AddRange(LogicalFileName);
                }

                // Group names are merged into GroupList in the same way.
                if ((GroupName != null) && (GroupName.Count() > 0))
                {
                    if (context.GroupList == null)
                    {
                        context.GroupList = new List<string>();
                    }
                    context.GroupList.AddRange(GroupName);
                }

                if (!string.IsNullOrEmpty(DiffEstimate))
                {
                    // For example, "25" becomes 25. A negative value or one above 65535 makes
                    // Convert.ToUInt16 throw, and the catch below reports it.
                    context.DiffEstimate = (int)Convert.ToUInt16(DiffEstimate);
                }

                // Truncate is written only when the switch is given.
                if (NoTruncate.IsPresent)
                {
                    if (NoTruncate == true)
                    {
                        context.Truncate = "No";
                    }
                    else
                    {
                        context.Truncate = "Yes";
                    }
                }

                if (!string.IsNullOrEmpty(LogEstimate))
                {
                    context.LogEstimate = (int)Convert.ToUInt16(LogEstimate);
                }

                if (BackupTailLog.IsPresent)
                {
                    context.bBackupTailLog = true;
                }
                if (!string.IsNullOrEmpty(BackupDestination))
                {
                    context.BackupDestination = BackupDestination;
                }

                if (!string.IsNullOrEmpty(BackupMethod))
                {
                    context.BackupMethod = BackupMethod;
                }

                context.OffLoad = OffLoad.IsPresent; 

                // The comparison ignores case. The prompt callback is installed only for a Log-set
                // tail-log backup outside Private mode; Force decides whether it prompts or
                // refuses.
                if ((string.Compare(context.BackupType, "Log", true) == 0) && context.bBackupTailLog &&
                    !Private.IsPresent)
                {
                    Interative(context, Force.IsPresent);
                }

                // Every context field, including the interactive callback, must be set before this
                // call, because the manager reads them during the backup.
                manager.BackupSqlDbItems(context);

               
            }
            catch (Exception ex)
            {
                // The component names are attached as the target object, so the error shows what
                // was being backed up.
                var errorRecord = new ErrorRecord(ex,
                        LocalCommandId,
                        ErrorCategory.ReadError, Name);
                // Off the pipeline thread the error is queued for ProcessRecord to write.
                if (InSeparateThread)
                {
                    if (this.ErrorMsglst == null)
                        this.ErrorMsglst = new List<ErrorRecord>();
                    ErrorMsglst.Add(errorRecord);
                    this.DisplayErrorMessage = true;
                }
                else
                    WriteError(errorRecord);
            }
        }
        #endregion overrides

        /// <summary>
        /// Interactive back to cmdlet from engine.
        /// </summary>
        /// <param name="context">Backup context.</param>
        public void Interative(ISqlContext context, bool bForce)
        {
            // Installs an engine callback only if the context has none. The callback returns 0 to
            // let the engine continue and -1 to stop, and it captures bForce when it is created.
            if (context.InteractiveCallBack == null)
            {
                context.InteractiveCallBack = (string strMsgFromEngine, ref string strMsgToEngine) =>
                {
                    int rc = 0;
                    // With Force there is no prompt: the engine's message becomes an
                    // OperationStopped error and the callback returns -1.
                    if (bForce)
                    {
                        var errorRecord = new ErrorRecord(new Exception(),
                            "Interative", ErrorCategory.OperationStopped, strMsgFromEngine);
                        if (this.ErrorMsglst == null)
                        {
                            this.ErrorMsglst = new List<ErrorRecord>();
                        }
                        ErrorMsglst.Add(errorRecord);
                        // On the worker thread the error is left in the list for ProcessRecord to
                        // write. On the pipeline thread it is written at once and also stays in
                        // the list.
                        if (InSeparateThread)
                        {
                            this.DisplayErrorMessage = true;
                        }
                        else
                        {
                            WriteError(errorRecord);
                        }

                        rc = -1;
                    }
                    else
                    {

                        // The engine's message is inserted into a localized confirmation text.
                        var strConfirmUp = string.Format(FmString.TailLogBackupNeedRemoveFromAAGCmdlet, strMsgFromEngine);
                        bool bError = true;
                        // The prompt repeats until the answer is Y or N, compared
                        // case-insensitively. For example, "y" returns 0, "n" returns -1, and
                        // "maybe" asks again. The trimmed answer is also passed back through
                        // strMsgToEngine.
                        while (bError)
                        {
                            // The prompt is shown through the host's error-line output.
                            this.Host.UI.WriteErrorLine(strConfirmUp);
                            bError = false;
                            strMsgToEngine = this.Host.UI.ReadLine().Trim();
                            if (string.Compare(strMsgToEngine, "Y", true) == 0)
                            {
                                rc = 0;
                            }
                            else if (string.Compare(strMsgToEngine, "N", true) == 0)
                            {
                                rc = -1;
                            }
                            else
                            {
                                bError = true;
                            }
                        }
                    }

                    return rc;
                };
            }
        }
    }
}
