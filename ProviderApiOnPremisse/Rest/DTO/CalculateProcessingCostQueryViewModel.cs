/*
 * Pairs a BuilderCalculateDTO with a language id and a DataSource, the request body that
 * ExternalApiOnPremisseCall.CallAndReturnCalculateProcessingCostQuery sends.
 */
using Domain.Classes;
using Domain.DTO;

namespace ProviderApiOnPremisse.Rest.DTO
{
    public class CalculateProcessingCostQueryViewModel
    {
        public CalculateProcessingCostQueryViewModel(BuilderCalculateDTO value, int languageId, DataSource dataSource)
        {
            Value = value;
            LanguageId = languageId;
            DataSource = dataSource;
        }

        public BuilderCalculateDTO Value { get; set; }
        public int LanguageId { get; set; }
        public DataSource DataSource { get; set; }
    }
}
