namespace Valmebex.Ux.Workloads.Common.Forms {
    partial class FormWorkloadTaskStatusDetailsCommon {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormWorkloadTaskStatusDetailsCommon));
            this.panel2 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.labelTotalFailed = new System.Windows.Forms.Label();
            this.taskStatusDetailsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.labelTotalBackedUp = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelTotalBytesInspected = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelTotalBytesTransferred = new System.Windows.Forms.Label();
            this.labelb = new System.Windows.Forms.Label();
            this.labelElapsedTime = new System.Windows.Forms.Label();
            this.labelOperationCurrentObject = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.labelOperationLastError = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelOperationDescription = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.taskStatusDetailsBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.labelTotalFailed);
            this.panel2.Controls.Add(this.labelTotalBackedUp);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.labelTotalBytesInspected);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.labelTotalBytesTransferred);
            this.panel2.Controls.Add(this.labelb);
            this.panel2.Controls.Add(this.labelElapsedTime);
            this.panel2.Controls.Add(this.labelOperationCurrentObject);
            this.panel2.Controls.Add(this.label19);
            this.panel2.Controls.Add(this.label18);
            this.panel2.Controls.Add(this.labelOperationLastError);
            this.panel2.Controls.Add(this.label17);
            this.panel2.Controls.Add(this.progressBar1);
            this.panel2.Controls.Add(this.labelStatus);
            this.panel2.Controls.Add(this.labelOperationDescription);
            this.panel2.Controls.Add(this.label16);
            this.panel2.Controls.Add(this.label15);
            this.panel2.Controls.Add(this.label13);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // labelTotalFailed
            // 
            this.labelTotalFailed.AutoEllipsis = true;
            this.labelTotalFailed.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsFailed", true));
            resources.ApplyResources(this.labelTotalFailed, "labelTotalFailed");
            this.labelTotalFailed.Name = "labelTotalFailed";
            // 
            // taskStatusDetailsBindingSource
            // 
            this.taskStatusDetailsBindingSource.DataSource = typeof(Capability.Implementations.Common.TsmTaskStatusDetails);
            // 
            // labelTotalBackedUp
            // 
            this.labelTotalBackedUp.AutoEllipsis = true;
            this.labelTotalBackedUp.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsSuccessful", true));
            resources.ApplyResources(this.labelTotalBackedUp, "labelTotalBackedUp");
            this.labelTotalBackedUp.Name = "labelTotalBackedUp";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // labelTotalBytesInspected
            // 
            this.labelTotalBytesInspected.AutoEllipsis = true;
            this.labelTotalBytesInspected.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalBytesInspected", true));
            resources.ApplyResources(this.labelTotalBytesInspected, "labelTotalBytesInspected");
            this.labelTotalBytesInspected.Name = "labelTotalBytesInspected";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelTotalBytesTransferred
            // 
            this.labelTotalBytesTransferred.AutoEllipsis = true;
            this.labelTotalBytesTransferred.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalBytesTransferred", true));
            resources.ApplyResources(this.labelTotalBytesTransferred, "labelTotalBytesTransferred");
            this.labelTotalBytesTransferred.Name = "labelTotalBytesTransferred";
            // 
            // labelb
            // 
            resources.ApplyResources(this.labelb, "labelb");
            this.labelb.Name = "labelb";
            // 
            // labelElapsedTime
            // 
            this.labelElapsedTime.AutoEllipsis = true;
            this.labelElapsedTime.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "ElapsedProcessingTime", true));
            resources.ApplyResources(this.labelElapsedTime, "labelElapsedTime");
            this.labelElapsedTime.Name = "labelElapsedTime";
            // 
            // labelOperationCurrentObject
            // 
            this.labelOperationCurrentObject.AutoEllipsis = true;
            this.labelOperationCurrentObject.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TaskCurrentObject", true));
            resources.ApplyResources(this.labelOperationCurrentObject, "labelOperationCurrentObject");
            this.labelOperationCurrentObject.Name = "labelOperationCurrentObject";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // labelOperationLastError
            // 
            this.labelOperationLastError.AutoEllipsis = true;
            this.labelOperationLastError.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TaskLastError", true));
            resources.ApplyResources(this.labelOperationLastError, "labelOperationLastError");
            this.labelOperationLastError.Name = "labelOperationLastError";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Value = 43;
            // 
            // labelStatus
            // 
            this.labelStatus.AutoEllipsis = true;
            this.labelStatus.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TaskStatus", true));
            resources.ApplyResources(this.labelStatus, "labelStatus");
            this.labelStatus.Name = "labelStatus";
            // 
            // labelOperationDescription
            // 
            this.labelOperationDescription.AutoEllipsis = true;
            this.labelOperationDescription.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TaskDescription", true));
            resources.ApplyResources(this.labelOperationDescription, "labelOperationDescription");
            this.labelOperationDescription.Name = "labelOperationDescription";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // FormWorkloadTaskStatusDetailsCommon
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Name = "FormWorkloadTaskStatusDetailsCommon";
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.taskStatusDetailsBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelTotalFailed;
        private System.Windows.Forms.Label labelTotalBackedUp;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelTotalBytesInspected;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelTotalBytesTransferred;
        private System.Windows.Forms.Label labelb;
        private System.Windows.Forms.Label labelElapsedTime;
        private System.Windows.Forms.Label labelOperationCurrentObject;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label labelOperationLastError;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label labelOperationDescription;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label13;
        public System.Windows.Forms.BindingSource taskStatusDetailsBindingSource;


    }
}
