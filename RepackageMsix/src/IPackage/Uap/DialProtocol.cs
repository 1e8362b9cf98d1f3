/*
 * Holds one uap DialProtocol element with a single validated Name attribute, read from an XmlNode
 * by the constructor and written back by CreateNode into a new document. Rejected, unknown or
 * failing input sets IsBadEntry and is logged, and a missing or rejected Name is reported again by
 * the requirement check after parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap
{
    public class DialProtocol
    {
        public bool IsBadEntry = false;

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                // A name failing Validate_DialProtocol_String is dropped and the previous value
                // kept, which during reading is the null left by Clear.
                if (value == null || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_DialProtocol_String(value))
                {
                    _Name = value;
                }
            }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public DialProtocol(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Name = null;
        }
        public DialProtocol DeepClone()
        {
            DialProtocol cl = new DialProtocol(null);
            // The copy goes through the Name setter, so the value is validated once more on the
            // way in.
            if (this._Name != null) cl.Name = (string)this._Name.Clone();
            return cl;
        }
        /// <summary>
        /// Answers false for every CLSID passed in; the definition check below answers false in the
        /// same way.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return false;
        }
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The element goes into the uap namespace, registered under that prefix if the shared
            // list lacks it; Name is written only when set, and stored comments follow it.
            XmlNode chxmlnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "DialProtocol", ns.Value);
            if (this.Name != null)
            {
                XmlAttribute chxmlattr_Name = WriteManifestDoc.CreateAttribute("Name");
                chxmlattr_Name.Value = this.Name;
                chxmlnode.Attributes.Append(chxmlattr_Name);
            }
            if (XmlCommentList != null)
            {
                foreach (var item in XmlCommentList)
                {
                    XmlComment cmcomment = WriteManifestDoc.CreateComment(item);
                    chxmlnode.AppendChild(cmcomment);
                }
            }
            return chxmlnode;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute chattr in node.Attributes)
            {
                try
                {
                    // Attribute names pass through Trim_NS before matching, so the comparison is
                    // made on the trimmed name.
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(chattr.Name))
                    {
                        case "Name":
                            this.Name = chattr.Value;
                            // A rejected Name leaves the property null, so Equals fails and a bad
                            // value is logged; VerifyRequirements then fails as well, so the same
                            // problem produces two log entries.
                            if (!(chattr.Value.Equals(this.Name)))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, chattr.Name, chattr.Value);
                            }
                            break;
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(chattr.Name, chattr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception err)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }
            // Only comments are accepted as children; any element, text or other node flags the
            // entry.
            foreach (XmlNode chnode in node.ChildNodes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(chnode.Name))
                    {
                        case "#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(chnode.InnerText));
                            break;
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, chnode.Name);
                            break;
                    }
                }
                catch (Exception err)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            // Name is the one required value: an element without it, or with one the setter
            // refused, fails this check.
            if (this.Name == null) return false;
            return true;
        }
    }
}
