/*
 * Wizard page that takes the text of the commands a scheduled task runs, and whether they are
 * command-line commands or a PowerShell script. SetActive fills the page from the wizard context
 * keys commandFileContents and cmdType. IsOkayToContinue writes both keys back only when the text
 * is not blank.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Wizards
{
    /// <summary>
    /// This page takes the commands the scheduled task runs, as command-line commands (DPCmd) or
    /// as a PowerShell script (POSHCmd).
    /// </summary>
    public class LocalSchedulerPage3 : WizardPageBase
    {
        private RadioButton radioButtonCommandLine = new RadioButton();
        private RadioButton radioButtonPowerShell = new RadioButton();
        private TextBox textBoxCommands = new TextBox();
        private ErrorProvider errorProvider1 = new ErrorProvider();

        public LocalSchedulerPage3()
        {
            Label labelCommandType = new Label { Text = FmString.CommandType, Location = new Point(10, 13), AutoSize = true };
            radioButtonCommandLine.Text = FmString.CommandLine;
            radioButtonCommandLine.Location = new Point(150, 10);
            radioButtonCommandLine.AutoSize = true;
            radioButtonPowerShell.Text = FmString.PowerShell;
            radioButtonPowerShell.Location = new Point(300, 10);
            radioButtonPowerShell.AutoSize = true;
            Label labelCommands = new Label { Text = FmString.EnterCommandsHere, Location = new Point(10, 43), AutoSize = true };
            textBoxCommands.Multiline = true;
            textBoxCommands.ScrollBars = ScrollBars.Both;
            textBoxCommands.WordWrap = false;
            textBoxCommands.Location = new Point(10, 65);
            textBoxCommands.Size = new Size(530, 250);
            textBoxCommands.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            errorProvider1.ContainerControl = this;
            Controls.AddRange(new Control[] { labelCommandType, radioButtonCommandLine, radioButtonPowerShell, labelCommands, textBoxCommands });
            Size = new Size(550, 330);
        }

        /// <summary>
        /// Shows the command file contents and type handed in by the caller ("init": none yet).
        /// </summary>
        public override void SetActive()
        {
            // Text is loaded only into an empty box, so coming back to this page keeps what the
            // user typed.
            string contents = WizardForm.Context["commandFileContents"];
            if (!"init".Equals(contents) && string.IsNullOrEmpty(textBoxCommands.Text))
            {
                textBoxCommands.Text = contents;
            }
            // Any cmdType other than POSHCmd, including none, selects command line.
            radioButtonPowerShell.Checked = "POSHCmd".Equals(WizardForm.Context["cmdType"]);
            radioButtonCommandLine.Checked = !radioButtonPowerShell.Checked;
        }

        public override bool IsOkayToContinue(ref DialogResult result)
        {
            // Text of only spaces or line breaks counts as empty and blocks Next.
            bool passed = !string.IsNullOrWhiteSpace(textBoxCommands.Text);
            // An empty error string clears the mark left by an earlier failed attempt.
            errorProvider1.SetError(textBoxCommands, passed ? string.Empty : FmString.FillInThisField);
            if (passed)
            {
                WizardForm.Context["commandFileContents"] = textBoxCommands.Text;
                // It is stored as POSHCmd or DPCmd, the values SetActive and the summary page read
                // back.
                WizardForm.Context["cmdType"] = radioButtonPowerShell.Checked ? "POSHCmd" : "DPCmd";
                result = DialogResult.OK;
            }
            return passed;
        }
    }
}
