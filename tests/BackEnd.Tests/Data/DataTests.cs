/*
 * Integration tests that drive Infra's repositories against a SQLite database file under Folder,
 * resolving each repository from a fresh DI scope through the two In helpers. The Add helpers at
 * the end build the chains the tests need: every query gets its own new data source, a
 * presentation points at a query and its data source, and a dashboard holds one presentation.
 * Several tests also open backend.db or wms.db directly with Dapper to set rows to states that no
 * repository call produces, such as a null extension id or template id. Fixed ids and names
 * (company 1, languages 2 and 3, themes DARK and LIGHT, user admin, event type ORDER_SHIPPED) are
 * values the tests expect the start of the program to have seeded. Counts such as two data sources
 * or three themes in company 1 only hold if each test starts from that seed alone. The Database
 * collection keeps these tests from running in parallel with others in the same collection.
 */
using BackEnd.Tests.Database;
using Dapper;
using Domain.Classes;
using Domain.DTO;
using Domain.Interfaces;
using Domain.Notify;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests.Data
{
    /// <summary>
    /// Jobs 17-28: the repositories of Infra on the SQLite stand-in, each call in its own scope as a
    /// request of the portal would make it, on a database the program's start has seeded.
    /// </summary>
    [Collection("Database")]
    public class DataTests : DatabaseTest
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so RunStart runs before every
        /// test and not once per class.
        /// </summary>
        public DataTests()
        {
            RunStart();
        }

        // Job 17: companies, their cost limits and WMS token.
        [Fact]
        public async Task CompaniesKeepTheirCostLimitsAndGetOneWmsToken()
        {
            var company = await AddCompany("Acme", "Data Source=wms.db");
            // The seeded company holds id 1, which the other tests use as the owner of their own
            // rows, so a newly added company must get a higher id.
            Assert.True(company.Id > 1);
            // AddCompany derives the Cnpj from the name. Exactly one match shows that Add stored a
            // single row under it.
            Assert.Single(await In<ICompanyRepository, IEnumerable<Company>>(r => r.Search(c => c.Cnpj == company.Cnpj)));

            var stored = await In<ICompanyRepository, Company>(r => r.SelectForId(company.Id));
            // No cost limit is set when the company is built, yet 1000 is expected back, so the
            // stored extension starts with that limit.
            Assert.Equal(1000, stored.AICompanyExtension.QueryProcessingCostLimit);
            // The plain connection string handed to Add has to come back through
            // GetConnectionStringDecrypt after the round trip through storage.
            Assert.Equal("Data Source=wms.db", stored.GetConnectionStringDecrypt());

            // An update keeps the stored SMTP password when none is sent and never grants the admin flag.
            stored.AICompanyExtension.QueryProcessingCostLimit = 500;
            stored.SmtpPassword = "";
            stored.IsAiSystemAdministrator = true;
            await In<ICompanyRepository, Company>(r => r.Update(stored));
            var updated = await In<ICompanyRepository, Company>(r => r.SelectForId(company.Id));
            Assert.Equal(500, updated.AICompanyExtension.QueryProcessingCostLimit);
            // Compared with the password on the object Add returned, because the empty string sent
            // on the update must leave that stored value unchanged.
            Assert.Equal(company.SmtpPassword, updated.SmtpPassword);
            Assert.False(updated.IsAiSystemAdministrator);

            // The extension is changed through its own repository. The next company read must then
            // show the new warning percentage, which proves the company loads it by its id.
            var extension = await In<IAICompanyExtensionRepository, AICompanyExtension>(r => r.SelectForId(updated.AICompanyExtension.Id));
            extension.QueryCostWarningPercentage = 50;
            await In<IAICompanyExtensionRepository, AICompanyExtension>(r => r.Update(extension));
            Assert.Equal(50, (await In<ICompanyRepository, Company>(r => r.SelectForId(company.Id))).AICompanyExtension.QueryCostWarningPercentage);

            // GenerateToken is called twice. The second call must return the token already stored
            // instead of a new one, and SelectForId must read back that same token.
            var token = (await In<ICompanyRepository, Company>(r => r.GenerateToken(company.Id))).TokenWmsAuthentication;
            Assert.False(string.IsNullOrEmpty(token));
            Assert.Equal(token, (await In<ICompanyRepository, Company>(r => r.GenerateToken(company.Id))).TokenWmsAuthentication);
            Assert.Equal(token, (await In<ICompanyRepository, Company>(r => r.SelectForId(company.Id))).TokenWmsAuthentication);

            // SelectActive, CheckIfCompanyIsTemplateRepository and the other calls that are not
            // awaited go through the synchronous In overload.
            Assert.Contains(In<ICompanyRepository, List<Company>>(r => r.SelectActive()), c => c.Id == company.Id);
            Assert.False(In<ICompanyRepository, bool>(r => r.CheckIfCompanyIsTemplateRepository(company.Id)));

            // A company stored before extensions existed gets the one its update sends.
            using (var db = new SqliteConnection("Data Source=" + Path.Combine(Folder, "backend.db")))
                db.Execute("update \"Company\" set \"AICompanyExtensionId\" = null where \"Id\" = @id", new { id = company.Id });
            // Reading must cope with the null AICompanyExtensionId written above. The update then
            // has to create and link a new extension, and reading 700 back proves the link.
            var older = await In<ICompanyRepository, Company>(r => r.SelectForId(company.Id));
            older.AICompanyExtension = new AICompanyExtension { QueryProcessingCostLimit = 700 };
            await In<ICompanyRepository, Company>(r => r.Update(older));
            Assert.Equal(700, (await In<ICompanyRepository, Company>(r => r.SelectForId(company.Id))).AICompanyExtension.QueryProcessingCostLimit);
        }

        // Job 18: users, logins, password history, reset links, preferences.
        [Fact]
        public async Task UsersLogInChangePasswordsAndPreferences()
        {
            // A null connection string is accepted when a company is added.
            var company = await AddCompany("Beta", null);
            var profile = await In<IProfileRepository, Profile>(r => r.CreateAdminProfile(company.Id));
            // The seeded themes belong to company 1, so a user of another company can still pick
            // one of them by name.
            var theme = (await In<IThemeRepository, IEnumerable<Theme>>(r => r.SelectAllForIdCompany(1))).First(t => t.Name == "DARK");
            // Language 2 is the seeded en-US row (see the reference data test). The
            // two-last-passwords repeat block drives the history checks further down.
            var user = new User("Bia", "bia", "p0", false, PasswordExpirationPeriod.never, true, new Profile { Id = profile.Id }, BlockPasswordRepeat.twoLastPassword,
                "bia@beta.example", new Company { Id = company.Id }, null, null, new Preferences { Language = new Language { Id = 2 }, Theme = theme, SideMenu = "left" });
            await In<IUserRepository, User>(r => r.Add(user));

            // SelectForUserName is given the e-mail address and still finds the user, so the
            // lookup matches on e-mail as well.
            Assert.Equal("bia", (await In<IUserRepository, User>(r => r.SelectForUserName("bia@beta.example"))).UserName);
            // The plain password given to the constructor is accepted by ValidUser after Add.
            Assert.True(In<IUserRepository, bool>(r => r.ValidUser("bia", "p0")));
            Assert.True(In<IUserRepository, bool>(r => r.UserCompanyActive("bia")));

            // Logins: two failures in a row block.
            var stored = await In<IUserRepository, User>(r => r.SelectForId(user.Id));
            // The two failures are dated two minutes and one minute back, so their order is fixed.
            // After only the first failure the check still answers false.
            await In<ILoginRepository, Login>(r => r.Add(new Login(stored, false, DateTime.Now.AddMinutes(-2), "127.0.0.1", "host")));
            Assert.False(In<ILoginRepository, bool>(r => r.CheckLastThreeUnsucess(user.Id)));
            await In<ILoginRepository, Login>(r => r.Add(new Login(stored, false, DateTime.Now.AddMinutes(-1), "127.0.0.1", "host")));
            Assert.True(In<ILoginRepository, bool>(r => r.CheckLastThreeUnsucess(user.Id)));

            // Each update stores the password in the history; with more history than the repeat
            // block, only the last two count.
            foreach (var password in new[] { "p1", "p2", "p3" })
            {
                // The user is reloaded with its dependencies on each pass, so each Update starts
                // from the stored state and adds exactly one history row.
                var u = await In<IUserRepository, User>(r => r.SelectForIdWithDependencies(user.Id));
                u.ChangePasswordEncrypted(password);
                await In<IUserRepository, User>(r => r.Update(u));
            }
            // Three rows for three updates, so the password given at Add ("p0") is not recorded in
            // the history.
            Assert.Equal(3, (await In<IPasswordHistoryRepository, IEnumerable<PasswordHistory>>(r => r.SelectForUserId(user.Id))).Count());
            // History is p1, p2, p3 and only the last two count. So p3 and p2 are refused (false)
            // and p1 is accepted (true), through both the user and the history repository.
            Assert.False(In<IUserRepository, bool>(r => r.ValidPasswordHistory(user, "p3")));
            Assert.True(In<IUserRepository, bool>(r => r.ValidPasswordHistory(user, "p1")));
            Assert.False(In<IPasswordHistoryRepository, bool>(r => r.ValidPasswordHistory(user, "p2")));
            Assert.True(In<IPasswordHistoryRepository, bool>(r => r.ValidPasswordHistory(user, "p1")));

            // Reading the newest reset link counts an access.
            await In<ILinkChangePasswordRepository, LinkChangePassword>(r => r.Add(new LinkChangePassword { Link = "old", GenerationDate = DateTime.Now.AddHours(-1), User = stored, Acessed = 5 }));
            await In<ILinkChangePasswordRepository, LinkChangePassword>(r => r.Add(new LinkChangePassword { Link = "new", GenerationDate = DateTime.Now, User = stored }));
            Assert.Equal("new", (await In<ILinkChangePasswordRepository, LinkChangePassword>(r => r.SelectForUserId(user.Id))).Link);
            // The new link starts at 0 and is read twice, here and just above, so its count is 2.
            var link = await In<ILinkChangePasswordRepository, LinkChangePassword>(r => r.SelectForUserId(user.Id));
            Assert.Equal(2, link.Acessed);
            // The link added just before the newest one has the id one lower. It reads back 0
            // although it was sent with 5, so Add does not keep the count it is given.
            Assert.Equal(0, (await In<ILinkChangePasswordRepository, LinkChangePassword>(r => r.SelectForId(link.Id - 1))).Acessed);

            // Preferences: theme and language.
            var light = (await In<IThemeRepository, IEnumerable<Theme>>(r => r.SelectAllForIdCompany(1))).First(t => t.Name == "LIGHT");
            await In<IUserRepository, User>(r => r.UpdateTheme(user.Id, light.Id));
            // An unknown theme id (100 past a real one) makes UpdateTheme return null.
            Assert.Null(await In<IUserRepository, User>(r => r.UpdateTheme(user.Id, light.Id + 100)));
            // Language 3 is the seeded de-DE row, as the Initials check below confirms.
            await In<IUserRepository, User>(r => r.UpdateLanguage(user.Id, 3));
            var preferred = await In<IUserRepository, User>(r => r.SelectForId(user.Id));
            Assert.Equal("LIGHT", preferred.Preferences.Theme.Name);
            Assert.Equal("de-DE", preferred.Preferences.Language.Initials);
            // Preferences are read and written through their own repository by the id the user
            // read returns.
            var preferences = await In<IPreferencesRepository, Preferences>(r => r.SelectForId(preferred.Preferences.Id));
            preferences.SideMenu = "right";
            await In<IPreferencesRepository, Preferences>(r => r.Update(preferences));
            Assert.Equal("right", (await In<IPreferencesRepository, Preferences>(r => r.SelectForId(preferences.Id))).SideMenu);

            // Deleting the user takes its logins, history and links with it; an unknown id deletes nothing.
            Assert.False(await In<IUserRepository, bool>(r => r.Delete(company.Id, user.Id + 100)));
            Assert.True(await In<IUserRepository, bool>(r => r.Delete(company.Id, user.Id)));
            Assert.Null(await In<IUserRepository, User>(r => r.SelectForId(user.Id)));
            // Asking for the logins of a deleted user must give an empty list, not fail.
            Assert.Empty(await In<ILoginRepository, IEnumerable<Login>>(r => r.SelectForUserId(user.Id)));
        }

        // Job 19: profiles and menu permissions.
        [Fact]
        public async Task ProfilesCarryTheirMenuPermissions()
        {
            var company = await AddCompany("Gama", null);
            var profile = await In<IProfileRepository, Profile>(r => r.CreateAdminProfile(company.Id));
            // Read in language 2, which the comment further down calls English.
            var loaded = await In<IProfileRepository, Profile>(r => r.SelectForId(profile.Id, company.Id, 2));
            Assert.Equal("Admin", loaded.Name);
            Assert.NotEmpty(loaded.AccessPermissions);
            // A company's new admin profile gets no "companies" entry. The next block shows that
            // entry only on the system administrator's menu.
            Assert.DoesNotContain(loaded.AccessPermissions, a => a.MenuItem.URL == "companies");
            // The first permission of the admin profile carries four rules.
            Assert.Equal(4, loaded.AccessPermissions[0].PermissionRules.Count);
            // The right profile id under another company gives null, so SelectForId is limited to
            // the company.
            Assert.Null(await In<IProfileRepository, Profile>(r => r.SelectForId(profile.Id, company.Id + 100, 2)));
            // The new company has only the admin profile created here.
            Assert.Single(await In<IProfileRepository, IEnumerable<Profile>>(r => r.SelectAll(company.Id)));
            // The permissions listed for the profile id match, in count, those loaded with the
            // profile.
            Assert.Equal(loaded.AccessPermissions.Count, In<IAccessPermissionRepository, IEnumerable<AccessPermission>>(r => r.SelectForIdProfile(profile.Id)).Count());

            // The admin's menu: "companies" only for the system administrator, and translated.
            var admin = In<IUserRepository, User>(r => r.SelectForUsernameOrEmail("admin"));
            // The seeded admin's menu is read in language 1 for company 1, where "Consultas"
            // appears. The same call in language 2 gives "Queries".
            var menu = await In<IAccessPermissionRepository, List<AccessPermission>>(r => r.SelectAll(admin, 1, 1));
            Assert.Contains(menu, a => a.MenuItem.URL == "companies");
            Assert.Contains(menu, a => a.MenuItem.Name == "Consultas");
            var english = await In<IAccessPermissionRepository, List<AccessPermission>>(r => r.SelectAll(admin, 2, 1));
            Assert.Contains(english, a => a.MenuItem.Name == "Queries");

            // A profile read in English and saved back leaves the shared menu items under their keys.
            await In<IProfileRepository, Profile>(r => r.Update(loaded, company.Id));
            // Checked again in language 1. "Consultas" must still be there after the profile read
            // in English was saved back.
            Assert.Contains(await In<IAccessPermissionRepository, List<AccessPermission>>(r => r.SelectAll(admin, 1, 1)), a => a.MenuItem.Name == "Consultas");

            // A null rule after the first is dropped when the profile is added.
            var reader = await In<IProfileRepository, Profile>(r => r.Add(new Profile { Name = "Leitor", Description = "Leitor", AccessPermissions = new List<AccessPermission> {
                new() { MenuItem = new MenuItem { Id = loaded.AccessPermissions[0].MenuItem.Id }, PermissionRules = new List<PermissionRule> { new() { Rule = "Read", Status = true }, null } } } }, company.Id));
            Assert.Single(Assert.Single(In<IAccessPermissionRepository, IEnumerable<AccessPermission>>(r => r.SelectForIdProfile(reader.Id))).PermissionRules);

            // A group the company may see keeps its child reserved for system administrators hidden,
            // and a group without a controller reaches a profile that is not an admin.
            await In<IMenuItemRepository, MenuItem>(r => r.Add(new MenuItem { Name = "Gestão", Controller = "Management", Icon = "work", Order = 14,
                Submenu = new List<MenuItem> { new() { Name = "Empresas do grupo", Controller = "Company", URL = "group-companies", Icon = "business", Order = 15 } } }));
            await In<IMenuItemRepository, MenuItem>(r => r.Add(new MenuItem { Name = "Relatórios", Icon = "folder", Order = 16,
                Submenu = new List<MenuItem> { new() { Name = "Painéis", Controller = "Dashboard", URL = "panels", Icon = "dashboard", Order = 17 } } }));
            // This admin profile is created after both groups were added, so the menu read for it
            // includes them.
            var groups = await In<IProfileRepository, Profile>(r => r.CreateAdminProfile(company.Id));
            // The seeded admin is moved into the new company and given the new profile, so
            // SelectAll looks at that company's items.
            var member = In<IUserRepository, User>(r => r.SelectForUsernameOrEmail("admin"));
            member.Company = company;
            member.Profile = new Profile { Id = groups.Id, Name = "Admin" };
            Assert.DoesNotContain(await In<IAccessPermissionRepository, List<AccessPermission>>(r => r.SelectAll(member, 1, company.Id)), a => a.MenuItem.URL == "group-companies");
            // Only the name on the user's profile object changes between the two calls; the stored
            // profile id stays the same.
            member.Profile.Name = "Leitor";
            Assert.Contains(await In<IAccessPermissionRepository, List<AccessPermission>>(r => r.SelectAll(member, 1, company.Id)), a => a.MenuItem.URL == "panels");
        }

        // Job 20: reference data.
        [Fact]
        public async Task ReferenceDataIsReadAndAdded()
        {
            // Seeded reference data: en-US is id 2, there are five languages and six providers.
            Assert.Equal(2, (await In<ILanguageRepository, Language>(r => r.SelectForInitials("en-US"))).Id);
            Assert.Equal(5, (await In<ILanguageRepository, List<Language>>(r => r.SelectAll())).Count);
            Assert.Equal(6, (await In<IProviderRepository, IEnumerable<Provider>>(r => r.SelectAll())).Count());
            // Event types are read in language 1. ORDER_SHIPPED must be among them, with the
            // ApiName "order_shipped" that the WMS hook test later puts into the hook's URL.
            var eventTypes = await In<IEventTypeRepository, IEnumerable<EventType>>(r => r.SelectAll(1));
            var shipped = eventTypes.Single(e => e.Type == "ORDER_SHIPPED");
            Assert.Equal("order_shipped", (await In<IEventTypeRepository, EventType>(r => r.SelectForId(shipped.Id))).ApiName);
            await In<IEventTypeRepository, EventType>(r => r.Add(new EventType { Type = "WAVE_RELEASED", ApiName = "wave_released", Name = "Onda liberada",
                TranslatedName = new List<EventTypeTranslation> { new() { Initials = "en", Name = "Wave released" } } }));
            // The translation was stored under the initials "en", and a read in language 2 (en-US)
            // gives its name.
            Assert.Contains(await In<IEventTypeRepository, IEnumerable<EventType>>(r => r.SelectAll(2)), e => e.Name == "Wave released");

            var items = In<IMenuItemRepository, List<MenuItem>>(r => r.SelectAll());
            // The seeded menu item names have no duplicates.
            Assert.Equal(items.Count, items.Select(i => i.Name).Distinct().Count());
            await In<IMenuItemRepository, MenuItem>(r => r.Add(new MenuItem { Name = "Relatórios", Controller = "Report", Order = 14, Icon = "x",
                Submenu = new List<MenuItem> { new MenuItem { Name = "Diário", Controller = "Report", URL = "daily", Order = 15, Icon = "y" } } }));
            // A parent with one submenu adds two items, both listed by SelectAll.
            Assert.Equal(items.Count + 2, In<IMenuItemRepository, List<MenuItem>>(r => r.SelectAll()).Count);
            // No screens are seeded for company 1.
            Assert.Empty(await In<IScreenRepository, IEnumerable<Screen>>(r => r.SelectAll(1)));

            var theme = await In<IThemeRepository, Theme>(r => r.Add(new Theme { Name = "BLUE", Primary = "#00f" }, 1));
            theme.Primary = "#00a";
            await In<IThemeRepository, Theme>(r => r.Update(theme));
            var themes = await In<IThemeRepository, IEnumerable<Theme>>(r => r.SelectAllForIdCompany(1));
            // DARK and LIGHT are seeded; the BLUE theme added here makes three.
            Assert.Equal(3, themes.Count());
            Assert.Equal("#00a", themes.Single(t => t.Id == theme.Id).Primary);
            // The theme just added holds the highest theme id.
            Assert.Equal(theme.Id, In<IThemeRepository, int>(r => r.SelectMaxThemeId()));

            // The query's new tag must show up in the tag list, so adding a query stores its tags
            // as Tag rows.
            var query = await AddQuery(1, "Tagged", 0, tags: "vendas");
            Assert.Contains(await In<ITagRepository, IEnumerable<Tag>>(r => r.SelectAll()), t => t.Description == "vendas");
        }

        // Job 21: data sources.
        [Fact]
        public async Task DataSourcesAreAddedUpdatedAndFound()
        {
            var wms = await AddDataSource(1, "WMS", true);
            await AddDataSource(1, "Other", false);
            // Two data sources, because this test adds no query and so AddQuery adds no data
            // source of its own.
            Assert.Equal(2, (await In<IDataSourceRepository, IEnumerable<DataSource>>(r => r.SelectAll(1))).Count());
            // Only "WMS" is added with the WMS flag, so it is the one
            // SelectFirstFenletoWmsProvider returns.
            Assert.Equal(wms.Id, In<IDataSourceRepository, DataSource>(r => r.SelectFirstFenletoWmsProvider(1)).Id);

            var stored = await In<IDataSourceRepository, DataSource>(r => r.SelectForId(1, wms.Id));
            // AddDataSource always uses provider 3.
            Assert.Equal(3, stored.Provider.Id);
            stored.Name = "WMS 2";
            await In<IDataSourceRepository, DataSource>(r => r.Update(1, stored));
            Assert.Equal("WMS 2", (await In<IDataSourceRepository, DataSource>(r => r.SelectForId(1, wms.Id))).Name);
            // The same data source id asked for under company 2 gives null.
            Assert.Null(await In<IDataSourceRepository, DataSource>(r => r.SelectForId(2, wms.Id)));
        }

        // Job 22: queries, their fields, filters and cost flags.
        [Fact]
        public async Task QueriesKeepCostFlagsFieldsAndAreFilteredByName()
        {
            var cheap = await AddQuery(1, "Pedidos abertos", 100, filter: "status");
            var warned = await AddQuery(1, "Pedidos atrasados", 800);
            var exceeded = await AddQuery(1, "Estoque", 1200);
            // Under company 1's limit and warning level, 100 is below the warning, 800 is warned
            // but under the limit, and 1200 exceeds the limit.
            Assert.False(cheap.HasProcessingCostLimitWarning || cheap.IsProcessingCostLimitExceeded);
            Assert.True(warned.HasProcessingCostLimitWarning);
            Assert.False(warned.IsProcessingCostLimitExceeded);
            Assert.True(exceeded.IsProcessingCostLimitExceeded);
            // A query added past its cost limit is stored inactive.
            Assert.False(exceeded.IsActive);

            var stored = await In<IQueryRepository, Query>(r => r.SelectForId(1, cheap.Id));
            // AddQuery sent the filter label "status". It comes back upper-cased, and so does the
            // marker in the SQL: ":status" becomes ":STATUS".
            Assert.Equal("STATUS", stored.Filters.Single().Label);
            Assert.Contains(":STATUS", stored.SqlQuery);
            Assert.Equal("Id", (await In<IQueryFieldsRepository, IEnumerable<QueryFields>>(r => r.SelectAllForQueryId(cheap.Id))).Single().ColumnName);
            // An unknown query id gives no fields rather than an error.
            Assert.Empty(await In<IQueryFieldsRepository, IEnumerable<QueryFields>>(r => r.SelectAllForQueryId(cheap.Id + 1000)));
            // The query belongs to company 1, so asking for its filters under company 2 gives
            // none.
            Assert.Empty(await In<IQueryRepository, IEnumerable<Filter>>(r => r.SelectFilters(2, cheap.Id)));

            // All three cost flags are set, so every query of this test is listed.
            var all = new QueryGridFilterDomainDTO { QuerySatisfatoryProcessingCost = true, QueryHighProcessingCost = true, queryExceedsProcessingCostLimit = true };
            Assert.Equal(3, (await In<IQueryRepository, IEnumerable<Query>>(r => r.SelectWithFilter(1, all))).Count());
            // "pedidos" in lower case still matches "Pedidos abertos" and "Pedidos atrasados" but
            // not "Estoque". The ids are sorted because the repository's order is not relied on.
            all.QueryName = "pedidos";
            Assert.Equal(new[] { cheap.Id, warned.Id }, (await In<IQueryRepository, IEnumerable<Query>>(r => r.SelectWithFilter(1, all))).Select(q => q.Id).OrderBy(i => i));
            var high = new QueryGridFilterDomainDTO { QueryHighProcessingCost = true };
            // With only the high-cost flag, just the warned query (cost 800) is listed.
            Assert.Equal(warned.Id, (await In<IQueryRepository, IEnumerable<Query>>(r => r.SelectWithFilter(1, high))).Single().Id);
            // A creation period with a start and no end takes every query created since the start.
            var since = new QueryGridFilterDomainDTO { QuerySatisfatoryProcessingCost = true, QueryHighProcessingCost = true, queryExceedsProcessingCostLimit = true, QueryCreationPeriodStart = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") };
            Assert.Equal(3, (await In<IQueryRepository, IEnumerable<Query>>(r => r.SelectWithFilter(1, since))).Count());

            // An update replaces the fields and raises the cost past the limit.
            stored.Fields = new List<QueryFields> { new QueryFields { ColumnName = "Total", DataType = "NUMBER" } };
            stored.ProcessingCost = 2000;
            await In<IQueryRepository, Query>(r => r.Update(1, stored));
            Assert.Equal("Total", (await In<IQueryFieldsRepository, IEnumerable<QueryFields>>(r => r.SelectAllForQueryId(cheap.Id))).Single().ColumnName);
            // 2000 is past the limit, so the flag is worked out again on update.
            Assert.True((await In<IQueryRepository, Query>(r => r.SelectForId(1, cheap.Id))).IsProcessingCostLimitExceeded);

            Assert.True(await In<IQueryRepository, bool>(r => r.Delete(1, exceeded.Id, 1)));
            // Two of the three queries are left in company 1 after the delete.
            Assert.Equal(2, (await In<IQueryRepository, IEnumerable<Query>>(r => r.SelectAll(1))).Count());
            // Updating a deleted query returns null.
            Assert.Null(await In<IQueryRepository, Query>(r => r.Update(1, new Query { Id = exceeded.Id })));
        }

        // Job 22: a template company's query, updated with a new filter, field and tag, hands them to
        // its copy in another company and keeps its own.
        [Fact]
        public async Task TemplateQueryUpdateReplacesTheFieldsFiltersAndTagsOfItsCopies()
        {
            // The Company constructor is given a fixed Cnpj "100" here, not the name-based one
            // AddCompany makes.
            var template = await In<ICompanyRepository, Company>(r => r.Add(new Company("Modelo", "100", null, true, "localhost", "m@x.example", "secret", 25, false, false) { IsTemplateRepositoryCompany = true }));
            var original = await AddQuery(template.Id, "Pedidos", 0, filter: "status", tags: "kpi");
            var customer = await AddCompany("Cliente", null);
            // The copy shares the template id that Add gave the original in the template company,
            // which ties the two together.
            var copy = await AddQuery(customer.Id, "Pedidos", 0, filter: "status", tags: "kpi", templateId: original.TemplateId);

            var stored = await In<IQueryRepository, Query>(r => r.SelectForId(template.Id, original.Id));
            // The marker is written in lower case on purpose, to trace how the update rewrites the
            // SQL.
            stored.SqlQuery += " and zona = :zona";
            stored.Filters.Add(new Filter { Label = "zona", Alias = "zona", DataType = "STRING" });
            stored.Fields.Add(new QueryFields { ColumnName = "Zona", DataType = "STRING" });
            stored.Tags.Add(new Tag { Description = "zonas" });
            await In<IQueryRepository, Query>(r => r.Update(template.Id, stored));

            foreach (var (companyId, id) in new[] { (template.Id, original.Id), (customer.Id, copy.Id) })
            {
                var query = await In<IQueryRepository, Query>(r => r.SelectForId(companyId, id));
                // In both companies "zona" and ":zona" come back as "ZONA" and ":ZONA" while "and"
                // keeps its case, so only the filter's name is upper-cased.
                Assert.EndsWith("and ZONA = :ZONA", query.SqlQuery);
                // Sorted with Order(), since the stored order of filters, fields and tags is not
                // relied on.
                Assert.Equal(new[] { "STATUS", "ZONA" }, query.Filters.Select(f => f.Label).Order());
                Assert.Equal(new[] { "Id", "Zona" }, query.Fields.Select(f => f.ColumnName).Order());
                Assert.Equal(new[] { "kpi", "zonas" }, query.Tags.Select(t => t.Description).Order());
            }

            // A template company's query stored before it had a template id gets one on its update.
            var older = await AddQuery(template.Id, "Antiga", 0);
            using (var portal = new SqliteConnection("Data Source=" + Path.Combine(Folder, "backend.db")))
                portal.Execute("update \"Query\" set \"TemplateId\" = null where \"Id\" = @Id", new { older.Id });
            var olderStored = await In<IQueryRepository, Query>(r => r.SelectForId(template.Id, older.Id));
            Assert.Null(olderStored.TemplateId);
            Assert.NotNull((await In<IQueryRepository, Query>(r => r.Update(template.Id, olderStored))).TemplateId);
        }

        // Job 23: presentations.
        [Fact]
        public async Task PresentationsAreStoredAndListedInTheGrid()
        {
            // The tag is needed because AddPresentation with a chart copies the query's first tag.
            var query = await AddQuery(1, "Vendas", 0, tags: "kpi");
            var chart = await AddPresentation(1, query, "Vendas por mes", withChart: true);
            var table = await AddPresentation(1, query, "Tabela de vendas", withChart: false);

            var stored = await In<IPresentationRepository, Presentation>(r => r.SelectForId(1, chart.Id));
            // The chart code and grouper field come from AddPresentation's chart.
            Assert.Equal("verticalBars", stored.Chart.ChartCode);
            Assert.Equal("mes", stored.Chart.GrouperFields.Single().GrouperField);
            Assert.Equal("kpi", stored.Tags.Single().Tag.Description);

            // "MES" matches "Vendas por mes" but not "Tabela de vendas", so the name filter
            // ignores case.
            var grid = In<IPresentationRepository, IEnumerable<PresentationWithExternalDependencyDTO>>(r => r.SelectGrid(1, new PresentationGridFilterDTO { PresentationName = "MES" }));
            Assert.Equal(chart.Id, Assert.Single(grid).Id);
            // The type filter takes a list; here only "table" is asked for, on this query.
            var tables = In<IPresentationRepository, IEnumerable<PresentationWithExternalDependencyDTO>>(r => r.SelectGrid(1, new PresentationGridFilterDTO { PresentationTypes = new List<string> { "table" }, QueryId = query.Id }));
            var row = Assert.Single(tables);
            Assert.Equal(table.Id, row.Id);
            Assert.Equal("Vendas", row.QueryName);

            // A presentation without a query is listed with no query name; goals list it and a
            // vertical-bars chart without grouper fields as series.
            var loose = await In<IPresentationRepository, Presentation>(r => r.Add(1, new Presentation
            {
                Name = "Sem consulta", Type = "chart", DataSource = new DataSource { Id = query.DataSource.Id },
                Chart = new PresentationChart { ChartCode = "verticalBars", ResultsType = "single", ValueField = "total", GrouperFields = new List<PresentationChartGrouperFields> { new() { GrouperField = "mes" } } }
            }));
            // A query of its own, so the presentation without grouper fields still has a query and
            // data source.
            var goalQuery = await AddQuery(1, "Metas", 0);
            var ungrouped = await In<IPresentationRepository, Presentation>(r => r.Add(1, new Presentation
            {
                Name = "Sem agrupador", Type = "chart", Query = new Query { Id = goalQuery.Id }, DataSource = new DataSource { Id = goalQuery.DataSource.Id },
                Chart = new PresentationChart { ChartCode = "verticalBars", ResultsType = "single", ValueField = "total", GrouperFields = new List<PresentationChartGrouperFields>() }
            }));
            // "consulta" matches only "Sem consulta", which has no query, so its QueryName is
            // null.
            Assert.Null(Assert.Single(In<IPresentationRepository, IEnumerable<PresentationWithExternalDependencyDTO>>(r => r.SelectGrid(1, new PresentationGridFilterDTO { PresentationName = "consulta" }))).QueryName);
            var goals = In<IPresentationRepository, IEnumerable<PresentationForGoalsChartDTO>>(r => r.SelectForGoals(1));
            // The three vertical-bars charts are listed and the table is not, whatever their
            // grouper fields.
            Assert.Equal(new[] { chart.Id, loose.Id, ungrouped.Id }, goals.Select(g => g.Id).Order());
            Assert.All(goals, g => Assert.Equal("serieValue", g.GoalType));

            // An update whose tag list is null keeps the presentation's other changes.
            var tableStored = await In<IPresentationRepository, Presentation>(r => r.SelectForId(1, table.Id));
            // A null tag list must not stop the description change from being stored.
            tableStored.Tags = null;
            tableStored.Description = "Todas as vendas";
            await In<IPresentationRepository, Presentation>(r => r.Update(1, tableStored));
            Assert.Equal("Todas as vendas", (await In<IPresentationRepository, Presentation>(r => r.SelectForId(1, table.Id))).Description);

            await AddDashboard(1, "Painel", chart);
            // The chart now sits on a dashboard, so it is flagged as having an external
            // dependency. Its tags come back as plain strings.
            var single = In<IPresentationRepository, PresentationWithExternalDependencyDTO>(r => r.SelectPresentationForId(1, chart.Id));
            Assert.True(single.HasExternalDependency);
            Assert.Equal("kpi", single.Tags.Single());
            Assert.Single(await In<IDashboardPresentationRepository, IEnumerable<DashboardPresentation>>(r => r.SelectAllByPresentation(chart.Id)));

            // An update without the chart drops it; a delete takes the dashboard link away.
            stored.Chart = null;
            stored.Name = "Vendas mensais";
            await In<IPresentationRepository, Presentation>(r => r.Update(1, stored));
            var updated = await In<IPresentationRepository, Presentation>(r => r.SelectForId(1, chart.Id));
            Assert.Null(updated.Chart);
            Assert.Equal("Vendas mensais", updated.Name);
            Assert.True(await In<IPresentationRepository, bool>(r => r.Delete(1, chart.Id)));
            Assert.Empty(await In<IDashboardPresentationRepository, IEnumerable<DashboardPresentation>>(r => r.SelectAllByPresentation(chart.Id)));
            // Only the table presentation is left on this query: the chart is deleted and the
            // loose one has none.
            Assert.Single(await In<IPresentationRepository, IEnumerable<Presentation>>(r => r.SelectForQueryId(1, query.Id)));
        }

        // Job 24: dashboards.
        [Fact]
        public async Task DashboardsAreFilteredByNameAndProfileAndGiveTheirFilters()
        {
            var query = await AddQuery(1, "Pedidos", 0, filter: "cliente");
            var presentation = await AddPresentation(1, query, "Pedidos por cliente", withChart: false);
            var open = await AddDashboard(1, "Operacao diaria", presentation);
            // Company 1 has a single profile at this point, the seeded admin one; the builder
            // profile is created after it.
            var adminProfile = (await In<IProfileRepository, IEnumerable<Profile>>(r => r.SelectAll(1))).Single();
            var other = await In<IProfileRepository, Profile>(r => r.CreateBuilderProfile(1));
            var restricted = await AddDashboard(1, "Diretoria", presentation, other);

            // "DIARIA" matches "Operacao diaria" regardless of case.
            var byName = await In<IDashboardRepository, IEnumerable<Dashboard>>(r => r.SelectGrid(1, new DashboardGridFilterDTO { DashboardName = "DIARIA" }, adminProfile.Id));
            Assert.Equal(open.Id, Assert.Single(byName).Id);
            // The admin profile is shown one dashboard and the builder profile both. The
            // restricted dashboard is linked only to the builder profile, and the open one has no
            // profile links.
            Assert.Single(await In<IDashboardRepository, IEnumerable<Dashboard>>(r => r.SelectGrid(1, new DashboardGridFilterDTO(), adminProfile.Id)));
            Assert.Equal(2, (await In<IDashboardRepository, IEnumerable<Dashboard>>(r => r.SelectGrid(1, new DashboardGridFilterDTO(), other.Id))).Count());

            // The query's filter label "cliente" comes back upper-cased, together with the
            // presentation and data source it belongs to.
            var filter = Assert.Single(In<IDashboardRepository, IEnumerable<FilterAndPresentationDTO>>(r => r.SelectPresentationFilters(1, open.Id)));
            Assert.Equal("CLIENTE", filter.Label);
            Assert.Equal(presentation.Id, filter.PresentationId);
            Assert.Equal(query.DataSource.Id, filter.DataSourceId);

            // An update replaces the profile links; a delete removes the dashboard.
            var stored = await In<IDashboardRepository, Dashboard>(r => r.SelectForId(1, restricted.Id));
            // With its profile links emptied, the restricted dashboard is then shown to the admin
            // profile too, as the count of two below confirms.
            stored.Profiles = new List<DashboardProfile>();
            // The presentation list is replaced as well, now sized 2 by 2.
            stored.Presentations = new List<DashboardPresentation> { new DashboardPresentation { Presentation = new Presentation { Id = presentation.Id }, Cols = 2, Rows = 2 } };
            await In<IDashboardRepository, Dashboard>(r => r.Update(1, stored));
            Assert.Equal(2, (await In<IDashboardRepository, IEnumerable<Dashboard>>(r => r.SelectGrid(1, new DashboardGridFilterDTO(), adminProfile.Id))).Count());
            Assert.True(await In<IDashboardRepository, bool>(r => r.Delete(1, open.Id)));
            Assert.Single(await In<IDashboardRepository, IEnumerable<Dashboard>>(r => r.SelectAll(1)));
            // A dashboard no longer there is neither deleted nor updated.
            Assert.False(await In<IDashboardRepository, bool>(r => r.Delete(1, open.Id)));
            Assert.Null(await In<IDashboardRepository, Dashboard>(r => r.Update(1, new Dashboard { Id = open.Id, Name = "Operacao" })));
        }

        // Job 25: slideshows.
        [Fact]
        public async Task SlideshowsShowTheirDashboardsAndGiveTheirFilters()
        {
            var query = await AddQuery(1, "Recebimentos", 0, filter: "doca");
            var presentation = await AddPresentation(1, query, "Recebimentos por doca", withChart: false);
            var dashboard = await AddDashboard(1, "Recebimento", presentation);
            var builder = await In<IProfileRepository, Profile>(r => r.CreateBuilderProfile(1));
            var slideshow = await In<ISlideshowRepository, Slideshow>(r => r.Add(1, new Slideshow
            {
                Nome = "TV do armazém", Description = "Docas", TimeBetweenSlidesInSeconds = 30,
                Dashboards = new List<SlideshowDashboard> { new SlideshowDashboard { Dashboard = new Dashboard { Id = dashboard.Id }, SlideshowSequency = 1 } },
                Profiles = new List<SlideshowProfile> { new SlideshowProfile { Profile = new Profile { Id = builder.Id } } }
            }));

            // Reading a slideshow loads each dashboard's presentations as well.
            var stored = await In<ISlideshowRepository, Slideshow>(r => r.SelectForId(1, slideshow.Id));
            Assert.Equal(presentation.Id, stored.Dashboards.Single().Dashboard.Presentations.Single().Presentation.Id);
            Assert.Single(await In<ISlideshowDashboardRepository, List<SlideshowDashboard>>(r => r.SelectForDashboardId(dashboard.Id)));
            Assert.Single(await In<ISlideshowRepository, IEnumerable<Slideshow>>(r => r.SelectByProfile(1, builder.Id)));
            // An unknown profile id sees no slideshow while the slideshow is linked to the builder
            // profile.
            Assert.Empty(await In<ISlideshowRepository, IEnumerable<Slideshow>>(r => r.SelectByProfile(1, builder.Id + 100)));

            var filter = Assert.Single(In<ISlideshowRepository, IEnumerable<FilterAndDashboardDTO>>(r => r.SelectSlideshowFilters(1, slideshow.Id)));
            Assert.Equal("DOCA", filter.Label);
            // The DTO carries the dashboard id as a string, so it is compared with ToString().
            Assert.Equal(dashboard.Id.ToString(), filter.DashboardId);
            Assert.Equal(presentation.Id, filter.PresentationId);

            // Once its profiles are emptied, the slideshow is listed even for the unknown profile
            // id, as asserted below.
            stored.Profiles = new List<SlideshowProfile>();
            stored.Dashboards = new List<SlideshowDashboard> { new SlideshowDashboard { Dashboard = new Dashboard { Id = dashboard.Id }, SlideshowSequency = 2 } };
            await In<ISlideshowRepository, Slideshow>(r => r.Update(1, stored));
            Assert.Single(await In<ISlideshowRepository, IEnumerable<Slideshow>>(r => r.SelectByProfile(1, builder.Id + 100)));
            Assert.True(await In<ISlideshowRepository, bool>(r => r.Delete(1, slideshow.Id)));
            // Deleting the slideshow also removes its dashboard links.
            Assert.Empty(await In<ISlideshowDashboardRepository, List<SlideshowDashboard>>(r => r.SelectForDashboardId(dashboard.Id)));
            // A slideshow no longer there is neither deleted nor updated.
            Assert.False(await In<ISlideshowRepository, bool>(r => r.Delete(1, slideshow.Id)));
            Assert.Null(await In<ISlideshowRepository, Slideshow>(r => r.Update(1, stored)));
        }

        // Job 26: published menus.
        [Fact]
        public async Task PublishedMenusNestUnderTheirParentAndFollowProfiles()
        {
            var query = await AddQuery(1, "Expedição", 0);
            var presentation = await AddPresentation(1, query, "Expedição do dia", withChart: false);
            var builder = await In<IProfileRepository, Profile>(r => r.CreateBuilderProfile(1));
            // "root" is accepted as a parent key, although no menu with that key is added.
            await In<IPublishMenuRepository, PublishMenu>(r => r.Add(1, new PublishMenu { Key = "ops", Title = "Operação", ParentMenuKey = "root", MenuSequence = 1 }));
            // The Title "x" is sent here, but SelectForKey below reads the title back as null for
            // this leaf item.
            await In<IPublishMenuRepository, PublishMenu>(r => r.Add(1, new PublishMenu { Key = "ship", Title = "x", ParentMenuKey = "ops", MenuSequence = 2, IsPresentation = true, IsLeaf = true,
                Presentation = new Presentation { Id = presentation.Id }, Profiles = new List<PublishMenuProfile> { new PublishMenuProfile { Profile = new Profile { Id = builder.Id } } } }));

            // A missing parent is refused through the notifier.
            using (var scope = Services.CreateScope())
            {
                // The repository and the notifier come from one scope, because the notification
                // has to be read from the scope the Add ran in, and In disposes its scope as soon
                // as the call returns.
                await scope.ServiceProvider.GetRequiredService<IPublishMenuRepository>().Add(1, new PublishMenu { Key = "lost", Title = "Lost", ParentMenuKey = "none" });
                Assert.True(scope.ServiceProvider.GetRequiredService<INotifier>().HasNotification());
            }

            var ship = await In<IPublishMenuRepository, PublishMenu>(r => r.SelectForKey(1, "ship"));
            Assert.Null(ship.Title);
            Assert.Equal(presentation.Id, ship.Presentation.Id);
            Assert.Equal("ship", (await In<IPublishMenuRepository, PublishMenu>(r => r.SelectForId(1, ship.Id))).Key);
            // The builder profile sees "ops", which has no profile links, and "ship", which is
            // linked to it.
            Assert.Equal(2, (await In<IPublishMenuRepository, IEnumerable<PublishMenu>>(r => r.SelectForProfile(1, builder.Id))).Count());
            // An unknown profile id sees only "ops", the item without profile links.
            Assert.Equal("ops", Assert.Single(await In<IPublishMenuRepository, IEnumerable<PublishMenu>>(r => r.SelectForProfile(1, builder.Id + 100))).Key);
            Assert.Single(await In<IPublishMenuRepository, IEnumerable<PublishMenu>>(r => r.SelectByPresentationId(1, presentation.Id)));

            // Publishing a new list replaces the whole menu.
            Assert.True(await In<IPublishMenuRepository, bool>(r => r.Update(1, new List<PublishMenu> { new PublishMenu { Key = "new", Title = "Novo", ParentMenuKey = "root" } })));
            Assert.Equal("new", Assert.Single(await In<IPublishMenuRepository, IEnumerable<PublishMenu>>(r => r.SelectAll(1))).Key);
        }

        // Job 27: notifications, their send log, and the WMS hook of event rules.
        [Fact]
        public async Task NotificationsReplaceRecipientsLogSendsAndSwitchTheWmsHook()
        {
            var admin = (await In<IUserRepository, IEnumerable<User>>(r => r.Search(u => u.UserName == "admin"))).Single();
            var query = await AddQuery(1, "Pedidos do dia", 0);
            var periodic = await In<INotificationsRepository, Notifications>(r => r.Add(1, new Notifications
            {
                Name = "Diário", TriggerType = "periodic", Periodicity = "daily", Time = "08:00", Status = true, Query = query,
                CreationAuthorUser = admin, Language = new Language { Initials = "en-US" },
                AddresseeEmails = new List<NotificationsAddresseeEmails> { new() { Email = "a@x.example" }, new() { Email = "b@x.example" } }
            }, 1));
            Assert.NotNull(periodic);

            // An update sends one stored recipient back and a new one: the two replace the stored set.
            var stored = await In<INotificationsRepository, Notifications>(r => r.SelectForId(1, periodic.Id));
            // The rule was sent only with the initials "en-US", and it is read back as language 2,
            // so Add looks the language up by its initials.
            Assert.Equal(2, stored.Language.Id);
            stored.AddresseeEmails = new List<NotificationsAddresseeEmails> { stored.AddresseeEmails.Single(e => e.Email == "b@x.example"), new() { Email = "c@x.example" } };
            stored.LastUpdateAuthorUser = admin;
            Assert.NotNull(await In<INotificationsRepository, Notifications>(r => r.Update(1, stored, 1)));
            var updated = await In<INotificationsRepository, Notifications>(r => r.SelectForId(1, periodic.Id));
            Assert.Equal(new[] { "b@x.example", "c@x.example" }, updated.AddresseeEmails.Select(e => e.Email).OrderBy(e => e));
            // This is the only active periodic rule at this point.
            Assert.Single(await In<INotificationsRepository, IEnumerable<Notifications>>(r => r.SelectPeriodicActive()));

            // An unknown rule is neither updated nor switched.
            Assert.Null(await In<INotificationsRepository, Notifications>(r => r.Update(1, new Notifications { Id = periodic.Id + 100, TriggerType = "event", Language = new Language() }, 1)));
            Assert.Null(await In<INotificationsRepository, Notifications>(r => r.UpdateStatus(1, periodic.Id + 100, false, admin, 1)));
            Assert.Null(await In<INotificationsRepository, Notifications>(r => r.UpdateLastTriggeredDate(1, periodic.Id + 100, DateTime.Now)));

            var log = await In<ILogNotificationsRepository, LogNotifications>(r => r.Add(new LogNotifications
            {
                Notifications = new Notifications { Id = periodic.Id }, Sucess = true, TriggeringDatetime = DateTime.Now,
                Emails = updated.AddresseeEmails.Select(e => new NotificationsAddresseeEmails { Email = e.Email }).ToList(),
                ReturningMessages = new List<ReturningMessages> { new() { Type = "info", TranslatedMessage = "sent" } }
            }));
            // The log was added with the two current recipients, and both are read back with it.
            Assert.Equal(2, (await In<ILogNotificationsRepository, List<LogNotifications>>(r => r.SelectByNotifications(periodic.Id))).Single().Emails.Count);
            Assert.Equal(log.Id, (await In<ILogNotificationsRepository, LogNotifications>(r => r.SelectBy(1, log.Id))).Id);
            // One log in company 1.
            Assert.Single(await In<ILogNotificationsRepository, List<LogNotifications>>(r => r.SelectAll(1)));

            // An event rule of a company without a WMS token: the token is made, the hook is written
            // in the company's WMS database and the rule is saved; switching it off removes the hook.
            var wmsFile = Path.Combine(Folder, "wms.db");
            // The hook table is created by hand in wms.db, the file the new company's connection
            // string points to.
            using (var wms = new SqliteConnection("Data Source=" + wmsFile))
                wms.Execute("create table ai_api_events_config (api_id integer primary key, api_name text, api_url text, company_id integer, token text, create_user text, create_date text)");
            var company = await AddCompany("Delta", "Data Source=" + wmsFile);
            var shipped = (await In<IEventTypeRepository, IEnumerable<EventType>>(r => r.SelectAll(1))).Single(e => e.Type == "ORDER_SHIPPED");
            var eventRule = await In<INotificationsRepository, Notifications>(r => r.Add(company.Id, new Notifications
            {
                Name = "Expedido", TriggerType = "event", Status = true, EventType = new EventType { Id = shipped.Id },
                CreationAuthorUser = admin, Language = new Language { Initials = "pt-BR" }
            }, 1));
            Assert.NotNull(eventRule);
            var token = (await In<ICompanyRepository, Company>(r => r.SelectForId(company.Id))).TokenWmsAuthentication;
            Assert.False(string.IsNullOrEmpty(token));
            Assert.True((await In<INotificationsRepository, Notifications>(r => r.SelectForId(company.Id, eventRule.Id))).Status);
            using (var wms = new SqliteConnection("Data Source=" + wmsFile))
            {
                // Dapper's dynamic row exposes the selected columns by name.
                var hook = wms.QuerySingle("select api_name, api_url, company_id, token from ai_api_events_config");
                Assert.Equal("ORDER_SHIPPED", (string)hook.api_name);
                // The URL ends with the event type's ApiName, "order_shipped".
                Assert.Equal("http://127.0.0.1:5080/order_shipped", (string)hook.api_url);
                // SQLite returns integers as long, hence the cast.
                Assert.Equal(company.Id, (long)hook.company_id);
                Assert.Equal(token, (string)hook.token);
            }

            Assert.NotNull(await In<INotificationsRepository, Notifications>(r => r.UpdateStatus(company.Id, eventRule.Id, false, admin, 1)));
            Assert.False((await In<INotificationsRepository, Notifications>(r => r.SelectForId(company.Id, eventRule.Id))).Status);
            using (var wms = new SqliteConnection("Data Source=" + wmsFile))
                Assert.Equal(0, wms.ExecuteScalar<int>("select count(*) from ai_api_events_config"));
            Assert.NotNull(await In<INotificationsRepository, Notifications>(r => r.UpdateStatus(company.Id, eventRule.Id, true, admin, 1)));
            using (var wms = new SqliteConnection("Data Source=" + wmsFile))
                Assert.Equal(1, wms.ExecuteScalar<int>("select count(*) from ai_api_events_config"));
            // The event rules are found by the event type's ApiName.
            Assert.Single(await In<INotificationsRepository, IEnumerable<Notifications>>(r => r.SelectAllNotificationsEvent(company.Id, "order_shipped")));

            // An event rule of a template company keeps its template id when switched on again.
            var template = await In<ICompanyRepository, Company>(r => r.Add(new Company("Modelo", "1Modelo", "Data Source=" + wmsFile, true, "localhost", "mail@x.example", "secret", 25, false, false) { IsTemplateRepositoryCompany = true }));
            var templateRule = await In<INotificationsRepository, Notifications>(r => r.Add(template.Id, new Notifications
            {
                Name = "Modelo", TriggerType = "event", Status = true, EventType = new EventType { Id = shipped.Id },
                CreationAuthorUser = admin, Language = new Language { Initials = "pt-BR" }
            }, 1));
            // The rule is already on and is switched on again; its template id must survive that
            // update.
            await In<INotificationsRepository, Notifications>(r => r.UpdateStatus(template.Id, templateRule.Id, true, admin, 1));
            Assert.Equal(templateRule.TemplateId, (await In<INotificationsRepository, Notifications>(r => r.SelectForId(template.Id, templateRule.Id))).TemplateId);
        }

        // Job 28: e-mail layouts.
        [Fact]
        public async Task EmailLayoutsAreFoundByTriggerAndLanguage()
        {
            // Seeded layouts: change-password in language 2 is English, and provisional-password
            // for de-DE is German.
            Assert.StartsWith("<p>To reset your password", In<IEmailLayoutRepository, EmailLayout>(r => r.SelectBy("change-password", 2)).HtmlBody);
            Assert.StartsWith("<p>Hallo", In<IEmailLayoutRepository, EmailLayout>(r => r.SelectByTypeAndEvent("provisional-password", "email", "de-DE")).HtmlBody);
            // Language 5 is one of the five seeded languages.
            var added = await In<IEmailLayoutRepository, EmailLayout>(r => r.Add(new EmailLayout { TriggerType = "event", EventType = "email", Language = new Language { Id = 5 }, HtmlBody = "<p>{evento}</p>" }));
            Assert.Equal("<p>{evento}</p>", In<IEmailLayoutRepository, EmailLayout>(r => r.SelectBy(added.Id)).HtmlBody);
            // Sixteen layouts: the seeded ones plus the one added just above.
            Assert.Equal(16, (await In<IEmailLayoutRepository, IEnumerable<EmailLayout>>(r => r.SelectAll())).Count());
        }

        // Each call runs in its own scope, as one request of the portal would.
        private T In<TRepository, T>(Func<TRepository, T> call)
        {
            using var scope = Services.CreateScope();
            return call(scope.ServiceProvider.GetRequiredService<TRepository>());
        }

        private async Task<T> In<TRepository, T>(Func<TRepository, Task<T>> call)
        {
            using var scope = Services.CreateScope();
            // The task is awaited inside the using, so the scope and the repository's scoped
            // services stay alive until the call finishes.
            return await call(scope.ServiceProvider.GetRequiredService<TRepository>());
        }

        /// <summary>
        /// The Cnpj is "1" followed by the name's hash code, which can be negative (say "1-2048").
        /// In .NET string hashes change between runs but are stable within one, so equal names give
        /// equal Cnpjs in a run.
        /// </summary>
        private Task<Company> AddCompany(string name, string connectionString) =>
            In<ICompanyRepository, Company>(r => r.Add(new Company(name, "1" + name.GetHashCode(), connectionString, true, "localhost", "mail@x.example", "secret", 25, false, false)));

        /// <summary>
        /// Every data source uses provider 3 and the same connection string; only the name and the
        /// WMS flag differ.
        /// </summary>
        private Task<DataSource> AddDataSource(int companyId, string name, bool wms) =>
            In<IDataSourceRepository, DataSource>(r => r.Add(companyId, new DataSource { Name = name, Provider = new Provider { Id = 3 }, ProviderWmsFenleto = wms, ConnectionString = "Server=127.0.0.1" }));

        /// <summary>
        /// Each query gets its own new data source named "DS " plus its name. A filter such as
        /// "status" gives the SQL "select Id from orders where status = :status" and one STRING
        /// filter with that label and alias.
        /// </summary>
        private async Task<Query> AddQuery(int companyId, string name, int cost, string filter = null, string tags = null, string templateId = null)
        {
            var dataSource = await AddDataSource(companyId, "DS " + name, false);
            return await In<IQueryRepository, Query>(r => r.Add(companyId, new Query
            {
                Name = name, TemplateId = templateId, SqlQuery = "select Id from orders" + (filter == null ? "" : " where " + filter + " = :" + filter), ProcessingCost = cost,
                DataSource = new DataSource { Id = dataSource.Id },
                Filters = filter == null ? new List<Filter>() : new List<Filter> { new Filter { Label = filter, Alias = filter, DataType = "STRING" } },
                Fields = new List<QueryFields> { new QueryFields { ColumnName = "Id", DataType = "NUMBER" } },
                Tags = tags == null ? new List<Tag>() : new List<Tag> { new Tag { Description = tags } }
            }));
        }

        /// <summary>
        /// With a chart, the presentation takes the query's first tag, so the query must have been
        /// added with tags or Tags[0] throws.
        /// </summary>
        private Task<Presentation> AddPresentation(int companyId, Query query, string name, bool withChart) =>
            In<IPresentationRepository, Presentation>(r => r.Add(companyId, new Presentation
            {
                Name = name, Type = withChart ? "chart" : "table", Query = new Query { Id = query.Id }, DataSource = new DataSource { Id = query.DataSource.Id },
                Chart = withChart ? new PresentationChart { ChartCode = "verticalBars", ResultsType = "single", ValueField = "total", GrouperFields = new List<PresentationChartGrouperFields> { new() { GrouperField = "mes" } } } : null,
                Tags = withChart ? new List<PresentationTag> { new() { Tag = new Tag { Id = query.Tags[0].Id, Description = query.Tags[0].Description } } } : new List<PresentationTag>()
            }));

        /// <summary>
        /// Without a profile the dashboard gets no profile links, which the dashboard test shows
        /// makes it visible to every profile.
        /// </summary>
        private Task<Dashboard> AddDashboard(int companyId, string name, Presentation presentation, Profile profile = null) =>
            In<IDashboardRepository, Dashboard>(r => r.Add(companyId, new Dashboard
            {
                Name = name, Description = name,
                Presentations = new List<DashboardPresentation> { new() { Presentation = new Presentation { Id = presentation.Id }, Cols = 1, Rows = 1 } },
                Profiles = profile == null ? new List<DashboardProfile>() : new List<DashboardProfile> { new() { Profile = new Profile { Id = profile.Id } } }
            }));
    }
}
