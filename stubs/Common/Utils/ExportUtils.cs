// Stand-in for the host's shared library, Common.Utils.ExportUtils: the import template download.
using Common.Export;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Data;

namespace Common.Utils
{
    public static class ExportUtils
    {
        /// <summary>The user picks a file and it gets an .xlsx holding only the columns' header row.</summary>
        public static void DownloadTemplate(List<ExcelGridTextColumn> columns, string name)
        {
            var dialog = new SaveFileDialog { FileName = name + ".xlsx", Filter = "Excel|*.xlsx" };
            if (dialog.ShowDialog() == true)
                ExcelHelper.TableToExcel(dialog.FileName, new DataTable(), columns);
        }
    }
}
