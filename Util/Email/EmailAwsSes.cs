/*
 * Sends a message through Amazon SES in the SAEast1 region: MimeKit builds a full MIME message
 * with an HTML body and the DTO's attachment streams, and its raw bytes are submitted. Recipients
 * come from the private splitter; the sender mailbox is fixed in code, so FromEmail is not read
 * here.
 */
using Amazon.SimpleEmail;
using Amazon.SimpleEmail.Model;
using MimeKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;
using Util.DTO;

namespace Util.Email
{
    public static class EmailAwsSes
    {
        public static async Task<bool> SendEmail(EmailDto mail)
        {
            using AmazonSimpleEmailServiceClient client = string.IsNullOrEmpty(mail.awsAccessKeyId)
                ? new AmazonSimpleEmailServiceClient(Amazon.RegionEndpoint.SAEast1)
                : new AmazonSimpleEmailServiceClient(mail.awsAccessKeyId, mail.awsSecretAccessKey, Amazon.RegionEndpoint.SAEast1);

            //criar corpo do e-mail
            var builder = new BodyBuilder();

            //criar corpo do e-mail
            builder.HtmlBody = mail.Body;

            //monta os anexos
            if (mail.Attachment != null & mail.Attachment?.Count > 0)
            {
                foreach (EmailAttachmentDto attachment in mail.Attachment)
                {
                    builder.Attachments.Add(attachment.FileName + "." + attachment.FileType, attachment.StreamAttachment);
                }
            }

            //Monta e-mail
            var message = new MimeMessage();
            message.From.Add(new MailboxAddress("Artificial Intelligence Logistics", "notifications@group-mail.example"));

            foreach (var to in GetMessageToAdrressList(mail.ToEmail))
            {
                message.To.Add(new MailboxAddress(string.Empty, to));
            }

            message.Subject = mail.Subject;
            message.Body = builder.ToMessageBody();

            // The message is serialized into memory because SendRawEmailRequest takes raw bytes;
            // SES failures surface as exceptions, never as false.
            using (var messageStream = new MemoryStream())
            {
                await message.WriteToAsync(messageStream);
                SendRawEmailRequest request = new SendRawEmailRequest { RawMessage = new RawMessage(messageStream) };
                // Send email.
                await client.SendRawEmailAsync(request);
            }
            Console.WriteLine("Email Successfully Sent");
            return true;
        }

        /// <summary>
        /// Obtem a lista de e-mails com base na string
        /// </summary>
        /// <param name="mailToList">String de e-mails a serem separados</param>
        /// <returns></returns>
        private static List<string> GetMessageToAdrressList(string mailToList)
        {
            List<string> emaiMessageList = new List<string>();

            mailToList = mailToList.ToLower();
            if (mailToList.Contains(';'))
            {
                string[] toMails = mailToList.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                for (int i = 0; i < toMails.Length; i++)
                {
                    var email = toMails[i];
                    if (!emaiMessageList.Exists(e => e == email))
                    {
                        emaiMessageList.Add(email);
                    }
                    else
                    {
                        Console.WriteLine("[EmailAwsSes] Email duplicado: " + email);
                    }
                }
            }
            else
            {
                // Without ';' the string is kept whole and untrimmed.
                emaiMessageList.Add(mailToList);
            }

            return emaiMessageList;
        }
    }
}
