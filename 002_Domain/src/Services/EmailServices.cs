using Domain.Interfaces;
using FluentEmail.Core;
using System.Configuration;

namespace Domain.Services
{
    public class EmailServices : IEmailServices
    {
        /// <summary>
        /// The send is started without awaiting, so this returns before delivery and any send
        /// failure is not reported to the caller.
        /// </summary>
        public void SendEmail(
            string emailTo,
            string subject,
            string body
        )
            {
                Email
                    .From(Convert.ToString(new AppSettingsSection().CurrentConfiguration.GetSection("AppSettings:emailFrom")), null)
                    .To(emailTo)
                    .Subject(subject)
                    .Body(body)
                    .SendAsync();
            }
    }
}
