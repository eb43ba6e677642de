using Domain.DTO;
using System;
using System.Collections.Generic;
using Domain.Interfaces;
using Domain.Notify;
using Domain.Enum;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Data;
using System.ComponentModel;
using Dapper;
using Domain.Classes;

namespace ProviderSqlServer
{

    public class ProviderBuilderSqlServer : IProviderBuilder
    {
        /// <summary>
        /// This validates and test-runs the query and lists its columns. Errors are returned in
        /// Messages rather than thrown; the cost fields are not filled here. testQueryValue.Sql
        /// must not be null, because the semicolon removal runs before validation.
        /// </summary>
        public BuilderResultDTO TestQueryAndProcessingCost(TestQueryAndProcessingCostDTO testQueryValue, int languageId, DataSource dataSource)
        {

            BuilderResultDTO bRetono = new BuilderResultDTO();
            bRetono.QueryFields = new List<QueryFieldsDTO>();
            bRetono.Messages = new List<ProviderMessage>();

            //Removendo ponto e virgula que pode ter no fim da Query
            testQueryValue.Sql = testQueryValue.Sql.Replace(";", string.Empty);
          
            //Validar se foi passado SQL e a conexão
            try
            {
                CheckSqlAndConnectionString(testQueryValue.Sql, testQueryValue.ConnectionString, languageId);
            }
            catch (Exception ex)
            {
                bRetono.Messages.Add(new ProviderMessage(ProviderMessageType.Error, ex.Message));
                return bRetono;
            }

            if (bRetono.Messages?.Count > 0)
            {
                return bRetono;
            }


            try
            {
                //executando em um unico banco, para contar as execuções
                using (SqlConnection scopoConn = new SqlConnection(testQueryValue.ConnectionString))
                {
                    scopoConn.Open();

                    //Obter das criando os campos com os mesmos formatos, ja sendo parametrizado, substituido os *
                    Dictionary<string, object> dapperParams = getParamsToDapperQuery(testQueryValue.FilterValue);

                    var data = scopoConn.Query(testQueryValue.Sql, dapperParams).ToList();

                    // Column names and types come from the first row only. An empty result gives
                    // no QueryFields and skips the protected-name check, but still returns
                    // success.
                    if (data.Count > 0)
                    {
                        foreach (var prop in TypeDescriptor.GetProperties(data[0]))
                        {
                            PropertyDescriptor localProp = (PropertyDescriptor)prop;
                            
                            // Repeated column names are listed once, keeping the first one seen.
                            if (bRetono.QueryFields.Where(c => c.ColumnName == localProp.DisplayName).FirstOrDefault() == null)
                            {
                                bRetono.QueryFields.Add(new QueryFieldsDTO()
                                {
                                    ColumnName = localProp.DisplayName,
                                    DataType = localProp.PropertyType.FullName.ToUpper().Replace("SYSTEM.", String.Empty)
                                });
                                Console.WriteLine(localProp.DisplayName + " | " + localProp.PropertyType.FullName);
                            }
                        }
                        String message;
                        //Verificar se a consulta possui defaults protegido no nome dos campos
                        if (Util.QueryCheck.IsColumnNameValid(data[0], out message) == false)
                        {
                            bRetono.Messages.Add(new ProviderMessage(ProviderMessageType.Error, message)); 
                            return bRetono;
                        }
                    }

                    //Apenas para limpar os dados da memória
                    scopoConn.Close();


                    bRetono.QueryResult = data;
                    return bRetono;
                }

            }
            catch (Exception ex)
            {
                bRetono.Messages.Add(new ProviderMessage(ProviderMessageType.Error, Util.TranslateMessages.Translate("Erro ao executar o SQL enviado: ", languageId) + ex.Message));
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + ex.Message);
            }


