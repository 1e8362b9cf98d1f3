/*
 * Models an entry with four validated string attributes (Name, Publisher, Version, FileName) and a
 * list of Package children of this folder's Package class. The constructor parses an element into
 * these members and collects comment children. Every unknown, rejected, excess or missing item
 * sets IsBadEntry and is logged through the RepackageMsix event calls. CreateNode rebuilds the
 * element in a given XmlDocument: attributes first, then each package in the parent's namespace.
 * DeepClone copies the data and every package into a fresh instance.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using System.Xml.Linq;


namespace RepackageMsix.IBundle.Bundle2016
{
    //  Defines a group of one or more packages that are contained in a bundle


    public class OptionalBundle
    {
        /// <summary>
        /// Also set when a Package child reports its own IsBadEntry; such packages are still added
        /// to the list.
        /// </summary>
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string? _Name = null;
        public string? Name
        {
            get { return _Name; }
            // An invalid value is ignored without an exception and the old value remains.
            // ReadInXmlNodeData compares the stored value with its input to spot this.
            set { if (value == null || IPackage.GeneralTypes.Statics.Validate_PackageName_String(value)) _Name = value; }
        }
        private string? _Publisher = null;
        public string? Publisher
        {
            get { return _Publisher; }
            set { if (value == null || IPackage.GeneralTypes.Statics.Validate_Publisher_2010_v2_String(value)) _Publisher = value; }
        }
        private string? _Version = null;
        public string? Version
        {
            get { return _Version; }
            set { if (value == null || IPackage.GeneralTypes.Statics.Validate_VersionQuad_String(value)) _Version = value; }
        }
        private string? _FileName = null;
        public string? FileName
        {
            get {  return _FileName; }
            set { if (value == null || IPackage.GeneralTypes.Statics.Validate_FileName_String(value)) _FileName = value; }
        }
        /// <summary>
        /// Private, and filled only by reading or by DeepClone. Reading stops adding at 1000
        /// entries and keeps the source order of the Package children.
        /// </summary>
        private List<Package> PackageList = new List<Package>();     //max 1000

        /// <summary>
        /// A null node leaves all members empty; DeepClone relies on this to get a blank target.
        /// </summary>
        public OptionalBundle(XmlNode? node)
        {
            Clear();

            if (node != null) ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            _Name = null;
            _Publisher = null;
            _Version = null;
            _FileName = null;
            PackageList.Clear();
        }

        /// <summary>
        /// Each package is copied with its own DeepClone, so the copy's list holds new Package
        /// objects. IsBadEntry and comments start fresh.
        /// </summary>
        public OptionalBundle DeepClone()
        {
            OptionalBundle rv = new OptionalBundle(null);

            if (Name != null) rv.Name = (string)_Name.Clone();
            if (Publisher != null) rv.Publisher = (string)_Publisher.Clone();
            if (_Version != null) rv.Version = (string)_Version.Clone();
            if (_FileName != null) rv.FileName = (string)_FileName.Clone();
            foreach(Package m in PackageList) { rv.PackageList.Add(m.DeepClone()); }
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
            XmlNode? rv;

            // Node_Ns.Key becomes the prefix and Node_Ns.Value the namespace URI of the new
            // element.
            rv = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            //
            //  Add the attribute data to the Node
            //
            if(Name!=null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Name");
                a.Value = Name;
                rv.Attributes.Append(a);
            }
            if(Publisher!=null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Publisher");
                a.Value = Publisher;
                rv.Attributes.Append(a);
            }
            if(Version!=null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Version");
                a.Value = Version;
                rv.Attributes.Append(a);
            }
            if (FileName != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("FileName");
                a.Value = FileName;
                rv.Attributes.Append(a);
            }

            //
            //  Add the Package data to the Node
            //
            foreach(Package Pkg in PackageList)
            {
                // Packages are written in list order, after all attributes, under the name Package
                // and the parent's namespace.
                XmlNode? Sub = Pkg.CreateNode
                    (
                    WriteManifestDoc,
                    NameSpaceDefinitions,
                    "Package",
                    Node_Ns
                    );
                rv.AppendChild(Sub);
            }

            return rv;
        }

        /// <summary>
        /// Attributes and children are read in separate passes. Each item sits in its own
        /// try/catch, so an exception is logged against this node and reading continues with the
        /// next item.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode? node)
        {
            //
            //  Attributes
            //
            foreach (XmlAttribute xa in node.Attributes)
            {
                try
                {
                    // Names go through Trim_NS before matching. Each recognised value is then read
                    // back from its property to check that the validating setter accepted it.
                    string a = IPackage.GeneralTypes.Statics.Trim_NS(xa.Name);
                    switch (a)
                    {
                        case ("Name"):
                            Name = xa.Value;
                            if (!xa.Value.Equals(Name)) IsBadEntry = true;
                            break;

                        case ("Publisher"):
                            Publisher = xa.Value;
                            if (!xa.Value.Equals(Publisher)) IsBadEntry = true;
                            break;

                        case ("Version"):
                            Version = xa.Value;
                            if (!xa.Value.Equals(Version)) IsBadEntry = true;
                            break;

                        case ("FileName"):
                            FileName = xa.Value;
                            if (!xa.Value.Equals(FileName)) IsBadEntry = true;
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xa.Name, xa.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //
            //  Child Nodes
            //
            foreach (XmlNode x in node.ChildNodes)
            {
                try
                {
                    // Child names are matched after Trim_NS. A comment child goes to
                    // XmlCommentList, a Package child is parsed in its own constructor, and
                    // anything else is logged as unknown.
                    string s = IPackage.GeneralTypes.Statics.Trim_NS(x.Name);
                    switch (s)
                    {
                        case ("#comment"):
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(x.InnerText));
                            break;
                        
                        case ("Package"):
                            {
                                Package xn = new Package(x);
                                if (xn.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, x.Name, x.InnerXml);
                                }
                                // Later packages are still parsed, then dropped and logged as too
                                // many. For example, 1005 Package children leave 1000 in the list
                                // and produce five log entries.
                                if (PackageList.Count < 1000) PackageList.Add(xn);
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

        /// <summary>
        /// Version and FileName are not required here; Name, Publisher and at least one Package
        /// are.
        /// </summary>
        private bool VerifyRequirements()
        {
            // Counts only the stored list, so packages dropped at the 1000 cap during reading are
            // not included. An empty list fails.
            int PackageCount = PackageList.Count;

            if (Name == null) return false;
            if (Publisher == null) return false;
            if (PackageCount < 1 || PackageCount > 10_000) return false;

            return true;
        }
    }
}
