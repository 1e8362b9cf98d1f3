/*
 * Loads an App Installer XML file into an object model, checks it, lets callers change it, and
 * writes it back to a file or a string. ReadXml first clears all state. It then copies the root
 * attributes into properties and the namespace declarations into NameSpaceDefinitions, and passes
 * each known child element to a new child object's ReadXml. A read succeeds only when that parse
 * succeeds and ValidateNode also passes. Output does not reuse the loaded XmlDocument: WriteToXml
 * builds a new one, AddNameSpaces creates its root, and each child object that is present appends
 * the node it returns.
 */
using RepackageMsix.IPackage;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace RepackageMsix.IAppInstaller
{
    public class IAppInstaller
    {
        /// <summary>
        /// After Clear this holds only the XML declaration. Every WriteToXml replaces it with a
        /// newly built document, so the file loaded by ReadXml is not what gets saved.
        /// </summary>
        private XmlDocument theDocument;
        /// <summary>
        /// Null after Clear. ReadXml sets it to the loaded root and AddNameSpaces to a newly
        /// created root, and WriteToXml needs that root before it sets Version and Uri.
        /// </summary>
        private XmlElement appInstallerRootElement;

        #region "Attributes"
        /// <summary>
        /// A space-separated list of prefixes, read from and written to the IgnorableNamespaces
        /// attribute; AddNameSpaces may append v4 to it.
        /// </summary>
        public string IgnorableNameSpaces { get; set; }
        public string Version { get; set; }
        public string Uri { get; set; }
        #endregion

        #region "Elements"
        public MainPackage MainPackageElement { get; set; }
        public MainBundle MainBundleElement { get; set; }
        public OptionalPackages OptionalPackagesElement { get; set; }
        public RelatedPackages RelatedPackagesElement { get; set; }
        public Dependencies DependenciesElement { get; set; }
        public UpdateSettings UpdateSettingsElement { get; set; }
        public S4_UpdateUris S4_UpdateUrisElement { get; set; }
        public S4_RepairUris S4_RepairUrisElement { get; set; }

        /// <summary>
        /// True when any of the three update-related children is present; RemoveUpdaters clears all
        /// three, after which this is false.
        /// </summary>
        public bool GetHasUpdateSettings
        {
            get
            {
                if ((UpdateSettingsElement != null) ||
                    (S4_UpdateUrisElement != null) ||
                    (S4_RepairUrisElement != null))
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Prefix-to-URI pairs, with the empty key for the default namespace. AddNameSpaces adds
        /// default entries here during a write, so writing also changes this list.
        /// </summary>
        public NameSpaces NameSpaceDefinitions { get; set; } = new NameSpaces();
        /// <summary>
        /// Holds the result of the last ReadXml. Only Clear and ReadXml set it, so it does not
        /// follow later changes to the properties.
        /// </summary>
        public bool elementIsValid { get; internal set; } = true;

        public IAppInstaller()
        {
            Clear();
        }

        /// <summary>
        /// Resets every property and rebuilds an empty document; ReadXml calls this first so
        /// nothing from an earlier read survives.
        /// </summary>
        public void Clear()
        {
            NameSpaceDefinitions = new NameSpaces();
            IgnorableNameSpaces = null;
            Version = null;
            Uri = null;
            MainPackageElement = null;
            MainBundleElement = null;
            OptionalPackagesElement = null;
            RelatedPackagesElement = null;
            DependenciesElement = null;
            UpdateSettingsElement = null;
            S4_UpdateUrisElement = null;
            S4_RepairUrisElement = null;
            elementIsValid = true;

            theDocument = new XmlDocument();
            XmlDeclaration xmlDecl = theDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            theDocument.AppendChild(xmlDecl);
            appInstallerRootElement = null;
        }

        /// <summary>
        /// Returns false when the path is null, a root attribute or child element is unknown, a
        /// child reports itself invalid, or ValidateNode fails. A problem does not stop parsing; it
        /// only clears the flag.
        /// </summary>
        public bool ReadXml(string sourceFilePath)
        {
            bool rtn = true;
            Clear();

            try
            {
                if (sourceFilePath != null)
                {
                    // If Load throws, the outer empty catch leaves rtn as it was and the fields
                    // stay as Clear left them; the null Uri then makes ValidateNode, and so the
                    // result, false.
                    theDocument.Load(sourceFilePath);
                    // A root with any other name is skipped entirely. The read still returns
                    // false, because Uri stays null and neither main element is set.
                    if (theDocument.DocumentElement.Name.Equals("AppInstaller"))
                    {
                        appInstallerRootElement = theDocument.DocumentElement;

                        foreach (XmlAttribute attr in appInstallerRootElement.Attributes)
                        {
                            try
                            {
                                // Attribute names are compared in lower case, but the xmlns tests
                                // below use the name as written, so an upper-case XMLNS prefix
                                // counts as unknown.
                                switch (attr.Name.ToLower())
                                {
                                    case "ignorablenamespaces":
                                        IgnorableNameSpaces = attr.Value;
                                        break;
                                    case "version":
                                        Version = attr.Value;
                                        break;
                                    case "uri":
                                        Uri = attr.Value;
                                        break;
                                    default:
                                        if (attr.Name.StartsWith("xmlns:"))
                                        {
                                            // Substring(6) drops the six characters of xmlns:, so
                                            // xmlns:s4 is stored under the key s4.
                                            NameSpaceDefinitions.AddToList(attr.Name.Substring(6), attr.Value);
                                        }
                                        else if (attr.Name.Equals("xmlns"))
                                        {
                                            NameSpaceDefinitions.AddToList("", attr.Value);
                                        }
                                        else
                                            rtn = false;
                                        break;

                                }
                            }
                            catch
                            {
                                rtn = false;
                            }
                        }

                        // Every child node goes through the switch, so an XML comment, whose node
                        // name is #comment, falls into default and marks the read invalid. A
                        // repeated element replaces the earlier object of the same kind.
                        foreach (XmlNode xmlNode in appInstallerRootElement.ChildNodes)
                        {
                            bool childValid = true;
                            try
                            {
                                // The "s4:" cases match the literal prefix written in the file, or
                                // none; under a different prefix they are treated as unknown.
                                switch (xmlNode.Name.ToLower())
                                {
                                    case "mainpackage":
                                        MainPackageElement = new MainPackage();
                                        childValid = MainPackageElement.ReadXml(xmlNode);
                                        break;
                                    case "mainbundle":
                                        MainBundleElement = new MainBundle();
                                        childValid = MainBundleElement.ReadXml(xmlNode);
                                        break;
                                    case "dependencies":
                                        DependenciesElement = new Dependencies();
                                        childValid = DependenciesElement.ReadXml(xmlNode);
                                        break;
                                    case "optionalpackages":
                                        OptionalPackagesElement = new OptionalPackages();
                                        childValid = OptionalPackagesElement.ReadXml(xmlNode);
                                        break;
                                    case "relatedpackages":
                                        RelatedPackagesElement = new RelatedPackages();
                                        childValid = RelatedPackagesElement.ReadXml(xmlNode);
                                        break;
                                    case "updatesettings":
                                        UpdateSettingsElement = new UpdateSettings();
                                        childValid = UpdateSettingsElement.ReadXml(xmlNode);
                                        break;
                                    case "updateuris":
                                    case "s4:updateuris":
                                        S4_UpdateUrisElement = new S4_UpdateUris();
                                        childValid = S4_UpdateUrisElement.ReadXml(xmlNode);
                                        break;
                                    case "repairuris":
                                    case "s4:repairuris":
                                        S4_RepairUrisElement = new S4_RepairUris();
                                        childValid = S4_RepairUrisElement.ReadXml(xmlNode);
                                        break;

                                    default:
                                        childValid = false;
                                        break;
                                }
                                if (!childValid) rtn = false;
                            }
                            catch
                            {
                                rtn = false;
                            }
                        }
                    }
                }
                else rtn = false;
            }
            catch
            { }
            // Validation runs even after a failed parse, and both results must be true.
            elementIsValid = (rtn && ValidateNode());
            return (elementIsValid);
        }

        public bool WriteToXmlFile(string filename)
        {
            try
            {
                WriteToXml();
                if (theDocument != null && theDocument.HasChildNodes)
                {
                    // The folder is the text before the last backslash; for
                    // C:\out\app.appinstaller it is C:\out. A name with no backslash makes
                    // LastIndexOf return -1, Substring then throws, and the catch returns false.
                    if (!Directory.Exists(filename.Substring(0, filename.LastIndexOf("\\"))))
                    { Directory.CreateDirectory(filename.Substring(0, filename.LastIndexOf("\\"))); }
                    theDocument.Save(filename);
                    return (true);
                }
                else
                    return (false);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the document in memory the same way as WriteToXmlFile; on any exception the out
        /// value is null and the method returns false.
        /// </summary>
        public bool WriteXmlToString(out string xmlString)
        {
            try
            {
                WriteToXml();
                StringBuilder SB = new StringBuilder();
                StringWriter sw = new StringWriter(SB);
                theDocument.Save(sw);
                sw.Flush();
                xmlString = SB.ToString();
                return true;
            }
            catch
            {
                xmlString = null;
                return false;
            }
        }
        /// <summary>
        /// Rebuilds theDocument from the current properties and writes the children in a fixed
        /// order, whatever order the source file had. rtn never changes, so the result is always
        /// true; failures come out as exceptions, which both callers catch.
        /// </summary>
        public bool WriteToXml()
        {
            bool rtn = true;

            theDocument = new XmlDocument();
            XmlDeclaration xmlDecl = theDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            theDocument.AppendChild(xmlDecl);

            // AddNameSpaces has to run first: it creates the root element that SetAttribute and
            // every AppendChild below use, since the field is null after Clear.
            AddNameSpaces();
            appInstallerRootElement.SetAttribute("Version", Version);
            appInstallerRootElement.SetAttribute("Uri", Uri);

            if (MainPackageElement != null)
            {
                XmlNode wNode = MainPackageElement.WriteToXml(theDocument);
                if (wNode != null)
                    appInstallerRootElement.AppendChild(wNode);
            }

            if (MainBundleElement != null)
            {
                XmlNode wNode = MainBundleElement.WriteToXml(theDocument);
                if (wNode != null)
                    appInstallerRootElement.AppendChild(wNode);
            }

            if (OptionalPackagesElement != null)
            {
                XmlNode wNode = OptionalPackagesElement.WriteToXml(theDocument);
                if (wNode != null)
                    appInstallerRootElement.AppendChild(wNode);
            }

            if (RelatedPackagesElement != null)
            {
                XmlNode wNode = RelatedPackagesElement.WriteToXml(theDocument);
                if (wNode != null)
                    appInstallerRootElement.AppendChild(wNode);
            }

            if (DependenciesElement != null)
            {
                XmlNode wNode = DependenciesElement.WriteToXml(theDocument);
                if (wNode != null)
                    appInstallerRootElement.AppendChild(wNode);
            }

            if (UpdateSettingsElement != null)
            {
                XmlNode wNode = UpdateSettingsElement.WriteToXml(theDocument);
                if (wNode != null)
                    appInstallerRootElement.AppendChild(wNode);
            }

            if (S4_UpdateUrisElement != null)
            {
                XmlNode wNode = S4_UpdateUrisElement.WriteToXml(theDocument);
                if (wNode != null)
                    appInstallerRootElement.AppendChild(wNode);
            }

            if (S4_RepairUrisElement != null)
            {
                XmlNode wNode = S4_RepairUrisElement.WriteToXml(theDocument);
                if (wNode != null)
                    appInstallerRootElement.AppendChild(wNode);
            }

            return rtn;
        }

        /// <summary>
        /// Creates and attaches the root, adds the default and v4 namespaces if
        /// NameSpaceDefinitions lacks them, then writes each definition as an xmlns attribute.
        /// Because the additions are stored, a second write finds both keys and adds nothing more.
        /// </summary>
        public void AddNameSpaces()
        {
            appInstallerRootElement = theDocument.CreateElement("AppInstaller");
            theDocument.AppendChild(appInstallerRootElement);

            bool definedNS_default = false;
            bool definedNS_v4 = false;

            foreach (NameSpace ns in NameSpaceDefinitions.Namespaces)
            {
                if (ns.Key == "") { definedNS_default = true; }
                if (ns.Key == "v4") { definedNS_v4 = true; }
            }

            if (!definedNS_default)
            {
                NameSpaceDefinitions.AddToList("", "http://schemas.microsoft.com/appx/appinstaller/2017/2");
            }

            if (!definedNS_v4)
            {
                NameSpaceDefinitions.AddToList("v4", "http://schemas.microsoft.com/appx/appinstaller/2021");
                // Example: an IgnorableNameSpaces of s4 with no v4 definition becomes s4 v4; a
                // null value becomes just v4.
                if (IgnorableNameSpaces == null) { IgnorableNameSpaces = "v4"; }
                else { IgnorableNameSpaces = IgnorableNameSpaces + " v4"; }
            }

            foreach (NameSpace ns in NameSpaceDefinitions.Namespaces)
            {
                string xmlns = "xmlns";
                // A null or empty key becomes a plain xmlns attribute; the key s4 becomes
                // xmlns:s4.
                if (ns.Key != null && ns.Key.Length > 0) { xmlns = xmlns + ":" + ns.Key; }
                XmlAttribute attr = theDocument.CreateAttribute(xmlns);
                attr.Value = ns.Value;
                appInstallerRootElement.Attributes.Append(attr);
            }

            // Written after the xmlns attributes so that it includes any v4 added above; left out
            // while still null.
            if (IgnorableNameSpaces != null)
            {
                appInstallerRootElement.SetAttribute("IgnorableNamespaces", IgnorableNameSpaces);
            }
        }

        /// <summary>
        /// Creates the Dependencies child on first use, then hands the call on; Dependencies
        /// decides how duplicates are handled.
        /// </summary>
        public void AddDependencyPackageIfNotPresent(string Name, string Publisher, string Version, string Architecture, string Uri)
        {
            if (DependenciesElement == null) { DependenciesElement = new Dependencies(); }
            DependenciesElement.AddDependencyPackageIfNotPresent(Name, Publisher, Version, Architecture, Uri);
        }

        /// <summary>
        /// Drops all update-related children so the next write leaves them out.
        /// </summary>
        public void RemoveUpdaters()
        {
                UpdateSettingsElement = null;
                S4_UpdateUrisElement = null;
                S4_RepairUrisElement = null;
        }

        /// <summary>
        /// Every check runs without stopping early, so all child validators are called. Besides a
        /// valid Version and a non-null Uri, exactly one of MainPackage and MainBundle must be
        /// present: having neither fails, and so does having both.
        /// </summary>
        public bool ValidateNode()
        {
            bool valid = true;

            if (!StaticClass.ValidateVersion(Version))
            { valid = false; }

            if (Uri == null)
            { valid = false; }

            if (MainPackageElement != null && !MainPackageElement.ValidateNode())
            { valid = false; }

            if (MainBundleElement != null && !MainBundleElement.ValidateNode())
            { valid = false; }

            if (OptionalPackagesElement != null && !OptionalPackagesElement.ValidateNode())
            { valid = false; }

            if (RelatedPackagesElement != null && !RelatedPackagesElement.ValidateNode())
            { valid = false; }

            if (DependenciesElement != null && !DependenciesElement.ValidateNode())
            { valid = false; }

            if (UpdateSettingsElement != null && !UpdateSettingsElement.ValidateNode())
            { valid = false; }

            if (S4_UpdateUrisElement != null && !S4_UpdateUrisElement.ValidateNode())
            { valid = false; }

            if (S4_RepairUrisElement != null && !S4_RepairUrisElement.ValidateNode())
            { valid = false; }

            if (MainPackageElement == null && MainBundleElement == null)
            { valid = false; }

            if (MainPackageElement != null && MainBundleElement != null)
            { valid = false; }

            return valid;
        }
    }
}
