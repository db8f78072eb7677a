/*
 * Exposes file system snapshot operations as PowerShell cmdlets: set a VSS binding policy, prune a
 * log, restore, mount, dismount, list, remove and create backups, list components and report
 * managed capacity. Most cmdlets follow the same path: base.ProcessRecord, build an IFsContext
 * from the base cmdlet's context plus their own parameters, get a manager from
 * CapabilityManagerFileSystemFactory.CreatePosh, make one manager call, then report a nonzero RC
 * through HandleErrorReporting. Lists of volumes travel to the manager in the context's
 * BackupItemList or ComponentList, and results come back on the context. Exceptions in
 * ProcessRecord are written as non-terminating errors, so a failure does not stop the pipeline.
 */
using IBM.Taltavel.TSM.Cmdlets.FileSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Collections;
using Valmebex.Resources.Messages;
using Valmebex.Cmdlets.Base;
using Valmebex.Diagnostics.Tracing;
using Dp.Client;
using Valmebex.Common;
using Capability.Contracts.FileSystem;
using Capability.Contracts.Common;
using Capability.Implementations.FileSystem;
using Capability.Manager.FileSystem;
using Capability.Implementations.Common;

namespace IBM.Taltavel.TSM.Cmdlets.FileSystem
{
#region FC_SNAPSHOT_ATTRIBUTE
    /// <summary>
    /// Stores the policy text, and the sequence number if one is given, on the context's VSS
    /// binding policy, then passes the context to UpdateFcmVssBindingPolicy. Unlike the other
    /// cmdlets here, it attaches no status or trace callbacks.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "FcmFsVssPolicy")]
    public class SetFcmFsVssPolicy : BaseCmdletFileSystemG1
    {
        #region PARAMETERS
        [Parameter(Mandatory = true, Position = 0)]
        [ValidateNotNullOrEmpty()]
        public String PolicyDefinition { get; set; }

        /// <summary>
        /// The nullable type separates "not given" from zero, so a SeqNumber of 0 is still sent as
        /// "0".
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public UInt32? SeqNumber { get; set; }
        #endregion PARAMETERS

        protected override void ProcessRecord()
        {
            string commandName = "Set-FcmFsVssPolicy";
            try
            {
                base.ProcessRecord();

                ICapabilityManagerFileSystem capabilityMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                IFsContext context = GetContext();
                // This FsStatus is replaced by the result of UpdateFcmVssBindingPolicy before it
                // is read.
                IFsStatus status = new FsStatus();

                // A binding policy object is created only when the context does not already hold
                // one.
                if (context.vssBindingPolicy == null)
                {
                    context.vssBindingPolicy = new TsmFcmVssBindingPolicy();
                }

                context.vssBindingPolicy.Policy = PolicyDefinition;
                // The sequence number is sent as a string, and only when supplied. Otherwise any
                // existing value on the policy is left as it is.
                if (this.SeqNumber.HasValue)
                {
                    context.vssBindingPolicy.SequenceNumber = this.SeqNumber.Value.ToString();
                }

                status = capabilityMgr.UpdateFcmVssBindingPolicy(context);

                // A nonzero RC is reported, not thrown, so the cmdlet ends normally after
                // HandleErrorReporting.
                if (status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception e)
            {
                // The exception is traced first and then written with the policy text as target
                // object, so the record shows which policy failed.
                Tm.TraceException(Tm.TraceFm, e);
                WriteError(new ErrorRecord(e, commandName, ErrorCategory.InvalidResult, PolicyDefinition));
            }
        }
    }
#endregion FC_SNAPSHOT_ATTRIBUTE

