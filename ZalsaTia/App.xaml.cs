using System.Windows;

namespace ZalsaTia
{
    /// <summary>
    /// Interaction logic for App.xaml: starts MainWindow and holds the shared resources.
    /// </summary>
    public partial class App : Application
    {
    }
}
