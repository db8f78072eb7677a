namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    partial class UserExchangeBackup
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserExchangeBackup));
            this.splitContainerExchangeBackupOptions = new System.Windows.Forms.SplitContainer();
            this.splitContainerExchangeBackupFilter = new System.Windows.Forms.SplitContainer();
            this.userFilterControl2 = new Valmebex.Ux.Workloads.Common.Forms.UserFilterControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.exchangeBackupItemDataGridView = new System.Windows.Forms.DataGridView();
            this.dbNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.statusDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Replica = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.circularLoggingDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.recoveryDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.exchangeBackupItemBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripTaskStatusLabelName = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripTaskStatusLabelState = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripTaskStatusLabelMessages = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripTaskProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorRefreshOptions = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelSearch = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBoxSearch = new System.Windows.Forms.ToolStripTextBox();
            this.propertyGridExchangeBackup = new System.Windows.Forms.PropertyGrid();
            this.imageListExchange = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonFilterOptions = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonShowBackupOptions = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripDropDownButtonRunMode = new System.Windows.Forms.ToolStripDropDownButton();
            this.runInteractivelyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runScheduledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerExchangeBackupOptions)).BeginInit();
            this.splitContainerExchangeBackupOptions.Panel1.SuspendLayout();
            this.splitContainerExchangeBackupOptions.Panel2.SuspendLayout();
            this.splitContainerExchangeBackupOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerExchangeBackupFilter)).BeginInit();
            this.splitContainerExchangeBackupFilter.Panel1.SuspendLayout();
            this.splitContainerExchangeBackupFilter.Panel2.SuspendLayout();
            this.splitContainerExchangeBackupFilter.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.exchangeBackupItemDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.exchangeBackupItemBindingSource)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerExchangeBackupOptions
            // 
            resources.ApplyResources(this.splitContainerExchangeBackupOptions, "splitContainerExchangeBackupOptions");
            this.splitContainerExchangeBackupOptions.Name = "splitContainerExchangeBackupOptions";
            // 
            // splitContainerExchangeBackupOptions.Panel1
            // 
            this.splitContainerExchangeBackupOptions.Panel1.Controls.Add(this.splitContainerExchangeBackupFilter);
            // 
            // splitContainerExchangeBackupOptions.Panel2
            // 
            this.splitContainerExchangeBackupOptions.Panel2.Controls.Add(this.propertyGridExchangeBackup);
            // 
            // splitContainerExchangeBackupFilter
            // 
            resources.ApplyResources(this.splitContainerExchangeBackupFilter, "splitContainerExchangeBackupFilter");
            this.splitContainerExchangeBackupFilter.Name = "splitContainerExchangeBackupFilter";
            // 
            // splitContainerExchangeBackupFilter.Panel1
            // 
            this.splitContainerExchangeBackupFilter.Panel1.Controls.Add(this.userFilterControl2);
            // 
            // splitContainerExchangeBackupFilter.Panel2
            // 
            this.splitContainerExchangeBackupFilter.Panel2.Controls.Add(this.panel2);
            this.splitContainerExchangeBackupFilter.Panel2.Controls.Add(this.toolStrip2);
            // 
            // userFilterControl2
            // 
            this.userFilterControl2.ApplyFilterCallback = null;
            this.userFilterControl2.ClearFilterCallback = null;
            this.userFilterControl2.ColumnChoices = null;
            this.userFilterControl2.DisplayFilterFileOptions = false;
            resources.ApplyResources(this.userFilterControl2, "userFilterControl2");
            this.userFilterControl2.FilterIdentifier = null;
            this.userFilterControl2.FilterRules = null;
            this.userFilterControl2.FilterVersion = null;
            this.userFilterControl2.Name = "userFilterControl2";
            this.userFilterControl2.TypeOperators = null;
            this.userFilterControl2.ValidateFilterCallback = null;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.exchangeBackupItemDataGridView);
            this.panel2.Controls.Add(this.statusStrip1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // exchangeBackupItemDataGridView
            // 
            this.exchangeBackupItemDataGridView.AllowUserToAddRows = false;
            this.exchangeBackupItemDataGridView.AllowUserToDeleteRows = false;
            this.exchangeBackupItemDataGridView.AllowUserToResizeRows = false;
            this.exchangeBackupItemDataGridView.AutoGenerateColumns = false;
            this.exchangeBackupItemDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.exchangeBackupItemDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.exchangeBackupItemDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.exchangeBackupItemDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dbNameDataGridViewTextBoxColumn,
            this.statusDataGridViewTextBoxColumn,
            this.Replica,
            this.circularLoggingDataGridViewTextBoxColumn,
            this.recoveryDataGridViewTextBoxColumn});
            this.exchangeBackupItemDataGridView.ContextMenuStrip = this.contextMenuStrip1;
            this.exchangeBackupItemDataGridView.DataSource = this.exchangeBackupItemBindingSource;
            resources.ApplyResources(this.exchangeBackupItemDataGridView, "exchangeBackupItemDataGridView");
            this.exchangeBackupItemDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.exchangeBackupItemDataGridView.Name = "exchangeBackupItemDataGridView";
            this.exchangeBackupItemDataGridView.ReadOnly = true;
            this.exchangeBackupItemDataGridView.RowHeadersVisible = false;
            this.exchangeBackupItemDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.exchangeBackupItemDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.exchangeBackupItemDataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.exchangeBackupItemDataGridView_DataError);
            this.exchangeBackupItemDataGridView.SelectionChanged += new System.EventHandler(this.exchangeBackupItemGridView_SelectionChanged);
            this.exchangeBackupItemDataGridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.exchangeBackupItemDataGridView_MouseUp);
            // 
            // dbNameDataGridViewTextBoxColumn
            // 
            this.dbNameDataGridViewTextBoxColumn.DataPropertyName = "DbName";
            resources.ApplyResources(this.dbNameDataGridViewTextBoxColumn, "dbNameDataGridViewTextBoxColumn");
            this.dbNameDataGridViewTextBoxColumn.Name = "dbNameDataGridViewTextBoxColumn";
            this.dbNameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // statusDataGridViewTextBoxColumn
            // 
            this.statusDataGridViewTextBoxColumn.DataPropertyName = "Status";
            resources.ApplyResources(this.statusDataGridViewTextBoxColumn, "statusDataGridViewTextBoxColumn");
            this.statusDataGridViewTextBoxColumn.Name = "statusDataGridViewTextBoxColumn";
            this.statusDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // Replica
            // 
            this.Replica.DataPropertyName = "Replica";
            resources.ApplyResources(this.Replica, "Replica");
            this.Replica.Name = "Replica";
            this.Replica.ReadOnly = true;
            // 
            // circularLoggingDataGridViewTextBoxColumn
            // 
            this.circularLoggingDataGridViewTextBoxColumn.DataPropertyName = "CircularLogging";
            resources.ApplyResources(this.circularLoggingDataGridViewTextBoxColumn, "circularLoggingDataGridViewTextBoxColumn");
            this.circularLoggingDataGridViewTextBoxColumn.Name = "circularLoggingDataGridViewTextBoxColumn";
            this.circularLoggingDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // recoveryDataGridViewTextBoxColumn
            // 
            this.recoveryDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.recoveryDataGridViewTextBoxColumn.DataPropertyName = "Recovery";
            resources.ApplyResources(this.recoveryDataGridViewTextBoxColumn, "recoveryDataGridViewTextBoxColumn");
            this.recoveryDataGridViewTextBoxColumn.Name = "recoveryDataGridViewTextBoxColumn";
            this.recoveryDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // exchangeBackupItemBindingSource
            // 
            this.exchangeBackupItemBindingSource.DataSource = typeof(Capability.Contracts.Exchange.IExcBackupItem);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel,
            this.toolStripTaskStatusLabelName,
            this.toolStripTaskStatusLabelState,
            this.toolStripTaskStatusLabelMessages,
            this.toolStripTaskProgressBar});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.SizingGrip = false;
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
            // 
            // toolStripTaskStatusLabelName
            // 
            this.toolStripTaskStatusLabelName.Name = "toolStripTaskStatusLabelName";
            resources.ApplyResources(this.toolStripTaskStatusLabelName, "toolStripTaskStatusLabelName");
            this.toolStripTaskStatusLabelName.TextChanged += new System.EventHandler(this.toolStripTaskStatusLabelName_TextChanged);
            this.toolStripTaskStatusLabelName.VisibleChanged += new System.EventHandler(this.toolStripTaskStatusLabelName_VisibleChanged);
            // 
            // toolStripTaskStatusLabelState
            // 
            this.toolStripTaskStatusLabelState.Name = "toolStripTaskStatusLabelState";
            resources.ApplyResources(this.toolStripTaskStatusLabelState, "toolStripTaskStatusLabelState");
            this.toolStripTaskStatusLabelState.TextChanged += new System.EventHandler(this.toolStripTaskStatusLabelState_TextChanged);
            // 
            // toolStripTaskStatusLabelMessages
            // 
            this.toolStripTaskStatusLabelMessages.Name = "toolStripTaskStatusLabelMessages";
            resources.ApplyResources(this.toolStripTaskStatusLabelMessages, "toolStripTaskStatusLabelMessages");
            this.toolStripTaskStatusLabelMessages.Spring = true;
            this.toolStripTaskStatusLabelMessages.TextChanged += new System.EventHandler(this.toolStripTaskStatusLabelMessages_TextChanged);
            // 
            // toolStripTaskProgressBar
            // 
            this.toolStripTaskProgressBar.Name = "toolStripTaskProgressBar";
            resources.ApplyResources(this.toolStripTaskProgressBar, "toolStripTaskProgressBar");
            // 
            // toolStrip2
            // 
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator2,
            this.toolStripButtonRefresh,
            this.toolStripSeparatorRefreshOptions,
            this.toolStripLabelSearch,
            this.toolStripTextBoxSearch});
            resources.ApplyResources(this.toolStrip2, "toolStrip2");
            this.toolStrip2.Name = "toolStrip2";
            // 
            // toolStripButton1
            // 
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButtonSelectAll_Click);
            // 
            // toolStripButton2
            // 
            resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButtonClearAll_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripButtonRefresh
            // 
            resources.ApplyResources(this.toolStripButtonRefresh, "toolStripButtonRefresh");
            this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
            this.toolStripButtonRefresh.Click += new System.EventHandler(this.toolStripButtonRefresh_Click);
            // 
            // toolStripSeparatorRefreshOptions
            // 
            this.toolStripSeparatorRefreshOptions.Name = "toolStripSeparatorRefreshOptions";
            resources.ApplyResources(this.toolStripSeparatorRefreshOptions, "toolStripSeparatorRefreshOptions");
            // 
            // toolStripLabelSearch
            // 
            this.toolStripLabelSearch.Name = "toolStripLabelSearch";
            resources.ApplyResources(this.toolStripLabelSearch, "toolStripLabelSearch");
            // 
            // toolStripTextBoxSearch
            // 
            this.toolStripTextBoxSearch.Name = "toolStripTextBoxSearch";
            resources.ApplyResources(this.toolStripTextBoxSearch, "toolStripTextBoxSearch");
            this.toolStripTextBoxSearch.Click += new System.EventHandler(this.toolStripTextBoxSearch_Click);
            this.toolStripTextBoxSearch.TextChanged += new System.EventHandler(this.toolStripTextBoxSearch_TextChanged);
            // 
            // propertyGridExchangeBackup
            // 
            resources.ApplyResources(this.propertyGridExchangeBackup, "propertyGridExchangeBackup");
            this.propertyGridExchangeBackup.Name = "propertyGridExchangeBackup";
            this.propertyGridExchangeBackup.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGridExchangeBackup.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGridExchangeBackup_PropertyValueChanged);
            // 
            // imageListExchange
            // 
            this.imageListExchange.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListExchange.ImageStream")));
            this.imageListExchange.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListExchange.Images.SetKeyName(0, "db.ico");
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonFilterOptions,
            this.toolStripSeparator1,
            this.toolStripButtonShowBackupOptions,
            this.toolStripSeparator4,
            this.toolStripDropDownButtonRunMode});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonFilterOptions
            // 
            resources.ApplyResources(this.toolStripButtonFilterOptions, "toolStripButtonFilterOptions");
            this.toolStripButtonFilterOptions.Name = "toolStripButtonFilterOptions";
            this.toolStripButtonFilterOptions.Click += new System.EventHandler(this.toolStripButtonFilterOptions_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButtonShowBackupOptions
            // 
            resources.ApplyResources(this.toolStripButtonShowBackupOptions, "toolStripButtonShowBackupOptions");
            this.toolStripButtonShowBackupOptions.Name = "toolStripButtonShowBackupOptions";
            this.toolStripButtonShowBackupOptions.Click += new System.EventHandler(this.toolStripButtonShowBackupOptions_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // toolStripDropDownButtonRunMode
            // 
            this.toolStripDropDownButtonRunMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButtonRunMode.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.runInteractivelyToolStripMenuItem,
            this.runScheduledToolStripMenuItem});
            resources.ApplyResources(this.toolStripDropDownButtonRunMode, "toolStripDropDownButtonRunMode");
            this.toolStripDropDownButtonRunMode.Name = "toolStripDropDownButtonRunMode";
            this.toolStripDropDownButtonRunMode.DropDownOpened += new System.EventHandler(this.toolStripSplitButtonRunMode_DropDownOpened);
            this.toolStripDropDownButtonRunMode.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripSplitButtonRunMode_DropDownItemClicked);
            // 
            // runInteractivelyToolStripMenuItem
            // 
            this.runInteractivelyToolStripMenuItem.Name = "runInteractivelyToolStripMenuItem";
            resources.ApplyResources(this.runInteractivelyToolStripMenuItem, "runInteractivelyToolStripMenuItem");
            this.runInteractivelyToolStripMenuItem.Click += new System.EventHandler(this.runInteractivelyToolStripMenuItem_Click);
            // 
            // runScheduledToolStripMenuItem
            // 
            this.runScheduledToolStripMenuItem.Name = "runScheduledToolStripMenuItem";
            resources.ApplyResources(this.runScheduledToolStripMenuItem, "runScheduledToolStripMenuItem");
            this.runScheduledToolStripMenuItem.Click += new System.EventHandler(this.runScheduledToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.splitContainerExchangeBackupOptions);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // UserExchangeBackup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "UserExchangeBackup";
            this.Load += new System.EventHandler(this.UserExchangeBackup_Load);
            this.splitContainerExchangeBackupOptions.Panel1.ResumeLayout(false);
            this.splitContainerExchangeBackupOptions.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerExchangeBackupOptions)).EndInit();
            this.splitContainerExchangeBackupOptions.ResumeLayout(false);
            this.splitContainerExchangeBackupFilter.Panel1.ResumeLayout(false);
            this.splitContainerExchangeBackupFilter.Panel2.ResumeLayout(false);
            this.splitContainerExchangeBackupFilter.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerExchangeBackupFilter)).EndInit();
            this.splitContainerExchangeBackupFilter.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.exchangeBackupItemDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.exchangeBackupItemBindingSource)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ImageList imageListExchange;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButtonFilterOptions;
        private System.Windows.Forms.ToolStripButton toolStripButtonShowBackupOptions;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.SplitContainer splitContainerExchangeBackupOptions;
        private System.Windows.Forms.PropertyGrid propertyGridExchangeBackup;
        private System.Windows.Forms.BindingSource exchangeBackupItemBindingSource;
        private System.Windows.Forms.SplitContainer splitContainerExchangeBackupFilter;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripButtonRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorRefreshOptions;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxSearch;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private Valmebex.Ux.Workloads.Common.Forms.UserFilterControl userFilterControl2;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonRunMode;
        private System.Windows.Forms.ToolStripMenuItem runInteractivelyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem runScheduledToolStripMenuItem;
        private System.Windows.Forms.ToolStripLabel toolStripLabelSearch;
        private System.Windows.Forms.DataGridView exchangeBackupItemDataGridView;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dbNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn statusDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn Replica;
        private System.Windows.Forms.DataGridViewTextBoxColumn circularLoggingDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn recoveryDataGridViewTextBoxColumn;
        private System.Windows.Forms.ToolStripStatusLabel toolStripTaskStatusLabelMessages;
        private System.Windows.Forms.ToolStripStatusLabel toolStripTaskStatusLabelName;
        private System.Windows.Forms.ToolStripStatusLabel toolStripTaskStatusLabelState;
        private System.Windows.Forms.ToolStripProgressBar toolStripTaskProgressBar;
    }
}
