// Stand-in for the host shell: puts the settings and the logged-in user into the application,
// composes the "IPlugin" exports of the DLLs beside it, starts them by InitIndex and shows one
// window whose menu, made from PluginAPI.Environment.Menus, navigates a frame to each page.
using Common;
using PluginAPI;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Host
{
    public class Program
    {
        [ImportMany("IPlugin")]
        public IEnumerable<IPlugin> Plugins { get; set; }

        [STAThread]
        public static void Main()
        {
            var app = new Application();
            var settings = ConfigurationManager.AppSettings;
            foreach (var key in new[] { "server.url", "ServiceControl.Url" })
                app.Resources[key] = settings[key];
            foreach (var key in new[] { "Account", "Password", "Name", "Permission" })
                app.Properties[key] = settings[key];
            app.Properties["PermissionRoot"] = new List<Node>();

            var host = new Program();
            var container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "*.dll"));
            container.ComposeParts(host);
            var plugins = host.Plugins.OrderBy(plugin => plugin.InitIndex).ToList();
            plugins.ForEach(plugin => plugin.Init());
            plugins.ForEach(plugin => plugin.Started());

            var frame = new Frame { NavigationUIVisibility = NavigationUIVisibility.Hidden };
            var menu = new System.Windows.Controls.Menu();
            foreach (var group in PluginAPI.Environment.Menus)
            {
                var header = new MenuItem { Header = group.Name };
                foreach (var item in group.Items)
                {
                    var page = new MenuItem { Header = item.Name };
                    var link = new Uri(item.Runner.Link);
                    page.Click += (sender, e) => frame.Navigate(link);
                    header.Items.Add(page);
                }
                menu.Items.Add(header);
            }
            var panel = new DockPanel();
            DockPanel.SetDock(menu, Dock.Top);
            panel.Children.Add(menu);
            panel.Children.Add(frame);
            app.Run(new Window { Title = "Host", Width = 1280, Height = 800, Content = panel });
        }
    }
}
