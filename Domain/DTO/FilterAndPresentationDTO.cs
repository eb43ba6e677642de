/*
 * Flat row pairing one filter definition with one presentation that uses it, plus the filter's
 * data source id and default value.
 */
namespace Domain.DTO
{
    public class FilterAndPresentationDTO
    {
        public int Id { get; set; }
        public string Label { get; set; }
        public string Alias { get; set; }
        public string DataType { get; set; }
        public int PresentationId { get; set; }
        public string PresentationName { get; set; }
        public string PresentationDescription { get; set; }
        public int DataSourceId { get; set; }
        public string DefaultValue { get; set; }
    }
}
