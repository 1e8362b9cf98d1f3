/*
 * Assigns a fixed number to each kind of issue that packaging analysis can report, grouped in
 * sparse numeric ranges with gaps between them. Every kind named UnFixable or Lacking sits between
 * 150 and 253, often as a counterpart of a lower Fixable-named kind, though no single offset links
 * each pair. Zero is the unknown kind and 999 the no-issues marker. Anything that stores or
 * compares these values must keep the declared numbers rather than the declaration order.
 */
using RepackageMsix.PeInfo;

namespace RepackageMsix.Analysis
{
    /// <summary>
    /// Casting an int that matches no member, such as 8, still yields a value of this type, so a
    /// switch over it can meet unnamed values.
    /// </summary>
    public enum AnalyzedIssueType
    {
        /// <summary>
        /// Zero is the default for any field of this type that is never assigned, so an unset issue
        /// reads as this unknown kind.
        /// </summary>
        IssueTypeUnknown = 0,
        IssueType_Fix_MasterPackager = 1,
        IssueType_Fix_AdvancedInstaller = 2,
        IssueType_Fix_RemoveShortcutsToDesktopFromAppXManifest = 3,
        IssueType_RemoveUninstallers = 4,
        IssueType_UnnecessaryRegistry_ForRemoval = 5,
        IssueType_UnnecessaryFiles_ForRemoval = 6,
        IssueType_Fix_ShortNamesInCom = 7,
        IssueType_AppUsedFoldersInStartMenu = 10,
        IssueType_Squirrel = 15, // Internals of Squirrel app not pull out when converting
        IssueType_IncorrectVFSMappings = 21,
        IssueType_MissingStartupExtension = 22,
        IssueType_ShortCut_LinkToURL = 23,
        IssueType_MultipleStartMenuShortcutsNeedFolderOrganization = 24,
        IssueTypeFTA_Type_NotSupported = 25,
        /// <summary>
        /// Counterpart of IssueTypeFTAsNeedingShellManifestSupportUnFixable at 246.
        /// </summary>
        IssueTypeFTAsNeedingShellManifestSupportFixable = 26,
        IssueType_IncorrectFTADefault = 27,
        IssueType_VB6DllNeededForCOMRegistrations = 28,

        IssueTypeShellEx_ContextMenu_NeedingManifestSupportFixable = 30, // MTPAdvancedContextMenu.dll
        /// <summary>
        /// Each Fixable-named shell handler from 30 to 36 has an UnFixable-named counterpart
        /// between 210 and 219, with no constant offset; for example, ContextMenu 30 pairs with
        /// 210, but PropertyHandler 31 pairs with 214.
        /// </summary>
        IssueTypeShellEx_PropertyHandler_NeedingManifestSupportFixable = 31,
        IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportFixable = 32,
        IssueTypeShellEx_PreviewHandler_NeedingManifestSupportFixable = 33,
        IssueTypeShellEx_IconHandler_NeedingManifestSupportFixable = 34,
        IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportFixable = 35,
        IssueType_PropertyMetaDataHandler_NeedingManifestSupportFixable = 36,

        /// <summary>
        /// Counterpart of IssueType_ControlPanelApplet_NeedingManifestSupportUnFixable at 230.
        /// </summary>
        IssueType_ControlPanelApplet_NeedingManifestSupportFixable = 40,
        IssueType_Protocol_NeedingManifestSupport = 45,

        /// <summary>
        /// COM kinds 50, 51 and 52 each have a Lacking-named counterpart exactly 100 higher, at
        /// 150, 151 and 152, but the ProgId pair breaks this, with 55 against 153.
        /// </summary>
        IssueType_ComTypelibNeedingManifestRegistrationFixable = 50,
        IssueType_ComInterfaceNeedingManifestRegistrationFixable = 51,
        IssueType_ComClsidNeedingManifestRegistration = 52,
        IssueType_ComClsidTypeLibNeedingAntiDisregardation = 53,
        IssueType_ComClsidExeRegisteredViaInprocServer = 54,
        IssueType_ComProgIdNeedingManifestRegistrationFixable = 55,

        IssueTypeFontsNeedingManifestSupport = 60,

