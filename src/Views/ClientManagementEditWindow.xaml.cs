/*
 * Code-behind for the client edit window; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Client.Base.Views
{
    /// <summary>
    /// ClientManagementEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClientManagementEditWindow : Window
    {
        public ClientManagementEditWindow()
        {
            InitializeComponent();
        }
    }
}
