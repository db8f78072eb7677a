using Valmebex.Resources.Images;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    partial class UserPropertiesPolicyBinding
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesPolicyBinding));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.buttonSave = new System.Windows.Forms.Button();
            this.dataGridView_polBindingLocal = new System.Windows.Forms.DataGridView();
            this.serverDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ComponentDatGridViewComboBoxColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.backupTypeDataGridViewComboBoxColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.BackupDestinationDataGridViewComboBox = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.policyDataGridViewComboBoxColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.iTsmFcmVssBindingInfo = new System.Windows.Forms.BindingSource(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonAdd = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonUp = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDown = new System.Windows.Forms.ToolStripButton();
            this.panelDetail = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBoxRetExtra = new System.Windows.Forms.TextBox();
            this.textBoxRetOnly = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxVerDeleted = new System.Windows.Forms.TextBox();
            this.textBoxVerExists = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_polBindingLocal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iTsmFcmVssBindingInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panelDetail.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // dataGridView_polBindingLocal
            // 
            this.dataGridView_polBindingLocal.AutoGenerateColumns = false;
            this.dataGridView_polBindingLocal.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView_polBindingLocal.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dataGridView_polBindingLocal.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView_polBindingLocal.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView_polBindingLocal.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView_polBindingLocal.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_polBindingLocal.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.serverDataGridViewTextBoxColumn,
            this.ComponentDatGridViewComboBoxColumn,
            this.backupTypeDataGridViewComboBoxColumn,
            this.BackupDestinationDataGridViewComboBox,
            this.policyDataGridViewComboBoxColumn});
            this.dataGridView_polBindingLocal.DataSource = this.iTsmFcmVssBindingInfo;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView_polBindingLocal.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.dataGridView_polBindingLocal, "dataGridView_polBindingLocal");
            this.dataGridView_polBindingLocal.MultiSelect = false;
            this.dataGridView_polBindingLocal.Name = "dataGridView_polBindingLocal";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView_polBindingLocal.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView_polBindingLocal.RowHeadersVisible = false;
            this.dataGridView_polBindingLocal.RowTemplate.Height = 23;
            this.dataGridView_polBindingLocal.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_polBindingLocal.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_polBindingLocal_CellValueChanged);
            this.dataGridView_polBindingLocal.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_polBindingLocal_DataError);
            this.dataGridView_polBindingLocal.SelectionChanged += new System.EventHandler(this.dataGridView_polBindingLocal_SelectionChanged);
            // 
            // serverDataGridViewTextBoxColumn
            // 
            this.serverDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.serverDataGridViewTextBoxColumn.DataPropertyName = "Server";
            resources.ApplyResources(this.serverDataGridViewTextBoxColumn, "serverDataGridViewTextBoxColumn");
            this.serverDataGridViewTextBoxColumn.Name = "serverDataGridViewTextBoxColumn";
            // 
            // ComponentDatGridViewComboBoxColumn
            // 
            this.ComponentDatGridViewComboBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.ComponentDatGridViewComboBoxColumn.DataPropertyName = "Component";
            resources.ApplyResources(this.ComponentDatGridViewComboBoxColumn, "ComponentDatGridViewComboBoxColumn");
            this.ComponentDatGridViewComboBoxColumn.Name = "ComponentDatGridViewComboBoxColumn";
            this.ComponentDatGridViewComboBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ComponentDatGridViewComboBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // backupTypeDataGridViewComboBoxColumn
            // 
            this.backupTypeDataGridViewComboBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.backupTypeDataGridViewComboBoxColumn.DataPropertyName = "BackupType";
            resources.ApplyResources(this.backupTypeDataGridViewComboBoxColumn, "backupTypeDataGridViewComboBoxColumn");
            this.backupTypeDataGridViewComboBoxColumn.Name = "backupTypeDataGridViewComboBoxColumn";
            this.backupTypeDataGridViewComboBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.backupTypeDataGridViewComboBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // BackupDestinationDataGridViewComboBox
            // 
            this.BackupDestinationDataGridViewComboBox.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.BackupDestinationDataGridViewComboBox.DataPropertyName = "BackupDestination";
            resources.ApplyResources(this.BackupDestinationDataGridViewComboBox, "BackupDestinationDataGridViewComboBox");
            this.BackupDestinationDataGridViewComboBox.Name = "BackupDestinationDataGridViewComboBox";
            this.BackupDestinationDataGridViewComboBox.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.BackupDestinationDataGridViewComboBox.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // policyDataGridViewComboBoxColumn
            // 
            this.policyDataGridViewComboBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.policyDataGridViewComboBoxColumn.DataPropertyName = "Policy";
            resources.ApplyResources(this.policyDataGridViewComboBoxColumn, "policyDataGridViewComboBoxColumn");
            this.policyDataGridViewComboBoxColumn.Name = "policyDataGridViewComboBoxColumn";
            this.policyDataGridViewComboBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.policyDataGridViewComboBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // iTsmFcmVssBindingInfo
            // 
            this.iTsmFcmVssBindingInfo.AllowNew = true;
            this.iTsmFcmVssBindingInfo.DataSource = typeof(Capability.Contracts.Common.ITsmFcmVssBindingInfo);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dataGridView_polBindingLocal);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonAdd,
            this.toolStripButtonDelete,
            this.toolStripButtonUp,
            this.toolStripButtonDown});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonAdd
            // 
            resources.ApplyResources(this.toolStripButtonAdd, "toolStripButtonAdd");
            this.toolStripButtonAdd.Name = "toolStripButtonAdd";
            this.toolStripButtonAdd.Click += new System.EventHandler(this.toolStripButtonAdd_Click);
            // 
            // toolStripButtonDelete
            // 
            resources.ApplyResources(this.toolStripButtonDelete, "toolStripButtonDelete");
            this.toolStripButtonDelete.Name = "toolStripButtonDelete";
            this.toolStripButtonDelete.Click += new System.EventHandler(this.toolStripButtonDelete_Click);
            // 
            // toolStripButtonUp
            // 
            resources.ApplyResources(this.toolStripButtonUp, "toolStripButtonUp");
            this.toolStripButtonUp.Name = "toolStripButtonUp";
            this.toolStripButtonUp.Click += new System.EventHandler(this.toolStripButtonUp_Click);
            // 
            // toolStripButtonDown
            // 
            resources.ApplyResources(this.toolStripButtonDown, "toolStripButtonDown");
            this.toolStripButtonDown.Name = "toolStripButtonDown";
            this.toolStripButtonDown.Click += new System.EventHandler(this.toolStripButtonDown_Click);
            // 
            // panelDetail
            // 
            this.panelDetail.Controls.Add(this.groupBox2);
            this.panelDetail.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.panelDetail, "panelDetail");
            this.panelDetail.Name = "panelDetail";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.textBoxRetExtra);
            this.groupBox2.Controls.Add(this.textBoxRetOnly);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label4);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // textBoxRetExtra
            // 
            resources.ApplyResources(this.textBoxRetExtra, "textBoxRetExtra");
            this.textBoxRetExtra.Name = "textBoxRetExtra";
            this.textBoxRetExtra.ReadOnly = true;
            // 
            // textBoxRetOnly
            // 
            resources.ApplyResources(this.textBoxRetOnly, "textBoxRetOnly");
            this.textBoxRetOnly.Name = "textBoxRetOnly";
            this.textBoxRetOnly.ReadOnly = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBoxVerDeleted);
            this.groupBox1.Controls.Add(this.textBoxVerExists);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // textBoxVerDeleted
            // 
            resources.ApplyResources(this.textBoxVerDeleted, "textBoxVerDeleted");
            this.textBoxVerDeleted.Name = "textBoxVerDeleted";
            this.textBoxVerDeleted.ReadOnly = true;
            // 
            // textBoxVerExists
            // 
            resources.ApplyResources(this.textBoxVerExists, "textBoxVerExists");
            this.textBoxVerExists.Name = "textBoxVerExists";
            this.textBoxVerExists.ReadOnly = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // UserPropertiesPolicyBinding
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelDetail);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.label1);
            this.Name = "UserPropertiesPolicyBinding";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_polBindingLocal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iTsmFcmVssBindingInfo)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panelDetail.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Button buttonSave;
        private DataGridView dataGridView_polBindingLocal;
        private Label label1;
        BindingSource iTsmFcmVssBindingInfo;
        private SplitContainer splitContainer1;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButtonAdd;
        private ToolStripButton toolStripButtonUp;
        private ToolStripButton toolStripButtonDown;
        private ToolStripButton toolStripButtonDelete;
        private DataGridViewTextBoxColumn serverDataGridViewTextBoxColumn;
        private DataGridViewComboBoxColumn ComponentDatGridViewComboBoxColumn;
        private DataGridViewComboBoxColumn backupTypeDataGridViewComboBoxColumn;
        private DataGridViewComboBoxColumn BackupDestinationDataGridViewComboBox;
        private Panel panelDetail;
        private GroupBox groupBox2;
        private TextBox textBoxRetExtra;
        private TextBox textBoxRetOnly;
        private Label label5;
        private Label label4;
        private GroupBox groupBox1;
        private TextBox textBoxVerDeleted;
        private TextBox textBoxVerExists;
        private Label label3;
        private Label label2;
        private DataGridViewComboBoxColumn policyDataGridViewComboBoxColumn;
    }
}
