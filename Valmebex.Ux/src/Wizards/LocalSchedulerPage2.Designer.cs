namespace Valmebex.Ux.Wizards
{
    using Valmebex.Ux.Parts.Forms;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class LocalSchedulerPage2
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocalSchedulerPage2));
            this.labelStatusMessage = new System.Windows.Forms.Label();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.radioButtonHourly = new System.Windows.Forms.RadioButton();
            this.radioButtonDaily = new System.Windows.Forms.RadioButton();
            this.radioButtonWeekly = new System.Windows.Forms.RadioButton();
            this.panelPageHost = new System.Windows.Forms.Panel();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.labelUserName = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.checkBoxRunAs = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonMonthly = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelStatusMessage
            // 
            resources.ApplyResources(this.labelStatusMessage, "labelStatusMessage");
            this.labelStatusMessage.Name = "labelStatusMessage";
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "CompleteOk.ico");
            this.imageList.Images.SetKeyName(1, "Info.ico");
            this.imageList.Images.SetKeyName(2, "Warning.ico");
            this.imageList.Images.SetKeyName(3, "Error.ico");
            // 
            // timer
            // 
            this.timer.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // radioButtonHourly
            // 
            resources.ApplyResources(this.radioButtonHourly, "radioButtonHourly");
            this.radioButtonHourly.Name = "radioButtonHourly";
            this.radioButtonHourly.TabStop = true;
            this.radioButtonHourly.UseVisualStyleBackColor = true;
            // 
            // radioButtonDaily
            // 
            resources.ApplyResources(this.radioButtonDaily, "radioButtonDaily");
            this.radioButtonDaily.Name = "radioButtonDaily";
            this.radioButtonDaily.TabStop = true;
            this.radioButtonDaily.UseVisualStyleBackColor = true;
            // 
            // radioButtonWeekly
            // 
            resources.ApplyResources(this.radioButtonWeekly, "radioButtonWeekly");
            this.radioButtonWeekly.Name = "radioButtonWeekly";
            this.radioButtonWeekly.TabStop = true;
            this.radioButtonWeekly.UseVisualStyleBackColor = true;
            // 
            // panelPageHost
            // 
            resources.ApplyResources(this.panelPageHost, "panelPageHost");
            this.panelPageHost.Name = "panelPageHost";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // labelUserName
            // 
            resources.ApplyResources(this.labelUserName, "labelUserName");
            this.labelUserName.Name = "labelUserName";
            // 
            // labelPassword
            // 
            resources.ApplyResources(this.labelPassword, "labelPassword");
            this.labelPassword.Name = "labelPassword";
            // 
            // textBoxUserName
            // 
            resources.ApplyResources(this.textBoxUserName, "textBoxUserName");
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // textBoxPassword
            // 
            resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // checkBoxRunAs
            // 
            resources.ApplyResources(this.checkBoxRunAs, "checkBoxRunAs");
            this.checkBoxRunAs.Name = "checkBoxRunAs";
            this.checkBoxRunAs.UseVisualStyleBackColor = true;
            this.checkBoxRunAs.CheckedChanged += new System.EventHandler(this.checkBoxRunAs_CheckedChanged);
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
            // panel1
            // 
            this.panel1.Controls.Add(this.label2);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // radioButtonMonthly
            // 
            resources.ApplyResources(this.radioButtonMonthly, "radioButtonMonthly");
            this.radioButtonMonthly.Name = "radioButtonMonthly";
            this.radioButtonMonthly.TabStop = true;
            this.radioButtonMonthly.UseVisualStyleBackColor = true;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.radioButtonMonthly);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxRunAs);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.textBoxUserName);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.labelUserName);
            this.Controls.Add(this.panelPageHost);
            this.Controls.Add(this.radioButtonWeekly);
            this.Controls.Add(this.radioButtonDaily);
            this.Controls.Add(this.radioButtonHourly);
            this.Controls.Add(this.labelStatusMessage);
            this.Name = "LocalSchedulerPage2";
            this.Load += new System.EventHandler(this.LocalSchedulerPage2_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public UserControl CurrentPage { get; set; }

        public PropPage InitialPage { get; set; }

        protected Dictionary<PropPage, UserControl> _pageDictionary = new Dictionary<PropPage, UserControl>();

        private Label labelStatusMessage;
        private ImageList imageList;
        private Timer timer;
        private BackgroundWorker backgroundWorker;
        private RadioButton radioButtonHourly;
        private RadioButton radioButtonDaily;
        private RadioButton radioButtonWeekly;
        private Panel panelPageHost;
        private ErrorProvider errorProvider1;
        private TextBox textBoxPassword;
        private TextBox textBoxUserName;
        private Label labelPassword;
        private Label labelUserName;
        private CheckBox checkBoxRunAs;
        private Panel panel1;
        private Label label2;
        private Label label1;
        private RadioButton radioButtonMonthly;
    }
}
