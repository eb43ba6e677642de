namespace Domain.Classes
{
    /// <summary>
    /// A company's data source, with its provider, encrypted connection string and API credentials
    /// used for inserts and updates.
    /// </summary>
    public class DataSource : Entity
    {
        /// <summary>
        /// IdCompany da fonte de dados
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// Name of the data source
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Provider type
        /// </summary>
        public Provider Provider { get; set; }

        /// <summary>
        /// Indicates whether the provider is a software WMSFenleto
        /// </summary>
        public bool ProviderWmsFenleto { get; set; }

        /// <summary>
        /// Connection String of the Data Source gets encrypted at the creation.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Type auth to insert or update fields
        /// 0 = None
        /// 1 = Basic
        /// 2 = Bearer
        /// </summary>
        public int TypeAuth { get; set; }
        /// <summary>
        /// Url token generate for authorize the insert or update fields
        /// </summary>
        public string ApiUrlToken { get; set; }
        /// <summary>
        /// User name for authorize the insert or update fields
        /// </summary>
        public string ApiUsername { get; set; }
        /// <summary>
        /// Password for authorize the insert or update fields
        /// </summary>
        public string ApiPassword { get; set; }
        /// <summary>
        /// 1 = WMS FENLETO
        /// 2 = BIO
        /// 3 = Coleta e Incentivo
        /// </summary>
        public int ProviderOnPremisseId { get; set; }

        /// <summary>
        /// Parameterless constructor; it leaves every property unset.
        /// </summary>
        public DataSource()
        {
        }

        /// <summary>
        /// Construtor used in case of AI system administrator company.
        /// </summary>
        /// <param name="companyid"></param>
        /// <param name="providerId"></param>
        /// <param name="providerWmsFenleto"></param>
        /// <param name="connectionString"></param>
        public DataSource(int companyid, int providerId, bool providerWmsFenleto, string connectionString)
        {
            // Company and Provider are references that carry only their Id; Provider gets a fixed
            // description.
            Company = new Company() { Id = companyid };
            Name = "Database Connection";
            Provider = new Provider() { Id = providerId, Description = "Connection With DB" };
            ProviderWmsFenleto = providerWmsFenleto;
            // The connection string is assigned exactly as received, so the caller must pass it
            // already encrypted for GetConnectionStringDecrypt to work.
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Unlike Company, this does not check for an empty value before decrypting.
        /// </summary>
        public string GetConnectionStringDecrypt()
        {
            return Cryptography.CryptoAndDecrypto.Decrypt(ConnectionString);
        }
    }
}
