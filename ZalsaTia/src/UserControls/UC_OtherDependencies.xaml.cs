/*
 * Lists the .NET dependencies that the package analysis found, in a single view bound once when
 * the control is created.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UC_OtherDependencies.xaml
    /// </summary>
    public partial class UC_OtherDependencies : UserControl
    {
        private RepackageMsix.RepackageMsix Current_RepackageMsix;

        public UC_OtherDependencies(RepackageMsix.RepackageMsix? current_RepackageMsix)
        {
            InitializeComponent();
            Current_RepackageMsix = current_RepackageMsix;
            // Binds to the analysis's own dependency list.
            AvailableDependenciesListView.ItemsSource = Current_RepackageMsix.analysis.Analyzed_DotNetDependenciesList;
        }
    }
}
