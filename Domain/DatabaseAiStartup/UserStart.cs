/*
 * Seeds an administrator account for a company. It builds an encoded password from configuration,
 * picks one of the company's themes, and stores the new user through the user repository.
 */
using System.Threading.Tasks;
using Domain.Classes;
using Domain.Interfaces;
using Cryptography;
using System;
using System.Linq;
using Microsoft.Extensions.Configuration;

namespace Domain.DatabaseAiStartup
{
    public class UserStart
    {
        private readonly IUserRepository userRepository;
        private readonly IThemeRepository themeRepository;
        private readonly IConfiguration configuration;

        public UserStart(IUserRepository userRepository, IThemeRepository themeRepository, IConfiguration configuration)
        {
            this.userRepository = userRepository;
            this.themeRepository = themeRepository;
            this.configuration = configuration;
        }

        public async Task Create(int companyId, int profileId)
        {
            // The seed password comes from the setting AppSettings:adminPassword and is encrypted
            // and Base64-encoded here, the same way User.ChangePassword stores passwords, so the
            // value reaches the constructor already encoded.
            var encryptedBytes = Crypto.Encrypt(configuration["AppSettings:adminPassword"]);
            var password = Convert.ToBase64String(encryptedBytes);

            // The match is case-insensitive because of ToUpper. If no theme is named LIGHT, the
            // company's first theme is used instead, and if the company has no themes at all,
            // theme stays null.
            var themes = await themeRepository.SelectAllForIdCompany(companyId);
            var theme = themes.Where(c => c.Name.ToUpper() == "LIGHT").FirstOrDefault();
            if (theme == null)
                theme = themes.FirstOrDefault();


            // The profile and company are referenced only by Id. The user gets no avatar and no
            // WMS user, a password that never expires, no block on reused passwords, and language
            // Id 1.
            var user = new User("Admin", "admin", password, false, PasswordExpirationPeriod.never, true, new() { Id = profileId }, BlockPasswordRepeat.never, "admin@company.example", new() { Id = companyId }, null, null, new()
            {
                Language = new()
                {
                    Id = 1
                },
                Theme = theme,
                SideMenu = "left"
            });

            await userRepository.Add(user);
        }
    }
}
