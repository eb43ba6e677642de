using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Mail;

namespace Util.Email
{
    /// <summary>
    /// Classe para manipular planilhas xlsx utilizando a bilbioteca NPOI
    /// </summary>
    public class ExcelFileConvert
    {
        /// <summary>
        /// Converte planilha excel para attachment html
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public static Attachment? ToAttachment(DataTable dataTable)
        {
            var stream = new NpoiMemoryStream();
            // Turned off before writing so the stream is still open and readable after the
            // workbook writes into it.
            stream.AllowClose = false;

            IWorkbook workbook = new XSSFWorkbook();
            ISheet excelSheet = workbook.CreateSheet("Sheet1");

            List<string> columns = new List<string>();
            // Row 0 holds the headers, so data row n goes to sheet row n + 1.
            IRow row = excelSheet.CreateRow(0);

            // adiciona o cabeçalho na primeira linha
            var columnIndex = 0;
            foreach (DataColumn column in dataTable.Columns)
            {
                // Names are kept so each cell is read by name, in the same order as the header.
                columns.Add(column.ColumnName);
                row.CreateCell(columnIndex).SetCellValue(column.ColumnName);
                columnIndex++;
            }

            // adiciona os valores nas demais linhas
            var rowIndex = 1;
            foreach (DataRow dsrow in dataTable.Rows)
            {
                row = excelSheet.CreateRow(rowIndex);

                var cellIndex = 0;
                foreach (string col in columns)
                {
                    // Every value is written as text, so numbers and dates become string cells and
                    // DBNull gives an empty cell.
                    row.CreateCell(cellIndex).SetCellValue(dsrow[col].ToString());
                    cellIndex++;
                }

                rowIndex++;
            }

            //obtém bytes do arquivo e gera o anexo
            workbook.Write(stream);
            stream.Flush();
            // Rewound so the attachment reads from the first byte.
            stream.Seek(0, SeekOrigin.Begin);

            // AllowClose stays false, so disposing the attachment leaves this stream open.
            return new Attachment(stream, "NotificationData.xlsx", "application/vnd.ms-excel");
        }

        /// <summary>
        /// Converte planilha excel para Stream
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public static MemoryStream ToStream(DataTable dataTable)
        {
            // Same steps as ToAttachment; the stream is returned at position zero with AllowClose
            // false.
            var stream = new NpoiMemoryStream();
            stream.AllowClose = false;

            IWorkbook workbook = new XSSFWorkbook();
            ISheet excelSheet = workbook.CreateSheet("Sheet1");

            List<string> columns = new List<string>();
            IRow row = excelSheet.CreateRow(0);

            // adiciona o cabeçalho na primeira linha
            var columnIndex = 0;
            foreach (DataColumn column in dataTable.Columns)
            {
                columns.Add(column.ColumnName);
                row.CreateCell(columnIndex).SetCellValue(column.ColumnName);
                columnIndex++;
            }

            // adiciona os valores nas demais linhas
            var rowIndex = 1;
            foreach (DataRow dsrow in dataTable.Rows)
            {
                row = excelSheet.CreateRow(rowIndex);

                var cellIndex = 0;
                foreach (string col in columns)
                {
                    row.CreateCell(cellIndex).SetCellValue(dsrow[col].ToString());
                    cellIndex++;
                }

                rowIndex++;
            }

            //obtém bytes do arquivo
            workbook.Write(stream);
            stream.Flush();
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }
}
