/*
 * Declares access permission queries: asynchronous lists filtered by user, language and company,
 * three variants that return all entries, and a synchronous lookup by profile id.
 */
using Domain.Classes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Domain.Interfaces
{
    public interface IAccessPermissionRepository
    {
        Task<List<AccessPermission>> SelectAll(User user, int languageId, int idCompany);
        Task<List<AccessPermission>> SelectAllAccess();
        Task<List<AccessPermission>> SelectAllAccessWithoutBuilder();
        Task<List<AccessPermission>> SelectAllAccessWithBuilder();
        IEnumerable<AccessPermission> SelectForIdProfile(int idProfile);

    }
}
