/*
 * Shows the control panel applets found by the package analysis in three lists, split into those
 * already in the manifest, those that can be fixed, and those that cannot.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace ZalsaTia.UserControls;

public partial class UCEntryControlPanelApplets : UserControl
{
    private RepackageMsix.RepackageMsix? Current_RepackageMsix;

    public UCEntryControlPanelApplets(RepackageMsix.RepackageMsix? currentpkg)
    {
        InitializeComponent();
        Current_RepackageMsix = currentpkg;
        // Each view is bound once, here, to the collection the analysis already holds, so no copy
        // is made for display.
        EntryPointControlPanelAppletsInManifest.ItemsSource = Current_RepackageMsix.analysis.Analyzed_AllControlPanelApplets.AnalyzedControlPanelAppletListInManifest;
        EntryPointControlPanelAppletsFixable.ItemsSource = Current_RepackageMsix.analysis.Analyzed_AllControlPanelApplets.AnalyzedControlPanelAppletListFixable;
        EntryPointControlPanelAppletsUnFixable.ItemsSource = Current_RepackageMsix.analysis.Analyzed_AllControlPanelApplets.AnalyzedControlPanelAppletListUnFixable;


    }


    private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {

    }

}
