/*
 * Declares asynchronous insert and full listing of providers, with no company id.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IProviderRepository
    {
        Task<Provider> Add(Provider provider);
        Task<IEnumerable<Provider>> SelectAll();
    }
}
