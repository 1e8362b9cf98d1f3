using RepackageMsix.Analysis;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Rescap;
using RepackageMsix.IPackage.Uap;
using System.Windows;
using System.Windows.Controls;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UCEntryShellPoints.xaml
    /// </summary>
    public partial class UCEntryShellPoints : UserControl
    {
        /// <summary>
        /// Package whose analysis supplies the potential entry point rows. The service panel edits
        /// the applications inside these rows when it deletes an application.
        /// </summary>
        RepackageMsix.RepackageMsix Current_RepackageMsix;
        public UCEntryShellPoints(RepackageMsix.RepackageMsix currentpkg)
        {
            InitializeComponent();
            Current_RepackageMsix = currentpkg;
            this.EntryPointShellOverView.ItemsSource = Current_RepackageMsix.analysis.AnalyzedPotentialEntryPointsList;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Fits the list to the control minus fixed margins. Example: 600 by 400 becomes 580 by
        /// 342. A dimension at or below its margin is left unchanged, and errors are swallowed.
        /// </summary>
        private void EntryPointShellOverView_SizeChanged(object sender, SizeChangedEventArgs e)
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

                EntryPointShellOverView.Height = ucshieght;
                EntryPointShellOverView.Width = ucswidth;
            }
            catch
            {
            }
        }
    }
}
