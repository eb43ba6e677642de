using System;
using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// One notification dispatch: its recipients, whether it succeeded and the messages returned.
    /// </summary>
    public class LogNotifications : Entity
    {
        /// <summary>
        /// List of E-mails to which notifications are directed.
        /// </summary>
        public List<NotificationsAddresseeEmails> Emails { get; set; }

        /// <summary>
        /// Notifications associated with the log.
        /// </summary>
        public Notifications Notifications { get; set; }

        /// <summary>
        /// Indicates whether the notification was sent successfully
        /// </summary>
        public bool Sucess { get; set; }

        /// <summary>
        /// Contains a list of messages returned
        /// </summary>
        public List<ReturningMessages> ReturningMessages { get; set; }

        /// <summary>
        /// Contains the trigger date of the notification
        /// </summary>
        public DateTime TriggeringDatetime { get; set; }

    }
}
