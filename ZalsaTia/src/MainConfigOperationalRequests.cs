using System.Security.Policy;

namespace ZalsaTia
{
    /// <summary>
    /// Run-time requests that choose which automatic fixes and output actions apply; the field
    /// initializers are the defaults used when nothing overrides them.
    /// </summary>
    public class MainConfigOperationalRequests
    {
        public bool AnalyzeOnly = false;
        public string AnalyzedOnlySaveAsPath = null;
        public bool ApplyAllFixes = false;
        public bool? ApplyAllFixesWasOverriddenFrom = null;
        public bool ApplyCleanupFixes = false;

        public bool AutoUseDebugPsf = false;
        public bool AutoSkipPsf = false;
        public bool AutoAddLauncher = false;
        public bool IfPsfFile_ReplaceFrfWithMfr = true;
        public bool AutoUseTraceMonitor = false;
        public bool IfPsfLauncher_AddRegLeg = true;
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
        /// <summary>
        /// These nullable switches use null as "not requested", which is distinct from an explicit
        /// true or false and is passed on to the analyzer unchanged.
        /// </summary>
        public bool? AutoOverrideOnIlv = null;
        public bool? AutoAddRegHKLM2HKCU = null;
        public bool? AutoAddFirewallRules = null;
        public bool? AutoRemoveFirewallRules = null;
        public bool AutoCopyDlls_System32 = false;
        public bool AutoCopyDlls_PkgRoot = false;
        public bool AddCapabilityInternetClient = false;
        public bool AddCapabilityInternetClientServer = false;
        public bool AddCapabilityAllowElevation = false;
        public bool AutoAllowShortcutsToDesktop = false;
        public bool AutoDisableShortcutsToDesktop = false;
        /// <summary>
        /// Read inverted by PackageAnalysis: the default false means desktop shortcuts are removed
        /// during analysis.
        /// </summary>
        public bool CfgAllowPackageToHaveShortcutsToDesktop = false;
        /// <summary>
        /// Unlike most switches here, this and the font fix default to on.
        /// </summary>
        public bool CfgRemoveUninstallersFromPackage = true;
        public bool AutoAddFileSystemWriteVirtualization = false;
        public bool AutoAddRegistryWriteVirtualization = false;
        public bool AutoAddCandidateExesForApplicationAlias = false;
        public bool ReplaceVCRuntimesWithDependency = false;
        public bool CfgDoNotChangePackageMinVersion = false;
        public string AutoSaveAsFolder = "";
        public bool AutoSaveAsMSIX = false;
        public bool AutoSaveAsCIM = false;
        public bool AutoSaveAsVHD = false;
        public bool AutoSkipPackageSigning = false;
        public bool AutoConvertToVHD = false;
        public bool AutoConvertToVHDX = false;
        public bool AutoConvertToCim = false;
        public string AutoConvertSaveFilePath;
        public bool AutoFixVcRuntimes = false;
        public bool AutoFixCPAs = false;
        public bool AutoFixRunKeys = false;
        public bool AutoFixStartMenuFolders = false;
        public bool AutoFixFonts = true;
        public bool CfgCreateAnalysisReport = false;

    }
}
