/*
 * Tests packing of an MSIX that the test builds itself. WritePackage writes a zip holding a fixed
 * manifest and empty entries, and each test opens that package, packs it and checks the result.
 * One test adds a registry hive, edits a value, packs to a new file and reopens it to read the
 * value back. The other packs to a VHDX image and checks the msixmgr command in the log.
 */
using System.IO;
using System.IO.Compression;
using RepackageMsix.Statics;
using Xunit;

namespace ZalsaTia.Tests
{
    public class PackTests
    {
        /// <summary>
        /// Executable names VFS\ProgramFilesX64\App\App.exe, which the registry test adds as an
        /// empty entry so the manifest's executable exists in the package.
        /// </summary>
        internal const string Manifest =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<Package xmlns=\"http://schemas.microsoft.com/appx/manifest/foundation/windows10\" xmlns:uap=\"http://schemas.microsoft.com/appx/manifest/uap/windows10\" xmlns:rescap=\"http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities\" IgnorableNamespaces=\"uap rescap\">" +
            "<Identity Name=\"Contoso.App\" Publisher=\"CN=Contoso\" Version=\"1.0.0.0\" ProcessorArchitecture=\"x64\" />" +
            "<Properties><DisplayName>App</DisplayName><PublisherDisplayName>Contoso</PublisherDisplayName><Logo>Assets\\Logo.png</Logo></Properties>" +
            "<Dependencies><TargetDeviceFamily Name=\"Windows.Desktop\" MinVersion=\"10.0.17763.0\" MaxVersionTested=\"10.0.22621.0\" /></Dependencies>" +
            "<Resources><Resource Language=\"en-us\" /></Resources>" +
            "<Applications><Application Id=\"App\" Executable=\"VFS\\ProgramFilesX64\\App\\App.exe\" EntryPoint=\"Windows.FullTrustApplication\">" +
            "<uap:VisualElements DisplayName=\"App\" Description=\"App\" BackgroundColor=\"transparent\" Square150x150Logo=\"Assets\\Logo.png\" Square44x44Logo=\"Assets\\Logo.png\" /></Application></Applications>" +
            "<Capabilities><rescap:Capability Name=\"runFullTrust\" /></Capabilities></Package>";

        // App.msix in dir: the manifest above and an empty file for each entry named.
        internal static string WritePackage(string dir, params string[] emptyEntries)
        {
            string source = Path.Combine(dir, "App.msix");
            // Create mode makes a new file, so dir must not already hold App.msix.
            using (ZipArchive zip = ZipFile.Open(source, ZipArchiveMode.Create))
            {
                // The writer is disposed before the next entry is created, because a zip in Create
                // mode allows only one open entry at a time.
                using (StreamWriter w = new StreamWriter(zip.CreateEntry("AppxManifest.xml").Open()))
                {
                    w.Write(Manifest);
                }
                foreach (string entry in emptyEntries)
                {
                    zip.CreateEntry(entry).Open().Dispose();
                }
            }
            return source;
        }

        [Fact]
        public void Pack_WritesTheRegistryEdit_AndUnPack2ReadsItBack()
        {
            string dir = ManifestModelTests.TempDir();
            // The hive file is written next to the package and then added to it as Registry.dat in
            // Update mode, after WritePackage has closed the zip.
            VirtualRegistryTests.WriteEmptyRegistryDat(Path.Combine(dir, "Registry.dat"));
            string source = WritePackage(dir, "VFS/ProgramFilesX64/App/App.exe");
            using (ZipArchive zip = ZipFile.Open(source, ZipArchiveMode.Update))
            {
                zip.CreateEntryFromFile(Path.Combine(dir, "Registry.dat"), "Registry.dat");
            }

            RepackageMsix.RepackageMsix package = PackageCoreTests.Open(source);
            RepackageMsix.VRegKey key = package.virtualregistry.M_AddOrReturnKey("REGISTRY\\MACHINE\\SOFTWARE\\Contoso", false, false);
            package.virtualregistry.M_AddOrUpdateItem(key, "Edition", "Packed");

            string packed = Path.Combine(dir, "Packed.msix");
            package.Pack(new RepackageMsix.PackArguments { filename = packed });
            // The save log is the failure message, so a packing error shows what the packer
            // logged.
            Assert.False(package.bPackingError, package.DebugSaveLog);

            RepackageMsix.RepackageMsix back = PackageCoreTests.Open(packed);
            // The value is found in the reopened package by key path and full item path, which
            // shows the edit went through Pack.
            Assert.Equal("Packed", back.virtualregistry.FindItem("REGISTRY\\MACHINE\\SOFTWARE\\Contoso", "REGISTRY\\MACHINE\\SOFTWARE\\Contoso\\Edition").Data.Reg_DataArrayToString());
        }

        [Fact]
        public void Pack_ToAVhdxImage_RunsMsixmgrOnTheOpenedPackage()
        {
            string dir = ManifestModelTests.TempDir();
            string source = WritePackage(dir);
            RepackageMsix.RepackageMsix package = PackageCoreTests.Open(source);

            string image = Path.Combine(dir, "App.vhdx");
            package.Pack(new RepackageMsix.PackArguments { filename = image, UseVHDx = true });

            Assert.False(package.bPackingError, package.DebugSaveLog);
            // The source path given as packagePath shows that msixmgr ran on the opened package
            // file itself.
            Assert.Contains("msixmgr.exe -Unpack -packagePath \"" + source + "\" -destination \"" + image + "\" -applyacls -create -filetype VHDX -rootDirectory apps", package.DebugSaveLog);
            Assert.Contains("msixmgr.exe returns exit code: 0x0", package.DebugSaveLog);
            // No makemsix step appears in the log, so no new package was made for the image.
            Assert.DoesNotContain("makemsix", package.DebugSaveLog);
        }
    }
}
