/*
 * A flat data-source record with settable members: ids, a name, provider ids, a ProviderWmsAlcis
 * flag, a connection string, an API token URL and credentials.
 */
namespace ProviderApiOnPremisse.Rest.DTO
{
    public class DataSourceDTOViewModel
    {
        public int Id { get; set; }

        public string? Name { get; set; }

        public int ProviderId { get; set; }

        public bool ProviderWmsAlcis { get; set; }

        public string? ConnectionString { get; set; }

        public string? ApiUrlToken { get; set; }

        public string? ApiUsername { get; set; }

        public string? ApiPassword { get; set; }

        public int ProviderOnPremisseId { get; set; }
    }
}
