/*
 * Builds a service provider from the start's registration with an empty configuration. The other
 * provider tests reuse it through Services. The test checks which builder class GetProvider
 * returns for ids 1 to 6, and that id 7 throws ArgumentException.
 */
using Domain.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests.Providers
{
    public class ProviderFactoryTests
    {
        internal static IServiceProvider Services()
        {
            // Each call builds a new container; an empty configuration is enough to resolve
            // IFactory and the providers.
            return global::Start.Registration.Build(new ConfigurationBuilder().Build()).BuildServiceProvider();
        }

        [Fact]
        public void GetProvider_ReturnsTheBuilderOfEachSeededId()
        {
            var factory = Services().GetRequiredService<IFactory>();

            Assert.IsType<ProviderOracle.ProviderBuilderOracle>(factory.GetProvider(1));
            Assert.IsType<ProviderMySql.ProviderMySql>(factory.GetProvider(2));
            Assert.IsType<ProviderSqlServer.ProviderBuilderSqlServer>(factory.GetProvider(3));
            // Ids 1 and 4 both give ProviderBuilderOracle.
            Assert.IsType<ProviderOracle.ProviderBuilderOracle>(factory.GetProvider(4));
            Assert.IsType<ProviderApi.ProviderBuilderApi>(factory.GetProvider(5));
            Assert.IsType<ProviderApiOnPremisse.ProviderApiOnPremisse>(factory.GetProvider(6));
            Assert.Throws<ArgumentException>(() => factory.GetProvider(7));
        }
    }
}
