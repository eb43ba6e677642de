using System;
using System.Collections.Generic;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using Dapper;
using Domain.Interfaces;
using Domain.DTO;
using Domain.Classes;
using Util;
using Domain.Notify;

namespace ProviderOracle
{
    public class ProviderBuilderOracle : IProviderBuilder
    {

        /// <summary>
        /// Método que executa Query para criar o Modelo da Query
        /// </summary>
        /// <param name="testQueryValue">Modelo da Query</param>
        /// <returns>BuilderResultDTO</returns>
        public BuilderResultDTO TestQueryAndProcessingCost(TestQueryAndProcessingCostDTO testQueryValue, int languageId, DataSource ds)
        {

            BuilderResultDTO result = new BuilderResultDTO();
            result.QueryFields = new List<QueryFieldsDTO>();

            result.Messages = new List<ProviderMessage>();

            //Alterando tratamento de nulls para SELECT de Subselect
            foreach (FilterValueDTO filter in testQueryValue.FilterValue)
            {
                //Aplicando tratamento abaixo somente em campos do tipo Subselect
                if (filter.DataType.Equals("Subselect") && !string.IsNullOrEmpty(filter.Value))
                {
                    //Removendo OR IS NULL da query
                    testQueryValue.Sql = testQueryValue.Sql.Replace(("OR " + filter.Label + " IS NULL"), "");

                }
            }

            foreach (FilterValueDTO filter in testQueryValue.FilterValue)
            {
                //Aplicando tratamento abaixo somente em campos do tipo Subselect
                if (filter.DataType.Equals("Subselect") && string.IsNullOrEmpty(filter.Value))
                {
                    //Trocando NULL por NOT NULL somente na comparação do próprio filtro
                    testQueryValue.Sql = testQueryValue.Sql.Replace("OR " + filter.Label + " IS NULL", "OR " + filter.Label + " IS NOT NULL");

                }
            }

            //Tratamento para remover ";" do sql e substitui o "@" caso tenha
            testQueryValue.Sql = testQueryValue.Sql.Replace(";", string.Empty);
            testQueryValue.Sql = testQueryValue.Sql.Replace("@", ":");

            // Verificando se o SQL é valido e complicaĉões
            try {
                CheckSqlAndConnectionString(testQueryValue.Sql, testQueryValue.ConnectionString, languageId);
            }
            catch (Exception ex) {
                result.Messages.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, ex.Message));
                return result;
            }

            if (result.Messages?.Count > 0) {
                return result;
            }

            //localiza o valor de custo de execução
            if (testQueryValue.QueryProcessingCostLimit > 0)
            {     
                ProcessingCostOfQueryAndUpdateTestQueryAndProcessingCostDTO(testQueryValue,result, languageId, ds);   

                //Verificando problemas de custo computacional da Query 
                if (result.IsProcessingCostLimitExceeded || result.Messages?.Count > 0)
                {
                    return result;
                }
            }


            try
            {
                using(OracleConnection conn = new OracleConnection(testQueryValue.ConnectionString))
                {
                    conn.Open();
                    //Montando parametros com informações do filtro, para usar como Paramaetro Dapper.
                    Dictionary<string, dynamic> param = getParamsToDapperQuery(testQueryValue.FilterValue);

                    //executa a query de teste
                    List<dynamic> listResult = conn.Query<dynamic>(testQueryValue.Sql, param).ToList();


                    //monta lista com os campos encontrados na consulta. 
                    if (listResult.Count > 0)
                    {
                        foreach (System.ComponentModel.PropertyDescriptor prop in System.ComponentModel.TypeDescriptor.GetProperties(listResult[0]))
                        {
                            //monta lista com os campos encontrados na consulta. 
                            if (result.QueryFields.Where(c => c.ColumnName == prop.DisplayName).FirstOrDefault() == null)
                            {
                                result.QueryFields.Add(new QueryFieldsDTO()
                                {
                                    ColumnName = prop.DisplayName,
                                    DataType = prop.PropertyType.FullName.ToUpper().Replace("SYSTEM.", string.Empty)
                                });


                                //Log no Console dos campos retornados pela query
                                Console.WriteLine(prop.DisplayName + " | " + prop.PropertyType.FullName);
                            }
                        }

                        //Verifica se Valida se todas as colunas da consulta estão com os nomnes protegidos. Ex.(username,password, email)
                        if(!QueryCheck.IsColumnNameValid(listResult[0], out string message)){
                            result.Messages.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, message));
                            return result;
                        }
                    }

