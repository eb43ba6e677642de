/*
 * Runs user-supplied SQL against MySQL for a query builder: previews rows, fills tables, feeds
 * charts and estimates a processing cost. Each public method strips semicolons from the SQL,
 * checks it with QueryCheck.ValidQuery, opens its own MySqlConnection and runs the statement
 * through Dapper or a MySqlDataAdapter. Filter values become named parameters through
 * getParamsToDapperQuery, which builds a dictionary for Dapper, or through addParamsSqlQuery,
 * which adds them to a command. Both parse the text by DataType and fall back to DefaultValue. The
 * chart methods wrap the user SQL as a derived table and group and sum quoted columns. Depending
 * on the method, failures come back as ProviderMessage entries, as thrown exceptions or only as
 * console output with a null result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Dapper;
using Domain.Classes;
using Domain.DTO;
using Domain.Enum;
using Domain.Interfaces;
using Domain.Notify;
using MySqlConnector;
using ProviderMySql.DTO;
using Util;

namespace ProviderMySql
{
    /// <summary>
    /// Holds no fields, so every call is independent and opens and disposes its own connection.
    /// </summary>
    public class ProviderMySql : IProviderBuilder
    {

        /// <summary>
        /// Runs the query after validating it and returns its rows together with the name and type of each column.
        /// </summary>
        public BuilderResultDTO TestQueryAndProcessingCost(TestQueryAndProcessingCostDTO testQueryValue, int languageId, DataSource dataSource)
        {
            BuilderResultDTO result = new BuilderResultDTO();
            result.QueryFields = new List<QueryFieldsDTO>();
            result.Messages = new List<ProviderMessage>();
            // The stripped SQL is written back into testQueryValue, so the caller's DTO changes. A
            // null Sql stays null because of ?. and is then rejected by
            // CheckSqlAndConnectionString.
            testQueryValue.Sql = testQueryValue.Sql?.Replace(";", string.Empty);

            try
            {
                // Validation reports failure by throwing, so its message becomes the single Error
                // entry and the method returns without a QueryResult.
                CheckSqlAndConnectionString(testQueryValue.Sql, testQueryValue.ConnectionString, languageId);
            } 
            catch (Exception e) 
            {
                result.Messages.Add(new ProviderMessage(ProviderMessageType.Error, e.Message));
                return result;
            }

            if(result.Messages?.Count > 0)
                return result;

            try
            {
                using (MySqlConnection conn = new MySqlConnection(testQueryValue.ConnectionString))
                {
                    conn.Open();
                    // A null FilterValue makes the foreach inside getParamsToDapperQuery throw.
                    // That is caught below and reported like any execution error.
                    var parameters = getParamsToDapperQuery(testQueryValue.FilterValue);

                    // ToList reads every row while the connection is still open. The rows are
                    // later handed back as QueryResult.
                    var rows = conn.Query<dynamic>(testQueryValue.Sql, parameters).ToList<dynamic>();

                    // Column metadata comes only from the first row. With zero rows, QueryFields
                    // stays empty and QueryResult is an empty list.
                    if (rows.Count > 0)
                    {
                        foreach (var prop in TypeDescriptor.GetProperties(rows[0]))
                        {
                            var p = (PropertyDescriptor)prop;
                            // Skips a column whose name is already listed, so the first column
                            // with a given DisplayName decides its DataType.
                            if (result.QueryFields.Where(c => c.ColumnName == p.DisplayName).FirstOrDefault() == null)
                            {
                                // DataType is the upper-cased full CLR type name with every
                                // "SYSTEM." removed. For example, System.Int32 gives INT32 and
                                // System.DateTime gives DATETIME.
                                result.QueryFields.Add(new QueryFieldsDTO()
                                {
                                    ColumnName = p.DisplayName,
                                    DataType = p.PropertyType.FullName.ToUpper().Replace("SYSTEM.", string.Empty)
                                });
                                Console.WriteLine(p.DisplayName + " | " + p.PropertyType.FullName);
                            }
                        }

                        string message = null;
                        // Runs after QueryFields is filled. On failure the collected fields stay
                        // in the result, but QueryResult is never set.
                        if (!QueryCheck.IsColumnNameValid(rows[0], out message))
                        {
                            result.Messages.Add(new ProviderMessage(ProviderMessageType.Error, message));
                            return result;
                        }
                        
                    }


                    conn.Close();
                    result.QueryResult = rows;
                    return result;
                }

            }
            catch (Exception e)
            {
                // Only the prefix goes through TranslateMessages; the exception text is appended
                // as it is.
                result.Messages.Add(new ProviderMessage(ProviderMessageType.Error, TranslateMessages.Translate("Erro ao executar o SQL enviado: ", languageId) + e.Message));
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + e.Message);
            }

            return result;

        }

        /// <summary>
        /// Uses the same semicolon stripping and validation as TestQueryAndProcessingCost, then
        /// stores only a cost and any messages.
        /// </summary>
        public BuilderCalculateResultDTO CalculateProcessingCostQuery(BuilderCalculateDTO builderCalculate, int languageId, DataSource dataSource = null)
        {
            BuilderCalculateResultDTO result = new BuilderCalculateResultDTO();
            result.Messages = new List<ProviderMessage>();
            builderCalculate.Sql = builderCalculate.Sql?.Replace(";", string.Empty);

            try
            {
                CheckSqlAndConnectionString(builderCalculate.Sql, builderCalculate.ConnectionString, languageId);
            }
            catch (Exception e)
            {
                result.Messages.Add(new ProviderMessage(ProviderMessageType.Error, e.Message));
                return result;
            }

            // Errors from the cost step are turned into messages inside the helper, so this call
            // does not throw for them. When it fails, ProcessingCostQuery keeps its default.
            ProcessingCostOfQueryAndUpdateBuilderCalculate(builderCalculate, result, languageId);

            return result;
        }

        /// <summary>
        /// Checks run in order: connection string, then SQL, then QueryCheck.ValidQuery. The first
        /// failure throws InvalidOperationException, and the message from ValidQuery is passed on
        /// untranslated. The method only ever returns true, so callers depend on the exception
        /// rather than on the value.
        /// </summary>
        private bool CheckSqlAndConnectionString(string sql, string connectionString, int languageId)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new InvalidOperationException(TranslateMessages.Translate("String de conexão não pode ser nulo", languageId));

            if (string.IsNullOrEmpty(sql))
                throw new InvalidOperationException(TranslateMessages.Translate("SQL não pode ser nulo", languageId));

            string messageCheck;
            if (!QueryCheck.ValidQuery(sql, out messageCheck))
                throw new InvalidOperationException(messageCheck);

            return true;
        }

        /// <summary>
        /// Return list of data selected on SQL informed on connection parameters informed.
        /// </summary>
        public IEnumerable<object> ExecuteQuery(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, out List<ProviderMessage> result)
        {
            // The out list is always created, even when the method returns null. If both the
            // connection string and the SQL are missing, it holds two messages.
            result = new List<ProviderMessage>();
            sql = sql?.Replace(";", string.Empty);

            if (string.IsNullOrEmpty(connectionString))
                result.Add(new ProviderMessage(ProviderMessageType.Error, TranslateMessages.Translate("String de conexão não pode ser nulo", languageId)));

            if (string.IsNullOrEmpty(sql))
                result.Add(new ProviderMessage(ProviderMessageType.Error, TranslateMessages.Translate("SQL não pode ser nulo", languageId)));

            // Nothing is validated or run once either required input is missing.
            if (result.Count > 0)
                return null;

            string messageCheck;
            if (!QueryCheck.ValidQuery(sql, out messageCheck))
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, messageCheck));
                return null;
            }



            try
            {
                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {
                    conn.Open();
                    List<object> returnValue;
                    // A null filter list runs the query with no parameters. An empty list produces
                    // an empty dictionary, which behaves the same.
                    if (filterValue == null)
                        returnValue = conn.Query<object>(sql, null).ToList<object>();
                    else
                        returnValue = conn.Query<object>(sql, getParamsToDapperQuery(filterValue)).ToList<object>();

                    conn.Close();

                    return returnValue;
                }
            }
            catch (Exception e)
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, "Erro ao executar o SQL enviado: " + e.Message));
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + e.Message);
            }

            return null;
        }

        public DataTable ExecuteQueryDataSet(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, out List<ProviderMessage> result, DataSource dataSource = null, List<NotificationQueryFilterDTO> listNotificationQueryFilter = null)
        {
            // Follows the same null checks and validation order as ExecuteQuery, but the result is
            // a DataTable filled by an adapter.
            result = new List<ProviderMessage>();
            sql = sql?.Replace(";", string.Empty);

            if (string.IsNullOrEmpty(connectionString))
                result.Add(new ProviderMessage(ProviderMessageType.Error, TranslateMessages.Translate("String de conexão não pode ser nulo", languageId)));

            if (string.IsNullOrEmpty(sql))
                result.Add(new ProviderMessage(ProviderMessageType.Error, TranslateMessages.Translate("SQL não pode ser nulo", languageId)));

            if (result.Count > 0)
                return null;

            string messageCheck;
            if (!QueryCheck.ValidQuery(sql, out messageCheck))
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, messageCheck));
                return null;
            }

            // Notification filters overwrite the Value of any filter whose Alias equals their Key.
            // This changes the caller's list in place. A null filter list runs the query without
            // parameters.
            if(listNotificationQueryFilter != null && filterValue != null)
            {
                foreach(var qf in filterValue)
                {
                    foreach(var nqf in listNotificationQueryFilter)
                    {
                        // A filter with a null Alias throws here, outside the try block, so the
                        // exception reaches the caller. When several notification filters share a
                        // key, the last one in the list decides the Value.
                        if (qf.Alias.Equals(nqf.Key))
                        {
                            qf.Value = nqf.Value;
                        }
                    }
                }
            }

            try
            {
                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {
                    conn.Open();
                    MySqlCommand cmd = conn.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.CommandType = CommandType.Text;

                    DataTable tabela = new DataTable();
                    // The adapter keeps a reference to cmd, so parameters added on the next line
                    // are still sent when Fill runs. They have to be added before Fill.
                    var adapter = new MySqlDataAdapter(cmd);
                    if (filterValue != null)
                        addParamsSqlQuery(filterValue, cmd);
                    // The connection is already open, so Fill runs on it directly. Column names
                    // and types of the table follow the result set.
                    adapter.Fill(tabela);
                    conn.Close();
                    return tabela;
                }
            }
            catch (Exception e)
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, TranslateMessages.Translate("Erro ao executar o SQL enviado: ", languageId) + e.Message));
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + e.Message);
            }

            return null;
        }

        public IEnumerable<object> PreviewData(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource = null)
        {
            // No ?. here, so a null sql throws NullReferenceException before validation. A
            // validation failure throws InvalidOperationException to the caller.
            sql = sql.Replace(";", string.Empty);

            string messageCheck;
            if (!QueryCheck.ValidQuery(sql, out messageCheck))
                throw new InvalidOperationException(messageCheck);
            
            try
            {
                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {
                    conn.Open();
                    // A null filterValue throws inside getParamsToDapperQuery. That is caught
                    // below, and the method then returns null.
                    var returnValue = conn.Query<object>(sql, getParamsToDapperQuery(filterValue)).ToList<object>();
                    conn.Close();

                    return returnValue;
                }
            }
            catch (Exception e)
            {
                // Execution errors are only written to the console, so callers see a null result
                // and no message.
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + e.Message);
            }

            return null;
        }

        public IEnumerable<PresentationChartSingleDataDTO> PresentationSimpleData(string connectionString, string sql, string GrouperField, string ValueField, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource = null)
        {
            sql = sql.Replace(";", string.Empty);

            // Both field names go through QueryFix.CheckeAndRepairSqlParamName against the SQL
            // before they are checked and quoted.
            GrouperField = QueryFix.CheckeAndRepairSqlParamName(sql, GrouperField);
            ValueField = QueryFix.CheckeAndRepairSqlParamName(sql, ValueField);

            string messageCheck;

            if (!QueryCheck.ValidQuery(sql, out messageCheck))
                throw new InvalidOperationException(messageCheck);

            // Only the value column is checked against protected names; the grouper column is not
            // checked.
            if (QueryCheck.IsProtectedColunmName(ValueField))
                throw new ArgumentException(TranslateMessages.Translate("Por favor, na sua Query, é obrigatório nomear a coluna:", languageId) + " " + ValueField);

            string grouperColumn = QuoteIdentifier(GrouperField);
            string valueColumn = QuoteIdentifier(ValueField);

            // The user SQL becomes a derived table named data. Its name and value columns map onto
            // PresentationChartSingleDataDTO by name. For example, inner rows (A,2), (A,3) and
            // (B,5) give (A,5) and (B,5), ordered by name.
            string sqlQuery = $@"select {grouperColumn} as name, SUM({valueColumn}) as value 
                               from ({sql}) data 
                               group by {grouperColumn} 
                               order by 1";

            // There is no try block here, so connection and execution errors reach the caller as
            // the driver raised them.
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            {
                conn.Open();
                var parameters = getParamsToDapperQuery(filterValue);

                var returnValue = conn.Query<PresentationChartSingleDataDTO>(sqlQuery, parameters).ToList<PresentationChartSingleDataDTO>();
                conn.Close();

                return returnValue;
            }

        }

        /// <summary>
        /// GrouperField needs at least two entries; only indexes 0 and 1 are used. With fewer, an
        /// IndexOutOfRangeException is thrown before the try block.
        /// </summary>
        public IEnumerable<PresentationChartMultiDataDTO> PresentationMultiData(string connectionString, string sql, string[] GrouperField, string ValueField, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource = null)
        {

            sql = sql.Replace(";", string.Empty);
            ValueField = QueryFix.CheckeAndRepairSqlParamName(sql, ValueField);            
            for (int i = 0; i < GrouperField.Count(); i++)
            {
                // The repaired names are written back into the caller's array.
                GrouperField[i] = QueryFix.CheckeAndRepairSqlParamName(sql, GrouperField[i]);
            }

            string messageCheck;

            if (!QueryCheck.ValidQuery(sql, out messageCheck))
                throw new InvalidOperationException(messageCheck);

            if (QueryCheck.IsProtectedColunmName(ValueField))
                throw new ArgumentException(TranslateMessages.Translate("Por favor, na sua Query, é obrigatório nomear a coluna:", languageId) + " " + ValueField);

            string grouperColumn0 = QuoteIdentifier(GrouperField[0]);
            string grouperColumn1 = QuoteIdentifier(GrouperField[1]);
            string valueColumn = QuoteIdentifier(ValueField);

            // Groups by two columns. Each result row carries a series key (name), a point label
            // (namedata) and a summed value, sorted by name and then namedata.
            string sqlQuery = $@"select {grouperColumn0} as name, {grouperColumn1} as namedata, SUM({valueColumn}) as value
                               from ({sql}) data 
                               group by {grouperColumn0},
                                        {grouperColumn1} 
                               order by 1,2 ";

            try
            {
                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {
                    //CHECK PARAMETERS AND CONVERT TO DAPPER PARAMS
                    conn.Open();
                    var parameters = getParamsToDapperQuery(filterValue); 
                    
                    // Rows map onto PresentationChartMultiQueryDTO through the aliases name,
                    // namedata and value.
                    var returnValue = conn.Query<PresentationChartMultiQueryDTO>(sqlQuery, parameters).ToList<PresentationChartMultiQueryDTO>();
                    conn.Close();

                    //GROUP ROWS BY SERIES NAME
                    IEnumerable<IGrouping<string, PresentationChartMultiQueryDTO>> Series = returnValue.GroupBy(serie => serie.Name)
                                                                                                       .Select(seriesGrupo => seriesGrupo);

                    //FINAL DATA OF RESULT FOR CHART BEING LIST OF [PresentationChartMultiDataDTO]
                    List<PresentationChartMultiDataDTO> returnData = new List<PresentationChartMultiDataDTO>();


                    // Example: rows (North,Jan,10), (North,Feb,4) and (South,Jan,7) become series
                    // North with points Jan 10 and Feb 4, and series South with point Jan 7.
                    foreach (var item in Series)
                    {
                        List<PresentationChartSingleDataDTO> ListPresentationChartSingleDataDTO = new List<PresentationChartSingleDataDTO>();

                        foreach (var data in item)
                        {
                            PresentationChartSingleDataDTO pointData = new PresentationChartSingleDataDTO()
                            {
                                Name = data.NameData,
                                Value = data.Value
                            };
                            ListPresentationChartSingleDataDTO.Add(pointData);
                        }

                        PresentationChartMultiDataDTO seriesData = new PresentationChartMultiDataDTO()
                        {
                            Name = item.Key,
                            Series = ListPresentationChartSingleDataDTO,
                        };
                        returnData.Add(seriesData);

                    }

                    return returnData;
                }
            }
            catch (Exception e)
            {
                // Every failure inside the block, including a failed connection, is rethrown as
                // InvalidOperationException with a translated prefix. The original exception is
                // not attached as the inner exception.
                Console.WriteLine("PresentationMultiData: Erro ao executar SQL:  " + e.Message);
                throw new InvalidOperationException(TranslateMessages.Translate("Erro ao executar o SQL enviado: ", languageId) + e.Message);
            }


        }

        /// <summary>
        /// Wraps the name in backticks and doubles any backtick inside it, so total`x becomes
        /// `total``x`. A null name gives two backticks around an empty name.
        /// </summary>
        private static string QuoteIdentifier(string columnName)
        {
            return "`" + (columnName ?? string.Empty).Replace("`", "``") + "`";
        }

        private Dictionary<string, object> getParamsToDapperQuery(List<FilterValueDTO> filterValue)
        {
            Dictionary<string, object> returnValue = new Dictionary<string, object>();
            foreach (FilterValueDTO item in filterValue)
            {

                try
                {
                    // A null DataType throws here and is reported as a parameter error by the
                    // catch below.
                    switch (item.DataType.ToLower())
                    {
                        case "string":
                            returnValue.Add(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? item.DefaultValue : item.Value);
                            break;
                        case "integer":
                            // When both Value and DefaultValue are empty, int.Parse throws. The
                            // same holds for the date, datetime and decimal branches.
                            returnValue.Add(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? int.Parse(item.DefaultValue) : int.Parse(item.Value));
                            break;
                        case "date":
                            returnValue.Add(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? DateTime.Parse(item.DefaultValue).Date : DateTime.Parse(item.Value).Date);
                            break;
                        case "datetime":
                            returnValue.Add(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? DateTime.Parse(item.DefaultValue) : DateTime.Parse(item.Value));
                            break;
                        case "currentdatetime":
                            returnValue.Add(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? DateTime.Now : DateTime.Parse(item.Value));
                            break;
                        case "decimal":
                            returnValue.Add(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? decimal.Parse(item.DefaultValue) : decimal.Parse(item.Value));
                            break;
                        default:
                            returnValue.Add(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? item.DefaultValue : item.Value);
                            break;
                    }
                    Console.WriteLine("Add.Params: " + item.DataType + "|" + item.Label + "|" + item.DefaultValue + "|" + item.Value);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Erro ProviderSqlServer.getParams: " + e.Message);
                    // Parse failures and a repeated Label, which makes Dictionary.Add throw, are
                    // rethrown as ArgumentException. The message names the filter's Alias, Label,
                    // DataType and Value.
                    throw new ArgumentException($"Erro encontrado no parâmetro: {item.Alias} | {item.Label} do tipo {item.DataType} com valor {item.Value}: " + e.Message);
                }

            }
            return returnValue;

        }

        /// <summary>
        /// Uses the same type mapping and fallback rules as getParamsToDapperQuery, but adds each
        /// value to cmd.Parameters instead of a dictionary. A null list throws from the foreach
        /// without being wrapped.
        /// </summary>
        private void addParamsSqlQuery(List<FilterValueDTO> filterValue, MySqlCommand cmd)
        {
            foreach (FilterValueDTO item in filterValue)
            {

                try
                {
                    switch (item.DataType.ToLower())
                    {

                        case "string":
                            cmd.Parameters.AddWithValue(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? item.DefaultValue : item.Value);
                            break;
                        case "integer":
                            cmd.Parameters.AddWithValue(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? int.Parse(item.DefaultValue) : int.Parse(item.Value));
                            break;
                        case "date":
                            cmd.Parameters.AddWithValue(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? DateTime.Parse(item.DefaultValue).Date : DateTime.Parse(item.Value).Date);
                            break;
                        case "datetime":
                            cmd.Parameters.AddWithValue(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? DateTime.Parse(item.DefaultValue) : DateTime.Parse(item.Value));
                            break;
                        case "currentdatetime":
                            cmd.Parameters.AddWithValue(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? DateTime.Now : DateTime.Parse(item.Value));
                            break;
                        case "decimal":
                            cmd.Parameters.AddWithValue(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? decimal.Parse(item.DefaultValue) : decimal.Parse(item.Value));
                            break;
                        default:
                            cmd.Parameters.AddWithValue(item.Label.Replace("@", string.Empty), string.IsNullOrEmpty(item.Value) ? item.DefaultValue : item.Value);
                            break;
                    }
                    Console.WriteLine("Add.Params: " + item.DataType + "|" + item.Label + "|" + item.DefaultValue + "|" + item.Value);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Erro ProviderSqlServer.addParamsSqlAdapter: " + e.Message);
                    // Errors from parsing or from adding the parameter come back as
                    // ArgumentException carrying the filter's details.
                    throw new ArgumentException($"Erro encontrado no parâmetro: {item.Alias} | {item.Label} do tipo {item.DataType} com valor {item.Value}: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Catches every error from ProcessingCostOfQuery, adds it as one Error message and leaves
        /// ProcessingCostQuery unchanged. Only a successful run stores the cost.
        /// </summary>
        private void ProcessingCostOfQueryAndUpdateBuilderCalculate(BuilderCalculateDTO builderCalculateDTO, BuilderCalculateResultDTO builderResult, int languageId)
        {
            int processingCostQuery = 0;
            try
            {
                processingCostQuery = ProcessingCostOfQuery(builderCalculateDTO.ConnectionString, builderCalculateDTO.Sql, builderCalculateDTO.FilterValue, languageId);
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro ao verificar custo do SQL: " + e.Message);
                builderResult.Messages.Add(new ProviderMessage(ProviderMessageType.Error, e.Message));
                return;
            }

            builderResult.ProcessingCostQuery = processingCostQuery;
        }

        /// <summary>
        /// ProcessingCostQuery has to be stored before the limit calculation runs, because that
        /// calculation reads the cost from builderResult rather than from a parameter.
        /// </summary>
        private void ProcessingCostOfQueryAndUpdateTestQueryAndProcessingCostDTO(TestQueryAndProcessingCostDTO value, BuilderResultDTO builderResult, int languageId)
        {
            int processingCostQuery = 0;
            try
            {
                processingCostQuery = ProcessingCostOfQuery(value.ConnectionString, value.Sql, value.FilterValue, languageId);
            }
            catch (Exception e)
            {
                builderResult.Messages.Add(new ProviderMessage(ProviderMessageType.Error, e.Message));
                return;
            }

            builderResult.ProcessingCostQuery = processingCostQuery;
            CalculateProcessingCostQueryAndUpdateBuilderResultDTO(value, builderResult);
        }

        /// <summary>
        /// Uses two commands on one connection. The first runs the explain statement with the
        /// user's parameters; the second reads the plan output without parameters. The first cell
        /// of each plan row is treated as a line of text with cells separated by |.
        /// </summary>
        private int ProcessingCostOfQuery(string connectionString, string sql, List<FilterValueDTO> filterValueList, int languageId)
        {
            int cost = 0;
            try
            {
                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {

                    MySqlCommand cmd = conn.CreateCommand();
                    cmd.CommandType = CommandType.Text;

                    cmd.Connection = conn;

                    conn.Open();
                    // The user SQL is appended after the explain prefix, with its semicolons
                    // already stripped by the callers.
                    cmd.CommandText = "EXPLAIN PLAN  SET statement_id = 'ex_plan1' FOR " + sql;
                    addParamsSqlQuery(filterValueList, cmd);
                    cmd.ExecuteNonQuery();


                    // Replacing cmd starts the plan read with a command that has no parameters, on
                    // the same open connection.
                    cmd = new MySqlCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = conn;
                    cmd.Parameters.Clear();
                    cmd.CommandText = "SELECT *  FROM TABLE(DBMS_XPLAN.DISPLAY)";

                    DataTable dtSelect = new DataTable();
                    var adapter = new MySqlDataAdapter(cmd);
                    adapter.Fill(dtSelect);

                    int positionCost = 0;
                    foreach (DataRow row in dtSelect.Rows)
                    {
                        Console.WriteLine(row[0]);
                        //PEGA INDEX DA COLUNA QUE CONTEM OS VALORES DE CUSTO
                        if (Convert.ToString(row[0]).Contains("Id"))
                        {
                            string[] linha = Convert.ToString(row[0]).Split('|');

                            foreach (string coluna in linha)
                            {
                                if (coluna.Contains("Cost"))
                                    break;
                                positionCost++;
                            }
                        }

                        // If no header cell contained Cost, positionCost equals the cell count.
                        // The index below then throws, and the outer catch turns that into
                        // InvalidOperationException. When several rows match, the last one's cost
                        // is kept.
                        if (Convert.ToString(row[0]).Contains("SELECT STATEMENT"))
                        {

                            try
                            {
                                string[] selectColumns = Convert.ToString(row[0]).Split('|');
                                // Keeps the text before the first ( and trims it, so " 12K (1)"
                                // becomes "12K" and then 12000.
                                string selectStatementText = selectColumns[positionCost].Split('(')[0].Trim();
                                cost = ConvertExecPlanCostToInt(selectStatementText);
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine("Erro buscar resultado EXPLAIN PLAN: " + e.Message);
                                throw;
                            }
                        }
                        //VERIFICA SE NÃO GEROU UM PRODUTO CARTESIANO
                        if (Convert.ToString(row[0]).Contains("JOIN CARTESIAN"))
                            throw new InvalidOperationException(TranslateMessages.Translate("A Query gerou um produto cartesiano, favor revisar e realizar ajuste", languageId));
                    }

                    conn.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro ao verificar custo do SQL: " + e.Message);
                // Every failure, including a failed parse of the cost cell, reaches the caller as
                // InvalidOperationException.
                throw new InvalidOperationException(TranslateMessages.Translate("Erro ao calcular custo da query: ", languageId) + e.Message);
            }
            return cost;
        }

        /// <summary>
        /// A K suffix multiplies by 1000, so "12K" gives 12000 and "850" gives 850. Text
        /// Convert.ToInt32 cannot read, such as "1.5K" or an empty string, throws FormatException.
        /// </summary>
        private int ConvertExecPlanCostToInt(string selectStatementText)
        {
            int cost = 0;
            if (selectStatementText.Contains("K"))
            {
                cost = (Convert.ToInt32(selectStatementText.Replace("K", string.Empty)) * 1000);
            }
            else
            {
                cost = Convert.ToInt32(selectStatementText);
            }
            return cost;
        }

        private void CalculateProcessingCostQueryAndUpdateBuilderResultDTO(TestQueryAndProcessingCostDTO value, BuilderResultDTO builderResult)
        {
            // Turns the warning percentage into a fraction. For example, a limit of 1000 with a
            // warning of 80 gives a lower limit of 800.
            double QueryCostWarningPercentage = value.QueryCostWarningPercentage / 100.0;
            double lowerLimitProcessingCost = (value.QueryProcessingCostLimit * QueryCostWarningPercentage);
            // The int cast truncates, so a cost of 899 against a limit of 1000 gives 89. A cost of
            // 1200 gives 120.
            builderResult.PercentageOfProcessingCostLimit = (int)(((double)builderResult.ProcessingCostQuery / value.QueryProcessingCostLimit) * 100.0);
            // A cost over the limit sets only the exceeded flag and returns before the warning
            // check. A cost exactly at the limit, such as 1000, is not exceeded but does get the
            // warning.
            if (builderResult.ProcessingCostQuery > value.QueryProcessingCostLimit)
            {
                builderResult.IsProcessingCostLimitExceeded = true;
                return;
            }
            // Flags are only ever set to true here and never cleared. A cost of 800 or less
            // against the example limits leaves both flags as they were.
            if (builderResult.ProcessingCostQuery > lowerLimitProcessingCost)
                builderResult.HasProcessingCostLimitWarning = true;
        }
    }
}
