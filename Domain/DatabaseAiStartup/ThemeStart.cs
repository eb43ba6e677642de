using System.Threading.Tasks;
using Domain.Classes;
using Domain.Interfaces;

namespace Domain.DatabaseAiStartup
{
    /// <summary>
    /// Seeds the company's themes; the first user takes the one named "LIGHT". The same themes are
    /// seeded once more with no company, as the defaults that every company added later copies.
    /// </summary>
    public class ThemeStart
    {
        private readonly IThemeRepository themeRepository;

        public ThemeStart(IThemeRepository themeRepository)
        {
            this.themeRepository = themeRepository;
        }

        public async Task Create(int companyId)
        {
            foreach (var id in new[] { companyId, 0 })
            {
                await themeRepository.Add(new Theme { Name = "LIGHT", Header = "#FFFFFF", Menu = "#F5F5F5", MenuItems = "#333333", Background = "#FAFAFA", Content = "#FFFFFF", Text = "#212121", Primary = "#1976D2", TableCard = "#FFFFFF", Active = "#1565C0", Footer = "#F5F5F5" }, id);
                await themeRepository.Add(new Theme { Name = "DARK", Header = "#212121", Menu = "#303030", MenuItems = "#E0E0E0", Background = "#121212", Content = "#1E1E1E", Text = "#FAFAFA", Primary = "#90CAF9", TableCard = "#2C2C2C", Active = "#64B5F6", Footer = "#303030" }, id);
            }
        }
    }
}
