/*
 * Declares an asynchronous list of screens for one company id.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IScreenRepository
    {
        Task<IEnumerable<Screen>> SelectAll(int idCompany);
    }
}
