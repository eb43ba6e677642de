/*
 * Exercises the utility helpers directly: message translation by language id, conversion of a
 * DataTable to CSV and XLSX streams, and the SQL guards. Those guards refuse statement keywords,
 * quote a parameter name only where the query quotes it, and reject unnamed result columns.
 * Table() builds the two-row table that MailTests also uses for its attachment.
 */
using System.Data;
using Dapper;
using Microsoft.Data.Sqlite;
using NPOI.XSSF.UserModel;
using Util;
using Util.Email;

namespace BackEnd.Tests.Util
{
    // Job 13: translate a message by language id.
    public class TranslateTests
    {
        [Fact]
        public void Translate_GivesPortugueseEnglishOrTheKeyItself()
        {
            Assert.Equal("Usuário não localizado", TranslateMessages.Translate("Usuario_nao_localizado", 1));
            Assert.Equal("User not found", TranslateMessages.Translate("Usuario_nao_localizado", 2));
            // An unknown key comes back unchanged rather than empty or null.
            Assert.Equal("Chave_inexistente", TranslateMessages.Translate("Chave_inexistente", 2));
        }
    }

    // Job 15: table to CSV / XLSX.
    public class TableConvertTests
    {
        /// <summary>
        /// Shared with MailTests; the embedded quotes in the first name exercise CSV quote
        /// escaping.
        /// </summary>
        internal static DataTable Table()
        {
            var dt = new DataTable();
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Name");
            dt.Rows.Add(1, "Ana \"A\"");
            dt.Rows.Add(2, "Bruno");
            return dt;
        }

        [Fact]
        public void Csv_QuotesEveryFieldWithHeader()
        {
            string csv = new StreamReader(CsvFileConvert.GetCsvToStream(Table())).ReadToEnd();
            var nl = Environment.NewLine;
            // Every field, header and numbers included, is quoted, embedded quotes are doubled,
            // and every row, the last too, ends with Environment.NewLine.
            Assert.Equal($"\"Id\",\"Name\"{nl}\"1\",\"Ana \"\"A\"\"\"{nl}\"2\",\"Bruno\"{nl}", csv);
        }

        [Fact]
        public void Xlsx_ReadsBackHeaderAndRows()
        {
            var sheet = new XSSFWorkbook(ExcelFileConvert.ToStream(Table())).GetSheet("Sheet1");
            // LastRowNum is zero-based: a header plus two rows gives 2.
            Assert.Equal(2, sheet.LastRowNum);
            Assert.Equal("Name", sheet.GetRow(0).GetCell(1).StringCellValue);
            // The int column is read back as a string cell, so values are written as text.
            Assert.Equal("1", sheet.GetRow(1).GetCell(0).StringCellValue);
            Assert.Equal("Bruno", sheet.GetRow(2).GetCell(1).StringCellValue);
        }
    }

    // Job 16: guard user SQL.
    public class QueryCheckTests
    {
        [Fact]
        public void ValidQuery_RefusesForbiddenStatement()
        {
            Assert.True(QueryCheck.ValidQuery("select id, name from users", out _));
            Assert.False(QueryCheck.ValidQuery("DROP TABLE users", out string message));
            Assert.Contains("drop", message);
            // Whole statement words only: other statements are refused, names that hold a word pass.
            Assert.False(QueryCheck.ValidQuery("alter table users add x int", out message));
            Assert.Contains("alter", message);
            // created_at and last_update hold statement words inside longer identifiers and still
            // pass.
            Assert.True(QueryCheck.ValidQuery("select created_at, last_update from users", out _));
        }

        [Fact]
        public void QueryFix_QuotesAParamOnlyWhereTheSqlQuotesIt()
        {
            Assert.Equal("\"Status\"", QueryFix.CheckeAndRepairSqlParamName("select * from t where \"Status\" = 1", "Status"));
            // Unquoted in the SQL, the name comes back unchanged even though its case differs.
            Assert.Equal("Status", QueryFix.CheckeAndRepairSqlParamName("select * from t where status = 1", "Status"));
        }

        [Fact]
        public void IsColumnNameValid_RefusesUnnamedAggregateOfADapperRow()
        {
            // The providers pass the first row Dapper returns; SQLite names an unnamed column after its expression.
            using var conn = new SqliteConnection("Data Source=:memory:");
            // Without any table, SQLite still returns one row for a bare aggregate.
            dynamic named = conn.Query("select count(*) as total").First();
            dynamic unnamed = conn.Query("select 1 as id, count(*)").First();

            Assert.True(QueryCheck.IsColumnNameValid(named, out string _));
            Assert.False(QueryCheck.IsColumnNameValid(unnamed, out string message));
            // The message carries the column name SQLite derived from the expression.
            Assert.Contains("COUNT(*)", message);
        }
    }
}
