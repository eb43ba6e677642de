/*
 * Forwards query-builder operations to an on-premises HTTP service. Each method builds an endpoint
 * URL from the data source's ApiUrlToken plus a fixed path, and most of them prepare the SQL text
 * first. The inputs go into a view model, and the method blocks on the matching
 * ExternalApiOnPremisseCall task through .Result. The usual SQL preparation removes every ";" and
 * turns "@" into ":". Where "Subselect" filters are handled, their "OR label IS NULL" clauses are
 * rewritten depending on whether the filter has a value. Failures are handled per method: some add
 * ProviderMessage entries, some log to the console and return null, and some throw.
 */
using Domain.DTO;
using Domain.Interfaces;
using Newtonsoft.Json;
using ProviderApiOnPremisse.Rest;
using ProviderApiOnPremisse.Rest.DTO;
using Domain.Notify;
using Util;
using Domain.Enum;
using System.Data;
using Domain.Classes;

namespace ProviderApiOnPremisse
{
    public class ProviderApiOnPremisse : IProviderBuilder
    {
        /// <summary>
        /// Rewrites testQueryValue.Sql in place, so the caller's object sees the changed SQL.
        /// Example for label X: with a value, "(X = :X OR X IS NULL)" becomes "(X = :X )"; without
        /// one, it becomes "(X = :X OR X IS NOT NULL)". Matching is plain, case-sensitive text, so
        /// the clause must appear with exactly this spacing.
        /// </summary>
        public BuilderResultDTO TestQueryAndProcessingCost(TestQueryAndProcessingCostDTO testQueryValue, int languageId, DataSource dataSource)
        {
            BuilderResultDTO builderResultDTO = new BuilderResultDTO();
            builderResultDTO.QueryFields = new List<QueryFieldsDTO>();
            builderResultDTO.Messages = new List<ProviderMessage>();
            // Evaluated before the try block, so a null dataSource throws a NullReferenceException
            // to the caller instead of becoming a message.
            string url = dataSource.ApiUrlToken + "/test-query-and-processing-cost";

            // This pass removes each answered subselect's "OR label IS NULL"; the next pass
            // rewrites the clause of each empty one.
            foreach (FilterValueDTO filter in testQueryValue.FilterValue)
            {
                if (filter.DataType.Equals("Subselect") && !String.IsNullOrEmpty(filter.Value))  // atualiza a SQL e proibe a coluna ser NULL e retira o OR
                {
                    testQueryValue.Sql = testQueryValue.Sql.Replace("OR " + filter.Label + " IS NULL", "");
                }
            }

            // Each empty subselect filter turns only its own "OR label IS NULL" into "OR label IS
            // NOT NULL"; other null checks in the SQL stay as written.
            foreach (FilterValueDTO filter in testQueryValue.FilterValue)
            {
                if (filter.DataType.Equals("Subselect") && String.IsNullOrEmpty(filter.Value))
                {
                    testQueryValue.Sql = testQueryValue.Sql.Replace("OR " + filter.Label + " IS NULL", "OR " + filter.Label + " IS NOT NULL"); // se o usuário não enviar o valor, remove a comparação
                }
            }
            testQueryValue.Sql = testQueryValue.Sql.Replace(";", String.Empty); // Possível trave de segurança, pois obriga travar a sql para ser somente uma select
            testQueryValue.Sql = testQueryValue.Sql.Replace("@", ":"); // a origem usa @, oracle usa :


            var viewModel = new TestQueryAndProcessingCostViewModel(testQueryValue, dataSource, languageId);
            try
            {
                // On success the service's DTO replaces the one built above, so the empty lists
                // prepared there are only returned on failure. .Result wraps a faulted task's
                // exception in an AggregateException, and that is what the catch receives.
                builderResultDTO = ExternalApiOnPremisseCall.CallAndReturnDataTestQueryAndProcessingCost(url, viewModel).Result;
            }
            catch (Exception e)
            {
                // The message joins a translated prefix, a fixed untranslated tag and the
                // exception text.
                builderResultDTO.Messages.Add(new ProviderMessage(ProviderMessageType.Error, TranslateMessages.Translate("Erro ao executar a chamada API: ", languageId) + "Erro Api OnPremisse TestQueryAndProcessingCost" + e.Message)); 
                Console.WriteLine("ProviderBuilder: Erro na chamada API:  " + e.Message);
            }
            return builderResultDTO;
        }


        /// <summary>
        /// This form carries no data source, so there is no service address to call: after the
        /// input checks it reports that the on-premises service needs one and returns null.
        /// </summary>
        public IEnumerable<dynamic> ExecuteQuery(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, out List<ProviderMessage> result)
        {
            result = new List<ProviderMessage>();
            if (!CheckInput(connectionString, ref sql, languageId, result))
            {
                return null;
            }

            result.Add(new ProviderMessage(ProviderMessageType.Error, TranslateMessages.Translate("Erro ao executar a chamada API: ", languageId) + "Erro Api OnPremisse ExecuteQuery: DataSource não informado"));
            return null;
        }

