namespace Valmebex.Ux.Workloads.SQL.Forms
{
    partial class UserPropertiesSqlVssBackup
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesSqlVssBackup));
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.textBoxRemoteNodeName = new System.Windows.Forms.TextBox();
            this.labelRemoteNodeName = new System.Windows.Forms.Label();
            this.textBoxLocalNodeName = new System.Windows.Forms.TextBox();
            this.labelLocalNodeName = new System.Windows.Forms.Label();
            this.labelDestination = new System.Windows.Forms.Label();
            this.comboBoxDestination = new System.Windows.Forms.ComboBox();
            this.JITVSScheckBox = new System.Windows.Forms.CheckBox();
            this.pictureBoxMessage = new System.Windows.Forms.PictureBox();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // textBoxRemoteNodeName
            // 
            resources.ApplyResources(this.textBoxRemoteNodeName, "textBoxRemoteNodeName");
            this.textBoxRemoteNodeName.Name = "textBoxRemoteNodeName";
            // 
            // labelRemoteNodeName
            // 
            resources.ApplyResources(this.labelRemoteNodeName, "labelRemoteNodeName");
            this.labelRemoteNodeName.Name = "labelRemoteNodeName";
            // 
            // textBoxLocalNodeName
            // 
            resources.ApplyResources(this.textBoxLocalNodeName, "textBoxLocalNodeName");
            this.textBoxLocalNodeName.Name = "textBoxLocalNodeName";
            // 
            // labelLocalNodeName
            // 
            resources.ApplyResources(this.labelLocalNodeName, "labelLocalNodeName");
            this.labelLocalNodeName.Name = "labelLocalNodeName";
            // 
            // labelDestination
            // 
            resources.ApplyResources(this.labelDestination, "labelDestination");
            this.labelDestination.Name = "labelDestination";
            // 
            // comboBoxDestination
            // 
            this.comboBoxDestination.FormattingEnabled = true;
            this.comboBoxDestination.Items.AddRange(new object[] {
            resources.GetString("comboBoxDestination.Items"),
            resources.GetString("comboBoxDestination.Items1"),
            resources.GetString("comboBoxDestination.Items2")});
            resources.ApplyResources(this.comboBoxDestination, "comboBoxDestination");
            this.comboBoxDestination.Name = "comboBoxDestination";
            // 
            // JITVSScheckBox
            // 
            resources.ApplyResources(this.JITVSScheckBox, "JITVSScheckBox");
            this.JITVSScheckBox.Name = "JITVSScheckBox";
            this.JITVSScheckBox.UseVisualStyleBackColor = true;
            // 
            // pictureBoxMessage
            // 
            resources.ApplyResources(this.pictureBoxMessage, "pictureBoxMessage");
            this.pictureBoxMessage.Name = "pictureBoxMessage";
            this.pictureBoxMessage.TabStop = false;
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxMessage.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ReadOnly = true;
            this.textBoxMessage.TabStop = false;
            // 
            // UserPropertiesSqlVssBackup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBoxMessage);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.JITVSScheckBox);
            this.Controls.Add(this.comboBoxDestination);
            this.Controls.Add(this.textBoxRemoteNodeName);
            this.Controls.Add(this.labelRemoteNodeName);
            this.Controls.Add(this.textBoxLocalNodeName);
            this.Controls.Add(this.labelLocalNodeName);
            this.Controls.Add(this.labelDestination);
            this.Name = "UserPropertiesSqlVssBackup";
            this.Load += new System.EventHandler(this.UserPropertiesSqlVssBackup_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.TextBox textBoxRemoteNodeName;
        private System.Windows.Forms.Label labelRemoteNodeName;
        private System.Windows.Forms.TextBox textBoxLocalNodeName;
        private System.Windows.Forms.Label labelLocalNodeName;
        private System.Windows.Forms.Label labelDestination;
        private System.Windows.Forms.ComboBox comboBoxDestination;
        private System.Windows.Forms.CheckBox JITVSScheckBox;
        private System.Windows.Forms.PictureBox pictureBoxMessage;
        private System.Windows.Forms.TextBox textBoxMessage;
    }
}
