/*
 * Holds filter values as plain settable properties with no logic. These are a nullable active
 * flag, whose null gives a third, unset state, a data source number, a name, two author id lists,
 * period bounds, three cost flags and tags. Every list starts empty rather than null.
 */
using System.Collections.Generic;

namespace Domain.DTO
{
    public class QueryGridFilterDomainDTO
    {
        public bool? QueryIsActiveStatus { get; set; }
        public int DataSource { get; set; }
        public string QueryName { get; set; }
        public List<int> QueryCreationAuthorUsers { get; set; } = new List<int>();
        public List<int> QueryLastUpdateAuthorUsers { get; set; } = new List<int>();
        /// <summary>
        /// Period bounds are kept as strings, and nothing here parses or checks their format.
        /// </summary>
        public string QueryCreationPeriodStart { get; set; }
        public string QueryCreationPeriodEnd { get; set; }
        public string QueryLastUpdatePeriodStart { get; set; }
        public string QueryLastUpdatePeriodEnd { get; set; }
        public bool QuerySatisfatoryProcessingCost { get; set; }
        public bool QueryHighProcessingCost { get; set; }
        public bool queryExceedsProcessingCostLimit { get; set; }
        public List<string> Tags { get; set; } = new List<string>();
    }
}
