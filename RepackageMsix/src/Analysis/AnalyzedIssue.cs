/*
 * Maps an analyzed issue's type to the human-readable label shown for it, through a computed,
 * read-only property on the partial AnalyzedIssue class. The getter switches on the IssueType
 * member, which is declared elsewhere in the class, and returns a fixed English phrase for each
 * case it lists. Some fixable and unfixable variants of the same shell feature share one label.
 * Others get separate labels that spell out whether a fix is available. Any type not listed falls
 * back to IssueType's own string form, so every read yields a non-null string.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using System.Drawing;
using static RepackageMsix.Analysis.AnalyzedIssue;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;

namespace RepackageMsix.Analysis
{
    public partial class AnalyzedIssue
    {
        /// <summary>
        /// The label is not stored. It is recomputed from IssueType on every read, so if IssueType
        /// changes on an instance, the next read reflects the new type. There is no setter, and the
        /// whole mapping lives in the switch below.
        /// </summary>
        public string IssueTypeAsString
        {
            get
            {
                // Every case section ends in a return, so no break is needed and control never
                // reaches past the switch. C# rejects a constant that appears in two case labels,
                // so each listed type maps to exactly one label.
                switch (IssueType)
                {
                    // The first four labels describe corrections applied to the package, not
                    // problems found in it. The label text names the tool or area each correction
                    // concerns.
                    case AnalyzedIssueType.IssueType_Fix_MasterPackager:
                        return "Updates for consistency from Master Packager";

                    case AnalyzedIssueType.IssueType_Fix_AdvancedInstaller:
                        return "Updates to remove Psf from Advanced Installer";

                    case AnalyzedIssueType.IssueType_Fix_RemoveShortcutsToDesktopFromAppXManifest:
                        return "Updates to remove shortcuts to the desktop from MMPT";

                    case AnalyzedIssueType.IssueType_Fix_ShortNamesInCom:
                        return "Fix ShortNames in COM Registrations";

                    // This label and the ones that follow mostly describe a detected condition.
                    // Whether it can be corrected is signalled either by the member name or by
                    // wording inside the label.
                    case AnalyzedIssueType.IssueType_IncorrectVFSMappings:
                        return "Incorrect VFS Mappings";

                    // This case covers a shortcut pointing at a URL. A shortcut whose target is
                    // missing has its own label near the end of the switch, so the two shortcut
                    // problems stay distinct.
                    case AnalyzedIssueType.IssueType_ShortCut_LinkToURL:
                        return "Shortcut LNK to URL";

                    // Three Start Menu conditions get different labels: several shortcuts needing
                    // organization here, app-used folders next, and a single shortcut sitting in a
                    // folder further down.
                    case AnalyzedIssueType.IssueType_MultipleStartMenuShortcutsNeedFolderOrganization:
                        return "Start Menu Shortcuts Organization";

                    case AnalyzedIssueType.IssueType_RemoveUninstallers:
                        return "Remove Uninstallers";

                    case AnalyzedIssueType.IssueType_AppUsedFoldersInStartMenu:
                        return "Start Menu Folders";

                    // The extra spaces after return here and in other cases are only whitespace
                    // and do not change the returned text.
                    case AnalyzedIssueType.IssueTypeFontsNeedingManifestSupport:
                        return   "Fonts";

                    case AnalyzedIssueType.IssueTypeFTA_Type_NotSupported:
                        return "File Type not supported";

                    // Stacked case labels share one return. Both the fixable and the unfixable FTA
                    // variants yield "FTA Shell", so the label alone does not show whether the
                    // issue can be fixed; code that needs that must test IssueType itself.
                    case AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportFixable:
                    case AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportUnFixable:
                        return   "FTA Shell";

                    // The context menu, property handler, metadata handler, thumbnail and preview
                    // pairs below use the same stacked pattern: one label covers both the fixable
                    // and the unfixable member.
                    case AnalyzedIssueType.IssueTypeShellEx_ContextMenu_NeedingManifestSupportFixable:
                    case AnalyzedIssueType.IssueTypeShellEx_ContextMenu_NeedingManifestSupportUnFixable:
                        return "ShellEx Context Menus";

                    case AnalyzedIssueType.IssueTypeShellEx_PropertyHandler_NeedingManifestSupportFixable:
                    case AnalyzedIssueType.IssueTypeShellEx_PropertyHandler_NeedingManifestSupportUnFixable:
                        return "ShellEx Property Handlers";

                    case AnalyzedIssueType.IssueType_PropertyMetaDataHandler_NeedingManifestSupportFixable:
                    case AnalyzedIssueType.IssueType_PropertyMetaDataHandler_NeedingManifestSupportUnFixable:
                        return  "ShellEx Property (Metadata) Handlers";

                    case AnalyzedIssueType.IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportFixable:
                    case AnalyzedIssueType.IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportUnFixable:
                        return  "ShellEx Thumbnail Handlers";

                    case AnalyzedIssueType.IssueTypeShellEx_PreviewHandler_NeedingManifestSupportFixable:
                    case AnalyzedIssueType.IssueTypeShellEx_PreviewHandler_NeedingManifestSupportUnFixable:
                        return  "ShellEx Preview Handlers";

                    // Unlike the stacked pairs above, drag-and-drop handlers get two separate
                    // labels. The fixable one reads "(supportable)" and the unfixable one carries
                    // a not-fixable note; icon handlers and control panel applets follow the same
                    // split.
                    case AnalyzedIssueType.IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportFixable:
                        return   "ShellEx Drag-and-Drop Handlers (supportable)";

                    case AnalyzedIssueType.IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportUnFixable:
                        return   "ShellEx Drag-and-Drop Handlers - Not fixable currently due to special file type";

                    case AnalyzedIssueType.IssueTypeShellEx_IconHandler_NeedingManifestSupportFixable:
                        return   "ShellEx Icon Handlers (supportable)";

                    case AnalyzedIssueType.IssueTypeShellEx_IconHandler_NeedingManifestSupportUnFixable:
                        return "ShellEx Icon Handlers - Not fixable currently";

                    case AnalyzedIssueType.IssueType_ControlPanelApplet_NeedingManifestSupportFixable:
                        return   "Control Panel Applet (supportable)";

                    case AnalyzedIssueType.IssueType_ControlPanelApplet_NeedingManifestSupportUnFixable:
                        return "Control Panel Applet - not fixable currently";

                    // Protocol handlers have a single member, so no fixable or unfixable wording
                    // appears in this label.
                    case AnalyzedIssueType.IssueType_Protocol_NeedingManifestSupport:
                        return   "Protocol Handlers";

                    // From here through the structured storage case, every shell extension label
                    // ends with a not-fixable note. This includes the pin-to-taskbar,
                    // pin-to-start-menu and structured storage members, whose names carry no
                    // UnFixable suffix.
                    case AnalyzedIssueType.IssueTypeShellEx_CopyhookHandler_NeedingManifestSupportUnFixable:
                        return   "ShellEx CopyHook Handlers - not fixable currently";

                    case AnalyzedIssueType.IssueTypeShellEx_ColumnHandler_NeedingManifestSupportUnFixable:
                        return "ShellEx Column Providers - not fixable currently";

                    case AnalyzedIssueType.IssueTypeShellEx_DropHandler_NeedingManifestSupportUnFixable:
                        return "ShellEx Drop Handlers - Not fixable currently";

                    case AnalyzedIssueType.IssueTypeShellEx_InfoHandler_NeedingManifestSupportUnFixable:
                        return "ShellEx InfoTip Handlers - Not fixable currently";

                    case AnalyzedIssueType.IssueTypeShellEx_DataHandler_NeedingManifestSupportUnFixable:
                        return "ShellEx Data Handlers - Not fixable currently";

                    case AnalyzedIssueType.IssueTypeShellEx_PropertySheetHandler_NeedingManifestSupportUnFixable:
                        return "ShellEx Property Sheet Providers - not fixable currently";

                    case AnalyzedIssueType.IssueTypeShellEx_PinToTaskbarHandler_NeedingManifestSupport:
                        return "ShellEx Pin To Taskbar Provider - not fixable currently";

                    case AnalyzedIssueType.IssueTypeShellEx_PinToStartMenuHandler_NeedingManifestSupport:
                        return "ShellEx Pin To Start Menu Provider - not fixable currently";

                    case AnalyzedIssueType.IssueTypeShellEx_ImageHandler_NeedingManifestSupportUnFixable:
                      return "ShellEx Image Providers - not fixable currently";

                    case AnalyzedIssueType.IssueTypeShellEx_StructuredStorageHandler_NeedingManifestSupport:
                        return "ShellEx Structured Storage Providers - not fixable currently";

                    // Files, registry items and schemas marked for removal each get a separate
                    // "Unwanted" label, so the three removal kinds can be told apart in output.
                    case AnalyzedIssueType.IssueType_UnnecessaryFiles_ForRemoval:
                        return   "Unwanted Files";

                    case AnalyzedIssueType.IssueType_UnnecessaryRegistry_ForRemoval:
                        return   "Unwanted Registry Items";
                    case AnalyzedIssueType.IssueType_UnnecessarySchemas_ForRemoval:
                        return "Unwanted Schemas";

                    // The fixable and unfixable LoaderSearchOrder members sit in separate case
                    // sections but return identical text. The effect is the same as a stacked
                    // case: an issue of either type reads "Path to LoaderSearchOrder".
                    case AnalyzedIssueType.IssueType_PathToLoaderSearchOrderFixable:
                        return   "Path to LoaderSearchOrder";

                    case AnalyzedIssueType.IssueType_PathToLoaderSearchOrderUnFixable:
                        return "Path to LoaderSearchOrder";


                    // Going by the member names, the Dll labels pair with LoaderSearchOrder
                    // members and the Exe labels with ExecutionAlias members. The unfixable cases
                    // come before the fixable ones, but that order does not change any result
                    // because each member matches only its own case.
                    case AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderUnFixable:
                        return "AppPaths for Dll";

                    case AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasUnFixable:
                        return "AppPaths for Exe";

                    case AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderFixable:
                        return   "AppPaths for Dll";

                    case AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasFixable:
                        return   "AppPaths for Exe";

                    case AnalyzedIssueType.IssueType_EventProvider_NeedingManifestSupport:
                        return   "ETW Event Provider Registration";

                    // Of the three firewall types, only the unfixable add variant says so in its
                    // label. Adding and removing rules are kept as separate members with separate
                    // labels.
                    case AnalyzedIssueType.IssueType_AddFirewallRulesToManifest:
                        return   "Add Firewall Rules";

                    case AnalyzedIssueType.IssueType_AddFirewallRuleUnfixible:
                        return   "Add Firewall Rules (Unfixable)";

                    case AnalyzedIssueType.IssueType_RemoveFirewallRulesFromManifest:
                        return   "Remove Firewall Rules";

                    case AnalyzedIssueType.IssueType_AddSplashScreen:
                        return   "SplashScreens";

                    case AnalyzedIssueType.IssueType_RegistrationFreeCom_NeedingManifestSupport:
                        return   "Registration Free Com";

                    // This label and the LoaderSearchOrder candidate label further down report
                    // candidates rather than confirmed needs: executables that might need an
                    // alias, and DLLs in folders that might need a search order entry.
                    case AnalyzedIssueType.IssueType_HasCandidateExesFor_ExecutionAlias:
                        return   "Executable files that might need ExecutionAlias";

                    case AnalyzedIssueType.IssueType_HasInternalAppInstallerSetting:
                        return   "Manifest Setting for internal AppInstaller detected";

                    // The manifest setting and the file for an internal AppInstaller are separate
                    // members. Only the file case calls itself informational in its label.
                    case AnalyzedIssueType.IssueType_HasInternalAppInstallerFile:
                        return   "Internal AppInstaller file detected (informational)";

                    case AnalyzedIssueType.IssueType_HasServiceWithFilePathBasedArgument_NeedingAdjustment:
                        return   "Fix Service with File-based argument";

                    case AnalyzedIssueType.IssueType_Squirrel:
                        return   "Squirrel (updater) detected!";

                    // The labels beginning "Manifest" in this stretch describe consistency checks
                    // of the manifest against the captured files and shortcuts.
                    case AnalyzedIssueType.IssueType_MissingFile:
                        return   "Manifest referenced file missing from ingredients";

                    case AnalyzedIssueType.IssueType_BadLnk_Desktop7Shortcut:
                        return   "Manifest Desktop7Shortcut uses bad lnk";

                    case AnalyzedIssueType.IssueType_SingleStartMenuHasFolder:
                        return   "Manifest has a single Start Menu in a folder";

                    case AnalyzedIssueType.IssueType_ShortcutDuplication:
                        return   "Manifest has shortcut duplicated";

                    case AnalyzedIssueType.IssueType_CandidateLoaderSearchOrder:
                        return   "Dlls in folders are candidates for LoaderSearchOrder";

                    // No blank line separates the next few cases, but each still returns on its
                    // own; spacing has no effect on the switch.
                    case AnalyzedIssueType.IssueType_MissingAppVEmptyFolders:
                        return   "Detected AppVEmptyFolders missing from package";
                    case AnalyzedIssueType.IssueType_MissingStartupExtension:
                        return "Detected missing shortcut to Startup folder";
                    case AnalyzedIssueType.IssueType_UiAccessDetected:
                        return "Detected app with uiAccess=True";

                    case AnalyzedIssueType.IssueType_IncorrectFTADefault:
                        return "FTA Default set Incorrectly";

                    case AnalyzedIssueType.IssueType_VB6DllNeededForCOMRegistrations:
                        return "VB6 Runtime DLL needed in package";

                    // Run and RunOnce registry entries have separate members. The Run label says
                    // the entry was not fixed, while the RunOnce label further down calls it
                    // unsupported.
                    case AnalyzedIssueType.IssueTypeRunRegistryEntryNotFixed:
                        return "Unfixed Run registry entry detected.";

                    case AnalyzedIssueType.IssueType_MSIXAPPX_FileDetectedInPackage:
                        return "Presence of AppX or MSIX files in captured package";

                    case AnalyzedIssueType.IssueType_IsCandidateFor_packageWriteRedirectionCompatibilityShim:
                        return "Add packageWriteRedirectionCompatibilityShim";

                    case AnalyzedIssueType.IssueType_IsCandidateFor_InstalledLocationVirtualization:
                        return "InstalledLocationVirtualization Candidate";

                    case AnalyzedIssueType.IssueType_IsCandidateFor_DisableElectronSandbox:
                        return "ELECTRON_DISABLE_SANDBOX";

                    // For COM typelib, interface and ProgId registrations, each fixable member has
                    // an "Add ..." label and each unfixable member has a "not possible" label.
                    case AnalyzedIssueType.IssueType_ComTypelibNeedingManifestRegistrationFixable:
                        return "Add COM Typelib Registration to AppXManifest.";

                    case AnalyzedIssueType.IssueType_ComTypelibLackingManifestRegistrationUnFixable:
                        return "COM Typelib Registration not possible.";

                    case AnalyzedIssueType.IssueType_ComInterfaceNeedingManifestRegistrationFixable:
                        return "Add COM Interface Registration to AppXManifest.";

                    case AnalyzedIssueType.IssueType_ComInterfaceLackingManifestRegistrationUnFixable:
                        return "COM Interface Registration not possible.";

                    // COM server (CLSID) issues come in four members with four labels: add a
                    // server registration, add both server and interface, register an in-process
                    // entry as an exe server, or registration not possible.
                    case AnalyzedIssueType.IssueType_ComClsidNeedingManifestRegistration:
                        return "Add COM Server Registration to AppXManifest";

                    case AnalyzedIssueType.IssueType_ComClsidTypeLibNeedingAntiDisregardation:
                        return "Add Com Server/Interface to AppXManifest";

                    case AnalyzedIssueType.IssueType_ComClsidExeRegisteredViaInprocServer:
                        return  "Add COM InProc as ExeServer";

                    case AnalyzedIssueType.IssueType_ComClsidLackingManifestRegistration:
                        return "COM Server Registration not possible";

                    case AnalyzedIssueType.IssueType_ComProgIdNeedingManifestRegistrationFixable:
                        return "Add COM ProgId Registration to AppXManifest.";

                    case AnalyzedIssueType.IssueType_ComProgIdLackingManifestRegistrationUnFixable:
                        return "COM ProgId Registration not possible.";

                    // This label names both the WebView2 dependency and the InternetClient
                    // capability, so a single issue of this type covers both manifest changes.
                    case AnalyzedIssueType.IssueType_WebView2RequiementDetected:
                        return "Add WebView2 dependency & InternetClient Capability.";

                    case AnalyzedIssueType.IssueType_DotNetDesktopRuntimeRequiermentDetected:
                        return "Add DotNetDesktopRuntime pkg dependency.";

                    case AnalyzedIssueType.IssueType_ActiveCodePageNeedDetected:
                        return "Add ActiveCodePage need detected.";

                    case AnalyzedIssueType.IssueType_DisableMultipleInstancesOnApps:
                        return "Mark apps to restrict to single instance.";

                    case AnalyzedIssueType.IssueType_TerminateChildren:
                        return "Force terminate child processes of launched apps.";

                    //
                    // psfRuntime Related:
                    //
                    case AnalyzedIssueType.IssueType_EnablePsfRuntimeDebugging:
                        // Enabling and disabling PSF runtime debug logging are two separate
                        // members, each with its own label, rather than one member with a flag.
                        return "Enable PSF Runtime Debug Logging";

                    case AnalyzedIssueType.IssueType_DisablePsfRuntimeDebugging:
                        return "Disable PSF Runtime Debug Logging";

                    case AnalyzedIssueType.IssueType_BadOopsInPackage:
                        return "Bad file in package";

                    // This label names the file extension it concerns and states that no fix is
                    // available.
                    case AnalyzedIssueType.IssueTypePkgDef:
                        return ".PkgDef file found - no fix available currently.";

                    case AnalyzedIssueType.IssueTypeRunOnceRegistryEntryNotSupportable:
                        return "Unsupported RunOnce registry entry detected.";

                    case AnalyzedIssueType.IssueTypeUnsupportedExecutable:
                        return "Unsupported executables detected.";

                    // This label asks for manual intervention, unlike most labels here, which
                    // either describe an automatic change or only report a condition.
                    case AnalyzedIssueType.IssueTypeAppVScriptDetected:
                        return "App-V script detected - manual intervention required.";

                    // Finding VC runtime redistributables and finding a mixture of VC runtimes are
                    // separate members. Only the second label warns of a possible runtime problem.
                    case AnalyzedIssueType.IssueTypeVCRuntime:
                        return "VC runtime redistributables detected";

                    case AnalyzedIssueType.IssueTypeVCRuntimeNewer:
                        return "Mixture of VCRuntimes may cause runtime issue.";

                    // File system and registry write virtualization are separate members, so each
                    // can be reported on its own.
                    case AnalyzedIssueType.IssueType_AddFileSystemWriteVirtualization:
                        return "Add FileSystemWriteVirtualization";
                    case AnalyzedIssueType.IssueType_AddRegistryWriteVirtualization:
                        return "Add RegistryWriteVirtualization";

                    // This label speaks of runtimes needed on end-user systems, while the earlier
                    // desktop runtime case asks for a package dependency to be added.
                    case AnalyzedIssueType.IssueType_DotNetDepedenciesDetected:
                        return ".NET dependencies detected - end-user systems require runtimes.";

                    case AnalyzedIssueType.IssueType_HasJava:
                        return "Java detected";

                    case AnalyzedIssueType.IssueType_AddUpdateWhileInUse:
                        return "Add UpdateWhileInUse protection";

                    // Copying DLLs to the system folders and copying them to the package root are
                    // separate members with separate labels.
                    case AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToSystemFolders:
                        return "Copy dlls to System folders";


                    case AnalyzedIssueType.IssueType_IsCandidateFor_CopyDllsToPkgRoot:
                        return "Copy dlls to PkgRoot";

                    // Each capability to add gets its own label. InternetClient and
                    // InternetClientServer are distinct members here, apart from the WebView2
                    // case, which also mentions InternetClient.
                    case AnalyzedIssueType.IssueType_IsCandidateFor_AllowElevation_Capability:
                        return "Add 'Allow Elevation' capability to AppXManifest";

                    case AnalyzedIssueType.IssueType_AddCapability_InternetClient:
                        return "Add 'Internet Client' capability to AppXManifest";


                    case AnalyzedIssueType.IssueType_AddCapability_InternetClientServer:
                        return "Add 'Internet ClientServer' capability to AppXManifest";

                    case AnalyzedIssueType.IssueType_ShortCut_LinkToMissingTarget:
                        return "Shortcuts to missing target";

                    // This member stands for the absence of issues. Its label reads as a status
                    // message, so an entry of this type reports that nothing remains rather than
                    // describing a problem.
                    case AnalyzedIssueType.IssueType_PlaceholderForNoIssues:
                        return "No remaining issues detected.";

                    // Types without a case get IssueType.ToString(). For an enum this is the
                    // member's identifier, so a member added without a case here shows its raw
                    // name. A numeric value that matches no member, such as one cast from 999,
                    // shows as "999".
                    default:
                        return IssueType.ToString();
                }
            }
        }
    }
}
