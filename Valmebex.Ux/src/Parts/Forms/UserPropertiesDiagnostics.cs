/*
 * Drives a diagnostics property page that turns tracing on or off for the selected workload
 * (Exchange, SQL or FileSystem) and lists the files in the problem-determination folder in a grid.
 * GetDiagnosticModeAsync reads persisted settings into DiagnosticMode and the shared
 * _formTraceFlags. SetDiagnosticModeAsync writes trace flags to Settings.Default and to option
 * files through the static Set*Diagnostics* helpers, starts or ends live tracing through _dppd
 * when the server is controlled, and then re-reads the mode through SetActiveAsync. HandleControls
 * derives most toolbar states from DiagnosticMode, _mmcOnly, _isLocalNode, _poshAvailable and the
 * grid selection. InitializeFileList fills the file list, and the FileSystemWatcher handlers keep
 * it current.
 */
namespace Valmebex.Ux.Parts.Forms
{
    using Valmebex.Common;
    using static Valmebex.Common.Constants;
    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Model;
    using Valmebex.Ux.Properties;
    using Valmebex.Ux.Workloads.Common.Forms;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Security.Permissions;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using Dp.Client;

    public partial class UserPropertiesDiagnostics : FcmPropertiesUserControl
    {
        /// <summary>
        /// Set for the whole of SetDiagnosticModeAsync so that IsOkayToContinue skips validation
        /// while settings and option files are being rewritten.
        /// </summary>
        bool _refreshIsInProgress;
        /// <summary>
        /// Starts true and is cleared in the constructor only when the scope node is a remote
        /// computer. When false, Add Screenshot stays disabled, and the value is copied into
        /// _formTraceFlags on load.
        /// </summary>
        bool _isLocalNode = true;
        /// <summary>
        /// Assigned only for a remote node, so for the local node it is still null when passed to
        /// the _dppd start and end tracing calls.
        /// </summary>
        string _computerName;
        System.Management.Automation.PSCredential _psCredential;
        /// <summary>
        /// Resolved from the computer scope node in the constructor and handed to _dppd.
        /// </summary>
        IComputer _icomputer;

        /// <summary>
        /// Built in the constructor from the workload type and _icomputer. SetDiagnosticModeAsync
        /// uses it to check the agent state and to start or end tracing.
        /// </summary>
        DpProblemDetermination _dppd;
        /// <summary>
        /// Shared selection state. GetDiagnosticModeAsync refreshes MmcTracingSelected and
        /// DpTracingSelected from settings, and SetDiagnosticModeAsync reads all four selections to
        /// choose between the None, Normal and Complete helpers.
        /// </summary>
        FormTraceFlags _formTraceFlags = new FormTraceFlags();

        /// <summary>
        /// Set once on load from the PowerShell installation check. While false, HandleControls
        /// keeps the SQL database controls disabled and gives them the PowerShell-required tooltip.
        /// </summary>
        bool _poshAvailable;

        /// <summary>
        /// Bound to the grid through diagnosticFileInfoBindingSource on load. InitializeFileList
        /// refills it, and HandleFileChange adds or removes single entries.
        /// </summary>
        public FmBindingList<DiagnosticFileInfo> _diagnosticFileList = new FmBindingList<DiagnosticFileInfo>();

        /// <summary>
        /// None means tracing is off. In that state HandleControls enables Begin and disables End
        /// and Cancel; any other value reverses that.
        /// </summary>
        public FmDiagnosticMode DiagnosticMode;

        IContainer components;
        ErrorProvider errorProvider1;
        Panel panel2;
        DataGridView dataGridViewFileInfo;
        ToolStrip toolStrip3;
        ToolStripButton toolStripButtonAddScreenShot;
        ToolStripButton toolStripButtonCopyFiles;
        ToolStripButton toolStripButtonEmailFiles;
        ToolStripButton toolStripButtonViewFiles;
        ToolStripButton toolStripButtonDeleteFiles;
        ToolStrip toolStripSqlDbInfo;
        ToolStripLabel toolStripLabelSqlDatabase;
        ToolStripTextBox toolStripTextBoxDbName;
        ToolStripButton toolStripButtonAddDbInfo;
        StatusStrip statusStrip1;
        ToolStripStatusLabel toolStripStatusLabel1;
        ToolStrip toolStrip1;
        ToolStripButton toolStripButtonBegin;
        ToolStripButton toolStripButtonEnd;
        ToolStripButton toolStripButtonCancel;
        ToolStripSeparator toolStripSeparator2;
        ToolStripLabel toolStripLabel1;
        ToolStripButton toolStripButtonCustomSettings;
        Panel panel1;
        ToolStripSeparator toolStripSeparator1;
        FileSystemWatcher fileSystemWatcher1;
        BindingSource diagnosticFileInfoBindingSource;
        FolderBrowserDialog folderBrowserDialog1;
        ToolStripSeparator toolStripSeparator3;
        ToolStripProgressBar toolStripProgressBar1;
        DataGridViewTextBoxColumn nameDataGridViewTextBoxColumn;
        DataGridViewTextBoxColumn lengthDataGridViewTextBoxColumn;
        DataGridViewTextBoxColumn lastWriteTimeDataGridViewTextBoxColumn;
        ToolStripButton toolStripButtonSelectAll;
        ToolStripButton toolStripButtonNormal;
        ToolStripButton toolStripButtonComplete;
        ToolStripButton toolStripButtonCustom;

        /// <summary>
        /// When true, only the MMC option is offered: on load Complete, Custom and Custom Settings
        /// are hidden, HandleControls disables the mode buttons, and Normal is forced checked.
        /// </summary>
        bool _mmcOnly;
        public bool MmcOnly
        {
            get { return _mmcOnly; }
            set { _mmcOnly = value; }
        }


