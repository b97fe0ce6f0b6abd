/*
 * Code-behind for the message subscription edit window; its constructor only loads the
 * XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Client.Base.Views
{
    /// <summary>
    /// ClientMessageSubscripEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClientMessageSubscripEditWindow : Window
    {
        public ClientMessageSubscripEditWindow()
        {
            InitializeComponent();
        }
    }
}
