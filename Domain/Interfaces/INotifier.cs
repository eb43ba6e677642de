/*
 * Declares a collector of Notification messages: Handle receives one, HasNotification checks for
 * any, and GetNotification returns them, optionally for a language.
 */
using Domain.Notify;

namespace Domain.Interfaces
{
    public interface INotifier
    {
        bool HasNotification();
        List<Notification> GetNotification();
        List<Notification> GetNotification(string lang);
        void Handle(Notification notification);
    }
}
