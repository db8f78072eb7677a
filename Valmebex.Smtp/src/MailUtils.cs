/*
 * Offers a single synchronous call that sends an HTML mail from comma-separated address strings
 * and a list of attachment paths. It copies the arguments onto a Mail instance and returns only
 * its error text, which is empty when sending succeeded. An attachment that cannot be opened
 * exclusively is copied to a uniquely named file, and the copy is attached instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

namespace Valmebex.Smtp
{
    public class MailUtils
    {
        /// <summary>
        /// The to, cc, bcc and attachments arguments must be non-null: Regex.Split throws on a null
        /// input, and foreach throws on a null list. The body is always sent as HTML.
        /// </summary>
        public string SendMail(
            string to,
            string cc,
            string bcc,
            string subject,
            string body,
            string from,
            string sender,
            string mailSmtpServer,
            string smtpPort,
            bool mailRequiresAuthentication,
            string mailSmtpUserName,
            string mailSmtpPassword,
            bool mailRequiresSSL,
            List<string> attachments)
        {
            Mail mail = new Mail();

            // Splits on commas only, with no trimming. For example, an empty cc yields one empty
            // entry, which Mail skips, but an empty to passes an empty address on.
            Regex regex = new Regex(",", RegexOptions.None);

            string[] toList = regex.Split(to);

            mail.To.AddRange(toList.ToList<string>());

            toList = regex.Split(cc);

            mail.Cc.AddRange(toList.ToList<string>());

            toList = regex.Split(bcc);

            mail.Bcc.AddRange(toList.ToList<string>());

            mail.Subject = subject;

            mail.Body = body;

            mail.From = from;

            mail.Sender = sender;

            mail.SmtpServer = mailSmtpServer;

            mail.SmtpPort = smtpPort;

            mail.CredentialsNeeded = mailRequiresAuthentication;

            mail.EnableSSL = mailRequiresSSL;

            mail.IsBodyHtml = true;

            // Without authentication the account fields are blanked, and Mail does not read them
            // in that case.
            if (!mailRequiresAuthentication)
            {
                mail.SmtpAccount = string.Empty;
                mail.SmtpPassword = string.Empty;
            }
            else
            {
                mail.SmtpAccount = mailSmtpUserName;

                mail.SmtpPassword = mailSmtpPassword;
            }

            string finalAttachment = null;

            foreach (var attachment in attachments)
            {
                bool fileInUse = false;

                // File.Open throws if the file is missing or cannot be opened; a copy is tried then.
                try
                {
                    // File.Open with only a FileMode asks for read-write access with no sharing,
                    // so a file held open elsewhere raises IOException here. Other exception
                    // types, such as UnauthorizedAccessException, are not caught and leave this
                    // method.
                    using (FileStream strm = System.IO.File.Open(attachment, FileMode.Open))
                    {
                        finalAttachment = attachment;                    
                    }
                }
                catch (IOException)
                {
                    fileInUse = true;
                    finalAttachment = attachment;
                }

                if (fileInUse)
                {
                    // The guid is appended after the extension, so "report.pdf" is copied to
                    // "report.pdf" plus the guid text. Mail then reads that whole tail as the
                    // extension, and the copy is sent as text/plain.
                    string newFile = attachment + Guid.NewGuid();

                    bool overwrite = true;

                    try
                    {
                        // Copy the file.
                        System.IO.File.Copy(attachment, newFile, overwrite);
                        // If the copy fails, finalAttachment keeps the original path. Mail later
                        // skips that path if it no longer exists.
                        finalAttachment = newFile;
                    }
                    catch (Exception ex)
                    {
                        Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, ex);
                    }
                }

                mail.Attachments.Add(finalAttachment);
            }

            string errorMessage = string.Empty;

            // Sending synchronously means SendMessage returns only after the SMTP exchange, so
            // errorMessage is already final.
            bool async = false;

            Guid guid = mail.SendMessage(async, ref errorMessage);

            return errorMessage;
        }
    }
}
