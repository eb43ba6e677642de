/*
 * Declares the query engine a provider offers: testing a query and its processing cost, running
 * SQL with filter values into dynamic rows or a DataTable, and shaping results into single- or
 * multi-series chart DTOs.
 */
using Domain.DTO;
using Domain.Notify;
using Domain.Classes;
using System.Data;

namespace Domain.Interfaces
{
    public interface IProviderBuilder
    {
        BuilderResultDTO TestQueryAndProcessingCost(TestQueryAndProcessingCostDTO testQueryValue, int languageId, DataSource dataSource);

        /// <summary>
        /// Messages from the run come back through the out list along with the rows.
        /// </summary>
        IEnumerable<dynamic> ExecuteQuery(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, out List<ProviderMessage> result);

        /// <summary>
        /// dataSource and notificationQueryFilter are optional and default to null.
        /// </summary>
        DataTable ExecuteQueryDataSet(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, out List<ProviderMessage> result, DataSource dataSource = null, List<NotificationQueryFilterDTO> notificationQueryFilter = null);

        IEnumerable<dynamic> PreviewData(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource = null);

        IEnumerable<PresentationChartSingleDataDTO> PresentationSimpleData(string connectionString, string sql,string GrouperField, string ValueField, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource = null);

        /// <summary>
        /// Takes an array of grouper fields, where PresentationSimpleData takes a single one.
        /// </summary>
        IEnumerable<PresentationChartMultiDataDTO> PresentationMultiData(string connectionString, string sql, string[] GrouperField, string ValueField, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource = null);

        BuilderCalculateResultDTO CalculateProcessingCostQuery(BuilderCalculateDTO value, int languageId, DataSource dataSource = null);
    }
}
