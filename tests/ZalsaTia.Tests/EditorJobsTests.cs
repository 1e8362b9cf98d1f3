/*
 * Runs the package analysis end to end on small packages written to temp folders. One test checks
 * that the file filters in the settings put matching files into the pre-PSF removal issue; the
 * other checks that an analysis run on a thread that already has a name finishes without throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RepackageMsix.Analysis;
using Xunit;

namespace ZalsaTia.Tests
{
    public class EditorJobsTests
    {
        // The re-analysis job: the settings' file filters reach the analysis, which offers the
        // matching file for removal before the PSF.
        [Fact]
        public void PackageAnalysis_WithSettingsFileFilter_OffersMatchingFileForRemoval()
        {
            // The package holds one program file and one log under a VFS log folder, so a filter
            // on that folder should separate them.
            string source = PackTests.WritePackage(ManifestModelTests.TempDir(), "VFS/ProgramFilesX64/App/App.exe", "VFS/AppVSystem32LogFiles/setup.log");
            RepackageMsix.RepackageMsix package = PackageCoreTests.Open(source);
            // The filter names the folder of setup.log, using a backslash separator, and not the
            // folder of App.exe.
            MainConfiguration settings = new MainConfiguration { FileFilters = new List<string> { "VFS\\AppVSystem32LogFiles" } };

            PackageAnalysis analysis = new PackageAnalysis(package, settings, new MainConfigOperationalRequests(), false);
            // Analyze_DoWork names its thread, as a BackgroundWorker thread would be.
            Thread worker = new Thread(() => analysis.Analyze_DoWork(null, null));
            worker.Start();
            // Join blocks until the analysis ends, so the assertions below read finished results.
            worker.Join();

            // Single fails the test unless exactly one removal issue was raised.
            AnalyzedIssue removal = package.analysis.AnalyzedPrePsfList.Single(i => i.IssueType == AnalyzedIssueType.IssueType_UnnecessaryFiles_ForRemoval);
            Assert.Contains(removal.AnalyzedFilesForRemoval, f => f.PackageName.EndsWith("setup.log"));
            Assert.DoesNotContain(removal.AnalyzedFilesForRemoval, f => f.PackageName.EndsWith("App.exe"));
        }

        // A later analysis may run on a pool thread that an earlier run has already named.
        [Fact]
        public void PackageAnalysis_OnThreadNamedByEarlierRun_Completes()
        {
            string source = PackTests.WritePackage(ManifestModelTests.TempDir(), "VFS/ProgramFilesX64/App/App.exe");
            RepackageMsix.RepackageMsix package = PackageCoreTests.Open(source);

            PackageAnalysis analysis = new PackageAnalysis(package, new MainConfiguration(), new MainConfigOperationalRequests(), false);
            // An exception is caught on the worker and kept here, because one thrown on another
            // thread would not reach the assertions on the test thread.
            Exception error = null;
            Thread worker = new Thread(() =>
            {
                try
                {
                    analysis.Analyze_DoWork(null, null);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            // On .NET Framework a thread's Name can be set only once, so naming the thread here
            // makes any unguarded renaming inside the analysis throw, and the test would record
            // that in error.
            worker.Name = "Analyzer";
            worker.Start();
            worker.Join();

            Assert.Null(error);
            Assert.NotNull(package.analysis.AnalyzedPrePsfList);
        }
    }
}
