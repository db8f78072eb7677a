namespace Valmebex.Ux.Parts.Forms
{
    partial class UserPropertiesAlwaysOnPreferences
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesAlwaysOnPreferences));
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.labelAvailabilityReplicas = new System.Windows.Forms.Label();
            this.labelSQLServer = new System.Windows.Forms.Label();
            this.comboBoxAvailabilityGroup = new System.Windows.Forms.ComboBox();
            this.dataGridViewAvailabilityReplicas = new System.Windows.Forms.DataGridView();
            this.serverInstanceDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Role = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.backupPriorityDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Preferred = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.availabilityReplicaPropertiesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.availabilityDatabasePropertiesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.labelAvailabilityDatabases = new System.Windows.Forms.Label();
            this.dataGridViewAvailabilityDatabases = new System.Windows.Forms.DataGridView();
            this.databaseNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.replicaDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.synchronizationStateDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.labelPreferredReplica = new System.Windows.Forms.Label();
            this.comboBoxBackupPreferences = new System.Windows.Forms.ComboBox();
            this.labelHeader = new System.Windows.Forms.Label();
            this.buttonFailover = new System.Windows.Forms.Button();
            this.labelEnterPriority = new System.Windows.Forms.Label();
            this.textBoxInformation = new System.Windows.Forms.TextBox();
            this.labelPrimary = new System.Windows.Forms.Label();
            this.labelPrimaryReplica = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAvailabilityReplicas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.availabilityReplicaPropertiesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.availabilityDatabasePropertiesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAvailabilityDatabases)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // labelAvailabilityReplicas
            // 
            resources.ApplyResources(this.labelAvailabilityReplicas, "labelAvailabilityReplicas");
            this.labelAvailabilityReplicas.Name = "labelAvailabilityReplicas";
            // 
            // labelSQLServer
            // 
            resources.ApplyResources(this.labelSQLServer, "labelSQLServer");
            this.labelSQLServer.Name = "labelSQLServer";
            // 
            // comboBoxAvailabilityGroup
            // 
            this.comboBoxAvailabilityGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAvailabilityGroup.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAvailabilityGroup, "comboBoxAvailabilityGroup");
            this.comboBoxAvailabilityGroup.Name = "comboBoxAvailabilityGroup";
            this.comboBoxAvailabilityGroup.SelectedIndexChanged += new System.EventHandler(this.comboBoxAvailabilityGroup_SelectedIndexChanged);
            this.comboBoxAvailabilityGroup.SelectionChangeCommitted += new System.EventHandler(this.comboBoxAvailabilityGroup_SelectionChangeCommitted);
            this.comboBoxAvailabilityGroup.Enter += new System.EventHandler(this.comboBoxAvailabilityGroup_Enter);
            // 
            // dataGridViewAvailabilityReplicas
            // 
            this.dataGridViewAvailabilityReplicas.AllowUserToAddRows = false;
            this.dataGridViewAvailabilityReplicas.AllowUserToDeleteRows = false;
            this.dataGridViewAvailabilityReplicas.AllowUserToResizeRows = false;
            this.dataGridViewAvailabilityReplicas.AutoGenerateColumns = false;
            this.dataGridViewAvailabilityReplicas.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewAvailabilityReplicas.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridViewAvailabilityReplicas.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewAvailabilityReplicas.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.serverInstanceDataGridViewTextBoxColumn,
            this.Role,
            this.backupPriorityDataGridViewTextBoxColumn,
            this.Preferred});
            this.dataGridViewAvailabilityReplicas.DataSource = this.availabilityReplicaPropertiesBindingSource;
            resources.ApplyResources(this.dataGridViewAvailabilityReplicas, "dataGridViewAvailabilityReplicas");
            this.dataGridViewAvailabilityReplicas.MultiSelect = false;
            this.dataGridViewAvailabilityReplicas.Name = "dataGridViewAvailabilityReplicas";
            this.dataGridViewAvailabilityReplicas.RowHeadersVisible = false;
            this.dataGridViewAvailabilityReplicas.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewAvailabilityReplicas.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewAvailabilityReplicas_CellEndEdit);
            this.dataGridViewAvailabilityReplicas.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewAvailabilityReplicas_DataError);
            this.dataGridViewAvailabilityReplicas.SelectionChanged += new System.EventHandler(this.dataGridViewAvailabilityReplicas_SelectionChanged);
            // 
            // serverInstanceDataGridViewTextBoxColumn
            // 
            this.serverInstanceDataGridViewTextBoxColumn.DataPropertyName = "ServerInstance";
            resources.ApplyResources(this.serverInstanceDataGridViewTextBoxColumn, "serverInstanceDataGridViewTextBoxColumn");
            this.serverInstanceDataGridViewTextBoxColumn.Name = "serverInstanceDataGridViewTextBoxColumn";
            this.serverInstanceDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // Role
            // 
            this.Role.DataPropertyName = "Role";
            resources.ApplyResources(this.Role, "Role");
            this.Role.Name = "Role";
            this.Role.ReadOnly = true;
            this.Role.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // backupPriorityDataGridViewTextBoxColumn
            // 
            this.backupPriorityDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.backupPriorityDataGridViewTextBoxColumn.DataPropertyName = "BackupPriority";
            resources.ApplyResources(this.backupPriorityDataGridViewTextBoxColumn, "backupPriorityDataGridViewTextBoxColumn");
            this.backupPriorityDataGridViewTextBoxColumn.Name = "backupPriorityDataGridViewTextBoxColumn";
            // 
            // Preferred
            // 
            this.Preferred.DataPropertyName = "Preferred";
            this.Preferred.FillWeight = 80F;
            resources.ApplyResources(this.Preferred, "Preferred");
            this.Preferred.Name = "Preferred";
            this.Preferred.ReadOnly = true;
            // 
            // availabilityReplicaPropertiesBindingSource
            // 
            this.availabilityReplicaPropertiesBindingSource.DataSource = typeof(Valmebex.Ux.Workloads.SQL.Objects.AvailabilityReplicaProperties);
            // 
            // availabilityDatabasePropertiesBindingSource
            // 
            this.availabilityDatabasePropertiesBindingSource.DataSource = typeof(Valmebex.Ux.Workloads.SQL.Objects.AvailabilityDatabaseProperties);
            // 
            // labelAvailabilityDatabases
            // 
            resources.ApplyResources(this.labelAvailabilityDatabases, "labelAvailabilityDatabases");
            this.labelAvailabilityDatabases.Name = "labelAvailabilityDatabases";
            // 
            // dataGridViewAvailabilityDatabases
            // 
            this.dataGridViewAvailabilityDatabases.AllowUserToAddRows = false;
            this.dataGridViewAvailabilityDatabases.AllowUserToDeleteRows = false;
            this.dataGridViewAvailabilityDatabases.AllowUserToResizeRows = false;
            this.dataGridViewAvailabilityDatabases.AutoGenerateColumns = false;
            this.dataGridViewAvailabilityDatabases.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewAvailabilityDatabases.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridViewAvailabilityDatabases.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewAvailabilityDatabases.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.databaseNameDataGridViewTextBoxColumn,
            this.replicaDataGridViewTextBoxColumn,
            this.synchronizationStateDataGridViewTextBoxColumn});
            this.dataGridViewAvailabilityDatabases.DataSource = this.availabilityDatabasePropertiesBindingSource;
            resources.ApplyResources(this.dataGridViewAvailabilityDatabases, "dataGridViewAvailabilityDatabases");
            this.dataGridViewAvailabilityDatabases.MultiSelect = false;
            this.dataGridViewAvailabilityDatabases.Name = "dataGridViewAvailabilityDatabases";
            this.dataGridViewAvailabilityDatabases.ReadOnly = true;
            this.dataGridViewAvailabilityDatabases.RowHeadersVisible = false;
            this.dataGridViewAvailabilityDatabases.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewAvailabilityDatabases.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewAvailabilityDatabases_DataError);
            // 
            // databaseNameDataGridViewTextBoxColumn
            // 
            this.databaseNameDataGridViewTextBoxColumn.DataPropertyName = "DatabaseName";
            resources.ApplyResources(this.databaseNameDataGridViewTextBoxColumn, "databaseNameDataGridViewTextBoxColumn");
            this.databaseNameDataGridViewTextBoxColumn.Name = "databaseNameDataGridViewTextBoxColumn";
            this.databaseNameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // replicaDataGridViewTextBoxColumn
            // 
            this.replicaDataGridViewTextBoxColumn.DataPropertyName = "Replica";
            resources.ApplyResources(this.replicaDataGridViewTextBoxColumn, "replicaDataGridViewTextBoxColumn");
            this.replicaDataGridViewTextBoxColumn.Name = "replicaDataGridViewTextBoxColumn";
            this.replicaDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // synchronizationStateDataGridViewTextBoxColumn
            // 
            this.synchronizationStateDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.synchronizationStateDataGridViewTextBoxColumn.DataPropertyName = "SynchronizationState";
            resources.ApplyResources(this.synchronizationStateDataGridViewTextBoxColumn, "synchronizationStateDataGridViewTextBoxColumn");
            this.synchronizationStateDataGridViewTextBoxColumn.Name = "synchronizationStateDataGridViewTextBoxColumn";
            this.synchronizationStateDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // labelPreferredReplica
            // 
            resources.ApplyResources(this.labelPreferredReplica, "labelPreferredReplica");
            this.labelPreferredReplica.Name = "labelPreferredReplica";
            // 
            // comboBoxBackupPreferences
            // 
            this.comboBoxBackupPreferences.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBackupPreferences.FormattingEnabled = true;
            this.comboBoxBackupPreferences.Items.AddRange(new object[] {
            resources.GetString("comboBoxBackupPreferences.Items"),
            resources.GetString("comboBoxBackupPreferences.Items1")});
            resources.ApplyResources(this.comboBoxBackupPreferences, "comboBoxBackupPreferences");
            this.comboBoxBackupPreferences.Name = "comboBoxBackupPreferences";
            this.comboBoxBackupPreferences.SelectedIndexChanged += new System.EventHandler(this.comboBoxBackupPreferences_SelectedIndexChanged);
            // 
            // labelHeader
            // 
            resources.ApplyResources(this.labelHeader, "labelHeader");
            this.labelHeader.Name = "labelHeader";
            // 
            // buttonFailover
            // 
            resources.ApplyResources(this.buttonFailover, "buttonFailover");
            this.buttonFailover.Name = "buttonFailover";
            this.buttonFailover.UseVisualStyleBackColor = true;
            this.buttonFailover.Click += new System.EventHandler(this.buttonFailover_Click);
            // 
            // labelEnterPriority
            // 
            resources.ApplyResources(this.labelEnterPriority, "labelEnterPriority");
            this.labelEnterPriority.Name = "labelEnterPriority";
            // 
            // textBoxInformation
            // 
            this.textBoxInformation.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxInformation.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxInformation, "textBoxInformation");
            this.textBoxInformation.Name = "textBoxInformation";
            this.textBoxInformation.ReadOnly = true;
            this.textBoxInformation.TextChanged += new System.EventHandler(this.textBoxInformation_TextChanged);
            // 
            // labelPrimary
            // 
            resources.ApplyResources(this.labelPrimary, "labelPrimary");
            this.labelPrimary.Name = "labelPrimary";
            // 
            // labelPrimaryReplica
            // 
            resources.ApplyResources(this.labelPrimaryReplica, "labelPrimaryReplica");
            this.labelPrimaryReplica.Name = "labelPrimaryReplica";
            // 
            // UserPropertiesAlwaysOnPreferences
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxInformation);
            this.Controls.Add(this.labelEnterPriority);
            this.Controls.Add(this.buttonFailover);
            this.Controls.Add(this.labelHeader);
            this.Controls.Add(this.dataGridViewAvailabilityDatabases);
            this.Controls.Add(this.dataGridViewAvailabilityReplicas);
            this.Controls.Add(this.labelAvailabilityDatabases);
            this.Controls.Add(this.comboBoxBackupPreferences);
            this.Controls.Add(this.comboBoxAvailabilityGroup);
            this.Controls.Add(this.labelAvailabilityReplicas);
            this.Controls.Add(this.labelPreferredReplica);
            this.Controls.Add(this.labelPrimaryReplica);
            this.Controls.Add(this.labelPrimary);
            this.Controls.Add(this.labelSQLServer);
            this.Name = "UserPropertiesAlwaysOnPreferences";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAvailabilityReplicas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.availabilityReplicaPropertiesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.availabilityDatabasePropertiesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAvailabilityDatabases)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Label labelAvailabilityReplicas;
        private System.Windows.Forms.Label labelSQLServer;
        private System.Windows.Forms.DataGridView dataGridViewAvailabilityReplicas;
        private System.Windows.Forms.ComboBox comboBoxAvailabilityGroup;
        private System.Windows.Forms.BindingSource availabilityReplicaPropertiesBindingSource;
        private System.Windows.Forms.BindingSource availabilityDatabasePropertiesBindingSource;
        private System.Windows.Forms.DataGridView dataGridViewAvailabilityDatabases;
        private System.Windows.Forms.Label labelAvailabilityDatabases;
        private System.Windows.Forms.Label labelPreferredReplica;
        private System.Windows.Forms.ComboBox comboBoxBackupPreferences;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Button buttonFailover;
        private System.Windows.Forms.Label labelEnterPriority;
        private System.Windows.Forms.TextBox textBoxInformation;
        private System.Windows.Forms.Label labelPrimary;
        private System.Windows.Forms.DataGridViewTextBoxColumn databaseNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn replicaDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn synchronizationStateDataGridViewTextBoxColumn;
        private System.Windows.Forms.Label labelPrimaryReplica;
        private System.Windows.Forms.DataGridViewTextBoxColumn serverInstanceDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn Role;
        private System.Windows.Forms.DataGridViewTextBoxColumn backupPriorityDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn Preferred;
    }
}
