/*
 * Declares e-mail layout storage: an async list and insert, plus synchronous lookups by id, by
 * trigger and event type, or by trigger and language.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IEmailLayoutRepository
    {
        Task<IEnumerable<EmailLayout>> SelectAll();
        EmailLayout SelectBy(int id);
        EmailLayout SelectByTypeAndEvent(string triggerType, string eventType, string language);
        /// <summary>
        /// This overload takes the language as an int id, while SelectByTypeAndEvent takes it as a
        /// string.
        /// </summary>
        EmailLayout SelectBy(string triggerType, int idLanguage);
        Task<EmailLayout> Add(EmailLayout emailLayout);
    }
}
