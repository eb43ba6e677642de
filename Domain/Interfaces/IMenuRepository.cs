/*
 * Declares a single asynchronous insert that returns a Menu.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IMenuRepository
    {
        Task<Menu> Add(Menu menu);
    }
}
