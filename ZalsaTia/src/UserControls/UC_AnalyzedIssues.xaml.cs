/*
 * Applies the fix for one analyzed packaging issue and then brings the main window back in line
 * with the changed package. ProcessBoundItem switches on the issue's type, passes the item to a
 * matching Process… handler and stores that handler's boolean in a BoundItemReturn. Depending on
 * the type, it then either redraws the relevant MainWindow tabs (Manifest, Files, Registry, Psf,
 * capabilities and others), or disables the analyzer buttons and asks MainWindow to re-run the
 * analysis at CurrentAutoFixStage, recording that in startedReAnalysis. A few capability issues
 * are fixed inline by editing the manifest's capability list. Some branches also prune entries
 * from the analysis's recommended and optional issue lists, so the state in play is
 * Current_RepackageMsix, its analysis lists and the main window.
 */
using Microsoft.Win32;
using Standard;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UC_AnalyzedIssues.xaml
    /// </summary>
    public partial class UC_AnalyzedIssues : UserControl
    {

        /// <summary>
        /// Dispatches one issue to its fix and reports back in two fields. ret.ret carries the
        /// handler's result, and startedReAnalysis is set to true only by branches that call
        /// ReRunAnalysis. The branches take four shapes: refresh only; unconditional re-run; re-run
        /// only when the handler returned true and also set boundItem.IssueFixed; and inline
        /// capability edits. Branches that assign nothing return ret as its constructor left it:
        /// the unfixable shell-extension types, the capability types and unknown types. Each cast
        /// of Application.Current.MainWindow to MainWindow throws InvalidCastException if the main
        /// window has another type.
        /// </summary>
        private BoundItemReturn ProcessBoundItem(RepackageMsix.Analysis.AnalyzedIssue boundItem, bool BeAgressive)
        {
            // A new result object is created for each call, and any field a branch does not assign
            // keeps its initial value.
            BoundItemReturn ret = new BoundItemReturn();

            // Every case section ends in break, so exactly one body runs per call. Several labels
            // stacked over one body share that body.
            switch (boundItem.IssueType)
            {
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_Fix_MasterPackager:
                    // Here re-analysis depends only on the handler's return value, not on
                    // boundItem.IssueFixed, unlike the two-flag test used by the shell-extension
                    // branches further down.
                    ret.ret = ProcessIssueMasterPackager(boundItem);
                    // The analysed manifest objects are replaced, so a new analysis is started
                    if (ret.ret)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    // This runs whether or not the re-run was requested above, so this control and
                    // the Manifest tab are redrawn both after a failed fix and right after a
                    // re-analysis request.
                    UpdateDisplay();
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_Fix_AdvancedInstaller:
                    // Advanced-installer fixes always start re-analysis, even when the handler
                    // returns false. In that case startedReAnalysis is true while ret.ret is
                    // false, so a caller must read both fields rather than infer one from the
                    // other.
                    ret.ret = ProcessIssueAdvancedInstaller(boundItem);
                    // The analyzer buttons are switched off before the re-run request. This method
                    // never switches them back on, so re-enabling is left to whatever follows the
                    // re-run.
                    EnableDisableAnalyzerButtons(false);
                    ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                    ret.startedReAnalysis = true;
                    break;

                // VFS Mapping
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_IncorrectVFSMappings:
                    // VFS mapping fixes trigger no redraw or re-run here. The handler's own
                    // effects are the only change, and startedReAnalysis stays at its initial
                    // value.
                    ret.ret = ProcessVFSMappingIssue(boundItem);

                    break;

                // ShortCut To Desktop in Manifest_List
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_Fix_RemoveShortcutsToDesktopFromAppXManifest:
                    // Removing desktop shortcuts from the manifest's list is followed by no tab
                    // refresh in this method.
                    ret.ret = ProcessAnalyzedShortcutToDesktopInManifestList(boundItem);
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AppUsedFoldersInStartMenu:
                    // After UpdateDisplay refreshes this control, three tabs are redrawn:
                    // Applications, EntryPoints and Manifest. The same trio follows both
                    // start-menu folder cases below.
                    ret.ret = ProcessAppUsedFoldersInStartMenu(boundItem);
                    UpdateDisplay();
                    {
                        // The braces give mainWindow its own scope. A switch block is a single
                        // declaration space in C#, so without them the many sections declaring a
                        // local named mainWindow would not compile.
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        mainWindow.Display_Tab_Applications();
                        mainWindow.Display_Tab_EntryPoints();
                        mainWindow.Display_Tab_Manifest();
                    }
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_UnnecessaryFiles_ForRemoval:
                    {
                        // Removing files redraws the Files and AnalyzedExes tabs but does not call
                        // UpdateDisplay on this control, so this list is not redrawn by this
                        // branch.
                        ret.ret = ProcessUnnecessaryFiles_Issues(boundItem);
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        mainWindow.Display_Tab_Files();
                        mainWindow.Display_Tab_AnalyzedExes();
                    }
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_UnnecessaryRegistry_ForRemoval:
                    // Registry removals redraw only the Registry tab, with no UpdateDisplay and no
                    // re-run.
                    ret.ret = ProcessUnnecessaryRegistry_Issues(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Registry();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_RemoveUninstallers:
                    {
                        // Removing uninstallers uses the same refresh pair as unnecessary files:
                        // the Files tab, then the AnalyzedExes tab.
                        ret.ret = ProcessRemoveUninstallers_Issues(boundItem);
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        mainWindow.Display_Tab_Files();
                        mainWindow.Display_Tab_AnalyzedExes();
                    }
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_SingleStartMenuHasFolder:
                    {
                        // The single-start-menu-folder fix is followed by UpdateDisplay and a
                        // redraw of the Applications, EntryPoints and Manifest tabs, as in the
                        // other start-menu cases.
                        ret.ret = ProcessSingleStartMenuHasFolder(boundItem);
                        UpdateDisplay();
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        mainWindow.Display_Tab_Applications();
                        mainWindow.Display_Tab_EntryPoints();
                        mainWindow.Display_Tab_Manifest();
                    }
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_MultipleStartMenuShortcutsNeedFolderOrganization:
                    {
                        // Organizing multiple start-menu shortcuts into folders uses the same
                        // refresh sequence as the single-folder case directly above.
                        ret.ret = ProcessMultipleStartMenuShortcutsNeedFolderOrganization(boundItem);
                        UpdateDisplay();
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        mainWindow.Display_Tab_Applications();
                        mainWindow.Display_Tab_EntryPoints();
                        mainWindow.Display_Tab_Manifest();
                    }
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeFontsNeedingManifestSupport:
                    // Font fixes redraw only the Manifest tab and skip UpdateDisplay on this
                    // control.
                    ret.ret = ProcessFontIssue(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                //Issue_FTA_Shell
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportFixable:

                    // Fixable FTA shell issues always start re-analysis, whatever the handler
                    // returns, in the same way as the advanced-installer branch.
                    ret.ret = ProcessFtaShellIssue(boundItem);
                    EnableDisableAnalyzerButtons(false);
                    ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                    ret.startedReAnalysis = true;
                    break;

                //Issue_FTA_Shell_Wrong
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_IncorrectFTADefault:

                    // An incorrect FTA default is corrected without re-analysis. The branch
                    // refreshes this control and then the Manifest tab.
                    ret.ret = ProcessFtaShellInCorrectlySetIssue(boundItem);
                    UpdateDisplay();
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                //Issue_FTA_Shell_com_Suggested
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeShellEx_ContextMenu_NeedingManifestSupportFixable:
                    // Re-analysis needs both conditions: the handler returned true and it set
                    // boundItem.IssueFixed. For example, if the handler returns true but leaves
                    // IssueFixed false, control goes to the else branch, which only redraws the
                    // Manifest tab and leaves startedReAnalysis unset. Many branches below repeat
                    // this two-flag test and Manifest-only fallback.
                    ret.ret = ProcessFtaShellEx_ContextMenu_Issue(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                //Issue_FTA_Shell_com_Advanced
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeShellEx_PropertyHandler_NeedingManifestSupportFixable:
                    // Property handler issues use the two-flag test: re-run when fixed and
                    // successful, otherwise redraw only the Manifest tab.
                    ret.ret = ProcessFtaShellEx_PropertyHandler_Issue(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                //Issue_FTA_Shell_com_Extended_Advanced_Transparent_IconHandler_Handlers
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportFixable:
                    // Thumbnail handler issues use the same two-flag re-run test and Manifest-tab
                    // fallback.
                    ret.ret = ProcessFtaShellEx_ThumbnailHandler_Issue(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                //Issue_FTA_Shell_com_Extended_Advanced_Transparent_PreviewHandler_Handlers
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeShellEx_PreviewHandler_NeedingManifestSupportFixable:
                    // Preview handler issues use the same two-flag re-run test and Manifest-tab
                    // fallback.
                    ret.ret = ProcessFtaShellEx_PreviewHandler_Issue(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                //Issue_FTA_Shell_com_Extended_Advanced_Transparent_DragDropHandlers
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportFixable:
                    // Drag-and-drop handler issues use the same two-flag re-run test and
                    // Manifest-tab fallback.
                    ret.ret = ProcessFtaShellEx_DragDropHandler_Issue(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_PropertyMetaDataHandler_NeedingManifestSupportFixable:
                    // Property metadata handler issues use the same two-flag test. The extra blank
                    // line before break has no effect.
                    ret.ret = Process_PropertyMetadataHandler_Issue(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();

                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeShellEx_IconHandler_NeedingManifestSupportFixable:
                    // Icon handler issues re-run the analysis only when the handler succeeded and
                    // marked the item fixed. Otherwise only the Manifest tab is redrawn.
                    ret.ret = Process_IconHandler_Issues(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_ControlPanelApplet_NeedingManifestSupportFixable:
                    // Control Panel applet issues follow the same two-flag test and Manifest-tab
                    // fallback.
                    ret.ret = Process_ControlPanelApplet_Issues(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();

                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeShellEx_CopyhookHandler_NeedingManifestSupportUnFixable:
                    // Although this type's name ends in UnFixable, it still has a handler and goes
                    // through the same two-flag re-run test as the fixable shell-extension types.
                    // This differs from the UnFixable types grouped near the end, which do
                    // nothing.
                    ret.ret = Process_CopyHookHandler_Issues(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();

                    break;

                // Issue_FTA_Shell_com_Suggested_Advanced_Transparent_Protocol_Handlers
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_Protocol_NeedingManifestSupport:
                    // Protocol fixes do not start a full re-run. Instead, UpdateAnalysisForShellEx
                    // is called on the analysis unconditionally, regardless of ret.ret, before the
                    // Manifest tab is redrawn. startedReAnalysis is not set here.
                    ret.ret = ProcessFtaShellEx_Protocol_Issue(boundItem);
                    Current_RepackageMsix.analysis.UpdateAnalysisForShellEx();
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                // Issue_Unnecessary_Schema_Folder
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_UnnecessarySchemas_ForRemoval:
                    // Removing unnecessary schemas redraws only the Manifest tab.
                    ret.ret = ProcessUnnecessarySchema_Issues(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                // Issue_FTA_Context_Menu_Path_To_Loader_Search_Order
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_PathToLoaderSearchOrderFixable:
                    // Fixable path-to-loader-search-order issues use the two-flag re-run test with
                    // a Manifest-tab fallback.
                    ret.ret = ProcessPathToLoaderSearchOrder_Issues(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_CandidateLoaderSearchOrder:
                    // Candidate loader-search-order issues use the same two-flag test as the
                    // fixable variant directly above.
                    ret.ret = ProcessCandidateLoaderSearchOrder_Issues(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderFixable:
                    // DLL App Paths issues are followed only by a Manifest-tab redraw. By
                    // contrast, the EXE App Paths case directly below always re-runs the analysis.
                    ret.ret = ProcessAppPath_Dll_Issues(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasFixable:
                    // EXE App Paths fixes always re-run the analysis, whatever the handler's
                    // result.
                    ret.ret = ProcessAppPath_Exe_Issues(boundItem);
                    EnableDisableAnalyzerButtons(false);
                    ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                    ret.startedReAnalysis = true;
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_HasCandidateExesFor_ExecutionAlias:
                    // Candidate executables for an execution alias lead only to a Manifest-tab
                    // redraw.
                    ret.ret = ProcessCandidateExesFor_ExecutionAlias(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_EventProvider_NeedingManifestSupport:
                    // Event provider issues redraw only the Manifest tab.
                    ret.ret = ProcessETW_Issues(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AddFirewallRulesToManifest:
                    // Adding firewall rules always disables the buttons and re-runs the analysis,
                    // whatever the handler returns.
                    ret.ret = ProcessAddFirewall_Issue(boundItem);
                    EnableDisableAnalyzerButtons(false);
                    ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                    ret.startedReAnalysis = true;
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_RemoveFirewallRulesFromManifest:
                    // Removing firewall rules mirrors the add case: the analysis is always re-run.
                    ret.ret = ProcessRemoveFirewall_Issue(boundItem);
                    EnableDisableAnalyzerButtons(false);
                    ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                    ret.startedReAnalysis = true;
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AddSplashScreen:
                    // Splash-screen fixes redraw only the Manifest tab.
                    ret.ret = ProcessSplashScreens_Issue(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                // Registration Free Com issue
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_RegistrationFreeCom_NeedingManifestSupport:
                    // Registration-free COM fixes redraw only the Manifest tab.
                    ret.ret = ProcessRegistrationFreeCom_Issue(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                // Issue_Runs_Internal_AppInstaller_To_Update
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_HasInternalAppInstallerSetting:
                    // Internal AppInstaller settings use the two-flag re-run test but have no else
                    // branch. When the fix is not applied, no tab is redrawn at all.
                    ret.ret = ProcessInternalAppInstaller_Issue(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    break;

                // Issue_AddUpdateWhile_InUse
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AddUpdateWhileInUse:
                    // Update-while-in-use fixes redraw only the Manifest tab.
                    ret.ret = ProcessIssueType_AddUpdateWhileInUse_Issue(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();


                    break;

                // Issue_Service_With_Bad_Argument_In_Path
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_HasServiceWithFilePathBasedArgument_NeedingAdjustment:
                    // Services with a file-path argument re-run the analysis when the handler
                    // succeeded and marked the item fixed. Otherwise only the Manifest tab is
                    // redrawn.
                    ret.ret = ProcessServiceWithBadArgument(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                // Issue_Missing_StartupExtension
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_MissingStartupExtension:
                    // A missing startup extension is handled with a Manifest-tab redraw only.
                    ret.ret = ProcessMissingStartupExtension(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                // Issue_Typelibs_Needing_Manifest_Reg
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_ComTypelibNeedingManifestRegistrationFixable:
                    // Typelib registrations redraw only the Manifest tab, with no re-run.
                    ret.ret = ProcessTypelibNeedingManifestRegistration(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                // Issue_ComInterface_Needing_Manifest_Registration
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_ComInterfaceNeedingManifestRegistrationFixable:
                    // COM interface registrations use the two-flag re-run test with a Manifest-tab
                    // fallback.
                    ret.ret = ProcessComInterfaceNeedingManifestRegistration(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                // Issue_ComProgId_Needing_Manifest_Registration
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_ComProgIdNeedingManifestRegistrationFixable:
                    // COM ProgId registrations use the same two-flag re-run test with a
                    // Manifest-tab fallback.
                    ret.ret = ProcessComProgId_Issues(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                // Webview 2 Required Dependency
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_WebView2RequiementDetected:
                    // After the WebView2 handler runs, and whatever it returned, the first
                    // InternetClient capability issue in the recommended list and the first in the
                    // optional list are removed.
                    ret.ret = ProcessWebView2RequiredIssue(boundItem);
                    // Break follows Remove immediately, so the loop's enumerator is never advanced
                    // over the modified collection. Standard .NET collections would throw
                    // InvalidOperationException on the next step if it were. Only the first
                    // matching entry is removed. For example, a list holding two InternetClient
                    // entries keeps the second one.
                    foreach (var recCap in Current_RepackageMsix.analysis.AnalyzedIssueRecommendedList)
                    {
                        if (recCap.IssueType == RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AddCapability_InternetClient)
                        {
                            Current_RepackageMsix.analysis.AnalyzedIssueRecommendedList.Remove(recCap);
                            break;
                        }
                    }

                    // The optional list gets the same single-entry removal, with break right after
                    // Remove for the same enumeration reason.
                    foreach (var optCap in Current_RepackageMsix.analysis.AnalyzedIssueOptionalList)
                    {
                        if (optCap.IssueType == RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AddCapability_InternetClient)
                        {
                            Current_RepackageMsix.analysis.AnalyzedIssueOptionalList.Remove(optCap);
                            break;
                        }
                    }
                    // This control is refreshed so the pruned lists show. Then the Manifest and
                    // CapsDecs tabs are redrawn.
                    UpdateDisplay();
                    {
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        mainWindow.Display_Tab_Manifest();
                        mainWindow.Display_Tab_CapsDecs();
                    }
                    break;

                // Issue_NET_Desktop_Runtime_Dependency
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_DotNetDesktopRuntimeRequiermentDetected:
                    // .NET desktop runtime dependencies redraw only the Manifest tab.
                    ret.ret = ProcessDotNetDesktopRuntimeIssue(boundItem);

                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();

                    break;

                // Issue_WINDOWS_ACP_Active_Code_Page_Utf8_Dependency
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_ActiveCodePageNeedDetected:
                    // Active code page issues redraw only the Manifest tab.
                    ret.ret = ProcessActiveCodePageIssue(boundItem);

                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();

                    break;

                //  Issue_InstalledLocation_Virtualization
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_IsCandidateFor_InstalledLocationVirtualization:
                    // Installed-location virtualization candidates redraw only the Manifest tab.
                    ret.ret = ProcessCandidateFor_InstalledLocationVirtualization(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();

                    break;

                //  Issue_packageWriteRedirectionCompatibilityShim
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_IsCandidateFor_packageWriteRedirectionCompatibilityShim:
                    // Write-redirection shim candidates redraw only the Manifest tab, with no
                    // re-run.
                    ret.ret = ProcessCandidateFor_packageWriteRedirectionCompatibilityShim(boundItem);
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();

                    break;

                //  Copy Dlls to system folders
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToSystemFolders:
                    // Copying DLLs to system folders always re-runs the analysis. An info event is
                    // logged through ZalsaTia_PROVIDER just before the buttons are disabled and
                    // the re-run is requested.
                    ret.ret = ProcessCandidateFor_CopyDllsToSystemFolders(boundItem);
                    ZalsaTia_PROVIDER.EventWriteOtherInfo("Apply (copy dlls to system32).", "Re-run analysis start.");
                    EnableDisableAnalyzerButtons(false);
                    ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                    ret.startedReAnalysis = true;
                    break;

                //  Copy Dlls to pkgroot
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToPkgRoot:
                    // Copying DLLs to the package root follows the same log-then-re-run sequence
                    // as the system-folder case above.
                    ret.ret = ProcessCandidateFor_CopyDllsToPkgRoot(boundItem);
                    ZalsaTia_PROVIDER.EventWriteOtherInfo("Apply (copy dlls to pkgroot).", "Re-run analysis start.");
                    EnableDisableAnalyzerButtons(false);
                    ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                    ret.startedReAnalysis = true;
                    // Items.Refresh regenerates the optional-issues view from its source
                    // collection, so changed item values show without waiting for the re-analysis.
                    // Only this branch refreshes that view directly.
                    AnalyzedIssuesOptionalView.Items.Refresh();
                    break;

                // This issue is fixed inline rather than by a handler. ret.ret is never assigned
                // here, so the result keeps its initial value even when the capability is added.
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_IsCandidateFor_AllowElevation_Capability:
                    // If the manifest has no capabilities object yet, a new one is built from null
                    // so that the Find and Add calls below have an instance to work on.
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new RepackageMsix.IPackage.Foundation.Capabilities(null);
                    // The fix is idempotent. If allowElevation is already declared, nothing is
                    // added, IssueFixed and the fixes report are left untouched, and no tab is
                    // redrawn.
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_AllowElevation() == false)
                    {
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.AddCapability_AllowElevation();
                        // The item is marked fixed and the change is recorded through
                        // AnalysisReport_AddToFixesApplied. Then this control and the CapsDecs and
                        // Manifest tabs are redrawn.
                        boundItem.IssueFixed = true;
                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("Elevation Capability", "Added Capability allowElevation to the package.");
                        UpdateDisplay();
                        {
                            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                            mainWindow.Display_Tab_CapsDecs();
                            mainWindow.Display_Tab_Manifest();
                        }
                    }
                    break;

                // The InternetClient capability is also added inline, leaving ret.ret unassigned,
                // with the same null-capabilities guard and presence check as the elevation case.
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AddCapability_InternetClient:
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new RepackageMsix.IPackage.Foundation.Capabilities(null);
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_InternetClient() == false)
                    {
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.AddCapability_InternetClient();
                        boundItem.IssueFixed = true;
                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("InternetClient Capability", "Added Capability internetClient to the package.");
                        // Once the capability has been added, pending InternetClient issues are
                        // pruned from both lists with the same remove-then-break loop as the
                        // WebView2 branch. This may remove boundItem itself if it sits in one of
                        // them.
                        foreach (var recCap in Current_RepackageMsix.analysis.AnalyzedIssueRecommendedList)
                        {
                            if (recCap.IssueType == RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AddCapability_InternetClient)
                            {
                                Current_RepackageMsix.analysis.AnalyzedIssueRecommendedList.Remove(recCap);
                                break;
                            }
                        }
                        foreach (var optCap in Current_RepackageMsix.analysis.AnalyzedIssueOptionalList)
                        {
                            if (optCap.IssueType == RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AddCapability_InternetClient)
                            {
                                Current_RepackageMsix.analysis.AnalyzedIssueOptionalList.Remove(optCap);
                                break;
                            }
                        }
                        UpdateDisplay();
                        {
                            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                            mainWindow.Display_Tab_CapsDecs();
                            mainWindow.Display_Tab_Manifest();
                        }
                    }
                    break;

                // InternetClientServer is added inline with the same guard and presence check.
                // Unlike InternetClient, no issue lists are pruned afterwards.
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AddCapability_InternetClientServer:
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities == null)
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities = new RepackageMsix.IPackage.Foundation.Capabilities(null);
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.FindCapability_InternetClientServer() == false)
                    {
                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_Capabilities.AddCapability_InternetClientServer();
                        boundItem.IssueFixed = true;
                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("InternetClientServer Capability", "Added Capability internetClientServer to the package.");
                        UpdateDisplay();
                        {
                            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                            mainWindow.Display_Tab_CapsDecs();
                            mainWindow.Display_Tab_Manifest();
                        }
                    }
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_Squirrel:
                    // Squirrel fixes refresh this control and then redraw the Psf and Manifest
                    // tabs.
                    ret.ret = ProcessSquirrelIssue(boundItem);

                    UpdateDisplay();
                    {
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        mainWindow.Display_Tab_Psf();
                        mainWindow.Display_Tab_Manifest();
                    }

                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_IsCandidateFor_DisableElectronSandbox:
                    // Electron sandbox fixes refresh this control and the Psf tab only.
                    ret.ret = ProcessElectronIssue(boundItem);

                    UpdateDisplay();
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Psf();

                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_EnablePsfRuntimeDebugging:
                    // Enabling and disabling PSF runtime debugging share one handler, told apart
                    // only by its integer argument: 4 here and 2 in the disable case below.
                    ret.ret = ProcessPsfDebuggingIssue(boundItem, 4);

                    UpdateDisplay();
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Psf();


                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_DisablePsfRuntimeDebugging:
                    // The disable path passes 2 to the shared handler and then refreshes this
                    // control and the Psf tab, exactly as the enable path does.
                    ret.ret = ProcessPsfDebuggingIssue(boundItem, 2);
                    UpdateDisplay();
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Psf();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_MissingFile:
                    // Missing-file fixes refresh this control and redraw the Psf and Manifest
                    // tabs.
                    ret.ret = ProcessMissingFileIssue(boundItem);
                    UpdateDisplay();
                    {
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        mainWindow.Display_Tab_Psf();
                        mainWindow.Display_Tab_Manifest();
                    }
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_BadLnk_Desktop7Shortcut:
                    // Bad desktop shortcuts refresh this control and the Manifest tab.
                    ret.ret = ProcessBadDesktop7Shortcut(boundItem);
                    UpdateDisplay();
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_ShortcutDuplication:
                    // Duplicate shortcuts refresh this control and the Manifest tab.
                    ret.ret = ProcessShortcutDuplication(boundItem);
                    UpdateDisplay();
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_MissingAppVEmptyFolders:
                    // Missing App-V empty folders refresh only this control, without redrawing any
                    // main-window tab.
                    ret.ret = ProcessMissingAppVFoldersList(boundItem);
                    UpdateDisplay();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_Fix_ShortNamesInCom:
                    // COM short-name fixups use the two-flag re-run test but have no else branch.
                    // When the fix is not applied, nothing is redrawn.
                    ret.ret = ProcessComShortNameFixup(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_VB6DllNeededForCOMRegistrations:
                    // VB6 DLL needs for COM registrations use the same two-flag test and, as with
                    // short names, have no fallback redraw.
                    ret.ret = ProcessVB6DllNeededForCOMRegistrations(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_ComClsidNeedingManifestRegistration:
                    // CLSID registrations always re-run the analysis, whatever the handler
                    // returns.
                    ret.ret = ProcessComClsidNeedingManifestRegistration(boundItem);

                    EnableDisableAnalyzerButtons(false);
                    ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                    ret.startedReAnalysis = true;
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_ComClsidTypeLibNeedingAntiDisregardation:
                    // CLSID typelib remediation also re-runs the analysis unconditionally.
                    ret.ret = ProcessComClsidNeedingManifestRegistrationRemediation(boundItem);
                    EnableDisableAnalyzerButtons(false);
                    ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                    ret.startedReAnalysis = true;
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_ComClsidExeRegisteredViaInprocServer:
                    // This uses the two-flag re-run test, but its fallback also calls
                    // UpdateDisplay before redrawing the Manifest tab. It is the only two-flag
                    // branch that refreshes this control when the fix is not applied.
                    ret.ret = ProcessComClsidExeViaInProcNeedingManifestRegistration(boundItem);
                    if (boundItem.IssueFixed == true && ret.ret == true)
                    {
                        EnableDisableAnalyzerButtons(false);
                        ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                        ret.startedReAnalysis = true;
                    }
                    else
                    {
                        UpdateDisplay();
                        ((MainWindow)Application.Current.MainWindow).Display_Tab_Manifest();
                    }
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_UiAccessDetected:
                    // UI access detection returns the handler's result with no redraw and no
                    // re-run.
                    ret.ret = ProcessUiAccessDetected(boundItem);
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeVCRuntime:
                    // VC runtime fixes always re-run the analysis, regardless of the handler's
                    // result.
                    ret.ret = ProcessVCRuntimeDetected(boundItem);
                    EnableDisableAnalyzerButtons(false);
                    ((MainWindow)Application.Current.MainWindow).ReRunAnalysis(false, true, CurrentAutoFixStage);
                    ret.startedReAnalysis = true;
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_DisableMultipleInstancesOnApps:
                    // Disabling multiple instances refreshes this control and the Psf tab.
                    ret.ret = ProcessIssue_DisableMultipleInstancesOnApps(boundItem);
                    UpdateDisplay();
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Psf();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_TerminateChildren:
                    // Terminate-children fixes refresh this control and the Psf tab.
                    ret.ret = ProcessIssue_TerminateChildrenOnApps(boundItem);
                    UpdateDisplay();
                    ((MainWindow)Application.Current.MainWindow).Display_Tab_Psf();
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeRunRegistryEntryNotFixed:
                    // Run registry key issues refresh this control and then redraw the Psf and
                    // Manifest tabs.
                    ret.ret = ProcessIssue_RunKeys(boundItem);
                    UpdateDisplay();
                    {
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        mainWindow.Display_Tab_Psf();
                        mainWindow.Display_Tab_Manifest();
                    }
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AddFileSystemWriteVirtualization:
                    // File-system write virtualization refreshes this control and redraws the Psf
                    // and Manifest tabs.
                    ret.ret = ProcessIssueAddFileSystemWriteVirtualization(boundItem);
                    UpdateDisplay();
                    {
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        mainWindow.Display_Tab_Psf();
                        mainWindow.Display_Tab_Manifest();
                    }
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_AddRegistryWriteVirtualization:
                    // Registry write virtualization uses the same refresh sequence as the
                    // file-system variant above.
                    ret.ret = ProcessIssueAddRegistryWriteVirtualization(boundItem);
                    UpdateDisplay();
                    {
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        mainWindow.Display_Tab_Psf();
                        mainWindow.Display_Tab_Manifest();
                    }
                    break;

                // These five shell-extension types share an empty body. The item is not touched,
                // nothing is redrawn, and ret keeps its initial values.
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeShellEx_ColumnHandler_NeedingManifestSupportUnFixable:
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeShellEx_InfoHandler_NeedingManifestSupportUnFixable:
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeShellEx_DataHandler_NeedingManifestSupportUnFixable:
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeShellEx_DropHandler_NeedingManifestSupportUnFixable:
                case RepackageMsix.Analysis.AnalyzedIssueType.IssueTypeShellEx_PropertySheetHandler_NeedingManifestSupportUnFixable:
                    break;

                case RepackageMsix.Analysis.AnalyzedIssueType.IssueType_PlaceholderForNoIssues:
                    // The placeholder item that stands for "no issues" counts as a success without
                    // changing anything.
                    ret.ret = true;
                    break;

                default:
                    // Types without a case are logged with a fixed source tag and otherwise
                    // ignored. ret is returned with its initial values.
                    ZalsaTia_PROVIDER.EventWriteOtherInfo("ApplyAllFixes/ProcessBoundItem", "Unknown");
                    break;

            }

            // The caller receives the fix outcome in ret.ret and, separately, whether a
            // re-analysis was requested in startedReAnalysis.
            return ret;

        }
    }
}
