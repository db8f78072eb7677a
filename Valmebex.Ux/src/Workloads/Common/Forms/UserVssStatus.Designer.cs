namespace Valmebex.Ux.Workloads.Common.Forms
{
    partial class UserVssStatus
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserVssStatus));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.labelDurationValue = new System.Windows.Forms.Label();
            this.workloadTaskBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.labelDuration = new System.Windows.Forms.Label();
            this.labelError = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.workloadTaskStatusBindingSourceOverallProgress = new System.Windows.Forms.BindingSource(this.components);
            this.labelTaskValue = new System.Windows.Forms.Label();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelOverallProgress = new System.Windows.Forms.Label();
            this.labelTask = new System.Windows.Forms.Label();
            this.buttonDetails = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelStatusValue = new System.Windows.Forms.Label();
            this.labelHiddenPercent = new System.Windows.Forms.Label();
            this.textBoxError = new System.Windows.Forms.TextBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.objectNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.objectTypeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TotalBytesTransferred = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TransferRate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.workloadTaskBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.workloadTaskStatusBindingSourceOverallProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDurationValue
            // 
            this.labelDurationValue.AutoEllipsis = true;
            this.labelDurationValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskBindingSource, "Duration", true));
            resources.ApplyResources(this.labelDurationValue, "labelDurationValue");
            this.labelDurationValue.Name = "labelDurationValue";
            // 
            // workloadTaskBindingSource
            // 
            this.workloadTaskBindingSource.DataSource = typeof(Valmebex.Tasks.WorkloadTask);
            // 
            // labelDuration
            // 
            resources.ApplyResources(this.labelDuration, "labelDuration");
            this.labelDuration.Name = "labelDuration";
            // 
            // labelError
            // 
            resources.ApplyResources(this.labelError, "labelError");
            this.labelError.Name = "labelError";
            // 
            // progressBar1
            // 
            this.progressBar1.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.workloadTaskStatusBindingSourceOverallProgress, "PercentComplete", true));
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Value = 43;
            // 
            // workloadTaskStatusBindingSourceOverallProgress
            // 
            this.workloadTaskStatusBindingSourceOverallProgress.DataSource = typeof(Valmebex.Tasks.WorkloadTaskStatus);
            // 
            // labelTaskValue
            // 
            this.labelTaskValue.AutoEllipsis = true;
            this.labelTaskValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskStatusBindingSourceOverallProgress, "TaskDescription", true));
            resources.ApplyResources(this.labelTaskValue, "labelTaskValue");
            this.labelTaskValue.Name = "labelTaskValue";
            // 
            // labelStatus
            // 
            resources.ApplyResources(this.labelStatus, "labelStatus");
            this.labelStatus.Name = "labelStatus";
            // 
            // labelOverallProgress
            // 
            resources.ApplyResources(this.labelOverallProgress, "labelOverallProgress");
            this.labelOverallProgress.Name = "labelOverallProgress";
            // 
            // labelTask
            // 
            resources.ApplyResources(this.labelTask, "labelTask");
            this.labelTask.Name = "labelTask";
            // 
            // buttonDetails
            // 
            resources.ApplyResources(this.buttonDetails, "buttonDetails");
            this.buttonDetails.Name = "buttonDetails";
            this.buttonDetails.UseVisualStyleBackColor = true;
            this.buttonDetails.Click += new System.EventHandler(this.buttonDetails_Click);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // labelStatusValue
            // 
            this.labelStatusValue.AutoEllipsis = true;
            this.labelStatusValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskStatusBindingSourceOverallProgress, "MsgString", true));
            resources.ApplyResources(this.labelStatusValue, "labelStatusValue");
            this.labelStatusValue.Name = "labelStatusValue";
            // 
            // labelHiddenPercent
            // 
            resources.ApplyResources(this.labelHiddenPercent, "labelHiddenPercent");
            this.labelHiddenPercent.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskStatusBindingSourceOverallProgress, "PercentComplete", true));
            this.labelHiddenPercent.Name = "labelHiddenPercent";
            this.labelHiddenPercent.TextChanged += new System.EventHandler(this.labelHiddenPercent_TextChanged);
            // 
            // textBoxError
            // 
            this.textBoxError.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxError.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskStatusBindingSourceOverallProgress, "ErrMsgString", true));
            resources.ApplyResources(this.textBoxError, "textBoxError");
            this.textBoxError.Name = "textBoxError";
            this.textBoxError.ReadOnly = true;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView1.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.objectNameDataGridViewTextBoxColumn,
            this.objectTypeDataGridViewTextBoxColumn,
            this.TotalBytesTransferred,
            this.TransferRate});
            this.dataGridView1.DataSource = this.workloadTaskStatusBindingSourceOverallProgress;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView1.GridColor = System.Drawing.SystemColors.ActiveCaptionText;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            // 
            // objectNameDataGridViewTextBoxColumn
            // 
            this.objectNameDataGridViewTextBoxColumn.DataPropertyName = "ObjectName";
            resources.ApplyResources(this.objectNameDataGridViewTextBoxColumn, "objectNameDataGridViewTextBoxColumn");
            this.objectNameDataGridViewTextBoxColumn.Name = "objectNameDataGridViewTextBoxColumn";
            this.objectNameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // objectTypeDataGridViewTextBoxColumn
            // 
            this.objectTypeDataGridViewTextBoxColumn.DataPropertyName = "ObjectType";
            resources.ApplyResources(this.objectTypeDataGridViewTextBoxColumn, "objectTypeDataGridViewTextBoxColumn");
            this.objectTypeDataGridViewTextBoxColumn.Name = "objectTypeDataGridViewTextBoxColumn";
            this.objectTypeDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // TotalBytesTransferred
            // 
            this.TotalBytesTransferred.DataPropertyName = "TotalBytesTransferred";
            resources.ApplyResources(this.TotalBytesTransferred, "TotalBytesTransferred");
            this.TotalBytesTransferred.Name = "TotalBytesTransferred";
            this.TotalBytesTransferred.ReadOnly = true;
            // 
            // TransferRate
            // 
            this.TransferRate.DataPropertyName = "TransferRate";
            resources.ApplyResources(this.TransferRate, "TransferRate");
            this.TransferRate.Name = "TransferRate";
            this.TransferRate.ReadOnly = true;
            // 
            // UserVssStatus
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.textBoxError);
            this.Controls.Add(this.labelHiddenPercent);
            this.Controls.Add(this.labelStatusValue);
            this.Controls.Add(this.buttonDetails);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelDurationValue);
            this.Controls.Add(this.labelDuration);
            this.Controls.Add(this.labelError);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.labelTaskValue);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.labelOverallProgress);
            this.Controls.Add(this.labelTask);
            this.Name = "UserVssStatus";
            this.Load += new System.EventHandler(this.UserVssStatus_Load);
            ((System.ComponentModel.ISupportInitialize)(this.workloadTaskBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.workloadTaskStatusBindingSourceOverallProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelDurationValue;
        private System.Windows.Forms.Label labelDuration;
        private System.Windows.Forms.Label labelError;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labelTaskValue;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label labelOverallProgress;
        private System.Windows.Forms.Label labelTask;
        private System.Windows.Forms.Button buttonDetails;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.BindingSource workloadTaskStatusBindingSourceOverallProgress;
        private System.Windows.Forms.Label labelStatusValue;
        private System.Windows.Forms.Label labelHiddenPercent;
        private System.Windows.Forms.TextBox textBoxError;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.BindingSource workloadTaskBindingSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn objectNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn objectTypeDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TotalBytesTransferred;
        private System.Windows.Forms.DataGridViewTextBoxColumn TransferRate;
    }
}
