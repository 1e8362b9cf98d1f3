/*
 * Drives the fixup options section of the PSF editor window. Each fixup checkbox shows or
 * collapses its configuration grid, enables its inner controls and recolors its border.
 * Conflicting fixups are kept apart inside the Checked handlers: Trace, FileRedirection and MFR
 * exclude each other, and DynamicLibrary excludes Trace. Start and end PowerShell scripts can be
 * browsed for or generated, copied into the package through InjectThis, and referenced as
 * %MsixPackageRoot% paths. The remaining helpers fill a dynamic library mapping list from package
 * DLLs, rewrite file type association commands, compare shortcuts with PSF application entries,
 * and trim quotes or the temp root, which is the package root from
 * _Current_RepackageMsix.GetTempFolder().
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using PsfJson;
using System.Threading;
using System.Diagnostics;
using RepackageMsix;
using PeInfo = RepackageMsix.PeInfo;
using RepackageMsix.Statics;
using RepackageMsix.Interfaces;
using static RepackageMsix.VRegKey;
using System.Linq.Expressions;
using System.Windows.Media.Effects;
using System.Windows.Markup;

namespace ZalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for PsfEditor.xaml
    /// </summary>
    public partial class PsfEditor : Window
    {
        #region User Control Checkbox section
        #region ScriptsConfig checkbox handlers
        /// <summary>
        /// Turns the script options on or off as a group and recolors both containers. It does not
        /// change the start and end grids' visibility, so their current Checked state is kept while
        /// the section is disabled.
        /// </summary>
        private void SetScriptsConfigItemEnablement(bool doEnable)
        {
            StopOnScriptError.IsEnabled = doEnable;
            ExecuteScriptByPassMode.IsEnabled = doEnable;
            Check_StartScript.IsEnabled = doEnable;
            Check_EndScript.IsEnabled = doEnable;
            //// begining/ending script grids are enabled through their bordering checkboxes
            EnableBorder(ScriptsConfig, doEnable);
            EnableBorder(ScriptsConfigGrid, doEnable);
        }

        /// <summary>
        /// Visibility follows the checkbox. Collapsed, unlike Hidden, frees the grid's layout
        /// space, which lets the window shrink when the script path is not in use.
        /// </summary>
        private void Check_StartScript_Checked(object sender, RoutedEventArgs e)
        {
            Grid_StartScript.Visibility = Visibility.Visible;
        }

        private void Check_StartScript_Unchecked(object sender, RoutedEventArgs e)
        {
            Grid_StartScript.Visibility = Visibility.Collapsed;
        }

        private void Check_EndScript_Checked(object sender, RoutedEventArgs e)
        {
            Grid_EndScript.Visibility = Visibility.Visible;
        }

        private void Check_EndScript_Unchecked(object sender, RoutedEventArgs e)
        {
            Grid_EndScript.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region TraceConfig checkbox handlers

        /// <summary>
        /// Setting IsChecked to false on another box raises that box's Unchecked handler only if
        /// the box was checked. That handler then disables its own panel, so FRF, MFR and
        /// DynamicLibrary panels close as a side effect of the lines below.
        /// </summary>
        private void InjectTrace_Checked(object sender, RoutedEventArgs e)
        {
            //// FileRedirection, MFR and Trace:
            //// One of these three cannot be enabled while one of the other two is - so we'll make that clear
            InjectFileRedirection.IsChecked = false;
            // Unchecking MFR runs InjectMFR_Unchecked, which collapses MfrGrid and greys the
            // MFRConfig border.
            InjectMFR.IsChecked = false;

            //// There are a couple other items that should be best-practice checked
            InjectMonitor.IsChecked = true;   //// Monitor should always be enabled if/when/while Trace is enabled
            // Checking InjectMonitor already raises InjectMonitor_Checked, which shows the same
            // reminder. Setting it here as well keeps the reminder visible when InjectMonitor was
            // already checked and no event fires.
            MonitorReminder.Visibility = Visibility.Visible;
            //// While we're at it, Dynamic Library is not compatible
            InjectDynamicLibrary.IsChecked = false;

            // Runs after the conflicting boxes have been cleared, so the Trace panel is the only
            // one of the three left enabled.
            SetTraceConfigItemEnablement(true);
        }

        /// <summary>
        /// Disables the Trace panel first, then clears Monitor. The InjectMonitor_Unchecked event
        /// also collapses the reminder.
        /// </summary>
        private void InjectTrace_Unchecked(object sender, RoutedEventArgs e)
        {
            SetTraceConfigItemEnablement(false);
            //// We were forcing Monitor code to be on when Trace is on
            //// but we did not force the Monitor code to 'off' when Trace goes 'off'
            //// But we will ... for consistency (for the user)
            InjectMonitor.IsChecked = false;
            MonitorReminder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shared by the Trace handlers and by the FRF, MFR and DynamicLibrary Checked handlers. It
        /// only toggles the grid, three inner controls and the border. It never changes the
        /// IsChecked values, so Monitor stays checked if this is called directly with false.
        /// </summary>
        private void SetTraceConfigItemEnablement(bool doEnable)
        {
            if (doEnable)
            {
                TraceGrid.Visibility = Visibility.Visible;
            }
            else
            {
                TraceGrid.Visibility = Visibility.Collapsed;
            }

            UseEventLog.IsEnabled = doEnable;
            // InjectMonitor is greyed out but keeps its check state while Trace is off. Only
            // InjectTrace_Unchecked clears it.
            InjectMonitor.IsEnabled = doEnable;
            Wait4Debugger.IsEnabled = doEnable;

            EnableBorder(TraceConfig, doEnable);    //// Does not change internalsIsEnabled
        }

        /// <summary>
        /// Fires both for a user click and for the forced check in InjectTrace_Checked, so the
        /// reminder reflects the box whatever set it.
        /// </summary>
        private void InjectMonitor_Checked(object sender, RoutedEventArgs e)
        {
            MonitorReminder.Visibility = Visibility.Visible;
        }

        private void InjectMonitor_Unchecked(object sender, RoutedEventArgs e)
        {
            MonitorReminder.Visibility = Visibility.Collapsed;
        }

        private void Wait4Debugger_Checked(object sender, RoutedEventArgs e)
        {
            //// THIS IS A USER DECISION. We should NEVER CHANGE THEIR DATA!
        }

        private void Wait4Debugger_Unchecked(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region File Redirection config checkboxes

        /// <summary>
        /// Unchecking Trace raises InjectTrace_Unchecked only if it was checked. The explicit
        /// disable call below makes sure the Trace panel is collapsed and greyed either way.
        /// </summary>
        private void InjectFileRedirection_Checked(object sender, RoutedEventArgs e)
        {
            //// FileRedirection, MFR and Trace:
            //// One of these three cannot be enabled while one of the other two is - so we'll make that clear
            InjectTrace.IsChecked = false;
            SetTraceConfigItemEnablement(false);
            InjectMFR.IsChecked = false;

            SetFrfConfigItemEnablement(true);
        }

        private void InjectFileRedirection_Unchecked(object sender, RoutedEventArgs e)
        {
            SetFrfConfigItemEnablement(false);
        }

        /// <summary>
        /// Toggles IsEnabled on the seven FRF option boxes, independent of Visibility. The AppData
        /// boxes stay collapsed after re-enabling if FRF_IsAllKnownFolders had hidden them.
        /// </summary>
        private void SetFrfConfigItemEnablement(bool doEnable)
        {
            if (doEnable)
            {
                FrfGrid.Visibility = Visibility.Visible;
            }
            else
            {
                FrfGrid.Visibility = Visibility.Collapsed;
            }

            FRF_IsGeneral.IsEnabled = doEnable;
            FRF_IsStdFileTypeExclusion.IsEnabled = doEnable;
            FRF_IsStdFolderExclusion.IsEnabled = doEnable;
            FRF_IsAllKnownFolders.IsEnabled = doEnable;
            FRF_IsAppDataRoaming.IsEnabled = doEnable;
            FRF_IsAppDataLocal.IsEnabled = doEnable;
            FRF_IsReadOnly.IsEnabled = doEnable;

            EnableBorder(FRFConfig, doEnable);
        }

        /// <summary>
        /// The null checks allow for this handler being raised while the XAML is still loading,
        /// before later named elements are assigned. That can happen when the box starts checked.
        /// Roaming and Local are hidden because all known folders already includes them.
        /// </summary>
        private void FRF_IsAllKnownFolders_Checked(object sender, RoutedEventArgs e)
        {
            if (FRF_IsAppDataRoaming != null)
                FRF_IsAppDataRoaming.Visibility = Visibility.Collapsed;

            if (FRF_IsAppDataLocal != null)
                FRF_IsAppDataLocal.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The AppData boxes come back only when UseVFSRef is explicitly unchecked. With UseVFSRef
        /// true, null (indeterminate) or not yet created, they stay collapsed.
        /// </summary>
        private void FRF_IsAllKnownFolders_Unchecked(object sender, RoutedEventArgs e)
        {
            if (UseVFSRef != null)
            {
                bool? UseVFS = UseVFSRef.IsChecked;
                if (UseVFS == false)
                {
                    //// Roaming and Local are now allowable if NOT using the VFS scheme (UseVFSRefs == 0)
                    if (FRF_IsAppDataRoaming != null)
                        FRF_IsAppDataRoaming.Visibility = Visibility.Visible;

                    if (FRF_IsAppDataLocal != null)
                        FRF_IsAppDataLocal.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Validates the pattern on every text change and colors both the box and its label. The
        /// sender is cast to TextBox, so this handler is meant only for text boxes.
        /// </summary>
        private void FRF_pattern_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            Label label = FRF_Label_pattern;

            String filterString = tb.Text;

            if (StaticClass.IsValidRegEx(filterString))
            {
                StaticClass.SetUI_GoodRegEx(tb);
                StaticClass.SetUI_GoodRegEx(label);
            }
            else
            {
                StaticClass.SetUI_BadRegEx(tb);
                StaticClass.SetUI_BadRegEx(label);
            }
        }
        #endregion

        #region MFR Configuration checkboxes
        /// <summary>
        /// Same exclusion as the other two handlers. Trace is cleared and its panel collapsed
        /// explicitly, and FileRedirection is cleared so its Unchecked handler closes the FRF
        /// panel.
        /// </summary>
        private void InjectMFR_Checked(object sender, RoutedEventArgs e)
        {
            //// FileRedirection, MFR and Trace:
            //// One of these three cannot be enabled while one of the other two is - so we'll make that clear

            InjectTrace.IsChecked = false;
            SetTraceConfigItemEnablement(false);

            InjectFileRedirection.IsChecked = false;

            SetMfrConfigurationEnablement(true);
        }

        private void InjectMFR_Unchecked(object sender, RoutedEventArgs e)
        {
            SetMfrConfigurationEnablement(false);
        }

        /// <summary>
        /// Unlike the FRF and Trace versions, this toggles no inner controls. It only recolors the
        /// border and shows or collapses the grid.
        /// </summary>
        private void SetMfrConfigurationEnablement(bool doEnable)
        {
            EnableBorder(MFRConfig, doEnable);

            if (doEnable)
                MfrGrid.Visibility = Visibility.Visible;
            else
                MfrGrid.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Dynamic Library Configuration checkboxes
        /// <summary>
        /// Only Trace conflicts with DynamicLibrary here. FRF and MFR keep whatever state they had.
        /// </summary>
        private void InjectDynamicLibrary_Checked(object sender, RoutedEventArgs e)
        {
            //// DL fixup and Trace:
            //// These two cannot be enabled together - so we'll make that clear
            InjectTrace.IsChecked = false;
            SetTraceConfigItemEnablement(false);

            SetDynamicLibraryConfigItemEnablement(true);
        }

        private void InjectDynamicLibrary_Unchecked(object sender, RoutedEventArgs e)
        {
            SetDynamicLibraryConfigItemEnablement(false);
        }

        /// <summary>
        /// Only the border color changes. DynamicLibrary has no grid or inner controls toggled
        /// here.
        /// </summary>
        private void SetDynamicLibraryConfigItemEnablement(bool doEnable)
        {
            EnableBorder(DynamicLibraryConfig, doEnable);
        }
        #endregion

        #region Launcher Configuration checkboxes
        /// <summary>
        /// Launcher wait-for-debugger is left entirely to the user. Neither handler changes any
        /// other control.
        /// </summary>
        private void LauncherWaitForDebug_Checked(object sender, RoutedEventArgs e)
        {
            //// THIS IS A USER DECISION. We should NEVER CHANGE THEIR DATA!
        }

        private void LauncherWaitForDebug_Unchecked(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// The second argument only fills the template's comment text. The TextBox and CheckBox
        /// passed in are the ones updated after the script exists.
        /// </summary>
        private void Generate_StartScript_Click(object sender, RoutedEventArgs e)
        {
            GenerateScript("StartingScript.ps1", "start", ScriptPath_StartScript, Check_StartScript);
        }

        private void Generate_EndScript_Click(object sender, RoutedEventArgs e)
        {
            GenerateScript("EndingScript.ps1", "end", ScriptPath_EndScript, Check_EndScript);
        }

        /// <summary>
        /// Writes a PowerShell template into the package root and makes the script box point at
        /// it. An existing script of that name is only replaced after the user agrees.
        /// </summary>
        private void GenerateScript(string name, string when, TextBox scriptPath, CheckBox useScript)
        {
            // Looks the script up by its bare file name, which is the package-root location
            // GenerateScript writes to and references.
            RepackageMsix.Ingredient existing = _Current_RepackageMsix.ingredients.FindIngredientByPackageName(name);
            // The confirmation appears only when a script of that name exists. Any answer other
            // than OK, including closing the dialog, leaves the package and the UI unchanged.
            if (existing != null && MessageBox.Show("The package already has " + name + ". Replace it with a new template?", "ZalsaTia Confirmation Required", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                return;
            }
            string template = "# " + name + ": run by the PSF launcher at the " + when + " of the application." + Environment.NewLine
                + "# The package root is $PSScriptRoot; add the commands the application needs here." + Environment.NewLine;
            // An existing script is overwritten at its SourceName, so the package entry is reused
            // rather than added again.
            if (existing != null)
            {
                File.WriteAllText(existing.SourceName, template);
            }
            else
            {
                // A new script is written under the user temp path with its final name, passed to
                // InjectThis under that same package name, and then the temp file is deleted.
                string source = Path.Combine(Path.GetTempPath(), name);
                File.WriteAllText(source, template);
                InjectThis(name, source);
                File.Delete(source);
            }
            // Uses the same %MsixPackageRoot%\name form as the browse handlers' copy-into-package
            // choice.
            scriptPath.Text = @"%MsixPackageRoot%\" + name;
            // Checking the box raises its Checked handler, which makes the script path grid
            // visible.
            useScript.IsChecked = true;
        }

        /// <summary>
        /// Picks a .ps1 starting in the package temp folder. A file under that folder is referenced
        /// relative to the package root. A file elsewhere leads to a Yes/No/Cancel choice: copy
        /// into the package, reference it in place, or abort.
        /// </summary>
        private void Browse_StartScriptFile_Click(object sender, RoutedEventArgs e)
        {
            var op = new Microsoft.Win32.OpenFileDialog();
            op.Title = "Select the PowerShell file to be used for Start Script.";
            op.Filter = "PS1 Files|*.ps1";
            op.InitialDirectory = _Current_RepackageMsix.GetTempFolder();
            op.Multiselect = false;

            bool? result = op.ShowDialog();
            if ((result == true) && (op.FileNames.Length == 1))
            {
                string FullPath = op.FileNames[0];
                // A path containing the temp folder is treated as already inside the package and
                // needs no prompt.
                if (!FullPath.Contains(_Current_RepackageMsix.GetTempFolder()))
                {
                    string message;
                    message = $"The selected file, \"{FullPath}\", ";

                    // A path starting with two backslashes is a UNC path, so the prompt warns that
                    // every client must be able to reach that share.
                    if (FullPath.StartsWith(@"\\"))
                    {
                        message += "is on a network share and will need to be available to all clients from that share.";
                        message += "If this is not intentional, click YES to copy the script file into the package and reference it from there.";
                        message += "Click NO to use from the network share.";
                        message += "Click CANCEL to re-select";
                    }
                    else
                    {
                        message += "is not inside the package.";
                        message += "Click YES to copy the script file into the package and reference it from there.";
                        message += "Click NO to use from the referenced location.";
                        message += "Click CANCEL to re-select";
                    }

                    var question = MessageBox.Show(message, "ZalsaTia Script file verification", MessageBoxButton.YesNoCancel);

                    // Yes copies the file to the package root under its file name. For example,
                    // D:\s\init.ps1 is injected as init.ps1, and the text becomes
                    // %MsixPackageRoot%\init.ps1. No leaves FullPath as the original full path.
                    if (question == MessageBoxResult.Yes)
                    {
                        string shortname = FullPath.Substring(FullPath.LastIndexOf("\\") + 1);
                        InjectThis(shortname, FullPath);
                        FullPath = @"%MsixPackageRoot%" + @"\" + shortname;
                    }
                    // Cancel returns before the text box is touched, so the previous script path
                    // stays.
                    if (question == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                    ScriptPath_StartScript.Text = FullPath;                    
                }
                else
                {
                    // Replaces the temp folder prefix with the token and keeps the leading
                    // backslash. With a temp folder of C:\T\Pkg, the file C:\T\Pkg\Scripts\a.ps1
                    // becomes %MsixPackageRoot%\Scripts\a.ps1.
                    ScriptPath_StartScript.Text = "%MsixPackageRoot%" + FullPath.Substring(_Current_RepackageMsix.GetTempFolder().Length);
                }
            }
        }

        /// <summary>
        /// Same flow as the start script browse handler, but it writes to ScriptPath_EndScript.
        /// </summary>
        private void Browse_EndScriptFile_Click(object sender, RoutedEventArgs e)
        {
            var op = new Microsoft.Win32.OpenFileDialog();
            op.Title = "Select the PowerShell file to be used for End Script.";
            op.Filter = "PS1 Files|*.ps1";
            op.InitialDirectory = _Current_RepackageMsix.GetTempFolder();
            op.Multiselect = false;

            bool? result = op.ShowDialog();
            if ((result == true) && (op.FileNames.Length == 1))
            {
                string FullPath = op.FileNames[0];
                if (!FullPath.Contains(_Current_RepackageMsix.GetTempFolder()))
                {
                    string message;
                    message = $"The selected file, \"{FullPath}\", ";

                    if (FullPath.StartsWith(@"\\"))
                    {
                        message += "is on a network share and will need to be available to all clients from that share.";
                        message += "If this is not intentional, click YES to copy the script file into the package and reference it from there.";
                        message += "Click NO to use from the network share.";
                        message += "Click CANCEL to re-select";
                    }
                    else
                    {
                        message += "is not inside the package.";
                        message += "Click YES to copy the script file into the package and reference it from there.";
                        message += "Click NO to use from the referenced location.";
                        message += "Click CANCEL to re-select";
                    }

                    var question = MessageBox.Show(message, "ZalsaTia Script file verification", MessageBoxButton.YesNoCancel);

                    if (question == MessageBoxResult.Yes)
                    {
                        string shortname = FullPath.Substring(FullPath.LastIndexOf("\\") + 1);
                        InjectThis(shortname, FullPath);
                        FullPath = @"%MsixPackageRoot%" + @"\" + shortname;
                    }
                    if (question == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                    ScriptPath_EndScript.Text = FullPath;
                }
                else
                {
                    ScriptPath_EndScript.Text = "%MsixPackageRoot%" + FullPath.Substring(_Current_RepackageMsix.GetTempFolder().Length);
                }
            }
        }
        #endregion

        #region Support Functions

        /// <summary>
        /// Colors come from application-level resources. If a key is missing or is not a
        /// SolidColorBrush, the as-cast yields null and the border gets a null brush. A null border
        /// is ignored.
        /// </summary>
        private void EnableBorder(Border bord, bool doEnable)
        {
            if (bord != null)
            {
                if (doEnable)
                {
                    bord.BorderBrush = Application.Current.Resources["PsfBorder_BorderBrushNormal"] as SolidColorBrush;
                    bord.Background = Application.Current.Resources["PsfBorder_BackgroundBrushNormal"] as SolidColorBrush;
                }
                else
                {
                    bord.BorderBrush = Application.Current.Resources["PsfBorder_BorderBrushDisabled"] as SolidColorBrush;
                    bord.Background = Application.Current.Resources["PsfBorder_BackgroundBrushDisabled"] as SolidColorBrush;
                }
            }
        }

        private void EnableBorder(Grid grid, bool doEnable)
        {
        }


        /// <summary>
        /// Adds a mapping for each package DLL that is not a PSF component and not under the
        /// excluded VFS system folders. The architecture comes from each file's PE header. Entries
        /// already present with the same name and architecture are skipped, so existing mappings
        /// are kept.
        /// </summary>
        public void AddDllsToDynlib(PsfJson.JConfig_FixupConfig_DynamicLibraries dynlib, bool AllwaysUseVFSREf)
        {
            // Add the .dlls found in the package, with the architecture determined from each file.
            foreach (Ingredient i in _Current_RepackageMsix.ingredients.IngredientList)
            {
                // Each ingredient has its own try block, so a file that cannot be read or analyzed
                // drops only its own mapping and the loop continues.
                try
                {
                    // The extension test is case-insensitive because of ToLower, and it also
                    // accepts .dll.debug files.
                    if (i.PackageName.ToLower().EndsWith(".dll") || i.PackageName.ToLower().EndsWith(".dll.debug"))
                    {
                        // These Contains tests are case-sensitive. A differently cased folder or
                        // fixup name would not be excluded.
                        if (
                              (!i.PackageName.Contains("PsfRuntime"))
                           && (!i.PackageName.Contains("TraceFixup"))
                           && (!i.PackageName.Contains("FileRedirectionFixup"))
                           && (!i.PackageName.Contains("MFRFixup"))
                           && (!i.PackageName.Contains("DynamicLibraryFixup"))
                           && (!i.PackageName.Contains("RegLegacyFixups"))
                           && (!i.PackageName.Contains("EnvVarFixup"))
                           && (!i.PackageName.Contains("WaitForDebuggerFixup"))
                           && (!i.PackageName.Contains("VFS\\Windows\\assembly"))
                           && (!i.PackageName.Contains("VFS\\SystemX86"))
                           && (!i.PackageName.Contains("VFS\\SystemX64"))
                           )
                        {
                            string name;
                            // The mapping name is the last path segment. For example,
                            // VFS\ProgramFilesX64\App\foo.dll becomes foo.dll, while the full
                            // package path is kept as the mapping's path.
                            if (i.PackageName.Contains("\\"))
                            {
                                name = i.PackageName.Substring(i.PackageName.LastIndexOf('\\') + 1);
                            }
                            else
                            {
                                name = i.PackageName;
                            }

                            // Stays null when the PE analysis reports a bit type other than x86,
                            // x64 or AnyCPU.
                            string? platform = null;
                            PeInfo.AnalyzedPeInfo pef = new PeInfo.AnalyzedPeInfo(i.SourceName);
                            if (pef != null) 
                            {
                                switch (pef.bitwin.exebittype)
                                {
                                    case PeInfo.ExeBitType.x86:
                                        platform = "x86";
                                        break;
                                    case PeInfo.ExeBitType.x64:
                                        platform = "x64";
                                        break;
                                    case PeInfo.ExeBitType.AnyCPU:
                                        platform = "anyCPU";
                                        break;
                                }
                            }

                            PsfJson.JConfig_FixupConfig_DllMapping jnew = new PsfJson.JConfig_FixupConfig_DllMapping(name, i.PackageName, platform);

                            bool UniqueName = true;
                            // Duplicates are judged on name plus architecture. Two x64 copies of
                            // foo.dll in different folders give one mapping (the first one found),
                            // while an x86 and an x64 copy give two.
                            foreach (PsfJson.JConfig_FixupConfig_DllMapping existingitem in dynlib.mappings)
                            {
                                if (jnew.name == existingitem.name && jnew.architecture == existingitem.architecture)
                                {
                                    UniqueName = false;
                                    break;
                                }
                            }
                            if (UniqueName)
                                dynlib.mappings.Add(jnew);

                        }
                    }
                }
                catch
                {
                    //// just in case any data is missing ...
                    //// Nothing to do here.
                }
            }
        }

        /// <summary>
        /// Rewrites the command of one shell verb under a file type association key so it runs
        /// newexepath instead of oldexepath. It also updates the entry point's filepathandarguments
        /// to match. If the key has no Shell subkey, it follows the key's default value to a ProgId
        /// key and recurses. Returns the log text for each updated verb.
        /// </summary>
        public string UpdateFtaExecutable(RegistryEntryPoint rep, VRegKey? basekey, string oldexepath, string newexepath)
        {
            //// Want to update a specific FileTypeAssociation Entry Point

            string ResultString = "";

            //// Do the path substitution ...
            string oldpath = StaticClass.ReplaceVFSWithRegistryPath(oldexepath);
            // Both paths go through the same conversion, so matching and replacement use the
            // converted forms, not the raw arguments.
            string newpath = StaticClass.ReplaceVFSWithRegistryPath(newexepath);

            //// This gets the transform required for the pattern.
            int ext_ndx =  oldpath.IndexOf(".exe") + ".exe".Length;
            //// This step determines what needs to be removed entirely. 
            if (ext_ndx == 3)  //// so we didn't find a ".exe"
            {
                // Without .exe, the whole path is kept except a trailing single or double quote.
                // For example, 'C:\x\run.bat' gets ext_ndx = Length - 1.
                if (oldpath.EndsWith("'"))
                {
                    ext_ndx = oldpath.Length - 1;
                }
                else if (oldpath.EndsWith("\""))
                {
                    ext_ndx = oldpath.Length - 1;
                }
                else
                {
                    ext_ndx = oldpath.Length;
                }
            }
            // A leading quote of either kind is skipped by starting the substring at 1.
            int prefix = 0;
            if (oldpath.StartsWith("'"))
            {
                prefix = 1;
            }
            else if (oldpath.StartsWith("\""))
            {
                prefix = 1;
            }
            // Continuing the example: Substring(1, 12) gives C:\App\a.exe, with the opening quote
            // and everything after .exe removed. The closing quote and arguments are left in place
            // in the stored command.
            string quotedoldexpath = oldpath.Substring(prefix, ext_ndx - prefix);
            // The new path is inserted as given, with no quote stripping, so it must already be in
            // the form wanted inside the command.
            string quotednewexpath = newpath;
            
            if (basekey != null)
            {
                #region apply the exe replacement to the appropriate Verb (the one we belive is correct, given a not broken among many choices)
                {
                    VRegKey? vk_fta_shell = basekey.FindSubkey("Shell");
                    if (vk_fta_shell != null)
                    {
                        foreach (VRegKey? vk_fta_shell_verb in vk_fta_shell.SubKeys)
                        {
                            // String.Equals here is ordinal and case-sensitive, so the verb key
                            // name must match the entry point's ShellVerb exactly.
                            if (vk_fta_shell_verb.KeyName.Equals(rep.shellEntryPoint.ShellVerb))
                            {
                                VRegKey? vk_fta_shell_verb_command = vk_fta_shell_verb.FindSubkey("command");
                                if (vk_fta_shell_verb_command != null)
                                {
                                    //// DO the work here.
                                    string newval = vk_fta_shell_verb_command.DefaultValueString.Replace(quotedoldexpath, quotednewexpath);
                                    vk_fta_shell_verb_command.DefaultValueString = newval;

                                    //// another one to track
                                    string newfilepath = rep.shellEntryPoint.filepathandarguments.Replace(quotedoldexpath, quotednewexpath);
                                    rep.shellEntryPoint.filepathandarguments = newfilepath;

                                    //// keep this for the transaction itself - we already changed it.
                                    vk_fta_shell_verb_command.DefaultValueString = newval;

                                    // One line is appended per updated verb. There is no newline
                                    // between lines, so callers get them run together.
                                    ResultString += "    " + $"Update FTA/Verb {basekey.KeyName}/{vk_fta_shell_verb.KeyName} to point to new command.";
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no Shell subkey, the association's default value names a ProgId.
                        // The ProgId key found from it is processed with the same paths, and its
                        // log text is added to this result.
                        string? curvalue = basekey.DefaultValueString;
                        if ((curvalue != null) && (curvalue.Length > 0))
                        {
                            VRegKey? vk = StaticClass.FindPotentialProgIdFromFTA(basekey, curvalue);
                            if (vk != null)
                            {
                                ResultString += UpdateFtaExecutable(rep, vk, oldexepath, newexepath);
                            }
                        }
                    }
                }
                #endregion apply the exe replacement to the appropriate Verb (the one we belive is correct, given a not broken among many choices)
            }
            return ResultString;
        }

        /// <summary>
        /// Builds the PSF binary path under baseFolder, choosing the psfd subfolder for debug
        /// builds and psf otherwise. For example, "C:\Tools", true, "x.dll" gives
        /// C:\Tools\psfd\x.dll. A trailing backslash on baseFolder is not doubled.
        /// </summary>
        private string FormPsfSourceFilename(string baseFolder, bool UseDebug, string Filename)
        {
            string file = baseFolder;
            if (!baseFolder.EndsWith("\\"))
                file += "\\";
            if (UseDebug)
                file += @"psfd\" + Filename;
            else
                file += @"psf\" + Filename;
            return file;

        }

        /// <summary>
        /// Returns true only for a .lnk shortcut whose arguments and working directory already
        /// match the PSF application found for targetPath. A null psfJson, a non-lnk item or no
        /// matching application gives false.
        /// </summary>
        private bool StartMenuItemIsAlreadyCoveredByPsf(RepackageMsix.Interfaces.StartMenuItem startMenuItem, string targetPath, PsfJson.PsfJson psfJson)
        {
            bool result = false;
            if ((psfJson != null) && (startMenuItem.IsLnkTypeItem == true))
            {
                string ha1 = startMenuItem.Lnkfile.TargetArguments;
                string ha2 = startMenuItem.Lnkfile.WorkingDirectory;

                JConfig_Application? jApp = psfJson.FindJsonApplicationByTargetProcessPath(targetPath);
                result = IsThisAppArgsAndWDAlreadySameAsInJson(startMenuItem.Lnkfile.TargetArguments, startMenuItem.Lnkfile.WorkingDirectory, jApp);
            }
            return result;
        }

        /// <summary>
        /// Compares shortcut values with a PSF application entry. For arguments, null, empty and
        /// "%*" all count as "no arguments" on both sides. Otherwise the match is exact and
        /// case-sensitive, so "-a" does not match "-A". For the working directory, null and empty
        /// are equal. Otherwise the comparison ignores case, so "C:\App" matches "c:\app". A null
        /// jApp gives false.
        /// </summary>
        private bool IsThisAppArgsAndWDAlreadySameAsInJson(string targetArgs, string targetWD, JConfig_Application? jApp)
        {
            bool result = false;
            if (jApp != null)
            {
                bool matchingArgs = false;
                bool matchingWD = false;
                if ((targetArgs == null) || (targetArgs.Length == 0) || (targetArgs.Equals(@"%*")))
                {
                    if ((jApp.arguments == null) || (jApp.arguments.Length == 0) || jApp.arguments.Equals(@"%*"))
                        matchingArgs = true;
                }
                else if ((jApp.arguments != null) && (targetArgs.Equals(jApp.arguments)))
                {
                    matchingArgs = true;
                }
                if ((targetWD == null) || (targetWD.Length == 0))
                {
                    if ((jApp.workingdirectory == null) || jApp.workingdirectory.Length == 0)
                        matchingWD = true;
                }
                else if ((jApp.workingdirectory != null) && (targetWD.Equals(jApp.workingdirectory, StringComparison.OrdinalIgnoreCase)))
                {
                    //// not the best comparison. there can be some more complicated path that refers to the same 'place in space'
                    //// but this is the most simple version of it.
                    matchingWD = true;
                }

                if (matchingArgs && matchingWD)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Same check for desktop items. The jApp null test here gives the same result the helper
        /// would give on its own.
        /// </summary>
        private bool StartMenuItemIsAlreadyCoveredByPsf(RepackageMsix.Interfaces.DesktopMenuItem startMenuItem, string targetPath, PsfJson.PsfJson psfJson)
        {
            bool result = false;
            if ((psfJson != null) && (startMenuItem.IsLnkTypeItem == true))
            {
                string ha1 = startMenuItem.Lnkfile.TargetArguments;

                JConfig_Application? jApp = psfJson.FindJsonApplicationByTargetProcessPath(targetPath);
                if (jApp != null)
                {
                    result = IsThisAppArgsAndWDAlreadySameAsInJson(startMenuItem.Lnkfile.TargetArguments, startMenuItem.Lnkfile.WorkingDirectory, jApp);
                }
            }
            return result;
        }

        #region Cool Hack To make window automatically resize to only use what space it needs, when it's needed.
        /// <summary>
        /// Changes the window height by the same amount the panel's height changed. A previous
        /// height at or below 0.2 is skipped so the first layout pass does not resize the window.
        /// For example, a 600-high window with the panel growing by 40 passes (600 &gt; 240) and
        /// becomes 640. A 230-high window with the same change fails (230 &gt; 240 is false) and is
        /// left alone.
        /// </summary>
        private void RegLegacyConfig_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double deltaHeight = e.NewSize.Height - e.PreviousSize.Height;
            if ((e.PreviousSize.Height > 0.2) && (this.ActualHeight > 200 + deltaHeight))
            {
                this.Height = this.ActualHeight + deltaHeight;
            }
        }
        #endregion Cool Hack To make window automatically resize to only use what space it needs, when it's needed.

        /// <summary>
        /// Removes only a leading quote pair of either kind and keeps the text after it. For
        /// example, "ab" c (with quotes around ab) gives position 2, Substring(1, 2) = ab, and
        /// appends Substring(4) = " c", so the result is ab c. Empty quotes (position 0) or a
        /// missing closing quote return the input unchanged.
        /// </summary>
        public string DeQuote(string input)
        {
            if (input.StartsWith("\""))
            {
                //// find the other "
                int position = input.Substring(1).IndexOf('"');
                if (position > 0)
                {
                    string result = input.Substring(1, position);

                    if (input.Length > position + 2)
                    {
                        result += input.Substring(position + 2);
                    }
                    return result;
                }
            }
            else if (input.StartsWith("'"))
            {
                //// find the other '
                int position = input.Substring(1).IndexOf("'");
                if (position > 0)
                {
                    string result = input.Substring(1, position);

                    if (input.Length > position + 2)
                    {
                        result += input.Substring(position + 2);
                    }
                    return result;
                }
            }
            //// if we get here then there is just no quotes to begin with.
            return input;
        }

        /// <summary>
        /// Drops the temp folder and the one separator character after it. With a temp folder of
        /// C:\T\Pkg, C:\T\Pkg\VFS\a.exe becomes VFS\a.exe. Input outside the temp folder is
        /// returned as given.
        /// </summary>
        public string RemoveTempRoot(string input)
        {
            if (input.StartsWith(_Current_RepackageMsix.GetTempFolder()))
            {
                return input.Substring(_Current_RepackageMsix.GetTempFolder().Length + 1);
            }
            return input;
        }
        #endregion Support Functions
    }
}
