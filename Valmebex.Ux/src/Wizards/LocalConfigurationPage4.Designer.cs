namespace Valmebex.Ux.Wizards
{
    partial class LocalConfigurationPage4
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocalConfigurationPage4));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.labelVssDiagnostics = new System.Windows.Forms.Label();
            this.checkBoxRunVssDiagnostics = new System.Windows.Forms.CheckBox();
            this.listView1 = new System.Windows.Forms.ListView();
            this.label1 = new System.Windows.Forms.Label();
            this.labelReadyToUse = new System.Windows.Forms.Label();
            this.labelCongratulations = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageList1, "imageList1");
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // labelVssDiagnostics
            // 
            resources.ApplyResources(this.labelVssDiagnostics, "labelVssDiagnostics");
            this.labelVssDiagnostics.Name = "labelVssDiagnostics";
            // 
            // checkBoxRunVssDiagnostics
            // 
            resources.ApplyResources(this.checkBoxRunVssDiagnostics, "checkBoxRunVssDiagnostics");
            this.checkBoxRunVssDiagnostics.Checked = true;
            this.checkBoxRunVssDiagnostics.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxRunVssDiagnostics.Name = "checkBoxRunVssDiagnostics";
            this.checkBoxRunVssDiagnostics.UseVisualStyleBackColor = true;
            // 
            // listView1
            // 
            this.listView1.HideSelection = false;
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelReadyToUse
            // 
            resources.ApplyResources(this.labelReadyToUse, "labelReadyToUse");
            this.labelReadyToUse.Name = "labelReadyToUse";
            // 
            // labelCongratulations
            // 
            resources.ApplyResources(this.labelCongratulations, "labelCongratulations");
            this.labelCongratulations.Name = "labelCongratulations";
            // 
            // LocalConfigurationPage4
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelCongratulations);
            this.Controls.Add(this.labelReadyToUse);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.checkBoxRunVssDiagnostics);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelVssDiagnostics);
            this.Name = "LocalConfigurationPage4";
            this.Load += new System.EventHandler(this.LocalConfigurationPage4_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label labelVssDiagnostics;
        private System.Windows.Forms.CheckBox checkBoxRunVssDiagnostics;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelReadyToUse;
        private System.Windows.Forms.Label labelCongratulations;
    }
}
