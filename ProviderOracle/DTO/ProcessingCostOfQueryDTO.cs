/*
 * Carries a connection string, its integer query cost and any error text.
 */
namespace ProviderOracle.DTO
{
    public class ProcessingCostOfQueryDTO
    {
        public string ConnectionString { get; set; }
        public int CostOfQuery { get; set; }
        public string Error { get; set; }
    }
}
