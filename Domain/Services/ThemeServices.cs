/*
 * Looks up a theme by name. It loads every theme from the repository and returns the first with an
 * exact, case-sensitive name match, or null when none matches.
 */
using Domain.Classes;
using Domain.Interfaces;
using System.Threading.Tasks;

namespace Domain.Services
{
    public class ThemeServices : IThemeServices
    {
        private readonly IThemeRepository _themeRepository;

        public ThemeServices(IThemeRepository themeRepository)
        {
            _themeRepository = themeRepository;
        }

        public async Task<Theme> GetByName(string name)
        {
            return (await _themeRepository.SelectAll()).FirstOrDefault(c => c.Name == name);
        }
    }
}
