/*
 * Fills and returns a ServiceCollection without building it. The configuration is registered as a
 * singleton; a SQLite-backed ModelContext and every repository, domain service and query builder
 * are registered as scoped. Since the context is scoped too, everything resolved from one scope
 * shares one ModelContext, so a save through any repository also commits changes tracked by the
 * others. Query builders are registered by concrete type. ProviderFactory picks among them by
 * provider id, while a bare IProviderBuilder request gets the Oracle builder.
 */
using Domain.DatabaseAiStartup;
using Domain.Interfaces;
using Domain.Notify;
using Domain.Services;
using Infra.Context;
using Infra.Repositories;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Start
{
    /// <summary>
    /// The one registration of the back end's classes; the program and the tests build their
    /// services here.
    /// </summary>
    public static class Registration
    {
        /// <summary>
        /// Alias in appsettings.json (ConnectionStrings) of the portal database, a SQLite file.
        /// </summary>
        public const string PortalDatabaseAlias = "PortalDatabase";

        /// <summary>
        /// A new collection is made on each call, so each caller gets its own registrations and,
        /// once built, its own singletons.
        /// </summary>
        public static ServiceCollection Build(IConfiguration configuration)
        {
            var services = new ServiceCollection();
            // The type argument is inferred as IConfiguration from the parameter, so the instance
            // is resolvable as IConfiguration.
            services.AddSingleton(configuration);

            // Read once here: the lambda below runs for every context, i.e. every scope.
            string portalDatabase = new Infra.Util.ConnectionString().Get(PortalDatabaseAlias);
            // AddDbContext gives ModelContext a scoped lifetime by default, so each scope gets one
            // context, which is disposed with the scope.
            services.AddDbContext<ModelContext>(options => options.UseSqlite(portalDatabase));
            services.AddScoped<INotifier, Notifier>();
            services.AddScoped<ConnectionStringServices>();
            // Program.cs resolves StartDatabaseData from a scope, so its seeding classes and
            // repositories share that scope's context.
            services.AddScoped<StartDatabaseData>();

            // Repositories (Infra).
            services.AddScoped<IAICompanyExtensionRepository, AICompanyExtensionRepository>();
            // Each repository is scoped, so within one scope every repository receives the same
            // ModelContext instance.
            services.AddScoped<IAccessPermissionRepository, AccessPermissionRepository>();
            services.AddScoped<IApiEventWmsRepository, ApiEventWmsRepository>();
            services.AddScoped<ICompanyRepository, CompanyRepository>();
            services.AddScoped<IDashboardPresentationRepository, DashboardPresentationRepository>();
            services.AddScoped<IDashboardRepository, DashboardRepository>();
            services.AddScoped<IDataSourceRepository, DataSourceRepository>();
            services.AddScoped<IEmailLayoutRepository, EmailLayoutRepository>();
            services.AddScoped<IEventTypeRepository, EventTypeRepository>();
            services.AddScoped<ILanguageRepository, LanguageRepository>();
            services.AddScoped<ILinkChangePasswordRepository, LinkChangePasswordRepository>();
            services.AddScoped<ILogNotificationsRepository, LogNotificationsRepository>();
            services.AddScoped<ILoginRepository, LoginRepository>();
            services.AddScoped<IMenuItemRepository, MenuItemRepository>();
            services.AddScoped<IMenuRepository, MenuRepository>();
            services.AddScoped<INotificationsRepository, NotificationsRepository>();
            services.AddScoped<IPasswordHistoryRepository, PasswordHistoryRepository>();
            services.AddScoped<IPreferencesRepository, PreferencesRepository>();
            services.AddScoped<IPresentationRepository, PresentationRepository>();
            services.AddScoped<IProfileRepository, ProfileRepository>();
            services.AddScoped<IProviderRepository, ProviderRepository>();
            services.AddScoped<IPublishMenuRepository, PublishMenuRepository>();
            services.AddScoped<IQueryFieldsRepository, QueryFieldsRepository>();
            services.AddScoped<IQueryRepository, QueryRepository>();
            services.AddScoped<IScreenRepository, ScreenRepository>();
            services.AddScoped<ISlideshowDashboardRepository, SlideshowDashboardRepository>();
            services.AddScoped<ISlideshowRepository, SlideshowRepository>();
            services.AddScoped<ITagRepository, TagRepository>();
            services.AddScoped<IThemeRepository, ThemeRepository>();
            services.AddScoped<IUserRepository, UserRepository>();

            // Services (Domain).
            services.AddScoped<ICompanyServices, CompanyServices>();
            services.AddScoped<ICopyTemplateServices, CopyTemplateServices>();
            services.AddScoped<IDashboardServices, DashboardServices>();
            services.AddScoped<IEmailServices, EmailServices>();
            services.AddScoped<ILogNotificarionsService, LogNotificarionsService>();
            services.AddScoped<ILoginService, LoginService>();
            services.AddScoped<ISlideshowServices, SlideshowServices>();
            services.AddScoped<IThemeServices, ThemeServices>();
            services.AddScoped<IUserServices, UserServices>();
            services.AddScoped<ITokenAnalysis, Domain.Classes.TokenAnalysis>();

            // Query providers, picked by id through IFactory; IProviderBuilder alone is the
            // Oracle builder, as the WMS data source every company starts with is provider 1.
            services.AddScoped<ProviderApi.ProviderBuilderApi>();
            // These concrete registrations exist because ProviderFactory resolves builders by
            // their class, not by interface.
            services.AddScoped<ProviderApiOnPremisse.ProviderApiOnPremisse>();
            services.AddScoped<ProviderMySql.ProviderMySql>();
            services.AddScoped<ProviderOracle.ProviderBuilderOracle>();
            services.AddScoped<ProviderSqlServer.ProviderBuilderSqlServer>();
            // The lambda returns the scope's ProviderBuilderOracle, so within one scope
            // IProviderBuilder and ProviderBuilderOracle resolve to the same object.
            services.AddScoped<Domain.Interfaces.IProviderBuilder>(sp => sp.GetRequiredService<ProviderOracle.ProviderBuilderOracle>());
            // ProviderFactory receives the IServiceProvider of the scope it is resolved in, so the
            // builders it hands out are that scope's instances. Ids outside 1 to 6 throw
            // ArgumentException.
            services.AddScoped<Domain.Interfaces.IFactory, ProviderFactory>();

            // The collection is returned unbuilt, so callers can add or replace registrations
            // before calling BuildServiceProvider.
            return services;
        }
    }
}
