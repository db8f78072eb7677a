/*
 * Lets the user choose Windows or SQL Server authentication for the current instance, and keeps
 * that choice in SqlLoginSettings.xml under the snap-in folder together with a user name and a
 * protected password. SetActive reloads the page from the file each time the page is shown.
 * IsOkayToContinue writes the page back, but only after a load has marked the page initialized.
 * Both methods look for the entry whose Instance matches the sheet's InstanceName, ignoring case,
 * and only the first such entry is read or changed. The user name and password boxes are enabled
 * only while SQL Server authentication is selected.
 */
namespace Valmebex.Ux.Parts.Forms
{
    using System;
    using System.Windows.Forms;
    using Valmebex.Diagnostics.Tracing;
    using Dp.Client;
    using Valmebex.Security;
    using Capability.Implementations.Sql;
    using Valmebex.Xml;
    using Valmebex.Common;
    using System.IO;

    /// <summary>
    /// concrete class for logon configuration
    /// </summary>
    public class UserSqlloginSettings : FcmPropertiesUserControl
    {
        /// <summary>
        /// Owns errorProvider1, which InitializeComponent creates with this container; Dispose
        /// releases it through this field.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.TextBox textBoxUsername;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelDpClient2;
        private System.Windows.Forms.Button buttonTestConnection;
        private System.Windows.Forms.TextBox textBoxMessage;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.RadioButton radioButtonWindowsAuthentication;
        private System.Windows.Forms.RadioButton radioButtonSqlServerAuthentication;

        /// <summary>
        /// The sheet is handed to the base class, and the page reads InstanceName and sets
        /// ApplyButtonEnabled through FmPropertySheet.
        /// </summary>
        public UserSqlloginSettings(FormProperties sheet)
            : base(sheet)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs each time the page is shown, so the boxes are refilled from the file and edits not
        /// yet saved are replaced.
        /// </summary>
        public override void SetActive()
        {
            this.InitializePage();
            this.FmPropertySheet.ApplyButtonEnabled = true;
        }

