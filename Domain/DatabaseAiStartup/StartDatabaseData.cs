using Domain.Interfaces;
using Microsoft.Extensions.Configuration;

#pragma warning disable CS1591

namespace Domain.DatabaseAiStartup
{
    /// <summary>
    /// Seeds an empty database on startup; each step checks its own table and creates records only
    /// when none are found.
    /// </summary>
    public class StartDatabaseData
    {
        private readonly ICompanyRepository _companyRepository;
        private readonly IProfileRepository _profileRepository;
        private readonly IAccessPermissionRepository _accessPermissionRepository;
        private readonly IThemeRepository _themeRepository;
        private readonly IUserRepository _userRepository;
        private readonly IMenuItemRepository _menuItemRepository;
        private readonly ILanguageRepository _languageRepository;
        private readonly IProviderRepository _providerRepository;
        private readonly IEventTypeRepository _eventTypeRepository;
        private readonly IEmailLayoutRepository _emailLayoutRepository;
        private readonly IConfiguration _configuration;

        public StartDatabaseData(ICompanyRepository companyRepository, IProfileRepository profileRepository,
            IAccessPermissionRepository accessPermissionRepository, IThemeRepository themeRepository,
            IUserRepository userRepository, IMenuItemRepository menuItemRepository, 
            ILanguageRepository languageRepository, IProviderRepository providerRepository,
            IEventTypeRepository eventTypeRepository, IEmailLayoutRepository emailLayoutRepository, IConfiguration configuration)
        {
            _companyRepository = companyRepository;
            _profileRepository = profileRepository;
            _accessPermissionRepository = accessPermissionRepository;
            _themeRepository = themeRepository;
            _userRepository = userRepository;
            _menuItemRepository = menuItemRepository;
            _languageRepository = languageRepository;
            _providerRepository = providerRepository;
            _eventTypeRepository = eventTypeRepository;
            _emailLayoutRepository = emailLayoutRepository;
            _configuration = configuration;
        }

        /// <summary>
        /// Order matters: the company is created before theme, profile and user because all three
        /// take its Id, and the user also needs the profile's Id. Every step returns early when its
        /// data already exists, so running this again on a seeded database adds nothing.
        /// </summary>
        public async Task Start()
        {
            await LanguageStartData();
            await EventTypeStartData();
            await emailLayoutStartData();
            await ProviderStartData();
            await MenuStartData();
            var company = await CompanyStartData();
            await ThemeStartData(company.Id);
            var profile = await ProfileStartData(company.Id);
            await UserStartData(company.Id, profile.Id);
        }

        public async Task LanguageStartData()
        {
            var languages = await _languageRepository.SelectAll();
            if (languages != null && languages.Count() > 0) return;
            LanguageStart start = new LanguageStart(_languageRepository);
            await start.Create();
        }

        public async Task EventTypeStartData()
        {
            // Only event types selected with the argument 1 are counted, and the result is not
            // checked for null here, unlike the other steps.
            var eventTypes = await _eventTypeRepository.SelectAll(1);
            if (eventTypes.Count() > 0) return;
            EventTypeStart start = new EventTypeStart(_eventTypeRepository);
            await start.Create();
        }

        public async Task emailLayoutStartData()
        {
            var emailLayouts = await _emailLayoutRepository.SelectAll();
            if (emailLayouts != null && emailLayouts.Count() > 0) return;
            EmailLayoutStart start = new EmailLayoutStart(_emailLayoutRepository);
            await start.Create();
        }
        public async Task ProviderStartData()
        {
            var providers = await _providerRepository.SelectAll();
            if (providers != null && providers.Count() > 0) return;
            ProviderStart start = new ProviderStart(_providerRepository);
            await start.Create();
        }

        public async Task<Domain.Classes.Company> CompanyStartData()
        {
            var companies = _companyRepository.SelectAll();

            // With one or more companies the first one returned is used, so theme, profile and
            // user attach to companies[0].
            if (companies?.Count() > 1)
            {
                Console.WriteLine("Company criada: " + companies[0].Id);
                return companies[0];
            }

            if (companies?.Count() == 1)
            {
                Console.WriteLine("Company criada: " + companies[0].Id);
                return companies[0];
            }
            // The result is used without a null check, so Start reads company.Id and would throw
            // if Create returned null.
            Domain.Classes.Company company = await new CompanyStart(_companyRepository).Create();

            Console.WriteLine("Company criada: " + company?.Id);

            return company;
        }

        public async Task MenuStartData()
        {
            var menuItems = _menuItemRepository.SelectAll();
            if (menuItems != null && menuItems.Count() > 0) return;
            MenuItemStart menuStart = new MenuItemStart(_menuItemRepository);
            await menuStart.Create();
        }

        public async Task<Domain.Classes.Profile> ProfileStartData(int companyId)
        {
            var profiles = await _profileRepository.SelectAll(companyId);
            // More than one profile for the company means the database was already started: the
            // first one is returned, and the user step then finds the company's users and adds none.
            if (profiles != null && profiles.Count() > 1)
            {
                return profiles.ToList()[0];
            }

            // A single existing profile is reused, so its Id is the one the first user receives.
            if (profiles != null && profiles.Count() == 1) return profiles.ToList()[0];

            ProfileStart profileStart = new ProfileStart(_profileRepository, _accessPermissionRepository);
            return await profileStart.Create(companyId);
        }

        public async Task ThemeStartData(int companyId)
        {
            // The theme check counts every theme, not only those of companyId, so any existing
            // theme skips creating one for this company.
            var themes = await _themeRepository.SelectAll();
            if (themes != null && themes.Count() > 0) return;
            ThemeStart themeStart = new ThemeStart(_themeRepository);
            await themeStart.Create(companyId);
        }

        public async Task UserStartData(int companyId, int profileId)
        {
            // Users are looked up by a company that holds only the Id; any user in that company
            // skips creating the first user.
            var users = await _userRepository.SelectAll(new Domain.Classes.Company{Id = companyId});
            if (users != null && users.Count() > 0) return;
            UserStart userStart = new UserStart(_userRepository, _themeRepository, _configuration);
            await userStart.Create(companyId, profileId);
        }
    }
}
