/*
 * Models a com4 ToolboxBitmap32 element with a file Path and an optional numeric ResourceId,
 * written under whatever element name the caller supplies. The constructor parses an XmlNode
 * through validating setters. It flags the entry when an attribute is rejected or unknown, or when
 * Path is missing. DeepClone and CreateNode copy and write out the stored values.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com4
{
    public class ToolboxBitmap32
    {
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _Path;
        public string Path { get => _Path; set { if (value == null || GeneralTypes.Statics.Validate_FileName_String(value)) { _Path = value; } } }
        private string _ResourceId;
        /// <summary>
        /// Stored as text, but accepted only if Convert.ToInt32 parses it to a value above zero.
        /// For example, "5" is kept, while "0", "-1", non-numeric text or a number too large for an
        /// int is ignored, and the old value stays.
        /// </summary>
        public string ResourceId
        {
            get => _ResourceId;

            set
            {
                if (value == null)
                {
                    _ResourceId = null;
                    return;
                }
                try
                {
                    // Format and overflow exceptions from Convert.ToInt32 end in the empty catch,
                    // so bad input never raises an error here. The reader detects it through its
                    // comparison instead.
                    if (Convert.ToInt32(value) > 0)
                    {
                        _ResourceId = value;
                    }
                }
                catch
                {
                }
            }
        }

        public ToolboxBitmap32(XmlNode node)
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
            Path = null;
            ResourceId = null;
        }

        /// <summary>
        /// Reassigns the non-null values onto an empty instance through the validating setters;
        /// comments and IsBadEntry are not copied.
        /// </summary>
        public ToolboxBitmap32 DeepClone()
        {
            ToolboxBitmap32 toolboxBitmap32 = new ToolboxBitmap32(null);

            if (_Path != null)
            {
                toolboxBitmap32.Path = (string)_Path.Clone();
            }
            if (_ResourceId != null)
            {
                toolboxBitmap32.ResourceId = (string)_ResourceId.Clone();
            }

            return toolboxBitmap32;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            // Registers the com4 prefix for the namespace URI when no prefix is known yet, so the
            // element can always be created.
            NameSpace ns_Com4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns_Com4 == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns_Com4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node;

            node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns_Com4.Key, NodeName, ns_Com4.Value);

            if (Path != null)
            {
                XmlAttribute attr_Path = WriteManifestDoc.CreateAttribute("Path");
                attr_Path.Value = Path;
                node.Attributes.Append(attr_Path);
            }
            if (ResourceId != null)
            {
                XmlAttribute attr_ResourceId = WriteManifestDoc.CreateAttribute("ResourceId");
                attr_ResourceId.Value = ResourceId;
                node.Attributes.Append(attr_ResourceId);
            }

            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    XmlComment NodeSub = WriteManifestDoc.CreateComment(item);
                    node.AppendChild(NodeSub);
                }
            }
            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "Path":
                            Path = attribute.Value;
                            if (attribute.Value.Equals(Path) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "ResourceId":
                            // An invalid ResourceId is skipped by the setter, so the mismatch
                            // flags the entry and logs the raw value.
                            ResourceId = attribute.Value;
                            if (attribute.Value.Equals(ResourceId) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (subNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
                            break;

                        // Unknown child elements are only logged, not flagged.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Path is the only required attribute; ResourceId may be absent.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Path == null)
            {
                return false;
            }
            return true;
        }
    }
}
