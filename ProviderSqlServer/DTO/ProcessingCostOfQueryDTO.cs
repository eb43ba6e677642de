/*
 * Holds a connection string together with an integer query cost and error text.
 */
namespace ProviderSqlServer.DTO
{
    public class ProcessingCostOfQueryDTO
    {
        public string ConnectionString { get; set; }
        public int CostOfQuery { get; set; }
        public string Error { get; set; }
    }
}
