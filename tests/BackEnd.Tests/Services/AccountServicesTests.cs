/*
 * Exercises the company, user and password services resolved from the start's registration, on a
 * database that RunStart creates and seeds for each test. Each service comes from a new scope
 * together with that scope's INotifier, so the messages read after a call belong to that call.
 * Tests that check mail open a SesOutbox and read what its Mails returns, taking the provisional
 * password and the reset link from there. Stored results are checked by reading back through the
 * repositories.
 */
using BackEnd.Tests.Database;
using Cryptography;
using Domain.Classes;
using Domain.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using Util;

namespace BackEnd.Tests.Services
{
    // Jobs 2-4: companies, users and passwords through the start's registration, on a seeded database;
    // mail of the admin company (SMTP e-mail on logistics-mail.example) goes to the SES stand-in.
    [Collection("Database")]
    public class AccountServicesTests : DatabaseTest
    {
        public AccountServicesTests()
        {
            // Runs after the base constructor has pointed DataDirectory at this test's folder, so
            // the seeded database is created there.
            RunStart();
        }

        /// <summary>
        /// A new scope per call; the notifier comes from the same scope, so it holds the messages
        /// of the service resolved with it.
        /// </summary>
        private T Get<T>(out INotifier notifier)
        {
            var scope = Services.CreateScope();
            notifier = scope.ServiceProvider.GetRequiredService<INotifier>();
            return scope.ServiceProvider.GetRequiredService<T>();
        }

        private T Get<T>() => Get<T>(out _);

        /// <summary>
        /// Joins all messages with " | " and gives an empty string when there are none, so a
        /// failing assert shows every message.
        /// </summary>
        private static string Messages(INotifier notifier) => string.Join(" | ", notifier.GetNotification().Select(n => n.Message));

        [Fact]
        public async Task CompanyAddSeedsThemesDataSourceAndAdminProfile_RefusesAnInvalidCompanyARepeatedCnpjAndItsOwnStatus()
        {
            var company = new Company("Acme", "11222333000181", "Data Source=wms.db", true, "127.0.0.1", "reports@acme.example", "secret", 587, true, false);
            await Get<ICompanyServices>(out var notifier).Add(company, 1);
            Assert.False(notifier.HasNotification(), Messages(notifier));
            // The start seeds company 1, so a newly added company gets a larger id.
            Assert.True(company.Id > 1);
            // The start seeds LIGHT and DARK as default themes too: the new company gets rows of its own.
            var themes = await Get<IThemeRepository>().SelectAllForIdCompany(company.Id);
            Assert.Equal(new[] { "DARK", "LIGHT" }, themes.Select(t => t.Name).OrderBy(n => n));
            var defaults = await Get<IThemeRepository>().SelectDefault();
            Assert.Equal(2, defaults.Count());
            // No theme id of the new company is among the default ones, so the company gets copies
            // rather than shared rows.
            Assert.Empty(themes.Select(t => t.Id).Intersect(defaults.Select(t => t.Id)));
            var dataSource = Assert.Single(await Get<IDataSourceRepository>().SelectAll(company.Id));
            // The company's single data source uses provider 1 with the flag set, and it decrypts
            // back to the connection string given.
            Assert.Equal((1, true, "Data Source=wms.db"), (dataSource.Provider.Id, dataSource.ProviderWmsFenleto, dataSource.GetConnectionStringDecrypt()));
            var profile = Assert.Single(await Get<IProfileRepository>().SelectAll(company.Id));
            Assert.Equal("Admin", profile.Name);

            // The same CNPJ under another name is refused with the translated "already registered"
            // message.
            await Get<ICompanyServices>(out notifier).Add(new Company("Acme again", "11222333000181", null, true, "127.0.0.1", "x@acme.example", null, 587, true, false), 1);
            Assert.Equal(TranslateMessages.Translate("Empresa ja cadastrada", 1), Messages(notifier));
            await Get<ICompanyServices>(out notifier).Add(new Company(null, "99888777000166", null, true, "127.0.0.1", "x@acme.example", null, 587, true, false), 1);
            Assert.Equal("Companyname é obrigatório!", Messages(notifier));
            // Neither refused company was stored: only the seeded company and Acme exist.
            Assert.Equal(2, Get<ICompanyRepository>().SelectAll().Count());

            // The admin belongs to company 1: it may switch another company off, not its own.
            await Get<ICompanyServices>(out notifier).UpdateStatus(false, 1, 2, "admin");
            // Switching off company 1 is refused with the translated message.
            Assert.Equal(TranslateMessages.Translate("Erro_Inativar_Empresa_do_Usuario", 2), Messages(notifier));
            await Get<ICompanyServices>(out notifier).UpdateStatus(false, company.Id, 2, "admin");
            Assert.False(notifier.HasNotification(), Messages(notifier));
            // Company 1 stays active and the new company is inactive.
            Assert.Equal((true, false), ((await Get<ICompanyRepository>().SelectForId(1)).Status, (await Get<ICompanyRepository>().SelectForId(company.Id)).Status));
        }

