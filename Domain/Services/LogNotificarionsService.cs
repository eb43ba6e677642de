/*
 * Resends a stored notification and records the outcome in the notification log. ResendEmail loads
 * the notification, turns its saved JSON query filters into filter models and runs its query
 * through a provider chosen by the data source's provider id. It then fills the periodic email
 * layout, attaches the result as CSV or Excel when an extension is set, sends the email and writes
 * one log entry. A failure inside the try block is logged as an error entry instead of being
 * thrown. Loading the notification and parsing its filters happen before the try block, so
 * failures there reach the caller.
 */
using System.Data;
using Cryptography;
using Domain.Classes;
using Domain.DTO;
using Domain.Interfaces;
using Domain.Notify;
using Util;
using Util.DTO;
using Util.Email;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace Domain.Services
{
    public class LogNotificarionsService : ILogNotificarionsService
    {
        /// <summary>
        /// Assigned in ResendEmail from the factory, so it holds the provider of the most recent
        /// call on this instance.
        /// </summary>
        private IProviderBuilder _provider;
        private readonly IFactory _factory;
        private readonly IEmailLayoutRepository _emailLayout;
        private readonly IDataSourceRepository _dataSourceRepository;
        private readonly INotificationsRepository _notificationRepository;
        private readonly ILogNotificationsRepository _logNotifiRepository;
        private readonly IConfiguration _configuration;

        public LogNotificarionsService(
            IProviderBuilder provider,
            IFactory factory,
            IEmailLayoutRepository emailLayout,
            IDataSourceRepository dataSourceRepository,
            INotificationsRepository notifRepository,
            ILogNotificationsRepository logNotificationsRepository,
            IConfiguration configuration
        )
        {
            _emailLayout = emailLayout;
            _factory = factory;
            _notificationRepository = notifRepository;
            _dataSourceRepository = dataSourceRepository;
            _logNotifiRepository = logNotificationsRepository;
            _configuration = configuration;
        }

        public Notifications ResendEmail(int idCompany, int id, List<string> addresseeEmails, string connectionString)
        {
            // .Result blocks until the repository task finishes, and a faulted task throws here,
            // outside the try block.
            var notifications = _notificationRepository.SelectForId(idCompany, id).Result;
            List<NotificationQueryFilterDTO> queryFilters = new();
            if (!string.IsNullOrEmpty(notifications.QueryFilters))
            {
                // A null or empty QueryFilters leaves the list empty. Otherwise the JSON is read
                // as OriginalObjectDTO items and transformed, and each item is converted to the
                // query filter model before it reaches the provider.
                var filterList = NotificationQueryFilterDTO.TransformFromOriginalObject(JsonConvert.DeserializeObject<List<OriginalObjectDTO>>(notifications.QueryFilters));
                foreach (NotificationQueryFilterDTO queryFilter in filterList)
                {
                    queryFilter.ConvertToQueryFilterModel();
                    queryFilters.Add(queryFilter);
                }
            }

            var logNotification = new LogNotifications();
            try
            {
                // The notification's language drives both the provider query and the choice of
                // email layout.
                var languageId = notifications.Language.Id;

                _provider = _factory.GetProvider(notifications.Query.DataSource.Provider.Id);
                DataSource dataSource = _dataSourceRepository.SelectForId(idCompany, notifications.Query.DataSource.Id).Result;
                // The filter values come from GetFilterValues, which sends every filter with its
                // default and a null value.
                DataTable result = _provider.ExecuteQueryDataSet(connectionString, notifications.Query.SqlQuery, GetFilterValues(notifications), languageId, out List<ProviderMessage> return_messages, dataSource, queryFilters);

                // Addresses are joined with semicolons, so ["first", "second"] becomes
                // "first;second", and an empty list gives an empty string.
                string ToAddresses = "";
                foreach (string email in addresseeEmails)
                {
                    if (!string.IsNullOrEmpty(ToAddresses))
                    {
                        ToAddresses += ";";
                    }
                    ToAddresses += email;
                }
                // The HTML of the periodic layout has its {queryName} and {queryDescription}
                // placeholders replaced with the notification's name and description.
                string emailBody = _emailLayout.SelectBy("periodic", languageId).HtmlBody.Replace("{queryName}", notifications.Name).Replace("{queryDescription}",notifications.Description);

                // The company's SMTP email is both the sender and the SMTP login, and its stored
                // password is decrypted here. The AWS SES key pair comes from configuration and is
                // null when the configuration or the key is absent.
                EmailDto emailDto = new()
                {
                    FromEmail = notifications.Company.SmtpEmail,
                    ToEmail = ToAddresses,
                    Subject = notifications.Name,
                    Body = emailBody,
                    awsAccessKeyId = _configuration?["AwsSes:AwsAccessKeyId"],
                    awsSecretAccessKey = _configuration?["AwsSes:AwsSecretAccessKey"],
                    SmtpConfig = new()
                    {
                        Smtp = notifications.Company.Smtp,
                        Email = notifications.Company.SmtpEmail,
                        Password = CryptoAndDecrypto.Decrypt(notifications.Company.SmtpPassword),
                        Port = notifications.Company.SmtpPort
                    }
                };
                if (!string.IsNullOrEmpty(notifications.AttachmentFileExtension))
                {
                    emailDto.Attachment = new();
                    MemoryStream stream;
                    // The extension comparison ignores case. csv gives a CSV stream, and any other
                    // non-empty extension gives an Excel stream. The attachment is named
                    // NotificationData, with the lowercased extension as its type.
                    if (notifications.AttachmentFileExtension.ToUpper() == "CSV")
                    {
                        stream = CsvFileConvert.GetCsvToStream(result);
                    }
                    else
                    {
                        stream = ExcelFileConvert.ToStream(result);
                    }
                    EmailAttachmentDto attachment = new()
                    {
                        FileName = "NotificationData",
                        FileType = notifications.AttachmentFileExtension.ToLower(),
                        StreamAttachment = stream
                    };
                    emailDto.Attachment.Add(attachment);
                }
                // The email is sent before any log field is set, so a send failure jumps to the
                // catch block and is logged as an error.
                Email.SendEmail(emailDto);

                logNotification.Notifications = notifications;
                logNotification.TriggeringDatetime = DateTime.Now;
                logNotification.Sucess = true;
                // An empty result still counts as a success: the email goes out and the log
                // carries a warning message.
                if (result.Rows.Count < 1)
                {
                    logNotification.ReturningMessages = new()
                    {
                        new()
                        {
                            Type = "Warning",
                            TranslatedMessage = "O relatório não retornou dados"
                        }
                    };
                }
                logNotification.Emails = new();
                foreach (string email in addresseeEmails)
                {
                    logNotification.Emails.Add(new NotificationsAddresseeEmails()
                    {
                        Email = email
                    });
                }
                // If this Add throws, the catch block fills the same entry as a failure and adds
                // it again.
                _logNotifiRepository.Add(logNotification);
            }
            catch (Exception e)
            {
                // The error entry keeps the exception message and the same recipient list as the
                // success path.
                logNotification.Notifications = notifications;
                logNotification.TriggeringDatetime = DateTime.Now;
                logNotification.Sucess = false;
                logNotification.ReturningMessages = new()
                {
                    new()
                    {
                        Type = "Error",
                        TranslatedMessage = e.Message
                    }
                };
                logNotification.Emails = new();
                foreach (string email in addresseeEmails)
                {
                    logNotification.Emails.Add(new NotificationsAddresseeEmails()
                    {
                        Email = email
                    });
                }
                _logNotifiRepository.Add(logNotification);
            }
            // The notification is returned whatever the outcome, so success or failure shows only
            // in the log entry.
            return notifications;
        }

        /// <summary>
        /// Builds one value for each filter of the notification's query, copying the label, alias,
        /// type and default and leaving Value null.
        /// </summary>
        private List<FilterValueDTO> GetFilterValues(Notifications notifications)
        {
            List<FilterValueDTO> filterValues = new();

            foreach (Filter filter in notifications.Query.Filters)
            {
                FilterValueDTO filterValue = new()
                {
                    Label = filter.Label,
                    Alias = filter.Alias,
                    DataType = filter.DataType,
                    DefaultValue = filter.DefaultValue,
                    Value = null
                };

                filterValues.Add(filterValue);
            }
            return filterValues;
        }
    }
}
