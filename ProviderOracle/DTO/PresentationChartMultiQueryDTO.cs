/*
 * Plain data holder for one named chart entry with a decimal value.
 */
namespace ProviderOracle.DTO
{
    public class PresentationChartMultiQueryDTO
    {
        public string Name { get; set; }
        public string NameData { get; set; }
        public decimal Value { get; set; }
    }
}
