/*
 * Holds the package entries of a bundle in two lists. One list holds unprefixed entries. The other
 * holds entries written with the b5 prefix, which are parsed and written by the 2019 Package type.
 * Parsing adds each entry to its list under a per-list cap, then checks that the two lists
 * together hold between 1 and 10000 entries. CreateNode writes every PackageList entry before any
 * b5 entry and registers the 2019 namespace in the shared NameSpaces collection when it is not
 * already there.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2013
{
    public class Packages
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();


        /// <summary>
        /// Private, so these lists are filled only by parsing and DeepClone. Clear empties both,
        /// and DeepClone copies both item by item.
        /// </summary>
        private List<Package> PackageList = new List<Package>();
        private List<Bundle2019.Package> b5_PackageList = new List<Bundle2019.Package>();




        public Packages(XmlNode node)
        {
            Clear();
            if (null != node)
            {
                ReadInXmlNodeData(node);
            }
        } // Ctor
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            PackageList.Clear();
            b5_PackageList.Clear();
        } // Clear
        public Packages DeepClone()
        {
            Packages retval = new Packages(null);
            // Clone dynamic array entries
            foreach (var item in this.PackageList)
            {
                retval.PackageList.Add(item.DeepClone());
            }
            foreach (var item in this.b5_PackageList)
            {
                retval.b5_PackageList.Add(item.DeepClone());
            }
            return (retval);
        } // DeepClone
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {   // Create element node.
            XmlNode retval = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            // Output order is all of PackageList followed by all of b5_PackageList, so entries
            // that were interleaved in the source come out grouped.
            foreach (var element in PackageList)
            {
                XmlNode Package_Node = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Package", Node_Ns);
                retval.AppendChild(Package_Node);
            }
            foreach (var element in b5_PackageList)
            {
                // Looked up for each b5 entry. If the 2019 namespace URI is not yet present, it is
                // added with prefix b5 and fetched again, then used as that element's namespace.
                NameSpace b5_Package_NS = NameSpaceDefinitions.FindByUrl(Bundle2019.DeclareNameSpace.uri);
                if (null == b5_Package_NS)
                {
                    NameSpaceDefinitions.AddToList("b5", Bundle2019.DeclareNameSpace.uri);
                    b5_Package_NS = NameSpaceDefinitions.FindByUrl(Bundle2019.DeclareNameSpace.uri);
                }
                XmlNode b5_Package_Node = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Package", b5_Package_NS);
                retval.AppendChild(b5_Package_Node);
            }
            return (retval);
        } // CreateNode

        /// <summary>
        /// Only child nodes are read. Attributes on the Packages element are not examined, so they
        /// neither flag the entry nor get logged.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {   // All element nodes.
            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    // Matched on the raw name, so a b5 entry is recognized only under exactly that
                    // prefix, and a plain Package only without one.
                    switch (childnode.Name)
                    {
                        case "#comment":
                            XmlCommentList.Add(childnode.InnerText.FormatComment());
                            break;
                        case "Package":
                            Package Package1 = new Package(childnode);
                            // A flagged entry is logged but still added, so the tree keeps
                            // packages that are only partly valid.
                            if (Package1.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml);
                            }
                            // Each list caps itself at 10000: when 10000 are already present, the
                            // next entry is logged as too many and dropped.
                            if (PackageList.Count < 10000) // minOccurs of 1, maxOccurs of 10000.            
                            { PackageList.Add(Package1); }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", childnode.Name);
                            }
                            break;
                        case "b5:Package":
                            Bundle2019.Package b5_Package1 = new Bundle2019.Package(childnode);
                            if (b5_Package1.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml);
                            }
                            if (b5_PackageList.Count < 10000) // minOccurs of 1, maxOccurs of 10000.            
                            { b5_PackageList.Add(b5_Package1); }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", childnode.Name);
                            }
                            break;
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                            break;
                    } // switch
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            } // foreach (XmlNode childnode in node.ChildNodes)
            // Verify Class requirements are met.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        } // ReadInXmlNodeData(XmlNode node)
        private bool VerifyRequirements()
        {
            // The range applies to the combined count. Worked case: 6000 unprefixed and 5000 b5
            // entries each stay under their own cap and are all stored, but together they make
            // 11000, which is over 10000, so the element is flagged. Zero entries of both kinds
            // also fail.
            if (PackageList.Count + b5_PackageList.Count < 1 || PackageList.Count + b5_PackageList.Count > 10000) { return (false); } // both namespaces combined.
            return (true);
        } // VerifyRequirements
    } // class Packages
} // namespace RepackageMsix.IBundle.Bundle2013
