using Domain.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using ProviderApi;
using ProviderOracle;
using ProviderSqlServer;

namespace Start
{
    /// <summary>
    /// Picks the query builder for a provider id as ProviderStart seeds them: 1 (the Fenleto WMS
    /// database) and 4 are Oracle, 2 MySQL, 3 SQL Server, 5 API, 6 API On-Premisse. Any other id
    /// throws; LogNotificarionsService logs the message as the send's error.
    /// </summary>
    public class ProviderFactory : IFactory
    {
        private readonly IServiceProvider _services;

        public ProviderFactory(IServiceProvider services)
        {
            _services = services;
        }

        public IProviderBuilder GetProvider(int idProvider)
        {
            return idProvider switch
            {
                1 or 4 => Get<ProviderBuilderOracle>(),
                2 => Get<ProviderMySql.ProviderMySql>(),
                3 => Get<ProviderBuilderSqlServer>(),
                5 => Get<ProviderBuilderApi>(),
                6 => Get<ProviderApiOnPremisse.ProviderApiOnPremisse>(),
                _ => throw new ArgumentException("Provider not found: " + idProvider, nameof(idProvider))
            };
        }

        private IProviderBuilder Get<T>() where T : IProviderBuilder
        {
            return _services.GetRequiredService<T>();
        }
    }
}
