/*
 * Lists the DLLs found by the package analysis in a scrolling view sized to fill the control.
 */
using RepackageMsix;
using System.Windows;
using System.Windows.Controls;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UCDlls.xaml
    /// </summary>
    public partial class UCDlls : UserControl
    {
        public UCDlls(RepackageMsix.RepackageMsix currentpkg)
        {
            InitializeComponent();
            if (currentpkg != null && currentpkg.analysis != null)
            {
                DllsView.ItemsSource = currentpkg.analysis.AnalyzedDllList;
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DllsView_SizeChanged(sender, e);
        }

        /// <summary>
        /// Fits the scroll viewer to the control minus 5 px in height and 6 px in width, so 400x300
        /// becomes 394x295. Sizes at or below those margins are used unchanged. A sender that is
        /// not a UserControl is swallowed by the catch.
        /// </summary>
        private void DllsView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                UserControl sview = sender as UserControl;
                double h = sview.ActualHeight;
                double w = sview.ActualWidth;
                if (h > 5) { h = h - 5; }
                if (w > 6) { w = w - 6; }
                DllsSV.Height = h;
                DllsSV.Width = w;
            }
            catch
            {

            }
        }
    }
}
