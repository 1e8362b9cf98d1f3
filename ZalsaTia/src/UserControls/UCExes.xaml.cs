/*
 * Shows the executables from a package's analysis in a list and lets the user double any one's
 * stack reserve size. The constructor binds the list once, size changes fit ExesSV to the control,
 * and each row's button updates its item and refreshes the list.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalsaTia.UserControls
{
    public partial class UCExes : UserControl
    {
        private RepackageMsix.RepackageMsix Current_RepackageMsix;

        public UCExes(RepackageMsix.RepackageMsix currentpkg)
        {
            InitializeComponent();
            
            Current_RepackageMsix = currentpkg;
            
            // With no package or no analysis, ItemsSource stays unset and the list is empty.
            if (currentpkg != null && currentpkg.analysis != null)
            {
                ExesView.ItemsSource = currentpkg.analysis.AnalyzedExeList;
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ExesView_SizeChanged(sender, e);
        }

        private void ExesView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                UserControl uc = sender as UserControl;
                double h = uc.ActualHeight;
                double w = uc.ActualWidth;

                // Margins are subtracted only when the size is larger, so a height of 300 gives
                // 295 while 4 stays 4.
                if (h > 5)
                {
                    h -= 5;
                }
                if (w > 6)
                {
                    w -= 6;
                }

                ExesSV.Height = h;
                ExesSV.Width = w;
            }
            catch
            {

            }
        }

        private void IncreaseReserve_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked button's DataContext is the item bound to its row.
                var SelectedExe = (sender as Button).DataContext as RepackageMsix.Analysis.AnalyzedExe;
                if (SelectedExe != null)
                {
                    var newsize = SelectedExe.peinfo.stackReserveSize * 2;
                    // Refreshes only when the update reports success; for example, a reserve of
                    // 1048576 doubled gives 2097152.
                    if (SelectedExe.UpdateStackReserveSize(newsize))
                    {
                        ExesView.Items.Refresh();
                    }
                }
            }
            catch
            {

            }
        }
    }
}
