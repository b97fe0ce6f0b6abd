// Stand-in for the host's shared library, namespaces Common.Ext and Common.Ext.Models: the grids'
// saved column settings.
using Common.Ext.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Common.Ext
{
    public static class ColumnManager
    {
        /// <summary>Names a grid, the key of its entry in ColumnSettingModel.Setting.</summary>
        public static readonly DependencyProperty IdProperty =
            DependencyProperty.RegisterAttached("Id", typeof(string), typeof(ColumnManager));

        public static string GetId(DependencyObject element) => (string)element.GetValue(IdProperty);

        public static void SetId(DependencyObject element, string value) => element.SetValue(IdProperty, value);
    }

    public static class SerializeUtils
    {
        /// <summary>The settings of type T saved on this machine, or null when there are none.</summary>
        public static T Deserialize<T>() where T : class
        {
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Common", typeof(T).Name + ".json");
            return File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file)) : null;
        }
    }
}

namespace Common.Ext.Models
{
    public class ColumnSettingModel
    {
        public Dictionary<string, List<Column>> Setting { get; set; } = new Dictionary<string, List<Column>>();
    }

    public class Column
    {
        public string Header { get; set; }
        public string Path { get; set; }
    }
}
