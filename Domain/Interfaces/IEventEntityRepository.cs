/*
 * Declares an asynchronous list of every EventEntity, chosen by a language string.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IEventEntityRepository
    {
        Task<IEnumerable<EventEntity>> SelectAll(string language);
    }
}
