/*
 * Identifies one presentation attached to a grouped filter, together with its data source.
 */
namespace Domain.DTO
{
    public class FilterPresentationDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int DataSourceId { get; set; }
    }
}
