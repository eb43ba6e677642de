/*
 * Tests that log in and read the login token, run through the application's registration against a
 * database seeded by RunStart. Each call to Get opens a new DI scope and also returns that scope's
 * notifier. ValidUser reports its outcome only through the notifier, so the helper turns the
 * notifications into text, where "" means accepted. The first test changes the seeded company and
 * admin one step at a time and checks each message. The second removes access rows before reading
 * the menu. The third encrypts hand-made token strings under a pt-BR culture.
 */
using System.Globalization;
using BackEnd.Tests.Database;
using Cryptography;
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Util;

namespace BackEnd.Tests.Services
{
    // Jobs 5 and 6: log in and the login token, through the start's registration, as the seeded admin.
    [Collection("Database")]
    public class LoginServicesTests : DatabaseTest
    {
        /// <summary>
        /// Encrypted and Base64-encoded, the same form StartTests expects in the stored
        /// User.Password. The literal is the text StartTests replaces in appsettings.json to give
        /// the admin another password.
        /// </summary>
        private static readonly string AdminPassword = Convert.ToBase64String(Crypto.Encrypt("DEFAULT_ADMIN_PASSWORD"));

        public LoginServicesTests()
        {
            // Every test instance seeds the database again, so changes made in one test, such as a
            // blocked admin, do not reach the next.
            RunStart();
        }

        /// <summary>
        /// Each call opens its own scope, so notifications never carry over between calls. The
        /// notifier comes from the same scope as the service, so it holds what that service raised.
        /// </summary>
        private T Get<T>(out INotifier notifier)
        {
            var scope = Services.CreateScope();
            notifier = scope.ServiceProvider.GetRequiredService<INotifier>();
            return scope.ServiceProvider.GetRequiredService<T>();
        }

        private string ValidUser(string userName, string password)
        {
            // The method's return value is ignored. Only the notifications are used, joined with "
            // | ", so an exact match with one message also proves no second message was raised.
            Get<ILoginService>(out var notifier).ValidUser(userName, password, 2);
            return string.Join(" | ", notifier.GetNotification().Select(n => n.Message));
        }

        [Fact]
        public async Task ValidUserChecksPasswordBlockedUserAndInactiveCompany_GetUserLoginTranslatesTheMenu()
        {
            Assert.Equal("", ValidUser("admin", AdminPassword));
            // The same user is also accepted when the e-mail address stands in for the user name.
            Assert.Equal("", ValidUser("admin@company.example", AdminPassword));
            Assert.Equal(TranslateMessages.Translate("Usuário e/ou senha inválido(s)!", 2), ValidUser("admin", Convert.ToBase64String(Crypto.Encrypt("wrong"))));

            var admin = await Get<IUserRepository>(out _).SelectForUserName("admin");
            var company = await Get<ICompanyRepository>(out _).SelectForId(admin.Company.Id);
            company.ChangeStatus(false);
            await Get<ICompanyRepository>(out _).Update(company);
            Assert.Equal(TranslateMessages.Translate("Empresa inativa, favor entrar em contato com o administrador!", 2), ValidUser("admin", AdminPassword));
            // The company is still inactive here, yet the result equals the blocked-user message
            // alone. So the blocked check wins and stops before the company is checked.
            await Get<IUserServices>(out _).UpdateStatus(false, admin.Id, 1);
            Assert.Equal(TranslateMessages.Translate("Usuário bloqueado, favor entrar em contato com o administrador!", 2), ValidUser("admin", AdminPassword));

            // The menu is translated in the user's own language, whatever the caller passes.
            await Get<IUserRepository>(out _).UpdateLanguage(admin.Id, 2);
            var user = await Get<ILoginService>(out var notifier).GetUserLogin("admin", 1);
            Assert.False(notifier.HasNotification());
            var menu = user.Profile.Menu.MenuItems;
            Assert.NotEmpty(menu);
            var names = menu.Concat(menu.SelectMany(m => m.Submenu)).Select(m => m.Name).ToList();
            var keys = Get<IMenuItemRepository>(out _).SelectAll().ToDictionary(m => m.Id, m => m.Name);
            Assert.Equal(menu.Concat(menu.SelectMany(m => m.Submenu)).Select(m => TranslateMessages.Translate(keys[m.Id], 2)), names);
            Assert.Contains(menu, m => m.Name != keys[m.Id]);

            Assert.Null(await Get<ILoginService>(out notifier).GetUserLogin("nobody", 2));
            // Unlike the other messages, this one is compared untranslated, so GetUserLogin raises
            // it as written whatever language is passed.
            Assert.Equal("Usuário ou senha inválido!", Assert.Single(notifier.GetNotification()).Message);

            await Get<ILoginService>(out _).Add(new Login(await Get<IUserRepository>(out _).SelectForId(admin.Id), true, DateTime.Now, "127.0.0.1", "test"));
            // Single holds only because none of the ValidUser calls above stored a login row.
            Assert.True(Assert.Single(await Get<ILoginRepository>(out _).SelectForUserId(admin.Id)).Success);
        }

