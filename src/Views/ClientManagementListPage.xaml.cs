/*
 * Code-behind for the client list page; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Client.Base.Views
{
    /// <summary>
    /// ClientManagementListPage.xaml 的交互逻辑
    /// </summary>
    public partial class ClientManagementListPage : Page
    {
        public ClientManagementListPage()
        {
            InitializeComponent();
        }
    }
}
