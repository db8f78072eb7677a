/*
 * Builds a settings page hosted by a FormProperties sheet, with username and password boxes,
 * labels, a button, a message box and two authentication radio buttons. SetActive sets
 * IsInitialized on FmPropertyPage, and IsOkayToContinue reads that flag to decide whether
 * ValidateParameters runs, so validation happens only after the page is activated. Validation acts
 * only through errorProvider1, clearing its marks on both text boxes.
 */
using System.Windows.Forms;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Ux.Common;
using Microsoft.ManagementConsole;

namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    /// Settings page template with username and password fields. Validation clears earlier error
    /// marks and never fails.
    /// </summary>
    public class UserPropertiesTemplate : FcmPropertiesUserControl
    {
        /// <summary>
        /// The base gets the sheet first; InitializeComponent then creates errorProvider1 and the
        /// text boxes that ValidateParameters later touches.
        /// </summary>
        public UserPropertiesTemplate(FormProperties sheet) : base(sheet) { InitializeComponent(); }

        /// <summary>
        /// Activating the page is what turns on validation in IsOkayToContinue.
        /// </summary>
        public override void SetActive()
        {
            InitializePage();
        }

        private void InitializePage()
        {
            // Nothing in this class sets the flag back to false, so once the page is activated,
            // every later IsOkayToContinue call validates.
            FmPropertyPage.IsInitialized = true;
        }

        /// <summary>
        /// If the page was never activated, validation is skipped and the page allows continuing.
        /// </summary>
        public override bool IsOkayToContinue()
        {
            var isOkay = true;

            if (FmPropertyPage.IsInitialized)
                isOkay = ValidateParameters();

            return isOkay;
        }

        /// <summary>
        /// Removes any error marks left on both fields. Nothing here sets a new mark, so the result
        /// is always true.
        /// </summary>
        private bool ValidateParameters()
        {
            var isOkay = true;
            var handler = new ErrorHandler();
            // An empty string passed to SetError removes the error icon and tooltip from that
            // control.
            errorProvider1.SetError(textBoxUsername, string.Empty);
            errorProvider1.SetError(textBoxPassword, string.Empty);
            return isOkay;
        }

        #region Windows Form Designer generated code
        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // errorProvider1 was created with components as its container, so disposing components
            // also disposes it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserSqlloginSettings));
            Valmebex.Ux.TsmSettings tsmSettings1 = new Valmebex.Ux.TsmSettings();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelDpClient2 = new System.Windows.Forms.Label();
            this.buttonTestConnection = new System.Windows.Forms.Button();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.textBoxUsername = new System.Windows.Forms.TextBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.radioButtonWindowsAuthentication = new System.Windows.Forms.RadioButton();
            this.radioButtonSqlServerAuthentication = new System.Windows.Forms.RadioButton();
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
            // buttonTestConnection
            // 
            resources.ApplyResources(this.buttonTestConnection, "buttonTestConnection");
            this.buttonTestConnection.Name = "buttonTestConnection";
            this.buttonTestConnection.UseVisualStyleBackColor = true;
            // 
            // textBoxMessage
            // 
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.AllowDrop = true;
            resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.UseSystemPasswordChar = true;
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
            // textBoxUsername
            // 
            this.textBoxUsername.DataBindings.Add(new System.Windows.Forms.Binding("Text", tsmSettings1, "Id", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.textBoxUsername, "textBoxUsername");
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Text = tsmSettings1.Id;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // radioButtonWindowsAuthentication
            // 
            resources.ApplyResources(this.radioButtonWindowsAuthentication, "radioButtonWindowsAuthentication");
            this.radioButtonWindowsAuthentication.Checked = true;
            this.radioButtonWindowsAuthentication.Name = "radioButtonWindowsAuthentication";
            this.radioButtonWindowsAuthentication.TabStop = true;
            this.radioButtonWindowsAuthentication.UseVisualStyleBackColor = true;
            // 
            // radioButtonSqlServerAuthentication
            // 
            resources.ApplyResources(this.radioButtonSqlServerAuthentication, "radioButtonSqlServerAuthentication");
            this.radioButtonSqlServerAuthentication.Name = "radioButtonSqlServerAuthentication";
            this.radioButtonSqlServerAuthentication.TabStop = true;
            this.radioButtonSqlServerAuthentication.UseVisualStyleBackColor = true;
            // 
            // UserPropertiesTemplate
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.radioButtonSqlServerAuthentication);
            this.Controls.Add(this.radioButtonWindowsAuthentication);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.buttonTestConnection);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.textBoxUsername);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelDpClient2);
            this.Controls.Add(this.label1);
            this.Name = "UserSqlloginSettings";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxPassword;
        /// <summary>
        /// Bound to the Id property of a settings object that is local to InitializeComponent, and
        /// updated on each property change.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxUsername;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelDpClient2;
        private System.Windows.Forms.Button buttonTestConnection;
        private System.Windows.Forms.TextBox textBoxMessage;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.RadioButton radioButtonWindowsAuthentication;
        private System.Windows.Forms.RadioButton radioButtonSqlServerAuthentication;
        #endregion
    }
}
