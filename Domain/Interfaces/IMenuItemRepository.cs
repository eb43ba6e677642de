/*
 * Declares a synchronous list of all menu items and an asynchronous insert.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IMenuItemRepository
    {
        List<MenuItem> SelectAll();
        Task<MenuItem> Add(MenuItem menuItem);
    }
}