            return bRetono;
        }
        /// <summary>
        /// Validation and cost errors come back in Messages; nothing is thrown to the caller once
        /// Sql is non-null.
        /// </summary>
        public BuilderCalculateResultDTO CalculateProcessingCostQuery(BuilderCalculateDTO builderCalculate, int languageId, DataSource dataSource = null)
        {
            BuilderCalculateResultDTO bRetono = new BuilderCalculateResultDTO();
            bRetono.Messages = new List<ProviderMessage>();

            //Removendo ponto e virgula que pode ter no fim da Query
            builderCalculate.Sql = builderCalculate.Sql.Replace(";", string.Empty);

            //Validar se foi passado SQL e a conexão
            try
            {
                CheckSqlAndConnectionString(builderCalculate.Sql, builderCalculate.ConnectionString, languageId);
            }
            catch (Exception ex)
            {
                bRetono.Messages.Add(new ProviderMessage(ProviderMessageType.Error, ex.Message));
                return bRetono;
            }
            
            // Calcular e atualizar o processing cost na classe bRetono
            ProcessingCostOfQueryAndUpdateBuilderCalculate(builderCalculate, bRetono, languageId);

            return bRetono;
        }

        /// <summary>
        /// Faz as validações básicas de connectionString e SQL passados no paramentro  
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="connectionString"></param>
        /// <param name="languageId"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        private bool CheckSqlAndConnectionString(string sql, string connectionString, int languageId)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new InvalidOperationException(Util.TranslateMessages.Translate("String de conexão não pode ser nulo", languageId));
            }

            if (string.IsNullOrEmpty(sql))
            {
                throw new InvalidOperationException(Util.TranslateMessages.Translate("SQL não pode ser nulo", languageId));
            }


            if (!Util.QueryCheck.ValidQuery(sql, out var queryMensage))
            {
                throw new InvalidOperationException(queryMensage);
            }

            return true;
        }


        /// <summary>
        /// This returns null on any failure, with the reasons in result. Both empty checks run so
        /// that both messages can be reported together.
        /// </summary>
        public IEnumerable<object> ExecuteQuery(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, out List<ProviderMessage> result)
        {
            result = new List<ProviderMessage>();
            //Removendo ponto e virgula que pode ter no fim da Query
            sql = sql.Replace(";", string.Empty);
            //Validar se foi passado SQL e a conexão
            if (string.IsNullOrEmpty(connectionString))
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, Util.TranslateMessages.Translate("String de conexão não pode ser nulo", languageId)));
            }
            if (string.IsNullOrEmpty(sql))
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, Util.TranslateMessages.Translate("SQL não pode ser nulo", languageId)));
            }
            if (result.Count > 0)
            {
                return null;
            }

            if (!Util.QueryCheck.ValidQuery(sql, out var queryMensage))
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, queryMensage));
                return null;
            }

            try
            {
                //executando em um unico banco, para contar as execuções
                using (SqlConnection scopoConn = new SqlConnection(connectionString))
                {
                    scopoConn.Open();

                    List<dynamic> dapperResult;
                    // A null filter list runs the query with no parameters. An empty list builds
                    // an empty parameter set.
                    if (filterValue == null)
                    {
                        dapperResult = scopoConn.Query(sql).ToList();
                    }
                    else
                    {
                        //Obter das criando os campos com os mesmos formatos, ja sendo parametrizado, substituido os *
                        Dictionary<string, object> dapperParams = getParamsToDapperQuery(filterValue);

                        dapperResult = scopoConn.Query(sql, dapperParams).ToList();
                    }
                    //Apenas para limpar os dados da memória
                    scopoConn.Close();
                    return dapperResult;

                }

            }
            catch (Exception ex)
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, "Erro ao executar o SQL enviado: " + ex.Message));
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + ex.Message);
            }
            return null;

        }

        /// <summary>
        /// Returns null on failure with the reasons in result. The optional notification filters
        /// take priority over the filter values.
        /// </summary>
        public DataTable ExecuteQueryDataSet(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, out List<ProviderMessage> result, DataSource dataSource = null, List<NotificationQueryFilterDTO> listNotificationQueryFilter = null)
        {
            result = new List<ProviderMessage>();
            //Removendo ponto e virgula que pode ter no fim da Query
            sql = sql.Replace(";", string.Empty);
            //Validar se foi passado SQL e a conexão
            if (string.IsNullOrEmpty(connectionString))
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, Util.TranslateMessages.Translate("String de conexão não pode ser nulo", languageId)));
            }
            if (string.IsNullOrEmpty(sql))
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, Util.TranslateMessages.Translate("SQL não pode ser nulo", languageId)));
            }
            if (result.Count > 0)
            {
                return null;
            }

            if (!Util.QueryCheck.ValidQuery(sql, out var queryMensage))
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, queryMensage));
                return null;
            }

            //Atualizar os valores dos parâmetros, caso a notificação também os tenha sidos setados, validando o alias de cada parametro da query
            if (listNotificationQueryFilter != null)
            {
                // Notification filters override the value of every filter whose Alias equals the
                // notification key. This changes the caller's FilterValueDTO objects in place.
                // filterValue must not be null when notifications are given, because this loop
                // runs outside the try.
                foreach (var fv in filterValue)
                {
                    foreach (var nqf in listNotificationQueryFilter)
                    {
                        if (fv.Alias.Equals(nqf.Key))
                        {
                            fv.Value = nqf.Value;
                        }
                    }
                }

            }

            try
            {
                //executando em um unico banco, para contar as execuções
                using (SqlConnection scopoConn = new SqlConnection(connectionString))
                {

                    scopoConn.Open();

                    var command = scopoConn.CreateCommand();
                    command.CommandText = sql;
                    command.CommandType = CommandType.Text;

                    System.Data.DataTable dt = new System.Data.DataTable();
                    SqlDataAdapter sda = new SqlDataAdapter(command);

                    // The adapter holds this same command, so parameters added after its creation
                    // are still sent by Fill. A null filterValue throws here and is returned as an
                    // error message.
                    addParamsSqlQuery(filterValue, command);

                    // this will query your database and return the result to your datatable
                    sda.Fill(dt);
                    scopoConn.Close();
                    return dt;

                }

            }
            catch (Exception ex)
            {
                result.Add(new ProviderMessage(ProviderMessageType.Error, Util.TranslateMessages.Translate("Erro ao executar o SQL enviado: ", languageId) + ex.Message));
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + ex.Message);
            }
            return null;

        }


        /// <summary>
        /// Any execution failure is logged and gives null with no message, but an invalid query
        /// throws before the try.
        /// </summary>
        public IEnumerable<object> PreviewData(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource = null)
        {
            //Removendo ponto e virgula que pode ter no fim da Query
            sql = sql.Replace(";", string.Empty);

            if (!Util.QueryCheck.ValidQuery(sql, out var queryMensage))
            {
                throw new InvalidOperationException(queryMensage);
            }

            try
            {
                //executando em um unico banco, para contar as execuções
                using (SqlConnection scopoConn = new SqlConnection(connectionString))
                {

                    scopoConn.Open();
                    //Obter das criando os campos com os mesmos formatos, ja sendo parametrizado, substituido os *
                    Dictionary<string, object> dapperParams = getParamsToDapperQuery(filterValue);

                    var dapperResult = scopoConn.Query(sql, dapperParams).ToList();

                    //Apenas para limpar os dados da memória
                    scopoConn.Close();
                    return dapperResult;

                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// There is no try here, so connection and query errors reach the caller as they are.
        /// </summary>
        public IEnumerable<Domain.DTO.PresentationChartSingleDataDTO> PresentationSimpleData(string connectionString, string sql, string GrouperField, string ValueField, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource = null)
        {
            //Removendo ponto e virgula que pode ter no fim da Query
            sql = sql.Replace(";", string.Empty);

            //Removendo chaves @ que podem vir na string de defaults 
            GrouperField = Util.QueryFix.CheckeAndRepairSqlParamName(sql, GrouperField);
            ValueField = Util.QueryFix.CheckeAndRepairSqlParamName(sql, ValueField);


            if (!Util.QueryCheck.ValidQuery(sql, out var queryMensage))
            {
                throw new InvalidOperationException(queryMensage);
            }

            //Verificar se a consulta possui defaults protegido no nome dos campos
            if (Util.QueryCheck.IsProtectedColunmName(ValueField))
            {
                throw new ArgumentException(Util.TranslateMessages.Translate("Por favor, na sua Query, é obrigatório nomear a coluna:", languageId) + " " + ValueField);
            }


            // The column names are bracket-quoted here, while the user query is embedded as it
            // stands after ValidQuery.
            var grouperColumn = QuoteIdentifier(GrouperField);
            var valueColumn = QuoteIdentifier(ValueField);

            // The user query is wrapped as a derived table aliased "data", so the grouping and
            // value columns must be column names that query outputs. Every semicolon was stripped
            // earlier, including any inside string literals, because a statement terminator inside
            // the parentheses would break this wrapper. "order by 1" sorts by the grouping column.
            var querybuilder = @$"select {grouperColumn} as name, SUM({valueColumn}) as value 
                               from ({sql}) data 
                               group by {grouperColumn} 
                               order by 1";

            using (SqlConnection scopoConn = new SqlConnection(connectionString))
            {
                scopoConn.Open();

                //Obter das criando os campos com os mesmos formatos, ja sendo parametrizado, substituido os *
                Dictionary<string, object> dapperParams = getParamsToDapperQuery(filterValue);


                var dapperResult = scopoConn.Query<PresentationChartSingleDataDTO>(querybuilder, dapperParams).ToList();

                //Apenas para limpar os dados da memória
                scopoConn.Close();

                return dapperResult;


            }

        }

        



        /// <summary>
        /// Execution errors are rethrown as InvalidOperationException with a translated prefix.
        /// Validation errors above throw before the try.
        /// </summary>
        public IEnumerable<Domain.DTO.PresentationChartMultiDataDTO> PresentationMultiData(string connectionString, string sql, string[] GrouperField, string ValueField, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource = null)
        {
            //Removendo ponto e virgula que pode ter no fim da Query
            sql = sql.Replace(";", string.Empty);

            //Removendo chaves @ que podem vir na string de defaults 
            ValueField = Util.QueryFix.CheckeAndRepairSqlParamName(sql, ValueField);
            for (int i = 0; i < GrouperField.Count(); i++)
            {
                GrouperField[i] = Util.QueryFix.CheckeAndRepairSqlParamName(sql, GrouperField[i]);
            }

            if (!Util.QueryCheck.ValidQuery(sql, out var queryMensage))
            {
                throw new InvalidOperationException(queryMensage);
            }
            //Verificar se a consulta possui defaults protegido no nome dos campos
            if (Util.QueryCheck.IsProtectedColunmName(ValueField))
            {
              
                throw new ArgumentException(Util.TranslateMessages.Translate("Por favor, na sua Query, é obrigatório nomear a coluna:", languageId) + " " + ValueField);
               
            }


            // The quoting happens after CheckeAndRepairSqlParamName, so the bracketed names are
            // the repaired ones.
            var grouperColumn0 = QuoteIdentifier(GrouperField[0]);
            var grouperColumn1 = QuoteIdentifier(GrouperField[1]);
            var valueColumn = QuoteIdentifier(ValueField);

            // GrouperField must hold at least two entries, because index 1 is read above. Any
            // entries after the second are repaired but not used in the query.
            var querybuilder = @$"select {grouperColumn0} as name, {grouperColumn1} as namedata, SUM({valueColumn}) as value
                               from ({sql}) data 
                               group by {grouperColumn0},
                                        {grouperColumn1} 
                               order by 1,2 ";

            try
            {
                //executando em um unico banco, para contar as execuções
                using (SqlConnection scopoConn = new SqlConnection(connectionString))
                {

                    scopoConn.Open();


                    //Obter das criando os campos com os mesmos formatos, ja sendo parametrizado, substituido os *
                    Dictionary<string, object> dapperParams = getParamsToDapperQuery(filterValue);

                    var dapperResult = scopoConn.Query<ProviderSqlServer.DTO.PresentationChartMultiQueryDTO>(querybuilder, dapperParams).ToList();

                    //Apenas para limpar os dados da memória
                    scopoConn.Close();


                    // GroupBy keeps the order in which keys first appear. Since the query orders
                    // by name and then namedata, the series come out sorted by name and each
                    // series' points by namedata.
                    var series = dapperResult.GroupBy(serie => serie.Name).Select(seriesGrupo => seriesGrupo);
                    List<Domain.DTO.PresentationChartMultiDataDTO> retorno = new List<PresentationChartMultiDataDTO>();


                    //rod each serie
                    foreach (var serie in series)
                    {
                        List<Domain.DTO.PresentationChartSingleDataDTO> singleDataDTOs = new List<PresentationChartSingleDataDTO>();


                        foreach (var data in serie)
                        {
                            Domain.DTO.PresentationChartSingleDataDTO singleDataDTO = new Domain.DTO.PresentationChartSingleDataDTO()
                            {
                                Name = data.NameData,
                                Value = data.Value
                            };


                            singleDataDTOs.Add(singleDataDTO);
                        }
                        Domain.DTO.PresentationChartMultiDataDTO presentationChartMultiDataDTO = new Domain.DTO.PresentationChartMultiDataDTO()
                        {
                            Name = serie.Key,
                            Series = singleDataDTOs


                        };


                        retorno.Add(presentationChartMultiDataDTO);
                    }




                    return retorno;

                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("PresentationMultiData: Erro ao executar SQL:  " + ex.Message);
                throw new InvalidOperationException(Util.TranslateMessages.Translate("Erro ao executar o SQL enviado: ", languageId) + ex.Message);
            }

        }


        /// <summary>
        /// Delimita o nome de coluna como identificador do SQL Server
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        private static string QuoteIdentifier(string columnName)
        {
            // Brackets make the name a single SQL Server identifier, and doubling "]" keeps a
            // closing bracket inside the name from ending it. For example, "a]b" becomes "[a]]b]".
            // A null name becomes "[]".
            return "[" + (columnName ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Retornar os parametros no formato do Dapper
        /// </summary>
        /// <param name="filterValue"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        private Dictionary<string, object> getParamsToDapperQuery(List<FilterValueDTO> filterValue)
        {
            Dictionary<String, object> dParams = new Dictionary<string, object>();
            // filterValue must not be null, or the foreach throws before any parameter is built.
            foreach (var pv in filterValue)
            {
                try
                {
                    // DataType is compared in lower case, so "Integer" and "INTEGER" match. A null
                    // DataType or Label throws, and that is rethrown below as an ArgumentException
                    // naming the parameter.
                    switch (pv.DataType.ToLower())
                    {
                        case "string":
                            // Keys are stored without "@". An empty Value falls back to
                            // DefaultValue. A second filter with the same label makes
                            // Dictionary.Add throw, and that is reported as a parameter error.
                            dParams.Add(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? pv.DefaultValue : pv.Value);
                            break;
                        case "integer":
                            // When both Value and DefaultValue are empty, int.Parse throws and the
                            // whole call fails. Parsing uses the current culture, so "1,5" and
                            // "1.5" read differently across locales; the same applies to the
                            // decimal and date cases.
                            dParams.Add(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? int.Parse(pv.DefaultValue) : int.Parse(pv.Value));
                            break;
                        case "date":
                            // .Date drops the time, so "2020-05-01 14:30" is sent as midnight of
                            // that day.
                            dParams.Add(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? DateTime.Parse(pv.DefaultValue).Date : DateTime.Parse(pv.Value).Date);
                            break;
                        case "datetime":
                            dParams.Add(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? DateTime.Parse(pv.DefaultValue) : DateTime.Parse(pv.Value));
                            break;
                        case "currentdatetime":
                            // An empty value means the server process's local time at the moment
                            // the parameters are built, not DefaultValue.
                            dParams.Add(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? DateTime.Now : DateTime.Parse(pv.Value));
                            break;
                        case "decimal":
                            dParams.Add(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? decimal.Parse(pv.DefaultValue) : decimal.Parse(pv.Value));
                            break;
                        default:
                            // Unknown types are passed through as strings, the same as "string".
                            dParams.Add(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? pv.DefaultValue : pv.Value);
                            break;

                    }
                    Console.WriteLine("Add.Params: " + pv.DataType + "|" + pv.Label + "|" + pv.DefaultValue + "|" + pv.Value);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Erro ProviderSqlServer.getParams: " + ex.Message);
                    throw new ArgumentException($"Erro encontrado no parâmetro: {pv.Alias} | {pv.Label} do tipo {pv.DataType} com valor {pv.Value}: " + ex.Message);
                }
            }

            return dParams;
        }


        /// <summary>
        /// Retornar os parametros no formato do SqlCommand
        /// </summary>
        /// <param name="filterValue"></param>
        /// <param name="command"></param>
        /// <exception cref="ArgumentException"></exception>
        private void addParamsSqlQuery(List<FilterValueDTO> filterValue, SqlCommand command)
        {
            // This follows the same type rules and fallbacks as getParamsToDapperQuery but for a
            // SqlCommand. AddWithValue infers the SQL type from the CLR value produced here, so
            // the parse choice decides the parameter type.
            foreach (var pv in filterValue)
            {
                try
                {
                    switch (pv.DataType.ToLower())
                    {
                        case "string":
                            command.Parameters.AddWithValue(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? pv.DefaultValue : pv.Value);
                            break;
                        case "integer":
                            command.Parameters.AddWithValue(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? int.Parse(pv.DefaultValue) : int.Parse(pv.Value));
                            break;
                        case "date":
                            command.Parameters.AddWithValue(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? DateTime.Parse(pv.DefaultValue).Date : DateTime.Parse(pv.Value).Date);
                            break;
                        case "datetime":
                            command.Parameters.AddWithValue(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? DateTime.Parse(pv.DefaultValue) : DateTime.Parse(pv.Value));
                            break;
                        case "currentdatetime":
                            command.Parameters.AddWithValue(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? DateTime.Now : DateTime.Parse(pv.Value));
                            break;
                        case "decimal":
                            command.Parameters.AddWithValue(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? decimal.Parse(pv.DefaultValue) : decimal.Parse(pv.Value));
                            break;
                        default:
                            command.Parameters.AddWithValue(pv.Label.Replace("@", String.Empty), String.IsNullOrEmpty(pv.Value) ? pv.DefaultValue : pv.Value);
                            break;

                    }
                    Console.WriteLine("Add.Params: " + pv.DataType + "|" + pv.Label + "|" + pv.DefaultValue + "|" + pv.Value);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Erro ProviderSqlServer.addParamsSqlAdapter: " + ex.Message);
                    throw new ArgumentException($"Erro encontrado no parâmetro: {pv.Alias} | {pv.Label} do tipo {pv.DataType} com valor {pv.Value}: " + ex.Message);
                }
            }
        }



        /// <summary>
        /// Faz o calculo do custo da Query
        /// </summary>
        /// <param name="builderCalculateDTO"></param>
        /// <param name="builderResult"></param>
        /// <param name="languageId"></param>
        private void ProcessingCostOfQueryAndUpdateBuilderCalculate(BuilderCalculateDTO builderCalculateDTO, BuilderCalculateResultDTO builderResult, int languageId)
        {
            int processingCost = 0;

            //Caso a chamada não for esteja inserida dentro de um TRY
            try
            {
                processingCost = ProcessingCostOfQuery(builderCalculateDTO.ConnectionString,
               builderCalculateDTO.Sql,
               builderCalculateDTO.FilterValue,
               languageId);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao verificar custo do SQL: " + ex.Message);
                builderResult.Messages.Add(new ProviderMessage(ProviderMessageType.Error, ex.Message));
                return;
            }
            
            builderResult.ProcessingCostQuery = processingCost;
        }

        /// <summary>
        /// Faz o calculo do custo da query e atualiza a classe BuilderResultDTO passada no paramentro
        /// </summary>
        /// <param name="value"></param>
        /// <param name="builderResult"></param>
        /// <param name="languageId"></param>
        private void ProcessingCostOfQueryAndUpdateTestQueryAndProcessingCostDTO(TestQueryAndProcessingCostDTO value, BuilderResultDTO builderResult, int languageId)
        {
            int processingCost = 0;

            try
            {
                processingCost = ProcessingCostOfQuery(value.ConnectionString,
               value.Sql,
               value.FilterValue,
               languageId);
            }
            catch (Exception ex)
            {
                builderResult.Messages.Add(new ProviderMessage(ProviderMessageType.Error, ex.Message));
                return;
            }

            builderResult.ProcessingCostQuery = processingCost;

            // Atualizar totalizadores
            CalculateProcessingCostQueryAndUpdateBuilderResultDTO(value, builderResult);
        }

        /// <summary>
        /// Faz o calculo do custo de execução de uma Query e retorna o valor 
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="sql"></param>
        /// <param name="filterValueList"></param>
        /// <param name="languageId"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        private int ProcessingCostOfQuery(string connectionString, string sql, List<FilterValueDTO> filterValueList, int languageId)
        {
            int processingCost = 0;

            try
            {
                using (SqlConnection scopoConn = new SqlConnection(connectionString))
                {
                    SqlCommand command = scopoConn.CreateCommand();
                    command.CommandType = CommandType.Text;
                    command.Connection = scopoConn;

                    scopoConn.Open();

                    //explain query plan: SET SHOWPLAN_ALL must be the only statement of its batch;
                    //while it is on, the query is not run and returns its estimated plan rows instead
                    command.CommandText = "SET SHOWPLAN_ALL ON";
                    command.ExecuteNonQuery();
                    command.CommandText = sql;

                    //fix parameters
                    addParamsSqlQuery(filterValueList, command);

                    //fetch result
                    System.Data.DataTable table = new System.Data.DataTable();
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(table);

                    //get cost index (the plan column TotalSubtreeCost)
                    int index = 0;
                    foreach (DataColumn col in table.Columns)
                    {
                        if (col.ColumnName.Contains("Cost"))
                        {
                            //Encontrou o cost, finaliza o loop
                            break;
                        }
                        index++;
                    }

                    foreach (DataRow row in table.Rows)
                    {
                        Console.WriteLine(row[0]);

                        //A linha do próprio SELECT traz o custo total
                        if (Convert.ToString(row["Type"]).Equals("SELECT"))
                        {
                            try
                            {
                                //extract cost
                                processingCost = Convert.ToInt32(row[index]);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("Erro buscar resultado SHOWPLAN: " + ex.Message);
                                throw;
                            }
                        }

                        // A cartesian join in the plan rejects the query outright. This exception
                        // is caught below and rethrown with the cost-calculation prefix.
                        if (Convert.ToString(row["Warnings"]).Contains("NO JOIN PREDICATE"))
                        {
                            throw new InvalidOperationException(Util.TranslateMessages.Translate("A Query gerou um produto cartesiano, favor revisar e realizar ajuste", languageId));
                        }
                    }
                    //Apenas para limpar os dados da memória
                    scopoConn.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao verificar custo do SQL: " + ex.Message);
                throw new InvalidOperationException(Util.TranslateMessages.Translate("Erro ao calcular custo da query: ", languageId) + ex.Message);
            }

            return processingCost;
        }

        /// <summary>
        /// Converte o custo de execução do PLAN
        /// </summary>
        /// <param name="selectStatementText"></param>
        /// <returns></returns>
        private int ConvertExecPlanCostToInt(string selectStatementText)
        {

            // A "K" suffix means thousands, so "12K" gives 12000 and "7" gives 7. Any other text
            // makes Convert.ToInt32 throw FormatException.
            int cost = 0;
            if (selectStatementText.Contains("K"))
            {
                cost = Convert.ToInt32(selectStatementText.Replace("K", string.Empty)) * 1000;
            }
            else
            {
                cost = Convert.ToInt32(selectStatementText);
            }

            return cost;
        }


        /// <summary>
        /// Calculando o porcentagem de custo da Query de acordo com os parametro e trás:
        /// PercentageOfProcessingCostLimit (a porcentagem de custo da query de acordo com o limite)
        /// IsProcessingCostLimitExceeded (bolera caso o valor ultrapasse o limite)
        /// HasProcessingCostLimitWarning (bolera caso o valor ultrapasse a porcentagem de aviso)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="builderResult"></param>
        private void CalculateProcessingCostQueryAndUpdateBuilderResultDTO(TestQueryAndProcessingCostDTO value, BuilderResultDTO builderResult)
        {
            //Transformando porcentagem em decimal
            double percentageWarning = (double)value.QueryCostWarningPercentage / 100;
            // This is the warning threshold in cost units. For example, a limit of 1000 with a
            // warning percentage of 80 gives 800.
            double processingCostWarning = value.QueryProcessingCostLimit * percentageWarning;

            //Calculando a porcentagem de custo da Query de acordo com o Limite
            builderResult.PercentageOfProcessingCostLimit = (int)(((double)builderResult.ProcessingCostQuery / value.QueryProcessingCostLimit) * 100);


            // Verificando se o custo da query ultrapassa o limite e informando aviso
            if (builderResult.ProcessingCostQuery > value.QueryProcessingCostLimit)
            {
                builderResult.IsProcessingCostLimitExceeded = true;
            }
            else if (builderResult.ProcessingCostQuery > processingCostWarning)
            {
                builderResult.HasProcessingCostLimitWarning = true;
            }
        }
    }

}
