namespace Valmebex.Ux.Parts.Forms
{
    partial class UserFavoriteLinks
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserFavoriteLinks));
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.storageDeviceDataGridView = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.storageDeviceBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.storageDeviceBindingNavigator = new System.Windows.Forms.BindingNavigator(this.components);
            this.bindingNavigatorAddNewItem = new System.Windows.Forms.ToolStripButton();
            this.bindingNavigatorDeleteItem = new System.Windows.Forms.ToolStripButton();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.storageDeviceDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.storageDeviceBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.storageDeviceBindingNavigator)).BeginInit();
            this.storageDeviceBindingNavigator.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.storageDeviceBindingNavigator);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.storageDeviceDataGridView);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // storageDeviceDataGridView
            // 
            this.storageDeviceDataGridView.AllowUserToAddRows = false;
            this.storageDeviceDataGridView.AllowUserToResizeRows = false;
            this.storageDeviceDataGridView.AutoGenerateColumns = false;
            this.storageDeviceDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.storageDeviceDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.storageDeviceDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.storageDeviceDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2});
            this.storageDeviceDataGridView.DataSource = this.storageDeviceBindingSource;
            resources.ApplyResources(this.storageDeviceDataGridView, "storageDeviceDataGridView");
            this.storageDeviceDataGridView.MultiSelect = false;
            this.storageDeviceDataGridView.Name = "storageDeviceDataGridView";
            this.storageDeviceDataGridView.RowHeadersVisible = false;
            this.storageDeviceDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.storageDeviceDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.storageDeviceDataGridView_CellFormatting);
            this.storageDeviceDataGridView.CellLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.storageDeviceDataGridView_CellLeave);
            this.storageDeviceDataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.storageDeviceDataGridView_CellValidating);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "Name";
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn2.DataPropertyName = "Uri";
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // storageDeviceBindingSource
            // 
            this.storageDeviceBindingSource.DataSource = typeof(Valmebex.Common.FavoriteLink);
            // 
            // storageDeviceBindingNavigator
            // 
            this.storageDeviceBindingNavigator.AddNewItem = this.bindingNavigatorAddNewItem;
            this.storageDeviceBindingNavigator.BindingSource = this.storageDeviceBindingSource;
            this.storageDeviceBindingNavigator.CountItem = null;
            this.storageDeviceBindingNavigator.DeleteItem = this.bindingNavigatorDeleteItem;
            this.storageDeviceBindingNavigator.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bindingNavigatorAddNewItem,
            this.bindingNavigatorDeleteItem});
            resources.ApplyResources(this.storageDeviceBindingNavigator, "storageDeviceBindingNavigator");
            this.storageDeviceBindingNavigator.MoveFirstItem = null;
            this.storageDeviceBindingNavigator.MoveLastItem = null;
            this.storageDeviceBindingNavigator.MoveNextItem = null;
            this.storageDeviceBindingNavigator.MovePreviousItem = null;
            this.storageDeviceBindingNavigator.Name = "storageDeviceBindingNavigator";
            this.storageDeviceBindingNavigator.PositionItem = null;
            // 
            // bindingNavigatorAddNewItem
            // 
            resources.ApplyResources(this.bindingNavigatorAddNewItem, "bindingNavigatorAddNewItem");
            this.bindingNavigatorAddNewItem.Name = "bindingNavigatorAddNewItem";
            // 
            // bindingNavigatorDeleteItem
            // 
            resources.ApplyResources(this.bindingNavigatorDeleteItem, "bindingNavigatorDeleteItem");
            this.bindingNavigatorDeleteItem.Name = "bindingNavigatorDeleteItem";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // UserFavoriteLinks
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel1);
            this.Name = "UserFavoriteLinks";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.storageDeviceDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.storageDeviceBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.storageDeviceBindingNavigator)).EndInit();
            this.storageDeviceBindingNavigator.ResumeLayout(false);
            this.storageDeviceBindingNavigator.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.DataGridView storageDeviceDataGridView;
        private System.Windows.Forms.BindingSource storageDeviceBindingSource;
        private System.Windows.Forms.BindingNavigator storageDeviceBindingNavigator;
        private System.Windows.Forms.ToolStripButton bindingNavigatorAddNewItem;
        private System.Windows.Forms.ToolStripButton bindingNavigatorDeleteItem;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
    }
}