        /// <summary>
        /// The input checks of both execute forms; false when result holds an error.
        /// </summary>
        private static bool CheckInput(string connectionString, ref string sql, int languageId, List<ProviderMessage> result)
        {
            // sql is passed by ref, so this normalization also reaches the calling method's
            // variable. A null sql throws here, which means only an empty one reaches the check
            // below.
            sql = sql.Replace(";", String.Empty); // Possível trave de segurança, pois obriga travar a sql para ser somente uma select
            sql = sql.Replace("@", ":"); // a origem usa @, oracle usa :

            if (string.IsNullOrEmpty(connectionString))
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, TranslateMessages.Translate("String de conexão não pode ser nulo", languageId)));
            }
            if (string.IsNullOrEmpty(sql))
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, TranslateMessages.Translate("SQL não pode ser nulo", languageId)));
            }
            // Both presence checks run before this return, so one call can report the connection
            // error and the SQL error together.
            if (result.Count > 0)
            {
                return false;
            }

            // Runs only when both inputs are present. The validator's message is added as it is
            // returned, without translation.
            if (!QueryCheck.ValidQuery(sql, out string Message))
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the inputs, then applies notification values onto the filters, then posts to the
        /// service. It returns the service's DataTable, or null with an error in result.
        /// </summary>
        public System.Data.DataTable ExecuteQueryDataSet(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, out List<ProviderMessage> result, DataSource dataSource, List<NotificationQueryFilterDTO>? listNotificationQueryFilter = null)
        {
            result = new List<ProviderMessage>();

            // Computed before CheckInput, so a null dataSource throws before any input check is
            // reported.
            string url = dataSource.ApiUrlToken + "/execute-query-dataset";

            if (!CheckInput(connectionString, ref sql, languageId, result))
            {
                return null;
            }

            // Overwrites Value on the caller's own filter objects whenever a filter Alias equals a
            // notification Key. The inner loop does not stop at a match, so the last match wins.
            // Example: alias "dt" with notifications ("dt","1") and ("dt","2") ends with Value
            // "2".
            if (listNotificationQueryFilter != null)
            {
                foreach (FilterValueDTO filter in filterValue)
                {
                    foreach (NotificationQueryFilterDTO notification in listNotificationQueryFilter)
                    {
                        if (filter.Alias.Equals(notification.Key))
                        {
                            filter.Value = notification.Value;
                        }
                    }
                }
            }

            try
            {
                var viewModel = new ExecuteQueryDataSetViewModel(connectionString, sql, filterValue, dataSource, languageId);
                return ExternalApiOnPremisseCall.CallAndReturnDataExecuteQueryDataSet(url, viewModel).Result;
            }
            catch (Exception e)
            {
                // Call failures are turned into a translated message plus the exception text, and
                // the method falls through to return null.
                result.Add(new ProviderMessage(ProviderMessageType.Error, TranslateMessages.Translate("Erro ao executar o SQL enviado: ", languageId) + e.Message));
                Console.WriteLine("ProviderBuilderOnPremisse: Erro ao executar SQL:  " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Checks no connection string and does no subselect rewriting. An invalid query throws an
        /// InvalidOperationException before the try, so it reaches the caller. A failed service
        /// call is only logged and yields null.
        /// </summary>
        public IEnumerable<object> PreviewData(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource)
        {
            sql = sql.Replace(";", String.Empty); // Possível trave de segurança, pois obriga travar a sql para ser somente uma select
            sql = sql.Replace("@", ":"); // a origem usa @, oracle usa :

            string url = dataSource.ApiUrlToken + "/preview-data";

            if (!QueryCheck.ValidQuery(sql, out string Message))
                throw new InvalidOperationException(Message);

            try
            {
                var viewModel = new PreviewDataViewModel(connectionString, sql, filterValue, dataSource, languageId);
                return ExternalApiOnPremisseCall.CallAndReturnPreviewData(url, viewModel).Result;
            }
            catch (Exception e)
            {
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Applies the same two-pass subselect rewrite to a local copy of sql. Here no ";" removal
        /// or "@" replacement takes place before the SQL is sent.
        /// </summary>
        public IEnumerable<PresentationChartSingleDataDTO> PresentationSimpleData(string connectionString, string sql, string GrouperField, string ValueField, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource)
        {
            string url = dataSource.ApiUrlToken + "/preview-chart-single-data";

            foreach (FilterValueDTO filter in filterValue)
            {
                if (filter.DataType.Equals("Subselect") && !String.IsNullOrEmpty(filter.Value))  // atualiza a SQL e proibe a coluna ser NULL e retira o OR
                {
                    sql = sql.Replace("OR " + filter.Label + " IS NULL", "");
                }
            }

            foreach (FilterValueDTO filter in filterValue)
            {
                if (filter.DataType.Equals("Subselect") && String.IsNullOrEmpty(filter.Value))
                {
                    sql = sql.Replace("OR " + filter.Label + " IS NULL", "OR " + filter.Label + " IS NOT NULL"); // se o usuário não enviar o valor, remove a comparação
                }
            }

            // The field names are checked against the already rewritten SQL, and this happens
            // before validation, so the protected-name check below sees the repaired ValueField.
            GrouperField = QueryFix.CheckeAndRepairSqlParamName(sql, GrouperField);
            ValueField = QueryFix.CheckeAndRepairSqlParamName(sql, ValueField);

            if (!QueryCheck.ValidQuery(sql, out string Message))
                throw new InvalidOperationException(Message);
            // A ValueField that QueryCheck treats as protected is rejected. The translated prompt
            // plus the field name asks the user to name that column in the query.
            if (QueryCheck.IsProtectedColunmName(ValueField))
                throw new ArgumentException(TranslateMessages.Translate("Por favor, na sua Query, é obrigatório nomear a coluna:", languageId) + " " + ValueField);

            try
            {
                var viewModel = new PresentationSimpleDataViewModel(connectionString, sql, GrouperField, ValueField, filterValue, dataSource, languageId);
                return ExternalApiOnPremisseCall.CallAndReturnPresentationSimpleData(url, viewModel).Result;
            }
            catch (Exception e)
            {
                Console.WriteLine("PreviewChart ApiOnPremisse: Erro ao executar SQL:  " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Follows the same steps as PresentationSimpleData, but over several grouper fields.
        /// </summary>
        public IEnumerable<PresentationChartMultiDataDTO> PresentationMultiData(string connectionString, string sql, string[] GrouperField, string ValueField, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource)
        {
            string url = dataSource.ApiUrlToken + "/preview-chart-multi-data";

            foreach (FilterValueDTO filter in filterValue)
            {
                if (filter.DataType.Equals("Subselect") && !String.IsNullOrEmpty(filter.Value))  // atualiza a SQL e proibe a coluna ser NULL e retira o OR
                {
                    sql = sql.Replace("OR " + filter.Label + " IS NULL", "");
                }
            }

            foreach (FilterValueDTO filter in filterValue)
            {
                if (filter.DataType.Equals("Subselect") && String.IsNullOrEmpty(filter.Value))
                {
                    sql = sql.Replace("OR " + filter.Label + " IS NULL", "OR " + filter.Label + " IS NOT NULL"); // se o usuário não enviar o valor, remove a comparação
                }
            }

            ValueField = QueryFix.CheckeAndRepairSqlParamName(sql, ValueField);
            for (int i = 0; i < GrouperField.Count(); i++)
            {
                // Writes each repaired name back into the caller's array, so the caller sees the
                // changed grouper names.
                GrouperField[i] = QueryFix.CheckeAndRepairSqlParamName(sql, GrouperField[i]);
            }


            if (!QueryCheck.ValidQuery(sql, out string Message))
                throw new InvalidOperationException(Message);
            if (QueryCheck.IsProtectedColunmName(ValueField))
                throw new ArgumentException(TranslateMessages.Translate("Por favor, na sua Query, é obrigatório nomear a coluna:", languageId) + " " + ValueField);

            try
            {
                var viewModel = new PresentationMultiDataViewModel(connectionString, sql, GrouperField, ValueField, filterValue, dataSource, languageId);
                return ExternalApiOnPremisseCall.CallAndReturnPresentationMultiData(url, viewModel).Result;
            }
            catch (Exception e)
            {
                Console.WriteLine("PresentationMultiData: Erro ao executar SQL:  " + e.Message);
                // Unlike the single-series form, a failed call is rethrown as an
                // InvalidOperationException with a translated prefix, so this method never returns
                // null from here.
                throw new InvalidOperationException(TranslateMessages.Translate("Erro ao executar o SQL enviado: ", languageId) + e.Message);
            }
        }

        /// <summary>
        /// Performs no SQL preparation. It returns the service's DTO, or on any failure a new DTO
        /// whose only message is the exception text.
        /// </summary>
        public BuilderCalculateResultDTO CalculateProcessingCostQuery(BuilderCalculateDTO value, int languageId, DataSource dataSource)
        {
            BuilderCalculateResultDTO result = new BuilderCalculateResultDTO();
            result.Messages = new List<ProviderMessage>();

            string url = dataSource.ApiUrlToken + "/calculate-processing-cost-query";
            try
            {
                var viewModel = new CalculateProcessingCostQueryViewModel(value, languageId, dataSource);
                return ExternalApiOnPremisseCall.CallAndReturnCalculateProcessingCostQuery(url, viewModel).Result;
            }
            catch (Exception ex)
            {
                result.Messages.Add(new ProviderMessage(ProviderMessageType.Error, ex.Message));
                return result;
            }
        }
    }
}
