// Stand-in for the host's plug-in contract: the plug-in interface, the menu tree and the host's menu list.
using System.Collections.Generic;

namespace PluginAPI
{
    public interface IPlugin
    {
        string Name { get; }
        int InitIndex { get; }
        void Init();
        void Started();
    }

    public class Runner
    {
        /// <summary>Pack URI of the page the host shows for the menu item.</summary>
        public string Link { get; set; }
    }

    public class Menu
    {
        private IList<Menu> _items = new List<Menu>();

        public string Name { get; set; }
        public IList<Menu> Items { get => _items; set => _items = value ?? new List<Menu>(); }
        public Runner Runner { get; set; }
    }

    public static class Environment
    {
        /// <summary>The host's main menu, filled by the plug-ins in Started().</summary>
        public static IList<Menu> Menus { get; } = new List<Menu>();
    }
}
