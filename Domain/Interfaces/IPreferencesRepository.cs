/*
 * Declares asynchronous insert, update and lookup by id for Preferences, with no company id.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IPreferencesRepository
    {
        Task<Preferences> Add(Preferences preferences);
        Task<Preferences> Update(Preferences preferences);
        Task<Preferences> SelectForId(int id);
    }
}
