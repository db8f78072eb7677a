namespace Valmebex.Ux.Wizards
{
    partial class TsmConfigurationPage3a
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TsmConfigurationPage3a));
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.labelDpClient1 = new System.Windows.Forms.Label();
            this.labelDpClient2 = new System.Windows.Forms.Label();
            this.textBoxVssRequestor = new System.Windows.Forms.TextBox();
            this.textBoxDpClient1 = new System.Windows.Forms.TextBox();
            this.textBoxDpClient2 = new System.Windows.Forms.TextBox();
            this.labelVssRequestorName = new System.Windows.Forms.Label();
            this.labelTsmNodeNames = new System.Windows.Forms.Label();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.labelDpClient3 = new System.Windows.Forms.Label();
            this.textBoxDpClient3 = new System.Windows.Forms.TextBox();
            this.textBoxDpClient4 = new System.Windows.Forms.TextBox();
            this.labelDpClient4 = new System.Windows.Forms.Label();
            this.labelDpClient1a = new System.Windows.Forms.Label();
            this.textBoxDpClient1a = new System.Windows.Forms.TextBox();
            this.labelDpClient1b = new System.Windows.Forms.Label();
            this.textBoxDpClient1b = new System.Windows.Forms.TextBox();
            this.checkBoxDoNotConfigureSqlVss = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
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
            // labelDpClient1
            // 
            resources.ApplyResources(this.labelDpClient1, "labelDpClient1");
            this.labelDpClient1.Name = "labelDpClient1";
            // 
            // labelDpClient2
            // 
            resources.ApplyResources(this.labelDpClient2, "labelDpClient2");
            this.labelDpClient2.Name = "labelDpClient2";
            // 
            // textBoxVssRequestor
            // 
            resources.ApplyResources(this.textBoxVssRequestor, "textBoxVssRequestor");
            this.textBoxVssRequestor.Name = "textBoxVssRequestor";
            this.textBoxVssRequestor.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.textBoxVssRequestor.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Validating);
            // 
            // textBoxDpClient1
            // 
            resources.ApplyResources(this.textBoxDpClient1, "textBoxDpClient1");
            this.textBoxDpClient1.Name = "textBoxDpClient1";
            this.textBoxDpClient1.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.textBoxDpClient1.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Validating);
            // 
            // textBoxDpClient2
            // 
            resources.ApplyResources(this.textBoxDpClient2, "textBoxDpClient2");
            this.textBoxDpClient2.Name = "textBoxDpClient2";
            this.textBoxDpClient2.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.textBoxDpClient2.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Validating);
            // 
            // labelVssRequestorName
            // 
            resources.ApplyResources(this.labelVssRequestorName, "labelVssRequestorName");
            this.labelVssRequestorName.Name = "labelVssRequestorName";
            // 
            // labelTsmNodeNames
            // 
            resources.ApplyResources(this.labelTsmNodeNames, "labelTsmNodeNames");
            this.labelTsmNodeNames.Name = "labelTsmNodeNames";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // labelDpClient3
            // 
            resources.ApplyResources(this.labelDpClient3, "labelDpClient3");
            this.labelDpClient3.Name = "labelDpClient3";
            // 
            // textBoxDpClient3
            // 
            resources.ApplyResources(this.textBoxDpClient3, "textBoxDpClient3");
            this.textBoxDpClient3.Name = "textBoxDpClient3";
            this.textBoxDpClient3.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.textBoxDpClient3.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Validating);
            // 
            // textBoxDpClient4
            // 
            resources.ApplyResources(this.textBoxDpClient4, "textBoxDpClient4");
            this.textBoxDpClient4.Name = "textBoxDpClient4";
            this.textBoxDpClient4.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.textBoxDpClient4.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Validating);
            // 
            // labelDpClient4
            // 
            resources.ApplyResources(this.labelDpClient4, "labelDpClient4");
            this.labelDpClient4.Name = "labelDpClient4";
            // 
            // labelDpClient1a
            // 
            resources.ApplyResources(this.labelDpClient1a, "labelDpClient1a");
            this.labelDpClient1a.Name = "labelDpClient1a";
            // 
            // textBoxDpClient1a
            // 
            resources.ApplyResources(this.textBoxDpClient1a, "textBoxDpClient1a");
            this.textBoxDpClient1a.Name = "textBoxDpClient1a";
            this.textBoxDpClient1a.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.textBoxDpClient1a.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Validating);
            // 
            // labelDpClient1b
            // 
            resources.ApplyResources(this.labelDpClient1b, "labelDpClient1b");
            this.labelDpClient1b.Name = "labelDpClient1b";
            // 
            // textBoxDpClient1b
            // 
            resources.ApplyResources(this.textBoxDpClient1b, "textBoxDpClient1b");
            this.textBoxDpClient1b.Name = "textBoxDpClient1b";
            this.textBoxDpClient1b.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.textBoxDpClient1b.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Validating);
            // 
            // checkBoxDoNotConfigureSqlVss
            // 
            resources.ApplyResources(this.checkBoxDoNotConfigureSqlVss, "checkBoxDoNotConfigureSqlVss");
            this.checkBoxDoNotConfigureSqlVss.Name = "checkBoxDoNotConfigureSqlVss";
            this.checkBoxDoNotConfigureSqlVss.UseVisualStyleBackColor = true;
            this.checkBoxDoNotConfigureSqlVss.CheckedChanged += new System.EventHandler(this.checkBoxDoNotConfigureSqlVss_CheckedChanged);
            // 
            // TsmConfigurationPage3a
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.checkBoxDoNotConfigureSqlVss);
            this.Controls.Add(this.textBoxDpClient1b);
            this.Controls.Add(this.labelDpClient1b);
            this.Controls.Add(this.textBoxDpClient4);
            this.Controls.Add(this.labelDpClient4);
            this.Controls.Add(this.textBoxDpClient3);
            this.Controls.Add(this.textBoxDpClient2);
            this.Controls.Add(this.textBoxDpClient1a);
            this.Controls.Add(this.textBoxDpClient1);
            this.Controls.Add(this.textBoxVssRequestor);
            this.Controls.Add(this.labelDpClient3);
            this.Controls.Add(this.labelDpClient2);
            this.Controls.Add(this.labelTsmNodeNames);
            this.Controls.Add(this.labelDpClient1a);
            this.Controls.Add(this.labelVssRequestorName);
            this.Controls.Add(this.labelDpClient1);
            this.Name = "TsmConfigurationPage3a";
            this.Load += new System.EventHandler(this.ConfigPage2_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Label labelDpClient1;
        private System.Windows.Forms.Label labelDpClient2;
        private System.Windows.Forms.TextBox textBoxVssRequestor;
        private System.Windows.Forms.TextBox textBoxDpClient1;
        private System.Windows.Forms.TextBox textBoxDpClient2;
        private System.Windows.Forms.Label labelVssRequestorName;
        private System.Windows.Forms.Label labelTsmNodeNames;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.TextBox textBoxDpClient3;
        private System.Windows.Forms.Label labelDpClient3;
        private System.Windows.Forms.TextBox textBoxDpClient4;
        private System.Windows.Forms.Label labelDpClient4;
        private System.Windows.Forms.TextBox textBoxDpClient1a;
        private System.Windows.Forms.Label labelDpClient1a;
        private System.Windows.Forms.TextBox textBoxDpClient1b;
        private System.Windows.Forms.Label labelDpClient1b;
        private System.Windows.Forms.CheckBox checkBoxDoNotConfigureSqlVss;
    }
}
