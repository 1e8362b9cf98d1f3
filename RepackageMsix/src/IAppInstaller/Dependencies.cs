/*
 * Collects the bundle and package dependencies of an installer description, parsed from the child
 * elements of one XML node and written back as a single Dependencies element. ReadXml builds a
 * Bundle or Package for each matching child and keeps only those whose own ReadXml reports valid.
 * ValidateNode then checks list sizes and each kept entry's elementIsValid flag.
 * AddDependencyPackageIfNotPresent appends packages from code, and WriteToXml serialises whatever
 * the lists hold.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IAppInstaller
{
    public class Dependencies
    {
        public List<Bundle> BundleList { get; set; } = new List<Bundle>();
        public List<Package> PackageList { get; set; } = new List<Package>();

        public bool elementIsValid { get; internal set; } = true;

        public Dependencies()
        {
            Clear();
        }

        public void Clear()
        {
            BundleList.Clear();
            PackageList.Clear();

            elementIsValid = true;
        }

        public bool ReadXml(XmlNode xmlNode)
        {
            // True means valid; a null node or an exception while reading a child clears it.
            bool fail = true;
            Clear();

            if (xmlNode == null)
            {
                fail = false;
            }
            else
            {
                // Read any packages or children
                foreach (XmlNode child in xmlNode.ChildNodes)
                {
                    bool fail_child = true;
                    try
                    {
                        // Names compare case-insensitively, so Bundle and BUNDLE both match.
                        // Children with any other name, comments included, are skipped without
                        // affecting the result.
                        if (child.Name.ToLower().Equals("bundle"))
                        {
                            Bundle bndl = new Bundle();
                            // A child that fails its own validation is dropped rather than failing
                            // this element, so a list may hold fewer entries than the XML had.
                            if (bndl.ReadXml(child))
                            {
                                BundleList.Add(bndl);
                            }
                        }
                        else
                        if (child.Name.ToLower().Equals("package"))
                        {
                            Package pac = new Package();
                            if (pac.ReadXml(child))
                            {
                                PackageList.Add(pac);
                            }
                        }
                    }
                    catch
                    {
                        fail_child = false;
                    }
                    // fail_child is only false after an exception, so well-formed but invalid
                    // children leave the overall result true.
                    fail &= fail_child;
                }
            }

            elementIsValid = fail && ValidateNode();

            return elementIsValid;
        }

        public XmlNode WriteToXml(XmlDocument xDoc)
        {
            // Output groups all bundles before all packages, regardless of how they were
            // interleaved in the input.
            XmlNode xe = xDoc.CreateElement("Dependencies");

            // Bundles
            foreach (Bundle bndl in BundleList)
            {
                XmlNode xn = bndl.WriteToXml(xDoc);
                if (xn != null)
                {
                    xe.AppendChild(xn);
                }
            }

            // Packages
            foreach (Package pkge in PackageList)
            {
                XmlNode xn = pkge.WriteToXml(xDoc);
                if (xn != null)
                {
                    xe.AppendChild(xn);
                }
            }

            return xe;
        }

        public void AddDependencyPackageIfNotPresent(string depName, string publisher, string minver, string depArch, string optionalUri)
        {
            // Does our dependency list not exist?
            if (PackageList != null)
            {
                // Ensure package is not already in the list
                foreach (Package pack in PackageList)
                {
                    // Name, publisher and version must match exactly and case-sensitively. The
                    // architecture test lowercases only depArch: a stored x64 matches depArch X64,
                    // while a stored value containing capitals never matches. A blank or null
                    // stored architecture matches any depArch.
                    if (pack.Name.Equals(depName) && pack.Publisher.Equals(publisher) && pack.Version.Equals(minver))
                    {
                        if (pack.ProcessorArchitecture == null || pack.ProcessorArchitecture.Equals("") || pack.ProcessorArchitecture.Equals(depArch.ToLower()))
                        {
                            return;
                        }
                    }
                }
            }

            // Does the list not exist?
            if (PackageList == null)
            {
                PackageList = new List<Package>();
            }

            // Create the dependency
            Package depPackage = new Package();
            depPackage.Name = depName;
            depPackage.Publisher = publisher;
            depPackage.Version = minver;
            // depArch is stored as passed, without lowercasing, and Uri is set only when
            // optionalUri is non-null.
            depPackage.ProcessorArchitecture = depArch;
            if (optionalUri != null)
            {
                depPackage.Uri = optionalUri;
            }

            // Add it to the list
            PackageList.Add(depPackage);
        }

        public bool ValidateNode()
        {
            bool fail = true;

            // Caps each list at 10,000 entries; then every entry's cached elementIsValid must be
            // true, and each loop stops at the first false one.
            if (PackageList.Count > 10000 || BundleList.Count > 10000)
            {
                fail = false;
            }

            foreach (Package pack in PackageList)
            {
                if (!pack.elementIsValid)
                {
                    fail = false; break;
                }
            }

            foreach (Bundle bndl in BundleList)
            {
                if (!bndl.elementIsValid)
                {
                    fail = false; break;
                }
            }

            return fail;
        }
    }
}
