/*
 * Declares a password history check for a user, an async list by user id, and an async insert that
 * takes and returns a User.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IPasswordHistoryRepository
    {     
        bool ValidPasswordHistory(User user, string password);
        Task<IEnumerable<PasswordHistory>> SelectForUserId(int id);
        Task<User> Insert(User user);
    }
}
