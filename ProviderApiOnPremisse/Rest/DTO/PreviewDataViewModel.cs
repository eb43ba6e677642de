/*
 * Request body for ExternalApiOnPremisseCall.CallAndReturnPreviewData. It holds a connection
 * string, SQL, optional filter values, the DataSource and a language id, the same members as
 * ExecuteQueryDataSetViewModel but as a separate type.
 */
using System.Collections.Generic;
using Domain.Classes;
using Domain.DTO;

namespace ProviderApiOnPremisse.Rest.DTO
{
    public class PreviewDataViewModel
    {
        public PreviewDataViewModel(string connectionString, string sql, List<FilterValueDTO> filterValue, DataSource dataSource, int idLanguage)
        {
            ConnectionString = connectionString;
            Sql = sql;
            FilterValue = filterValue;
            DataSource = dataSource;
            IdLanguage = idLanguage;
        }

        public string ConnectionString { get; private set; }
        public string Sql { get; private set; }
        public List<FilterValueDTO>? FilterValue { get; private set; }
        public DataSource DataSource { get; private set; }
        public int IdLanguage { get; private set; }
    }
}
