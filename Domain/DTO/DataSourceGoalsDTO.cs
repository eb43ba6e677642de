/*
 * Summarises a data source: its id, name, provider name and a provider flag.
 */
namespace Domain.DTO
{
    public class DataSourceGoalsDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ProviderName { get; set; }
        public bool ProviderWmsAlcis { get; set; }
    }
}
