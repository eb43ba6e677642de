/*
 * Routes a message to Amazon SES or to SMTP based on its SmtpConfig account.
 */
using System;
using Util.DTO;

namespace Util.Email
{
    public static class Email
    {
        public static bool SendEmail(EmailDto? mail)
        {
            if (mail == null)
            {
                throw new Exception("Configuração de envio do e-mail deve ser informado");
            }

            // SES handles a missing or empty SmtpConfig.Email, or one containing either listed
            // domain in any letter case.
            if (string.IsNullOrEmpty(mail.SmtpConfig?.Email) || mail.SmtpConfig.Email.ToLower().Contains("logistics-mail.example") || mail.SmtpConfig.Email.ToLower().Contains("group-mail.example"))
            {
                return EmailAwsSes.SendEmail(mail).Result;
            }
            else
            {
                return EmailSmtp.SendEmail(mail);
            }
        }
    }
}
