/*
 * Builds the one-line heading text for an analyzed issue from the issue's IssueType. The single
 * read-only property switches on IssueType and returns either fixed wording or wording that starts
 * with, or embeds, a count taken from a collection held elsewhere in the partial class. Most
 * counts are the plain size of a list. A few cases walk a list and count only the entries whose
 * fixable, replaceable or link-type flags match, so a fixable and an unfixable issue type can
 * share one list and still report different numbers. Nothing is cached: every read rebuilds the
 * text from the lists as they stand, so the lists should be filled before the heading is read.
 */
using System;
using System.Linq;

using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Interfaces;


namespace RepackageMsix.Analysis
{
    public partial class AnalyzedIssue
    {


        /// <summary>
        /// Getter-only heading text. There is no backing field, so each read reflects the current
        /// contents of the issue's lists. Texts ending in "(Click to Expand)" belong to issues that
        /// carry a per-item list behind the heading.
        /// </summary>
        public string IssueScopeExpanderTitle
        {
            get
            {

                // Switch sections in C# share one declaration space, so each counter gets its own
                // name up front. Each counter is set to zero inside its own case before counting,
                // so no value carries over between reads of the property.
                int fixableTypelibCount;
                int replaceableRuntimeCount;
                int fixableInterfaceCount;
                int unfixableTypelibCount;
                int unfixableInterfaceCount;
                // Every section ends in a return, so control never falls from one case into the
                // next. Enum values with no case of their own reach the default section at the
                // end.
                switch (IssueType)
                {



                    // Gives the same text as the default section, so an explicit Unknown issue and
                    // an unhandled type look alike to the reader.
                    case AnalyzedIssueType.IssueTypeUnknown:
                        return "Unknown.";
                    case AnalyzedIssueType.IssueType_Fix_MasterPackager:
                        return "Guid format consistency fixes.";
                    case AnalyzedIssueType.IssueType_Fix_AdvancedInstaller:
                        return "Restore entry-points and remove proprietary launcher-shim.";
                    case AnalyzedIssueType.IssueType_Fix_RemoveShortcutsToDesktopFromAppXManifest:
                        // The count is the size of the desktop-shortcut list; for example, 3
                        // entries give "Remove 3 Desktop7 shortcuts targeting the user desktop
                        // from the AppXManifest", with no closing period.
                        return "Remove " + AnalyzedShortcutToDesktopInManifest_IssueList.Count.ToString() + " Desktop7 shortcuts targeting the user desktop from the AppXManifest";
                    case AnalyzedIssueType.IssueType_RemoveUninstallers:
                        // Fixed wording with no count, even though the heading invites expansion.
                        return "One or more Uninstallers and their exe files will be removed. (Click to Expand)";
                    case AnalyzedIssueType.IssueType_UnnecessaryRegistry_ForRemoval:
                        // Adding an int to a string converts the number to text, and the literal
                        // starts with a space to separate them; for example, 12 entries give "12
                        // unnecessary registry suitable for removal (Click to Expand)".
                        return AnalyzedRegistryForRemoval.Count + " unnecessary registry suitable for removal (Click to Expand)";
                    case AnalyzedIssueType.IssueType_UnnecessaryFiles_ForRemoval:
                        return AnalyzedFilesForRemoval.Count + " unnecessary files suitable for removal (Click to Expand)";
                    case AnalyzedIssueType.IssueType_Fix_ShortNamesInCom:
                        // The count is embedded mid-sentence; for example, 4 entries give "Replace
                        // 4 short (8.3) names with long names in VRegistry."
                        return "Replace " + Analyzed_COMShortNameList.Count + " short (8.3) names with long names in VRegistry.";
                    case AnalyzedIssueType.IssueTypeFontsNeedingManifestSupport:
                        // The font count is the size of IngredientList rather than a list named
                        // for fonts.
                        return IngredientList.Count + " fonts require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueType_AppUsedFoldersInStartMenu:
                        // Count() is the LINQ extension brought in by System.Linq, so these
                        // collections only need to be enumerable. For a source that is not a
                        // collection, Count() walks every element on each read of the heading.
                        return AnalyzedStartMenuFolderList.Count() + " Start Menu Folders need adjustment (Click to Expand)";
                    case AnalyzedIssueType.IssueType_IncorrectVFSMappings:
                        return AnalyzedVFSMappingsList.Count() + " VFS Mappings need adjustment (Click to Expand)";
                    case AnalyzedIssueType.IssueType_ShortCut_LinkToURL:
                        // The URL heading is computed from the same missing-target shortcut list
                        // that the LinkToMissingTarget case reports in full. An empty list skips
                        // counting and returns an empty heading.
                        if (AnalyzedShortcutsToMissingTargetList.Count > 0)
                        {
                            // Counts only the entries that qualify as URL links, not the whole
                            // list.
                            int urls = 0;
                            foreach (StartMenuItem smi in AnalyzedShortcutsToMissingTargetList)
                            {
                                // Lnkfile is read only after IsLnkTypeItem is true, so items that
                                // are not lnk shortcuts never reach the link flags and are never
                                // counted.
                                if (smi.IsLnkTypeItem == true)
                                {
                                    // Any one of the three link flags is enough, and each shortcut
                                    // adds at most one to the total. For example, a list of 5 with
                                    // 2 non-lnk items, 1 lnk pointing at a URL file and 2 lnk
                                    // items with ordinary targets gives 1.
                                    if (smi.Lnkfile.IsLinkToUrl == true || smi.Lnkfile.TargetOfLnkWasUrlFile == true || smi.Lnkfile.TargetOfLnkWasWebsiteFile == true)
                                    {
                                        urls++;
                                    }
                                }
                            }

                            // Can yield "0 Shortcuts link to URL needs PSF (Click to Expand)" when
                            // the list has entries but none of them is a URL link.
                            return urls.ToString() + " Shortcuts link to URL needs PSF (Click to Expand)";
                        }

                        // An empty list produces an empty heading rather than a zero count.
                        return "";
                    case AnalyzedIssueType.IssueType_ShortCut_LinkToMissingTarget:
                        // Reports every entry in the missing-target list, including the ones the
                        // URL case above also counts.
                        return AnalyzedShortcutsToMissingTargetList.Count + " Shortcuts link to missing target (Click to Expand)";
                    case AnalyzedIssueType.IssueType_MultipleStartMenuShortcutsNeedFolderOrganization:
                        // Another LINQ Count() over the shortcuts that need folder organization.
                        return "Organize " + AnalyzedMultipleStartMenuShortcutsNeedFolderOrganizationList.Count() + " Start Menu Shortcuts into Folders (Click to Expand)";

                    case AnalyzedIssueType.IssueTypeFTA_Type_NotSupported:
                        // Fixed wording; no list is consulted for reserved file types.
                        return "Certain Filetypes are reserved.";

                    case AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportFixable:
                        // When shell-command issues exist, the heading counts every entry whose
                        // AfsciType is anything other than UnsupportableCurrently. The unfixable
                        // case below counts exactly the remaining entries, so the two numbers add
                        // up to the list size; for example, 4 entries with 1 unsupportable give 3
                        // here and 1 there.
                        if (FTAAnalyzedShellCommandIssueList.Count > 0)
                        {
                            int issues = 0;
                            foreach (AnalyzedFtaShellCommandIssue afsci in FTAAnalyzedShellCommandIssueList)
                            {
                                if (afsci.AfsciType != AFSCI_Type.UnsupportableCurrently)
                                {
                                    issues++;
                                }
                            }

                            return issues.ToString() + " FTA Shell Integrations require Manifest fix (Click to Expand).";
                        }
                        // With no shell-command issues, the heading instead reports the size of
                        // the FTA shell entry-point list.
                        return FTA_AnalyzedRegistryFTAShellEntrypointList.Count.ToString() + "FTA Shell Integrations.";

                    case AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportUnFixable:
                        // The complement of the fixable case above: only entries marked
                        // UnsupportableCurrently are counted.
                        if (FTAAnalyzedShellCommandIssueList.Count > 0)
                        {
                            int unsupported = 0;
                            foreach (AnalyzedFtaShellCommandIssue afsci in FTAAnalyzedShellCommandIssueList)
                            {
                                if (afsci.AfsciType == AFSCI_Type.UnsupportableCurrently)
                                {
                                    unsupported++;
                                }
                            }

                            return unsupported.ToString() + " FTA Shell Integrations not supported in Manifest (Click to Expand).";
                        }
                        // Uses the same fallback as the fixable case, so both FTA headings read
                        // identically when the shell-command list is empty.
                        return FTA_AnalyzedRegistryFTAShellEntrypointList.Count.ToString() + "FTA Shell Integrations.";

                    case AnalyzedIssueType.IssueType_IncorrectFTADefault:
                        // The count is the size of the list of shell integrations whose default
                        // verb is set incorrectly.
                        return FTA_AnalyzedRegistryFTAShellInCorrectlySetDefaultList.Count.ToString() + " FTA Shell Integration with Verbs incorrectly set as default.";
                    case AnalyzedIssueType.IssueType_VB6DllNeededForCOMRegistrations:
                        // Fixed wording; no count is shown for the VB6 runtime need.
                        return "VB6 Runtime DLL needed in package for COM Registrations.";

                    case AnalyzedIssueType.IssueTypeShellEx_ContextMenu_NeedingManifestSupportFixable:
                        // The fixable and unfixable context-menu cases read the same list and
                        // report its full size. The two headings differ only in wording, and the
                        // same holds for the property, metadata, thumbnail and preview handler
                        // pairs below.
                        return ShexAnalyzed_ContentMenu_IssueList.Count + " ShExt Context Menus require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_ContextMenu_NeedingManifestSupportUnFixable:
                        return ShexAnalyzed_ContentMenu_IssueList.Count + " ShExt Context Menus unable to fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_PropertyHandler_NeedingManifestSupportFixable:
                        // The property-handler and metadata-handler lists are counted with LINQ
                        // Count(), so they only need to be enumerable.
                        return ShexAnalyzed_PropertyHandler_IssueList.Count() + " ShExt Property Handlers require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_PropertyHandler_NeedingManifestSupportUnFixable:
                        return ShexAnalyzed_PropertyHandler_IssueList.Count() + " ShExt Property Handlers unable to fix (Click to Expand).";
                    case AnalyzedIssueType.IssueType_PropertyMetaDataHandler_NeedingManifestSupportFixable:
                        return Analyzed_PropertyMetadataHandler_IssueList.Count() + " ShExt Property Metadata Handlers require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueType_PropertyMetaDataHandler_NeedingManifestSupportUnFixable:
                        return Analyzed_PropertyMetadataHandler_IssueList.Count() + " ShExt Property Metadata Handlers unable to fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportFixable:
                        return ShexAnalyzed_ThumbnailHandler_IssueList.Count + " ShExt Thumbnail Handlers require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportUnFixable:
                        return ShexAnalyzed_ThumbnailHandler_IssueList.Count + " ShExt Thumbnail Handlers unable to fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_PreviewHandler_NeedingManifestSupportFixable:
                        return ShexAnalyzed_PreviewHandler_IssueList.Count + " ShExt Preview Handlers require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_PreviewHandler_NeedingManifestSupportUnFixable:
                        return ShexAnalyzed_PreviewHandler_IssueList.Count + " ShExt Preview Handlers unable to fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_DropHandler_NeedingManifestSupportUnFixable:
                        // Drop, InfoTip and Data handlers have only an unfixable issue type here,
                        // each reporting the full size of its own list.
                        return ShexAnalyzed_DropHandler_IssueList.Count + " ShExtt Drop Handlers would require missing Manifest support (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_InfoHandler_NeedingManifestSupportUnFixable:
                        return ShexAnalyzed_InfoHandler_IssueList.Count + " ShExt InfoTip Handler would require missing Manifest support (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_DataHandler_NeedingManifestSupportUnFixable:
                        return ShexAnalyzed_DataHandler_IssueList.Count + " ShExt Data Handler would require missing Manifest support (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportFixable:
                        // Counts registry entry points rather than handlers. It walks every
                        // drag-and-drop handler and adds one for each of its entry points with
                        // IsFixPossible true; for example, one handler with 3 entry points, 2 of
                        // them fixable, gives 2. An empty handler list gives 0.
                        int ddcnt = 0;
                        foreach (AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint ddpoint in ShexAnalyzed_DragAndDropHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint regpoint in ddpoint.RegistryFTAShellExEntryPointList)
                            {
                                if (regpoint.IsFixPossible == true)
                                {
                                    ddcnt++;
                                }
                            }
                        }
                        // Unlike the URL case, an empty list still produces a heading, reading "0
                        // ShExt Drag-and-Drop Handler require Manifest fix (Click to Expand)."
                        return ddcnt.ToString() + " ShExt Drag-and-Drop Handler require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportUnFixable:
                        // Walks the same nested lists as the fixable case but counts entry points
                        // with IsFixPossible false, so in the example above the unfixable heading
                        // shows 1.
                        int dd2cnt = 0;
                        foreach (AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint ddpoint in ShexAnalyzed_DragAndDropHandler_IssueList)
                        {
                            foreach (RegistryFTAShellExEntryPoint regpoint in ddpoint.RegistryFTAShellExEntryPointList)
                            {
                                if (regpoint.IsFixPossible == false)
                                {
                                    dd2cnt++;
                                }
                            }
                        }
                        return dd2cnt.ToString() + " ShExt Drag-and-Drop Handler missing Manifest support (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_IconHandler_NeedingManifestSupportFixable:
                        // The fixable and unfixable icon-handler cases both report the full size
                        // of the same icon list.
                        return ShexAnalyzed_IconHandler_IssueList.Count + " ShExt Icon Handler require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_IconHandler_NeedingManifestSupportUnFixable:
                        return ShexAnalyzed_IconHandler_IssueList.Count + " ShExt Icon Handler require lacking Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_CopyhookHandler_NeedingManifestSupportUnFixable:
                        // The copy-hook, column, property-sheet and image cases each report their
                        // own list's size; their text asks for a Manifest fix even though the
                        // issue types are named UnFixable.
                        return ShexAnalyzed_CopyhookHandler_IssueList.Count + " ShExt CopyHook Handler require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_ColumnHandler_NeedingManifestSupportUnFixable:
                        return ShexAnalyzed_ColumnHandler_IssueList.Count + " ShExt Column Provider require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_PropertySheetHandler_NeedingManifestSupportUnFixable:
                        return ShexAnalyzed_PropertySheetHandler_IssueList.Count + " ShExt Property Sheet Handler require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_PinToTaskbarHandler_NeedingManifestSupport:
                        // The pin-to-taskbar, pin-to-Start-menu and structured-storage cases have
                        // a single issue type each, with no fixable/unfixable split.
                        return ShexAnalyzed_PinToTaskbarHandler_IssueList.Count + " ShExt Pin To Taskbar require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_PinToStartMenuHandler_NeedingManifestSupport:
                        return ShexAnalyzed_PinToStartMenuHandler_IssueList.Count + " ShExt Pin To Start Menu require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_ImageHandler_NeedingManifestSupportUnFixable:
                        return ShexAnalyzed_ImageHandler_IssueList.Count + " ShExt Image Handler require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeShellEx_StructuredStorageHandler_NeedingManifestSupport:
                        return ShexAnalyzed_StructuredStorageHandler_IssueList.Count + " ShExt Structured Storage require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueType_ControlPanelApplet_NeedingManifestSupportFixable:
                        // Control Panel applets keep separate fixable and unfixable lists. Both
                        // headings use the same wording, so only the number tells them apart.
                        return AnalyzedControlPanelApplet_IssueListFixable.Count + " Control Panel Applet require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueType_ControlPanelApplet_NeedingManifestSupportUnFixable:
                        return AnalyzedControlPanelApplet_IssueListUnFixable.Count + " Control Panel Applet require Manifest fix (Click to Expand).";
                    case AnalyzedIssueType.IssueType_Protocol_NeedingManifestSupport:
                        return Analyzed_Protocol_IssueList.Count + " Protocol Handlers require Manifest fix (Click to Expand)";
                    case AnalyzedIssueType.IssueType_PathToLoaderSearchOrderFixable:
                        // Path-to-LoaderSearchOrder issues also keep separate fixable and
                        // unfixable lists, and each heading reports its own list's size.
                        return AnalyzedPathToLoaderSearchOrderListFixable.Count + " Path variable changes detected that should be made into LoaderSearchOrder.";
                    case AnalyzedIssueType.IssueType_PathToLoaderSearchOrderUnFixable:
                        return AnalyzedPathToLoaderSearchOrderListUnFixable.Count + " Path variable changes detected but might not be candidate for LoaderSearchOrder.";
                    case AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderFixable:
                        // The DLL App Paths cases read separate fixable and unfixable lists.
                        return Analyzed_AppPaths_Dll_IssueListFixable.Count + " AppPaths needing LoaderSearchOrder manifest fix (Click to Expand)";
                    case AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderUnFixable:
                        return Analyzed_AppPaths_Dll_IssueListUnFixable.Count + " AppPaths detected for LoaderSearchOrder but over limit (Click to Expand)";
                    case AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasFixable:
                        // Both ExecutionAlias cases, fixable and unfixable, report the full size
                        // of the one exe App Paths list.
                        return Analyzed_AppPaths_Exe_IssueList.Count + " AppPaths may need ExecutionAlias manifest fix (Click to Expand)";
                    case AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasUnFixable:
                        return Analyzed_AppPaths_Exe_IssueList.Count + " AppPaths detected for ExecutionAlias but target is not in package (Click to Expand)";
                    case AnalyzedIssueType.IssueType_EventProvider_NeedingManifestSupport:
                        // The ETW, firewall and removal cases that follow use fixed wording with
                        // no count, even where the text invites expansion.
                        return "ETW Manifest would need Desktop8 manifest fix and an unavilable shim (Click to Expand)";
                    case AnalyzedIssueType.IssueType_AddFirewallRulesToManifest:
                        return "Firewall rules need Desktop2 manifest fix (Click to Expand)"; ;
                    case AnalyzedIssueType.IssueType_AddFirewallRuleUnfixible:
                        return "Firewall rules in registry not allowed in AppXManifest (Click to Expand)"; ;
                    case AnalyzedIssueType.IssueType_RemoveFirewallRulesFromManifest:
                        return "Firewall rules in manifest to be removed (Click to Expand)";
                    case AnalyzedIssueType.IssueType_UiAccessDetected:
                        // The count is the size of the list of exe files flagged with UiAccess.
                        return AnalyzedFileWithUiAccessList.Count + " exe files have in/ex-ternal manifest with UiAccess=true.";
                    case AnalyzedIssueType.IssueType_AddSplashScreen:
                        // The splash-screen and other fixed headings that follow do not depend on
                        // any list, so they read the same whatever the package contains.
                        return "Requested SplashScreens to be added to one or more application"; ;
                    case AnalyzedIssueType.IssueType_RegistrationFreeCom_NeedingManifestSupport:
                        return "Registration Free COM may need AppXManifest fix.";
                    case AnalyzedIssueType.IssueType_HasCandidateExesFor_ExecutionAlias:
                        return "Add non-start menu apps with ExecutionAlias.";
                    case AnalyzedIssueType.IssueType_HasInternalAppInstallerSetting:
                        return "Internal AppInstaller setting present in the AppXManifest and you might want to disable it.";
                    case AnalyzedIssueType.IssueType_HasInternalAppInstallerFile:
                        return "Internal AppInstaller file is present in the package.";
                    case AnalyzedIssueType.IssueType_HasServiceWithFilePathBasedArgument_NeedingAdjustment:
                        return "One or more windows service has a file-based argument incorrectly captured.";
                    case AnalyzedIssueType.IssueType_Squirrel:
                        // Each of the next three headings reports the size of its own list; for
                        // example, 2 entries in the missing-file list give "2 files referenced in
                        // the AppXManifest are missing (Click to Expand)".
                        return Analyzed_Squirrel_Data_IssueList.Count + " Squirrel style updaters detected (Click to Expand)";
                    case AnalyzedIssueType.IssueType_MissingFile:
                        return Analyzed_MissingFiles.Count + " files referenced in the AppXManifest are missing (Click to Expand)";
                    case AnalyzedIssueType.IssueType_BadLnk_Desktop7Shortcut:
                        return Analyzed_Desktop7Shortcut_IssueList.Count + " Desktop7:shortcuts need fixing. (Click to Expand)";
                    case AnalyzedIssueType.IssueType_SingleStartMenuHasFolder:
                        // Fixed wording; neither the folder nor the duplicates are counted.
                        return "The package contains a single Start Menu item in a folder. The folder may be removed.";
                    case AnalyzedIssueType.IssueType_ShortcutDuplication:
                        return "The package contains one or more duplicate shortcuts that need cleanup.";
                    case AnalyzedIssueType.IssueType_CandidateLoaderSearchOrder:
                        // The count is converted with ToString and placed mid-sentence; for
                        // example, 3 entries give "The package has dlls in 3 locations that are
                        // candidates for LoaderSearchOrder."
                        return "The package has dlls in " + AnalyzedCandidateForLoaderSearchOrderList.Count.ToString() + " locations that are candidates for LoaderSearchOrder.";
                    case AnalyzedIssueType.IssueType_MissingAppVEmptyFolders:
                        // The count is the size of the list of empty folders from the App-V
                        // conversion.
                        return AnalyzedAppVEmptyFolders_IssueList.Count + " Empty Folders from App-V Conversion need fixing (Click to Expand)";
                    case AnalyzedIssueType.IssueType_MissingStartupExtension:
                        // The startup-extension, schema, virtualization, sandbox and shim cases
                        // return fixed action text with no count.
                        return "An original lnk file in the Startup folder without Startup extension in the AppXManifest";
                    case AnalyzedIssueType.IssueType_UnnecessarySchemas_ForRemoval:
                        return "Unnecessary (and unavailable) schemas referenced in the package (Click to Expand)";
                    case AnalyzedIssueType.IssueType_IsCandidateFor_InstalledLocationVirtualization:
                        return "Add 'InstalledLocationVirtualization' to the AppXManifest.";
                    case AnalyzedIssueType.IssueType_IsCandidateFor_DisableElectronSandbox:
                        return "Disable the ELECTRON and Chromium Sandboxes.";
                    case AnalyzedIssueType.IssueType_EnablePsfRuntimeDebugging:
                        // The enable and disable PSF debugging issue types describe opposite
                        // changes between the Launching level and the DebugIntermediate level.
                        return "Extends PSF debugging from Launching only to DebugIntermediate.";
                    case AnalyzedIssueType.IssueType_DisablePsfRuntimeDebugging:
                        return "Restores PSF debugging from DebugIntermediate to only Launching.";
                    case AnalyzedIssueType.IssueType_DisableMultipleInstancesOnApps:
                        // The single-instance, child-termination and copy-DLL cases all use fixed
                        // wording.
                        return "Restricted apps to only allow only a single instance at a time.";
                    case AnalyzedIssueType.IssueType_TerminateChildren:
                        return "Cleans up leftover processes when the application ends.";
                    case AnalyzedIssueType.IssueType_IsCandidateFor_packageWriteRedirectionCompatibilityShim:
                        return "Add 'packageWriteRedirectionCompatibilityShim'.";
                    case AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToSystemFolders:
                        return "Copy package dlls to System32/SysWow64 folders so they are found.";
                    case AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToPkgRoot:
                        return "Copy package dlls to package root folder so they are found.";
                    case AnalyzedIssueType.IssueType_IsCandidateFor_AllowElevation_Capability:
                        // The capability and write-virtualization cases each name a single
                        // manifest addition, so no count is needed.
                        return "Add 'Allow Elevation' capability to AppXManifest.";
                    case AnalyzedIssueType.IssueType_AddCapability_InternetClient:
                        return "Add 'Internet Client' capability to AppXManifest.";
                    case AnalyzedIssueType.IssueType_AddCapability_InternetClientServer:
                        return "Add 'Internet ClientServer' capability to AppXManifest.";
                    case AnalyzedIssueType.IssueType_AddFileSystemWriteVirtualization:
                        return "Add FileSystemWriteVirtualization to AppXManifest.";
                    case AnalyzedIssueType.IssueType_AddRegistryWriteVirtualization:
                        return "Add RegistryWriteVirtualization to AppXManifest.";
                    case AnalyzedIssueType.IssueType_AddUpdateWhileInUse:
                        // Fixed wording; this text itself states the minimum Windows release the
                        // setting requires.
                        return "Add uap17:UpdateWhileInUse to the AppXManifest to prevent package updates from force-closing the apps. Requires 24h2 or above";
                    case AnalyzedIssueType.IssueTypeVCRuntime:
                        // Counts only the VC++ runtime files marked replaceable, so the number can
                        // be smaller than the list; for example, 5 files with 3 replaceable give
                        // "3 VC++ Runtime replaceable redistributables(Click to Expand)".
                        replaceableRuntimeCount = 0;
                        foreach (AnalyzedVC_RuntimeFile vc in AnalyzedVCRuntimeFileList)
                        {
                            if (vc.IsReplaceable)
                            {
                                replaceableRuntimeCount++;
                            }
                        }
                        return replaceableRuntimeCount.ToString() + " VC++ Runtime replaceable redistributables(Click to Expand)";
                    case AnalyzedIssueType.IssueType_HasJava:
                        // Fixed wording that begins with a space, since no count is placed in
                        // front of it.
                        return " Java Runtime detected, may want to block newer versions(Click to Expand)";
                    case AnalyzedIssueType.IssueTypeVCRuntimeNewer:
                        // Fixed advice with no count, unlike the replaceable-runtime case above.
                        return "You may want to remove VCRuntiems from the package and handle as external dependency with the latest version.";
                    case AnalyzedIssueType.IssueTypeRunRegistryEntryNotFixed:
                        // The count is the size of the Run registry entry list.
                        return AnalyzedRunRegistryEntryList.Count + " unfixed Run registry entries detected (Click to Expand).";
                    case AnalyzedIssueType.IssueType_DotNetDepedenciesDetected:
                        // The count is the size of the detected .NET dependency list.
                        return AnalyzedDotNetDepedenciesDetectedList.Count + " .NET dependencies detected (Click to Expand).";
                    case AnalyzedIssueType.IssueType_MSIXAPPX_FileDetectedInPackage:
                        // Two counts come from two sub-lists of one holder object, the AppX list
                        // first and the MSIX list second; for example, 1 and 2 give a heading
                        // reporting 1 AppX and 2 MSIX files.
                        return AnalyzedAppXMsixFilesInPackageLists.AnalyzedAppXFileInPackageList.Count + " Appx  and " + AnalyzedAppXMsixFilesInPackageLists.AnalyzedMsixFileInPackageList.Count + " MSIX files detected in the package (Click to Expand)";
                    case AnalyzedIssueType.IssueType_ComTypelibLackingManifestRegistrationUnFixable:
                        // Counts type libraries whose GetIsNotFixable is true. The fixable case
                        // further down tests the separate GetIsFixable flag on the same list, so
                        // the two counts need not add up to the list size.
                        unfixableTypelibCount = 0;
                        foreach (AnalyzedComTypelib act in AnalyzedTypeLibList)
                        {
                            if (act.GetIsNotFixable)
                            {
                                unfixableTypelibCount++;
                            }
                        }
                        return unfixableTypelibCount.ToString() + " COM TypeLibs not fixable. (Click to Expand)";
                    case AnalyzedIssueType.IssueType_ComProgIdLackingManifestRegistrationUnFixable:
                        // The count is the size of the non-fixable ProgId list, which is separate
                        // from the fixable ProgId list used further down.
                        return AnalyzedNonfixable_Com_ProgIdRegistrations_IssueList.Count + " COM ProgIds not fixable. (Click to Expand)";
                    case AnalyzedIssueType.IssueType_ComInterfaceLackingManifestRegistrationUnFixable:
                        // Applies the same pattern to COM interfaces, counting entries whose
                        // GetIsNotFixable is true.
                        unfixableInterfaceCount = 0;
                        foreach (AnalyzedComInterface aci in AnalyzedComInterfaceList)
                        {
                            if (aci.GetIsNotFixable)
                            {
                                unfixableInterfaceCount++;
                            }
                        }
                        return unfixableInterfaceCount.ToString() + " COM Interfaces lacking ProgId/Typelib. (Click to Expand)";
                    case AnalyzedIssueType.IssueType_ComClsidLackingManifestRegistration:
                        // The count is the size of the non-fixable CLSID list. The literal starts
                        // with two spaces, which appear in the heading after the number.
                        return AnalyzedNonfixable_Com_Registrations_IssueList.Count + "  COM CLSIDs not fixable. (Click to Expand)";
                    case AnalyzedIssueType.IssueType_ComTypelibNeedingManifestRegistrationFixable:
                        // Walks the same type-library list as the unfixable case but counts
                        // entries whose GetIsFixable is true.
                        fixableTypelibCount = 0;
                        foreach (AnalyzedComTypelib act in AnalyzedTypeLibList)
                        {
                            if (act.GetIsFixable)
                            {
                                fixableTypelibCount++;
                            }
                        }
                        return fixableTypelibCount.ToString() + " COM TypeLibs missing from AppXManifest. (Click to Expand)";
                    case AnalyzedIssueType.IssueType_ComProgIdNeedingManifestRegistrationFixable:
                        // The count is the size of the fixable ProgId list.
                        return AnalyzedFixable_Com_ProgIdRegistrations_IssueList.Count + " COM ProgIds missing from AppXManifest. (Click to Expand)";
                    case AnalyzedIssueType.IssueType_ComInterfaceNeedingManifestRegistrationFixable:
                        // Counts COM interfaces whose GetIsFixable is true in the list shared with
                        // the unfixable interface case.
                        fixableInterfaceCount = 0;
                        foreach (AnalyzedComInterface aci in AnalyzedComInterfaceList)
                        {
                            if (aci.GetIsFixable)
                            {
                                fixableInterfaceCount++;
                            }
                        }
                        return fixableInterfaceCount.ToString() + " COM Interfaces need to be added. (Click to Expand)";
                    case AnalyzedIssueType.IssueType_ComClsidNeedingManifestRegistration:
                        // The next three CLSID cases each report their own fixable list's size.
                        return AnalyzedFixable_Com_Registrations_IssueList.Count + "  COM CLSIDs need AntiDisRegardation. (Click to Expand)";
                    case AnalyzedIssueType.IssueType_ComClsidTypeLibNeedingAntiDisregardation:
                        return AnalyzedFixable_Com_And_ProgId_AntiDisRegardation_IssueList.Count + "  COM CLSIDs with ProgId missing TypeLib need AntiDisRegardation. (Click to Expand)";
                    case AnalyzedIssueType.IssueType_ComClsidExeRegisteredViaInprocServer:
                        return AnalyzedFixable_Com_InProcServerWith_Exe_IssueList.Count + "  COM CLSIDs need OutOfProcServer. (Click to Expand)";
                    case AnalyzedIssueType.IssueType_WebView2RequiementDetected:
                        // WebView2 and .NET Desktop Runtime needs are reported without a count.
                        return "WebView2 detected.";
                    case AnalyzedIssueType.IssueType_DotNetDesktopRuntimeRequiermentDetected:
                        return "DotNetDesktopRuntime dependency detected.";
                    case AnalyzedIssueType.IssueType_ActiveCodePageNeedDetected:
                        // The count sits mid-sentence and is the number of applications listed for
                        // the ActiveCodePage change; for example, 2 give "... ActiveCodePage in 2
                        // AppXManifest Applications needed."
                        return "The need to add Uap7:Property with Uap8:ActiveCodePage in " + AnalyzedActiveCodePage_IssueList.Count + " AppXManifest Applications needed. (Click to Expand)";
                    case AnalyzedIssueType.IssueTypePkgDef:
                        // The .pkgdef, App-V script, unsupported executable and RunOnce cases each
                        // report the size of their own list.
                        return AnalyzedPkgDefList.Count + " .pkgdef files were found.";
                    case AnalyzedIssueType.IssueTypeAppVScriptDetected:
                        return AnalyzedAppVScriptList.Count + " App-V script detected (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeUnsupportedExecutable:
                        return AnalyzedUnsupportedExecutableList.Count + " unsupported executable files detected (Click to Expand).";
                    case AnalyzedIssueType.IssueTypeRunOnceRegistryEntryNotSupportable:
                        return AnalyzedRunOnceRegistryEntryList.Count + " unsupported RunOnce registry entries detected (Click to Expand).";

                    case AnalyzedIssueType.IssueType_BadOopsInPackage:
                        // The count is the size of the list of bad files found in the package.
                        return AnalyzedBadOppsInPackageList.Count + " bad files in package (Click to Expand).";

                    case AnalyzedIssueType.IssueType_PlaceholderForNoIssues:
                        // Stands in as the heading when no issue was found, so the view still has
                        // a line to show.
                        return "No remaining issues detected.";



                    // Catches any IssueType without its own case and gives the same text as
                    // IssueTypeUnknown, so the getter always returns a string.
                    default:
                        return "Unknown.";

                }

            }

        }


    }
}
