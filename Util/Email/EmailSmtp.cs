/*
 * Sends a message over SMTP with System.Net.Mail, using host, port and login from SmtpConfig and
 * the DTO's own From address.
 */
using System;
using System.Net;
using System.Net.Mail;
using Util.DTO;

namespace Util.Email
{
    public static class EmailSmtp
    {
        public static bool SendEmail(EmailDto mail)
        {
            using MailMessage? mailMessage = new MailMessage();
            mailMessage.Body = mail.Body;
            mailMessage.From = new MailAddress(mail.FromEmail);
            mailMessage.Subject = mail.Subject;
            mailMessage.IsBodyHtml = true;
            // Recipients split on ';' with empty parts dropped and spaces trimmed; unlike the SES
            // path, addresses keep their case and duplicates stay.
            if (mail.ToEmail.Contains(';'))
            {
                string[] toMails = mail.ToEmail.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                foreach (var item in toMails)
                {
                    mailMessage.To.Add(item);
                }
            }
            else
            {
                mailMessage.To.Add(mail.ToEmail);
            }

            using SmtpClient smtp = new SmtpClient();
            smtp.Host = mail.SmtpConfig.Smtp;
            smtp.Port = mail.SmtpConfig.Port;
            // SSL is always on, and the two-minute timeout is 120000 ms.
            smtp.EnableSsl = true;
            smtp.UseDefaultCredentials = false;
            smtp.Credentials = new NetworkCredential(mail.SmtpConfig.Email, mail.SmtpConfig.Password);
            smtp.Timeout = (int)TimeSpan.FromMinutes(2).TotalMilliseconds;

            if (mail.Attachment != null)
            {
                foreach (var item in mail.Attachment)
                {
                    mailMessage.Attachments.Add(EmailAttachment.Get(item.StreamAttachment, item.FileName, item.FileType));
                }
            }

            // Send blocks until the server takes the message; SMTP errors propagate as exceptions,
            // so true is the only value returned.
            smtp.Send(mailMessage);
            return true;
        }
    }
}
