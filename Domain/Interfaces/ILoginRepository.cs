/*
 * Declares login record storage: an async insert, async lists by user id, and a synchronous bool
 * check over the user's last three attempts.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface ILoginRepository
    {
        bool CheckLastThreeUnsucess(int idUser);
        Task<Login> Add(Login login);
        Task<IEnumerable<Login>> SelectForUserId(int id);
        Task<IEnumerable<Login>> SelectForUserIdWithoutUser(int id);
    }
}
