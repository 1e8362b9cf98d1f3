/*
 * Reads and writes an optional-bundle element: Name, Publisher, Version and FileName attributes
 * plus up to 1000 Package children, each parsed by Package. Reading sets IsBadEntry and logs
 * through RepackageMsix for unknown attributes or elements, exceptions, bad or excess packages,
 * and failed requirements. A value that a setter rejects only sets IsBadEntry. DeepClone copies
 * the strings and deep-clones each package. CreateNode writes the attributes that are set, then
 * one "Package" child per list entry in the parent's namespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IBundle.Bundle2018
{
    public class OptionalBundle
    {
        public bool IsBadEntry = false;

        private string _Name = null;
        /// <summary>
        /// A non-null value that fails validation is ignored, and the old value is kept. Reading
        /// detects this by comparing the stored value with the input afterwards.
        /// </summary>
        public string Name { get { return _Name; } set { if ((value == null) || (IPackage.GeneralTypes.Statics.Validate_PackageName_String(value))) { _Name = value; } } }
        private string _Publisher = null;
        public string Publisher { get { return _Publisher; } set { if ((value == null) || (IPackage.GeneralTypes.Statics.Validate_Publisher_2010_v2_String(value))) { _Publisher = value; } } }
        private string _Version = null;
        public string Version { get { return _Version; } set { if ((value == null) || (IPackage.GeneralTypes.Statics.Validate_VersionQuad_String(value))) { _Version = value; } } }
        private string _FileName = null;
        public string FileName { get { return _FileName; } set { if ((value == null) || (IPackage.GeneralTypes.Statics.Validate_FileName_String(value))) { _FileName = value; } } }


        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Filled only by reading and by DeepClone. CreateNode writes the entries in list order.
        /// </summary>
        private List<Package> PackageList = new List<Package>();

        public OptionalBundle(XmlNode node)
        {
            // Clearing before the null check gives new OptionalBundle(null) an empty state, which
            // DeepClone builds on.
            Clear();
            if (node == null) { return; }
            ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            this._Name = null;
            this._Publisher = null;
            this._Version = null;
            this._FileName = null;
            this.PackageList.Clear();
        }
        public OptionalBundle DeepClone()
        {
            var c = new OptionalBundle(null);
            // Copies go through the public setters, so they are validated again. string.Clone
            // returns the same instance, which is harmless because strings are immutable.
            if (this.Name != null) { c.Name = (string)this._Name.Clone(); }
            if (this.Publisher != null) { c.Publisher = (string)this._Publisher.Clone(); }
            if (this._Version != null) { c.Version = (string)this._Version.Clone(); }
            if (this._FileName != null) { c.FileName = (string)this._FileName.Clone(); }

            // Each package is deep-cloned, so the copy and the original share no Package objects.
            foreach (var PackageItem in this.PackageList) { c.PackageList.Add(PackageItem.DeepClone()); }
            return c;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            // Node_Ns.Key becomes the element prefix and Node_Ns.Value its namespace URI. The
            // attributes below are created without a namespace.
            var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            if (this.Name != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Name");
                a.Value = this.Name;
                node.Attributes.Append(a);
            }
            if (this.Publisher != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Publisher");
                a.Value = this.Publisher;
                node.Attributes.Append(a);
            }
            if (this.Version != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Version");
                a.Value = this.Version;
                node.Attributes.Append(a);
            }
            if (this.FileName != null)
            {
                var a = WriteManifestDoc.CreateAttribute("FileName");
                a.Value = this.FileName;
                node.Attributes.Append(a);
            }

            foreach (var PackageItem in this.PackageList)
            {
                // Children reuse the parent's namespace and the fixed name "Package", so output
                // names do not depend on the input's prefixes.
                var NewNode = PackageItem.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Package", Node_Ns);
                node.AppendChild(NewNode);
            }

            return node;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Attributes are read before children. Each attribute has its own try, so one failure
            // does not stop the loop.
            foreach (XmlAttribute att in node.Attributes)
            {
                try
                {
                    switch (att.Name.Trim_NS())
                    {
                        case "Name":
                            this.Name = att.Value;
                            // Suppose "Name" holds a value that Validate_PackageName_String
                            // rejects. Name stays null, Equals returns false, and IsBadEntry is
                            // set with no log entry. VerifyRequirements then also fails on the
                            // null Name and logs "Missing Requirements."
                            if (!att.Value.Equals((this.Name))) { IsBadEntry = true; }
                            break;
                        case "Publisher":
                            this.Publisher = att.Value;
                            if (!att.Value.Equals((this.Publisher))) { IsBadEntry = true; }
                            break;
                        case "Version":
                            this.Version = att.Value;
                            if (!att.Value.Equals((this.Version))) { IsBadEntry = true; }
                            break;
                        case "FileName":
                            this.FileName = att.Value;
                            if (!att.Value.Equals((this.FileName))) { IsBadEntry = true; }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (subNode.Name.Trim_NS())
                    {
                        case Statics.StaticClass.xmlCommentString:
                            this.XmlCommentList.Add(Statics.StaticClass.FormatComment(subNode.InnerText));
                            break;
                        // A package that comes back with IsBadEntry is logged but still added, so
                        // it is kept for output.
                        case "Package":
                            var newPackage = new Package(subNode);
                            if (newPackage.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            // The first 1000 packages are kept. The 1001st and later ones are
                            // logged as "Too many entries." and dropped.
                            if (this.PackageList.Count < 1000) { this.PackageList.Add(newPackage); }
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
            // Requirements are checked only after every attribute and child is read, so the order
            // of children does not affect the result.
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Name, Publisher and at least one Package are required. Version and FileName are
        /// optional. The 10000 upper bound cannot trip, since reading stops adding at 1000.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (
                (this.Name == null) ||
                (this.Publisher == null) ||
                (PackageList.Count < 1) ||
                (PackageList.Count > (10 * 1000))
                )
            {
                return false;
            }
            return true;
        }


    } //End OptionalBundle
} // End RepackageMsix.IBundle.Bundle2018