        private void InitializePage()
        {

            DataProtection dp = new DataProtection();

            // Set before the file is read, so IsOkayToContinue saves even when the file is missing
            // or cannot be parsed.
            this.FmPropertyPage.IsInitialized = true;

            // Used when there is no file or no matching entry; a matching entry found below
            // overrides it.
            this.radioButtonWindowsAuthentication.Checked = true;

            SqlLoginList loginList = null;
            XmlUtils xmlutil = new XmlUtils();
            string completeXMLPath = Files.PathCombine(Folders.FmSnapinFolder, "SqlLoginSettings.xml");
            if (File.Exists(completeXMLPath))
            {
                try
                {
                    // A read or parse error, or an entry with a null Instance, goes to the catch,
                    // which traces it and keeps whatever values were set before the failure.
                    loginList = xmlutil.Deserialize<SqlLoginList>(completeXMLPath);
                    if (loginList != null)
                    {
                        foreach (SqlLogin tnLogin in loginList)
                        {
                            // Instance names are compared ignoring case, so "Sql01" matches
                            // "SQL01". The break makes the first match win when the file holds
                            // duplicates.
                            if (tnLogin != null && tnLogin.Instance.Equals(FmPropertySheet.InstanceName, StringComparison.OrdinalIgnoreCase))
                            {
                                this.radioButtonWindowsAuthentication.Checked = tnLogin.WindowsAuthentication;
                                this.textBoxUsername.Text = tnLogin.Name;
                                // Pw2 holds the protected form, which is turned back into text
                                // only to fill the masked box.
                                this.textBoxPassword.Text = dp.Unprotect(tnLogin.Pw2);

                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }

            // Setting Checked to false on one radio button does not check its sibling, so the SQL
            // Server button is set to the opposite value explicitly.
            this.radioButtonSqlServerAuthentication.Checked = !this.radioButtonWindowsAuthentication.Checked;

            // Runs after both buttons are settled, so the enabled state of the text boxes matches
            // the final choice.
            this.HandleControls();
        }

        public override bool IsOkayToContinue()
        {
            bool isOkayToContinue = true;
            DataProtection dp = new DataProtection();

            try
            {
                // Skipped when the page was never loaded, so a page the user never visited leaves
                // the file unchanged.
                if (this.FmPropertyPage.IsInitialized)
                {
                    isOkayToContinue = this.ValidateParameters();
                    if (isOkayToContinue)
                    {
                        bool keyFound = false;
                        XmlUtils xmlutil = new XmlUtils();
                        SqlLoginList loginList = null;
                        string completexmlPath = Files.PathCombine(Folders.FmSnapinFolder, "SqlLoginSettings.xml");
                        if (File.Exists(completexmlPath))
                        {
                            loginList = xmlutil.Deserialize<SqlLoginList>(completexmlPath);
                            if (loginList != null)
                            {
                                // Only the first entry for this instance is updated, which is the
                                // same entry InitializePage reads.
                                foreach (SqlLogin tnLogin in loginList)
                                {

                                    if (tnLogin != null && tnLogin.Instance.Equals(FmPropertySheet.InstanceName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        tnLogin.WindowsAuthentication = this.radioButtonWindowsAuthentication.Checked;
                                        tnLogin.Name = this.textBoxUsername.Text;
                                        // The password is stored only in protected form, even when
                                        // Windows authentication is chosen.
                                        tnLogin.Pw2 = dp.Protect(this.textBoxPassword.Text);
                                        keyFound = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // Reached when there is no file, when the file deserializes to null, or
                        // when no entry matches; a new list is created if needed and one entry is
                        // appended.
                        if (!keyFound)
                        {
                            if (loginList == null)
                            {
                                loginList = new SqlLoginList();
                            }
                            loginList.Add(new SqlLogin { Instance = FmPropertySheet.InstanceName, WindowsAuthentication = this.radioButtonWindowsAuthentication.Checked, Name = this.textBoxUsername.Text, Pw2 = dp.Protect(this.textBoxPassword.Text) });
                        }

                        // The whole list, including entries for other instances, is written back
                        // and replaces the file.
                        xmlutil.SerializeToXml<SqlLoginList>(completexmlPath, loginList);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed read or write is only traced. The method still returns the validation
                // result, so the sheet is not blocked.
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return isOkayToContinue;
        }

        private bool ValidateParameters()
        {
            bool isValid = true;

            return isValid;
        }

        private void HandleControls()
        {
            // Both boxes follow the SQL Server button. Under Windows authentication they are
            // disabled but keep their text, and that text is still saved.
            this.textBoxUsername.Enabled = this.radioButtonSqlServerAuthentication.Checked;
            this.textBoxPassword.Enabled = this.radioButtonSqlServerAuthentication.Checked;
        }

        /// <summary>
        /// Wired to the page's MouseMove in InitializeComponent; moving the pointer over the page
        /// refreshes which text boxes are enabled.
        /// </summary>
        private void UserSqlloginSettings_MouseMove(object sender, MouseEventArgs e)
        {
            this.HandleControls();
        }

        #region Windows Form UserControl generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if this component should be disposed, false otherwise.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with text and layout taken from resources. Windows authentication
        /// starts checked and the password box masks its input. The user name box is bound to the
        /// Id of a TsmSettings object created here with empty values, and updates on each change.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserSqlloginSettings));
            this.radioButtonSqlServerAuthentication = new System.Windows.Forms.RadioButton();
            this.radioButtonWindowsAuthentication = new System.Windows.Forms.RadioButton();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.buttonTestConnection = new System.Windows.Forms.Button();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.textBoxUsername = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.labelDpClient2 = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // radioButtonSqlServerAuthentication
            // 
            resources.ApplyResources(this.radioButtonSqlServerAuthentication, "radioButtonSqlServerAuthentication");
            this.radioButtonSqlServerAuthentication.Name = "radioButtonSqlServerAuthentication";
            this.radioButtonSqlServerAuthentication.TabStop = true;
            this.radioButtonSqlServerAuthentication.UseVisualStyleBackColor = true;
            // 
            // radioButtonWindowsAuthentication
            // 
            resources.ApplyResources(this.radioButtonWindowsAuthentication, "radioButtonWindowsAuthentication");
            this.radioButtonWindowsAuthentication.Checked = true;
            this.radioButtonWindowsAuthentication.Name = "radioButtonWindowsAuthentication";
            this.radioButtonWindowsAuthentication.TabStop = true;
            this.radioButtonWindowsAuthentication.UseVisualStyleBackColor = true;
            // 
            // textBoxMessage
            // 
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            // 
            // buttonTestConnection
            // 
            resources.ApplyResources(this.buttonTestConnection, "buttonTestConnection");
            this.buttonTestConnection.Name = "buttonTestConnection";
            this.buttonTestConnection.UseVisualStyleBackColor = true;

            // 
            // textBoxPassword
            // 
            this.textBoxPassword.AllowDrop = true;
            resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
            this.textBoxPassword.Name = "textBoxPassword";

            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // settingsBindingSource
            // 
            TsmSettings tsmSettings1 = new TsmSettings();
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
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // UserSqlLoginSettings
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
            this.Name = "UserSqlloginSettings";
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.UserSqlloginSettings_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
