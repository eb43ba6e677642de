/*
 * Declares user validation by name and password, an async lookup of the login user, and an async
 * insert of a Login record.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface ILoginService
    {
        void ValidUser(String userName, String password, int language);
        Task<User> GetUserLogin(string username, int language);
        Task<Login> Add(Login login);
    }
}
