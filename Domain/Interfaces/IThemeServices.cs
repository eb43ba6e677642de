/*
 * Declares an asynchronous theme lookup by name.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IThemeServices
    {
        Task<Theme> GetByName(string name);
    }
}
