using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Rescap;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UCEntryProtocolPoints.xaml
    /// </summary>
    public partial class UCEntryProtocolPoints : UserControl
    {
        /// <summary>
        /// Package whose analysis supplies the protocol rows. This panel only displays them and
        /// edits nothing.
        /// </summary>
        RepackageMsix.RepackageMsix Current_RepackageMsix;
        public UCEntryProtocolPoints(RepackageMsix.RepackageMsix currentpkg)
        {
            InitializeComponent();
            Current_RepackageMsix = currentpkg;
            EntryPointProtocolsOverView.ItemsSource = currentpkg.analysis.AnalyzedPotentialProtocolsList;
        }
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// Fits the list to the control minus fixed margins. Example: 600 by 400 becomes 580 by
        /// 342. A dimension at or below its margin is left unchanged, so the size never goes
        /// negative. Errors are swallowed.
        /// </summary>
        private void EntryPointOverView_SizeChanged(object sender, SizeChangedEventArgs e)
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
                    ucswidth = ucswidth - 20; // To reflect the left and right margins of the cpntrol

                EntryPointProtocolsOverView.Height = ucshieght;
                EntryPointProtocolsOverView.Width = ucswidth;
            }
            catch
            {
            }
        }
    }
}
