/*
 * Request body for ExternalApiOnPremisseCall.CallAndReturnDataTestQueryAndProcessingCost, wrapping
 * a TestQueryAndProcessingCostDTO with the DataSource and a language id; only the constructor sets
 * them.
 */
using Domain.Classes;
using Domain.DTO;

namespace ProviderApiOnPremisse.Rest.DTO
{
    public class TestQueryAndProcessingCostViewModel
    {
        public TestQueryAndProcessingCostViewModel(TestQueryAndProcessingCostDTO testQueryValue, DataSource dataSource, int idLanguage)
        {
            TestQueryValue = testQueryValue;
            DataSource = dataSource;
            IdLanguage = idLanguage;
        }

        public TestQueryAndProcessingCostDTO TestQueryValue { get; private set; }
        public DataSource DataSource { get; private set; }
        public int IdLanguage { get; private set; }
    }
}