        #region UserPropertiesDiagnostics_Load

        void UserPropertiesDiagnostics_Load(object sender, EventArgs e)
        {
            try
            {
                // While IsInitialized is false, SetActiveAsync does not read the mode and
                // IsOkayToContinue does not validate.
                FmPropertyPage.IsInitialized = false;

                // Copies the workload type and locality into the shared trace flags before any
                // mode is read or written.
                _formTraceFlags.WorkloadType = FmPropertySheet.WorkloadType;
                _formTraceFlags.IsLocalNode = _isLocalNode;

                _diagnosticFileList.SortingEnabled = true;
                diagnosticFileInfoBindingSource.DataSource = _diagnosticFileList;

                SetModeButtons(DiagnosticMode);

                // The SQL database toolbar appears only for SQL and only outside
                // MMC-only mode.
                toolStripSqlDbInfo.Visible = !_mmcOnly && FmPropertySheet.WorkloadType == DpCommon.WorkloadType.SQL;

                // IsInstalled decides whether the SQL database name box and its Add button can
                // ever be enabled.
                var pwr = new fm.PowerShellSupport.PoShManager();
                _poshAvailable = pwr.IsInstalled;

                toolStripButtonBegin.ToolTipText = Valmebex.Resources.Messages.FmString.DiagBeginToolTip;
                toolStripButtonEnd.ToolTipText = Valmebex.Resources.Messages.FmString.DiagEndToolTip;
                toolStripButtonCancel.ToolTipText = Valmebex.Resources.Messages.FmString.DiagCancelToolTip;

                toolStripButtonNormal.ToolTipText = Valmebex.Resources.Messages.FmString.DiagNormalToolTip;
                toolStripButtonComplete.ToolTipText = Valmebex.Resources.Messages.FmString.DiagCompleteToolTip;
                toolStripButtonCustom.ToolTipText = Valmebex.Resources.Messages.FmString.DiagCustomToolTip;
                toolStripButtonCustomSettings.ToolTipText = Valmebex.Resources.Messages.FmString.DiagCustomSettingsToolTip;

                // In MMC-only mode the Normal button is reused as the MMC button, with new text
                // and tooltip. The else branch restores the normal text, so one control serves
                // both modes.
                if (MmcOnly)
                {
                    toolStripButtonComplete.Visible = false;
                    toolStripButtonCustom.Visible = false;
                    toolStripButtonCustomSettings.Visible = false;

                    toolStripButtonNormal.ToolTipText = Valmebex.Resources.Messages.FmString.DiagMmcToolTipMmcOnly;
                    toolStripButtonNormal.Text = Valmebex.Resources.Messages.FmString.MMC;
                }
                else
                {
                    toolStripButtonComplete.Visible = true;
                    toolStripButtonCustom.Visible = true;
                    toolStripButtonCustomSettings.Visible = true;

                    toolStripButtonNormal.ToolTipText = Valmebex.Resources.Messages.FmString.DiagNormalToolTip;
                    toolStripButtonNormal.Text = Valmebex.Resources.Messages.FmString.Normal;
                }

                // Runs last so the button states reflect DiagnosticMode and the visibility set
                // above. An exception in any earlier step is traced, and the steps after it are
                // skipped.
                HandleControls();
            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }
        }

        #endregion

        #region GetDiagnosticModeAsync

        /// <summary>
        /// Reads settings on a thread-pool thread. Returns TracingOn only when both the global
        /// TracingEnabled setting and the current workload's own enable setting are true; otherwise
        /// it returns None, including for any other workload type. As a side effect it refreshes
        /// MmcTracingSelected and DpTracingSelected in _formTraceFlags.
        /// </summary>
        async Task<FmDiagnosticMode> GetDiagnosticModeAsync()
        {
            var diagnosticMode = FmDiagnosticMode.None;

            // The holders carry values out of the background lambda. Only the MMC holder and the
            // one for the current workload are assigned there, so the checks after the await gate
            // on WasModified.
            var refDp = new Ref<string>();
            var refFs = new Ref<string>();
            var refSql = new Ref<string>();
            var refMmc = new Ref<string>();

            // Because of ConfigureAwait(false), the code after this await may continue on a
            // thread-pool thread rather than the UI thread.
            await Task.Run(() =>
                           {
                               refMmc.Value = Settings.Default.MmcTraceFlags;

                               switch (FmPropertySheet.WorkloadType)
                               {
                                   case DpCommon.WorkloadType.Exchange:
                                       // Null is coerced to empty here so the later
                                       // IsNullOrWhiteSpace test treats a missing setting as no DP
                                       // tracing.
                                       refDp.Value = Settings.Default.ExcTraceFlags ?? string.Empty;
                                       diagnosticMode = (Settings.Default.TracingEnabled && Settings.Default.ExcTraceEnableDp) ? FmDiagnosticMode.TracingOn : FmDiagnosticMode.None;
                                       break;
                                   case DpCommon.WorkloadType.SQL:
                                       refSql.Value = Settings.Default.SqlTraceFlags ?? string.Empty;
                                       diagnosticMode = (Settings.Default.TracingEnabled && Settings.Default.SqlTraceEnableDp) ? FmDiagnosticMode.TracingOn : FmDiagnosticMode.None;
                                       break;
                                   case DpCommon.WorkloadType.FileSystem:
                                       refFs.Value = Settings.Default.FsTraceFlags;
                                       diagnosticMode = (Settings.Default.TracingEnabled && Settings.Default.FsTraceEnableDp) ? FmDiagnosticMode.TracingOn : FmDiagnosticMode.None;
                                       break;
                               }
                           }).ConfigureAwait(false);

            // Only the text before the first double quote, or the whole value when there is none,
            // is parsed as an integer. For example, 3"log" gives quote = 1 and mmcFlag "3", which
            // converts to 3.
            if (refMmc.WasModified && !string.IsNullOrWhiteSpace(refMmc.Value))
            {
                var quote = refMmc.Value.IndexOf('"');
                var mmcFlag = quote > 0 ?
                    refMmc.Value.Substring(0, quote) :
                    refMmc.Value;
                // True only if every bit of EFmMmcTraceFlag.Diagnostics is set in the parsed
                // value. A prefix that is not a valid integer makes Convert.ToInt32 throw
                // FormatException out of this method.
                _formTraceFlags.MmcTracingSelected = (EFmMmcTraceFlag.Diagnostics == (EFmMmcTraceFlag.Diagnostics & (EFmMmcTraceFlag)Convert.ToInt32(mmcFlag)));
            }

            // DpTracingSelected changes only when the workload's flag setting was read: a
            // non-blank flag string means DP tracing is selected, and an empty or blank one means
            // it is not.
            switch (FmPropertySheet.WorkloadType)
            {
                case DpCommon.WorkloadType.Exchange:
                    if (refDp.WasModified)
                    {
                        _formTraceFlags.DpTracingSelected = !string.IsNullOrWhiteSpace(refDp.Value);
                    }
                    break;
                case DpCommon.WorkloadType.SQL:
                    if (refSql.WasModified)
                    {
                        _formTraceFlags.DpTracingSelected = !string.IsNullOrWhiteSpace(refSql.Value);
                    }
                    break;
                case DpCommon.WorkloadType.FileSystem:
                    if (refFs.WasModified)
                    {
                        _formTraceFlags.DpTracingSelected = !string.IsNullOrWhiteSpace(refFs.Value);
                    }
                    break;
            }

            return diagnosticMode;
        }

