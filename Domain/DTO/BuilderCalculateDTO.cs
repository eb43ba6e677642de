/*
 * Bundles a connection string, SQL text and the filter values to apply when calculating that
 * query.
 */
using System.Collections.Generic;

namespace Domain.DTO
{

    public class BuilderCalculateDTO
    {
        public string ConnectionString { get; set; }
        public string Sql { get; set; }
        public List<FilterValueDTO> FilterValue { get; set; }
    }
}
