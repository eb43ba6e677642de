/*
 * Request body for ExternalApiOnPremisseCall.CallAndReturnPresentationSimpleData, whose reply is
 * read as PresentationChartSingleDataDTO items. It carries SQL with its connection string, one
 * grouper field name with one value field, filter values, the DataSource and a language id.
 */
using System.Collections.Generic;
using Domain.Classes;
using Domain.DTO;

namespace ProviderApiOnPremisse.Rest.DTO
{
    public class PresentationSimpleDataViewModel
    {
        public PresentationSimpleDataViewModel(string connectionString, string sql, string grouperField, string valueField, List<FilterValueDTO> filterValue, DataSource dataSource, int idLanguage)
        {
            ConnectionString = connectionString;
            Sql = sql;
            GrouperField = grouperField;
            ValueField = valueField;
            FilterValue = filterValue;
            DataSource = dataSource;
            IdLanguage = idLanguage;
        }

        public string ConnectionString { get; private set; }
        public string Sql { get; private set; }
        public string GrouperField { get; private set; }
        public string ValueField { get; private set; }
        /// <summary>
        /// Declared non-nullable here, unlike the other request models, though the constructor
        /// stores whatever list it receives.
        /// </summary>
        public List<FilterValueDTO> FilterValue { get; private set; }
        public DataSource DataSource { get; private set; }

        public int IdLanguage { get; private set; }
    }
}
