/*
 * Shows the analysis's VC runtime file list in a WPF user control and lets the user remove or
 * replace those runtimes through the main window. The constructor binds the list and then sets the
 * Replace-all button's state from the same list. The resize handler keeps the list inside the
 * control's margins. Both button handlers hand the work to MainWindow and refresh its tabs only
 * when a real sender is passed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using System.Windows.Controls.Primitives;
using System.Runtime.Serialization.Json;

using RepackageMsix;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UCVCRuntimes.xaml
    /// </summary>
    public partial class UCVCRuntimes : UserControl
    {
        private RepackageMsix.RepackageMsix Current_RepackageMsix;

        public UCVCRuntimes(RepackageMsix.RepackageMsix currentpkg)
        {
            InitializeComponent();

            Current_RepackageMsix = currentpkg;
            // Both currentpkg and its analysis must be non-null here, since the list is read
            // directly.
            EntryPointVCRuntimeOverView.ItemsSource = Current_RepackageMsix.analysis.AnalyzedVC_RuntimeFileList;
            AnyReplacements();
        }

        /// <summary>
        /// User control is being resized.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        private void OverView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // A sender that is not a UserControl gives null, and the resulting exception is
                // swallowed below.
                UserControl mysender = (sender as UserControl);
                double newheight = mysender.ActualHeight;
                double newwidth = mysender.ActualWidth;

                // A 400 by 300 control gives a 342 by 280 list; dimensions at or below 58 and 20
                // are used unchanged.
                if (newheight > 58) newheight -= 58; if (newwidth > 20) newwidth -= 20;

                EntryPointVCRuntimeOverView.Height = newheight;
                EntryPointVCRuntimeOverView.Width = newwidth;

                return;
            }
            catch
            {
                // ignored
            }
        }

        private void Button_RemoveVCRuntimesWithDependency_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).RemoveVCRuntimesWithDependencies();
            // A null sender lets code run the removal without refreshing the dependencies tab.
            if (sender != null)
            {
                ((MainWindow)System.Windows.Application.Current.MainWindow).Display_Tab_AnalyzedDependencies();
            }
        }

        public void Button_ReplaceVCRuntimesWithDependency_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).ReplaceVCRuntimesWithDependencies();
            // Called with a null sender, only the replacement runs; otherwise the dependencies and
            // manifest tabs are redrawn and the analysis is re-run.
            if (sender != null)
            {
                ((MainWindow)System.Windows.Application.Current.MainWindow).Display_Tab_AnalyzedDependencies();
                ((MainWindow)System.Windows.Application.Current.MainWindow).Display_Tab_Manifest();
                ((MainWindow)System.Windows.Application.Current.MainWindow).ReRunAnalysis(false, true, AutoFixStage.Done);
            }
        }

        private void AnyReplacements()
        {
            int ReplacementCount = 0;

            foreach (var item in Current_RepackageMsix.analysis.AnalyzedVC_RuntimeFileList)
            {
                if (item.Get_VCRuntime_VersionName != null)
                {
                    ReplacementCount++;
                }
            }
            // An empty list, or one where no item has a version name, disables the button.
            if (ReplacementCount == 0)
            {
                VCRuntimeReplaceAll.IsEnabled = false;
                return;
            }
            VCRuntimeReplaceAll.IsEnabled = true;
        }

    }
}
