// Stand-in for the host's shared library, namespace Common.Models: the entries of option lists.
namespace Common.Models
{
    public class StringEntry
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }

    public class IntEntry
    {
        /// <summary>Null for the "none" entry, apart from 0.</summary>
        public int? Value { get; set; }
        public string Name { get; set; }
    }
}
