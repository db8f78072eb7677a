namespace Valmebex.Ux.Workloads.Common.Forms
{
    partial class UserPropertiesCapacityLicensing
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesCapacityLicensing));
            this.buttonCreationLocation = new System.Windows.Forms.Button();
            this.textBoxCreationLocation = new System.Windows.Forms.TextBox();
            this.labelCreationInterval = new System.Windows.Forms.Label();
            this.labelCreationLocation = new System.Windows.Forms.Label();
            this.labelCapacityLisencing = new System.Windows.Forms.Label();
            this.comboBoxCreationInterval = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // buttonCreationLocation
            // 
            resources.ApplyResources(this.buttonCreationLocation, "buttonCreationLocation");
            this.buttonCreationLocation.Name = "buttonCreationLocation";
            this.buttonCreationLocation.UseVisualStyleBackColor = true;
            this.buttonCreationLocation.Click += new System.EventHandler(this.buttonCreationLocation_Click);
            // 
            // textBoxCreationLocation
            // 
            resources.ApplyResources(this.textBoxCreationLocation, "textBoxCreationLocation");
            this.textBoxCreationLocation.Name = "textBoxCreationLocation";
            // 
            // labelCapacityLisencing
            // 
            this.labelCapacityLisencing.Name = "labelCapacityLisencing";
            resources.ApplyResources(this.labelCapacityLisencing, "labelCapacityLisencing");
            // 
            // labelCreationInterval
            // 
            this.labelCreationInterval.Name = "labelCreationInterval";
            resources.ApplyResources(this.labelCreationInterval, "labelCreationInterval");
            // 
            // labelCreationLocation
            // 
            this.labelCreationLocation.Name = "labelCreationLocation";
            resources.ApplyResources(this.labelCreationLocation, "labelCreationLocation");
            // 
            // comboBoxCreationInterval
            // 
            this.comboBoxCreationInterval.FormattingEnabled = true;
            this.comboBoxCreationInterval.Items.AddRange(new object[] {
            resources.GetString("comboBoxCreationInterval.Items"),
            resources.GetString("comboBoxCreationInterval.Items1"),
            resources.GetString("comboBoxCreationInterval.Items2"),
            resources.GetString("comboBoxCreationInterval.Items3"),
            resources.GetString("comboBoxCreationInterval.Items4"),
            resources.GetString("comboBoxCreationInterval.Items5"),
            resources.GetString("comboBoxCreationInterval.Items6"),
            resources.GetString("comboBoxCreationInterval.Items7"),
            resources.GetString("comboBoxCreationInterval.Items8"),
            resources.GetString("comboBoxCreationInterval.Items9")});
            resources.ApplyResources(this.comboBoxCreationInterval, "comboBoxCreationInterval");
            this.comboBoxCreationInterval.Name = "comboBoxCreationInterval";
            // 
            // UserPropertiesCapacityLicensing
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBoxCreationInterval);
            this.Controls.Add(this.buttonCreationLocation);
            this.Controls.Add(this.textBoxCreationLocation);
            this.Controls.Add(this.labelCreationInterval);
            this.Controls.Add(this.labelCreationLocation);
            this.Controls.Add(this.labelCapacityLisencing);
            this.Name = "UserPropertiesCapacityLicensing";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonCreationLocation;
        private System.Windows.Forms.TextBox textBoxCreationLocation;
        private System.Windows.Forms.Label labelCreationInterval;
        private System.Windows.Forms.Label labelCreationLocation;
        private System.Windows.Forms.Label labelCapacityLisencing;
        private System.Windows.Forms.ComboBox comboBoxCreationInterval;
    }
}
