/*
 * Shows and saves the console's mail settings in a property sheet with one page. On load the sheet
 * clears its list, registers the SMTP page under the key "SMTP" and adds a list item whose Tag is
 * that same key. The page fills its controls from SmtpSettings.Default the first time it is
 * activated, unprotecting the stored password with DataProtection. On OK it checks the port, then
 * writes every field back, protecting the password again before Save.
 */
using System;
using System.Windows.Forms;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Security;
using Valmebex.Ux;
using Valmebex.Ux.Parts.Forms;

namespace Valmebex.Forms
{
    /// <summary>
    /// The console's mail settings as a property sheet: one page, SMTP, editing SmtpSettings; the
    /// password is kept protected. OK saves them.
    /// </summary>
    public class FormSmtpProperties : FormProperties
    {
        public FormSmtpProperties()
        {
            Text = FmString.EMailSettings;
        }

        protected override void OnFormPropertiesLoad()
        {
            listView1.Items.Clear();
            // The key passed here must match the Tag and the image key of the list item added
            // next.
            AddPage("SMTP", new UserSmtpSettings(this));
            listView1.Items.Add(new ListViewItem { Text = FmString.SmtpSetting, Tag = "SMTP", ImageIndex = GetImageIndex("SMTP"), ToolTipText = FmString.SmtpSetting });
            SetInitialPage();
        }

        /// <summary>
        /// The SMTP page: server, port, security and the sender.
        /// </summary>
        private class UserSmtpSettings : FcmPropertiesUserControl
        {
            private readonly TextBox textBoxServer = new TextBox { Name = "textBoxServer", Width = 240 };
            private readonly TextBox textBoxPort = new TextBox { Name = "textBoxPort", Width = 80 };
            private readonly CheckBox checkBoxSsl = new CheckBox { Name = "checkBoxSsl", AutoSize = true, Text = FmString.RequiresSSL };
            private readonly CheckBox checkBoxAuthentication = new CheckBox { Name = "checkBoxAuthentication", AutoSize = true, Text = FmString.RequiresAuthentication };
            private readonly TextBox textBoxUserName = new TextBox { Name = "textBoxUserName", Width = 240 };
            private readonly TextBox textBoxPassword = new TextBox { Name = "textBoxPassword", Width = 240, UseSystemPasswordChar = true };
            private readonly TextBox textBoxYourName = new TextBox { Name = "textBoxYourName", Width = 240 };
            private readonly TextBox textBoxEmailAddress = new TextBox { Name = "textBoxEmailAddress", Width = 240 };
            private readonly CheckBox checkBoxHtml = new CheckBox { Name = "checkBoxHtml", AutoSize = true, Text = FmString.SendAsHtml };

            public UserSmtpSettings(FormProperties sheet)
                : base(sheet)
            {
                // With two columns, each AddRow call fills one row: the label takes the first cell
                // and the control the second.
                var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8), AutoScroll = true };
                AddRow(layout, FmString.SmtpServer, textBoxServer);
                AddRow(layout, FmString.SmtpPort, textBoxPort);
                // Check boxes get an empty label so that they still land in the second column.
                AddRow(layout, string.Empty, checkBoxSsl);
                AddRow(layout, string.Empty, checkBoxAuthentication);
                AddRow(layout, FmString.UserName, textBoxUserName);
                AddRow(layout, FmString.Password, textBoxPassword);
                AddRow(layout, FmString.YourName, textBoxYourName);
                AddRow(layout, FmString.EMail, textBoxEmailAddress);
                AddRow(layout, string.Empty, checkBoxHtml);
                Controls.Add(layout);
                // User name and password are editable only while authentication is checked.
                checkBoxAuthentication.CheckedChanged += (sender, e) => textBoxUserName.Enabled = textBoxPassword.Enabled = checkBoxAuthentication.Checked;
            }

            private static void AddRow(TableLayoutPanel layout, string label, Control control)
            {
                layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
                layout.Controls.Add(control);
            }

            public override void SetActive()
            {
                // Loading runs once per sheet: after the first activation IsInitialized is set, so
                // returning to the page does not overwrite edits with the saved values.
                if (FmPropertyPage.IsInitialized)
                    return;
                SmtpSettings settings = SmtpSettings.Default;
                textBoxServer.Text = settings.MailSmtpServer;
                textBoxPort.Text = settings.MailSmtpPort;
                checkBoxSsl.Checked = settings.MailRequiresSSL;
                checkBoxAuthentication.Checked = settings.MailRequiresAuthentication;
                textBoxUserName.Text = settings.MailSmtpUserName;
                // An empty stored value shows as an empty box without calling Unprotect.
                textBoxPassword.Text = string.IsNullOrEmpty(settings.MailSmtpPa2) ? string.Empty : new DataProtection().Unprotect(settings.MailSmtpPa2);
                textBoxYourName.Text = settings.MailYourName;
                textBoxEmailAddress.Text = settings.MailEmailAddress;
                checkBoxHtml.Checked = settings.MailSendAsHTML;
                // Set directly because CheckedChanged fires only when Checked actually changes; if
                // the loaded value equals the current one, the handler would not run.
                textBoxUserName.Enabled = textBoxPassword.Enabled = checkBoxAuthentication.Checked;
                FmPropertyPage.IsInitialized = true;
            }

            /// <summary>A page that was shown is saved; the port must be a number.</summary>
            public override bool IsOkayToContinue()
            {
                // A page that was never shown returns true without saving, so its blank controls
                // are not written over the stored settings.
                if (!FmPropertyPage.IsInitialized)
                    return true;
                int port;
                // The port is trimmed and must parse as an int: " 25 " passes, while "25a" shows a
                // message and the method returns false without saving.
                if (!int.TryParse(textBoxPort.Text.Trim(), out port))
                {
                    MessageBox.Show(this, FmString.ANumericValueIsRequired, FmString.SmtpPort);
                    return false;
                }
                try
                {
                    SmtpSettings settings = SmtpSettings.Default;
                    settings.MailSmtpServer = textBoxServer.Text.Trim();
                    // Stored back as text from the parsed number, so leading zeros drop out;
                    // "0025" is saved as "25".
                    settings.MailSmtpPort = port.ToString();
                    settings.MailRequiresSSL = checkBoxSsl.Checked;
                    settings.MailRequiresAuthentication = checkBoxAuthentication.Checked;
                    settings.MailSmtpUserName = textBoxUserName.Text.Trim();
                    // The password is stored only in protected form, and it is written whether or
                    // not authentication is checked.
                    settings.MailSmtpPa2 = new DataProtection().Protect(textBoxPassword.Text);
                    settings.MailYourName = textBoxYourName.Text.Trim();
                    settings.MailEmailAddress = textBoxEmailAddress.Text.Trim();
                    settings.MailSendAsHTML = checkBoxHtml.Checked;
                    settings.Save();
                }
                catch (Exception ex)
                {
                    // A failure while writing or saving is traced and not shown to the user; the
                    // method still returns true.
                    Tm.TraceException(Tm.TraceFm, ex);
                }
                return true;
            }
        }
    }
}
