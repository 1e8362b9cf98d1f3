/*
 * Shows a simple about-style window whose title, header text and body element are all supplied by
 * the caller; its single button just closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for RtfAbout.xaml
    /// </summary>
    public partial class RtfAbout : Window
    {
        public RtfAbout(string titleString, string headerString, UIElement contentPart )
        {
            InitializeComponent();
            Title = titleString;
            Header.Content = headerString;
            TheContent.Content = contentPart;
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
