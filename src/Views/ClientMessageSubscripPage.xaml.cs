/*
 * Code-behind for the message subscription page; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Client.Base.Views
{
    /// <summary>
    /// ClientMessageSubscripPage.xaml 的交互逻辑
    /// </summary>
    public partial class ClientMessageSubscripPage : Page
    {
        public ClientMessageSubscripPage()
        {
            InitializeComponent();
        }
    }
}
