/*
 * Declares an asynchronous list of every tag, with no company id.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface ITagRepository
    {
        Task<IEnumerable<Tag>> SelectAll();
    }
}
