/*
 * Builds the analyzed-issues view of a repackaged MSIX package from the analysis results held in
 * Current_RepackageMsix, and switches that view's controls on or off while other work runs.
 * UpdateDisplay clears and rebuilds the portable-app notes and the PSF panel, choosing one of
 * three PSF layouts. It then turns the pre-PSF issues into a cleanup button label and binds the
 * recommended, optional and unfixable issue lists, and it ends by calling
 * EnableDisableAnalyzerButtons(true). That method marks every issue as temporarily disabled or not
 * and gives the PSF button back the enabled state saved when UpdateDisplay built it.
 * ProcessAnalyzedShortcutToDesktopInManifestList applies one issue's fix by removing desktop
 * shortcuts from the manifest model and recording the change in the analysis report.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;

namespace ZalsaTia.UserControls;

public partial class UC_AnalyzedIssues : UserControl, IComponentConnector, IStyleConnector
{
	/// <summary>
	/// Package whose analysis this control shows; UpdateDisplay and EnableDisableAnalyzerButtons
	/// dereference it with the null-forgiving operator, so it must be set before either is called.
	/// </summary>
	private RepackageMsix.RepackageMsix? Current_RepackageMsix;

	/// <summary>
	/// When false, UpdateDisplay adds the trial-mode note border under the Add Psf button, whatever
	/// isTempLicensed holds.
	/// </summary>
	private bool isProductLicensed;

	private string? AddSplashFileName;

	/// <summary>
	/// Nullable on purpose: only the value true enables the Add Psf button and picks the green
	/// note, while both null and false take the restricted path.
	/// </summary>
	private bool? isTempLicensed;

	/// <summary>
	/// Last PSF button that UpdateDisplay created, kept so EnableDisableAnalyzerButtons can reach
	/// it after the panel is rebuilt; it stays null until UpdateDisplay has run once.
	/// </summary>
	private Button? Remembered_PsfButton = null;

	/// <summary>
	/// Enabled state of Remembered_PsfButton at the moment it was built, so that re-enabling the
	/// view restores it rather than forcing it on; e.g. a button disabled for trial mode comes back
	/// disabled.
	/// </summary>
	private bool Remembered_PsfButtonEnabledState = false;

	private MainConfigOperationalRequests? MainConfigOperationalRequests = null;

	public void UpdateDisplay()
	{
		// Starts hidden on every redraw; EnableDisableAnalyzerButtons(true) shows it again only
		// when there are pre-PSF items to show.
		PrePsfAdjustmentArea.Visibility = Visibility.Collapsed;

        // Both panels are emptied first because every branch below adds fresh controls, and
        // repeated redraws would otherwise stack duplicates.
        PortableAppAreaSP.Children.Clear();
        NeedsPsfButtonPanel.Children.Clear();

        #region PortableApp Listing
        // The portable-app notes appear only when the analysis flagged the package as a likely
        // converted portable app; otherwise the whole area is collapsed.
        if (Current_RepackageMsix!.analysis.LikelyConvertedPortableAppDetection)
        {
            PortableAppsArea.Visibility = Visibility.Visible;
            if (NeedsPsfButtonPanel.Children.Count > 0)
            {
                TextBlock textBlock = new()
                {
                    Style = FindResource("TextBlocks") as Style,
                    Text = "Possible Portable App Detected; the PSF not likely to be needed.",
                    Margin = new Thickness(5, 3, 5, 0)
                };
                _ = PortableAppAreaSP.Children.Add(textBlock);

                TextBlock textBlock2 = new()
                {
                    Style = FindResource("TextBlocks") as Style,
                    Text = "Ignore the following Required/Recommended PSF Fixes below unless app testing indicates need.",
                    Margin = new Thickness(10, 3, 5, 0)
                };
                _ = PortableAppAreaSP.Children.Add(textBlock2);
            }
            else
            {
                TextBlock textBlock = new()
                {
                    Style = FindResource("TextBlocks") as Style,
                    Text = "Possible Portable App Detected; PSF not likely to be needed, but would be OK if added.",
                    Margin = new Thickness(5, 3, 5, 0)
                };
                _ = PortableAppAreaSP.Children.Add(textBlock);
            }

            // The hint about start menu publishing is added only when the manifest has an
            // Applications element that holds at least one application.
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
            {
                if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Count > 0)
                {
                    TextBlock textBlock = new()
                    {
                        Style = FindResource("TextBlocks") as Style,
                        Text = "Be sure to check the Applications tab and disable the start menu publishing on items you don't want in that menu.",
                        Margin = new Thickness(5, 3, 5, 0)
                    };
                    _ = PortableAppAreaSP.Children.Add(textBlock);
                }
            }
        }
        else
        {
            PortableAppsArea.Visibility = Visibility.Collapsed;
        }
        #endregion PortableApp Listing

        #region Psf Listing
        // First of three PSF layouts: a PSF config from the analysis or a psfJson on the package
        // means the PSF is already present, so the version and an Edit button are shown instead of
        // the reasons list.
        if (Current_RepackageMsix.analysis._ConfigJson != null || Current_RepackageMsix.psfJson != null)
        {
            NeedsPsfButtonPanel.Children.Clear();
            Label label = new()
            {
                Style = FindResource("LabelInGrid") as Style,
                Content = "Psf Analysis:"
            };
            _ = NeedsPsfButtonPanel.Children.Add(label);

            TextBlock textBlock = new()
            {
                Style = FindResource("TextBlocks") as Style,
                Text = "PSF is already included in this package. Version=" + Current_RepackageMsix.PsfVersion,
                Margin = new Thickness(5, 3, 10, 0)
            };
            _ = NeedsPsfButtonPanel.Children.Add(textBlock);

            Button button = new()
            {
                Style = Application.Current.FindResource("MyButton") as Style,
                Name = "InjectPsfEditor",
                Margin = new Thickness(10.0, 0.0, 5.0, 10.0),
                Content = "  Edit Psf  ",
            };
            button.Click += new RoutedEventHandler(EditConfigurePsf_Click);
            // The Edit Psf button is created disabled and that false is what gets remembered, so
            // EnableDisableAnalyzerButtons(true) leaves it disabled too.
            button.IsEnabled = false;
            Remembered_PsfButton = button;
            Remembered_PsfButtonEnabledState = button.IsEnabled;
            _ = NeedsPsfButtonPanel.Children.Add(button);

            TextBlock textBlock2 = new()
            {
                Style = FindResource("TextBlocks") as Style,
                Text = "Note: ZalsaTia does not currently support adding/removing PSF Fixups.",
                Margin = new Thickness(5, 3, 5, 0)
            };
            _ = NeedsPsfButtonPanel.Children.Add(textBlock2);

            NeedsPsfButtonPanel.Visibility = Visibility.Visible;
            NeedsPsfSV.Visibility = Visibility.Collapsed;
            NeedsPsfListView.Visibility = Visibility.Collapsed;
        }
        else if (Current_RepackageMsix.analysis.AnalyzedReasonsYouNeedThePsf.Count == 0)
        {
            // We didn't suggest the PSF but the user wants it
            NeedsPsfButtonPanel.Children.Clear();
            Button button = new()
            {
                Style = Application.Current.FindResource("MyButton") as Style,
                Margin = new Thickness(0.0, 0.0, 5.0, 10.0),
                Content = "  Add Psf Anyway  ",
            };
            button.Click += new RoutedEventHandler(AddConfigurePsfButton);
            Remembered_PsfButton = button;
            // A new Button is enabled by default, so the remembered state here is true.
            Remembered_PsfButtonEnabledState = button.IsEnabled;
            _ = NeedsPsfButtonPanel.Children.Add(button);

            Label label = new()
            {
                Style = FindResource("LabelInGrid") as Style,
                Content = "Psf Analysis:"
            };
            _ = NeedsPsfButtonPanel.Children.Add(label);
            TextBlock textBlock = new()
            {
                Style = FindResource("TextBlockInGrid") as Style,
                Text = "Analysis indicates PSF likely not needed."
            };
            _ = NeedsPsfButtonPanel.Children.Add(textBlock);
            NeedsPsfButtonPanel.Visibility = Visibility.Visible;
            NeedsPsfSV.Visibility = Visibility.Collapsed;
            NeedsPsfListView.Visibility = Visibility.Collapsed;
        }
        else
        {
            // Third layout: there are reasons to add the PSF. The note border is always built here
            // but is only added to the panel further down when the product is not licensed.
            Border? border = new();
            #region Licensing Frame About Psf Button
            if (isTempLicensed == true)
            {
                SolidColorBrush? borderB = null;
                // FindResource throws when the key is missing, and the as-cast yields null when
                // the resource is not a SolidColorBrush; both cases end in the fixed green
                // fallback below.
                try
                {
                    // Acquire the color safely
                    borderB = FindResource("ConditionImportantGood") as SolidColorBrush;
                }
                catch { }
                if (borderB == null)
                {
                    // Handle any possible null conditions
                    borderB = new SolidColorBrush(Colors.Green);
                }
                border.BorderBrush = borderB;
                border.BorderThickness = new Thickness(2.0);
                border.CornerRadius = new CornerRadius(4.0);
                border.Margin = new Thickness(30, 0, 30, 5);
                TextBlock textBlockNote = new()
                {
                    Text = "NOTE: Features are randomly enabled\nin trial mode. Lucky You!!!",
                    FontSize = (double)FindResource("BaseFontSizeMinus3"),
                    Foreground = border.BorderBrush,
                    Margin = new Thickness(5)
                };
                border.Child = textBlockNote;
            }
            else
            {
                // Same guarded lookup as the trial branch, but with the Bad resource key and
                // Maroon as the fallback.
                SolidColorBrush? borderB = null;
                try
                {
                    // Acquire the color safely
                    borderB = FindResource("ConditionImportantBad") as SolidColorBrush;
                }
                catch { }
                if (borderB == null)
                {
                    // Handle any possible null conditions
                    borderB = new SolidColorBrush(Colors.Maroon);
                }
                border.BorderBrush = borderB;
                border.BorderThickness = new Thickness(2.0);
                border.CornerRadius = new CornerRadius(4.0);
                border.Margin = new Thickness(30, 0, 30, 5);
                TextBlock textBlockNote = new()
                {
                    Text = "NOTE: Features are randomly disabled\nin trial mode.",
                    FontSize = (double)FindResource("BaseFontSizeMinus3"),
                    Foreground = border.BorderBrush,
                    Margin = new Thickness(5)
                };
                border.Child = textBlockNote;
            }
            #endregion Licensing Frame About Psf Button

            NeedsPsfButtonPanel.Children.Clear();
            Button button = new()
            {
                Style = Application.Current.FindResource("MyButton") as Style,
                Margin = new Thickness(10.0, 0.0, 5.0, 5.0),
                Content = "  Add Psf  ",
            };
            button.Click += new RoutedEventHandler(AddConfigurePsfButton);
            // The checks run in order, so the tooltip gives the first reason that applies: not
            // being temp-licensed wins over the on-hold suggestion, and only a temp-licensed
            // package that is not on hold keeps an enabled button.
            if (isTempLicensed != true)
            {
                button.IsEnabled = false;
                button.ToolTip = "Feature disabled in trial mode.";
            }
            else if (Current_RepackageMsix.analysis.Suggest_PlacePsfOnHold)
            {
                button.IsEnabled = false;
                button.ToolTip = "Disabled due to lack of applications.";
            }
            Remembered_PsfButton = button;
            Remembered_PsfButtonEnabledState = button.IsEnabled;
            _ = NeedsPsfButtonPanel.Children.Add(button);

            Label label = new()
            {
                Style = FindResource("LabelInGrid") as Style,
                Content = "Psf Analysis:"
            };
            _ = NeedsPsfButtonPanel.Children.Add(label);
            TextBlock? textBlock = new()
            { 
                Style = FindResource("TextBlocks") as Style
            };
            // The analysis text is chosen in priority order: a suggestion to put the PSF on hold
            // beats portable-app detection, which beats the default message.
            if (Current_RepackageMsix.analysis.Suggest_PlacePsfOnHold)
            {
                textBlock.Text = "Analysis indicates possible reasons\nthe PSF may be needed.";
            }
            else if (Current_RepackageMsix.analysis.LikelyConvertedPortableAppDetection)
            {
                textBlock.Text = "Analysis indicates reasons to add\nthe PSF, but it is a PortableApp.";
            }
            else
            {
                textBlock.Text = "Analysis indicates solid reasons\nto add the PSF to this package.";
            }
            _ = NeedsPsfButtonPanel.Children.Add(textBlock);
            // Checks the product license and not the trial flag, so an unlicensed package always
            // shows the trial note, either green or maroon.
            if (isProductLicensed == false) // regardless of tempLicensing
            {
                _ = NeedsPsfButtonPanel.Children.Add(border);
            }
            NeedsPsfButtonPanel.Visibility = Visibility.Visible;

            // The reasons collection is refreshed just before its CachedReasonsList is bound as
            // the list source, so the view gets the current reasons.
            Current_RepackageMsix.analysis.AnalyzedReasonsYouNeedThePsf.UpdateReasonsList();
            NeedsPsfListView.ItemsSource = Current_RepackageMsix.analysis.AnalyzedReasonsYouNeedThePsf.CachedReasonsList;
            NeedsPsfSV.Visibility = Visibility.Visible;
            NeedsPsfListView.Visibility = Visibility.Visible;

        }
        #endregion Psf Listing

        #region Pre-Psf Analysis
        // These flags collect, in one pass over the pre-PSF issues, which cleanup steps the label
        // should mention and whether the cleanup button is needed at all.
        bool showAppPackageCrapCleanup = false;
        bool showRegistryCrapCleanup = false;
        bool disableSquirrel = false;
        bool fixStartMenuFolders = false;
        bool analysisCleanupDesired = false;
        foreach (RepackageMsix.Analysis.AnalyzedIssue PrePsfItem in Current_RepackageMsix.analysis.AnalyzedPrePsfList)
		{
            // The unnecessary-file and unnecessary-registry flags are set whether or not the issue
            // is already fixed, while the Squirrel and Start Menu flags count only unfixed issues.
            if (PrePsfItem.IssueType == RepackageMsix.Analysis.AnalyzedIssueType.IssueType_UnnecessaryFiles_ForRemoval)
			{
				showAppPackageCrapCleanup = true;
			}
            if (PrePsfItem.IssueType == RepackageMsix.Analysis.AnalyzedIssueType.IssueType_UnnecessaryRegistry_ForRemoval)
			{
				showRegistryCrapCleanup = true;
			}
            if (PrePsfItem.IssueType == RepackageMsix.Analysis.AnalyzedIssueType.IssueType_Squirrel
                && PrePsfItem.IssueFixed == false)
            {
                disableSquirrel = true;
            }
            if (PrePsfItem.IssueType == RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AppUsedFoldersInStartMenu
                && PrePsfItem.IssueFixed == false)
            {
                fixStartMenuFolders = true;
            }
            // Cleanup is wanted when at least one issue is still unfixed and not marked as not
            // fixable at present.
            if (PrePsfItem.IssueFixed == false && PrePsfItem.IssueNotFixableAtCurrent == false)
            {
                analysisCleanupDesired = true;
            }
        }
		// The label is rewritten only when at least one step applies; otherwise it keeps whatever
		// content it had before.
		if (showAppPackageCrapCleanup || showRegistryCrapCleanup || disableSquirrel || fixStartMenuFolders)
		{
			// Example: file, registry and Squirrel flags set gives "Clean " + "File " + "& " +
			// "Registry " + ", then " + "Disables Squirrel, and then " + "re-analyzes the
			// package.".
			string cleanupWhat = "";
			if (showAppPackageCrapCleanup || showRegistryCrapCleanup)
			{
				cleanupWhat += "Clean ";
				if (showAppPackageCrapCleanup)
				{
					cleanupWhat += "File ";
				}
				if (showAppPackageCrapCleanup
					&& showRegistryCrapCleanup)
				{
					cleanupWhat += "& ";
				}
				if (showRegistryCrapCleanup)
				{
					cleanupWhat += "Registry ";
				}
				if (disableSquirrel)
				{
					cleanupWhat += ", then ";
                }
            }
			if (fixStartMenuFolders)
			{
                cleanupWhat += "Fix Start Menu Folders, and then ";
            }
			if (disableSquirrel)
			{
                cleanupWhat += "Disables Squirrel, and then ";
            }
			cleanupWhat += "re-analyzes the package.";
			Label_CleanupArea.Content = cleanupWhat;
		}

	    AnalyzedPrePsfView.ItemsSource = Current_RepackageMsix.analysis.AnalyzedPrePsfList;
		// The view is redrawn after each re-analysis, so the cleanup button is shown again when cleanup is wanted.
		if (analysisCleanupDesired == false )
		{
			// No actionable pre-PSF issue is left, so the whole cleanup button area is hidden.
			Button_AllPrePsfAdjustmentArea.Visibility = Visibility.Collapsed;
		}
		else
		{
			Button_AllPrePsfAdjustmentArea.Visibility = Visibility.Visible;
		}
        #endregion Pre-Psf Analysis

        #region Recommended Fixes
		// The same pattern repeats for the optional and unfixable lists: a null list leaves its
		// view untouched, and an empty one gets a single placeholder row.
		if (Current_RepackageMsix.analysis.AnalyzedIssueRecommendedList != null)
        {
            if (Current_RepackageMsix.analysis.AnalyzedIssueRecommendedList.Count == 0)
			{
                // The placeholder is created already marked fixed and is added to the model list
                // itself, so later redraws see a count of one and do not add a second placeholder.
                RepackageMsix.Analysis.AnalyzedIssue aiNoIssueFound = new(RepackageMsix.Analysis.AnalyzedIssueType.IssueType_PlaceholderForNoIssues)
                {
                    IssueFixed = true
                };
                Current_RepackageMsix.analysis.AnalyzedIssueRecommendedList.Add(aiNoIssueFound);
            }

		    AnalyzedIssuesRecommendedView.ItemsSource = Current_RepackageMsix.analysis.AnalyzedIssueRecommendedList;
            // Refresh makes the view redraw its rows from the list, picking up the added
            // placeholder and any changed issue flags.
            AnalyzedIssuesRecommendedView.Items.Refresh();
        }
        #endregion Recommended Fixes

        #region Optional Fixes

        if (Current_RepackageMsix.analysis.AnalyzedIssueOptionalList != null)
        {
            if (Current_RepackageMsix.analysis.AnalyzedIssueOptionalList.Count == 0)
            {
                RepackageMsix.Analysis.AnalyzedIssue aiNoIssueFound = new(RepackageMsix.Analysis.AnalyzedIssueType.IssueType_PlaceholderForNoIssues)
                {
                    IssueFixed = true
                };
                Current_RepackageMsix.analysis.AnalyzedIssueOptionalList.Add(aiNoIssueFound);
            }
            AnalyzedIssuesOptionalView.ItemsSource = Current_RepackageMsix.analysis.AnalyzedIssueOptionalList;
            AnalyzedIssuesOptionalView.Items.Refresh();
        }
        #endregion Optional Fixes

        #region Unfixable

        if (Current_RepackageMsix.analysis.AnalyzedIssueUnfixedInfoList != null)
        {
            if (Current_RepackageMsix.analysis.AnalyzedIssueUnfixedInfoList.Count == 0)
            {
                RepackageMsix.Analysis.AnalyzedIssue aiNoIssueFound = new(RepackageMsix.Analysis.AnalyzedIssueType.IssueType_PlaceholderForNoIssues)
                {
                    IssueFixed = true
                };
                Current_RepackageMsix.analysis.AnalyzedIssueUnfixedInfoList.Add(aiNoIssueFound);
            }
            AnalyzedIssuesUnfixableView.ItemsSource = Current_RepackageMsix.analysis.AnalyzedIssueUnfixedInfoList;
            AnalyzedIssuesUnfixableView.Items.Refresh();
        }
        #endregion Unfixable

        // The redraw always ends in the enabled state, which also settles the cleanup button, the
        // portable-app area and the PSF button state.
        EnableDisableAnalyzerButtons(true);
    }

    /// <summary>
    /// Pass false while work is running and true afterwards. False disables the cleanup button,
    /// flags every issue as temporarily disabled and hides the portable-app and PSF areas; true
    /// recomputes or restores them.
    /// </summary>
    public void EnableDisableAnalyzerButtons(bool endisable)
    {
        #region Pre PSF Adjustment Checks
        if (endisable == false)
        {
            Button_AllPrePsfAdjustmentArea.IsEnabled = endisable;
        }
        else
        {
            // Trace: with no _ConfigJson and a non-null list, any unfixed item sets this to false,
            // which enables the button. An empty list, all items fixed, or an existing config
            // leaves it true, which disables the button.
            bool analysisCleanupDesired = true;
            if (Current_RepackageMsix!.analysis._ConfigJson == null
                && Current_RepackageMsix.analysis.AnalyzedPrePsfList != null)
            {
                foreach (RepackageMsix.Analysis.AnalyzedIssue PrePsfItem in Current_RepackageMsix.analysis.AnalyzedPrePsfList)
                {
                    if (PrePsfItem.IssueFixed == false)
                    {
                        analysisCleanupDesired = false;
                    }
                    // Runs once per item, so the adjustment area becomes visible only when the
                    // pre-PSF list has at least one entry and no PSF config exists.
                    PrePsfAdjustmentArea.Visibility = Visibility.Visible;
                }
            }
            if (analysisCleanupDesired)
            {
                Button_AllPrePsfAdjustmentArea.IsEnabled = false;
            }
            else
            {
                Button_AllPrePsfAdjustmentArea.IsEnabled = true;
            }
        }

        // IsTempDisabled is the inverse of the argument and is set on every issue in each list, so
        // the item templates can grey out their buttons while work is running.
        foreach (RepackageMsix.Analysis.AnalyzedIssue aI in Current_RepackageMsix!.analysis.AnalyzedPrePsfList)
        {
            aI.IsTempDisabled = !endisable;
        }
        AnalyzedPrePsfView.Items.Refresh();
        #endregion Pre PSF Adjustment Checks

        #region Portable App Show or Hide
        // Re-enabling shows the portable-app area again only for packages flagged as portable
        // apps; disabling always hides it.
        if (endisable)
        {
            if (Current_RepackageMsix!.analysis.LikelyConvertedPortableAppDetection)
            {
                PortableAppsArea.Visibility = Visibility.Visible;
            }
        }
        else
        {
            PortableAppsArea.Visibility = Visibility.Collapsed;
		}
        #endregion Portable App Show or Hide

        #region Psf Addition Checks
        // Nothing changes here until UpdateDisplay has built a PSF button. Re-enabling restores
        // that button's saved state, while disabling forces it off and hides the PSF panel and
        // list.
        if (Remembered_PsfButton != null)
        {
            if (endisable)
            {
                Remembered_PsfButton.IsEnabled = Remembered_PsfButtonEnabledState;
                NeedsPsfSV.Visibility = Visibility.Visible;
            }
            else
            {
                Remembered_PsfButton.IsEnabled = endisable;
                NeedsPsfButtonPanel.Visibility = Visibility.Collapsed;
                NeedsPsfSV.Visibility = Visibility.Collapsed;
            }
        }
        #endregion Psf Addition Checks

        #region Recommended Fix Checks
        if (Current_RepackageMsix!.analysis.AnalyzedIssueRecommendedList != null)
        {
            foreach (RepackageMsix.Analysis.AnalyzedIssue aI in Current_RepackageMsix!.analysis.AnalyzedIssueRecommendedList)
            {
                aI.IsTempDisabled = !endisable;
            }
            AnalyzedIssuesRecommendedView.Items.Refresh();
        }
        #endregion Recommended Fix Checks

        #region Optional Fix Checks
        if (Current_RepackageMsix!.analysis.AnalyzedIssueOptionalList != null)
        {
            foreach (RepackageMsix.Analysis.AnalyzedIssue aI in Current_RepackageMsix!.analysis.AnalyzedIssueOptionalList)
            {
                aI.IsTempDisabled = !endisable;
            }
            AnalyzedIssuesOptionalView.Items.Refresh();
        }
        #endregion Optional Fix Checks

        #region Unfixable Fix Checks
        if (Current_RepackageMsix!.analysis.AnalyzedIssueUnfixedInfoList != null)
        {
            foreach (RepackageMsix.Analysis.AnalyzedIssue aI in Current_RepackageMsix!.analysis.AnalyzedIssueUnfixedInfoList)
            {
                aI.IsTempDisabled = !endisable;
            }
            // and no refresh as there are no buttons to update
        }
        #endregion Unfixable Fix Checks

        // Gives up the rest of the calling thread's time slice to any other ready thread; the bool
        // result, which says whether one ran, is discarded.
        _ = Thread.Yield();
    }

    private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    /// <summary>
    /// Applies one desktop-shortcut issue to the in-memory manifest and returns whether the issue
    /// ended up fixed; a null item or one already fixed returns false without any change.
    /// </summary>
    private bool ProcessAnalyzedShortcutToDesktopInManifestList(RepackageMsix.Analysis.AnalyzedIssue? boundItem)
    {
        if (boundItem != null && boundItem.IssueFixed == false)
        {
            // The fix applies only to the remove-desktop-shortcuts issue type with at least one
            // recorded shortcut; any other unfixed item falls through and returns its still-false
            // IssueFixed.
            if (boundItem.IssueType == RepackageMsix.Analysis.AnalyzedIssueType.IssueType_Fix_RemoveShortcutsToDesktopFromAppXManifest
                && boundItem.AnalyzedShortcutToDesktopInManifest_IssueList.Count > 0)
            {
                // The report entry is created before any matching takes place, so it is added even
                // when no shortcut turns out to match.
                XmlElement fixElement = Current_RepackageMsix!.analysis.AnalysisReport_AddToFixesApplied("ShortcutToDesktop", "The following desktop7:shortcut elements were removed from the AppXManifest by configuration.");
                foreach (RepackageMsix.Analysis.AnalyzedShortcutToDesktopInManifest asDesktop in boundItem.AnalyzedShortcutToDesktopInManifest_IssueList)
                {
                    if (asDesktop.manApp.HasAnyExtensions())
                    {
                        List<RepackageMsix.IPackage.Desktop7.Shortcut> removedList = new();
                        List<RepackageMsix.IPackage.Desktop7.ApplicationExtension> removedExtnsionsList = new();
                        foreach (RepackageMsix.IPackage.Desktop7.ApplicationExtension extn in asDesktop.manApp.Extensions.Desktop7_ExtensionsList)
                        {
                            foreach (RepackageMsix.IPackage.Desktop7.Shortcut shtct in extn.ShortcutList)
                            {
                                // Shortcuts are compared with ==, and each match marks the issue
                                // fixed; collecting matches first keeps ShortcutList from being
                                // changed while the foreach enumerates it.
                                if (shtct == asDesktop.d7Shortcut)
                                {
                                    removedList.Add(shtct);
                                    boundItem.IssueFixed = true;
                                }
                            }
                            foreach (RepackageMsix.IPackage.Desktop7.Shortcut shortcut in removedList)
                            {
                                extn.ShortcutList.Remove(shortcut);
                                // An extension left with no shortcuts is queued and removed after
                                // the outer loop, for the same reason that Desktop7_ExtensionsList
                                // is being enumerated at that point.
                                if (extn.ShortcutList.Count == 0)
                                {
                                    removedExtnsionsList.Add(extn);
                                }
                            }
                        }
                        foreach (RepackageMsix.IPackage.Desktop7.ApplicationExtension extn in removedExtnsionsList)
                        {
                            _ = asDesktop.manApp.Extensions.Desktop7_ExtensionsList.Remove(extn);
                        }
                    }
                    // This check runs for every listed shortcut, even when the application had no
                    // extensions to begin with, and in that case it also nulls Extensions and
                    // writes the report detail.
                    if (asDesktop.manApp.HasAnyExtensions() == false)
                    {
                        asDesktop.manApp.Extensions = null;
                        Current_RepackageMsix!.analysis.AnalysisReport_AddToFixDetail(fixElement, "AppXManifest", "Also removed Extensions element from this Application because it no longer has any.");
                    }
                }
            }
            // True only if at least one matching shortcut was found and removed, because the item
            // was unfixed on entry.
            return boundItem.IssueFixed;
        }
        return false;
    }
}
