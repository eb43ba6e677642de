/*
 * Holds a filter's label, alias, data type and default, plus the value supplied for it.
 */
namespace Domain.DTO
{
    public class FilterValueDTO
    {
        public string Label { get; set; }
        public string Alias { get; set; }
        public string DataType { get; set; }
        public string DefaultValue { get; set; }
        public string Value { get; set; }

    }
}
