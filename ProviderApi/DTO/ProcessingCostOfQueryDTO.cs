/*
 * Pairs a nullable connection string with an integer cost and a nullable error text.
 */
namespace ProviderApi.DTO
{
    public class ProcessingCostOfQueryDTO
    {
        public string? ConnectionString { get; set; }
        public int CostOfQuery { get; set; }
        public string? Error { get; set; }
    }
}
