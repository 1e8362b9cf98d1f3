/*
 * Holds the Path and optional ResourceId of a com4 toolbox bitmap manifest element, plus any XML
 * comments found inside it. The constructor clears the object and then parses a node. Each
 * property setter silently rejects invalid values. Parsing detects a rejected value by comparing
 * the raw attribute value with the stored one. Problems are logged and recorded in IsBadEntry
 * rather than thrown. CreateNode writes the element back out.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using static RepackageMsix.IPackage.GeneralTypes.Statics;

namespace RepackageMsix.IPackage.Com4
{
    public class ToolboxBitmap
    {
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Set when any attribute is unknown, rejected or throws, or when Path is missing, so
        /// callers can tell that this entry is unreliable.
        /// </summary>
        public bool IsBadEntry = false;

        private string _Path;
        public string Path
        {
            get
            {
              return _Path;
            }
            set
            {
                // Accepts null or a string that passes Validate_FileName_String; otherwise the
                // previous value is kept unchanged.
                if (value == null 
                    || Validate_FileName_String(value)
                    )
                {
                    _Path = value;
                }
            }
        }

        private string _ResourceId = null;
        public string ResourceId
        {
            get
            {
                return _ResourceId;
            }
            set
            {
                if (value == null)
                {
                    _ResourceId = null;
                }
                else
                {
                    try
                    {
                        // The value must convert to an Int32 greater than zero. For example, "12"
                        // is stored, while "0", "-3" and "abc" are ignored. "99999999999"
                        // overflows and throws, and the catch leaves the old value in place.
                        int n = Convert.ToInt32(value);
                        if (n > 0)
                        {
                            // Stores the original string, not the parsed number.
                            _ResourceId = value;
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// A null node yields an empty object, which DeepClone relies on.
        /// </summary>
        public ToolboxBitmap(XmlNode node)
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

        public ToolboxBitmap DeepClone()
        {
            // Values pass through the setters again. The clone's comment list starts empty and its
            // IsBadEntry starts false.
            ToolboxBitmap tbm = new ToolboxBitmap(null);
            if (_Path != null)
            {
                tbm.Path = (string)_Path.Clone();
            }
            if (_ResourceId != null)
            {
                tbm.ResourceId = (string)_ResourceId.Clone();
            }
            return tbm;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace Ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (Ns == null)
            {
                // Registers the com4 prefix on first use, then looks it up again so Ns is not
                // null.
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                Ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // Ns.Key supplies the prefix and Ns.Value supplies the namespace URI.
            XmlNode xn = WriteManifestDoc.CreateNode(XmlNodeType.Element, Ns.Key, NodeName, Ns.Value);

            // Null properties are omitted, so a rejected or missing value produces no attribute.
            if (Path != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Path");
                attribute.Value = Path;
                xn.Attributes.Append(attribute);
            }

            if (ResourceId != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("ResourceId");
                attribute.Value = ResourceId;
                xn.Attributes.Append(attribute);
            }

            if (XmlCommentList != null)
            {
                // Replays the comments collected by ReadInXmlNodeData as child nodes.
                foreach (string cs in XmlCommentList)
                {
                    XmlComment  xc = WriteManifestDoc.CreateComment(cs);
                    xn.AppendChild(xc);
                }
            }

            return xn;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (Trim_NS(attribute.Name))
                    {
                        case "Path":
                            // The setter ignores invalid input. A mismatch after assignment,
                            // including a Path that stays null, therefore means the value was
                            // rejected.
                            Path = attribute.Value;
                            if (!attribute.Value.Equals(Path))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        case "ResourceId":
                            // Rejection is detected the same way as for Path, for example when "0"
                            // leaves ResourceId null.
                            ResourceId = attribute.Value;
                            if (!attribute.Value.Equals(ResourceId))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        default:
                            // Attributes not matched after Trim_NS mark the entry as bad.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception Ex)
                {
                    // Catching per attribute lets the remaining attributes still be read.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(Ex, node.Name);
                }
            }

            foreach (XmlNode cNode in node.ChildNodes)
            {
                try
                {
                    switch (Trim_NS(cNode.Name))
                    {
                        case "#comment":
                            // Comments are kept so the written manifest preserves them.
                            XmlCommentList.Add(cNode.InnerText);
                            break;

                        default:
                            // Unknown child elements are logged but, unlike unknown attributes, do
                            // not set IsBadEntry.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, cNode.Name);
                            break;
                    }
                }
                catch (Exception Ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(Ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, $"Missing Requirements.", node.InnerText );
            }
        }

        private bool VerifyRequirements()
        {
            // Path is the only required value, and ResourceId may be absent.
            if (Path == null)
            {
                return false;
            }

            return true;
        }
    }
}
