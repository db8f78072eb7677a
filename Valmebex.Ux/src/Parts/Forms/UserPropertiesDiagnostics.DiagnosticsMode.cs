/*
 * Builds the controls of a diagnostics property page, watches a problem-determination folder for
 * file changes, and reads and writes the tracing settings that make up a diagnostics mode.
 * GetDiagnosticsModeAsync gathers DP, API, agent and MMC trace settings, from local settings and
 * option files on the local node or from one tracing-config call on a remote node. It then sorts
 * them into Normal, Full, Complete or Custom for the sheet's workload type.
 * UpdateDiagnosticsModeAsync can first post the option-file trace names back, then sends a fixed
 * set of trace switches for the chosen mode and updates the mode buttons. Remote calls share
 * _computerName and _psCredential, and _isLocalNode picks the source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Capability.Contracts.Common;
using Capability.Contracts.Exchange;
using Capability.Contracts.Mmc;
using Capability.Contracts.Sql;
using Capability.Manager.Exchange;
using Capability.Manager.Mmc;
using Capability.Manager.Sql;
using Dp.Client;
using Valmebex.Common;
using static Valmebex.Common.Constants;
using Valmebex.Models;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using Valmebex.Ux.Properties;

namespace Valmebex.Ux.Parts.Forms
{
    public partial class UserPropertiesDiagnostics : FcmPropertiesUserControl
    {
        // ------------------- WinForms -------------------
        // ------------------------------------------------

        private void InitializeComponent() 
        { 
            this.components = new System.ComponentModel.Container(); 
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Valmebex.Ux.Parts.Forms.UserPropertiesDiagnostics));
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.dataGridViewFileInfo = new System.Windows.Forms.DataGridView();
            this.nameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lengthDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lastWriteTimeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.diagnosticFileInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonAddScreenShot = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonSelectAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonCopyFiles = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonEmailFiles = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonViewFiles = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDeleteFiles = new System.Windows.Forms.ToolStripButton();
            this.toolStripSqlDbInfo = new System.Windows.Forms.ToolStrip();
            this.toolStripLabelSqlDatabase = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBoxDbName = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButtonAddDbInfo = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonBegin = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonEnd = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCancel = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonNormal = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonComplete = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCustom = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCustomSettings = new System.Windows.Forms.ToolStripButton();
            this.fileSystemWatcher1 = new System.IO.FileSystemWatcher();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFileInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.diagnosticFileInfoBindingSource)).BeginInit();
            this.toolStrip3.SuspendLayout();
            this.toolStripSqlDbInfo.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.dataGridViewFileInfo);
            this.panel2.Controls.Add(this.toolStrip3);
            this.panel2.Controls.Add(this.toolStripSqlDbInfo);
            this.panel2.Controls.Add(this.statusStrip1);
            this.panel2.Controls.Add(this.toolStrip1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // dataGridViewFileInfo
            // 
            this.dataGridViewFileInfo.AllowUserToAddRows = false;
            this.dataGridViewFileInfo.AllowUserToDeleteRows = false;
            this.dataGridViewFileInfo.AllowUserToResizeRows = false;
            this.dataGridViewFileInfo.AutoGenerateColumns = false;
            this.dataGridViewFileInfo.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewFileInfo.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridViewFileInfo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewFileInfo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameDataGridViewTextBoxColumn,
            this.lengthDataGridViewTextBoxColumn,
            this.lastWriteTimeDataGridViewTextBoxColumn});
            this.dataGridViewFileInfo.DataSource = this.diagnosticFileInfoBindingSource;
            resources.ApplyResources(this.dataGridViewFileInfo, "dataGridViewFileInfo");
            this.dataGridViewFileInfo.Name = "dataGridViewFileInfo";
            this.dataGridViewFileInfo.ReadOnly = true;
            this.dataGridViewFileInfo.RowHeadersVisible = false;
            this.dataGridViewFileInfo.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewFileInfo.CellFormatting += new DataGridViewCellFormattingEventHandler(this.dataGridViewFileInfo_CellFormatting);
            this.dataGridViewFileInfo.SelectionChanged += new EventHandler(this.dataGridViewFileInfo_SelectionChanged);
            this.dataGridViewFileInfo.DoubleClick += new EventHandler(this.buttonRetrieveOneFileAsync_Click);
            // 
            // nameDataGridViewTextBoxColumn
            // 
            this.nameDataGridViewTextBoxColumn.DataPropertyName = "Name";
            resources.ApplyResources(this.nameDataGridViewTextBoxColumn, "nameDataGridViewTextBoxColumn");
            this.nameDataGridViewTextBoxColumn.Name = "nameDataGridViewTextBoxColumn";
            this.nameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // lengthDataGridViewTextBoxColumn
            // 
            this.lengthDataGridViewTextBoxColumn.DataPropertyName = "Length";
            resources.ApplyResources(this.lengthDataGridViewTextBoxColumn, "lengthDataGridViewTextBoxColumn");
            this.lengthDataGridViewTextBoxColumn.Name = "lengthDataGridViewTextBoxColumn";
            this.lengthDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // lastWriteTimeDataGridViewTextBoxColumn
            // 
            this.lastWriteTimeDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.lastWriteTimeDataGridViewTextBoxColumn.DataPropertyName = "LastWriteTime";
            resources.ApplyResources(this.lastWriteTimeDataGridViewTextBoxColumn, "lastWriteTimeDataGridViewTextBoxColumn");
            this.lastWriteTimeDataGridViewTextBoxColumn.Name = "lastWriteTimeDataGridViewTextBoxColumn";
            this.lastWriteTimeDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // diagnosticFileInfoBindingSource
            // 
            this.diagnosticFileInfoBindingSource.DataSource = typeof(Dp.Client.DiagnosticFileInfo);
            // 
            // toolStrip3
            // 
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonAddScreenShot,
            this.toolStripSeparator1,
            this.toolStripButtonSelectAll,
            this.toolStripSeparator3,
            this.toolStripButtonCopyFiles,
            this.toolStripButtonEmailFiles,
            this.toolStripButtonViewFiles,
            this.toolStripButtonDeleteFiles});
            resources.ApplyResources(this.toolStrip3, "toolStrip3");
            this.toolStrip3.Name = "toolStrip3";
            // 
            // toolStripButtonAddScreenShot
            // 
            resources.ApplyResources(this.toolStripButtonAddScreenShot, "toolStripButtonAddScreenShot");
            this.toolStripButtonAddScreenShot.Name = "toolStripButtonAddScreenShot";
            this.toolStripButtonAddScreenShot.Click += new EventHandler(this.toolStripButtonAddScreenShot_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButtonSelectAll
            // 
            resources.ApplyResources(this.toolStripButtonSelectAll, "toolStripButtonSelectAll");
            this.toolStripButtonSelectAll.Name = "toolStripButtonSelectAll";
            this.toolStripButtonSelectAll.Click += new EventHandler(this.toolStripButtonSelectAll_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButtonCopyFiles
            // 
            resources.ApplyResources(this.toolStripButtonCopyFiles, "toolStripButtonCopyFiles");
            this.toolStripButtonCopyFiles.Name = "toolStripButtonCopyFiles";
            this.toolStripButtonCopyFiles.Click += new EventHandler((s, e) => this.CopyFileListAsync());
            // 
            // toolStripButtonEmailFiles
            // 
            resources.ApplyResources(this.toolStripButtonEmailFiles, "toolStripButtonEmailFiles");
            this.toolStripButtonEmailFiles.Name = "toolStripButtonEmailFiles";
            this.toolStripButtonEmailFiles.Click += new EventHandler((s, e) => this.SendFileListAsync());
            // 
            // toolStripButtonViewFiles
            // 
            resources.ApplyResources(this.toolStripButtonViewFiles, "toolStripButtonViewFiles");
            this.toolStripButtonViewFiles.Name = "toolStripButtonViewFiles";
            this.toolStripButtonViewFiles.Click += new EventHandler(this.buttonRetrieveSelectedAsync_Click);
            // 
            // toolStripButtonDeleteFiles
            // 
            resources.ApplyResources(this.toolStripButtonDeleteFiles, "toolStripButtonDeleteFiles");
            this.toolStripButtonDeleteFiles.Name = "toolStripButtonDeleteFiles";
            this.toolStripButtonDeleteFiles.Click += new EventHandler((s, e) => this.DeleteFileListAsync());
            // 
            // toolStripSqlDbInfo
            // 
            resources.ApplyResources(this.toolStripSqlDbInfo, "toolStripSqlDbInfo");
            this.toolStripSqlDbInfo.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelSqlDatabase,
            this.toolStripTextBoxDbName,
            this.toolStripButtonAddDbInfo});
            this.toolStripSqlDbInfo.Name = "toolStripSqlDbInfo";
            // 
            // toolStripLabelSqlDatabase
            // 
            resources.ApplyResources(this.toolStripLabelSqlDatabase, "toolStripLabelSqlDatabase");
            this.toolStripLabelSqlDatabase.Name = "toolStripLabelSqlDatabase";
            // 
            // toolStripTextBoxDbName
            // 
            this.toolStripTextBoxDbName.Name = "toolStripTextBoxDbName";
            resources.ApplyResources(this.toolStripTextBoxDbName, "toolStripTextBoxDbName");
            this.toolStripTextBoxDbName.TextChanged += new EventHandler(this.toolStripTextBoxDbName_TextChanged);
            // 
            // toolStripButtonAddDbInfo
            // 
            resources.ApplyResources(this.toolStripButtonAddDbInfo, "toolStripButtonAddDbInfo");
            this.toolStripButtonAddDbInfo.Name = "toolStripButtonAddDbInfo";
            this.toolStripButtonAddDbInfo.Click += new EventHandler(this.buttonFetchDbFileInfo_ClickAsync);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripProgressBar1});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.SizingGrip = false;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            this.toolStripStatusLabel1.Spring = true;
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            resources.ApplyResources(this.toolStripProgressBar1, "toolStripProgressBar1");
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonBegin,
            this.toolStripButtonEnd,
            this.toolStripButtonCancel,
            this.toolStripSeparator2,
            this.toolStripLabel1,
            this.toolStripButtonNormal,
            this.toolStripButtonComplete,
            this.toolStripButtonCustom,
            this.toolStripButtonCustomSettings});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonBegin
            // 
            resources.ApplyResources(this.toolStripButtonBegin, "toolStripButtonBegin");
            this.toolStripButtonBegin.Name = "toolStripButtonBegin";
            this.toolStripButtonBegin.Click += new EventHandler((s, e) => this.HandleAsyncButtonClicked(false));
            // 
            // toolStripButtonEnd
            // 
            resources.ApplyResources(this.toolStripButtonEnd, "toolStripButtonEnd");
            this.toolStripButtonEnd.Name = "toolStripButtonEnd";
            this.toolStripButtonEnd.Click += new EventHandler(this.BtnEndClick);
            // 
            // toolStripButtonCancel
            // 
            resources.ApplyResources(this.toolStripButtonCancel, "toolStripButtonCancel");
            this.toolStripButtonCancel.Name = "toolStripButtonCancel";
            this.toolStripButtonCancel.Click += new EventHandler(this.BtnCancelClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            // 
            // toolStripButtonNormal
            // 
            this.toolStripButtonNormal.CheckOnClick = true;
            this.toolStripButtonNormal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolStripButtonNormal, "toolStripButtonNormal");
            this.toolStripButtonNormal.Name = "toolStripButtonNormal";
            this.toolStripButtonNormal.Click += new EventHandler(this.toolStripButtonNormal_Click);
            // 
            // toolStripButtonComplete
            // 
            this.toolStripButtonComplete.CheckOnClick = true;
            this.toolStripButtonComplete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolStripButtonComplete, "toolStripButtonComplete");
            this.toolStripButtonComplete.Name = "toolStripButtonComplete";
            this.toolStripButtonComplete.Click += new EventHandler(this.toolStripButtonComplete_Click);
            // 
            // toolStripButtonCustom
            // 
            this.toolStripButtonCustom.CheckOnClick = true;
            this.toolStripButtonCustom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolStripButtonCustom, "toolStripButtonCustom");
            this.toolStripButtonCustom.Name = "toolStripButtonCustom";
            this.toolStripButtonCustom.Click += new EventHandler(this.toolStripButtonCustom_Click);
            // 
            // toolStripButtonCustomSettings
            // 
            this.toolStripButtonCustomSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonCustomSettings, "toolStripButtonCustomSettings");
            this.toolStripButtonCustomSettings.Name = "toolStripButtonCustomSettings";
            this.toolStripButtonCustomSettings.Click += new EventHandler(this.toolStripButtonCustomSettings_Click);
            // 
            // fileSystemWatcher1
            // 
            this.fileSystemWatcher1.EnableRaisingEvents = true;
            this.fileSystemWatcher1.SynchronizingObject = this;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "UserPropertiesDiagnostics";
            this.Load += new System.EventHandler(this.UserPropertiesDiagnostics_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFileInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.diagnosticFileInfoBindingSource)).EndInit();
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.toolStripSqlDbInfo.ResumeLayout(false);
            this.toolStripSqlDbInfo.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
            this.ResumeLayout(false);

        }

        // file event watcher to be used for monitoring dynamic directories with
        // wildcards.
        private void InitializeFileSystemWatcher()
        {
            // Any exception while configuring the watcher is traced and swallowed, so the page
            // still loads. This includes the Path setter rejecting a folder or share that does not
            // exist. In that case the watcher keeps its earlier settings.
            try {
                // The list is created only when absent, so calling this again keeps the files
                // already bound to the grid.
                if (_diagnosticFileList == null)
                    _diagnosticFileList = new FmBindingList<DiagnosticFileInfo>();
                // The local node watches its own folder; a remote node is watched through its
                // share. For example, computer SRV01 gives \\SRV01\FcmPdShare.
                if (_isLocalNode == true)
                    fileSystemWatcher1.Path = Folders.FmSnapinProblemDeterminationFolder;
                else
                    fileSystemWatcher1.Path = string.Format(@"\\{0}\{1}", _computerName, "FcmPdShare");

                // Only the top level of the folder is watched, and all file names match.
                fileSystemWatcher1.Filter = "*.*";
                fileSystemWatcher1.IncludeSubdirectories = false;
                // Handlers are added on every call rather than replaced. Because
                // SynchronizingObject is this control, they run on the UI thread and may touch the
                // grid directly.
                fileSystemWatcher1.Created += OnCreatedOrDeleted;
                fileSystemWatcher1.Deleted += OnCreatedOrDeleted;
                fileSystemWatcher1.Renamed += OnRenamed;
                // Raising is turned on again after Path and Filter change, so events follow the
                // new folder.
                fileSystemWatcher1.EnableRaisingEvents = true;
            }
            catch (Exception ex) {
                Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
            }
        }

        // ------------- Business Logic
        // -------------------------------------------------

        public async Task<FmDiagnosticMode> GetDiagnosticsModeAsync()
        {
            // default
            FmDiagnosticMode diagnosticMode = FmDiagnosticMode.Normal;

            // These defaults stand when a remote node returns no settings. For Exchange, SQL or
            // FileSystem, all false and null lead to Normal.
            bool excDpTrace = false;
            string exchTraceFile = null;
            bool sqlDpTrace = false;
            string sqlApiTraceFile = null;
            bool fsDpTrace = false;
            string fsApiTraceFile = null;
            bool mmcTrace = false;
            string agentTraceFile = null;

            // The local node reads application settings and option files directly; otherwise one
            // remote call supplies the same values.
            if (_isLocalNode)
            {
                // local node instrumentation values

                excDpTrace = Settings.Default.ExcTraceEnableDp;
                string excDpTraceFlags = Settings.Default.ExcTraceFlags;

                // Only the trace file names from the option files affect the result; the flags
                // read alongside them are not used in the mode decision.
                exchTraceFile = DpCommon.GetOption(Files.DpExchangeOptFile, "TRACEFIle");
                string exchTraceFlags = DpCommon.GetOption(Files.DpExchangeOptFile, "TRACEFLags");

                sqlDpTrace = Settings.Default.SqlTraceEnableDp;
                string sqlDpTraceFlags = Settings.Default.SqlTraceFlags;
                sqlApiTraceFile = DpCommon.GetOption(Files.DpSqlOptFile, "TRACEFIle");
                string sqlApiTraceFlags = DpCommon.GetOption(Files.DpSqlOptFile, "TRACEFLags");

                fsDpTrace = Settings.Default.FsTraceEnableDp;
                string fsDpTraceFlags = Settings.Default.FsTraceFlags;
                string fsApiTraceFlags = DpCommon.GetOption(Files.DpFileSystemOptFile, "TRACEFLags");
                fsApiTraceFile = DpCommon.GetOption(Files.DpFileSystemOptFile, "TRACEFIle");

                mmcTrace = Settings.Default.TracingEnabled;
                agentTraceFile = DpCommon.GetOption(Files.VssRequestorOptFile, "TRACEFIle");
                string agentTraceFlags = DpCommon.GetOption(Files.VssRequestorOptFile, "TRACEFLags");
            }
            else
            {
                // remote node instrumentation values

                CapabilityManagerMmcPS mmcPS = new CapabilityManagerMmcPS();
                // Trace output from the remote management calls is routed to this control's
                // callback.
                mmcPS.TraceMMC = TraceCallback;

                // The progress bar and the sheet's async-operation state wrap the remote call and
                // are reset below, whether or not settings came back.
                toolStripProgressBar1.Visible = true;
                FmPropertySheet.StartAsyncOperation(FmString.LoadingTracingConfigInfo);

                TraceSettings traceSettings = await mmcPS.GetTracingConfigAsync(_computerName, _psCredential);
                
                 // A null result leaves every switch at its default, so the mode falls out as
                 // Normal for Exchange, SQL, FileSystem and Mmc.
                 if (traceSettings != null)
                {
                    excDpTrace = traceSettings.ExcDpTraceEnabled;
                    var excDpTraceFlags = traceSettings.ExcDpTraceFlags;
                    exchTraceFile = traceSettings.ExchangeApiTraceFile;
                    var exchTraceFlags = traceSettings.ExchangeApiTraceFlags;

                    sqlDpTrace = traceSettings.SqlDpTraceEnabled;
                    var sqlDpTraceFlags = traceSettings.SqlDpTraceFlags;
                    sqlApiTraceFile = traceSettings.SqlApiTraceFile;
                    var sqlApiTraceFlags = traceSettings.SqlApiTraceFlags;

                    fsDpTrace = traceSettings.FsDpTraceEnabled;
                    var fsDpTraceFlags = traceSettings.FsDpTraceFlags;
                    fsApiTraceFile = traceSettings.FsApiTraceFile;
                    var fsApiTraceFlags = traceSettings.FsApiTraceFlags;

                    agentTraceFile = traceSettings.AgentTraceFile;
                    var agentTraceFlags = traceSettings.AgentTraceFlags;
                    mmcTrace = traceSettings.MmcTraceEnabled;
                }

                FmPropertySheet.EndAsyncOperation();
                toolStripProgressBar1.Visible = false;
            }

             // Dp, api, flags, filename of apis
            bool excDpTraceAndExTrace = !string.IsNullOrWhiteSpace(exchTraceFile);
            // An API or agent trace counts as on only when its file name is not null, empty or
            // whitespace. A value of only spaces therefore counts as off.
            bool sqlDpTraceAndSqlTrace = !string.IsNullOrWhiteSpace(sqlApiTraceFile);
            bool fsDpTraceAndFsTrace = !string.IsNullOrWhiteSpace(fsApiTraceFile);
            bool agentTraceAndApiTrace = !string.IsNullOrWhiteSpace(agentTraceFile);
            // decide which trace type we are
            switch (FmPropertySheet.WorkloadType)
            {
                // Worked example: DP on, trace file "x.trc", no agent file and MMC on gives Full.
                // Adding an agent file gives Complete. DP on with MMC off matches neither row and
                // gives Custom.
                case DpCommon.WorkloadType.Exchange:

                    // check instrumentation and values to get the trace mode
                    //
                    // Determine mode:
                    // normal
                    // if dp is false and NO trace file, NO agent trace, mmc false = normal
                    if (excDpTrace == false && excDpTraceAndExTrace == false && agentTraceAndApiTrace == false && mmcTrace == false)
                        diagnosticMode = FmDiagnosticMode.Normal;
                    // full , if dp true and trace true, no agent trace, mmc true = full
                    else if (excDpTrace && excDpTraceAndExTrace && agentTraceAndApiTrace == false && mmcTrace)
                        diagnosticMode = FmDiagnosticMode.Full;
                    // complete
                    // if dp true and trace true, with agent trace, and mmc = complete
                    else if (excDpTrace && excDpTraceAndExTrace && agentTraceAndApiTrace && mmcTrace)
                        diagnosticMode = FmDiagnosticMode.Complete;
                    // Anything else, assume custom
                    else
                        diagnosticMode = FmDiagnosticMode.Custom;
                    break;
                case DpCommon.WorkloadType.SQL:

                    // check instrumentation and values to get the trace mode
                    //
                    // Determine mode:
                    // normal
                    // if dp is false and NO trace file, NO agent trace, mmc false = normal
                    if (sqlDpTrace == false && sqlDpTraceAndSqlTrace == false && agentTraceAndApiTrace == false && mmcTrace == false)
                        diagnosticMode = FmDiagnosticMode.Normal;
                    // full , if dp true and trace true, no agent trace, mmc true = full
                    else if (sqlDpTrace && sqlDpTraceAndSqlTrace && agentTraceAndApiTrace == false && mmcTrace)
                        diagnosticMode = FmDiagnosticMode.Full;
                    // complete
                    // if dp true and trace true, with agent trace, and mmc = complete
                    else if (sqlDpTrace && sqlDpTraceAndSqlTrace && agentTraceAndApiTrace && mmcTrace)
                        diagnosticMode = FmDiagnosticMode.Complete;
                    // Anything else, assume custom
                    else
                        diagnosticMode = FmDiagnosticMode.Custom;

                    break;
                case DpCommon.WorkloadType.FileSystem:

                    // check instrumentation and values to get the trace mode
                    //
                    // Determine mode:
                    // normal
                    // if dp is false and NO trace file, NO agent trace, mmc false = normal
                    if (fsDpTrace == false && fsDpTraceAndFsTrace == false && agentTraceAndApiTrace == false && mmcTrace == false)
                        diagnosticMode = FmDiagnosticMode.Normal;
                    // full , if dp true and trace true, no agent trace, mmc true = full
                    else if (fsDpTrace && fsDpTraceAndFsTrace && agentTraceAndApiTrace == false && mmcTrace)
                        diagnosticMode = FmDiagnosticMode.Full;
                    // complete
                    // if dp true and trace true, with agent trace, and mmc = complete
                    else if (fsDpTrace && fsDpTraceAndFsTrace && agentTraceAndApiTrace && mmcTrace)
                        diagnosticMode = FmDiagnosticMode.Complete;
                    // Anything else, assume custom
                    else
                        diagnosticMode = FmDiagnosticMode.Custom;
                    break;
                case DpCommon.WorkloadType.Mmc:
                    // The MMC workload looks only at the MMC switch and never reports Complete or
                    // Custom.
                    diagnosticMode = mmcTrace ? FmDiagnosticMode.Full : FmDiagnosticMode.Normal;
                    break;
            }
            // A workload type outside the four cases keeps the Normal default.
            return diagnosticMode;
        }

        /// <summary>
        /// With saveCustomSettings true, the option-file trace names are pushed to the target
        /// before the mode's switches are applied.
        /// </summary>
        public async Task UpdateDiagnosticsModeAsync(FmDiagnosticMode diagnosticsMode, bool saveCustomSettings = false)
        {
            string eXDpTraceFile = null;
            string sqlApiTraceFile = null;
            string fsApiTraceFile = null;
            CapabilityManagerMmcPS mmcPS = new CapabilityManagerMmcPS();

            // post back option file traces
            IStatus status;
            if (saveCustomSettings)
            {
                // These names come from the option files on this machine, even when _computerName
                // names a remote node, and are sent together with the option-file paths.
                eXDpTraceFile = DpCommon.GetOption(Files.DpExchangeOptFile, "TRACEFIle");
                sqlApiTraceFile = DpCommon.GetOption(Files.DpSqlOptFile, "TRACEFIle");
                fsApiTraceFile = DpCommon.GetOption(Files.DpFileSystemOptFile, "TRACEFIle");

                // this should pop back all the changes from dptrace.opt back to the GUI
                status = await mmcPS.TracingConfigSetOptionsAsync(_computerName, _psCredential, Files.DpExchangeOptFile, Files.DpSqlOptFile, Files.DpFileSystemOptFile,
                    eXDpTraceFile, sqlApiTraceFile, fsApiTraceFile);

                // A failed post-back shows an error but does not stop the mode update that
                // follows.
                if (status == null || status.Success == false)
                    MessageHandler.DisplayError(status.Message);
            }
            
            // Each case sends four booleans to the same call and differs only in their values.
            // Normal sends all false, Full sends true, false, true, false, and Complete sets the
            // last one to true as well. Any other mode value matches no case, so only the optional
            // post-back above runs.
            switch (diagnosticsMode)
            {
                case FmDiagnosticMode.Normal: 
                    
                    // set instrumentation to normal 

                    FmPropertySheet.FmParentForm.UpdateStatusBarInfo(FmString.ExecuteNormalDiagnosticsMode);
                    toolStripProgressBar1.Visible = true;

                    // this is all the various traces , DP, API Trace, Agent Trace, and MMC
                    status = await mmcPS.TracingConfigSetDiagnosticModeAsync(_computerName, _psCredential, FmPropertySheet.WorkloadType, false, false, false, false);

                    // The status bar and progress bar are cleared before any error dialog, so no
                    // busy indicator stays visible behind it.
                    FmPropertySheet.FmParentForm.EndStatusBarInfo();
                    toolStripProgressBar1.Visible = false;
                    
                    if (status == null || status.Success == false)
                        MessageHandler.DisplayError(status.Message);

                    // The mode buttons are updated after the call, whether the call succeeded or
                    // not.
                    SetModeButtons(FmDiagnosticMode.Normal);

                    break;

                case FmDiagnosticMode.Full: 
                    
                    // set full diagnostics
 
                    FmPropertySheet.FmParentForm.UpdateStatusBarInfo(FmString.ExecuteFullDiagnosticsMode);
                    toolStripProgressBar1.Visible = true;

                    // this is all the various traces , DP, API Trace, Agent Trace, and MMC
                    status = await mmcPS.TracingConfigSetDiagnosticModeAsync(_computerName, _psCredential, FmPropertySheet.WorkloadType, true, false, true, false);

                    FmPropertySheet.FmParentForm.EndStatusBarInfo();
                    toolStripProgressBar1.Visible = false;
                    
                    if (status == null || status.Success == false)
                        MessageHandler.DisplayError(status.Message);

                    // The buttons are set here from the value written in this call, not from the
                    // mode that was requested.
                    SetModeButtons(FmDiagnosticMode.Complete);
                    break;
                case FmDiagnosticMode.Complete:
                    // set complete diagnostics
                    
                    FmPropertySheet.FmParentForm.UpdateStatusBarInfo(FmString.ExecuteCompleteDiagnosticsMode);
                    toolStripProgressBar1.Visible = true;

                    // this is all the various traces , DP, API Trace, Agent Trace, and MMC
                    status = await mmcPS.TracingConfigSetDiagnosticModeAsync(_computerName, _psCredential, FmPropertySheet.WorkloadType, true, false, true, true);

                    FmPropertySheet.FmParentForm.EndStatusBarInfo();
                    toolStripProgressBar1.Visible = false;

                    if (status == null || status.Success == false)
                        MessageHandler.DisplayError(status.Message);

                    // The buttons are set here from the value written in this call, not from the
                    // mode that was requested.
                    SetModeButtons(FmDiagnosticMode.Custom);
                    break;
            }
        }
    }
}
