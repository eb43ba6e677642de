/*
 * Carries the provider messages and the processing cost computed for a query.
 */
using Domain.Notify;
using System.Collections.Generic;

namespace Domain.DTO
{
    public class BuilderCalculateResultDTO
    {
        public List<ProviderMessage> Messages { get; set; }
        public int ProcessingCostQuery { get; set; }
    }
}
