namespace Util
{
    public static class QueryFix
    {
        /// <summary>
        /// Checke se o nome do parametro sqlDinamico do servico contem aspas duplas,
        /// caso nao esteja, é para ignorar letras maiusculas e minusculas
        /// </summary>
        /// <param name="sql">sql</param>
        /// <param name="param">parametros da SQL</param>
        /// <returns></returns>
        public static string CheckeAndRepairSqlParamName(string sql, string param)
        {
            // The name is quoted only when the SQL already contains it quoted; e.g. param Id with
            // "Id" in the SQL gives "Id" in quotes.
            if (!sql.Contains("\"" + param + "\""))
                return param;

            return "\"" + param + "\"";
        }
    }
}
