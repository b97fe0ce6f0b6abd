// Stand-in for the host's shared library, namespace Common.Export: the Excel export of a list.
using Common.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace Common.Export
{
    /// <summary>One exported column: its cells are the row's column named by path, through format when given.</summary>
    public class ExcelGridTextColumn
    {
        private readonly string _path;
        private readonly Func<object, string> _format;

        public ExcelGridTextColumn(string header, string path, Func<object, string> format = null)
        {
            ColumnName = header;
            _path = path;
            _format = format;
        }

        public string ColumnName { get; }

        public string Text(DataRow row)
        {
            var value = row.Table.Columns.Contains(_path) ? row[_path] : null;
            if (_format != null) return _format(value);
            return value is DBNull ? null : Converter.Convert<string>(value);
        }
    }

    public class ExportViewModel
    {
        public DataTable DataSouce { get; set; }
        public List<ExcelGridTextColumn> Columns { get; set; }
        public string Name { get; set; }

        /// <summary>One column per public property of T, with DBNull for a null value.</summary>
        public DataTable ToDataTable<T>(IEnumerable<T> items)
        {
            var table = new DataTable();
            var properties = typeof(T).GetProperties();
            foreach (var property in properties)
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            foreach (var item in items)
            {
                var row = table.NewRow();
                foreach (var property in properties)
                    row[property.Name] = property.GetValue(item) ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }
    }

    /// <summary>Asks for a file, named after Name by default, and writes DataSouce's rows with Columns to it.</summary>
    public class ExportWindow : Window
    {
        public ExportWindow()
        {
            DataContext = new ExportViewModel();
            Title = "导出";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var button = new Button { Content = "导出 Excel", Margin = new Thickness(24), Padding = new Thickness(12, 4, 12, 4) };
            button.Click += (sender, e) => Export();
            Content = button;
        }

        private void Export()
        {
            var model = (ExportViewModel)DataContext;
            var dialog = new SaveFileDialog { FileName = model.Name + ".xlsx", Filter = "Excel|*.xlsx" };
            if (dialog.ShowDialog(this) != true) return;
            try
            {
                ExcelHelper.TableToExcel(dialog.FileName, model.DataSouce, model.Columns);
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
