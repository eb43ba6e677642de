// Stand-in for AWSSDK.SecretsManager.Caching (not served): keeps each secret string fetched
// through the real Secrets Manager client for CacheItemTTL milliseconds.
using Amazon.SecretsManager;
using Amazon.SecretsManager.Model;

namespace Amazon.SecretsManager.Extensions.Caching
{
    public class SecretCacheConfiguration
    {
        /// <summary>
        /// In this stub an unset TTL is 0, so every call fetches the secret again; the library's
        /// default TTL is one hour.
        /// </summary>
        public uint CacheItemTTL { get; set; }
        public string VersionStage { get; set; }
    }

    public class SecretsManagerCache
    {
        private readonly IAmazonSecretsManager client;
        private readonly SecretCacheConfiguration configuration;
        private readonly Dictionary<string, (string Value, DateTime Expires)> items = new();

        public SecretsManagerCache(IAmazonSecretsManager client, SecretCacheConfiguration configuration)
        {
            this.client = client;
            this.configuration = configuration;
        }

        public async Task<string> GetSecretString(string secretId)
        {
            lock (items)
            {
                if (items.TryGetValue(secretId, out var item) && item.Expires > DateTime.UtcNow)
                    return item.Value;
            }

            var response = await client.GetSecretValueAsync(new GetSecretValueRequest { SecretId = secretId, VersionStage = configuration.VersionStage });
            lock (items)
            {
                items[secretId] = (response.SecretString, DateTime.UtcNow.AddMilliseconds(configuration.CacheItemTTL));
            }
            return response.SecretString;
        }
    }
}
