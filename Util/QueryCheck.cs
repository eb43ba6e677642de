/*
 * Screens user SQL and its result columns before use: ValidQuery refuses text containing a listed
 * data-changing or privilege keyword, and IsColumnNameValid refuses result rows whose property
 * names still look like unaliased aggregate calls. Both return false with a message in
 * errorMessage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace Util
{
    public static class QueryCheck
    {


        #region Pare Api internal SQL params validators

        public static bool ValidQuery(string sql, out string errorMessage)
        {

            // Words are checked in list order, so the message names the first listed word found,
            // not the first in the SQL: "delete ... insert" reports insert.
            List<string> listProtectedWords = new List<string>() { "insert", "update", "delete", "drop", "create", "truncate", "alter", "rename", "grant", "revoke", "exec", "execute", "call", "merge" };
            errorMessage = string.Empty;
            foreach (var word in listProtectedWords)
            {
                // Whole words only, so names such as created_at or last_update are not refused.
                if (Regex.IsMatch(sql, @"\b" + word + @"\b", RegexOptions.IgnoreCase))
                {
                    errorMessage = ("Erro ao processar! A query contém uma sentença que é proibida: " + word);
                    return false;
                }
            }
            return true;
        }

        public static bool IsColumnNameValid(dynamic queryRow, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (queryRow == null)
                return true;

            // Property names come from TypeDescriptor, so a row with a column called count(*)
            // fails because its upper-cased name contains COUNT(.
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(queryRow))
            {
                if (IsProtectedColunmName(descriptor.DisplayName.ToUpper()))
                {
                    errorMessage = "Por favor, é obrigatório nomear a coluna: " + descriptor.DisplayName.ToUpper();
                    return false;
                }
            }
            return true;
        }

        public static bool IsProtectedColunmName(string name)
        {
            List<string> listProtectedColumns = new List<string>() { "COUNT(", "SUM(", "AVG(", "MAX(", "MIN(", "STDDEV(", "VARIANCE(" };

            foreach (var word in listProtectedColumns)
            {
                // A plain substring test, so a name like MYSUM( also matches.
                if (name.ToUpper().Contains(word.ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
