namespace Valmebex.Ux.Workloads.Common.Forms
{
    partial class UserStatusNormal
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserStatusNormal));
            this.labelDurationValue = new System.Windows.Forms.Label();
            this.workloadTaskBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.labelDuration = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelNameValue = new System.Windows.Forms.Label();
            this.labelMessages = new System.Windows.Forms.Label();
            this.labelPercent = new System.Windows.Forms.Label();
            this.labelTask = new System.Windows.Forms.Label();
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelResult = new System.Windows.Forms.Label();
            this.labelState = new System.Windows.Forms.Label();
            this.labelStateValue = new System.Windows.Forms.Label();
            this.labelResultValue = new System.Windows.Forms.Label();
            this.labelStartTimeValue = new System.Windows.Forms.Label();
            this.labelStartTime = new System.Windows.Forms.Label();
            this.textBoxMessages = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.workloadTaskBindingSource)).BeginInit();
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
            // progressBar1
            // 
            this.progressBar1.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.workloadTaskBindingSource, "PercentComplete", true));
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Value = 43;
            // 
            // labelNameValue
            // 
            this.labelNameValue.AutoEllipsis = true;
            this.labelNameValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskBindingSource, "Name", true));
            resources.ApplyResources(this.labelNameValue, "labelNameValue");
            this.labelNameValue.Name = "labelNameValue";
            // 
            // labelMessages
            // 
            resources.ApplyResources(this.labelMessages, "labelMessages");
            this.labelMessages.Name = "labelMessages";
            // 
            // labelPercent
            // 
            resources.ApplyResources(this.labelPercent, "labelPercent");
            this.labelPercent.Name = "labelPercent";
            // 
            // labelTask
            // 
            resources.ApplyResources(this.labelTask, "labelTask");
            this.labelTask.Name = "labelTask";
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // labelResult
            // 
            resources.ApplyResources(this.labelResult, "labelResult");
            this.labelResult.Name = "labelResult";
            // 
            // labelState
            // 
            resources.ApplyResources(this.labelState, "labelState");
            this.labelState.Name = "labelState";
            // 
            // labelStateValue
            // 
            resources.ApplyResources(this.labelStateValue, "labelStateValue");
            this.labelStateValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskBindingSource, "StateDisplay", true));
            this.labelStateValue.Name = "labelStateValue";
            // 
            // labelResultValue
            // 
            resources.ApplyResources(this.labelResultValue, "labelResultValue");
            this.labelResultValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskBindingSource, "Result", true));
            this.labelResultValue.Name = "labelResultValue";
            // 
            // labelStartTimeValue
            // 
            this.labelStartTimeValue.AutoEllipsis = true;
            this.labelStartTimeValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskBindingSource, "StartTime", true));
            resources.ApplyResources(this.labelStartTimeValue, "labelStartTimeValue");
            this.labelStartTimeValue.Name = "labelStartTimeValue";
            // 
            // labelStartTime
            // 
            resources.ApplyResources(this.labelStartTime, "labelStartTime");
            this.labelStartTime.Name = "labelStartTime";
            // 
            // textBoxMessages
            // 
            this.textBoxMessages.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxMessages.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.workloadTaskBindingSource, "Messages", true));
            resources.ApplyResources(this.textBoxMessages, "textBoxMessages");
            this.textBoxMessages.Name = "textBoxMessages";
            this.textBoxMessages.ReadOnly = true;
            // 
            // UserStatusNormal
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxMessages);
            this.Controls.Add(this.labelStartTimeValue);
            this.Controls.Add(this.labelStartTime);
            this.Controls.Add(this.labelResultValue);
            this.Controls.Add(this.labelStateValue);
            this.Controls.Add(this.labelState);
            this.Controls.Add(this.labelResult);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelDurationValue);
            this.Controls.Add(this.labelDuration);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.labelNameValue);
            this.Controls.Add(this.labelMessages);
            this.Controls.Add(this.labelPercent);
            this.Controls.Add(this.labelTask);
            this.Name = "UserStatusNormal";
            this.Load += new System.EventHandler(this.UserStatusNormal_Load);
            ((System.ComponentModel.ISupportInitialize)(this.workloadTaskBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelDurationValue;
        private System.Windows.Forms.Label labelDuration;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labelNameValue;
        private System.Windows.Forms.Label labelMessages;
        private System.Windows.Forms.Label labelPercent;
        private System.Windows.Forms.Label labelTask;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label labelResult;
        private System.Windows.Forms.Label labelState;
        private System.Windows.Forms.Label labelStateValue;
        private System.Windows.Forms.Label labelResultValue;
        private System.Windows.Forms.BindingSource workloadTaskBindingSource;
        private System.Windows.Forms.Label labelStartTimeValue;
        private System.Windows.Forms.Label labelStartTime;
        private System.Windows.Forms.TextBox textBoxMessages;
    }
}