    /// <summary>
    /// Dispatches on Name to a handler. FunctionParams carries that handler's named arguments as a
    /// hashtable.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "FcmFsPrivateInfo")]
    public class GetFcmFsPrivateInfo : FileSystemBaseCmdlet
    {
        [ValidateNotNullOrEmpty()]
        [Parameter(Position = 0, Mandatory = true)]
        public String Name { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        [ValidateNotNull()]
        public Hashtable FunctionParams { get; set; }

        protected override void ProcessRecord()
        {
            string commandName = "Get-FcmFsPrivateInfo";
            try
            {
                base.ProcessRecord();

                // Only "PiPruneLog" is handled. Any other name returns without output or error.
                switch (this.Name)   
                {
                    case "PiPruneLog":
                        HandlePruneLog();
                        break;
                    default:
                        break;
                }

            }
            catch (Exception e)
            {
                // This catch writes the error without tracing it. Failures inside HandlePruneLog
                // do not reach it, because that method has its own catch.
                WriteError(new ErrorRecord(e, commandName, ErrorCategory.WriteError, null));
            }
        }

        /// <summary>
        /// Reads the log path and retention days from FunctionParams, puts them on the context, and
        /// calls PruneLogFile. Its catch only traces, so an exception here gives no error record.
        /// That includes FunctionParams not being given at all.
        /// </summary>
        private void HandlePruneLog()
        {
            try
            {
                // A missing key gives null from the Hashtable indexer, so the context's LogFile
                // can be null.
                String LogFileTobePruned = FunctionParams["PiParamLogFile"] as String;
                String LogRetentionTime = FunctionParams["PiParamLogRetentionDays"] as String;

                ICapabilityManagerFileSystem capabilityMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                IFsContext context = GetContext();

                context.LogFile = LogFileTobePruned;
                int logRetentionDays = 0;
                // A missing or non-numeric retention value falls back to 60 days. A value that is
                // not a string also gives null from "as String", so it falls back too.
                if (!Int32.TryParse(LogRetentionTime, out logRetentionDays))
                {
                    logRetentionDays = 60;
                }
                context.LogRetentionDays = logRetentionDays;

                // No status or trace callbacks are attached before this call, unlike most other
                // cmdlets here.
                IFsStatus status = capabilityMgr.PruneLogFile(context);

                if (status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }

            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }
    }

    /// <summary>
    /// Splits each BackupList entry into a backup item and pairs the items with RestoreIntoList by
    /// position. All of them go to one RestoreFsBackup call.
    /// </summary>
    [Cmdlet(VerbsData.Restore, "FcmFsBackup")]
    public class RestoreFcmFsBackup : CmdletBaseG1G2
    {
        #region PARAMETERS
        [Parameter(Mandatory = true, Position = 0)]
        [ValidateNotNullOrEmpty()]
        public string[] BackupList { get; set; }

        [Parameter(Mandatory = false, Position = 1)]
        public string[] RestoreIntoList { get; set; }

        /// <summary>
        /// NoInstantRestore drives two things: whether the overwrite confirmation is asked, and the
        /// InstantRestore value placed on the context.
        /// </summary>
        [Parameter(Mandatory = false)]
        public SwitchParameter NoInstantRestore;

        [Parameter(Mandatory = false)]
        [ValidateSet("LOCAL", "TSM")]
        [ValidateNotNullOrEmpty()]
        public string BackupDestination { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter NoPrompt;

        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public string FromServer { get; set; }

        /// <summary>
        /// PITDate and PITTime are each formatted separately through the workload's NLS settings,
        /// so either one may be given without the other.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public DateTime PITDate { get; set; }

        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public DateTime PITTime { get; set; }
        #endregion PARAMETERS

        /// <summary>
        /// MinValue for the point-in-time fields and null for the strings mark them as not supplied
        /// for GetContext.
        /// </summary>
        public RestoreFcmFsBackup()
        {
            FromServer = null;
            PITTime = DateTime.MinValue;
            PITDate = DateTime.MinValue;
            BackupDestination = null;
        }

        #region PRIVATE METHODS
        /// <summary>
        /// Errors while filling the context are written as non-terminating errors, and the partly
        /// filled context is still returned.
        /// </summary>
        private IFsContext GetContext()
        {
            // Wraps the base cmdlet's context in an FsContext, then overlays the restore
            // parameters onto it.
            IFsContext context = new FsContext(base.GetContext());

            // The NLS lookup sits outside the try block, so a failure here is not turned into a
            // GetContext error. It reaches the catch in ProcessRecord instead.
            NlsSettings nlsSettings = DpCommon.GetNLSInfoForWorkload(DpCommon.WorkloadType.FileSystem);

            try
            {
                // The comparisons ignore case, and the value is stored upper-cased. Anything else,
                // including no value, becomes "LOCAL".
                if (String.Compare(BackupDestination, "TSM", true) == 0 ||
                    String.Compare(BackupDestination, "Local", true) == 0)
                {
                    context.BackupDestination = BackupDestination.ToUpper();
                }
                else
                {
                    context.BackupDestination = "Local".ToUpper();
                }

                // FromServer keeps the base context's value unless a non-empty name is given.
                if (!String.IsNullOrEmpty(FromServer))
                {
                    context.FromServer = FromServer;
                }

                // Instant restore is the default and is turned off only by the NoInstantRestore
                // switch.
                context.InstantRestore = !(Boolean)NoInstantRestore;

                // For PIT Restore.
                if (DateTime.MinValue != PITDate)
                {
                    // Only a date that was actually given is formatted. The MinValue default means
                    // no point-in-time date is sent.
                    context.PITDate = I18N.GetNlsShortDateFormat(nlsSettings, PITDate);
                }

                if (DateTime.MinValue != PITTime)
                {
                    context.PITTime = I18N.GetNlsLongTimeFormat(nlsSettings, PITTime);
                }
            }
            catch (Exception e)
            {
                // The error names ConfigFile as its target object. The context is still returned
                // with whatever was set before the failure.
                this.WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.ReadError, this.ConfigFile));
            }

            return context;
        }
        #endregion PRIVATE METHODS

        protected override void ProcessRecord()
        {
            string commandName = "Restore-FcmFsBackup";
            try
            {
                // The overwrite confirmation is asked only for instant restore. It comes before
                // base.ProcessRecord, so declining returns before any context is built or restore
                // starts.
                if (!(Boolean)NoInstantRestore)
                {
                    if (base.ShouldProcess("Overwrite volumes"))
                    {
                        string caption = FmString.FS_FULL_RESTORE_PROMPT_CAPTION;
                        string query = FmString.FS_FULL_RESTORE_PROMPT_QUERY;

                        // NoPrompt skips only the interactive question, not the ShouldProcess
                        // check.
                        if (!NoPrompt)
                        {
                            if (!base.ShouldContinue(query, caption))
                            {
                                return;
                            }
                        }
                    }
                }

                // Base processing runs only after the confirmation step. With NoInstantRestore
                // set, no confirmation is asked at all.
                base.ProcessRecord();

                // These locals are reused on each loop pass. They are read only in the branch that
                // has just assigned them.
                string restoreVolumeName = null;
                string restoreObjectName = null;

                ICapabilityManagerFileSystem capabilityMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                IFsContext context = GetContext();
                // The status delegate and the TraceMMC callback are attached before the manager
                // call, so status and trace output reach this cmdlet while the restore runs.
                context.CommonStatusDelegate = new CommonTaskStatus(this.CallbackFromUnmanaged);
                capabilityMgr.TraceMMC = new Action<object>(this.TraceCallback);
                
                foreach (String item in BackupList)
                {
                    // Each entry is either a bare volume name or "volume(object)". For
                    // "C:(snap1)", start = 2 and end = 8, so the volume is "C:" and the object is
                    // the 8 - 2 - 1 = 5 characters "snap1". Without both parentheses, the whole
                    // entry is taken as the volume name.
                    int start = item.IndexOf('(');
                    // Only the first '(' and the first ')' are used, and text after ')' is
                    // dropped. For example, "C:(snap1)x" still gives the object "snap1".
                    int end = item.IndexOf(')');

                    if ((-1 == start) || (-1 == end))
                    {
                        // The item takes the destination already normalized on the context, not
                        // the raw parameter, so it is upper case.
                        context.BackupItemList.Add(new FsBackupItem
                        {
                            BackupDestination = context.BackupDestination,
                            VolumeName = item
                        });
                    }
                    else
                    {
                        restoreVolumeName = item.Substring(0, start);
                        restoreObjectName = item.Substring(start + 1, end - start - 1);
                        context.BackupItemList.Add(new FsBackupItem
                        {
                            BackupDestination = context.BackupDestination,
                            VolumeName = restoreVolumeName,
                            ObjectName = restoreObjectName
                        });
                    }
                }
                // RestoreIntoList lines up with BackupItemList by position. Extra targets are
                // ignored. A missing or blank target leaves that item's RestoreInto unset.
                if (RestoreIntoList != null)
                {
                    // Count() is the LINQ extension on the array and returns its length. With
                    // targets ["X:", " "] and three items, item 0 gets "X:". Item 1 is left unset
                    // because its target is blank, and item 2 has no target at all.
                    if (RestoreIntoList.Count() > 0)
                    {
                        int index = 0;
                        foreach (IFsBackupItem item in context.BackupItemList)
                        {
                            if (index < RestoreIntoList.Count() && !string.IsNullOrWhiteSpace(RestoreIntoList[index]))
                                item.RestoreInto = RestoreIntoList[index];
                            index++;
                        }
                    }
                }

                // One call handles every item, so a nonzero RC is reported once for the whole
                // list.
                IFsStatus status = capabilityMgr.RestoreFsBackup(context);
                if (status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                WriteError(new ErrorRecord(e, commandName, ErrorCategory.ReadError, null));
            }
        }
    }

    /// <summary>
    /// Builds its context from the common mount base plus an optional FromServer, calls
    /// MountFsBackup, and traces the returned status before reporting any error.
    /// </summary>
    [Cmdlet(VerbsData.Mount, "FcmFsBackup")]
    public class MountFcmFsBackup : CmdletBase_CommonMountBackup
    {
        #region PARAMETERS
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public string FromServer { get; set; }
        #endregion

        /// <summary>
        /// Traces entry, the finished context and return around the build. ProcessRecord calls this
        /// method to get its context.
        /// </summary>
        protected IFsContext GetContext()
        {
            Tm.TraceEnter(Tm.TraceFm);
            // The FromServer override is applied only when a non-empty value is given.
            IFsContext context = new FsContext(base.GetContext());            
            try
            {
                if (!String.IsNullOrEmpty(FromServer))
                {
                    context.FromServer = FromServer;
                }
            }
            catch (Exception e)
            {
                this.WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.ReadError, this.ConfigFile));
            }
            Tm.TraceInformation(Tm.TraceFm, string.Format("Context -> {0}", context));
            Tm.TraceReturn(Tm.TraceFm);
            return context;
        }