        [Fact]
        public async Task GetUserLoginLeavesOutAnItemWithoutAReadRuleAndASubmenuItemWithoutAPermission()
        {
            int users, slideshows;
            using (var scope = Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<ModelContext>();
                var access = context.Access.Include(c => c.MenuItem).Include(c => c.PermissionRules).ToList();
                var usersAccess = access.Single(c => c.MenuItem.Name == "Usuários");
                var slideshowsAccess = access.Single(c => c.MenuItem.Name == "Slideshows");
                (users, slideshows) = (usersAccess.MenuItem.Id, slideshowsAccess.MenuItem.Id);
                context.PermissionRule.Remove(usersAccess.PermissionRules.Single(c => c.Rule == "Read"));
                context.Access.Remove(slideshowsAccess);
                context.SaveChanges();
            }

            var menu = (await Get<ILoginService>(out var notifier).GetUserLogin("admin", 2)).Profile.Menu.MenuItems;
            Assert.False(notifier.HasNotification());
            Assert.DoesNotContain(menu, m => m.Id == users);
            // Three submenu entries other than Slideshows remain once its access row is gone.
            Assert.Equal(3, menu.SelectMany(m => m.Submenu).Count(m => m.Id != slideshows));
        }

        [Fact]
        public void TokenAnalysisAcceptsAFreshTokenAndRefusesExpiredOrMalformedOnes()
        {
            var enUs = new CultureInfo("en-US");
            // Encrypts the plain "user date" text the way a token arrives, then returns the login
            // name ("" when refused) and the joined notifications.
            string Analysis(string token, out string messages)
            {
                string login = Get<ITokenAnalysis>(out var notifier).Analysis(Crypto.Encrypt(token), 2);
                messages = string.Join(" | ", notifier.GetNotification().Select(n => n.Message));
                return login;
            }

            // The token's date is written in en-US and read in en-US, whatever the machine's culture.
            var previous = CultureInfo.CurrentCulture;
            // pt-BR reads dates day first, so a parse that used the current culture would misread
            // en-US text such as 3/4 (March 4) as April 3.
            CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                Assert.Equal("admin", Analysis("admin " + DateTime.Now.AddSeconds(-30).ToString(enUs), out var messages));
                Assert.Equal("", messages);
                // 30 seconds old is accepted and 3 minutes old is expired, so the token's lifetime
                // lies between the two.
                Assert.Equal("", Analysis("admin " + DateTime.Now.AddMinutes(-3).ToString(enUs), out messages));
                Assert.Equal(TranslateMessages.Translate("Token Expirado!", 2), messages);
                // A date part that cannot be parsed gives the invalid-token message.
                Assert.Equal("", Analysis("admin yesterday noon", out messages));
                Assert.Equal(TranslateMessages.Translate("Token Inválido!", 2), messages);
                // A token with no date part at all gives a different message, the invalid-data
                // one.
                Assert.Equal("", Analysis("admin", out messages));
                Assert.Equal(TranslateMessages.Translate("Dados do token inválidos", 2), messages);
            }
            finally
            {
                CultureInfo.CurrentCulture = previous;
            }
        }
    }
}
