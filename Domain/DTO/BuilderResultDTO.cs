/*
 * Holds a query's field list and result rows, together with provider messages, a processing cost
 * and flags describing how that cost compares with a limit.
 */
using System.Collections.Generic;
using Domain.Notify;

namespace Domain.DTO
{
    public class BuilderResultDTO
    {
        public List<QueryFieldsDTO> QueryFields { get; set; }
        public IEnumerable<object> QueryResult { get; set; }

        public List<ProviderMessage> Messages { get; set; }

        public int ProcessingCostQuery { get; set; }
        
        public int PercentageOfProcessingCostLimit { get; set; }
        public bool IsProcessingCostLimitExceeded { get; set; }
        public bool HasProcessingCostLimitWarning { get; set; }
    }
}
