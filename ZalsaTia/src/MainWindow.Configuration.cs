/*
 * Moves the tool settings between MainConfiguration and the settings controls, and keeps a changed
 * mark. Display_Configuration fills the controls, sets which fields are enabled and which signing
 * grid shows, then clears the mark; each edit handler calls NotifyConfigurationChanged to set it
 * again. Apply copies the controls back into mainConfiguration and into the run-time requests of
 * MainConfigOperationalRequests, writes them to the registry and redisplays. The filter list views
 * are bound to the settings' own lists, so their edits change those lists directly. The KeyLocker
 * subject lookup runs smctl in a temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalsaTia
{
    /// <summary>
    /// The settings part of the File tab: shows MainConfiguration, marks it changed, writes it
    /// through MainConfiguration.WriteToolConfigurationToRegistry, and edits the filter lists.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>The signing methods in the order of the CFG_SigningMethod items.</summary>
        private static readonly int[] SigningMethodByIndex = { (int)MainConfiguration.SigningMethods.SignTool, (int)MainConfiguration.SigningMethods.KeyLocker, (int)MainConfiguration.SigningMethods.Token, (int)MainConfiguration.SigningMethods.CustomString };

        /// <summary>Puts MainConfiguration into the settings controls and clears the changed mark.</summary>
        public void Display_Configuration()
        {
            // Each on/off slider stands at 1 for on. Some sliders show the opposite of the
            // setting behind them, as their names ask the reverse question.
            CFG_ClearTempOnExit_Slider.Value = mainConfiguration.ClearTempOnExit ? 1 : 0;
            // Nullable settings compared with == true show null as off; those compared with !=
            // true show null as on.
            CFG_RemoveUninstallersFromPackage_Slider.Value = mainConfiguration.CfgRemoveUninstallersFromPackage == true ? 1 : 0;
            // This slider reads the run-time request rather than mainConfiguration, and
            // CopyFromUI_Configuration writes it back there.
            CFG_AddDependentVCRuntimesIfPsfUsed_Slider.Value = !MainConfigOperationalRequests.AutoSkipAddVCRuntimesForPsf ? 1 : 0;
            CFG_UseVcFix_Slider.Value = mainConfiguration.CfgUseVcFix == true ? 1 : 0;
            CFG_UseIlv_Slider.Value = mainConfiguration.CfgDoNotUseILV != true ? 1 : 0;
            CFG_DoNotAllowPackageToHaveShortcutsToDesktop_Slider.Value = mainConfiguration.CfgAllowPackageToHaveShortcutsToDesktop != true ? 1 : 0;
            CFG_RemoveShortcutD7Elements_Slider.Value = mainConfiguration.CfgAlwaysUseDesktop7Shortcuts != true ? 1 : 0;
            CFG_UseLnkFoldersInStartMenu_Slider.Value = mainConfiguration.CfgUseLnkFoldersInStartMenu == true ? 1 : 0;
            CFG_UseCpaFix_Slider.Value = mainConfiguration.CfgUseControlPanelAppletsFix == true ? 1 : 0;
            CFG_UseFontFix_Slider.Value = mainConfiguration.CfgFixAllFontsAsRecommended == true ? 1 : 0;
            CFG_FirewallRulesFix_Slider.Value = mainConfiguration.CfgFixOrRemoveFirewallRules == true ? 1 : 0;
            CFG_UpdateMinPackageVersion_Slider.Value = mainConfiguration.CfgDoNotChangePackageMinVersion != true ? 1 : 0;
            CFG_BrandPackageOnSave_Slider.Value = mainConfiguration.BrandPackageOnSave ? 1 : 0;
            CFG_AutoUpdateVersionOnSave_Slider.Value = mainConfiguration.AutoUpdateVersionOnSave ? 1 : 0;
            // On means the fourth version field may change, the opposite of
            // KeepPackageVersionFieldLastAsZero.
            CFG_UseFourthFieldForVersionUpdate_Slider.Value = !mainConfiguration.KeepPackageVersionFieldLastAsZero ? 1 : 0;
            CFG_CreateAnalysisReport_Slider.Value = mainConfiguration.CfgCreateAnalysisReport == true ? 1 : 0;
            CFG_SignPackageOnSave_Slider.Value = mainConfiguration.SignPackageOnSave ? 1 : 0;
            CFG_UpdatePackagePublisherBeforeSave_Slider.Value = mainConfiguration.UpdatePackagePublisherBeforeSave ? 1 : 0;
            CFG_SplashScreenFileName.Text = mainConfiguration.AddSplashFileName;
            CFG_BrandPackageCompanyName.Text = mainConfiguration.BrandPackageCompanyName;
            CFG_BrandPackageDisclaimerLabelValue.Text = mainConfiguration.BrandPackageDisclaimerLabel;
            CFG_BrandPackageDisclaimerUrlValue.Text = mainConfiguration.BrandPackageDisclaimerUrl;
            CFG_SignToolCertificateFileName.Text = mainConfiguration.SignToolCertificateFileName;
            CFG_SignToolTimestamp.Text = mainConfiguration.SignToolTimestamp;
            CFG_KeyLockerKeyPair.Text = mainConfiguration.KeyLockerKeyPair;
            CFG_KeyLockerCertificateSubjectName.Text = mainConfiguration.KeyLockerCertificateSubjectName;
            CFG_SignToolTokenThumbprint.Text = mainConfiguration.SignToolTokenThumbprint;
            CFG_SignToolTokenSubject.Text = mainConfiguration.SignToolTokenSubject;
            CFG_SignToolTokenTimestamp.Text = mainConfiguration.SignToolTokenTimestamp;
            CFG_CustomSigningText.Text = mainConfiguration.CustomSigningString;
            CFG_CustomSigningSubjectName.Text = mainConfiguration.CustomSigningSubjectName;
            CFG_SignToolCertificatePassword.Password = mainConfiguration.SignToolCertificatePassword;
            // The stored number is used directly as the combo index, and CopyFromUI_Configuration
            // stores the index back.
            CFG_DefaultCompressionCombo.SelectedIndex = mainConfiguration.DefaultCompression;
            // An unknown signing method shows as the first one.
            CFG_SigningMethod.SelectedIndex = Math.Max(0, Array.IndexOf(SigningMethodByIndex, mainConfiguration.SigningMethod));
            CFG_SignShowWindowCb.IsChecked = mainConfiguration.SignShowWindow;
            // Text that ToColor cannot read leaves the picker without a colour, and
            // CopyFromUI_Configuration then keeps the stored text.
            CFG_BackgroundColorPicker.SelectedColor = ToColor(mainConfiguration.BrandBackgroundColor);
            CFG_AccentColorPicker.SelectedColor = ToColor(mainConfiguration.BrandAccentColor);
            Cfg_DebugLevel.Text = "Debug level: " + mainConfiguration.DebugLevel;
            // The views show the settings' own lists, so removing a filter changes
            // mainConfiguration at once. A List raises no change notice, which is why
            // Items.Refresh is called after edits.
            FileFiltersListListView.ItemsSource = mainConfiguration.FileFilters;
            RegistryFiltersListListView.ItemsSource = mainConfiguration.RegistryFilters;
            // A slider whose value did not change raises no ValueChanged, so the fields that follow
            // the branding and signing sliders are enabled or disabled here once.
            CFG_BrandPackageOnSave_Slider_ValueChanged(CFG_BrandPackageOnSave_Slider, new RoutedPropertyChangedEventArgs<double>(0, CFG_BrandPackageOnSave_Slider.Value));
            CFG_SignPackageOnSave_Slider_ValueChanged(CFG_SignPackageOnSave_Slider, new RoutedPropertyChangedEventArgs<double>(0, CFG_SignPackageOnSave_Slider.Value));
            // Runs after SelectedIndex is set, so the visible grid matches the method shown.
            ShowSigningGrid();
            ShowRegistrationState();
            // The handler calls above mark the settings changed, so the mark and the Apply button
            // are reset last. Doing this earlier would leave a freshly loaded configuration
            // flagged as unsaved.
            ConfigurationNeedsSaving = false;
            Warning_Configuration_NeedsSave.Visibility = Visibility.Hidden;
            Apply_Save_Configuration.IsEnabled = false;
        }

        /// <summary>The colour of a setting's text, or none when the text is no colour.</summary>
        private static Color? ToColor(string text)
        {
            // ColorConverter accepts colour names and hex forms such as "#FF0078D7"; any failure,
            // including text that names no colour, gives null.
            try
            {
                return (Color)ColorConverter.ConvertFromString(text);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The reverse of Display_Configuration: it writes every control into mainConfiguration,
        /// then derives the run-time requests from the result. Button_ApplyConfig_Click runs it
        /// before writing to the registry.
        /// </summary>
        private void CopyFromUI_Configuration()
        {
            // A slider at 0.5 or above is on; the reversed sliders set the opposite.
            mainConfiguration.ClearTempOnExit = CFG_ClearTempOnExit_Slider.Value >= 0.5;
            // Each nullable setting gets a definite true or false here, so null no longer occurs
            // after an apply.
            mainConfiguration.CfgRemoveUninstallersFromPackage = CFG_RemoveUninstallersFromPackage_Slider.Value >= 0.5;
            MainConfigOperationalRequests.AutoSkipAddVCRuntimesForPsf = !(CFG_AddDependentVCRuntimesIfPsfUsed_Slider.Value >= 0.5);
            mainConfiguration.CfgUseVcFix = CFG_UseVcFix_Slider.Value >= 0.5;
            mainConfiguration.CfgDoNotUseILV = !(CFG_UseIlv_Slider.Value >= 0.5);
            mainConfiguration.CfgAllowPackageToHaveShortcutsToDesktop = !(CFG_DoNotAllowPackageToHaveShortcutsToDesktop_Slider.Value >= 0.5);
            mainConfiguration.CfgAlwaysUseDesktop7Shortcuts = !(CFG_RemoveShortcutD7Elements_Slider.Value >= 0.5);
            mainConfiguration.CfgUseLnkFoldersInStartMenu = CFG_UseLnkFoldersInStartMenu_Slider.Value >= 0.5;
            mainConfiguration.CfgUseControlPanelAppletsFix = CFG_UseCpaFix_Slider.Value >= 0.5;
            mainConfiguration.CfgFixAllFontsAsRecommended = CFG_UseFontFix_Slider.Value >= 0.5;
            mainConfiguration.CfgFixOrRemoveFirewallRules = CFG_FirewallRulesFix_Slider.Value >= 0.5;
            mainConfiguration.CfgDoNotChangePackageMinVersion = !(CFG_UpdateMinPackageVersion_Slider.Value >= 0.5);
            mainConfiguration.BrandPackageOnSave = CFG_BrandPackageOnSave_Slider.Value >= 0.5;
            mainConfiguration.AutoUpdateVersionOnSave = CFG_AutoUpdateVersionOnSave_Slider.Value >= 0.5;
            // A slider at 1 stores false here, which lets the fourth version field be updated.
            mainConfiguration.KeepPackageVersionFieldLastAsZero = !(CFG_UseFourthFieldForVersionUpdate_Slider.Value >= 0.5);
            mainConfiguration.CfgCreateAnalysisReport = CFG_CreateAnalysisReport_Slider.Value >= 0.5;
            mainConfiguration.SignPackageOnSave = CFG_SignPackageOnSave_Slider.Value >= 0.5;
            mainConfiguration.UpdatePackagePublisherBeforeSave = CFG_UpdatePackagePublisherBeforeSave_Slider.Value >= 0.5;
            mainConfiguration.AddSplashFileName = CFG_SplashScreenFileName.Text;
            mainConfiguration.BrandPackageCompanyName = CFG_BrandPackageCompanyName.Text;
            mainConfiguration.BrandPackageDisclaimerLabel = CFG_BrandPackageDisclaimerLabelValue.Text;
            mainConfiguration.BrandPackageDisclaimerUrl = CFG_BrandPackageDisclaimerUrlValue.Text;
            mainConfiguration.SignToolCertificateFileName = CFG_SignToolCertificateFileName.Text;
            mainConfiguration.SignToolTimestamp = CFG_SignToolTimestamp.Text;
            mainConfiguration.KeyLockerKeyPair = CFG_KeyLockerKeyPair.Text;
            mainConfiguration.KeyLockerCertificateSubjectName = CFG_KeyLockerCertificateSubjectName.Text;
            mainConfiguration.SignToolTokenThumbprint = CFG_SignToolTokenThumbprint.Text;
            mainConfiguration.SignToolTokenSubject = CFG_SignToolTokenSubject.Text;
            mainConfiguration.SignToolTokenTimestamp = CFG_SignToolTokenTimestamp.Text;
            mainConfiguration.CustomSigningString = CFG_CustomSigningText.Text;
            mainConfiguration.CustomSigningSubjectName = CFG_CustomSigningSubjectName.Text;
            mainConfiguration.SignToolCertificatePassword = CFG_SignToolCertificatePassword.Password;
            // No selection (-1) stores 0.
            mainConfiguration.DefaultCompression = Math.Max(0, CFG_DefaultCompressionCombo.SelectedIndex);
            // The combo index picks the method; for example, index 1 stores KeyLocker, and no
            // selection stores SignTool.
            mainConfiguration.SigningMethod = SigningMethodByIndex[Math.Max(0, CFG_SigningMethod.SelectedIndex)];
            mainConfiguration.SignShowWindow = CFG_SignShowWindowCb.IsChecked == true;
            // A colour picker with no colour leaves the setting as it was.
            if (CFG_BackgroundColorPicker.SelectedColor != null)
            {
                // Color.ToString gives the #AARRGGBB form, which ToColor reads back on the next
                // display.
                mainConfiguration.BrandBackgroundColor = CFG_BackgroundColorPicker.SelectedColor.Value.ToString();
            }
            if (CFG_AccentColorPicker.SelectedColor != null)
            {
                mainConfiguration.BrandAccentColor = CFG_AccentColorPicker.SelectedColor.Value.ToString();
            }
            // The run-time requests follow the settings that have one.
            MainConfigOperationalRequests.CfgRemoveUninstallersFromPackage = mainConfiguration.CfgRemoveUninstallersFromPackage == true;
            MainConfigOperationalRequests.CfgAllowPackageToHaveShortcutsToDesktop = mainConfiguration.CfgAllowPackageToHaveShortcutsToDesktop == true;
            MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion = mainConfiguration.CfgDoNotChangePackageMinVersion == true;
            MainConfigOperationalRequests.AutoFixFonts = mainConfiguration.CfgFixAllFontsAsRecommended == true;
            MainConfigOperationalRequests.AutoFixVcRuntimes = mainConfiguration.CfgUseVcFix == true;
            MainConfigOperationalRequests.AutoFixCPAs = mainConfiguration.CfgUseControlPanelAppletsFix == true;
            // Using ILV makes the analysis recommend it; not using it makes MFR not ILV aware.
            MainConfigOperationalRequests.AutoOverrideOnIlv = mainConfiguration.CfgDoNotUseILV != true;
            MainConfigOperationalRequests.AutoFixStartMenuFolders = mainConfiguration.CfgUseLnkFoldersInStartMenu == true;
            // The setting chooses between the two: on adds the registry's firewall rules to the manifest, off removes the manifest's rules.
            MainConfigOperationalRequests.AutoAddFirewallRules = mainConfiguration.CfgFixOrRemoveFirewallRules == true;
            // These two are complements, so exactly one of them is true.
            MainConfigOperationalRequests.AutoRemoveFirewallRules = mainConfiguration.CfgFixOrRemoveFirewallRules != true;
        }

        /// <summary>
        /// The grids follow the order of SigningMethodByIndex: 0 SignTool, 1 KeyLocker, 2 token, 3
        /// custom string. No selection shows the SignTool grid.
        /// </summary>
        private void ShowSigningGrid()
        {
            int i = Math.Max(0, CFG_SigningMethod.SelectedIndex);
            CFG_GridSigntool.Visibility = i == 0 ? Visibility.Visible : Visibility.Collapsed;
            CFG_GridKeylocker.Visibility = i == 1 ? Visibility.Visible : Visibility.Collapsed;
            CFG_GridToken.Visibility = i == 2 ? Visibility.Visible : Visibility.Collapsed;
            CFG_GridCustomSigning.Visibility = i == 3 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Sets the changed mark shown by the warning and enables Apply; only Display_Configuration
        /// clears both.
        /// </summary>
        private void NotifyConfigurationChanged()
        {
            // Loading the window sets control values before the settings exist.
            if (mainConfiguration == null || Apply_Save_Configuration == null)
            {
                return;
            }
            ConfigurationNeedsSaving = true;
            Warning_Configuration_NeedsSave.Visibility = Visibility.Visible;
            Apply_Save_Configuration.IsEnabled = true;
        }

        /// <summary>
        /// The generic handlers differ only in the event signature of their control type; each one
        /// just marks the settings changed.
        /// </summary>
        private void CFG_Generic_NotifyChange(object sender, TextChangedEventArgs e)
        {
            NotifyConfigurationChanged();
        }

        private void CFG_Generic_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            NotifyConfigurationChanged();
        }

        private void CFG_Generic_CheckBox_NotifyChange(object sender, RoutedEventArgs e)
        {
            NotifyConfigurationChanged();
        }

        private void CFG_Generic_ComboBox_NotifyChange(object sender, SelectionChangedEventArgs e)
        {
            NotifyConfigurationChanged();
        }

        private void CFG_Generic_PasswordBox_NotifyChange(object sender, RoutedEventArgs e)
        {
            NotifyConfigurationChanged();
        }

        private void CFG_Generic_ColorPicker_NotifyChange(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            NotifyConfigurationChanged();
        }

        /// <summary>
        /// Marks a change on each key release in the subject box, whether or not the text changed.
        /// </summary>
        private void CFG_KeyLockerCertificateSubjectName_KeyUp(object sender, KeyEventArgs e)
        {
            NotifyConfigurationChanged();
        }

        private void CFG_SigningMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Loading the window selects an item before the signing grids exist.
            if (CFG_GridCustomSigning == null)
            {
                return;
            }
            // Shows the new method's grid before marking the change.
            ShowSigningGrid();
            NotifyConfigurationChanged();
        }

        /// <summary>The colour and branding fields only matter while branding on save is on.</summary>
        private void CFG_BrandPackageOnSave_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider counts as on from 0.5, the same threshold CopyFromUI_Configuration uses.
            bool on = e.NewValue >= 0.5;
            // Loading the window sets the slider before the fields exist.
            if (CFG_BrandPackageDisclaimerUrlValue == null)
            {
                return;
            }
            // Disabled fields keep their text, and CopyFromUI_Configuration still saves it.
            CFG_BrandPackageDisclaimerUrlValue.IsEnabled = on;
            CFG_BrandPackageDisclaimerLabelValue.IsEnabled = on;
            CFG_BrandPackageCompanyName.IsEnabled = on;
            CFG_AccentColorPicker.IsEnabled = on;
            CFG_BackgroundColorPicker.IsEnabled = on;
            NotifyConfigurationChanged();
        }

        /// <summary>The signing fields only matter while signing on save is on.</summary>
        private void CFG_SignPackageOnSave_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            bool on = e.NewValue >= 0.5;
            // Loading the window sets the slider before the fields exist.
            if (CFG_SignShowWindowCb == null)
            {
                return;
            }
            CFG_SignShowWindowCb.IsEnabled = on;
            CFG_UpdatePackagePublisherBeforeSave_Slider.IsEnabled = on;
            CFG_SigningMethod.IsEnabled = on;
            NotifyConfigurationChanged();
        }

        /// <summary>
        /// The order matters. The controls must be copied before writing, and redisplaying re-reads
        /// the written settings, clears the changed mark and disables Apply.
        /// </summary>
        private void Button_ApplyConfig_Click(object sender, RoutedEventArgs e)
        {
            CopyFromUI_Configuration();
            mainConfiguration.WriteToolConfigurationToRegistry();
            Display_Configuration();
        }

        /// <summary>
        /// Only the text box is filled; nothing is stored until Apply.
        /// </summary>
        private void Button_SignToolCertificateFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
            op.Title = "Select the certificate file used to sign packages.";
            op.Filter = "Certificate Files|*.pfx;*.p12|All Files|*.*";
            if (op.ShowDialog() == true)
            {
                CFG_SignToolCertificateFileName.Text = op.FileName;
            }
        }

        private void Button_SplashScreenFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
            op.Title = "Select the image used as splash screen.";
            op.Filter = "Image Files|*.png;*.jpg;*.gif;*.bmp|All Files|*.*";
            if (op.ShowDialog() == true)
            {
                CFG_SplashScreenFileName.Text = op.FileName;
            }
        }

        /// <summary>
        /// Downloads the default certificate of the key pair with smctl, the tool that KeyLocker
        /// signing runs, and takes its Subject. When smctl gives no certificate the field is left
        /// as it was and the user is told.
        /// </summary>
        private void Button_CFG_KeylockerExtractSubjectName_Click(object sender, RoutedEventArgs e)
        {
            // An empty alias does nothing.
            string alias = CFG_KeyLockerKeyPair.Text.Trim();
            if (alias.Length == 0)
            {
                return;
            }
            // A fresh random folder under the temp path, so any file in it after the run came from
            // smctl, and the first one is taken.
            string outFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(outFolder);
            string answer = "";
            try
            {
                // Documented form: smctl certificate download --keypair-alias=<alias> --format=der --out=<folder>
                Process smctl = new Process();
                smctl.StartInfo.FileName = "smctl.exe";
                // The alias and the folder are quoted so that spaces in them survive.
                smctl.StartInfo.Arguments = "certificate download --keypair-alias=\"" + alias + "\" --format=der --out=\"" + outFolder + "\"";
                smctl.StartInfo.UseShellExecute = false;
                smctl.StartInfo.CreateNoWindow = true;
                smctl.StartInfo.RedirectStandardOutput = true;
                smctl.StartInfo.RedirectStandardError = true;
                smctl.Start();
                // Output and error text are kept to show in the message when no certificate
                // arrives.
                answer = smctl.StandardOutput.ReadToEnd() + smctl.StandardError.ReadToEnd();
                smctl.WaitForExit();
                string[] downloaded = Directory.GetFiles(outFolder);
                // Success needs both exit code 0 and at least one downloaded file.
                if (smctl.ExitCode == 0 && downloaded.Length > 0)
                {
                    X509Certificate2 certificate = new X509Certificate2(downloaded[0]);
                    // Subject is the certificate's full distinguished name as X509Certificate2
                    // formats it.
                    CFG_KeyLockerCertificateSubjectName.Text = certificate.Subject;
                    NotifyConfigurationChanged();
                }
                else
                {
                    MessageBox.Show("smctl gave no certificate for the key pair " + alias + "; the subject name is left as it was.\n" + answer, "ZalsaTia KeyLocker");
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as smctl.exe not being found by Process.Start or an
                // unreadable certificate file, ends here and leaves the subject as it was.
                MessageBox.Show("The certificate of the key pair " + alias + " could not be read: " + ex.Message + "\nThe subject name is left as it was.\n" + answer, "ZalsaTia KeyLocker");
            }
            // The folder is removed whatever the outcome, and a failed delete is ignored.
            try
            {
                Directory.Delete(outFolder, true);
            }
            catch
            {
            }
        }

        #region Filters
        private void Button_FileFilter_Click(object sender, RoutedEventArgs e)
        {
            // Shows one filter list and hides the other.
            FileListBorder.Visibility = Visibility.Visible;
            RegistryListBorder.Visibility = Visibility.Collapsed;
        }

        private void Button_RegFilter_Click(object sender, RoutedEventArgs e)
        {
            RegistryListBorder.Visibility = Visibility.Visible;
            FileListBorder.Visibility = Visibility.Collapsed;
        }

        private void MenuItem_RemoveFileFilters_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelectedFilters(FileFiltersListListView, mainConfiguration.FileFilters);
        }

        private void MenuItem_RemoveRegFilters_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelectedFilters(RegistryFiltersListListView, mainConfiguration.RegistryFilters);
        }

        /// <summary>
        /// Serves both filter kinds: view is the list view, and filters is the settings list it
        /// shows.
        /// </summary>
        private void RemoveSelectedFilters(ListView view, List<string> filters)
        {
            // The selected filters are taken first, then removed from the settings list.
            List<string> selected = new List<string>();
            foreach (string f in view.SelectedItems)
            {
                selected.Add(f);
            }
            // List.Remove drops only the first entry equal to each selected string.
            foreach (string f in selected)
            {
                filters.Remove(f);
            }
            // The view's source is a List<string>, which raises no change notice, so the view is
            // refreshed by hand.
            view.Items.Refresh();
            NotifyConfigurationChanged();
        }

        private void ExportFilters_Click(object sender, RoutedEventArgs e)
        {
            mainConfiguration.ExportFilters();
        }

        private void ImportFilters_Click(object sender, RoutedEventArgs e)
        {
            mainConfiguration.ImportFilters();
            // Both views are refreshed so they show the lists as the import left them.
            FileFiltersListListView.Items.Refresh();
            RegistryFiltersListListView.Items.Refresh();
        }
        #endregion Filters
    }
}
