namespace Valmebex.Ux.Parts.DataWorkloadSelectableItems
{
    partial class WorkloadHostControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkloadHostControl));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageBackup = new System.Windows.Forms.TabPage();
            this.tabPageRestore = new System.Windows.Forms.TabPage();
            this.tabPageAutomate = new System.Windows.Forms.TabPage();
            this.selectableItemsControl1 = new Valmebex.Ux.Views.SelectableItemsControl();
            this.userWorkloadTaskManager1 = new Valmebex.Tasks.UserWorkloadTaskManager();
            this.workloadTaskBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageAutomate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.workloadTaskBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panel2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.userWorkloadTaskManager1);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tabControl1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPageBackup);
            this.tabControl1.Controls.Add(this.tabPageRestore);
            this.tabControl1.Controls.Add(this.tabPageAutomate);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            this.tabControl1.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Deselecting);
            // 
            // tabPageBackup
            // 
            resources.ApplyResources(this.tabPageBackup, "tabPageBackup");
            this.tabPageBackup.Name = "tabPageBackup";
            this.tabPageBackup.UseVisualStyleBackColor = true;
            // 
            // tabPageRestore
            // 
            resources.ApplyResources(this.tabPageRestore, "tabPageRestore");
            this.tabPageRestore.Name = "tabPageRestore";
            this.tabPageRestore.UseVisualStyleBackColor = true;
            // 
            // tabPageAutomate
            // 
            this.tabPageAutomate.Controls.Add(this.selectableItemsControl1);
            resources.ApplyResources(this.tabPageAutomate, "tabPageAutomate");
            this.tabPageAutomate.Name = "tabPageAutomate";
            this.tabPageAutomate.UseVisualStyleBackColor = true;
            // 
            // selectableItemsControl1
            // 
            this.selectableItemsControl1.BackColor = System.Drawing.SystemColors.ActiveCaption;
            resources.ApplyResources(this.selectableItemsControl1, "selectableItemsControl1");
            this.selectableItemsControl1.Name = "selectableItemsControl1";
            // 
            // userWorkloadTaskManager1
            // 
            this.userWorkloadTaskManager1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.userWorkloadTaskManager1, "userWorkloadTaskManager1");
            this.userWorkloadTaskManager1.Name = "userWorkloadTaskManager1";
            this.userWorkloadTaskManager1.ParentFormsView = null;
            // 
            // workloadTaskBindingSource
            // 
            this.workloadTaskBindingSource.DataSource = typeof(Valmebex.Tasks.WorkloadTask);
            // 
            // WorkloadHostControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.splitContainer1);
            this.Name = "WorkloadHostControl";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageAutomate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.workloadTaskBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageBackup;
        private System.Windows.Forms.TabPage tabPageRestore;
        private System.Windows.Forms.TabPage tabPageAutomate;
        private Valmebex.Ux.Views.SelectableItemsControl selectableItemsControl1;
        private System.Windows.Forms.BindingSource workloadTaskBindingSource;
        private Valmebex.Tasks.UserWorkloadTaskManager userWorkloadTaskManager1;
    }
}