        /// <summary>
        /// 61 pairs with the UnFixable-named kind at 240 and 62 with 245, while 63 has no
        /// counterpart.
        /// </summary>
        IssueType_AppPaths_Needing_LoaderSearchOrderFixable = 61,
        IssueType_PathToLoaderSearchOrderFixable = 62,
        IssueType_CandidateLoaderSearchOrder = 63,

        /// <summary>
        /// Counterpart of IssueType_AppPaths_Needing_ExecutionAliasUnFixable at 241.
        /// </summary>
        IssueType_AppPaths_Needing_ExecutionAliasFixable = 65,
        IssueType_HasServiceWithFilePathBasedArgument_NeedingAdjustment = 66,
        IssueType_EventProvider_NeedingManifestSupport = 67,

        /// <summary>
        /// Adding and removing firewall rules are separate kinds, and the UnFixable-style firewall
        /// case is IssueType_AddFirewallRuleUnfixible at 160.
        /// </summary>
        IssueType_AddFirewallRulesToManifest = 68,
        IssueType_RemoveFirewallRulesFromManifest = 69,
        IssueType_UiAccessDetected = 70,
        IssueType_WebView2RequiementDetected = 71,
        IssueType_ActiveCodePageNeedDetected = 72,

        IssueType_MissingFile = 80,
        IssueType_MissingAppVEmptyFolders = 81,

        // .LNK Stuff
        IssueType_BadLnk_Desktop7Shortcut = 82,
        IssueType_SingleStartMenuHasFolder = 83, // this is to correct the file system cache
        IssueType_ShortcutDuplication = 84,                 // e.g,. 1) App.lnk 2) App Uninstall.lnk -> Both found to point at App.exe

        // Miscellaneous Registry fixes
        IssueType_UnnecessarySchemas_ForRemoval = 90,
        IssueType_IsCandidateFor_InstalledLocationVirtualization = 100,
        IssueType_IsCandidateFor_DisableElectronSandbox = 101,

        IssueTypeRunRegistryEntryNotFixed = 110,
        IssueType_DisableMultipleInstancesOnApps = 111,
        IssueType_TerminateChildren = 112,

        /// <summary>
        /// Two separate kinds, 119 and 120, one for each copy destination.
        /// </summary>
        IssueType_IsCandidateFor_CopyDllsToSystemFolders = 119,
        IssueType_IsCandidateFor_CopyDllsToPkgRoot = 120,

        IssueType_AddSplashScreen = 121,

        IssueType_RegistrationFreeCom_NeedingManifestSupport = 122,

        IssueType_HasCandidateExesFor_ExecutionAlias = 123,
        IssueType_HasInternalAppInstallerSetting = 124,
        IssueType_HasInternalAppInstallerFile = 125,

        IssueType_IsCandidateFor_AllowElevation_Capability = 126,
        IssueType_AddCapability_InternetClient = 127,
        IssueType_AddCapability_InternetClientServer = 128,

        IssueType_IsCandidateFor_packageWriteRedirectionCompatibilityShim = 129,
        /// <summary>
        /// IssueTypeVCRuntime at 131 and IssueTypeVCRuntimeNewer at 301 are distinct kinds far
        /// apart in value.
        /// </summary>
        IssueTypeVCRuntime = 131,
        IssueType_HasJava = 132,

        IssueType_AddFileSystemWriteVirtualization = 140,
        IssueType_AddRegistryWriteVirtualization = 141,
        IssueType_AddUpdateWhileInUse = 143,
        /// <summary>
        /// Enabling and disabling runtime debugging are two kinds, 145 and 146, rather than one
        /// kind with a setting.
        /// </summary>
        IssueType_EnablePsfRuntimeDebugging = 145,
        IssueType_DisablePsfRuntimeDebugging = 146,
        IssueType_MSIXAPPX_FileDetectedInPackage = 149,

