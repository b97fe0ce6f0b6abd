// Stand-in for the host's shared library, namespace Common: row selection, the permission node,
// request results, the language store and the option-list markup extension.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Xml.Linq;

namespace Common
{
    /// <summary>A grid row that can be checked.</summary>
    public class Selectable
    {
        public bool IsSelected { get; set; }
    }

    /// <summary>One node of the host's permission tree; Tag1 is the permission tag it grants.</summary>
    public class Node
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public ObservableCollection<Node> Children { get; set; }
        public string Tag1 { get; set; }
    }

    /// <summary>The server's answer: {"status","message","data"}.</summary>
    public class Result<T>
    {
        public string Status { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }

    /// <summary>
    /// The texts of an assembly's embedded language resource "{assembly name}.Language.xaml": a
    /// resource dictionary of strings keyed by x:Key.
    /// </summary>
    public class LanguageResource
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public LanguageResource(Assembly assembly)
        {
            using (var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".Language.xaml"))
            {
                if (stream == null) return;
                foreach (var element in XDocument.Load(stream).Root.Elements())
                    _texts[(string)element.Attribute(Xaml + "Key")] = element.Value;
            }
        }

        /// <summary>The text of the key, or the key itself when it is unknown.</summary>
        public string this[string key] => key != null && _texts.TryGetValue(key, out var text) ? text : key;

        /// <summary>The text with {0}, {1}.. filled by the args; an arg that is a key gives its text.</summary>
        public string this[string key, string[] args] => string.Format(this[key], args.Select(arg => (object)this[arg]).ToArray());
    }

    /// <summary>A XAML option list: the value is the list itself.</summary>
    public abstract class CollectionMarkupExtension<T> : MarkupExtension
    {
        /// <summary>Puts a "none" entry first.</summary>
        public bool Optional { get; set; }

        public abstract IList<T> ProvideValue();

        public override object ProvideValue(System.IServiceProvider serviceProvider) => ProvideValue();
    }
}
