/*
 * Declares theme storage: insert for a company, update, lookup by id, and lists of all, default or
 * one company's themes.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IThemeRepository
    {
        Task<Theme> SelectForId(int id);
        Task<Theme> Add(Theme theme, int idCompany);
        Task<Theme> Update(Theme theme);
        Task<IEnumerable<Theme>> SelectAll();
        Task<IEnumerable<Theme>> SelectDefault();
        /// <summary>
        /// A synchronous call that returns the highest theme id as a plain int.
        /// </summary>
        int SelectMaxThemeId();
        Task<IEnumerable<Theme>> SelectAllForIdCompany(int idCompany);
    }
}
