/*
 * Declares language storage with lookups by id, name or initials, plus insert, update and a full
 * list returned as a List.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface ILanguageRepository
    {
        Task<Language> SelectForId(int id);
        Task<Language> Update(Language language);
        Task<Language> Add(Language language);
        Task<Language> SelectForName(string name);
        Task<Language> SelectForInitials(string initials);
        Task<List<Language>> SelectAll();
    }
}
