namespace Valmebex.Ux.Workloads.Common.Forms {
    partial class FormWorkloadTaskStatusDetailsRecover {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormWorkloadTaskStatusDetailsRecover));
            this.panelDetails = new System.Windows.Forms.Panel();
            this.groupBytes = new System.Windows.Forms.GroupBox();
            this.labelTotalBytesTransferredDetails = new System.Windows.Forms.Label();
            this.taskStatusDetailsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.label6 = new System.Windows.Forms.Label();
            this.labelAggregateTransferRate = new System.Windows.Forms.Label();
            this.labelNetworkTransferRate = new System.Windows.Forms.Label();
            this.labele = new System.Windows.Forms.Label();
            this.labeld = new System.Windows.Forms.Label();
            this.labelTotalLFBytesTransferred = new System.Windows.Forms.Label();
            this.labelc = new System.Windows.Forms.Label();
            this.groupTotals = new System.Windows.Forms.GroupBox();
            this.labelTotalFailedDetails = new System.Windows.Forms.Label();
            this.labelTotalRequestedDetails = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.labelTotalRestored = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.labelTotalSkipped = new System.Windows.Forms.Label();
            this.labelTotalInspected = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.panelDetails.SuspendLayout();
            this.groupBytes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.taskStatusDetailsBindingSource)).BeginInit();
            this.groupTotals.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDetails
            // 
            this.panelDetails.Controls.Add(this.groupBytes);
            this.panelDetails.Controls.Add(this.groupTotals);
            resources.ApplyResources(this.panelDetails, "panelDetails");
            this.panelDetails.Name = "panelDetails";
            // 
            // groupBytes
            // 
            this.groupBytes.Controls.Add(this.labelTotalBytesTransferredDetails);
            this.groupBytes.Controls.Add(this.label6);
            this.groupBytes.Controls.Add(this.labelAggregateTransferRate);
            this.groupBytes.Controls.Add(this.labelNetworkTransferRate);
            this.groupBytes.Controls.Add(this.labele);
            this.groupBytes.Controls.Add(this.labeld);
            this.groupBytes.Controls.Add(this.labelTotalLFBytesTransferred);
            this.groupBytes.Controls.Add(this.labelc);
            resources.ApplyResources(this.groupBytes, "groupBytes");
            this.groupBytes.Name = "groupBytes";
            this.groupBytes.TabStop = false;
            // 
            // labelTotalBytesTransferredDetails
            // 
            this.labelTotalBytesTransferredDetails.AutoEllipsis = true;
            this.labelTotalBytesTransferredDetails.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalBytesTransferred", true));
            resources.ApplyResources(this.labelTotalBytesTransferredDetails, "labelTotalBytesTransferredDetails");
            this.labelTotalBytesTransferredDetails.Name = "labelTotalBytesTransferredDetails";
            // 
            // taskStatusDetailsBindingSource
            // 
            this.taskStatusDetailsBindingSource.DataSource = typeof(Capability.Implementations.Common.TsmTaskStatusDetailsRestore);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // labelAggregateTransferRate
            // 
            this.labelAggregateTransferRate.AutoEllipsis = true;
            this.labelAggregateTransferRate.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "AggregateTransferRate", true));
            resources.ApplyResources(this.labelAggregateTransferRate, "labelAggregateTransferRate");
            this.labelAggregateTransferRate.Name = "labelAggregateTransferRate";
            // 
            // labelNetworkTransferRate
            // 
            this.labelNetworkTransferRate.AutoEllipsis = true;
            this.labelNetworkTransferRate.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "NetworkTransferRate", true));
            resources.ApplyResources(this.labelNetworkTransferRate, "labelNetworkTransferRate");
            this.labelNetworkTransferRate.Name = "labelNetworkTransferRate";
            // 
            // labele
            // 
            resources.ApplyResources(this.labele, "labele");
            this.labele.Name = "labele";
            // 
            // labeld
            // 
            resources.ApplyResources(this.labeld, "labeld");
            this.labeld.Name = "labeld";
            // 
            // labelTotalLFBytesTransferred
            // 
            this.labelTotalLFBytesTransferred.AutoEllipsis = true;
            this.labelTotalLFBytesTransferred.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalLFBytesTransferred", true));
            resources.ApplyResources(this.labelTotalLFBytesTransferred, "labelTotalLFBytesTransferred");
            this.labelTotalLFBytesTransferred.Name = "labelTotalLFBytesTransferred";
            // 
            // labelc
            // 
            resources.ApplyResources(this.labelc, "labelc");
            this.labelc.Name = "labelc";
            // 
            // groupTotals
            // 
            this.groupTotals.Controls.Add(this.labelTotalFailedDetails);
            this.groupTotals.Controls.Add(this.labelTotalRequestedDetails);
            this.groupTotals.Controls.Add(this.label21);
            this.groupTotals.Controls.Add(this.label22);
            this.groupTotals.Controls.Add(this.labelTotalRestored);
            this.groupTotals.Controls.Add(this.label23);
            this.groupTotals.Controls.Add(this.labelTotalSkipped);
            this.groupTotals.Controls.Add(this.labelTotalInspected);
            this.groupTotals.Controls.Add(this.label28);
            this.groupTotals.Controls.Add(this.label30);
            resources.ApplyResources(this.groupTotals, "groupTotals");
            this.groupTotals.Name = "groupTotals";
            this.groupTotals.TabStop = false;
            // 
            // labelTotalFailedDetails
            // 
            this.labelTotalFailedDetails.AutoEllipsis = true;
            this.labelTotalFailedDetails.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsFailed", true));
            resources.ApplyResources(this.labelTotalFailedDetails, "labelTotalFailedDetails");
            this.labelTotalFailedDetails.Name = "labelTotalFailedDetails";
            // 
            // labelTotalRequestedDetails
            // 
            this.labelTotalRequestedDetails.AutoEllipsis = true;
            this.labelTotalRequestedDetails.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsRequested", true));
            resources.ApplyResources(this.labelTotalRequestedDetails, "labelTotalRequestedDetails");
            this.labelTotalRequestedDetails.Name = "labelTotalRequestedDetails";
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.Name = "label21";
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // labelTotalRestored
            // 
            this.labelTotalRestored.AutoEllipsis = true;
            this.labelTotalRestored.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsSuccessful", true));
            resources.ApplyResources(this.labelTotalRestored, "labelTotalRestored");
            this.labelTotalRestored.Name = "labelTotalRestored";
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // labelTotalSkipped
            // 
            this.labelTotalSkipped.AutoEllipsis = true;
            this.labelTotalSkipped.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsSkipped", true));
            resources.ApplyResources(this.labelTotalSkipped, "labelTotalSkipped");
            this.labelTotalSkipped.Name = "labelTotalSkipped";
            // 
            // labelTotalInspected
            // 
            this.labelTotalInspected.AutoEllipsis = true;
            this.labelTotalInspected.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsInspected", true));
            resources.ApplyResources(this.labelTotalInspected, "labelTotalInspected");
            this.labelTotalInspected.Name = "labelTotalInspected";
            // 
            // label28
            // 
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
            // 
            // label30
            // 
            resources.ApplyResources(this.label30, "label30");
            this.label30.Name = "label30";
            // 
            // FormWorkloadTaskStatusDetailsRecover
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelDetails);
            this.Name = "FormWorkloadTaskStatusDetailsRecover";
            this.panelDetails.ResumeLayout(false);
            this.groupBytes.ResumeLayout(false);
            this.groupBytes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.taskStatusDetailsBindingSource)).EndInit();
            this.groupTotals.ResumeLayout(false);
            this.groupTotals.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelDetails;
        private System.Windows.Forms.GroupBox groupBytes;
        private System.Windows.Forms.Label labelTotalBytesTransferredDetails;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label labelAggregateTransferRate;
        private System.Windows.Forms.Label labelNetworkTransferRate;
        private System.Windows.Forms.Label labele;
        private System.Windows.Forms.Label labeld;
        private System.Windows.Forms.Label labelTotalLFBytesTransferred;
        private System.Windows.Forms.Label labelc;
        private System.Windows.Forms.GroupBox groupTotals;
        private System.Windows.Forms.Label labelTotalFailedDetails;
        private System.Windows.Forms.Label labelTotalRequestedDetails;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label labelTotalRestored;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label labelTotalSkipped;
        private System.Windows.Forms.Label labelTotalInspected;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label30;
        public System.Windows.Forms.BindingSource taskStatusDetailsBindingSource;
    }
}
