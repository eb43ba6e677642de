using Amazon;
using Amazon.SecretsManager;
using Amazon.SecretsManager.Extensions.Caching;
using Amazon.SecretsManager.Model;

using Microsoft.Extensions.Configuration;

using System;
using System.IO;
using System.Text;
using Microsoft.Extensions.Primitives;
using System.Data.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Domain.Services
{
    /// <summary>
    /// Resolves connection strings by alias. When IsSecretsActive is true it reads the secrets
    /// store first, then falls back to the local connections files.
    /// </summary>
    public class ConnectionStringServices
    {
        private SecretsManagerCache _secretManagerCache;
        private IConfiguration _configuration;
        public bool IsSecretsActive { get; set; }
        public string AwsAccessKeyId { get; set; }
        public string awsSecretAccessKey { get; set; }
        public string SecretName { get; set; }
        private IConfiguration configurationConnections;

        public ConnectionStringServices(IConfiguration configuration)  // IConfiguration de appsettings.json
        {
            // The local files are loaded before the null check, so the file fallback is configured
            // even when reading the secrets settings fails.
            configurationConnections = LoadConnectionStringConfiguration();

            if (configuration == null)
            {
                throw new InvalidOperationException("IConfiguration não pode ser null"); 
            }

            _configuration = configuration;

            try
            {
                // An unset DOTNET_ENVIRONMENT leaves the secret name without a suffix. For
                // example, a value of "Staging" turns SecretName "X" into "X.Staging".
                string environmentName = string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT")) ? string.Empty : System.Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");

                // Pega a Section de configuração AwsSecrets do appsettings.json
                var awsSettingsSection = configuration.GetSection("AwsSecrets");
                // Se IsSecretsActive for true, o método GetConnectionString recupera a string de conexão do AWS SecretsManager, caso contrário, recupera do arquivo de configuração
                IsSecretsActive = bool.Parse(awsSettingsSection.GetSection("IsSecretsActive").Value);

                // Environment variables take precedence over appsettings values for the AWS
                // credentials.
                AwsAccessKeyId = string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("AWS_ACCESSKEYID")) ?
                                awsSettingsSection.GetSection("AwsAccessKeyId")?.Value :
                                System.Environment.GetEnvironmentVariable("AWS_ACCESSKEYID");

                // awsSecretAccessKey é a senha da conta AWS, pode estar no Environment ou appsettings.json
                awsSecretAccessKey = string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("AWS_SECRETACCESSKEY")) ?
                awsSettingsSection.GetSection("awsSecretAccessKey")?.Value :
                System.Environment.GetEnvironmentVariable("AWS_SECRETACCESSKEY");

                // SecretName é o nome da string uma vez que a conta AWS tem um container particular para string de conexão em cada conta
                SecretName = string.IsNullOrEmpty(environmentName) ?
                                awsSettingsSection.GetSection("SecretName").Value
                                : awsSettingsSection.GetSection("SecretName").Value + "." + environmentName;
            }
            catch
            {
                // Any failure while reading the settings, such as a missing or unparsable
                // IsSecretsActive, turns the secrets lookup off. Every lookup then goes to the
                // local files.
                IsSecretsActive = false;
                AwsAccessKeyId = string.Empty;
            }

            if (IsSecretsActive)
            {
                _secretManagerCache = StartAwsSecretsCache();
            }
        }



        /// <summary>
        /// Obtem a string de conexão do AWS Secrets Manager ou do arquivo de configuração dependendo de IsSecretsActive
        /// </summary>
        /// <param name="alias">Nome do alias da string de conexão informada</param>
        /// <returns></returns>
        public string GetConnectionString(string alias, bool isChatGPT = false)
        {
            string connectionString = string.Empty;

            // Se IsSecretsActive for true, o método GetConnectionString recupera a string de conexão do AWS SecretsManager, caso contrário, recupera do arquivo de configuração
            if (IsSecretsActive)
            {
           
                try
                {
                    // Recupera string de conexão do AWS SecretsManager, se falhar lança exceção para tentar recuperar do arquivo de configuração
                    string secretString = GetAwsSecretsFromCache(); 

                    // Chama método para recuperar a string de conexão com base no alias (conexão com base no parâmetro de inclusão de uma conexão determinada for true).
                    connectionString = GetConnectionStringFromSecrets(secretString, alias, isChatGPT);
                }
                catch (Exception ex)
                {
                
                    // Se falhar grava mensagem, mas continua a execução para recuperar string do arquivo de configuração   
                    Console.WriteLine("(UpdateConnectionString) Erro ao salvar Secrets no connections.json: " + ex.Message);
                }
            }

            // This also runs when the secrets store returned an empty value for the alias, not
            // only when it threw.
            if (string.IsNullOrEmpty(connectionString))
            {
                // Recupera string de conexão no arquivo de configuração se falhar lança erro para nível superior
                try
                {
                    connectionString = GetConnectionStringFromFile(alias);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("(GetConnectionString) Erro ao recuperar a string de conexão: " + ex.Message);
                }
            }

            return connectionString;
        }



        /// <summary>
        /// The client is fixed to the SA East 1 region. Without an access key id it uses the SDK's
        /// default credential chain.
        /// </summary>
        private SecretsManagerCache StartAwsSecretsCache()
        {
            var awsConfig = new AmazonSecretsManagerConfig { RegionEndpoint = RegionEndpoint.SAEast1 };

            IAmazonSecretsManager awsClient;

            if (string.IsNullOrEmpty(AwsAccessKeyId))
            {
                awsClient = new AmazonSecretsManagerClient(awsConfig);
            }
            else
            {
                awsClient = new AmazonSecretsManagerClient(AwsAccessKeyId, awsSecretAccessKey, awsConfig);
            }


            // CacheItemTTL is in milliseconds. 650_000 ms is about 10.8 minutes before a secret is
            // fetched again.
            var awsConfigCache = new SecretCacheConfiguration
            {
                CacheItemTTL = 650_000,
                VersionStage = "AWSCURRENT"
            };

            // Creates the cache at most once. Later calls return the same instance.
            if (_secretManagerCache == null)
                _secretManagerCache = new SecretsManagerCache(awsClient, awsConfigCache);

            return _secretManagerCache;



        }

        /// <summary>
        /// Recupera string de conexão do AWS Secrets Manager a partir do AWS SecretsManger
        /// </summary>
        /// <returns></returns>
        private string GetAwsSecretsFromCache()
        {



            if (_secretManagerCache == null)
                _secretManagerCache = StartAwsSecretsCache();

            // Blocks on the async call, and the cache serves repeated calls within the TTL.
            return _secretManagerCache.GetSecretString(SecretName).Result;
        }

        private string GetConnectionStringFromSecrets(string awsSecretsString, string connectionStringName, bool isChatGPT = false)
        {
            string connectionString = string.Empty;

            try
            {
                // The secret string is parsed as a JSON object, and top-level keys become the
                // aliases.
                var awsSecretsStore = new ConfigurationBuilder()
                .AddJsonStream(new MemoryStream(Encoding.UTF8.GetBytes(awsSecretsString)))
                .Build();



                if (isChatGPT)
                {
                    connectionString = awsSecretsStore.GetSection(connectionStringName).Value;
                }
                else if (!string.IsNullOrEmpty(awsSecretsStore.GetSection(connectionStringName).Value))
                {
                    // Only an alias the secret holds is taken from it, so a missing one falls back
                    // to the local files. The license key is appended directly to the connection
                    // string; a missing license key is concatenated as an empty string.
                    connectionString = awsSecretsStore.GetSection(connectionStringName).Value + awsSecretsStore.GetSection("DevartLicenseKey").Value;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetConnectionStringFromSecrets: " + ex.Message);
            }

            return connectionString;
        }

        /// <summary>
        /// Returns an empty string when the alias is missing or empty. In that case the exception
        /// is logged and not rethrown.
        /// </summary>
        private string GetConnectionStringFromFile(string alias) // connections.Development.json se ambiente Dev;
        {
            string connectionString = string.Empty;
        
            try
            {
                if (string.IsNullOrEmpty(configurationConnections.GetSection(alias).Value)) { throw new Exception("Alias não encontrado"); }
                    
                connectionString = configurationConnections.GetSection(alias).Value + configurationConnections.GetSection("DevartLicenseKey").Value;

            }
            catch (Exception ex)
            {
                Console.WriteLine("GetConnectionStringFromSecrets: " + ex.Message);
            }

            return connectionString;
        }

        private IConfiguration LoadConnectionStringConfiguration()
        {
            // Unlike SecretName, an unset environment falls back to "Development" here.
            string environmentName = string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT")) ? "Development" : System.Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");

            // Both files are optional. The environment-specific file is added last, so its keys
            // override those in connections.json.
            return new ConfigurationBuilder()
                            .SetBasePath(Directory.GetCurrentDirectory())
                            .AddJsonFile("connections.json", optional: true, reloadOnChange: false)
                            .AddJsonFile($"connections.{environmentName}.json", optional: true, reloadOnChange: false)
                            .Build();
        }
    }
}