        protected override void ProcessRecord()
        {
            Tm.TraceEnter(Tm.TraceFm);
            string commandName = "Mount-FcmFsBackup";
            
            try
            {
                base.ProcessRecord();

                // This FsStatus is replaced by MountFsBackup's result before it is used.
                IFsStatus status = new FsStatus();

                ICapabilityManagerFileSystem capabilityMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                IFsContext context = GetContext();
                context.CommonStatusDelegate = new CommonTaskStatus(this.CallbackFromUnmanaged);
                capabilityMgr.TraceMMC = new Action<object>(this.TraceCallback);

                status = capabilityMgr.MountFsBackup(context);

                // The status messages are joined with commas so the whole status fits on one trace
                // line.
                Tm.TraceInformation(Tm.TraceFm, string.Format("MountFsBackup Status: RC:{0} Messages:{1}", status.RC, string.Join(",", status.Messages)));

                if (status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                WriteError(new ErrorRecord(e, commandName, ErrorCategory.ReadError, null));
            }
            // This trace sits after the try/catch, so it runs both on success and after a caught
            // exception.
            Tm.TraceReturn(Tm.TraceFm);
        }
    }

    /// <summary>
    /// Dismount needs no parameters of its own beyond the common unmount base. It makes a single
    /// UnmountFsBackup call.
    /// </summary>
    [Cmdlet(VerbsData.Dismount, "FcmFsBackup")]
    public class DismountFcmFsBackup : CmdletBase_CommonUnmountBackup
    {
        protected override void ProcessRecord()
        {
            string commandName = "Dismount-FcmFsBackup";
            try
            {
                base.ProcessRecord();

                ICapabilityManagerFileSystem capabilityMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                // The plain base context is enough here, with no extra parameters merged in.
                IFsContext context = new FsContext(base.GetContext());
                context.CommonStatusDelegate = new CommonTaskStatus(this.CallbackFromUnmanaged);
                capabilityMgr.TraceMMC = new Action<object>(this.TraceCallback);

                IFsStatus status = capabilityMgr.UnmountFsBackup(context);

                if (status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                WriteError(new ErrorRecord(e, commandName, ErrorCategory.InvalidResult, null));
            }
        }
    }

