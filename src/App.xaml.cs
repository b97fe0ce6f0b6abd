/*
 * Application class whose empty constructor adds no startup behaviour of its own.
 */
using System.Windows;

namespace Client.Base
{
    public partial class App : Application
    {
        public App()
        {
        }
    }
}
