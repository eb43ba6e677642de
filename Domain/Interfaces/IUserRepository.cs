/*
 * Declares user storage and checks: lookups by id, name, e-mail or session key, lists and combo
 * lists, insert, update, delete, and synchronous credential, access, password history and
 * company-status checks.
 */
using Domain.Classes;
using System.Linq.Expressions;

namespace Domain.Interfaces
{
    public interface IUserRepository
    {
        /// <summary>
        /// Synchronous, unlike SelectForUserName, and takes one string for the lookup.
        /// </summary>
        User SelectForUsernameOrEmail(string username);
        Task<IEnumerable<User>> SelectAllWithDependencies();
        Task<User> SelectForIdWithDependencies(int id);
        Task<IEnumerable<User>> SelectAll(Company company);
        Task<IEnumerable<User>> SelectAll();
        Task<User> SelectForId(int id);
        Task<User> SelectForUserName(string userName);
        Task<User> Add(User user);
        Task<User> Update(User user);
        Task<bool> Delete(int companyId, int id);
        /// <summary>
        /// Takes an expression predicate, so callers can pass any condition over User.
        /// </summary>
        Task<IEnumerable<User>> Search(Expression<Func<User, bool>> predicate);
        bool ValidUser(string username,string password);
        /// <summary>
        /// Like ValidUser and UserCompanyActive, a synchronous bool check keyed by username alone.
        /// </summary>
        bool AccessReleased(string username);
        Task<List<User>> SelectAllCombo(int idCompany);
        /// <summary>
        /// Shares its signature with IPasswordHistoryRepository.ValidPasswordHistory.
        /// </summary>
        bool ValidPasswordHistory(User user, string password);
        Task<User> SelectForEmailWithDependencies(string email);
        bool UserCompanyActive(string userName);
        Task<User> UpdateLanguage(int idUser, int idLanguage);
        Task<User> UpdateTheme(int idUser,int idTheme);
        Task<List<User>> SelectAllEmailsCombo(int idCompany);
        Task<User> UpdateKeySessionUser(User user);
        /// <summary>
        /// Takes the id as a string, unlike SelectForId, which takes an int.
        /// </summary>
        Task<User> SelectKeySessionUser(string id);
    }
}
