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
        public static ServiceCollection Build(IConfiguration configuration)
        {
            var services = new ServiceCollection();
            services.AddSingleton(configuration);

            // Query providers (005-009), picked by id through IFactory; IProviderBuilder alone is the
            // Oracle builder, as the WMS data source every company starts with is provider 1.
            services.AddScoped<ProviderApi.ProviderBuilderApi>();
            services.AddScoped<ProviderApiOnPremisse.ProviderApiOnPremisse>();
            services.AddScoped<ProviderMySql.ProviderMySql>();
            services.AddScoped<ProviderOracle.ProviderBuilderOracle>();
            services.AddScoped<ProviderSqlServer.ProviderBuilderSqlServer>();
            services.AddScoped<Domain.Interfaces.IProviderBuilder>(sp => sp.GetRequiredService<ProviderOracle.ProviderBuilderOracle>());
            services.AddScoped<Domain.Interfaces.IFactory, ProviderFactory>();

            return services;
        }
    }
}
