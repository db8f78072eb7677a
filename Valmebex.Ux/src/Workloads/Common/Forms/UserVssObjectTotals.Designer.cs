namespace Valmebex.Ux.Workloads.Common.Forms
{
    partial class UserVssObjectTotals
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserVssObjectTotals));
            this.labelDeduplicatedValue = new System.Windows.Forms.Label();
            this.workloadTaskStatusBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.labelDeduplicated = new System.Windows.Forms.Label();
            this.labelFailedValue = new System.Windows.Forms.Label();
            this.labelFailed = new System.Windows.Forms.Label();
            this.labelExaminedValue = new System.Windows.Forms.Label();
            this.labelExamined = new System.Windows.Forms.Label();
            this.labelCompletedValue = new System.Windows.Forms.Label();
            this.labelCompleted = new System.Windows.Forms.Label();
            this.labelCategory = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.workloadTaskStatusBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDeduplicatedValue
            // 
            this.labelDeduplicatedValue.AutoEllipsis = true;
            this.labelDeduplicatedValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskStatusBindingSource, "TotalLogicalObjectsDeduplicated", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelDeduplicatedValue, "labelDeduplicatedValue");
            this.labelDeduplicatedValue.Name = "labelDeduplicatedValue";
            // 
            // workloadTaskStatusBindingSource
            // 
            this.workloadTaskStatusBindingSource.DataSource = typeof(Valmebex.Tasks.WorkloadTaskStatus);
            // 
            // labelDeduplicated
            // 
            resources.ApplyResources(this.labelDeduplicated, "labelDeduplicated");
            this.labelDeduplicated.Name = "labelDeduplicated";
            // 
            // labelFailedValue
            // 
            this.labelFailedValue.AutoEllipsis = true;
            this.labelFailedValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskStatusBindingSource, "Failed", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelFailedValue, "labelFailedValue");
            this.labelFailedValue.Name = "labelFailedValue";
            // 
            // labelFailed
            // 
            resources.ApplyResources(this.labelFailed, "labelFailed");
            this.labelFailed.Name = "labelFailed";
            // 
            // labelExaminedValue
            // 
            this.labelExaminedValue.AutoEllipsis = true;
            this.labelExaminedValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskStatusBindingSource, "Inspected", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelExaminedValue, "labelExaminedValue");
            this.labelExaminedValue.Name = "labelExaminedValue";
            // 
            // labelExamined
            // 
            resources.ApplyResources(this.labelExamined, "labelExamined");
            this.labelExamined.Name = "labelExamined";
            // 
            // labelCompletedValue
            // 
            this.labelCompletedValue.AutoEllipsis = true;
            this.labelCompletedValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskStatusBindingSource, "Completed", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0"));
            resources.ApplyResources(this.labelCompletedValue, "labelCompletedValue");
            this.labelCompletedValue.Name = "labelCompletedValue";
            // 
            // labelCompleted
            // 
            resources.ApplyResources(this.labelCompleted, "labelCompleted");
            this.labelCompleted.Name = "labelCompleted";
            // 
            // labelCategory
            // 
            resources.ApplyResources(this.labelCategory, "labelCategory");
            this.labelCategory.Name = "labelCategory";
            // 
            // UserVssObjectTotals
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.labelCategory);
            this.Controls.Add(this.labelDeduplicatedValue);
            this.Controls.Add(this.labelDeduplicated);
            this.Controls.Add(this.labelFailedValue);
            this.Controls.Add(this.labelFailed);
            this.Controls.Add(this.labelExaminedValue);
            this.Controls.Add(this.labelExamined);
            this.Controls.Add(this.labelCompletedValue);
            this.Controls.Add(this.labelCompleted);
            this.Name = "UserVssObjectTotals";
            this.Load += new System.EventHandler(this.UserVssObjectTotals_Load);
            ((System.ComponentModel.ISupportInitialize)(this.workloadTaskStatusBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelDeduplicatedValue;
        private System.Windows.Forms.Label labelDeduplicated;
        private System.Windows.Forms.Label labelFailedValue;
        private System.Windows.Forms.Label labelFailed;
        private System.Windows.Forms.Label labelExaminedValue;
        private System.Windows.Forms.Label labelExamined;
        private System.Windows.Forms.Label labelCompletedValue;
        private System.Windows.Forms.Label labelCompleted;
        private System.Windows.Forms.Label labelCategory;
        private System.Windows.Forms.BindingSource workloadTaskStatusBindingSource;
    }
}
