/*
 * Implements the Set-DpSqlConfig cmdlet, which writes SQL backup options into a configuration file
 * and can return the resulting file contents as a DpSqlConfig object. ProcessRecord first gathers
 * option values into a key-to-value dictionary. It takes every field of a piped DpSqlConfig, then
 * lets each explicitly bound parameter overwrite its key. Each entry with a non-blank value is
 * sent as a "set KEY=VALUE" command through a capability manager using one shared SqlContext, and
 * each blank entry is removed from the file instead. With -Passthru the file is read back and
 * mapped onto a new DpSqlConfig that goes to the pipeline.
 */
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;
using Dp.Client;
using Valmebex.Cmdlets.Base;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    /// <summary>
    /// ConfigFile, LogFile, LogPrune, CapacityInfoInterval and CapacityInfoLocation are read below
    /// but not declared in this class, so they are inherited members of the base class and are
    /// bound as parameters of this cmdlet too.
    /// </summary>
    [Cmdlet("Set", "DpSqlConfig")]
    public class SetDpSqlConfig : CmdletBase_CommonSetConfig
    {
        #region Parameters Definition

        /// <summary>
        /// Wraps the base class context in a new SqlContext on every call, so ProcessRecord calls
        /// it once and reuses that single instance for every set command it issues.
        /// </summary>
        internal ISqlContext GetContext()
        {
            ISqlContext context = new SqlContext(base.GetContext());
            return context;
        }

        /// <summary>
        /// Accepts pipeline input, but it is only used when its underlying object is a DpSqlConfig.
        /// Any other object ends in a read error before any option is written.
        /// </summary>
        [ValidateNotNull()]
        [Parameter(ValueFromPipeline = true)]
        public object InputObject { get; set; }


        /// <summary>
        /// Only the listed words pass parameter binding, so an empty string is rejected. This
        /// option, and every other ValidateSet option here, can be blanked and thereby removed only
        /// through a piped object, not through a parameter.
        /// </summary>
        [ValidateSet("TSM", "Local", "Both")]
        [Parameter]
        public string BackupDestination { get; set; }

        [ValidateSet("Legacy", "VSS", "VMVSS")]
        [Parameter]
        public string BackupMethod { get; set; }

        /// <summary>
        /// PowerShell enforces the 2 to 8 range before ProcessRecord runs. The value reaches the
        /// file as its decimal string, so 4 is written as "4".
        /// </summary>
        [ValidateRange(2, 8)]
        [Parameter]
        public int Buffers { get; set; }

        /// <summary>
        /// Declared as a public field rather than a property. PowerShell binds fields marked with
        /// Parameter the same way, and the range 64 to 8192 is still checked at binding.
        /// </summary>
        [Parameter]
        [ValidateRange(64, 8192)]
        public int BufferSize;

        /// <summary>
        /// DateFormat, NumberFormat and TimeFormat are stored as bare numbers within their ranges.
        /// The code only copies them as text and attaches no meaning to them.
        /// </summary>
        [ValidateRange(1, 7)]
        [Parameter]
        public int DateFormat { get; set; }

        [ValidateRange(1, 99)]
        [Parameter]
        public int DiffEstimate { get; set; }

        /// <summary>
        /// Has no validation, so an explicit empty string is accepted. It then produces a blank
        /// entry for the FROMSERVER key, which removes that option from the file rather than
        /// setting it.
        /// </summary>
        [Parameter]
        public string FromSqlServer { get; set; }

        [Parameter]
        [ValidateSet("Yes", "No")]
        public string ImportVSSSnapshotsOnlyWhenNeeded { get; set; }

        /// <summary>
        /// Like the other unvalidated string parameters, an explicit empty value here removes the
        /// ALWAYSONNODE option from the file.
        /// </summary>
        [Parameter]
        public string AlwaysOnNode { get; set; }

        [Parameter]
        [ValidateSet("Yes", "No")]
        public string UseAlwaysOnNode { get; set; }

        [ValidateSet("ENU", "PTB", "CHS", "CHT", "FRA", "DEU", "ITA", "JPN", "KOR", "ESP")]
        [Parameter]
        public string Language { get; set; }

        /// <summary>
        /// ValidateNotNullOrEmpty blocks an empty string, so unlike RemoteDSMAgentNode this option
        /// cannot be removed through its parameter.
        /// </summary>
        [ValidateNotNullOrEmpty()]
        [Parameter]
        public string LocalDSMAgentNode { get; set; }

        /// <summary>
        /// Callers may also use the name MountWaitForData. Either way the value is stored under the
        /// MOUNTWAITFORDATA key.
        /// </summary>
        [Alias("MountWaitForData")]
        [ValidateSet("Yes", "No")]
        [Parameter]
        public string MountWait { get; set; }

        [ValidateRange(1, 6)]
        [Parameter]
        public int NumberFormat { get; set; }

        [Parameter]
        public string RemoteDSMAgentNode { get; set; }

        [ValidateSet("Integrated", "SQLUserId")]
        [Parameter]
        public string SqlAuthentication { get; set; }

        /// <summary>
        /// The range includes 0, which is also the default of an int. This is why ProcessRecord
        /// tests BoundParameters rather than the value: an explicit 0 is written, while an omitted
        /// parameter is skipped.
        /// </summary>
        [ValidateRange(0, 999)]
        [Parameter]
        public int SqlBuffers { get; set; }

        [ValidateRange(64, 4096)]
        [Parameter]
        public int SqlBufferSize { get; set; }

        [ValidateSet("Yes", "No")]
        [Parameter]
        public string SqlCompression { get; set; }

        [ValidateSet("Yes", "No")]
        [Parameter]
        public string SqlChecksum { get; set; }

        [Parameter]
        public string SqlServer { get; set; }

        [ValidateRange(1, 64)]
        [Parameter]
        public int Stripes { get; set; }

        [ValidateRange(1, 4)]
        [Parameter]
        public int TimeFormat { get; set; }

        /// <summary>
        /// The value is stored under the VEBACKUPNODENAME key, not a key spelled like the
        /// parameter.
        /// </summary>
        [Parameter]
        public string VeBackupNode { get; set; }

        /// <summary>
        /// When present, the file is reloaded after all changes and emitted as a single DpSqlConfig
        /// object.
        /// </summary>
        [Parameter]
        public SwitchParameter Passthru { get; set; }

        #endregion Parameters Definition

        /// <summary>
        /// Runs once per pipeline record, so the settings dictionary and the context are rebuilt
        /// for each piped object. Any exception inside is turned into a non-terminating error,
        /// which lets later records still be processed.
        /// </summary>
        protected override void ProcessRecord()
        {
            string CmdletName = "Set-DpSqlConfig";
            try
            {
                // The base class processing runs first, before the context below is taken from it.
                base.ProcessRecord();

                ICapabilityManagerSql cm = CapabilityManagerSqlFactory.CreatePosh();
                // The trace and status callbacks are attached before any command is sent, so
                // messages from every set command reach this cmdlet.
                cm.TraceMMC = TraceCallback;

                ISqlContext context = GetContext();
                context.commonStatusDelegate = CallbackFromUnmanaged;

                // Only a non-blank ConfigFile replaces the context's file. Otherwise the context
                // keeps what it already had, and the later fallbacks use the default SQL config
                // file when that is empty.
                if (!String.IsNullOrWhiteSpace(this.ConfigFile))
                {
                    context.ConfigFile = this.ConfigFile;
                }

                // Keyed by the SqlSettingConstants names. Each key holds at most one value, so a
                // later assignment for the same key silently replaces an earlier one.
                Dictionary<string, string> sqlSettings = new Dictionary<string, string>();

                if (InputObject != null)
                {
                    DpSqlConfig sett = null;

                    var inputObjectPSO = InputObject as PSObject;
                    // The raw object is taken from beneath the PSObject wrapper, so the type test
                    // below sees the actual object.
                    object inputObjectRaw = inputObjectPSO.ImmediateBaseObject;

                    //via PIPE, Object is deserialized
                    if (inputObjectRaw is DpSqlConfig)
                        sett = inputObjectRaw as DpSqlConfig;

                    //via PIPE, the object could not be read as settings
                    if (sett == null)
                    {
                        // The message is built from ConfigFile even though the failure concerns
                        // the piped object. ThrowTerminatingError does not return, so the copies
                        // below only run with a non-null sett.
                        string message = string.Format(FmString.CouldNotProcess, this.ConfigFile);
                        Exception ex = new Exception(message);
                        ThrowTerminatingError(new ErrorRecord(ex, CmdletName, ErrorCategory.ReadError, this.ConfigFile));
                    }

                    // Every field of the piped object is copied, including null or empty ones.
                    // Those blank entries later remove their options from the file, so piping an
                    // object makes the file follow that object field for field.
                    sqlSettings[SqlSettingConstants.BACKUPDESTINATION] = sett.BACKUPDESTination;
                    sqlSettings[SqlSettingConstants.BACKUPMETHOD] = sett.BACKUPMETHod;
                    sqlSettings[SqlSettingConstants.BUFFERS] = sett.BUFFers;
                    sqlSettings[SqlSettingConstants.BUFFERSIZE] = sett.BUFFERSIze;
                    // The capacity, log file and log prune keys have no parameter declared in this
                    // class. Here they come from the piped object, and further down from the
                    // inherited members.
                    sqlSettings[SqlSettingConstants.CAPACITYINFOINTERVAL] = sett.CAPACITYINFOINTerval;
                    sqlSettings[SqlSettingConstants.CAPACITYINFOLOCATION] = sett.CAPACITYINFOLOCation;
                    sqlSettings[SqlSettingConstants.DATEFORMAT] = sett.DATEformat;
                    sqlSettings[SqlSettingConstants.DIFFESTIMATE] = sett.DIFFESTimate;
                    sqlSettings[SqlSettingConstants.FROMSERVER] = sett.FROMSQLserver;
                    sqlSettings[SqlSettingConstants.LANGUAGE] = sett.LANGuage;
                    sqlSettings[SqlSettingConstants.LOCALDSMAGENTNODE] = sett.LOCALDSMAgentnode;
                    sqlSettings[SqlSettingConstants.LOGFILE] = sett.LOGFile;
                    sqlSettings[SqlSettingConstants.LOGPRUNE] = sett.LOGPrune;
                    sqlSettings[SqlSettingConstants.MOUNTWAITFORDATA] = sett.MOUNTWaitfordata;
                    sqlSettings[SqlSettingConstants.NUMBERFORMAT] = sett.NUMBERformat;
                    sqlSettings[SqlSettingConstants.REMOTEDSMAGENTNODE] = sett.REMOTEDSMAgentnode;
                    sqlSettings[SqlSettingConstants.SQLAUTHENTICATION] = sett.SQLAUTHentication;
                    sqlSettings[SqlSettingConstants.SQLBUFFERS] = sett.SQLBUFFers;
                    sqlSettings[SqlSettingConstants.SQLBUFFERSIZE] = sett.SQLBUFFERSIze;
                    sqlSettings[SqlSettingConstants.SQLCOMPRESS] = sett.SQLCOMPression;
                    sqlSettings[SqlSettingConstants.SQLCHECKSUM] = sett.SQLCHECKSum;
                    sqlSettings[SqlSettingConstants.SQLSERVER] = sett.SQLSERVer;
                    sqlSettings[SqlSettingConstants.STRIPES] = sett.STRIPes;
                    sqlSettings[SqlSettingConstants.TIMEFORMAT] = sett.TIMEformat;
                    sqlSettings[SqlSettingConstants.IMPORTVSSSNAPSHOTSONLYWHENNEEDED] = sett.IMPORTVSSSNAPSHOTSONLYWhenneeded;
                    sqlSettings[SqlSettingConstants.ALWAYSONNODE] = sett.ALWAYSONNode;
                    sqlSettings[SqlSettingConstants.USEALWAYSONNODE] = sett.USEALWAYSONnode;
                    sqlSettings[SqlSettingConstants.VEBACKUPNODENAME] = sett.VEBACKUPNode;
                }

                // Applied after the piped values, so an explicitly given parameter always wins.
                // For example, piping an object with a STRIPES field of 2 together with -Stripes 8
                // writes 8.
                var boundParameters = this.MyInvocation.BoundParameters;

                // Each ContainsKey test uses the parameter's own name, not an alias.
                // BoundParameters records the parameter name even when an alias such as
                // MountWaitForData was typed.
                if (boundParameters.ContainsKey("AlwaysOnNode"))
                {
                    sqlSettings[SqlSettingConstants.ALWAYSONNODE] = AlwaysOnNode;
                }
                if (boundParameters.ContainsKey("BackupDestination"))
                {
                    sqlSettings[SqlSettingConstants.BACKUPDESTINATION] = BackupDestination;
                }
                if (boundParameters.ContainsKey("BackupMethod"))
                {
                    sqlSettings[SqlSettingConstants.BACKUPMETHOD] = BackupMethod;
                }
                // Int parameters are converted with ToString, so the dictionary holds only
                // strings, the same form that piped values arrive in.
                if (boundParameters.ContainsKey("Buffers"))
                {
                    sqlSettings[SqlSettingConstants.BUFFERS] = Buffers.ToString();
                }
                if (boundParameters.ContainsKey("BufferSize"))
                {
                    sqlSettings[SqlSettingConstants.BUFFERSIZE] = BufferSize.ToString();
                }
                // The inherited members are read through this. Their ToString output is what
                // reaches the file.
                if (boundParameters.ContainsKey("CapacityInfoInterval"))
                {
                    sqlSettings[SqlSettingConstants.CAPACITYINFOINTERVAL] = this.CapacityInfoInterval.ToString();
                }
                if (boundParameters.ContainsKey("CapacityInfoLocation"))
                {
                    sqlSettings[SqlSettingConstants.CAPACITYINFOLOCATION] = this.CapacityInfoLocation.ToString();
                }
                if (boundParameters.ContainsKey("DateFormat"))
                {
                    sqlSettings[SqlSettingConstants.DATEFORMAT] = DateFormat.ToString();
                }
                if (boundParameters.ContainsKey("DiffEstimate"))
                {
                    sqlSettings[SqlSettingConstants.DIFFESTIMATE] = DiffEstimate.ToString();
                }
                if (boundParameters.ContainsKey("FromSqlServer"))
                {
                    sqlSettings[SqlSettingConstants.FROMSERVER] = FromSqlServer;
                }
                if (boundParameters.ContainsKey("ImportVSSSnapshotsOnlyWhenNeeded"))
                {
                    sqlSettings[SqlSettingConstants.IMPORTVSSSNAPSHOTSONLYWHENNEEDED] = ImportVSSSnapshotsOnlyWhenNeeded;
                }
                if (boundParameters.ContainsKey("Language"))
                {
                    sqlSettings[SqlSettingConstants.LANGUAGE] = Language;
                }
                if (boundParameters.ContainsKey("LocalDSMAgentNode"))
                {
                    sqlSettings[SqlSettingConstants.LOCALDSMAGENTNODE] = LocalDSMAgentNode;
                }
                // LogFile and LogPrune are stored as they are, without conversion, which shows
                // they are already strings.
                if (boundParameters.ContainsKey("LogFile"))
                {
                    sqlSettings[SqlSettingConstants.LOGFILE] = this.LogFile;
                }
                if (boundParameters.ContainsKey("LogPrune"))
                {
                    sqlSettings[SqlSettingConstants.LOGPRUNE] = this.LogPrune;
                }
                if (boundParameters.ContainsKey("MountWait"))
                {
                    sqlSettings[SqlSettingConstants.MOUNTWAITFORDATA] = MountWait;
                }
                if (boundParameters.ContainsKey("NumberFormat"))
                {
                    sqlSettings[SqlSettingConstants.NUMBERFORMAT] = NumberFormat.ToString();
                }
                if (boundParameters.ContainsKey("RemoteDSMAgentNode"))
                {
                    sqlSettings[SqlSettingConstants.REMOTEDSMAGENTNODE] = RemoteDSMAgentNode;
                }
                if (boundParameters.ContainsKey("SqlAuthentication"))
                {
                    sqlSettings[SqlSettingConstants.SQLAUTHENTICATION] = SqlAuthentication;
                }
                if (boundParameters.ContainsKey("SqlBuffers"))
                {
                    sqlSettings[SqlSettingConstants.SQLBUFFERS] = SqlBuffers.ToString();
                }
                if (boundParameters.ContainsKey("SqlBufferSize"))
                {
                    sqlSettings[SqlSettingConstants.SQLBUFFERSIZE] = SqlBufferSize.ToString();
                }
                if (boundParameters.ContainsKey("SqlCompression"))
                {
                    sqlSettings[SqlSettingConstants.SQLCOMPRESS] = SqlCompression;
                }
                if (boundParameters.ContainsKey("SqlChecksum"))
                {
                    sqlSettings[SqlSettingConstants.SQLCHECKSUM] = SqlChecksum;
                }
                if (boundParameters.ContainsKey("SqlServer"))
                {
                    sqlSettings[SqlSettingConstants.SQLSERVER] = SqlServer;
                }
                if (boundParameters.ContainsKey("Stripes"))
                {
                    sqlSettings[SqlSettingConstants.STRIPES] = Stripes.ToString();
                }
                if (boundParameters.ContainsKey("TimeFormat"))
                {
                    sqlSettings[SqlSettingConstants.TIMEFORMAT] = TimeFormat.ToString();
                }
                if (boundParameters.ContainsKey("UseAlwaysOnNode"))
                {
                    sqlSettings[SqlSettingConstants.USEALWAYSONNODE] = UseAlwaysOnNode;
                }
                if (boundParameters.ContainsKey("VeBackupNode"))
                {
                    sqlSettings[SqlSettingConstants.VEBACKUPNODENAME] = VeBackupNode;
                }

                // Used only for removals. It resolves to the context's file, or to the default SQL
                // config file when none was set.
                string fileConfig = string.IsNullOrEmpty(context.ConfigFile) ? Files.DpSqlCfgFile : context.ConfigFile;

                //call Task for each setting
                foreach (var opt in sqlSettings)
                {
                    // A null, empty or whitespace-only value means delete and skips the set
                    // command entirely. For example, a VEBACKUPNODENAME entry of " " removes that
                    // key from the file.
                    if (!string.IsNullOrWhiteSpace(opt.Value))
                    {
                        // A new two-element array is built for every option, so no argument from
                        // the previous command carries over.
                        context.Command = new string[] { "set", string.Empty };
                        // The second argument joins key and value with an equals sign. For
                        // example, Stripes 4 gives the STRIPES constant, "=", then "4".
                        context.Command[1] = string.Format("{0}={1}", opt.Key, opt.Value);
                        Tm.TraceInformation(Tm.TraceFm, string.Format("Context.Command -> {0} {1}", context.Command[0], context.Command[1]));
                        // The command is sent for one option at a time. Its outcome is then read
                        // from context.Status, which the same shared context carries.
                        cm.SetSqlCfgDataToCfgFile(context);

                        // Any non-zero return code is reported under InvalidResult for that option
                        // alone. The options already sent by earlier iterations stay written.
                        if (context.Status.RC != 0)
                        {
                            HandleErrorReporting(context, ErrorCategory.InvalidResult);
                        }
                    }
                    else
                    {
                        //the new empty value should delete the previous
                        DpCommon.RemoveOption(fileConfig, opt.Key.ToUpper());
                    }
                }

                // Reached only after every option has been processed, so the file read back
                // reflects this call's changes.
                if (Passthru.IsPresent)
                {
                    List<ISqlCfgItem> options = null;

                    SqlConfigFileUtils utilFile = new SqlConfigFileUtils();
                    // Resolves the same file the changes went to, with the same fallback to the
                    // default SQL config file.
                    string fileName = string.IsNullOrEmpty(context.ConfigFile) ? Files.DpSqlCfgFile : context.ConfigFile;
                    options = utilFile.Load(fileName);


                    // A null result means no configuration could be loaded. In that case nothing
                    // is written to the pipeline, even with -Passthru.
                    if (options != null) //there is a SqlConfig file
                    {
                        DpSqlConfig sqlOptionsTyp = new DpSqlConfig();
                        foreach (var item in options)
                        {
                            // Names are matched with IsSameValue, one known key per branch, and
                            // the first match wins. Items whose names match none of the keys are
                            // ignored, and options absent from the file leave their fields at the
                            // DpSqlConfig defaults.
                            if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.BACKUPDESTINATION)) sqlOptionsTyp.BACKUPDESTination = item.ConfigValue;
                            else
                                if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.BACKUPMETHOD)) sqlOptionsTyp.BACKUPMETHod = item.ConfigValue;
                            else
                                    if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.BUFFERS)) sqlOptionsTyp.BUFFers = item.ConfigValue;
                            else
                                        if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.BUFFERSIZE)) sqlOptionsTyp.BUFFERSIze = item.ConfigValue;
                            else
                                            if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.CAPACITYINFOINTERVAL)) sqlOptionsTyp.CAPACITYINFOINTerval = item.ConfigValue;
                            else
                                                if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.CAPACITYINFOLOCATION)) sqlOptionsTyp.CAPACITYINFOLOCation = item.ConfigValue;
                            else
                                                    if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.DATEFORMAT)) sqlOptionsTyp.DATEformat = item.ConfigValue;
                            else
                                                        if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.DIFFESTIMATE)) sqlOptionsTyp.DIFFESTimate = item.ConfigValue;
                            else
                                                            if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.FROMSERVER)) sqlOptionsTyp.FROMSQLserver = item.ConfigValue;
                            else
                                                                if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.LANGUAGE)) sqlOptionsTyp.LANGuage = item.ConfigValue;
                            else
                                                                    if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.LOCALDSMAGENTNODE)) sqlOptionsTyp.LOCALDSMAgentnode = item.ConfigValue;
                            else
                                                                        if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.LOGFILE)) sqlOptionsTyp.LOGFile = item.ConfigValue;
                            else
                                                                            if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.LOGPRUNE)) sqlOptionsTyp.LOGPrune = item.ConfigValue;
                            else
                                                                                if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.MOUNTWAITFORDATA)) sqlOptionsTyp.MOUNTWaitfordata = item.ConfigValue;
                            else
                                                                                    if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.NUMBERFORMAT)) sqlOptionsTyp.NUMBERformat = item.ConfigValue;
                            else
                                                                                        if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.REMOTEDSMAGENTNODE)) sqlOptionsTyp.REMOTEDSMAgentnode = item.ConfigValue;
                            else
                                                                                            if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLAUTHENTICATION)) sqlOptionsTyp.SQLAUTHentication = item.ConfigValue;
                            else
                                                                                                if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLBUFFERS)) sqlOptionsTyp.SQLBUFFers = item.ConfigValue;
                            else
                                                                                                    if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLBUFFERSIZE)) sqlOptionsTyp.SQLBUFFERSIze = item.ConfigValue;
                            else
                                                                                                        if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLCOMPRESS)) sqlOptionsTyp.SQLCOMPression = item.ConfigValue;
                            else
                                                                                                            if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLCHECKSUM)) sqlOptionsTyp.SQLCHECKSum = item.ConfigValue;
                            else
                                                                                                                if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLSERVER)) sqlOptionsTyp.SQLSERVer = item.ConfigValue;
                            else
                                                                                                                    if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.STRIPES)) sqlOptionsTyp.STRIPes = item.ConfigValue;
                            else
                                                                                                                        if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.TIMEFORMAT)) sqlOptionsTyp.TIMEformat = item.ConfigValue;
                            else
                                                                                                                            if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.IMPORTVSSSNAPSHOTSONLYWHENNEEDED)) sqlOptionsTyp.IMPORTVSSSNAPSHOTSONLYWhenneeded = item.ConfigValue;
                            else
                                                                                                                                if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.ALWAYSONNODE)) sqlOptionsTyp.ALWAYSONNode = item.ConfigValue;
                            else
                                                                                                                                    if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.USEALWAYSONNODE)) sqlOptionsTyp.USEALWAYSONnode = item.ConfigValue;
                            else
                                                                                                                                        if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.VEBACKUPNODENAME)) sqlOptionsTyp.VEBACKUPNode = item.ConfigValue;
                        }
                        // The second argument false writes the object as one item instead of
                        // enumerating it.
                        WriteObject(sqlOptionsTyp, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a failed load or a null context, is reported with the
                // ReadError category and an empty target. Because it is written rather than
                // thrown, the cmdlet goes on with the next pipeline record.
                WriteError(new ErrorRecord(ex, CmdletName, ErrorCategory.ReadError, ""));
            }
        }
    }
}
