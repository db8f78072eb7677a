namespace Valmebex.Ux.Parts.Forms
{
    partial class UserPropertiesTsmPswd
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPropertiesTsmPswd));
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.maskedTextBoxConfirmPwd = new System.Windows.Forms.MaskedTextBox();
            this.labelConfirmPwd = new System.Windows.Forms.Label();
            this.maskedTextBoxNewPwd = new System.Windows.Forms.MaskedTextBox();
            this.labelNewPwd = new System.Windows.Forms.Label();
            this.maskedTextBoxOldPwd = new System.Windows.Forms.MaskedTextBox();
            this.labelOldPwd = new System.Windows.Forms.Label();
            this.labelChangePwd = new System.Windows.Forms.Label();
            this.pictureBoxMessage = new System.Windows.Forms.PictureBox();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonUpdate
            // 
            resources.ApplyResources(this.buttonUpdate, "buttonUpdate");
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // maskedTextBoxConfirmPwd
            // 
            resources.ApplyResources(this.maskedTextBoxConfirmPwd, "maskedTextBoxConfirmPwd");
            this.maskedTextBoxConfirmPwd.Name = "maskedTextBoxConfirmPwd";
            this.maskedTextBoxConfirmPwd.PasswordChar = '*';
            this.maskedTextBoxConfirmPwd.TextChanged += new System.EventHandler(this.textBoxTextChanged);
            // 
            // labelConfirmPwd
            // 
            resources.ApplyResources(this.labelConfirmPwd, "labelConfirmPwd");
            this.labelConfirmPwd.Name = "labelConfirmPwd";
            // 
            // maskedTextBoxNewPwd
            // 
            resources.ApplyResources(this.maskedTextBoxNewPwd, "maskedTextBoxNewPwd");
            this.maskedTextBoxNewPwd.Name = "maskedTextBoxNewPwd";
            this.maskedTextBoxNewPwd.PasswordChar = '*';
            this.maskedTextBoxNewPwd.TextChanged += new System.EventHandler(this.textBoxTextChanged);
            // 
            // labelNewPwd
            // 
            resources.ApplyResources(this.labelNewPwd, "labelNewPwd");
            this.labelNewPwd.Name = "labelNewPwd";
            // 
            // maskedTextBoxOldPwd
            // 
            resources.ApplyResources(this.maskedTextBoxOldPwd, "maskedTextBoxOldPwd");
            this.maskedTextBoxOldPwd.Name = "maskedTextBoxOldPwd";
            this.maskedTextBoxOldPwd.PasswordChar = '*';
            this.maskedTextBoxOldPwd.TextChanged += new System.EventHandler(this.textBoxTextChanged);
            // 
            // labelOldPwd
            // 
            resources.ApplyResources(this.labelOldPwd, "labelOldPwd");
            this.labelOldPwd.Name = "labelOldPwd";
            // 
            // labelChangePwd
            // 
            resources.ApplyResources(this.labelChangePwd, "labelChangePwd");
            this.labelChangePwd.Name = "labelChangePwd";
            // 
            // pictureBoxMessage
            // 
            resources.ApplyResources(this.pictureBoxMessage, "pictureBoxMessage");
            this.pictureBoxMessage.Name = "pictureBoxMessage";
            this.pictureBoxMessage.TabStop = false;
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ReadOnly = true;
            this.textBoxMessage.TabStop = false;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // UserPropertiesTsmPswd
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBoxMessage);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.labelChangePwd);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.maskedTextBoxConfirmPwd);
            this.Controls.Add(this.labelOldPwd);
            this.Controls.Add(this.labelConfirmPwd);
            this.Controls.Add(this.maskedTextBoxOldPwd);
            this.Controls.Add(this.maskedTextBoxNewPwd);
            this.Controls.Add(this.labelNewPwd);
            this.Name = "UserPropertiesTsmPswd";
            this.Load += new System.EventHandler(this.UserPropertiesTsmPwd_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMessage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MaskedTextBox maskedTextBoxOldPwd;
        private System.Windows.Forms.Label labelOldPwd;
        private System.Windows.Forms.MaskedTextBox maskedTextBoxConfirmPwd;
        private System.Windows.Forms.Label labelConfirmPwd;
        private System.Windows.Forms.MaskedTextBox maskedTextBoxNewPwd;
        private System.Windows.Forms.Label labelNewPwd;
        private System.Windows.Forms.Button buttonUpdate;
        private System.Windows.Forms.Label labelChangePwd;
        private System.Windows.Forms.PictureBox pictureBoxMessage;
        private System.Windows.Forms.TextBox textBoxMessage;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
