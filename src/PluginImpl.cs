/*
 * Registers the customer management module with the host through a MEF export, and sets up its
 * data access, permission tree and menu once the module is started. Init composes this instance
 * against the parts found in the executing assembly and in every DLL in the base directory.
 * Started needs Application.Current.Properties to be filled first. It calls SetPermissions to
 * append a permission tree to the shared PermissionRoot list. It then creates the shared
 * DataRequest from the stored account, password and server URL. Finally it adds one menu item for
 * each page that the user's permission codes allow, with duplicates removed by name.
 */
using Common;
using Common.Utils;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Windows;
using Menu = PluginAPI.Menu;

namespace Client.Base
{
    /// <summary>
    /// A host import finds this class only by matching both the contract name IPlugin and the
    /// PluginAPI.IPlugin type.
    /// </summary>
    [Export("IPlugin", typeof(PluginAPI.IPlugin))]
    public class PluginImpl : PluginAPI.IPlugin
    {
        /// <summary>
        /// Assigned by SetPermissions during Started and null before that.
        /// </summary>
        public Node PermissionNode { get; set; }
        public string Name
        {
            get { return "客户管理"; }
        }

        public int InitIndex
        {
            get { return 4; }
        }

        public void Init()
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;

            // The catalog combines this assembly's types with those of every *.dll in the
            // application base directory, so parts from either source can satisfy imports.
            var catalog = new System.ComponentModel.Composition.Hosting.AggregateCatalog(
                    new System.ComponentModel.Composition.Hosting.AssemblyCatalog(Assembly.GetExecutingAssembly()),
                    new System.ComponentModel.Composition.Hosting.DirectoryCatalog(baseDir, "*.dll")
                );

            var container = new System.ComponentModel.Composition.Hosting.CompositionContainer(catalog);
            // Fills the imports of this instance from the container; a composition failure is
            // thrown out of Init.
            System.ComponentModel.Composition.AttributedModelServices.ComposeParts(container, this);
        }


        public void Started()
        {
            //设置权限对象
            SetPermissions();

            // Each call replaces any earlier instance, and DataProvider and the edit view model
            // use this static from then on. Account and Password must both be present, or ToString
            // throws.
            DataAccess.DataRequest = new DataRequest();
            DataAccess.DataRequest.Key = Application.Current.Properties["Account"].ToString();
            DataAccess.DataRequest.Secret = Application.Current.Properties["Password"].ToString();
            // FindResource throws if server.url is missing, and a resource that is not a string
            // becomes null through the as cast.
            DataAccess.DataRequest.URL = Application.Current.FindResource("server.url") as string;

            // The host's shared menu collection, which receives one top-level entry built below.
            var menus = PluginAPI.Environment.Menus;

            Menu menu = new Menu();
            menu.Name = Data.Language.Get("Lang.CustomerManagement");

            // 再根据权限分配Page页面
            string[] PermissionArray = Application.Current.Properties["Permission"].ToString().Split(',');

            // Permission is a comma-separated list of codes, for example
            // "R_ClientManage,W_ClientManage". Each entry is tested by substring, and the read and
            // write codes both open the same page, so that example adds the data management item
            // twice. DistinctMenu then keeps the first item of each name: for names [A, B, A],
            // FindIndex gives 0, 1, 0, and only the third item fails its index check.
            foreach (var item in PermissionArray)
            {
                if (item.Contains("W_ClientAuditing") || item.Contains("R_ClientAuditing"))
                {
                    // Link is a pack URI to a page compiled into this assembly's Views folder.
                    menu.Items.Add(new Menu()
                    {
                        Name = Data.Language.Get("Lang.CustomerRegistrationReview"),
                        Runner = new PluginAPI.Runner() { Link = "pack://application:,,,/Client.Base;component/Views/ClientRegistrationReviewPage.xaml" }
                    });
                }
                if (item.Contains("W_ClientManage") || item.Contains("R_ClientManage"))
                {
                    menu.Items.Add(new Menu()
                    {
                        Name = Data.Language.Get("Lang.CustomerDataManagement"),
                        Runner = new PluginAPI.Runner() { Link = "pack://application:,,,/Client.Base;component/Views/ClientManagementListPage.xaml" }
                    });
                }
                if (item.Contains("W_ClientSubscrip") || item.Contains("R_ClientSubscrip"))
                {
                    menu.Items.Add(new Menu()
                    {
                        Name = Data.Language.Get("Lang.CustomerMessageSubscrip"),
                        Runner = new PluginAPI.Runner() { Link = "pack://application:,,,/Client.Base;component/Views/ClientMessageSubscripPage.xaml" }
                    });
                }
            }

            // 使用这个方法除去相同的项
            menus.Add(DistinctMenu(menu));
        }

