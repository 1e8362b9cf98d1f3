/*
 * Holds one uap5 Host element whose only data is a Name attribute, validated as a domain name that
 * may use a star subdomain. The constructor clears state and, when given a node, reads its
 * attributes and child comments. IsBadEntry is set for a rejected value, a thrown exception or a
 * missing Name. CreateNode writes the element back into another document under the uap5 namespace.
 * Because the Name setter ignores invalid input, the reader detects a rejection by comparing the
 * raw attribute text with the stored value.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Xml;
using RepackageMsix.Statics;
using System.Collections.Generic;

namespace RepackageMsix.IPackage.Uap5
{
    // V6 manifest, Schemas\Extensions\uap5\uap5_Extensions.xsd
    public class Host
    {
        /// <summary>
        /// Stays false unless reading hits a rejected value, an exception or a missing Name; Clear
        /// resets it.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _Name;
        public string Name
        {
            get { return _Name; }
            // Invalid non-null values are ignored and the previous value stays, so assigning a bad
            // name never throws; null always clears it.
            set { if (value == null || GeneralTypes.Statics.Validate_DomainNameWithStarSubDomain_String(value)) _Name = value; }
        }

        public Host(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Name = null;
        }
        /// <summary>
        /// The copy's Name goes back through the validating setter, while comments and IsBadEntry
        /// are not copied, so the clone starts with an empty comment list and the flag false.
        /// </summary>
        public Host DeepClone()
        {
            Host clone = new Host(null);
            if (_Name != null)
                clone.Name = (string)_Name.Clone();
            return clone;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks the namespace up by URI. On first use it is added with AddToList under uap5
            // and looked up again, so the Key and Value passed to CreateNode come from the shared
            // definitions list.
            NameSpace uProtocol_NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (uProtocol_NS == null)
            {
                NameSpaceDefinitions.AddToList("uap5", DeclareNameSpace.uri);
                uProtocol_NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode xmlOut = WriteManifestDoc.CreateNode(XmlNodeType.Element, uProtocol_NS.Key, "Host", uProtocol_NS.Value);
            if (Name != null)
            {
                XmlAttribute Name_Attribute = WriteManifestDoc.CreateAttribute("Name");
                Name_Attribute.Value = Name;
                xmlOut.Attributes.Append(Name_Attribute);
            }
            if (XmlCommentList != null)
            {
                // Comments are written as children of the element in the order they were read.
                foreach (string comment in XmlCommentList)
                {
                    XmlComment commentNode = WriteManifestDoc.CreateComment(comment);
                    xmlOut.AppendChild(commentNode);
                }
            }
            return xmlOut;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute item in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(item.Name))
                    {
                        case "Name":
                            // If the setter rejected the value, Name still holds its previous
                            // value (null on first read), so the equality check below fails and
                            // the entry is marked bad.
                            Name = item.Value;
                            if (!item.Value.Equals(Name))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;
                        default:
                            // Unknown attributes here, and unknown child elements below, are
                            // logged without setting IsBadEntry.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(item.Name, item.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            foreach (XmlNode item in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(item.Name))
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(StaticClass.FormatComment(item.InnerText));
                                break;
                            }
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, item.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            if (Name == null) return false;
            return true;
        }
    }
}
