using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Uap3;
using System.Windows;
using System.Windows.Controls;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UCEntryEtwPoints.xaml
    /// </summary>
    public partial class UCEntryEtwPoints : UserControl
    {
        /// <summary>
        /// Package whose analysis supplies the event handler rows. This panel only displays them
        /// and edits nothing.
        /// </summary>
        RepackageMsix.RepackageMsix Current_RepackageMsix;
        public UCEntryEtwPoints(RepackageMsix.RepackageMsix currentpkg)
        {
            InitializeComponent();
            Current_RepackageMsix = currentpkg;
            EntryPointEtwOverView.ItemsSource = currentpkg.analysis.AnalyzedEventHandlerManFileList;
        }
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// Fits the list to the control minus fixed margins, with the same rules as the other
        /// panels. Example: 600 by 400 becomes 580 by 342. Sizes at or below a margin are left as
        /// they are, and errors are swallowed.
        /// </summary>
        private void EntryPointEtwOverView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Get your variables
                UserControl ucs = sender as UserControl;
                double ucshieght = ucs.ActualHeight;
                double ucswidth = ucs.ActualWidth;

                // Adjust them to accommodate window chrome variances and margins.
                if (ucshieght > 58)
                    ucshieght = ucshieght - 58; // To reflect the top and bottom of the chrome and bottom margin.
                if (ucswidth > 20)
                    ucswidth = ucswidth - 20; // To reflect the left and right margins of the control

                EntryPointEtwOverView.Height = ucshieght;
                EntryPointEtwOverView.Width = ucswidth;
            }
            catch
            {
            }
        }
    }
}
