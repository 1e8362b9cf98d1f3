/*
 * Holds one detected packaging issue: a type tag, fix-status flags, and many per-category result
 * lists. Each constructor overload is picked by the type of its payload and fills only the
 * matching list; every other list stays at its initial empty instance. Some overloads store the
 * caller's list by reference, some wrap a single entry point in a one-item list, and some copy or
 * transform items. Several overloads ignore the type argument and set a fixed IssueType. The flags
 * feed the derived display properties IssueFixedAsString, IssueButtonAvailable and AutomationId.
 */
using System.Collections.Generic;
using System.Diagnostics.Eventing;
using System.Windows.Controls;
using RepackageMsix.Interfaces;
using RepackageMsix.IPackage;
using IDesktop6 = RepackageMsix.IPackage.Desktop6;
using IFoundation = RepackageMsix.IPackage.Foundation;
using IUap3 = RepackageMsix.IPackage.Uap3;
using IUap4 = RepackageMsix.IPackage.Uap4;
using IUap5 = RepackageMsix.IPackage.Uap5;
using IUap6 = RepackageMsix.IPackage.Uap6;

namespace RepackageMsix.Analysis
{
    public partial class AnalyzedIssue
    {
        /// <summary>
        /// Display text for the fixed state. The not-fixable flag takes priority over IssueFixed,
        /// so an unfixable issue shows "n/a" even if IssueFixed is true. Otherwise bool.ToString
        /// gives "True" or "False".
        /// </summary>
        public string IssueFixedAsString
        {
            get
            {
                if (IssueNotFixableAtCurrent)
                {
                    return "n/a";
                }
                else return IssueFixed.ToString();
            }
        }
        /// <summary>
        /// Every constructor here assigns this, except the List&lt;string&gt; overload when its
        /// type matches none of its branches; in that case it keeps the enum's default value.
        /// </summary>
        public AnalyzedIssueType IssueType { get; set; }
        public bool IssueFixed { get; set; }
        /// <summary>
        /// Starts false. In this file only the AnalyzedAppPath overload sets it, true for both
        /// loader-search-order branches and for the execution-alias unfixable branch.
        /// </summary>
        public bool IssueNotFixableAtCurrent { get; set; } = false;
        /// <summary>
        /// Reason text shown for an unfixable issue. Only the execution-alias unfixable branch of
        /// the AnalyzedAppPath overload fills it; otherwise it stays empty.
        /// </summary>
        public string WhyIssueNotFixable { get; set; } = "";
        /// <summary>
        /// Starts true, so IssueButtonAvailable is false for a new issue until something outside
        /// these constructors clears this flag.
        /// </summary>
        public bool IsTempDisabled { get; set; } = true;
        /// <summary>
        /// True only when all three flags are false: not fixed, not marked unfixable and not
        /// temporarily disabled. For example, a new issue with IsTempDisabled still at its default
        /// true gives false; after IsTempDisabled is set false with the other two still false, it
        /// gives true.
        /// </summary>
        public bool IssueButtonAvailable
        {
            get
            {
                if (IssueFixed == false && IssueNotFixableAtCurrent == false && IsTempDisabled == false) return true;
                else return false;
            }
        }
        public string AutomationId
        {
            // Appends the numeric value of IssueType to a fixed prefix, so each issue type gets a
            // distinct identifier; an enum value of 12 would give "Button_Fixit_Type12". Two
            // issues of the same type share the same identifier.
            get { return "Button_Fixit_Type" + (int)IssueType; }
        }

