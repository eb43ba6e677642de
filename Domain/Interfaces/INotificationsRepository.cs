/*
 * Declares notification storage for a company: insert, update, status and last-triggered updates,
 * lookups by id, template, query or event type, and copy lists.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface INotificationsRepository
    {
        Task<Notifications> Add(int companyId, Notifications notifications, int language);
        Task<Notifications> Update(int companyId, Notifications notifications, int language);
        /// <summary>
        /// Takes only a notification id and a date rather than a whole Notifications object.
        /// </summary>
        Task<Notifications> UpdateLastTriggeredDate(int companyId, int notificationId, DateTime lastTriggeredDate);
        /// <summary>
        /// Takes the updating User as well as the new status and language.
        /// </summary>
        Task<Notifications> UpdateStatus(int companyId, int notificationId, bool status, User userUpdate, int language);
        Task<Notifications> SelectForId(int companyId, int id);
        Task<Notifications> SelectForIdDetach(int companyId, int id);
        Task<IEnumerable<Notifications>> SelectAll(int companyId);   
        /// <summary>
        /// The only member that takes no arguments, so it is not limited to one company.
        /// </summary>
        Task<IEnumerable<Notifications>> SelectPeriodicActive();
        Task<IEnumerable<Notifications>> SelectAllNotificationsEvent(int companyId, string eventType);
        /// <summary>
        /// This and SelectByTemplateId are the synchronous members; the rest return tasks.
        /// </summary>
        IEnumerable<Notifications> SelectToCopy(int companyId);
        Notifications SelectByTemplateId(int companyId, string templateId);
        Task<IEnumerable<Notifications>> SelectForQueryId(int companyId, int queryId);
    }
}
