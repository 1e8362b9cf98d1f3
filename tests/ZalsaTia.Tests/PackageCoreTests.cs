/*
 * Tests unpacking, analysing, editing and repacking MSIX packages, plus the path helpers, using
 * small zip packages built on disk with System.IO.Compression. Most package tests start from
 * WritePackage and then go through Open, which unpacks the zip and fails the test at once if
 * unpacking did not succeed. Some tests add entries to that zip in Update mode before opening it.
 * Another packs the edited package to a new file and opens that file again, so the edits are
 * checked as read back from disk. The theory tests call the static path helpers and the
 * Ingredients list directly, with no package.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using Xunit;

// Under Mono 6.8 the test host was seen to crash while test classes loaded assemblies in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalsaTia.Tests
{
    /// <summary>
    /// Each Fact builds its own package under a folder from ManifestModelTests.TempDir. Because
    /// parallel runs are disabled for the assembly, the tests run one after another.
    /// </summary>
    public class PackageCoreTests
    {
        /// <summary>
        /// The Executable attribute uses backslashes, while WritePackage stores the same file as a
        /// zip entry with forward slashes. The unpack tests expect a lookup by the backslash name
        /// to find that entry. The single Application Id "Core" matches the id in Config.
        /// </summary>
        private const string Manifest =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<Package xmlns=\"http://schemas.microsoft.com/appx/manifest/foundation/windows10\" xmlns:uap=\"http://schemas.microsoft.com/appx/manifest/uap/windows10\" xmlns:rescap=\"http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities\" IgnorableNamespaces=\"uap rescap\">" +
            "<Identity Name=\"Contoso.Core\" Publisher=\"CN=Contoso\" Version=\"1.0.0.0\" ProcessorArchitecture=\"x64\" />" +
            "<Properties><DisplayName>Core</DisplayName><PublisherDisplayName>Contoso</PublisherDisplayName><Logo>Assets\\Logo.png</Logo></Properties>" +
            "<Dependencies><TargetDeviceFamily Name=\"Windows.Desktop\" MinVersion=\"10.0.17763.0\" MaxVersionTested=\"10.0.22621.0\" /></Dependencies>" +
            "<Resources><Resource Language=\"en-us\" /></Resources>" +
            "<Applications><Application Id=\"Core\" Executable=\"VFS\\ProgramFilesX64\\Core\\Core.exe\" EntryPoint=\"Windows.FullTrustApplication\">" +
            "<uap:VisualElements DisplayName=\"Core\" Description=\"Core\" BackgroundColor=\"transparent\" Square150x150Logo=\"Assets\\Logo.png\" Square44x44Logo=\"Assets\\Logo.png\" /></Application></Applications>" +
            "<Capabilities><rescap:Capability Name=\"runFullTrust\" /></Capabilities></Package>";

        /// <summary>
        /// Each backslash in the executable is doubled twice, once for C# and once for JSON. The C#
        /// "\\\\" becomes "\\" in the JSON text, which parses to one backslash, so the parsed path
        /// equals the manifest's Executable.
        /// </summary>
        private const string Config = "{ \"applications\": [ { \"id\": \"Core\", \"executable\": \"VFS\\\\ProgramFilesX64\\\\Core\\\\Core.exe\", \"workingDirectory\": \"\" } ], \"processes\": [ ] }";

        // A package as the packing tools write it: the manifest, an exe, a file to remove and the PSF config.
        private static string WritePackage(string dir)
        {
            // The file name ends in .msix, and the test that opens it expects IsActuallyABundle to
            // be false.
            string source = Path.Combine(dir, "Core.msix");
            using (ZipArchive zip = ZipFile.Open(source, ZipArchiveMode.Create))
            {
                // Each writer is disposed before the next entry is created, which flushes the text
                // into its entry.
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("AppxManifest.xml").Open())) w.Write(Manifest);
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("config.json").Open())) w.Write(Config);
                // Opening the entry stream and disposing it at once leaves a zero-length entry;
                // the tests only check that these files are present.
                zip.CreateEntry("VFS/ProgramFilesX64/Core/Core.exe").Open().Dispose();
                // Old.txt exists only so that the pack test can remove it and then check that it
                // is gone.
                zip.CreateEntry("VFS/ProgramFilesX64/Core/Old.txt").Open().Dispose();
            }
            return source;
        }

        /// <summary>
        /// Tests that expect unpacking to fail build the package themselves instead of calling
        /// Open, because Open asserts that bIsUnpacked is true.
        /// </summary>
        internal static RepackageMsix.RepackageMsix Open(string file)
        {
            // The report name passed here is the file the analysis test later loads from
            // GetTempFolder() and looks up as an ingredient.
            RepackageMsix.RepackageMsix package = new RepackageMsix.RepackageMsix(0, "AnalysisReport.xml", false);
            package.UnPack2(file, 0);
            // If unpacking fails, DebugOpenLog becomes the assertion message, so the open log
            // shows in the test output.
            Assert.True(package.bIsUnpacked, package.DebugOpenLog);
            return package;
        }

        [Fact]
        public void UnPack2_Msix_ReadsManifestIngredientsAndConfigJson()
        {
            string dir = ManifestModelTests.TempDir();
            RepackageMsix.RepackageMsix package = Open(WritePackage(dir));

            Assert.False(package.IsActuallyABundle);
            Assert.Equal("Contoso.Core", package.appxmanifest.IManifestPackage.man_Identity.Name);
            Assert.Equal("VFS\\ProgramFilesX64\\Core\\Core.exe", package.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0].Executable);
            // The lookup uses backslashes although the zip entry was written with forward slashes.
            Assert.NotNull(package.FindIngredient_ByPackageName("VFS\\ProgramFilesX64\\Core\\Core.exe"));
            Assert.Equal("Core", package.psfJson.jconfig.applications[0].id);
        }

        // A two-byte escape followed by another escape keeps both characters in the unpacked name.
        [Fact]
        public void UnPack2_EncodedName_TwoByteCharacterThenSpace_KeepsBoth()
        {
            string dir = ManifestModelTests.TempDir();
            string source = WritePackage(dir);
            // Update mode adds an entry to the archive WritePackage already closed, so the rest of
            // the package stays as written.
            using (ZipArchive zip = ZipFile.Open(source, ZipArchiveMode.Update))
            {
                // The entry name is stored percent-encoded, and the assertion expects the decoded
                // name with the accented character and a real space.
                zip.CreateEntry("Caf%C3%A9%20Menu.txt").Open().Dispose();
            }
            RepackageMsix.RepackageMsix package = Open(source);

            Assert.NotNull(package.FindIngredient_ByPackageName("Caf\u00e9 Menu.txt"));
        }

        [Fact]
        public void Analyze_Package_ListsIssues_AndWritesTheReportIntoThePackage()
        {
            string dir = ManifestModelTests.TempDir();
            RepackageMsix.RepackageMsix package = Open(WritePackage(dir));

            package.Analyze_Package(0, 100, package.IsProductLicensed, new List<string>(), new List<string>(), null, null,
                false, false, false, false, false, false, false, false, false, false, false, false, false, null, null, false);

            // The analysis object exists only after Analyze_Package has run on a package that is
            // not a bundle, as the bundle test shows.
            Assert.NotNull(package.analysis);
            Assert.NotEmpty(package.analysis.AnalyzedPotentialEntryPointsList);
            // The test passes if any of the three issue lists has an entry; it does not require a
            // particular category.
            Assert.True(package.analysis.AnalyzedIssueRecommendedList.Count + package.analysis.AnalyzedIssueOptionalList.Count + package.analysis.AnalyzedIssueUnfixedInfoList.Count > 0);
            Assert.True(package.OutputReportAnalysis.InitialDocumentCreated);
            XmlDocument report = new XmlDocument();
            // The report is read from the package's temp folder under the name given to the
            // constructor in Open.
            report.Load(Path.Combine(package.GetTempFolder(), "AnalysisReport.xml"));
            // The root element of the report carries the identity name from the manifest.
            Assert.Equal("Contoso.Core", report.DocumentElement.GetAttribute("Package"));
            Assert.Null(report.SelectSingleNode("//DocumentationError"));
            // Besides the copy on disk, the report must appear as an ingredient of the package
            // under its bare name.
            Assert.NotNull(package.FindIngredient_ByPackageName("AnalysisReport.xml"));
        }

        // Two COM classes whose TreatAs keys point at each other, without a server of their own, are both analysed.
        [Fact]
        public void Analyze_Package_TreatAsClassesPointingAtEachOther_AreBothAnalysed()
        {
            string dir = ManifestModelTests.TempDir();
            // The new hive is built from an empty one read back from disk, so the TreatAs keys are
            // its only content.
            VirtualRegistryTests.WriteEmptyRegistryDat(Path.Combine(dir, "Empty.dat"));
            RepackageMsix.VRegClass reg = new RepackageMsix.VRegClass();
            reg.ReadFile(Path.Combine(dir, "Empty.dat"));
            string clsid = "REGISTRY\\MACHINE\\SOFTWARE\\Classes\\CLSID\\";
            string first = "{11111111-2222-3333-4444-555555555555}";
            string second = "{66666666-7777-8888-9999-000000000000}";
            // The "@" item is the key's default value. Each class's TreatAs points at the other
            // class and neither has a server key, which makes a cycle the analysis has to end.
            reg.M_AddOrUpdateItem(reg.M_AddOrReturnKey(clsid + first + "\\TreatAs", false, false), "@", second);
            reg.M_AddOrUpdateItem(reg.M_AddOrReturnKey(clsid + second + "\\TreatAs", false, false), "@", first);
            // WriteFile must return true, or the package would be built without the hive.
            Assert.True(reg.WriteFile(Path.Combine(dir, "Registry.dat")));
            string source = WritePackage(dir);
            using (ZipArchive zip = ZipFile.Open(source, ZipArchiveMode.Update))
            {
                // The hive goes in at the package root as Registry.dat.
                zip.CreateEntryFromFile(Path.Combine(dir, "Registry.dat"), "Registry.dat");
            }
            RepackageMsix.RepackageMsix package = Open(source);

            package.Analyze_Package(0, 100, package.IsProductLicensed, new List<string>(), new List<string>(), null, null,
                false, false, false, false, false, false, false, false, false, false, false, false, false, null, null, false);

            // Both CLSIDs are expected among the unregistered items that cannot be fixed, so
            // neither is lost when the analysis follows the cycle.
            Assert.NotNull(package.analysis.AnalyzedAll_ComClsid_RegistrationsList.FindUnregisteredUnfixableItem(first));
            Assert.NotNull(package.analysis.AnalyzedAll_ComClsid_RegistrationsList.FindUnregisteredUnfixableItem(second));
        }

        // A bundle has no package manifest: its analysis stops and is logged instead of throwing.
        [Fact]
        public void Analyze_Package_OnABundle_DoesNotThrow()
        {
            string dir = ManifestModelTests.TempDir();
            // The .msixbundle file holds a bundle manifest and one whole package from WritePackage
            // stored as Core.msix.
            string source = Path.Combine(dir, "Core.msixbundle");
            using (ZipArchive zip = ZipFile.Open(source, ZipArchiveMode.Create))
            {
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("AppxMetadata/AppxBundleManifest.xml").Open()))
                    w.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?><Bundle xmlns=\"http://schemas.microsoft.com/appx/2013/bundle\" SchemaVersion=\"3.0\"><Identity Name=\"Contoso.Core\" Publisher=\"CN=Contoso\" Version=\"1.0.0.0\" /><Packages /></Bundle>");
                zip.CreateEntryFromFile(WritePackage(dir), "Core.msix");
            }
            RepackageMsix.RepackageMsix package = Open(source);
            Assert.True(package.IsActuallyABundle);

            package.Analyze_Package(0, 100, package.IsProductLicensed, new List<string>(), new List<string>(), null, null,
                false, false, false, false, false, false, false, false, false, false, false, false, false, null, null, false);

            // A null analysis shows that the analysis stopped before building one, since the call
            // itself returned without throwing.
            Assert.Null(package.analysis);
        }

        [Fact]
        public void AddedAndRemovedFiles_Pack_UnPack2ReadsTheChangesBack()
        {
            string dir = ManifestModelTests.TempDir();
            RepackageMsix.RepackageMsix package = Open(WritePackage(dir));
            string added = Path.Combine(dir, "Added.txt");
            File.WriteAllText(added, "added");

            // The arguments are the file on disk, the package folder, and the file name inside
            // that folder; a non-null result means the file was added.
            Assert.NotNull(package.AddAFileToPackage2(added, "VFS\\ProgramFilesX64\\Core", "Added.txt"));
            Assert.True(package.EditorAction_RemoveItem("VFS\\ProgramFilesX64\\Core\\Old.txt"));
            // Packing goes to a new file, so the source package is not overwritten.
            string packed = Path.Combine(dir, "Packed.msix");
            package.Pack(new RepackageMsix.PackArguments { filename = packed });
            // DebugSaveLog becomes the assertion message when packing reports an error.
            Assert.False(package.bPackingError, package.DebugSaveLog);

            // The packed file is opened as a new package, so the checks below read only what was
            // written to disk.
            RepackageMsix.RepackageMsix back = Open(packed);
            Assert.NotNull(back.FindIngredient_ByPackageName("VFS\\ProgramFilesX64\\Core\\Added.txt"));
            Assert.Null(back.FindIngredient_ByPackageName("VFS\\ProgramFilesX64\\Core\\Old.txt"));
            Assert.Equal("Contoso.Core", back.appxmanifest.IManifestPackage.man_Identity.Name);
        }

        // A file that is not a package is not unpacked, and opening it does not throw.
        [Fact]
        public void UnPack2_NotAPackage_IsNotUnpacked()
        {
            string file = Path.Combine(ManifestModelTests.TempDir(), "Notes.msix");
            // A text file with a .msix extension is not a zip archive.
            File.WriteAllText(file, "not a package");
            RepackageMsix.RepackageMsix package = new RepackageMsix.RepackageMsix(0, "AnalysisReport.xml", false);

            package.UnPack2(file, 0);

            // A failed open leaves bIsUnpacked false and appxmanifest null rather than throwing.
            Assert.False(package.bIsUnpacked);
            Assert.Null(package.appxmanifest);
        }

        // A command line from the registry or a shortcut splits into its package-relative file and its arguments.
        [Theory]
        [InlineData("\"[{ProgramFilesX86}]\\App\\app.exe\" /s", "VFS\\ProgramFilesX86\\App\\app.exe", "/s")]
        [InlineData("[{AppVPackageRoot}]\\bin\\app.exe %1", "bin\\app.exe", "%1")]
        [InlineData("C:\\Program Files\\Common Files\\App\\svc.exe -k run", "VFS\\ProgramFilesCommonX64\\App\\svc.exe", "-k run")]
        [InlineData("%ProgramFiles(x86)%\\App\\tool.exe", "VFS\\ProgramFilesX86\\App\\tool.exe", "")]
        [InlineData("C:\\Windows\\System32\\rundll32.exe shell32.dll,Control_RunDLL", "VFS\\SystemX64\\rundll32.exe", "shell32.dll,Control_RunDLL")]
        public void SplitFilePathAndArguments_GivesPackageRelativeFileAndArguments(string commandLine, string file, string arguments)
        {
            // Example from the cases: "[{AppVPackageRoot}]\bin\app.exe %1" gives "bin\app.exe"
            // with no VFS prefix, because that token stands for the package root, and "%1" as the
            // arguments. The unquoted Common Files path shows that spaces in folder names must not
            // end the file part.
            RepackageMsix.SplitFilePathAndArguments split = new RepackageMsix.SplitFilePathAndArguments(commandLine);
            Assert.Equal(file, split.FilePath);
            Assert.Equal(arguments, split.Arguments);
        }

        // Native folders and the package's VFS folders map both ways; a folder whose name starts like another is not taken for it.
        [Theory]
        [InlineData("C:\\Program Files (x86)\\App\\app.exe", "VFS\\ProgramFilesX86\\App\\app.exe")]
        [InlineData("C:\\Windows\\System32\\catroot2\\a.cat", "VFS\\AppVSystem32Catroot2\\a.cat")]
        [InlineData("C:\\Windows\\SysWOW64", "VFS\\SystemX86")]
        [InlineData("C:\\ProgramData\\App", "VFS\\Common AppData\\App")]
        [InlineData("C:\\Program FilesX\\App", "C:\\Program FilesX\\App")]
        [InlineData("VFS\\FontsX\\a.ttf", "VFS\\FontsX\\a.ttf")]
        public void NativeAndVfsPaths_MapBothWays(string native, string vfs)
        {
            // The catroot2 case maps to its own VFS folder instead of SystemX64\catroot2, so the
            // longer native prefix wins. "Program FilesX" stays unchanged because it only starts
            // like Program Files.
            Assert.Equal(vfs, RepackageMsix.Statics.StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(native));
            // Mapping back must give the exact native string, which is why each case is listed
            // only once and used in both directions.
            Assert.Equal(native, RepackageMsix.Statics.StaticClass.ReplacePackageRelativeVFSPathWithNativePath(vfs));
        }

        // COM registrations hold 8.3 short names in token or native form; both find the file's package name.
        [Theory]
        [InlineData("[{ProgramFilesX86}]\\CONTOS~1\\CORESE~1.DLL")]
        [InlineData("C:\\PROGRA~2\\CONTOS~1\\CORESE~1.DLL")]
        public void ShortNamePath_GivesThePackageName(string shortPath)
        {
            // The folder passed to Ingredients is only the temp path, because these ingredients
            // are never read from disk.
            RepackageMsix.Ingredients ingredients = new RepackageMsix.Ingredients(Path.GetTempPath());
            // Core.exe shares the folder with the target, so the short name CORESE~1.DLL has to be
            // matched against more than one file.
            ingredients.AddToList(new RepackageMsix.Ingredient("Core.exe", "VFS\\ProgramFilesX86\\Contoso App\\Core.exe"));
            ingredients.AddToList(new RepackageMsix.Ingredient("CoreServer.dll", "VFS\\ProgramFilesX86\\Contoso App\\CoreServer.dll"));

            // In both forms, CONTOS~1 has to resolve to "Contoso App" and CORESE~1.DLL to
            // CoreServer.dll; the native form starts from PROGRA~2, which must map to
            // ProgramFilesX86.
            Assert.Equal("VFS\\ProgramFilesX86\\Contoso App\\CoreServer.dll", RepackageMsix.Statics.StaticClass.ReplaceShortnameIfCanFindLongName2(shortPath, ingredients));
        }

        // A file moved to an empty package folder sits at the package root and is found by its bare name.
        [Fact]
        public void MoveIngredientToNewFolder_EmptyPackageFolder_IsFoundAtTheRoot()
        {
            string dir = ManifestModelTests.TempDir();
            string source = Path.Combine(dir, "Notes.txt");
            File.WriteAllText(source, "notes");
            // The Ingredients list is rooted at the test folder, where the source file exists.
            RepackageMsix.Ingredients ingredients = new RepackageMsix.Ingredients(dir);
            RepackageMsix.Ingredient notes = new RepackageMsix.Ingredient(source, "VFS\\ProgramFilesX64\\Core\\Notes.txt");
            ingredients.AddToList(notes);

            // An empty string as the package folder stands for the package root; the last argument
            // is a folder on disk under the test directory.
            Assert.True(ingredients.MoveIngredientToNewFolder(notes, "", Path.Combine(dir, "Moved")));
            // Assert.Same checks that the same Ingredient object was moved and now answers to its
            // bare file name, not a copy.
            Assert.Same(notes, ingredients.FindIngredientByPackageName("Notes.txt"));
        }
    }
}
