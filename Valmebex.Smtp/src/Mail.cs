/*
 * Builds one SMTP message from the recipient lists, subject, body and attachment paths held in
 * public properties, and sends it with System.Net.Mail. SendMessage creates a fresh SmtpClient
 * from the server settings, assembles a MailMessage, then either sends it synchronously or starts
 * an asynchronous send. For an asynchronous send, the static SendCompletedCallback finds the
 * instance through the send's user state, logs the outcome under the per-send guid and clears the
 * sending flag. CancelSendMessage uses those flags and acts only while an asynchronous send is in
 * flight. Failures are traced and returned as text through the ref errorMessage rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.ComponentModel;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

namespace Valmebex.Smtp
{
    public class Mail
    {
        /// <summary>
        /// Replaced by each SendMessage call, so CancelSendMessage always targets the client of the
        /// most recent send.
        /// </summary>
        private SmtpClient _client;
        /// <summary>
        /// Set only on the asynchronous path: true from just before SendAsync until the completion
        /// callback runs.
        /// </summary>
        private bool _mailSending;
        private bool _mailSent;
        /// <summary>
        /// A new value is made at the start of each SendMessage. It is returned to the caller and
        /// prefixed to every callback trace line, so log entries can be matched to a send.
        /// </summary>
        private Guid _guid;

        public List<string> To
        {
            get; set;
        }
        public List<string> Cc
        {
            get; set;
        }
        public List<string> Bcc
        {
            get; set;
        }
        public string Priority
        {
            get; set;
        }
        public string From
        {
            get; set;
        }
        public string Sender
        {
            get; set;
        }
        public string Subject
        {
            get; set;
        }
        public string Body
        {
            get; set;
        }
        public List<string> Attachments
        {
            get; set;
        }

        public string SmtpServer
        {
            get; set;
        }
        /// <summary>
        /// Kept as text and parsed with Convert.ToInt32 in SendMessage. A non-numeric value throws
        /// there, and the outer catch reports it through errorMessage.
        /// </summary>
        public string SmtpPort
        {
            get; set;
        }
        public string SmtpAccount
        {
            get; set;
        }

        public string SmtpPassword
        {
            get; set;
        }
        public bool EnableSSL
        {
            get; set;
        }

        public bool IsBodyHtml
        {
            get; set;
        }

        /// <summary>
        /// When true, SendMessage calls ToString on SmtpAccount and SmtpPassword, so both must be
        /// non-null.
        /// </summary>
        public bool CredentialsNeeded
        {
            get; set;
        }

        /// <summary>
        /// The lists start empty so callers such as MailUtils can AddRange into them directly.
        /// </summary>
        public Mail()
        {
            _mailSending = false;
            _mailSent = false;
            To = new List<string>();
            Cc = new List<string>();
            Bcc = new List<string>();
            Attachments = new List<string>();
        }

        /// <summary>
        /// Always returns the new guid, even when sending failed, so callers must check
        /// errorMessage, which is empty on success or once an asynchronous send has started.
        /// Failures raised by the SmtpClient calls store the raw exception message. Earlier
        /// failures, such as a bad port, an invalid address or an unreadable attachment, reach the
        /// outer catch and are formatted with FmString.ErrorDetail.
        /// </summary>
        public Guid SendMessage(bool async, ref string errorMessage)
        {
            _guid = Guid.NewGuid();
            try
            {
                errorMessage = string.Empty;

                _client = new SmtpClient(this.SmtpServer, Convert.ToInt32(SmtpPort));

                if (CredentialsNeeded)
                {
                    _client.Credentials = new NetworkCredential(SmtpAccount.ToString(), SmtpPassword.ToString());
                }

                _client.EnableSsl = EnableSSL;

                MailMessage mail = new MailMessage();
                bool sendStarted = false;
                try
                {
                    // To entries are added as given, while blank Cc and Bcc entries are skipped.
                    // Each address is also used as its own display name.
                    foreach (string value in To)
                    {
                        mail.To.Add(new MailAddress(value, value, Encoding.UTF8));
                    }
                    foreach (string value in this.Cc)
                    {
                        if (value.Trim().Length > 0)
                            mail.CC.Add(new MailAddress(value, value, Encoding.UTF8));
                    }

                    foreach (string value in this.Bcc)
                    {
                        if (value.Trim().Length > 0)
                            mail.Bcc.Add(new MailAddress(value, value, Encoding.UTF8));
                    }

                    // The From header is taken from Sender.
                    mail.From = new MailAddress(this.Sender, this.Sender, Encoding.UTF8);
                    mail.Subject = this.Subject;
                    mail.SubjectEncoding = Encoding.UTF8;
                    mail.Body = this.Body;
                    mail.BodyEncoding = Encoding.UTF8;
                    mail.IsBodyHtml = IsBodyHtml;

                    // Paths that do not exist are skipped without any error. The extension,
                    // without its dot, picks the media type.
                    foreach (string value in this.Attachments)
                    {
                        FileInfo fi = new FileInfo(value);

                        if (fi.Exists)
                        {
                            string type = Path.GetExtension(value).TrimStart('.');

                            string mediaType = GetMediaType(type);

                            Attachment attach = new Attachment(value, mediaType);

                            ContentDisposition disposition = attach.ContentDisposition;
                            disposition.CreationDate = System.IO.File.GetCreationTime(value);
                            disposition.ModificationDate = System.IO.File.GetLastWriteTime(value);
                            disposition.ReadDate = System.IO.File.GetLastAccessTime(value);
                            disposition.Size = fi.Length;

                            mail.Attachments.Add(attach);
                        }
                    }

                    try
                    {
                        if (!async)
                        {
                            _client.Send(mail);
                        }
                        else
                        {
                            // Both handlers are attached before SendAsync so completion is
                            // observed. The static callback is subscribed first, and the message
                            // is disposed only when the send completes. Passing this as the user
                            // state lets the static callback reach the instance.
                            _client.SendCompleted += new SendCompletedEventHandler(SendCompletedCallback);
                            _mailSending = true;
                            _client.SendCompleted += (s, e) => mail.Dispose();
                            _client.SendAsync(mail, this);
                            sendStarted = true;
                        }
                    }
                    catch (SmtpException se)
                    {
                        errorMessage = se.Message;
                        Tm.TraceError(Tm.TraceFm, 0, "Status code: {0}", se.StatusCode.ToString());
                        Tm.TraceException(Tm.TraceFm, se);
                    }
                    catch (Exception ex)
                    {
                        errorMessage = ex.Message;
                        Tm.TraceException(Tm.TraceFm, ex);
                    }
                }
                finally
                {
                    // sendStarted is true only when SendAsync returned without throwing. Every
                    // other path, including a finished synchronous send, disposes the message
                    // here.
                    if (!sendStarted)
                        mail.Dispose();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                errorMessage = string.Format(FmString.ErrorDetail, ex.Message);
            }

            return this._guid;
        }

        /// <summary>
        /// Logs cancellation, error and success alike at information level. Even a cancelled or
        /// failed send is marked as sent, which stops any later CancelSendMessage call.
        /// </summary>
        private static void SendCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            Mail mail = (Mail)e.UserState;

            if (e.Cancelled)
            {
                Tm.TraceInformation(Tm.TraceFm, "[{0}] {1}", mail._guid, "Send canceled.");
            }
            else if (e.Error != null)
            {
                Tm.TraceInformation(Tm.TraceFm, "[{0}] {1}", mail._guid, e.Error.ToString());
            }
            else
            {
                Tm.TraceInformation(Tm.TraceFm, "[{0}] {1}", mail._guid, "Message sent.");
            }

            mail._mailSent = true;
            mail._mailSending = false;
        }

        /// <summary>
        /// Does nothing unless an asynchronous send has started and not yet completed. Before any
        /// send _mailSending is false, so the client is never touched. Exceptions are traced and
        /// not rethrown.
        /// </summary>
        public void CancelSendMessage()
        {
            try
            {
                if (_mailSending && !_mailSent)
                {
                    _client.SendAsyncCancel();
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Matching ignores case, so "PDF" maps to "application/pdf". Unlisted extensions,
        /// including "jpeg" and "tif" since only "jpg" and "tiff" are listed, fall back to
        /// "text/plain".
        /// </summary>
        private static string GetMediaType(string ext)
        {
            switch (ext.ToLower())
            {
                case "txt":
                    return "text/plain";
                case "gif":
                    return "image/gif";
                case "jpg":
                    return "image/jpeg";
                case "tiff":
                    return "image/tiff";
                case "pdf":
                    return "application/pdf";
                case "rtf":
                    return "application/rtf";
                case "zip":
                    return "application/zip";
                case "htm":
                case "html":
                    return "text/html";
                case "xml":
                    return "text/xml";
                default:
                    return "text/plain";
            }
        }
    }
}
