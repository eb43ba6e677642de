/*
 * Declares user operations that each take a language id: insert, updates of details, avatar,
 * status, password and theme, and password link e-mails.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IUserServices
    {
        /// <summary>
        /// Add takes company, profile and theme ids along with the user.
        /// </summary>
        Task<User> Add(User user, int language, int idCompany, int idProfile, int idTheme);
        Task Update(User user, int language);
        Task UpdateDTO(User user, int language);
        Task UpdateAvatar(byte[] image, int userId, int language);
        Task UpdateStatus(bool status, int userId, int language);
        Task<User> UpdatePassword(int userId, string password, int language);
        /// <summary>
        /// Returns a byte array, whereas ReSendManuallyEmail returns a bool.
        /// </summary>
        Task<byte[]> SendLinkByEmail(string email, string url, int language);
        Task<bool> ReSendManuallyEmail(string email, string url, int language);
        Task UpdateTheme(int userId, int themeId, int language);
        Task UpdateSimpleUser(User user, int language);
    }
}
