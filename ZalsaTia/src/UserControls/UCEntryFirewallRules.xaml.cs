/*
 * Shows a package's analyzed firewall rules. The constructor keeps the given package and binds two
 * list views to its analysis results: one to the rules found in the registry and one to the rules
 * taken from the manifest.
 */
using System.Windows;
using System.Windows.Controls;
using RepackageMsix;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UCEntryFirewallRules.xaml
    /// </summary>
    public partial class UCEntryFirewallRules : UserControl
    {
        private RepackageMsix.RepackageMsix Current_RepackageMsix;
        public UCEntryFirewallRules(RepackageMsix.RepackageMsix currentpkg)
        {
            InitializeComponent();
            Current_RepackageMsix = currentpkg;
            EntryPointFirewallRegistryRulesOverView.ItemsSource = currentpkg.analysis.AnalyzedFirewallRegistryRuleList;
            EntryPointFirewallManifestRulesOverView.ItemsSource = currentpkg.analysis.AnalyzedFirewallManifestRulesList;
        }

        private void UserControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
        }
    }
}
