/*
 * Holds the package entries of a bundle in two lists: plain Package objects and prefixed b5
 * Package objects built from the Bundle2019 types. Reading examines only child nodes, so
 * attributes on the element are never looked at or reported. Each list accepts up to 10000
 * entries, including entries that report themselves bad, while VerifyRequirements checks the
 * combined count. CreateNode writes every plain package before every b5 package, so an interleaved
 * input order is not kept on output, and it may register the b5 prefix in the shared
 * NameSpaceDefinitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2014
{
    using IBundle = global::RepackageMsix.IBundle;
    public class Packages
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Private and filled only while reading and by DeepClone; no member of this class exposes
        /// the lists or adds to them from outside.
        /// </summary>
        private List<Package> PackageList = new List<Package>();

        //B5 extended
        private List<IBundle.Bundle2019.Package> b5_PackageList = new List<IBundle.Bundle2019.Package>();

        public Packages(XmlNode node)
        {
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            this.PackageList.Clear();

            //B5 Extended
            this.b5_PackageList.Clear();
        }

        /// <summary>
        /// Clones each entry in list order; comments and the flag are not copied.
        /// </summary>
        public Packages DeepClone()
        {
            Packages R = new Packages(null);

            foreach (Package A in PackageList)
            {
                R.PackageList.Add(A.DeepClone());
            }

            //B5 Extended
            foreach (IBundle.Bundle2019.Package A in b5_PackageList)
            {
                R.b5_PackageList.Add(A.DeepClone());
            }

            return R;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode Packages_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            foreach (Package A in PackageList)
            {
                // Plain packages are written in the parent's namespace.
                XmlNode Package_Node = A.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Package", Node_Ns);
                Packages_Node.AppendChild(Package_Node);
            }

            //B5 Extended
            foreach (IBundle.Bundle2019.Package A in b5_PackageList)
            {
                // The lookup runs once per b5 package, but only the first one finds nothing and
                // registers "b5"; later iterations find that entry. With no b5 packages the
                // namespace collection is left untouched.
                string _msb = IBundle.Bundle2019.DeclareNameSpace.uri;
                NameSpace Ns = NameSpaceDefinitions.FindByUrl(_msb);
                if (Ns == null)
                {
                    NameSpaceDefinitions.AddToList("b5", _msb);
                    Ns = NameSpaceDefinitions.FindByUrl(_msb);
                }

                XmlNode Package_Node = A.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Package", Ns);
                Packages_Node.AppendChild(Package_Node);
            }

            return Packages_Node;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlNode Xml_Node in node.ChildNodes)
            {
                try
                {
                    // Names are matched literally, so a b5 package is recognised only with exactly
                    // the "b5" prefix.
                    switch (Xml_Node.Name)
                    {
                        case "#comment": this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(Xml_Node.InnerText)); break;
                        case "Package": 
                            {
                                Package A = new Package(Xml_Node);
                                if (A.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Xml_Node.Name, Xml_Node.InnerXml);
                                }
                                // Bad packages are still added; the count limit is the only reason
                                // an entry is dropped, and the 10001st plain entry is the first
                                // one refused.
                                if (PackageList.Count < 10000)  //Unspecified xs:maxOccurs=unbounded
                                {
                                    this.PackageList.Add(A);
                                }
                                else
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", Xml_Node.Name);
                                }
                            }
                            break;
                        //B5 Extended
                        case "b5:Package": 
                            {
                                IBundle.Bundle2019.Package A = new IBundle.Bundle2019.Package(Xml_Node);
                                if (A.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Xml_Node.Name, Xml_Node.InnerXml);
                                }
                                // Counted separately from PackageList, so each list can reach
                                // 10000 on its own.
                                if (b5_PackageList.Count < 10000)
                                {
                                    this.b5_PackageList.Add(A);
                                }
                                else
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", Xml_Node.Name);
                                }
                            }
                            break;
                        default: { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Xml_Node.Name); } break;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            if (!VerifyRequirements()) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        private bool VerifyRequirements()
        {
            // Combined bounds: at least one package of either kind and no more than 10000 in
            // total. Example: 6000 plain plus 5000 b5 entries pass the per-list limits, but 11000
            // exceeds 10000 and the element is marked bad.
            if ((PackageList.Count + b5_PackageList.Count) < 1) return false;
            if ((PackageList.Count + b5_PackageList.Count) > 10000) return false;
            return true;
        }
    }
}
