/*
 * Builds the PSF editor window in code and keeps the working PSF configuration in _LocalConfig in
 * step with its controls. For each fixup, InitializeComponent adds a toggle checkbox followed by a
 * gray bordered panel that starts hidden. The toggle's Checked and Unchecked handlers show or hide
 * that panel, enable, disable or clear dependent controls, and write the matching flag into
 * _LocalConfig. While _ApplyAll is true, most handlers return at once. Apply converts each
 * application under the parent's first tree node and then gives the parent a deep copy of
 * _LocalConfig, while the script Generate buttons reload the package and reopen the editor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for PsfEditor
    /// </summary>
    public partial class PsfEditor : Window
    {
        internal static readonly string[] PSFJARVIS_ALL_ARCH = new string[] { "arm64", "arm", "x64", "MSBuild", "x86" };
        /// <summary>
        /// While true, the checkbox, browse and text handlers in this file return before touching
        /// _LocalConfig or any visibility, so setting controls in code does not write back into the
        /// configuration. UsePsfFtaCom_Checked is the one that still acts in that state, replacing
        /// the FTA COM description with a hint. The Generate buttons and MfrOverrideTypeChanged do
        /// not check this flag.
        /// </summary>
        internal bool _ApplyAll = false;
        internal bool _IgnoreSelectionChanged = false;

        /// <summary>
        /// Control references assigned by InitializeComponent. Most Inject or Use toggles are
        /// paired with a Config border that their handlers show or hide, and the remaining controls
        /// sit inside those borders.
        /// </summary>
        internal Label WizTitle;
        internal CheckBox UsePsfDebugBuild;
        internal CheckBox PsfLaunch;
        internal Border PsfLaunchConfig;
        internal CheckBox FixupIcon;
        internal CheckBox ForceCWD;
        internal CheckBox LauncherWaitForDebug;
        internal CheckBox RT_PreventMultipleInstances;
        internal CheckBox UseNativeLaunch;
        internal CheckBox RT_ExcludeConsoleApps;
        internal CheckBox RT_TerminateChildren;
        internal CheckBox UseVFSRef;
        internal CheckBox ApplyAllBitness;
        internal CheckBox InjectScripts;
        internal Border ScriptsConfig;
        internal Grid ScriptsConfigGrid;
        internal CheckBox StopOnScriptError;
        internal CheckBox ExecuteScriptByPassMode;
        internal CheckBox Check_StartScript;
        internal Button Generate_StartScript;
        internal Grid Grid_StartScript;
        internal TextBox ScriptPath_StartScript;
        internal TextBox ScriptArguments_StartScript;
        internal CheckBox RunOnce_StartScript;
        internal CheckBox ShowWindow_StartScript;
        internal CheckBox RunInVirtualEnvironment_StartScript;
        internal CheckBox Wait_StartScript;
        internal TextBox Timeout_StartScript;
        internal CheckBox Check_EndScript;
        internal Button Generate_EndScript;
        internal Grid Grid_EndScript;
        internal TextBox ScriptPath_EndScript;
        internal TextBox ScriptArguments_EndScript;
        internal CheckBox RunOnce_EndScript;
        internal CheckBox ShowWindow_EndScript;
        internal CheckBox RunInVirtualEnvironment_EndScript;
        internal CheckBox InjectPsfFtaCom;
        internal Border PsfFtaComConfig;
        internal TextBlock FtaCom_TextDescription;
        internal CheckBox InjectTrace;
        internal Border TraceConfig;
        internal Grid TraceGrid;
        internal CheckBox UseEventLog;
        internal CheckBox InjectMonitor;
        internal CheckBox Wait4Debugger;
        internal TextBlock MonitorReminder;
        internal CheckBox InjectFileRedirection;
        internal Border FRFConfig;
        internal Grid FrfGrid;
        internal CheckBox FRF_IsGeneral;
        internal CheckBox FRF_IsStdFileTypeExclusion;
        internal CheckBox FRF_IsStdFolderExclusion;
        internal CheckBox FRF_IsAllKnownFolders;
        internal CheckBox FRF_IsAppDataRoaming;
        internal CheckBox FRF_IsAppDataLocal;
        internal CheckBox FRF_IsReadOnly;
        internal Label FRF_Label_base;
        internal TextBox FRF_base;
        internal Label FRF_Label_pattern;
        internal TextBox FRF_pattern;
        internal Label FRF_Label_redirectTargetBase;
        internal TextBox FRF_redirectTargetBase;
        internal CheckBox InjectMFR;
        internal Border MFRConfig;
        internal Grid MfrGrid;
        internal ComboBox MfrIlvAwareComboBox;
        internal ComboBox OverrideCOWComboBox;
        internal ListBox OverrideLocalListBox;
        internal ListBox OverrideTraditionalListBox;
        internal CheckBox InjectDynamicLibrary;
        internal Border DynamicLibraryConfig;
        internal CheckBox InjectRegLegacy;
        internal Border RegLegacyConfig;
        internal ZalsaTia.UserControls.UCForRegLegacy UC_RegLegacyConfigInstance;
        internal CheckBox InjectEnvVar;
        internal Border EnvVarConfig;
        internal CheckBox EnvVar_IsReadOnly;
        internal CheckBox InjectWaitForDebugger;
        internal Border WaitForDebuggerConfig;
        internal TextBlock WFD_TextDescription;
        internal ProgressBar PsfProgress;

        /// <summary>
        /// Creates every control, wires its handlers and stacks the sections in main in display
        /// order: debug build, launcher, scripts, FTA COM, trace, monitor, file redirection, MFR,
        /// dynamic library, registry legacy, environment variables, then wait for debugger.
        /// Handlers are attached before any IsChecked is set, so later code that sets a box raises
        /// them. The bottom bar is docked into root before the ScrollViewer is added, so the
        /// ScrollViewer, as the DockPanel's last child, fills the rest and the Apply button stays
        /// visible while main scrolls.
        /// </summary>
        private void InitializeComponent()
        {
            Width = 900;
            Height = 800;

            StackPanel main = new StackPanel { Margin = new Thickness(8) };

            WizTitle = new Label { FontSize = 18, FontWeight = FontWeights.Bold };
            main.Children.Add(WizTitle);

            UsePsfDebugBuild = NewCheckBox("Use PSF debug build");
            UsePsfDebugBuild.Checked += UsePsfDebugBuild_Checked;
            UsePsfDebugBuild.Unchecked += UsePsfDebugBuild_Checked;
            main.Children.Add(UsePsfDebugBuild);

            // Launcher
            PsfLaunch = NewCheckBox("Use PSF launcher");
            PsfLaunch.Checked += UsePsfLaunch_Checked;
            PsfLaunch.Unchecked += UsePsfLaunch_Unchecked;
            main.Children.Add(PsfLaunch);

            FixupIcon = NewCheckBox("Fix up icon");
            ForceCWD = NewCheckBox("Force current working directory");
            LauncherWaitForDebug = NewCheckBox("Wait for debugger");
            LauncherWaitForDebug.Checked += LauncherWaitForDebug_Checked;
            LauncherWaitForDebug.Unchecked += LauncherWaitForDebug_Unchecked;
            RT_PreventMultipleInstances = NewCheckBox("Prevent multiple instances");
            RT_PreventMultipleInstances.Checked += LauncherPreventMultipleInstances_Checked;
            RT_PreventMultipleInstances.Unchecked += LauncherPreventMultipleInstances_Unchecked;
            UseNativeLaunch = NewCheckBox("Use native launch");
            UseNativeLaunch.Checked += UseNativeLaunch_Checked;
            UseNativeLaunch.Unchecked += UseNativeLaunch_Unchecked;
            RT_ExcludeConsoleApps = NewCheckBox("Exclude console apps");
            RT_TerminateChildren = NewCheckBox("Terminate children");
            RT_TerminateChildren.Checked += LauncherTerminateChildren_Checked;
            RT_TerminateChildren.Unchecked += LauncherTerminateChildren_Unchecked;
            UseVFSRef = NewCheckBox("Use VFS relative working directory");
            UseVFSRef.Checked += UseVFSRef_Checked;
            UseVFSRef.Unchecked += UseVFSRef_Unchecked;
            ApplyAllBitness = NewCheckBox("Apply to all bitness");
            ApplyAllBitness.Checked += ApplyAllBitness_Checked;
            ApplyAllBitness.Unchecked += ApplyAllBitness_Unchecked;

            PsfLaunchConfig = NewConfigBorder(NewStackGrid(FixupIcon, ForceCWD, LauncherWaitForDebug, RT_PreventMultipleInstances,
                UseNativeLaunch, RT_ExcludeConsoleApps, RT_TerminateChildren, UseVFSRef, ApplyAllBitness));
            main.Children.Add(PsfLaunchConfig);

            // Scripts
            InjectScripts = NewCheckBox("Use scripts");
            InjectScripts.Checked += InjectScripts_Checked;
            InjectScripts.Unchecked += InjectScripts_Unchecked;
            main.Children.Add(InjectScripts);

            StopOnScriptError = NewCheckBox("Stop on script error");
            ExecuteScriptByPassMode = NewCheckBox("Execute scripts in bypass mode");

            Check_StartScript = NewCheckBox("Start script");
            Check_StartScript.Checked += Check_StartScript_Checked;
            Check_StartScript.Unchecked += Check_StartScript_Unchecked;
            Generate_StartScript = new Button { Content = "Generate template", Margin = new Thickness(4), Padding = new Thickness(6, 1, 6, 1) };
            Generate_StartScript.Click += Generate_StartScript_Click;

            ScriptPath_StartScript = new TextBox();
            Button browseStart = new Button { Content = "...", Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(6, 0, 6, 0) };
            browseStart.Click += Browse_StartScriptFile_Click;
            ScriptArguments_StartScript = new TextBox();
            RunOnce_StartScript = NewCheckBox("Run once");
            ShowWindow_StartScript = NewCheckBox("Show window");
            RunInVirtualEnvironment_StartScript = NewCheckBox("Run in virtual environment");
            Wait_StartScript = NewCheckBox("Wait for script to complete");
            Timeout_StartScript = new TextBox();
            Grid_StartScript = NewStackGrid(
                NewFieldRow(new Label { Content = "Script path:" }, ScriptPath_StartScript, browseStart),
                NewFieldRow(new Label { Content = "Script arguments:" }, ScriptArguments_StartScript, null),
                RunOnce_StartScript,
                ShowWindow_StartScript,
                RunInVirtualEnvironment_StartScript,
                Wait_StartScript,
                NewFieldRow(new Label { Content = "Timeout:" }, Timeout_StartScript, null));
            Grid_StartScript.Margin = new Thickness(20, 0, 4, 4);
            Grid_StartScript.Visibility = Visibility.Hidden;

            Check_EndScript = NewCheckBox("End script");
            Check_EndScript.Checked += Check_EndScript_Checked;
            Check_EndScript.Unchecked += Check_EndScript_Unchecked;
            Generate_EndScript = new Button { Content = "Generate template", Margin = new Thickness(4), Padding = new Thickness(6, 1, 6, 1) };
            Generate_EndScript.Click += Generate_EndScript_Click;

            ScriptPath_EndScript = new TextBox();
            Button browseEnd = new Button { Content = "...", Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(6, 0, 6, 0) };
            browseEnd.Click += Browse_EndScriptFile_Click;
            ScriptArguments_EndScript = new TextBox();
            RunOnce_EndScript = NewCheckBox("Run once");
            ShowWindow_EndScript = NewCheckBox("Show window");
            RunInVirtualEnvironment_EndScript = NewCheckBox("Run in virtual environment");
            Grid_EndScript = NewStackGrid(
                NewFieldRow(new Label { Content = "Script path:" }, ScriptPath_EndScript, browseEnd),
                NewFieldRow(new Label { Content = "Script arguments:" }, ScriptArguments_EndScript, null),
                RunOnce_EndScript,
                ShowWindow_EndScript,
                RunInVirtualEnvironment_EndScript);
            Grid_EndScript.Margin = new Thickness(20, 0, 4, 4);
            Grid_EndScript.Visibility = Visibility.Hidden;

            StackPanel startRow = new StackPanel { Orientation = Orientation.Horizontal };
            startRow.Children.Add(Check_StartScript);
            startRow.Children.Add(Generate_StartScript);
            StackPanel endRow = new StackPanel { Orientation = Orientation.Horizontal };
            endRow.Children.Add(Check_EndScript);
            endRow.Children.Add(Generate_EndScript);

            ScriptsConfigGrid = NewStackGrid(StopOnScriptError, ExecuteScriptByPassMode, startRow, Grid_StartScript, endRow, Grid_EndScript);
            ScriptsConfig = NewConfigBorder(ScriptsConfigGrid);
            main.Children.Add(ScriptsConfig);

            // FTA COM
            InjectPsfFtaCom = NewCheckBox("Use FTA COM fixup");
            InjectPsfFtaCom.Checked += UsePsfFtaCom_Checked;
            InjectPsfFtaCom.Unchecked += UsePsfFtaCom_Unchecked;
            main.Children.Add(InjectPsfFtaCom);

            FtaCom_TextDescription = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
            PsfFtaComConfig = NewConfigBorder(FtaCom_TextDescription);
            main.Children.Add(PsfFtaComConfig);

            // Trace
            InjectTrace = NewCheckBox("Use trace fixup");
            InjectTrace.Checked += InjectTrace_Checked;
            InjectTrace.Unchecked += InjectTrace_Unchecked;
            main.Children.Add(InjectTrace);

            UseEventLog = NewCheckBox("Use event log");
            TraceGrid = NewStackGrid(UseEventLog);
            TraceConfig = NewConfigBorder(TraceGrid);
            main.Children.Add(TraceConfig);

            // Monitor
            InjectMonitor = NewCheckBox("Use process monitor");
            InjectMonitor.Checked += InjectMonitor_Checked;
            InjectMonitor.Unchecked += InjectMonitor_Unchecked;
            main.Children.Add(InjectMonitor);

            Wait4Debugger = NewCheckBox("Wait for debugger");
            Wait4Debugger.Margin = new Thickness(24, 2, 4, 2);
            Wait4Debugger.Checked += Wait4Debugger_Checked;
            Wait4Debugger.Unchecked += Wait4Debugger_Unchecked;
            main.Children.Add(Wait4Debugger);

            MonitorReminder = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(24, 2, 4, 6) };
            main.Children.Add(MonitorReminder);

            // File redirection
            InjectFileRedirection = NewCheckBox("Use file redirection fixup");
            InjectFileRedirection.Checked += InjectFileRedirection_Checked;
            InjectFileRedirection.Unchecked += InjectFileRedirection_Unchecked;
            main.Children.Add(InjectFileRedirection);

            FRF_IsGeneral = NewCheckBox("General");
            FRF_IsStdFileTypeExclusion = NewCheckBox("Standard file type exclusions");
            FRF_IsStdFolderExclusion = NewCheckBox("Standard folder exclusions");
            FRF_IsAllKnownFolders = NewCheckBox("All known folders");
            FRF_IsAllKnownFolders.Checked += FRF_IsAllKnownFolders_Checked;
            FRF_IsAllKnownFolders.Unchecked += FRF_IsAllKnownFolders_Unchecked;
            FRF_IsAppDataRoaming = NewCheckBox("AppData roaming");
            FRF_IsAppDataLocal = NewCheckBox("AppData local");
            FRF_IsReadOnly = NewCheckBox("Read only");
            FRF_Label_base = new Label { Content = "Base:" };
            FRF_base = new TextBox();
            FRF_Label_pattern = new Label { Content = "Pattern:" };
            FRF_pattern = new TextBox();
            FRF_pattern.TextChanged += FRF_pattern_TextChanged;
            FRF_Label_redirectTargetBase = new Label { Content = "Redirect target base:" };
            FRF_redirectTargetBase = new TextBox();

            FrfGrid = NewStackGrid(FRF_IsGeneral, FRF_IsStdFileTypeExclusion, FRF_IsStdFolderExclusion, FRF_IsAllKnownFolders,
                FRF_IsAppDataRoaming, FRF_IsAppDataLocal, FRF_IsReadOnly,
                NewFieldRow(FRF_Label_base, FRF_base, null),
                NewFieldRow(FRF_Label_pattern, FRF_pattern, null),
                NewFieldRow(FRF_Label_redirectTargetBase, FRF_redirectTargetBase, null));
            FRFConfig = NewConfigBorder(FrfGrid);
            main.Children.Add(FRFConfig);

            // MFR
            InjectMFR = NewCheckBox("Use MFR fixup");
            InjectMFR.Checked += InjectMFR_Checked;
            InjectMFR.Unchecked += InjectMFR_Unchecked;
            main.Children.Add(InjectMFR);

            MfrIlvAwareComboBox = new ComboBox();
            OverrideCOWComboBox = new ComboBox();
            OverrideLocalListBox = new ListBox { Height = 100 };
            OverrideTraditionalListBox = new ListBox { Height = 100 };
            MfrGrid = NewStackGrid(
                NewFieldRow(new Label { Content = "ILV aware:" }, MfrIlvAwareComboBox, null),
                NewFieldRow(new Label { Content = "Override COW:" }, OverrideCOWComboBox, null),
                NewFieldRow(new Label { Content = "Local:" }, OverrideLocalListBox, null),
                NewFieldRow(new Label { Content = "Traditional:" }, OverrideTraditionalListBox, null));
            MFRConfig = NewConfigBorder(MfrGrid);
            main.Children.Add(MFRConfig);

            // Dynamic library
            InjectDynamicLibrary = NewCheckBox("Use dynamic library fixup");
            InjectDynamicLibrary.Checked += InjectDynamicLibrary_Checked;
            InjectDynamicLibrary.Unchecked += InjectDynamicLibrary_Unchecked;
            main.Children.Add(InjectDynamicLibrary);

            DynamicLibraryConfig = NewConfigBorder(null);
            main.Children.Add(DynamicLibraryConfig);

            // Registry legacy
            InjectRegLegacy = NewCheckBox("Use registry legacy fixups");
            InjectRegLegacy.Checked += InjectRegLegacy_Checked;
            InjectRegLegacy.Unchecked += InjectRegLegacy_Unchecked;
            main.Children.Add(InjectRegLegacy);

            UC_RegLegacyConfigInstance = new ZalsaTia.UserControls.UCForRegLegacy();
            RegLegacyConfig = NewConfigBorder(UC_RegLegacyConfigInstance);
            RegLegacyConfig.SizeChanged += RegLegacyConfig_SizeChanged;
            main.Children.Add(RegLegacyConfig);

            // Environment variables
            InjectEnvVar = NewCheckBox("Use environment variable fixup");
            InjectEnvVar.Checked += InjectEnvVar_Checked;
            InjectEnvVar.Unchecked += InjectEnvVar_Unchecked;
            main.Children.Add(InjectEnvVar);

            EnvVar_IsReadOnly = NewCheckBox("Read only");
            EnvVarConfig = NewConfigBorder(EnvVar_IsReadOnly);
            main.Children.Add(EnvVarConfig);

            // Wait for debugger
            InjectWaitForDebugger = NewCheckBox("Use wait for debugger fixup");
            InjectWaitForDebugger.Checked += InjectWaitForDebugger_Checked;
            InjectWaitForDebugger.Unchecked += InjectWaitForDebugger_Unchecked;
            main.Children.Add(InjectWaitForDebugger);

            WFD_TextDescription = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
            WaitForDebuggerConfig = NewConfigBorder(WFD_TextDescription);
            main.Children.Add(WaitForDebuggerConfig);

            // Apply
            Button applyButton = new Button { Content = "Apply", Margin = new Thickness(4), Padding = new Thickness(12, 2, 12, 2) };
            applyButton.Click += Button_Click_Apply;
            PsfProgress = new ProgressBar { Height = 16, Margin = new Thickness(4) };

            DockPanel bottom = new DockPanel { Margin = new Thickness(8, 0, 8, 8) };
            DockPanel.SetDock(applyButton, Dock.Left);
            bottom.Children.Add(applyButton);
            bottom.Children.Add(PsfProgress);

            DockPanel root = new DockPanel();
            DockPanel.SetDock(bottom, Dock.Bottom);
            root.Children.Add(bottom);
            root.Children.Add(new ScrollViewer { Content = main, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = root;
        }

        private static CheckBox NewCheckBox(string content)
        {
            return new CheckBox { Content = content, Margin = new Thickness(4, 2, 4, 2) };
        }

        /// <summary>
        /// Frames one fixup's settings with a 20-unit left indent under its toggle. It starts
        /// Hidden rather than Collapsed, so the frame keeps its layout space while hidden. A null
        /// child, as used for the dynamic library section, gives an empty frame.
        /// </summary>
        private static Border NewConfigBorder(UIElement child)
        {
            return new Border
            {
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1),
                Margin = new Thickness(20, 2, 4, 6),
                Padding = new Thickness(4),
                Visibility = Visibility.Hidden,
                Child = child
            };
        }

        /// <summary>
        /// Lays the given elements out top to bottom, one auto-sized row per element in argument
        /// order; with three children the rows are 0, 1 and 2.
        /// </summary>
        private static Grid NewStackGrid(params UIElement[] children)
        {
            Grid grid = new Grid();
            foreach (UIElement child in children)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // After the row is added, the row count equals the new row's index plus one, so
                // count minus one places this child on that row.
                Grid.SetRow(child, grid.RowDefinitions.Count - 1);
                grid.Children.Add(child);
            }
            return grid;
        }

        /// <summary>
        /// Builds one labeled field line: the label is docked left, the optional button is docked
        /// right, and the field fills whatever width is left.
        /// </summary>
        private static DockPanel NewFieldRow(Label label, UIElement field, Button button)
        {
            DockPanel row = new DockPanel { Margin = new Thickness(2) };
            // A shared minimum label width lines the fields up across rows, as long as the label
            // text fits in 140 units.
            label.MinWidth = 140;
            DockPanel.SetDock(label, Dock.Left);
            row.Children.Add(label);
            if (button != null)
            {
                DockPanel.SetDock(button, Dock.Right);
                row.Children.Add(button);
            }
            // The field must be added last, because a DockPanel stretches its last child over the
            // remaining space; adding the button afterwards would make the button fill instead.
            row.Children.Add(field);
            return row;
        }

        /// <summary>
        /// Converts the PSF files of each application under the parent's first tree node, advancing
        /// the progress bar per application. It then stores the editor's configuration on the
        /// parent and tells the user that the package still has to be saved.
        /// </summary>
        private void Button_Click_Apply(object sender, RoutedEventArgs e)
        {
            // The count is the child count of the first top-level tree item when that item is a
            // TreeViewItem, otherwise 0. With 0 the loop is skipped, but the configuration is
            // still copied below.
            uint appCount = TheParent._AppTree.Items[0] is TreeViewItem ? (uint)((TreeViewItem)TheParent._AppTree.Items[0]).Items.Count : 0;
            uint appUpdate = 0;
            
            PsfProgress.Maximum = appCount;
            PsfProgress.Value = appUpdate;
            
            if (appCount > 0)
            {        
                foreach(IMSIXApp app in ((TreeViewItem)TheParent._AppTree.Items[0]).Items)
                {
                    // Only children flagged as applications are converted and counted, so with 5
                    // children of which 4 are applications the bar ends at 4 of 5.
                    if (app.IsApplication)
                    {
                        app.ConvertPsfFiles(TheParent);
                        PsfProgress.Value = ++appUpdate;
                    }
                }
            }
            // A deep copy rather than the same object, so further edits in this editor do not
            // change the parent's stored configuration.
            TheParent._PkgPsf = _LocalConfig.DeepCopy();
            MessageBox.Show("You Must Still Save The Package at Exit.", "PSF Tool Prepared", MessageBoxButton.OK, MessageBoxImage.Information);

        }

        /// <summary>
        /// Attached to both Checked and Unchecked. It reads IsChecked to set or clear
        /// UsePsfDebugBuild, so an indeterminate state counts as unchecked.
        /// </summary>
        private void UsePsfDebugBuild_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
            {
                return;
            }
            else if (UsePsfDebugBuild.IsChecked == true)
            {
                _LocalConfig.UsePsfDebugBuild = true;
            }
            else
            {
                _LocalConfig.UsePsfDebugBuild = false;
            }

        }

        /// <summary>
        /// Turning the launcher on shows its panel, sets UsePsfLaunch, clears LauncherIsSpecial and
        /// re-enables the debug build and native launch boxes. Native launch is forced unchecked,
        /// which runs its Unchecked handler if it was checked.
        /// </summary>
        private void UsePsfLaunch_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
            {
                return;
            }
            else 
            {
                PsfLaunchConfig.Visibility = Visibility.Visible;
                _LocalConfig.Launch.UsePsfLaunch = true;
                _LocalConfig.LauncherIsSpecial = false;
                UsePsfDebugBuild.IsEnabled = true;
                UseNativeLaunch.IsEnabled = true;
                UseNativeLaunch.IsChecked = false;
            }

        }

        /// <summary>
        /// Turning the launcher off hides its panel and unchecks and disables the debug build and
        /// native launch boxes, so neither option can be turned on without the launcher.
        /// </summary>
        private void UsePsfLaunch_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
            {
                return;
            }
            else
            {
                PsfLaunchConfig.Visibility = Visibility.Hidden;
                _LocalConfig.Launch.UsePsfLaunch = false;
                UsePsfDebugBuild.IsEnabled = false;
                // Unchecking raises UsePsfDebugBuild_Checked, which also writes false; the next
                // line sets the flag directly so it is cleared even when the box was already
                // unchecked and no event fires.
                UsePsfDebugBuild.IsChecked = false;
                _LocalConfig.UsePsfDebugBuild = false;
                UseNativeLaunch.IsEnabled = false;
                UseNativeLaunch.IsChecked = false;
            }
        }

        /// <summary>
        /// This handler and the launcher handlers after it each copy one checkbox state into the
        /// matching Launch flag and do nothing else.
        /// </summary>
        private void LauncherWaitForDebug_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            _LocalConfig.Launch.WaitForDebugger = true;
        }

        private void LauncherWaitForDebug_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            _LocalConfig.Launch.WaitForDebugger = false;

        }

        private void LauncherPreventMultipleInstances_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            _LocalConfig.Launch.PreventMultipleInstances = true;
        }

        private void LauncherPreventMultipleInstances_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            _LocalConfig.Launch.PreventMultipleInstances = false;
        }

        private void LauncherTerminateChildren_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            _LocalConfig.Launch.TerminateChildren = true;
        }

        private void LauncherTerminateChildren_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            _LocalConfig.Launch.TerminateChildren = false;
        }

        /// <summary>
        /// Choosing a VFS-relative working directory sets the root-relative mode and makes ForceCWD
        /// checked and disabled, so it cannot be cleared while this mode is on.
        /// </summary>
        private void UseVFSRef_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            _LocalConfig.Launch.IfRelativeWorkDirectory = PsfLauncherRealtive.RootRelative;
            // ForceCWD has no handler attached in InitializeComponent, so these lines change only
            // the control, not _LocalConfig.
            ForceCWD.IsChecked = true;
            ForceCWD.IsEnabled = false;

        }

        private void UseVFSRef_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            // Returning to the default mode unchecks ForceCWD even if it was checked before the
            // VFS option was chosen, then lets the user change it again.
            _LocalConfig.Launch.IfRelativeWorkDirectory = PsfLauncherRealtive.DefaultPfRelative;
            ForceCWD.IsChecked = false;
            ForceCWD.IsEnabled = true;
        }

        /// <summary>
        /// Shows the scripts panel and sets UsingScripting; the start and end script settings
        /// inside keep their own state.
        /// </summary>
        private void InjectScripts_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            ScriptsConfig.Visibility = Visibility.Visible;
            _LocalConfig.Launch.UsingScripting = true;
        }

        private void InjectScripts_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            ScriptsConfig.Visibility = Visibility.Hidden;
            _LocalConfig.Launch.UsingScripting = false;
        }

        /// <summary>
        /// In _ApplyAll mode this only swaps the description for a hint to replicate the setting to
        /// other apps, and leaves the panel and flag as they are. Otherwise it shows the panel,
        /// sets UsingFtaCom and explains that each executable using it needs its instance GUID in
        /// the launch array.
        /// </summary>
        private void UsePsfFtaCom_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
            {
                FtaCom_TextDescription.Text = "FTA Com was selected in at least one app.  Use the tree button to replicate this setting to all the other apps if it is proper.";
                return;
            }

            PsfFtaComConfig.Visibility = Visibility.Visible;
            _LocalConfig.PsfFtaCom.UsingFtaCom = true;
            FtaCom_TextDescription.Text = "FTA Com expects each and every exe that uses it to have the correct instance GUID among the launch array by index.  " +
                "The process of finding these GUIDS is as simple as choosing the files that use it using the tree button at the left below."; 

        }

        private void UsePsfFtaCom_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            PsfFtaComConfig.Visibility = Visibility.Hidden;
            _LocalConfig.PsfFtaCom.UsingFtaCom = false;
        }

        /// <summary>
        /// Shows the trace panel and sets IsUsingTrace. UseEventLog inside that panel is enabled
        /// and disabled by the dynamic library handlers, not here.
        /// </summary>
        private void InjectTrace_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            TraceConfig.Visibility = Visibility.Visible;
            _LocalConfig.Trace.IsUsingTrace = true;
        }

        private void InjectTrace_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            TraceConfig.Visibility = Visibility.Hidden;
            _LocalConfig.Trace.IsUsingTrace = false;
        }

        /// <summary>
        /// The monitor has no panel; turning it on only enables Wait4Debugger and sets
        /// IsUsingMonitor.
        /// </summary>
        private void InjectMonitor_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
            {
                return;
            }
            else  
            {
                Wait4Debugger.IsEnabled = true;
                _LocalConfig.ProcessMonitor.IsUsingMonitor = true;
            }
        }

        private void InjectMonitor_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
            {
                return;
            }
            else
            {
                // Unchecking Wait4Debugger raises Wait4Debugger_Unchecked, which clears
                // ProcessMonitor.Wait4Debbugger, so a checked wait is removed from the
                // configuration along with the monitor.
                Wait4Debugger.IsEnabled = false;
                Wait4Debugger.IsChecked = false;
                _LocalConfig.ProcessMonitor.IsUsingMonitor = false;
            }
        }

        /// <summary>
        /// Sets the reminder text and the wait flag. The reminder is not cleared on uncheck, so it
        /// stays once shown.
        /// </summary>
        private void Wait4Debugger_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
            {
                return;
            }
            else
            {
                MonitorReminder.Text = "Wait for debugger is selected on at least one app.  Use the tree button to replicate this setting to all the other apps if it is proper.";
                _LocalConfig.ProcessMonitor.Wait4Debbugger = true;
            }
        }

        private void Wait4Debugger_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            _LocalConfig.ProcessMonitor.Wait4Debbugger = false;
        }

        /// <summary>
        /// Shows the start script fields, sets HasStartScript and enables its four option boxes;
        /// the path, arguments and timeout boxes are left enabled.
        /// </summary>
        private void Check_StartScript_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            Grid_StartScript.Visibility = Visibility.Visible;
            _LocalConfig.Start.HasStartScript = true;
            RunInVirtualEnvironment_StartScript.IsEnabled = true;
            RunOnce_StartScript.IsEnabled = true;
            ShowWindow_StartScript.IsEnabled = true;
            Wait_StartScript.IsEnabled = true;
        }

        private void Check_StartScript_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            // Hiding also unchecks and disables the four options. Those boxes have no handlers, so
            // only the controls change, and the path, arguments and timeout text stays.
            Grid_StartScript.Visibility = Visibility.Hidden;
            _LocalConfig.Start.HasStartScript = false;
            RunInVirtualEnvironment_StartScript.IsEnabled = false;
            RunInVirtualEnvironment_StartScript.IsChecked = false;
            RunOnce_StartScript.IsEnabled = false;
            RunOnce_StartScript.IsChecked = false;
            ShowWindow_StartScript.IsEnabled = false;
            ShowWindow_StartScript.IsChecked = false;
            Wait_StartScript.IsEnabled = false;
            Wait_StartScript.IsChecked = false;
        }

        /// <summary>
        /// Mirrors the start script handler for the end script, which has three options and no wait
        /// or timeout fields.
        /// </summary>
        private void Check_EndScript_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            Grid_EndScript.Visibility = Visibility.Visible;
            _LocalConfig.End.HasEndScript = true;
            RunInVirtualEnvironment_EndScript.IsEnabled = true;
            RunOnce_EndScript.IsEnabled = true;
            ShowWindow_EndScript.IsEnabled = true;
        }

        private void Check_EndScript_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            Grid_EndScript.Visibility = Visibility.Hidden;
            _LocalConfig.End.HasEndScript = false;
            RunInVirtualEnvironment_EndScript.IsEnabled = false;
            RunInVirtualEnvironment_EndScript.IsChecked = false;
            RunOnce_EndScript.IsEnabled = false;
            RunOnce_EndScript.IsChecked = false;
            ShowWindow_EndScript.IsEnabled = false;
            ShowWindow_EndScript.IsChecked = false;
        }

        /// <summary>
        /// Resolves the start script path against the package root. Path.Combine returns the text
        /// unchanged when it is an absolute path, and returns the root itself when the text is
        /// empty.
        /// </summary>
        private void Browse_StartScriptFile_Click(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            string test = Path.Combine(TheParent._CurrentPackage.Root, ScriptPath_StartScript.Text);
            StaticClass.ShowFileBrowserWorkaround(test);
        }

        private void Browse_EndScriptFile_Click(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            string test = Path.Combine(TheParent._CurrentPackage.Root, ScriptPath_EndScript.Text); 
            StaticClass.ShowFileBrowserWorkaround(test);
        }

        /// <summary>
        /// Writes a start script template, reloads the package and replaces this editor with a new
        /// one built from the reloaded package.
        /// </summary>
        private void Generate_StartScript_Click(object sender, RoutedEventArgs e)
        {

            // Asks before overwriting only when the combined path names an existing file. An empty
            // path combines to the package root, which is a directory, so File.Exists is false and
            // no prompt appears.
            if (File.Exists(Path.Combine(TheParent._CurrentPackage.Root, ScriptPath_StartScript.Text)))
            {
                MessageBoxResult mbResult = MessageBox.Show("The script path appears to already be filled out and this operation might overite an existing file.  Continue?",
                    "ZalsaTia Confirmation Required", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                if (mbResult != MessageBoxResult.OK)
                {
                    return;
                }

            }

            GenerateStartScriptTemplate();
            // A reload failure is reported but not rethrown, so the editor is still reopened
            // afterwards.
            try
            {
                TheParent.LoadPackage();
            }
            catch
            {
                MessageBoxResult m = MessageBox.Show("Exception while comprehensively reloading package.  Please write down any error, then click Ok; however ZalsaTia will likely exit and the application will probably crash.", "ZalsaTia + DradeTia Caution");
            }

            // The new editor is built before this one closes and is then shown modally, so this
            // handler does not return until the new editor closes.
            PsfEditor selfClose = new PsfEditor(TheParent._CurrentPackage, this.TheParent._Argument);
            this.Close();
            selfClose.ShowDialog();
        }

        /// <summary>
        /// Same sequence as the start script button, using the end script path and template.
        /// </summary>
        private void Generate_EndScript_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(Path.Combine(TheParent._CurrentPackage.Root, ScriptPath_EndScript.Text)))
            {
                MessageBoxResult mbResult = MessageBox.Show("The script path appears to already be filled out and this operation might overite an existing file.  Continue?",
                    "ZalsaTia Confirmation Required", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                if (mbResult != MessageBoxResult.OK)
                {
                    return;
                }

            }

            GenerateEndScriptTemplate();
            try
            {
                TheParent.LoadPackage();
            }
            catch
            {
                MessageBoxResult m = MessageBox.Show("Exception while comprehensively reloading package.  Please write down any error, then click Ok; however ZalsaTia will likely exit and the application will probably crash.", "ZalsaTia + DradeTia Caution");
            }

            PsfEditor selfClose = new PsfEditor(TheParent._CurrentPackage, this.TheParent._Argument);
            this.Close();
            selfClose.ShowDialog();
        }

        /// <summary>
        /// With all known folders selected, the base label and field are hidden. Their text is kept
        /// and shows again when the box is unchecked.
        /// </summary>
        private void FRF_IsAllKnownFolders_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            FRF_Label_base.Visibility = Visibility.Hidden;
            FRF_base.Visibility = Visibility.Hidden;
            _LocalConfig.Frf.Aliases.IsAllKnownFolders = true;
        }

        private void FRF_IsAllKnownFolders_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            FRF_Label_base.Visibility = Visibility.Visible;
            FRF_base.Visibility = Visibility.Visible;
            _LocalConfig.Frf.Aliases.IsAllKnownFolders = false;
        }

        /// <summary>
        /// Fills the redirect target only when the whole pattern exactly matches one of two file
        /// names, case-sensitively. Typing user.dat sets Ntuser.dat, while User.dat or user.dat2
        /// leaves the target as it is, and moving away from a match does not reset the target.
        /// </summary>
        private void FRF_pattern_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_ApplyAll)
            {
                return;
            }
            else if (FRF_pattern.Text.Equals("registry.dat"))
            {
                FRF_redirectTargetBase.Text = "System.dat";
            }
            else if (FRF_pattern.Text.Equals("user.dat"))
            {
                FRF_redirectTargetBase.Text = "Ntuser.dat";
            } 
        }

        /// <summary>
        /// Pins the frame's Height to the grid's last measured height before showing it. Hidden
        /// elements still take part in layout, so ActualHeight is available even while the frame is
        /// hidden.
        /// </summary>
        private void InjectFileRedirection_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            FRFConfig.Height = FrfGrid.ActualHeight;
            FRFConfig.Visibility = Visibility.Visible;
            _LocalConfig.Frf.Behaviors.IsUsingFrf = true;
        }

        private void InjectFileRedirection_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            FRFConfig.Height = FrfGrid.ActualHeight;
            FRFConfig.Visibility = Visibility.Hidden;
            _LocalConfig.Frf.Behaviors.IsUsingFrf = false;
        }

        /// <summary>
        /// Turning MFR on shows and enables its controls, selects the stored ILV-aware and override
        /// settings, and binds the two key lists that belong to the stored override setting.
        /// </summary>
        private void InjectMFR_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            MFRConfig.Visibility = Visibility.Visible;
            _LocalConfig.Mfr.IsUsingMfr = true;
            MfrIlvAwareComboBox.IsEnabled = true;
            OverrideCOWComboBox.IsEnabled = true;
            OverrideLocalListBox.IsEnabled = true;
            OverrideTraditionalListBox.IsEnabled = true;
            MfrIlvAwareComboBox.SelectedIndex = _LocalConfig.Mfr.IlvAwareSetting;
            OverrideCOWComboBox.SelectedIndex = _LocalConfig.Mfr.OverrideSetting;

            // Override setting 0, 1 or 2 selects the discarded, local COW or app COW key lists;
            // any other value leaves the lists bound as before.
            switch (_LocalConfig.Mfr.OverrideSetting)
            {
                case 0:
                    OverrideLocalListBox.ItemsSource = _LocalConfig.Mfr.DiscardedKeysL;
                    OverrideTraditionalListBox.ItemsSource = _LocalConfig.Mfr.DiscardedKeysT;
                    break;
                case 1:
                    OverrideLocalListBox.ItemsSource = _LocalConfig.Mfr.LocalCowKeysL;
                    OverrideTraditionalListBox.ItemsSource = _LocalConfig.Mfr.LocalCowKeysT;
                    break;
                case 2:
                    OverrideLocalListBox.ItemsSource = _LocalConfig.Mfr.AppCowKeysL;
                    OverrideTraditionalListBox.ItemsSource = _LocalConfig.Mfr.AppCowKeysT;
                    break;
            }
        }

        /// <summary>
        /// Rebinds the two key lists for a newly chosen override index. Index 0 first replaces the
        /// discarded lists with empty ones, so switching to 0 starts them empty, while 1 and 2
        /// reuse the existing lists.
        /// </summary>
        internal void MfrOverrideTypeChanged(int index)
        {
            switch (index)
            {
                case 0:
                    _LocalConfig.Mfr.DiscardedKeysL = new List<MfrRegistryObject>();  // this is fine...reset of these items is not bad behavior
                    _LocalConfig.Mfr.DiscardedKeysT = new List<MfrRegistryObject>();
                    OverrideLocalListBox.ItemsSource = _LocalConfig.Mfr.DiscardedKeysL;
                    OverrideTraditionalListBox.ItemsSource = _LocalConfig.Mfr.DiscardedKeysT;
                    break;
                case 1:
                    OverrideLocalListBox.ItemsSource = _LocalConfig.Mfr.LocalCowKeysL;
                    OverrideTraditionalListBox.ItemsSource = _LocalConfig.Mfr.LocalCowKeysT;
                    break;
                case 2:
                    OverrideLocalListBox.ItemsSource = _LocalConfig.Mfr.AppCowKeysL;
                    OverrideTraditionalListBox.ItemsSource = _LocalConfig.Mfr.AppCowKeysT;
                    break;
            }
        }

        private void InjectMFR_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            // Hides the panel and clears the flag, but leaves the controls enabled and bound.
            MFRConfig.Visibility = Visibility.Hidden;
            _LocalConfig.Mfr.IsUsingMfr = false;
        }

        /// <summary>
        /// The dynamic library toggle also governs UseEventLog in the trace panel: turning it on
        /// enables UseEventLog, and turning it off disables and unchecks it.
        /// </summary>
        private void InjectDynamicLibrary_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            DynamicLibraryConfig.Visibility = Visibility.Visible;
            _LocalConfig.DynLib.IsUsingDynamicLibraryFixups = true;
            UseEventLog.IsEnabled = true;
        }

        private void InjectDynamicLibrary_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            DynamicLibraryConfig.Visibility = Visibility.Hidden;
            _LocalConfig.DynLib.IsUsingDynamicLibraryFixups = false;
            UseEventLog.IsEnabled = false;
            UseEventLog.IsChecked = false;
        }

        private void InjectRegLegacy_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            // Binds the user control to the RegLegacy section before it becomes visible, then
            // fixes the frame's Height at its last measured height.
            UC_RegLegacyConfigInstance.BindToPsfStructure(_LocalConfig.RegLegacy);
            RegLegacyConfig.Visibility = Visibility.Visible;
            RegLegacyConfig.Height = RegLegacyConfig.ActualHeight;
            _LocalConfig.RegLegacy.IsUsingRegLegacyFixups = true;
        }

        private void InjectRegLegacy_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            // Hiding also pins Height to the current measured height, so the frame keeps that
            // space.
            RegLegacyConfig.Visibility = Visibility.Hidden;
            RegLegacyConfig.Height = RegLegacyConfig.ActualHeight;
            _LocalConfig.RegLegacy.IsUsingRegLegacyFixups = false;
        }

        private void InjectEnvVar_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            EnvVarConfig.Visibility = Visibility.Visible;
            _LocalConfig.EnvVar.IsUsingEnvVarReplacment = true;
        }

        private void InjectEnvVar_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            EnvVarConfig.Visibility = Visibility.Hidden;
            _LocalConfig.EnvVar.IsUsingEnvVarReplacment = false;
        }

        /// <summary>
        /// Only shows or hides the description panel; this pair of handlers writes no configuration
        /// flag.
        /// </summary>
        private void InjectWaitForDebugger_Checked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            WaitForDebuggerConfig.Visibility = Visibility.Visible;
        }

        private void InjectWaitForDebugger_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_ApplyAll)
                return;

            WaitForDebuggerConfig.Visibility = Visibility.Hidden;
        }

        private void RegLegacyConfig_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
