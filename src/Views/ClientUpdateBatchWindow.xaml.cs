/*
 * Code-behind for the batch update window; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Client.Base.Views
{
    /// <summary>
    /// ClientUpdateBatchWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClientUpdateBatchWindow : Window
    {
        public ClientUpdateBatchWindow()
        {
            InitializeComponent();
        }
    }
}