    /// <summary>
    /// Lists backups for the named volumes, or for all volumes, through GetFsBackup. It writes
    /// either the raw list or FcmFsBackup objects.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "FcmFsBackup")]
    public class GetFcmFsBackup : CmdletBaseG1G2
    {
        #region PARAMETERS
        [Parameter(Mandatory = false, Position = 0)]
        public String[] Name { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter All;

        [Parameter(Mandatory = false)]
        public String FromServer { get; set; }
        #endregion PARAMETERS

        protected override void ProcessRecord()
        {
            string commandName = "Get-FcmFsBackup";
            try
            {
                base.ProcessRecord();

                ICapabilityManagerFileSystem capabilityMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                IFsContext context = new FsContext(base.GetContext());
                context.CommonStatusDelegate = new CommonTaskStatus(this.CallbackFromUnmanaged);
                capabilityMgr.TraceMMC = new Action<object>(this.TraceCallback);

                context.All = this.All.IsPresent;
                // FromServer is assigned even when it was not given. In that case null replaces
                // any value from the base context, unlike the other cmdlets here, which skip empty
                // values.
                context.FromServer = this.FromServer;

                // With no names given, a single "*" item asks for backups of all volumes.
                if (null == this.Name || this.Name.Count() == 0)
                {
                    context.BackupItemList.Add(new FsBackupItem
                    {
                        VolumeName = "*"
                    });
                }
                else
                {
                    foreach (String item in this.Name)
                    {
                        context.BackupItemList.Add(new FsBackupItem {VolumeName = item});
                    }
                }

                // The backups come back on context.BackupList. The returned status is used only
                // for the RC check.
                IFsStatus status = capabilityMgr.GetFsBackup(context);

                // In private mode the raw backup list is written enumerated. Otherwise each entry
                // is copied into an FcmFsBackup output object.
                if (context.Private)
                {
                    // Passing true enumerates the collection, so each backup is a separate
                    // pipeline object.
                    WriteObject(context.BackupList, true);
                }
                else
                {
                    FcmFsBackup backup;
                    foreach (IFsBackup item in context.BackupList)
                    {
                        backup = new FcmFsBackup();

                        backup.VolumeMountPoint = item.VolumeName;
                        backup.VolumeGUID = item.VolumeGUID;
                        backup.Server = item.ServerName;
                        // BackupSize is converted to double for output and is not scaled.
                        backup.VolumeOccupancy = Convert.ToDouble(item.BackupSize);
                        backup.BackupLocation = item.BackupLocation;
                        backup.BackupDateTime = item.BackupDate;
                        backup.BackupState = item.BackupState;
                        backup.ManagementClass = item.MgmtClass;
                        backup.Mountedas = item.MountedAs;
                        backup.BackupCompressed = item.CompressionStatus;
                        backup.BackupEncryptionType = item.EncryptionStatus;
                        backup.BackupClientdeduplicated = item.DeduplicationStatus;
                        backup.ObjectName = item.ObjectName;
                        backup.InstantRestoreSupported = item.InstantRestorable;
                        // Passing false writes each FcmFsBackup as one pipeline object.
                        WriteObject(backup, false);
                    }
                }

                // Results are written before the return code is checked, so entries gathered
                // before a failure still reach the pipeline.
                if (status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                // The Name array is the target object, so the error record shows which volumes
                // were asked for.
                WriteError(new ErrorRecord(e, commandName, ErrorCategory.ReadError, this.Name));
            }
        }
    }

    /// <summary>
    /// Splits each BackupList entry into a volume and an optional object, tags it with the
    /// destination, and deletes all of them in one DeleteFsBackup call.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, "FcmFsBackup")]
    public class RemoveFcmFsBackup : CmdletBaseG1G2
    {
        #region PARAMETERS
        [Parameter(Mandatory = true, Position = 0)]
        [ValidateNotNullOrEmpty()]
        public String[] BackupList { get; set; }

        /// <summary>
        /// The destination is passed to the items exactly as typed, with no upper-casing, unlike
        /// Restore and Backup. ValidateSet ignores case by default, so "tsm" is accepted and stays
        /// "tsm".
        /// </summary>
        [Parameter(Mandatory = true)]
        [ValidateSet("Local", "TSM")]
        [ValidateNotNullOrEmpty()]
        public string BackupDestination { get; set; }

        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public string FromServer { get; set; }
        #endregion PARAMETERS

        protected override void ProcessRecord()
        {
            string commandName = "Remove-FcmFsBackup";
            try
            {
                base.ProcessRecord();

                string removeVolumeName = null;
                string removeObjectName = null;

                ICapabilityManagerFileSystem capabilityMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                IFsContext context = new FsContext(base.GetContext());
                context.CommonStatusDelegate = new CommonTaskStatus(this.CallbackFromUnmanaged);
                capabilityMgr.TraceMMC = new Action<object>(this.TraceCallback);

                foreach (String item in BackupList)
                {
                    // Each entry is either a bare volume name or "volume(object)", split the same
                    // way as in Restore-FcmFsBackup. Every item carries the destination given on
                    // the command line.
                    int start = item.IndexOf('(');
                    int end = item.IndexOf(')');

                    // Without both parentheses the whole entry is the volume name. Otherwise the
                    // object is the text between the first '(' and the first ')'.
                    if ((-1 == start) || (-1 == end))
                    {
                        context.BackupItemList.Add(new FsBackupItem
                        {
                            VolumeName = item,
                            BackupDestination = BackupDestination
                        });
                    }
                    else
                    {
                        removeVolumeName = item.Substring(0, start);
                        removeObjectName = item.Substring(start + 1, end - start - 1);
                        context.BackupItemList.Add(new FsBackupItem
                        {
                            VolumeName = removeVolumeName,
                            ObjectName = removeObjectName,
                            BackupDestination = BackupDestination
                        });
                    }
                }

                // The server is passed on only when a non-empty name is given.
                if (!String.IsNullOrEmpty(FromServer))
                {
                    context.FromServer = this.FromServer;
                }
                IFsStatus status = capabilityMgr.DeleteFsBackup(context);
                if (status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                WriteError(new ErrorRecord(e, commandName, ErrorCategory.ReadError, null));
            }
        }
    }

    /// <summary>
    /// Lists the file system components through GetFsComponent. It writes either the raw component
    /// list or FcmFsComponent objects.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "FcmFsComponent")]
    public class GetFcmFsComponent : CmdletBaseG1G2
    {
        /// <summary>
        /// Only wraps the base context. This cmdlet adds no parameters of its own.
        /// </summary>
        private IFsContext GetContext()
        {
            IFsContext context = new FsContext(base.GetContext());
            return context;
        }

        protected override void ProcessRecord()
        {
            string commandName = "Get-FcmFsComponent";
            try
            {
                base.ProcessRecord();

                ICapabilityManagerFileSystem capabilityMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                IFsContext context = GetContext();
                context.CommonStatusDelegate = new CommonTaskStatus(this.CallbackFromUnmanaged);
                capabilityMgr.TraceMMC = new Action<object>(this.TraceCallback);

                IFsStatus status = capabilityMgr.GetFsComponent(context);

                if (context.Private)
                {
                    // In private mode the raw component list is written enumerated. Otherwise each
                    // entry is copied into an FcmFsComponent output object.
                    WriteObject(context.ComponentList, true);
                }
                else
                {
                    FcmFsComponent component;
                    foreach (IFsComponent item in context.ComponentList)
                    {
                        component = new FcmFsComponent();
                        component.VolumeMountPoint = item.VolumeName;
                        component.VolumeSizeGB = Convert.ToDouble(item.VolumeSize);
                        component.VolumeOccupancyGB = Convert.ToDouble(item.VolumeSizeUsed);
                        component.VolumeGUID = item.VolumeGUID;
                        component.Server = item.ServerName;
                        WriteObject(component, false);
                    }
                }

                if (status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                WriteError(new ErrorRecord(e, commandName, ErrorCategory.InvalidResult, null));
            }
        }
    }

    /// <summary>
    /// Backs up the given components as volumes in one BackupFsComponent call. The destination, pre
    /// and post snapshot commands, and offload settings are taken from the parameters.
    /// </summary>
    [Cmdlet(VerbsData.Backup, "FcmFsComponent")]
    public class BackupFcmFsComponent : CmdletBaseG1G2
    {
        #region PARAMETERS
        /// <summary>
        /// Component binds from the pipeline, and also from a DeviceId property through the alias.
        /// ProcessRecord runs once per pipeline input, so each input record makes its own backup
        /// call.
        /// </summary>
        [Alias(new string[] { "DeviceId" })]
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true)]
        public String[] Component { get; set; }

        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public string PreSnapshotCmd { get; set; }

        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty()]
        public string PostSnapshotCmd { get; set; }

        [Parameter(Mandatory = false)]
        [ValidateSet("LOCAL", "TSM", "BOTH")]
        [ValidateNotNullOrEmpty()]
        public string BackupDestination { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter Offload;
        #endregion PARAMETERS

        private IFsContext GetContext()
        {
            IFsContext context = new FsContext(base.GetContext());

            try
            {
                // Pre and post snapshot commands are set on the context only when given, so any
                // value already in the context is kept otherwise.
                if (!String.IsNullOrEmpty(PreSnapshotCmd))
                {
                    context.PreSnapshotCmd = PreSnapshotCmd;
                }
                if (!String.IsNullOrEmpty(PostSnapshotCmd))
                {
                    context.PostSnapshotCmd = PostSnapshotCmd;
                }
                // LOCAL, TSM and BOTH are accepted without regard to case and stored upper-cased.
                // Anything else, including no value, becomes "LOCAL".
                if (String.Compare(BackupDestination, "TSM", true) == 0 ||
                    String.Compare(BackupDestination, "Local", true) == 0 ||
                    String.Compare(BackupDestination, "Both", true) == 0)
                {
                    context.BackupDestination = BackupDestination.ToUpper();
                }
                else
                {
                    context.BackupDestination = "Local".ToUpper();
                }
                // Offload is copied every time, so it is false on the context when the switch is
                // absent.
                context.Offload = this.Offload;
            }
            catch (Exception e)
            {
                this.WriteError(new ErrorRecord(e, "GetContext", ErrorCategory.ReadError, this.ConfigFile));
            }
            return context;
        }

        protected override void ProcessRecord()
        {
            string commandName = "Backup-FcmFsComponent";
            try
            {
                base.ProcessRecord();

                ICapabilityManagerFileSystem capabilityMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                IFsContext context = GetContext();
                context.CommonStatusDelegate = new CommonTaskStatus(this.CallbackFromUnmanaged);
                capabilityMgr.TraceMMC = new Action<object>(this.TraceCallback);

                // Every component name is added as its own volume item for a single backup call.
                List<String> ComponentList = new List<string>(this.Component);
                foreach (String item in ComponentList)
                {
                    context.ComponentList.Add(new FsComponent { VolumeName = item });
                }

                // The components and the destination travel together on the context, so one call
                // covers every volume given in this record.
                IFsStatus status = capabilityMgr.BackupFsComponent(context);

                if (status.RC != 0)
                {
                    this.HandleErrorReporting(context, ErrorCategory.InvalidResult);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                // The Component array is the target object, so the error shows which components
                // were being backed up.
                WriteError(new ErrorRecord(e, commandName, ErrorCategory.ReadError, this.Component));
            }
        }
    }

    /// <summary>
    /// Reports managed capacity through GetFsManagedCapacity. The result is either a single total
    /// or one entry per volume, chosen by the Detailed switch from the base cmdlet.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "FcmFsManagedCapacity")]
    public class GetFcmFsManagedCapacity : CmdletBase_CommonGetManagedCapacity
    {
        private IFsContext GetContext()
        {
            // Only wraps the base context. Detailed is read in ProcessRecord, not placed on the
            // context here.
            IFsContext context = new FsContext(base.GetContext());
            return context;
        }

        protected override void ProcessRecord()
        {
            string commandName = "Get-GetFcmFsManagedCapacity";

            try
            {
                base.ProcessRecord();

                ICapabilityManagerFileSystem capabilityMgr = CapabilityManagerFileSystemFactory.CreatePosh();
                IFsContext context = GetContext();
                context.CommonStatusDelegate = new CommonTaskStatus(this.CallbackFromUnmanaged);
                capabilityMgr.TraceMMC = new Action<object>(this.TraceCallback);

                IFsStatus status = capabilityMgr.GetFsManagedCapacity(context);

                // Private mode writes the details object whole and then each managed capacity item
                // enumerated. It does not report errors here.
                if (context.Private)
                {
                    // Passing false keeps the details object whole. The next call enumerates its
                    // ManagedCapacity items as separate objects.
                    WriteObject(context.ManagedCapacityDetails, false);
                    WriteObject(context.ManagedCapacityDetails.ManagedCapacity, true);
                }
                else
                {
                    if (context.Status.RC != 0)
                    {
                        this.HandleErrorReporting(context, ErrorCategory.InvalidResult);
                    }
                    else
                    {
                        // Without Detailed only the total is written. With Detailed one object per
                        // volume is written with its byte count.
                        if (!this.Detailed.IsPresent)
                        {
                            FcmFsManagedCapacity obj = new FcmFsManagedCapacity
                            {
                                TotalManagedCapacity =  context.ManagedCapacityDetails.Total.ToString()
                            };
                            WriteObject(obj);
                        }
                        else
                        {
                            foreach (Capability.Contracts.Common.ICommonManagedCapacityItem item in context.ManagedCapacityDetails.ManagedCapacity)
                            {
                                 FcmFsManagedCapacityDetails  obj = new FcmFsManagedCapacityDetails
                            {
                                ManagedCapacity= item.Bytes.ToString(),
                                Volume=item.Name
                            };
                            WriteObject(obj, false);
                               
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
                // Exceptions, including ones from reading ManagedCapacityDetails, are traced and
                // written with ReadError and no target object.
                WriteError(new ErrorRecord(e, commandName, ErrorCategory.ReadError, null));
            }
        }
    }
}
