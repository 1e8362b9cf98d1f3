/*
 * Represents one Aspect entry with a Type and an OleMiscFlag attribute, read from and written back
 * to a manifest element. The constructor clears the object and, given a node, reads it; an unknown
 * attribute, a non-comment child, a rejected value or a missing attribute sets IsBadEntry and is
 * logged. CreateNode registers the namespace if needed and writes the two attributes followed by
 * the collected comments.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com
{
    using Statics;
    using GeneralTypes;

    public class Aspect
    {
        public bool IsBadEntry;
        private string _Type;
        private string _OleMiscFlag;
        /// <summary>
        /// Both setters keep the old value when the Statics validator refuses the new one, while
        /// null is always stored.
        /// </summary>
        public string Type { get => _Type; set { if (value == null || Statics.Validate_AspectTypeCom_String(value)) _Type = value; } }
        public string OleMiscFlag { get => _OleMiscFlag; set { if (value == null || Statics.Validate_OleMiscCom_String(value)) _OleMiscFlag = value; } }
        public List<string> XmlCommentList { get; set; } = new List<string>();



        public Aspect(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Type = null;
            OleMiscFlag = null;
        }

        /// <summary>
        /// Starts from a cleared instance, so the copy has IsBadEntry false and an empty comment
        /// list; only Type and OleMiscFlag are carried over, each through its validating setter.
        /// </summary>
        public Aspect DeepClone()
        {
            Aspect Clone = new Aspect(null);
            if (_Type != null)
                Clone.Type = (string)_Type.Clone();
            if (_OleMiscFlag != null)
                Clone.OleMiscFlag = (string)_OleMiscFlag.Clone();
            return Clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            //<com:Aspect Type="Proxy" OleMiscFlag="0 /*None*/" />
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // When the URI is not yet in NameSpaceDefinitions it is registered under the "com" key
            // and looked up again to get the key and URI for the element.
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode NodeAspect = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Aspect", ns.Value);
            if (Type != null)
            {
                XmlAttribute AttType = WriteManifestDoc.CreateAttribute("Type");
                AttType.Value = Type;
                NodeAspect.Attributes.Append(AttType);
            }
            if (OleMiscFlag != null)
            {
                XmlAttribute AttOleMiscFlag = WriteManifestDoc.CreateAttribute("OleMiscFlag");
                AttOleMiscFlag.Value = OleMiscFlag;
                NodeAspect.Attributes.Append(AttOleMiscFlag);
            }
            // Comments are appended as child nodes after the attributes, in the order they were
            // read.
            if (XmlCommentList != null)
                foreach (string Item in XmlCommentList)
                {
                    XmlComment Comment = WriteManifestDoc.CreateComment(Item);
                    NodeAspect.AppendChild(Comment);
                }
            return NodeAspect;
        }

        /// <summary>
        /// Unlike the extension classes, attribute names outside the two known ones hit a default
        /// case and mark the entry bad.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute XmlAttributeItem in node.Attributes)
            {
                try
                {
                    switch (XmlAttributeItem.Name.Trim_NS())
                    {
                        case "Type":
                            Type = XmlAttributeItem.Value;
                            // A rejected value leaves the property null, so Equals on the raw
                            // string returns false and flags the entry.
                            if (XmlAttributeItem.Value.Equals(Type) == false)
                                IsBadEntry = true;
                            break;
                        case "OleMiscFlag":
                            OleMiscFlag = XmlAttributeItem.Value;
                            if (XmlAttributeItem.Value.Equals(OleMiscFlag) == false)
                                IsBadEntry = true;
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(XmlAttributeItem.Name, XmlAttributeItem.Value, node.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode XmlNodeItem in node.ChildNodes)
            {
                try
                {
                    // Matches on the raw Name, so comment nodes appear as "#comment"; every other
                    // child node, element or not, is logged as unknown and marks the entry bad.
                    switch (XmlNodeItem.Name)
                    {
                        case "#comment":
                            XmlCommentList.Add(XmlNodeItem.InnerText.FormatComment());
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, XmlNodeItem.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            // Both attributes are required; one that is missing or rejected fails the check.
            if (Type == null || OleMiscFlag == null)
                return false;
            return true;
        }
    }
}