        #endregion

        #region SetDiagnosticModeAsync

        /// <summary>
        /// Applies diagnosticsMode. TracingOn writes the trace flags for the current workload and
        /// configures its option files, while any other mode clears the flags for all three
        /// workloads. When the server is controlled it then starts or ends live tracing, and
        /// finally it re-reads the mode through SetActiveAsync. Exceptions are traced, not
        /// rethrown. saveCustomSettings adds a second settings save after the agent flags are
        /// filled in.
        /// </summary>
        async Task SetDiagnosticModeAsync(FmDiagnosticMode diagnosticsMode, bool saveCustomSettings)
        {
            // Cleared only after the try/catch, so the flag is reset even when a step throws.
            _refreshIsInProgress = true;

            try
            {
                var isControlled = await ControlManager.IsServerUnderControlAsync(_dppd, false);

                // For FileSystem, whether live tracing is started or ended depends only on the
                // agent's running state, which replaces the control check.
                if (FmPropertySheet.WorkloadType == DpCommon.WorkloadType.FileSystem)
                {
                    var agentState = await _dppd.GetAgentStateInfoAsync();
                    isControlled = agentState.IsRunning;
                }

                // The settings writes, option-file writes and _dppd calls run on a thread-pool
                // thread. The continuation that calls SetActiveAsync resumes on the captured
                // context.
                await Task.Run(() =>
                {
                    // Applies only once the page is initialized. A TracingOn request with none of
                    // MMC, DP or agent tracing selected falls back to selecting all four options
                    // and overwrites McapiTraceFlags; the condition does not look at
                    // ApiTracingSelected.
                    if (FmDiagnosticMode.TracingOn == diagnosticsMode &&
                        FmPropertyPage.IsInitialized && _formTraceFlags.MmcTracingSelected == false &&
                        _formTraceFlags.DpTracingSelected == false && _formTraceFlags.AgentTracingSelected == false)
                    {
                        // At least one option must be selected
                        _formTraceFlags.MmcTracingSelected = true;
                        _formTraceFlags.DpTracingSelected = true;

                        // True for each workload this method handles; for any other type, agent
                        // tracing is left unselected.
                        if (FmPropertySheet.WorkloadType == DpCommon.WorkloadType.Exchange || FmPropertySheet.WorkloadType == DpCommon.WorkloadType.SQL || FmPropertySheet.WorkloadType == DpCommon.WorkloadType.FileSystem)
                        {
                            _formTraceFlags.AgentTracingSelected = true;
                        }

                        _formTraceFlags.ApiTracingSelected = true;
                        Settings.Default.McapiTraceFlags = "~0x006"; // Control APis off
                    }

                    switch (diagnosticsMode)
                    {
                        case FmDiagnosticMode.TracingOn:
                            switch (FmPropertySheet.WorkloadType)
                            {
                                case DpCommon.WorkloadType.Exchange:
                                    // The flags are written and saved first, and the helper chosen
                                    // below reads them back from Settings.Default, so the value
                                    // written here is what reaches the option file.
                                    Settings.Default.ExcTraceFlags = _formTraceFlags.DpTracingSelected ? "0x923" : string.Empty; // Performance + Data + Errors + MS API
                                    Settings.Default.SqlTraceFlags = string.Empty;
                                    Settings.Default.FsTraceFlags = string.Empty;
                                    Settings.Default.Save();

                                    if (_formTraceFlags.DpTracingSelected)
                                    {
                                        // Agent flags keep any non-blank existing value;
                                        // SetTraceFlags replaces only a blank one with this
                                        // default.
                                        Settings.Default.AgtTraceFlags = SetTraceFlags(Settings.Default.AgtTraceFlags, "0x6000000");
                                    }

                                    if (saveCustomSettings)
                                    {
                                        Settings.Default.Save();
                                    }

                                    // DP, API and agent all selected gives Complete, which sets
                                    // both the Exchange option file and the VSS requestor file. DP
                                    // and API without agent gives Normal, which sets the Exchange
                                    // file only. DP unselected gives None. With DP selected but
                                    // API not, no helper runs and the option files stay as they
                                    // were.
                                    if (_formTraceFlags.DpTracingSelected)
                                    {
                                        if (_formTraceFlags.ApiTracingSelected)
                                        {
                                            if (_formTraceFlags.AgentTracingSelected)
                                            {
                                                ExcSetDiagnosticsComplete(Settings.Default.ExcTraceFlags, Settings.Default.McapiTraceFlags, Settings.Default.AgtTraceFlags);
                                            }
                                            else
                                            {
                                                ExcSetDiagnosticsNormal(Settings.Default.ExcTraceFlags, Settings.Default.McapiTraceFlags);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ExcSetDiagnosticsNone();
                                    }
                                    break;

                                case DpCommon.WorkloadType.SQL:
                                    // SQL uses its own DP default and a different agent default
                                    // from Exchange and FileSystem. Helper selection follows the
                                    // same DP, API and agent rules, using the SQL option file.
                                    Settings.Default.SqlTraceFlags = _formTraceFlags.DpTracingSelected ? "0xc23" : string.Empty; // Performance + Errors + MS API + SQL Audit API
                                    Settings.Default.ExcTraceFlags = string.Empty;
                                    Settings.Default.Save();

                                    if (_formTraceFlags.DpTracingSelected)
                                    {
                                        Settings.Default.AgtTraceFlags = SetTraceFlags(Settings.Default.AgtTraceFlags, "0x6100000");
                                    }

                                    if (saveCustomSettings)
                                    {
                                        Settings.Default.Save();
                                    }

                                    if (_formTraceFlags.DpTracingSelected)
                                    {
                                        if (_formTraceFlags.ApiTracingSelected)
                                        {
                                            if (_formTraceFlags.AgentTracingSelected)
                                            {
                                                SqlSetDiagnosticsComplete(Settings.Default.SqlTraceFlags, Settings.Default.McapiTraceFlags, Settings.Default.AgtTraceFlags);
                                            }
                                            else
                                            {
                                                SqlSetDiagnosticsNormal(Settings.Default.SqlTraceFlags, Settings.Default.McapiTraceFlags);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        SqlSetDiagnosticsNone();
                                    }
                                    break;

                                case DpCommon.WorkloadType.FileSystem:
                                    // Helper selection follows the same DP, API and agent rules as
                                    // the Exchange branch, using the FileSystem option file.
                                    Settings.Default.FsTraceFlags = _formTraceFlags.DpTracingSelected ? "0xc23" : string.Empty; // Performance + Errors + MS API + FS Audit API
                                    Settings.Default.Save();

                                    if (_formTraceFlags.DpTracingSelected)
                                    {
                                        Settings.Default.AgtTraceFlags = SetTraceFlags(Settings.Default.AgtTraceFlags, "0x6000000");
                                    }
                                    if (saveCustomSettings)
                                    {
                                        Settings.Default.Save();
                                    }

                                    if (_formTraceFlags.DpTracingSelected)
                                    {
                                        if (_formTraceFlags.ApiTracingSelected)
                                        {
                                            if (_formTraceFlags.AgentTracingSelected)
                                            {
                                                FsSetDiagnosticsComplete(Settings.Default.FsTraceFlags, Settings.Default.McapiTraceFlags, Settings.Default.AgtTraceFlags);
                                            }
                                            else
                                            {
                                                FsSetDiagnosticsNormal(Settings.Default.FsTraceFlags, Settings.Default.McapiTraceFlags);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        FsSetDiagnosticsNone();
                                    }
                                    break;
                            }

                            // Called once per TracingOn request, after whichever workload branch
                            // ran, with the computer and log-file scope nodes and the node's
                            // locality.
                            ControlManager.RefreshAgentAndMmc(FmPropertySheet.MyComputerScopeNode, FmPropertySheet.LogFilesScopeNode, FmPropertySheet.WorkloadType, _isLocalNode);
                            break;

                        // Any mode other than TracingOn turns tracing off for every workload at
                        // once, not just the current one. Flags and TracingEnabled are cleared and
                        // saved, then each None helper removes the trace options from its option
                        // file and from the VSS requestor file.
                        default:
                            Settings.Default.SqlTraceFlags = string.Empty;
                            Settings.Default.ExcTraceFlags = string.Empty;
                            Settings.Default.FsTraceFlags = string.Empty;
                            Settings.Default.TracingEnabled = false;
                            Settings.Default.Save();
                            SqlSetDiagnosticsNone();
                            ExcSetDiagnosticsNone();
                            FsSetDiagnosticsNone();
                            break;
                    }

                    // Live tracing is started or ended only when the server is controlled (or, for
                    // FileSystem, when the agent is running). Otherwise only the settings and
                    // option files change.
                    if (isControlled)
                    {
                        _dppd.ReInitialize();

                        switch (diagnosticsMode)
                        {
                            case FmDiagnosticMode.TracingOn:
                                // DP and agent tracing start independently, each gated by its own
                                // selection flag, whereas ending always stops both.
                                if (_formTraceFlags.DpTracingSelected)
                                {
                                    _dppd.StartTracing(_computerName);
                                }

                                if (_formTraceFlags.AgentTracingSelected)
                                {
                                    _dppd.StartAgentTracing(FmPropertySheet.WorkloadType, _computerName);
                                }
                                break;

                            default:
                                _dppd.EndTracing(_computerName);
                                _dppd.EndAgentTracing(FmPropertySheet.WorkloadType, _computerName);
                                break;
                        }
                    }

                    GetDiagnosticModeAsync();
                });

                // Re-reads the persisted settings so that DiagnosticMode, the mode buttons and the
                // control states reflect what was just written.
                await SetActiveAsync();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            _refreshIsInProgress = false;
        }

        #endregion

        #region Set trace flags methods

        /// <summary>
        /// Returns the default only when the current flags are null, empty or whitespace. For
        /// example, null or "  " with default "0x6000000" returns "0x6000000", while "0x10" comes
        /// back unchanged.
        /// </summary>
        static string SetTraceFlags(string traceFlags, string defaultFlags)
        {
            if (string.IsNullOrWhiteSpace(traceFlags))
            {
                return defaultFlags;
            }

            return traceFlags;
        }

        /// <summary>
        /// Each workload has three static helpers of the same shape. None clears the workload's
        /// enable and flag settings and removes the TRACEFIle and TRACEFLags options. Normal sets
        /// those options in the workload's option file and removes them from the VSS requestor
        /// file. Complete also sets them in the requestor file. None of the helpers saves
        /// Settings.Default.
        /// </summary>
        static void ExcSetDiagnosticsNone()
        {
            // TracingEnabled is shared by all workloads, so clearing one workload's tracing here
            // also switches off the global flag.
            Settings.Default.TracingEnabled = false;
            Settings.Default.ExcTraceEnableDp = false;
            Settings.Default.ExcTraceFlags = string.Empty;

            DpCommon.RemoveOption(Files.DpExchangeOptFile, "TRACEFIle");
            DpCommon.RemoveOption(Files.DpExchangeOptFile, "TRACEFLags");
            // The VSS requestor file is shared by all three workloads, so a None or Normal call
            // for one workload also removes requestor options set by another workload's Complete
            // call.
            DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
            DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
        }

        static void ExcSetDiagnosticsNormal(string excTraceFlags, string apiTraceFlags)
        {
            Settings.Default.TracingEnabled = true;
            Settings.Default.ExcTraceEnableDp = true;
            Settings.Default.ExcTraceFlags = excTraceFlags;

            // The trace file path is quoted before being written as the TRACEFIle value, while the
            // flags are written exactly as given.
            DpCommon.SetOption(Files.DpExchangeOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileExcAPI));
            DpCommon.SetOption(Files.DpExchangeOptFile, "TRACEFLags", apiTraceFlags);
            DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
            DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
        }

        static void ExcSetDiagnosticsComplete(string excTraceFlags, string apiTraceFlags, string agentTraceFlags)
        {
            Settings.Default.TracingEnabled = true;
            Settings.Default.ExcTraceEnableDp = true;
            Settings.Default.ExcTraceFlags = excTraceFlags;

            DpCommon.SetOption(Files.DpExchangeOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileExcAPI));
            DpCommon.SetOption(Files.DpExchangeOptFile, "TRACEFLags", apiTraceFlags);
            // Complete adds agent-side tracing by pointing the requestor file at the agent trace
            // file, with the agent flags passed in.
            DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileAgent));
            DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFLags", agentTraceFlags);
        }
        
        /// <summary>
        /// Same pattern as the Exchange helpers, using DpSqlOptFile, the SQL enable and flag
        /// settings, and the SQL API trace file.
        /// </summary>
        static void SqlSetDiagnosticsNone()
        {
            Settings.Default.TracingEnabled = false;
            Settings.Default.SqlTraceEnableDp = false;
            Settings.Default.SqlTraceFlags = string.Empty;

            DpCommon.RemoveOption(Files.DpSqlOptFile, "TRACEFIle");
            DpCommon.RemoveOption(Files.DpSqlOptFile, "TRACEFLags");
            DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
            DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
        }

        static void SqlSetDiagnosticsNormal(string sqlTraceFlags, string apiTraceFlags)
        {
            Settings.Default.TracingEnabled = true;
            Settings.Default.SqlTraceEnableDp = true;
            Settings.Default.SqlTraceFlags = sqlTraceFlags;

            DpCommon.SetOption(Files.DpSqlOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileSqlAPI));
            DpCommon.SetOption(Files.DpSqlOptFile, "TRACEFLags", apiTraceFlags);
            DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
            DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
        }

        static void SqlSetDiagnosticsComplete(string sqlTraceFlags, string apiTraceFlags, string agentTraceFlags)
        {
            Settings.Default.TracingEnabled = true;
            Settings.Default.SqlTraceEnableDp = true;
            Settings.Default.SqlTraceFlags = sqlTraceFlags;

            DpCommon.SetOption(Files.DpSqlOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileSqlAPI));
            DpCommon.SetOption(Files.DpSqlOptFile, "TRACEFLags", apiTraceFlags);
            DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileAgent));
            DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFLags", agentTraceFlags);
        }
        /// <summary>
        /// Same pattern as the Exchange helpers, using DpFileSystemOptFile, the FileSystem enable
        /// and flag settings, and the FileSystem API trace file.
        /// </summary>
        static void FsSetDiagnosticsNone()
        {
            Settings.Default.TracingEnabled = false;
            Settings.Default.FsTraceEnableDp = false;
            Settings.Default.FsTraceFlags = string.Empty;

            DpCommon.RemoveOption(Files.DpFileSystemOptFile, "TRACEFIle");
            DpCommon.RemoveOption(Files.DpFileSystemOptFile, "TRACEFLags");
            DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
            DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
        }