        private async Task<User> AddUser(BlockPasswordRepeat block = BlockPasswordRepeat.never)
        {
            // Single expects company 1 to have exactly one profile.
            var profile = (await Get<IProfileRepository>().SelectAll(1)).Single();
            var dark = (await Get<IThemeRepository>().SelectAllForIdCompany(1)).Single(t => t.Name == "DARK");
            var user = new User("Maria Silva", " Maria ", null, false, PasswordExpirationPeriod.never, true, new Profile { Id = profile.Id }, block,
                "Maria@Acme.example", null, null, null, new Preferences { Language = new Language { Id = 1 }, SideMenu = "left" });
            await Get<IUserServices>(out var notifier).Add(user, 1, 1, profile.Id, dark.Id);
            Assert.False(notifier.HasNotification(), Messages(notifier));
            return user;
        }

        [Fact]
        public async Task UserAddMailsTheProvisionalPassword_UpdateAvatarStatusAndThemeAreStored()
        {
            using var outbox = new SesOutbox();
            var user = await AddUser();

            var mail = Assert.Single(outbox.Mails());
            Assert.Equal("maria@acme.example", Assert.Single(mail.To.Mailboxes).Address);
            Assert.Equal(TranslateMessages.Translate("sub_new_user", 1), mail.Subject);
            // The provisional password is the text between "Senha provisória: " and the next '<'
            // in the HTML body.
            string password = mail.HtmlBody.Split("Senha provisória: ")[1].Split('<')[0];
            var stored = await Get<IUserRepository>().SelectForId(user.Id);
            // The stored password is the Base64 of Crypto.Encrypt applied to the mailed password,
            // and the user must change it at next login.
            Assert.Equal(("maria", Convert.ToBase64String(Crypto.Encrypt(password)), true), (stored.UserName, stored.Password, stored.IsChangePassword));
            Assert.Equal("DARK", stored.Preferences.Theme.Name);

            stored.Name = "Maria Souza";
            stored.Phone = "5511999990000";
            await Get<IUserServices>(out var notifier).Update(stored, 1);
            Assert.False(notifier.HasNotification(), Messages(notifier));
            // The notifier of these two calls is not checked; their effect is read back in the
            // asserts at the end.
            await Get<IUserServices>().UpdateAvatar(new byte[] { 1, 2, 3 }, user.Id, 1);
            await Get<IUserServices>().UpdateStatus(false, user.Id, 1);
            var light = (await Get<IThemeRepository>().SelectAllForIdCompany(1)).Single(t => t.Name == "LIGHT");
            await Get<IUserServices>(out notifier).UpdateTheme(user.Id, light.Id, 1);
            Assert.False(notifier.HasNotification(), Messages(notifier));

            stored = await Get<IUserRepository>().SelectForId(user.Id);
            Assert.Equal(("Maria Souza", "5511999990000", false, "LIGHT"), (stored.Name, stored.Phone, stored.Status, stored.Preferences.Theme.Name));
            Assert.Equal(new byte[] { 1, 2, 3 }, stored.Avatar);
        }

        [Fact]
        public async Task PasswordResetLinkIsMailedAndChangesThePassword_ARepeatedPasswordIsRefused()
        {
            using var outbox = new SesOutbox();
            // threeLastPassword makes the service refuse a password already used.
            var user = await AddUser(BlockPasswordRepeat.threeLastPassword);

            var token = await Get<IUserServices>(out var notifier).SendLinkByEmail("maria@acme.example", "http://127.0.0.1:4200", 2);
            Assert.NotNull(token);
            Assert.False(notifier.HasNotification(), Messages(notifier));
            var mail = outbox.Mails().Last();
            Assert.Equal(TranslateMessages.Translate("Corpo_Email_Esqueci_senha", 2), mail.Subject);
            // The expected link percent-encodes "/" and "=" in the Base64 token; "+" is left as it
            // is.
            string link = "http://127.0.0.1:4200/login/change-password/" + Convert.ToBase64String(token).Replace("/", "%2F").Replace("=", "%3D");
            Assert.Contains($"<a href=\"{link}\">", mail.HtmlBody);
            // The decrypted token begins with the user's id and a hyphen.
            Assert.StartsWith(user.Id + "-", Crypto.Decrypt(token));

            // UpdatePassword takes the password already encrypted and Base64-encoded, and stores
            // it exactly as given.
            string newPassword = Convert.ToBase64String(Crypto.Encrypt("N3w-password"));
            await Get<IUserServices>(out notifier).UpdatePassword(user.Id, newPassword, 2);
            Assert.False(notifier.HasNotification(), Messages(notifier));
            var stored = await Get<IUserRepository>().SelectForId(user.Id);
            Assert.Equal((newPassword, false), (stored.Password, stored.IsChangePassword));

            // Setting the same password again is refused with the Senha_repetida message, because
            // of threeLastPassword.
            await Get<IUserServices>(out notifier).UpdatePassword(user.Id, newPassword, 2);
            Assert.Equal(TranslateMessages.Translate("Senha_repetida", 2), Messages(notifier));
        }
    }
}
