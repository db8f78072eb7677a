namespace Valmebex.Ux.Parts.Forms
{
    partial class UserLogSettings
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserLogSettings));
            this.label1 = new System.Windows.Forms.Label();
            this.labelTsmServerName = new System.Windows.Forms.Label();
            this.textBoxManagedCapacityHistoryFilename = new System.Windows.Forms.TextBox();
            this.buttonPruneManagedCapacityHistory = new System.Windows.Forms.Button();
            this.checkBoxPruneManagedCapacityHistory = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDownManagedCapacityHistory = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxScheduleActivityHistoryFilename = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.buttonPruneScheduledActivityHistory = new System.Windows.Forms.Button();
            this.checkBoxScheduledActivityHistory = new System.Windows.Forms.CheckBox();
            this.numericUpDownScheduledActivityHistory = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxManagedCapacityHistoryLocation = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.textBoxScheduleActivityHistoryLocation = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownManagedCapacityHistory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownScheduledActivityHistory)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelTsmServerName
            // 
            resources.ApplyResources(this.labelTsmServerName, "labelTsmServerName");
            this.labelTsmServerName.Name = "labelTsmServerName";
            // 
            // textBoxManagedCapacityHistoryFilename
            // 
            resources.ApplyResources(this.textBoxManagedCapacityHistoryFilename, "textBoxManagedCapacityHistoryFilename");
            this.textBoxManagedCapacityHistoryFilename.Name = "textBoxManagedCapacityHistoryFilename";
            this.textBoxManagedCapacityHistoryFilename.ReadOnly = true;
            // 
            // buttonPruneManagedCapacityHistory
            // 
            resources.ApplyResources(this.buttonPruneManagedCapacityHistory, "buttonPruneManagedCapacityHistory");
            this.buttonPruneManagedCapacityHistory.Name = "buttonPruneManagedCapacityHistory";
            this.buttonPruneManagedCapacityHistory.UseVisualStyleBackColor = true;
            this.buttonPruneManagedCapacityHistory.Click += new System.EventHandler(this.buttonPruneManagedCapacityHistory_ClickAsync);
            // 
            // checkBoxPruneManagedCapacityHistory
            // 
            resources.ApplyResources(this.checkBoxPruneManagedCapacityHistory, "checkBoxPruneManagedCapacityHistory");
            this.checkBoxPruneManagedCapacityHistory.Name = "checkBoxPruneManagedCapacityHistory";
            this.checkBoxPruneManagedCapacityHistory.UseVisualStyleBackColor = true;
            this.checkBoxPruneManagedCapacityHistory.CheckedChanged += new System.EventHandler(this.checkBoxPruneManagedCapacityHistory_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // numericUpDownManagedCapacityHistory
            // 
            resources.ApplyResources(this.numericUpDownManagedCapacityHistory, "numericUpDownManagedCapacityHistory");
            this.numericUpDownManagedCapacityHistory.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.numericUpDownManagedCapacityHistory.Name = "numericUpDownManagedCapacityHistory";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBoxScheduleActivityHistoryFilename
            // 
            resources.ApplyResources(this.textBoxScheduleActivityHistoryFilename, "textBoxScheduleActivityHistoryFilename");
            this.textBoxScheduleActivityHistoryFilename.Name = "textBoxScheduleActivityHistoryFilename";
            this.textBoxScheduleActivityHistoryFilename.ReadOnly = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // buttonPruneScheduledActivityHistory
            // 
            resources.ApplyResources(this.buttonPruneScheduledActivityHistory, "buttonPruneScheduledActivityHistory");
            this.buttonPruneScheduledActivityHistory.Name = "buttonPruneScheduledActivityHistory";
            this.buttonPruneScheduledActivityHistory.UseVisualStyleBackColor = true;
            this.buttonPruneScheduledActivityHistory.Click += new System.EventHandler(this.buttonPruneScheduledActivityHistory_ClickAsync);
            // 
            // checkBoxScheduledActivityHistory
            // 
            resources.ApplyResources(this.checkBoxScheduledActivityHistory, "checkBoxScheduledActivityHistory");
            this.checkBoxScheduledActivityHistory.Name = "checkBoxScheduledActivityHistory";
            this.checkBoxScheduledActivityHistory.UseVisualStyleBackColor = true;
            this.checkBoxScheduledActivityHistory.CheckedChanged += new System.EventHandler(this.checkBoxScheduledActivityHistory_CheckedChanged);
            // 
            // numericUpDownScheduledActivityHistory
            // 
            resources.ApplyResources(this.numericUpDownScheduledActivityHistory, "numericUpDownScheduledActivityHistory");
            this.numericUpDownScheduledActivityHistory.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.numericUpDownScheduledActivityHistory.Name = "numericUpDownScheduledActivityHistory";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // textBoxManagedCapacityHistoryLocation
            // 
            resources.ApplyResources(this.textBoxManagedCapacityHistoryLocation, "textBoxManagedCapacityHistoryLocation");
            this.textBoxManagedCapacityHistoryLocation.Name = "textBoxManagedCapacityHistoryLocation";
            this.textBoxManagedCapacityHistoryLocation.ReadOnly = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // textBoxScheduleActivityHistoryLocation
            // 
            resources.ApplyResources(this.textBoxScheduleActivityHistoryLocation, "textBoxScheduleActivityHistoryLocation");
            this.textBoxScheduleActivityHistoryLocation.Name = "textBoxScheduleActivityHistoryLocation";
            this.textBoxScheduleActivityHistoryLocation.ReadOnly = true;
            // 
            // UserLogSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.numericUpDownScheduledActivityHistory);
            this.Controls.Add(this.numericUpDownManagedCapacityHistory);
            this.Controls.Add(this.checkBoxScheduledActivityHistory);
            this.Controls.Add(this.checkBoxPruneManagedCapacityHistory);
            this.Controls.Add(this.buttonPruneScheduledActivityHistory);
            this.Controls.Add(this.buttonPruneManagedCapacityHistory);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxScheduleActivityHistoryLocation);
            this.Controls.Add(this.textBoxManagedCapacityHistoryLocation);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.textBoxScheduleActivityHistoryFilename);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.textBoxManagedCapacityHistoryFilename);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.labelTsmServerName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Name = "UserLogSettings";
            this.Load += new System.EventHandler(this.UserLogSettings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownManagedCapacityHistory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownScheduledActivityHistory)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelTsmServerName;
        private System.Windows.Forms.TextBox textBoxManagedCapacityHistoryFilename;
        private System.Windows.Forms.Button buttonPruneManagedCapacityHistory;
        private System.Windows.Forms.CheckBox checkBoxPruneManagedCapacityHistory;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numericUpDownManagedCapacityHistory;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxScheduleActivityHistoryFilename;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button buttonPruneScheduledActivityHistory;
        private System.Windows.Forms.CheckBox checkBoxScheduledActivityHistory;
        private System.Windows.Forms.NumericUpDown numericUpDownScheduledActivityHistory;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBoxManagedCapacityHistoryLocation;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBoxScheduleActivityHistoryLocation;
    }
}
