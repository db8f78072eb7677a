namespace Valmebex.Ux.Workloads.SQL.Forms
{
    partial class RelocateRestoreIntoOpt
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RelocateRestoreIntoOpt));
            this.buttonRelocateOther = new System.Windows.Forms.Button();
            this.buttonRelocateAll = new System.Windows.Forms.Button();
            this.buttonRelocateLog = new System.Windows.Forms.Button();
            this.radioButtonRelocateIndi = new System.Windows.Forms.RadioButton();
            this.radioButtonRestorOri = new System.Windows.Forms.RadioButton();
            this.radioButtonRelocateAll = new System.Windows.Forms.RadioButton();
            this.textBoxRelocateOther = new System.Windows.Forms.TextBox();
            this.textBoxRelocateLog = new System.Windows.Forms.TextBox();
            this.checkBoxRelcateLog = new System.Windows.Forms.CheckBox();
            this.textBoxRelocateAll = new System.Windows.Forms.TextBox();
            this.checkBoxRelocateOther = new System.Windows.Forms.CheckBox();
            this.buttonPITSetting = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.textBoxDBName = new System.Windows.Forms.TextBox();
            this.comboBoxInstanceName = new System.Windows.Forms.ComboBox();
            this.labelDBName = new System.Windows.Forms.Label();
            this.labelInstanceName = new System.Windows.Forms.Label();
            this.radioButtonRtoOri = new System.Windows.Forms.RadioButton();
            this.radioButtonRtoNew = new System.Windows.Forms.RadioButton();
            this.FilelocsplitContainer = new System.Windows.Forms.SplitContainer();
            this.buttonChangePath = new System.Windows.Forms.Button();
            this.dataGridViewfiles = new System.Windows.Forms.DataGridView();
            this.logicNameDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.logicNameDataGridViewTextBoxColumn1.ReadOnly = true;
            this.physicalPathDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.physicalNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sqlFileLocBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.buttonChangeLegacyPath = new System.Windows.Forms.Button();
            this.checkBoxVSSRelocateAll = new System.Windows.Forms.CheckBox();
            this.buttonVSSRelocateOther = new System.Windows.Forms.Button();
            this.textBoxVSSRelocateOther = new System.Windows.Forms.TextBox();
            this.buttonVSSRelocateLog = new System.Windows.Forms.Button();
            this.buttonVSSRelocateAll = new System.Windows.Forms.Button();
            this.textBoxVSSRelocateLog = new System.Windows.Forms.TextBox();
            this.checkBoxVSSRelcateLog = new System.Windows.Forms.CheckBox();
            this.textBoxVSSRelocateAll = new System.Windows.Forms.TextBox();
            this.checkBoxVSSRelocateOther = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridViewfilesLegacy = new System.Windows.Forms.DataGridView();
            this.logicNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.logicNameDataGridViewTextBoxColumn.ReadOnly = true;
            this.physicalPathDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PhysicalName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelProgressHeader = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.sqlRelocateFileOptBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.FilelocsplitContainer)).BeginInit();
            this.FilelocsplitContainer.Panel1.SuspendLayout();
            this.FilelocsplitContainer.Panel2.SuspendLayout();
            this.FilelocsplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewfiles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlFileLocBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewfilesLegacy)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sqlRelocateFileOptBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonRelocateOther
            // 
            resources.ApplyResources(this.buttonRelocateOther, "buttonRelocateOther");
            this.buttonRelocateOther.Name = "buttonRelocateOther";
            this.buttonRelocateOther.UseVisualStyleBackColor = true;
            this.buttonRelocateOther.Click += new System.EventHandler(this.buttonRelocateOther_Click);
            // 
            // buttonRelocateAll
            // 
            resources.ApplyResources(this.buttonRelocateAll, "buttonRelocateAll");
            this.buttonRelocateAll.Name = "buttonRelocateAll";
            this.buttonRelocateAll.UseVisualStyleBackColor = true;
            this.buttonRelocateAll.Click += new System.EventHandler(this.buttonRelocateAll_Click);
            // 
            // buttonRelocateLog
            // 
            resources.ApplyResources(this.buttonRelocateLog, "buttonRelocateLog");
            this.buttonRelocateLog.Name = "buttonRelocateLog";
            this.buttonRelocateLog.UseVisualStyleBackColor = true;
            this.buttonRelocateLog.Click += new System.EventHandler(this.buttonRelocateLog_Click);
            // 
            // radioButtonRelocateIndi
            // 
            resources.ApplyResources(this.radioButtonRelocateIndi, "radioButtonRelocateIndi");
            this.radioButtonRelocateIndi.Name = "radioButtonRelocateIndi";
            this.radioButtonRelocateIndi.TabStop = true;
            this.radioButtonRelocateIndi.UseVisualStyleBackColor = true;
            this.radioButtonRelocateIndi.CheckedChanged += new System.EventHandler(this.radioButtonRelocateIndi_CheckedChanged);
            // 
            // radioButtonRestorOri
            // 
            resources.ApplyResources(this.radioButtonRestorOri, "radioButtonRestorOri");
            this.radioButtonRestorOri.Checked = true;
            this.radioButtonRestorOri.Name = "radioButtonRestorOri";
            this.radioButtonRestorOri.TabStop = true;
            this.radioButtonRestorOri.UseVisualStyleBackColor = true;
            // 
            // radioButtonRelocateAll
            // 
            resources.ApplyResources(this.radioButtonRelocateAll, "radioButtonRelocateAll");
            this.radioButtonRelocateAll.Name = "radioButtonRelocateAll";
            this.radioButtonRelocateAll.UseVisualStyleBackColor = true;
            this.radioButtonRelocateAll.CheckedChanged += new System.EventHandler(this.radioButtonRelocateAll_CheckedChanged);
            // 
            // textBoxRelocateOther
            // 
            resources.ApplyResources(this.textBoxRelocateOther, "textBoxRelocateOther");
            this.textBoxRelocateOther.Name = "textBoxRelocateOther";
            // 
            // textBoxRelocateLog
            // 
            resources.ApplyResources(this.textBoxRelocateLog, "textBoxRelocateLog");
            this.textBoxRelocateLog.Name = "textBoxRelocateLog";
            // 
            // checkBoxRelcateLog
            // 
            resources.ApplyResources(this.checkBoxRelcateLog, "checkBoxRelcateLog");
            this.checkBoxRelcateLog.Name = "checkBoxRelcateLog";
            this.checkBoxRelcateLog.UseVisualStyleBackColor = true;
            this.checkBoxRelcateLog.CheckedChanged += new System.EventHandler(this.checkBoxRelcateLog_CheckedChanged);
            this.checkBoxRelcateLog.EnabledChanged += new System.EventHandler(this.checkBoxRelcateLog_EnabledChanged);
            // 
            // textBoxRelocateAll
            // 
            resources.ApplyResources(this.textBoxRelocateAll, "textBoxRelocateAll");
            this.textBoxRelocateAll.Name = "textBoxRelocateAll";
            // 
            // checkBoxRelocateOther
            // 
            resources.ApplyResources(this.checkBoxRelocateOther, "checkBoxRelocateOther");
            this.checkBoxRelocateOther.Name = "checkBoxRelocateOther";
            this.checkBoxRelocateOther.UseVisualStyleBackColor = true;
            this.checkBoxRelocateOther.CheckedChanged += new System.EventHandler(this.checkBoxRelocateOther_CheckedChanged);
            this.checkBoxRelocateOther.EnabledChanged += new System.EventHandler(this.checkBoxRelocateOther_EnabledChanged);
            // 
            // buttonPITSetting
            // 
            resources.ApplyResources(this.buttonPITSetting, "buttonPITSetting");
            this.buttonPITSetting.Name = "buttonPITSetting";
            this.buttonPITSetting.UseVisualStyleBackColor = true;
            this.buttonPITSetting.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // textBoxDBName
            // 
            resources.ApplyResources(this.textBoxDBName, "textBoxDBName");
            this.textBoxDBName.Name = "textBoxDBName";
            // 
            // comboBoxInstanceName
            // 
            resources.ApplyResources(this.comboBoxInstanceName, "comboBoxInstanceName");
            this.comboBoxInstanceName.FormattingEnabled = true;
            this.comboBoxInstanceName.Name = "comboBoxInstanceName";
            // 
            // labelDBName
            // 
            resources.ApplyResources(this.labelDBName, "labelDBName");
            this.labelDBName.Name = "labelDBName";
            // 
            // labelInstanceName
            // 
            resources.ApplyResources(this.labelInstanceName, "labelInstanceName");
            this.labelInstanceName.Name = "labelInstanceName";
            // 
            // radioButtonRtoOri
            // 
            resources.ApplyResources(this.radioButtonRtoOri, "radioButtonRtoOri");
            this.radioButtonRtoOri.Checked = true;
            this.radioButtonRtoOri.Name = "radioButtonRtoOri";
            this.radioButtonRtoOri.TabStop = true;
            this.radioButtonRtoOri.UseVisualStyleBackColor = true;
            this.radioButtonRtoOri.CheckedChanged += new System.EventHandler(this.radioButtonRtoOri_CheckedChanged);
            // 
            // radioButtonRtoNew
            // 
            resources.ApplyResources(this.radioButtonRtoNew, "radioButtonRtoNew");
            this.radioButtonRtoNew.Name = "radioButtonRtoNew";
            this.radioButtonRtoNew.UseVisualStyleBackColor = true;
            this.radioButtonRtoNew.CheckedChanged += new System.EventHandler(this.radioButtonRtoNew_CheckedChanged);
            // 
            // FilelocsplitContainer
            // 
            resources.ApplyResources(this.FilelocsplitContainer, "FilelocsplitContainer");
            this.FilelocsplitContainer.Name = "FilelocsplitContainer";
            // 
            // FilelocsplitContainer.Panel1
            // 
            this.FilelocsplitContainer.Panel1.Controls.Add(this.buttonChangePath);
            this.FilelocsplitContainer.Panel1.Controls.Add(this.dataGridViewfiles);
            // 
            // FilelocsplitContainer.Panel2
            // 
            this.FilelocsplitContainer.Panel2.Controls.Add(this.buttonChangeLegacyPath);
            this.FilelocsplitContainer.Panel2.Controls.Add(this.checkBoxVSSRelocateAll);
            this.FilelocsplitContainer.Panel2.Controls.Add(this.buttonVSSRelocateOther);
            this.FilelocsplitContainer.Panel2.Controls.Add(this.textBoxVSSRelocateOther);
            this.FilelocsplitContainer.Panel2.Controls.Add(this.buttonVSSRelocateLog);
            this.FilelocsplitContainer.Panel2.Controls.Add(this.buttonVSSRelocateAll);
            this.FilelocsplitContainer.Panel2.Controls.Add(this.textBoxVSSRelocateLog);
            this.FilelocsplitContainer.Panel2.Controls.Add(this.checkBoxVSSRelcateLog);
            this.FilelocsplitContainer.Panel2.Controls.Add(this.textBoxVSSRelocateAll);
            this.FilelocsplitContainer.Panel2.Controls.Add(this.checkBoxVSSRelocateOther);
            this.FilelocsplitContainer.Panel2.Controls.Add(this.label1);
            this.FilelocsplitContainer.Panel2.Controls.Add(this.dataGridViewfilesLegacy);
            // 
            // buttonChangePath
            // 
            resources.ApplyResources(this.buttonChangePath, "buttonChangePath");
            this.buttonChangePath.Name = "buttonChangePath";
            this.buttonChangePath.UseVisualStyleBackColor = true;
            this.buttonChangePath.Click += new System.EventHandler(this.buttonChangePath_Click);
            // 
            // dataGridViewfiles
            // 
            this.dataGridViewfiles.AllowUserToAddRows = false;
            this.dataGridViewfiles.AllowUserToDeleteRows = false;
            this.dataGridViewfiles.AllowUserToResizeRows = false;
            this.dataGridViewfiles.AutoGenerateColumns = false;
            this.dataGridViewfiles.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewfiles.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridViewfiles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewfiles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.logicNameDataGridViewTextBoxColumn1,
            this.physicalPathDataGridViewTextBoxColumn1,
            this.physicalNameDataGridViewTextBoxColumn});
            this.dataGridViewfiles.DataSource = this.sqlFileLocBindingSource;
            resources.ApplyResources(this.dataGridViewfiles, "dataGridViewfiles");
            this.dataGridViewfiles.Name = "dataGridViewfiles";
            this.dataGridViewfiles.RowHeadersVisible = false;
            this.dataGridViewfiles.RowTemplate.Height = 23;
            this.dataGridViewfiles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewfiles.ShowEditingIcon = false;
            this.dataGridViewfiles.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewfiles_CellClick);
            // 
            // logicNameDataGridViewTextBoxColumn1
            // 
            this.logicNameDataGridViewTextBoxColumn1.DataPropertyName = "LogicName";
            resources.ApplyResources(this.logicNameDataGridViewTextBoxColumn1, "logicNameDataGridViewTextBoxColumn1");
            this.logicNameDataGridViewTextBoxColumn1.Name = "logicNameDataGridViewTextBoxColumn1";
            // 
            // physicalPathDataGridViewTextBoxColumn1
            // 
            this.physicalPathDataGridViewTextBoxColumn1.DataPropertyName = "PhysicalPath";
            resources.ApplyResources(this.physicalPathDataGridViewTextBoxColumn1, "physicalPathDataGridViewTextBoxColumn1");
            this.physicalPathDataGridViewTextBoxColumn1.Name = "physicalPathDataGridViewTextBoxColumn1";
            // 
            // physicalNameDataGridViewTextBoxColumn
            // 
            this.physicalNameDataGridViewTextBoxColumn.DataPropertyName = "PhysicalName";
            resources.ApplyResources(this.physicalNameDataGridViewTextBoxColumn, "physicalNameDataGridViewTextBoxColumn");
            this.physicalNameDataGridViewTextBoxColumn.Name = "physicalNameDataGridViewTextBoxColumn";
            // 
            // sqlFileLocBindingSource
            // 
            this.sqlFileLocBindingSource.DataSource = typeof(Capability.Contracts.Sql.SqlFileLoc);
            // 
            // buttonChangeLegacyPath
            // 
            resources.ApplyResources(this.buttonChangeLegacyPath, "buttonChangeLegacyPath");
            this.buttonChangeLegacyPath.Name = "buttonChangeLegacyPath";
            this.buttonChangeLegacyPath.UseVisualStyleBackColor = true;
            this.buttonChangeLegacyPath.Click += new System.EventHandler(this.buttonChangeLegacyPath_Click);
            // 
            // checkBoxVSSRelocateAll
            // 
            resources.ApplyResources(this.checkBoxVSSRelocateAll, "checkBoxVSSRelocateAll");
            this.checkBoxVSSRelocateAll.Name = "checkBoxVSSRelocateAll";
            this.checkBoxVSSRelocateAll.UseVisualStyleBackColor = true;
            this.checkBoxVSSRelocateAll.CheckedChanged += new System.EventHandler(this.checkBoxVSSRelocateAll_CheckedChanged);
            this.checkBoxVSSRelocateAll.EnabledChanged += new System.EventHandler(this.checkBoxVSSRelocateAll_EnabledChanged);
            // 
            // buttonVSSRelocateOther
            // 
            resources.ApplyResources(this.buttonVSSRelocateOther, "buttonVSSRelocateOther");
            this.buttonVSSRelocateOther.Name = "buttonVSSRelocateOther";
            this.buttonVSSRelocateOther.UseVisualStyleBackColor = true;
            this.buttonVSSRelocateOther.Click += new System.EventHandler(this.buttonVSSRelocateOther_Click);
            // 
            // textBoxVSSRelocateOther
            // 
            resources.ApplyResources(this.textBoxVSSRelocateOther, "textBoxVSSRelocateOther");
            this.textBoxVSSRelocateOther.Name = "textBoxVSSRelocateOther";
            // 
            // buttonVSSRelocateLog
            // 
            resources.ApplyResources(this.buttonVSSRelocateLog, "buttonVSSRelocateLog");
            this.buttonVSSRelocateLog.Name = "buttonVSSRelocateLog";
            this.buttonVSSRelocateLog.UseVisualStyleBackColor = true;
            this.buttonVSSRelocateLog.Click += new System.EventHandler(this.buttonVSSRelocateLog_Click);
            // 
            // buttonVSSRelocateAll
            // 
            resources.ApplyResources(this.buttonVSSRelocateAll, "buttonVSSRelocateAll");
            this.buttonVSSRelocateAll.Name = "buttonVSSRelocateAll";
            this.buttonVSSRelocateAll.UseVisualStyleBackColor = true;
            this.buttonVSSRelocateAll.Click += new System.EventHandler(this.buttonVSSRelocateAll_Click);
            // 
            // textBoxVSSRelocateLog
            // 
            resources.ApplyResources(this.textBoxVSSRelocateLog, "textBoxVSSRelocateLog");
            this.textBoxVSSRelocateLog.Name = "textBoxVSSRelocateLog";
            // 
            // checkBoxVSSRelcateLog
            // 
            resources.ApplyResources(this.checkBoxVSSRelcateLog, "checkBoxVSSRelcateLog");
            this.checkBoxVSSRelcateLog.Name = "checkBoxVSSRelcateLog";
            this.checkBoxVSSRelcateLog.UseVisualStyleBackColor = true;
            this.checkBoxVSSRelcateLog.CheckedChanged += new System.EventHandler(this.checkBoxVSSRelcateLog_CheckedChanged);
            this.checkBoxVSSRelcateLog.EnabledChanged += new System.EventHandler(this.checkBoxVSSRelcateLog_EnabledChanged);
            // 
            // textBoxVSSRelocateAll
            // 
            resources.ApplyResources(this.textBoxVSSRelocateAll, "textBoxVSSRelocateAll");
            this.textBoxVSSRelocateAll.Name = "textBoxVSSRelocateAll";
            // 
            // checkBoxVSSRelocateOther
            // 
            resources.ApplyResources(this.checkBoxVSSRelocateOther, "checkBoxVSSRelocateOther");
            this.checkBoxVSSRelocateOther.Name = "checkBoxVSSRelocateOther";
            this.checkBoxVSSRelocateOther.UseVisualStyleBackColor = true;
            this.checkBoxVSSRelocateOther.CheckedChanged += new System.EventHandler(this.checkBoxVSSRelocateOther_CheckedChanged);
            this.checkBoxVSSRelocateOther.EnabledChanged += new System.EventHandler(this.checkBoxVSSRelocateOther_EnabledChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // dataGridViewfilesLegacy
            // 
            this.dataGridViewfilesLegacy.AllowUserToAddRows = false;
            this.dataGridViewfilesLegacy.AllowUserToDeleteRows = false;
            this.dataGridViewfilesLegacy.AllowUserToResizeRows = false;
            this.dataGridViewfilesLegacy.AutoGenerateColumns = false;
            this.dataGridViewfilesLegacy.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewfilesLegacy.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridViewfilesLegacy.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewfilesLegacy.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.logicNameDataGridViewTextBoxColumn,
            this.physicalPathDataGridViewTextBoxColumn,
            this.PhysicalName});
            this.dataGridViewfilesLegacy.DataSource = this.sqlFileLocBindingSource;
            resources.ApplyResources(this.dataGridViewfilesLegacy, "dataGridViewfilesLegacy");
            this.dataGridViewfilesLegacy.Name = "dataGridViewfilesLegacy";
            this.dataGridViewfilesLegacy.RowHeadersVisible = false;
            this.dataGridViewfilesLegacy.RowTemplate.Height = 23;
            this.dataGridViewfilesLegacy.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewfilesLegacy.ShowEditingIcon = false;
            this.dataGridViewfilesLegacy.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewfilesLegacy_CellClick);
            this.dataGridViewfilesLegacy.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridViewfilesLegacy_ColumnWidthChanged);
            // 
            // logicNameDataGridViewTextBoxColumn
            // 
            this.logicNameDataGridViewTextBoxColumn.DataPropertyName = "LogicName";
            resources.ApplyResources(this.logicNameDataGridViewTextBoxColumn, "logicNameDataGridViewTextBoxColumn");
            this.logicNameDataGridViewTextBoxColumn.Name = "logicNameDataGridViewTextBoxColumn";
            // 
            // physicalPathDataGridViewTextBoxColumn
            // 
            this.physicalPathDataGridViewTextBoxColumn.DataPropertyName = "PhysicalPath";
            resources.ApplyResources(this.physicalPathDataGridViewTextBoxColumn, "physicalPathDataGridViewTextBoxColumn");
            this.physicalPathDataGridViewTextBoxColumn.Name = "physicalPathDataGridViewTextBoxColumn";
            // 
            // PhysicalName
            // 
            this.PhysicalName.DataPropertyName = "PhysicalName";
            resources.ApplyResources(this.PhysicalName, "PhysicalName");
            this.PhysicalName.Name = "PhysicalName";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.radioButtonRtoOri);
            this.panel1.Controls.Add(this.radioButtonRtoNew);
            this.panel1.Controls.Add(this.labelDBName);
            this.panel1.Controls.Add(this.labelInstanceName);
            this.panel1.Controls.Add(this.comboBoxInstanceName);
            this.panel1.Controls.Add(this.textBoxDBName);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.SystemColors.Control;
            this.label2.Name = "label2";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.FilelocsplitContainer);
            this.panel2.Controls.Add(this.buttonRelocateOther);
            this.panel2.Controls.Add(this.checkBoxRelocateOther);
            this.panel2.Controls.Add(this.buttonRelocateAll);
            this.panel2.Controls.Add(this.buttonRelocateLog);
            this.panel2.Controls.Add(this.textBoxRelocateAll);
            this.panel2.Controls.Add(this.checkBoxRelcateLog);
            this.panel2.Controls.Add(this.textBoxRelocateLog);
            this.panel2.Controls.Add(this.textBoxRelocateOther);
            this.panel2.Controls.Add(this.radioButtonRelocateAll);
            this.panel2.Controls.Add(this.radioButtonRelocateIndi);
            this.panel2.Controls.Add(this.radioButtonRestorOri);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // labelProgressHeader
            // 
            resources.ApplyResources(this.labelProgressHeader, "labelProgressHeader");
            this.labelProgressHeader.Name = "labelProgressHeader";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.progressBar1);
            this.panel3.Controls.Add(this.labelProgressHeader);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // sqlRelocateFileOptBindingSource
            // 
            this.sqlRelocateFileOptBindingSource.DataSource = typeof(Capability.Implementations.Sql.SqlRelocateFileOpt);
            // 
            // RelocateRestoreIntoOpt
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonPITSetting);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RelocateRestoreIntoOpt";
            this.Load += new System.EventHandler(this.RelocateRestoreIntoOpt_Load);
            this.FilelocsplitContainer.Panel1.ResumeLayout(false);
            this.FilelocsplitContainer.Panel2.ResumeLayout(false);
            this.FilelocsplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FilelocsplitContainer)).EndInit();
            this.FilelocsplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewfiles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sqlFileLocBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewfilesLegacy)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sqlRelocateFileOptBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton radioButtonRestorOri;
        private System.Windows.Forms.RadioButton radioButtonRelocateAll;
        private System.Windows.Forms.TextBox textBoxRelocateOther;
        private System.Windows.Forms.TextBox textBoxRelocateLog;
        private System.Windows.Forms.CheckBox checkBoxRelcateLog;
        private System.Windows.Forms.TextBox textBoxRelocateAll;
        private System.Windows.Forms.CheckBox checkBoxRelocateOther;
        private System.Windows.Forms.RadioButton radioButtonRelocateIndi;
        private System.Windows.Forms.Button buttonPITSetting;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.BindingSource sqlRelocateFileOptBindingSource;
        private System.Windows.Forms.BindingSource sqlFileLocBindingSource;
        private System.Windows.Forms.Button buttonRelocateOther;
        private System.Windows.Forms.Button buttonRelocateAll;
        private System.Windows.Forms.Button buttonRelocateLog;
        private System.Windows.Forms.TextBox textBoxDBName;
        private System.Windows.Forms.ComboBox comboBoxInstanceName;
        private System.Windows.Forms.Label labelDBName;
        private System.Windows.Forms.Label labelInstanceName;
        private System.Windows.Forms.RadioButton radioButtonRtoOri;
        private System.Windows.Forms.RadioButton radioButtonRtoNew;
        private System.Windows.Forms.SplitContainer FilelocsplitContainer;
        private System.Windows.Forms.DataGridView dataGridViewfiles;
        private System.Windows.Forms.CheckBox checkBoxVSSRelocateAll;
        private System.Windows.Forms.Button buttonVSSRelocateOther;
        private System.Windows.Forms.TextBox textBoxVSSRelocateOther;
        private System.Windows.Forms.Button buttonVSSRelocateLog;
        private System.Windows.Forms.Button buttonVSSRelocateAll;
        private System.Windows.Forms.TextBox textBoxVSSRelocateLog;
        private System.Windows.Forms.CheckBox checkBoxVSSRelcateLog;
        private System.Windows.Forms.TextBox textBoxVSSRelocateAll;
        private System.Windows.Forms.CheckBox checkBoxVSSRelocateOther;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView dataGridViewfilesLegacy;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labelProgressHeader;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button buttonChangePath;
        private System.Windows.Forms.Button buttonChangeLegacyPath;
        private System.Windows.Forms.DataGridViewTextBoxColumn logicNameDataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn physicalPathDataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn physicalNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn logicNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn physicalPathDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn PhysicalName;
    }
}