        //
        // Same as before, only the lack of the registration entry means the ProgId or CLSID etc type is not known to the operating system
        // So those would usually be private to the app, and so we cannot be certain loading it by OS resource reference is needed
        // OR if it is something the app has just been locked into using - in the latter case we would in thr future then need to 
        //  move to treating it as one of the only above listed IssueTypes (in eg. not Unknown but e.g., Type_ComTypelibNeedingManifestRegistration
        //
        IssueType_ComTypelibLackingManifestRegistrationUnFixable = 150,
        IssueType_ComInterfaceLackingManifestRegistrationUnFixable = 151,
        IssueType_ComClsidLackingManifestRegistration = 152,
        IssueType_ComProgIdLackingManifestRegistrationUnFixable = 153,
        /// <summary>
        /// Exists only in Unsupported form; no Fixable-named ClsidMatch kind is declared.
        /// </summary>
        IssueType_CopycatClasses_ClsidMatch_Unsupported = 155,
        IssueType_AddFirewallRuleUnfixible = 160,
        /// <summary>
        /// A detection kind placed inside the range otherwise used for Lacking, Unsupported and
        /// UnFixable kinds.
        /// </summary>
        IssueType_DotNetDesktopRuntimeRequiermentDetected = 170,

        /// <summary>
        /// Handlers 211, 212, 213, 220, 221, 222 and 223 (Data, Drop, Info, Copyhook, Column,
        /// PropertySheet and Image) have no Fixable-named counterpart below 150.
        /// </summary>
        IssueTypeShellEx_ContextMenu_NeedingManifestSupportUnFixable = 210,
        IssueTypeShellEx_DataHandler_NeedingManifestSupportUnFixable = 211,
        IssueTypeShellEx_DropHandler_NeedingManifestSupportUnFixable = 212,
        IssueTypeShellEx_InfoHandler_NeedingManifestSupportUnFixable = 213,
        IssueTypeShellEx_PropertyHandler_NeedingManifestSupportUnFixable = 214,
        IssueTypeShellEx_ThumbnailHandler_NeedingManifestSupportUnFixable = 215,
        IssueTypeShellEx_PreviewHandler_NeedingManifestSupportUnFixable = 216,
        IssueTypeShellEx_IconHandler_NeedingManifestSupportUnFixable = 217,
        IssueTypeShellEx_DragAndDropHandler_NeedingManifestSupportUnFixable = 218,
        IssueType_PropertyMetaDataHandler_NeedingManifestSupportUnFixable = 219,
        IssueTypeShellEx_CopyhookHandler_NeedingManifestSupportUnFixable = 220,
        IssueTypeShellEx_ColumnHandler_NeedingManifestSupportUnFixable = 221,
        IssueTypeShellEx_PropertySheetHandler_NeedingManifestSupportUnFixable = 222,
        IssueTypeShellEx_ImageHandler_NeedingManifestSupportUnFixable = 223,

        IssueType_ControlPanelApplet_NeedingManifestSupportUnFixable = 230,

        IssueType_AppPaths_Needing_LoaderSearchOrderUnFixable = 240,
        IssueType_AppPaths_Needing_ExecutionAliasUnFixable = 241,
        IssueType_ShortCut_LinkToMissingTarget = 242,

        IssueType_PathToLoaderSearchOrderUnFixable = 245,

        IssueTypeFTAsNeedingShellManifestSupportUnFixable = 246,

        IssueTypePkgDef = 247,
        IssueType_BadOopsInPackage = 250,
        IssueTypeUnsupportedExecutable = 252,
        IssueTypeRunOnceRegistryEntryNotSupportable = 253,

        /// <summary>
        /// Kinds 260 to 262 carry neither Fixable nor UnFixable in their names.
        /// </summary>
        IssueTypeShellEx_PinToTaskbarHandler_NeedingManifestSupport = 260,
        IssueTypeShellEx_PinToStartMenuHandler_NeedingManifestSupport = 261,
        IssueTypeShellEx_StructuredStorageHandler_NeedingManifestSupport = 262,
        /// <summary>
        /// 300 to 302 form the highest block below the 999 marker.
        /// </summary>
        IssueTypeAppVScriptDetected = 300,
        IssueTypeVCRuntimeNewer = 301,
        IssueType_DotNetDepedenciesDetected = 302,

        /// <summary>
        /// Sits at 999, above every other value, so sorting by number puts it last, and it is
        /// distinct from IssueTypeUnknown at 0.
        /// </summary>
        IssueType_PlaceholderForNoIssues = 999
    }
}
