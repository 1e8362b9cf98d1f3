/*
 * Holds one set of default request settings as public, mutable fields with initializers and no
 * methods, so any holder of an instance can read or overwrite each field directly. A fresh
 * instance has almost every switch off, four switches on, and its path strings unset.
 */
namespace ZalsaTia
{
    public class MainConfigRequestDefaults
    {
        // ------------------------------------------------------------
        // Primary RADIO MODES
        // ------------------------------------------------------------
        public bool AnalyzeOnly = false;
        /// <summary>
        /// Starts null, while AutoSaveAsFolder starts as an empty string, so these path fields do
        /// not share a single "unset" value.
        /// </summary>
        public string AnalyzedOnlySaveAsPath;

        public bool ApplyAllFixes = false;
        /// <summary>
        /// Nullable, so it has three states: null by default, or true or false once assigned; no
        /// code in this class assigns it.
        /// </summary>
        public bool? ApplyAllFixesWasOverriddenFrom = null;

        public bool ApplyCleanupFixes = false;

        // ------------------------------------------------------------
        // Auto-decisions for PSF / Launchers / Logging
        // ------------------------------------------------------------
        public bool AutoUseDebugPsf = false;
        /// <summary>
        /// Each add or use switch and its matching skip switch are separate fields, and nothing in
        /// this class keeps both of a pair from being true at once. Any precedence between them
        /// lies with the code that reads them.
        /// </summary>
        public bool AutoSkipPsf = false;

        public bool AutoAddLauncher = false;
        public bool AutoUseTraceMonitor = false;
        public bool AutoSkipConsoleApps = false;

        public bool AutoAddFRF = false;
        public bool AutoSkipFrf = false;

        public bool AutoAddDynDll = false;
        public bool AutoSkipDynDll = false;

        public bool AutoSkipEnvVar = false;

        public bool AutoAddRegLeg = false;
        public bool AutoSkipRegLeg = false;

        public bool AutoAddWaitForDebugger = false;

        public bool AutoSkipAddVCRuntimesForPsf = false;
        public bool AutoSkipILV = false;

        // ------------------------------------------------------------
        // Auto-decisions for dependencies and packaging
        // ------------------------------------------------------------
        public bool AutoCopyDlls_System32 = false;
        public bool AutoCopyDlls_PkgRoot = false;

        public bool AddCapabilityInternetClient = false;
        public bool AddCapabilityInternetClientServer = false;
        public bool AddCapabilityAllowElevation = false;

        public bool AutoAllowShortcutsToDesktop = false;
        public bool AutoDisableShortcutsToDesktop = false;
        public bool CfgAllowPackageToHaveShortcutsToDesktop = false;

        public bool AutoAddFileSystemWriteVirtualization = false;
        public bool AutoAddRegistryWriteVirtualization = false;
        public bool AutoAddCandidateExesForApplicationAlias = false;

        public bool ReplaceVCRuntimesWithDependency = false;
        public bool CfgDoNotChangePackageMinVersion = false;

        public bool AutoSaveAsMSIX = false;
        public bool AutoSaveAsCIM = false;
        public bool AutoSaveAsVHD = false;
        public bool AutoSkipPackageSigning = false;

        public bool AutoConvertToVHD = false;
        public bool AutoConvertToVHDX = false;
        public bool AutoConvertToCim = false;
        /// <summary>
        /// Starts null, like AnalyzedOnlySaveAsPath.
        /// </summary>
        public string AutoConvertSaveFilePath;

        // ------------------------------------------------------------
        // COPY MODE options (cleanup)
        // ------------------------------------------------------------
        public bool AutoFixVcRuntimes = false;
        public bool AutoFixCPAs = false;
        public bool AutoFixRunKeys = false;
        public bool AutoFixStartMenuFolders = false;

        // ------------------------------------------------------------
        // Misc knobs
        // ------------------------------------------------------------
        public bool CfgCreateAnalysisReport = false;
        /// <summary>
        /// This switch, the next two and CfgRemoveUninstallersFromPackage are the only ones that
        /// start true, so a fresh instance has them on unless a caller clears them.
        /// </summary>
        public bool IfPsfFile_ReplaceFrfWithMfr = true;
        public bool AutoAddILV = true;
        public bool IfPsfLauncher_AddRegLeg = true;

        public bool CfgRemoveUninstallersFromPackage = true;
        /// <summary>
        /// Starts as an empty string rather than null, so a null check alone will not treat it as
        /// unset.
        /// </summary>
        public string AutoSaveAsFolder = "";
    }
}
