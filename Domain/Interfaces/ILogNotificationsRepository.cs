/*
 * Declares notification log storage: insert, update, lookup by company and id, and lists of all
 * logs, of one company's logs, or of one notification's logs.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface ILogNotificationsRepository
    {
        /// <summary>
        /// This parameterless overload takes no company id.
        /// </summary>
        Task<List<LogNotifications>> SelectAll();
        Task<List<LogNotifications>> SelectAll(int idCompany);
        Task<LogNotifications> Add(LogNotifications logNotifications);
        Task<LogNotifications> Update(LogNotifications logNotifications);
        Task<LogNotifications> SelectBy(int idCompany, int id);
        Task<List<LogNotifications>> SelectByNotifications(int idNotification);
    }
}
