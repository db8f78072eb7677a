/*
 * Wraps MessageBox.Show in static helpers that each pair one button set with one icon, and fall
 * back to a localized FmString title when the caller passes null. Each helper returns the
 * DialogResult the user picked so the caller can branch on it. Only DisplayError and
 * DisplayMessage also write to the Tm.TraceFm trace source. DisplayError traces after the box
 * closes, while DisplayMessage traces its composed text before showing it.
 */
#region Usings

using System.Text;
using System.Windows.Forms;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

#endregion

namespace Valmebex.Ux.Common
{
    public class MessageHandler
    {
        #region -- Public Methods --

        public static DialogResult DisplayQuestionYesNo(string message, string title = null)
        {
            // Only null gets the default title; an empty string is passed through unchanged.
            if (title == null) title = FmString.Question;
            var dialogResult = MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            return dialogResult;
        }

        public static DialogResult DisplayWarningYesNo(string message, string title = null)
        {
            if (title == null) title = FmString.Warning;
            var dialogResult = MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            return dialogResult;
        }

        public static DialogResult DisplayWarningYesNoCancel(string message, string title = null)
        {
            if (title == null) title = FmString.Warning;
            var dialogResult = MessageBox.Show(message, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
            return dialogResult;
        }

        public static DialogResult DisplayWarningOkCancel(string message, string title = null)
        {
            if (title == null) title = FmString.Warning;
            var dialogResult = MessageBox.Show(message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            return dialogResult;
        }

        public static DialogResult DisplayQuestionYesNoCancel(string message, string title = null)
        {
            if (title == null) title = FmString.Question;
            DialogResult dialogResult = MessageBox.Show(message, title, MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question);
            return dialogResult;
        }

        public static DialogResult DisplayInformation(string message, string title = null)
        {
            if (title == null) title = FmString.Information;
            var dialogResult = MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return dialogResult;
        }

        public static DialogResult DisplayError(string message, string title = null)
        {
            if (title == null) title = FmString.Error;
            var dialogResult = MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // MessageBox.Show blocks until the user answers, so this trace is written only after
            // the dialog closes, and only the message text is logged, not the title.
            Tm.TraceError(Tm.TraceFm, 0, message);
            return dialogResult;
        }

        /// <summary>
        /// Builds a four-section body from FmString templates and shows it. Question icons get
        /// Yes/No/Cancel buttons; every other icon gets a single OK button. In WinForms, Hand and
        /// Stop share Error's value, Asterisk shares Information's, and Exclamation shares
        /// Warning's, so those aliases hit the same cases below.
        /// </summary>
        public static DialogResult DisplayMessage(MessageBoxIcon icon, string text, string explanation, string systemAction, string recommendation,
            string title = null)
        {
            MessageBoxButtons messageBoxButtons = MessageBoxButtons.OK;
            MessageBoxDefaultButton messageBoxDefaultButton = MessageBoxDefaultButton.Button1;
            DialogResult dialogResult = DialogResult.OK;
            var strBuilder = new StringBuilder();

            // Each AppendFormat fills the template's first placeholder; a null argument formats as
            // empty text. The two AppendLine calls end the section and leave a blank line after
            // it, so the body also ends with a blank line.
            strBuilder.AppendFormat(FmString.IssueMessage, text); strBuilder.AppendLine();  strBuilder.AppendLine();
            strBuilder.AppendFormat(FmString.Explanation, explanation); strBuilder.AppendLine();  strBuilder.AppendLine();
            strBuilder.AppendFormat(FmString.SystemAction, systemAction); strBuilder.AppendLine(); strBuilder.AppendLine();
            strBuilder.AppendFormat(FmString.Recommendation, recommendation); strBuilder.AppendLine(); strBuilder.AppendLine();

            if (MessageBoxIcon.Question == icon)
            {
                messageBoxButtons = MessageBoxButtons.YesNoCancel;
                // Button2 is No, so pressing Enter does not confirm the question.
                messageBoxDefaultButton = MessageBoxDefaultButton.Button2;
            }

            // A caller-supplied title is used as is, whatever the icon; the switch runs only for
            // null.
            if (title == null)
            {
                switch (icon)
                {
                    case MessageBoxIcon.Error:
                        title = FmString.Error;
                        break;
                    case MessageBoxIcon.Information:
                        title = FmString.Information;
                        break;
                    case MessageBoxIcon.Question:
                        title = FmString.Question;
                        break;
                    case MessageBoxIcon.Warning:
                        title = FmString.Warning;
                        break;
                    case MessageBoxIcon.None:
                        title = FmString.None;
                        break;
                    // Any icon value not listed, such as an integer cast to MessageBoxIcon, gets
                    // the same title as MessageBoxIcon.None.
                    default:
                        title = FmString.None;
                        break;
                }
            }
            // The body is traced before the modal box opens, so it is logged even while the dialog
            // is still waiting for an answer.
            Tm.TraceInformation(Tm.TraceFm, strBuilder.ToString());
            dialogResult = MessageBox.Show(strBuilder.ToString(), title, messageBoxButtons, icon, messageBoxDefaultButton);
            return dialogResult;
        }
        #endregion
    }
}
