using System;
using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// An e-mail notification driven by a query or a tracked event, either recurring or scheduled,
    /// and sent to the listed addresses.
    /// </summary>
    public class Notifications : Entity
    {
        /// <summary>
        /// Notifications' company
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// Notification's name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Notification's description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Notification's creation datetime
        /// </summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Datetime of the notification's last update.
        /// </summary>
        public DateTime LastUpdateDate { get; set; }

        /// <summary>
        /// Notification's author.
        /// </summary>
        public User CreationAuthorUser { get; set; }

        /// <summary>
        /// Author of the last update of the notification. Provide an empty 'Id = 0' at the time of creation or set to null.
        /// </summary>
        public User LastUpdateAuthorUser { get; set; }

        /// <summary>
        /// Notification's query.
        /// </summary>
        public Query Query { get; set; }

        /// <summary>
        /// Press release filters for consultation.
        /// </summary>
        public string QueryFilters { get; set; }

        /// <summary>
        /// Notification's trigger type.
        /// </summary>
        public string TriggerType { get; set; }

        /// <summary>
        /// Indicates wether the notification is active.
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Language-specific notification email. Ex: 1 => Português
        /// </summary>
        public Language Language { get; set; }

        /// <summary>
        /// Time zone in which the time is based, specified in whole hours and as an offset from UTC (minutes).
        /// </summary>
        public int Utc { get; set; }

        /// <summary>
        /// Notification periodicity. Ex: RECURRING OR SCHEDULED
        /// </summary>
        public string Periodicity { get; set; }

        /// <summary>
        /// Time interval in hours between recurring notifications.
        /// </summary>
        public int HourInterval { get; set; }

        /// <summary>
        /// Start time of the notification delivery period. Format: ddd HH:mm:ss
        /// </summary>
        public string HourRangeStart { get; set; }

        /// <summary>
        /// End time of the notification delivery period. Format: ddd HH:mm:ss
        /// </summary>
        public string HourRangeEnd { get; set; }

        /// <summary>
        /// Days of the week on which recurring notifications must be sent. Required for Recurring notifications.
        /// </summary>
        public List<NotificationsWeekDays> WeekDays { get; set; }

        /// <summary>
        /// Notification expiration date.
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Notification trigger time. Format: ddd HH:mm:ss
        /// </summary>
        public string Time { get; set; }

        /// <summary>
        /// Day of the week when the notification is triggered.
        /// </summary>
        public int DayOfTheWeek { get; set; }

        /// <summary>
        /// Day of the month the notification is triggered.
        /// </summary>
        public int DayOfMonth { get; set; }

        /// <summary>
        /// List of E-mails to which notifications are directed.
        /// </summary>
        public List<NotificationsAddresseeEmails> AddresseeEmails { get; set; }

        /// <summary>
        /// Id of EventType for Track events.
        /// </summary>
        public EventType EventType { get; set; }

        /// <summary>
        /// List of event entities related to the notification that must be tracked.
        /// </summary>
        public List<NotificationsEntities> EventEntities { get; set; }
        /// <summary>
        /// Association of Filters to EventParameters for Track events.
        /// </summary>
        public List<QueryFiltersEventParametersMap> QueryFiltersEventParametersMap { get; set; }

        /// <summary>
        /// Last date of the notification.
        /// </summary>
        public DateTime LastTriggeredDate { get; set; }

        /// <summary>
        /// Extensão do arquivo de anexo!! com . 
        /// </summary>
        public string AttachmentFileExtension { get; set; }

        /// <summary>
        /// Identifies the template this notification comes from, as the other template-based
        /// entities do.
        /// </summary>
        public string TemplateId { get; set; }
    }
}
