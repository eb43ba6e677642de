/*
 * Reads a named connection string from appsettings.json and appsettings.{environment}.json in the
 * current directory. The environment comes from DOTNET_ENVIRONMENT, or "Development" when it is
 * unset.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.IO;

namespace Infra.Util
{
    public class ConnectionString
    {
        public String Get(string alias)
        {
            string connectionString = string.Empty;
            var env = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT")) ? "Development" : Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");

            // Both files are optional and are not reloaded on change, and keys in the environment
            // file override the base file.
            var builder = new ConfigurationBuilder().SetBasePath(Directory.GetCurrentDirectory()).AddJsonFile("appsettings.json", true, false).AddJsonFile($"appsettings.{env}.json", optional: true);
            var config = builder.Build();

            try
            {
                connectionString = config.GetConnectionString(alias);
            }
            catch
            {
                throw new ArgumentException("String de conexão com o banco de dados não encontrada para o ALIAS: " + alias, nameof(connectionString));
            }

            // A missing alias makes GetConnectionString return null, so this check raises the
            // ArgumentException that names the alias.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("String de conexão com o banco de dados não encontrada para o ALIAS: " + alias, nameof(connectionString));
            }

            return connectionString;
        }
    }
}
