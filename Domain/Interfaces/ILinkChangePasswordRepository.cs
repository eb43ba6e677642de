/*
 * Declares storage for change-password links: insert, update, lookup by id or user id, and the
 * highest stored id.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface ILinkChangePasswordRepository
    {
        Task<LinkChangePassword> Add(LinkChangePassword link);
        Task<LinkChangePassword> Update(LinkChangePassword link);
        Task<LinkChangePassword> SelectForId(int id);
        /// <summary>
        /// The one synchronous member; it returns a plain int rather than a task.
        /// </summary>
        int SelectMaxLinkChangePassowrdId();
        Task<LinkChangePassword> SelectForUserId(int idUser);
        /// <summary>
        /// Returns all of a user's links, where SelectForUserId returns one.
        /// </summary>
        Task<IEnumerable<LinkChangePassword>> SelectEnumerableForUserId(int idUser);
    }
}
