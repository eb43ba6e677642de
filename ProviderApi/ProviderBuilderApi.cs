/*
 * Runs user-supplied SQL over a SqlConnection, or fetches rows from an external HTTP call, and
 * shapes the results for query builders, previews, tables and charts. It can also estimate a
 * query's cost from an execution plan. Each public method that runs SQL over a SqlConnection first
 * removes semicolons, rewrites '@' to ':' and passes the text through QueryCheck.ValidQuery.
 * Filter values reach the database through two parallel converters: getParamsToDapperQuery for
 * Dapper calls and addParamsSqlQuery for SqlCommand. Errors come back as ProviderMessage entries
 * or as thrown exceptions, depending on the method, and every call opens and disposes its own
 * connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Domain.DTO;
using Domain.Notify;
using Domain.Interfaces;
using Util;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;

namespace ProviderApi
{
    /// <summary>
    /// Class to Provider Builder to Trazendo e Análise Avançada
    /// </summary>
    public class ProviderBuilderApi : IProviderBuilder
    {
        /// <summary>
        /// Treats ConnectionString plus Sql as a URL and fetches rows from the external API. Column
        /// names and types are inferred from the first row only. Any failure becomes an Error
        /// message on the result rather than an exception.
        /// </summary>
        public BuilderResultDTO TestQueryAndProcessingCost(TestQueryAndProcessingCostDTO testQueryValue, int languageId, Domain.Classes.DataSource ds)
        {
            // The lists are created up front so that callers can read them even when the API call
            // fails.
            var builderResult = new BuilderResultDTO();
            builderResult.QueryFields = new List<QueryFieldsDTO>();
            builderResult.Messages = new List<ProviderMessage>();

            // The two strings are joined with no separator, so ConnectionString must already end
            // where the Sql part begins.
            string url = testQueryValue.ConnectionString + testQueryValue.Sql;
            try
            {

                // .Result blocks until the asynchronous call finishes. A fault surfaces here
                // wrapped in an AggregateException and lands in the catch below.
                var result = ExternalApiCall.CallAndReturnData(url, null, ds).Result;
                builderResult.QueryResult = result;
                // The result is materialized once so the first row can be indexed; QueryResult
                // still holds the sequence as returned.
                var resultList = result.ToList();

                if (resultList.Count() > 0)
                {
                    // Each row enumerates as name/value pairs and only the first row is inspected.
                    // A column that is null in that row is typed as OBJECT, and a column missing
                    // from it is not listed.
                    foreach (var row in resultList[0])
                    {
                        var colName = row.Key;
                        // The type name is upper-cased and stripped of its namespace. A
                        // System.Int32 value gives "INT32", a System.DateTime value gives
                        // "DATETIME" and a null gives "OBJECT".
                        var colType = (row.Value?.GetType() ?? typeof(object)).ToString().ToUpper().Replace("SYSTEM.", string.Empty);


                        // A name already recorded is skipped, so a repeated key keeps the type of
                        // its first occurrence.
                        if (builderResult.QueryFields.Where(c => c.ColumnName == colName).FirstOrDefault() == null)
                        {
                            builderResult.QueryFields.Add(new QueryFieldsDTO()
                            {
                                ColumnName = colName,
                                DataType = colType
                            });
                            Console.WriteLine(colName + " | " + colType);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the prefix is translated; the exception text is appended as it is.
                builderResult.Messages.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, TranslateMessages.Translate("Erro ao executar a chamada API: ", languageId) + ex.Message));
                Console.WriteLine("ProviderBuilder: Erro na chamada API:  " + ex.Message);
            }

            return builderResult;
        }

        /// <summary>
        /// Metodo que verifica os parametros, retorna o custo da query e atualiza o objeto BuilderCalculateDTO
        /// </summary>
        /// <param name="builderCalculate"></param>
        /// <param name="languageId"></param>
        /// <returns></returns>
        public BuilderCalculateResultDTO CalculateProcessingCostQuery(BuilderCalculateDTO builderCalculate, int languageId, Domain.Classes.DataSource dataSource)
        {
            var builderResult = new BuilderCalculateResultDTO();
            builderResult.Messages = new List<ProviderMessage>();

            // Semicolons are removed and '@' markers become ':' before validation, so the checks
            // and the cost query both see the rewritten text. The caller's DTO keeps this
            // rewritten Sql.
            builderCalculate.Sql = builderCalculate.Sql?.Replace(";", string.Empty);
            builderCalculate.Sql = builderCalculate.Sql?.Replace("@", ":");

            try
            {
                // Validation throws on the first failure, so only one message is reported. The
                // checks run in order: connection string, then empty SQL, then QueryCheck.
                CheckSqlAndConnectionString(builderCalculate.Sql, builderCalculate.ConnectionString, languageId);

            }
            catch (Exception ex)
            {
                builderResult.Messages.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, ex.Message));
                return builderResult;
            }

            // This step is reached only after validation passes. If the cost lookup fails, it adds
            // its own Error message and leaves ProcessingCostQuery unset.
            ProcessingCostOfQueryAndUpdateBuilderCalculate(builderCalculate, builderResult, languageId);


            return builderResult;
        }


        /// <summary>
        /// Throws InvalidOperationException with a translated message for an empty connection
        /// string or empty SQL. A query rejected by QueryCheck throws with QueryCheck's own
        /// message. Returns true only when every check passes.
        /// </summary>
        private bool CheckSqlAndConnectionString(string sql, string connectionString, int languageId)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new InvalidOperationException(TranslateMessages.Translate("String de conexão não pode ser nulo", languageId));

            }

            if (string.IsNullOrEmpty(sql))
            {
                throw new InvalidOperationException(TranslateMessages.Translate("SQL não pode ser nulo", languageId));

            }


            string message;
            if (!QueryCheck.ValidQuery(sql, out message))
            {
                throw new InvalidOperationException(message);

            }
            return true;
        }


        /// <summary>
        /// Método que executa a SQL informada e retorna os dados em Json
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public IEnumerable<dynamic> ExecuteQuery(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, out List<ProviderMessage> result)
        {
            // The out list is always assigned, so callers can inspect it even when the method
            // returns null.
            result = new List<ProviderMessage>();

            sql = sql?.Replace(";", string.Empty);
            sql = sql?.Replace("@", ":");

            // Both emptiness checks run before returning, so a call missing both values gets two
            // messages.
            if (string.IsNullOrEmpty(connectionString))
            {
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, TranslateMessages.Translate("String de conexão não pode ser nulo", languageId)));

            }

            if (string.IsNullOrEmpty(sql))
            {
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, TranslateMessages.Translate("SQL não pode ser nulo", languageId)));

            }

            // A null return signals failure; the reason is in result.
            if (result.Count > 0)
                return null;


            string message;
            if (!QueryCheck.ValidQuery(sql, out message))
            {
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, message));
                return null;

            }

            try
            {
                using (var sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.Open();

                    List<dynamic> data;
                    // A null filter list skips parameter building, which would otherwise throw at
                    // the foreach in getParamsToDapperQuery.
                    if (filterValue == null)
                    {
                        data = sqlConnection.Query(sql).ToList();
                    }
                    else
                    {
                        // Conversion errors are thrown as ArgumentException inside the try, so
                        // they end up as a message here instead of propagating.
                        data = sqlConnection.Query(sql, getParamsToDapperQuery(filterValue)).ToList();
                    }

                    sqlConnection.Close();

                    return data;
                }
            }
            catch (Exception ex)
            {
                // Unlike the validation messages, this prefix is not passed through
                // TranslateMessages.
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, "Erro ao executar o SQL enviado: " + ex.Message));
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + ex.Message);
            }

            return null;

        }

        /// <summary>
        /// Método que executa a SQL informada e retorna os dados em DataSet
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable ExecuteQueryDataSet(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, out List<ProviderMessage> result, Domain.Classes.DataSource dataSource = null, List<NotificationQueryFilterDTO> listNotificationQueryFilter = null)
        {
            // Follows the same validation sequence as ExecuteQuery. result is always assigned, and
            // null is returned on any failure.
            result = new List<ProviderMessage>();

            sql = sql?.Replace(";", string.Empty);
            sql = sql?.Replace("@", ":");

            if (string.IsNullOrEmpty(connectionString))
            {
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, TranslateMessages.Translate("String de conexão não pode ser nulo", languageId)));

            }

            if (string.IsNullOrEmpty(sql))
            {
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, TranslateMessages.Translate("SQL não pode ser nulo", languageId)));

            }

            if (result.Count > 0)
                return null;


            string message;
            if (!QueryCheck.ValidQuery(sql, out message))
            {
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, message));
                return null;
            }

            // Notification filters override filter values whose Alias matches their Key, before
            // any parameters are built. When several entries share a Key, the last one wins. The
            // FilterValueDTO objects are changed in place, so the caller's list carries the
            // overridden values afterwards.
            if (listNotificationQueryFilter != null && filterValue != null)
            {
                foreach (FilterValueDTO filterValueDTO in filterValue)
                {
                    foreach (NotificationQueryFilterDTO notificationQueryFilterDTO in listNotificationQueryFilter)
                    {
                        if (filterValueDTO.Alias.Equals(notificationQueryFilterDTO.Key))
                        {
                            filterValueDTO.Value = notificationQueryFilterDTO.Value;
                        }
                    }
                }
            }

            try
            {
                using (var sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = sqlConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.CommandType = CommandType.Text;

                    DataTable dt = new DataTable();

                    // The adapter keeps a reference to cmd, so parameters added after it is
                    // created are still used by Fill.
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);

                    // A conversion failure throws ArgumentException here, which the catch turns
                    // into a message.
                    if (filterValue != null)
                    {
                        addParamsSqlQuery(filterValue, cmd);
                    }

                    // Fill runs on the already open connection and loads every returned row and
                    // column into dt.
                    adapter.Fill(dt);

                    sqlConnection.Close();

                    return dt;
                }
            }
            catch (Exception ex)
            {
                // Here the prefix is translated, unlike the matching message in ExecuteQuery.
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, TranslateMessages.Translate("Erro ao executar o SQL enviado: ", languageId) + ex.Message));
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + ex.Message);
            }

            return null;

        }

        /// <summary>
        /// Runs the SQL with Dapper for a preview. Validation failures throw
        /// InvalidOperationException to the caller. Connection, query and parameter errors are only
        /// logged, and the method returns null. A null sql throws NullReferenceException at the
        /// first Replace.
        /// </summary>
        public IEnumerable<dynamic> PreviewData(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, Domain.Classes.DataSource dataSource = null)
        {
            sql = sql.Replace(";", string.Empty);
            sql = sql.Replace("@", ":");

            string message;
            if (!QueryCheck.ValidQuery(sql, out message))
            {
                throw new InvalidOperationException(message);
            }

            try
            {

                using (var sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.Open();

                    // filterValue is passed on without a null check. A null list throws inside
                    // getParamsToDapperQuery, and the method then returns null.
                    var data = sqlConnection.Query(sql, getParamsToDapperQuery(filterValue)).ToList(); ;

                    sqlConnection.Close();

                    return data;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + ex.Message);
            }

            return null;

        }

        /// <summary>
        /// Método que executa a SQL Informada e retorna os dados no formato Serie
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="sql"></param>
        /// <param name="GrouperField"></param>
        /// <param name="ValueField"></param>
        /// <returns></returns>

        public IEnumerable<PresentationChartSingleDataDTO> PresentationSimpleData(string connectionString, string sql, string GrouperField, string ValueField, List<FilterValueDTO> filterValue, int languageId, Domain.Classes.DataSource dataSource = null)
        {
            // The SQL is rewritten before the field names are repaired, so QueryFix sees the ':'
            // form.
            sql = sql.Replace(";", string.Empty);
            sql = sql.Replace("@", ":");
            GrouperField = QueryFix.CheckeAndRepairSqlParamName(sql, GrouperField);
            ValueField = QueryFix.CheckeAndRepairSqlParamName(sql, ValueField);

            string message;
            if (!QueryCheck.ValidQuery(sql, out message))
            {
                throw new InvalidOperationException(message);
            }

            // A value column flagged by IsProtectedColunmName is rejected with a request to name
            // the column, since SUM() is applied to it by name.
            if (QueryCheck.IsProtectedColunmName(ValueField))
            {
                throw new ArgumentException(TranslateMessages.Translate("Por favor, na sua Query, é obrigatório nomear a coluna:", languageId) + " " + ValueField);
            }

            // Wraps the user query as a derived table and sums ValueField per GrouperField. The
            // columns are aliased as name and value so Dapper can map them onto
            // PresentationChartSingleDataDTO. Example: sql "select region, amount from sales" with
            // fields "region" and "amount" gives select region as name, SUM(amount) as value from
            // (select region, amount from sales) data group by region.
            string sqlfinal = $"select {GrouperField} as name, SUM({ValueField}) as value \r\n                               from ({sql}) data \r\n                               group by {GrouperField} ";

            // The field names are interpolated straight into the text, so the combined query is
            // checked as well.
            if (!QueryCheck.ValidQuery(sqlfinal, out message))
            {
                throw new InvalidOperationException(message);
            }



            // There is no try block here, so connection, query and parameter errors all propagate
            // to the caller.
            using (var sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();

                var data = sqlConnection.Query<PresentationChartSingleDataDTO>(sqlfinal, getParamsToDapperQuery(filterValue)).ToList();
                sqlConnection.Close();

                return data;
            }

        }

        /// <summary>
        /// Método que executa a SQL Informada e retorna os dados no formato Multi-Serie
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="sql"></param>
        /// <param name="GrouperField"></param>
        /// <param name="ValueField"></param>
        /// <returns></returns>
        public IEnumerable<PresentationChartMultiDataDTO> PresentationMultiData(string connectionString, string sql, string[] GrouperField, string ValueField, List<FilterValueDTO> filterValue, int languageId, Domain.Classes.DataSource dataSource = null)
        {
            sql = sql.Replace(";", string.Empty);
            sql = sql.Replace("@", ":");
            // ValueField and each grouping name are repaired against the rewritten SQL. The loop
            // writes the repaired names back into the caller's GrouperField array.
            ValueField = QueryFix.CheckeAndRepairSqlParamName(sql, ValueField);

            for (int i = 0; i < GrouperField.Count(); i++)
            {
                GrouperField[i] = QueryFix.CheckeAndRepairSqlParamName(sql, GrouperField[i]);
            }

            string message;
            if (!QueryCheck.ValidQuery(sql, out message))
            {
                throw new InvalidOperationException(message);
            }

            if (QueryCheck.IsProtectedColunmName(ValueField))
            {
                throw new ArgumentException(TranslateMessages.Translate("Por favor, na sua Query, é obrigatório nomear a coluna:", languageId) + " " + ValueField);
            }

            // Only GrouperField[0] and [1] are used. With fewer than two entries an
            // IndexOutOfRangeException is thrown before the try; extra entries are repaired but
            // ignored. The first entry becomes name (the series) and the second becomes namedata
            // (the point label).
            var sqlfinal = $"select {GrouperField[0]} as name, {GrouperField[1]} as namedata, SUM({ValueField}) as value\r\n                               from ({sql}) data \r\n                               group by {GrouperField[0]},\r\n                                        {GrouperField[1]} ";

            if (!QueryCheck.ValidQuery(sqlfinal, out message))
            {
                throw new InvalidOperationException(message);
            }

            try
            {
                using (var sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.Open();

                    // Rows map onto PresentationChartMultiQueryDTO through the name, namedata and
                    // value aliases.
                    var data = sqlConnection.Query<DTO.PresentationChartMultiQueryDTO>(sqlfinal, getParamsToDapperQuery(filterValue)).ToList(); ;
                    sqlConnection.Close();

                    // Groups the flat rows by series name. LINQ grouping keeps keys in
                    // first-appearance order and rows in query order. Example: rows (North, A,
                    // 10), (North, B, 5), (South, A, 7) become North with points A:10 and B:5, and
                    // South with A:7.
                    var series = from serie in data
                                 group serie by serie.Name into seriesGrupo
                                 select seriesGrupo;

                    List < PresentationChartMultiDataDTO > resultData = new List<PresentationChartMultiDataDTO>();

                    foreach (var item in series)
                    {
                        var seria = new List<PresentationChartSingleDataDTO>();
                        foreach (var serie in item)
                        {
                            var ser = new PresentationChartSingleDataDTO()
                            {
                                Name = serie.NameData,
                                Value = serie.Value
                            };
                            seria.Add(ser);
                        }
                        var newResultData = new PresentationChartMultiDataDTO()
                        {
                            Name = item.Key,
                            Series = seria

                        };
                        resultData.Add(newResultData);
                    }
                    
                    
                    return resultData;
                }
            }
            catch (Exception ex)
            {
                // Only errors raised inside the try are caught here; the method then returns null.
                Console.WriteLine("PresentationMultiData: Erro ao executar SQL:  " + ex.Message);
            }

            return null;
        }

        private Dictionary<string, dynamic> getParamsToDapperQuery(List<FilterValueDTO> filterValue)
        {
            Dictionary<string, dynamic> result = new Dictionary<string, dynamic>();

            foreach (var filter in filterValue)
            {
                try
                {

                    // int, decimal and DateTime parsing uses the current thread culture, so number
                    // and date text must match that culture's format.
                    switch (filter.DataType.ToLower())
                    {
                        case "string":
                            result.Add(filter.Label.Replace("@", String.Empty), string.IsNullOrEmpty(filter.Value) ? filter.DefaultValue : filter.Value);

                            break;

                        case "integer":
                            result.Add(filter.Label.Replace("@", String.Empty), string.IsNullOrEmpty(filter.Value) ? int.Parse(filter.DefaultValue) : int.Parse(filter.Value));
                            break;
                        case "date":
                            // "date" drops the time part through .Date, while "datetime" keeps it.
                            result.Add(filter.Label.Replace("@", String.Empty), string.IsNullOrEmpty(filter.Value) ? DateTime.Parse(filter.DefaultValue).Date : DateTime.Parse(filter.Value).Date);
                            break;
                        case "datetime":
                            result.Add(filter.Label.Replace("@", String.Empty), string.IsNullOrEmpty(filter.Value) ? DateTime.Parse(filter.DefaultValue) : DateTime.Parse(filter.Value));
                            break;
                        case "currentdatetime":
                            // Ignores both Value and DefaultValue and sends the local time at the
                            // moment the parameters are built.
                            result.Add(filter.Label.Replace("@", String.Empty), DateTime.Now);
                            break;

                        case "decimal":
                            result.Add(filter.Label.Replace("@", String.Empty), string.IsNullOrEmpty(filter.Value) ? decimal.Parse(filter.DefaultValue) : decimal.Parse(filter.Value));
                            break;

                        // Unknown types are passed as the raw string, the same as "string".
                        default:
                            result.Add(filter.Label.Replace("@", String.Empty), string.IsNullOrEmpty(filter.Value) ? filter.DefaultValue : filter.Value);
                            break;

                    }


                    Console.WriteLine("Add.Params: " + filter.DataType + "|" + filter.Label + "|" + filter.DefaultValue + "|" + filter.Value);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Erro ProviderApi.getParams: " + ex.Message);
                    // The original exception is not kept as InnerException; only its message is
                    // appended.
                    throw new ArgumentException($"Erro encontrado no parâmetro: {filter.Alias} | {filter.Label} do tipo {filter.DataType} com valor {filter.Value}: " + ex.Message);
                }
            }

            return result;
        }


        /// <summary>
        /// Applies the same conversion rules as getParamsToDapperQuery but adds each value through
        /// AddWithValue, which infers the SQL type from the converted value. A null list throws at
        /// the foreach.
        /// </summary>
        private void addParamsSqlQuery(List<FilterValueDTO> filterValue, SqlCommand command)
        {
            foreach (var filter in filterValue)
            {
                try
                {

                    switch (filter.DataType.ToLower())
                    {
                        case "string":

                            command.Parameters.AddWithValue(
                                                           filter.Label.Replace("@", String.Empty),
                                                           string.IsNullOrEmpty(filter.Value) ? filter.DefaultValue : filter.Value);

                            break;

                        case "integer":
                            command.Parameters.AddWithValue(
                                                            filter.Label.Replace("@", String.Empty),
                                                            string.IsNullOrEmpty(filter.Value) ? int.Parse(filter.DefaultValue) : int.Parse(filter.Value));
                            break;
                        case "date":
                            command.Parameters.AddWithValue(
                                                           filter.Label.Replace("@", String.Empty),
                                                           string.IsNullOrEmpty(filter.Value) ? DateTime.Parse(filter.DefaultValue).Date : DateTime.Parse(filter.Value).Date);
                            break;
                        case "datetime":
                            command.Parameters.AddWithValue(
                                                           filter.Label.Replace("@", String.Empty),
                                                           string.IsNullOrEmpty(filter.Value) ? DateTime.Parse(filter.DefaultValue) : DateTime.Parse(filter.Value));
                            break;
                        case "currentdatetime":
                            command.Parameters.AddWithValue(filter.Label.Replace("@", String.Empty), DateTime.Now);
                            break;

                        case "decimal":
                            command.Parameters.AddWithValue(
                                                           filter.Label.Replace("@", String.Empty),
                                                           string.IsNullOrEmpty(filter.Value) ? decimal.Parse(filter.DefaultValue) : decimal.Parse(filter.Value));
                            break;

                        default:
                            command.Parameters.AddWithValue(
                                                          filter.Label.Replace("@", String.Empty),
                                                          string.IsNullOrEmpty(filter.Value) ? filter.DefaultValue : filter.Value);
                            break;

                    }


                    Console.WriteLine("Add.Params: " + filter.DataType + "|" + filter.Label + "|" + filter.DefaultValue + "|" + filter.Value);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Erro ProviderApi.addParamsSqlAdapter: " + ex.Message);
                    throw new ArgumentException($"Erro encontrado no parâmetro: {filter.Alias} | {filter.Label} do tipo {filter.DataType} com valor {filter.Value}: " + ex.Message);
                }
            }
        }


        #region Custo de execução da query

        /// <summary>
        /// Metodo que ddo objeto BuilderCalculateDTO e atualiza o retorno da consulta
        /// </summary>
        /// <param name="builderCalculateDTO"></param>
        /// <param name="builderResult"></param>
        /// <param name="languageId"></param>
        private void ProcessingCostOfQueryAndUpdateBuilderCalculate(BuilderCalculateDTO builderCalculateDTO, BuilderCalculateResultDTO builderResult, int languageId)
        {
            int costOfQuery = 0;
            try
            {
                // ProcessingCostOfQuery already prefixes and translates its error text, so the
                // message is stored as it is. A null FilterValue also fails here, because
                // parameters are always bound for the cost query.
                costOfQuery = ProcessingCostOfQuery(builderCalculateDTO.ConnectionString, builderCalculateDTO.Sql, builderCalculateDTO.FilterValue, languageId);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao verificar custo do SQL: " + ex.Message);
                builderResult.Messages.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, ex.Message));
                return;
            }
            builderResult.ProcessingCostQuery = costOfQuery;
        }

        /// <summary>
        /// Metodo que ddo objeto TestQueryAndProcessingCostDTO e atualiza o retorno da consulta
        /// </summary>
        /// <param name="value"></param>
        /// <param name="builderResult"></param>
        /// <param name="languageId"></param>
        private void ProcessingCostOfQueryAndUpdateTestQueryAndProcessingCostDTO(TestQueryAndProcessingCostDTO value, BuilderResultDTO builderResult, int languageId)
        {
            int costOfQuery = 0;
            try
            {
                costOfQuery = ProcessingCostOfQuery(value.ConnectionString, value.Sql, value.FilterValue, languageId);
            }
            catch (Exception ex)
            {
                builderResult.Messages.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, ex.Message));
                return;
            }
            builderResult.ProcessingCostQuery = costOfQuery;
            // The limit percentage and warning flags are computed only after a cost was obtained,
            // reading the value stored on the previous line.
            CalculateProcessingCostQueryAndUpdateBuilderResultDTO(value, builderResult);
        }

        /// <summary>
        /// Asks the database to explain the query, reads the formatted plan back as text lines, and
        /// returns the cost on the SELECT STATEMENT row. Returns 0 if no such row appears. Every
        /// failure, a cartesian join included, is rethrown as InvalidOperationException with a
        /// translated prefix.
        /// </summary>
        private int ProcessingCostOfQuery(string connectionString, string sql, List<FilterValueDTO> filterValueList, int languageId)
        {
            int costOfQuery = 0;
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = conn;
                    conn.Open();
                    // Parameters are bound to the explain statement so the plan is built for the
                    // parameterized query.
                    cmd.CommandText = "EXPLAIN PLAN  SET statement_id = 'ex_plan1' FOR " + sql;
                    addParamsSqlQuery(filterValueList, cmd);
                    cmd.ExecuteNonQuery();
                    // A fresh command reads the stored plan; it needs no parameters.
                    cmd = new SqlCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = conn;
                    cmd.Parameters.Clear();
                    cmd.CommandText = "SELECT *  FROM TABLE(DBMS_XPLAN.DISPLAY)";

                    DataTable dt = new DataTable();
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dt);
                    // The cost column's position is found from the header row and then used for
                    // the SELECT STATEMENT row, so the header must come first in the output.
                    var costColumnIndex = 0;
                    foreach (DataRow row in dt.Rows)
                    {
                        Console.WriteLine(row[0]);
                        // A line containing "Id" is taken as the header. Splitting on '|' makes
                        // the leading empty segment index 0, so "| Id | Operation | Name | Rows |
                        // Bytes | Cost (%CPU)| Time |" puts Cost at index 6. If no segment
                        // contains Cost, the index ends past the last segment and the lookup below
                        // throws.
                        if (Convert.ToString(row[0]).Contains("Id"))
                        {
                            var cabecalhoExplanPlan = Convert.ToString(row[0]).Split('|');
                            foreach (var collumName in cabecalhoExplanPlan)
                            {
                                if (collumName.Contains("Cost"))
                                {
                                    break;
                                }
                                costColumnIndex++;
                            }
                        }
                        if (Convert.ToString(row[0]).Contains("SELECT STATEMENT"))
                        {
                            try
                            {
                                // Takes the cost cell, drops the CPU percentage after '(' and
                                // trims. For example "    3   (0)" becomes "3" and "12K (1)"
                                // becomes "12K".
                                costOfQuery = ConvertExecPlanCostToInt(Convert.ToString(row[0]).Split('|')[costColumnIndex].Split('(')[0].Trim());
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Erro buscar resultado EXPLAIN PLAN: " + ex.Message);
                                throw;
                            }
                        }

                        // Any plan line reporting a cartesian join aborts the whole calculation,
                        // even after a cost has been read.
                        if (Convert.ToString(row[0]).Contains("JOIN CARTESIAN"))
                        {
                            throw new InvalidOperationException(TranslateMessages.Translate("A Query gerou um produto cartesiano, favor revisar e realizar ajuste", languageId));
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao verificar custo do SQL: " + ex.Message);
                throw new InvalidOperationException(TranslateMessages.Translate("Erro ao calcular custo da query: ", languageId) + ex.Message);
            }
            return costOfQuery;
        }

        /// <summary>
        /// Converts a plan cost cell to an integer, multiplying by 1000 when the text has a K
        /// suffix. "12K" gives 12000 and "3" gives 3. Any other suffix or text makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        private int ConvertExecPlanCostToInt(string selectStatementText)
        {
            int costOfQuery = 0;
            if (selectStatementText.Contains("K"))
            {
                costOfQuery = (Convert.ToInt32(selectStatementText.Replace("K", string.Empty)) * 1000);
            }
            else
            {
                costOfQuery = Convert.ToInt32(selectStatementText);
            }
            return costOfQuery;
        }

        /// <summary>
        /// Derives the share of the limit used and the warning flags. The comparisons are strict,
        /// so a cost equal to the limit is not exceeded. Example: limit 1000, warning 80 and cost
        /// 850 give a threshold of 800, a percentage of 85 and a warning. A cost of 1200 gives 120
        /// and IsProcessingCostLimitExceeded, with no warning because the branches are exclusive.
        /// </summary>
        private void CalculateProcessingCostQueryAndUpdateBuilderResultDTO(TestQueryAndProcessingCostDTO value, BuilderResultDTO builderResult)
        {

            double queryCostWarningPercentage = value.QueryCostWarningPercentage / 100.00;

            double percentageOfQueryProcessingCostLimit = value.QueryProcessingCostLimit * queryCostWarningPercentage;

            // The int cast truncates, so a cost of 999 against a limit of 1000 reports 99 rather
            // than 100.
            builderResult.PercentageOfProcessingCostLimit = (int)(((double)builderResult.ProcessingCostQuery / value.QueryProcessingCostLimit) * 100.00);

            if (builderResult.ProcessingCostQuery > value.QueryProcessingCostLimit)
            {
                builderResult.IsProcessingCostLimitExceeded = true;
            }
            else if (builderResult.ProcessingCostQuery > percentageOfQueryProcessingCostLimit)
            {
                builderResult.HasProcessingCostLimitWarning = true;
            }
        }
        #endregion
    }
}
