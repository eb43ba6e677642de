namespace ProviderSqlServer.DTO
{
    /// <summary>
    /// One chart point: Name is the series, NameData the point's name, Value the plotted number.
    /// </summary>
    public class PresentationChartMultiQueryDTO
    {
        public string Name { get; set; }
        public string NameData { get; set; }
        public decimal Value { get; set; }
    }
}
