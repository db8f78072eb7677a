/*
 * Implements Restore-DpSqlBackup. The chosen parameter set (Full, DiffFull, CopyFull, Log, File,
 * Group or Set) names the backup type, and the other parameters fill an ISqlContext that
 * RestoreSqlDbItems consumes. ProcessRecord runs the restore on the calling thread when that
 * thread is already MTA. Otherwise it starts an MTA worker thread with a larger stack, blocks on a
 * ManualResetEvent until the worker ends, and then writes any errors the worker queued. The worker
 * reuses the runspace captured in BeginProcessing. Afterwards a nonzero Status.RC is reported, and
 * for private contexts the code and messages are also written as an FmCmdletStatus object.
 */
#region Namespace

using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.Cmdlets.Base;
using System.Management.Automation;
using System.Security.Permissions; 
using System.Management.Automation.Runspaces;

using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Manager.Sql;
using Capability.Implementations.Sql;


using System.Threading;

#endregion

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    /// <summary>
    /// Full is the default set, so a call that gives only database names restores a full backup and
    /// BackupType becomes FULL.
    /// </summary>
    [Cmdlet(VerbsData.Restore, "DpSqlBackup", DefaultParameterSetName = "Full")]
    public class RestoreDpSqlBackup : BaseCmdletSQLG1G2G3G6G8
    {
        /// <summary>
        /// Each switch only selects its parameter set; DoWork reads the set name, not the switch
        /// value.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "Full", Position = 1)]
        public SwitchParameter Full;

        [Parameter(Mandatory = false, ParameterSetName = "DiffFull", Position = 1)]
        public SwitchParameter DiffFull;
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull", Position = 1)]
        public SwitchParameter CopyFull;

        [Parameter(Mandatory = false, ParameterSetName = "Log", Position = 1)]
        public SwitchParameter Log;

        [Parameter(Mandatory = false, ParameterSetName = "File", Position = 1)]
        public SwitchParameter File;

        [Parameter(Mandatory = false, ParameterSetName = "Group", Position = 1)]
        public SwitchParameter Group;

        [Parameter(Mandatory = false, ParameterSetName = "Set", Position = 1)]
        public SwitchParameter Set;

        //Nov 12, 2015: Added BackupDestination support on POSH Cmdlet
        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [ValidateSet("TSM", "Local")]
        [ValidateNotNullOrEmpty]
        public string BackupDestination { get; set; }
        //Nov 12, 2015: Added BackupMethod support on POSH Cmdlet
        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [ValidateSet("Legacy", "VSS", "VMVSS")]
        [ValidateNotNullOrEmpty]
        public string BackupMethod { get; set; }


        /// <summary>
        /// Database names. When this is omitted or empty, DoWork restores the single component "*".
        /// </summary>
        [Parameter(Mandatory = false, Position = 0)]
        public string[] Name { get; set; }


        /// <summary>
        /// Appended to context.FileList. A non-null FileList also stops NoRecovery from setting
        /// context.Recovery.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "Full", Position = 2)]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull", Position = 2)]
        [Parameter(Mandatory = false, ParameterSetName = "File", Position = 2)]
        [Parameter(Mandatory = false, ParameterSetName = "Group", Position = 3)]
        [Parameter(Mandatory = false, ParameterSetName = "Set", Position = 3)]
        public string[] LogicalFileName;

        /// <summary>
        /// Appended to context.GroupList, which likewise stops NoRecovery from taking effect.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "Group", Position = 2)]
        [Parameter(Mandatory = false, ParameterSetName = "Full", Position = 3)]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull", Position = 3)]
        [Parameter(Mandatory = false, ParameterSetName = "Set", Position = 4)]
        public string[] GroupName;

        [Parameter(Mandatory = false, ParameterSetName = "Log", Position = 2)]
        public string[] LogObjectName;

        /// <summary>
        /// Appended to context.SetObjectNames, which likewise stops NoRecovery from taking effect.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "Set", Position = 2)]
        public string[] SetObjectName;


        /// <summary>
        /// Becomes context.Recovery = "No" only when no file, group or set names have reached the
        /// context.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        [Parameter(Mandatory = false, ParameterSetName = "Log")]
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false, ParameterSetName = "DiffFull")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        public SwitchParameter NoRecovery;

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [Parameter(Mandatory = false, ParameterSetName = "Log")]
        [Parameter(Mandatory = false, ParameterSetName = "DiffFull")]
        public string StandbyUndoFileName;


        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [Parameter(Mandatory = false, ParameterSetName = "DiffFull")]
        [Parameter(Mandatory = false, ParameterSetName = "File")]
        [Parameter(Mandatory = false, ParameterSetName = "Group")]
        [Parameter(Mandatory = false, ParameterSetName = "Set")]
        public SwitchParameter Replace;

        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [Parameter(Mandatory = false, ParameterSetName = "Group")]
        public SwitchParameter Partial;

        /// <summary>
        /// Parsed in DoWork with DateTime.TryParse under the current culture, and the point-in-time
        /// type becomes PITDateTime.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "Log")]
         [ValidateNotNullOrEmpty]
        public string StopAt;
        [Parameter(Mandatory = false, ParameterSetName = "Log")]
        [ValidateNotNullOrEmpty]
        public string StopAtMark;

        [Parameter(Mandatory = false, ParameterSetName = "Log")]
        [ValidateNotNullOrEmpty]
        public string StopBeforeMark;

        /// <summary>
        /// Needs StopAt, StopAtMark or StopBeforeMark as well; without one of them DoWork throws
        /// before the restore. Its value replaces PITDateTime.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "Log")]
        [ValidateNotNullOrEmpty]
        public string After;

        /// <summary>
        /// When present, context.strInstantRestore is set to "No"; when absent, the context keeps
        /// whatever it had.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [ValidateNotNullOrEmpty]
        public SwitchParameter NoInstantRestore;
        // new parameter : restoredate , restoretime
        #region UI parameters
        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [ValidateNotNullOrEmpty]
        public string RestoreDate;

        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [ValidateNotNullOrEmpty]
        public string RestoreTime;
        #endregion 

        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        [Parameter(Mandatory = false, ParameterSetName = "Set")]
        [Parameter(Mandatory = false, ParameterSetName = "Group")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [Parameter(Mandatory = false, ParameterSetName = "Log")]
        [Parameter(Mandatory = false, ParameterSetName = "DiffFull")]
        [Parameter(Mandatory = false, ParameterSetName = "File")]
        public SwitchParameter VerifyOnly;

        /// <summary>
        /// Stack size in kilobytes for the worker thread. It is used only when ProcessRecord has to
        /// start a new thread.
        /// </summary>
        [ValidateRange(512, 4096)]
        [Parameter(Mandatory = false, ParameterSetName = "Full")]
        [Parameter(Mandatory = false, ParameterSetName = "File")]
        [Parameter(Mandatory = false, ParameterSetName = "Group")]
        [Parameter(Mandatory = false, ParameterSetName = "CopyFull")]
        [Parameter(Mandatory = false, ParameterSetName = "Log")]
        [Parameter(Mandatory = false, ParameterSetName = "DiffFull")]
        [Parameter(Mandatory = false, ParameterSetName = "Set")]
        public string MaxStackSize;

        /// <summary>
        /// The apartment the restore must run in. If the pipeline thread already has this state, no
        /// worker thread is created.
        /// </summary>
        ApartmentState apartment = ApartmentState.MTA;
        /// <summary>
        /// Recreated for each spawned worker, and set by PerformExecution once DoWork has ended.
        /// </summary>
        ManualResetEvent waitHandle;

        /// <summary>
        /// Holds the pipeline thread's runspace so that PerformExecution can install it on the
        /// worker thread.
        /// </summary>
        private Runspace runspace;
        private Runspace Runspace
        {
            get
            {
                return runspace;
            }
            set
            {
                runspace = value;
            }
        }


        /// <summary>
        /// Runspace.DefaultRunspace is per thread, so it is captured here on the pipeline thread
        /// for the worker, which starts without one.
        /// </summary>
        protected override void BeginProcessing()
        {
            Runspace = Runspace.DefaultRunspace;
         }

        protected override void ProcessRecord()
        {

            string funcname = "Restore-DpSqlBackup";
            try
            {
                // The context is built on the pipeline thread and handed to whichever thread runs
                // DoWork. The same object is read again below for its status.
                ISqlContext context = ((ISqlContext)GetContext());

                context.commonStatusDelegate = new CommonTaskStatus(CallbackFromUnmanaged);


                // Already MTA: DoWork runs inline, and its catch writes errors directly because
                // InSeparateThread stays unset.
                if (Thread.CurrentThread.GetApartmentState() == this.apartment)
                {
                    DoWork(context);
                }
                else
                {
                    //If no max stack size is given, default to 1.5MB since we exceed 1MB (which is the default)
                    int maxStackSize = 0;
                    // The value is in kilobytes, so "2048" gives 2048 × 1024 = 2,097,152 bytes.
                    if (!string.IsNullOrEmpty(MaxStackSize))
                        maxStackSize = Convert.ToInt32(MaxStackSize) * 1024; //MaxStackSize will be in KB

                    // With no value, the stack is 1,048,576 + 524,288 = 1,572,864 bytes.
                    if (maxStackSize <= 0)
                        maxStackSize = 1024 * 1024 + 512 * 1024; //1.5MB


                    Thread t = new Thread(PerformExecution, maxStackSize);
                    // The apartment state has to be set before Start; after the thread starts it
                    // can no longer be changed.
                    t.TrySetApartmentState(this.apartment);
                    // A fresh, unsignalled event for each record, so WaitOne cannot return early
                    // because of an earlier record's Set.
                    this.waitHandle = new ManualResetEvent(false);
                    t.Start(context);

                    // This thread blocks until the worker calls Set, which it does however DoWork ends.
                    waitHandle.WaitOne();
                    // Queued errors are written here because PowerShell lets WriteError run only
                    // on the pipeline thread.
                    if (DisplayErrorMessage == true)
                    {
                        if ((ErrorMsglst != null))
                            foreach (ErrorRecord err in ErrorMsglst)
                            {
                                WriteError(err);
                            }
                    }

                }// end else



                // Private callers also receive the return code and messages as a pipeline object,
                // written before the error is reported.
                if (((IContext)context).Private == true)
                {
                    SQLBaseCmdlet.FmCmdletStatus outputStatus = new FmCmdletStatus();
                    outputStatus.RC = context.Status.RC;
                    outputStatus.Messages = context.Status.Messages;

                    WriteObject(outputStatus, false);
                    if (context.Status.RC != 0)
                        HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
                else
                {
                    if (context.Status.RC != 0)
                        HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception ex)
            {
                WriteError(new ErrorRecord(
                                    ex,
                                    funcname,
                                    ErrorCategory.ReadError,
                                     ""
                                   ));
            }
        }



        /// <summary>
        /// Thread entry point that receives the context as object. It installs the captured
        /// runspace, marks the cmdlet as off-thread, and runs DoWork.
        /// </summary>
        private void PerformExecution(object outputToWriteTo)
        {
            ISqlContext arguments = (ISqlContext)outputToWriteTo;
            Runspace.DefaultRunspace = this.Runspace;
            // Makes DoWork's catch queue its error instead of calling WriteError from this thread.
            this.InSeparateThread = true;
            try
            {
                DoWork(arguments);
            }
            finally
            {
                // Set in finally so the blocked pipeline thread resumes even if DoWork throws.
                if(waitHandle!=null)
                 waitHandle.Set();
            }
        }
        /// <summary>
        /// Copies the parameters into the context, calls RestoreSqlDbItems, and turns any exception
        /// into Status.RC = -1 with the exception message.
        /// </summary>
        private void DoWork(ISqlContext context)
        {

            string funcname = "Restore-DpSqlBackup(DoWork)";
            try
            {

                // On the spawned path this base processing runs on the worker thread, after
                // GetContext has already built the context on the pipeline thread.
                base.ProcessRecord();

                ICapabilityManagerSql _CapabilityManager = (ICapabilityManagerSql)CapabilityManagerSqlFactory.CreatePosh();
                _CapabilityManager.TraceMMC = new Action<object>(this.TraceCallback);


                // Components is always replaced with a new list, so any components already on the
                // context are discarded.
                context.Components = new List<string>();
                if (Name == null || Name.Count()==0)
                    context.Components.Add("*");
                else
                    context.Components.AddRange(Name);


                // The parameter-set name becomes the type string; for example, "CopyFull" gives
                // "COPYFULL" and "DiffFull" gives "DIFFFULL".
                context.BackupType = ParameterSetName.ToUpper();
 
                // Lists are created only when the context has none, so names are appended to any
                // entries the context already holds.
                if (LogicalFileName != null && LogicalFileName.Count() > 0)
                {
                    if (context.FileList == null)
                        context.FileList = new List<String>();
                    context.FileList.AddRange(LogicalFileName);
                }

                if (GroupName != null && GroupName.Count() > 0)
                {
                    if (context.GroupList == null)
                        context.GroupList = new List<string>();
                    context.GroupList.AddRange(GroupName);
                }
                if (LogObjectName != null && LogObjectName.Count() > 0)
                {
                    if (context.LogObjectNames == null)
                        context.LogObjectNames = new List<string>();
                    context.LogObjectNames.AddRange(LogObjectName);
                }

                if (SetObjectName != null && SetObjectName.Count() > 0)
                {
                    if (context.SetObjectNames == null)
                        context.SetObjectNames = new List<string>();
                    context.SetObjectNames.AddRange(SetObjectName);
                }



                // These flags are assigned on every call, so a value left on the context by
                // earlier code is overwritten with false when the switch is absent.
                context.bReplace = Replace.IsPresent ? true : false;
                context.bVerifyOnly = VerifyOnly.IsPresent ? true : false;


                context.bPartial = Partial.IsPresent ? true : false;


                // A restore that names files, groups or sets never sets Recovery here, even when
                // -NoRecovery is given.
                if (NoRecovery.IsPresent)
                {
                    if (context.FileList == null && context.GroupList == null && context.SetObjectNames == null)
                    {
                        if (NoRecovery == true)
                            context.Recovery = "No";
                        else
                        {
                            context.Recovery = "Yes";
                        }
                    }
                }

                if (string.IsNullOrEmpty(StandbyUndoFileName) == false)
                    context.StandbyUndofileName = StandbyUndoFileName;

                
                // A StopAt value that does not parse is reported as an error and the restore does
                // not run. The date and time formats come from the SQL workload's NLS
                // settings.
                if (string.IsNullOrEmpty(StopAt) == false)
                {
                    // The point-in-time option is shared by the three blocks below. Each one
                    // overwrites PITType, so the last option given wins.
                    if (context.sqlRestorePITOption == null)
                        context.sqlRestorePITOption = new SqlRestorePITOption();

                    context.sqlRestorePITOption.PITType = SqlRestorePITType.PITDateTime;

                    DateTime dt;
                    // A text such as "2015-11-12 10:30" parses; text that does not parse throws,
                    // which the catch below turns into RC -1.
                    if (DateTime.TryParse(StopAt, out dt))
                        context.sqlRestorePITOption.PITDateTime = dt;
                    else
                        throw new FormatException("StopAt is not a valid date and time: " + StopAt);

                    Valmebex.Common.NlsSettings nlssettings = Dp.Client.DpCommon.GetNLSInfoForWorkload(Dp.Client.DpCommon.WorkloadType.SQL);
                    context.sqlRestorePITOption.PITDateFormat = nlssettings.DateFormat;
                    context.sqlRestorePITOption.PITTimeFormat = nlssettings.TimeFormat;
                }

                // If StopAt was also given, PITType becomes PITMark while PITDateTime keeps the
                // StopAt value.
                if (string.IsNullOrEmpty(StopAtMark) == false)
                {
                    if (context.sqlRestorePITOption == null)
                        context.sqlRestorePITOption = new SqlRestorePITOption();

                    context.sqlRestorePITOption.PITType = SqlRestorePITType.PITMark;
                    context.sqlRestorePITOption.MarkName = StopAtMark;
                }
                // If StopAtMark was also given, MarkName and PITType are replaced by the
                // before-mark values.
                if (string.IsNullOrEmpty(StopBeforeMark) == false)
                {
                    if (context.sqlRestorePITOption == null)
                        context.sqlRestorePITOption = new SqlRestorePITOption();
                    context.sqlRestorePITOption.PITType = SqlRestorePITType.PITBeforeMark;
                    context.sqlRestorePITOption.MarkName = StopBeforeMark;
                }

                if (string.IsNullOrEmpty(After) == false)
                {
                    // After has no base option to modify here. A plain Exception is thrown, and
                    // the catch records it with RC -1.
                    if(context.sqlRestorePITOption == null)
                        throw new Exception();

                    // Only the two mark types are changed. A PITDateTime type stays as it is and
                    // just gets the new date below.
                    switch(context.sqlRestorePITOption.PITType)
                    {
                        case SqlRestorePITType.PITMark :
                            context.sqlRestorePITOption.PITType = SqlRestorePITType.PITAfterMark;
                            break;
                        case SqlRestorePITType.PITBeforeMark:
                            context.sqlRestorePITOption.PITType = SqlRestorePITType.PITAfterBeforeMark ;
                            break;
                    }

                    // Convert.ToDateTime throws FormatException on unparsable text, which is
                    // reported like a bad StopAt.
                    context.sqlRestorePITOption.PITDateTime = Convert.ToDateTime(After);
                }

                if (string.IsNullOrEmpty(BackupDestination) == false)
                    context.BackupDestination = BackupDestination;

                // An explicit BackupMethod wins. Otherwise, the first restore item's
                // BackupMethodUI, compared case-sensitively with "VMVSS", decides.
                if(string.IsNullOrEmpty(BackupMethod) == false)
                    context.BackupMethod = BackupMethod;
                else if(context.RestoreItems != null && context.RestoreItems.Count > 0 && String.Compare(context.RestoreItems[0].BackupMethodUI, "VMVSS") == 0)
                {
                    // This branch also forces the destination to TSM, overriding any
                    // BackupDestination set just above.
                    context.BackupMethod = "VMVSS";
                    context.BackupDestination = "TSM";
                }


                if (NoInstantRestore.IsPresent)
                {
                    if (NoInstantRestore == true)
                        context.strInstantRestore = "No";
                    else
                    {
                        context.strInstantRestore = "Yes";
                    }
                }
                // Passed on as raw text; no date or time parsing is done in this cmdlet.
                if (string.IsNullOrEmpty(RestoreDate) == false)
                    context.RestoreDate = RestoreDate;
                if (string.IsNullOrEmpty(RestoreTime) == false)
                    context.RestoreTime = RestoreTime;

                

                // The outcome comes back through context.Status, which ProcessRecord checks after
                // DoWork returns or the worker signals.
                _CapabilityManager.RestoreSqlDbItems(context);

            }
            catch (Exception ex)
            {

                List<String> m = new List<String>();
                m.Add(ex.Message);
                // Replaces the whole Status, so messages gathered before the failure are lost and
                // ProcessRecord sees RC -1.
                context.Status = new SqlStatus()
                {
                    RC = -1,
                    Messages = m
                };

                // The target object is the Name array, which is null when no names were given.
                ErrorRecord err = new ErrorRecord(
                                    ex,
                                    funcname,
                                    ErrorCategory.ReadError,
                                     Name
                                   );
                // Off the pipeline thread the error is queued for ProcessRecord to write.
                if (InSeparateThread)
                {
                    // The list is created lazily. DisplayErrorMessage tells ProcessRecord to drain
                    // it after WaitOne returns.
                    if (ErrorMsglst == null)
                        ErrorMsglst = new List<ErrorRecord>();
                    ErrorMsglst.Add(err);
                    DisplayErrorMessage = true;
                }
                else
                    WriteError(err);
            }
        }
    }
}
