/*
 * Collects notifications in an in-memory list through Handle, and hands them back either as stored
 * or translated into a given culture.
 */
using Domain.Interfaces;
using Message;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace Domain.Notify
{
    public class Notifier : INotifier
    {
        private List<Notification> _notifications;

        public Notifier()
        {
            _notifications = new List<Notification>();
        }

        public List<Notification> GetNotification()
        {
            // Returns the live list rather than a copy, so changes made by the caller affect this
            // notifier.
            return _notifications;
        }

        public List<Notification> GetNotification(string lang)
        {
            CultureInfo cultura = new CultureInfo(lang);
            List<Notification>  listReturn = new List<Notification>();
            foreach (var item in _notifications)
            {
                // Each stored Message is used as a key into the Messages resources for the
                // culture; a key without an entry yields null text.
                listReturn.Add(new Notification(new ResourceManager(typeof(Messages)).GetString(item.Message, cultura)));
            }
            return listReturn;
        }

        public void Handle(Notification notification)
        {
            _notifications.Add(notification);
        }

        public bool HasNotification()
        {
            return _notifications.Any();
        }
    }
}