        /// <summary>
        /// Builds a tree with a root, one select-all node, three page groups, and under each group
        /// a read leaf and a write leaf. Their Tag1 values are the same R_ and W_ codes that
        /// Started tests. The key PermissionRoot must already hold an IList&lt;Node&gt;; otherwise
        /// the as cast yields null and Add throws. Each call appends another tree.
        /// </summary>
        void SetPermissions()
        {
            // 设置PermissionNode
            this.PermissionNode = new Node()
            {
                Name = Data.Language.Get("Lang.CustomerManagement"),
                IsSelected = false,
                Children = new System.Collections.ObjectModel.ObservableCollection<Node>{
                        new Node()
                        {
                          Name= Data.Language.Get("Lang.SelectAll"),
                          Children = new System.Collections.ObjectModel.ObservableCollection<Node>()
                          {
                               new Node()
                               {
                                   Name =  Data.Language.Get("Lang.CustomerRegistrationReview"),
                                   Children = new System.Collections.ObjectModel.ObservableCollection<Node>()
                                   {
                                      new Node
                                      {
                                         Name=Data.Language.Get("Lang.Query"),
                                         Tag1="R_ClientAuditing",
                                      },

                                      new Node
                                      {
                                         Name=Data.Language.Get("Lang.EditAndDelete"),
                                         Tag1="W_ClientAuditing",
                                      }
                                   }
                               },
                               new Node()
                               {
                                   Name =  Data.Language.Get("Lang.CustomerDataManagement"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>()
                                   {
                                      new Node
                                      {
                                         Name=Data.Language.Get("Lang.Query"),
                                         Tag1="R_ClientManage",
                                      },

                                      new Node
                                      {
                                         Name=Data.Language.Get("Lang.EditAndDelete"),
                                         Tag1="W_ClientManage",
                                      }
                                   }
                               },
                               new Node()
                               {
                                   Name =  Data.Language.Get("Lang.CustomerMessageSubscrip"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>()
                                   {
                                      new Node
                                      {
                                         Name=Data.Language.Get("Lang.Add"),
                                         Tag1="R_ClientSubscrip",
                                      },

                                      new Node
                                      {
                                         Name=Data.Language.Get("Lang.EditAndDelete"),
                                         Tag1="W_ClientSubscrip",
                                      }
                                   }
                               },
                          }
                        }
                }
            };

            // 把PermissionNode插进去
            var permissionArray = Application.Current.Properties["PermissionRoot"] as System.Collections.Generic.IList<Node>;
            // The list is changed in place, so the write-back that follows stores the same
            // reference again.
            permissionArray.Add(PermissionNode);

            // 把插了以后的新数组再放进去
            Application.Current.Properties["PermissionRoot"] = permissionArray;
        }

        // 除去相同菜单 避免同时选择"查询"和"修改删除"
        public PluginAPI.Menu DistinctMenu(PluginAPI.Menu menu)
        {
            // 在下面将返回的menu的Items进行重新赋值，新赋值的变量使用的时第一个表达式语句的值
            menu.Items = menu.Items.ToList() // menu.Items本身是一个IList类型，使用ToList然后再使用Where方法，它是一个IEnumberale的扩展方法
                .Where((x, i) => menu.Items.ToList().FindIndex(z => z.Name == x.Name) == i) // x表示一个确切的值，i代表当前的索引，findindex表示匹配的第一个点
                .ToList(); // 它又使用ToList转成了IList类型对象,原来目标是一个IList

            // 返回被更改过的对象
            return menu;
        }
    }
}
