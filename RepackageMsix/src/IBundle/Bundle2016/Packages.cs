/*
 * Holds a bundle's packages in two lists: unprefixed Package children parsed by this folder's
 * Package class, and b5:Package children parsed by Bundle2019.Package. The constructor reads only
 * child elements and caps each list at 10000. It then checks that the two lists together hold
 * between 1 and 10000 entries. CreateNode writes all unprefixed packages first, then the
 * Bundle2019 ones under their own namespace, registering that namespace in the shared NameSpaces
 * collection when needed. Problems set IsBadEntry and are logged.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO.Packaging;
using System.Linq;
using System.Windows.Controls;
using System.Xml;


namespace RepackageMsix.IBundle.Bundle2016
{
    //  Each Package element represents an app package that is contained in a bundle

    public class Packages
    {
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Keeps source order; both lists are private and filled only by reading or DeepClone.
        /// </summary>
        private List<Package> PackageList = new List<Package>();    //max 10K

        /// <summary>
        /// Holds the b5:Package children apart from PackageList so they can be written under the
        /// Bundle2019 namespace.
        /// </summary>
        System.Collections.Generic.List<global::RepackageMsix.IBundle.Bundle2019.Package> b5_PackageList = new System.Collections.Generic.List<global::RepackageMsix.IBundle.Bundle2019.Package>();  //max 10K

        public Packages(XmlNode? node)
        {
            Clear();

            if (node != null) ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            PackageList.Clear();

            b5_PackageList.Clear();
        }

        public Packages DeepClone()
        {
            Packages rv = new Packages(null);

            foreach(Package m in PackageList) { rv.PackageList.Add(m.DeepClone()); }

            foreach(global::RepackageMsix.IBundle.Bundle2019.Package m in b5_PackageList) { rv.b5_PackageList.Add(m.DeepClone()); }
            return rv;
        }

        public XmlNode? CreateNode
            (
            XmlDocument WriteManifestDoc,
            NameSpaces NameSpaceDefinitions,
            string Node_Name,
            NameSpace Node_Ns
            )
        {
            XmlNode rv;

            rv = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            //
            //  Create all the packages
            //
            foreach (Package m in PackageList)
            {
                XmlNode? n = m.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Package", Node_Ns);
                rv.AppendChild(n);
            }

            // All b5 packages follow all unprefixed ones, so interleaving is lost: source order
            // Package, b5:Package, Package is written as Package, Package, b5:Package.
            foreach(global::RepackageMsix.IBundle.Bundle2019.Package m in b5_PackageList)
            {
                // Looked up for each package, but added with prefix b5 only on the first miss. The
                // second lookup returns the new entry, which stays in NameSpaceDefinitions for
                // later callers.
                NameSpace? en = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2019.DeclareNameSpace.uri);
                if (en == null)
                {
                    NameSpaceDefinitions.AddToList("b5", global::RepackageMsix.IBundle.Bundle2019.DeclareNameSpace.uri);
                    en = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2019.DeclareNameSpace.uri);
                }

                XmlNode? n = m.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Package", en);
                rv.AppendChild(n);
            }

            return rv;
        }

        /// <summary>
        /// Attributes on this element are not read at all, so they are neither stored nor flagged.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode? node)
        {
            //
            //  Child Nodes
            //
            foreach (XmlNode x in node.ChildNodes)
            {
                try
                {
                    // Matching uses the raw Name with its prefix: Package only unprefixed,
                    // b5:Package only with the b5 prefix. Any other prefix falls to the default
                    // branch.
                    switch (x.Name)
                    {
                        case ("#comment"):
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(x.InnerText));
                            break;

                        case ("Package"):   //   max 10K    this is the old  namespace xml value
                            {
                                Package xn = new Package(x);
                                if (xn.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, x.Name, x.InnerXml);
                                }
                                // Each list has its own 10000 cap during reading; surplus packages
                                // are parsed, logged as too many and dropped.
                                if(PackageList.Count < 10000) PackageList.Add(xn);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", x.Name);
                                }
                            }
                            break;

                        case ("b5:Package"):
                            {
                                global::RepackageMsix.IBundle.Bundle2019.Package xn = new global::RepackageMsix.IBundle.Bundle2019.Package(x);
                                if (xn.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, x.Name, x.InnerXml);
                                }
                                if(b5_PackageList.Count < 10000) b5_PackageList.Add(xn);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", x.Name);
                                }
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, x.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            //  Need at least one package
            int PackageCount = PackageList.Count + b5_PackageList.Count;
            // The combined count must be 1 to 10000 even though each list may hold 10000 alone.
            // For example, 6000 Package and 5000 b5:Package children both pass the per-list cap
            // but total 11000 and fail here.
            if (PackageCount < 1) return false;
            //  Cannot have too many packages
            if (PackageCount > 10000) return false;

            return true;
        }
    }
}
