/*
 * A named chart series made of name/value points.
 */
using System.Collections.Generic;

namespace Domain.DTO
{
    public class PresentationChartMultiDataDTO
    {
        public string Name { get; set; }
        public List<PresentationChartSingleDataDTO> Series { get; set; }
    }
}
