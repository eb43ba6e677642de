using Domain.Classes;
using Domain.Interfaces;
using System.Threading.Tasks;

namespace Domain.Services
{
    public class ThemeServices : IThemeServices
    {
        public async Task<Theme> GetByName(string name)
        {
            var themeReturn = new Theme();
            return themeReturn;
        }
    }
}
