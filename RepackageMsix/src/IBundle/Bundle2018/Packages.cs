/*
 * Reads and writes a container element whose children are Package elements, each parsed by
 * Package, plus XML comments. A child with any other name, an exception, a bad package, more than
 * 10000 packages, or an empty list sets IsBadEntry and is logged through RepackageMsix. Attributes
 * on this node are neither read nor flagged. DeepClone deep-clones each package, and CreateNode
 * writes one "Package" child per entry, in list order, under the given namespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IBundle.Bundle2018
{
    public class Packages
    {
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        private List<Package> PackageList = new List<Package>();
        public Packages(XmlNode node)
        {
            Clear();
            if (node == null) { return; }
            ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            this.PackageList.Clear();

        }
        public Packages DeepClone()
        {
            // new Packages(null) starts empty, and the loop fills it with deep copies so no
            // Package is shared.
            var c = new Packages(null);

            foreach (var PackageItem in this.PackageList) { c.PackageList.Add(PackageItem.DeepClone()); }
            return c;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            foreach (var PackageItem in this.PackageList)
            {
                var newNode = PackageItem.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Package", Node_Ns);
                node.AppendChild(newNode);
            }

            return node;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Only child nodes are walked, so any attribute on this element is dropped without
            // setting IsBadEntry.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (subNode.Name.Trim_NS())
                    {
                        case Statics.StaticClass.xmlCommentString:
                            this.XmlCommentList.Add(Statics.StaticClass.FormatComment(subNode.InnerText));
                            break;
                        case "Package":
                            // A bad package is logged but still added below, as in OptionalBundle.
                            var newPackage = new Package(subNode);
                            if (newPackage.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            // The first 10000 packages are kept, and the 10001st and later are
                            // logged and dropped. Because of this, the upper-bound test in
                            // VerifyRequirements cannot trip after reading.
                            if (this.PackageList.Count < (10 * 1000)) { this.PackageList.Add(newPackage); }
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", subNode.Name); }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// In practice only the empty case fails. For example, an element holding only comments
        /// logs "Missing Requirements."
        /// </summary>
        private bool VerifyRequirements()
        {
            if (
                (PackageList.Count < 1) ||
                (PackageList.Count > (10*1000))
                )
            {
                return false;
            }
            return true;
        }


    } //End Class
} // End RepackageMsix.IBundle.Bundle2018
