/*
 * Dialog that asks for an account name and password. It offers known accounts in a drop-down list
 * that also accepts typed names. The caller sets UserNameList, DesiredUserAccount,
 * ShowSavePwdCheckbox and Message before showing it, and OnLoad applies them. After an OK close
 * the caller reads SelectedUserAccount and Password. When the save box is shown and ticked,
 * closing with OK also hands the account and password to FormManageComputers.SavePassword.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    /// Asks for the account (one of the console's accounts, or typed) and password used to reach a
    /// computer; the password may be kept for the account as Manage Computers keeps it.
    /// </summary>
    public class FormCredentialPrompt : Form
    {
        private readonly ComboBox comboBoxUserName = new ComboBox { Name = "comboBoxUserName", Width = 260 };
        private readonly TextBox textBoxPassword = new TextBox { Name = "textBoxPassword", Width = 260, UseSystemPasswordChar = true };
        private readonly CheckBox checkBoxSavePassword = new CheckBox { Name = "checkBoxSavePassword", AutoSize = true, Text = FmString.SavePassword };
        private readonly Label labelMessage = new Label { Name = "labelMessage", Dock = DockStyle.Top, Padding = new Padding(8, 8, 8, 0), Height = 40, Visible = false };

        public List<string> UserNameList { get; set; }

        /// <summary>The account selected when the form opens.</summary>
        public string DesiredUserAccount { get; set; }

        public bool ShowSavePwdCheckbox { get; set; }

        /// <summary>Shown above the account when set.</summary>
        public string Message { get; set; }

        public string SelectedUserAccount
        {
            // Surrounding spaces are trimmed, so " admin " is returned as admin. The password is
            // returned exactly as typed.
            get { return comboBoxUserName.Text.Trim(); }
        }

        public string Password
        {
            get { return textBoxPassword.Text; }
        }

        public FormCredentialPrompt()
        {
            Text = FmString.Account;
            // The two columns fill row by row: user name, then password, then an empty label that
            // keeps the check box under the input column.
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            layout.Controls.Add(new Label { Text = FmString.UserName, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(comboBoxUserName);
            layout.Controls.Add(new Label { Text = FmString.Password, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(textBoxPassword);
            layout.Controls.Add(new Label());
            layout.Controls.Add(checkBoxSavePassword);
            var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Name = "buttonOk" };
            var buttonCancel = new Button { Text = FmString.Cancel, DialogResult = DialogResult.Cancel, Name = "buttonCancel" };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOk });
            // The layout is added first so it is docked last, filling the space between the
            // message at the top and the buttons at the bottom.
            Controls.Add(layout);
            Controls.Add(labelMessage);
            Controls.Add(buttons);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 150);
        }

        /// <summary>
        /// Blank names are dropped, and duplicates are compared without regard to case. Distinct
        /// keeps the first spelling of each name in list order.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The console's own account choices are not accounts that take a password.
            comboBoxUserName.Items.AddRange((UserNameList ?? new List<string>())
                .Where(n => !string.IsNullOrWhiteSpace(n) && !n.Equals(Valmebex.Common.Constants.CurrentUser, StringComparison.OrdinalIgnoreCase)
                            && !n.Equals(Valmebex.Common.Constants.Prompt, StringComparison.OrdinalIgnoreCase))
                .Distinct(StringComparer.OrdinalIgnoreCase).Cast<object>().ToArray());
            // The wanted account is set as text, so it shows even when it is not in the list. Null
            // gives an empty box.
            comboBoxUserName.Text = DesiredUserAccount ?? string.Empty;
            checkBoxSavePassword.Visible = ShowSavePwdCheckbox;
            labelMessage.Text = Message;
            labelMessage.Visible = !string.IsNullOrEmpty(Message);
            base.OnLoad(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Saving needs OK, a visible and ticked box and a non-blank account. Cancel, or
            // closing the window, saves nothing.
            if (DialogResult == DialogResult.OK && checkBoxSavePassword.Visible && checkBoxSavePassword.Checked && SelectedUserAccount.Length > 0)
                FormManageComputers.SavePassword(SelectedUserAccount, Password);
            base.OnFormClosing(e);
        }
    }
}
