/*
 * Round-trip tests for the MSIX manifest model, the bundle manifest and the app installer model.
 * Each test either writes XML into a fresh temp folder or parses a prefixed fragment, builds the
 * model object, and then serializes it with WriteToManifest, CreateNode,
 * CurrentBundleManifestToString or WriteXmlToString. Most tests then read the output back to check
 * that values, comments, escapes and namespaces survive. Whole-manifest tests start from the
 * Manifest constant and splice changes into it with string Replace, so the search strings they use
 * must stay present in that text. The remaining theories check IsBadEntry and the static string
 * validators against accepted and rejected inputs.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace ZalsaTia.Tests
{
    /// <summary>
    /// Tests share no state: each one creates its own random temp folder or parses its own
    /// in-memory fragment, so they depend on no run order.
    /// </summary>
    public class ManifestModelTests
    {
        /// <summary>
        /// Base manifest with two applications. Editor carries one uap fileTypeAssociation, and
        /// Helper carries one desktop startupTask and hides itself with AppListEntry="none". A
        /// package-level com extension holds a type library. IgnorableNamespaces lists uap, desktop
        /// and rescap but not com, so com stays a required namespace. VERSION is replaced before
        /// use. "&lt;Extensions&gt;&lt;uap:Extension" matches only Editor's extensions, and
        /// "&gt;Contoso&lt;" matches only PublisherDisplayName. Tests that Replace these fragments
        /// depend on that: if a match is lost, Replace changes nothing and the test no longer
        /// exercises its case.
        /// </summary>
        private const string Manifest =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<Package xmlns=\"http://schemas.microsoft.com/appx/manifest/foundation/windows10\" xmlns:uap=\"http://schemas.microsoft.com/appx/manifest/uap/windows10\"" +
            " xmlns:com=\"http://schemas.microsoft.com/appx/manifest/com/windows10\" xmlns:desktop=\"http://schemas.microsoft.com/appx/manifest/desktop/windows10\" xmlns:rescap=\"http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities\" IgnorableNamespaces=\"uap desktop rescap\">" +
            "<Identity Name=\"Contoso.Model\" Publisher=\"CN=Contoso\" Version=\"VERSION\" ProcessorArchitecture=\"x64\" />" +
            "<Properties><DisplayName>Model</DisplayName><PublisherDisplayName>Contoso</PublisherDisplayName><Logo>Assets\\Logo.png</Logo></Properties>" +
            "<Dependencies><TargetDeviceFamily Name=\"Windows.Desktop\" MinVersion=\"10.0.17763.0\" MaxVersionTested=\"10.0.22621.0\" /></Dependencies>" +
            "<Resources><Resource Language=\"en-us\" /></Resources>" +
            "<Applications>" +
            "<Application Id=\"Editor\" Executable=\"Editor.exe\" EntryPoint=\"Windows.FullTrustApplication\">" +
            "<uap:VisualElements DisplayName=\"Editor\" Description=\"Editor\" BackgroundColor=\"transparent\" Square150x150Logo=\"Assets\\Logo.png\" Square44x44Logo=\"Assets\\Logo.png\" />" +
            "<Extensions><uap:Extension Category=\"windows.fileTypeAssociation\"><uap:FileTypeAssociation Name=\"txt\"><uap:SupportedFileTypes><uap:FileType ContentType=\"text/plain\">.txt</uap:FileType></uap:SupportedFileTypes></uap:FileTypeAssociation></uap:Extension></Extensions>" +
            "</Application>" +
            "<Application Id=\"Helper\" Executable=\"Helper.exe\" EntryPoint=\"Windows.FullTrustApplication\">" +
            "<uap:VisualElements DisplayName=\"Helper\" Description=\"Helper\" BackgroundColor=\"transparent\" Square150x150Logo=\"Assets\\Logo.png\" Square44x44Logo=\"Assets\\Logo.png\" AppListEntry=\"none\" />" +
            "<Extensions><desktop:Extension Category=\"windows.startupTask\" Executable=\"Helper.exe\" EntryPoint=\"Windows.FullTrustApplication\"><desktop:StartupTask TaskId=\"HelperTask\" Enabled=\"true\" DisplayName=\"Helper\" /></desktop:Extension></Extensions>" +
            "</Application>" +
            "</Applications>" +
            "<Capabilities><rescap:Capability Name=\"runFullTrust\" /></Capabilities>" +
            "<Extensions><com:Extension Category=\"windows.comInterface\"><com:ComInterface><com:TypeLib Id=\"51111111-2222-3333-4444-555555555555\"><com:Version VersionNumber=\"1.0\" LocaleId=\"0\" LibraryFlag=\"0\"><com:Win32Path Path=\"a.tlb\" /></com:Version></com:TypeLib></com:ComInterface></com:Extension></Extensions></Package>";

        /// <summary>
        /// Each call creates a new directory under the system temp path using a random name, and
        /// returns its full path. The method is internal so other test classes in this assembly can
        /// reuse it.
        /// </summary>
        internal static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        /// <summary>
        /// Every manifest read in these tests goes through this helper: it loads the file through
        /// AppXManifest with the given folder and returns the parsed package model.
        /// </summary>
        private static RepackageMsix.IPackage.IPackage Read(string file, string dir) => new RepackageMsix.AppXManifest(file, dir).IManifestPackage;

        /// <summary>
        /// Writes the base manifest with the version filled in and reads it back, so callers can
        /// vary only the Identity version.
        /// </summary>
        private static RepackageMsix.IPackage.IPackage ReadManifest(string dir, string version)
        {
            // The conventional manifest file name is used. Each test then writes its output to a
            // separate Written.xml in the same folder, so the input file is never overwritten.
            string file = Path.Combine(dir, "AppxManifest.xml");
            File.WriteAllText(file, Manifest.Replace("VERSION", version));
            return Read(file, dir);
        }

        /// <summary>
        /// Reads the base manifest, checks it parsed cleanly, changes one Identity value, writes
        /// the package out and rereads the written file. The test then checks that the edit took
        /// effect and that every part of the model came back.
        /// </summary>
        [Fact]
        public void AppxManifest_ReadEditWrite_ReadsBackWithTheEdit()
        {
            string dir = TempDir();
            RepackageMsix.IPackage.IPackage package = ReadManifest(dir, "1.0.0.0");
            Assert.False(package.man_Identity.IsBadEntry);
            Assert.Equal(2, package.man_Applications.ApplicationsList.Count);

            package.man_Identity.Version = "2.0.0.0";
            string written = Path.Combine(dir, "Written.xml");
            // WriteToManifest reports success as a bool, and a schema object is passed in for the
            // write.
            Assert.True(package.WriteToManifest(written, new RepackageMsix.AppXManifestSchema()));

            RepackageMsix.IPackage.IPackage back = Read(written, dir);
            Assert.Equal("2.0.0.0", back.man_Identity.Version);
            Assert.Equal("Contoso.Model", back.man_Identity.Name);
            Assert.Equal("10.0.17763.0", back.man_Dependencies.TargetDeviceFamilyList[0].MinVersion);
            // Each extension kind is read back into its own list: Editor's uap extension under
            // Uap_ExtensionsList, Helper's desktop extension under Desktop_ExtensionsList, and the
            // package-level com extension under ExtensionList_Com.
            Assert.Single(back.man_Applications.ApplicationsList[0].Extensions.Uap_ExtensionsList);
            Assert.Single(back.man_Applications.ApplicationsList[1].Extensions.Desktop_ExtensionsList);
            Assert.Equal("none", back.man_Applications.ApplicationsList[1].Uap_VisualElementsChoice.AppListEntry);
            Assert.Single(back.man_Capabilities.Capability_Rescap_List);
            Assert.Single(back.man_PackageExtensions.ExtensionList_Com);
            // This follows the deepest path in the manifest, Extension → FileTypeAssociation →
            // SupportedFileTypes → FileType, to prove nested children survive the write.
            Assert.Equal("text/plain", back.man_Applications.ApplicationsList[0].Extensions.Uap_ExtensionsList[0].Uap_FileTypeAssociationList[0].SupportedFileTypesList.FileTypes[0].ContentType);
        }

        // The first child of a wrapper root that declares the namespaces the child uses.
        private static XmlNode FirstChild(string xml)
        {
            // LoadXml throws on any prefix the wrapper does not declare, so the declarations in
            // each fragment's root decide which elements can be parsed.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // DocumentElement.FirstChild is the first node of any kind. Every fragment here starts
            // with an element, so that element is what the model constructors receive.
            return doc.DocumentElement.FirstChild;
        }

        /// <summary>
        /// Inserts an XML comment inside the package-level com extension, ahead of ComInterface,
        /// and checks that the written file contains the comment text exactly once.
        /// </summary>
        [Fact]
        public void AppxManifest_ExtensionComment_WrittenOnce()
        {
            string dir = TempDir();
            string file = Path.Combine(dir, "AppxManifest.xml");
            File.WriteAllText(file, Manifest.Replace("VERSION", "1.0.0.0").Replace("<com:ComInterface>", "<!-- Contoso note --><com:ComInterface>"));
            string written = Path.Combine(dir, "Written.xml");
            Assert.True(Read(file, dir).WriteToManifest(written, new RepackageMsix.AppXManifestSchema()));

            // Assert.Single on the regex matches fails both when the comment is dropped and when
            // more than one element writes it out.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(written), "Contoso note"));
        }

        /// <summary>
        /// The source holds the escaped "&amp;amp;" inside PublisherDisplayName. The written text
        /// must contain the escaped form again, and the value read back must equal the value first
        /// read, so no double escaping happens.
        /// </summary>
        [Fact]
        public void AppxManifest_EscapedPublisherDisplayName_ReadsBack()
        {
            string dir = TempDir();
            string file = Path.Combine(dir, "AppxManifest.xml");
            File.WriteAllText(file, Manifest.Replace("VERSION", "1.0.0.0").Replace(">Contoso<", ">Contoso &amp; Sons<"));
            RepackageMsix.IPackage.IPackage package = Read(file, dir);

            string written = Path.Combine(dir, "Written.xml");
            Assert.True(package.WriteToManifest(written, new RepackageMsix.AppXManifestSchema()));
            Assert.Contains(">Contoso &amp; Sons<", File.ReadAllText(written));
            Assert.Equal(package.man_Properties.PublisherDisplayName, Read(written, dir).man_Properties.PublisherDisplayName);
        }

        [Fact]
        public void AppxManifest_PackageExtensionUap11ResourceGroup_ReadsBack()
        {
            string dir = TempDir();
            string file = Path.Combine(dir, "AppxManifest.xml");
            // Declares uap11 on the root without adding it to IgnorableNamespaces, then adds a
            // uap11:ResourceGroup attribute to the com extension. Both Replace search strings
            // occur once in the base manifest.
            File.WriteAllText(file, Manifest.Replace("VERSION", "1.0.0.0")
                .Replace(" IgnorableNamespaces=", " xmlns:uap11=\"http://schemas.microsoft.com/appx/manifest/uap/windows10/11\" IgnorableNamespaces=")
                .Replace("<com:Extension Category=\"windows.comInterface\">", "<com:Extension Category=\"windows.comInterface\" uap11:ResourceGroup=\"Group1\">"));
            RepackageMsix.IPackage.IPackage package = Read(file, dir);

            string written = Path.Combine(dir, "Written.xml");
            Assert.True(package.WriteToManifest(written, new RepackageMsix.AppXManifestSchema()));
            // A foreign-namespace attribute on a com extension is read into Uap11_ResourceGroup
            // and written back out.
            Assert.Equal("Group1", Read(written, dir).man_PackageExtensions.ExtensionList_Com[0].Uap11_ResourceGroup);
        }

        // Puts the extension before the Editor's first one, writes the manifest and reads the written one back.
        private static RepackageMsix.IPackage.IPackage WriteAndReadBack(string extension)
        {
            // Inserts the caller's XML just after the opening Extensions tag, so the new extension
            // becomes index 0 of Editor's extension list and the file-type extension moves to
            // index 1.
            string dir = TempDir();
            string file = Path.Combine(dir, "AppxManifest.xml");
            File.WriteAllText(file, Manifest.Replace("VERSION", "1.0.0.0").Replace("<Extensions><uap:Extension", "<Extensions>" + extension + "<uap:Extension"));
            string written = Path.Combine(dir, "Written.xml");
            Assert.True(Read(file, dir).WriteToManifest(written, new RepackageMsix.AppXManifestSchema()));
            return Read(written, dir);
        }

        /// <summary>
        /// The managed URL text contains "&amp;amp;". After the write and reread, the Url value
        /// must hold the single decoded "&amp;", not the entity text.
        /// </summary>
        [Fact]
        public void AppxManifest_WebAccountProvider_ReadsBackWithItsManagedUrls()
        {
            RepackageMsix.IPackage.IPackage back = WriteAndReadBack(
                "<uap:Extension Category=\"windows.webAccountProvider\"><uap:WebAccountProvider Url=\"https://login.example.com\" BackgroundEntryPoint=\"Model.Task\">" +
                "<uap:ManagedUrls><uap:Url>https://login.example.com/?a=1&amp;b=2</uap:Url></uap:ManagedUrls></uap:WebAccountProvider></uap:Extension>");
            RepackageMsix.IPackage.Uap.WebAccountProvider provider = Assert.Single(back.man_Applications.ApplicationsList[0].Extensions.Uap_ExtensionsList[0].Uap_WebAccountProviderList);
            // Each nested Assert.Single also requires exactly one ManagedUrls element and exactly
            // one Url in it.
            Assert.Equal("https://login.example.com/?a=1&b=2", Assert.Single(Assert.Single(provider.ManagedUrlsList).UrlList).Value);
        }

        [Fact]
        public void AppxManifest_Uap3AppointmentDataProvider_ReadsBackWithItsCommentOnce()
        {
            // The uap3 prefix is declared on the extension element itself rather than on the root,
            // and a comment sits before the provider. Reading must resolve the local declaration,
            // and writing must emit that namespace.
            RepackageMsix.IPackage.IPackage back = WriteAndReadBack(
                "<uap3:Extension xmlns:uap3=\"http://schemas.microsoft.com/appx/manifest/uap/windows10/3\" Category=\"windows.appointmentDataProvider\">" +
                "<!--calendar--><uap3:AppointmentDataProvider ServerName=\"Model.Server\" /></uap3:Extension>");
            // Uap3 extensions get their own list, separate from Uap_ExtensionsList. A single entry
            // there shows that the inserted extension was not filed under the uap list.
            RepackageMsix.IPackage.Uap3.ApplicationExtension extension = Assert.Single(back.man_Applications.ApplicationsList[0].Extensions.Uap3_ExtensionsList);
            Assert.Single(extension.Uap3_AppointmentDataProviderList);
            // The comment is held once on the extension, so it was neither lost nor duplicated
            // during the round trip.
            Assert.Single(extension.XmlCommentList);
        }

        [Fact]
        public void AppxManifest_FileTypeAssociationDisplayNameWithAmpersand_ReadsBack()
        {
            // Here the ampersand is in element text (a DisplayName child) rather than an
            // attribute. The test checks that text content is escaped on write and decoded on
            // read.
            RepackageMsix.IPackage.IPackage back = WriteAndReadBack(
                "<uap:Extension Category=\"windows.fileTypeAssociation\"><uap:FileTypeAssociation Name=\"qa\"><uap:DisplayName>Q&amp;A</uap:DisplayName>" +
                "<uap:SupportedFileTypes><uap:FileType>.qa</uap:FileType></uap:SupportedFileTypes></uap:FileTypeAssociation></uap:Extension>");
            Assert.Equal("Q&A", back.man_Applications.ApplicationsList[0].Extensions.Uap_ExtensionsList[0].Uap_FileTypeAssociationList[0].DisplayName);
        }

        [Fact]
        public void AppxManifest_BadVersion_MarksIdentityBad()
        {
            // A two-part version makes Identity bad, yet reading still returns a package instead
            // of throwing, so callers must check IsBadEntry themselves.
            Assert.True(ReadManifest(TempDir(), "1.0").man_Identity.IsBadEntry);
        }

        /// <summary>
        /// Reads a bundle manifest whose Packages sit in the default 2013 namespace, serializes it
        /// to a string, rereads that string from a file, and inspects the log and the text.
        /// </summary>
        [Fact]
        public void BundleManifest_ReadWrite_ReadsBack()
        {
            string dir = TempDir();
            string file = Path.Combine(dir, "AppxBundleManifest.xml");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<Bundle xmlns=\"http://schemas.microsoft.com/appx/2013/bundle\" xmlns:b4=\"http://schemas.microsoft.com/appx/2018/bundle\" SchemaVersion=\"1.0\">" +
                "<Identity Name=\"Contoso.Model\" Publisher=\"CN=Contoso\" Version=\"1.0.0.0\" />" +
                "<Packages><Package Type=\"application\" Version=\"1.0.0.0\" Architecture=\"x64\" FileName=\"Model_x64.msix\" Offset=\"60\" Size=\"1000\">" +
                "<Resources><Resource Language=\"en-us\" /></Resources></Package></Packages></Bundle>");
            // The bundle model is built directly from the file path. Problems found while reading
            // are reported in Log rather than thrown.
            RepackageMsix.BundleAppXManifest bundle = new RepackageMsix.BundleAppXManifest(file);

            string written = Path.Combine(dir, "Written.xml");
            File.WriteAllText(written, bundle.CurrentBundleManifestToString());
            RepackageMsix.BundleAppXManifest back = new RepackageMsix.BundleAppXManifest(written);

            // The check uses the reread bundle, so any issue the writer introduced would appear in
            // this log.
            Assert.DoesNotContain("Issue detected", back.Log);
            Assert.Contains("FileName=\"Model_x64.msix\"", back.CurrentBundleManifestToString());
            Assert.Contains("SchemaVersion=\"1.0\"", back.CurrentBundleManifestToString());
            // b4 is declared but was not ignorable, so it stays required.
            Assert.Contains("xmlns:b4=", back.CurrentBundleManifestToString());
            Assert.DoesNotContain("IgnorableNamespaces=\"b4\"", back.CurrentBundleManifestToString());
        }

        // Packages in a prefixed 2017 or 2018 namespace are written with prefixed Resources children.
        [Theory]
        [InlineData("b3", "2017")]
        [InlineData("b4", "2018")]
        public void BundleManifest_PrefixedPackageResources_ReadBack(string prefix, string year)
        {
            string dir = TempDir();
            string file = Path.Combine(dir, "AppxBundleManifest.xml");
            // "bX" is replaced first, then "YEAR", so both the prefix and the namespace year in
            // the xmlns declaration change together. With b3 and 2017, the elements become
            // b3:Packages, b3:Package and so on.
            File.WriteAllText(file,
                ("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<Bundle xmlns=\"http://schemas.microsoft.com/appx/2013/bundle\" xmlns:bX=\"http://schemas.microsoft.com/appx/YEAR/bundle\" SchemaVersion=\"1.0\">" +
                "<Identity Name=\"Contoso.Model\" Publisher=\"CN=Contoso\" Version=\"1.0.0.0\" />" +
                "<bX:Packages><bX:Package Type=\"application\" Version=\"1.0.0.0\" Architecture=\"x64\" FileName=\"Model_x64.msix\" Offset=\"60\" Size=\"1000\">" +
                "<bX:Resources><bX:Resource Language=\"en-us\" /></bX:Resources></bX:Package></bX:Packages></Bundle>").Replace("bX", prefix).Replace("YEAR", year));
            RepackageMsix.BundleAppXManifest bundle = new RepackageMsix.BundleAppXManifest(file);
            Assert.DoesNotContain("Issue detected", bundle.Log);

            string written = Path.Combine(dir, "Written.xml");
            File.WriteAllText(written, bundle.CurrentBundleManifestToString());
            // Reading the written text back must still find the Resource language, which shows the
            // prefixed Resources children were written where the reader looks for them.
            Assert.Contains("Language=\"en-us\"", new RepackageMsix.BundleAppXManifest(written).CurrentBundleManifestToString());
        }

        [Fact]
        public void AppInstaller_ReadWrite_ReadsBack()
        {
            // Reads an app installer file with a 2018 default namespace and a declared 2021 s4
            // prefix. The update settings contain an OnLaunch hours value and an empty
            // AutomaticBackgroundTask element.
            string dir = TempDir();
            string file = Path.Combine(dir, "Model.appinstaller");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<AppInstaller xmlns=\"http://schemas.microsoft.com/appx/appinstaller/2018\" xmlns:s4=\"http://schemas.microsoft.com/appx/appinstaller/2021\" Version=\"1.0.0.0\" Uri=\"https://example.com/Model.appinstaller\">" +
                "<MainPackage Name=\"Contoso.Model\" Publisher=\"CN=Contoso\" Version=\"1.0.0.0\" ProcessorArchitecture=\"x64\" Uri=\"https://example.com/Model.msix\" />" +
                "<UpdateSettings><OnLaunch HoursBetweenUpdateChecks=\"12\" /><AutomaticBackgroundTask /></UpdateSettings></AppInstaller>");
            RepackageMsix.IAppInstaller.IAppInstaller installer = new RepackageMsix.IAppInstaller.IAppInstaller();
            // ReadXml returns false on failure rather than throwing, so its result must be
            // asserted.
            Assert.True(installer.ReadXml(file));

            string written = Path.Combine(dir, "Written.appinstaller");
            // WriteToXmlFile takes the folder up to the last backslash, a Windows path; the text (UTF-16) is the same.
            Assert.True(installer.WriteXmlToString(out string xml));
            File.WriteAllText(written, xml, System.Text.Encoding.Unicode);
            // A fresh instance reads the written text, so nothing parsed from the first file can
            // carry over into the checks.
            RepackageMsix.IAppInstaller.IAppInstaller back = new RepackageMsix.IAppInstaller.IAppInstaller();
            Assert.True(back.ReadXml(written));
            Assert.Equal("Contoso.Model", back.MainPackageElement.Name);
            // The unprefixed HoursBetweenUpdateChecks attribute is exposed through the s4_-named
            // property, and it stays a string ("12"), not a number.
            Assert.Equal("12", back.UpdateSettingsElement.OnLaunchElement.s4_HoursBetweenUpdateChecks);
            // An element with no attributes or children is still kept as a non-null object, so its
            // presence survives the round trip.
            Assert.NotNull(back.UpdateSettingsElement.s4_AutomaticBackgroundTaskElement);
        }

        [Fact]
        public void PredefinedTriggerEvents_ReadPrefixedData_KeepsIt()
        {
            // The trigger element is in the desktop10 namespace, but its StringData child is in
            // desktop6. Reading must accept that child from the other namespace and keep it,
            // without marking the entry bad.
            XmlNode node = FirstChild("<r xmlns:desktop10=\"http://schemas.microsoft.com/appx/manifest/desktop/windows10/10\" xmlns:desktop6=\"http://schemas.microsoft.com/appx/manifest/desktop/windows10/6\">" +
                "<desktop10:PredefinedTriggerEvents Action=\"ActionStart\" Subtype=\"51111111-2222-3333-4444-555555555555\" TriggerType=\"DomainJoin\">" +
                "<desktop6:StringData><desktop6:DataItem>Contoso</desktop6:DataItem></desktop6:StringData></desktop10:PredefinedTriggerEvents></r>");
            RepackageMsix.IPackage.Desktop10.PredefinedTriggerEvents events = new RepackageMsix.IPackage.Desktop10.PredefinedTriggerEvents(node);

            Assert.False(events.IsBadEntry);
            Assert.Single(events.Desktop6_StringDataList);
        }

        [Fact]
        public void ComServer_ReadWrite_WritesSchemaBooleans()
        {
            // A surrogate server class sets EnableOleDefaultHandler to "true", along with Id, Path
            // and ThreadingModel.
            XmlNode node = FirstChild("<r xmlns:com=\"http://schemas.microsoft.com/appx/manifest/com/windows10\"><com:ComServer><com:SurrogateServer DisplayName=\"Model\">" +
                "<com:Class Id=\"51111111-2222-3333-4444-555555555555\" Path=\"Model.dll\" ThreadingModel=\"Both\" EnableOleDefaultHandler=\"true\" /></com:SurrogateServer></com:ComServer></r>");
            RepackageMsix.IPackage.Com.ComServer server = new RepackageMsix.IPackage.Com.ComServer(node);
            Assert.False(server.IsBadEntry);

            // CreateNode writes into a new XmlDocument and takes a NameSpaces object for resolving
            // prefixes. The result is checked as text only.
            string xml = server.CreateNode(new XmlDocument(), new RepackageMsix.IPackage.NameSpaces()).OuterXml;
            // The lowercase form "true" is required. A .NET bool written with ToString gives
            // "True", which this assertion rejects.
            Assert.Contains("EnableOleDefaultHandler=\"true\"", xml);
        }

        [Fact]
        public void Com5DataFormat_ReadFormatByNameOnly_IsGood()
        {
            // The data format names its format only through FormatName, alongside aspect, medium
            // and direction, and must still count as a good entry.
            XmlNode node = FirstChild("<r xmlns:com5=\"http://schemas.microsoft.com/appx/manifest/com/windows10/5\">" +
                "<com5:DataFormat FormatName=\"Rich Text Format\" AspectFlag=\"1\" MediumFlag=\"1\" Direction=\"Get\" /></r>");

            Assert.False(new RepackageMsix.IPackage.Com5.DataFormat(node).IsBadEntry);
        }

        [Fact]
        public void Com5InProcessServerClass_ImplementedCategories_AreWrittenAndCloned()
        {
            // A com5 class carrying one implemented category inside an ImplementedCategories
            // wrapper.
            XmlNode node = FirstChild("<r xmlns:com5=\"http://schemas.microsoft.com/appx/manifest/com/windows10/5\"><com5:Class Id=\"51111111-2222-3333-4444-555555555555\" ThreadingModel=\"Both\">" +
                "<com5:ImplementedCategories><com5:ImplementedCategory Id=\"61111111-2222-3333-4444-555555555555\" /></com5:ImplementedCategories></com5:Class></r>");
            RepackageMsix.IPackage.Com5.InProcessServerClass source = new RepackageMsix.IPackage.Com5.InProcessServerClass(node);
            Assert.False(source.IsBadEntry);

            // The same write check runs on the original and on its DeepClone, so the clone must
            // copy the category list and not just the class attributes.
            foreach (RepackageMsix.IPackage.Com5.InProcessServerClass written in new[] { source, source.DeepClone() })
            {
                // This CreateNode overload takes the element name to write, here "Class".
                Assert.Contains("ImplementedCategory Id=\"61111111-2222-3333-4444-555555555555\"", written.CreateNode(new XmlDocument(), new RepackageMsix.IPackage.NameSpaces(), "Class").OuterXml);
            }
        }

        // The written IgnorableNamespaces is the list read, so the declared but required com prefix stays required.
        [Fact]
        public void AppxManifest_ReadWrite_KeepsTheIgnorableNamespacesRead()
        {
            string dir = TempDir();
            string written = Path.Combine(dir, "Written.xml");
            // Writes the unmodified base manifest, whose IgnorableNamespaces is "uap desktop
            // rescap".
            Assert.True(ReadManifest(dir, "1.0.0.0").WriteToManifest(written, new RepackageMsix.AppXManifestSchema()));

            RepackageMsix.IPackage.IPackage back = Read(written, dir);
            // The expected value holds the same three prefixes as the source in alphabetical
            // order, so this assertion also pins the order in which the list is written.
            Assert.Equal("desktop rescap uap", back.IgnorableNameSpaces);
            // FindUrl maps the com prefix to its namespace URI, which shows the declaration was
            // written even though com is not ignorable.
            Assert.Equal("http://schemas.microsoft.com/appx/manifest/com/windows10", back.NameSpaceDefinitions.FindUrl("com"));
            Assert.Single(back.man_PackageExtensions.ExtensionList_Com);
        }

        // A uap15 Capabilities element keeps its device capabilities when written out and when cloned.
        [Fact]
        public void Uap15Capabilities_DeviceCapability_IsWrittenAndCloned()
        {
            // Capability, DeviceCapability and Device have no prefix. Because the wrapper declares
            // no default namespace, they are in no namespace, unlike their uap15 parent.
            XmlNode node = FirstChild("<r xmlns:uap15=\"http://schemas.microsoft.com/appx/manifest/uap/windows10/15\">" +
                "<uap15:Capabilities><Capability Name=\"internetClient\" /><DeviceCapability Name=\"serialcommunication\"><Device Id=\"any\" /></DeviceCapability></uap15:Capabilities></r>");
            RepackageMsix.IPackage.Uap15.Capabilities capabilities = new RepackageMsix.IPackage.Uap15.Capabilities(node);

            foreach (RepackageMsix.IPackage.Uap15.Capabilities written in new[] { capabilities, capabilities.DeepClone() })
            {
                XmlNode back = written.CreateNode(new XmlDocument(), new RepackageMsix.IPackage.NameSpaces());
                // The exact substring also fixes the child order, the attribute order and
                // OuterXml's " />" form for the empty Device element.
                Assert.Contains("<DeviceCapability Name=\"serialcommunication\"><Device Id=\"any\" /></DeviceCapability>", back.OuterXml);
            }
        }

        // The desktop7 path rules hold for the whole value, not for one matching run in it.
        [Theory]
        [InlineData(@"C:\Program Files\Contoso\cache.db", true)]
        [InlineData(@"%LocalAppData%\Contoso\*.tmp", true)]
        [InlineData("Contoso/logs/", true)]
        [InlineData(@"Contoso\logs.", false)]
        [InlineData(@"Contoso\..\cache.db", false)]
        [InlineData(@"Contoso\logs/cache.db", false)]
        public void Desktop7ShadowCopyExcludeFile_Validate_AppliesToTheWholePath(string file, bool good)
        {
            Assert.Equal(good, RepackageMsix.IPackage.Desktop7.Statics.Validate_ShadowCopyExcludeFile_String(file));
        }

        /// <summary>
        /// Colons, backslashes and "*" pass the character-set check, while angle brackets anywhere
        /// in the value fail it.
        /// </summary>
        [Theory]
        [InlineData(@"C:\Contoso\*.log", true)]
        [InlineData("Contoso<1>.log", false)]
        public void Desktop7FileNameCharSet_Validate_AppliesToEveryCharacter(string file, bool good)
        {
            Assert.Equal(good, RepackageMsix.IPackage.Desktop7.Statics.Validate_FileNameCharSetAndColonAndStar_String(file));
        }

        /// <summary>
        /// Declares the com and com3 prefixes. The constant is appended directly after "&lt;r", so
        /// it must start with a space.
        /// </summary>
        private const string ComNs = " xmlns:com=\"http://schemas.microsoft.com/appx/manifest/com/windows10\" xmlns:com3=\"http://schemas.microsoft.com/appx/manifest/com/windows10/3\"";

        [Fact]
        public void ComTreatAsClass_DeepClone_KeepsBaseClassAndComments()
        {
            // Id and DisplayName are read into the nested BaseClass rather than onto TreatAsClass
            // itself. The comment child goes into XmlCommentList.
            XmlNode node = FirstChild("<r" + ComNs + "><com:TreatAsClass Id=\"51111111-2222-3333-4444-555555555555\" DisplayName=\"Model\" TreatAs=\"61111111-2222-3333-4444-555555555555\"><!-- Contoso note --></com:TreatAsClass></r>");
            RepackageMsix.IPackage.Com.TreatAsClass source = new RepackageMsix.IPackage.Com.TreatAsClass(node);
            Assert.False(source.IsBadEntry);

            RepackageMsix.IPackage.Com.TreatAsClass clone = source.DeepClone();
            Assert.Equal("51111111-2222-3333-4444-555555555555", clone.BaseClass.Id);
            Assert.Equal("Model", clone.BaseClass.DisplayName);
            // xUnit compares the two comment lists element by element, so the clone must hold
            // equal comments in the same order.
            Assert.Equal(source.XmlCommentList, clone.XmlCommentList);
        }

        [Fact]
        public void ComTypeLibVersion_DeepClone_KeepsPathsAndComments()
        {
            // The Version has both a Win32Path and a Win64Path plus a comment, so the clone must
            // copy both optional path children.
            XmlNode node = FirstChild("<r" + ComNs + "><com:Version VersionNumber=\"1.0\" LocaleId=\"0\" LibraryFlag=\"0\"><com:Win32Path Path=\"a.tlb\" /><com:Win64Path Path=\"b.tlb\" /><!-- Contoso note --></com:Version></r>");
            RepackageMsix.IPackage.Com.ComTypeLibVersion source = new RepackageMsix.IPackage.Com.ComTypeLibVersion(node);
            Assert.False(source.IsBadEntry);

            RepackageMsix.IPackage.Com.ComTypeLibVersion clone = source.DeepClone();
            Assert.Equal("a.tlb", clone.Win32Path.Path);
            Assert.Equal("b.tlb", clone.Win64Path.Path);
            Assert.Equal(source.XmlCommentList, clone.XmlCommentList);
        }

        [Fact]
        public void ComServerTreatAsClass_WriteAndReadBack_KeepsTheClass()
        {
            XmlNode node = FirstChild("<r" + ComNs + "><com:ComServer><com:TreatAsClass Id=\"51111111-2222-3333-4444-555555555555\" DisplayName=\"Model\" TreatAs=\"61111111-2222-3333-4444-555555555555\" /></com:ComServer></r>");
            RepackageMsix.IPackage.Com.ComServer server = new RepackageMsix.IPackage.Com.ComServer(node);
            Assert.False(server.IsBadEntry);

            // The node written by CreateNode is fed straight back into the ComServer constructor.
            // A TreatAsClass must therefore be written where the reader collects it into
            // TreatAsClasses.
            RepackageMsix.IPackage.Com.ComServer back = new RepackageMsix.IPackage.Com.ComServer(server.CreateNode(new XmlDocument(), new RepackageMsix.IPackage.NameSpaces()));
            Assert.False(back.IsBadEntry);
            Assert.Equal("51111111-2222-3333-4444-555555555555", Assert.Single(back.TreatAsClasses).BaseClass.Id);
        }

        [Fact]
        public void Com3ServiceServer_ReadCom3Class_KeepsIt()
        {
            // A com3 service server with a com3 Class that sets only Executable. The class must be
            // read into ClassList without marking the server bad.
            XmlNode node = FirstChild("<r" + ComNs + "><com3:ServiceServer ServiceName=\"ModelService\"><com3:Class Executable=\"Service.exe\" /></com3:ServiceServer></r>");
            RepackageMsix.IPackage.Com3.ServiceServer server = new RepackageMsix.IPackage.Com3.ServiceServer(node);

            Assert.False(server.IsBadEntry);
            Assert.Equal("Service.exe", Assert.Single(server.ClassList).Executable);
        }

        /// <summary>
        /// Declares the desktop6 prefix for the BinaryData and StringData fragments; like ComNs, it
        /// must start with a space.
        /// </summary>
        private const string Desktop6Ns = " xmlns:desktop6=\"http://schemas.microsoft.com/appx/manifest/desktop/windows10/6\"";

        [Fact]
        public void Desktop6BinaryData_ReadWrite_KeepsTheBase64Text()
        {
            // The base64 text is element content and File is an attribute.
            RepackageMsix.IPackage.Desktop6.BinaryData data = new RepackageMsix.IPackage.Desktop6.BinaryData(FirstChild("<r" + Desktop6Ns + "><desktop6:BinaryData File=\"Data.bin\">AQIDBA==</desktop6:BinaryData></r>"));
            Assert.False(data.IsBadEntry);

            // The value passes through DeepClone and then CreateNode, and the written InnerText
            // must equal the original text exactly.
            XmlNode written = data.DeepClone().CreateNode(new XmlDocument(), new RepackageMsix.IPackage.NameSpaces());
            Assert.Equal("AQIDBA==", written.InnerText);
        }

        [Fact]
        public void Desktop6BinaryData_ReadWithoutFile_IsGood()
        {
            // An empty BinaryData with no File attribute and no text is still a good entry.
            Assert.False(new RepackageMsix.IPackage.Desktop6.BinaryData(FirstChild("<r" + Desktop6Ns + "><desktop6:BinaryData /></r>")).IsBadEntry);
        }

        [Fact]
        public void Desktop6StringData_ValuesWithAmpersand_WriteAndReadBack()
        {
            // One DataItem carries its value in a Value attribute with escaped &, < and >. The
            // other carries it as escaped element text.
            RepackageMsix.IPackage.Desktop6.StringData data = new RepackageMsix.IPackage.Desktop6.StringData(FirstChild("<r" + Desktop6Ns + "><desktop6:StringData>" +
                "<desktop6:DataItem Value=\"Contoso &amp; &lt;Sons&gt;\" /><desktop6:DataItem>Fabrikam &amp; Co</desktop6:DataItem></desktop6:StringData></r>"));
            Assert.False(data.IsBadEntry);

            RepackageMsix.IPackage.Desktop6.StringData back = new RepackageMsix.IPackage.Desktop6.StringData(data.CreateNode(new XmlDocument(), new RepackageMsix.IPackage.NameSpaces()));
            Assert.False(back.IsBadEntry);
            // Both forms come back through the same Value property, decoded. DataItems is a List,
            // so ConvertAll gives the values in document order for the ordered comparison.
            Assert.Equal(new[] { "Contoso & <Sons>", "Fabrikam & Co" }, back.DataItems.ConvertAll(item => item.Value));
        }

        [Fact]
        public void Uap2WebAccountProvider_DeepClone_KeepsManagedUrls()
        {
            // A uap2 provider with one managed URL. Only the clone is inspected below, after its
            // source is checked as good.
            XmlNode node = FirstChild("<r xmlns:uap2=\"http://schemas.microsoft.com/appx/manifest/uap/windows10/2\"><uap2:WebAccountProvider Url=\"https://login.example.com\" BackgroundEntryPoint=\"Model.Task\">" +
                "<uap2:ManagedUrls><uap2:Url>https://login.example.com/a</uap2:Url></uap2:ManagedUrls></uap2:WebAccountProvider></r>");
            RepackageMsix.IPackage.Uap2.WebAccountProvider provider = new RepackageMsix.IPackage.Uap2.WebAccountProvider(node);
            Assert.False(provider.IsBadEntry);

            RepackageMsix.IPackage.Uap2.WebAccountProvider clone = provider.DeepClone();
            Assert.Equal("https://login.example.com/a", Assert.Single(Assert.Single(clone.ManagedUrlsList).UrlList).Value);
        }

        [Fact]
        public void Uap4MediaEncodingProperties_WriteAndReadBack_KeepsOutputTypes()
        {
            const string Uap4Ns = " xmlns:uap4=\"http://schemas.microsoft.com/appx/manifest/uap/windows10/4\"";
            // Input and output types sit in separate wrappers. Only the output side is checked
            // after the round trip.
            XmlNode node = FirstChild("<r" + Uap4Ns + "><uap4:MediaEncodingProperties><uap4:InputTypes><uap4:InputType SubType=\"H264\" /></uap4:InputTypes>" +
                "<uap4:OutputTypes><uap4:OutputType SubType=\"NV12\" /></uap4:OutputTypes></uap4:MediaEncodingProperties></r>");
            RepackageMsix.IPackage.Uap4.MediaEncodingProperties properties = new RepackageMsix.IPackage.Uap4.MediaEncodingProperties(node);
            Assert.False(properties.IsBadEntry);

            RepackageMsix.IPackage.Uap4.MediaEncodingProperties back = new RepackageMsix.IPackage.Uap4.MediaEncodingProperties(properties.CreateNode(new XmlDocument(), new RepackageMsix.IPackage.NameSpaces()));
            Assert.False(back.IsBadEntry);
            // The OutputTypes wrapper is read into MediaCodecsOutputsElement, and its single
            // OutputType keeps its SubType.
            Assert.Equal("NV12", Assert.Single(back.MediaCodecsOutputsElement.OutputTypeList).SubType);
        }

        // Identity values are checked against the schema's types as they are read; a rejected one marks the entry bad.
        [Theory]
        [InlineData("Contoso.Model", "CN=Contoso, O=Contoso", "65535.0.0.1", "x64", false)]
        [InlineData("Console.Model", "CN=Contoso", "1.0.0.0", "neutral", false)]
        [InlineData("con.Model", "CN=Contoso", "1.0.0.0", "x64", true)]
        [InlineData("Co", "CN=Contoso", "1.0.0.0", "x64", true)]
        [InlineData("Contoso_Model", "CN=Contoso", "1.0.0.0", "x64", true)]
        [InlineData("Contoso.Model", "Contoso", "1.0.0.0", "x64", true)]
        [InlineData("Contoso.Model", "CN=Contoso", "1.0.0.65536", "x64", true)]
        [InlineData("Contoso.Model", "CN=Contoso", "1.01.0.0", "x64", true)]
        [InlineData("Contoso.Model", "CN=Contoso", "1.0.0.0", "X64", true)]
        public void Identity_Read_MarksBadValues(string name, string publisher, string version, string architecture, bool bad)
        {
            // The Identity element is built in no namespace from attributes alone, so these checks
            // depend only on the four attribute values.
            XmlDocument doc = new XmlDocument();
            XmlElement node = doc.CreateElement("Identity");
            node.SetAttribute("Name", name);
            node.SetAttribute("Publisher", publisher);
            node.SetAttribute("Version", version);
            node.SetAttribute("ProcessorArchitecture", architecture);

            // The bad flag is set by the constructor while it reads, with no separate validate
            // call.
            Assert.Equal(bad, new RepackageMsix.IPackage.Foundation.Identity(node).IsBadEntry);
        }
    }
}
