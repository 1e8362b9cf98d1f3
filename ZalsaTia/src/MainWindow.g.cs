#pragma warning disable CS1591

namespace ZalsaTia {
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            #line 17 "..\..\MainWindow.xaml"
                ((ZalsaTia.MainWindow)(target)).Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
            
            #line default
            #line hidden
            return;
            case 2:
            this.MainWindowGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.Main_MiddleRow = ((System.Windows.Controls.Grid)(target));
            return;
            case 4:
            this.Main_Middle_Border = ((System.Windows.Controls.Border)(target));
            return;
            case 5:
            this.TopLevelMenuTabs = ((System.Windows.Controls.TabControl)(target));
            return;
            case 6:
            this.TabFile = ((System.Windows.Controls.TabItem)(target));
            
            #line 829 "..\..\MainWindow.xaml"
            this.TabFile.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabFile_Selected));
            
            #line default
            #line hidden
            return;
            case 7:
            this.TabFile_Grid = ((System.Windows.Controls.Grid)(target));
            return;
            case 8:
            this.TaFile_Grid_R1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 9:
            this.RegistrationState = ((System.Windows.Controls.Label)(target));
            return;
            case 10:
            this.RegistrationButton = ((System.Windows.Controls.Button)(target));
            
            #line 926 "..\..\MainWindow.xaml"
            this.RegistrationButton.Click += new System.Windows.RoutedEventHandler(this.ToolConfig_Register_Click);
            
            #line default
            #line hidden
            return;
            case 11:
            this.RegistrationUpdateButton = ((System.Windows.Controls.Button)(target));
            
            #line 928 "..\..\MainWindow.xaml"
            this.RegistrationUpdateButton.Click += new System.Windows.RoutedEventHandler(this.ToolConfig_RegisterUpdate_Click);
            
            #line default
            #line hidden
            return;
            case 12:
            this.ClearRegistrationButton = ((System.Windows.Controls.Button)(target));
            
            #line 930 "..\..\MainWindow.xaml"
            this.ClearRegistrationButton.Click += new System.Windows.RoutedEventHandler(this.ToolConfig_ClearRegister_Click);
            
            #line default
            #line hidden
            return;
            case 13:
            this.DetailsRegistrationButton = ((System.Windows.Controls.Button)(target));
            
            #line 932 "..\..\MainWindow.xaml"
            this.DetailsRegistrationButton.Click += new System.Windows.RoutedEventHandler(this.ToolConfig_RegistrationInfo_Click);
            
            #line default
            #line hidden
            return;
            case 14:
            this.SellaLor_Version = ((System.Windows.Controls.Label)(target));
            return;
            case 15:
            this.File_Info_Button = ((System.Windows.Controls.Button)(target));
            
            #line 964 "..\..\MainWindow.xaml"
            this.File_Info_Button.Click += new System.Windows.RoutedEventHandler(this.File_Info_Click);
            
            #line default
            #line hidden
            return;
            case 16:
            this.File_Info_Icon = ((System.Windows.Controls.Image)(target));
            return;
            case 17:
            this.File_TabControlLeft = ((System.Windows.Controls.TabControl)(target));
            return;
            case 18:
            this.Tab_File_Options = ((System.Windows.Controls.TabItem)(target));
            return;
            case 19:
            this.Main_OptionsTopRow = ((System.Windows.Controls.Grid)(target));
            return;
            case 20:
            this.OptionsTop_r0l0 = ((System.Windows.Controls.Label)(target));
            return;
            case 21:
            this.Warning_Configuration_NeedsSave = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 22:
            this.Apply_Save_Configuration = ((System.Windows.Controls.Button)(target));
            
            #line 1156 "..\..\MainWindow.xaml"
            this.Apply_Save_Configuration.Click += new System.Windows.RoutedEventHandler(this.Button_ApplyConfig_Click);
            
            #line default
            #line hidden
            return;
            case 23:
            this.Main_OptionsRestOfRows = ((System.Windows.Controls.Grid)(target));
            return;
            case 24:
            this.CFG_SplashScreenFileNameLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 25:
            this.CFG_SplashScreenFileName = ((System.Windows.Controls.TextBox)(target));
            
            #line 1211 "..\..\MainWindow.xaml"
            this.CFG_SplashScreenFileName.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 26:
            this.CFG_SplashScreenFileNameButton = ((System.Windows.Controls.Button)(target));
            
            #line 1214 "..\..\MainWindow.xaml"
            this.CFG_SplashScreenFileNameButton.Click += new System.Windows.RoutedEventHandler(this.Button_SplashScreenFile_Click);
            
            #line default
            #line hidden
            return;
            case 27:
            this.CFG_General = ((System.Windows.Controls.Label)(target));
            return;
            case 28:
            this.CFGGen_OptInOut_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 29:
            this.Cfg_DebugLevel = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 30:
            this.CFG_ClearTempOnExit_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 31:
            this.CFG_ClearTempOnExit_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1239 "..\..\MainWindow.xaml"
            this.CFG_ClearTempOnExit_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 32:
            this.CFG_ClearTempOnExitLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 33:
            this.CFG_Recommendations = ((System.Windows.Controls.Label)(target));
            return;
            case 34:
            this.CFGRecommendations_OptInOut_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 35:
            this.CFG_RemoveUninstallersFromPackage_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 36:
            this.CFG_RemoveUninstallersFromPackage_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1266 "..\..\MainWindow.xaml"
            this.CFG_RemoveUninstallersFromPackage_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 37:
            this.CFG_RecommendationSensitivityLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 38:
            this.CFG_AddDependentVCRuntimesIfPsfUsed_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 39:
            this.CFG_AddDependentVCRuntimesIfPsfUsed_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1285 "..\..\MainWindow.xaml"
            this.CFG_AddDependentVCRuntimesIfPsfUsed_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 40:
            this.CFG_AddDependentVCRuntimesIfPsfUsed_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 41:
            this.CFG_UseVcFix_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 42:
            this.CFG_UseVcFix_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1304 "..\..\MainWindow.xaml"
            this.CFG_UseVcFix_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 43:
            this.CFG_UseVcFix_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 44:
            this.CFG_UseIlv_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 45:
            this.CFG_UseIlv_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1323 "..\..\MainWindow.xaml"
            this.CFG_UseIlv_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 46:
            this.CFG_UseIlv_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 47:
            this.CFG_DoNotAllowPackageToHaveShortcutsToDesktop_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 48:
            this.CFG_DoNotAllowPackageToHaveShortcutsToDesktop_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1342 "..\..\MainWindow.xaml"
            this.CFG_DoNotAllowPackageToHaveShortcutsToDesktop_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 49:
            this.CFG_DoNotAllowPackageToHaveShortcutsToDesktop_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 50:
            this.CFG_RemoveShortcutD7Elements_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 51:
            this.CFG_RemoveShortcutD7Elements_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1361 "..\..\MainWindow.xaml"
            this.CFG_RemoveShortcutD7Elements_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 52:
            this.CFG_RemoveShortcutD7Elements_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 53:
            this.CFG_UseLnkFoldersInStartMenu_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 54:
            this.CFG_UseLnkFoldersInStartMenu_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1380 "..\..\MainWindow.xaml"
            this.CFG_UseLnkFoldersInStartMenu_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 55:
            this.CFG_UseLnkFoldersInStartMenu_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 56:
            this.CFG_UseCpaFix_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 57:
            this.CFG_UseCpaFix_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1399 "..\..\MainWindow.xaml"
            this.CFG_UseCpaFix_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 58:
            this.CFG_UseCpaFix_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 59:
            this.CFG_UseFontFix_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 60:
            this.CFG_UseFontFix_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1418 "..\..\MainWindow.xaml"
            this.CFG_UseFontFix_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 61:
            this.CFG_UseFontFix_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 62:
            this.CFG_FirewallRulesFix_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 63:
            this.CFG_FirewallRulesFix_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1437 "..\..\MainWindow.xaml"
            this.CFG_FirewallRulesFix_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 64:
            this.CFG_FirewallRulesFix_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 65:
            this.CFG_UpdateMinPackageVersion_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 66:
            this.CFG_UpdateMinPackageVersion_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1456 "..\..\MainWindow.xaml"
            this.CFG_UpdateMinPackageVersion_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 67:
            this.CFG_UpdateMinPackageVersion_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 68:
            this.CFG_BrandingOptionsLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 69:
            this.CFG_BrandPackageOnSave_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 70:
            this.CFG_BrandPackageOnSave_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1473 "..\..\MainWindow.xaml"
            this.CFG_BrandPackageOnSave_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_BrandPackageOnSave_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 71:
            this.CFG_BrandPackageOnSave_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 72:
            this.Cfg_BackgroundColorPicker_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 73:
            this.CFG_BackgroundColorPicker = ((Xceed.Wpf.Toolkit.ColorPicker)(target));
            
            #line 1491 "..\..\MainWindow.xaml"
            this.CFG_BackgroundColorPicker.SelectedColorChanged += new System.Windows.RoutedPropertyChangedEventHandler<System.Nullable<System.Windows.Media.Color>>(this.CFG_Generic_ColorPicker_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 74:
            this.Cfg_AccentColorPicker_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 75:
            this.CFG_AccentColorPicker = ((Xceed.Wpf.Toolkit.ColorPicker)(target));
            
            #line 1504 "..\..\MainWindow.xaml"
            this.CFG_AccentColorPicker.SelectedColorChanged += new System.Windows.RoutedPropertyChangedEventHandler<System.Nullable<System.Windows.Media.Color>>(this.CFG_Generic_ColorPicker_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 76:
            this.CFG_BrandPackageCompanyNameLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 77:
            this.CFG_BrandPackageCompanyName = ((System.Windows.Controls.TextBox)(target));
            
            #line 1518 "..\..\MainWindow.xaml"
            this.CFG_BrandPackageCompanyName.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 78:
            this.CFG_BrandPackageDisclaimerLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 79:
            this.CFG_BrandPackageDisclaimerLabelValue = ((System.Windows.Controls.TextBox)(target));
            
            #line 1534 "..\..\MainWindow.xaml"
            this.CFG_BrandPackageDisclaimerLabelValue.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 80:
            this.CFG_BrandPackageDisclaimerUrl = ((System.Windows.Controls.Label)(target));
            return;
            case 81:
            this.CFG_BrandPackageDisclaimerUrlValue = ((System.Windows.Controls.TextBox)(target));
            
            #line 1557 "..\..\MainWindow.xaml"
            this.CFG_BrandPackageDisclaimerUrlValue.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 82:
            this.CFG_PropertiesLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 83:
            this.CFG_AutoUpdateVersionOnSave_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 84:
            this.CFG_AutoUpdateVersionOnSave_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1580 "..\..\MainWindow.xaml"
            this.CFG_AutoUpdateVersionOnSave_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 85:
            this.CFG_AutoUpdateVersionOnSave_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 86:
            this.CFG_UseFourthFieldForVersionUpdate_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 87:
            this.CFG_UseFourthFieldForVersionUpdate_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1599 "..\..\MainWindow.xaml"
            this.CFG_UseFourthFieldForVersionUpdate_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 88:
            this.CFG_UseFourthFieldForVersionUpdate_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 89:
            this.CFG_CreateAnalysisReport_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 90:
            this.CFG_CreateAnalysisReport_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1618 "..\..\MainWindow.xaml"
            this.CFG_CreateAnalysisReport_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 91:
            this.CFG_CreateAnalysisReport_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 92:
            this.CFG_DefaultCompressionLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 93:
            this.CFG_DefaultCompressionCombo = ((System.Windows.Controls.ComboBox)(target));
            
            #line 1640 "..\..\MainWindow.xaml"
            this.CFG_DefaultCompressionCombo.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.CFG_Generic_ComboBox_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 94:
            this.Comp_Standard = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 95:
            this.Comp_TrustTim = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 96:
            this.CFG_SigningOptionsLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 97:
            this.CFG_SignPackageOnSave_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 98:
            this.CFG_SignPackageOnSave_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1664 "..\..\MainWindow.xaml"
            this.CFG_SignPackageOnSave_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_SignPackageOnSave_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 99:
            this.CFG_SignPackageOnSave_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 100:
            this.CFG_UpdatePackagePublisherBeforeSave_SP = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 101:
            this.CFG_UpdatePackagePublisherBeforeSave_Slider = ((System.Windows.Controls.Slider)(target));
            
            #line 1682 "..\..\MainWindow.xaml"
            this.CFG_UpdatePackagePublisherBeforeSave_Slider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(this.CFG_Generic_Slider_ValueChanged);
            
            #line default
            #line hidden
            return;
            case 102:
            this.CFG_UpdatePackagePublisherBeforeSave_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 103:
            this.CFG_SigningMethodLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 104:
            this.CFG_SigningMethod = ((System.Windows.Controls.ComboBox)(target));
            
            #line 1699 "..\..\MainWindow.xaml"
            this.CFG_SigningMethod.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.CFG_SigningMethod_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 105:
            this.CFG_UseSignTool = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 106:
            this.CFG_UseKeyLocker = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 107:
            this.CFG_UseToken = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 108:
            this.CFG_UseCustomSigning = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 109:
            this.CFG_SignShowWindowCb = ((System.Windows.Controls.CheckBox)(target));
            
            #line 1721 "..\..\MainWindow.xaml"
            this.CFG_SignShowWindowCb.Checked += new System.Windows.RoutedEventHandler(this.CFG_Generic_CheckBox_NotifyChange);
            
            #line default
            #line hidden
            
            #line 1722 "..\..\MainWindow.xaml"
            this.CFG_SignShowWindowCb.Unchecked += new System.Windows.RoutedEventHandler(this.CFG_Generic_CheckBox_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 110:
            this.CFG_GridSigntool = ((System.Windows.Controls.Grid)(target));
            return;
            case 111:
            this.CFG_SignToolCertificateFileNameLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 112:
            this.CFG_SignToolCertificateFileName = ((System.Windows.Controls.TextBox)(target));
            
            #line 1732 "..\..\MainWindow.xaml"
            this.CFG_SignToolCertificateFileName.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 113:
            this.CFG_SignToolCertificateFileNameButton = ((System.Windows.Controls.Button)(target));
            
            #line 1738 "..\..\MainWindow.xaml"
            this.CFG_SignToolCertificateFileNameButton.Click += new System.Windows.RoutedEventHandler(this.Button_SignToolCertificateFile_Click);
            
            #line default
            #line hidden
            return;
            case 114:
            this.CFG_SignToolCertificatePasswordLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 115:
            this.CFG_SignToolCertificatePassword = ((System.Windows.Controls.PasswordBox)(target));
            
            #line 1749 "..\..\MainWindow.xaml"
            this.CFG_SignToolCertificatePassword.PasswordChanged += new System.Windows.RoutedEventHandler(this.CFG_Generic_PasswordBox_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 116:
            this.Label_SignToolTimestampService = ((System.Windows.Controls.Label)(target));
            return;
            case 117:
            this.CFG_SignToolTimestamp = ((System.Windows.Controls.TextBox)(target));
            
            #line 1766 "..\..\MainWindow.xaml"
            this.CFG_SignToolTimestamp.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 118:
            this.CFG_GridKeylocker = ((System.Windows.Controls.Grid)(target));
            return;
            case 119:
            this.CFG_KeyLockerKeyPairLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 120:
            this.CFG_KeyLockerKeyPair = ((System.Windows.Controls.TextBox)(target));
            
            #line 1783 "..\..\MainWindow.xaml"
            this.CFG_KeyLockerKeyPair.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 121:
            this.CFG_KeylockerExtractSubjectNameButton = ((System.Windows.Controls.Button)(target));
            
            #line 1785 "..\..\MainWindow.xaml"
            this.CFG_KeylockerExtractSubjectNameButton.Click += new System.Windows.RoutedEventHandler(this.Button_CFG_KeylockerExtractSubjectName_Click);
            
            #line default
            #line hidden
            return;
            case 122:
            this.CFG_KeyLockerCertificateSubjectNameLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 123:
            this.CFG_KeyLockerCertificateSubjectName = ((System.Windows.Controls.TextBox)(target));
            
            #line 1793 "..\..\MainWindow.xaml"
            this.CFG_KeyLockerCertificateSubjectName.KeyUp += new System.Windows.Input.KeyEventHandler(this.CFG_KeyLockerCertificateSubjectName_KeyUp);
            
            #line default
            #line hidden
            
            #line 1805 "..\..\MainWindow.xaml"
            this.CFG_KeyLockerCertificateSubjectName.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 124:
            this.CFG_GridToken = ((System.Windows.Controls.Grid)(target));
            return;
            case 125:
            this.CFG_SignToolTokenThumbprintLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 126:
            this.CFG_SignToolTokenThumbprint = ((System.Windows.Controls.TextBox)(target));
            
            #line 1812 "..\..\MainWindow.xaml"
            this.CFG_SignToolTokenThumbprint.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 127:
            this.Label_SignToolTokenSubject = ((System.Windows.Controls.Label)(target));
            return;
            case 128:
            this.CFG_SignToolTokenSubject = ((System.Windows.Controls.TextBox)(target));
            
            #line 1825 "..\..\MainWindow.xaml"
            this.CFG_SignToolTokenSubject.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 129:
            this.Label_SignToolTokenTimestampService = ((System.Windows.Controls.Label)(target));
            return;
            case 130:
            this.CFG_SignToolTokenTimestamp = ((System.Windows.Controls.TextBox)(target));
            
            #line 1838 "..\..\MainWindow.xaml"
            this.CFG_SignToolTokenTimestamp.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 131:
            this.CFG_GridCustomSigning = ((System.Windows.Controls.Grid)(target));
            return;
            case 132:
            this.CFG_CustomSigningLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 133:
            this.CFG_CustomSigningText = ((System.Windows.Controls.TextBox)(target));
            
            #line 1855 "..\..\MainWindow.xaml"
            this.CFG_CustomSigningText.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 134:
            this.CFG_CustomSigningSubjectNameLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 135:
            this.CFG_CustomSigningSubjectName = ((System.Windows.Controls.TextBox)(target));
            
            #line 1868 "..\..\MainWindow.xaml"
            this.CFG_CustomSigningSubjectName.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.CFG_Generic_NotifyChange);
            
            #line default
            #line hidden
            return;
            case 136:
            this.FilterExplain = ((System.Windows.Controls.Grid)(target));
            return;
            case 137:
            this.FilterStackPanel_Explanation = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 138:
            this.FilterGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 139:
            this.FilterStackPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 140:
            this.ButtonShowFileList = ((System.Windows.Controls.Button)(target));
            
            #line 1899 "..\..\MainWindow.xaml"
            this.ButtonShowFileList.Click += new System.Windows.RoutedEventHandler(this.Button_FileFilter_Click);
            
            #line default
            #line hidden
            return;
            case 141:
            this.ButtonShowRegList = ((System.Windows.Controls.Button)(target));
            
            #line 1905 "..\..\MainWindow.xaml"
            this.ButtonShowRegList.Click += new System.Windows.RoutedEventHandler(this.Button_RegFilter_Click);
            
            #line default
            #line hidden
            return;
            case 142:
            this.FilterInnerStackPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 143:
            this.ExportFilters = ((System.Windows.Controls.Button)(target));
            
            #line 1928 "..\..\MainWindow.xaml"
            this.ExportFilters.Click += new System.Windows.RoutedEventHandler(this.ExportFilters_Click);
            
            #line default
            #line hidden
            return;
            case 144:
            this.ImportFilters = ((System.Windows.Controls.Button)(target));
            
            #line 1932 "..\..\MainWindow.xaml"
            this.ImportFilters.Click += new System.Windows.RoutedEventHandler(this.ImportFilters_Click);
            
            #line default
            #line hidden
            return;
            case 145:
            this.FileListBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 146:
            this.FileFiltersListListView = ((System.Windows.Controls.ListView)(target));
            return;
            case 147:
            this.Filter_ContextMenu_RemoveSelectedFileFilter = ((System.Windows.Controls.MenuItem)(target));
            
            #line 1972 "..\..\MainWindow.xaml"
            this.Filter_ContextMenu_RemoveSelectedFileFilter.Click += new System.Windows.RoutedEventHandler(this.MenuItem_RemoveFileFilters_Click);
            
            #line default
            #line hidden
            return;
            case 148:
            this.RegistryListBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 149:
            this.RegistryFiltersListListView = ((System.Windows.Controls.ListView)(target));
            return;
            case 150:
            this.Filter_ContextMenu_RemoveSelectedRegFilter = ((System.Windows.Controls.MenuItem)(target));
            
            #line 1996 "..\..\MainWindow.xaml"
            this.Filter_ContextMenu_RemoveSelectedRegFilter.Click += new System.Windows.RoutedEventHandler(this.MenuItem_RemoveRegFilters_Click);
            
            #line default
            #line hidden
            return;
            case 151:
            this.Tab_File_Open = ((System.Windows.Controls.TabItem)(target));
            return;
            case 152:
            this.Main_TopRow = ((System.Windows.Controls.Grid)(target));
            return;
            case 153:
            this.SelectToOpen_Label = ((System.Windows.Controls.Label)(target));
            return;
            case 154:
            this.TB_PackageName = ((System.Windows.Controls.TextBox)(target));
            return;
            case 155:
            this.But_OpenEdit = ((System.Windows.Controls.Button)(target));
            
            #line 2034 "..\..\MainWindow.xaml"
            this.But_OpenEdit.Click += new System.Windows.RoutedEventHandler(this.But_OpenEdit_Click);
            
            #line default
            #line hidden
            return;
            case 156:
            this.Label_Progress_Read = ((System.Windows.Controls.Label)(target));
            return;
            case 157:
            this.Progress_Read = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 158:
            this.Text_Progress_Read = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 159:
            this.LastExtractProgressDetail = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 160:
            this.Label_Progress_Analyze = ((System.Windows.Controls.Label)(target));
            return;
            case 161:
            this.Progress_Analyze = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 162:
            this.Text_Progress_Analyze = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 163:
            this.LastAnalyzeProgressDetail = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 164:
            this.Label_Progress_Display = ((System.Windows.Controls.Label)(target));
            return;
            case 165:
            this.Progress_Display = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 166:
            this.Text_Progress_Display = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 167:
            this.LastDisplayProgressDetail = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 168:
            this.BundleSelectionGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 169:
            this.BundleSelectionLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 170:
            this.BundleListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 172:
            this.FinalOpenInformation = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 173:
            this.Tab_File_Save = ((System.Windows.Controls.TabItem)(target));
            return;
            case 174:
            this.Tab_File_Save_Grid = ((System.Windows.Controls.Grid)(target));
            return;
            case 175:
            this.Label_SelectFileAndSave = ((System.Windows.Controls.Label)(target));
            return;
            case 176:
            this.StackPanel_SelectFileAndSave = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 177:
            this.Grid_SelectFileAndSave = ((System.Windows.Controls.Grid)(target));
            return;
            case 178:
            this.ButtonSaveMsix = ((System.Windows.Controls.Button)(target));
            
            #line 2147 "..\..\MainWindow.xaml"
            this.ButtonSaveMsix.Click += new System.Windows.RoutedEventHandler(this.But_SaveMsix_Click);
            
            #line default
            #line hidden
            return;
            case 179:
            this.ButtonSaveCim = ((System.Windows.Controls.Button)(target));
            return;
            case 180:
            this.ButtonCompareManifests = ((System.Windows.Controls.Button)(target));
            
            #line 2160 "..\..\MainWindow.xaml"
            this.ButtonCompareManifests.Click += new System.Windows.RoutedEventHandler(this.But_Save_CompareManifests);
            
            #line default
            #line hidden
            return;
            case 181:
            this.ButtonValidateUpdatedManifest = ((System.Windows.Controls.Button)(target));
            
            #line 2163 "..\..\MainWindow.xaml"
            this.ButtonValidateUpdatedManifest.Click += new System.Windows.RoutedEventHandler(this.But_Save_ValidateManifest);
            
            #line default
            #line hidden
            return;
            case 182:
            this.ButtonCompareJsons = ((System.Windows.Controls.Button)(target));
            
            #line 2166 "..\..\MainWindow.xaml"
            this.ButtonCompareJsons.Click += new System.Windows.RoutedEventHandler(this.But_Save_CompareJsons);
            
            #line default
            #line hidden
            return;
            case 183:
            this.Informative_ForSave = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 184:
            this.Label_Progress_SaveFile = ((System.Windows.Controls.Label)(target));
            return;
            case 185:
            this.Progress_SaveFile = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 186:
            this.Text_Progress_SaveFile = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 187:
            this.Text_Progress_SaveStage = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 188:
            this.ScrollView_Savings_Text = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 189:
            this.Savings_Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 190:
            this.ClearUI_Button = ((System.Windows.Controls.Button)(target));
            
            #line 2238 "..\..\MainWindow.xaml"
            this.ClearUI_Button.Click += new System.Windows.RoutedEventHandler(this.But_ClearTemp_Click);
            
            #line default
            #line hidden
            return;
            case 191:
            this.ClearUI_Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 192:
            this.Tab_File_Convert = ((System.Windows.Controls.TabItem)(target));
            return;
            case 193:
            this.Tab_File_Convert_Grid = ((System.Windows.Controls.Grid)(target));
            return;
            case 194:
            this.Label_SelectConvert = ((System.Windows.Controls.Label)(target));
            return;
            case 195:
            this.TB_CnvPackageName = ((System.Windows.Controls.TextBox)(target));
            return;
            case 196:
            this.But_CnvBrowse = ((System.Windows.Controls.Button)(target));
            
            #line 2297 "..\..\MainWindow.xaml"
            this.But_CnvBrowse.Click += new System.Windows.RoutedEventHandler(this.But_CnvBrowse_Click);
            
            #line default
            #line hidden
            return;
            case 197:
            this.ButtonConvertVHD = ((System.Windows.Controls.Button)(target));
            
            #line 2300 "..\..\MainWindow.xaml"
            this.ButtonConvertVHD.Click += new System.Windows.RoutedEventHandler(this.But_ConvertVHD_Click);
            
            #line default
            #line hidden
            return;
            case 198:
            this.ButtonConvertVHDX = ((System.Windows.Controls.Button)(target));
            
            #line 2303 "..\..\MainWindow.xaml"
            this.ButtonConvertVHDX.Click += new System.Windows.RoutedEventHandler(this.But_ConvertVHDX_Click);
            
            #line default
            #line hidden
            return;
            case 199:
            this.ButtonConvertCIM = ((System.Windows.Controls.Button)(target));
            
            #line 2307 "..\..\MainWindow.xaml"
            this.ButtonConvertCIM.Click += new System.Windows.RoutedEventHandler(this.But_ConvertCIM_Click);
            
            #line default
            #line hidden
            return;
            case 200:
            this.Label_Progress_ConvertFile = ((System.Windows.Controls.Label)(target));
            return;
            case 201:
            this.Progress_ConvertFile = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 202:
            this.Text_Progress_ConvertFile = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 203:
            this.Text_Progress_ConvertStage = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 204:
            this.ScrollView_Conversion_Text = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 205:
            this.Conversion_Warning_Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 206:
            this.Conversion_Text1 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 207:
            this.Conversion_Text2 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 208:
            this.Conversion_Text3 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 209:
            this.Tab_File_NewVersion = ((System.Windows.Controls.TabItem)(target));
            return;
            case 210:
            this.Tab_File_NewVersion_Grid = ((System.Windows.Controls.Grid)(target));
            return;
            case 211:
            this.ZalsaTia_Current_Version_String = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 212:
            this.ZalsaTia_Current_Site_Link = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 213:
            
            #line 2449 "..\..\MainWindow.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).Click += new System.Windows.RoutedEventHandler(this.NewVersion_VisitSite_Click);
            
            #line default
            #line hidden
            return;
            case 214:
            this.ZalsaTia_Latest_Version_String = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 215:
            this.ZalsaTia_Latest_Download_Link = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 216:
            
            #line 2461 "..\..\MainWindow.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).Click += new System.Windows.RoutedEventHandler(this.NewVersion_Download_Click);
            
            #line default
            #line hidden
            return;
            case 217:
            this.ZalsaTia_Version_Footer = ((System.Windows.Controls.Label)(target));
            return;
            case 218:
            this.Tab_File_NewVersion_SeePartner_Grid = ((System.Windows.Controls.Grid)(target));
            return;
            case 219:
            this.ZalsaTia_Current_Version_String2 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 220:
            this.ZalsaTia_Latest_Version_String2 = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 221:
            this.Tab_AnalyzedIssues = ((System.Windows.Controls.TabItem)(target));
            return;
            case 222:
            this.Grid_AnalyzedIssuesMain = ((System.Windows.Controls.Grid)(target));
            return;
            case 223:
            this.Grid_AnalyzedIssues_Top = ((System.Windows.Controls.Grid)(target));
            return;
            case 224:
            this.Label_Fixable = ((System.Windows.Controls.Label)(target));
            return;
            case 225:
            this.Progress_Analyze2 = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 226:
            this.Progress_Analyze2Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 227:
            this.ReRun_AnalyzedIssues_Button = ((System.Windows.Controls.Button)(target));
            
            #line 2512 "..\..\MainWindow.xaml"
            this.ReRun_AnalyzedIssues_Button.Click += new System.Windows.RoutedEventHandler(this.ReRunAnalysis_Click);
            
            #line default
            #line hidden
            return;
            case 228:
            this.Label_HaveSeenAnalysisHelp = ((System.Windows.Controls.Label)(target));
            return;
            case 229:
            this.AnalyzedIssues_Info = ((System.Windows.Controls.Button)(target));
            
            #line 2521 "..\..\MainWindow.xaml"
            this.AnalyzedIssues_Info.Click += new System.Windows.RoutedEventHandler(this.AnalyzedIssues_Info_Click);
            
            #line default
            #line hidden
            return;
            case 230:
            this.Analysis_Info_Icon = ((System.Windows.Controls.Image)(target));
            return;
            case 231:
            this.AnalyzedIssuesHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 232:
            this.TabProperties = ((System.Windows.Controls.TabItem)(target));
            return;
            case 233:
            this.Grid_TabProperties_Main = ((System.Windows.Controls.Grid)(target));
            return;
            case 234:
            this.Grid_TabProperties_TopRow = ((System.Windows.Controls.Grid)(target));
            return;
            case 235:
            this.Label_Properties_Info = ((System.Windows.Controls.Label)(target));
            return;
            case 236:
            this.Properties_Info = ((System.Windows.Controls.Button)(target));
            
            #line 2549 "..\..\MainWindow.xaml"
            this.Properties_Info.Click += new System.Windows.RoutedEventHandler(this.Properties_Info_Click);
            
            #line default
            #line hidden
            return;
            case 237:
            this.PropertiesInfoButtonContent = ((System.Windows.Controls.Image)(target));
            return;
            case 238:
            this.ScrollViewer_TabProperties = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 239:
            this.Label_PackageIdentity = ((System.Windows.Controls.Label)(target));
            return;
            case 240:
            this.DisplayIdentity_PackageName = ((System.Windows.Controls.TextBox)(target));
            
            #line 2563 "..\..\MainWindow.xaml"
            this.DisplayIdentity_PackageName.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayIdentity_PackageName_TextChanged);
            
            #line default
            #line hidden
            return;
            case 241:
            this.DisplayIdentity_PackageArchitecture = ((System.Windows.Controls.TextBox)(target));
            
            #line 2580 "..\..\MainWindow.xaml"
            this.DisplayIdentity_PackageArchitecture.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayIdentity_PackageArchitecture_TextChanged);
            
            #line default
            #line hidden
            return;
            case 242:
            this.Label_Package_Version = ((System.Windows.Controls.Label)(target));
            return;
            case 243:
            this.DisplayIdentity_PackageVersion = ((System.Windows.Controls.TextBox)(target));
            
            #line 2593 "..\..\MainWindow.xaml"
            this.DisplayIdentity_PackageVersion.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayIdentity_PackageVersion_TextChanged);
            
            #line default
            #line hidden
            return;
            case 244:
            this.DisplayIdentity_PackagePublisher = ((System.Windows.Controls.TextBox)(target));
            
            #line 2611 "..\..\MainWindow.xaml"
            this.DisplayIdentity_PackagePublisher.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayIdentity_PackagePublisher_TextChanged);
            
            #line default
            #line hidden
            return;
            case 245:
            this.Label_FromCert = ((System.Windows.Controls.Button)(target));
            
            #line 2614 "..\..\MainWindow.xaml"
            this.Label_FromCert.Click += new System.Windows.RoutedEventHandler(this.Button_FromCertClick);
            
            #line default
            #line hidden
            return;
            case 246:
            this.Label_PackageResourceId = ((System.Windows.Controls.Label)(target));
            return;
            case 247:
            this.DisplayIdentity_PackageResourceId = ((System.Windows.Controls.TextBox)(target));
            
            #line 2627 "..\..\MainWindow.xaml"
            this.DisplayIdentity_PackageResourceId.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayIdentity_PackageResourceId_TextChanged);
            
            #line default
            #line hidden
            return;
            case 248:
            this.Label_PackagePropertiesFromManifest = ((System.Windows.Controls.Label)(target));
            return;
            case 249:
            this.Label_PackageDescription = ((System.Windows.Controls.Label)(target));
            return;
            case 250:
            this.DisplayProperty_PackageDescription = ((System.Windows.Controls.TextBox)(target));
            
            #line 2649 "..\..\MainWindow.xaml"
            this.DisplayProperty_PackageDescription.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayProperty_PackageDescription_TextChanged);
            
            #line default
            #line hidden
            return;
            case 251:
            this.Label_Package_DisplayName = ((System.Windows.Controls.Label)(target));
            return;
            case 252:
            this.DisplayProperty_PackageDisplayName = ((System.Windows.Controls.TextBox)(target));
            
            #line 2667 "..\..\MainWindow.xaml"
            this.DisplayProperty_PackageDisplayName.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayProperty_PackageDisplayName_TextChanged);
            
            #line default
            #line hidden
            return;
            case 253:
            this.Label_Publisher_DisplayName = ((System.Windows.Controls.Label)(target));
            return;
            case 254:
            this.DisplayProperty_PublisherDisplayName = ((System.Windows.Controls.TextBox)(target));
            
            #line 2685 "..\..\MainWindow.xaml"
            this.DisplayProperty_PublisherDisplayName.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayProperty_PublisherDisplayName_TextChanged);
            
            #line default
            #line hidden
            return;
            case 255:
            this.Label_Optional_Properties = ((System.Windows.Controls.Label)(target));
            return;
            case 256:
            this.Grid_Optional_Properties = ((System.Windows.Controls.Grid)(target));
            return;
            case 257:
            this.DisplayProperty_PackageIsFramework = ((System.Windows.Controls.CheckBox)(target));
            
            #line 2700 "..\..\MainWindow.xaml"
            this.DisplayProperty_PackageIsFramework.Click += new System.Windows.RoutedEventHandler(this.DisplayProperty_PackageIsFramework_Checked);
            
            #line default
            #line hidden
            return;
            case 258:
            this.DisplayProperty_PackageIsModificationPackage = ((System.Windows.Controls.CheckBox)(target));
            
            #line 2704 "..\..\MainWindow.xaml"
            this.DisplayProperty_PackageIsModificationPackage.Click += new System.Windows.RoutedEventHandler(this.DisplayProperty_PackageIsModificationPackage_Checked);
            
            #line default
            #line hidden
            return;
            case 259:
            this.DisplayProperty_AllowExecution = ((System.Windows.Controls.CheckBox)(target));
            
            #line 2711 "..\..\MainWindow.xaml"
            this.DisplayProperty_AllowExecution.Click += new System.Windows.RoutedEventHandler(this.DisplayProperty_AllowExecution_Checked);
            
            #line default
            #line hidden
            return;
            case 260:
            this.DisplayProperty_FileVirtualization = ((System.Windows.Controls.CheckBox)(target));
            
            #line 2715 "..\..\MainWindow.xaml"
            this.DisplayProperty_FileVirtualization.Click += new System.Windows.RoutedEventHandler(this.DisplayProperty_FileVirtualization_Checked);
            
            #line default
            #line hidden
            return;
            case 261:
            this.DisplayProperty_RegistryVirtualization = ((System.Windows.Controls.CheckBox)(target));
            
            #line 2719 "..\..\MainWindow.xaml"
            this.DisplayProperty_RegistryVirtualization.Click += new System.Windows.RoutedEventHandler(this.DisplayProperty_RegistryVirtualization_Checked);
            
            #line default
            #line hidden
            return;
            case 262:
            this.DisplayProperty_AllowExternalContent = ((System.Windows.Controls.CheckBox)(target));
            
            #line 2727 "..\..\MainWindow.xaml"
            this.DisplayProperty_AllowExternalContent.Click += new System.Windows.RoutedEventHandler(this.DisplayProperty_AllowExternalContent_Checked);
            
            #line default
            #line hidden
            return;
            case 263:
            this.DisplayProperty_PackageIntegrityContentEnforcement = ((System.Windows.Controls.CheckBox)(target));
            
            #line 2792 "..\..\MainWindow.xaml"
            this.DisplayProperty_PackageIntegrityContentEnforcement.Click += new System.Windows.RoutedEventHandler(this.DisplayProperty_PackageIntegrityContentEnforcement_Click);
            
            #line default
            #line hidden
            return;
            case 264:
            this.Label_DependencyBlankLine = ((System.Windows.Controls.Label)(target));
            return;
            case 265:
            this.Label_DependencyVersions = ((System.Windows.Controls.Label)(target));
            return;
            case 266:
            this.Grid_DependencyVersion = ((System.Windows.Controls.Grid)(target));
            return;
            case 267:
            this.Label_MinimumVersion = ((System.Windows.Controls.Label)(target));
            return;
            case 268:
            this.DisplayDependency_MinVersion = ((System.Windows.Controls.TextBox)(target));
            
            #line 2915 "..\..\MainWindow.xaml"
            this.DisplayDependency_MinVersion.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayDependency_MinVersion_TextChanged);
            
            #line default
            #line hidden
            return;
            case 269:
            this.Label_MaxVersionTested = ((System.Windows.Controls.Label)(target));
            return;
            case 270:
            this.DisplayDependency_MaxTestedVersion = ((System.Windows.Controls.TextBox)(target));
            
            #line 2931 "..\..\MainWindow.xaml"
            this.DisplayDependency_MaxTestedVersion.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayDependency_MaxTestedVersion_TextChanged);
            
            #line default
            #line hidden
            return;
            case 271:
            this.Label_BlankLine13 = ((System.Windows.Controls.Label)(target));
            return;
            case 272:
            this.Label_Branding = ((System.Windows.Controls.Label)(target));
            return;
            case 273:
            this.Property_AddBranding = ((System.Windows.Controls.CheckBox)(target));
            
            #line 2946 "..\..\MainWindow.xaml"
            this.Property_AddBranding.Click += new System.Windows.RoutedEventHandler(this.Property_AddBranding_Click);
            
            #line default
            #line hidden
            return;
            case 274:
            this.Label_BlankLine15 = ((System.Windows.Controls.Label)(target));
            return;
            case 275:
            this.Label_SupportedUsers = ((System.Windows.Controls.Label)(target));
            return;
            case 276:
            this.DisplayProperty_SupportedUsers = ((System.Windows.Controls.TextBox)(target));
            
            #line 2987 "..\..\MainWindow.xaml"
            this.DisplayProperty_SupportedUsers.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayProperty_SupportedUsers_TextChanged);
            
            #line default
            #line hidden
            return;
            case 277:
            this.Label_BlankLine17 = ((System.Windows.Controls.Label)(target));
            return;
            case 278:
            this.TabCapsDecs = ((System.Windows.Controls.TabItem)(target));
            
            #line 3029 "..\..\MainWindow.xaml"
            this.TabCapsDecs.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabCapsDecs_Selected));
            
            #line default
            #line hidden
            return;
            case 279:
            this.Grid_TabCapsDecsMain = ((System.Windows.Controls.Grid)(target));
            return;
            case 280:
            this.Grid_CapsDecsTopRow = ((System.Windows.Controls.Grid)(target));
            return;
            case 281:
            this.Label_CapsDecsInformation = ((System.Windows.Controls.Label)(target));
            return;
            case 282:
            this.CapsDecs_Info = ((System.Windows.Controls.Button)(target));
            
            #line 3051 "..\..\MainWindow.xaml"
            this.CapsDecs_Info.Click += new System.Windows.RoutedEventHandler(this.CapsDecs_Info_Click);
            
            #line default
            #line hidden
            return;
            case 283:
            this.CapsDecs_ButtonImage = ((System.Windows.Controls.Image)(target));
            return;
            case 284:
            this.TabControl_CapsDecs = ((System.Windows.Controls.TabControl)(target));
            return;
            case 285:
            this.SubTab_Capabilities = ((System.Windows.Controls.TabItem)(target));
            return;
            case 286:
            this.Capabilities_ScrollViewer = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 287:
            this.CapabilitiesHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 288:
            this.TabFiles = ((System.Windows.Controls.TabItem)(target));
            
            #line 3081 "..\..\MainWindow.xaml"
            this.TabFiles.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabFiles_Selected));
            
            #line default
            #line hidden
            return;
            case 289:
            this.Grid_TabFilesMain = ((System.Windows.Controls.Grid)(target));
            return;
            case 290:
            this.Grid_TabFilesRow1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 291:
            this.Label_FileInPackage = ((System.Windows.Controls.Label)(target));
            return;
            case 292:
            this.CFiles_Info = ((System.Windows.Controls.Button)(target));
            
            #line 3115 "..\..\MainWindow.xaml"
            this.CFiles_Info.Click += new System.Windows.RoutedEventHandler(this.CFiles_Info_Click);
            
            #line default
            #line hidden
            return;
            case 293:
            this.CFiles_InfoButtonImage = ((System.Windows.Controls.Image)(target));
            return;
            case 294:
            this.FilesHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 295:
            this.TabRegistry = ((System.Windows.Controls.TabItem)(target));
            
            #line 3148 "..\..\MainWindow.xaml"
            this.TabRegistry.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabRegistry_Selected));
            
            #line default
            #line hidden
            return;
            case 296:
            this.Grid_TabRegistryMain = ((System.Windows.Controls.Grid)(target));
            return;
            case 297:
            this.Grid_TabRegistryRow1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 298:
            this.Label_RegistryInfo = ((System.Windows.Controls.Label)(target));
            return;
            case 299:
            this.Registry_Info = ((System.Windows.Controls.Button)(target));
            
            #line 3182 "..\..\MainWindow.xaml"
            this.Registry_Info.Click += new System.Windows.RoutedEventHandler(this.Registry_Info_Click);
            
            #line default
            #line hidden
            return;
            case 300:
            this.RegistryInfo_ButtonImage = ((System.Windows.Controls.Image)(target));
            return;
            case 301:
            this.ScrollViewer_TabRegistryRow2 = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 302:
            this.RegistryHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 303:
            this.TabAssets = ((System.Windows.Controls.TabItem)(target));
            return;
            case 304:
            this.Grid_TabAssetsMain = ((System.Windows.Controls.Grid)(target));
            return;
            case 305:
            this.Grid_TabAssetsRow1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 306:
            this.Label_Assets = ((System.Windows.Controls.Label)(target));
            return;
            case 307:
            this.Assets_Info = ((System.Windows.Controls.Button)(target));
            
            #line 3253 "..\..\MainWindow.xaml"
            this.Assets_Info.Click += new System.Windows.RoutedEventHandler(this.Assets_Info_Click);
            
            #line default
            #line hidden
            return;
            case 308:
            this.Assets_Info_ButtonImage = ((System.Windows.Controls.Image)(target));
            return;
            case 309:
            this.TabControl_TabAssets = ((System.Windows.Controls.TabControl)(target));
            return;
            case 310:
            this.SubTab_Applications_Manifest = ((System.Windows.Controls.TabItem)(target));
            return;
            case 311:
            this.ScrollViewer_SubTab_Logos = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 312:
            this.LV_AssetLogoGroup = ((System.Windows.Controls.ListView)(target));
            return;
            case 313:
            this.GV_AssetsLogos = ((System.Windows.Controls.GridView)(target));
            return;
            case 314:
            this.AssetsLogos_ColumnDetails = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 315:
            this.AssetsLogos_ColumnPackage = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 316:
            this.AssetsLogos_ColumnActions = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 318:
            this.SubTab_Applications_Apps = ((System.Windows.Controls.TabItem)(target));
            return;
            case 319:
            this.ScrollViewer_SubTab_Starts = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 320:
            this.LV_AssetAppGroup = ((System.Windows.Controls.ListView)(target));
            return;
            case 321:
            this.GridView_AssetsStartsApp = ((System.Windows.Controls.GridView)(target));
            return;
            case 322:
            this.AssetsStarts_ColumnFolderApp = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 323:
            this.AssetsStarts_ColumnVisual = ((System.Windows.Controls.GridViewColumn)(target));
            return;
            case 324:
            this.SubTab_Applications_Badges = ((System.Windows.Controls.TabItem)(target));
            return;
            case 325:
            this.ScrollViewer_SubTab_Badges = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 326:
            this.LV_AssetBadgeGroup = ((System.Windows.Controls.ListView)(target));
            return;
            case 327:
            this.SubTab_Application_Splashes = ((System.Windows.Controls.TabItem)(target));
            return;
            case 328:
            this.ScrollViewer_SubTab_Splashes = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 329:
            this.LV_AssetSplashGroup = ((System.Windows.Controls.ListView)(target));
            return;
            case 330:
            this.GridView_AssetsSplashes = ((System.Windows.Controls.GridView)(target));
            return;
            case 331:
            this.TabApplications = ((System.Windows.Controls.TabItem)(target));
            
            #line 3700 "..\..\MainWindow.xaml"
            this.TabApplications.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabApplications_Selected));
            
            #line default
            #line hidden
            return;
            case 332:
            this.TabApplications_MainGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 333:
            this.Grid_TabApplications_Row1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 334:
            this.Label_TabApps_InfoButton = ((System.Windows.Controls.Label)(target));
            return;
            case 335:
            this.ApplicationsSP_Analyze3 = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 336:
            this.Progress_Analyze3 = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 337:
            this.Progress_Analyze3Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 338:
            this.Applications_Info = ((System.Windows.Controls.Button)(target));
            
            #line 3746 "..\..\MainWindow.xaml"
            this.Applications_Info.Click += new System.Windows.RoutedEventHandler(this.Applications_Info_Click);
            
            #line default
            #line hidden
            return;
            case 339:
            this.Image_TabApplications_InfoButton = ((System.Windows.Controls.Image)(target));
            return;
            case 340:
            this.ApplicationsHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 341:
            this.TabEntryPoints = ((System.Windows.Controls.TabItem)(target));
            
            #line 3783 "..\..\MainWindow.xaml"
            this.TabEntryPoints.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabEntryPoints_Selected));
            
            #line default
            #line hidden
            return;
            case 342:
            this.TabEntryPoints_MainGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 343:
            this.Grid_EntryPoints_Row1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 344:
            this.Label_TabEntryPoints = ((System.Windows.Controls.Label)(target));
            return;
            case 345:
            this.EntryPoints_Info = ((System.Windows.Controls.Button)(target));
            
            #line 3809 "..\..\MainWindow.xaml"
            this.EntryPoints_Info.Click += new System.Windows.RoutedEventHandler(this.EntryPoints_Info_Click);
            
            #line default
            #line hidden
            return;
            case 346:
            this.Image_EntryPoints_InfoButton = ((System.Windows.Controls.Image)(target));
            return;
            case 347:
            this.TabEntryPoints_TabControl = ((System.Windows.Controls.TabControl)(target));
            return;
            case 348:
            this.SubTab_EntryPoints_Exe = ((System.Windows.Controls.TabItem)(target));
            
            #line 3828 "..\..\MainWindow.xaml"
            this.SubTab_EntryPoints_Exe.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabEntryPoints_Exe_Selected));
            
            #line default
            #line hidden
            return;
            case 349:
            this.EntryPointsExeHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 350:
            this.SubTab_EntryPoints_Shell = ((System.Windows.Controls.TabItem)(target));
            
            #line 3919 "..\..\MainWindow.xaml"
            this.SubTab_EntryPoints_Shell.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabEntryPoints_Shell_Selected));
            
            #line default
            #line hidden
            return;
            case 351:
            this.EntryPointsShellHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 352:
            this.SubTab_EntryPoints_Dll = ((System.Windows.Controls.TabItem)(target));
            
            #line 4022 "..\..\MainWindow.xaml"
            this.SubTab_EntryPoints_Dll.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabEntryPoints_Dll_Selected));
            
            #line default
            #line hidden
            return;
            case 353:
            this.SV_SubTab_EntryPoints_Dll = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 354:
            this.EntryPointsDllHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 355:
            this.SubTab_EntryPoints_Protocol = ((System.Windows.Controls.TabItem)(target));
            
            #line 4125 "..\..\MainWindow.xaml"
            this.SubTab_EntryPoints_Protocol.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabEntryPoints_Protocol_Selected));
            
            #line default
            #line hidden
            return;
            case 356:
            this.SV_SubTab_EntryPoints_Protocol = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 357:
            this.EntryPointsProtocolHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 358:
            this.SubTab_EntryPoints_Service = ((System.Windows.Controls.TabItem)(target));
            
            #line 4206 "..\..\MainWindow.xaml"
            this.SubTab_EntryPoints_Service.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabEntryPoints_Service_Selected));
            
            #line default
            #line hidden
            return;
            case 359:
            this.SV_SubTab_EntryPoints_Service = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 360:
            this.EntryPointsServiceHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 361:
            this.SubTab_EntryPoints_ComClasses = ((System.Windows.Controls.TabItem)(target));
            
            #line 4363 "..\..\MainWindow.xaml"
            this.SubTab_EntryPoints_ComClasses.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabEntryPoints_ComClasses_Selected));
            
            #line default
            #line hidden
            return;
            case 362:
            this.SV_SubTab_EntryPoints_ComClasses = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 363:
            this.EntryPointsComClassesHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 364:
            this.SubTab_EntryPoints_ControlPanelApplet = ((System.Windows.Controls.TabItem)(target));
            
            #line 4470 "..\..\MainWindow.xaml"
            this.SubTab_EntryPoints_ControlPanelApplet.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabEntryPoints_ControlPanelApplet_Selected));
            
            #line default
            #line hidden
            return;
            case 365:
            this.EntryPointControlPanelAppletHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 366:
            this.SubTab_EntryPoints_Firewall = ((System.Windows.Controls.TabItem)(target));
            
            #line 4536 "..\..\MainWindow.xaml"
            this.SubTab_EntryPoints_Firewall.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabEntryPoints_Firewall_Selected));
            
            #line default
            #line hidden
            return;
            case 367:
            this.SV_SubTab_EntryPoints_Firewall = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 368:
            this.EntryPointsFirewallHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 369:
            this.SubTab_EntryPoints_Etw = ((System.Windows.Controls.TabItem)(target));
            
            #line 4612 "..\..\MainWindow.xaml"
            this.SubTab_EntryPoints_Etw.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabEntryPoints_Etw_Selected));
            
            #line default
            #line hidden
            return;
            case 370:
            this.SV_SubTab_EntryPoints_Etw = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 371:
            this.EntryPointsEtwHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 372:
            this.TabAnalyzedExes = ((System.Windows.Controls.TabItem)(target));
            
            #line 4677 "..\..\MainWindow.xaml"
            this.TabAnalyzedExes.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabAnalyzedExes_Selected));
            
            #line default
            #line hidden
            return;
            case 373:
            this.Grid_TabAnalyzedExes_MainGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 374:
            this.Grid_AnalyzedExes_Row1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 375:
            this.Label_ExesInfo = ((System.Windows.Controls.Label)(target));
            return;
            case 376:
            this.Exes_Info = ((System.Windows.Controls.Button)(target));
            
            #line 4703 "..\..\MainWindow.xaml"
            this.Exes_Info.Click += new System.Windows.RoutedEventHandler(this.Exes_Info_Click);
            
            #line default
            #line hidden
            return;
            case 377:
            this.Image_ExesInfo_ButtonImage = ((System.Windows.Controls.Image)(target));
            return;
            case 378:
            this.AnalyzedExesHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 379:
            this.TabAnalyzedDlls = ((System.Windows.Controls.TabItem)(target));
            
            #line 4776 "..\..\MainWindow.xaml"
            this.TabAnalyzedDlls.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabAnalyzedDlls_Selected));
            
            #line default
            #line hidden
            return;
            case 380:
            this.Grid_TabAnalyzedDlls_MainGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 381:
            this.Grid_AnalyzedDlls_Row1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 382:
            this.Label_DllsInfo = ((System.Windows.Controls.Label)(target));
            return;
            case 383:
            this.Dlls_Info = ((System.Windows.Controls.Button)(target));
            
            #line 4802 "..\..\MainWindow.xaml"
            this.Dlls_Info.Click += new System.Windows.RoutedEventHandler(this.Dlls_Info_Click);
            
            #line default
            #line hidden
            return;
            case 384:
            this.Image_DllsInfo_ButtonImage = ((System.Windows.Controls.Image)(target));
            return;
            case 385:
            this.AnalyzedDllsHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 386:
            this.TabAnalyzedDependencies = ((System.Windows.Controls.TabItem)(target));
            
            #line 4875 "..\..\MainWindow.xaml"
            this.TabAnalyzedDependencies.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabAnalyzedDependencies_Selected));
            
            #line default
            #line hidden
            return;
            case 387:
            this.Grid_TabAnalyzedDependencies_MainGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 388:
            this.Grid_AnalyzedVCRuntimes_Row1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 389:
            this.Label_VCRuntimesInfo = ((System.Windows.Controls.Label)(target));
            return;
            case 390:
            this.VCRuntimes_Info = ((System.Windows.Controls.Button)(target));
            
            #line 4901 "..\..\MainWindow.xaml"
            this.VCRuntimes_Info.Click += new System.Windows.RoutedEventHandler(this.VCRuntimes_Info_Click);
            
            #line default
            #line hidden
            return;
            case 391:
            this.Image_VCRuntimesInfo_ButtonImage = ((System.Windows.Controls.Image)(target));
            return;
            case 392:
            this.TabAnalyzedDependencies_TabControl = ((System.Windows.Controls.TabControl)(target));
            return;
            case 393:
            this.SubTab_Dep_VCRuntimes = ((System.Windows.Controls.TabItem)(target));
            return;
            case 394:
            this.AnalyzedVCRuntimesHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 395:
            this.SubTab_Dep_AppInstaller = ((System.Windows.Controls.TabItem)(target));
            return;
            case 396:
            this.AnalyzedAppInstallerHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 397:
            this.SubTab_Dep_PackagedDependencies = ((System.Windows.Controls.TabItem)(target));
            return;
            case 398:
            this.AnalyzedPackagedDependenciesHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 399:
            this.SubTab_Dep_OtherDependencies = ((System.Windows.Controls.TabItem)(target));
            return;
            case 400:
            this.AnalyzedOtherDependenciesHolder = ((System.Windows.Controls.Grid)(target));
            return;
            case 401:
            this.TabPsf = ((System.Windows.Controls.TabItem)(target));
            return;
            case 402:
            this.TabPsf_MainGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 403:
            this.Grid_TabPsf_Row1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 404:
            this.Label_TabPsf_Info = ((System.Windows.Controls.Label)(target));
            return;
            case 405:
            this.Psf_InfoButton = ((System.Windows.Controls.Button)(target));
            
            #line 4977 "..\..\MainWindow.xaml"
            this.Psf_InfoButton.Click += new System.Windows.RoutedEventHandler(this.Psf_InfoButton_Click);
            
            #line default
            #line hidden
            return;
            case 406:
            this.Image_TabPsfInfoButton = ((System.Windows.Controls.Image)(target));
            return;
            case 407:
            this.TabPsf_TabControl = ((System.Windows.Controls.TabControl)(target));
            return;
            case 408:
            this.SubTab_Psf_Json = ((System.Windows.Controls.TabItem)(target));
            return;
            case 409:
            this.Warning_TabPsfJson_NeedsSave = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 410:
            this.UndoJsonEdits = ((System.Windows.Controls.Button)(target));
            
            #line 5082 "..\..\MainWindow.xaml"
            this.UndoJsonEdits.Click += new System.Windows.RoutedEventHandler(this.UndoJsonEdits_Click);
            
            #line default
            #line hidden
            return;
            case 411:
            this.SaveJsonEdits = ((System.Windows.Controls.Button)(target));
            
            #line 5085 "..\..\MainWindow.xaml"
            this.SaveJsonEdits.Click += new System.Windows.RoutedEventHandler(this.SaveJsonEdits_Click);
            
            #line default
            #line hidden
            return;
            case 412:
            this.SVSubTab_Psf_Json = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 413:
            this.JsonDisplay = ((System.Windows.Controls.TextBox)(target));
            
            #line 5100 "..\..\MainWindow.xaml"
            this.JsonDisplay.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.JsonDisplay_TextChanged);
            
            #line default
            #line hidden
            return;
            case 414:
            this.TabManifest = ((System.Windows.Controls.TabItem)(target));
            
            #line 5131 "..\..\MainWindow.xaml"
            this.TabManifest.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabManifest_Selected));
            
            #line default
            #line hidden
            return;
            case 415:
            this.TabManifest_MainGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 416:
            this.Grid_TabManifest_Row1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 417:
            this.Label_TabManifest_Info = ((System.Windows.Controls.Label)(target));
            return;
            case 418:
            this.ManifestFindResults = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 419:
            this.ManifestFindInput = ((System.Windows.Controls.TextBox)(target));
            
            #line 5171 "..\..\MainWindow.xaml"
            this.ManifestFindInput.KeyUp += new System.Windows.Input.KeyEventHandler(this.ManifestFindInput_KeyUp);
            
            #line default
            #line hidden
            return;
            case 420:
            this.ManifestFindButton = ((System.Windows.Controls.Button)(target));
            
            #line 5174 "..\..\MainWindow.xaml"
            this.ManifestFindButton.Click += new System.Windows.RoutedEventHandler(this.ManifestFindButton_Click);
            
            #line default
            #line hidden
            return;
            case 421:
            this.Manifest_InfoButton = ((System.Windows.Controls.Button)(target));
            
            #line 5180 "..\..\MainWindow.xaml"
            this.Manifest_InfoButton.Click += new System.Windows.RoutedEventHandler(this.Manifest_InfoButton_Click);
            
            #line default
            #line hidden
            return;
            case 422:
            this.Image_Manifest_InfoButton = ((System.Windows.Controls.Image)(target));
            return;
            case 423:
            this.TabManifest_EditLine = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 424:
            this.Warning_TabManifest_NeedsSave = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 425:
            this.UndoManifestEdits = ((System.Windows.Controls.Button)(target));
            
            #line 5212 "..\..\MainWindow.xaml"
            this.UndoManifestEdits.Click += new System.Windows.RoutedEventHandler(this.UndoManifestEdits_Click);
            
            #line default
            #line hidden
            return;
            case 426:
            this.ValidateSaveManifestEdits = ((System.Windows.Controls.Button)(target));
            
            #line 5215 "..\..\MainWindow.xaml"
            this.ValidateSaveManifestEdits.Click += new System.Windows.RoutedEventHandler(this.SaveManifestEdits_Click);
            
            #line default
            #line hidden
            return;
            case 427:
            this.SV_TabManifest_Row2 = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 428:
            this.DisplayedManifest = ((System.Windows.Controls.TextBox)(target));
            
            #line 5232 "..\..\MainWindow.xaml"
            this.DisplayedManifest.AddHandler(System.Windows.Input.Keyboard.KeyUpEvent, new System.Windows.Input.KeyEventHandler(this.DisplayManifest_KeyUp));
            
            #line default
            #line hidden
            
            #line 5246 "..\..\MainWindow.xaml"
            this.DisplayedManifest.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayedManifest_TextChanged);
            
            #line default
            #line hidden
            
            #line 5260 "..\..\MainWindow.xaml"
            this.DisplayedManifest.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(this.DisplayManifest_MouseDown);
            
            #line default
            #line hidden
            return;
            case 429:
            this.TabBundleManifest = ((System.Windows.Controls.TabItem)(target));
            
            #line 5289 "..\..\MainWindow.xaml"
            this.TabBundleManifest.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new System.Windows.RoutedEventHandler(this.TabBundleManifest_Selected));
            
            #line default
            #line hidden
            return;
            case 430:
            this.TabBundleManifest_MainGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 431:
            this.Grid_TabBundleManifest_Row1 = ((System.Windows.Controls.Grid)(target));
            return;
            case 432:
            this.Label_TabBundleManifest_Info = ((System.Windows.Controls.Label)(target));
            return;
            case 433:
            this.BundleManifestFindResults = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 434:
            this.BundleManifestFindInput = ((System.Windows.Controls.TextBox)(target));
            
            #line 5329 "..\..\MainWindow.xaml"
            this.BundleManifestFindInput.KeyUp += new System.Windows.Input.KeyEventHandler(this.BundleManifestFindInput_KeyUp);
            
            #line default
            #line hidden
            return;
            case 435:
            this.BundleManifestFindButton = ((System.Windows.Controls.Button)(target));
            
            #line 5332 "..\..\MainWindow.xaml"
            this.BundleManifestFindButton.Click += new System.Windows.RoutedEventHandler(this.BundleManifestFindButton_Click);
            
            #line default
            #line hidden
            return;
            case 436:
            this.BundleManifest_InfoButton = ((System.Windows.Controls.Button)(target));
            
            #line 5338 "..\..\MainWindow.xaml"
            this.BundleManifest_InfoButton.Click += new System.Windows.RoutedEventHandler(this.BundleManifest_InfoButton_Click);
            
            #line default
            #line hidden
            return;
            case 437:
            this.Image_BundleManifest_InfoButton = ((System.Windows.Controls.Image)(target));
            return;
            case 438:
            this.TabBundleManifest_EditLine = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 439:
            this.Warning_TabBundleManifest_NeedsSave = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 440:
            this.UndoBundleManifestEdits = ((System.Windows.Controls.Button)(target));
            
            #line 5370 "..\..\MainWindow.xaml"
            this.UndoBundleManifestEdits.Click += new System.Windows.RoutedEventHandler(this.UndoBundleManifestEdits_Click);
            
            #line default
            #line hidden
            return;
            case 441:
            this.ValidateSaveBundleManifestEdits = ((System.Windows.Controls.Button)(target));
            
            #line 5373 "..\..\MainWindow.xaml"
            this.ValidateSaveBundleManifestEdits.Click += new System.Windows.RoutedEventHandler(this.SaveBundleManifestEdits_Click);
            
            #line default
            #line hidden
            return;
            case 442:
            this.SV_TabBundleManifest_Row2 = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 443:
            this.DisplayedBundleManifest = ((System.Windows.Controls.TextBox)(target));
            
            #line 5390 "..\..\MainWindow.xaml"
            this.DisplayedBundleManifest.AddHandler(System.Windows.Input.Keyboard.KeyUpEvent, new System.Windows.Input.KeyEventHandler(this.DisplayBundleManifest_KeyUp));
            
            #line default
            #line hidden
            
            #line 5404 "..\..\MainWindow.xaml"
            this.DisplayedBundleManifest.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.DisplayedBundleManifest_TextChanged);
            
            #line default
            #line hidden
            
            #line 5417 "..\..\MainWindow.xaml"
            this.DisplayedBundleManifest.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(this.DisplayBundleManifest_MouseDown);
            
            #line default
            #line hidden
            return;
            case 444:
            this.Main_BottomRow = ((System.Windows.Controls.Grid)(target));
            return;
            case 445:
            this.Border_Main_BottomRow = ((System.Windows.Controls.Border)(target));
            return;
            case 446:
            this.SP_Main_BottomRow = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 447:
            this.TitleStatus = ((System.Windows.Controls.Label)(target));
            return;
            case 448:
            this.MainWindowStateReporting = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore CS1591