        /// <summary>
        /// Filled by the Ingredient-list overload only when the type is
        /// IssueTypeFontsNeedingManifestSupport; that overload assigns the caller's list itself.
        /// </summary>
        public List<Ingredient> IngredientList = new List<Ingredient>();
        /// <summary>
        /// Starts null rather than empty, unlike the list members, so readers must check for null
        /// before use.
        /// </summary>
        public AnalyzedInternalAppInstaller Analyzed_InternalAppInstaller_Issue { get; set; } = null;
        /// <summary>
        /// This member and the next have no initializer and stay null unless assigned outside these
        /// constructors.
        /// </summary>
        public AnalyzedWriteVirtualization AnalyzedWriteVirtualizationState { get; set; }
        public AnalyzedAppXMsixFilesInPackage AnalyzedAppXMsixFilesInPackageLists { get; set; }
        /// <summary>
        /// Assigned by reference from the AnalyzedShortcutToDesktopInManifest-list overload.
        /// </summary>
        public List<AnalyzedShortcutToDesktopInManifest> AnalyzedShortcutToDesktopInManifest_IssueList = new List<AnalyzedShortcutToDesktopInManifest>();
        /// <summary>
        /// Filled by the List&lt;string&gt; overload only for IssueTypeFTA_Type_NotSupported.
        /// </summary>
        public List<string> AnalyzedFTA_Type_NotSupportedList = new List<string>();
        public List<AnalyzedFtaShellCommandIssue> FTAAnalyzedShellCommandIssueList = new List<AnalyzedFtaShellCommandIssue>();
        public List<RegistryEntryPoint> FTA_AnalyzedRegistryFTAShellEntrypointList = new List<RegistryEntryPoint>();
        public List<AnalyzedFtaShellInCorrectlySetDefault> FTA_AnalyzedRegistryFTAShellInCorrectlySetDefaultList = new List<AnalyzedFtaShellInCorrectlySetDefault>();
        public List<AnalyzedFtaShellEx_ColumnHandler_EntryPoint> ShexAnalyzed_ColumnHandler_IssueList = new List<AnalyzedFtaShellEx_ColumnHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_ContextMenu_EntryPoint> ShexAnalyzed_ContentMenu_IssueList = new List<AnalyzedFtaShellEx_ContextMenu_EntryPoint>();
        public List<AnalyzedFtaShellEx_CopyhookHandler_EntryPoint> ShexAnalyzed_CopyhookHandler_IssueList = new List<AnalyzedFtaShellEx_CopyhookHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_DataHandler_EntryPoint> ShexAnalyzed_DataHandler_IssueList = new List<AnalyzedFtaShellEx_DataHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint> ShexAnalyzed_DragAndDropHandler_IssueList = new List<AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_DropHandler_EntryPoint> ShexAnalyzed_DropHandler_IssueList = new List<AnalyzedFtaShellEx_DropHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_IconHandler_EntryPoint> ShexAnalyzed_IconHandler_IssueList = new List<AnalyzedFtaShellEx_IconHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_InfoHandler_EntryPoint> ShexAnalyzed_InfoHandler_IssueList = new List<AnalyzedFtaShellEx_InfoHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_PreviewHandler_EntryPoint> ShexAnalyzed_PreviewHandler_IssueList = new List<AnalyzedFtaShellEx_PreviewHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_PropertyHandler_EntryPoint> ShexAnalyzed_PropertyHandler_IssueList = new List<AnalyzedFtaShellEx_PropertyHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_PropertySheetHandler_EntryPoint> ShexAnalyzed_PropertySheetHandler_IssueList = new List<AnalyzedFtaShellEx_PropertySheetHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_ThumbnailHandler_EntryPoint> ShexAnalyzed_ThumbnailHandler_IssueList = new List<AnalyzedFtaShellEx_ThumbnailHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_PinToTaskbarHandler_EntryPoint> ShexAnalyzed_PinToTaskbarHandler_IssueList = new List<AnalyzedFtaShellEx_PinToTaskbarHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_PinToStartMenuHandler_EntryPoint> ShexAnalyzed_PinToStartMenuHandler_IssueList = new List<AnalyzedFtaShellEx_PinToStartMenuHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_ImageHandler_EntryPoint> ShexAnalyzed_ImageHandler_IssueList = new List<AnalyzedFtaShellEx_ImageHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_StructuredStorageHandler_EntryPoint> ShexAnalyzed_StructuredStorageHandler_IssueList = new List<AnalyzedFtaShellEx_StructuredStorageHandler_EntryPoint>();
        public List<Analyzed_PropertyMetadataHandler_EntryPoint> Analyzed_PropertyMetadataHandler_IssueList = new List<Analyzed_PropertyMetadataHandler_EntryPoint>();
        /// <summary>
        /// Fixable and unfixable control-panel applets are kept in separate lists. Neither list is
        /// filled by the constructors shown here.
        /// </summary>
        public List<AnalyzedControlPanelApplet> AnalyzedControlPanelApplet_IssueListFixable = new List<AnalyzedControlPanelApplet>();
        public List<AnalyzedControlPanelApplet> AnalyzedControlPanelApplet_IssueListUnFixable = new List<AnalyzedControlPanelApplet>();
        public List<AnalyzedProtocol_EntryPoint> Analyzed_Protocol_IssueList = new List<AnalyzedProtocol_EntryPoint>();
        /// <summary>
        /// Filled by reference from the Ingredient-list overload for
        /// IssueType_UnnecessaryFiles_ForRemoval.
        /// </summary>
        public List<Ingredient> AnalyzedFilesForRemoval { get; set; } = new List<Ingredient>();
        public List<string> AnalyzedRegistryForRemoval { get; set; } = new List<string>();
        /// <summary>
        /// The fixable and unfixable loader-search-order path lists each take the caller's list
        /// from the List&lt;string&gt; overload, under their own issue type.
        /// </summary>
        public List<string> AnalyzedPathToLoaderSearchOrderListFixable { get; set; } = new List<string>();
        public List<string> AnalyzedPathToLoaderSearchOrderListUnFixable { get; set; } = new List<string>();
        public List<NameSpace> AnalyzedSchemasForRemoval { get; set; } = new List<NameSpace>();
        /// <summary>
        /// Keyed by ExeName. The AnalyzedAppPath overload appends a new entry or merges directories
        /// into an existing entry with the same exe name, ignoring case.
        /// </summary>
        public List<AnalyzedAppPath> Analyzed_AppPaths_Dll_IssueListFixable { get; set; } = new List<AnalyzedAppPath>();
        public List<AnalyzedAppPath> Analyzed_AppPaths_Dll_IssueListUnFixable { get; set; } = new List<AnalyzedAppPath>();
        /// <summary>
        /// Shared by the fixable and unfixable execution-alias branches. The two are told apart by
        /// IssueNotFixableAtCurrent, not by separate lists.
        /// </summary>
        public List<AnalyzedAppPath> Analyzed_AppPaths_Exe_IssueList { get; set; } = new List<AnalyzedAppPath>();
        /// <summary>
        /// Unlike most lists, this one receives copies of the caller's items, not the caller's list
        /// object.
        /// </summary>
        public List<AnalyzedEventHandlerManFile> Analyzed_EventHandlerManFile_IssueList { get; set; } = new List<AnalyzedEventHandlerManFile>();
        public List<AnalyzedFirewallRegistryRule> Analyzed_FirewallRegistryRule_IssueList { get; set; } = new List<AnalyzedFirewallRegistryRule>();
        public List<AnalyzedFirewallManifestRules> Analyzed_FirewallManifestRules_IssueList { get; set; } = new List<AnalyzedFirewallManifestRules>();
        public List<AnalyzedRegistrationFreeComs> Analyzed_RegistrationFreeComs_IssueList { get; set; } = new List<AnalyzedRegistrationFreeComs>();
        public List<IDesktop6.Service> Analyzed_d6Service { get; set; } = new List<IDesktop6.Service>();
        public List<AnalyzedSquirrel_Data> Analyzed_Squirrel_Data_IssueList { get; set; } = new List<AnalyzedSquirrel_Data>();
        public List<AnalyzedMissingFile> Analyzed_MissingFiles { get; set; } = new List<AnalyzedMissingFile>();
        public List<AnalyzedShortcutNeedingStartupExtension> Analyzed_ShortcutNeedingStartupExtension { get; set; } = new List<AnalyzedShortcutNeedingStartupExtension>();
        public List<AnalyzedElectron> Analyzed_Electrons { get; set; } = new List<AnalyzedElectron>();
        public List<AnalyzedDesktop7Shortcut> Analyzed_Desktop7Shortcut_IssueList { get; set; } = new List<AnalyzedDesktop7Shortcut>();
        public List<IFoundation.Application> AnalyzedMultipleStartMenuShortcutsNeedFolderOrganizationList { get; set; } = new List<IFoundation.Application>();
        public List<AnalyzedAppVEmptyFolder> AnalyzedAppVEmptyFolders_IssueList { get; set; } = new List<AnalyzedAppVEmptyFolder>();
        public List<AnalyzedCOMShortName> Analyzed_COMShortNameList = new List<AnalyzedCOMShortName>();
        /// <summary>
        /// The three fixable COM registration lists and the nonfixable one all hold AnalyzedClsid;
        /// which list an item belongs to defines its category.
        /// </summary>
        public List<AnalyzedClsid> AnalyzedFixable_Com_Registrations_IssueList { get; set; } = new List<AnalyzedClsid>();
        public List<AnalyzedClsid> AnalyzedFixable_Com_And_ProgId_AntiDisRegardation_IssueList { get; set; } = new List<AnalyzedClsid>();
        public List<AnalyzedClsid> AnalyzedFixable_Com_InProcServerWith_Exe_IssueList { get; set; } = new List<AnalyzedClsid>();
        public List<AnalyzedClsid> AnalyzedNonfixable_Com_Registrations_IssueList { get; set; } = new List<AnalyzedClsid>();
        public List<AnalyzedComTypelib> AnalyzedTypeLibList { get; set; } = new List<AnalyzedComTypelib>();
        public List<AnalyzedComInterface> AnalyzedComInterfaceList { get; set; } = new List<AnalyzedComInterface>();
        public List<AnalyzedComProgId> AnalyzedFixable_Com_ProgIdRegistrations_IssueList { get; set; } = new List<AnalyzedComProgId>();
        public List<AnalyzedComProgId> AnalyzedNonfixable_Com_ProgIdRegistrations_IssueList { get; set; } = new List<AnalyzedComProgId>();
        public List<AnalyzedPkgDef> AnalyzedPkgDefList { get; set; } = new List<AnalyzedPkgDef>();
        public List<AnalyzedVC_RuntimeFile> AnalyzedVCRuntimeFileList { get; set; } = new List<AnalyzedVC_RuntimeFile>();
        /// <summary>
        /// Built item by item from Ingredients by the Ingredient-list overload when the type is
        /// IssueType_UiAccessDetected.
        /// </summary>
        public List<AnalyzedFileWithUiAccess> AnalyzedFileWithUiAccessList { get; set; } = new List<AnalyzedFileWithUiAccess>();
        public List<AnalyzedAppVScript> AnalyzedAppVScriptList { get; set; } = new List<AnalyzedAppVScript>();
        public List<AnalyzedDotNetDependency> AnalyzedDotNetDepedenciesDetectedList { get; set; } = new List<AnalyzedDotNetDependency>();
        /// <summary>
        /// Constructed with a null argument, so this member is never null even when no Java version
        /// was analyzed.
        /// </summary>
        public AnalyzedJavaVersion AnalyzedJavaVersion { get; set; } = new AnalyzedJavaVersion(null);
        public List<AnalyzedVFSMapping> AnalyzedVFSMappingsList { get; set; } = new List<AnalyzedVFSMapping>();
        public List<AnalyzedStartMenuFolder> AnalyzedStartMenuFolderList { get; set; } = new List<AnalyzedStartMenuFolder>();
        /// <summary>
        /// Assigned by reference from the StartMenuItem-list overload.
        /// </summary>
        public List<StartMenuItem> AnalyzedShortcutsToMissingTargetList { get; set; } = new List<StartMenuItem>();
        public List<AnalyzedDesktop7Shortcut> Analyzed_DuplicateShortcut_IssueList { get; set; } = new List<AnalyzedDesktop7Shortcut>();
        public List<AnalyzedUninstaller> AnalyzedUninstallerList { get; set; } = new List<AnalyzedUninstaller>();
        public List<AnalyzedUnsupportedExecutable> AnalyzedUnsupportedExecutableList { get; set; } = new List<AnalyzedUnsupportedExecutable>();
        public List<AnalyzedRunRegistryEntry> AnalyzedRunRegistryEntryList { get; set; } = new List<AnalyzedRunRegistryEntry>();
        public List<AnalyzedRunOnceRegistryEntry> AnalyzedRunOnceRegistryEntryList { get; set; } = new List<AnalyzedRunOnceRegistryEntry>();
        /// <summary>
        /// Assigned by reference from the Ingredient-list overload for IssueType_BadOopsInPackage.
        /// </summary>
        public List<Ingredient> AnalyzedBadOppsInPackageList { get; set; } = new List<Ingredient>();
        /// <summary>
        /// Assigned by reference from the List&lt;string&gt; overload for
        /// IssueType_CandidateLoaderSearchOrder.
        /// </summary>
        public List<string> AnalyzedCandidateForLoaderSearchOrderList { get; set; } = new List<string>();
        public AnalyzedExeCandidatesForExecutionAlias AnalyzedExeCandidatesForExecutionAlias { get; set; } = new AnalyzedExeCandidatesForExecutionAlias();
        public List<AnalyzedActiveCodePage> AnalyzedActiveCodePage_IssueList { get; set; } = new List<AnalyzedActiveCodePage>();

