/*
 * Turns a DataTable into CSV text, returned either as a mail Attachment or as a bare stream; both
 * methods build the same bytes. A header row of column names comes first, then one line per row,
 * with every value quoted and any embedded quotes doubled.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;

namespace Util.Email
{
    public class CsvFileConvert
    {
        /// <summary>
        /// Coverter base DataTable para CSV, para converter em attachment de email
        /// </summary>
        /// <param name="dt">dados</param>
        /// <returns></returns>
        public static Attachment? GetAttachmentCsv(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            // Quoting every name keeps commas inside one field, and doubling turns a name like a"b
            // into "a""b".
            var columns = dt.Columns.Cast<DataColumn>().Select(column => $"\"{column.ColumnName.Replace("\"", "\"\"")}\"").ToArray();
            sb.AppendLine(string.Join(",", columns));

            // A table with columns but no rows still yields the header line alone.
            foreach (DataRow dtRow in dt.Rows)
            {
                //get the data from rows   
                var fields = dtRow.ItemArray.Select(field => $"\"{field.ToString().Replace("\"", "\"\"")}\"").ToArray();
                sb.AppendLine(string.Join(",", fields));
            }

            // The text is encoded as UTF-8 and the stream starts at position zero so the
            // attachment is read from its first byte; the file is always named Data.csv.
            return new Attachment(new MemoryStream(Encoding.UTF8.GetBytes(sb.ToString())) { Position = 0 }, "Data.csv", "application/vnd.ms-excel");
        }

        /// <summary>
        /// Coverter base DataTable para CSV
        /// </summary>
        /// <param name="dt">dados</param>
        /// <returns></returns>
        public static MemoryStream? GetCsvToStream(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            var columns = dt.Columns.Cast<DataColumn>().Select(column => $"\"{column.ColumnName.Replace("\"", "\"\"")}\"").ToArray();
            sb.AppendLine(string.Join(",", columns));

            foreach (DataRow dtRow in dt.Rows)
            {
                //get the data from rows   
                var fields = dtRow.ItemArray.Select(field => $"\"{field.ToString().Replace("\"", "\"\"")}\"").ToArray();
                sb.AppendLine(string.Join(",", fields));
            }

            return new MemoryStream(Encoding.UTF8.GetBytes(sb.ToString())) { Position = 0 };
        }
    }
}
