/*
 * Adds two integer settings, a cost limit and a warning percentage, to BuilderCalculateDTO.
 */
namespace Domain.DTO
{
    public class TestQueryAndProcessingCostDTO : BuilderCalculateDTO
    {
        public int QueryProcessingCostLimit { get; set; }
        public int QueryCostWarningPercentage { get; set; }
    }
}
