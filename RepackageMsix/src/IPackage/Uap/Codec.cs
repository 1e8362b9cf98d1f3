/*
 * Reads a uap Codec element, made of a Name attribute plus comments, and writes it back. The Name
 * setter stores a non-null value only when Validate_NonEmpty_String accepts it. The reader notices
 * a rejection because the stored Name then differs from the attribute text. A Codec without a
 * stored Name fails VerifyRequirements and is flagged once reading ends.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
    public class Codec
    {
        public bool IsBadEntry = false;
        private string _Name;
        public string Name {
            get { return _Name; }
            set {
                // Null is always taken. Another value is taken only if the validator passes it;
                // otherwise the old value is kept.
                if ((value == null) || (GeneralTypes.Statics.Validate_NonEmpty_String(value))) _Name = value; }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public Codec(XmlNode node)
        {
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Name = null;
        }
        public Codec DeepClone()
        {
            Codec r = new Codec(null);
            // Goes back through the setter; the value already passed the validator once, so the
            // copy keeps it.
            if (this._Name != null) r.Name = (string)this._Name.Clone();
            return r;
        }
        public bool HasClsidReference(string clsid)
        {
            // A Codec holds no CLSID data, so both queries return false for any input.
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
            XmlNode element = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Codec", ns.Value);

            // Any non-null Name is written as an attribute without a namespace; the element itself
            // is uap-qualified.
            if (this.Name != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Name");
                attr.Value = this.Name;
                element.Attributes.Append(attr);
            }
            if (this.XmlCommentList != null)
            {
                foreach (string item in this.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    element.AppendChild(comment);
                }
            }
            return element;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute myXmlAttribute in node.Attributes)
            {
                try
                {
                    if (GeneralTypes.Statics.Trim_NS(myXmlAttribute.Name) == "Name")
                    {
                        this.Name = myXmlAttribute.Value;
                        // When the setter rejects the value, Name keeps its earlier value, null
                        // after Clear, so Equals fails. That logs a bad value here, and
                        // VerifyRequirements then logs missing requirements as well.
                        if (!myXmlAttribute.Value.Equals(this.Name))
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, myXmlAttribute.Name, myXmlAttribute.Value);
                        }
                    }
                    else
                    {
                        // Attributes other than Name are unknown and flagged.
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(myXmlAttribute.Name, myXmlAttribute.Value, node.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode myXmlNode in node.ChildNodes)
            {
                try
                {
                    // Only comments are accepted as children; anything else is flagged as unknown.
                    switch (GeneralTypes.Statics.Trim_NS(myXmlNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(myXmlNode.InnerText));
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, myXmlNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            if (!this.VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            // Name is null if the attribute was absent or was rejected by the setter.
            if (this.Name == null) return false;
            return true;
        }
    }
}
