/*
 * Describes one filter shown once, with the presentations that share it;
 * SlideshowServices.GetFilters builds these from flat filter rows.
 */
using System.Collections.Generic;

namespace Domain.DTO
{
    public class DashboardFiltersGroupDTO
    {
        public string Label { get; set; }
        public string Alias { get; set; }
        public string DataType { get; set; }
        public string DefaultValue { get; set; }
        public int DataSourceId { get; set; }
        public List<FilterPresentationDTO> Presentations { get; set; }

    }
}