        static void FsSetDiagnosticsNormal(string fsTraceFlags, string apiTraceFlags)
        {
            Settings.Default.TracingEnabled = true;
            Settings.Default.FsTraceEnableDp = true;
            Settings.Default.FsTraceFlags = fsTraceFlags;

            DpCommon.SetOption(Files.DpFileSystemOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileFsAPI));
            DpCommon.SetOption(Files.DpFileSystemOptFile, "TRACEFLags", apiTraceFlags);
            DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFIle");
            DpCommon.RemoveOption(Files.VssRequestorOptFile, "TRACEFLags");
        }

        static void FsSetDiagnosticsComplete(string fsTraceFlags, string apiTraceFlags, string agentTraceFlags)
        {
            Settings.Default.TracingEnabled = true;
            Settings.Default.FsTraceEnableDp = true;
            Settings.Default.FsTraceFlags = fsTraceFlags;

            DpCommon.SetOption(Files.DpFileSystemOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileFsAPI));
            DpCommon.SetOption(Files.DpFileSystemOptFile, "TRACEFLags", apiTraceFlags);
            DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFIle", StringUtils.Quoted(Files.TraceFileAgent));
            DpCommon.SetOption(Files.VssRequestorOptFile, "TRACEFLags", agentTraceFlags);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Reads the credential and computer name only when the scope node is a remote computer; a
        /// null or local scope node leaves _isLocalNode true. _icomputer and _dppd are created
        /// before InitializeComponent, and NlsAdjustments runs after it because it changes the
        /// buttons InitializeComponent creates.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand)]
        public UserPropertiesDiagnostics(FormProperties sheet)
            : base(sheet)
        {
            //--------------------------------------------------------------------
            // Retrieve variables from the parent property sheet.

            if (FmPropertySheet.MyComputerScopeNode != null &&
                !FmPropertySheet.MyComputerScopeNode.IsLocalComputerNode)
            {
                _psCredential = Root.ScopeNodeManager.GetCredential(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                _computerName = Root.ScopeNodeManager.GetComputerName(FmPropertySheet.MyComputerScopeNode.NodeInstanceId);
                _isLocalNode = false;
            }
            //--------------------------------------------------------------------

            _icomputer = Root.ScopeNodeManager.GetIComputer(FmPropertySheet.MyComputerScopeNode);
            _dppd = new DpProblemDetermination(FmPropertySheet.WorkloadType, _icomputer);

            InitializeComponent();

            NlsAdjustments();
        }

        /// <summary>
        /// The message is logged only when it is a string; any other object becomes null through
        /// the as cast.
        /// </summary>
        public void TraceCallback(object message)
        {
            Tm.TraceInformation(Tm.TraceFm, message as string);
        }

        /// <summary>
        /// For French, German and Japanese UI languages, the listed toolbar buttons show only their
        /// images and hide their text. Other languages keep their existing display style.
        /// </summary>
        void NlsAdjustments()
        {
            var language = I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();

            if (language.Equals("fra") || language.Equals("deu") || language.Equals("jpn"))
            {
                toolStripButtonBegin.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStripButtonEnd.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStripButtonCancel.DisplayStyle = ToolStripItemDisplayStyle.Image;

                toolStripButtonAddScreenShot.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStripButtonSelectAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStripButtonCopyFiles.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStripButtonEmailFiles.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStripButtonViewFiles.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStripButtonDeleteFiles.DisplayStyle = ToolStripItemDisplayStyle.Image;

                toolStripButtonAddDbInfo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            }
        }

        #endregion

        #region Toolbar buttons

        #region HandleControls

        /// <summary>
        /// Begin is enabled only while the mode is None, and End and Cancel only while it is not.
        /// Most later states derive from Begin's enabled flag, so it must be set first. Example:
        /// with tracing on and a local node, Begin is disabled, so Add Screenshot is enabled unless
        /// the screenshot form is already displayed.
        /// </summary>
        void HandleControls()
        {
            toolStripButtonBegin.Enabled = (FmDiagnosticMode.None == DiagnosticMode);
            toolStripButtonEnd.Enabled = !(FmDiagnosticMode.None == DiagnosticMode);
            toolStripButtonCancel.Enabled = !(FmDiagnosticMode.None == DiagnosticMode);

            // The mode buttons are usable only while tracing is off and not in MMC-only mode.
            // Custom Settings additionally requires the Custom button to be checked.
            toolStripButtonNormal.Enabled = (toolStripButtonBegin.Enabled && !_mmcOnly);
            toolStripButtonComplete.Enabled = (toolStripButtonBegin.Enabled && !_mmcOnly);
            toolStripButtonCustom.Enabled = (toolStripButtonBegin.Enabled && !_mmcOnly);
            toolStripButtonCustomSettings.Enabled = ((toolStripButtonBegin.Enabled && toolStripButtonCustom.Checked) && !_mmcOnly);

            if (_mmcOnly)
            {
                toolStripButtonNormal.Checked = true;
            }

            if (_isLocalNode)
            {
                toolStripButtonAddScreenShot.Enabled = !toolStripButtonBegin.Enabled && !FormScreenShot.IsDisplayed;
            }
            else
            {
                toolStripButtonAddScreenShot.Enabled = false;
            }

            // Copy, Email and Delete need at least one selected row, View needs exactly one, and
            // Select All needs the grid to have any row.
            toolStripButtonCopyFiles.Enabled = dataGridViewFileInfo.SelectedRows.Count > 0;
            toolStripButtonEmailFiles.Enabled = dataGridViewFileInfo.SelectedRows.Count > 0;
            toolStripButtonViewFiles.Enabled = (1 == dataGridViewFileInfo.SelectedRows.Count);
            toolStripButtonDeleteFiles.Enabled = dataGridViewFileInfo.SelectedRows.Count > 0;
            toolStripButtonSelectAll.Enabled = dataGridViewFileInfo.Rows.Count > 0;

            // Without PowerShell, the SQL database controls stay disabled whatever the mode, and
            // all three show the PowerShell-required tooltip.
            if (!_poshAvailable)
            {
                toolStripButtonAddDbInfo.Enabled = false;

                toolStripTextBoxDbName.Enabled = false;
                toolStripLabelSqlDatabase.Enabled = false;
                
                toolStripButtonAddDbInfo.ToolTipText = Valmebex.Resources.Messages.FmString.PowerShellRequired;

                toolStripTextBoxDbName.ToolTipText = Valmebex.Resources.Messages.FmString.PowerShellRequired;
                toolStripLabelSqlDatabase.ToolTipText = Valmebex.Resources.Messages.FmString.PowerShellRequired;
            }
            else
            {
                // The database name box is usable only while tracing is on. Add also needs a name
                // that is non-blank after trimming.
                toolStripLabelSqlDatabase.Enabled = !toolStripButtonBegin.Enabled;
                toolStripTextBoxDbName.Enabled = !toolStripButtonBegin.Enabled;
                toolStripButtonAddDbInfo.Enabled = ((toolStripTextBoxDbName.Text.Trim().Length > 0) && !toolStripButtonBegin.Enabled);

                // Each tooltip copies its control's text with the & mnemonic markers removed, so
                // "&Add" becomes "Add". For the text box, this is the database name typed into it.
                toolStripButtonAddDbInfo.ToolTipText = toolStripButtonAddDbInfo.Text.Replace("&", "");
                toolStripTextBoxDbName.ToolTipText = toolStripTextBoxDbName.Text.Replace("&", "");
                toolStripLabelSqlDatabase.ToolTipText = toolStripLabelSqlDatabase.Text.Replace("&", "");
            }

            toolStripStatusLabel1.Text = GetStatusMessage();
        }

        #endregion

        #region AtLeastOneCustomTracingOptionIsSet

        /// <summary>
        /// True when any of the four tracing selections is set, and false when _formTraceFlags is
        /// null.
        /// </summary>
        bool AtLeastOneCustomTracingOptionIsSet()
        {
            var result = false;
            if (_formTraceFlags != null)
            {
                result = _formTraceFlags.MmcTracingSelected ||
                       _formTraceFlags.DpTracingSelected ||
                       _formTraceFlags.AgentTracingSelected ||
                       _formTraceFlags.ApiTracingSelected;
            }

            return result;
        }

        #endregion

        #region GetStatusMessage

        /// <summary>
        /// Formats the selected and total row counts with "n0", so 1234 becomes "1,234" under an
        /// English culture. Returns an empty string if the grid or its collections are null or if
        /// formatting throws.
        /// </summary>
        string GetStatusMessage()
        {
            var message = string.Empty;

            try
            {
                if (dataGridViewFileInfo != null &&
                    dataGridViewFileInfo.SelectedRows != null &&
                    dataGridViewFileInfo.Rows != null)
                {
                    message = string.Format(Valmebex.Resources.Messages.FmString.NumOfTotalSelected, dataGridViewFileInfo.SelectedRows.Count.ToString("n0"), dataGridViewFileInfo.Rows.Count.ToString("n0"));
                }
            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }

            return message;
        }

        #endregion

        #endregion

        #region SetActiveAsync

        /// <summary>
        /// Each activation resets the sheet caption and size. The mode is re-read from settings
        /// only once the page is initialized, and then the mode buttons and control states are
        /// refreshed. There is no try/catch here, so exceptions from GetDiagnosticModeAsync reach
        /// the caller.
        /// </summary>
        public override async Task SetActiveAsync()
        {
            FmPropertySheet.Text = FmPropertySheet.MyComputerScopeNode.DisplayName + " " + Valmebex.Resources.Messages.FmString.Properties;
            FmPropertySheet.Height = Valmebex.Common.Constants.FmFormSize.Height;
            FmPropertySheet.Width = Valmebex.Common.Constants.FmFormSize.Width;

            if (FmPropertyPage.IsInitialized)
            {
                DiagnosticMode = await GetDiagnosticModeAsync();

                SetModeButtons(DiagnosticMode);
                HandleControls();
            }
        }

        #endregion

        #region InitializePageAsync

        #pragma warning disable 1998
        /// <summary>
        /// Refills the file list and reports FmPropertyPage.IsInitialized as it stands afterwards;
        /// the initial true is always replaced.
        /// </summary>
        async Task<bool> InitializePageAsync()
        #pragma warning restore 1998
        {
            var isInitialized = true;

            InitializeFileList();
            isInitialized = FmPropertyPage.IsInitialized;

            return isInitialized;
        }

        #endregion

        #region InitializeFileList

        /// <summary>
        /// Clears the list first so repeated calls do not duplicate entries. Only files directly in
        /// the folder are listed, and Length is stored in kilobytes, so 1536 bytes gives 1.5. A
        /// missing folder makes GetFiles throw DirectoryNotFoundException to the caller.
        /// </summary>
        void InitializeFileList()
        {
            _diagnosticFileList.Clear();

            var directoryInfo = new DirectoryInfo(Folders.FmSnapinProblemDeterminationFolder);
            var fileInfos = directoryInfo.GetFiles("*.*");
            foreach (var fileInfo in fileInfos)
            {
                _diagnosticFileList.Add(new DiagnosticFileInfo
                {
                    Name = fileInfo.Name,
                    FullName = fileInfo.FullName,
                    Length = fileInfo.Length / 1024.0,
                    LastWriteTime = fileInfo.LastWriteTime
                });
            }
        }

        #endregion

        #region EnableFileSystemWatcher

        /// <summary>
        /// Configures the watcher on a thread-pool thread for the same folder the list was filled
        /// from, excluding subdirectories. Only Created, Deleted and Renamed are wired here. Each
        /// call adds another set of subscriptions, and each DisableFileSystemWatcher call removes
        /// one set.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand)]
        async Task EnableFileSystemWatcher()
        {
            await Task.Run(() =>
            {
                var directoryInfo = new DirectoryInfo(Folders.FmSnapinProblemDeterminationFolder);

                fileSystemWatcher1.Path = directoryInfo.FullName;
                fileSystemWatcher1.IncludeSubdirectories = false;
                fileSystemWatcher1.NotifyFilter = NotifyFilters.Attributes |
                                                  NotifyFilters.CreationTime |
                                                  NotifyFilters.DirectoryName |
                                                  NotifyFilters.FileName |
                                                  NotifyFilters.LastAccess |
                                                  NotifyFilters.LastWrite |
                                                  NotifyFilters.Security |
                                                  NotifyFilters.Size;

                fileSystemWatcher1.Created += OnCreatedOrDeleted;
                fileSystemWatcher1.Deleted += OnCreatedOrDeleted;
                fileSystemWatcher1.Renamed += OnRenamed;

                fileSystemWatcher1.EnableRaisingEvents = true;
            });
        }

        /// <summary>
        /// Clears the list and stops raising events before detaching the handlers. Any exception is
        /// traced and swallowed.
        /// </summary>
        void DisableFileSystemWatcher()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (_diagnosticFileList != null)
                {
                    _diagnosticFileList.Clear();
                }

                fileSystemWatcher1.EnableRaisingEvents = false;
                fileSystemWatcher1.Created -= OnCreatedOrDeleted;
                fileSystemWatcher1.Deleted -= OnCreatedOrDeleted;
                fileSystemWatcher1.Renamed -= OnRenamed;
            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }

            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// After the list changes, the status label is refreshed so that its total count stays in
        /// step.
        /// </summary>
        void OnCreatedOrDeleted(object sender, FileSystemEventArgs e)
        {
            HandleFileChange(e.FullPath, e.ChangeType.ToString());
            toolStripStatusLabel1.Text = GetStatusMessage();
        }

        /// <summary>
        /// The change type here is "Renamed", which HandleFileChange does not match. A rename is
        /// therefore only traced: the list keeps its old entry and the status label is not
        /// refreshed.
        /// </summary>
        void OnRenamed(object sender, RenamedEventArgs e)
        {
            HandleFileChange(e.FullPath, e.ChangeType.ToString());
        }

        /// <summary>
        /// Switches on the lowercased change-type name: "deleted" and "created" change the list,
        /// and anything else is only traced. Exceptions, such as an I/O error while reading a new
        /// file, are traced and swallowed.
        /// </summary>
        void HandleFileChange(string fullPath, string changeType)
        {
            try
            {
                Tm.TraceInformation(Tm.TraceFm, "Problem Determination File {0} was {1}", fullPath, changeType);

                switch (changeType.ToLowerInvariant())
                {
                    case "deleted":
                        // Matching entries are collected first and removed afterwards, because
                        // removing inside the first loop would change the list while it is being
                        // enumerated. Every entry whose full path matches, ignoring case, is
                        // removed.
                        var diagnosticFileInfoList = new List<DiagnosticFileInfo>();

                        foreach (var diagnosticFileInfo in _diagnosticFileList)
                        {
                            if (diagnosticFileInfo.FullName.Equals(fullPath, StringComparison.CurrentCultureIgnoreCase))
                            {
                                diagnosticFileInfoList.Add(diagnosticFileInfo);
                            }
                        }

                        foreach (var diagnosticFileInfo in diagnosticFileInfoList)
                        {
                            _diagnosticFileList.Remove(diagnosticFileInfo);
                        }

                        break;

                    case "created":
                        // File.Exists is false for directories and for files already gone, so
                        // directory creations and files deleted before this point are skipped.
                        if (File.Exists(fullPath))
                        {
                            var fileInfo = new FileInfo(fullPath);

                            var diagnosticFileInfo = new DiagnosticFileInfo
                            {
                                Name = fileInfo.Name,
                                FullName = fileInfo.FullName,
                                Length = fileInfo.Length / 1024.0,
                                LastWriteTime = fileInfo.LastWriteTime
                            };

                            // The duplicate check compares names only, ignoring case, so any entry
                            // with the same file name already in the list blocks the new one.
                            var alreadyInList = false;
                            foreach (var df in _diagnosticFileList)
                            {
                                if (df.Name.Equals(diagnosticFileInfo.Name, StringComparison.OrdinalIgnoreCase))
                                {
                                    alreadyInList = true;
                                    break;
                                }
                            }

                            if (!alreadyInList)
                            {
                                _diagnosticFileList.Add(diagnosticFileInfo);
                            }
                        }
                        break;

                    default:
                        // Cannot tell if file has changed ... skip it
                        break;
                }
            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }
        }

        #endregion

        #region IsOkayToContinue

        /// <summary>
        /// Returns true without validating while a refresh is running or before the page is
        /// initialized; otherwise it returns the result of ValidateParameters. If validation
        /// throws, the exception is traced and true is returned.
        /// </summary>
        public override bool IsOkayToContinue()
        {
            var isOkayToContinue = true;

            try
            {
                if (!_refreshIsInProgress && FmPropertyPage.IsInitialized)
                {
                    // Validate all parameters
                    isOkayToContinue = ValidateParameters();

                    if (isOkayToContinue)
                    {
                        switch (FmPropertySheet.WorkloadType)
                        {
                            case DpCommon.WorkloadType.SQL:
                                break;
                            case DpCommon.WorkloadType.FileSystem:
                                break;
                            case DpCommon.WorkloadType.Exchange:
                                break;

                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Tm.TraceException(Tm.TraceFm, exc);
            }

            return isOkayToContinue;
        }

        #endregion
    }
}
