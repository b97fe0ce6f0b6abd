/*
 * Keeps one LanguageResource, built from the executing assembly and shared by every instance, so
 * XAML can use the markup extension with a key and code can call the Get overloads. ProvideValue
 * and each Get pass the key, plus any arguments wrapped in an array, to that resource's indexer.
 */
using Common;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace Client.Base.Data
{
    public class Language : MarkupExtension
    {
        /// <summary>
        /// The static initializer runs before the class is first used, so XAML lookups and Get
        /// calls read the same instance.
        /// </summary>
        private static LanguageResource _languageResource = new LanguageResource(Assembly.GetExecutingAssembly());
        private string _key;

        public Language(string key)
        {
            _key = key;
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return _languageResource[_key];
        }

        public static string Get(string key)
        {
            return _languageResource[key];
        }

        public static string Get(string key, string arg)
        {
            return _languageResource[key, new string[] { arg }];
        }

        public static string Get(string key, string arg1, string arg2)
        {
            return _languageResource[key, new string[] { arg1, arg2 }];
        }

        public static string Get(string key, string arg1, string arg2, string arg3)
        {
            return _languageResource[key, new string[] { arg1, arg2, arg3 }];
        }

        public string Get(string key, string[] args)
        {
            return _languageResource[key, args];
        }
    }
}
