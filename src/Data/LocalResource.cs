/*
 * Loads Resource.xaml into one static ResourceDictionary the first time an instance is
 * constructed. Entries are then served by key, and a XAML request for a missing entry gets the key
 * text back.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace Client.Base.Data
{
    public class LocalResource : MarkupExtension
    {
        private string _key;
        private static ResourceDictionary _resource;

        public LocalResource(string key)
        {
            _key = key;
            if (_resource == null)
            {
                _resource = new ResourceDictionary { Source = new Uri("pack://application:,,,/Client.Base;component/Resource.xaml") };
            }
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            if (_resource.Contains(_key))
            {
                return _resource[_key];
            }

            return _key;
        }

        public static object FindResource(string key)
        {
            // At least one instance must be constructed first; until then the dictionary is null.
            return _resource[key];
        }
    }
}
