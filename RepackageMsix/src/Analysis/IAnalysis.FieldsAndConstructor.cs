/*
 * Runs the whole package analysis inside the IAnalysis constructor and keeps every finding in the
 * public lists and objects declared here. The constructor first calls Clear, then stores the
 * ingredients, virtual registry, manifest, PSF json and output report in fields. Stages that take
 * no arguments read their input from those fields. The stages then run in a fixed order, each
 * filling its own result list and routing the issues it raises through
 * OrderedAddToRecommendedList, OrderedAddToOptionalList or OrderedAddToUnfixableList. Several
 * stages are switched on or tuned by the Auto… and Remove… flags. Progress goes to an optional
 * BackgroundWorker, and the output report is written last, so it sees every finished list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        #region Public Variables
        /// <summary>
        /// Top-level issue buckets. In this constructor issues are never added to these lists
        /// directly; they go through the OrderedAddTo… helpers, so a maintainer adding a stage
        /// should use the same helpers to keep the ordering those helpers apply.
        /// </summary>
        public List<AnalyzedIssue> AnalyzedPrePsfList { get; set; } = new List<AnalyzedIssue>();
        public List<AnalyzedIssue> AnalyzedIssueRecommendedList { get; set; } = new List<AnalyzedIssue>();
        public List<AnalyzedIssue> AnalyzedIssueOptionalList { get; set; } = new List<AnalyzedIssue>();
        public List<AnalyzedIssue> AnalyzedIssueUnfixedInfoList { get; set; } = new List<AnalyzedIssue>();

        /// <summary>
        /// Declared as a public field rather than a property, unlike most members here; code that
        /// binds or serializes by property will not see it.
        /// </summary>
        public List<AnalyzedShortcutToDesktopInManifest> AnalyzedShortcutToDesktopInManifestList = new List<AnalyzedShortcutToDesktopInManifest>();
        /// <summary>
        /// Read only after Analyze_FTA_Shell_ShellEx_FromRegistry has run; if it holds any entries,
        /// the constructor wraps the whole list in one unfixable IssueTypeFTA_Type_NotSupported
        /// issue.
        /// </summary>
        public List<string> AnalyzedFTA_Type_NotSupportedList { get; set; } = new List<string>();
        public List<AnalyzedPotentialEntryPoints> AnalyzedPotentialEntryPointsList { get; set; } = new List<AnalyzedPotentialEntryPoints>();
        public List<Interfaces.AnalyzedFtaShellExEntryPoint> AnalyzedPotentialShellExtensionsList { get; set; } = new List<Interfaces.AnalyzedFtaShellExEntryPoint>();
        public List<Analyzed_PropertyMetadataHandler_EntryPoint> Analyzed_PropertyMetadataHandlerList { get; set; } = new List<Analyzed_PropertyMetadataHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_DropHandler_EntryPoint> Analyzed_DropHandlerList { get; set; } = new List<AnalyzedFtaShellEx_DropHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_InfoHandler_EntryPoint> Analyzed_InfoHandlerList { get; set; } = new List<AnalyzedFtaShellEx_InfoHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_DataHandler_EntryPoint> Analyzed_DataHandlerList { get; set; } = new List<AnalyzedFtaShellEx_DataHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint> Analyzed_DragAndDropHandlerList { get; set; } = new List<AnalyzedFtaShellEx_DragAndDropHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_IconHandler_EntryPoint> Analyzed_IconHandlerList { get; set; } = new List<AnalyzedFtaShellEx_IconHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_CopyhookHandler_EntryPoint> Analyzed_CopyhookHandlerList { get; set; } = new List<AnalyzedFtaShellEx_CopyhookHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_ColumnHandler_EntryPoint> Analyzed_ColumnHandlerList { get; set; } = new List<AnalyzedFtaShellEx_ColumnHandler_EntryPoint>();
        public List<AnalyzedFtaShellEx_PropertySheetHandler_EntryPoint> Analyzed_PropertySheetHandlerList { get; set; } = new List<AnalyzedFtaShellEx_PropertySheetHandler_EntryPoint>();
        public List<AnalyzedProtocol_EntryPoint> AnalyzedPotentialProtocolsList { get; set; } = new List<AnalyzedProtocol_EntryPoint>();
        public List<AnalyzedEnvironmentVariable> AnalyzedEnvironmentVariableList { get; set; } = new List<AnalyzedEnvironmentVariable>();
        /// <summary>
        /// Loader search order paths kept in two lists, one for paths marked fixable and one for
        /// paths marked unfixable.
        /// </summary>
        public List<string> AnalyzedPathToLoaderSearchOrderListFixable { get; set; } = new List<string>();
        public List<string> AnalyzedPathToLoaderSearchOrderListUnFixable { get; set; } = new List<string>();
        /// <summary>
        /// Another public field rather than a property; it holds an object created here, not a
        /// list.
        /// </summary>
        public ReasonsYouNeedThePsf AnalyzedReasonsYouNeedThePsf = new ReasonsYouNeedThePsf();
        public List<Ingredient> AnalyzedFilesForRemoval { get; set; } = new List<Ingredient>();
        public List<string> AnalyzedRegistryForRemoval { get; set; } = new List<string>();
        public List<AnalyzedService> AnalyzedServiceList { get; set; } = new List<AnalyzedService>();
        public List<AnalyzedEventHandlerManFile> AnalyzedEventHandlerManFileList { get; set; } = new List<AnalyzedEventHandlerManFile>();
        /// <summary>
        /// Firewall findings are split between rules found in the registry and rules that belong in
        /// the manifest; the Analyze_Firewall stage receives the two nullable auto add/remove flags
        /// as they were given.
        /// </summary>
        public List<AnalyzedFirewallRegistryRule> AnalyzedFirewallRegistryRuleList { get; set; } = new List<AnalyzedFirewallRegistryRule>();
        public List<AnalyzedFirewallManifestRules> AnalyzedFirewallManifestRulesList { get; set; } = new List<AnalyzedFirewallManifestRules>();
        /// <summary>
        /// The constructor clears this list just before the RegisteredApplications stage refills
        /// it, so it holds only entries from the current run.
        /// </summary>
        public List<AnalyzedFtaShellInCorrectlySetDefault> AnalyzedFtaShellInCorrectlySetDefaultList { get; set; } = new List<AnalyzedFtaShellInCorrectlySetDefault>();
        public List<AnalyzedExe> AnalyzedExeList { get; set; } = new List<AnalyzedExe>();
        public List<AnalyzedDll> AnalyzedDllList { get; set; } = new List<AnalyzedDll>();
        public List<AnalyzedWinmd> AnalyzedWinmdList { get; set; } = new List<AnalyzedWinmd>();
        public AnalyzedRegistrationFreeComs AnalyzedRegistrationFreeComs{ get; set; } = new AnalyzedRegistrationFreeComs();
        /// <summary>
        /// The VC runtime stage runs only when this list is still empty at the moment that stage is
        /// reached.
        /// </summary>
        public List<AnalyzedVC_RuntimeFile> AnalyzedVC_RuntimeFileList { get; set; } = new List<AnalyzedVC_RuntimeFile>();
        public List<AnalyzedAppVEmptyFolder> AnalyzedAppVEmptyFolderList { get; set; } = new List<AnalyzedAppVEmptyFolder>();
        public List<AnalyzedCOMShortName> AnalyzedCOMShortNameList { get; set; } = new List<AnalyzedCOMShortName>();
        public AnalyzedAllClsids AnalyzedAll_ComClsid_RegistrationsList { get; set; } = new AnalyzedAllClsids();
        /// <summary>
        /// This list and AnalyzedComInterfaceList are replaced by the return values of their stages
        /// rather than filled in place, so any reference to the old list object taken earlier goes
        /// stale.
        /// </summary>
        public List<AnalyzedComTypelib> AnalyzedTypelibList { get; set; } = new List<AnalyzedComTypelib>();
        public List<AnalyzedComInterface> AnalyzedComInterfaceList { get; set; } = new List<AnalyzedComInterface>();
        public List<AnalyzedComProgId> AnalyzedComProgIdListInManifest { get; set; } = new List<AnalyzedComProgId>();
        /// <summary>
        /// ProgIDs kept in three lists: those already in the manifest, those marked fixable and
        /// those marked unfixable.
        /// </summary>
        public List<AnalyzedComProgId> AnalyzedComProgIdListFixable { get; set; } = new List<AnalyzedComProgId>();
        public List<AnalyzedComProgId> AnalyzedComProgIdListUnFixable { get; set; } = new List<AnalyzedComProgId>();
        public List<AnalyzedCOMRecord> AnalyzedComRecordListInformational { get; set; } = new List<AnalyzedCOMRecord>();
        public AnalyzedAllControlPanelApplets Analyzed_AllControlPanelApplets { get; set; } = new AnalyzedAllControlPanelApplets();
        public List<AnalyzedPkgDef> Analyzed_PkgDefList { get; set; } = new List<AnalyzedPkgDef>();
        public List<AnalyzedAppVScript> Analyzed_AppVScriptList { get; set; } = new List<AnalyzedAppVScript>();
        public List<AnalyzedDotNetDependency> Analyzed_DotNetDependenciesList { get; set; } = new List<AnalyzedDotNetDependency>();
        public List<Interfaces.StartMenuItem> AnalyzedShortcutsMissingButFixableViaPsfList { get; set; } = new List<Interfaces.StartMenuItem>();
        public List<AnalyzedStartMenuFolder> AnalyzedStartMenuFolderList { get; set; } = new List<AnalyzedStartMenuFolder>();
        public List<Interfaces.StartMenuItem> AnalyzedShortcutsToMissingTargetList { get; set; } = new List<Interfaces.StartMenuItem>();
        public List<AnalyzedDesktop7Shortcut> Analyzed_DuplicateShortcut_IssueList { get; set; } = new List<AnalyzedDesktop7Shortcut>();
        /// <summary>
        /// Replaced by the return value of Analyze_ActiveCodePages; one recommended issue wrapping
        /// the whole list is raised when it comes back non-empty.
        /// </summary>
        public List<AnalyzedActiveCodePage> Analyzed_ActiveCodePage_IssueList { get; set; } = new List<AnalyzedActiveCodePage>();
        public List<AnalyzedVFSMapping> AnalyzedIncorrectVFSMappingsList { get; set; } = new List<AnalyzedVFSMapping>();
        public List<Ingredient> AnalyzedBadOppsInPackageList { get; set; } = new List<Ingredient>();
        public List<AnalyzedUninstaller> AnalyzedUninstallerList { get; set; } = new List<AnalyzedUninstaller>();
        public List<string> AnalyzedLoaderSearchOrderCandidateList { get; set; } = new List<string>();
        /// <summary>
        /// Starts as an AnalyzedJavaVersion built with a null argument, so this property is never
        /// null before the Java stage runs.
        /// </summary>
        public AnalyzedJavaVersion AnalyzedJavaVersion { get; set; } = new AnalyzedJavaVersion(null);
        public List<AnalyzedUnsupportedExecutable> AnalyzedUnsupportedExecutableList { get; set; } = new List<AnalyzedUnsupportedExecutable>();
        public List<AnalyzedRunRegistryEntry> AnalyzedRunRegistryEntryList { get; set; } = new List<AnalyzedRunRegistryEntry>();
        public List<AnalyzedRunOnceRegistryEntry> AnalyzedRunOnceRegistryEntryList { get; set; } = new List<AnalyzedRunOnceRegistryEntry>();
        /// <summary>
        /// Single result objects rather than lists, created on construction, so readers need no
        /// null check before analysis has filled them.
        /// </summary>
        public AnalyzedExeCandidatesForExecutionAlias AnalyzedExeCandidatesForExecutionAlias { get; set; } = new AnalyzedExeCandidatesForExecutionAlias();
        public AnalyzedAppXMsixFilesInPackage AnalyzedAppXMsixFilesInPackageLists { get; set; } = new AnalyzedAppXMsixFilesInPackage();
        #endregion

        #region Constructor
        /// <summary>
        /// Runs every analysis stage as soon as the object is built. currentAppXManifest, its
        /// IManifestPackage and man_Identity are dereferenced before the first stage,
        /// ingredients.IngredientList and LastStrings are read directly, and none of them may be
        /// null; bgw may be null, and then no progress is reported. start and end are percentages
        /// of the overall bar, and the three nullable flags are passed to their stages unchanged.
        /// </summary>
        public IAnalysis(Ingredients ingredients, VRegClass reg, bool IsProductLicensed, AppXManifest currentAppXManifest, InternalAppInstaller currentInternalAppInstaller, PsfJson.PsfJson currentJson, List<string> FileFilters, List<string> RegistryFilters, string AddSplashFileName, bool? AutoOverrideIlv, bool AutoFixVcRuntimes, bool AutoFixCPAs, bool AutoFixRunKeys, bool AutoAddCapAllowElevation, bool AutoAddCapInternetClient, bool AutoAddCapInternetClientServer, bool AutoFixStartMenuFolders, bool RemoveDesktopShortcuts, bool RemoveUninstallersFromPackage, bool AutoFixFileSystemWriteVirtualization, bool AutoFixRegistryWriteVirtualization, bool AutoAddCandidateExesForApplicationAlias, bool AutoFixFonts, bool? AutoAddFirewallRules, bool? AutoRemoveFirewallRules, LastStrings LastStrings, BackgroundWorker bgw, int start, int end, bool HaveCopiedDllsAlready, bool NoFilesHaveChanged = false, RepackageMsix_OutputReport.OutputReportClass OutputReportAnalysis = null)
        {
            // Clear runs before the new inputs are stored in the fields below, so it works only
            // with what the fields held before.
            Clear(NoFilesHaveChanged);
            // These fields must be set before the argument-less stages run, such as
            // Analyze_UnneededRegistry, CheckIfComShortNames and Analyzed_Exes, because they are
            // the only way those stages receive the inputs.
            _Ingredients = ingredients;
            _VRegistry = reg;
            _Current_AppXManifest = currentAppXManifest;
            _Current_PsfJson = currentJson;
            // Kept for the last step, which writes the analysis report only if this is non-null.
            OutputReport = OutputReportAnalysis;
            _Interface = new Interfaces.IInterface();
            // Raises the start-of-analysis event with the package identity name; a manifest
            // without an identity fails here, before any result list is touched.
            ZalsaTia.ZalsaTia_PROVIDER.EventWriteStartPackageAnalysis(_Current_AppXManifest.IManifestPackage.man_Identity.Name);

            // Splits the range from start to end into 65 equal steps. Example: start 20 and end 80
            // give 2000 and 8000, so each step is 6000 / 65 ≈ 92.3. Step 13 reports (int)(2000 +
            // 1200) / 100 = 32.
            double _progressseed = 65.0;
            double _percent_start = start * 100.0;
            double _percent_end = end * 100.0;
            double _percentPerStep = (_percent_end - _percent_start) / _progressseed;
            int _progressStep = 0;
            // Each stage follows the same pattern: write its label into
            // LastStrings.LastAnalyzeProcessedFile, report progress, usually log the same label
            // through DumpToEventlog with code 90, then run the stage. The label is set before the
            // report, so a progress handler reading it gets the stage about to run.
            LastStrings.LastAnalyzeProcessedFile = "Analyzing possible Package Source issues...";
            // The cast to int comes before the division by 100, so this is integer division and
            // fractional percentages are dropped. _progressStep is post-incremented
            // on every report, so each stage moves one step forward. Stages that skip their report
            // do not move the bar.
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            // The package source, Advanced Installer and packager checks share step 0 and write no
            // event log entry of their own.
            Analyze_FindPackageSource(ingredients);
            CheckIfAdvancedInstallerPackage(ingredients);
            CheckIfMasterPackager(currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Desktop Shortcuts...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // Desktop shortcuts are only examined for removal from the manifest when
            // RemoveDesktopShortcuts is set; otherwise this step only reports progress and logs.
            if (RemoveDesktopShortcuts) CheckIfShortcutToDesktopForRemovalFromManifest(currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Json...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_FindJsonFile(ingredients);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing File Filters for recommended file cleanup...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // Passes the _Ingredients field, which is the same object as the ingredients argument
            // after the assignment above.
            Analyze_UnneededFiles(_Ingredients, FileFilters);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Registry Filters for recommended registry cleanup...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_UnneededRegistry(RegistryFilters);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Uninstallers...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile , (int)RepackageMsix.TMEventIDs.Analyzer);
            // Uninstaller analysis is skipped entirely unless RemoveUninstallersFromPackage is
            // set, leaving AnalyzedUninstallerList as Clear or the initializer left it.
            if(RemoveUninstallersFromPackage) AnalyzeUninstallers(currentAppXManifest, ingredients);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Assets...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // Builds a new IAssets from the ingredients and manifest on every construction and
            // keeps it in _Assets.
            _Assets = new Interfaces.IAssets(ingredients, currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing COM Registrations for Short Names...";
            if (bgw!=null && bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            CheckIfComShortNames();
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Manifest Applications...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_ManifestApplications(currentAppXManifest);
            // FtaComManApp is only recomputed when the manifest has an Applications collection;
            // with none it keeps whatever value it already had.
            if (currentAppXManifest.IManifestPackage.man_Applications != null)
                FtaComManApp = IPackage.IPackage.FindManifestApplicationWithPsfFtaCom(currentAppXManifest.IManifestPackage);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing exes: bitness, manifests, dependencies, and heritage...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyzed_Exes();
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Dlls: bitness, manifests, dependencies, and heritage...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // HaveCopiedDllsAlready is handed on unchanged so the DLL bitness stage can take
            // account of DLLs already copied.
            Analyze_Dll_Bitness(ingredients, HaveCopiedDllsAlready);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing for 16-bit components...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyzed_16BitExecutables();
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Winmd files: Activatable classes for managed in-process dlls...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_Winmd(ingredients, currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Shortcuts...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // Two shortcut passes share one progress step. RemoveDesktopShortcuts reaches the
            // duplicate pass as well as the earlier desktop shortcut check.
            Analyze_Shortcuts(currentAppXManifest, AutoFixStartMenuFolders);
            Analyze_DuplicateShortcuts(currentAppXManifest, RemoveDesktopShortcuts);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Json against Entrypoints...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_PsfJsonToEntrypoints();
            // Runs right after the json-to-entrypoint stage. It asks RemoveFromThisList to take
            // IssueType_VB6DllNeededForCOMRegistrations entries out of the recommended list before
            // the COM stages that follow.
            RemoveFromThisList(AnalyzedIssueRecommendedList, AnalyzedIssueType.IssueType_VB6DllNeededForCOMRegistrations );
            LastStrings.LastAnalyzeProcessedFile = "Analyzing COM Typelibs...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            AnalyzedTypelibList = Analyze_Typelibs(ingredients, currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing COM Interfaces...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // The forwarding pass below must come after this line, because it needs the complete
            // interface list to look up forward targets.
            AnalyzedComInterfaceList = Analyze_ComInterfaces(ingredients, currentAppXManifest);
            // Each COM interface that forwards to another interface is linked to the registry key
            // of that target interface. The GUID match ignores case. The inner loop stops at the
            // first match. If no interface in the list has the forwarded GUID, ForwardIfVRegKey is
            // left as it was.
            foreach (AnalyzedComInterface ci in AnalyzedComInterfaceList)
            {
                // store the related VFS key...
                if (ci.ForwardInterface != null)
                { 
                    foreach (AnalyzedComInterface cj in AnalyzedComInterfaceList)
                    {
                        // Every interface in the list must have a non-null InterfaceGuid, because
                        // Equals is called on it. An interface that forwards to its own GUID is
                        // linked to its own key.
                        if (cj.InterfaceGuid.Equals(ci.ForwardInterface,StringComparison.OrdinalIgnoreCase))
                        {
                            ci.ForwardIfVRegKey = cj._RegKey;
                            break;
                        }
                    }
                }
            }
            // The three missing-COM stages report progress but write no event log entry.
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Missing COM Registrations...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyze_MissingComClsidRegistrations(ingredients, currentAppXManifest, FileFilters);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Missing COM ProgID...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyze_MissingComProgIdRegistrations(currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing COM 'Record'...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyze_MissingComRecordRegistrations(currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Registry FTA Shell\\Ex...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // Both lists are local. The verbs list is only turned into issues just below, while
            // the defaults list is carried on to the RegisteredApplications stage, so the two
            // registry stages must keep this order.
            List<AnalyzedFtaShellCommandIssue> AnalyzedVerbsList = new List<AnalyzedFtaShellCommandIssue>();
            List<Interfaces.RegistryEntryPoint> AnalyzedRegistryDefaultsList = new List<Interfaces.RegistryEntryPoint>();
            Analyze_FTA_Shell_ShellEx_FromRegistry(AnalyzedVerbsList, AnalyzedRegistryDefaultsList);
            if (AnalyzedFTA_Type_NotSupportedList.Count > 0)
            {
                AnalyzedIssue _issue = new AnalyzedIssue(AnalyzedIssueType.IssueTypeFTA_Type_NotSupported, AnalyzedFTA_Type_NotSupportedList);
                _issue.IssueNotFixableAtCurrent = true;
                _issue.WhyIssueNotFixable = "File type not supported in AppXManifest.";
                OrderedAddToUnfixableList(_issue);
            }
            // Verbs are counted by type only to decide which issues to raise; both issues wrap the
            // same full list. Example: three verbs with one UnsupportableCurrently give one
            // fixable recommended issue and one unfixable issue, and each carries all three verbs.
            if (AnalyzedVerbsList.Count > 0)
            {
                int cntUnSupportable = 0;
                int cntSupportable = 0;
                foreach (AnalyzedFtaShellCommandIssue afsci in AnalyzedVerbsList)
                {
                    if (afsci.AfsciType == AFSCI_Type.UnsupportableCurrently)
                        cntUnSupportable++;
                    else
                        cntSupportable++;
                }
                if (cntSupportable > 0)
                {
                    AnalyzedIssue _issue = new AnalyzedIssue(AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportFixable, AnalyzedVerbsList);
                    OrderedAddToRecommendedList(_issue);
                }
                if (cntUnSupportable > 0)
                {
                    AnalyzedIssue _issue = new AnalyzedIssue(AnalyzedIssueType.IssueTypeFTAsNeedingShellManifestSupportUnFixable, AnalyzedVerbsList);
                    _issue.IssueNotFixableAtCurrent = true;
                    _issue.WhyIssueNotFixable = "File type not supported in AppXManifest.";
                    OrderedAddToUnfixableList(_issue);
                }
            }
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Registry FTA RegisteredApplications";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            AnalyzedFtaShellInCorrectlySetDefaultList.Clear();
            // Receives the registry defaults gathered by the Shell/ShellEx stage above.
            Analyze_FTA_Shell_RegisteredApplications(AnalyzedFtaShellInCorrectlySetDefaultList, AnalyzedRegistryDefaultsList);
            if (AnalyzedFtaShellInCorrectlySetDefaultList.Count > 0)
            {
                AnalyzedIssue _issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_IncorrectFTADefault, AnalyzedFtaShellInCorrectlySetDefaultList);
                OrderedAddToRecommendedList(_issue);
            }
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Registry FTA Shell Extensions...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // Application-level shell extensions are analyzed before package-level ones, within
            // the same progress step.
            Analyze_FTA_ShellEx_Manifest_Application(currentAppXManifest);
            Analyze_FTA_ShellEx_Manifest_Package(currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing FTA Registry Shell Extensions Context Menu versus Manifest...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_ShellEx_vs_RegistryContextMenu();
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Property Metadata Handlers...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            // This stage logs its label after it has run, unlike most stages, which log before.
            Analyze_Property_MetadataHandler();
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Control Panel Applets...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_ControlPanelApplets(ingredients, currentAppXManifest, AutoFixCPAs);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Protocol Handlers...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_Protocols(ingredients, currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing fonts...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_Fonts(ingredients, currentAppXManifest, AutoFixFonts);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Environment Variables...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_Env();
            LastStrings.LastAnalyzeProcessedFile = "Analyzing AppPaths...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_AppPaths(currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Dlls path...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_DllPaths(currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Services...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_Services(currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing embedded appx/msix files in package...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_MSIXAPPX_FilesDetectedInPackage(ingredients);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing ETW Manifests...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyze_EtwManifests();
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Firewall...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyze_Firewall( AutoAddFirewallRules, AutoRemoveFirewallRules );
            LastStrings.LastAnalyzeProcessedFile = "Analyzing VCRuntimes...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // Analyze_VCRuntimes is skipped when earlier work has already put entries in
            // AnalyzedVC_RuntimeFileList; AutoFixVcRuntimes only matters when it runs.
            if (AnalyzedVC_RuntimeFileList.Count == 0)
            {
               Analyze_VCRuntimes(ingredients, AutoFixVcRuntimes);
            }
            LastStrings.LastAnalyzeProcessedFile = "Analyzing DotNet Runtime Dependencies...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // .NET dependency analysis is skipped when there are no ingredients; its step still
            // advances the bar.
            if (ingredients.IngredientList.Count > 0) Analyze_DotNetDependencies(ingredients);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Squirrel...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // The Squirrel and Electron stages both get the current PSF json, so they can inspect
            // it.
            Analyze_Squirrel(currentJson); 
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Electron...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_Electron(currentJson);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Java...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyzed_Java();
            LastStrings.LastAnalyzeProcessedFile = "Analyzing if PsfNeeded...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // The PSF need and debug level checks share one step and both read the current json.
            Analyze_NeedPsf(currentAppXManifest, currentJson);
            Analyze_PsfDebugLevel(currentJson);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Splash Screens...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_SplashScreens(currentAppXManifest, AddSplashFileName);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Exe Elevation from manifests...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            // A manifest with no Capabilities element counts as missing the capability. The issue
            // is always raised when the capability is missing; the Auto… flag only chooses between
            // the recommended and optional lists.
            if ( currentAppXManifest.IManifestPackage.man_Capabilities == null ||
                !currentAppXManifest.IManifestPackage.man_Capabilities.FindCapability_AllowElevation())
            {
                AnalyzedIssue _issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_IsCandidateFor_AllowElevation_Capability);
                if (AutoAddCapAllowElevation) OrderedAddToRecommendedList(_issue);
                else                          OrderedAddToOptionalList(_issue);
            }
            if (currentAppXManifest.IManifestPackage.man_Capabilities == null ||
                !currentAppXManifest.IManifestPackage.man_Capabilities.FindCapability_InternetClient())
            {
                AnalyzedIssue _issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_AddCapability_InternetClient);
                if (AutoAddCapInternetClient) OrderedAddToRecommendedList(_issue);
                else OrderedAddToOptionalList(_issue);
            }
            // Internet client-server is treated as present when either InternetClientServer or
            // PrivateNetworkClientServer is found. Example: only PrivateNetworkClientServer
            // declared means no issue is raised.
            if (currentAppXManifest.IManifestPackage.man_Capabilities == null ||
                (!currentAppXManifest.IManifestPackage.man_Capabilities.FindCapability_InternetClientServer() &&
                !currentAppXManifest.IManifestPackage.man_Capabilities.FindCapability_PrivateNetworkClientServer()))
            {
                AnalyzedIssue _issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_AddCapability_InternetClientServer);
                if (AutoAddCapInternetClientServer) OrderedAddToRecommendedList(_issue);
                else OrderedAddToOptionalList(_issue);
            }
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Encodings...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            // Unlike most stages, this one returns its list, which replaces the property; a
            // non-empty result raises one recommended ActiveCodePage issue wrapping it.
            Analyzed_ActiveCodePage_IssueList = Analyze_ActiveCodePages(ingredients, currentAppXManifest, currentJson);
            if (Analyzed_ActiveCodePage_IssueList.Count > 0)
            {
                AnalyzedIssue _issue = new AnalyzedIssue(AnalyzedIssueType.IssueType_ActiveCodePageNeedDetected, Analyzed_ActiveCodePage_IssueList);
                OrderedAddToRecommendedList(_issue);
            }
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Schemas...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyzed_Schemas(currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Registration-free COM...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Internal AppInstaller presense...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // Receives the InternalAppInstaller argument, which is used nowhere else in the
            // constructor.
            Analyze_InternalAppInstaller(currentAppXManifest, currentInternalAppInstaller);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing WriteRedirection...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            Analyze_NeedFor_ModifiableApp_MutablePackageDirectories(currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing InstallationLocationVirtualization...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // The nullable AutoOverrideIlv is passed on as is, so the ILV stage can tell "not set"
            // apart from true or false.
            Analyze_NeedFor_ILV(currentAppXManifest, AutoOverrideIlv);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing WriteVirtualization...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            RepackageMsix.DumpToEventlog(90, LastStrings.LastAnalyzeProcessedFile, (int)RepackageMsix.TMEventIDs.Analyzer);
            // The file system and registry write virtualization flags are passed separately, so
            // each can be auto-fixed on its own.
            Analyze_NeedFor_WriteVirtualizations(currentAppXManifest, AutoFixFileSystemWriteVirtualization, AutoFixRegistryWriteVirtualization);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Missing Files...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyze_MissingFiles(ingredients, currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing File Paths...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyzed_Utf16Paths(ingredients);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing PortableApps...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyzed_ConvertedPortableApp(ingredients);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing App-V Conversion...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyzed_ConvertedFromAppV(ingredients, FileFilters);
            // This label repeats the earlier shortcut stage's text, so the label alone does not
            // show which of the two shortcut steps is running.
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Shortcuts...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyzed_Desktop7Shortcuts(ingredients, currentAppXManifest, RemoveDesktopShortcuts);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing PkgDef files...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyzed_PkgDefFiles(ingredients);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Incorrect VFS Mappings...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyze_VFSMappings(ingredients);
            LastStrings.LastAnalyzeProcessedFile = "Analyzing Input Files...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyzed_BadOopsFiles();
            LastStrings.LastAnalyzeProcessedFile = "Analyzing LoaderSearchOrder...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyze_CandidateLoaderSearchOrder(ingredients, currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Create Other Optional Fixups...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            // Optional fixups are created after all the detection stages above, before the
            // Run/RunOnce and execution alias checks.
            Create_OtherOptionalFixups(currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Detect Run/RunOnce Keys...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            // AutoFixRunKeys goes to the Run/RunOnce stage, which fills
            // AnalyzedRunRegistryEntryList and AnalyzedRunOnceRegistryEntryList.
            Analyze_Run_Once_Keys(AutoFixRunKeys);
            LastStrings.LastAnalyzeProcessedFile = "Detect Exes for ExecutionAlias...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            // Candidate exes for an execution alias are collected into
            // AnalyzedExeCandidatesForExecutionAlias; the flag is passed so that stage can decide
            // whether to add them automatically.
            Analyze_ExesForExecutionAlias(ingredients, currentAppXManifest, AutoAddCandidateExesForApplicationAlias);
            LastStrings.LastAnalyzeProcessedFile = "Detect UpdateWhileInUse...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            Analyze_UpdateWhileInUse(currentAppXManifest);
            LastStrings.LastAnalyzeProcessedFile = "Create Output Analysis File...";
            if (bgw != null) bgw.ReportProgress((int)(_percent_start + _percentPerStep * _progressStep++) / 100);
            // The report is written only when there is a report object, it names a file, and its
            // initial document has not been created yet. The && order keeps the later checks from
            // touching a null OutputReport, and running last means it sees every finished list.
            if (OutputReport != null && OutputReport.AnalysisReportFileName != null && !OutputReport.InitialDocumentCreated)
                Analyze_OutputReport(OutputReport, IsProductLicensed );
            RepackageMsix.DumpToEventlog(90, "End Analysis.", (int)RepackageMsix.TMEventIDs.Analyzer);
            LastStrings.LastAnalyzeProcessedFile = "Analyze complete.";
            // The final report uses the end value alone rather than another step, so the bar
            // always lands on end. Example: end 80 gives (int)8000 / 100 = 80.
            if (bgw != null) bgw.ReportProgress((int)_percent_end / 100);
        }
        #endregion
    }
}
