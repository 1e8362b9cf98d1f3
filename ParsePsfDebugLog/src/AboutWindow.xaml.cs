using System.Windows;
using System.Windows.Controls;

namespace ParsePsfDebugLog
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Shows only the static text defined in its XAML.
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
