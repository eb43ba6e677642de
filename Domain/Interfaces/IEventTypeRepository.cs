/*
 * Declares asynchronous event type insert, listing by language id and lookup by id; none of them
 * takes a company id.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IEventTypeRepository
    {
        Task<EventType> Add(EventType eventType);
        Task<IEnumerable<EventType>> SelectAll(int languageId);
        Task<EventType> SelectForId(int id);
    }
}
