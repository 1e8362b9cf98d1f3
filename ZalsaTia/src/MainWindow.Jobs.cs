/*
 * Drives the main window's package work. A file dialog or a bundle pick leads to OpenPackage,
 * which unpacks on a BackgroundWorker; ReRunAnalysis then analyses on another worker, and
 * DisplayPackageTabs fills the tabs from the shared Current_RepackageMsix model. Once HasPackage
 * holds, selecting a tab redraws it from that model. Manifest text edits stay marked unsaved until
 * they are parsed back into the model, which starts a fresh analysis, and the identity boxes write
 * straight into the manifest identity. Saving may raise the version and brand the package before
 * packing on a worker; conversion unpacks a separate copy into an image and then removes its temp
 * folders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using RepackageMsix;
using ZalsaTia.UserControls;
using ZalsaTia.Windows;

namespace ZalsaTia
{
    /// <summary>
    /// The main window's jobs: open, analyse, show each tab, edit the manifest and save.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// True only when a package is unpacked, analysed and has a package manifest. A bundle has
        /// no appxmanifest, and a failed analysis leaves analysis null, so in both cases it is
        /// false and the tab handlers and the save, validate and compare buttons do nothing.
        /// </summary>
        private bool HasPackage
        {
            get
            {
                return Current_RepackageMsix != null && Current_RepackageMsix.analysis != null && Current_RepackageMsix.appxmanifest != null;
            }
        }

        #region Open package
        /// <summary>
        /// Opens one package file chosen in a dialog. The filter offers .msix, .appx and both
        /// bundle types, and a cancelled dialog does nothing.
        /// </summary>
        private void But_OpenEdit_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
            op.Title = "Select the package to open.";
            op.Filter = "Packages|*.msix;*.appx;*.msixbundle;*.appxbundle|All Files|*.*";
            op.Multiselect = false;
            if (op.ShowDialog() == true)
            {
                OpenPackage(op.FileName);
            }
        }

        /// <summary>
        /// Unpacks the package on a worker (UnPack2 reports 0..14000), then analyses it, then shows
        /// every tab. No licence is computed anywhere, so the package is opened unlicensed.
        /// </summary>
        private void OpenPackage(string filename)
        {
            // The old tabs are emptied before the new file is read, so nothing of the previous
            // package stays visible while unpacking runs.
            ClearPackageUI();
            TB_PackageName.Text = filename;
            BundleSelectionGrid.Visibility = Visibility.Collapsed;
            FinalOpenInformation.Text = "";
            Progress_Read.Maximum = 14000;
            Progress_Read.Value = 0;
            Progress_Analyze.Value = 0;
            // The open button stays disabled until the worker completes, so this button cannot
            // start a second unpack while one is running.
            But_OpenEdit.IsEnabled = false;
            // The constructor alone decides whether the analysis writes a report (null: none).
            string report = null;
            if (mainConfiguration.CfgCreateAnalysisReport == true)
            {
                report = "AnalysisReport.xml";
            }
            // The new model is kept in a local until unpacking succeeds. Current_RepackageMsix
            // still points to the previous package during the work, and on failure it is left as
            // it was.
            RepackageMsix.RepackageMsix pkg = new RepackageMsix.RepackageMsix(mainConfiguration.DebugLevel, report, false);
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            // DoWork runs off the UI thread, so it only unpacks and hands the model back through
            // Result. Controls are touched only in the ProgressChanged and RunWorkerCompleted
            // handlers, which BackgroundWorker raises on the UI thread.
            worker.DoWork += (s, a) =>
            {
                UnpackArgumentsClass args = (UnpackArgumentsClass)a.Argument;
                pkg.UnPack2(args.Filename, mainConfiguration.DebugLevel, s as BackgroundWorker);
                a.Result = pkg;
            };
            worker.ProgressChanged += (s, a) =>
            {
                // ProgressPercentage carries UnPack2's raw count, not a percentage, which is why
                // Progress_Read.Maximum was set to the same scale instead of 100.
                Progress_Read.Value = a.ProgressPercentage;
                LastExtractProgressDetail.Text = pkg.LastStrings.LastExtractProcessedFile;
            };
            worker.RunWorkerCompleted += (s, a) =>
            {
                But_OpenEdit.IsEnabled = true;
                // A worker exception and an unpack that reports bIsUnpacked false both end here.
                // No tab is drawn, and the previous model stays current.
                if (a.Error != null || !pkg.bIsUnpacked)
                {
                    // Without an error (the package just did not unpack) the message has no reason.
                    string reason = null;
                    if (a.Error != null)
                    {
                        reason = a.Error.Message;
                    }
                    FinalOpenInformation.Text = "Unable to open the package: " + reason;
                    return;
                }
                // Only a successful unpack replaces the current model.
                Current_RepackageMsix = (RepackageMsix.RepackageMsix)a.Result;
                Progress_Read.Value = Progress_Read.Maximum;
                Text_Progress_Read.Text = "Done.";
                // A bundle is checked first because it has no package manifest of its own to
                // analyse. A plain package without AppXManifest.xml stops with a message, and
                // anything else goes on to a full analysis.
                if (Current_RepackageMsix.IsActuallyABundle)
                {
                    ShowBundle();
                }
                else if (Current_RepackageMsix.appxmanifest == null)
                {
                    FinalOpenInformation.Text = "No AppXManifest.xml found in the package.";
                }
                else
                {
                    // A fresh package is analysed in full with progress shown. DisplayPackageTabs
                    // runs when that worker completes, not here.
                    ReRunAnalysis(true, false);
                }
            };
            // The file name reaches DoWork as the worker argument, where it is cast back to
            // UnpackArgumentsClass.
            UnpackArgumentsClass unpackArguments = new UnpackArgumentsClass();
            unpackArguments.Filename = filename;
            worker.RunWorkerAsync(unpackArguments);
        }

        /// <summary>
        /// A bundle shows its manifest and lists the packages inside it; picking one opens it.
        /// </summary>
        private void ShowBundle()
        {
            // The bundle manifest is drawn and its tab revealed here; ClearPackageUI collapses
            // that tab again when an inner package is opened.
            Display_Tab_BundleManifest();
            TabBundleManifest.Visibility = Visibility.Visible;
            // Only the .msix and .appx files of the bundle are listed, by their package names.
            List<string> packageNames = new List<string>();
            // For a bundle holding App_x64.msix, App_arm64.msix and an AppxMetadata manifest, only
            // the two .msix names are listed. The suffix test ignores case, so a .MSIX name counts
            // too.
            foreach (Ingredient i in Current_RepackageMsix.ingredients.IngredientList)
            {
                if (i.PackageName.EndsWith(".msix", StringComparison.OrdinalIgnoreCase) || i.PackageName.EndsWith(".appx", StringComparison.OrdinalIgnoreCase))
                {
                    packageNames.Add(i.PackageName);
                }
            }
            // The list holds package names, which the selection handler turns back into
            // ingredients.
            BundleListBox.ItemsSource = packageNames;
            BundleSelectionGrid.Visibility = Visibility.Visible;
            FinalOpenInformation.Text = "This is a bundle; select a package in it to open that package.";
        }

        /// <summary>
        /// Picking an entry opens that inner package from its unpacked source file. OpenPackage
        /// then replaces the bundle as the current model and collapses this list.
        /// </summary>
        private void BundleListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and that case is skipped.
            string packageName = BundleListBox.SelectedItem as string;
            if (packageName != null && Current_RepackageMsix != null)
            {
                Ingredient inner = Current_RepackageMsix.ingredients.FindIngredientByPackageName(packageName);
                if (inner != null)
                {
                    OpenPackage(inner.SourceName);
                }
            }
        }

        /// <summary>
        /// Runs PackageAnalysis on a worker and redraws every tab when it ends. The first argument
        /// asks for progress, the second says no file changed since the last analysis.
        /// </summary>
        public void ReRunAnalysis(bool ReportProgress, bool NoFilesHaveChanged, AutoFixStage OnStage = AutoFixStage.None)
        {
            // With nothing open there is nothing to analyse, and no worker is started.
            if (Current_RepackageMsix == null)
            {
                return;
            }
            // The analysis object carries the model, the settings, the operational requests and
            // the three flags. Its Analyze_DoWork is used as the worker's DoWork, so the analysis
            // runs off the UI thread.
            PackageAnalysis packageAnalysis = new PackageAnalysis(Current_RepackageMsix, mainConfiguration, MainConfigOperationalRequests, ReportProgress, NoFilesHaveChanged, OnStage);
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += packageAnalysis.Analyze_DoWork;
            // Both analysis bars show the same percentage, along with the last file the analysis
            // processed.
            worker.ProgressChanged += (s, a) =>
            {
                Progress_Analyze.Value = a.ProgressPercentage;
                Progress_Analyze2.Value = a.ProgressPercentage;
                LastAnalyzeProgressDetail.Text = Current_RepackageMsix.LastStrings.LastAnalyzeProcessedFile;
            };
            // The bars are forced to full whatever the outcome. The tabs are drawn only if the
            // worker left an analysis on the model; otherwise a failure message is shown.
            worker.RunWorkerCompleted += (s, a) =>
            {
                Progress_Analyze.Value = 100;
                Progress_Analyze2.Value = 100;
                if (Current_RepackageMsix.analysis != null)
                {
                    DisplayPackageTabs();
                }
                else
                {
                    FinalOpenInformation.Text = "The analysis of the package failed.";
                }
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The button runs the full analysis with progress, treating files as possibly changed.
        /// </summary>
        private void ReRunAnalysis_Click(object sender, RoutedEventArgs e)
        {
            ReRunAnalysis(true, false);
        }

        /// <summary>Shows every tab for the analysed package.</summary>
        private void DisplayPackageTabs()
        {
            // Called from the analysis worker's completion, on the UI thread, once analysis is
            // known to be non-null. Each Display_Tab_ call fills one tab from the analysed model.
            Display_Tab_AnalyzedIssues();
            Display_Tab_Properties();
            Display_Tab_CapsDecs();
            Display_Tab_Files();
            // Without a virtual registry the registry tab is skipped and stays disabled from
            // ClearPackageUI.
            if (Current_RepackageMsix.virtualregistry != null)
            {
                Display_Tab_Registry();
            }
            Display_Tab_Assets();
            Display_Tab_Applications();
            Display_Tab_EntryPoints();
            Display_Tab_AnalyzedExes();
            Display_Tab_AnalyzedDlls();
            Display_Tab_AnalyzedDependencies();
            Display_Tab_Psf();
            Display_Tab_Manifest();
            // The display bar is set to full once every tab call has returned.
            Progress_Display.Value = Progress_Display.Maximum;
            FinalOpenInformation.Text = "Package opened: " + Current_RepackageMsix.SourcePackageFilePath;
            // Enabling and selecting the issues tab last brings the user to the analysis results.
            Tab_AnalyzedIssues.IsEnabled = true;
            Tab_AnalyzedIssues.IsSelected = true;
        }

        /// <summary>Empties every package tab, so a newly opened package starts clean.</summary>
        private void ClearPackageUI()
        {
            // Called at the start of every open and after temp cleanup. It only empties controls
            // and leaves Current_RepackageMsix as it is.
            AnalyzedIssuesHolder.Children.Clear();
            Clearout_PackageUI_Tab_Applications();
            Clearout_PackageUI_Tab_Registry();
            Clearout_PackageUI_Tab_CapsDecs();
            Clearout_PackageUI_Tab_AnalyzedDependencies();
            Clearout_PackageUI_Tab_Psf();
            // The bundle manifest is cleared and its tab hidden; ShowBundle shows it again for a
            // bundle.
            Clearout_PackageUI_Tab_BundleManifest();
            TabBundleManifest.Visibility = Visibility.Collapsed;
            FilesHolder.Children.Clear();
            AnalyzedExesHolder.Children.Clear();
            AnalyzedDllsHolder.Children.Clear();
            // The entry point sub-tabs.
            EntryPointsExeHolder.Children.Clear();
            EntryPointsShellHolder.Children.Clear();
            EntryPointsDllHolder.Children.Clear();
            EntryPointsProtocolHolder.Children.Clear();
            EntryPointsServiceHolder.Children.Clear();
            EntryPointsComClassesHolder.Children.Clear();
            EntryPointControlPanelAppletHolder.Children.Clear();
            EntryPointsFirewallHolder.Children.Clear();
            EntryPointsEtwHolder.Children.Clear();
            DisplayedManifest.Text = "";
            // Clearing the texts raised their TextChanged handlers, so the save and undo state of
            // the manifest and the PSF JSON, and the package tabs, go back to how they are at start.
            Warning_TabManifest_NeedsSave.Visibility = Visibility.Hidden;
            UndoManifestEdits.Visibility = Visibility.Hidden;
            ValidateSaveManifestEdits.IsEnabled = false;
            Warning_TabPsfJson_NeedsSave.Visibility = Visibility.Hidden;
            UndoJsonEdits.Visibility = Visibility.Hidden;
            SaveJsonEdits.IsEnabled = false;
            // The PSF tab is hidden and every package tab disabled. DisplayPackageTabs and the
            // Display_Tab_ methods shown here enable their own tabs again.
            TabPsf.Visibility = Visibility.Collapsed;
            Tab_AnalyzedIssues.IsEnabled = false;
            TabProperties.IsEnabled = false;
            TabCapsDecs.IsEnabled = false;
            TabFiles.IsEnabled = false;
            TabRegistry.IsEnabled = false;
            TabAssets.IsEnabled = false;
            TabApplications.IsEnabled = false;
            TabEntryPoints.IsEnabled = false;
            TabAnalyzedExes.IsEnabled = false;
            TabAnalyzedDlls.IsEnabled = false;
            TabAnalyzedDependencies.IsEnabled = false;
            TabManifest.IsEnabled = false;
            TabBundleManifest.IsEnabled = false;
        }
        #endregion Open package

        #region Tabs
        /// <summary>
        /// Replaces whatever the holder shows with one control in row 0, so each holder has at most
        /// one child. The Count checks in the selection handlers and in Display_Tab_AnalyzedIssues
        /// rely on that.
        /// </summary>
        private static void ShowIn(Grid holder, UserControl uc)
        {
            holder.Children.Clear();
            Grid.SetRow(uc, 0);
            holder.Children.Add(uc);
        }

        public void Display_Tab_AnalyzedIssues()
        {
            // One issues view per opened package (ClearPackageUI drops it): a re-analysis redraws it, so its trial state is decided once.
            UC_AnalyzedIssues shown = null;
            // Count is 1 only after an earlier ShowIn. A child of another type leaves shown null,
            // and a new view is built.
            if (AnalyzedIssuesHolder.Children.Count == 1)
            {
                shown = AnalyzedIssuesHolder.Children[0] as UC_AnalyzedIssues;
            }
            if (shown != null)
            {
                shown.UpdateDisplay();
            }
            else
            {
                // The issues view receives the model, the operational requests, the splash file
                // name from the settings and the model's licence flag when it is constructed.
                ShowIn(AnalyzedIssuesHolder, new UC_AnalyzedIssues(Current_RepackageMsix, MainConfigOperationalRequests, mainConfiguration.AddSplashFileName, Current_RepackageMsix.IsProductLicensed));
            }
        }

        /// <summary>
        /// Assigning each identity box raises its TextChanged handler, which writes the same value
        /// back into man_Identity. A value the setter keeps unchanged leaves the box in the normal
        /// colour.
        /// </summary>
        public void Display_Tab_Properties()
        {
            TabProperties.IsEnabled = true;
            RepackageMsix.IPackage.IPackage pkg = Current_RepackageMsix.appxmanifest.IManifestPackage;
            DisplayIdentity_PackageName.Text = pkg.man_Identity.Name;
            DisplayIdentity_PackageArchitecture.Text = pkg.man_Identity.ProcessorArchitecture;
            DisplayIdentity_PackageVersion.Text = pkg.man_Identity.Version;
            DisplayIdentity_PackagePublisher.Text = pkg.man_Identity.Publisher;
            DisplayIdentity_PackageResourceId.Text = pkg.man_Identity.ResourceId;
            // Without a Properties element the property fields keep whatever they showed before.
            if (pkg.man_Properties != null)
            {
                DisplayProperty_PackageDescription.Text = pkg.man_Properties.Description;
                DisplayProperty_PackageDisplayName.Text = pkg.man_Properties.DisplayName;
                DisplayProperty_PublisherDisplayName.Text = pkg.man_Properties.PublisherDisplayName;
                DisplayProperty_SupportedUsers.Text = pkg.man_Properties.Uap_SupportedUsers;
                DisplayProperty_PackageIsFramework.IsChecked = pkg.man_Properties.Framework;
                DisplayProperty_PackageIsModificationPackage.IsChecked = pkg.man_Properties.ResCap6_ModificationPackage;
                DisplayProperty_AllowExecution.IsChecked = pkg.man_Properties.Uap6_AllowExecution;
                DisplayProperty_AllowExternalContent.IsChecked = pkg.man_Properties.Uap10_AllowExternalContent;
                // A virtualization that is not set shows as indeterminate.
                if (pkg.man_Properties.Desktop6_FileSystemWriteVirtualization == null)
                {
                    DisplayProperty_FileVirtualization.IsChecked = null;
                }
                else
                {
                    // Only the exact, case-sensitive string enabled checks the box. Any other
                    // value, such as disabled, unchecks it.
                    DisplayProperty_FileVirtualization.IsChecked = pkg.man_Properties.Desktop6_FileSystemWriteVirtualization == "enabled";
                }
                if (pkg.man_Properties.Desktop6_RegistryWriteVirtualization == null)
                {
                    DisplayProperty_RegistryVirtualization.IsChecked = null;
                }
                else
                {
                    DisplayProperty_RegistryVirtualization.IsChecked = pkg.man_Properties.Desktop6_RegistryWriteVirtualization == "enabled";
                }
                // The click handler edits the first package integrity entry and clears it on indeterminate.
                if (pkg.man_Properties.Uap10_PackageIntegrity == null || pkg.man_Properties.Uap10_PackageIntegrity.Count == 0)
                {
                    DisplayProperty_PackageIntegrityContentEnforcement.IsChecked = null;
                }
                else
                {
                    // Only the first integrity entry is read. Enforcement equal to on checks the
                    // box, and any other value unchecks it.
                    DisplayProperty_PackageIntegrityContentEnforcement.IsChecked = pkg.man_Properties.Uap10_PackageIntegrity[0].Enforcement == "on";
                }
            }
            // The version fields show the first Windows.Desktop target device family; without one they are empty.
            RepackageMsix.IPackage.Foundation.TargetDeviceFamily tdf = null;
            if (pkg.man_Dependencies != null)
            {
                // The list is read only when Dependencies exists. The first exact Windows.Desktop
                // match wins, so a Windows.Universal entry is ignored.
                foreach (RepackageMsix.IPackage.Foundation.TargetDeviceFamily t in pkg.man_Dependencies.TargetDeviceFamilyList)
                {
                    if (t.Name == "Windows.Desktop")
                    {
                        tdf = t;
                        break;
                    }
                }
            }
            if (tdf != null && tdf.MinVersion != null)
            {
                DisplayDependency_MinVersion.Text = tdf.MinVersion;
            }
            else
            {
                DisplayDependency_MinVersion.Text = "";
            }
            if (tdf != null && tdf.MaxVersionTested != null)
            {
                DisplayDependency_MaxTestedVersion.Text = tdf.MaxVersionTested;
            }
            else
            {
                DisplayDependency_MaxTestedVersion.Text = "";
            }
            // The branding box shows whether the branding file is already an ingredient, for
            // example after CallForBranding has added it.
            Property_AddBranding.IsChecked = Current_RepackageMsix.ingredients.FindIngredientByPackageName(AppInstallerUX_PackageRelativeName) != null;
        }

        /// <summary>
        /// A new file view is built from the ingredient list each time, and ShowIn drops the
        /// previous one.
        /// </summary>
        public void Display_Tab_Files()
        {
            TabFiles.IsEnabled = true;
            UCFiles ucFiles = new UCFiles(mainConfiguration, Current_RepackageMsix);
            ucFiles.CreateDisplay(Current_RepackageMsix.ingredients);
            ShowIn(FilesHolder, ucFiles);
        }

        /// <summary>
        /// A new executables view replaces the old one on every call, so it reflects the current
        /// analysis.
        /// </summary>
        public void Display_Tab_AnalyzedExes()
        {
            TabAnalyzedExes.IsEnabled = true;
            ShowIn(AnalyzedExesHolder, new UCExes(Current_RepackageMsix));
        }

        public void Display_Tab_AnalyzedDlls()
        {
            TabAnalyzedDlls.IsEnabled = true;
            ShowIn(AnalyzedDllsHolder, new UCDlls(Current_RepackageMsix));
        }

        /// <summary>
        /// Empties the four dependency holders; ClearPackageUI calls it for every new package.
        /// </summary>
        public void Clearout_PackageUI_Tab_AnalyzedDependencies()
        {
            AnalyzedVCRuntimesHolder.Children.Clear();
            AnalyzedAppInstallerHolder.Children.Clear();
            AnalyzedPackagedDependenciesHolder.Children.Clear();
            AnalyzedOtherDependenciesHolder.Children.Clear();
        }

        /// <summary>
        /// All nine entry point sub-tabs are rebuilt, each with a new control on the current model.
        /// </summary>
        public void Display_Tab_EntryPoints()
        {
            TabEntryPoints.IsEnabled = true;
            ShowIn(EntryPointsExeHolder, new UCEntryExePoints(Current_RepackageMsix));
            ShowIn(EntryPointsShellHolder, new UCEntryShellPoints(Current_RepackageMsix));
            ShowIn(EntryPointsDllHolder, new UCEntryDllPoints(Current_RepackageMsix));
            ShowIn(EntryPointsProtocolHolder, new UCEntryProtocolPoints(Current_RepackageMsix));
            ShowIn(EntryPointsServiceHolder, new UCEntryServicePoints(Current_RepackageMsix));
            ShowIn(EntryPointsComClassesHolder, new UC_ComClasses(Current_RepackageMsix));
            ShowIn(EntryPointControlPanelAppletHolder, new UCEntryControlPanelApplets(Current_RepackageMsix));
            ShowIn(EntryPointsFirewallHolder, new UCEntryFirewallRules(Current_RepackageMsix));
            ShowIn(EntryPointsEtwHolder, new UCEntryEtwPoints(Current_RepackageMsix));
        }

        /// <summary>
        /// The text comes from the model's pretty printer, so anything the user had typed is
        /// replaced.
        /// </summary>
        public void Display_Tab_Manifest()
        {
            TabManifest.IsEnabled = true;
            DisplayedManifest.Text = Current_RepackageMsix.appxmanifest.CurrentManifestToPrettyString();
            // Setting the text raised DisplayedManifest_TextChanged, so the unsaved marks are reset after it.
            Warning_TabManifest_NeedsSave.Visibility = Visibility.Collapsed;
            UndoManifestEdits.Visibility = Visibility.Hidden;
            ValidateSaveManifestEdits.IsEnabled = false;
        }

        /// <summary>Tab selection refreshes that tab from the model, once a package is analysed.
        /// Selected bubbles up from inner tabs, so only the tab's own event counts.</summary>
        private bool IsOwnSelection(object sender, RoutedEventArgs e)
        {
            return e.OriginalSource == sender && HasPackage;
        }

        /// <summary>
        /// This tab shows the settings rather than the package, so it does not require HasPackage.
        /// </summary>
        private void TabFile_Selected(object sender, RoutedEventArgs e)
        {
            // Unsaved settings are not overwritten from MainConfiguration.
            if (e.OriginalSource == sender && !ConfigurationNeedsSaving)
            {
                Display_Configuration();
            }
        }

        /// <summary>
        /// Capabilities and declarations are redrawn from the model on every selection of their own
        /// tab.
        /// </summary>
        private void TabCapsDecs_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                Display_Tab_CapsDecs();
            }
        }

        /// <summary>
        /// The file list is built only when its holder is empty. DisplayPackageTabs normally fills
        /// it already, and ClearPackageUI empties FilesHolder for each new package.
        /// </summary>
        private void TabFiles_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e) && FilesHolder.Children.Count == 0)
            {
                Display_Tab_Files();
            }
        }

        /// <summary>
        /// The registry view is built only when none is shown and the package has a virtual
        /// registry; without one the handler does nothing.
        /// </summary>
        private void TabRegistry_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e) && RegistryHolder.Children.Count == 0 && Current_RepackageMsix.virtualregistry != null)
            {
                Display_Tab_Registry();
            }
        }

        private void TabApplications_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                Display_Tab_Applications();
            }
        }

        private void TabEntryPoints_Selected(object sender, RoutedEventArgs e)
        {
            // The sub-tabs refresh themselves when selected; the whole tab is drawn only when empty.
            if (IsOwnSelection(sender, e) && EntryPointsExeHolder.Children.Count == 0)
            {
                Display_Tab_EntryPoints();
            }
        }

        /// <summary>
        /// Each entry point sub-tab builds a new control on selection, so it shows the model as it
        /// is at that moment. The OriginalSource check keeps a Selected event bubbling from
        /// elsewhere from triggering it.
        /// </summary>
        private void TabEntryPoints_Exe_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                ShowIn(EntryPointsExeHolder, new UCEntryExePoints(Current_RepackageMsix));
            }
        }

        private void TabEntryPoints_Shell_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                ShowIn(EntryPointsShellHolder, new UCEntryShellPoints(Current_RepackageMsix));
            }
        }

        private void TabEntryPoints_Dll_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                ShowIn(EntryPointsDllHolder, new UCEntryDllPoints(Current_RepackageMsix));
            }
        }

        private void TabEntryPoints_Protocol_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                ShowIn(EntryPointsProtocolHolder, new UCEntryProtocolPoints(Current_RepackageMsix));
            }
        }

        private void TabEntryPoints_Service_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                ShowIn(EntryPointsServiceHolder, new UCEntryServicePoints(Current_RepackageMsix));
            }
        }

        private void TabEntryPoints_ComClasses_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                ShowIn(EntryPointsComClassesHolder, new UC_ComClasses(Current_RepackageMsix));
            }
        }

        private void TabEntryPoints_ControlPanelApplet_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                ShowIn(EntryPointControlPanelAppletHolder, new UCEntryControlPanelApplets(Current_RepackageMsix));
            }
        }

        private void TabEntryPoints_Firewall_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                ShowIn(EntryPointsFirewallHolder, new UCEntryFirewallRules(Current_RepackageMsix));
            }
        }

        private void TabEntryPoints_Etw_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                ShowIn(EntryPointsEtwHolder, new UCEntryEtwPoints(Current_RepackageMsix));
            }
        }

        private void TabAnalyzedExes_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                Display_Tab_AnalyzedExes();
            }
        }

        private void TabAnalyzedDlls_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                Display_Tab_AnalyzedDlls();
            }
        }

        /// <summary>
        /// Dependencies are redrawn from the model on every selection of their own tab.
        /// </summary>
        private void TabAnalyzedDependencies_Selected(object sender, RoutedEventArgs e)
        {
            if (IsOwnSelection(sender, e))
            {
                Display_Tab_AnalyzedDependencies();
            }
        }

        private void TabManifest_Selected(object sender, RoutedEventArgs e)
        {
            // Unsaved manifest edits are not overwritten from the model.
            if (IsOwnSelection(sender, e) && !ValidateSaveManifestEdits.IsEnabled)
            {
                Display_Tab_Manifest();
            }
        }

        /// <summary>
        /// The bundle tab checks bundleappxmanifest itself instead of calling IsOwnSelection, since
        /// a bundle has no analysis or package manifest and HasPackage is false for it. Pending
        /// bundle manifest edits are kept.
        /// </summary>
        private void TabBundleManifest_Selected(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == sender && Current_RepackageMsix != null && Current_RepackageMsix.bundleappxmanifest != null && !ValidateSaveBundleManifestEdits.IsEnabled)
            {
                Display_Tab_BundleManifest();
            }
        }
        #endregion Tabs

        #region Manifest text
        /// <summary>
        /// Undo just redraws from the model, which throws away the typed text and clears the
        /// unsaved marks.
        /// </summary>
        private void UndoManifestEdits_Click(object sender, RoutedEventArgs e)
        {
            Display_Tab_Manifest();
        }

        /// <summary>
        /// Parses the edited text into the manifest model; a failure puts the previous manifest
        /// back. The analysis is re-run because every tab reads the manifest model.
        /// </summary>
        private void SaveManifestEdits_Click(object sender, RoutedEventArgs e)
        {
            // The current model is printed before parsing, so there is text to put back if the
            // edit is rejected.
            string restore = Current_RepackageMsix.appxmanifest.CurrentManifestToPrettyString();
            if (Current_RepackageMsix.appxmanifest.UpdateManifestFromString(DisplayedManifest.Text))
            {
                // The edit is logged among the fixes in the analysis report before the
                // re-analysis.
                Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("Manifest edit", "The AppXManifest was edited by hand.");
                // Redrawing shows the model's own formatting of the accepted text and clears the
                // unsaved marks.
                Display_Tab_Manifest();
                // No progress is shown, and files are marked unchanged since only the manifest
                // moved. The tabs are redrawn when that analysis ends.
                ReRunAnalysis(false, true);
            }
            else
            {
                // The message carries the manifest's log. The model is then re-parsed from the
                // saved text and redrawn, which discards the typed text.
                MessageBox.Show("Manifest Validation Error. Changes will be undone. " + Current_RepackageMsix.appxmanifest.Log);
                Current_RepackageMsix.appxmanifest.UpdateManifestFromString(restore);
                Display_Tab_Manifest();
            }
        }

        /// <summary>
        /// ValidateSaveManifestEdits.IsEnabled doubles as the dirty flag that TabManifest_Selected
        /// reads. It is turned on by every change, including text set by code.
        /// </summary>
        private void DisplayedManifest_TextChanged(object sender, TextChangedEventArgs e)
        {
            Warning_TabManifest_NeedsSave.Visibility = Visibility.Visible;
            UndoManifestEdits.Visibility = Visibility.Visible;
            ValidateSaveManifestEdits.IsEnabled = true;
            // The same position helper the bundle manifest uses is called here with this box and
            // the manifest tab's line label.
            Update_DisplayBundleManifestPosition(DisplayedManifest, TabManifest_EditLine);
        }

        /// <summary>
        /// Key and mouse events refresh the position too, because moving the caret raises no
        /// TextChanged.
        /// </summary>
        private void DisplayManifest_KeyUp(object sender, KeyEventArgs e)
        {
            Update_DisplayBundleManifestPosition(DisplayedManifest, TabManifest_EditLine);
        }

        private void DisplayManifest_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Update_DisplayBundleManifestPosition(DisplayedManifest, TabManifest_EditLine);
        }

        /// <summary>
        /// The manifest and bundle manifest tabs share FindInText, each with its own box, input and
        /// result label.
        /// </summary>
        private void ManifestFindButton_Click(object sender, RoutedEventArgs e)
        {
            FindInText(DisplayedManifest, ManifestFindInput.Text, ManifestFindResults);
        }

        /// <summary>
        /// Enter in the input runs the same search as the button; other keys do nothing.
        /// </summary>
        private void ManifestFindInput_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                FindInText(DisplayedManifest, ManifestFindInput.Text, ManifestFindResults);
            }
        }

        private void BundleManifestFindButton_Click(object sender, RoutedEventArgs e)
        {
            FindInText(DisplayedBundleManifest, BundleManifestFindInput.Text, BundleManifestFindResults);
        }

        private void BundleManifestFindInput_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                FindInText(DisplayedBundleManifest, BundleManifestFindInput.Text, BundleManifestFindResults);
            }
        }

        /// <summary>Selects the next match after the caret, wrapping to the top; case is ignored.</summary>
        private static void FindInText(TextBox box, string what, TextBlock results)
        {
            // An empty search clears the result label and selects nothing.
            if (string.IsNullOrEmpty(what))
            {
                results.Text = "";
                return;
            }
            // A match already selected is stepped over, so Find again moves on to the next one.
            int start;
            if (box.SelectionLength > 0)
            {
                // For text abcabc and search bc, caret 0 finds index 1 and selects it. Find again
                // starts at 2 and finds 4; the next search starts at 5, finds nothing and wraps
                // back to 1.
                start = box.SelectionStart + 1;
            }
            else
            {
                start = box.CaretIndex;
            }
            // Math.Min keeps the start within the text, since IndexOf throws when the start lies
            // past the end.
            int at = box.Text.IndexOf(what, Math.Min(start, box.Text.Length), StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                // Nothing after the caret: search again from the top.
                at = box.Text.IndexOf(what, StringComparison.OrdinalIgnoreCase);
            }
            if (at < 0)
            {
                results.Text = "Not found.";
                return;
            }
            // The box is focused before selecting so that the selection highlight is shown.
            box.Focus();
            box.Select(at, what.Length);
            // The view scrolls to the line that holds the match.
            box.ScrollToLine(box.GetLineIndexFromCharacterIndex(at));
            results.Text = "Found on line " + box.GetLineIndexFromCharacterIndex(at);
        }
        #endregion Manifest text

        #region Identity
        private void DisplayIdentity_PackageName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Empty text, or no manifest open, leaves the model and the colour as they are.
                if (DisplayIdentity_PackageName.Text.Length == 0 || Current_RepackageMsix == null || Current_RepackageMsix.appxmanifest == null || Current_RepackageMsix.appxmanifest.IManifestPackage == null || Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity == null)
                {
                    return;
                }
                RepackageMsix.IPackage.Foundation.Identity identity = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity;
                identity.Name = DisplayIdentity_PackageName.Text;
                // The setter rejects invalid text, so a read-back that differs marks the field.
                if (DisplayIdentity_PackageName.Text.Equals(identity.Name))
                {
                    DisplayIdentity_PackageName.Foreground = scbNormal;
                }
                else
                {
                    DisplayIdentity_PackageName.Foreground = scbProblem;
                }
            }
            catch
            {
                DisplayIdentity_PackageName.Foreground = scbProblem;
            }
        }

        /// <summary>
        /// Same shape as the name handler: empty text or no identity returns without touching the
        /// model or the colour.
        /// </summary>
        private void DisplayIdentity_PackageArchitecture_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (DisplayIdentity_PackageArchitecture.Text.Length == 0 || Current_RepackageMsix == null || Current_RepackageMsix.appxmanifest == null || Current_RepackageMsix.appxmanifest.IManifestPackage == null || Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity == null)
                {
                    return;
                }
                RepackageMsix.IPackage.Foundation.Identity identity = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity;
                // The architecture setter decides what is accepted. A stored value that differs
                // from the typed text, or an exception, turns the text the problem colour.
                identity.ProcessorArchitecture = DisplayIdentity_PackageArchitecture.Text;
                if (DisplayIdentity_PackageArchitecture.Text.Equals(identity.ProcessorArchitecture))
                {
                    DisplayIdentity_PackageArchitecture.Foreground = scbNormal;
                }
                else
                {
                    DisplayIdentity_PackageArchitecture.Foreground = scbProblem;
                }
            }
            catch
            {
                DisplayIdentity_PackageArchitecture.Foreground = scbProblem;
            }
        }

        private void DisplayIdentity_PackageVersion_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (DisplayIdentity_PackageVersion.Text.Length == 0 || Current_RepackageMsix == null || Current_RepackageMsix.appxmanifest == null || Current_RepackageMsix.appxmanifest.IManifestPackage == null || Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity == null)
                {
                    return;
                }
                RepackageMsix.IPackage.Foundation.Identity identity = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity;
                // A version the setter rejects or alters, or one that throws, shows in the problem
                // colour. The version raised during save also arrives here through the text box.
                identity.Version = DisplayIdentity_PackageVersion.Text;
                if (DisplayIdentity_PackageVersion.Text.Equals(identity.Version))
                {
                    DisplayIdentity_PackageVersion.Foreground = scbNormal;
                }
                else
                {
                    DisplayIdentity_PackageVersion.Foreground = scbProblem;
                }
            }
            catch
            {
                DisplayIdentity_PackageVersion.Foreground = scbProblem;
            }
        }

        private void DisplayIdentity_PackagePublisher_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (DisplayIdentity_PackagePublisher.Text.Length == 0 || Current_RepackageMsix == null || Current_RepackageMsix.appxmanifest == null || Current_RepackageMsix.appxmanifest.IManifestPackage == null || Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity == null)
                {
                    return;
                }
                RepackageMsix.IPackage.Foundation.Identity identity = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity;
                // Each change of the text is offered to the setter, so accepted partial text
                // reaches the model while the user is still typing.
                identity.Publisher = DisplayIdentity_PackagePublisher.Text;
                if (DisplayIdentity_PackagePublisher.Text.Equals(identity.Publisher))
                {
                    DisplayIdentity_PackagePublisher.Foreground = scbNormal;
                }
                else
                {
                    DisplayIdentity_PackagePublisher.Foreground = scbProblem;
                }
            }
            catch
            {
                DisplayIdentity_PackagePublisher.Foreground = scbProblem;
            }
        }

        private void DisplayIdentity_PackageResourceId_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Clearing the box returns early, so an emptied resource id leaves the previous
                // value in the model.
                if (DisplayIdentity_PackageResourceId.Text.Length == 0 || Current_RepackageMsix == null || Current_RepackageMsix.appxmanifest == null || Current_RepackageMsix.appxmanifest.IManifestPackage == null || Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity == null)
                {
                    return;
                }
                RepackageMsix.IPackage.Foundation.Identity identity = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity;
                identity.ResourceId = DisplayIdentity_PackageResourceId.Text;
                if (DisplayIdentity_PackageResourceId.Text.Equals(identity.ResourceId))
                {
                    DisplayIdentity_PackageResourceId.Foreground = scbNormal;
                }
                else
                {
                    DisplayIdentity_PackageResourceId.Foreground = scbProblem;
                }
            }
            catch
            {
                DisplayIdentity_PackageResourceId.Foreground = scbProblem;
            }
        }
        #endregion Identity

        #region Branding
        /// <summary>
        /// Writes the App Installer branding file (company, logo, disclaimer, colours from the
        /// settings) into the package under Msix.AppInstaller.Data.
        /// </summary>
        private void CallForBranding()
        {
            // The branding file is written into the package's temp folder at its package-relative
            // path, beside the other unpacked files. The ingredient added below lists it for the
            // package.
            string target = Path.Combine(Current_RepackageMsix.GetTempFolder(), AppInstallerUX_PackageRelativeName);
            // Its folder is created first, since saving the document fails on a missing directory.
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            XmlDocument doc = new XmlDocument();
            // The document is a MsixAppInstallerData root with an Enterprise element holding Logo,
            // Name and Support (Url attribute and label text from the disclaimer settings),
            // followed by a Colors element with Background and Accent attributes.
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("MsixAppInstallerData"));
            XmlElement enterprise = (XmlElement)root.AppendChild(doc.CreateElement("Enterprise"));
            XmlNode logo = enterprise.AppendChild(doc.CreateElement("Logo"));
            logo.InnerText = GetAppLogoString();
            XmlNode name = enterprise.AppendChild(doc.CreateElement("Name"));
            name.InnerText = mainConfiguration.BrandPackageCompanyName;
            XmlElement support = (XmlElement)enterprise.AppendChild(doc.CreateElement("Support"));
            support.SetAttribute("Url", mainConfiguration.BrandPackageDisclaimerUrl);
            support.InnerText = mainConfiguration.BrandPackageDisclaimerLabel;
            XmlElement colors = (XmlElement)root.AppendChild(doc.CreateElement("Colors"));
            colors.SetAttribute("Background", mainConfiguration.BrandBackgroundColor);
            colors.SetAttribute("Accent", mainConfiguration.BrandAccentColor);
            doc.Save(target);
            // A second save rewrites the file; it is listed in the package only once.
            if (Current_RepackageMsix.ingredients.FindIngredientByPackageName(AppInstallerUX_PackageRelativeName) == null)
            {
                Current_RepackageMsix.ingredients.AddToList(new Ingredient(target, AppInstallerUX_PackageRelativeName));
            }
            // The fix is logged only when an analysis exists to hold it.
            if (Current_RepackageMsix.analysis != null)
            {
                Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("Branding", "Added " + AppInstallerUX_PackageRelativeName + " to the package.");
            }
        }

        /// <summary>
        /// Returns the package path of the logo itself or of its first scaled variant present in
        /// the package, or "" when none is an ingredient.
        /// </summary>
        private string GetScaledLogoString(string logo)
        {
            // A null or empty logo name returns empty without a lookup.
            if (string.IsNullOrEmpty(logo))
            {
                return "";
            }
            // An exact ingredient match wins over any scaled variant, so the scale lookup runs
            // only when the plain name is missing.
            if (Current_RepackageMsix.ingredients.FindIngredientByPackageName(logo) != null)
            {
                return logo;
            }
            Ingredient scaled = Current_RepackageMsix.ingredients.FindIngredientByPackageNameWithScale(logo);
            if (scaled != null)
            {
                return scaled.PackageName;
            }
            else
            {
                return "";
            }
        }
        #endregion Branding

        #region Save, validate, compare, convert
        private void But_SaveMsix_Click(object sender, RoutedEventArgs e)
        {
            // Without an analysed package there is nothing to pack.
            if (!HasPackage)
            {
                return;
            }
            Microsoft.Win32.SaveFileDialog sd = new Microsoft.Win32.SaveFileDialog();
            sd.Title = "Save the package as";
            sd.Filter = "MSIX|*.msix|APPX|*.appx";
            // The dialog proposes the source file's name, leaving the user to choose the folder.
            sd.FileName = Path.GetFileName(Current_RepackageMsix.SourcePackageFilePath);
            if (sd.ShowDialog() != true)
            {
                return;
            }
            RepackageMsix.IPackage.Foundation.Identity identity = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity;
            // The version is raised once per package until a save succeeds. HasBeenSaved turns
            // true only after a pack with no packing error, so after a failed pack it stays false
            // and the next save raises the version again.
            if (mainConfiguration.AutoUpdateVersionOnSave && !Current_RepackageMsix.HasBeenSaved)
            {
                // The third field is raised when the last must stay zero, otherwise the fourth.
                string[] v = identity.Version.Split('.');
                int field;
                if (mainConfiguration.KeepPackageVersionFieldLastAsZero)
                {
                    field = 2;
                }
                else
                {
                    field = 3;
                }
                int n;
                // A version without exactly four parts, or with a non-numeric chosen part, is left
                // unchanged, and the text box still receives the model's version.
                if (v.Length == 4 && int.TryParse(v[field], out n))
                {
                    v[field] = (n + 1).ToString();
                    identity.Version = string.Join(".", v);
                }
                // Setting the box raises its TextChanged handler, which writes the same version
                // back and recolours the field.
                DisplayIdentity_PackageVersion.Text = identity.Version;
            }
            // The publisher is updated from the certificate only when the package is also to be
            // signed.
            if (mainConfiguration.SignPackageOnSave && mainConfiguration.UpdatePackagePublisherBeforeSave)
            {
                UpdatePublisherFromCert();
            }
            // Branding runs before packing so that the branding file is on disk and in the
            // ingredient list when Pack runs.
            if (mainConfiguration.BrandPackageOnSave)
            {
                CallForBranding();
            }
            // Every signing option in the settings is copied into the arguments, whichever signing
            // method is chosen, and Pack receives them all.
            PackArguments args = new PackArguments();
            args.filename = sd.FileName;
            args.DoSign = mainConfiguration.SignPackageOnSave;
            args.SigningMethod = mainConfiguration.SigningMethod;
            args.SignShowWindow = mainConfiguration.SignShowWindow;
            args.signtoolcertfilename = mainConfiguration.SignToolCertificateFileName;
            args.signtoolcertpassword = mainConfiguration.SignToolCertificatePassword;
            args.signtooltimestamp = mainConfiguration.SignToolTimestamp;
            args.keylockercertsubjectname = mainConfiguration.KeyLockerCertificateSubjectName;
            args.keylockerkeypair = mainConfiguration.KeyLockerKeyPair;
            args.tokensubject = mainConfiguration.SignToolTokenSubject;
            args.tokenthumbprint = mainConfiguration.SignToolTokenThumbprint;
            args.tokentimestamp = mainConfiguration.SignToolTokenTimestamp;
            args.customSigningString = mainConfiguration.CustomSigningString;
            // The manifest comment is stamped with the local time of the save.
            args.VersionCommentForManifest = "Updated by ZalsaTia " + DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            // HasUtf16Paths comes from the analysis, which HasPackage guarantees is present.
            args.HasUtf16Paths = Current_RepackageMsix.analysis.HasUtf16Paths;
            // The save button stays disabled until the worker completes, so this button cannot
            // start a second pack.
            ButtonSaveMsix.IsEnabled = false;
            Progress_SaveFile.Value = 0;
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += (s, a) =>
            {
                Current_RepackageMsix.Pack(args, s as BackgroundWorker);
            };
            worker.ProgressChanged += (s, a) =>
            {
                Progress_SaveFile.Value = a.ProgressPercentage;
            };
            worker.RunWorkerCompleted += (s, a) =>
            {
                ButtonSaveMsix.IsEnabled = true;
                // A pack that failed only at timestamping still counts as saved.
                Current_RepackageMsix.HasBeenSaved = !Current_RepackageMsix.bPackingError;
                // A packing error takes precedence over a signing error in the stage message.
                if (Current_RepackageMsix.bPackingError)
                {
                    Text_Progress_SaveStage.Text = "Packing failed.";
                }
                else if (Current_RepackageMsix.bTimestampingError)
                {
                    Text_Progress_SaveStage.Text = "Saved, but signing failed.";
                }
                else
                {
                    Text_Progress_SaveStage.Text = "Saved.";
                }
                // The save log is shown whatever the outcome.
                Savings_Text.Text = Current_RepackageMsix.DebugSaveLog;
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Reads the current manifest text through the schema-validating reader into a separate
        /// AppXManifest, so the open model stays as it is, and reports the result.
        /// </summary>
        private void But_Save_ValidateManifest(object sender, RoutedEventArgs e)
        {
            if (!HasPackage)
            {
                return;
            }
            // The pretty text declares utf-16, so it is written as UTF-16 for the reader.
            string checkFile = Path.GetTempFileName();
            File.WriteAllText(checkFile, Current_RepackageMsix.appxmanifest.CurrentManifestToPrettyString(), System.Text.Encoding.Unicode);
            // The check manifest reads the file with its own reader and collects its messages in
            // Log; the open model is not touched.
            AppXManifest check = new AppXManifest(checkFile, Current_RepackageMsix.GetTempFolder());
            try
            {
                // The temp file is deleted once the check has read it, and a failed delete is
                // ignored.
                File.Delete(checkFile);
            }
            catch
            {
                // A reader that failed is left open by AppXManifest; the temp file then stays.
            }
            // An empty Log means the reader raised no message, which is reported as valid.
            if (check.Log.Length == 0)
            {
                Informative_ForSave.Text = "The updated manifest is valid.";
            }
            else
            {
                Informative_ForSave.Text = "Manifest validation: " + check.Log;
            }
        }

        /// <summary>Original manifest (the backup once saved, else the unpacked file) against the current one.</summary>
        private void But_Save_CompareManifests(object sender, RoutedEventArgs e)
        {
            if (!HasPackage)
            {
                return;
            }
            // The manifest ingredient supplies both the unpacked path and the package name.
            Ingredient man = Current_RepackageMsix.FindIngredient_ByPackageName("AppXManifest.xml");
            // For a manifest unpacked to C:\T\pkg\AppXManifest.xml, the backup is
            // C:\T\pkg.Backup\AppXManifest.xml.bak: the folder gets .Backup appended and the file
            // gets .bak.
            string backup = man.SourceName.Substring(0, man.SourceName.LastIndexOf('\\')) + ".Backup\\" + man.PackageName + ".bak";
            XmlDocument original = new XmlDocument();
            if (File.Exists(backup))
            {
                original.Load(backup);
            }
            else
            {
                original.Load(man.SourceName);
            }
            // Both sides go through the same pretty printer, so only real changes differ.
            CompareFiles compare = new CompareFiles(Current_RepackageMsix.appxmanifest.CurrentManifestToPrettyString(), Current_RepackageMsix.appxmanifest.ManifestDocToPrettyString(original));
            // The comparison window is shown without blocking, with the current text first and the
            // original second.
            compare.Show();
        }

        private void But_Save_CompareJsons(object sender, RoutedEventArgs e)
        {
            // Without a config.json there is nothing to compare, and the save panel says so.
            if (Current_RepackageMsix == null || Current_RepackageMsix.psfJson == null)
            {
                Informative_ForSave.Text = "There is no config.json in this package.";
                return;
            }
            // The original is the backup once saved, else the file as unpacked, else nothing.
            string backup = Current_RepackageMsix.ingredients.BaseLocalTempFolder + ".Backup\\config.json.bak";
            string original;
            // For a base folder C:\T\pkg, the backup looked for is
            // C:\T\pkg.Backup\config.json.bak, in the same backup folder as the manifest backup.
            if (File.Exists(backup))
            {
                original = File.ReadAllText(backup);
            }
            else if (File.Exists(Current_RepackageMsix.psfJson.OrigFile))
            {
                original = File.ReadAllText(Current_RepackageMsix.psfJson.OrigFile);
            }
            else
            {
                original = "";
            }
            // The original is put in the same format as the current one when it parses; else it is shown as it is.
            PsfJson.PsfJson old = new PsfJson.PsfJson();
            try
            {
                old.ReadFromString(original);
                original = old.GetUpdatedFormat;
            }
            catch
            {
            }
            // The arguments follow the manifest comparison's order: current first, then original.
            CompareFiles compare = new CompareFiles(Current_RepackageMsix.psfJson.GetUpdatedFormat, original);
            compare.Show();
        }

        /// <summary>
        /// Only fills the package path box; the conversion buttons read the path from that box.
        /// </summary>
        private void But_CnvBrowse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
            op.Title = "Select the package to convert.";
            op.Filter = "Packages|*.msix;*.appx|All Files|*.*";
            if (op.ShowDialog() == true)
            {
                TB_CnvPackageName.Text = op.FileName;
            }
        }

        /// <summary>
        /// Opens the package chosen with Browse on a worker and has Pack make its App Attach image
        /// (msixmgr.exe) of the chosen kind; Pack's log, with the tool's exit code, is shown.
        /// </summary>
        private void ConvertPackage(string kind)
        {
            // The path is checked against the disk, so a typed path works as well as one chosen
            // with Browse.
            if (!File.Exists(TB_CnvPackageName.Text))
            {
                Conversion_Warning_Text.Text = "Select the package to convert with Browse first.";
                return;
            }
            Microsoft.Win32.SaveFileDialog sd = new Microsoft.Win32.SaveFileDialog();
            sd.Title = "Save the " + kind + " image as";
            // For kind VHDX and source C:\p\App.msix, the filter is VHDX|*.vhdx and the proposed
            // name is App.vhdx.
            sd.Filter = kind + "|*." + kind.ToLower();
            sd.FileName = Path.GetFileNameWithoutExtension(TB_CnvPackageName.Text) + "." + kind.ToLower();
            if (sd.ShowDialog() != true)
            {
                return;
            }
            string source = TB_CnvPackageName.Text;
            PackArguments args = new PackArguments();
            args.filename = sd.FileName;
            // CIM sets only UseCim. VHD and VHDX both set UseVHDx and differ here only in the file
            // name.
            args.UseCim = kind == "CIM";
            args.UseVHDx = kind != "CIM";
            // A separate model with no analysis report is used, so the open package and
            // Current_RepackageMsix are left alone.
            RepackageMsix.RepackageMsix pkg = new RepackageMsix.RepackageMsix(mainConfiguration.DebugLevel, null, false);
            Conversion_Warning_Text.Text = "";
            Text_Progress_ConvertStage.Text = "Converting " + source + " to " + kind + "...";
            Progress_ConvertFile.Value = 0;
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += (s, a) =>
            {
                // UnPack2 gets no worker here, so the bar moves only during Pack. Packing is
                // skipped when unpacking failed.
                pkg.UnPack2(source, mainConfiguration.DebugLevel);
                if (pkg.bIsUnpacked)
                {
                    pkg.Pack(args, s as BackgroundWorker);
                }
            };
            worker.ProgressChanged += (s, a) =>
            {
                Progress_ConvertFile.Value = a.ProgressPercentage;
            };
            worker.RunWorkerCompleted += (s, a) =>
            {
                // Success requires no exception, a completed unpack and no packing error. On
                // failure the open log and the save log are shown together.
                if (a.Error == null && pkg.bIsUnpacked && !pkg.bPackingError)
                {
                    Text_Progress_ConvertStage.Text = "Converted to " + args.filename;
                    Conversion_Text1.Text = pkg.DebugSaveLog;
                }
                else
                {
                    Text_Progress_ConvertStage.Text = "Conversion failed.";
                    Conversion_Text1.Text = pkg.DebugOpenLog + "\n" + pkg.DebugSaveLog;
                }
                // The package was unpacked only for Pack; its temp folders go.
                string temp = pkg.GetTempFolder();
                // The path is read before Clear, and the folders are deleted after it, the same
                // order ClearTemp uses.
                pkg.Clear();
                DeleteTempFolders(temp);
            };
            worker.RunWorkerAsync();
        }

        private void But_ConvertVHD_Click(object sender, RoutedEventArgs e)
        {
            ConvertPackage("VHD");
        }

        private void But_ConvertVHDX_Click(object sender, RoutedEventArgs e)
        {
            ConvertPackage("VHDX");
        }

        private void But_ConvertCIM_Click(object sender, RoutedEventArgs e)
        {
            ConvertPackage("CIM");
        }
        #endregion Save, validate, compare, convert

        #region Help
        /// <summary>
        /// Builds a read-only rich text box in the help font and colour, loads its document from
        /// the embedded resource at the given path, and shows it in a modal about window held in
        /// abt.
        /// </summary>
        private void ShowAbout(string rtf, string regarding)
        {
            RichTextBox aboutRTB = new RichTextBox();
            aboutRTB.FontFamily = RtfFontFamily;
            aboutRTB.FontSize = RtfFontSize;
            aboutRTB.Foreground = RtfColor;
            aboutRTB.AcceptsReturn = false;
            aboutRTB.AcceptsTab = false;
            aboutRTB.AllowDrop = false;
            aboutRTB.IsReadOnly = true;
            aboutRTB.Document = FD_FromEmbedded(assname, rtf);
            abt = new RtfAbout("SellaLor: About ZalsaTia", regarding, aboutRTB);
            abt.ShowDialog();
        }

        private void AnalyzedIssues_Info_Click(object sender, RoutedEventArgs e)
        {
            ShowAbout("rtf/About_AnalyzedIssues.xaml", "Regarding ZalsaTia Analyzed Issues tab.");
            // ShowDialog blocks until the help window closes, so the flag is set only after the
            // user has seen the help.
            mainConfiguration.HaveSeenAnalysisHelp = true;
        }

        private void CFiles_Info_Click(object sender, RoutedEventArgs e)
        {
            ShowAbout("rtf/About_CFiles.xaml", "Regarding ZalsaTia C.Files tab.");
        }

        private void Dlls_Info_Click(object sender, RoutedEventArgs e)
        {
            ShowAbout("rtf/About_Dlls.xaml", "Regarding ZalsaTia Dlls tab.");
        }

        private void EntryPoints_Info_Click(object sender, RoutedEventArgs e)
        {
            ShowAbout("rtf/About_EntryPoints.xaml", "Regarding ZalsaTia Entry Points tab.");
        }

        private void Exes_Info_Click(object sender, RoutedEventArgs e)
        {
            ShowAbout("rtf/About_Exes.xaml", "Regarding ZalsaTia Exes tab.");
        }

        private void File_Info_Click(object sender, RoutedEventArgs e)
        {
            ShowAbout("rtf/About_File.xaml", "Regarding ZalsaTia File tab.");
        }

        private void Manifest_InfoButton_Click(object sender, RoutedEventArgs e)
        {
            ShowAbout("rtf/About_Manifest.xaml", "Regarding ZalsaTia Manifest tab.");
        }
        #endregion Help

        #region Registration, new version, temp, closing
        /// <summary>
        /// Nothing in the toolset computes a licence, so the product always shows as not
        /// registered; no key is made and the trial behaviour stays in force.
        /// </summary>
        private void ShowRegistrationState()
        {
            RegistrationState.Content = "Not registered (trial mode).";
        }

        /// <summary>
        /// Only the state label and a message box change.
        /// </summary>
        private void ToolConfig_Register_Click(object sender, RoutedEventArgs e)
        {
            ShowRegistrationState();
            MessageBox.Show("Registration is not available in this build. ZalsaTia runs in trial mode.", "ZalsaTia Registration");
        }

        /// <summary>
        /// Updating a registration behaves exactly like registering.
        /// </summary>
        private void ToolConfig_RegisterUpdate_Click(object sender, RoutedEventArgs e)
        {
            ToolConfig_Register_Click(sender, e);
        }

        /// <summary>
        /// Clearing just resets the label to the not registered state.
        /// </summary>
        private void ToolConfig_ClearRegister_Click(object sender, RoutedEventArgs e)
        {
            ShowRegistrationState();
        }

        private void ToolConfig_RegistrationInfo_Click(object sender, RoutedEventArgs e)
        {
            ShowRegistrationState();
            MessageBox.Show("Registration state: not registered.\nSome features are randomly enabled or disabled in trial mode.", "ZalsaTia Registration");
        }

        /// <summary>
        /// Both update buttons pass the text of a link label to OpenLink, which filters it before
        /// anything is started.
        /// </summary>
        private void NewVersion_VisitSite_Click(object sender, RoutedEventArgs e)
        {
            OpenLink(ZalsaTia_Current_Site_Link.Text);
        }

        private void NewVersion_Download_Click(object sender, RoutedEventArgs e)
        {
            OpenLink(ZalsaTia_Latest_Download_Link.Text);
        }

        private static void OpenLink(string link)
        {
            // Only web addresses are started, so the text can never run a program.
            Uri uri;
            if (Uri.TryCreate(link, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp))
            {
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
        }

        /// <summary>Deletes the unpacked folder of the open package and its backup folder, then empties the UI.</summary>
        private void But_ClearTemp_Click(object sender, RoutedEventArgs e)
        {
            // Temp files are deleted before the UI is emptied. ClearTemp also drops the current
            // model, so the tab handlers stop redrawing.
            ClearTemp();
            ClearPackageUI();
            ClearUI_Text.Text = "Temporary files removed.";
        }

        private void ClearTemp()
        {
            // With no package open there is nothing to delete.
            if (Current_RepackageMsix == null)
            {
                return;
            }
            string temp = Current_RepackageMsix.GetTempFolder();
            Current_RepackageMsix.Clear();
            // Dropping the model makes HasPackage false, so tab selection and the save buttons do
            // nothing until another package is opened.
            Current_RepackageMsix = null;
            DeleteTempFolders(temp);
        }

        /// <summary>Deletes a package's temp folder and its backup beside it; a package never unpacked has none.</summary>
        private static void DeleteTempFolders(string temp)
        {
            // A null path returns at once.
            if (temp == null)
            {
                return;
            }
            // The unpacked folder and its .Backup twin are tried separately, so a failure on one
            // still lets the other be deleted; errors are ignored.
            foreach (string dir in new string[] { temp, temp + ".Backup" })
            {
                try
                {
                    if (Directory.Exists(dir))
                    {
                        Directory.Delete(dir, true);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Cancel keeps the window open and skips the temp cleanup. Yes applies the settings
        /// through the apply button's handler with null event arguments, and No closes without
        /// saving them.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (ConfigurationNeedsSaving)
            {
                MessageBoxResult r = MessageBox.Show("The settings have changed. Save them?", "ZalsaTia", MessageBoxButton.YesNoCancel);
                if (r == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                if (r == MessageBoxResult.Yes)
                {
                    Button_ApplyConfig_Click(sender, null);
                }
            }
            // The open package's temp folders are removed on exit only when the setting asks for
            // it.
            if (mainConfiguration.ClearTempOnExit)
            {
                ClearTemp();
            }
        }
        #endregion Registration, new version, temp, closing
    }
}
