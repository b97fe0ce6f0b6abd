/*
 * Code-behind for the registration review page; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Client.Base.Views
{
    /// <summary>
    /// ClientRegistrationReviewPage.xaml 的交互逻辑
    /// </summary>
    public partial class ClientRegistrationReviewPage : Page
    {
        public ClientRegistrationReviewPage()
        {
            InitializeComponent();
        }
    }
}
