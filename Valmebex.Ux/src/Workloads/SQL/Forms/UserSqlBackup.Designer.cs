namespace Valmebex.Ux.Workloads.SQL.Forms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Valmebex.Ux.Workloads.Common.Forms;

    /// <summary>
    /// The designer piece of the SQL protect tab: builds the controls the other pieces declare and
    /// wires them to the handlers those pieces hold.
    /// </summary>
    public partial class UserSqlBackup
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.sqlBackupItemBindingSource = new BindingSource(this.components);
            this.sqlBackupItemBindingSource.DataSource = typeof(Capability.Implementations.Sql.SqlBackupItem);
            this.sqlBackupItemGroupFileBindingSource = new BindingSource(this.components);
            this.sqlBackupItemGroupFileBindingSource.DataSource = typeof(Capability.Implementations.Sql.SqlBackupItemGroupFile);
            this.toolStrip1 = new ToolStrip();
            this.toolStripDropDownButton1 = new ToolStripDropDownButton();
            this.toolStripMenuItemDbView = new ToolStripMenuItem();
            this.toolStripMenuItemFileView = new ToolStripMenuItem();
            this.toolStripButtonShowDbs = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.toolStripButtonShowBackupOptions = new ToolStripButton();
            this.toolStripButtonFilterOptions = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripButtonRefresh = new ToolStripButton();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.toolStripDropDownButtonRunMode = new ToolStripDropDownButton();
            this.runInteractivelyToolStripMenuItem = new ToolStripMenuItem();
            this.runScheduledToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator5 = new ToolStripSeparator();
            this.toolStripLabel4 = new ToolStripLabel();
            this.toolStripLabelSearch = new ToolStripLabel();
            this.toolStripTextBoxSearch = new ToolStripTextBox();
            this.toolStripSeparator6 = new ToolStripSeparator();
            this.toolStrip2 = new ToolStrip();
            this.toolStripButtonSelectAll = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripButtonClearAll = new ToolStripButton();
            this.splitContainerSqlBackupFilter = new SplitContainer();
            this.userFilterControl1 = new UserFilterControl();
            this.splitContainerSqlBackupOptions = new SplitContainer();
            this.propertyGridSqlBackupOptions = new PropertyGrid();
            this.panel3 = new Panel();
            this.panel4 = new Panel();
            this.panelDbView = new Panel();
            this.sqlBackupItemDataGridView = new DataGridView();
            this.dbNameDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.SqlAagName = new DataGridViewTextBoxColumn();
            this.SqlReplicaRole = new DataGridViewTextBoxColumn();
            this.DbSyncStateDesc = new DataGridViewTextBoxColumn();
            this.spaceUsedInMBDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.logUsedInMBDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.compatibilityDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.attributesDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.panelFileView = new Panel();
            this.sqlBackupItemGroupFileDataGridView = new DataGridView();
            this.dbNameDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            this.GroupName = new DataGridViewTextBoxColumn();
            this.LogicalName = new DataGridViewTextBoxColumn();
            this.spaceUsedInMBDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.physicalNameDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabel = new ToolStripStatusLabel();
            this.toolStripTaskStatusLabelName = new ToolStripStatusLabel();
            this.toolStripTaskStatusLabelState = new ToolStripStatusLabel();
            this.toolStripTaskStatusLabelMessages = new ToolStripStatusLabel();
            this.toolStripTaskProgressBar = new ToolStripProgressBar();
            this.SuspendLayout();

            this.toolStripMenuItemDbView.Name = "toolStripMenuItemDbView";
            this.toolStripMenuItemDbView.Click += new EventHandler(this.toolStripMenuItemDbView_Click);
            this.toolStripMenuItemFileView.Name = "toolStripMenuItemFileView";
            this.toolStripMenuItemFileView.Click += new EventHandler(this.toolStripMenuItemFileView_Click);
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.DropDownItems.AddRange(new ToolStripItem[] { this.toolStripMenuItemDbView, this.toolStripMenuItemFileView });
            this.toolStripButtonShowDbs.Name = "toolStripButtonShowDbs";
            this.toolStripButtonShowDbs.Click += new EventHandler(this.toolStripButtonShowDbs_Click);
            this.toolStripButtonShowBackupOptions.Name = "toolStripButtonShowBackupOptions";
            this.toolStripButtonShowBackupOptions.Click += new EventHandler(this.toolStripButtonShowBackupOptions_Click);
            this.toolStripButtonFilterOptions.Name = "toolStripButtonFilterOptions";
            this.toolStripButtonFilterOptions.Click += new EventHandler(this.toolStripButtonFilterOptions_Click);
            this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
            this.toolStripButtonRefresh.Click += new EventHandler(this.toolStripButtonRefresh_Click);
            this.runInteractivelyToolStripMenuItem.Name = "runInteractivelyToolStripMenuItem";
            this.runInteractivelyToolStripMenuItem.Click += new EventHandler(this.runInteractivelyToolStripMenuItem_Click);
            this.runScheduledToolStripMenuItem.Name = "runScheduledToolStripMenuItem";
            this.runScheduledToolStripMenuItem.Click += new EventHandler(this.runScheduledToolStripMenuItem_Click);
            this.toolStripDropDownButtonRunMode.Name = "toolStripDropDownButtonRunMode";
            this.toolStripDropDownButtonRunMode.DropDownItems.AddRange(new ToolStripItem[] { this.runInteractivelyToolStripMenuItem, this.runScheduledToolStripMenuItem });
            this.toolStripDropDownButtonRunMode.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.toolStripSplitButtonRunMode_DropDownItemClicked);
            this.toolStripLabel4.Name = "toolStripLabel4";
            this.toolStripLabelSearch.Name = "toolStripLabelSearch";
            this.toolStripTextBoxSearch.Name = "toolStripTextBoxSearch";
            this.toolStripTextBoxSearch.TextChanged += new EventHandler(this.toolStripTextBoxSearch_TextChanged);
            this.toolStripTextBoxSearch.Click += new EventHandler(this.toolStripTextBoxSearch_Click);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.toolStripDropDownButton1, this.toolStripButtonShowDbs, this.toolStripSeparator3,
                this.toolStripButtonShowBackupOptions, this.toolStripButtonFilterOptions, this.toolStripSeparator2,
                this.toolStripButtonRefresh, this.toolStripSeparator4, this.toolStripDropDownButtonRunMode,
                this.toolStripSeparator5, this.toolStripLabel4, this.toolStripLabelSearch, this.toolStripTextBoxSearch,
                this.toolStripSeparator6 });

            this.toolStripButtonSelectAll.Name = "toolStripButtonSelectAll";
            this.toolStripButtonSelectAll.Click += new EventHandler(this.toolStripButtonSelectAll_Click);
            this.toolStripButtonClearAll.Name = "toolStripButtonClearAll";
            this.toolStripButtonClearAll.Click += new EventHandler(this.toolStripButtonClearAll_Click);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Dock = DockStyle.Bottom;
            this.toolStrip2.Items.AddRange(new ToolStripItem[] { this.toolStripButtonSelectAll, this.toolStripSeparator1, this.toolStripButtonClearAll });

            SetupColumn(this.dbNameDataGridViewTextBoxColumn, "dbNameDataGridViewTextBoxColumn", "DbName");
            SetupColumn(this.SqlAagName, "SqlAagName", "SqlAagName");
            SetupColumn(this.SqlReplicaRole, "SqlReplicaRole", "SqlReplicaRole");
            SetupColumn(this.DbSyncStateDesc, "DbSyncStateDesc", "DbSyncStateDesc");
            SetupColumn(this.spaceUsedInMBDataGridViewTextBoxColumn, "spaceUsedInMBDataGridViewTextBoxColumn", "SpaceUsedInMB");
            SetupColumn(this.logUsedInMBDataGridViewTextBoxColumn, "logUsedInMBDataGridViewTextBoxColumn", "LogUsedInMB");
            SetupColumn(this.compatibilityDataGridViewTextBoxColumn, "compatibilityDataGridViewTextBoxColumn", "Compatibility");
            SetupColumn(this.attributesDataGridViewTextBoxColumn, "attributesDataGridViewTextBoxColumn", "Attributes");
            SetupGrid(this.sqlBackupItemDataGridView, "sqlBackupItemDataGridView", this.sqlBackupItemBindingSource);
            this.sqlBackupItemDataGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.dbNameDataGridViewTextBoxColumn, this.SqlAagName, this.SqlReplicaRole, this.DbSyncStateDesc,
                this.spaceUsedInMBDataGridViewTextBoxColumn, this.logUsedInMBDataGridViewTextBoxColumn,
                this.compatibilityDataGridViewTextBoxColumn, this.attributesDataGridViewTextBoxColumn });
            this.sqlBackupItemDataGridView.SelectionChanged += new EventHandler(this.sqlBackupItemDataGridView_SelectionChanged);
            this.sqlBackupItemDataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.sqlBackupItemDataGridView_DataBindingComplete);
            this.sqlBackupItemDataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.sqlBackupItemDataGridView_CellFormatting);
            this.sqlBackupItemDataGridView.DataError += new DataGridViewDataErrorEventHandler(this.sqlBackupItemDataGridView_DataError);
            this.sqlBackupItemDataGridView.MouseUp += new MouseEventHandler(this.sqlBackupItemDataGridView_MouseUp);
            this.panelDbView.Name = "panelDbView";
            this.panelDbView.Controls.Add(this.sqlBackupItemDataGridView);

            SetupColumn(this.dbNameDataGridViewTextBoxColumn1, "dbNameDataGridViewTextBoxColumn1", "DbName");
            SetupColumn(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1", "SqlAagName");
            SetupColumn(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2", "SqlReplicaRole");
            SetupColumn(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3", "DbSyncStateDesc");
            SetupColumn(this.GroupName, "GroupName", "GroupName");
            SetupColumn(this.LogicalName, "LogicalName", "LogicalName");
            SetupColumn(this.spaceUsedInMBDataGridViewTextBoxColumn1, "spaceUsedInMBDataGridViewTextBoxColumn1", "SpaceUsedInMB");
            SetupColumn(this.physicalNameDataGridViewTextBoxColumn, "physicalNameDataGridViewTextBoxColumn", "PhysicalName");
            SetupGrid(this.sqlBackupItemGroupFileDataGridView, "sqlBackupItemGroupFileDataGridView", this.sqlBackupItemGroupFileBindingSource);
            this.sqlBackupItemGroupFileDataGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.dbNameDataGridViewTextBoxColumn1, this.dataGridViewTextBoxColumn1, this.dataGridViewTextBoxColumn2,
                this.dataGridViewTextBoxColumn3, this.GroupName, this.LogicalName,
                this.spaceUsedInMBDataGridViewTextBoxColumn1, this.physicalNameDataGridViewTextBoxColumn });
            this.sqlBackupItemGroupFileDataGridView.SelectionChanged += new EventHandler(this.sqlBackupItemGroupFileDataGridView_SelectionChanged);
            this.sqlBackupItemGroupFileDataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.sqlBackupItemGroupFileDataGridView_DataBindingComplete);
            this.sqlBackupItemGroupFileDataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.sqlBackupItemGroupFileDataGridView_CellFormatting);
            this.sqlBackupItemGroupFileDataGridView.DataError += new DataGridViewDataErrorEventHandler(this.sqlBackupItemGroupFileDataGridView_DataError);
            this.sqlBackupItemGroupFileDataGridView.MouseUp += new MouseEventHandler(this.sqlBackupItemGroupFileDataGridView_MouseUp);
            this.panelFileView.Name = "panelFileView";
            this.panelFileView.Controls.Add(this.sqlBackupItemGroupFileDataGridView);

            this.panel4.Name = "panel4";
            this.panel4.Dock = DockStyle.Fill;
            this.panel4.Controls.Add(this.panelDbView);
            this.panel4.Controls.Add(this.panelFileView);
            this.panel3.Name = "panel3";
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Controls.Add(this.toolStrip2);

            this.propertyGridSqlBackupOptions.Name = "propertyGridSqlBackupOptions";
            this.propertyGridSqlBackupOptions.Dock = DockStyle.Fill;
            this.propertyGridSqlBackupOptions.ToolbarVisible = false;
            this.splitContainerSqlBackupOptions.Name = "splitContainerSqlBackupOptions";
            this.splitContainerSqlBackupOptions.Dock = DockStyle.Fill;
            this.splitContainerSqlBackupOptions.Panel1.Controls.Add(this.panel3);
            this.splitContainerSqlBackupOptions.Panel2.Controls.Add(this.propertyGridSqlBackupOptions);
            this.splitContainerSqlBackupOptions.Panel2Collapsed = true;

            this.userFilterControl1.Name = "userFilterControl1";
            this.userFilterControl1.Dock = DockStyle.Fill;
            this.splitContainerSqlBackupFilter.Name = "splitContainerSqlBackupFilter";
            this.splitContainerSqlBackupFilter.Dock = DockStyle.Fill;
            this.splitContainerSqlBackupFilter.Orientation = Orientation.Horizontal;
            this.splitContainerSqlBackupFilter.Panel1.Controls.Add(this.userFilterControl1);
            this.splitContainerSqlBackupFilter.Panel2.Controls.Add(this.splitContainerSqlBackupOptions);
            this.splitContainerSqlBackupFilter.Panel1Collapsed = true;

            this.contextMenuStrip1.Name = "contextMenuStrip1";

            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Spring = true;
            this.toolStripStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.toolStripTaskStatusLabelName.Name = "toolStripTaskStatusLabelName";
            this.toolStripTaskStatusLabelName.TextChanged += new EventHandler(this.toolStripTaskStatusLabelName_TextChanged);
            this.toolStripTaskStatusLabelName.VisibleChanged += new EventHandler(this.toolStripTaskStatusLabelName_VisibleChanged);
            this.toolStripTaskStatusLabelState.Name = "toolStripTaskStatusLabelState";
            this.toolStripTaskStatusLabelState.TextChanged += new EventHandler(this.toolStripTaskStatusLabelState_TextChanged);
            this.toolStripTaskStatusLabelMessages.Name = "toolStripTaskStatusLabelMessages";
            this.toolStripTaskStatusLabelMessages.TextChanged += new EventHandler(this.toolStripTaskStatusLabelMessages_TextChanged);
            this.toolStripTaskProgressBar.Name = "toolStripTaskProgressBar";
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
                this.toolStripStatusLabel, this.toolStripTaskStatusLabelName, this.toolStripTaskStatusLabelState,
                this.toolStripTaskStatusLabelMessages, this.toolStripTaskProgressBar });

            this.Name = "UserSqlBackup";
            this.Controls.Add(this.splitContainerSqlBackupFilter);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip1);
            this.Load += new EventHandler(this.UserSqlBackup_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void SetupColumn(DataGridViewTextBoxColumn column, string name, string property)
        {
            column.Name = name;
            column.DataPropertyName = property;
            column.HeaderText = property;
            column.ReadOnly = true;
        }

        private void SetupGrid(DataGridView grid, string name, BindingSource source)
        {
            grid.Name = name;
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.AutoGenerateColumns = false;
            grid.ContextMenuStrip = this.contextMenuStrip1;
            grid.DataSource = source;
        }
    }
}
