namespace Valmebex.Ux.Wizards
{
    partial class TsmConfigurationPage3c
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TsmConfigurationPage3c));
            this.groupBoxVmServer = new System.Windows.Forms.GroupBox();
            this.maskedTextBoxVmPassword = new System.Windows.Forms.MaskedTextBox();
            this.labelVmPassword = new System.Windows.Forms.Label();
            this.textBoxVmUser = new System.Windows.Forms.TextBox();
            this.labelVmUser = new System.Windows.Forms.Label();
            this.textBoxVmHost = new System.Windows.Forms.TextBox();
            this.labelVmHost = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBoxVmServer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxVmServer
            // 
            this.groupBoxVmServer.Controls.Add(this.maskedTextBoxVmPassword);
            this.groupBoxVmServer.Controls.Add(this.labelVmPassword);
            this.groupBoxVmServer.Controls.Add(this.textBoxVmUser);
            this.groupBoxVmServer.Controls.Add(this.labelVmUser);
            this.groupBoxVmServer.Controls.Add(this.textBoxVmHost);
            this.groupBoxVmServer.Controls.Add(this.labelVmHost);
            resources.ApplyResources(this.groupBoxVmServer, "groupBoxVmServer");
            this.groupBoxVmServer.Name = "groupBoxVmServer";
            this.groupBoxVmServer.TabStop = false;
            // 
            // maskedTextBoxVmPassword
            // 
            resources.ApplyResources(this.maskedTextBoxVmPassword, "maskedTextBoxVmPassword");
            this.maskedTextBoxVmPassword.Name = "maskedTextBoxVmPassword";
            this.maskedTextBoxVmPassword.PasswordChar = '*';
            // 
            // labelVmPassword
            // 
            resources.ApplyResources(this.labelVmPassword, "labelVmPassword");
            this.labelVmPassword.Name = "labelVmPassword";
            // 
            // textBoxVmUser
            // 
            resources.ApplyResources(this.textBoxVmUser, "textBoxVmUser");
            this.textBoxVmUser.Name = "textBoxVmUser";
            // 
            // labelVmUser
            // 
            resources.ApplyResources(this.labelVmUser, "labelVmUser");
            this.labelVmUser.Name = "labelVmUser";
            // 
            // textBoxVmHost
            // 
            resources.ApplyResources(this.textBoxVmHost, "textBoxVmHost");
            this.textBoxVmHost.Name = "textBoxVmHost";
            // 
            // labelVmHost
            // 
            resources.ApplyResources(this.labelVmHost, "labelVmHost");
            this.labelVmHost.Name = "labelVmHost";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // TsmConfigurationPage3c
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxVmServer);
            this.Name = "TsmConfigurationPage3c";
            this.groupBoxVmServer.ResumeLayout(false);
            this.groupBoxVmServer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxVmServer;
        private System.Windows.Forms.MaskedTextBox maskedTextBoxVmPassword;
        private System.Windows.Forms.Label labelVmPassword;
        private System.Windows.Forms.TextBox textBoxVmUser;
        private System.Windows.Forms.Label labelVmUser;
        private System.Windows.Forms.TextBox textBoxVmHost;
        private System.Windows.Forms.Label labelVmHost;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
