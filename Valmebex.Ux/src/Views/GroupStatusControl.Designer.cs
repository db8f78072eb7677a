namespace Valmebex.Ux.Views
{
    partial class GroupStatusControl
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupStatusControl));
            this.tabControlGroupStatus = new System.Windows.Forms.TabControl();
            this.tabPageGroupDashboard = new System.Windows.Forms.TabPage();
            this.statusControl1 = new StatusControl();
            this.tabPageGroupReports = new System.Windows.Forms.TabPage();
            this.reportingControl1 = new ReportingControl();
            this.tabPageGroupCommands = new System.Windows.Forms.TabPage();
            this.selectableItemsControl1 = new SelectableItemsControl();
            this.tabControlGroupStatus.SuspendLayout();
            this.tabPageGroupDashboard.SuspendLayout();
            this.tabPageGroupReports.SuspendLayout();
            this.tabPageGroupCommands.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlGroupStatus
            // 
            this.tabControlGroupStatus.Controls.Add(this.tabPageGroupDashboard);
            this.tabControlGroupStatus.Controls.Add(this.tabPageGroupReports);
            this.tabControlGroupStatus.Controls.Add(this.tabPageGroupCommands);
            resources.ApplyResources(this.tabControlGroupStatus, "tabControlGroupStatus");
            this.tabControlGroupStatus.Name = "tabControlGroupStatus";
            this.tabControlGroupStatus.SelectedIndex = 0;
            this.tabControlGroupStatus.SelectedIndexChanged += new System.EventHandler(this.tabControlGroupStatus_SelectedIndexChanged);
            // 
            // tabPageGroupDashboard
            // 
            this.tabPageGroupDashboard.Controls.Add(this.statusControl1);
            resources.ApplyResources(this.tabPageGroupDashboard, "tabPageGroupDashboard");
            this.tabPageGroupDashboard.Name = "tabPageGroupDashboard";
            this.tabPageGroupDashboard.UseVisualStyleBackColor = true;
            // 
            // statusControl1
            // 
            resources.ApplyResources(this.statusControl1, "statusControl1");
            this.statusControl1.Name = "statusControl1";
            // 
            // tabPageGroupReports
            // 
            this.tabPageGroupReports.Controls.Add(this.reportingControl1);
            resources.ApplyResources(this.tabPageGroupReports, "tabPageGroupReports");
            this.tabPageGroupReports.Name = "tabPageGroupReports";
            this.tabPageGroupReports.UseVisualStyleBackColor = true;
            // 
            // reportingControl1
            // 
            resources.ApplyResources(this.reportingControl1, "reportingControl1");
            this.reportingControl1.Name = "reportingControl1";
            // 
            // tabPageGroupCommands
            // 
            this.tabPageGroupCommands.Controls.Add(this.selectableItemsControl1);
            resources.ApplyResources(this.tabPageGroupCommands, "tabPageGroupCommands");
            this.tabPageGroupCommands.Name = "tabPageGroupCommands";
            this.tabPageGroupCommands.UseVisualStyleBackColor = true;
            // 
            // selectableItemsControl1
            // 
            this.selectableItemsControl1.BackColor = System.Drawing.SystemColors.ActiveCaption;
            resources.ApplyResources(this.selectableItemsControl1, "selectableItemsControl1");
            this.selectableItemsControl1.Name = "selectableItemsControl1";
            this.selectableItemsControl1.GroupMode = false;
            // 
            // GroupStatusControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControlGroupStatus);
            this.Name = "GroupStatusControl";
            this.tabControlGroupStatus.ResumeLayout(false);
            this.tabPageGroupDashboard.ResumeLayout(false);
            this.tabPageGroupReports.ResumeLayout(false);
            this.tabPageGroupCommands.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabControlGroupStatus;
        private System.Windows.Forms.TabPage tabPageGroupDashboard;
        private StatusControl statusControl1;
        private System.Windows.Forms.TabPage tabPageGroupReports;
        private ReportingControl reportingControl1;
        private System.Windows.Forms.TabPage tabPageGroupCommands;
        private SelectableItemsControl selectableItemsControl1;
    }
}
