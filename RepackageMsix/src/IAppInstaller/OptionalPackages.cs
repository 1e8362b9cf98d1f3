/*
 * Holds the Bundle and Package children of an OptionalPackages element in two lists. ReadXml fills
 * the lists from the child nodes and WriteToXml writes them back. ValidateNode checks the list
 * sizes and each entry's stored validity.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IAppInstaller
{
    public class OptionalPackages
    {
        public List<Bundle> BundleList { get; set; } = new List<Bundle>();
        public List<Package> PackageList { get; set; } = new List<Package>();
        public bool elementIsValid { get; internal set; } = true;

        public OptionalPackages()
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
            bool rtn = true;
            Clear();

            // A null node returns false at once, before any validation.
            if (xmlNode == null) { return false; }

            // A child whose own ReadXml returns false is dropped and does not fail this element;
            // only an exception marks the read invalid. Children with other names, comments
            // included, are ignored.
            foreach (XmlNode childNode in xmlNode.ChildNodes)
            {
                bool childValid = true;
                try
                {

                    if (childNode.Name.ToLower().Equals("bundle"))
                    {
                        Bundle aBundle = new Bundle();
                        if (aBundle.ReadXml(childNode)) { BundleList.Add(aBundle); }
                    }

                    else if (childNode.Name.ToLower().Equals("package"))
                    {
                        Package aPackage = new Package();
                        if (aPackage.ReadXml(childNode)) { PackageList.Add(aPackage); }
                    }
                }
                catch
                {
                    childValid = false;
                }
                rtn &= childValid;
            }
            elementIsValid = (rtn && ValidateNode());
            return (elementIsValid);
        }

        public XmlNode WriteToXml(XmlDocument xDoc)
        {
            XmlNode rootNode = xDoc.CreateElement("OptionalPackages");

            // All bundles are written before all packages, so an interleaved order in the source
            // is not kept.
            foreach (Bundle bundle in BundleList)
            {
                XmlNode node = bundle.WriteToXml(xDoc);
                if (node != null) { rootNode.AppendChild(node); }
            }

            foreach (Package package in PackageList)
            {
                XmlNode node = package.WriteToXml(xDoc);
                if (node != null) { rootNode.AppendChild(node); }
            }

            return rootNode;
        }

        /// <summary>
        /// Each list may hold at most 10000 entries. Each entry's validity comes from the
        /// elementIsValid of its last read; its checks are not run again here.
        /// </summary>
        public bool ValidateNode()
        {
            bool valid = true;
            if (PackageList.Count > 10000 || BundleList.Count > 10000)
            { valid = false; }

            foreach (Package package in PackageList)
            {
                if(!package.elementIsValid)
                { valid = false; break; }
            }
            foreach (Bundle bundle in BundleList)
            {
                if (!bundle.elementIsValid)
                { valid = false; break; }
            }
            return valid;
        }
    }
}
