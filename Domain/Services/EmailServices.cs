/*
 * Sends one email through FluentEmail's static Email builder, with the sender address read from
 * the AppSettings:emailFrom configuration key and the recipient, subject and body taken as given.
 */
using Domain.Interfaces;
using FluentEmail.Core;
using Microsoft.Extensions.Configuration;

namespace Domain.Services
{
    public class EmailServices : IEmailServices
    {
        private readonly IConfiguration _configuration;

        public EmailServices(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void SendEmail(
            string emailTo,
            string subject,
            string body
        )
            {
                Email
                    .From(_configuration["AppSettings:emailFrom"], null)
                    .To(emailTo)
                    .Subject(subject)
                    .Body(body)
                    .SendAsync();
            }
    }
}
