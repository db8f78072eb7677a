/*
 * Implements the file system capability manager by turning each request held in an IFsContext into
 * a PowerShell cmdlet line. A password-masked form of that line is recorded in context.CommandList
 * and, unless GetCommandOnly is set, the line is run through a shared PoSh_fs instance. Most
 * public operations follow the same path: create a status with RC 0 and bind it to context.Status,
 * sometimes refresh the Tsm password through the context callback, assemble the cmdlet name,
 * positional argument and switches from a per-operation builder, then call InvokePowerShell.
 * InvokePowerShell forwards progress objects to the context's status delegate and, when error
 * records come back, swaps in a failure status built by GetStatus. Returned objects are picked out
 * by type to fill the context or the return value, and exceptions are folded into the status
 * instead of being thrown. The binding and task-status queries are forwarded unchanged to a
 * separately held engine instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Capability.Contracts.FileSystem;
using Capability.Contracts.Common;
using Cmdlet_Strings = Valmebex.Resources.Messages.FmString;
using Capability.Implementations.FileSystem;
using fm.PowerShellSupport;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using Capability.Implementations.Common;

namespace Capability.Manager.FileSystem
{
    using fm = Valmebex.Common;

    /// <summary>
    /// Holds no per-request state: everything a call reads and writes travels on the IFsContext
    /// passed in, and the only fields are the engine instance, the PowerShell runner and the trace
    /// delegate.
    /// </summary>
    public class CapabilityManagerFileSystemPS : ICapabilityManagerFileSystem
    {
        // The decorated class which can then be wrapped in an trace class
        private Capability.Contracts.FileSystem.ICapabilityManagerFileSystem _decorated = new FsEngine.CapabilityManagerFileSystem();

        /// <summary>
        /// Converts PowerShell error records into a failure status. RC is forced to -1 before the
        /// loop, so an empty list or a failure partway through still yields a failing status, and
        /// each record contributes exactly one message.
        /// </summary>
        private FsStatus GetStatus(List<ErrorRecord> errorRecords)
        {
            FsStatus status = new FsStatus();
            try
            {
                status.RC = -1;
                foreach (ErrorRecord errorRecord in errorRecords)
                {
                    // Each part defaults to an empty string, so a record lacking category,
                    // exception, id or invocation info still formats, with that segment left
                    // blank.
                    string category = "";
                    string message = "";
                    string fqei = "";
                    string position = "";

                    if (errorRecord.CategoryInfo != null)
                    category = errorRecord.CategoryInfo.ToString();

                    if (errorRecord.Exception != null)
                    message = errorRecord.Exception.Message.Trim();

                    if (errorRecord.FullyQualifiedErrorId != null)
                    fqei = errorRecord.FullyQualifiedErrorId;

                    if (errorRecord.InvocationInfo != null)
                    position = string.Format("At {0}", errorRecord.InvocationInfo.Line);

                    // Parts are separated by carriage returns: the localized error label with the
                    // exception message, then "At" plus the script line, then the category text,
                    // then the fully qualified error id. Example: message "Access denied" with no
                    // invocation info gives the label and ": Access denied", followed by an empty
                    // position segment.
                    string error = string.Format("{0}: {1}\r{2}\r{3}\r{4}", Cmdlet_Strings.Error, message, position, category, fqei);
                    // Masking runs on the finished string, so the message stored in the status is
                    // the result of PoSh.MaskPasswords over the whole text, including the script
                    // line and exception text.
                    error = PoSh.MaskPasswords(error);
                    status.Messages.Add(error);
                }
            }
            catch (System.Exception ex)
            {
                // An exception while formatting is traced and swallowed; messages gathered so far
                // are kept and RC stays -1.
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
            return status;
        }

        /// <summary>
        /// Shared runner used by every operation, both to execute the joined command line and to
        /// pull typed base objects out of the returned stream with GetBaseObjectList.
        /// </summary>
        private PoSh_fs _ps = new PoSh_fs();

        /// <summary>
        /// Must be set before any public operation runs: every method calls it without a null
        /// check, and the entry trace sits outside the try block, so an unset delegate surfaces as
        /// an exception to the caller rather than in the status.
        /// </summary>
        public Action<object> TraceMMC
        {
            get;
            set;
        }

        public void Cancel()
        {
        }

        /// <summary>
        /// Runs one command and returns every output object; callers pick out the types they need.
        /// The ref status is replaced only when error records come back, in which case
        /// context.Status is repointed to the new failure status too. A run without errors leaves
        /// the caller's status untouched, so an earlier failure in a multi-command operation
        /// survives later successful commands.
        /// </summary>
        private List<PSObject> InvokePowerShell(IFsContext context, ref FsStatus status, List<string> parameters)
        {
            // A null status gets a fresh success status, so the caller holds a non-null object
            // afterwards on every path.
            if (status == null)
                status = new FsStatus()
                {
                    RC = 0,
                    Messages = new List<string>()
                };

            // All entries become one space-separated command line, so each element must already
            // carry its own quoting; the cmdlet name is simply the first element.
            string parmString = string.Join(" ", parameters.ToArray());
            List<string> cmList = new List<string>();

            // The target computer list stays empty when ComputerName is null, empty or whitespace;
            // only a non-blank name is passed through.
            if (!String.IsNullOrWhiteSpace(context.ComputerName))
                cmList.Add(context.ComputerName);

            Tuple<List<PSObject>, List<ErrorRecord>> command_results = _ps.GetPowerShellItems(parmString, cmList, context.Credential);

            // Progress objects travel in the same output stream as results. Each is deserialized
            // and, when it yields a value and the context has a CommonStatusDelegate, handed to
            // that delegate. They are not removed from the list returned to the caller.
            List<SerializedCommonTaskStatusDetails> sCommonTaskstatusList = _ps.GetBaseObjectList<SerializedCommonTaskStatusDetails>(command_results.Item1);
            TraceMMC(string.Format("{0} Found {1} CommonTaskStatusDetails objects in PS stream", "InvokePowerShell", sCommonTaskstatusList.Count));
            foreach (var status1 in sCommonTaskstatusList)
            {
                status1.Deserialize();
                if ((status1.Value != null) && (null != context.CommonStatusDelegate))
                    context.CommonStatusDelegate(status1.Value);
            }
            List<ErrorRecord> currentErrorRecordList = command_results.Item2;
            if (currentErrorRecordList.Count > 0)
            {
                // The failure status is a new object from GetStatus, so any messages the caller's
                // previous status held are not carried into it.
                status = GetStatus(currentErrorRecordList);
                context.Status = status;
            }
            return command_results.Item1;
        }

        /// <summary>
        /// Records an exception from a public operation as RC -1 plus the exception message on the
        /// same status object the caller returns; a null status is ignored.
        /// </summary>
        private void AddExceptionToStatus(FsStatus status, System.Exception ex)
        {
            if (status != null)
            {
                status.RC = -1;
                status.Messages.Add(ex.Message);
            }
        }

        /// <summary>
        /// Gives the context's password callback a chance to supply the Tsm password for the node
        /// before the command line is built, so callers run it before GetCommonParameters reads
        /// TsmPassword into -TSMPassword.
        /// </summary>
        private void SetTsmPassword(ref IFsContext context)
        {
            // The callback works on a local copy through ref. The result starts as Error_Fail, so
            // with no callback, or any return other than Error_Succeed, context.TsmPassword keeps
            // its previous value even if the callback changed the copy.
            string tsmPwd = context.TsmPassword;

            int rc = Capability.Contracts.Common.CommonError.Error_Fail;

            if (context.TsmPwdCallbackFunc != null)
                rc = context.TsmPwdCallbackFunc(PasswordCheckType.FsServer, context.TsmNodename, ref tsmPwd);

            if (rc == Capability.Contracts.Common.CommonError.Error_Succeed)
                context.TsmPassword = tsmPwd;
        }
        private List<string> GetCommonParameters(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "GetCommonParameters"));
            List<string> parameters = new List<string>();
            if (context != null)
            {
                if (!String.IsNullOrWhiteSpace(context.CapacityInfoInterval))
                    parameters.Add(string.Format("-CAPACITYINFOINTerval {0}", context.CapacityInfoInterval));
                if (!String.IsNullOrWhiteSpace(context.CapacityInfoLocation))
                    parameters.Add(string.Format("-CAPACITYINFOLOCation {0}", context.CapacityInfoLocation));
                if (!String.IsNullOrWhiteSpace(context.ConfigFile))
                    parameters.Add(string.Format("-CONFIGfile {0}", context.ConfigFile));
                if (!String.IsNullOrWhiteSpace(context.LogFile))
                    parameters.Add(string.Format("-LOGfile {0}", context.LogFile));
                if (!String.IsNullOrWhiteSpace(context.LogPrune))
                    parameters.Add(string.Format("-LOGPrune {0}", context.LogPrune));
                if (!String.IsNullOrWhiteSpace(context.TsmNodename))
                    parameters.Add(string.Format("-TSMNODe {0}", context.TsmNodename));
                if (!String.IsNullOrWhiteSpace(context.TsmOptFile))
                    parameters.Add(string.Format("-TSMOPTFile {0}", context.TsmOptFile));
                // The password enters the list in plain form. Callers append only the
                // MaskPasswordInCmdletForDisplay result to CommandList, while InvokePowerShell
                // receives the list itself.
                if (!String.IsNullOrWhiteSpace(context.TsmPassword))
                    parameters.Add(string.Format("-TSMPassword {0}", context.TsmPassword));
                // TraceFlags is emitted only together with a TraceFile, and a TraceFile always
                // also adds -TraceCmdlet. Example: TraceFlags set with TraceFile blank adds
                // nothing here.
                if (!String.IsNullOrWhiteSpace(context.TraceFile))
                {
                    parameters.Add(string.Format("-TraceFile {0}", context.TraceFile));
                    parameters.Add("-TraceCmdlet");
                    if (!String.IsNullOrWhiteSpace(context.TraceFlags))
                        parameters.Add(string.Format("-TraceFlags {0}", context.TraceFlags));
                }
            }
            TraceMMC(string.Format("Exit={0}", "GetCommonParameters"));
            return parameters;
        }

        /// <summary>
        /// Adds trace options without the -TraceCmdlet switch. The config cmdlets append this list
        /// after the common parameters only when no TraceFile is set, as those already hold it.
        /// </summary>
        private List<string> GetTraceParameters(IFsContext context)
        {
            // When reached from the config builders TraceFile is blank, so in practice only the
            // -Traceflags entry can appear. Example: TraceFlags "x" with no TraceFile gives just
            // "-Traceflags x". A null context returns an empty list.
            TraceMMC(string.Format("Enter={0}", "GetTraceParameters"));
            List<string> parameters = new List<string>();
            if (context != null)
            {
                if (!String.IsNullOrWhiteSpace(context.TraceFile))
                    parameters.Add(string.Format("-Tracefile {0}", context.TraceFile));
                if (!String.IsNullOrWhiteSpace(context.TraceFlags))
                    parameters.Add(string.Format("-Traceflags {0}", context.TraceFlags));
            }
            TraceMMC(string.Format("Exit={0}", "GetTraceParameters"));
            return parameters;
        }

        /// <summary>
        /// Lists file system components for the volumes named in context.ComponentList, or passes
        /// no positional volume argument when that list is empty. Parsed components are appended to
        /// the same ComponentList that supplied the input names, after the existing entries.
        /// </summary>
        public IFsStatus GetFsComponent(Contracts.FileSystem.IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "RestoreFsBackup"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    // context.Status refers to this status from the start, so command-only callers
                    // and callers whose run throws still find it there.
                    context.Status = status;
                    List<string> parameters = new List<string>();
                    List<string> volumeList = new List<string>();
                   
                    // Do any local pre-command processing for the powershell command

                    SetTsmPassword(ref context);

                    // Load parameters for the PowerShell commands

                    foreach (var component in context.ComponentList)
                    {
                        // Volume names are collected in list order and joined with commas into one
                        // positional argument; duplicates are kept.
                        volumeList.Add(component.VolumeName);
                    }

                    parameters.Add("Get-FcmFsComponent -Private");
                    if (volumeList.Count > 0)
                        parameters.Add(string.Join(",", volumeList));
                    parameters.AddRange(GetFsComponentGetParameters(context));
                    fm.StringUtils utils = new fm.StringUtils();
                    // AddPsQuote returns a new list that replaces parameters, so both the
                    // displayed and the executed command are built from its result.
                    parameters = utils.AddPsQuote(parameters);
                    // CommandList is not cleared here, so it accumulates across calls; the restore
                    // and delete paths clear it before each command instead.
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                    // Get PowerShell Results
                    if (!context.GetCommandOnly)
                    {
                        // With GetCommandOnly set this block is skipped and the method returns RC
                        // 0 with only CommandList filled.
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        // Process results
                        List<FsComponent> fslist = _ps.GetBaseObjectList<FsComponent>(psObjects);

                        // Only FsComponent objects are taken from the stream; progress objects and
                        // other types are ignored.
                        if (fslist.Count > 0)
                            context.ComponentList.AddRange(fslist);
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "RestoreFsBackup", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// Component listing needs nothing beyond the common switches.
        /// </summary>
        private List<string> GetFsComponentGetParameters(IFsContext context)
        {
            List<string> parameters = GetCommonParameters(context);
            return parameters;
        }

        /// <summary>
        /// Lists backups for the volumes named in BackupItemList and stores the parsed results in a
        /// freshly created BackupList.
        /// </summary>
        public IFsStatus GetFsBackup(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "GetFsBackup"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    context.Status = status;
                    
                    SetTsmPassword(ref context);
                    
                    List<string> parameters = new List<string>();
                    List<string> volumeList = new List<string>();
                    // BackupList is replaced before anything runs, so earlier results are dropped
                    // even when GetCommandOnly prevents execution or the command fails.
                    context.BackupList = new List<IFsBackup>();

                    // Load parameters for the PowerShell commands

                    foreach (var item in context.BackupItemList)
                    {
                        volumeList.Add(item.VolumeName);
                    }

                    parameters.Add("Get-FcmFsBackup -Private");
                    if (volumeList.Count > 0)
                        parameters.Add(string.Join(",", volumeList));
                    parameters.AddRange(GetFsBackupGetParameters(context));
                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                    // Get PowerShell Results
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        // Only FsBackup objects from the stream are kept; an empty result leaves
                        // BackupList as an empty list rather than null.
                        List<FsBackup> fsBackupList = _ps.GetBaseObjectList<FsBackup>(psObjects);

                        if (fsBackupList.Count > 0)
                            context.BackupList.AddRange(fsBackupList);
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "GetFsBackup", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// After the common switches, adds -All when the context flag is set and -FROMSERVER for a
        /// non-blank server.
        /// </summary>
        private List<string> GetFsBackupGetParameters(IFsContext context)
        {
            List<string> parameters = GetCommonParameters(context);
            if (context != null)
            {
                if (context.All)   
                    parameters.Add("-All");
                if (!String.IsNullOrWhiteSpace(context.FromServer))
                    parameters.Add(string.Format("-FROMSERVER {0}", context.FromServer));
            }
            return parameters;
        }

        /// <summary>
        /// -Detailed is appended only for a non-null context whose Detailed flag is set.
        /// </summary>
        private List<string> GetFsManagedCapacityGetParameters(IFsContext context)
        {
            List<string> parameters = GetCommonParameters(context);
            if ((context != null) && context.Detailed)
                parameters.Add("-Detailed");
            return parameters;
        }


        /// <summary>
        /// Fills context.ManagedCapacityDetails from one summary object plus any item objects found
        /// in the same output stream.
        /// </summary>
        public IFsStatus GetFsManagedCapacity(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "GetFsManagedCapacity"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    context.Status = status;
                    // Do any local pre-command processing for the powershell command
                    SetTsmPassword(ref context);
                    // Details are reset first to an empty summary with an empty item list, so
                    // command-only, failed or empty runs leave that empty shape in place.
                    context.ManagedCapacityDetails = new CommonManagedCapacity();
                    context.ManagedCapacityDetails.ManagedCapacity = new List<ICommonManagedCapacityItem>();

                    //Load parameters for the PowerShell commands

                    List<string> parameters = new List<string>();
                 

                    parameters.Add("Get-FcmFsManagedCapacity -private");
                    parameters.AddRange(GetFsManagedCapacityGetParameters(context));
                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                    // Get PowerShell Results
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        List<CommonManagedCapacity> commonManagedCapacitys = _ps.GetBaseObjectList<CommonManagedCapacity>(psObjects);

                        if ((commonManagedCapacitys != null) && (commonManagedCapacitys.Count > 0))
                        {
                            // The first summary object wins and any further ones are ignored; the
                            // summary keeps its own item list unless item objects are found, in
                            // which case that list is replaced by all of them.
                            context.ManagedCapacityDetails = commonManagedCapacitys[0];
                            // Items are looked up in the same psObjects list as separate objects,
                            // not inside the summary, and only when a summary object exists.
                            List<CommonManagedCapacityItem> commonManaged = _ps.GetBaseObjectList<CommonManagedCapacityItem>(psObjects);
                            if ((commonManaged != null) && (commonManaged.Count > 0))
                            {
                                context.ManagedCapacityDetails.ManagedCapacity = new List<ICommonManagedCapacityItem>();
                                context.ManagedCapacityDetails.ManagedCapacity.AddRange(commonManaged);
                            }

                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "GetFsManagedCapacity", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// After the common switches, adds destination and the pre- and post-snapshot commands when
        /// non-blank, and -OFFLOAD when requested.
        /// </summary>
        private List<string> BackupFsComponentGetParameters(IFsContext context)
        {
            List<string> parameters = GetCommonParameters(context);
            if (context != null)
            {
                if (!String.IsNullOrWhiteSpace(context.BackupDestination))
                    parameters.Add(string.Format("-BACKUPDESTINATION {0}", context.BackupDestination));
                if (!String.IsNullOrWhiteSpace(context.PreSnapshotCmd))
                    parameters.Add(string.Format("-PRESNapshotcmd {0}", context.PreSnapshotCmd));
                if (!String.IsNullOrWhiteSpace(context.PostSnapshotCmd))
                    parameters.Add(string.Format("-POSTSNapshotcmd {0}", context.PostSnapshotCmd));
                if (context.Offload)
                    parameters.Add("-OFFLOAD");
            }
            return parameters;
        }

        /// <summary>
        /// Starts a backup of the volumes in ComponentList. The cmdlet is not expected to return
        /// objects, so any output is only traced and failures surface through error records.
        /// </summary>
        public IFsStatus BackupFsComponent(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "BackupFsComponent"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };
            try
            {
                if (context != null)
                {
                    context.Status = status;
                    SetTsmPassword(ref context);

                    // Do any local pre-command processing for the powershell command
                    List<string> parameters = new List<string>();
                    List<string> volumeList = new List<string>();

                    // Load parameters for the PowerShell commands
                    foreach (var component in context.ComponentList)
                    {
                        volumeList.Add(component.VolumeName);
                    }
                    parameters.Add("Backup-FcmFsComponent");
                    if (volumeList.Count > 0)
                        parameters.Add(string.Join(",", volumeList));
                    parameters.AddRange(BackupFsComponentGetParameters(context));
                    // -Private is placed after all other switches in this command.
                    parameters.Add("-Private");
                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                    if (!context.GetCommandOnly)
                    {
                        // Get PowerShell Results
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        if ((psObjects != null) && (psObjects.Count > 0))
                            TraceMMC(string.Format("Unexpected objects returned from powershell in {0}", "BackupFsComponent"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "BackupFsComponent", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// Adds the restore switches after the common ones. It scans every item in BackupItemList,
        /// not just the batch being restored, so a single TSM item anywhere suppresses
        /// -NoInstantRestore for every restore command the call issues.
        /// </summary>
        private List<string> RestoreFsBackupGetParameters(IFsContext context)
        {
            List<string> parameters = GetCommonParameters(context);
            if (context != null)
            {
                /*set -Noinstantrestore to true if none of the item is going to be restored from tsm*/
                string destination = "";
                // Example: two LOCAL items with InstantRestore false give -NoInstantRestore;
                // adding one TSM item drops the switch; with InstantRestore true it is not added
                // at all.
                bool doInstantRestore = true;
                foreach (var item in context.BackupItemList)
                {
                    destination = item.BackupDestination;
                    // The match is a case-insensitive substring test, so any destination
                    // containing TSM counts; null destinations are skipped.
                    if (destination != null && destination.ToUpper().Contains("TSM"))
                    { 
                        doInstantRestore = false;    
                    }
                    if (!doInstantRestore)
                        break;
                }

                if (!String.IsNullOrWhiteSpace(context.FromServer))
                    parameters.Add(string.Format("-FromServer {0}", context.FromServer));
                /* default is admin to restore all the items. Don't set -NoInstantRestore unless none of the items is going to be from tsm*/
                if ((doInstantRestore) && (!context.InstantRestore))
                    parameters.Add("-NoInstantRestore");
                // PitDate and PitTime are added independently, each only when non-blank.
                if (!String.IsNullOrWhiteSpace(context.PITDate))
                    parameters.Add(string.Format("-PitDate {0}", context.PITDate));
                if (!String.IsNullOrWhiteSpace(context.PITTime))
                    parameters.Add(string.Format("-PitTime {0}", context.PITTime));
            }
            return parameters;
        }

        /// <summary>
        /// Restores the items in BackupItemList through several Restore-FcmFsBackup commands: one
        /// per item that has a RestoreInto path, then at most one for all remaining LOCAL items and
        /// one for all remaining TSM items. CommandList is cleared before each command, so
        /// afterwards it holds only the last command built.
        /// </summary>
        public IFsStatus RestoreFsBackup(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "RestoreFsBackup"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    context.Status = status;
                    SetTsmPassword(ref context);
                    List<string> parameters = new List<string>();

                    // Each tuple holds the item name, its RestoreInto target and its upper-cased
                    // destination, in that order.
                    List<Tuple<string, string, string>> tupleList = new List<Tuple<string, string, string>>(); //one extra string- backupdestination for each restore item was added 
                    StringBuilder localStrBld = new StringBuilder(); //Local items to restore in one statement
                    StringBuilder tsmStrBld = new StringBuilder(); //TSM tems to restore in one statement
                    fm.StringUtils utils = new fm.StringUtils();

                    foreach (var item in context.BackupItemList)
                    {
                        //do individual SA for items with RestoreInto - need the logic because when restor items with RestoreInto path user selected from one restorevolume can never be restored into multiple different location
                        if (!String.IsNullOrWhiteSpace(item.RestoreInto))
                        {
                            if (!String.IsNullOrWhiteSpace(item.ObjectName))
                            {
                                // The name takes the form Volume(Object) when an object name is
                                // present, otherwise the bare volume. A null BackupDestination
                                // makes ToUpper throw, which ends the whole restore and is
                                // reported through the status.
                                tupleList.Add(new Tuple<string, string, string>(string.Format("{0}({1})", item.VolumeName, item.ObjectName), item.RestoreInto, item.BackupDestination.ToUpper()));
                            }
                            else
                            {
                                tupleList.Add(new Tuple<string, string, string>(item.VolumeName, item.RestoreInto, item.BackupDestination.ToUpper()));
                            }  
                        }//else condition
                        else
                        {//all items with same destintion were restored into the same location: multiple item are restored by adding multiple VolumeNames in one statement
                            string restoreItem = "";

                            // Grouping uses case-insensitive equality, so an item without
                            // RestoreInto whose destination is neither LOCAL nor TSM is not
                            // restored by any command.
                            if (item.BackupDestination.ToUpper() == "LOCAL")
                            {
                                //add to Local item string builder                              
                                if (!String.IsNullOrWhiteSpace(item.ObjectName))
                                    restoreItem = string.Format("{0}({1})", item.VolumeName, item.ObjectName);
                                else
                                    restoreItem = string.Format("{0}", item.VolumeName);
                                // Each name is quoted separately and followed by a comma. Example:
                                // LOCAL items C: and D: with object X give the quoted C:, a comma,
                                // the quoted D:(X) and a trailing comma, which is trimmed below.
                                localStrBld.Append(string.Format("{0},", fm.StringUtils.Quoted(restoreItem)));
                            }

                            if (item.BackupDestination.ToUpper() == "TSM")
                            {
                                //add to TSM item string builder
                                if (!String.IsNullOrWhiteSpace(item.ObjectName))
                                    restoreItem = string.Format("{0}({1})", item.VolumeName, item.ObjectName);
                                else
                                    restoreItem = string.Format("{0}", item.VolumeName);
                                tsmStrBld.Append(string.Format("{0},", fm.StringUtils.Quoted(restoreItem)));
                            }
                        }//end else
                    }

                    //remove last comma from strinb builders for local and TSM

                    if (localStrBld.Length > 0)
                    {
                        // Removing the final character drops the trailing comma; a builder stays
                        // empty only when no item joined that group, and an empty group issues no
                        // command.
                        int pos = localStrBld.Length - 1;
                        localStrBld.Remove(pos, 1);
                    }

                    if (tsmStrBld.Length > 0)
                    {
                        int pos = tsmStrBld.Length - 1;
                        tsmStrBld.Remove(pos, 1);
                    }

                    foreach (Tuple<string, string, string> volume in tupleList)
                    {
                        // The list is cleared per command, not once, so only the latest command
                        // remains visible to the caller.
                        context.CommandList.Clear(); 
                        parameters.Clear();

                        parameters.Add("Restore-FcmFsBackup");
                        parameters.Add(volume.Item1);
                        // Item name and RestoreInto path each occupy their own element ahead of
                        // the switches.
                        parameters.Add(string.Format("-RestoreIntoList {0}", volume.Item2));
                        // In standalone mode the destination switch is left out, so for these
                        // per-item commands the stored destination is not sent at all.
                        if (!context.StandaloneMode)//if not standalon pluse else condition
                        {
                            parameters.Add(string.Format("-BackupDestination {0}", volume.Item3));
                        }
                        // The shared restore switches are rebuilt for each command from the same
                        // context, so FromServer, the point-in-time values and the instant-restore
                        // choice are identical across all commands.
                        parameters.AddRange(RestoreFsBackupGetParameters(context));
                        parameters.Add("-NoPrompt"); //needed to ensure welcome banner html is skipped if bar default
                        parameters.Add("-Private");
                        parameters = utils.AddPsQuote(parameters);
                        context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                        if (!context.GetCommandOnly)
                        {
                            // A failing command does not stop later ones; the status keeps that
                            // failure until another command reports errors and replaces it.
                            List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                            if ((psObjects != null) && (psObjects.Count > 0))
                                TraceMMC(string.Format("Unexpected objects returned from powershell in {0}", "RestoreFsBackup"));
                        }
                    }//end foreach

                    //process all items in LOCAL and TSM
                    for (int i = 0; i < 2; i++)
                    {
                        // Pass 0 issues the LOCAL group and pass 1 the TSM group, each only when
                        // its builder holds names, so LOCAL runs before TSM and both run after the
                        // RestoreInto items.
                        if ((i == 0 && localStrBld.Length > 0) || (i == 1 && tsmStrBld.Length > 0))
                        {
                            context.CommandList.Clear();
                            parameters.Clear();

                            parameters.Add("Restore-FcmFsBackup");
                            parameters.Add(i == 0 ? localStrBld.ToString() : tsmStrBld.ToString());
                            if (!context.StandaloneMode)
                            {
                                // The destination switch names the group literally, matching the
                                // test that placed items into it.
                                parameters.Add(string.Format("-BackupDestination {0}", i == 0 ? "LOCAL" : "TSM"));
                            }
                            parameters.AddRange(RestoreFsBackupGetParameters(context));
                            parameters.Add("-NoPrompt");
                            parameters.Add("-Private");
                            parameters = utils.AddPsQuote(parameters);
                            context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                            if (!context.GetCommandOnly)
                            {
                                List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                                if ((psObjects != null) && (psObjects.Count > 0))
                                    TraceMMC(string.Format("Unexpected objects returned from powershell in {0}", "RestoreFsBackup"));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "RestoreFsBackup", status != null ? status.RC : -1));
            return status;
        }//end RestoreFsBackup()

        /// <summary>
        /// Deletion needs only the common switches plus a non-blank FromServer.
        /// </summary>
        private List<string> DeleteFsBackupGetParameters(IFsContext context)
        {//add missing options from 2.5
            List<string> parameters = GetCommonParameters(context);
            if ((context != null) && (!String.IsNullOrWhiteSpace(context.FromServer)))
                parameters.Add(string.Format("-FROMSERVER {0}", context.FromServer));
            return parameters;
        }

        /// <summary>
        /// Removes the backups in BackupItemList with at most two Remove-FcmFsBackup commands,
        /// LOCAL first and then all other items as TSM. The password callback is not consulted
        /// here, so -TSMPassword carries context.TsmPassword as supplied.
        /// </summary>
        public IFsStatus DeleteFsBackup(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "DeleteFsBackup"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    context.Status = status;
                    List<string> parameters = new List<string>();

                    StringBuilder localStrBld = new StringBuilder(); //Local items to restore in one statement
                    StringBuilder tsmStrBld = new StringBuilder(); //TSM tems to restore in one statement
                    string removeItem = ""; //items which needs to be removed

                    foreach (var item in context.BackupItemList)
                    {
                        // Unlike restore, every destination other than LOCAL, including
                        // unrecognized values, falls into the TSM group; a null destination throws
                        // and is reported through the status.
                        if (item.BackupDestination.ToUpper() == "LOCAL")
                        {
                            //add to Local item string builder                                                          
                            if (!String.IsNullOrEmpty(item.ObjectName))
                                removeItem = string.Format("{0}({1})", item.VolumeName, item.ObjectName);
                            else
                                removeItem = string.Format("{0}", item.VolumeName);

                            localStrBld.Append(string.Format("{0},", fm.StringUtils.Quoted(removeItem)));
                        }
                        else
                        {
                            //add to TSM  item string builder
                            if (!String.IsNullOrEmpty(item.ObjectName))
                                removeItem = string.Format("{0}({1})", item.VolumeName, item.ObjectName);
                            else
                                removeItem = string.Format("{0}", item.VolumeName);
                            tsmStrBld.Append(string.Format("{0},", fm.StringUtils.Quoted(removeItem)));
                        }
                    }

                    //remove last comma from strinb builders for local and TSM

                    if (localStrBld.Length > 0)
                    {
                        int pos = localStrBld.Length - 1;
                        localStrBld.Remove(pos, 1);
                    }

                    if (tsmStrBld.Length > 0)
                    {
                        int pos = tsmStrBld.Length - 1;
                        tsmStrBld.Remove(pos, 1);
                    }
                   
                    //process all items in LOCAL and TSM
                    for (int i = 0; i < 2; i++)
                    {//i==0 for Local and i==1 for TSM
                        if ((i == 0 && localStrBld.Length > 0) || (i == 1 && tsmStrBld.Length > 0))
                        {
                            // As in restore, only the last command built remains in CommandList.
                            context.CommandList.Clear();
                            parameters.Clear();

                            parameters.Add("Remove-FcmFsBackup");
                            parameters.Add(i == 0 ? localStrBld.ToString() : tsmStrBld.ToString());
                            // The destination switch is always written, with no standalone-mode
                            // exception as in restore.
                            parameters.Add(string.Format("-BACKUPDESTination {0}", i == 0 ? "LOCAL" : "TSM"));
                            parameters.AddRange(DeleteFsBackupGetParameters(context));
                            parameters.Add("-Private");

                            fm.StringUtils utils = new fm.StringUtils();
                            parameters = utils.AddPsQuote(parameters);
                            context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                            if (!context.GetCommandOnly)
                            {
                                List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                                if ((psObjects != null) && (psObjects.Count > 0))
                                    TraceMMC(string.Format("Unexpected objects returned from powershell in {0}", "DeleteFsBackup"));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "DeleteFsBackup", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// FromServer is tested with IsNullOrEmpty and the point-in-time values only against null,
        /// so an empty PITDate or PITTime still yields its switch with an empty value.
        /// </summary>
        private List<string> MountFsBackupGetParameters(IFsContext context)
        {
            List<string> parameters = GetCommonParameters(context);
            if (context != null)
            {
                if (!String.IsNullOrEmpty(context.FromServer))
                    parameters.Add(string.Format("-FROMSERVER {0}", context.FromServer));
                if (context.PITDate != null)
                    parameters.Add(string.Format("-PITDate {0}", context.PITDate));
                if (context.PITTime != null)
                    parameters.Add(string.Format("-PITTime {0}", context.PITTime));

            }
            return parameters;
        }

        /// <summary>
        /// Mounts every entry of MountItemList with one Mount-FcmFsBackup command whose first
        /// argument is a comma-separated list of quoted Name=Value pairs.
        /// </summary>
        public IFsStatus MountFsBackup(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "MountFsBackup"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    context.Status = status;
                    SetTsmPassword(ref context);

                    List<string> parameters = new List<string>();
                    StringBuilder mountStrBld = new StringBuilder();//build the items.Default is the TSM when non specified
                    string mountItem = "";

                    foreach (var item in context.MountItemList)
                    {
                        //add to Mount item string builder                   
                        if (!String.IsNullOrEmpty(item.ObjectId) && String.IsNullOrEmpty(context.PITDate) && String.IsNullOrEmpty(context.PITTime))
                            mountItem = string.Format("{0}({1})={2}", item.Name, item.ObjectId, item.Value);
                        else
                            mountItem = string.Format("{0}={1}", item.Name, item.Value);

                        mountStrBld.Append(string.Format("{0},", fm.StringUtils.Quoted(mountItem)));
                    }

                    //remove last comma from string builders
                    if (mountStrBld.Length > 0)
                    {
                        int pos = mountStrBld.Length - 1;
                        mountStrBld.Remove(pos, 1);
                    }

                    parameters.Add("Mount-FcmFsBackup");
                    // The mount list is added even when MountItemList is empty, in which case the
                    // element is an empty string.
                    parameters.Add(mountStrBld.ToString());
                    parameters.AddRange(MountFsBackupGetParameters(context));
                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        if (psObjects != null && psObjects.Count > 0)
                            TraceMMC(string.Format("Unexpected objects returned from powershell in {0}", "MountFsBackup"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            // Reassigning after the try keeps context.Status on the returned object on every path;
            // the exception path changes that same object.
            if (context != null)
                context.Status = status;

            TraceMMC(string.Format("Exit={0} with rc = {1}", "MountFsBackup", status != null ? status.RC : -1));
            return status;
        }

        private List<string> UnmountFsBackupGetParameters(IFsContext context)
        {
            List<string> parameters = GetCommonParameters(context);
            return parameters;
        }

        /// <summary>
        /// Dismounts every entry of MountItemList with one command. Only the names are used, joined
        /// with commas without the per-name quoting used for mount, and the password callback is
        /// not consulted.
        /// </summary>
        public IFsStatus UnmountFsBackup(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "UnmountFsBackup"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    context.Status = status;
                    List<string> parameters = new List<string>();

                    StringBuilder unmountStrBld = new StringBuilder();
                    foreach (var item in context.MountItemList)
                    {
                        //add to unmount item string builder                   
                        unmountStrBld.Append(string.Format("{0},", item.Name));
                    }

                    //remove last comma from string builders
                    if (unmountStrBld.Length > 0)
                    {
                        int pos = unmountStrBld.Length - 1;
                        unmountStrBld.Remove(pos, 1);
                    }

                    parameters.Clear();
                    parameters.Add("Dismount-FcmFsBackup");
                    parameters.Add(unmountStrBld.ToString());
                    parameters.AddRange(UnmountFsBackupGetParameters(context));
                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        if ((psObjects != null) && (psObjects.Count > 0))
                            TraceMMC(string.Format("Unexpected objects returned from powershell in {0}", "UnmountFsBackup"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            if (context != null)
                context.Status = status;
            TraceMMC(string.Format("Exit={0} with rc = {1}", "UnmountFsBackup", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// Trace options come from GetCommonParameters when TraceFile is set; otherwise
        /// GetTraceParameters adds them, so a TraceFlags value without a TraceFile still reaches
        /// the config cmdlet as -Traceflags.
        /// </summary>
        private List<string> GetFsConfigGetParameters(IFsContext context)
        {
            List<string> parameters = GetCommonParameters(context);
            if ((context == null) || String.IsNullOrWhiteSpace(context.TraceFile))
                parameters.AddRange(GetTraceParameters(context));
            return parameters;
        }

        /// <summary>
        /// GetFsConfig
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public IFsConfigFile GetFsConfig(IFsContext context)
        {
            // Returns the first configuration object found, or null when the context is null,
            // GetCommandOnly is set, nothing is parsed or an exception occurs; the outcome status
            // is reachable only through context.Status.
            TraceMMC(string.Format("Enter={0}", "GetFsConfig"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            IFsConfigFile fsConfigFile = null;

            try
            {
                if (context != null)
                {
                    context.Status = status;

                    // Load parameters for the PowerShell commands
                    List<string> parameters = new List<string>();
                    parameters.Add("Get-FcmFsConfig");
                    // -Private directly follows the cmdlet name here, before the common switches.
                    parameters.Add("-Private");
                    parameters.AddRange(GetFsConfigGetParameters(context));
                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                    // Get PowerShell Results
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        // Process results
                        List<FsConfigFile> fsConfigFileList = _ps.GetBaseObjectList<FsConfigFile>(psObjects);

                        if (fsConfigFileList != null && fsConfigFileList.Count > 0)
                        {
                            fsConfigFile = fsConfigFileList[0];
                        }
                        else
                        {
                            // An empty result is traced but not turned into a failure, so RC can
                            // stay 0 while the method returns null.
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}", "GetFsConfig"));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "GetFsConfig", status != null ? status.RC : -1));
            return fsConfigFile;
        }
        /// <summary>
        /// Same trace handling as the read path: common switches first, then trace options only
        /// when TraceFile is blank.
        /// </summary>
        private List<string> SetFsConfigGetParameters(IFsContext context)
        {
            List<string> parameters = GetCommonParameters(context);
            if ((context == null) || String.IsNullOrWhiteSpace(context.TraceFile))
                parameters.AddRange(GetTraceParameters(context));
            return parameters;
        }

        /// <summary>
        /// Writes configuration values taken from context.CfgFile, each as a switch only when
        /// present. A null CfgFile still runs Set-FcmFsConfig with just the common and trace
        /// switches.
        /// </summary>
        public IFsStatus SetFsConfig(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "SetFsConfig"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            IFsConfigFile cfgFile = null;

            try
            {
                if (context != null)
                {
                    context.Status = status;

                    // Do any local pre-command processing for the powershell command
                    cfgFile = context.CfgFile;

                    // Load parameters for the PowerShell commands
                    List<string> parameters = new List<string>();
                    parameters.Add("Set-FcmFsConfig");
                    parameters.Add("-Private");

                    if (cfgFile != null)
                    {
                        if (!String.IsNullOrEmpty(cfgFile.BackupDestination))
                            parameters.Add(string.Format("-BackupDestination {0}", cfgFile.BackupDestination));
                        if (!String.IsNullOrEmpty(cfgFile.CapacityInfoInterval))
                            parameters.Add(string.Format("-CapacityInfoInterval {0}", cfgFile.CapacityInfoInterval));
                        if (!String.IsNullOrEmpty(cfgFile.CapacityInfoLocation))
                            parameters.Add(string.Format("-CapacityInfoLocation {0}", cfgFile.CapacityInfoLocation));
                        if (!String.IsNullOrEmpty(cfgFile.DateFormat))
                            parameters.Add(string.Format("-DateFormat {0}", cfgFile.DateFormat));
                        if (!String.IsNullOrEmpty(cfgFile.Language))
                            parameters.Add(string.Format("-Language {0}", cfgFile.Language));
                        if (!String.IsNullOrEmpty(cfgFile.LastPruneDate))
                            parameters.Add(string.Format("-LastPruneDate {0}", cfgFile.LastPruneDate));
                        if (!String.IsNullOrEmpty(cfgFile.LocalDsmAgentNode))
                            parameters.Add(string.Format("-LocalDsmAgentNode {0}", cfgFile.LocalDsmAgentNode));
                        if (!String.IsNullOrEmpty(cfgFile.LogFile))
                            parameters.Add(string.Format("-LogFile {0}", cfgFile.LogFile));
                        if (!String.IsNullOrEmpty(cfgFile.LogPrune))
                            parameters.Add(string.Format("-LogPrune {0}", cfgFile.LogPrune));
                        if (!String.IsNullOrEmpty(cfgFile.NumberFormat))
                            parameters.Add(string.Format("-NumberFormat {0}", cfgFile.NumberFormat));
                        // The snapshot commands are checked only against null and wrapped in
                        // literal double quotes, so an empty string still sends the switch with an
                        // empty quoted value, whereas the other fields are skipped when empty.
                        if (cfgFile.PostSnapshotCmd != null)
                            parameters.Add(string.Format("-PostSnapshotCmd \"{0}\"", cfgFile.PostSnapshotCmd));
                        if (cfgFile.PreSnapshotCmd != null)
                            parameters.Add(string.Format("-PreSnapshotCmd \"{0}\"", cfgFile.PreSnapshotCmd));
                        if (!String.IsNullOrEmpty(cfgFile.RemoteDsmAgentNode))
                            parameters.Add(string.Format("-RemoteDsmAgentNode {0}", cfgFile.RemoteDsmAgentNode));
                        if (!String.IsNullOrEmpty(cfgFile.TimeFormat))
                            parameters.Add(string.Format("-TimeFormat {0}", cfgFile.TimeFormat));
                        // "Yes", compared case-insensitively, sets the switch; any other non-empty
                        // value sends it explicitly as $false; an empty value omits it. Example:
                        // "yes" gives -ImportVssSnapshotsOnlyWhenNeeded and "No" gives
                        // -ImportVssSnapshotsOnlyWhenNeeded:$false.
                        if (!String.IsNullOrEmpty(cfgFile.JITEnabled))
                        {
                            if (String.Compare(cfgFile.JITEnabled, "Yes", true) == 0)
                                parameters.Add("-ImportVssSnapshotsOnlyWhenNeeded");
                            else
                                parameters.Add("-ImportVssSnapshotsOnlyWhenNeeded:$false");
                        }
                    }
                    parameters.AddRange(SetFsConfigGetParameters(context));
                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                    // Get PowerShell Results
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        if ((psObjects != null) && (psObjects.Count > 0))
                            TraceMMC(string.Format("Unexpected objects returned from powershell in {0}", "SetFsConfig"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "SetFsConfig", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// Changes the Tsm password: context.TsmPassword is sent as the old password and newTsmPwd
        /// as both the new and the verify value. The password callback is not run first, so the old
        /// password is exactly what the context holds.
        /// </summary>
        public IFsStatus SetTsmPswd(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "SetTsmPswd"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    context.Status = status;

                    // Load parameters for the PowerShell commands
                    List<string> parameters = new List<string>();
                    parameters.Add("Reset-FcmFsTsmPassword -Private");
                    parameters.AddRange(SetTsmPswdGetParameters(context));
                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));
                    // The trace receives the masked form, the same text that was appended to
                    // CommandList.
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray())));

                    // Get PowerShell Results
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        if ((psObjects != null) && (psObjects.Count > 0))
                            TraceMMC(string.Format("Unexpected objects returned from powershell in {0}", "SetTsmPswd"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "SetTsmPswd", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// Builds its own switch list instead of starting from GetCommonParameters: it omits the
        /// capacity options and -TraceCmdlet, and sends TraceFile and TraceFlags independently.
        /// Values are checked with IsNullOrEmpty, so whitespace-only values are still passed.
        /// </summary>
        private List<string> SetTsmPswdGetParameters(IFsContext context)
        {
            List<string> parameters = new List<string>();
            if (context != null)
            {
                if (!String.IsNullOrEmpty(context.TsmPassword))
                    parameters.Add(string.Format("-OldPassword {0}", context.TsmPassword));
                // Without newTsmPwd neither -NewPassword nor -VerifyPassword is sent.
                if (!String.IsNullOrEmpty(context.newTsmPwd))
                {
                    parameters.Add(string.Format("-NewPassword {0}", context.newTsmPwd));
                    parameters.Add(string.Format("-VerifyPassword {0}", context.newTsmPwd));
                }
                if (!String.IsNullOrEmpty(context.ConfigFile))
                    parameters.Add(string.Format("-CONFIGfile {0}", context.ConfigFile));
                if (!String.IsNullOrEmpty(context.LogFile))
                    parameters.Add(string.Format("-LOGfile {0}", context.LogFile));
                if (!String.IsNullOrEmpty(context.LogPrune))
                    parameters.Add(string.Format("-LOGPrune {0}", context.LogPrune));
                if (!String.IsNullOrEmpty(context.TsmNodename))
                    parameters.Add(string.Format("-TSMNODe {0}", context.TsmNodename));
                if (!String.IsNullOrEmpty(context.TsmOptFile))
                    parameters.Add(string.Format("-TSMOPTFile {0}", context.TsmOptFile));
                if (!String.IsNullOrEmpty(context.TraceFile))
                    parameters.Add(string.Format("-Tracefile {0}", context.TraceFile));
                if (!String.IsNullOrEmpty(context.TraceFlags))
                    parameters.Add(string.Format("-Traceflags {0}", context.TraceFlags));
            }
            return parameters;
        }

        /// <summary>
        /// Creates a policy from context.Policy with Add-FcmFsPolicy; the name and retention values
        /// come first, then the common switches, then -Private.
        /// </summary>
        public IFsStatus AddFcmPolicyInfo(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "AddFcmPolicyInfo"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };
            try
            {
                if (context != null)
                {
                    context.Status = status;
                    SetTsmPassword(ref context);
                    // Do any local pre-command processing for the powershell command
                    List<string> parameters = new List<string>();

                    parameters.Add("Add-FcmFsPolicy");
                    parameters.AddRange(AddFcmPolicyInfoGetParameters(context));
                    parameters.Add("-Private");
                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        // Get PowerShell Results
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        if ((psObjects != null) && (psObjects.Count > 0))
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}", "AddFcmPolicyInfo"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}", "AddFcmPolicyInfo", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// With a null context or a null Policy the list is empty, so the command runs with no
        /// common switches at all, including no -TSMPassword.
        /// </summary>
        private List<string> AddFcmPolicyInfoGetParameters(IFsContext context)
        {
            List<string> parameters = new List<string>();
            if ((context != null) && (context.Policy != null))
            {
                ITsmFcmPolicyInfo pInfo = context.Policy;
                if (!String.IsNullOrEmpty(pInfo.PolicyName))
                    parameters.Add(string.Format("-Name {0}", pInfo.PolicyName));
                if (!String.IsNullOrEmpty(pInfo.PolicyVersions))
                    parameters.Add(string.Format("-VersRetain {0}", pInfo.PolicyVersions));
                if (!String.IsNullOrEmpty(pInfo.PolicyDays))
                    parameters.Add(string.Format("-DaysRetain {0}", pInfo.PolicyDays));
                // Common switches follow the policy values, the same order used by the other
                // policy builders.
                parameters.AddRange(GetCommonParameters(context));
            }
            return parameters;
        }

        /// <summary>
        /// Removes the policy named by context.Policy; only the name and the common switches are
        /// sent.
        /// </summary>
        public IFsStatus RemoveFcmPolicyInfo(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "RemoveFcmPolicyInfo"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    context.Status = status;
                    SetTsmPassword(ref context);
                    // Do any local pre-command processing for the powershell command
                    List<string> parameters = new List<string>();

                    parameters.Add("Remove-FcmFsPolicy");
                    parameters.AddRange(RemoveFcmPolicyInfoGetParameters(context));
                    parameters.Add("-Private");
                    fm.StringUtils utils = new fm.StringUtils(); 
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray())));

                    // Get PowerShell Results
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        if ((psObjects != null) && (psObjects.Count > 0))
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}", "RemoveFcmPolicyInfo"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "RemoveFcmPolicyInfo", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// Only the name is taken from Policy; its retention values are not used for removal.
        /// </summary>
        private List<string> RemoveFcmPolicyInfoGetParameters(IFsContext context)
        {
            List<string> parameters = new List<string>();
            if ((context != null) && (context.Policy != null))
            {
                ITsmFcmPolicyInfo pInfo = context.Policy;
                if (!String.IsNullOrEmpty(pInfo.PolicyName))
                    parameters.Add(string.Format("-Name {0}", pInfo.PolicyName));
                parameters.AddRange(GetCommonParameters(context));
            }
            return parameters;
        }

        /// <summary>
        /// Copies the policy named by context.Policy to the name held in context.newPolicy.
        /// </summary>
        public IFsStatus CopyFcmPolicyInfo(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "CopyFcmPolicyInfo"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    context.Status = status;
                    SetTsmPassword(ref context);
                    // Do any local pre-command processing for the powershell command
                    List<string> parameters = new List<string>();

                    parameters.Add("Copy-FcmFsPolicy");
                    parameters.AddRange(CopyFcmPolicyInfoGetParameters(context));
                    parameters.Add("-Private");

                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray())));

                    // Get PowerShell Results
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        if ((psObjects != null) && (psObjects.Count > 0))
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}", "CopyFcmPolicyInfo"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "CopyFcmPolicyInfo", status != null ? status.RC : -1));
            return status;
        }

        private List<string> CopyFcmPolicyInfoGetParameters(IFsContext context)
        {
            List<string> parameters = new List<string>();
            // Both policies must be present; otherwise no switches at all are produced, leaving
            // just the cmdlet name and -Private.
            if ((context != null) && (context.Policy != null) && (context.newPolicy != null))
            {
                ITsmFcmPolicyInfo pInfo = context.Policy;
                ITsmFcmPolicyInfo newPInfo = context.newPolicy;

                if (!String.IsNullOrEmpty(pInfo.PolicyName))
                    parameters.Add(string.Format("-Name {0}", pInfo.PolicyName));
                if (!String.IsNullOrEmpty(newPInfo.PolicyName))
                    parameters.Add(string.Format("-NewName {0}", newPInfo.PolicyName));

                parameters.AddRange(GetCommonParameters(context));
            }
            return parameters;
        }

        /// <summary>
        /// Updates an existing policy through Set-FcmFsPolicy, and also renames it when newPolicy
        /// carries a name.
        /// </summary>
        public IFsStatus UpdateFcmPolicyInfo(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "UpdateFcmPolicyInfo"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    context.Status = status;
                    SetTsmPassword(ref context);
                    // Do any local pre-command processing for the powershell command
                    List<string> parameters = new List<string>();

                    parameters.Add("Set-FcmFsPolicy");
                    parameters.AddRange(UpdateFcmPolicyInfoGetParameters(context));
                    parameters.Add("-Private");
                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray())));

                    // Get PowerShell Results
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        if ((psObjects != null) && (psObjects.Count > 0))
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}", "UpdateFcmPolicyInfo"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "UpdateFcmPolicyInfo", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// The current name comes from Policy, while retention values and the new name come from
        /// newPolicy; Policy's own retention values are not sent. Example: Policy named P and
        /// newPolicy with versions 3 and name Q give -Name P, -VersRetain 3, -NewName Q.
        /// </summary>
        private List<string> UpdateFcmPolicyInfoGetParameters(IFsContext context)
        {
            List<string> parameters = new List<string>();
            if ((context != null) && (context.Policy != null) && (context.newPolicy != null))
            {
                ITsmFcmPolicyInfo pInfo = context.Policy;
                ITsmFcmPolicyInfo newPInfo = context.newPolicy;

                if (!String.IsNullOrEmpty(pInfo.PolicyName))
                    parameters.Add(string.Format("-Name {0}", pInfo.PolicyName));
                if (!String.IsNullOrEmpty(newPInfo.PolicyVersions))
                    parameters.Add(string.Format("-VersRetain {0}", newPInfo.PolicyVersions));
                if (!String.IsNullOrEmpty(newPInfo.PolicyDays))
                    parameters.Add(string.Format("-DaysRetain {0}", newPInfo.PolicyDays));
                if (!String.IsNullOrEmpty(newPInfo.PolicyName))
                    parameters.Add(string.Format("-NewName {0}", newPInfo.PolicyName));

                parameters.AddRange(GetCommonParameters(context));
            }
            return parameters;
        }

        /// <summary>
        /// Prunes the log file by calling Get-FcmFsPrivateInfo with the PiPruneLog function and a
        /// hashtable of arguments. Unlike the other operations, the list as a whole is not passed
        /// through AddPsQuote; only the trace file and flags are processed individually, and no
        /// password step or common switches are involved.
        /// </summary>
        public IFsStatus PruneLogFile(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "PruneLogFile"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    context.Status = status;

                    List<string> parameters = new List<string>();
                    parameters.Add("Get-FcmFsPrivateInfo");
                    parameters.Add(string.Format("-Name {0}", "PiPruneLog"));

                    // The hashtable is written as PowerShell literal text: doubled braces escape
                    // string.Format, keys and values are single-quoted, and single quotes inside
                    // the path are doubled as PowerShell requires. Example: a log file named
                    // it's.log becomes 'it''s.log', and a null log file becomes ''. The retention
                    // days are inserted into their quotes without escaping.
                    string functionParms = string.Format("@{{'{0}'='{1}';'{2}'='{3}'}}", "PiParamLogFile", (context.LogFile ?? "").Replace("'", "''"),
                        "PiParamLogRetentionDays", context.LogRetentionDays);

                    parameters.Add(string.Format("-FunctionParams {0}", functionParms));

                    if (!String.IsNullOrEmpty(context.TraceFile))
                        parameters.Add(string.Format("-TraceFile {0}", new fm.StringUtils().AddPsQuote(context.TraceFile)));

                    if (!String.IsNullOrEmpty(context.TraceFlags))
                        parameters.Add(string.Format("-TraceFlags {0}", new fm.StringUtils().AddPsQuote(context.TraceFlags)));

                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));
                    TraceMMC(string.Format("Constructed cmdlet: {0}", string.Join(" ", fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray())));

                    // Get PowerShell Results
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                       
                        if ((psObjects != null) && (psObjects.Count > 0))
                            TraceMMC(string.Format("Unexpected objects returned from powershell in {0}", "PruneLogFile"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "PruneLogFile", status != null ? status.RC : -1));
            return status;
        }

        /// <summary>
        /// Returns the first connection info object, or null when nothing is returned,
        /// GetCommandOnly is set, the context is null or an exception occurs; errors are visible
        /// only through context.Status.
        /// </summary>
        public ITsmConnectionInfo GetFcmTsmConnectionInformation(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "GetFcmTsmConnectionInformation"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };


            ITsmConnectionInfo res = null;

            try
            {
                if (context != null)
                {
                    context.Status = status;

                    List<string> parameters = new List<string>();
                    parameters.Add("Get-FcmFsConnection -Private");
                    parameters.AddRange(GetCommonParameters(context));
                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                    // Get PowerShell Results
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        // Process results
                        List<TsmConnectionInfo> tsmInfoList = _ps.GetBaseObjectList<TsmConnectionInfo>(psObjects);

                        if (tsmInfoList != null && tsmInfoList.Count > 0)
                            res = tsmInfoList[0];
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "GetFcmTsmConnectionInformation", status != null ? status.RC : -1));
            return res;
        }

        /// <summary>
        /// Forwarded unchanged to the held engine instance; no cmdlet is built and TraceMMC is not
        /// called.
        /// </summary>
        public ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup()
        {
            return _decorated.GetFcmTsmTaskStatusDetailsBackup();
        }

        public ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore()
        {
            return _decorated.GetFcmTsmTaskStatusDetailsRestore();
        }

        public List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB()
        {
            return _decorated.GetTsmFcmVSSBindingDB();
        }

        public List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType()
        {
            return _decorated.GetTsmFcmVSSBindingBackupType();
        }

        /// <summary>
        /// Lists policies, filtered by context.Policy's name when one is set. The returned list is
        /// never null; it stays empty for a null context, command-only mode, no results or an
        /// exception.
        /// </summary>
        public List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(IFsContext context)
        {
            TraceMMC(string.Format("Enter={0}", "GetFcmTsmPolicyInfo"));
            FsStatus status = new FsStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };
            List<ITsmFcmPolicyInfo> policyInfoList = new List<ITsmFcmPolicyInfo>();

            try
            {
                if (context != null)
                {
                    context.Status = status;
                    SetTsmPassword(ref context);
                    List<string> parameters = new List<string>();
                    parameters.Add("Get-FcmFsPolicy");
                    parameters.AddRange(GetFcmTsmPolicyInfoGetParameters(context));
                    parameters.Add("-Private");
                    fm.StringUtils utils = new fm.StringUtils();
                    parameters = utils.AddPsQuote(parameters);
                    context.CommandList.AddRange(fm.StringUtils.MaskPasswordInCmdletForDisplay(parameters));

                    // Get PowerShell Results
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        // Process results
                        List<TsmFcmPolicyInfo> tsmInfoList = _ps.GetBaseObjectList<TsmFcmPolicyInfo>(psObjects);

                        if (tsmInfoList != null && tsmInfoList.Count > 0)
                            policyInfoList.AddRange(tsmInfoList);
                        else
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}", "GetFcmTsmPolicyInfo"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}", "GetFcmTsmPolicyInfo", status != null ? status.RC : -1));
            return policyInfoList;
        }
        /// <summary>
        /// Unlike the add and remove builders, common switches are included even when Policy is
        /// null.
        /// </summary>
        private List<string> GetFcmTsmPolicyInfoGetParameters(IFsContext context)
        {
            List<string> parameters = new List<string>();
            if (context != null)
            {
                if ((context.Policy != null) && !String.IsNullOrEmpty(context.Policy.PolicyName))
                    parameters.Add(string.Format("-Name {0}", context.Policy.PolicyName));
                parameters.AddRange(GetCommonParameters(context));
            }
            return parameters;
        }

        public List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo()
        {
            return _decorated.GetTsmFcmVSSBindingInfo();
        }


        /// <summary>
        /// The binding-policy members below take the context, but this class does not touch
        /// context.Status or CommandList for them; the call goes straight to the engine instance.
        /// </summary>
        public List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy(IFsContext context)
        {
            return _decorated.GetTsmFcVSSBindingPolicy(context);
        }

        public IFsStatus RemoveFcmVssBindingPolicy(IFsContext context)
        {
            return _decorated.RemoveFcmVssBindingPolicy(context);
        }

        public IFsStatus AddFcmVssBindingPolicy(IFsContext context)
        {
            return _decorated.AddFcmVssBindingPolicy(context);
        }

        public IFsStatus UpdateFcmVssBindingPolicy(IFsContext context)
        {
            return _decorated.UpdateFcmVssBindingPolicy(context);
        }
    }
}
