/*
 * Plain data carriers for one outgoing message: addresses, subject and HTML body, optional SES key
 * pair, optional SMTP settings and named attachment streams. Email.SendEmail chooses the sender,
 * and nothing here validates any field.
 */
using System.Collections.Generic;
using System.IO;

namespace Util.DTO
{
    public class EmailAttachmentDto
    {
        public string? FileName { get; set; }
        public string? FileType { get; set; }
        public MemoryStream? StreamAttachment { get; set; }
    }
    public class EmailDto
    {
        public string? FromEmail { get; set; }
        /// <summary>
        /// May hold several addresses separated by ';', which both senders split.
        /// </summary>
        public string? ToEmail { get; set; }
        public string? Subject { get; set; }
        public string? Body { get; set; }
        public string? awsAccessKeyId { get; set; }
        public string? awsSecretAccessKey { get; set; }
        public SmtpConfigDto? SmtpConfig { get; set; }
        public List<EmailAttachmentDto>? Attachment { get; set; }
    }
    public class SmtpConfigDto
    {
        public string? Smtp { get; set; }
        public int Port { get; set; }
        public string? Email { get; set; }
        public string? Password { get; set; }
    }
}
