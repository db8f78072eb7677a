/*
 * Runs SQL backup, restore, configuration, mount and capacity operations. It turns an ISqlContext
 * into PowerShell cmdlet command lines and runs them on the context's computer when one is named.
 * Most public operations put a status with RC 0 in context.Status, may refresh the TSM password
 * through the context callback, build parameter entries with a private builder and quote them.
 * They record the command in context.Command and a masked copy in context.CommandList, and run it
 * unless GetCommandOnly is set. InvokePowerShell forwards progress objects to the status delegate
 * and turns error records into RC -1. Other queries go unchanged to an engine instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management.Automation;
using fm.PowerShellSupport;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Common;
using Capability.Implementations.Sql;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

namespace Capability.Manager.Sql
{
    /// <summary>
    /// Implements ICapabilityManagerSql. TraceMMC must be assigned before any building or running
    /// method is called: every method here that traces calls it without a null check, and the
    /// public ones do so before entering their try block.
    /// </summary>
    public class CapabilityManagerSqlPS : ICapabilityManagerSql
    {
        /// <summary>
        /// Engine instance created with this object. All the forwarding methods below share it:
        /// task status details, the VSS binding queries, the VE database items and their restore,
        /// and the SQL information query.
        /// </summary>
        ICapabilityManagerSql _decorated_UseEngineInstead = new DpSqlEngine.CapabilityManagerSql();
        /// <summary>
        /// PowerShell helper shared by every run through InvokePowerShell and by the typed
        /// extraction of results with GetBaseObjectList. The removal step of SetSqlCfgDataToCfgFile
        /// uses its own PoSh instance instead.
        /// </summary>
        fm.PowerShellSupport.PoSh_sql _ps = new PoSh_sql();
        /// <summary>
        /// Converts the error stream of one cmdlet run into a new SqlStatus. Each record becomes
        /// one message made of the error label, the exception message, an "At" line with the
        /// failing command text, the category and the error id. Missing parts are left empty.
        /// InvokePowerShell calls this only when at least one record exists, so the RC of -1 always
        /// goes with real errors.
        /// </summary>
        private SqlStatus GetStatus(List<System.Management.Automation.ErrorRecord> errorRecords)
        {
            SqlStatus status = new SqlStatus();
            try
            {
                // RC is set before the loop so the status reads as failed even when formatting a
                // record throws and the catch below cuts the loop short.
                status.RC = -1;
                foreach (System.Management.Automation.ErrorRecord errorRecord in errorRecords)
                {
                    // Each part defaults to empty, so a null property on the record leaves a blank
                    // segment in the message instead of throwing.
                    string categoryInfo = "";
                    string exceptionInfo = "";
                    string fullyQualfiedErrorId = "";
                    string invocationInfo = "";
                    if (errorRecord.CategoryInfo != null)
                    {
                        categoryInfo = errorRecord.CategoryInfo.ToString();
                    }
                    if (errorRecord.Exception != null)
                    {
                        // The message is trimmed so leading or trailing whitespace and line breaks
                        // do not pad the assembled text.
                        exceptionInfo = errorRecord.Exception.Message.Trim();
                    }
                    if (errorRecord.FullyQualifiedErrorId != null)
                    {
                        fullyQualfiedErrorId = errorRecord.FullyQualifiedErrorId;
                    }
                    if (errorRecord.InvocationInfo != null)
                    {
                        // InvocationInfo.Line holds the text of the command line that raised the
                        // record, so the message shows which command failed.
                        invocationInfo = string.Format("At {0}", errorRecord.InvocationInfo.Line);
                    }
                    // Example: exception "Access denied", failing line "Backup-DpSqlComponent
                    // db1", a category text and id X give the error label, ": Access denied", then
                    // "At Backup-DpSqlComponent db1", the category and X. The parts are separated
                    // by carriage returns only, with no line feeds.
                    string message = string.Format("{0}: {1}\r{2}\r{3}\r{4}",
                        FmString.Error,
                        exceptionInfo,
                        invocationInfo,
                        categoryInfo,
                        fullyQualfiedErrorId);
                    // The finished text goes through PoSh.MaskPasswords because the invocation
                    // line it contains is the command that ran. The builders below put values such
                    // as -TsmPassword and -SqlPassword into that command.
                    message = PoSh.MaskPasswords(message);
                    status.Messages.Add(message);
                }
                // All messages of this run are traced as one comma-joined line after masking.
                TraceMMC(string.Format("{0} PowerShell Cmdlet returned error -> {1}",
                    "GetStatus",
                    string.Join(",", status.Messages.ToArray()))
                    );

             }
            catch (Exception ex)
            {
                // Formatting failures are traced and swallowed; the caller still receives the
                // partly filled status.
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return status;
        }

        /// <summary>
        /// Trace sink for entry, exit and diagnostic strings. Nothing in this class checks it for
        /// null, so it must be set before any method other than Cancel and the forwarding methods
        /// runs.
        /// </summary>
        public Action<object> TraceMMC { get; set; }

        /// <summary>
        /// Does no work and always returns 0; nothing started by the other methods is affected by
        /// it.
        /// </summary>
        public int Cancel()
        {
            return 0;
        }

        //called by all funtion caller to invoke the core to get back PSObject and errorRecords
        private List<PSObject> InvokePowerShell(ISqlContext context, ref SqlStatus status, List<string> parameters)
        {
            // Runs one assembled command and returns its output objects. Progress objects in the
            // output go to context.commonStatusDelegate, and error records replace the caller's
            // status through ref. Every public operation that runs a cmdlet, apart from the
            // removal step of SetSqlCfgDataToCfgFile, goes through here. A null status on entry is
            // replaced with a fresh RC 0 status, so the ref argument is never null afterwards.
            if (status == null)
            {
                status = new SqlStatus()
                           {
                               RC = 0,
                               Messages = new List<string>()
                           };
            }

            // Example: entries "Get-DpSqlPolicy", "-Name P1" and "-Private" become
            // "Get-DpSqlPolicy -Name P1 -Private". Any quoting must already be inside the entries,
            // since no escaping happens here.
            string psCommand = string.Join(" ", parameters.ToArray());
            List<string> computerList = new List<string>();
            // A blank or whitespace ComputerName leaves the list empty; otherwise it holds exactly
            // that one name.
            if (!string.IsNullOrWhiteSpace(context.ComputerName))
            {
                computerList.Add(context.ComputerName);
            }
            
            // Item1 is the output stream and Item2 the error stream of this run. Both are read
            // below.
            Tuple<List<PSObject>, List<ErrorRecord>> psResults = _ps.GetPowerShellItems(psCommand, computerList, context.Credential, null);

            //CommonTaskStatusDetails(s)
            List<SerializedCommonTaskStatusDetails> deserializedResults = _ps.GetBaseObjectList<SerializedCommonTaskStatusDetails>(psResults.Item1);
            TraceMMC(string.Format("{0} Found {1} CommonTaskStatusDetails objects in PS stream", "InvokePowerShell", deserializedResults.Count));
            // Deserialize runs before Value is read. An item is passed on only when its Value has
            // a value and the context has a delegate. The results are already complete at this
            // point, so these progress updates reach the caller after the cmdlet has finished, in
            // stream order.
            foreach (SerializedCommonTaskStatusDetails item in deserializedResults)
            {
                item.Deserialize();
                if (item.Value.HasValue && context.commonStatusDelegate != null)
                {
                    context.commonStatusDelegate(item.Value.Value);
                }
            }

            //error stream
            List<ErrorRecord> errorRecords = psResults.Item2;
            // Any error record marks the run failed, even alongside normal output. The new status
            // replaces the caller's object through ref and in context.Status, so messages held in
            // the previous status object are no longer what the caller sees. Example: a caller
            // status with RC 0 plus two error records ends as a new status with RC -1 and two
            // messages.
            if (errorRecords.Count > 0)
            {
                status = GetStatus(errorRecords);
                context.Status = status;
            }

            // The full output stream is returned, including the progress objects already handled
            // above; callers filter it by type.
            return psResults.Item1;
        }

        //Get TSM password via callback
        private void SetTsmPassword(ref ISqlContext context)
        {
            // Lets the caller supply or confirm the TSM password. The current context.TsmPassword
            // is passed by ref to TsmPwdCallbackFunc with CheckTsmPasswordOnly and the node name,
            // and the result is written back only when the callback returns Error_Succeed. Without
            // a callback, or on any other return code, the context keeps its password. Callers run
            // it before building parameters so that the -TsmPassword entry carries the confirmed
            // value.
            string tsmPwd = context.TsmPassword;
            // Starts as failure, so a missing callback counts as unconfirmed and the write-back
            // below is skipped.
            int ret = CommonError.Error_Fail;
            if (context.TsmPwdCallbackFunc != null)
            {
                ret = context.TsmPwdCallbackFunc(PasswordCheckType.CheckTsmPasswordOnly, context.TsmNodename, ref tsmPwd);
            }
            if (ret == CommonError.Error_Succeed)
            {
                context.TsmPassword = tsmPwd;
            }
        }

        //add Exception to status messages and set retcode -1
        private void AddExceptionToStatus(SqlStatus status, Exception ex)
        {
            // Every catch block of the public operations uses this. It marks the status failed
            // with RC -1 and appends only the exception's Message, without stack or inner
            // exceptions. A null status is ignored.
            if (status != null)
            {
                status.RC = -1;
                status.Messages.Add(ex.Message);
            }
        }

        //escape a value placed inside a single-quoted PowerShell string
        private static string EscapePsSingleQuote(string value)
        {
            // Doubles each single quote, which is how PowerShell writes a literal quote inside a
            // single-quoted string, so a'b becomes a''b and cannot close the surrounding quotes.
            // Null stays null, and string.Format then renders it as empty. Used for the values
            // placed inside the hashtable literals built in SetSqlCfgDataToCfgFile and
            // PruneLogFile.
            return value == null ? null : value.Replace("'", "''");
        }

        //create cmdlet parameter that all cmdlet will use
        private List<string> GetCommonParameters(ISqlContext context)
        {
            // Builds the parameters most cmdlets share: capacity info, config and log files, TSM
            // node, option file and password, and tracing. Each is added only when its context
            // value is non-empty, in the fixed order below, as one "-Name value" entry for later
            // quoting. A null context yields an empty list. The password is read from
            // context.TsmPassword at call time, so a SetTsmPassword call made earlier in the same
            // operation decides what is sent.
            TraceMMC(string.Format("Enter={0}", "GetCommonParameters"));
            List<string> parameters = new List<string>();
            if (context != null)
            {
                if (!string.IsNullOrEmpty(context.CapacityInfoInterval))
                {
                    parameters.Add(string.Format("-CapacityInfoInterval {0}", context.CapacityInfoInterval));
                }
                if (!string.IsNullOrEmpty(context.CapacityInfoLocation))
                {
                    parameters.Add(string.Format("-CapacityInfoLocation {0}", context.CapacityInfoLocation));
                }
                if (!string.IsNullOrEmpty(context.ConfigFile))
                {
                    parameters.Add(string.Format("-ConfigFile {0}", context.ConfigFile));
                }
                if (!string.IsNullOrEmpty(context.LogFile))
                {
                    parameters.Add(string.Format("-LogFile {0}", context.LogFile));
                }
                if (!string.IsNullOrEmpty(context.LogPrune))
                {
                    parameters.Add(string.Format("-LogPrune {0}", context.LogPrune));
                }
                if (!string.IsNullOrEmpty(context.TsmNodename))
                {
                    parameters.Add(string.Format("-TsmNode {0}", context.TsmNodename));
                }
                if (!string.IsNullOrEmpty(context.TsmOptFile))
                {
                    parameters.Add(string.Format("-TsmOptFile {0}", context.TsmOptFile));
                }
                // Takes whatever value the context holds now; the copy in CommandList is the one
                // meant for display.
                if (!string.IsNullOrEmpty(context.TsmPassword))
                {
                    parameters.Add(string.Format("-TsmPassword {0}", context.TsmPassword));
                }
                // The tracing switches depend on TraceFile. With TraceFile t.log and TraceFlags
                // all, the list gets "-TraceFile t.log", "-TraceCmdlet" and "-TraceFlags all" in
                // that order. TraceFlags alone adds nothing.
                if (!string.IsNullOrEmpty(context.TraceFile))
                {
                    parameters.Add(string.Format("-TraceFile {0}", context.TraceFile));
                    parameters.Add("-TraceCmdlet");
                    if (!string.IsNullOrEmpty(context.TraceFlags))
                    {
                        parameters.Add(string.Format("-TraceFlags {0}", context.TraceFlags));
                    }
                }
            }
            TraceMMC(string.Format("Exit={0}", "GetCommonParameters"));
            return parameters;
        }

        //create powershell cmdlet parameters for SqlAuthInfo in the context for those cmdlet needs to access to Sql
        private List<string> GetSqlAuthInfoParameters(ISqlContext context)
        {
            // Builds the SQL Server connection parameters (server, authentication mode, user and
            // password), each only when non-empty. A null context yields an empty list. Only
            // GetSqlComponentGetParameters uses it; the backup and restore builders write the same
            // switches from their own option objects.
            TraceMMC(string.Format("Enter={0}", "GetSqlAuthInfoParameters"));
            List<string> parameters = new List<string>();
            if (context != null)
            {
                // The server value is always wrapped in double quotes, and a port, if present,
                // follows a comma in the server,port form SQL Server clients accept. For example,
                // instance SRV\INST with port 1433 gives -SqlServer "SRV\INST,1433". A port
                // without an instance name is dropped.
                if (!string.IsNullOrEmpty(context.SqlInstanceName))
                {
                    if (!string.IsNullOrEmpty(context.Port))
                    {
                        parameters.Add(string.Format("-SqlServer \"{0},{1}\"", context.SqlInstanceName, context.Port));
                    }
                    else
                    {
                        parameters.Add(string.Format("-SqlServer \"{0}\"", context.SqlInstanceName));
                    }
                }

                if (!string.IsNullOrEmpty(context.SqlAuthentication))
                {
                    parameters.Add(string.Format("-SqlAuthentication {0}", context.SqlAuthentication));
                }
                if (!string.IsNullOrEmpty(context.SqlUser))
                {
                    parameters.Add(string.Format("-SqlUser {0}", context.SqlUser));
                }
                if (!string.IsNullOrEmpty(context.SqlPassword))
                {
                    parameters.Add(string.Format("-SqlPassword {0}", context.SqlPassword));
                }
            }
            TraceMMC(string.Format("Exit={0}", "GetSqlAuthInfoParameters"));
            return parameters;
        }

        //create powershell cmdlet parameters from context for get-dpsqlcomponents
        private List<string> GetSqlComponentGetParameters(ISqlContext context)
        {
            // Builds the parameters for the component and file-group listing cmdlets: the
            // compatibility switch, config and log files, log pruning and tracing, then the SQL
            // connection parameters. Unlike GetCommonParameters it carries no TSM node, option
            // file, password or capacity options, and here -TraceFlags comes before -TraceCmdlet.
            // A null context yields an empty list.
            TraceMMC(string.Format("Enter={0}", "GetSqlComponentGetParameters"));
            List<string> parameters = new List<string>();
            if (context != null)
            {
                if (context.bCOMPATibilityinfo)
                {
                    parameters.Add("-CompatibilityInfo");
                }
                if (!string.IsNullOrEmpty(context.ConfigFile))
                {
                    parameters.Add(string.Format("-ConfigFile {0}", context.ConfigFile));
                }
                if (!string.IsNullOrEmpty(context.LogFile))
                {
                    parameters.Add(string.Format("-LogFile {0}", context.LogFile));
                }
                if (!string.IsNullOrEmpty(context.LogPrune))
                {
                    parameters.Add(string.Format("-LogPrune {0}", context.LogPrune));
                }
                // Tracing options apply only when TraceFile is set; TraceFlags without TraceFile
                // is dropped.
                if (!string.IsNullOrEmpty(context.TraceFile))
                {
                    parameters.Add(string.Format("-TraceFile {0}", context.TraceFile));
                    if (!string.IsNullOrEmpty(context.TraceFlags))
                    {
                        parameters.Add(string.Format("-TraceFlags {0}", context.TraceFlags));
                    }
                    parameters.Add("-TraceCmdlet");
                }
                // The SQL connection parameters come last, after the tracing switches.
                List<string> sqlAuthInfoParams = GetSqlAuthInfoParameters(context);
                if (sqlAuthInfoParams != null)
                {
                    parameters.AddRange(sqlAuthInfoParams);
                }
            }
            TraceMMC(string.Format("Exit={0}", "GetSqlComponentGetParameters"));
            return parameters;
        }

        //create cmdlet parameters from context for backup-dpsqlcomponent
        private List<string> BackupSqlComponentGetParameters(ISqlBackupOptionsInfo backupContext)
        {
            // Builds the backup part of a Backup-DpSqlComponent command from one option entry, in
            // two passes. The first switch turns BackupType into the type switch; the second adds
            // the options only that type takes. The SQL connection, compression, checksum, stripes
            // and offload options then follow for any type. A null entry yields an empty list, so
            // the command carries no type switch at all.
            List<string> parameters = new List<string>();
            if (backupContext != null)
            {
                // LegacyFull and any type not listed both produce the FULL switch. Copy maps to
                // COPYFULL and Differential to DIFFFULL, while File, Group, Log and Set use their
                // own constants. For example, BackupType.Log yields a dash followed by the LOG
                // constant.
                string backupTyp = SqlSettingConstants.FULL;
                switch (backupContext.BackupType)
                {
                    case SqlSettingConstants.BackupType.LegacyFull:
                        backupTyp = SqlSettingConstants.FULL;
                        break;
                    case SqlSettingConstants.BackupType.Copy:
                        backupTyp = SqlSettingConstants.COPYFULL;
                        break;
                    case SqlSettingConstants.BackupType.Differential:
                        backupTyp = SqlSettingConstants.DIFFFULL;
                        break;
                    case SqlSettingConstants.BackupType.File:
                        backupTyp = SqlSettingConstants.FILE;
                        break;
                    case SqlSettingConstants.BackupType.Group:
                        backupTyp = SqlSettingConstants.GROUP;
                        break;
                    case SqlSettingConstants.BackupType.Log:
                        backupTyp = SqlSettingConstants.LOG;
                        break;
                    case SqlSettingConstants.BackupType.Set:
                        backupTyp = SqlSettingConstants.SET;
                        break;
                    default:
                        backupTyp = SqlSettingConstants.FULL;
                        break;
                }
                parameters.Add(string.Format("-{0}", backupTyp));

                // Second pass: types not named here add no type-specific options. Destination and
                // method apply to LegacyFull and Copy only. Differential and Log send their size
                // estimates only when above 0, and Set combines the file and group lists.
                switch (backupContext.BackupType)
                {
                    case SqlSettingConstants.BackupType.LegacyFull:
                    case SqlSettingConstants.BackupType.Copy:
                        if (!string.IsNullOrEmpty(backupContext.BackupDestination))
                        {
                            parameters.Add(string.Format("-BackupDestination {0}", backupContext.BackupDestination));
                        }
                        if (!string.IsNullOrEmpty(backupContext.BackupMethod))
                        {
                            parameters.Add(string.Format("-BackupMethod {0}", backupContext.BackupMethod));
                        }
                        break;
                    case SqlSettingConstants.BackupType.Differential:
                        if (backupContext.DiffEstimate > 0)
                        {
                            parameters.Add(string.Format("-DiffEstimate {0}", backupContext.DiffEstimate));
                        }
                        break;
                    case SqlSettingConstants.BackupType.File:
                        if (backupContext.FileList != null && backupContext.FileList.Count > 0)
                        {
                            // File names are joined with " ," while group names use ",". Files a
                            // and b give "-LogicalFileName a ,b"; groups g1 and g2 give
                            // "-GroupName g1,g2".
                            parameters.Add(string.Format("-LogicalFileName {0}", string.Join(" ,", backupContext.FileList)));
                        }
                        break;
                    case SqlSettingConstants.BackupType.Group:
                        if (backupContext.GroupList != null && backupContext.GroupList.Count > 0)
                        {
                            parameters.Add(string.Format("-GroupName {0}", string.Join(",", backupContext.GroupList)));
                        }
                        break;
                    case SqlSettingConstants.BackupType.Log:
                        // -NoTruncate is added only when Truncate equals No, ignoring case; any
                        // other value, including empty, adds nothing.
                        if (!string.IsNullOrEmpty(backupContext.Truncate) && string.Compare(backupContext.Truncate, "No", true) == 0)
                        {
                            parameters.Add("-NoTruncate");
                        }
                        if (backupContext.LogEstimate > 0)
                        {
                            parameters.Add(string.Format("-LogEstimate {0}", backupContext.LogEstimate));
                        }
                        // bBackupTailLog adds -BackupTailLog independently of the truncate and
                        // estimate options.
                        if (backupContext.bBackupTailLog)
                        {
                            parameters.Add("-BackupTailLog");
                        }
                        break;
                    case SqlSettingConstants.BackupType.Set:
                        if (backupContext.FileList != null && backupContext.FileList.Count > 0)
                        {
                            parameters.Add(string.Format("-LogicalFileName {0}", string.Join(" ,", backupContext.FileList)));
                        }
                        if (backupContext.GroupList != null && backupContext.GroupList.Count > 0)
                        {
                            parameters.Add(string.Format("-GroupName {0}", string.Join(",", backupContext.GroupList)));
                        }
                        break;
                }

                // Same server,port formatting as GetSqlAuthInfoParameters. The differently cased
                // switch names bind to the same cmdlet parameters, because PowerShell matches
                // parameter names without regard to case.
                if (!string.IsNullOrEmpty(backupContext.SqlInstance))
                {
                    if (!string.IsNullOrEmpty(backupContext.Port))
                    {
                        parameters.Add(string.Format("-SqlServer \"{0},{1}\"", backupContext.SqlInstance, backupContext.Port));
                    }
                    else
                    {
                        parameters.Add(string.Format("-SQLSERVer \"{0}\"", backupContext.SqlInstance));
                    }
                }

                if (!string.IsNullOrEmpty(backupContext.SqlAuthentication))
                {
                    parameters.Add(string.Format("-SQLAUTHentication {0}", backupContext.SqlAuthentication));
                }
                if (!string.IsNullOrEmpty(backupContext.SqlUser))
                {
                    parameters.Add(string.Format("-SQLUSer {0}", backupContext.SqlUser));
                }
                if (!string.IsNullOrEmpty(backupContext.SqlPassword))
                {
                    parameters.Add(string.Format("-SQLPassword {0}", backupContext.SqlPassword));
                }
                if (!string.IsNullOrEmpty(backupContext.SqlCompression))
                {
                    parameters.Add(string.Format("-SqlCompression {0}", backupContext.SqlCompression));
                }
                if (!string.IsNullOrEmpty(backupContext.SqlChecksum))
                {
                    parameters.Add(string.Format("-SqlChecksum {0}", backupContext.SqlChecksum));
                }
                // A Stripes value of 0 or less is omitted.
                if (backupContext.Stripes > 0)
                {
                    parameters.Add(string.Format("-Stripes {0}", backupContext.Stripes));
                }
                if (backupContext.OffLoad)
                {
                    parameters.Add("-Offload");
                }
            }

            return parameters;
        }

        //create cmdlet parameters from context for restore-dpsqlbackup
        private List<string> RestoreSqlBackupGetParameters(ISqlRestoreBackupOption restoreContext)
        {
            // Builds the restore part of a Restore-DpSqlBackup command from one restore entry. It
            // adds a type switch, the options selected by backupType, then SQL connection, source
            // server, objects, query node, target database, relocation, mount wait and verify
            // options. A null entry yields an empty list.
            List<string> parameters = new List<string>();
            if (restoreContext != null)
            {
                // The switch name comes from BACKUPTYPSTRING indexed by the enum's integer value,
                // so that table must list names in the same order as TDPBackupType. An index past
                // its end throws, and the caller's catch records it in the status.
                string backupTyp = RestoreCommonSTRING.BACKUPTYPSTRING[(int)restoreContext.backupType];
                parameters.Add(string.Format("-{0}", backupTyp));

                switch (restoreContext.backupType)
                {
                    // Full, copy and the two VSS full types share one block. For ALL and Copy, a
                    // non-empty group list also adds -Partial; the VSS types never get -Partial
                    // here.
                    case TDPBackupType.ALL:
                    case TDPBackupType.Copy:
                    case TDPBackupType.VSSFull:
                    case TDPBackupType.VSSCopyFull:
                        if (restoreContext.LogicalFileName != null && restoreContext.LogicalFileName.Count > 0)
                        {
                            parameters.Add(string.Format("-LogicalFileName {0}", string.Join(" ,", restoreContext.LogicalFileName)));
                        }
                        if (restoreContext.GroupName != null && restoreContext.GroupName.Count > 0)
                        {
                            parameters.Add(string.Format("-GroupName {0}", string.Join(",", restoreContext.GroupName)));
                            if (restoreContext.backupType == TDPBackupType.ALL || restoreContext.backupType == TDPBackupType.Copy)
                            {
                                parameters.Add("-Partial");
                            }
                        }
                        if (!string.IsNullOrEmpty(restoreContext.BackupDestination))
                        {
                            parameters.Add(string.Format("-BackupDestination {0}", restoreContext.BackupDestination));
                        }
                        if (!string.IsNullOrEmpty(restoreContext.BackupMethod))
                        {
                            parameters.Add(string.Format("-BackupMethod {0}", restoreContext.BackupMethod));
                        }
                        // -NoRecovery is tested against null lists, not empty ones. With bRecovery
                        // false, it is added only when both GroupName and LogicalFileName are
                        // null, so an empty list suppresses it just as a filled one does.
                        if (restoreContext.GroupName == null && restoreContext.LogicalFileName == null && !restoreContext.bRecovery)
                        {
                            parameters.Add("-NoRecovery");
                        }
                        if (!string.IsNullOrEmpty(restoreContext.StandbyUndofileName))
                        {
                            parameters.Add(string.Format("-StandbyUndoFileName {0}", restoreContext.StandbyUndofileName));
                        }
                        if (restoreContext.bReplace)
                        {
                            parameters.Add("-Replace");
                        }
                        // -NoInstantRestore is added only for VSSFull and VSSCopyFull with
                        // bInstantRestore false; ALL and Copy ignore bInstantRestore.
                        if (restoreContext.backupType == TDPBackupType.VSSFull || restoreContext.backupType == TDPBackupType.VSSCopyFull)
                        {
                            if (!restoreContext.bInstantRestore)
                            {
                                parameters.Add("-NoInstantRestore");
                            }
                        }
                        break;
                    // Differential restores take only the recovery, standby and replace options;
                    // no file or group selection is passed for them.
                    case TDPBackupType.Differential:
                        if (!restoreContext.bRecovery)
                        {
                            parameters.Add("-NoRecovery");
                        }
                        if (!string.IsNullOrEmpty(restoreContext.StandbyUndofileName))
                        {
                            parameters.Add(string.Format("-StandbyUndoFileName {0}", restoreContext.StandbyUndofileName));
                        }
                        if (restoreContext.bReplace)
                        {
                            parameters.Add("-Replace");
                        }
                        break;
                    // File restores pass only file names and replace; recovery and standby
                    // settings are not sent for this type.
                    case TDPBackupType.File:
                        if (restoreContext.LogicalFileName != null && restoreContext.LogicalFileName.Count > 0)
                        {
                            parameters.Add(string.Format("-LogicalFileName {0}", string.Join(" ,", restoreContext.LogicalFileName)));
                        }
                        if (restoreContext.bReplace)
                        {
                            parameters.Add("-Replace");
                        }
                        break;
                    // Group restores always add -Partial, even when no group names are given.
                    case TDPBackupType.Group:
                        if (restoreContext.GroupName != null && restoreContext.GroupName.Count > 0)
                        {
                            parameters.Add(string.Format("-GroupName {0}", string.Join(",", restoreContext.GroupName)));
                        }
                        if (restoreContext.LogicalFileName != null && restoreContext.LogicalFileName.Count > 0)
                        {
                            parameters.Add(string.Format("-LogicalFileName {0}", string.Join(" ,", restoreContext.LogicalFileName)));
                        }
                        if (restoreContext.bReplace)
                        {
                            parameters.Add("-Replace");
                        }
                        parameters.Add("-Partial");
                        break;
                    // Log restores map the point-in-time option to stop switches. A date alone
                    // gives -StopAt, a mark gives -StopAtMark or -StopBeforeMark, and the mark
                    // kinds ending in DateTime also add -After with the date. Example:
                    // MarkNameLogRecDateTime with mark m1 and date d gives "-StopAtMark m1" and
                    // "-After d". A null option or any other PITType adds no stop switch.
                    case TDPBackupType.Log:
                        if (restoreContext.sqlRestorePITOption != null)
                        {
                            switch (restoreContext.sqlRestorePITOption.PITType)
                            {
                                case SqlRestorePITType.PITDateTime:
                                    parameters.Add(string.Format("-StopAt {0}", restoreContext.sqlRestorePITOption.PITDateTime));
                                    break;
                                case SqlRestorePITType.MarkNameLogRec:
                                    parameters.Add(string.Format("-StopAtMark {0}", restoreContext.sqlRestorePITOption.MarkName));
                                    break;
                                case SqlRestorePITType.MarkNameLogRecDateTime:
                                    parameters.Add(string.Format("-StopAtMark {0}", restoreContext.sqlRestorePITOption.MarkName));
                                    parameters.Add(string.Format("-After {0}", restoreContext.sqlRestorePITOption.PITDateTime));
                                    break;
                                case SqlRestorePITType.MarkNameBeforeLogRec:
                                    parameters.Add(string.Format("-StopBeforeMark {0}", restoreContext.sqlRestorePITOption.MarkName));
                                    break;
                                case SqlRestorePITType.MarkNameBeforeLogRecDateTime:
                                    parameters.Add(string.Format("-StopBeforeMark {0}", restoreContext.sqlRestorePITOption.MarkName));
                                    parameters.Add(string.Format("-After {0}", restoreContext.sqlRestorePITOption.PITDateTime));
                                    break;
                            }
                        }
                        if (!restoreContext.bRecovery)
                        {
                            parameters.Add("-NoRecovery");
                        }
                        if (!string.IsNullOrEmpty(restoreContext.StandbyUndofileName))
                        {
                            parameters.Add(string.Format("-StandbyUndoFileName {0}", restoreContext.StandbyUndofileName));
                        }
                        break;
                    // Set restores add -Partial only together with a non-empty group list; set
                    // object names are joined with commas and no spaces.
                    case TDPBackupType.Set:
                        if (restoreContext.SetObjectNames != null && restoreContext.SetObjectNames.Count > 0)
                        {
                            parameters.Add(string.Format("-SetObjectName {0}", string.Join(",", restoreContext.SetObjectNames)));
                        }
                        if (restoreContext.GroupName != null && restoreContext.GroupName.Count > 0)
                        {
                            parameters.Add(string.Format("-GroupName {0}", string.Join(",", restoreContext.GroupName)));
                            parameters.Add("-Partial");
                        }
                        if (restoreContext.LogicalFileName != null && restoreContext.LogicalFileName.Count > 0)
                        {
                            parameters.Add(string.Format("-LogicalFileName {0}", string.Join(" ,", restoreContext.LogicalFileName)));
                        }
                        if (restoreContext.bReplace)
                        {
                            parameters.Add("-Replace");
                        }
                        break;
                }//switch (restoreContext.backupType)

                // From here on, the options apply to every type, including types that matched no
                // case above.
                if (!string.IsNullOrEmpty(restoreContext.SqlInstanceName))
                {
                    if (!string.IsNullOrEmpty(restoreContext.Port))
                    {
                        parameters.Add(string.Format("-SqlServer \"{0},{1}\"", restoreContext.SqlInstanceName, restoreContext.Port));
                    }
                    else
                    {
                        parameters.Add(string.Format("-SQLSERVer \"{0}\"", restoreContext.SqlInstanceName));
                    }
                }
                if (!string.IsNullOrEmpty(restoreContext.SqlAuthentication))
                {
                    parameters.Add(string.Format("-SQLAUTHentication {0}", restoreContext.SqlAuthentication));
                }
                if (!string.IsNullOrEmpty(restoreContext.SqlUser))
                {
                    parameters.Add(string.Format("-SQLUSer {0}", restoreContext.SqlUser));
                }
                if (!string.IsNullOrEmpty(restoreContext.SqlPassword))
                {
                    parameters.Add(string.Format("-SQLPassword {0}", restoreContext.SqlPassword));
                }
                if (restoreContext.Stripes > 0)
                {
                    parameters.Add(string.Format("-Stripes {0}", restoreContext.Stripes));
                }
                if (!string.IsNullOrEmpty(restoreContext.FromServer))
                {
                    parameters.Add(string.Format("-FromSqlServer {0}", restoreContext.FromServer));
                }
                // Object names use the " ," separator, so o1 and o2 become "-ObjectNames o1 ,o2".
                if (restoreContext.ObjectNames != null && restoreContext.ObjectNames.Count > 0)
                {
                    parameters.Add(string.Format("-ObjectNames {0}", string.Join(" ,", restoreContext.ObjectNames)));
                }
                if (!string.IsNullOrEmpty(restoreContext.QueryNodeType))
                {
                    parameters.Add(string.Format("-QueryNode {0}", restoreContext.QueryNodeType));
                }
                if (restoreContext.bDBOonly)
                {
                    parameters.Add("-DBOonly");
                }
                if (!string.IsNullOrEmpty(restoreContext.RestoreIntoNewDB))
                {
                    parameters.Add(string.Format("-IntoDBName {0}", restoreContext.RestoreIntoNewDB));
                }
                // Relocation pairs are split into two parallel lists, so the pairs (a,x) and (b,y)
                // give "-Relocate a,b" and "-To x,y". The lists keep the pair order, so the nth
                // -Relocate name lines up with the nth -To name.
                if (restoreContext.Relocatefiles != null && restoreContext.Relocatefiles.Count > 0)
                {
                    List<string> items1 = new List<string>();
                    List<string> items2 = new List<string>();
                    foreach (Tuple<string, string> pair in restoreContext.Relocatefiles)
                    {
                        items1.Add(pair.Item1);
                        items2.Add(pair.Item2);
                    }
                    parameters.Add(string.Format("-Relocate {0}", string.Join(",", items1)));
                    parameters.Add(string.Format("-To {0}", string.Join(",", items2)));
                }
                if (!string.IsNullOrEmpty(restoreContext.RelocateDir))
                {
                    // RelocateDir is the one value quoted here with StringUtils.Quoted, before the
                    // list-wide AddPsQuote that RestoreSqlDbItems applies.
                    parameters.Add(string.Format("-RelocateDir {0}", StringUtils.Quoted(restoreContext.RelocateDir)));
                }
                if (!string.IsNullOrEmpty(restoreContext.MountWaitForData))
                {
                    parameters.Add(string.Format("-MountWait {0}", restoreContext.MountWaitForData));
                }
                // -VerifyOnly depends on enum order: it is allowed only for types whose value is
                // below VSSFull, so VSSFull, VSSCopyFull and anything declared after them never
                // get it.
                if ((int)restoreContext.backupType < (int)TDPBackupType.VSSFull && restoreContext.bVerifyOnly)
                {
                    parameters.Add("-VerifyOnly");
                }
            }
            return parameters;
        }

        //create cmdlet parameters from context for delete-dpsqlbackup
        private List<string> DeleteSqlBackupGetParameters(ISqlDeletBackupOption deleteBackupContext)
        {
            // Builds the parameters for the delete form of Remove-DpSqlBackup. The only type
            // switches it emits are -VSSCopyFull, when the entry's type is exactly VSSCopyFull,
            // and -VSSFull for every other type. Destination, source server, object names and
            // query node follow. A null entry yields an empty list with no type switch.
            List<string> parameters = new List<string>();
            string backupTyp = "VSSFull";
            if (deleteBackupContext != null)
            {
                if (deleteBackupContext.BackupType == TDPBackupType.VSSCopyFull)
                {
                    backupTyp = "VSSCopyFull";
                }
                parameters.Add(string.Format("-{0}", backupTyp));

                if (!string.IsNullOrEmpty(deleteBackupContext.BackupDestination))
                {
                    parameters.Add(string.Format("-BackupDestination {0}", deleteBackupContext.BackupDestination));
                }
                if (!string.IsNullOrEmpty(deleteBackupContext.FromSQLServer))
                {
                    parameters.Add(string.Format("-FromSqlServer {0}", deleteBackupContext.FromSQLServer));
                }
                if (deleteBackupContext.ObjectNames != null && deleteBackupContext.ObjectNames.Count > 0)
                {
                    parameters.Add(string.Format("-ObjectNames {0}", string.Join(",", deleteBackupContext.ObjectNames)));
                }
                if (!string.IsNullOrEmpty(deleteBackupContext.QueryNodeType))
                {
                    parameters.Add(string.Format("-QueryNode {0}", deleteBackupContext.QueryNodeType));
                }
            }
            return parameters;
        }

        //create cmdlet parameters from context for remove-dpsqlbackup
        private List<string> InactivateSqlBackupGetParameters(ISqlInactivateBackupOption deleteBackupContext)
        {
            // Builds the parameters for the inactivate form of Remove-DpSqlBackup. ALL becomes
            // -LegacyFull, Copy -LegacyCopyFull and Differential -DiffFull, while Log, File, Group
            // and Set keep their names. Any other type, such as VSSFull, falls back to
            // -AllLegacyTypes. Object names are joined with commas and no spaces. A null entry
            // yields an empty list.
            List<string> parameters = new List<string>();
            string backupTyp = "AllLegacyTypes";
            if (deleteBackupContext != null)
            {
                switch (deleteBackupContext.BackupType)
                {
                    case TDPBackupType.ALL:
                        backupTyp = "LegacyFull";
                        break;
                    case TDPBackupType.Copy:
                        backupTyp = "LegacyCopyFull";
                        break;
                    case TDPBackupType.Differential:
                        backupTyp = "DiffFull";
                        break;
                    case TDPBackupType.Log:
                        backupTyp = "Log";
                        break;
                    case TDPBackupType.File:
                        backupTyp = "File";
                        break;
                    case TDPBackupType.Group:
                        backupTyp = "Group";
                        break;
                    case TDPBackupType.Set:
                        backupTyp = "Set";
                        break;
                }
                parameters.Add(string.Format("-{0}", backupTyp));
                
                if (!string.IsNullOrEmpty(deleteBackupContext.FromSQLServer))
                {
                    parameters.Add(string.Format("-FromSqlServer {0}", deleteBackupContext.FromSQLServer));
                }
                if (deleteBackupContext.ObjectNames != null && deleteBackupContext.ObjectNames.Count > 0)
                {
                    parameters.Add(string.Format("-ObjectNames {0}", string.Join(",", deleteBackupContext.ObjectNames)));
                }
                if (!string.IsNullOrEmpty(deleteBackupContext.QueryNodeType))
                {
                    parameters.Add(string.Format("-QueryNode {0}", deleteBackupContext.QueryNodeType));
                }
            }
            return parameters;
        }

        //create cmdlet parameters from context for get-dpsqlmanagedcapacity
        private List<string> GetSqlManagedCapacityGetParameters(ISqlContext context)
        {
            // Common parameters, plus -DETAILED when context.Detailed is set. A null context
            // yields an empty list, since GetCommonParameters returns one.
            List<string> parameters = GetCommonParameters(context);
            if (context != null)
            {
                if (context.Detailed)
                {
                    parameters.Add("-DETAILED");
                }
            }
            return parameters;
        }
        /// <summary>
        /// Runs Get-DpSqlManagedCapacity and returns the first CommonManagedCapacity in the output,
        /// with its items taken from the same stream. The result is never null: a null context,
        /// GetCommandOnly or a missing capacity object leaves an empty capacity with an empty item
        /// list. Failures show in context.Status, not in the return value. Unlike the other
        /// operations, this one does not add its command to context.CommandList.
        /// </summary>
        public ICommonManagedCapacity GetSqlManagedCapacity(ISqlContext context)
        {
            TraceMMC(string.Format("Enter={0}", "GetSqlManagedCapacity"));
            SqlStatus status = new SqlStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            CommonManagedCapacity ret = new CommonManagedCapacity();
            ret.ManagedCapacity = new List<ICommonManagedCapacityItem>();
            try
            {
                if (context != null)
                {
                    context.Status = status;
                    // The password callback runs before the parameters are built, so the
                    // -TsmPassword entry reflects its answer.
                    SetTsmPassword(ref context);
                    List<string> parameters = new List<string>();
                    parameters.Add("Get-DpSqlManagedCapacity -private");
                    parameters.AddRange(GetSqlManagedCapacityGetParameters(context));
                    // AddPsQuote is applied to the whole list, including the entry holding the
                    // cmdlet name; the resulting list is what is both recorded and run.
                    parameters = new StringUtils().AddPsQuote(parameters);
                    // context.Command holds only the command of the latest call; each operation
                    // overwrites it.
                    context.Command = parameters.ToArray();

                    // With GetCommandOnly set, nothing runs and the empty result built above is
                    // returned.
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        List<CommonManagedCapacity> managedCapacities = _ps.GetBaseObjectList<CommonManagedCapacity>(psObjects);
                        if (managedCapacities != null && managedCapacities.Count > 0)
                        {
                            ret = managedCapacities[0];
                            //CommonManagedCapacityItems(s)
                            List<CommonManagedCapacityItem> items = _ps.GetBaseObjectList<CommonManagedCapacityItem>(psObjects);
                            // Items are collected from the whole output stream, not from the
                            // capacity object. They replace its list only when at least one is
                            // present; otherwise the list the deserialized capacity object already
                            // had is kept.
                            if (items != null && items.Count > 0)
                            {
                                ret.ManagedCapacity = new List<ICommonManagedCapacityItem>();
                                ret.ManagedCapacity.AddRange(items);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "GetSqlManagedCapacity",
                (status == null) ? -1 : status.RC)
                );
            return ret;
        }

        //create cmdlet parameters from context for get-dpsqlbackup in backup selection database treeview
        private List<string> GetSqlRestoreItemsParameters(ISqlContext context)
        {
            // Builds the query switches for Get-DpSqlBackup, then appends the common parameters.
            // The context is not null-checked here; its only caller checks it first. A BackupType
            // of All, in any case, becomes -AllTypes, and any other non-empty value is used
            // directly as a switch name, so Full yields -Full.
            List<string> parameters = new List<string>();
            if (!string.IsNullOrEmpty(context.BackupType))
            {
                if (string.Compare(context.BackupType, "All", true) == 0)
                {
                    parameters.Add("-AllTypes");
                }
                else
                {
                    parameters.Add(string.Format("-{0}", context.BackupType));
                }
            }
            if (context.All)
            {
                parameters.Add("-All");
            }
            if (context.bCOMPATibilityinfo)
            {
                parameters.Add("-COMPATibilityinfo");
            }
            if (context.bFileInfo)
            {
                parameters.Add("-FileInfo");
            }
            if (!string.IsNullOrEmpty(context.FromServer))
            {
                parameters.Add(string.Format("-FROMSQLserver {0}", context.FromServer));
            }
            if (!string.IsNullOrEmpty(context.Object))
            {
                parameters.Add(string.Format("-OBJect {0}", context.Object));
            }
            if (!string.IsNullOrEmpty(context.QueryNodeType))
            {
                parameters.Add(string.Format("-QUERYNode {0}", context.QueryNodeType));
            }
            // The mount wait answer is sent only when file info is requested for a specific type:
            // BackupType neither All nor Types, and bFileInfo true. A null or empty BackupType
            // also passes, since the comparison is not 0 for it. Example: BackupType Full,
            // bFileInfo true and bFileInfoMountWait false give "-MOUNTWait No".
            if (string.Compare(context.BackupType, "All", true) != 0 &&
                string.Compare(context.BackupType, "Types", true) != 0 &&
                context.bFileInfo)
            {
                if (context.bFileInfoMountWait)
                {
                    parameters.Add("-MOUNTWait Yes");
                }
                else
                {
                    parameters.Add("-MOUNTWait No");
                }
            }
            if (context.IncludeVeData)
            {
                parameters.Add("-IncludeVeData");
            }
            // The common parameters come last, after all query switches.
            parameters.AddRange(GetCommonParameters(context));
            return parameters;
        }

        /*get the backup item information from TSM*/
        public List<ISqlBackupItem> GetSqlBackupItemInfo(ISqlContext context)
        {
            // Runs Get-DpSqlComponent and returns every SqlBackupItem in its output, or an empty
            // list when nothing runs or nothing matches. The password callback is not invoked, and
            // the TSM options of GetCommonParameters are not sent. Failures are recorded in
            // context.Status; the list itself never signals them.
            TraceMMC(string.Format("Enter={0}", "GetSqlBackupItemInfo"));
            List<ISqlBackupItem> ret = new List<ISqlBackupItem>();
            SqlStatus status = new SqlStatus()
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
                    List<string> components = context.Components;
                    string sqlInstance = context.SqlInstanceName;
                    string name = context.searchPattern;
                    parameters.Add("Get-DpSqlComponent -Private");
                    // A search pattern takes precedence over the component list: with a pattern,
                    // only "-Name <pattern>" is sent. Otherwise the components are joined into one
                    // positional argument, so db1 and db2 give "db1,db2". In that second case a
                    // null Components list throws, and the catch records the exception in the
                    // status.
                    if (!string.IsNullOrEmpty(context.searchPattern))
                    {
                        parameters.Add(string.Format("-Name {0}", context.searchPattern));
                    }
                    else
                    {
                        if (components.Count > 0)
                        {
                            parameters.Add(string.Join(",", context.Components));
                        }
                    }
                    parameters.AddRange(GetSqlComponentGetParameters(context));
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    // CommandList accumulates across calls. It is created on first use, and each
                    // call appends its command after StringUtils.MaskPasswordInCmdletForDisplay,
                    // so a caller can collect every command of a multi-step operation for display.
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    if (!context.GetCommandOnly)
                    {
                        // Runs only when GetCommandOnly is false; error records from the run
                        // become the status that this method leaves in context.Status.
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        //SqlBackupItem(s)
                        List<SqlBackupItem> backupItems = _ps.GetBaseObjectList<SqlBackupItem>(psObjects);
                        if (backupItems != null && backupItems.Count > 0)
                        {
                            ret.AddRange(backupItems);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "GetSqlBackupItemInfo",
                (status == null) ? -1 : status.RC)
                );
            return ret;
        }
        
        /*get the backup item information that contains FG information from TSM*/
        public List<ISqlBackupItemGroupFile> GetSqlBackupItemGroupFileInfo(ISqlContext context)
        {
            // Follows the flow of GetSqlBackupItemInfo but runs Get-DpSqlFileGroups and keeps the
            // SqlBackupItemGroupFile objects of the output. Pattern and component handling,
            // parameters, command recording and error reporting are the same.
            string methodName = "GetSqlBackupItemGroupFileInfo";
            TraceMMC(string.Format("Enter={0}", methodName));
            List<ISqlBackupItemGroupFile> ret = new List<ISqlBackupItemGroupFile>();
            SqlStatus status = new SqlStatus()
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
                    List<string> components = context.Components;
                    string sqlInstance = context.SqlInstanceName;
                    string name = context.searchPattern;
                    parameters.Add("Get-DpSqlFileGroups -Private");
                    if (!string.IsNullOrEmpty(context.searchPattern))
                    {
                        parameters.Add(string.Format("-Name {0}", context.searchPattern));
                    }
                    else
                    {
                        if (components.Count > 0)
                        {
                            parameters.Add(string.Join(",", context.Components));
                        }
                    }
                    parameters.AddRange(GetSqlComponentGetParameters(context));
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        //SqlBackupItemGroupFile(s)
                        List<SqlBackupItemGroupFile> backupGroupInfoItems = _ps.GetBaseObjectList<SqlBackupItemGroupFile>(psObjects);
                        // Only objects of this type are kept; other output, including progress
                        // objects already forwarded by InvokePowerShell, is ignored.
                        if (backupGroupInfoItems != null && backupGroupInfoItems.Count > 0)
                        {
                            ret.AddRange(backupGroupInfoItems);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                methodName,
                (status == null) ? -1 : status.RC)
                );
            return ret;
        }
        
        /*Backup the components for single instance*/
        public int BackupSqlDbItems(ISqlContext context)
        {
            // Backs up only the first entry of BackupComponentOptionlst, with one
            // Backup-DpSqlComponent run; further entries are ignored. A null context, or a null or
            // empty list, does nothing and returns 0. Otherwise the result is status.RC: 0 on
            // success, -1 when the cmdlet wrote any error record or an exception was caught. Here
            // the common parameters come before the backup options.
            TraceMMC(string.Format("Enter={0}", "BackupSqlComponent"));
            SqlStatus status = new SqlStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };
            try
            {
                // The list check guarantees that the index 0 access below is in range.
                if (context != null && context.BackupComponentOptionlst != null && context.BackupComponentOptionlst.Count > 0)
                {
                    context.Status = status;
                    SetTsmPassword(ref context);
                    List<string> parameters = new List<string>();
                    
                    SetTsmPassword(ref context);
                    //no support of multiple instances, just take first one
                    ISqlBackupOptionsInfo backupContext = null;
                    backupContext = context.BackupComponentOptionlst[0];
                    List<string> components = backupContext.Components;
                    parameters.Add("Backup-DpSqlComponent -Private");
                    // The components form one comma-joined positional argument right after the
                    // cmdlet name. A null Components list throws and is recorded through the
                    // catch.
                    if (components.Count > 0)
                    {
                        parameters.Add(string.Join(",", components));
                    }
                    parameters.AddRange(GetCommonParameters(context));
                    parameters.AddRange(BackupSqlComponentGetParameters(backupContext));
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    if (!context.GetCommandOnly)
                    {
                        // Only a run with no error records keeps RC 0. No output objects are
                        // expected; any that appear are traced but do not change the result.
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        //don't expect any object output
                        if(psObjects != null && psObjects.Count > 0)
                        {
                            TraceMMC(string.Format("Unexpected objects returned from powershell in {0}",
                                "BackupSqlComponent")
                                );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "BackupSqlComponent",
                (status == null) ? -1 : status.RC)
                );
            if (status == null)
            {
                return -1;
            }
            return status.RC;
        }

        /*Backup the components for multiple instances*/
        public int BackupSqlDbGroupFileSetItems(ISqlContext context)
        {
            // Runs one Backup-DpSqlComponent per entry of BackupComponentOptionlst, in list order,
            // sharing one status and reporting progress through commonStatusDelegate. Every entry
            // is attempted even after an earlier one reports errors, but an exception ends the
            // loop. Returns 0 when all runs were free of errors and -1 otherwise. A null context
            // returns 0 without doing anything.
            string methodName = "BackupSqlDbGroupFileSetItems";
            TraceMMC(string.Format("Enter={0}", methodName));
            SqlStatus status = new SqlStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };
            if (context != null)
            {
                //initialize a progress bar before backup start
                ICommonTaskStatusDetails commonBackupStatusDetails = null;
                bool useCommonBackupStatusDetails = false;

                // Progress is set up only when a delegate exists and the commands will really run.
                // One CommonTaskStatusDetails object announces a SubTask with ObjectTotal equal to
                // the number of entries and index 0. This runs outside the try below, so an
                // exception here reaches the caller instead of the status.
                if (context.commonStatusDelegate != null && !context.GetCommandOnly)
                {
                    commonBackupStatusDetails = new CommonTaskStatusDetails();
                    commonBackupStatusDetails.Type = CommonStatusType.SubTask;
                    commonBackupStatusDetails.ObjectTotal = (uint)context.BackupComponentOptionlst.Count;
                    commonBackupStatusDetails.ObjectIndex = 0;
                    useCommonBackupStatusDetails = true;
                    context.commonStatusDelegate(commonBackupStatusDetails);
                }
                try
                {

                    if (context != null)
                    {
                        SetTsmPassword(ref context);
                        // Each iteration stores the current status in context.Status. That status
                        // may already be a failed one from an earlier entry, so a later clean run
                        // does not reset RC to 0.
                        foreach (ISqlBackupOptionsInfo backupContext in context.BackupComponentOptionlst)
                        {
                            context.Status = status;
                            List<string> parameters = new List<string>();
                            List<string> components = backupContext.Components;
                            parameters.Add("Backup-DpSqlComponent -Private");
                            if (components.Count > 0)
                            {
                                parameters.Add(string.Join(",", components));
                            }
                            // Here the backup options come before the common parameters; the
                            // single SetTsmPassword call before the loop serves all entries.
                            parameters.AddRange(BackupSqlComponentGetParameters(backupContext));
                            parameters.AddRange(GetCommonParameters(context));
                            parameters = new StringUtils().AddPsQuote(parameters);
                            context.Command = parameters.ToArray();
                            if (context.CommandList == null)
                            {
                                context.CommandList = new List<string[]>();
                            }
                            context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                            if (!context.GetCommandOnly)
                            {
                                // When a run reports errors, InvokePowerShell swaps in a new
                                // status holding only that run's messages. After the loop, RC is
                                // -1 if any entry failed, and Messages holds those of the last
                                // failing entry, plus any exception message.
                                List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                                //don't expect any object output
                                if (psObjects != null && psObjects.Count > 0)
                                {
                                    TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                        methodName)
                                        );
                                }
                                // The same progress object is reused: after each run, even a
                                // failed one, it is switched to SubTaskDone and its index raised
                                // by one. With three entries the delegate sees SubTask at 0 of 3,
                                // then SubTaskDone at 1, 2 and 3, each preceded by the progress
                                // that run emitted.
                                if (useCommonBackupStatusDetails)
                                {
                                    commonBackupStatusDetails.Type = CommonStatusType.SubTaskDone;
                                    commonBackupStatusDetails.ObjectIndex++;
                                    context.commonStatusDelegate(commonBackupStatusDetails);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddExceptionToStatus(status, ex);
                }
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}",
                methodName,
                (status == null) ? -1 : status.RC)
                );
            if (status == null)
            {
                return -1;
            }
            return status.RC;
        }

        /*Restore the components for single instance*/  
        public int RestoreSqlDbItems(ISqlContext context)
        {
            // Runs one Restore-DpSqlBackup per entry of RestoreBackupOptionlst, in list order;
            // every entry in the list is processed. Progress, status and return value follow the
            // rules of BackupSqlDbGroupFileSetItems: SubTask before the loop, and SubTaskDone with
            // a raised index after each run. RC is -1 if any run reported errors or an exception
            // stopped the loop, and 0 otherwise or for a null context.
            string methodName = "RestoreSqlDbItems";
            TraceMMC(string.Format("Enter={0}", methodName));
            SqlStatus status = new SqlStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            if (context != null)
            {
                //initialize a progress bar before restore start
                ICommonTaskStatusDetails commonRestoreStatusDetails = null;
                bool useCommonRestoreStatusDetails = false;

                // The progress object is created only when there is a delegate and the commands
                // will run. This happens outside the try, so errors here are not captured in the
                // status.
                if (context.commonStatusDelegate != null && !context.GetCommandOnly)
                {
                    commonRestoreStatusDetails = new CommonTaskStatusDetails();
                    commonRestoreStatusDetails.Type = CommonStatusType.SubTask;
                    commonRestoreStatusDetails.ObjectTotal = (uint)context.RestoreBackupOptionlst.Count;
                    commonRestoreStatusDetails.ObjectIndex = 0;
                    useCommonRestoreStatusDetails = true;
                    context.commonStatusDelegate(commonRestoreStatusDetails);
                }

                try
                {
                    if (context != null)
                    {
                        SetTsmPassword(ref context);
                        foreach (ISqlRestoreBackupOption restoreContext in context.RestoreBackupOptionlst)
                        {
                            context.Status = status;
                            List<string> parameters = new List<string>();
                            List<string> components = restoreContext.Components;
                            // The components form the positional argument, followed by this
                            // entry's restore options and then the common parameters, which
                            // include the TSM password set before the loop.
                            parameters.Add("Restore-DpSqlBackup -Private");
                            if (components.Count > 0)
                            {
                                parameters.Add(string.Join(",", components));
                            }
                            parameters.AddRange(RestoreSqlBackupGetParameters(restoreContext));
                            parameters.AddRange(GetCommonParameters(context));
                            parameters = new StringUtils().AddPsQuote(parameters);
                            context.Command = parameters.ToArray();
                            if (context.CommandList == null)
                            {
                                context.CommandList = new List<string[]>();
                            }
                            context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                            if (!context.GetCommandOnly)
                            {
                                // Each entry runs separately; a failing restore does not stop the
                                // following entries.
                                List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                                //don't expect any object output
                                if (psObjects != null && psObjects.Count > 0)
                                {
                                    TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                        methodName)
                                        );
                                }
                                // Same progress step as for backups: SubTaskDone with the index
                                // raised by one, sent even when the run reported errors.
                                if (useCommonRestoreStatusDetails)
                                {
                                    commonRestoreStatusDetails.Type = CommonStatusType.SubTaskDone;
                                    commonRestoreStatusDetails.ObjectIndex++;
                                    context.commonStatusDelegate(commonRestoreStatusDetails);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddExceptionToStatus(status, ex);
                }
            }

            TraceMMC(string.Format("Exit={0} with rc = {1}",
                methodName,
                (status == null) ? -1 : status.RC)
                );
            if (status == null)
            {
                return -1;
            }
            return status.RC;
        }

        /*Get restore item information from TSM*/  
        public List<ISqlRestoreItem> GetSqlRestoreItems(ISqlContext context)
        {
            // Runs Get-DpSqlBackup and returns the SqlRestoreItem objects of its output. Each item
            // gets the file locations and file groups from the same output whose ParentId equals
            // its Id, sorted by SortFileLoc and SortGroupInfo. Unlike the component queries,
            // components go in as a -Name filter, and the password callback runs first. An empty
            // list is returned when nothing runs, nothing matches, or an exception occurs before
            // the items are added.
            string methodName = "GetSqlRestoreItems";
            TraceMMC(string.Format("Enter={0}", methodName));
            List<ISqlRestoreItem> ret = new List<ISqlRestoreItem>();
            SqlStatus status = new SqlStatus()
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
                    List<string> components = context.Components;
                    parameters.Add("Get-DpSqlBackup -Private");
                    if (components != null && components.Count > 0)
                    {
                        // Components db1 and db2 give "-Name db1,db2"; a null or empty list sends
                        // no name filter.
                        parameters.Add(string.Format("-Name {0}", string.Join(",", components)));
                    }
                    parameters.AddRange(GetSqlRestoreItemsParameters(context));
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        
                        //SqlRestoreItem(s)
                        List<SqlRestoreItem> items = _ps.GetBaseObjectList<SqlRestoreItem>(psObjects);
                        
                        //sort and store SqlFileLoc
                        foreach (SqlRestoreItem item in items)
                        {
                            //FileLoc
                            List<SqlFileLoc> fileLocs = _ps.GetBaseObjectList<SqlFileLoc>(psObjects);
                            // Children are matched to items by ParentId. An item with Id 5, given
                            // file locations with ParentId 5, 5 and 6, gets the first two, sorted.
                            // The full list of file locations is drawn from the whole output again
                            // for each item.
                            List<SqlFileLoc> needFileLoc = fileLocs.FindAll(s => s.ParentId == item.Id);
                            // An item with no matching file location keeps the BackupFileLoc it
                            // was deserialized with.
                            if (needFileLoc != null && needFileLoc.Count > 0)
                            {
                                needFileLoc.Sort(new SortFileLoc());
                                item.BackupFileLoc = needFileLoc;
                            }
                            //Group
                            List<SqlGroupInfo> groups = _ps.GetBaseObjectList<SqlGroupInfo>(psObjects);
                            // Group info follows the same ParentId rule and is attached only when
                            // at least one group matches.
                            List<SqlGroupInfo> needGroups = groups.FindAll(s => s.ParentId == item.Id);
                            if (needGroups != null && needGroups.Count > 0)
                            {
                                needGroups.Sort(new SortGroupInfo());
                                item.BackupGroupInfo = needGroups;
                            }
                        }
                        // Items are added only after their children are attached, so callers
                        // receive items already linked to their file locations and groups.
                        if (items != null && items.Count > 0)
                        {
                            ret.AddRange(items);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                methodName,
                (status == null) ? -1 : status.RC)
                );
            return ret;
        }

        //Create  cmdlet parameters from context for get-dpsqlconfig
        private List<string> GetDpSqlConfigGetParameters(ISqlContext context)
        {
            // Builds the options for Get-DpSqlConfig: capacity settings, skipped when blank or
            // whitespace, then config and log files, log pruning, trace file and trace flags, each
            // only when set. Unlike GetCommonParameters, TraceFlags is sent even without
            // TraceFile, no -TraceCmdlet is added, and no TSM options are included.
            TraceMMC(string.Format("Enter={0}", "GetDpSqlConfigGetParameters"));
            List<string> parameters = new List<string>();
            if (context != null)
            {
                if (!string.IsNullOrWhiteSpace(context.CapacityInfoInterval))
                {
                    parameters.Add(string.Format("-CAPACITYINFOINTerval {0}", context.CapacityInfoInterval));
                }
                if (!string.IsNullOrWhiteSpace(context.CapacityInfoLocation))
                {
                    parameters.Add(string.Format("-CAPACITYINFOLOCation {0}", context.CapacityInfoLocation));
                }
                if (!string.IsNullOrEmpty(context.ConfigFile))
                {
                    parameters.Add(string.Format("-CONFIGfile {0}", context.ConfigFile));
                }
                if (!string.IsNullOrEmpty(context.LogFile))
                {
                    parameters.Add(string.Format("-LOGfile {0}", context.LogFile));
                }
                if (!string.IsNullOrEmpty(context.LogPrune))
                {
                    parameters.Add(string.Format("-LOGPrune {0}", context.LogPrune));
                }
                if (!string.IsNullOrEmpty(context.TraceFile))
                {
                    parameters.Add(string.Format("-Tracefile {0}", context.TraceFile));
                }
                if (!string.IsNullOrEmpty(context.TraceFlags))
                {
                    parameters.Add(string.Format("-Traceflags {0}", context.TraceFlags));
                }
            }
            TraceMMC(string.Format("Exit={0}", "GetDpSqlConfigGetParameters"));
            return parameters;
        }

        /*Get Sql configuration*/
        public List<ISqlCfgItem> GetSqlCfgDataFromCfgFile(ISqlContext context)
        {
            // Runs Get-DpSqlConfig and returns the SqlCfgItem objects of its output. An empty
            // result is traced as unexpected but not treated as an error, so the status keeps RC 0
            // unless the cmdlet wrote error records. No password callback is used.
            TraceMMC(string.Format("Enter={0}", "GetSqlCfgDataFromCfgFile"));
            SqlStatus status = new SqlStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            List<ISqlCfgItem> ret = new List<ISqlCfgItem>();

            try
            {
                if (context != null)
                {
                    context.Status = status;                   
                    List<string> parameters = new List<string>();

                    // The cmdlet name and -Private are separate entries; after joining with spaces
                    // they read the same as one entry would.
                    parameters.Add("Get-DpSqlConfig");
                    parameters.Add("-Private");
                    parameters.AddRange(GetDpSqlConfigGetParameters(context));
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    if (!context.GetCommandOnly)
                    {                        
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        List<SqlCfgItem> cfgItems = _ps.GetBaseObjectList<SqlCfgItem>(psObjects);
                        if (cfgItems != null && cfgItems.Count > 0)
                        {
                            ret.AddRange(cfgItems);
                        }
                        else
                        {
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                "GetSqlCfgDataFromCfgFile")
                                );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "GetSqlCfgDataFromCfgFile",
                (status == null) ? -1 : status.RC)
                );

            return ret;
        }

        //Create cmdlet parameters from context for set-dpsqlconfig
        private List<string> SetDpSqlConfigGetParameters(ISqlContext context)
        {
            // Same as GetDpSqlConfigGetParameters without the capacity options: config and log
            // files, log pruning, trace file and trace flags, each only when non-empty, with
            // TraceFlags independent of TraceFile.
            TraceMMC(string.Format("Enter={0}", "SetDpSqlConfigGetParameters"));
            //common parameter: all cmdlet will support
            List<string> parameters = new List<string>();
            if (context != null)
            {                
                if (!string.IsNullOrEmpty(context.ConfigFile))
                {
                    parameters.Add(string.Format("-CONFIGfile {0}", context.ConfigFile));
                }
                if (!string.IsNullOrEmpty(context.LogFile))
                {
                    parameters.Add(string.Format("-LOGfile {0}", context.LogFile));
                }
                if (!string.IsNullOrEmpty(context.LogPrune))
                {
                    parameters.Add(string.Format("-LOGPrune {0}", context.LogPrune));
                }
                if (!string.IsNullOrEmpty(context.TraceFile))
                {
                    parameters.Add(string.Format("-Tracefile {0}", context.TraceFile));
                }
                if (!string.IsNullOrEmpty(context.TraceFlags))
                {
                    parameters.Add(string.Format("-Traceflags {0}", context.TraceFlags));
                }
            }
            TraceMMC(string.Format("Exit={0}", "SetDpSqlConfigGetParameters"));
            return parameters;
        }

        /*Uptate Sql configuration*/
        /*Save DPSQL Settings
        For Cfg Item to be save:
          1: use set-dpsqlconfig to save the item value that has been pre-setted when calling get-dpsqlconfig
        For Cfg Item to be remove
          2: use Get-FcmMmcPrivateInfo with name "PiRemoveConfig" ,
             parameters "PiParamWorkload" with value "DpSql"
                        "PiParamConfigFile" with value $Global:DpSqlCfgPath
                        "PiParamConfigItem" with value "item1,item2,item3..."
        */
        public int SetSqlCfgDataToCfgFile(ISqlContext context)
        {
            // Saves configuration in two steps within one call. First, one Set-DpSqlConfig run
            // carries every item of CfgOptionList as a name and value pair. Then, when
            // CfgOptionNameList has entries, one Get-FcmMmcPrivateInfo run with PiRemoveConfig
            // takes those names out of the configuration file. The returned RC reflects only the
            // first step and any exceptions; errors from the removal step are traced but never
            // reach the status. The second step runs even if the first reported errors.
            TraceMMC(string.Format("Enter={0}", "SetSqlCfgDataToCfgFile"));
            SqlStatus status = new SqlStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            try
            {
                if (context != null)
                {
                    //option 1: set values should be set
                    context.Status = status;     
                    List<string> parameters = new List<string>();
                    parameters.Add("Set-DpSqlConfig");
                    parameters.Add("-Private");
                    // A null CfgOptionList throws at the loop, and the catch records it, which
                    // also skips the removal step. An empty list still runs Set-DpSqlConfig with
                    // only the file and trace options.
                    List<ISqlCfgItem> cfgItems = context.CfgOptionList;
                    //for each item set the value , including empty value
                    foreach (ISqlCfgItem item in cfgItems)
                    {
                        // Each named item adds two entries, the switch "-<ConfigName>" and then
                        // its value, so an item X with value v adds "-X" and "v". An empty value
                        // still adds its own empty entry.
                        if (!string.IsNullOrEmpty(item.ConfigName))
                        {                            
                            parameters.Add(string.Format("-{0}", item.ConfigName));
                            //need pass value like path, so don't use add quote
                            parameters.Add(string.Format("{0}", item.ConfigValue));
                        }
                        else
                        {
                            parameters.Add(string.Format("-{0} \"\"", item.ConfigName));
                        }
                    }
                    // The file and trace options come after all the item pairs.
                    parameters.AddRange(SetDpSqlConfigGetParameters(context));
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        if (psObjects != null && psObjects.Count > 0)
                        {
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                "SetSqlCfgDataToCfgFile")
                                );
                        }
                    }

                    //option 2: values that need to be removed
                    List<string> removeList = context.CfgOptionNameList;
                    // Removal step: the names are joined by commas into one value. Names a and b
                    // give the hashtable @{'PiParamWorkload'='DpSql';'PiParamConfigFile'='<cfg
                    // path>';'PiParamConfigItem'='a,b'}. The doubled braces in the format string
                    // produce literal braces, and EscapePsSingleQuote keeps quotes in the path or
                    // names from ending the single-quoted strings.
                    if (removeList != null && removeList.Count > 0)
                    {
                        string psTxt = string.Format("@{{'{0}'='{1}';'{2}'='{3}';'{4}'='{5}'}}",
                            //PiParamWorkload,DpSql
                            "PiParamWorkload",
                            "DpSql",
                            //PiParamConfigFile,$Global:DpSqlCfgPath
                            "PiParamConfigFile",
                            EscapePsSingleQuote(Files.DpSqlCfgFile),
                            //PiParamConfigItem,$name,name=item1,item2,item3...
                            "PiParamConfigItem",
                            EscapePsSingleQuote(string.Join(",", removeList))
                            );
                        // This command replaces context.Command and goes into CommandList as is,
                        // without the masking pass used for the other commands. Its text holds
                        // only the workload name, the file path and the item names.
                        string cmdlet = string.Format("Get-FcmMmcPrivateInfo -Name {0} -Parameters {1}", "PiRemoveConfig", psTxt);
                        context.Command = new string[] { cmdlet };
                        if (context.CommandList == null)
                        {
                            context.CommandList = new List<string[]>();
                        }
                        context.CommandList.Add(new string[] { cmdlet });
                        
                        //passed to proxy to run cmdlet
                        PoSh ps = new PoSh();
                        // The same single-computer rule as InvokePowerShell: the context's
                        // computer name when it is not blank, otherwise an empty list.
                        List<string> computerList = new List<string>();
                        if (!string.IsNullOrWhiteSpace(context.ComputerName))
                        {
                            computerList.Add(context.ComputerName);
                        }
                        if (!context.GetCommandOnly)
                        {
                            // The results are only traced. Output objects and error records are
                            // both logged, neither changes the status or RC, and no progress is
                            // forwarded to the delegate.
                            Tuple<List<PSObject>, List<ErrorRecord>> psResults = ps.GetPowerShellResults(false, true, false, true, cmdlet,
                                computerList, context.Credential);
                            //don't expect any object output
                            if (psResults != null && psResults.Item1.Count > 0)
                            {
                                TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                    "SetSqlCfgDataToCfgFile")
                                    );
                            }
                            //store error
                            if (psResults != null && psResults.Item2.Count > 0)
                            {
                                TraceMMC(string.Format("error returned from Get-FcmMmcPrivateInfo in {0}",
                                    "SetSqlCfgDataToCfgFile")
                                    );
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "SetSqlCfgDataToCfgFile",
                (status == null) ? -1 : status.RC)
                );

            if (status == null)
            {
                return -1;
            }
            return status.RC;
        }

        /*Get Activity Log of protect operataion*/
        public List<ISqlTaskStatusDetailsProtect> GetSqlTaskStatusDetailsProtect(string taskId)
        {
            // Forwarded unchanged to the engine instance; this class adds no tracing, status or
            // command recording for it.
            return _decorated_UseEngineInstead.GetSqlTaskStatusDetailsProtect(taskId);
        }

        /*Get activity log of recover operation*/
        public List<ISqlTaskStatusDetailsRecover> GetSqlTaskStatusDetailsRecover(string taskId)
        {
            // Also forwarded to the engine, with the task id passed through as given.
            return _decorated_UseEngineInstead.GetSqlTaskStatusDetailsRecover(taskId);
        }

        /*Inactivate backups*/
        public int InactivateSqlBackups(ISqlContext context)
        {
            // Runs one Remove-DpSqlBackup per entry of InactivateBackupOptionlst, using the legacy
            // type switches from InactivateSqlBackupGetParameters. Progress, status and return
            // value follow the same rules as the other per-entry loops. The password callback runs
            // before the loop and again at the start of each entry, so each command carries the
            // password the context holds at that moment.
            string methodName = "InactivateSqlBackups";
            TraceMMC(string.Format("Enter={0}", methodName));
            SqlStatus status = new SqlStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };
            if (context != null)
            {
                //initialize a progress bar
                ICommonTaskStatusDetails commonInactivateStatusDetails = null;
                bool useCommonInactivateStatusDetails = false;

                // Progress setup, outside the try as in the backup loop; the total is the number
                // of inactivate entries.
                if (context.commonStatusDelegate != null && !context.GetCommandOnly)
                {
                    commonInactivateStatusDetails = new CommonTaskStatusDetails();
                    commonInactivateStatusDetails.Type = CommonStatusType.SubTask;
                    commonInactivateStatusDetails.ObjectTotal = (uint)context.InactivateBackupOptionlst.Count;
                    commonInactivateStatusDetails.ObjectIndex = 0;
                    useCommonInactivateStatusDetails = true;
                    context.commonStatusDelegate(commonInactivateStatusDetails);
                }
                try
                {
                    if (context != null)
                    {
                        SetTsmPassword(ref context);
                        foreach (ISqlInactivateBackupOption inactivateContext in context.InactivateBackupOptionlst)
                        {
                            context.Status = status;
                            SetTsmPassword(ref context);
                            List<string> parameters = new List<string>();
                            List<string> components = inactivateContext.Components;
                            // The same cmdlet as DeleteSqlBackups; only the type switches differ,
                            // legacy names here against VSSFull or VSSCopyFull there.
                            parameters.Add("Remove-DpSqlBackup -Private");
                            if (components.Count > 0)
                            {
                                parameters.Add(string.Join(",", components));
                            }
                            parameters.AddRange(InactivateSqlBackupGetParameters(inactivateContext));
                            parameters.AddRange(GetCommonParameters(context));
                            parameters = new StringUtils().AddPsQuote(parameters);
                            context.Command = parameters.ToArray();
                            if (context.CommandList == null)
                            {
                                context.CommandList = new List<string[]>();
                            }
                            context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                            if (!context.GetCommandOnly)
                            {
                                List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                                //don't expect any object output
                                if (psObjects != null && psObjects.Count > 0)
                                {
                                    TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                        methodName)
                                        );
                                }
                                // Progress step after each run, regardless of its outcome.
                                if (useCommonInactivateStatusDetails)
                                {
                                    commonInactivateStatusDetails.Type = CommonStatusType.SubTaskDone;
                                    commonInactivateStatusDetails.ObjectIndex++;
                                    context.commonStatusDelegate(commonInactivateStatusDetails);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddExceptionToStatus(status, ex);
                }
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                methodName,
                (status == null) ? -1 : status.RC)
                );
            if (status == null)
            {
                return -1;
            }
            return status.RC;
        }

        /*Delete backups*/
        public int DeleteSqlBackups(ISqlContext context)
        {
            // Runs one Remove-DpSqlBackup per entry of DeleteBackupOptionlst, with the VSS
            // parameters from DeleteSqlBackupGetParameters. The password callback runs once before
            // the loop. Progress, status and the returned RC follow the same rules as
            // BackupSqlDbGroupFileSetItems.
            string methodName = "DeleteSqlBackups";
            TraceMMC(string.Format("Enter={0}", methodName));
            SqlStatus status = new SqlStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };
            if (context != null)
            {
                //initialize a progress bar
                ICommonTaskStatusDetails commonDeleteStatusDetails = null;
                bool useCommonDeleteStatusDetails = false;

                // Progress setup, outside the try block; the total is the number of delete
                // entries.
                if (context.commonStatusDelegate != null && !context.GetCommandOnly)
                {
                    commonDeleteStatusDetails = new CommonTaskStatusDetails();
                    commonDeleteStatusDetails.Type = CommonStatusType.SubTask;
                    commonDeleteStatusDetails.ObjectTotal = (uint)context.DeleteBackupOptionlst.Count;
                    commonDeleteStatusDetails.ObjectIndex = 0;
                    useCommonDeleteStatusDetails = true;
                    context.commonStatusDelegate(commonDeleteStatusDetails);
                }
                try
                {

                    if (context != null)
                    {
                        SetTsmPassword(ref context);
                        foreach (ISqlDeletBackupOption deleteContext in context.DeleteBackupOptionlst)
                        {
                            context.Status = status;
                            List<string> parameters = new List<string>();
                            List<string> components = deleteContext.Components;
                            parameters.Add("Remove-DpSqlBackup -Private");
                            if (components.Count > 0)
                            {
                                parameters.Add(string.Join(",", components));
                            }
                            // The delete options come before the common parameters, so the TSM and
                            // trace options end the command.
                            parameters.AddRange(DeleteSqlBackupGetParameters(deleteContext));
                            parameters.AddRange(GetCommonParameters(context));
                            parameters = new StringUtils().AddPsQuote(parameters);
                            context.Command = parameters.ToArray();
                            if (context.CommandList == null)
                            {
                                context.CommandList = new List<string[]>();
                            }
                            context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                            if (!context.GetCommandOnly)
                            {
                                List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                                //don't expect any object output
                                if (psObjects != null && psObjects.Count > 0)
                                {
                                    TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                        methodName)
                                        );
                                }
                                // One SubTaskDone per run, including failed runs.
                                if (useCommonDeleteStatusDetails)
                                {
                                    commonDeleteStatusDetails.Type = CommonStatusType.SubTaskDone;
                                    commonDeleteStatusDetails.ObjectIndex++;
                                    context.commonStatusDelegate(commonDeleteStatusDetails);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddExceptionToStatus(status, ex);
                }
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                methodName,
                (status == null) ? -1 : status.RC)
                );
            if (status == null)
            {
                return -1;
            }
            return status.RC;
        }

        /*Get connection information to TSM*/
        public ITsmConnectionInfo GetFcmTsmConnectionInformation(ISqlContext context)
        {
            // Runs Get-DpSqlConnection with only the common parameters and returns the first
            // TsmConnectionInfo in its output. Unlike the list queries, it returns null rather
            // than an empty object when the context is null, only the command is wanted, nothing
            // matches, or an exception occurs first.
            TraceMMC(string.Format("Enter={0}", "GetFcmTsmConnectionInformation"));
            SqlStatus status = new SqlStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            TsmConnectionInfo ret = null;

            try
            {
                if (context != null)
                {
                    context.Status = status;
                    SetTsmPassword(ref context);
                    List<string> parameters = new List<string>();

                    parameters.Add("Get-DpSqlConnection -Private");                    
                    parameters.AddRange(GetCommonParameters(context));
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    if (!context.GetCommandOnly)
                    {                        
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        // Only the first connection object counts; any further ones are dropped.
                        List<TsmConnectionInfo> connections = _ps.GetBaseObjectList<TsmConnectionInfo>(psObjects);
                        if (connections != null && connections.Count > 0)
                        {
                            ret = connections[0];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "GetFcmTsmConnectionInformation",
                (status == null) ? -1 : status.RC)
                );
            return ret;
        }

        /*Reset TSM password*/
        public ISqlStatus SetTsmPswd(ISqlContext context)
        {
            // Runs Reset-DpSqlTsmPassword and returns the status object itself rather than its RC,
            // so callers read both RC and messages from the return value. The password callback is
            // not called; the old password is whatever context.TsmPassword holds.
            TraceMMC(string.Format("Enter={0}", "SetTsmPswd"));
            SqlStatus status = new SqlStatus()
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
                    parameters.Add("Reset-DpSqlTsmPassword -Private");
                    parameters.AddRange(SetTsmPswdGetParameters(context));
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        //don't expect any object output
                        if (psObjects != null && psObjects.Count > 0)
                        {
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                "SetTsmPswd")
                                );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "SetTsmPswd",
                (status == null) ? -1 : status.RC)
                );
            return status;
        }

        //Create cmdlet parameters from context for reset-dpsqltsmpassword
        private List<string> SetTsmPswdGetParameters(ISqlContext context)
        {
            // The current context.TsmPassword becomes -OldPassword, and newTsmPwd is sent twice,
            // as -NewPassword and -VerifyPassword, so both values always match. The other options
            // are those of SetDpSqlConfigGetParameters plus TSM node and option file. A null
            // context yields an empty list.
            List<string> parameters = new List<string>();
            if (context != null)
            {
                if (!string.IsNullOrEmpty(context.TsmPassword))
                {
                    parameters.Add(string.Format("-OldPassword {0}", context.TsmPassword));
                }
                // A null or empty newTsmPwd adds neither the new nor the verify password.
                if (!string.IsNullOrEmpty(context.newTsmPwd))
                {
                    parameters.Add(string.Format("-NewPassword {0}", context.newTsmPwd));
                    parameters.Add(string.Format("-VerifyPassword {0}", context.newTsmPwd));
                }
                if (!string.IsNullOrEmpty(context.ConfigFile))
                {
                    parameters.Add(string.Format("-CONFIGfile {0}", context.ConfigFile));
                }
                if (!string.IsNullOrEmpty(context.LogFile))
                {
                    parameters.Add(string.Format("-LOGfile {0}", context.LogFile));
                }
                if (!string.IsNullOrEmpty(context.LogPrune))
                {
                    parameters.Add(string.Format("-LOGPrune {0}", context.LogPrune));
                }
                if (!string.IsNullOrEmpty(context.TsmNodename))
                {
                    parameters.Add(string.Format("-TSMNODe {0}", context.TsmNodename));
                }
                if (!string.IsNullOrEmpty(context.TsmOptFile))
                {
                    parameters.Add(string.Format("-TSMOPTFile {0}", context.TsmOptFile));
                }
                if (!string.IsNullOrEmpty(context.TraceFile))
                {
                    parameters.Add(string.Format("-Tracefile {0}", context.TraceFile));
                }
                if (!string.IsNullOrEmpty(context.TraceFlags))
                {
                    parameters.Add(string.Format("-Traceflags {0}", context.TraceFlags));
                }
            }
            return parameters;
        }

        /*Get information about backups for protect operation*/
        public ITsmTaskStatusDetailsBackup GetFcmTsmTaskStatusDetailsBackup()
        {
            // Forwarded to the engine; it takes no context, so nothing from the caller's context
            // is involved.
            return _decorated_UseEngineInstead.GetFcmTsmTaskStatusDetailsBackup();
        }

        /*Get information about backups for recover operation*/
        public ITsmTaskStatusDetailsRestore GetFcmTsmTaskStatusDetailsRestore()
        {
            // Same forwarding for the recover counterpart of the call above.
            return _decorated_UseEngineInstead.GetFcmTsmTaskStatusDetailsRestore();
        }

        /*Get retention policy*/
        public List<ITsmFcmPolicyInfo> GetFcmTsmPolicyInfo(ISqlContext context)
        {
            // Runs Get-DpSqlPolicy, optionally filtered by context.Policy.PolicyName, and returns
            // the TsmFcmPolicyInfo objects from the output; an empty result is only traced. The
            // password callback has run before the parameters are built.
            TraceMMC(string.Format("Enter={0}", "GetFcmTsmPolicyInfo"));
            SqlStatus status = new SqlStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };

            List<ITsmFcmPolicyInfo> ret = new List<ITsmFcmPolicyInfo>();

            try
            {
                if (context != null)
                {
                    context.Status = status;
                    SetTsmPassword(ref context);
                    List<string> parameters = new List<string>();
                    SetTsmPassword(ref context);
                    // Here -Private follows the parameters. PowerShell binds named switches
                    // regardless of their position in the command, so the order does not change
                    // what the cmdlet receives.
                    parameters.Add("Get-DpSqlPolicy");
                    parameters.AddRange(GetFcmTsmPolicyInfoGetParameters(context));
                    parameters.Add("-Private");
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);

                        // Every policy object in the output is returned, in stream order.
                        List<TsmFcmPolicyInfo> names = _ps.GetBaseObjectList<TsmFcmPolicyInfo>(psObjects);
                        if (names != null && names.Count > 0)
                        {
                            ret.AddRange(names);
                        }
                        else
                        {
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                "GetFcmTsmPolicyInfo")
                                );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "GetFcmTsmPolicyInfo",
                (status == null) ? -1 : status.RC)
                );

            return ret;
        }

        //Create cmdlet parameters from context for get-dpsqlpolicy
        private List<string> GetFcmTsmPolicyInfoGetParameters(ISqlContext context)
        {
            // Adds -Name only when a policy with a non-empty name is given; otherwise no name
            // filter is sent. The common parameters are added whenever the context is not null.
            List<string> parameters = new List<string>();
            if (context != null)
            {
                if (context.Policy != null && !string.IsNullOrEmpty(context.Policy.PolicyName))
                {
                    parameters.Add(string.Format("-Name {0}", context.Policy.PolicyName));
                }
                parameters.AddRange(GetCommonParameters(context));
            }
            return parameters;
        }

        /*Get VSS binding database information*/
        public List<ITsmFcmVssBindingDB> GetTsmFcmVSSBindingDB()
        {
            // Forwarded to the engine without any context or status handling.
            return _decorated_UseEngineInstead.GetTsmFcmVSSBindingDB();
        }

        /*Get VSS policy information*/
        public List<ITsmFcmVssBindingPolicy> GetTsmFcVSSBindingPolicy()
        {
            // Forwarded to the engine; the result list comes back unchanged.
            return _decorated_UseEngineInstead.GetTsmFcVSSBindingPolicy();
        }

        /*Get VSS backup type information*/
        public List<ITsmFcmVssBindingBackupType> GetTsmFcmVSSBindingBackupType()
        {
            // Forwarded to the engine; no command is built or recorded for it.
            return _decorated_UseEngineInstead.GetTsmFcmVSSBindingBackupType();
        }

        /*Get VSS information*/
        public List<ITsmFcmVssBindingInfo> GetTsmFcmVSSBindingInfo()
        {
            // Forwarded to the engine, like the other VSS binding queries.
            return _decorated_UseEngineInstead.GetTsmFcmVSSBindingInfo();
        }

        /*Add a new policy*/
        public ISqlStatus AddFcmPolicyInfo(ISqlContext context)
        {
            // Runs Add-DpSqlPolicy with the name, version count and day count of context.Policy,
            // and returns the status object. The masked command is also traced before running, so
            // the trace shows what was built even when GetCommandOnly stops execution.
            TraceMMC(string.Format("Enter={0}", "AddFcmPolicyInfo"));
            SqlStatus status = new SqlStatus()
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
                    SetTsmPassword(ref context);
                    parameters.Add("Add-DpSqlPolicy");
                    parameters.AddRange(AddFcmPolicyInfoGetParameters(context));
                    parameters.Add("-Private");
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    TraceMMC(string.Format("Constructed cmdlet: {0}", 
                        string.Join(" ", StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        //don't expect any object output
                        if (psObjects != null && psObjects.Count > 0)
                        {
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                "AddFcmPolicyInfo")
                                );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "AddFcmPolicyInfo",
                (status == null) ? -1 : status.RC)
                );
            return status;
        }

        //Create cmdlet parameters from context for add-dpsqlpolicy
        private List<string> AddFcmPolicyInfoGetParameters(ISqlContext context)
        {
            // Filled only when context.Policy is set; a missing policy leaves the list empty,
            // without even the common parameters. Example: name P1, versions 3 and days 30 give
            // "-Name P1", "-VersRetain 3" and "-DaysRetain 30", then the common parameters. The
            // values are strings and are passed through as given.
            List<string> parameters = new List<string>();
            if (context != null && context.Policy != null)
            {
                ITsmFcmPolicyInfo policyInfo = context.Policy;
                if (!string.IsNullOrEmpty(policyInfo.PolicyName))
                {
                    parameters.Add(string.Format("-Name {0}", policyInfo.PolicyName));
                }
                if (!string.IsNullOrEmpty(policyInfo.PolicyVersions))
                {
                    parameters.Add(string.Format("-VersRetain {0}", policyInfo.PolicyVersions));
                }
                if (!string.IsNullOrEmpty(policyInfo.PolicyDays))
                {
                    parameters.Add(string.Format("-DaysRetain {0}", policyInfo.PolicyDays));
                }
                parameters.AddRange(GetCommonParameters(context));
            }
            return parameters;
        }

        /*Copy a new policy*/
        public ISqlStatus CopyFcmPolicyInfo(ISqlContext context)
        {
            // Runs Copy-DpSqlPolicy to copy context.Policy under the name held in
            // context.newPolicy, and returns the status object. Tracing and command recording
            // follow AddFcmPolicyInfo.
            TraceMMC(string.Format("Enter={0}", "CopyFcmPolicyInfo"));
            SqlStatus status = new SqlStatus()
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
                    SetTsmPassword(ref context);
                    parameters.Add("Copy-DpSqlPolicy");
                    parameters.AddRange(CopyFcmPolicyInfoGetParameters(context));
                    parameters.Add("-Private");
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    TraceMMC(string.Format("Constructed cmdlet: {0}",
                        string.Join(" ", StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        //don't expect any object output
                        if (psObjects != null && psObjects.Count > 0)
                        {
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                "CopyFcmPolicyInfo")
                                );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "CopyFcmPolicyInfo",
                (status == null) ? -1 : status.RC)
                );
            return status;
        }

        //Create cmdlet parameters from context for copy-dpsqlpolicy
        private List<string> CopyFcmPolicyInfoGetParameters(ISqlContext context)
        {
            List<string> parameters = new List<string>();
            // Both the source and the target policy objects must be present. If either is null, no
            // parameters are produced at all, and the command holds only the cmdlet name and
            // -Private.
            if (context != null && context.Policy != null && context.newPolicy != null)
            {
                //policy to copy from
                if (!string.IsNullOrEmpty(context.Policy.PolicyName))
                {
                    parameters.Add(string.Format("-Name {0}", context.Policy.PolicyName));
                }
                //policy to copy to
                if (!string.IsNullOrEmpty(context.newPolicy.PolicyName))
                {
                    parameters.Add(string.Format("-NewName {0}", context.newPolicy.PolicyName));
                }
                parameters.AddRange(GetCommonParameters(context));
            }
            return parameters;
        }

        /*Remove a policy*/
        public ISqlStatus RemoveFcmPolicyInfo(ISqlContext context)
        {
            // Runs Remove-DpSqlPolicy for context.Policy's name and returns the status object,
            // with the same flow as AddFcmPolicyInfo.
            TraceMMC(string.Format("Enter={0}", "RemoveFcmPolicyInfo"));
            SqlStatus status = new SqlStatus()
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
                    SetTsmPassword(ref context);
                    parameters.Add("Remove-DpSqlPolicy");
                    parameters.AddRange(RemoveFcmPolicyInfoGetParameters(context));
                    parameters.Add("-Private");
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    TraceMMC(string.Format("Constructed cmdlet: {0}",
                        string.Join(" ", StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        //don't expect any object output
                        if (psObjects != null && psObjects.Count > 0)
                        {
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                "RemoveFcmPolicyInfo")
                                );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "RemoveFcmPolicyInfo",
                (status == null) ? -1 : status.RC)
                );
            return status;
        }

        //Create cmdlet parameters from context for remove-dpsqlpolicy
        private List<string> RemoveFcmPolicyInfoGetParameters(ISqlContext context)
        {
            List<string> parameters = new List<string>();
            // A null policy yields no parameters, not even the common ones.
            if (context != null && context.Policy != null)
            {
                ITsmFcmPolicyInfo policyInfo = context.Policy;
                if (!string.IsNullOrEmpty(policyInfo.PolicyName))
                {
                    parameters.Add(string.Format("-Name {0}", policyInfo.PolicyName));
                }
                parameters.AddRange(GetCommonParameters(context));
            }
            return parameters;
        }

        /*Update a policy*/
        public ISqlStatus UpdateFcmPolicyInfo(ISqlContext context)
        {
            // Runs Set-DpSqlPolicy, selecting the policy by context.Policy's name and applying the
            // values of context.newPolicy, and returns the status object.
            TraceMMC(string.Format("Enter={0}", "UpdateFcmPolicyInfo"));
            SqlStatus status = new SqlStatus()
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
                    SetTsmPassword(ref context);
                    parameters.Add("Set-DpSqlPolicy");
                    parameters.AddRange(UpdateFcmPolicyInfoGetParameters(context));
                    parameters.Add("-Private");
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    TraceMMC(string.Format("Constructed cmdlet: {0}",
                        string.Join(" ", StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        //don't expect any object output
                        if (psObjects != null && psObjects.Count > 0)
                        {
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                "UpdateFcmPolicyInfo")
                                );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "UpdateFcmPolicyInfo",
                (status == null) ? -1 : status.RC)
                );
            return status;
        }

        //Create cmdlet parameters from context for set-dpsqlpolicy
        private List<string> UpdateFcmPolicyInfoGetParameters(ISqlContext context)
        {
            List<string> parameters = new List<string>();
            // Requires both policies. The old name selects the policy; from the new one, only
            // non-empty versions, days and name are sent, so an empty field leaves that setting
            // out. Example: old P1, new versions 5, empty days and new name P2 give "-Name P1
            // -VersRetain 5 -NewName P2", then the common parameters.
            if (context != null && context.Policy != null && context.newPolicy != null)
            {
                //policy you want change
                if (!string.IsNullOrEmpty(context.Policy.PolicyName))
                {
                    parameters.Add(string.Format("-Name {0}", context.Policy.PolicyName));
                }
                //policy you want changed to
                if (!string.IsNullOrEmpty(context.newPolicy.PolicyVersions))
                {
                    parameters.Add(string.Format("-VersRetain {0}", context.newPolicy.PolicyVersions));
                }
                if (!string.IsNullOrEmpty(context.newPolicy.PolicyDays))
                {
                    parameters.Add(string.Format("-DaysRetain {0}", context.newPolicy.PolicyDays));
                }
                if (!string.IsNullOrEmpty(context.newPolicy.PolicyName))
                {
                    parameters.Add(string.Format("-NewName {0}", context.newPolicy.PolicyName));
                }
                parameters.AddRange(GetCommonParameters(context));
            }
            return parameters;
        }

        /*Prune log files*/
        public int PruneLogFile(ISqlContext context)
        {
            // Runs Get-DpSqlPrivateInfo with the function name PiPruneLog and a hashtable holding
            // the log file and retention days, then returns status.RC. Unlike the other
            // operations, quoting is applied per value rather than to the whole list, the command
            // is not added to CommandList, and the password callback is not used.
            TraceMMC(string.Format("Enter={0}", "PruneLogFile"));
            SqlStatus status = new SqlStatus()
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
                    parameters.Add("Get-DpSqlPrivateInfo");
                    parameters.Add(string.Format("-Name {0}", "PiPruneLog"));
                    //@{PiParamLogFile="$LogFile";PiParamLogRetentionDays="-7d"}
                    string psText = string.Format("@{{'{0}'='{1}';'{2}'='{3}'}}",
                        "PiParamLogFile", EscapePsSingleQuote(context.LogFile),
                        "PiParamLogRetentionDays", context.LogRetentionDays);
                    // Example: LogFile C:\logs\a'b.log and LogRetentionDays 7 give -FunctionParams
                    // @{'PiParamLogFile'='C:\logs\a''b.log';'PiParamLogRetentionDays'='7'}. Only
                    // the file name is escaped, and a null LogFile becomes an empty string.
                    parameters.Add(string.Format("-FunctionParams {0}", psText));
                    if (!string.IsNullOrEmpty(context.TraceFile))
                    {
                        // The trace file and flags are quoted one value at a time with AddPsQuote,
                        // because this list is not passed through AddPsQuote as a whole.
                        parameters.Add(string.Format("-TraceFile {0}",
                            new StringUtils().AddPsQuote(context.TraceFile)));
                    }
                    if (!string.IsNullOrEmpty(context.TraceFlags))
                    {
                        parameters.Add(string.Format("-TraceFlags {0}",
                            new StringUtils().AddPsQuote(context.TraceFlags)));
                    }
                    context.Command = parameters.ToArray();
                    // The trace shows the command without the masking pass used elsewhere; this
                    // list contains no TSM or SQL password parameter.
                    TraceMMC(string.Format("Constructed cmdlet: {0}",
                        string.Join(" ", parameters.ToArray())));

                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        //don't expect any object output
                        if (psObjects != null && psObjects.Count > 0)
                        {
                            TraceMMC(string.Format("Unexpected objects returned from powershell in {0}",
                                "PruneLogFile")
                                );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "PruneLogFile",
                (status == null) ? -1 : status.RC)
                );
            return status.RC;
        }
        
        //Create cmdlet parameters from context for mount-dpsqlbackup
        private List<string> MountSqlBackupGetParameters(ISqlContext context)
        {
            // Starts from the common parameters and adds query node, source server, point-in-time
            // date and time, and the remote computer, user and password, each only when non-empty.
            // A null context is traced and yields an empty list.
            TraceMMC(string.Format("Enter={0}", "MountDpSqlBackupGetParameters"));
            List<string> parameters = GetCommonParameters(context);
            if (context != null)
            {
                if (!string.IsNullOrEmpty(context.QueryNodeType))
                {
                    parameters.Add(string.Format("-QueryNode {0}", context.QueryNodeType));
                }
                if (!string.IsNullOrEmpty(context.FromServer))
                {
                    parameters.Add(string.Format("-FromSqlServer {0}", context.FromServer));
                }
                if (!string.IsNullOrEmpty(context.PITDate))
                {
                    parameters.Add(string.Format("-PitDate {0}", context.PITDate));
                }
                if (!string.IsNullOrEmpty(context.PITTime))
                {
                    parameters.Add(string.Format("-PitTime {0}", context.PITTime));
                }
                if (!string.IsNullOrEmpty(context.RemoteComputer))
                {
                    parameters.Add(string.Format("-RemoteComputer {0}", context.RemoteComputer));
                }
                if (!string.IsNullOrEmpty(context.RemoteComputerUser))
                {
                    parameters.Add(string.Format("-RemoteComputerUser {0}", context.RemoteComputerUser));
                }
                if (!string.IsNullOrEmpty(context.RemoteComputerPwd))
                {
                    parameters.Add(string.Format("-RemoteComputerPassword {0}", context.RemoteComputerPwd));
                }
            }
            else
            {
                TraceMMC("Context is NULL. Do nothing");
            }
            TraceMMC(string.Format("Exit={0}", "MountDpSqlBackupGetParameters"));
            return parameters;
        }
        
        /*Mount the VE backups*/
        public ISqlStatus MountSqlBackup(ISqlContext context)
        {
            // Runs Mount-DpSqlBackup for every entry of MountItemList, passed as one positional
            // comma-separated list, and returns the status object. An entry is written as
            // Name(ObjectId)=Value when it has a non-blank object id, otherwise as Name=Value.
            // Each entry is quoted by itself before joining.
            TraceMMC(string.Format("Enter={0}", "MountSqlBackup"));
            SqlStatus status = new SqlStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };
            try
            {
                if (context != null)
                {
                    List<string> parameters = new List<string>();
                    SetTsmPassword(ref context);
                    string mountStr = "";
                    StringBuilder itemStringBuilder = new StringBuilder();
                    // Example: the entries db1 with id 12 and value x, and db2 with no id and
                    // value y, give db1(12)=x and db2=y, each passed through AddPsQuote and joined
                    // with commas.
                    foreach (IMountItem mFile in context.MountItemList)
                    {
                        if (!string.IsNullOrWhiteSpace(mFile.ObjectId))
                        {
                            mountStr = string.Format("{0}({1})={2}",
                                mFile.Name, mFile.ObjectId, mFile.Value);
                        }
                        else
                        {
                            mountStr = string.Format("{0}={1}",
                                mFile.Name, mFile.Value);
                        }
                        itemStringBuilder.Append(new StringUtils().AddPsQuote(mountStr));
                        itemStringBuilder.Append(",");
                    }
                    // A separator follows every entry, so the final comma is removed here: "p,q,"
                    // becomes "p,q". An empty MountItemList leaves the builder empty, and nothing
                    // is removed.
                    if (itemStringBuilder.Length > 0)
                    {
                        int index = itemStringBuilder.Length - 1;
                        itemStringBuilder.Remove(index, 1);
                    }
                    parameters.Add("Mount-DpSqlBackup");
                    parameters.Add("-Private");
                    parameters.Add(itemStringBuilder.ToString());
                    parameters.AddRange(MountSqlBackupGetParameters(context));
                    // The whole list is then passed through AddPsQuote, including the already
                    // joined mount list entry.
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    TraceMMC(string.Format("Constructed cmdlet: {0}",
                        string.Join(" ",
                        StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray()))
                        );
                    if (!context.GetCommandOnly)
                    {
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        //don't expect any object output
                        if (psObjects != null && psObjects.Count > 0)
                        {
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                "MountSqlBackup")
                                );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            context.Status = status;
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "MountSqlBackup",
                (status == null) ? -1 : status.RC)
                );
            return status;
        }
        
        //create cmdlet parameters from context for unmount-dpsqlbackup
        private List<string> UnmountSqlBackupGetParameters(ISqlContext context)
        {
            // Common parameters plus query node and the remote computer, user and password. Unlike
            // the mount builder, it carries no source server or point-in-time options. A null
            // context is traced and yields an empty list.
            TraceMMC(string.Format("Enter={0}", "UnmountSqlBackupGetParameters"));
            List<string> parameters = GetCommonParameters(context);
            if (context != null)
            {
                if (!string.IsNullOrEmpty(context.QueryNodeType))
                {
                    parameters.Add(string.Format("-QueryNode {0}", context.QueryNodeType));
                }
                if (!string.IsNullOrEmpty(context.RemoteComputer))
                {
                    parameters.Add(string.Format("-RemoteComputer {0}", context.RemoteComputer));
                }
                if (!string.IsNullOrEmpty(context.RemoteComputerUser))
                {
                    parameters.Add(string.Format("-RemoteComputerUser {0}", context.RemoteComputerUser));
                }
                if (!string.IsNullOrEmpty(context.RemoteComputerPwd))
                {
                    parameters.Add(string.Format("-RemoteComputerPassword {0}", context.RemoteComputerPwd));
                }
            }
            else
            {
                TraceMMC("Context is NULL. Do nothing");
            }
            TraceMMC(string.Format("Exit={0}", "UnmountSqlBackupGetParameters"));
            return parameters;
        }
        
        /* unmount the VE backups */
        public ISqlStatus UnmountSqlBackup(ISqlContext context)
        {
            // Runs Dismount-DpSqlBackup for the names in MountItemList only, each quoted by itself
            // and joined by commas, and returns the status object. The object ids and values of
            // the entries are not used.
            TraceMMC(string.Format("Enter={0}", "UnmountSqlBackup"));
            SqlStatus status = new SqlStatus()
            {
                RC = 0,
                Messages = new List<string>()
            };
            try
            {
                if (context != null)
                {
                    List<string> parameters = new List<string>();
                    SetTsmPassword(ref context);
                    StringBuilder itemStringBuilder = new StringBuilder();
                    
                    foreach(IMountItem mFile in context.MountItemList)
                    {
                        //need quote here
                        itemStringBuilder.Append(new StringUtils().AddPsQuote(mFile.Name));
                        itemStringBuilder.Append(",");
                    }
                    // Same trailing-comma removal as in MountSqlBackup: "m1,m2," becomes "m1,m2".
                    if (itemStringBuilder.Length > 0)
                    {
                        int index = itemStringBuilder.Length - 1;
                        itemStringBuilder.Remove(index,1);
                    }
                    parameters.Add("Dismount-DpSqlBackup");
                    parameters.Add("-Private");
                    parameters.Add(itemStringBuilder.ToString());
                    parameters.AddRange(UnmountSqlBackupGetParameters(context));
                    parameters = new StringUtils().AddPsQuote(parameters);
                    context.Command = parameters.ToArray();
                    if (context.CommandList == null)
                    {
                        context.CommandList = new List<string[]>();
                    }
                    context.CommandList.Add(StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray());
                    TraceMMC(string.Format("Constructed cmdlet: {0}",
                        string.Join(" ",
                        StringUtils.MaskPasswordInCmdletForDisplay(parameters).ToArray())));
                    
                    if (!context.GetCommandOnly)
                    {                        
                        List<PSObject> psObjects = InvokePowerShell(context, ref status, parameters);
                        //don't expect any object output
                        if (psObjects != null && psObjects.Count > 0)
                        {
                            TraceMMC(string.Format("unexpected objects returned from powershell in {0}",
                                "UnmountSqlBackup")
                                );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddExceptionToStatus(status, ex);
            }
            context.Status = status;
            TraceMMC(string.Format("Exit={0} with rc = {1}",
                "UnmountSqlBackup",
                (status == null) ? -1 : status.RC)
                );
            return status;
        }

        /*Get backup items for sql database*/
        public List<ISqlVeBackupDatabaseLevelItem> GetSqlVeBackupDatabaseItems(ISqlContext context)
        {
            // Forwarded to the engine with the caller's context as given.
            return _decorated_UseEngineInstead.GetSqlVeBackupDatabaseItems(context);
        }

        /* Restore the VE Backup DB items*/
        public int RestoreSqlVeBackupDatabaseItems(ISqlContext context)
        {
            // Forwarded to the engine; its return code is passed back unchanged.
            return _decorated_UseEngineInstead.RestoreSqlVeBackupDatabaseItems(context);
        }
        
        /*Get Sql information*/
        public ISqlInformation GetSqlInformation(ISqlContext context)
        {
            // Forwarded to the engine with the caller's context; no command is built or recorded
            // here.
            return _decorated_UseEngineInstead.GetSqlInformation(context);
        }
    }
}
