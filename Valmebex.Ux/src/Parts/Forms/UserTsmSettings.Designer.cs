namespace Valmebex.Ux.Parts.Forms
{
    partial class UserTsmSettings
    {
        /// <summary>
        ///  Required designer variable.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserTsmSettings));
            Valmebex.Ux.TsmSettings tsmSettings1 = new Valmebex.Ux.TsmSettings();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelDpClient2 = new System.Windows.Forms.Label();
            this.labelDpClient1 = new System.Windows.Forms.Label();
            this.labelTsmServerName = new System.Windows.Forms.Label();
            this.labelTsmServerAddress = new System.Windows.Forms.Label();
            this.buttonQuery = new System.Windows.Forms.Button();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.textBoxAdminPassword = new System.Windows.Forms.TextBox();
            this.textBoxAdminAccount = new System.Windows.Forms.TextBox();
            this.textBoxServerPort = new System.Windows.Forms.TextBox();
            this.textBoxServerName = new System.Windows.Forms.TextBox();
            this.textBoxServerAddress = new System.Windows.Forms.TextBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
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
            // labelDpClient2
            // 
            resources.ApplyResources(this.labelDpClient2, "labelDpClient2");
            this.labelDpClient2.Name = "labelDpClient2";
            // 
            // labelDpClient1
            // 
            resources.ApplyResources(this.labelDpClient1, "labelDpClient1");
            this.labelDpClient1.Name = "labelDpClient1";
            // 
            // labelTsmServerName
            // 
            resources.ApplyResources(this.labelTsmServerName, "labelTsmServerName");
            this.labelTsmServerName.Name = "labelTsmServerName";
            // 
            // labelTsmServerAddress
            // 
            resources.ApplyResources(this.labelTsmServerAddress, "labelTsmServerAddress");
            this.labelTsmServerAddress.Name = "labelTsmServerAddress";
            // 
            // buttonQuery
            // 
            resources.ApplyResources(this.buttonQuery, "buttonQuery");
            this.buttonQuery.Name = "buttonQuery";
            this.buttonQuery.UseVisualStyleBackColor = true;
            this.buttonQuery.Click += new System.EventHandler(this.buttonQuery_Click);
            // 
            // textBoxMessage
            // 
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            // 
            // textBoxAdminPassword
            // 
            this.textBoxAdminPassword.AllowDrop = true;
            resources.ApplyResources(this.textBoxAdminPassword, "textBoxAdminPassword");
            this.textBoxAdminPassword.Name = "textBoxAdminPassword";
            this.textBoxAdminPassword.UseSystemPasswordChar = true;
            // 
            // tsmSettings1
            // 
            tsmSettings1.Id = "";
            tsmSettings1.Pa2 = "";
            tsmSettings1.ServerAddress = "";
            tsmSettings1.ServerName = "";
            tsmSettings1.ServerPort = "1500";
            tsmSettings1.SettingsKey = "";
            // 
            // textBoxAdminAccount
            // 
            this.textBoxAdminAccount.DataBindings.Add(new System.Windows.Forms.Binding("Text", tsmSettings1, "Id", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.textBoxAdminAccount, "textBoxAdminAccount");
            this.textBoxAdminAccount.Name = "textBoxAdminAccount";
            this.textBoxAdminAccount.Text = tsmSettings1.Id;
            // 
            // textBoxServerPort
            // 
            resources.ApplyResources(this.textBoxServerPort, "textBoxServerPort");
            this.textBoxServerPort.Name = "textBoxServerPort";
            // 
            // textBoxServerName
            // 
            this.textBoxServerName.DataBindings.Add(new System.Windows.Forms.Binding("Text", tsmSettings1, "ServerName", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.textBoxServerName, "textBoxServerName");
            this.textBoxServerName.Name = "textBoxServerName";
            this.textBoxServerName.Text = tsmSettings1.ServerName;
            // 
            // textBoxServerAddress
            // 
            this.textBoxServerAddress.DataBindings.Add(new System.Windows.Forms.Binding("Text", tsmSettings1, "ServerAddress", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.textBoxServerAddress, "textBoxServerAddress");
            this.textBoxServerAddress.Name = "textBoxServerAddress";
            this.textBoxServerAddress.Text = tsmSettings1.ServerAddress;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // UserTsmSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.buttonQuery);
            this.Controls.Add(this.textBoxAdminPassword);
            this.Controls.Add(this.textBoxAdminAccount);
            this.Controls.Add(this.textBoxServerPort);
            this.Controls.Add(this.textBoxServerName);
            this.Controls.Add(this.textBoxServerAddress);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelDpClient2);
            this.Controls.Add(this.labelDpClient1);
            this.Controls.Add(this.labelTsmServerName);
            this.Controls.Add(this.labelTsmServerAddress);
            this.Controls.Add(this.label1);
            this.Name = "UserTsmSettings";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxAdminPassword;
        private System.Windows.Forms.TextBox textBoxAdminAccount;
        private System.Windows.Forms.TextBox textBoxServerPort;
        private System.Windows.Forms.TextBox textBoxServerAddress;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelDpClient2;
        private System.Windows.Forms.Label labelDpClient1;
        private System.Windows.Forms.Label labelTsmServerName;
        private System.Windows.Forms.Label labelTsmServerAddress;
        private System.Windows.Forms.TextBox textBoxServerName;
        private System.Windows.Forms.Button buttonQuery;
        private System.Windows.Forms.TextBox textBoxMessage;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
