/*
 * Builds a fixed layout in InitializeComponent: one panel docked into the control holds three
 * group boxes, and each value label gets a Text binding with formatting enabled to a named
 * property of the object behind taskStatusDetailsBindingSource. Layout and binding-source
 * initialization are suspended while the children are created and configured, then resumed in the
 * same order, so resources and bindings apply together. The control loads no data itself; whatever
 * object the owner puts into the binding source drives every bound label.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    /// Read-only panel of task statistics. Labels with a data binding show values from
    /// taskStatusDetailsBindingSource; the rest only show captions loaded from the resource file.
    /// </summary>
    public class FormWorkloadTaskStatusDetailsProtect : UserControl
    {
        public FormWorkloadTaskStatusDetailsProtect()
        {
            // Must run before the control is used, since it creates every child label and the
            // binding source; the fields stay null until it returns.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the binding source, so it is released here; on the finalizer path
            // (disposing false) managed objects are left alone.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call disposes the child controls added to Controls, which includes
            // panelDetails and everything inside it.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormWorkloadTaskStatusDetailsProtect));
            this.panelDetails = new System.Windows.Forms.Panel();
            this.groupBytes = new System.Windows.Forms.GroupBox();
            this.labelTotalBytesTransferredDetails = new System.Windows.Forms.Label();
            this.taskStatusDetailsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.labelTotalBytesInspectedDetails = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.labela = new System.Windows.Forms.Label();
            this.labelAggregateTransferRate = new System.Windows.Forms.Label();
            this.labelNetworkTransferRate = new System.Windows.Forms.Label();
            this.labele = new System.Windows.Forms.Label();
            this.labeld = new System.Windows.Forms.Label();
            this.labelTotalLFBytesTransferred = new System.Windows.Forms.Label();
            this.labelc = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelTotalDeduplicated = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.labelTotalObjectsCompressed = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.labelObjectsCompressedByRatio = new System.Windows.Forms.Label();
            this.labelTotalDataReductionRatio = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.groupTotals = new System.Windows.Forms.GroupBox();
            this.labelTotalFailedDetails = new System.Windows.Forms.Label();
            this.labelTotalBackedUpDetails = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.labelTotalObjectsExcluded = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.labelTotalUpdated = new System.Windows.Forms.Label();
            this.labelTotalRebound = new System.Windows.Forms.Label();
            this.labelTotalAssigned = new System.Windows.Forms.Label();
            this.labelTotalExpired = new System.Windows.Forms.Label();
            this.labelTotalInspected = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.panelDetails.SuspendLayout();
            this.groupBytes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.taskStatusDetailsBindingSource)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupTotals.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDetails
            // 
            this.panelDetails.Controls.Add(this.groupBytes);
            this.panelDetails.Controls.Add(this.groupBox1);
            this.panelDetails.Controls.Add(this.groupTotals);
            resources.ApplyResources(this.panelDetails, "panelDetails");
            this.panelDetails.Name = "panelDetails";
            // 
            // groupBytes
            // 
            this.groupBytes.Controls.Add(this.labelTotalBytesTransferredDetails);
            this.groupBytes.Controls.Add(this.labelTotalBytesInspectedDetails);
            this.groupBytes.Controls.Add(this.label6);
            this.groupBytes.Controls.Add(this.labela);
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
            this.taskStatusDetailsBindingSource.DataSource = typeof(Capability.Implementations.Common.TsmTaskStatusDetailsBackup);
            // 
            // labelTotalBytesInspectedDetails
            // 
            this.labelTotalBytesInspectedDetails.AutoEllipsis = true;
            this.labelTotalBytesInspectedDetails.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalBytesInspected", true));
            resources.ApplyResources(this.labelTotalBytesInspectedDetails, "labelTotalBytesInspectedDetails");
            this.labelTotalBytesInspectedDetails.Name = "labelTotalBytesInspectedDetails";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // labela
            // 
            resources.ApplyResources(this.labela, "labela");
            this.labela.Name = "labela";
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
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelTotalDeduplicated);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label14);
            this.groupBox1.Controls.Add(this.labelTotalObjectsCompressed);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.labelObjectsCompressedByRatio);
            this.groupBox1.Controls.Add(this.labelTotalDataReductionRatio);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.label9);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // labelTotalDeduplicated
            // 
            this.labelTotalDeduplicated.AutoEllipsis = true;
            this.labelTotalDeduplicated.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsDeduplicated", true));
            resources.ApplyResources(this.labelTotalDeduplicated, "labelTotalDeduplicated");
            this.labelTotalDeduplicated.Name = "labelTotalDeduplicated";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label14
            // 
            this.label14.AutoEllipsis = true;
            this.label14.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsCompressed", true));
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // labelTotalObjectsCompressed
            // 
            resources.ApplyResources(this.labelTotalObjectsCompressed, "labelTotalObjectsCompressed");
            this.labelTotalObjectsCompressed.Name = "labelTotalObjectsCompressed";
            // 
            // label12
            // 
            this.label12.AutoEllipsis = true;
            this.label12.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "DeduplicationReductionRatio", true));
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // labelObjectsCompressedByRatio
            // 
            this.labelObjectsCompressedByRatio.AutoEllipsis = true;
            this.labelObjectsCompressedByRatio.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "ObjectsCompressedByRatio", true));
            resources.ApplyResources(this.labelObjectsCompressedByRatio, "labelObjectsCompressedByRatio");
            this.labelObjectsCompressedByRatio.Name = "labelObjectsCompressedByRatio";
            // 
            // labelTotalDataReductionRatio
            // 
            this.labelTotalDataReductionRatio.AutoEllipsis = true;
            this.labelTotalDataReductionRatio.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalDataReductionRatio", true));
            resources.ApplyResources(this.labelTotalDataReductionRatio, "labelTotalDataReductionRatio");
            this.labelTotalDataReductionRatio.Name = "labelTotalDataReductionRatio";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // groupTotals
            // 
            this.groupTotals.Controls.Add(this.labelTotalFailedDetails);
            this.groupTotals.Controls.Add(this.labelTotalBackedUpDetails);
            this.groupTotals.Controls.Add(this.label21);
            this.groupTotals.Controls.Add(this.label22);
            this.groupTotals.Controls.Add(this.labelTotalObjectsExcluded);
            this.groupTotals.Controls.Add(this.label23);
            this.groupTotals.Controls.Add(this.label24);
            this.groupTotals.Controls.Add(this.label25);
            this.groupTotals.Controls.Add(this.labelTotalUpdated);
            this.groupTotals.Controls.Add(this.labelTotalRebound);
            this.groupTotals.Controls.Add(this.labelTotalAssigned);
            this.groupTotals.Controls.Add(this.labelTotalExpired);
            this.groupTotals.Controls.Add(this.labelTotalInspected);
            this.groupTotals.Controls.Add(this.label26);
            this.groupTotals.Controls.Add(this.label27);
            this.groupTotals.Controls.Add(this.label28);
            this.groupTotals.Controls.Add(this.label29);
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
            // labelTotalBackedUpDetails
            // 
            this.labelTotalBackedUpDetails.AutoEllipsis = true;
            this.labelTotalBackedUpDetails.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsSuccessful", true));
            resources.ApplyResources(this.labelTotalBackedUpDetails, "labelTotalBackedUpDetails");
            this.labelTotalBackedUpDetails.Name = "labelTotalBackedUpDetails";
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
            // labelTotalObjectsExcluded
            // 
            this.labelTotalObjectsExcluded.AutoEllipsis = true;
            this.labelTotalObjectsExcluded.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsExcluded", true));
            resources.ApplyResources(this.labelTotalObjectsExcluded, "labelTotalObjectsExcluded");
            this.labelTotalObjectsExcluded.Name = "labelTotalObjectsExcluded";
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // label24
            // 
            this.label24.AutoEllipsis = true;
            this.label24.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsEncrypted", true));
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // labelTotalUpdated
            // 
            this.labelTotalUpdated.AutoEllipsis = true;
            this.labelTotalUpdated.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsUpdated", true));
            resources.ApplyResources(this.labelTotalUpdated, "labelTotalUpdated");
            this.labelTotalUpdated.Name = "labelTotalUpdated";
            // 
            // labelTotalRebound
            // 
            this.labelTotalRebound.AutoEllipsis = true;
            this.labelTotalRebound.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsRebound", true));
            resources.ApplyResources(this.labelTotalRebound, "labelTotalRebound");
            this.labelTotalRebound.Name = "labelTotalRebound";
            // 
            // labelTotalAssigned
            // 
            this.labelTotalAssigned.AutoEllipsis = true;
            this.labelTotalAssigned.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsAssigned", true));
            resources.ApplyResources(this.labelTotalAssigned, "labelTotalAssigned");
            this.labelTotalAssigned.Name = "labelTotalAssigned";
            // 
            // labelTotalExpired
            // 
            this.labelTotalExpired.AutoEllipsis = true;
            this.labelTotalExpired.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsExpired", true));
            resources.ApplyResources(this.labelTotalExpired, "labelTotalExpired");
            this.labelTotalExpired.Name = "labelTotalExpired";
            // 
            // labelTotalInspected
            // 
            this.labelTotalInspected.AutoEllipsis = true;
            this.labelTotalInspected.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.taskStatusDetailsBindingSource, "TotalObjectsInspected", true));
            resources.ApplyResources(this.labelTotalInspected, "labelTotalInspected");
            this.labelTotalInspected.Name = "labelTotalInspected";
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // label27
            // 
            resources.ApplyResources(this.label27, "label27");
            this.label27.Name = "label27";
            // 
            // label28
            // 
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
            // 
            // label29
            // 
            resources.ApplyResources(this.label29, "label29");
            this.label29.Name = "label29";
            // 
            // label30
            // 
            resources.ApplyResources(this.label30, "label30");
            this.label30.Name = "label30";
            // 
            // FormWorkloadTaskStatusDetailsProtect
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelDetails);
            this.Name = "FormWorkloadTaskStatusDetailsProtect";
            this.panelDetails.ResumeLayout(false);
            this.groupBytes.ResumeLayout(false);
            this.groupBytes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.taskStatusDetailsBindingSource)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupTotals.ResumeLayout(false);
            this.groupTotals.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Container given to the BindingSource constructor, so disposing it releases the binding
        /// source too.
        /// </summary>
        private IContainer components;
        private Panel panelDetails;
        /// <summary>
        /// Holds byte totals and transfer rates; its bound labels use AutoEllipsis so long values
        /// are cut off with an ellipsis instead of overflowing.
        /// </summary>
        private GroupBox groupBytes;
        private Label labelTotalBytesTransferredDetails;
        private Label labelTotalBytesInspectedDetails;
        private Label label6;
        private Label labela;
        private Label labelAggregateTransferRate;
        private Label labelNetworkTransferRate;
        private Label labele;
        private Label labeld;
        private Label labelTotalLFBytesTransferred;
        private Label labelc;
        /// <summary>
        /// Object counts and reduction ratios; label14 and label12 hold bound values despite their
        /// generic names, while labelTotalObjectsCompressed shows only a caption.
        /// </summary>
        private GroupBox groupBox1;
        private Label labelTotalDeduplicated;
        private Label label7;
        private Label label14;
        private Label labelTotalObjectsCompressed;
        private Label label12;
        private Label labelObjectsCompressedByRatio;
        private Label labelTotalDataReductionRatio;
        private Label label11;
        private Label label10;
        private Label label9;
        /// <summary>
        /// Per-object totals; label24 is bound to the encrypted count, and the other numbered
        /// labels here are captions.
        /// </summary>
        private GroupBox groupTotals;
        private Label labelTotalFailedDetails;
        private Label labelTotalBackedUpDetails;
        private Label label21;
        private Label label22;
        private Label labelTotalObjectsExcluded;
        private Label label23;
        private Label label24;
        private Label label25;
        private Label labelTotalUpdated;
        private Label labelTotalRebound;
        private Label labelTotalAssigned;
        private Label labelTotalExpired;
        private Label labelTotalInspected;
        private Label label26;
        private Label label27;
        private Label label28;
        private Label label29;
        private Label label30;
        /// <summary>
        /// Public so the owner can set the task status object shown; bound names such as
        /// "TotalBytesTransferred" must stay members of TsmTaskStatusDetailsBackup, the design-time
        /// data source type.
        /// </summary>
        public BindingSource taskStatusDetailsBindingSource;
    }
}
