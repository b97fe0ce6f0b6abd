// Stand-in for the host's shared library, Common.Utils.Toast: a short-lived message window.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Common.Utils
{
    public static class Toast
    {
        /// <summary>Shows the text without blocking and closes itself after two seconds.</summary>
        public static void Show(string text)
        {
            var window = new Window
            {
                Content = new TextBlock { Text = text, Margin = new Thickness(16, 10, 16, 10), MaxWidth = 420, TextWrapping = TextWrapping.Wrap },
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowActivated = false,
                ShowInTaskbar = false,
                Topmost = true
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                window.Close();
            };
            window.Show();
            timer.Start();
        }
    }
}
