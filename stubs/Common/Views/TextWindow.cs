// Stand-in for the host's shared library, Common.Views.TextWindow: a window showing a text.
using System.Windows;
using System.Windows.Controls;

namespace Common.Views
{
    public class TextWindow : Window
    {
        private readonly TextBox _text = new TextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

        public TextWindow()
        {
            Width = 480;
            Height = 320;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = _text;
        }

        public string Text { get => _text.Text; set => _text.Text = value; }

        public bool WordWrap
        {
            get => _text.TextWrapping == TextWrapping.Wrap;
            set => _text.TextWrapping = value ? TextWrapping.Wrap : TextWrapping.NoWrap;
        }
    }
}
