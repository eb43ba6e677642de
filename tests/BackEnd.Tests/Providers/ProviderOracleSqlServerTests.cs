/*
 * Checks the input checks, the forbidden-statement check and the connection failure of the
 * builders for ids 4 and 3. The connection strings point at a loopback port nothing listens on,
 * with a three-second timeout, so no database server is needed. Every failing call returns null
 * and reports through its out list.
 */
using Domain.DTO;
using Domain.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests.Providers
{
    /// <summary>
    /// The Oracle (id 4) and SQL Server (id 3) builders, taken from the factory, up to their checks
    /// and to the connection failure against a closed port on this machine.
    /// </summary>
    public class ProviderOracleSqlServerTests
    {
        private static string ClosedPortConnectionString(int providerId)
        {
            int port = Loopback.FreePort();
            // Id 4 gets the Oracle host:port/service form; any other id gets the SQL Server form
            // with connection retries off.
            return providerId == 4
                ? $"Data Source=127.0.0.1:{port}/XE;User Id=u;Password=p;Connection Timeout=3"
                : $"Server=tcp:127.0.0.1,{port};User ID=u;Password=p;Connect Timeout=3;ConnectRetryCount=0;Encrypt=false";
        }

        [Theory]
        [InlineData(4)]
        [InlineData(3)]
        public void ExecuteQueryDataSet_ChecksInputAndReportsConnectionFailure(int providerId)
        {
            var provider = ProviderFactoryTests.Services().GetRequiredService<IFactory>().GetProvider(providerId);
            var filters = new List<FilterValueDTO>();

            // Both empty inputs are reported, connection string first and then SQL, and no table
            // is returned.
            Assert.Null(provider.ExecuteQueryDataSet("", "", filters, 1, out var empty));
            Assert.Equal(new[] { "String de conexão não pode ser nulo", "SQL não pode ser nulo" }, empty.Select(m => m.Message));

            string connectionString = ClosedPortConnectionString(providerId);
            // The delete is refused before any connection attempt, which would otherwise have
            // failed.
            Assert.Null(provider.ExecuteQueryDataSet(connectionString, "delete from t", filters, 1, out var forbidden));
            Assert.Equal("Erro ao processar! A query contém uma sentença que é proibida: delete", Assert.Single(forbidden).Message);

            // "from dual" is valid Oracle SQL; for both builders the run still ends at the closed
            // port.
            Assert.Null(provider.ExecuteQueryDataSet(connectionString, "select 1 as one from dual", filters, 1, out var failed));
            Assert.StartsWith("Erro ao executar o SQL enviado: ", Assert.Single(failed).Message);
        }
    }
}
