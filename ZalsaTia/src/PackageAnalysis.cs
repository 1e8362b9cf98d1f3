using RepackageMsix;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;

namespace ZalsaTia
{
    /// <summary>
    /// Captures every analysis and auto-fix setting at construction so the background worker reads
    /// a fixed snapshot; later edits to the configuration objects do not reach a run already built.
    /// </summary>
    public class PackageAnalysis
    {
        RepackageMsix.RepackageMsix _CurrentPackage;
        bool _ReportProgress;
        System.Collections.Generic.List<string> _FileSystemAnalExclusions;
        System.Collections.Generic.List<string> _RegistryAnalExclusions;

        bool _IsProductLicensed;
        string _AddSplashFileName;
        bool? _AutoOverrideOnIlv;
        bool? _AutoAddRegHKLM2HKCU;
        bool _AutoFixCpas;
        bool _AutoAddCapAllowElevation;
        bool _AutoAddCapInternetClient;
        bool _AutoAddCapInternetClientServer;
        bool _AutoFixVcRuntimes;
        bool _AutoFixRunKeys;
        bool _AutoFixStartMenuFolders;
        bool _RemoveDesktopShortcuts;
        bool _RemoveUninstallersFromPackage;
        bool _AutoFixFileSystemWriteVirtualization;
        bool _AutoFixRegistryWriteVirtualization;
        bool _AutoFixFonts;
        bool? _AutoAddFirewallRules;
        bool? _AutoRemoveFirewallRules;
        bool _AutoAddCandidateExesForApplicationAlias;
        bool _NoFilesHaveChanged;
        string _UnPack_RelativeAnalysisReportFile;
        public UserControls.AutoFixStage _OnStage;

        /// <summary>
        /// OnStage and the report path default to none and null, so a caller that only wants
        /// analysis passes neither and no report file is written.
        /// </summary>
        public PackageAnalysis(RepackageMsix.RepackageMsix CurrentPackage, MainConfiguration mainconfiguration, MainConfigOperationalRequests mainConfigOperationalRequests,
            bool ReportProgress, bool NoFilesHaveChanged = false, UserControls.AutoFixStage OnStage = UserControls.AutoFixStage.None
            , string UnPack_RelativeAnalysisReportFile = null)
        {
            _CurrentPackage = CurrentPackage;
            _ReportProgress = ReportProgress;

            _FileSystemAnalExclusions = mainconfiguration.FileFilters;
            _RegistryAnalExclusions = mainconfiguration.RegistryFilters;
            _IsProductLicensed = CurrentPackage.IsProductLicensed;
            _AddSplashFileName = mainconfiguration.AddSplashFileName;
            _AutoOverrideOnIlv = mainConfigOperationalRequests.AutoOverrideOnIlv;
            _AutoAddRegHKLM2HKCU = mainConfigOperationalRequests.AutoAddRegHKLM2HKCU;

            // The configuration states permission to keep desktop shortcuts, while the analyzer
            // takes a removal request, so the flag is inverted here.
            _RemoveDesktopShortcuts = !mainConfigOperationalRequests.CfgAllowPackageToHaveShortcutsToDesktop;
            _RemoveUninstallersFromPackage = mainConfigOperationalRequests.CfgRemoveUninstallersFromPackage;

            _AutoFixRunKeys = mainConfigOperationalRequests.AutoFixRunKeys;
            _AutoFixCpas = mainConfigOperationalRequests.AutoFixCPAs;
            _AutoAddCapAllowElevation = mainConfigOperationalRequests.AddCapabilityAllowElevation;
            _AutoAddCapInternetClient = mainConfigOperationalRequests.AddCapabilityInternetClient;
            _AutoAddCapInternetClientServer = mainConfigOperationalRequests.AddCapabilityInternetClientServer;
            _AutoFixVcRuntimes = mainConfigOperationalRequests.AutoFixVcRuntimes;
            _AutoFixStartMenuFolders = mainConfigOperationalRequests.AutoFixStartMenuFolders;
            _AutoFixFileSystemWriteVirtualization = mainConfigOperationalRequests.AutoAddFileSystemWriteVirtualization;
            _AutoFixRegistryWriteVirtualization = mainConfigOperationalRequests.AutoAddRegistryWriteVirtualization;
            _AutoAddCandidateExesForApplicationAlias = mainConfigOperationalRequests.AutoAddCandidateExesForApplicationAlias;
            _AutoFixFonts = mainConfigOperationalRequests.AutoFixFonts;
            _AutoAddFirewallRules = mainConfigOperationalRequests.AutoAddFirewallRules;
            _AutoRemoveFirewallRules = mainConfigOperationalRequests.AutoRemoveFirewallRules;

            this._NoFilesHaveChanged = NoFilesHaveChanged;
            this._OnStage = OnStage;
            this._UnPack_RelativeAnalysisReportFile = UnPack_RelativeAnalysisReportFile;

        }

        /// <summary>
        /// Runs on a BackgroundWorker thread, and the worker may be null when sender is not one.
        /// Analysis fills the progress range 50 to 100, so an earlier stage is expected to have
        /// reported up to 50.
        /// </summary>
        public void Analyze_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) // Analyze Change Progress Bar adds 50% this time
        {
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
            if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "Analyzer";

            string analysisReportFile = null;
            // The report path is relative to the package temp folder and is joined by plain
            // concatenation, so the stored value needs its own leading separator.
            if (_UnPack_RelativeAnalysisReportFile != null)
            {
                analysisReportFile = _CurrentPackage.GetTempFolder() + _UnPack_RelativeAnalysisReportFile;
            }

            _CurrentPackage.Analyze_Package(50, 100, _IsProductLicensed, _FileSystemAnalExclusions, _RegistryAnalExclusions,
                _AddSplashFileName, _AutoOverrideOnIlv,
                _AutoFixVcRuntimes, _AutoFixCpas, _AutoFixRunKeys, _AutoAddCapAllowElevation, _AutoAddCapInternetClient,
                _AutoAddCapInternetClientServer, _AutoFixStartMenuFolders, _RemoveDesktopShortcuts,
                _RemoveUninstallersFromPackage, _AutoFixFileSystemWriteVirtualization, _AutoFixRegistryWriteVirtualization,
                _AutoAddCandidateExesForApplicationAlias, _AutoFixFonts,
                _AutoAddFirewallRules, _AutoRemoveFirewallRules, _CurrentPackage.HaveCopiedDllsAlready, worker,
                this._NoFilesHaveChanged, analysisReportFile);
            // Clearing the path makes the report a one-shot request: a second run of this same
            // object analyzes again but writes no report.
            _UnPack_RelativeAnalysisReportFile = null;
        }

        /// <summary>
        /// Only reports progress of 10000, a fixed value, to the worker and runs no analysis
        /// itself.
        /// </summary>
        public void RunAllAnalyzers(System.ComponentModel.BackgroundWorker worker)
        {
            if (worker != null) worker.ReportProgress(10000);
        }
    }
}