        /// <summary>
        /// Used when no payload is known; marks the type as unknown so AutomationId still yields a
        /// defined suffix.
        /// </summary>
        public AnalyzedIssue()
        {
            IssueType = AnalyzedIssueType.IssueTypeUnknown;
        }
        /// <summary>
        /// Sets only the type. Every list keeps its empty initial instance, and the flags keep
        /// their defaults.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type)
        {
            IssueType = type;
        }
        /// <summary>
        /// Routes the string list to one of five lists by issue type. The caller's list is stored
        /// by reference, so later changes by the caller show up here. Any other type sets nothing,
        /// leaving IssueType at the enum default and all lists empty.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<string> analyzedList)
        {
            if (type == AnalyzedIssueType.IssueType_UnnecessaryRegistry_ForRemoval)
            {
                IssueType = AnalyzedIssueType.IssueType_UnnecessaryRegistry_ForRemoval;
                AnalyzedRegistryForRemoval = analyzedList;
            }
            else if (type == AnalyzedIssueType.IssueType_PathToLoaderSearchOrderFixable)
            {
                IssueType = AnalyzedIssueType.IssueType_PathToLoaderSearchOrderFixable;
                AnalyzedPathToLoaderSearchOrderListFixable = analyzedList;
            }
            else if (type == AnalyzedIssueType.IssueType_PathToLoaderSearchOrderUnFixable)
            {
                IssueType = AnalyzedIssueType.IssueType_PathToLoaderSearchOrderUnFixable;
                AnalyzedPathToLoaderSearchOrderListUnFixable = analyzedList;
            }
            else if (type == AnalyzedIssueType.IssueType_CandidateLoaderSearchOrder)
            {
                IssueType = AnalyzedIssueType.IssueType_CandidateLoaderSearchOrder;
                AnalyzedCandidateForLoaderSearchOrderList = analyzedList;
            }
            else if (type == AnalyzedIssueType.IssueTypeFTA_Type_NotSupported)
            {
                IssueType = AnalyzedIssueType.IssueTypeFTA_Type_NotSupported;
                AnalyzedFTA_Type_NotSupportedList = analyzedList;
            }
        }
        /// <summary>
        /// Overloads like this one are selected at compile time by the element type of the list.
        /// Each stores the passed list by reference and uses the given type as is.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedCOMShortName> AnalyzedCOMShortNameList)
        {
            IssueType = type;
            Analyzed_COMShortNameList = AnalyzedCOMShortNameList;
        }
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedStartMenuFolder> asmfList)
        {
            IssueType = type;
            AnalyzedStartMenuFolderList = asmfList;
        }
        public AnalyzedIssue(AnalyzedIssueType type, List<StartMenuItem> smiList)
        {
            IssueType = type;
            AnalyzedShortcutsToMissingTargetList = smiList;
        }
        /// <summary>
        /// Sets the type first, then decides which list gets the ingredients. A type not covered by
        /// the four branches keeps the type but drops the ingredients, so every list stays empty.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<Ingredient> fileingredients)
        {
            IssueType = type;
            if (type == AnalyzedIssueType.IssueTypeFontsNeedingManifestSupport)
            {
                IngredientList = fileingredients;
            }
            else if (type == AnalyzedIssueType.IssueType_UnnecessaryFiles_ForRemoval)
            {
                AnalyzedFilesForRemoval = fileingredients;
            }
            else if (type == AnalyzedIssueType.IssueType_UiAccessDetected)
            {
                // Wraps each ingredient in a new AnalyzedFileWithUiAccess, keeping input order;
                // three ingredients give three wrappers. Other items of the wrapper are left unset
                // here.
                foreach (Ingredient CurrentFingredient in fileingredients)
                {
                    AnalyzedFileWithUiAccess CurrentFileWithUiAccess = new AnalyzedFileWithUiAccess();
                    CurrentFileWithUiAccess.ingredient = CurrentFingredient;
                    AnalyzedFileWithUiAccessList.Add(CurrentFileWithUiAccess);
                }
            }
            else if (type == AnalyzedIssueType.IssueType_BadOopsInPackage)
            {
                AnalyzedBadOppsInPackageList = fileingredients;
            } 
        }
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedShortcutToDesktopInManifest> analyzedShortcutToDesktopInManifestList)
        {
            IssueType = type;
            AnalyzedShortcutToDesktopInManifest_IssueList = analyzedShortcutToDesktopInManifestList;
        }

        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedUninstaller> inputList)
        {
            IssueType = type;
            AnalyzedUninstallerList = inputList;
        }
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedFtaShellCommandIssue> fTAAnalyzedShellCommandIssueList)
        {
            IssueType = type;
            FTAAnalyzedShellCommandIssueList = fTAAnalyzedShellCommandIssueList;
        }
        /// <summary>
        /// The type argument is ignored; IssueType is always IssueType_IncorrectFTADefault,
        /// whatever the caller passes.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedFtaShellInCorrectlySetDefault> fta_AnalyzedInCorrectlySetList)
        {
            IssueType = AnalyzedIssueType.IssueType_IncorrectFTADefault;
            FTA_AnalyzedRegistryFTAShellInCorrectlySetDefaultList = fta_AnalyzedInCorrectlySetList;
        }
        /// <summary>
        /// Adds to the list created by the field initializer, so the resulting issue holds this
        /// single entry point.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_ContextMenu_EntryPoint ep)
        {
            IssueType = type;
            ShexAnalyzed_ContentMenu_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_PropertyHandler_EntryPoint ep)
        {
            IssueType = type;
            ShexAnalyzed_PropertyHandler_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, List<Analyzed_PropertyMetadataHandler_EntryPoint> epList)
        {
            IssueType = type;
            Analyzed_PropertyMetadataHandler_IssueList = epList;
        }
        /// <summary>
        /// Ignores the passed type and always records the drop-handler issue as unfixable. The
        /// info, data, copyhook, column, property-sheet and image handler overloads below do the
        /// same.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_DropHandler_EntryPoint ep)
        {
            IssueType = AnalyzedIssueType.IssueTypeShellEx_DropHandler_NeedingManifestSupportUnFixable;
            ShexAnalyzed_DropHandler_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_InfoHandler_EntryPoint ep)
        {
            IssueType = AnalyzedIssueType.IssueTypeShellEx_InfoHandler_NeedingManifestSupportUnFixable;
            ShexAnalyzed_InfoHandler_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_DataHandler_EntryPoint ep)
        {
            IssueType = AnalyzedIssueType.IssueTypeShellEx_DataHandler_NeedingManifestSupportUnFixable;
            ShexAnalyzed_DataHandler_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_IconHandler_EntryPoint ep)
        {
            IssueType = type;
            ShexAnalyzed_IconHandler_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint ep)
        {
            IssueType = type;
            ShexAnalyzed_DragAndDropHandler_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_CopyhookHandler_EntryPoint ep)
        {
            IssueType = AnalyzedIssueType.IssueTypeShellEx_CopyhookHandler_NeedingManifestSupportUnFixable;
            ShexAnalyzed_CopyhookHandler_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_ColumnHandler_EntryPoint ep)
        {
            IssueType = AnalyzedIssueType.IssueTypeShellEx_ColumnHandler_NeedingManifestSupportUnFixable;
            ShexAnalyzed_ColumnHandler_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_PropertySheetHandler_EntryPoint ep)
        {
            IssueType = AnalyzedIssueType.IssueTypeShellEx_PropertySheetHandler_NeedingManifestSupportUnFixable;
            ShexAnalyzed_PropertySheetHandler_IssueList.Add(ep);
        }
        /// <summary>
        /// Keeps the caller's type, as the icon, drag-and-drop and preview handler overloads do, so
        /// callers choose whether this handler issue counts as fixable.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_ThumbnailHandler_EntryPoint ep)
        {
            IssueType = type;
            ShexAnalyzed_ThumbnailHandler_IssueList.Add(ep);
        }
        /// <summary>
        /// Forces the NeedingManifestSupport type, with no Unfixable suffix. The pin-to-start-menu
        /// and structured-storage overloads do the same.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_PinToTaskbarHandler_EntryPoint ep)
        {
            IssueType = AnalyzedIssueType.IssueTypeShellEx_PinToTaskbarHandler_NeedingManifestSupport;
            ShexAnalyzed_PinToTaskbarHandler_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_PinToStartMenuHandler_EntryPoint ep)
        {
            IssueType = AnalyzedIssueType.IssueTypeShellEx_PinToStartMenuHandler_NeedingManifestSupport;
            ShexAnalyzed_PinToStartMenuHandler_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_ImageHandler_EntryPoint ep)
        {
            IssueType = AnalyzedIssueType.IssueTypeShellEx_ImageHandler_NeedingManifestSupportUnFixable;
            ShexAnalyzed_ImageHandler_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_StructuredStorageHandler_EntryPoint ep)
        {
            IssueType = AnalyzedIssueType.IssueTypeShellEx_StructuredStorageHandler_NeedingManifestSupport;
            ShexAnalyzed_StructuredStorageHandler_IssueList.Add(ep);
        }
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedFtaShellEx_PreviewHandler_EntryPoint ep)
        {
            IssueType = type;
            ShexAnalyzed_PreviewHandler_IssueList.Add(ep);
        }
        /// <summary>
        /// Ignores the passed type; protocol entry points always get
        /// IssueType_Protocol_NeedingManifestSupport.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedProtocol_EntryPoint ep)
        {
            IssueType = AnalyzedIssueType.IssueType_Protocol_NeedingManifestSupport;
            Analyzed_Protocol_IssueList.Add(ep);
        }
        /// <summary>
        /// Ignores the passed type and stores the caller's namespace list by reference under
        /// IssueType_UnnecessarySchemas_ForRemoval.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<NameSpace> analyzedSchemasForRemoval)
        {
            IssueType = AnalyzedIssueType.IssueType_UnnecessarySchemas_ForRemoval;
            AnalyzedSchemasForRemoval = analyzedSchemasForRemoval;
        }
        /// <summary>
        /// Only this overload sets the fix-status flags. Four app-path types are handled; any other
        /// type keeps the type and adds nothing.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedAppPath analyzedapppath)
        {
            IssueType = type;
            // This branch marks the issue not fixable at present, so IssueFixedAsString shows
            // "n/a" and IssueButtonAvailable is false.
            if (IssueType == AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderFixable)
            {
                IssueNotFixableAtCurrent = true;
                // Merge step: searches the fixable list for an entry whose ExeName matches,
                // ignoring case. If one is found, the new directories are merged into it; if not,
                // the whole new entry is appended.
                bool found = false;
                foreach (AnalyzedAppPath ap in Analyzed_AppPaths_Dll_IssueListFixable) // Merge dirs on outputing
                {
                    if (ap.ExeName.Equals(analyzedapppath.ExeName, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Adds each incoming directory the matched entry does not already have,
                        // comparing case-insensitively. For example, an existing entry with "Bin"
                        // and an incoming entry with "BIN" and "Lib" ends with "Bin" and "Lib".
                        foreach (AppPathDirectory CandidateDir in analyzedapppath.Directories)
                        {
                            bool alreadyinlist = false;
                            // Stops at the first case-insensitive match; the entry's existing
                            // spelling of the directory is kept.
                            foreach (AppPathDirectory apd in ap.Directories) // resolve path casing
                            {
                                if (apd.Directory.Equals(CandidateDir.Directory, System.StringComparison.InvariantCultureIgnoreCase))
                                {
                                    alreadyinlist = true;
                                    break;
                                }
                            }
                            if (alreadyinlist == false)
                                ap.Directories.Add(CandidateDir);
                        }
                        found = true;
                        // Leaves the loop after the first matching exe, so at most one existing
                        // entry is merged into.
                        break;
                    }
                }
                if (found == false)
                {
                    Analyzed_AppPaths_Dll_IssueListFixable.Add(analyzedapppath);
                }
            }
            else if (IssueType == AnalyzedIssueType.IssueType_AppPaths_Needing_LoaderSearchOrderUnFixable)
            {
                // Same merge as the fixable branch but against the unfixable list, and it also
                // marks the issue not fixable at present.
                IssueNotFixableAtCurrent = true;
                bool found = false;
                foreach (AnalyzedAppPath ap in Analyzed_AppPaths_Dll_IssueListUnFixable) // Merge dirs on outputing
                {
                    if (ap.ExeName.Equals(analyzedapppath.ExeName, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        foreach (AppPathDirectory CandidateDir in analyzedapppath.Directories)
                        {
                            bool alreadyinlist = false;
                            foreach (AppPathDirectory apd in ap.Directories) // resolve path casing
                            {
                                if (apd.Directory.Equals(CandidateDir.Directory, System.StringComparison.InvariantCultureIgnoreCase))
                                {
                                    alreadyinlist = true;
                                    break;
                                }
                            }
                            if (alreadyinlist == false)
                                ap.Directories.Add(CandidateDir);
                        }
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    Analyzed_AppPaths_Dll_IssueListUnFixable.Add(analyzedapppath);
                }
            }
            else if (IssueType == AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasFixable)
            {
                // Execution-alias entries are appended without any merge by exe name, so
                // duplicates stay as separate items.
                IssueNotFixableAtCurrent = false;
                Analyzed_AppPaths_Exe_IssueList.Add(analyzedapppath);
            }
            else if (IssueType == AnalyzedIssueType.IssueType_AppPaths_Needing_ExecutionAliasUnFixable)
            {
                // Marks the issue unfixable and records the reason text, which the other unfixable
                // branches leave empty.
                IssueNotFixableAtCurrent = true;
                WhyIssueNotFixable = "LoaderSearchOrder target exe is not in the package.";
                Analyzed_AppPaths_Exe_IssueList.Add(analyzedapppath);
            }
        }
        /// <summary>
        /// Only for IssueType_EventProvider_NeedingManifestSupport does it copy each item into this
        /// issue's own list. The caller's list object is not kept, so later changes to it do not
        /// show here. For other types the list stays empty.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedEventHandlerManFile> manlist)
        {
            IssueType = type;
            if (IssueType == AnalyzedIssueType.IssueType_EventProvider_NeedingManifestSupport)
            {
                foreach (AnalyzedEventHandlerManFile man in manlist)
                {
                    Analyzed_EventHandlerManFile_IssueList.Add(man);
                }
            }
        }
        /// <summary>
        /// Stores the caller's firewall registry rule list by reference with the given type.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedFirewallRegistryRule> analyzedFirewallRegistryRuleList)
        {
            IssueType = type;
            Analyzed_FirewallRegistryRule_IssueList = analyzedFirewallRegistryRuleList;
        }
        /// <summary>
        /// Stores the caller's manifest firewall rule list by reference with the given type.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedFirewallManifestRules> analyzedFirewallManifestRulesLists)
        {
            IssueType = type;
            Analyzed_FirewallManifestRules_IssueList = analyzedFirewallManifestRulesLists;
        }
    }

}
