/*
 * Pairs two nullable label strings with one decimal value per instance.
 */
namespace ProviderApi.DTO
{
    public class PresentationChartMultiQueryDTO
    {
        public string? Name { get; set; }
        public string? NameData { get; set; }
        public decimal Value { get; set; }
    }
}