                    conn.Close();    

                    //Prenchendo lista de retorno do método com o resultado da query de teste
                    result.QueryResult = listResult;

                    return result;
                }
            }
            catch (Exception ex)
            {
                result.Messages.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, TranslateMessages.Translate("Erro ao executar o SQL enviado: ", languageId) + ex.Message));
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + ex.Message);
            }

            return result;
        }

        public BuilderCalculateResultDTO CalculateProcessingCostQuery(BuilderCalculateDTO builderCalculate, int languageId, DataSource dataSource = null)
        {

            BuilderCalculateResultDTO result = new BuilderCalculateResultDTO();
            result.Messages = new List<ProviderMessage>();

            //Tratamento para remover ";" do sql e substitui o "@" caso tenha
            builderCalculate.Sql = builderCalculate.Sql.Replace(";", string.Empty);
            builderCalculate.Sql = builderCalculate.Sql.Replace("@", ":");

            // Verificando se o SQL é valido e complicaĉões
            try {
                CheckSqlAndConnectionString(builderCalculate.Sql, builderCalculate.ConnectionString, languageId);
            }
            catch (Exception ex) {
                result.Messages.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, ex.Message));
                return result;
            }

            //Calcula o COST da Query e atualiza o result
            ProcessingCostOfQueryAndUpdateBuilderCalculate(builderCalculate, result, languageId);
            
            return result;
        }

        private bool CheckSqlAndConnectionString (string sql, string connectionString, int languageId) {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new InvalidOperationException(TranslateMessages.Translate("String de conexão não pode ser nulo", languageId));
            }
            if (string.IsNullOrEmpty(sql))
            {
                throw new InvalidOperationException(TranslateMessages.Translate("SQL não pode ser nulo", languageId));
            }


            if (!QueryCheck.ValidQuery(sql, out string msgErro))
            {
                throw new InvalidOperationException(msgErro);
            }

            return true;
        }


        public IEnumerable<dynamic> ExecuteQuery(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, out List<ProviderMessage> result)
        {
            result = new List<ProviderMessage>();

            //Tratamento para remover ";" do sql e substitui o "@" caso tenha
            sql = sql.Replace(";", string.Empty);
            sql = sql.Replace("@",":");

            if (string.IsNullOrEmpty(connectionString))
            {
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, TranslateMessages.Translate("String de conexão não pode ser nulo", languageId)));
            }
            if (string.IsNullOrEmpty(sql))
            {
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, TranslateMessages.Translate("SQL não pode ser nulo", languageId)));
            }

            //Se tiver erros, retorna lista de erro
            if (result.Count > 0)
            {
                return null;
            }

            //Verificando se sql foi preenchido. Se sim, valida.
            if (!QueryCheck.ValidQuery(sql, out string msgErro)){
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, msgErro));
                return null;
            }

            try
            {
                using(OracleConnection conn = new OracleConnection(connectionString))
                {
                    conn.Open();
                    //Montando parametros com informações do filtro, para usar como Paramaetro Dapper.
                    if (filterValue == null) {
                        List<dynamic> notificationQueryFilterListResult = conn.Query<dynamic>(sql).ToList();
                        conn.Close();
                        return notificationQueryFilterListResult;
                    }     
                    else {
                        Dictionary<string, dynamic> param = getParamsToDapperQuery(filterValue);
                        //Executa sql da Dashboard
                        List<dynamic> listResult = conn.Query<dynamic>(sql, param).ToList();               
                        conn.Close();
                        return listResult;                        
                    }                
                }
            }
            catch (Exception ex)
            {
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, "Erro ao executar o SQL enviado: " + ex.Message));
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + ex.Message);
            }

            return null;
        }

        public DataTable ExecuteQueryDataSet(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, out List<ProviderMessage> result, DataSource dataSource = null, List<NotificationQueryFilterDTO> listNotificationQueryFilter = null)
        {
            result = new List<ProviderMessage>();

            //Tratamento para remover ";" do sql e substitui o "@" caso tenha
            sql = sql.Replace(";", string.Empty);
            sql = sql.Replace("@",":");

            if (string.IsNullOrEmpty(connectionString))
            {
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, TranslateMessages.Translate("String de conexão não pode ser nulo", languageId)));
            }
            if (string.IsNullOrEmpty(sql))
            {
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, TranslateMessages.Translate("SQL não pode ser nulo", languageId)));
            }

            //Se tiver erros, retorna lista de erro
            if (result.Count > 0)
            {
                return null;
            }

            //Verificando se sql foi preenchido. Se sim, valida.
            if (!QueryCheck.ValidQuery(sql, out string msgErro)){
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, msgErro));
                return null;
            }

            // Update filter default values with notification query option values
            if (listNotificationQueryFilter != null) {
                foreach (FilterValueDTO filterObj in filterValue) {
                    foreach (NotificationQueryFilterDTO option in listNotificationQueryFilter) {
                        if (filterObj.Alias.Equals(option.Key)) {
                            filterObj.Value = option.Value;
                        }
                    }
                }
            }

            try
            {
                using(OracleConnection conn = new OracleConnection(connectionString))
                {
                    conn.Open();
                    
                    OracleCommand command = conn.CreateCommand();
                    command.CommandText = sql;
                    command.CommandType = CommandType.Text;
                    command.BindByName = true;

                    DataTable dtTable = new DataTable();
                    OracleDataAdapter da = new OracleDataAdapter(command);
                    //Montando parametros com informações do filtro, para usar como Paramaetro Dapper.
                    addParamsOracleQuery(filterValue, command);

                    da.Fill(dtTable);
                    conn.Close();
                    return dtTable;                
                    
                }
            }
            catch (Exception ex)
            {
                result.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, TranslateMessages.Translate("Erro ao executar o SQL enviado: ",languageId) + ex.Message));
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + ex.Message);
            }

            return null;
        }


        /// <summary>
        /// Executa query para preview de dados.
        /// </summary>
        /// <param name="connectionString">String de conexão com a base de dados</param>
        /// <param name="sql">SQL para execução</param>
        /// <param name="filterValue">Lista de parametros do Dashboards</param>
        public IEnumerable<dynamic> PreviewData(string connectionString, string sql, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource = null)
        {   
            //Tratamento para remover ";" do sql e substitui o "@" caso tenha
            sql = sql.Replace(";", string.Empty);
            sql = sql.Replace("@",":");

            //Verificando se sql foi preenchido. Se sim, valida.
            if (!QueryCheck.ValidQuery(sql, out string msgErro))
            {
                throw new InvalidOperationException(msgErro);
            }

            try
            {
                using(OracleConnection conn = new OracleConnection(connectionString))
                {
                    conn.Open();
                    //Montando parametros com informações do filtro, para usar como Paramaetro Dapper.
                    Dictionary<string, dynamic> param = getParamsToDapperQuery(filterValue);

                    //Executa sql da Dashboard
                    List<dynamic> listResult = conn.Query<dynamic>(sql, param).ToList();               
                    conn.Close();
                    return listResult;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ProviderBuilder: Erro ao executar SQL:  " + ex.Message);
            }

            return null;
        }


        /// <summary>
        /// Acessa DB e carrega dados da Dashboard para ser utilizado nos gráficos e tabelas simples. Ex. (chart-bar.html, chart-pie.html, donuts-demo.html,multi-area-demo.html)
        /// Para maiores detalhes entre no site: https://swimlane.gitbook.io/ngx-charts/examples/bar-charts/simple
        /// </summary> 
        /// <param name="connectionString">String de conexão com a base de dados</param>
        /// <param name="sql">SQL para execução</param>
        /// <param name="grouperField">Collection com os campos "agrupadores" String[] = { campo, campo}</param>
        /// <param name="valueField">Campos com o resultado do cálculo de Soma na BBDD</param>
        /// <returns>Lst<PresentationChartSingleData></returns>
        public IEnumerable<PresentationChartSingleDataDTO> PresentationSimpleData(string connectionString, string sql, string GrouperField,
            string ValueField, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource = null)
        {
            string msgErro;

            //Alterando tratamento de nulls para SELECT de Subselect
            foreach (FilterValueDTO filter in filterValue)
            {
                //Aplicando tratamento abaixo somente em campos do tipo Subselect
                if (filter.DataType.Equals("Subselect") && !string.IsNullOrEmpty(filter.Value))
                {
                    //Removendo OR NULL da query
                    sql = sql.Replace(("OR " + filter.Label + " IS NULL"), "");
                }
            }

            foreach (FilterValueDTO filter in filterValue)
            {
                //Aplicando tratamento abaixo somente em campos do tipo Subselect
                if (filter.DataType.Equals("Subselect") && string.IsNullOrEmpty(filter.Value))
                {
                    //Trocando NULL por NOT NULL somente na comparação do próprio filtro
                    sql = sql.Replace("OR " + filter.Label + " IS NULL", "OR " + filter.Label + " IS NOT NULL");

                }
            }

            //Tratamento para remover ";" do sql e substitui o "@" caso tenha
            sql = sql.Replace(";", string.Empty);
            sql = sql.Replace("@",":");

            //Verificando se nome do campo de retorno da query é valido.
            GrouperField = QueryFix.CheckeAndRepairSqlParamName(sql, GrouperField);
            ValueField = QueryFix.CheckeAndRepairSqlParamName(sql, ValueField);


            //Verificando se sql foi preenchido. Se sim, valida.
            if (!QueryCheck.ValidQuery(sql, out msgErro))
            {
                throw new InvalidOperationException(msgErro);
            }

            if (QueryCheck.IsProtectedColunmName(ValueField)) {
                throw new ArgumentException(TranslateMessages.Translate("Por favor, na sua Query, é obrigatório nomear a coluna:", languageId) + " " + ValueField);
            }

            //Prepara sql para ser executado. O Swimlane exige os campos "name" e "value".
            string query = $@"select {GrouperField} as name, SUM({ValueField}) as value 
                               from ({sql}) data 
                               group by {GrouperField} 
                               order by 1";

            using(OracleConnection conn = new OracleConnection(connectionString))
            {
                conn.Open();
                //Montando parametros com informações do filtro, para usar como Paramaetro Dapper.
                Dictionary<string, dynamic> param = getParamsToDapperQuery(filterValue);
                
                //Executa sql da Dashboard
                List<PresentationChartSingleDataDTO> listResult = conn.Query<PresentationChartSingleDataDTO>(query, param).ToList();               
                conn.Close();
                return listResult;
            }

        }


        /// <summary>
        /// Acessa DB e carrega dados da Dashboard para ser utilizado nos gráficos e tabelas Multi. Ex. (multi-area-demo.html, multi-bar-demo.html, multi-line-demo.html,multi-line-demo.html)
        /// Para maiores detalhes entre no site: https://swimlane.gitbook.io/ngx-charts/examples/bar-charts/simple
        /// </summary> 
        /// <param name="connectionString">String de conexão com a base de dados</param>
        /// <param name="sql">SQL para execução</param>
        /// <param name="grouperField">Collection com os campos "agrupadores" string[] = { campo, campo}</param>
        /// <param name="valueField">Campos com o resultado do cálculo de Soma na BBDD</param>
        /// <param name="filterValue">Lista de parametros do Dashboards</param>
        public IEnumerable<PresentationChartMultiDataDTO> PresentationMultiData(string connectionString, string sql,
                    string[] GrouperField, string ValueField, List<FilterValueDTO> filterValue, int languageId, DataSource dataSource = null)
        {
            string msgErro;

                        //Alterando tratamento de nulls para SELECT de Subselect
            foreach (FilterValueDTO filter in filterValue)
            {
                //Aplicando tratamento abaixo somente em campos do tipo Subselect
                if (filter.DataType.Equals("Subselect") && !string.IsNullOrEmpty(filter.Value))
                {
                    //Removendo OR NULL da query
                    sql = sql.Replace(("OR " + filter.Label + " IS NULL"), "");
                }
            }

            foreach (FilterValueDTO filter in filterValue)
            {
                //Aplicando tratamento abaixo somente em campos do tipo Subselect
                if (filter.DataType.Equals("Subselect") && string.IsNullOrEmpty(filter.Value))
                {
                    //Trocando NULL por NOT NULL somente na comparação do próprio filtro
                    sql = sql.Replace("OR " + filter.Label + " IS NULL", "OR " + filter.Label + " IS NOT NULL");

                }
            }
            //Tratamento para remover ";" do sql e substitui o "@" caso tenha
            sql = sql.Replace(";", string.Empty);
            sql = sql.Replace("@",":");

            //Verificando se nome do campo de retorno da query é valido.
            ValueField = QueryFix.CheckeAndRepairSqlParamName(sql, ValueField);
            for (int i = 0; i < GrouperField.Count(); i++) {
                GrouperField[i] = QueryFix.CheckeAndRepairSqlParamName(sql, GrouperField[i]);
            }

            //Verificando se sql foi preenchido. Se sim, valida.
            if (!QueryCheck.ValidQuery(sql, out msgErro))
            {
                throw new InvalidOperationException(msgErro);
            }

            if (QueryCheck.IsProtectedColunmName(ValueField)) {
                throw new ArgumentException(TranslateMessages.Translate("Por favor, na sua Query, é obrigatório nomear a coluna:", languageId) + " " + ValueField);
            }

            string query = $@"select {GrouperField[0]} as name, {GrouperField[1]} as namedata, SUM({ValueField}) as value
                               from ({sql}) data 
                               group by {GrouperField[0]},
                                        {GrouperField[1]}
                                order by 1,2 ";

            try
            {
                using(OracleConnection conn = new OracleConnection(connectionString))
                {
                    conn.Open();
                    //Montando parametros com informações do filtro, para usar como Paramaetro Dapper.
                    Dictionary<string, dynamic> param = getParamsToDapperQuery(filterValue);

                    //Executa SQL da Dashboard
                    List<ProviderOracle.DTO.PresentationChartMultiQueryDTO> result = conn.Query<ProviderOracle.DTO.PresentationChartMultiQueryDTO>(query, param).ToList();               
                    conn.Close();
                    
                    //Trata dados para enviar para interface
                    var series = from t in result
                                group t by t.Name into seriesGrupo
                                select seriesGrupo;


                    List<PresentationChartMultiDataDTO> multiData = new List<PresentationChartMultiDataDTO>();
                    

                    foreach (var serie in series)
                    {
                        List<PresentationChartSingleDataDTO> seriesPoints = new List<PresentationChartSingleDataDTO>();
                        
                        foreach (ProviderOracle.DTO.PresentationChartMultiQueryDTO pont in serie)
                        {
                            PresentationChartSingleDataDTO singleData = new PresentationChartSingleDataDTO
                            {
                                Name = pont.NameData,
                                Value = pont.Value
                            };

                            seriesPoints.Add(singleData);

                        }

                        PresentationChartMultiDataDTO multiD = new PresentationChartMultiDataDTO()
                        {
                            Name = serie.Key,
                            Series = seriesPoints
                        };

                        multiData.Add(multiD);

                    }

                    return multiData;


                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("PresentationMultiData: Erro ao executar SQL:  " + ex.Message);
                throw new InvalidOperationException(TranslateMessages.Translate("Erro ao executar o SQL enviado: ", languageId) +ex.Message);
            }



        }

        //Montando parametros com informações do filtro, para usar como Paramaetro Dapper.
        private Dictionary<string, dynamic> getParamsToDapperQuery (List<FilterValueDTO> filterValue)
        {
            Dictionary<string, dynamic> paramDapperQuery = new Dictionary<string, dynamic>();

            foreach (FilterValueDTO obj in filterValue)
            {
                try
                {
                    switch(obj.DataType.ToLower()) 
                    {                    
                        case "string":                                        
                            paramDapperQuery.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? obj.DefaultValue : obj.Value);
                            break;

                        case "integer":      
                            paramDapperQuery.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? Int32.Parse(obj.DefaultValue) : Int32.Parse(obj.Value));
                            break;

                        case "date":
                            paramDapperQuery.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? DateTime.Parse(obj.DefaultValue).Date : DateTime.Parse(obj.Value).Date);                        
                            break;
                            
                        case "datetime":
                            paramDapperQuery.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? DateTime.Parse(obj.DefaultValue) : DateTime.Parse(obj.Value));                        
                            break;
                            
                        case "currentdatetime":
                            paramDapperQuery.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? DateTime.Now : DateTime.Parse(obj.Value));                           
                            break;

                        case "decimal":
                            paramDapperQuery.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? decimal.Parse(obj.DefaultValue) : decimal.Parse(obj.Value));
                            break;

                        default:
                            paramDapperQuery.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? obj.DefaultValue : obj.Value);
                            break;

                    }
                    Console.WriteLine("Add.Params: " + obj.DataType + "|" + obj.Label + "|" + obj.DefaultValue + "|" + obj.Value);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Erro ProviderOracle.getParams: " + e.Message);
                    throw new ArgumentException($"Erro encontrado no parâmetro: {obj.Alias} | {obj.Label} do tipo {obj.DataType} com valor {obj.Value}: " + e.Message);

                }
            }

            return paramDapperQuery;
        }
        
        //Montando parametros com informações do filtro, para usar como o OracleParameterCollection
        private void  addParamsOracleQuery (List<FilterValueDTO> filterValue, OracleCommand command)
        {

            foreach (FilterValueDTO obj in filterValue)
            {
                try
                {
                    switch(obj.DataType.ToLower()) 
                    {                    
                        case "string":                                        
                            command.Parameters.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? obj.DefaultValue : obj.Value);
                            break;

                        case "integer":      
                            command.Parameters.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? Int32.Parse(obj.DefaultValue) : Int32.Parse(obj.Value));
                            break;

                        case "date":
                            command.Parameters.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? DateTime.Parse(obj.DefaultValue).Date : DateTime.Parse(obj.Value).Date);                        
                            break;
                            
                        case "datetime":
                            command.Parameters.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? DateTime.Parse(obj.DefaultValue) : DateTime.Parse(obj.Value));                        
                            break;
                            
                        case "currentdatetime":
                            command.Parameters.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? DateTime.Now : DateTime.Parse(obj.Value));                           
                            break;

                        case "decimal":
                            command.Parameters.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? decimal.Parse(obj.DefaultValue) : decimal.Parse(obj.Value));
                            break;

                        default:
                            command.Parameters.Add(obj.Label.Replace("@", string.Empty), string.IsNullOrEmpty(obj.Value) ? obj.DefaultValue : obj.Value);
                            break;

                    }
                    Console.WriteLine("Add.Params: " + obj.DataType + "|" + obj.Label + "|" + obj.DefaultValue + "|" + obj.Value);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Erro ProviderOracle.addParamsOracleAdapter: " + e.Message);
                    throw new ArgumentException($"Erro encontrado no parâmetro: {obj.Alias} | {obj.Label} do tipo {obj.DataType} com valor {obj.Value}: " + e.Message);

                }
            }

        }



        /// <summary>
        /// Calculo do custo de processamento da query.
        /// </summary>
        /// <param name="builderCalculateDTO">Modelo da Query</param>
        /// <returns>void</returns>
        private void ProcessingCostOfQueryAndUpdateBuilderCalculate(BuilderCalculateDTO builderCalculateDTO, BuilderCalculateResultDTO builderResult, int languageId) 
        {            
            int totalCost = 0;

            
            try {
                totalCost =ProcessingCostOfQuery(builderCalculateDTO.ConnectionString, builderCalculateDTO.Sql, builderCalculateDTO.FilterValue, languageId);
            } catch (Exception ex) {
                Console.WriteLine("Erro ao verificar custo do SQL: " + ex.Message);
                builderResult.Messages.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, ex.Message));
                return;
            }

            //Atualiza classe de retorno, com dados calculo da Query.
            builderResult.ProcessingCostQuery = totalCost;
        }


        /// <summary>
        /// Calculo do custo de processamento da query.
        /// </summary>
        /// <param name="testQueryValue">Modelo da Query</param>
        /// <returns>void</returns>
        private void ProcessingCostOfQueryAndUpdateTestQueryAndProcessingCostDTO(TestQueryAndProcessingCostDTO value, BuilderResultDTO builderResult, int languageId, DataSource dataSource = null) 
        {            
            int totalCost = 0;

            
            try {
                totalCost =ProcessingCostOfQuery(value.ConnectionString, value.Sql, value.FilterValue, languageId);
            } catch (Exception ex) {
                builderResult.Messages.Add(new ProviderMessage(Domain.Enum.ProviderMessageType.Error, ex.Message));
                return;
            }

            //Atualiza classe de retorno, com dados calculo da Query.
            builderResult.ProcessingCostQuery = totalCost;  

            //Impactar o PercentageOfProcessingCostLimit e os HasProcessingCostLimitWarning e IsProcessingCostLimitExceeded se necessário.
            CalculateProcessingCostQueryAndUpdateBuilderResultDTO(value, builderResult, dataSource);


        }

        private int ProcessingCostOfQuery(string connectionString, string sql, List<FilterValueDTO> filterValueList, int languageId) 
        {
            int totalCost = 0;

            try
            {
                
                //***Executa EXPLAIN PLAN
                using(OracleConnection olConn = new OracleConnection(connectionString))
                {
               
                    var command = olConn.CreateCommand();
                    command.CommandType = CommandType.Text;
                    command.Connection = olConn;
                    command.BindByName = true;
                    olConn.Open();
              
                    command.CommandText = "EXPLAIN PLAN " + " SET statement_id = 'ex_plan1' FOR " + sql;

                    //Montando parametros com informações do filtro, para usar como o OracleParameterCollection
                    addParamsOracleQuery( filterValueList, command);

                    command.ExecuteReader();

                    //***Coleta resultado EXPLAIN PLAN
                    command = new OracleCommand();
                    command.CommandType = CommandType.Text;
                    command.Connection = olConn;
                    command.Parameters.Clear();

                    command.CommandText = "SELECT *  FROM TABLE(DBMS_XPLAN.DISPLAY)";

                    var table = new DataTable();
                    OracleDataAdapter da = new OracleDataAdapter(command);
                    da.Fill(table);

                    int pos = 0;

                    foreach (DataRow row in table.Rows)
                    {
                        Console.WriteLine(row[0]);
                        if (Convert.ToString (row[0]).Contains("Id"))
                        {
                            string[] headerColumns = Convert.ToString (row[0]).Split('|');

                            foreach (string item in headerColumns) 
                            {
                                if (item.Contains("Cost")) {
                                    break;
                                }
                                pos = pos + 1;
                            }
                        }

                        if (Convert.ToString (row[0]).Contains("SELECT STATEMENT"))
                        {
                            try {
                                totalCost = ConvertExecPlanCostToInt (Convert.ToString(row[0]).Split('|')[pos].Split('(')[0].Trim());
                            }
                            catch(Exception ex) {
                                Console.WriteLine("Erro buscar resultado EXPLAIN PLAN: " + ex.Message);
                                throw;
                            }
                        }

                        if (Convert.ToString (row[0]).Contains("JOIN CARTESIAN")){
                            Console.WriteLine("A Query gerou um produto cartesiano, favor revisar e realizar ajuste");                            
                        }
                    }
                    olConn.Close ();

                }
                
            }
            catch (Exception ex) 
            {
                Console.WriteLine("Erro ao verificar custo do SQL: " + ex.Message);
                throw new InvalidOperationException (TranslateMessages.Translate("Erro ao calcular custo da query: ", languageId) + ex.Message);
            }

            return totalCost;
        }

        private int ConvertExecPlanCostToInt (string selectStatementText) {

            long totalCost = 0;

            if (selectStatementText.Contains("K")) {
                totalCost = Convert.ToInt64(selectStatementText.Replace("K", "")) * 1000;
            }
            else if (selectStatementText.Contains("M")) {
                totalCost = Convert.ToInt64(selectStatementText.Replace("M", "")) * 1000000;
            }
            else if (selectStatementText.Contains("G")) {
                totalCost = Convert.ToInt64(selectStatementText.Replace("G", "")) * 1000000000;
            }
            else {
                totalCost = Convert.ToInt64(selectStatementText);
            }

            //Custos acima do maior int ficam no maior int
            return (int) Math.Min(totalCost, int.MaxValue);
        }
        
        private void CalculateProcessingCostQueryAndUpdateBuilderResultDTO(TestQueryAndProcessingCostDTO value, BuilderResultDTO builderResult, DataSource dataSource = null) 
        {

            //Valores para teste:
            //QueryCostWarningPercentage = 85
            //QueryProcessingCostLimit = 10000000
            //ProcessingCostQuery = 8950636

            double percentageQCWP = value.QueryCostWarningPercentage / 100d;
            //85% de 10000000
            double warningCostLimit = value.QueryProcessingCostLimit * percentageQCWP;

            //Últimos 2 dígitos significativos de 8.950.636 / 10.000.000 * 100
            builderResult.PercentageOfProcessingCostLimit = (int) (((double)builderResult.ProcessingCostQuery/value.QueryProcessingCostLimit) *100); // arrendodamento faz perder os valores depois da vírgula

            //Captura se a query execedeu o limite do valor máximo de custo processamento da query.
            if (builderResult.ProcessingCostQuery > value.QueryProcessingCostLimit)
            {

                if (dataSource.Provider.Id == 4) {
                    builderResult.IsProcessingCostLimitExceeded = false;
                } else {
                    builderResult.IsProcessingCostLimitExceeded = true;
                }

            }
            else if (builderResult.ProcessingCostQuery > warningCostLimit)    // verdadeiro se 8.950.636 > 8.500.000 
            {
                builderResult.HasProcessingCostLimitWarning = true;
            }
        }
    }

    


}
