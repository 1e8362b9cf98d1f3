/*
 * Holds the Name, Publisher and Version attributes of a bundle identity, reading them from an XML
 * element and writing them back as unprefixed attributes. Each property setter stores a value only
 * when it is null or passes its Statics validator; a rejected value leaves the old one in place
 * without raising an error. ReadInXmlNodeData relies on that: it assigns the raw text and then
 * compares it with the property to detect a rejection. All three attributes must be present and
 * accepted, otherwise VerifyRequirements marks the entry bad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2014
{
    using global::RepackageMsix.IPackage.GeneralTypes;

    public class Identity
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Public backing field: writing it directly skips the validator that the Name setter
        /// applies, as Clear does when resetting.
        /// </summary>
        public string _Name = null;
        public string Name
        {
            get { return _Name; }
            set { if ((value == null) || (Statics.Validate_PackageName_String(value))) _Name = value; }
        }
        public string _Publisher = null;
        public string Publisher
        {
            get { return _Publisher; }
            set { if ((value == null) || (Statics.Validate_Publisher_2010_v2_String(value))) _Publisher = value; }
        }
        public string _Version = null;
        public string Version
        {
            get { return _Version; }
            set { if ((value == null) || (Statics.Validate_VersionQuad_String(value))) _Version = value; }
        }

        public Identity(XmlNode node)
        {
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            this._Name = null;
            this._Publisher = null;
            this._Version = null;
        }

        /// <summary>
        /// Copies go through the setters, so each value is validated again; comments and IsBadEntry
        /// are not copied.
        /// </summary>
        public Identity DeepClone()
        {
            Identity R = new Identity(null);

            if (_Name != null) R.Name = (String)_Name.Clone();
            if (_Publisher != null) R.Publisher = (String)_Publisher.Clone();
            if (_Version != null) R.Version = (String)_Version.Clone();
            return R;
        }

        /// <summary>
        /// Attributes are created without a namespace and appended in the order Name, Publisher,
        /// Version; null values are left out.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode IdentityNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            if (this.Name != null)
            {
                XmlAttribute Name_Attribute = WriteManifestDoc.CreateAttribute("Name");
                Name_Attribute.Value = this.Name;
                IdentityNode.Attributes.Append(Name_Attribute);
            }
            if (this.Publisher != null)
            {
                XmlAttribute Publisher_Attribute = WriteManifestDoc.CreateAttribute("Publisher");
                Publisher_Attribute.Value = this.Publisher;
                IdentityNode.Attributes.Append(Publisher_Attribute);
            }
            if (this.Version != null)
            {
                XmlAttribute Version_Attribute = WriteManifestDoc.CreateAttribute("Version");
                Version_Attribute.Value = this.Version;
                IdentityNode.Attributes.Append(Version_Attribute);
            }
            return IdentityNode;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute Xml_Attribute in node.Attributes)
            {
                try
                {
                    switch (Statics.Trim_NS(Xml_Attribute.Name))
                    { 
                        // Assign, then compare: if the setter's validator rejects the text, the
                        // property keeps its previous null value, Equals returns false and the
                        // entry is flagged without a separate log call. Publisher and Version
                        // follow the same pattern.
                        case "Name": this.Name = Xml_Attribute.Value; if (!(Xml_Attribute.Value.Equals(this.Name))) this.IsBadEntry = true; break; 
                        case "Publisher": this.Publisher = Xml_Attribute.Value; if (!(Xml_Attribute.Value.Equals(this.Publisher))) this.IsBadEntry = true; break; 
                        case "Version": this.Version = Xml_Attribute.Value; if (!(Xml_Attribute.Value.Equals(this.Version))) this.IsBadEntry = true; break; 
                        default: { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(Xml_Attribute.Name, Xml_Attribute.Value, node.Name); } break;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            // Only attributes are read; child nodes, comments included, are never examined, so
            // XmlCommentList stays empty for a parsed identity.
            if (!VerifyRequirements()) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        /// <summary>
        /// A rejected attribute leaves its property null, so it also fails here and produces a
        /// second, "Missing Requirements." log entry.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Name == null) return false;
            if (Publisher == null) return false;
            if (Version == null) return false;
            return true;
        }
    }
}
