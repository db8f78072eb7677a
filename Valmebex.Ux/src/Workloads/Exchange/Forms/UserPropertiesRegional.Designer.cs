namespace Valmebex.Ux.Workloads.Exchange.Forms
{
    partial class UserPropertiesRegional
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

        #region Fm Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesRegional));
            this.label_Languages = new System.Windows.Forms.Label();
            this.comboBoxLanguage = new System.Windows.Forms.ComboBox();
            this.radioButton11 = new System.Windows.Forms.RadioButton();
            this.radioButton12 = new System.Windows.Forms.RadioButton();
            this.radioButton13 = new System.Windows.Forms.RadioButton();
            this.radioButton14 = new System.Windows.Forms.RadioButton();
            this.radioButton9 = new System.Windows.Forms.RadioButton();
            this.radioButton10 = new System.Windows.Forms.RadioButton();
            this.radioButton15 = new System.Windows.Forms.RadioButton();
            this.radioButton16 = new System.Windows.Forms.RadioButton();
            this.radioButton17 = new System.Windows.Forms.RadioButton();
            this.radioButton18 = new System.Windows.Forms.RadioButton();
            this.labelDateFormat = new System.Windows.Forms.Label();
            this.labelTimeFormat = new System.Windows.Forms.Label();
            this.labelNumberFormat = new System.Windows.Forms.Label();
            this.radioButton7 = new System.Windows.Forms.RadioButton();
            this.radioButton6 = new System.Windows.Forms.RadioButton();
            this.radioButton5 = new System.Windows.Forms.RadioButton();
            this.radioButton4 = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonMmcSystemRegionalSettings = new System.Windows.Forms.Button();
            this.buttonMatchMMCSystemSettings = new System.Windows.Forms.Button();
            this.panelDateFormat = new System.Windows.Forms.Panel();
            this.panelTimeFormat = new System.Windows.Forms.Panel();
            this.panelNumberFormat = new System.Windows.Forms.Panel();
            this.errorTextBox = new System.Windows.Forms.TextBox();
            this.panelDateFormat.SuspendLayout();
            this.panelTimeFormat.SuspendLayout();
            this.panelNumberFormat.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_Languages
            // 
            resources.ApplyResources(this.label_Languages, "label_Languages");
            this.label_Languages.Name = "label_Languages";
            // 
            // comboBoxLanguage
            // 
            this.comboBoxLanguage.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxLanguage, "comboBoxLanguage");
            this.comboBoxLanguage.Name = "comboBoxLanguage";
            // 
            // radioButton11
            // 
            resources.ApplyResources(this.radioButton11, "radioButton11");
            this.radioButton11.Name = "radioButton11";
            this.radioButton11.TabStop = true;
            this.radioButton11.Tag = "4";
            this.radioButton11.UseVisualStyleBackColor = true;
            this.radioButton11.CheckedChanged += new System.EventHandler(this.TimeFormat_CheckedChanged);
            // 
            // radioButton12
            // 
            resources.ApplyResources(this.radioButton12, "radioButton12");
            this.radioButton12.Name = "radioButton12";
            this.radioButton12.TabStop = true;
            this.radioButton12.Tag = "3";
            this.radioButton12.UseVisualStyleBackColor = true;
            this.radioButton12.CheckedChanged += new System.EventHandler(this.TimeFormat_CheckedChanged);
            // 
            // radioButton13
            // 
            resources.ApplyResources(this.radioButton13, "radioButton13");
            this.radioButton13.Name = "radioButton13";
            this.radioButton13.TabStop = true;
            this.radioButton13.Tag = "2";
            this.radioButton13.UseVisualStyleBackColor = true;
            this.radioButton13.CheckedChanged += new System.EventHandler(this.TimeFormat_CheckedChanged);
            // 
            // radioButton14
            // 
            resources.ApplyResources(this.radioButton14, "radioButton14");
            this.radioButton14.Name = "radioButton14";
            this.radioButton14.TabStop = true;
            this.radioButton14.Tag = "1";
            this.radioButton14.UseVisualStyleBackColor = true;
            this.radioButton14.CheckedChanged += new System.EventHandler(this.TimeFormat_CheckedChanged);
            // 
            // radioButton9
            // 
            resources.ApplyResources(this.radioButton9, "radioButton9");
            this.radioButton9.Name = "radioButton9";
            this.radioButton9.TabStop = true;
            this.radioButton9.Tag = "6";
            this.radioButton9.UseVisualStyleBackColor = true;
            this.radioButton9.CheckedChanged += new System.EventHandler(this.NumberFormat_CheckedChanged);
            // 
            // radioButton10
            // 
            resources.ApplyResources(this.radioButton10, "radioButton10");
            this.radioButton10.Name = "radioButton10";
            this.radioButton10.TabStop = true;
            this.radioButton10.Tag = "5";
            this.radioButton10.UseVisualStyleBackColor = true;
            this.radioButton10.CheckedChanged += new System.EventHandler(this.NumberFormat_CheckedChanged);
            // 
            // radioButton15
            // 
            resources.ApplyResources(this.radioButton15, "radioButton15");
            this.radioButton15.Name = "radioButton15";
            this.radioButton15.TabStop = true;
            this.radioButton15.Tag = "4";
            this.radioButton15.UseVisualStyleBackColor = true;
            this.radioButton15.CheckedChanged += new System.EventHandler(this.NumberFormat_CheckedChanged);
            // 
            // radioButton16
            // 
            resources.ApplyResources(this.radioButton16, "radioButton16");
            this.radioButton16.Name = "radioButton16";
            this.radioButton16.TabStop = true;
            this.radioButton16.Tag = "3";
            this.radioButton16.UseVisualStyleBackColor = true;
            this.radioButton16.CheckedChanged += new System.EventHandler(this.NumberFormat_CheckedChanged);
            // 
            // radioButton17
            // 
            resources.ApplyResources(this.radioButton17, "radioButton17");
            this.radioButton17.Name = "radioButton17";
            this.radioButton17.TabStop = true;
            this.radioButton17.Tag = "2";
            this.radioButton17.UseVisualStyleBackColor = true;
            this.radioButton17.CheckedChanged += new System.EventHandler(this.NumberFormat_CheckedChanged);
            // 
            // radioButton18
            // 
            resources.ApplyResources(this.radioButton18, "radioButton18");
            this.radioButton18.Name = "radioButton18";
            this.radioButton18.TabStop = true;
            this.radioButton18.Tag = "1";
            this.radioButton18.UseVisualStyleBackColor = true;
            this.radioButton18.CheckedChanged += new System.EventHandler(this.NumberFormat_CheckedChanged);
            // 
            // labelDateFormat
            // 
            resources.ApplyResources(this.labelDateFormat, "labelDateFormat");
            this.labelDateFormat.Name = "labelDateFormat";
            // 
            // labelTimeFormat
            // 
            resources.ApplyResources(this.labelTimeFormat, "labelTimeFormat");
            this.labelTimeFormat.Name = "labelTimeFormat";
            // 
            // labelNumberFormat
            // 
            resources.ApplyResources(this.labelNumberFormat, "labelNumberFormat");
            this.labelNumberFormat.Name = "labelNumberFormat";
            // 
            // radioButton7
            // 
            resources.ApplyResources(this.radioButton7, "radioButton7");
            this.radioButton7.Name = "radioButton7";
            this.radioButton7.TabStop = true;
            this.radioButton7.Tag = "7";
            this.radioButton7.UseVisualStyleBackColor = true;
            this.radioButton7.CheckedChanged += new System.EventHandler(this.DateFormat_CheckedChanged);
            // 
            // radioButton6
            // 
            resources.ApplyResources(this.radioButton6, "radioButton6");
            this.radioButton6.Name = "radioButton6";
            this.radioButton6.TabStop = true;
            this.radioButton6.Tag = "6";
            this.radioButton6.UseVisualStyleBackColor = true;
            this.radioButton6.CheckedChanged += new System.EventHandler(this.DateFormat_CheckedChanged);
            // 
            // radioButton5
            // 
            resources.ApplyResources(this.radioButton5, "radioButton5");
            this.radioButton5.Name = "radioButton5";
            this.radioButton5.TabStop = true;
            this.radioButton5.Tag = "5";
            this.radioButton5.UseVisualStyleBackColor = true;
            this.radioButton5.CheckedChanged += new System.EventHandler(this.DateFormat_CheckedChanged);
            // 
            // radioButton4
            // 
            resources.ApplyResources(this.radioButton4, "radioButton4");
            this.radioButton4.Name = "radioButton4";
            this.radioButton4.TabStop = true;
            this.radioButton4.Tag = "4";
            this.radioButton4.UseVisualStyleBackColor = true;
            this.radioButton4.CheckedChanged += new System.EventHandler(this.DateFormat_CheckedChanged);
            // 
            // radioButton3
            // 
            resources.ApplyResources(this.radioButton3, "radioButton3");
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.TabStop = true;
            this.radioButton3.Tag = "3";
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.CheckedChanged += new System.EventHandler(this.DateFormat_CheckedChanged);
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabStop = true;
            this.radioButton2.Tag = "2";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.DateFormat_CheckedChanged);
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.Tag = "1";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.DateFormat_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // buttonMmcSystemRegionalSettings
            // 
            resources.ApplyResources(this.buttonMmcSystemRegionalSettings, "buttonMmcSystemRegionalSettings");
            this.buttonMmcSystemRegionalSettings.Name = "buttonMmcSystemRegionalSettings";
            this.buttonMmcSystemRegionalSettings.UseVisualStyleBackColor = true;
            this.buttonMmcSystemRegionalSettings.Click += new System.EventHandler(this.buttonMmcSystemRegionalSettings_Click);
            // 
            // buttonMatchMMCSystemSettings
            // 
            resources.ApplyResources(this.buttonMatchMMCSystemSettings, "buttonMatchMMCSystemSettings");
            this.buttonMatchMMCSystemSettings.Name = "buttonMatchMMCSystemSettings";
            this.buttonMatchMMCSystemSettings.UseVisualStyleBackColor = true;
            this.buttonMatchMMCSystemSettings.Click += new System.EventHandler(this.buttonMatchMMCSystemSettings_Click);
            // 
            // panelDateFormat
            // 
            this.panelDateFormat.Controls.Add(this.radioButton6);
            this.panelDateFormat.Controls.Add(this.radioButton7);
            this.panelDateFormat.Controls.Add(this.radioButton5);
            this.panelDateFormat.Controls.Add(this.radioButton4);
            this.panelDateFormat.Controls.Add(this.radioButton1);
            this.panelDateFormat.Controls.Add(this.radioButton3);
            this.panelDateFormat.Controls.Add(this.radioButton2);
            resources.ApplyResources(this.panelDateFormat, "panelDateFormat");
            this.panelDateFormat.Name = "panelDateFormat";
            // 
            // panelTimeFormat
            // 
            this.panelTimeFormat.Controls.Add(this.radioButton11);
            this.panelTimeFormat.Controls.Add(this.radioButton12);
            this.panelTimeFormat.Controls.Add(this.radioButton13);
            this.panelTimeFormat.Controls.Add(this.radioButton14);
            resources.ApplyResources(this.panelTimeFormat, "panelTimeFormat");
            this.panelTimeFormat.Name = "panelTimeFormat";
            // 
            // panelNumberFormat
            // 
            this.panelNumberFormat.Controls.Add(this.radioButton17);
            this.panelNumberFormat.Controls.Add(this.radioButton16);
            this.panelNumberFormat.Controls.Add(this.radioButton15);
            this.panelNumberFormat.Controls.Add(this.radioButton10);
            this.panelNumberFormat.Controls.Add(this.radioButton18);
            this.panelNumberFormat.Controls.Add(this.radioButton9);
            resources.ApplyResources(this.panelNumberFormat, "panelNumberFormat");
            this.panelNumberFormat.Name = "panelNumberFormat";
            // 
            // errorTextBox
            // 
            this.errorTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.errorTextBox, "errorTextBox");
            this.errorTextBox.Name = "errorTextBox";
            this.errorTextBox.ReadOnly = true;
            // 
            // UserPropertiesRegional
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.errorTextBox);
            this.Controls.Add(this.buttonMatchMMCSystemSettings);
            this.Controls.Add(this.buttonMmcSystemRegionalSettings);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelNumberFormat);
            this.Controls.Add(this.labelTimeFormat);
            this.Controls.Add(this.labelDateFormat);
            this.Controls.Add(this.comboBoxLanguage);
            this.Controls.Add(this.label_Languages);
            this.Controls.Add(this.panelNumberFormat);
            this.Controls.Add(this.panelTimeFormat);
            this.Controls.Add(this.panelDateFormat);
            this.Name = "UserPropertiesRegional";
            this.Load += new System.EventHandler(this.UserPropertiesRegional_Load);
            this.panelDateFormat.ResumeLayout(false);
            this.panelDateFormat.PerformLayout();
            this.panelTimeFormat.ResumeLayout(false);
            this.panelTimeFormat.PerformLayout();
            this.panelNumberFormat.ResumeLayout(false);
            this.panelNumberFormat.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label_Languages;
        private System.Windows.Forms.ComboBox comboBoxLanguage;
        private System.Windows.Forms.RadioButton radioButton11;
        private System.Windows.Forms.RadioButton radioButton12;
        private System.Windows.Forms.RadioButton radioButton13;
        private System.Windows.Forms.RadioButton radioButton14;
        private System.Windows.Forms.RadioButton radioButton9;
        private System.Windows.Forms.RadioButton radioButton10;
        private System.Windows.Forms.RadioButton radioButton15;
        private System.Windows.Forms.RadioButton radioButton16;
        private System.Windows.Forms.RadioButton radioButton17;
        private System.Windows.Forms.RadioButton radioButton18;
        private System.Windows.Forms.Label labelDateFormat;
        private System.Windows.Forms.Label labelTimeFormat;
        private System.Windows.Forms.Label labelNumberFormat;
        private System.Windows.Forms.RadioButton radioButton7;
        private System.Windows.Forms.RadioButton radioButton6;
        private System.Windows.Forms.RadioButton radioButton5;
        private System.Windows.Forms.RadioButton radioButton4;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonMmcSystemRegionalSettings;
        private System.Windows.Forms.Button buttonMatchMMCSystemSettings;
        private System.Windows.Forms.Panel panelDateFormat;
        private System.Windows.Forms.Panel panelTimeFormat;
        private System.Windows.Forms.Panel panelNumberFormat;
        private System.Windows.Forms.TextBox errorTextBox;
    }
}
