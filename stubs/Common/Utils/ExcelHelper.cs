// Stand-in for the host's shared library, Common.Utils.ExcelHelper: Excel sheets to and from tables.
using Common.Export;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Common.Utils
{
    public static class ExcelHelper
    {
        /// <summary>
        /// Reads an .xls or .xlsx sheet (the first when sheet is empty): the header row's texts,
        /// mapped through headerMap, name the columns, and each following row becomes a DataRow with
        /// DBNull for a blank cell.
        /// </summary>
        public static DataTable ExcelToTable(string file, Dictionary<string, string> headerMap, string sheet)
        {
            IWorkbook workbook;
            using (var stream = File.OpenRead(file))
                workbook = WorkbookFactory.Create(stream);
            var source = string.IsNullOrEmpty(sheet) ? workbook.GetSheetAt(0) : workbook.GetSheet(sheet);
            var formatter = new DataFormatter();
            var table = new DataTable();
            var header = source.GetRow(source.FirstRowNum);
            for (int c = 0; c < header.LastCellNum; c++)
            {
                var text = formatter.FormatCellValue(header.GetCell(c)).Trim();
                table.Columns.Add(headerMap != null && headerMap.TryGetValue(text, out var name) ? name : text);
            }
            for (int r = source.FirstRowNum + 1; r <= source.LastRowNum; r++)
            {
                var row = source.GetRow(r);
                if (row == null) continue;
                var dataRow = table.NewRow();
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    var text = formatter.FormatCellValue(row.GetCell(c));
                    dataRow[c] = string.IsNullOrEmpty(text) ? (object)DBNull.Value : text;
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }

        /// <summary>Writes the header row of the columns, then one row per table row, to an .xlsx file.</summary>
        public static void TableToExcel(string file, DataTable table, IList<ExcelGridTextColumn> columns)
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Sheet1");
            var header = sheet.CreateRow(0);
            for (int c = 0; c < columns.Count; c++)
                header.CreateCell(c).SetCellValue(columns[c].ColumnName);
            for (int r = 0; r < table.Rows.Count; r++)
            {
                var row = sheet.CreateRow(r + 1);
                for (int c = 0; c < columns.Count; c++)
                    row.CreateCell(c).SetCellValue(columns[c].Text(table.Rows[r]));
            }
            using (var stream = File.Create(file))
                workbook.Write(stream);
        }
    }
}
