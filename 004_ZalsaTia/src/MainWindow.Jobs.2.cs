using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
        /// <summary>Each on/off slider and the setting it stands for (1 = on).</summary>
        private List<(Slider slider, Func<bool> get, Action<bool> set)> ConfigSliders() => new List<(Slider, Func<bool>, Action<bool>)>
        {
            (CFG_ClearTempOnExit_Slider, () => mainConfiguration.ClearTempOnExit, v => mainConfiguration.ClearTempOnExit = v),
            (CFG_RemoveUninstallersFromPackage_Slider, () => mainConfiguration.CfgRemoveUninstallersFromPackage == true, v => mainConfiguration.CfgRemoveUninstallersFromPackage = v),
            (CFG_AddDependentVCRuntimesIfPsfUsed_Slider, () => !MainConfigOperationalRequests.AutoSkipAddVCRuntimesForPsf, v => MainConfigOperationalRequests.AutoSkipAddVCRuntimesForPsf = !v),
            (CFG_UseVcFix_Slider, () => mainConfiguration.CfgUseVcFix == true, v => mainConfiguration.CfgUseVcFix = v),
            (CFG_UseIlv_Slider, () => mainConfiguration.CfgDoNotUseILV != true, v => mainConfiguration.CfgDoNotUseILV = !v),
            (CFG_DoNotAllowPackageToHaveShortcutsToDesktop_Slider, () => mainConfiguration.CfgAllowPackageToHaveShortcutsToDesktop != true, v => mainConfiguration.CfgAllowPackageToHaveShortcutsToDesktop = !v),
            (CFG_RemoveShortcutD7Elements_Slider, () => mainConfiguration.CfgAlwaysUseDesktop7Shortcuts != true, v => mainConfiguration.CfgAlwaysUseDesktop7Shortcuts = !v),
            (CFG_UseLnkFoldersInStartMenu_Slider, () => mainConfiguration.CfgUseLnkFoldersInStartMenu == true, v => mainConfiguration.CfgUseLnkFoldersInStartMenu = v),
            (CFG_UseCpaFix_Slider, () => mainConfiguration.CfgUseControlPanelAppletsFix == true, v => mainConfiguration.CfgUseControlPanelAppletsFix = v),
            (CFG_UseFontFix_Slider, () => mainConfiguration.CfgFixAllFontsAsRecommended == true, v => mainConfiguration.CfgFixAllFontsAsRecommended = v),
            (CFG_FirewallRulesFix_Slider, () => mainConfiguration.CfgFixOrRemoveFirewallRules == true, v => mainConfiguration.CfgFixOrRemoveFirewallRules = v),
            (CFG_UpdateMinPackageVersion_Slider, () => mainConfiguration.CfgDoNotChangePackageMinVersion != true, v => mainConfiguration.CfgDoNotChangePackageMinVersion = !v),
            (CFG_BrandPackageOnSave_Slider, () => mainConfiguration.BrandPackageOnSave, v => mainConfiguration.BrandPackageOnSave = v),
            (CFG_AutoUpdateVersionOnSave_Slider, () => mainConfiguration.AutoUpdateVersionOnSave, v => mainConfiguration.AutoUpdateVersionOnSave = v),
            (CFG_UseFourthFieldForVersionUpdate_Slider, () => !mainConfiguration.KeepPackageVersionFieldLastAsZero, v => mainConfiguration.KeepPackageVersionFieldLastAsZero = !v),
            (CFG_CreateAnalysisReport_Slider, () => mainConfiguration.CfgCreateAnalysisReport == true, v => mainConfiguration.CfgCreateAnalysisReport = v),
            (CFG_SignPackageOnSave_Slider, () => mainConfiguration.SignPackageOnSave, v => mainConfiguration.SignPackageOnSave = v),
            (CFG_UpdatePackagePublisherBeforeSave_Slider, () => mainConfiguration.UpdatePackagePublisherBeforeSave, v => mainConfiguration.UpdatePackagePublisherBeforeSave = v),
        };

        /// <summary>Each settings text field and the setting it stands for.</summary>
        private List<(TextBox box, Func<string> get, Action<string> set)> ConfigTexts() => new List<(TextBox, Func<string>, Action<string>)>
        {
            (CFG_SplashScreenFileName, () => mainConfiguration.AddSplashFileName, v => mainConfiguration.AddSplashFileName = v),
            (CFG_BrandPackageCompanyName, () => mainConfiguration.BrandPackageCompanyName, v => mainConfiguration.BrandPackageCompanyName = v),
            (CFG_BrandPackageDisclaimerLabelValue, () => mainConfiguration.BrandPackageDisclaimerLabel, v => mainConfiguration.BrandPackageDisclaimerLabel = v),
            (CFG_BrandPackageDisclaimerUrlValue, () => mainConfiguration.BrandPackageDisclaimerUrl, v => mainConfiguration.BrandPackageDisclaimerUrl = v),
            (CFG_SignToolCertificateFileName, () => mainConfiguration.SignToolCertificateFileName, v => mainConfiguration.SignToolCertificateFileName = v),
            (CFG_SignToolTimestamp, () => mainConfiguration.SignToolTimestamp, v => mainConfiguration.SignToolTimestamp = v),
            (CFG_KeyLockerKeyPair, () => mainConfiguration.KeyLockerKeyPair, v => mainConfiguration.KeyLockerKeyPair = v),
            (CFG_KeyLockerCertificateSubjectName, () => mainConfiguration.KeyLockerCertificateSubjectName, v => mainConfiguration.KeyLockerCertificateSubjectName = v),
            (CFG_SignToolTokenThumbprint, () => mainConfiguration.SignToolTokenThumbprint, v => mainConfiguration.SignToolTokenThumbprint = v),
            (CFG_SignToolTokenSubject, () => mainConfiguration.SignToolTokenSubject, v => mainConfiguration.SignToolTokenSubject = v),
            (CFG_SignToolTokenTimestamp, () => mainConfiguration.SignToolTokenTimestamp, v => mainConfiguration.SignToolTokenTimestamp = v),
            (CFG_CustomSigningText, () => mainConfiguration.CustomSigningString, v => mainConfiguration.CustomSigningString = v),
            (CFG_CustomSigningSubjectName, () => mainConfiguration.CustomSigningSubjectName, v => mainConfiguration.CustomSigningSubjectName = v),
        };

        /// <summary>The signing methods in the order of the CFG_SigningMethod items.</summary>
        private static readonly int[] SigningMethodByIndex = { (int)MainConfiguration.SigningMethods.SignTool, (int)MainConfiguration.SigningMethods.KeyLocker, (int)MainConfiguration.SigningMethods.Token, (int)MainConfiguration.SigningMethods.CustomString };

        /// <summary>Puts MainConfiguration into the settings controls and clears the changed mark.</summary>
        public void Display_Configuration()
        {
            foreach (var s in ConfigSliders()) s.slider.Value = s.get() ? 1 : 0;
            foreach (var t in ConfigTexts()) t.box.Text = t.get();
            CFG_SignToolCertificatePassword.Password = mainConfiguration.SignToolCertificatePassword;
            CFG_DefaultCompressionCombo.SelectedIndex = mainConfiguration.DefaultCompression;
            CFG_SigningMethod.SelectedIndex = Math.Max(0, Array.IndexOf(SigningMethodByIndex, mainConfiguration.SigningMethod));
            CFG_SignShowWindowCb.IsChecked = mainConfiguration.SignShowWindow;
            CFG_BackgroundColorPicker.SelectedColor = ToColor(mainConfiguration.BrandBackgroundColor);
            CFG_AccentColorPicker.SelectedColor = ToColor(mainConfiguration.BrandAccentColor);
            Cfg_DebugLevel.Text = "Debug level: " + mainConfiguration.DebugLevel;
            FileFiltersListListView.ItemsSource = mainConfiguration.FileFilters;
            RegistryFiltersListListView.ItemsSource = mainConfiguration.RegistryFilters;
            // A slider whose value did not change raises no ValueChanged, so the fields that follow
            // the branding and signing sliders are enabled or disabled here once.
            CFG_BrandPackageOnSave_Slider_ValueChanged(CFG_BrandPackageOnSave_Slider, new RoutedPropertyChangedEventArgs<double>(0, CFG_BrandPackageOnSave_Slider.Value));
            CFG_SignPackageOnSave_Slider_ValueChanged(CFG_SignPackageOnSave_Slider, new RoutedPropertyChangedEventArgs<double>(0, CFG_SignPackageOnSave_Slider.Value));
            ShowSigningGrid();
            ShowRegistrationState();
            ConfigurationNeedsSaving = false;
            Warning_Configuration_NeedsSave.Visibility = Visibility.Hidden;
            Apply_Save_Configuration.IsEnabled = false;
        }

        private static Color? ToColor(string text)
        {
            try { return (Color)ColorConverter.ConvertFromString(text); }
            catch { return null; }
        }

        private void CopyFromUI_Configuration()
        {
            foreach (var s in ConfigSliders()) s.set(s.slider.Value >= 0.5);
            foreach (var t in ConfigTexts()) t.set(t.box.Text);
            mainConfiguration.SignToolCertificatePassword = CFG_SignToolCertificatePassword.Password;
            mainConfiguration.DefaultCompression = Math.Max(0, CFG_DefaultCompressionCombo.SelectedIndex);
            mainConfiguration.SigningMethod = SigningMethodByIndex[Math.Max(0, CFG_SigningMethod.SelectedIndex)];
            mainConfiguration.SignShowWindow = CFG_SignShowWindowCb.IsChecked == true;
            if (CFG_BackgroundColorPicker.SelectedColor != null) mainConfiguration.BrandBackgroundColor = CFG_BackgroundColorPicker.SelectedColor.Value.ToString();
            if (CFG_AccentColorPicker.SelectedColor != null) mainConfiguration.BrandAccentColor = CFG_AccentColorPicker.SelectedColor.Value.ToString();
            // The run-time requests follow the settings that have one.
            MainConfigOperationalRequests.CfgRemoveUninstallersFromPackage = mainConfiguration.CfgRemoveUninstallersFromPackage == true;
            MainConfigOperationalRequests.CfgAllowPackageToHaveShortcutsToDesktop = mainConfiguration.CfgAllowPackageToHaveShortcutsToDesktop == true;
            MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion = mainConfiguration.CfgDoNotChangePackageMinVersion == true;
            MainConfigOperationalRequests.CfgCreateAnalysisReport = mainConfiguration.CfgCreateAnalysisReport == true;
            MainConfigOperationalRequests.AutoFixFonts = mainConfiguration.CfgFixAllFontsAsRecommended == true;
            MainConfigOperationalRequests.AutoFixVcRuntimes = mainConfiguration.CfgUseVcFix == true;
            MainConfigOperationalRequests.AutoFixCPAs = mainConfiguration.CfgUseControlPanelAppletsFix == true;
            // Using ILV makes the analysis recommend it; not using it makes MFR not ILV aware.
            MainConfigOperationalRequests.AutoOverrideOnIlv = mainConfiguration.CfgDoNotUseILV != true;
            MainConfigOperationalRequests.AutoFixStartMenuFolders = mainConfiguration.CfgUseLnkFoldersInStartMenu == true;
            // One setting for both firewall requests; the analysis adds the rules when both are on, and does neither when off.
            MainConfigOperationalRequests.AutoAddFirewallRules = mainConfiguration.CfgFixOrRemoveFirewallRules == true;
            MainConfigOperationalRequests.AutoRemoveFirewallRules = mainConfiguration.CfgFixOrRemoveFirewallRules == true;
        }

        private void ShowSigningGrid()
        {
            int i = Math.Max(0, CFG_SigningMethod.SelectedIndex);
            CFG_GridSigntool.Visibility = i == 0 ? Visibility.Visible : Visibility.Collapsed;
            CFG_GridKeylocker.Visibility = i == 1 ? Visibility.Visible : Visibility.Collapsed;
            CFG_GridToken.Visibility = i == 2 ? Visibility.Visible : Visibility.Collapsed;
            CFG_GridCustomSigning.Visibility = i == 3 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void NotifyConfigurationChanged()
        {
            // Loading the window sets control values before the settings exist.
            if (mainConfiguration == null || Apply_Save_Configuration == null) return;
            ConfigurationNeedsSaving = true;
            Warning_Configuration_NeedsSave.Visibility = Visibility.Visible;
            Apply_Save_Configuration.IsEnabled = true;
        }

        private void CFG_Generic_NotifyChange(object sender, TextChangedEventArgs e) => NotifyConfigurationChanged();
        private void CFG_Generic_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) => NotifyConfigurationChanged();
        private void CFG_Generic_CheckBox_NotifyChange(object sender, RoutedEventArgs e) => NotifyConfigurationChanged();
        private void CFG_Generic_ComboBox_NotifyChange(object sender, SelectionChangedEventArgs e) => NotifyConfigurationChanged();
        private void CFG_Generic_PassordBox_NotifyChange(object sender, RoutedEventArgs e) => NotifyConfigurationChanged();
        private void CFG_Generic_ColorPicker_NotifyChange(object sender, RoutedPropertyChangedEventArgs<Color?> e) => NotifyConfigurationChanged();
        private void CFG_KeyLockerCertificateSubjectName_KeyUp(object sender, KeyEventArgs e) => NotifyConfigurationChanged();

        private void CFG_SigningMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CFG_GridCustomSigning == null) return;
            ShowSigningGrid();
            NotifyConfigurationChanged();
        }

        /// <summary>The colour and branding fields only matter while branding on save is on.</summary>
        private void CFG_BrandPackageOnSave_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            bool on = e.NewValue >= 0.5;
            if (CFG_BrandPackageDisclaimerUrlValue == null) return;
            CFG_BackgroundColorPicker.IsEnabled = CFG_AccentColorPicker.IsEnabled = CFG_BrandPackageCompanyName.IsEnabled = CFG_BrandPackageDisclaimerLabelValue.IsEnabled = CFG_BrandPackageDisclaimerUrlValue.IsEnabled = on;
            NotifyConfigurationChanged();
        }

        /// <summary>The signing fields only matter while signing on save is on.</summary>
        private void CFG_SignPackageOnSave_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            bool on = e.NewValue >= 0.5;
            if (CFG_SignShowWindowCb == null) return;
            CFG_SigningMethod.IsEnabled = CFG_UpdatePackagePublisherBeforeSave_Slider.IsEnabled = CFG_SignShowWindowCb.IsEnabled = on;
            NotifyConfigurationChanged();
        }

        private void Button_ApplyConfig_Click(object sender, RoutedEventArgs e)
        {
            CopyFromUI_Configuration();
            mainConfiguration.WriteToolConfigurationToRegistry();
            Display_Configuration();
        }

        private void Button_SignToolCertificateFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog { Title = "Select the certificate file used to sign packages.", Filter = "Certificate Files|*.pfx;*.p12|All Files|*.*" };
            if (op.ShowDialog() == true) CFG_SignToolCertificateFileName.Text = op.FileName;
        }

        private void Button_SplashScreenFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog { Title = "Select the image used as splash screen.", Filter = "Image Files|*.png;*.jpg;*.gif;*.bmp|All Files|*.*" };
            if (op.ShowDialog() == true) CFG_SplashScreenFileName.Text = op.FileName;
        }

        /// <summary>
        /// Downloads the default certificate of the key pair with smctl, the tool that KeyLocker
        /// signing runs, and takes its Subject. When smctl gives no certificate the field is left
        /// as it was and the user is told.
        /// </summary>
        private void Button_CFG_KeylockerExtractSubjectName_Click(object sender, RoutedEventArgs e)
        {
            string alias = CFG_KeyLockerKeyPair.Text.Trim();
            if (alias.Length == 0)
            {
                return;
            }
            string outFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(outFolder);
            string answer = "";
            try
            {
                // Documented form: smctl certificate download --keypair-alias=<alias> --format=der --out=<folder>
                Process smctl = new Process();
                smctl.StartInfo.FileName = "smctl.exe";
                smctl.StartInfo.Arguments = "certificate download --keypair-alias=\"" + alias + "\" --format=der --out=\"" + outFolder + "\"";
                smctl.StartInfo.UseShellExecute = false;
                smctl.StartInfo.CreateNoWindow = true;
                smctl.StartInfo.RedirectStandardOutput = true;
                smctl.StartInfo.RedirectStandardError = true;
                smctl.Start();
                answer = smctl.StandardOutput.ReadToEnd() + smctl.StandardError.ReadToEnd();
                smctl.WaitForExit();
                string[] downloaded = Directory.GetFiles(outFolder);
                if (smctl.ExitCode == 0 && downloaded.Length > 0)
                {
                    X509Certificate2 certificate = new X509Certificate2(downloaded[0]);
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
                MessageBox.Show("The certificate of the key pair " + alias + " could not be read: " + ex.Message + "\nThe subject name is left as it was.\n" + answer, "ZalsaTia KeyLocker");
            }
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
            FileListBorder.Visibility = Visibility.Visible;
            RegistryListBorder.Visibility = Visibility.Collapsed;
        }

        private void Button_RegFilter_Click(object sender, RoutedEventArgs e)
        {
            RegistryListBorder.Visibility = Visibility.Visible;
            FileListBorder.Visibility = Visibility.Collapsed;
        }

        private void MenuItem_RemoveFileFilters_Click(object sender, RoutedEventArgs e) => RemoveSelectedFilters(FileFiltersListListView, mainConfiguration.FileFilters);
        private void MenuItem_RemoveRegFilters_Click(object sender, RoutedEventArgs e) => RemoveSelectedFilters(RegistryFiltersListListView, mainConfiguration.RegistryFilters);

        private void RemoveSelectedFilters(ListView view, List<string> filters)
        {
            foreach (string f in view.SelectedItems.Cast<string>().ToList()) filters.Remove(f);
            view.Items.Refresh();
            NotifyConfigurationChanged();
        }

        private void ExportFilters_Click(object sender, RoutedEventArgs e) => mainConfiguration.ExportFilters();

        private void ImportFilters_Click(object sender, RoutedEventArgs e)
        {
            mainConfiguration.ImportFilters();
            FileFiltersListListView.Items.Refresh();
            RegistryFiltersListListView.Items.Refresh();
        }
        #endregion Filters
    }
}
