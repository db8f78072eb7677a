/*
 * Mail compose dialog where the user fills in To, Cc, Bcc, subject and body, attaches files, and
 * sends through SMTP values held in the application's SMTP settings. Text and selection changes
 * all feed into ManageControls, which works out which buttons are enabled. Sending reads the
 * controls on the UI thread, runs SendMail on a worker task, and the status string it returns
 * decides between an error box and a success box. Attachments exist only as list view items whose
 * text is the file path, and the feedback button adds generated diagnostic files to that same
 * list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;
using Valmebex.Security;
using Valmebex.Smtp;
using Valmebex.Ux.Common;
using Valmebex.Ux.Diagnostics;
using Valmebex.Ux.Parts.Forms;

namespace Valmebex.Forms
{
    public partial class FormSendMail : Form
    {
        public bool FeedbackEnabled { get; set; } // Feedback button
        public string To { get; set; }
        public string Cc { get; set; }
        public string Bcc { get; set; }
        public string Content { get; set; }
        public List<string> Attachments { get; set; }

        /// <summary>
        /// Reads and writes the subject text box directly, so the value always matches what the
        /// user sees.
        /// </summary>
        public string Subject
        {
            get { return this.textBoxSubject.Text; }
            set { this.textBoxSubject.Text = value; }
        }

        public string Message
        {
            get { return this.richTextBoxBody.Text; }
            set
            {
                // Note: we expect (for the time being) that the body
                //       may contain \n as newline, and we need to
                //       expand them into Windows line feeds.
                string body = value.Replace("\\n", "\n");
                // A body passed as "line one\\nline two" first becomes "line one\nline two" and
                // then splits into two lines for the rich text box.
                String[] tokens = body.Split(new[] { '\n' });
                this.richTextBoxBody.Lines = tokens;
            }
        }

        public FormSendMail()
        {
            this.InitializeComponent();

            this.InitializePage();

            this.NlsAdjustments();
        }

        /// <summary>
        /// UI languages with longer button captions get a wider button column.
        /// </summary>
        private void NlsAdjustments()
        {
            string threeletter = Common.I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();
            if (threeletter.Equals("fra")
            ||  threeletter.Equals("deu")
            ||  threeletter.Equals("ptb") 
            )
            {
                // The panel is widened to 146 and each button is set to 132 at x = 6, which leaves
                // an 8-pixel margin on the right. Only the six main buttons are resized; the three
                // recipient lookup buttons keep their designer size.
                Size size = this.panel1.Size;
                size.Width = 146; 
                this.panel1.Size = size;

                this.buttonSend.Size = new Size(132, 23);
                this.buttonDone.Size = new Size(132, 23);
                this.buttonSettings.Size = new Size(132, 23);
                this.buttonFeedback.Size = new Size(132, 23);
                this.buttonAddAttachment.Size = new Size(132, 23);
                this.buttonRemoveAttachment.Size = new Size(132, 23);

                this.buttonSend.Location = new Point(6, this.buttonSend.Location.Y);
                this.buttonDone.Location = new Point(6, this.buttonDone.Location.Y);
                this.buttonSettings.Location = new Point(6, this.buttonSettings.Location.Y);
                this.buttonFeedback.Location = new Point(6, this.buttonFeedback.Location.Y);
                this.buttonAddAttachment.Location = new Point(6, this.buttonAddAttachment.Location.Y);
                this.buttonRemoveAttachment.Location = new Point(6, this.buttonRemoveAttachment.Location.Y);
            }
        }

        private void InitializePage()
        {
            this.listViewAttachments.View = View.Details;
            // The designer's columns are replaced with localized headers: the file path at width
            // 400 and the size in kilobytes at width 100.
            listViewAttachments.Columns.Clear();
            listViewAttachments.Columns.Add(new ColumnHeader() { Text = FmString.Attachment, Width = 400 });
            listViewAttachments.Columns.Add(new ColumnHeader() { Text = FmString.KB, Width = 100 });

            // The size is passed by reference, so the helper can change the starting value of 10
            // to suit the chosen font.
            int nFontSize = 10;
            string fixedWidthFontName = Valmebex.Common.I18N.GetFixedWidthFontName(ref nFontSize);
            this.richTextBoxBody.Font = new System.Drawing.Font(fixedWidthFontName, nFontSize);
        }

        /// <summary>
        /// Every text, load and selection handler calls this method, so it is the single place
        /// where the button rules live.
        /// </summary>
        private void ManageControls()
        {
            this.buttonRemoveAttachment.Enabled = this.listViewAttachments.SelectedItems.Count > 0;

            // Send needs a non-empty body and a To field containing '@'. For example, "bob" leaves
            // it disabled, while "a@b" with any body text enables it. Cc and Bcc are not checked.
            this.buttonSend.Enabled = this.textBoxTo.Text.Length > 0 &&
                                 this.richTextBoxBody.Text.Length > 0 &&
                                 this.textBoxTo.Text.Contains('@');
            this.buttonFeedback.Enabled = this.FeedbackEnabled;
            this.toolStripProgressBar1.Visible = false;
        }

        private void SendMail_Load(object sender, EventArgs e)
        {
            this.ManageControls();
        }

        private void textBoxTo_TextChanged(object sender, EventArgs e)
        {
            this.ManageControls();
        }

        private void richTextBoxBody_TextChanged(object sender, EventArgs e)
        {
            this.ManageControls();
        }

        private void listViewAttachments_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ManageControls();
        }

        /// <summary>
        /// Send stays disabled while the send is awaited, so a second click cannot start a parallel
        /// send. The cursor goes back to the default once the await finishes.
        /// </summary>
        private async void buttonSend_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);

            this.Cursor = Cursors.WaitCursor as Cursor;
            this.buttonSend.Enabled = false;
            await this.ButtonSendAsync(sender, e);
            this.buttonSend.Enabled = true;
            this.Cursor = Cursors.Default as Cursor;

            Tm.TraceReturn(Tm.TraceFm);
        }

        private async Task ButtonSendAsync(object sender, EventArgs e)
        {
            Tm.TrackUx();

            Cursor.Current = Cursors.WaitCursor;

            List<string> attachments = new List<string>();
            string mailStatus = null;

            // All four of name, address, server and port must be non-blank after trimming. If any
            // one is blank, nothing is sent and only the settings error message is shown.
            if (string.IsNullOrEmpty(Valmebex.Ux.SmtpSettings.Default.MailYourName.Trim()) ||
                string.IsNullOrEmpty(Valmebex.Ux.SmtpSettings.Default.MailEmailAddress.Trim()) ||
                string.IsNullOrEmpty(Valmebex.Ux.SmtpSettings.Default.MailSmtpServer.Trim()) ||
                string.IsNullOrEmpty(Valmebex.Ux.SmtpSettings.Default.MailSmtpPort.Trim())
               )
            {
                // Not available. User must enter this...
                MessageHandler.DisplayMessage(
                     MessageBoxIcon.Error,
                     FmMessage.FMM50006E_TEXT,
                     FmMessage.FMM50006E_EXPLAIN,
                     FmMessage.FMM50006E_SYSACT,
                     FmMessage.FMM50006E_URESP,
                     null
                     );
            }
            else
            {
                try
                {
                    // Each item's text is the full path stored by AddAttachment, so the list gives
                    // the file paths to attach.
                    foreach (ListViewItem item in this.listViewAttachments.Items)
                    {
                        attachments.Add(item.Text);
                    }

                    // Controls can only be read on the UI thread, so their values are copied into
                    // locals before the worker task starts.
                    string to = this.textBoxTo.Text, cc = this.textBoxCc.Text, bcc = this.textBoxBcc.Text, subject = this.textBoxSubject.Text, body = this.richTextBoxBody.Text;
                    // SendMail catches its own exceptions and returns their message. A null or
                    // empty result therefore means success.
                    mailStatus = await Task<string>.Run(() => SendMail(to, cc, bcc, subject, body, attachments));
                }
                catch (Exception ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                    mailStatus = ex.Message;
                }

                // An exception message from the outer catch and a status string from the sender
                // are handled the same way and shown as an error.
                if (!string.IsNullOrEmpty(mailStatus))
                {
                    MessageBox.Show(mailStatus, FmString.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(FmString.EmailSent, FmString.Information, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread. Settings are read at send time, so changes made through the
        /// settings dialog apply to the next send. Exceptions are traced and their message returned.
        /// </summary>
        private string SendMail(string to, string cc, string bcc, string subject, string body, List<string> attachments)
        {
            string result = null;

            try
            {
                // The stored SMTP password setting is kept protected and is only unprotected here,
                // just before it is handed to the sender.
                DataProtection dp = new DataProtection();
                MailUtils mailsender = new MailUtils();
                result = mailsender.SendMail
                (
                     to,
                     cc,
                     bcc,
                     subject,
                     body,
                     Ux.SmtpSettings.Default.MailYourName,
                     Ux.SmtpSettings.Default.MailEmailAddress,
                     Ux.SmtpSettings.Default.MailSmtpServer,
                     Ux.SmtpSettings.Default.MailSmtpPort,
                     Ux.SmtpSettings.Default.MailRequiresAuthentication,
                     Ux.SmtpSettings.Default.MailSmtpUserName,
                     dp.Unprotect(Ux.SmtpSettings.Default.MailSmtpPa2),
                     Ux.SmtpSettings.Default.MailRequiresSSL,
                     attachments
                );
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                result = ex.Message;
            }

            return result;
        }

        private void buttonFeedback_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();

            // Each generated diagnostic file path is added as an ordinary attachment, so it can be
            // removed like any other.
            List<string> feedback = ProblemDetermination.GenerateFiles(true);
            foreach (string fname in feedback)
            {
                this.AddAttachment(fname);
            }

            // ManageControls reads this flag, so the Feedback button's enabled state only changes
            // on its next call.
            this.FeedbackEnabled = false;
        }

        private void buttonAddAttachment_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();

            OpenFileDialog openFileDialog1 = null;
            try
            {
                openFileDialog1 = new OpenFileDialog();
                openFileDialog1.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                // FilterIndex is 1-based, so 2 selects "All files" by default.
                openFileDialog1.FilterIndex = 2;
                openFileDialog1.RestoreDirectory = true;

                if (DialogResult.OK == openFileDialog1.ShowDialog())
                {
                    this.AddAttachment(openFileDialog1.FileName);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                if (openFileDialog1 != null)
                {
                    openFileDialog1.Dispose();
                }

                openFileDialog1 = null;
            }
        }

        public void ClearAttachments()
        {
            this.listViewAttachments.Items.Clear();
        }

        /// <summary>
        /// Adds one list row holding the path and its size in kilobytes. Duplicate paths are not
        /// checked and produce extra rows.
        /// </summary>
        public void AddAttachment(string filename)
        {
            try
            {
                ListViewItem item = new ListViewItem() { Text = filename };
                // Reading Length throws for a missing file. The catch then traces the error and
                // the item is never added, because it is only inserted after the size is read.
                FileInfo fi = new FileInfo(filename);

                // Bytes are divided by 1024 and shown with two decimals in the current culture.
                // For example, 1536 bytes shows as 1.50.
                double length1 = Convert.ToDouble(fi.Length) / 1024;
                item.SubItems.Add(string.Format("{0:F2}", length1));

                listViewAttachments.Items.Add(item);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Removes every selected row. The list view enumerates SelectedItems live while rows are
        /// removed.
        /// </summary>
        private void buttonRemoveAttachment_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();

            foreach (ListViewItem item in this.listViewAttachments.SelectedItems)
            {
                item.Remove();
            }
        }

        private void buttonSettings_Click(object sender, EventArgs e)
        {
            Tm.TrackUx();

            FormSmtpProperties dlg = null;
            try
            {
                dlg = new FormSmtpProperties();
                // Opens the properties dialog modally on its SMTP page, and the dialog is disposed
                // in the finally block even if showing it throws.
                dlg.InitialPage = "SMTP"; // Show appropriate page
                dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            finally
            {
                if (dlg != null)
                {
                    dlg.Dispose();
                }

                dlg = null;
            }
        }
    }
}
