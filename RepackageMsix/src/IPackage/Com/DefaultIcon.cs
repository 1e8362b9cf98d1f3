/*
 * Holds one DefaultIcon manifest element: a Path attribute, a ResourceIndex attribute and any XML
 * comments inside it. The constructor clears state and, given a node, reads it. Anything it can't
 * accept sets IsBadEntry and is logged through RepackageMsix rather than thrown. Setters silently
 * ignore invalid values, and the reader spots that by comparing the stored value with the text
 * read. CreateNode writes the element back under the com namespace prefix, and DeepClone copies
 * the two attribute values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com
{
    public class DefaultIcon
    {
        /// <summary>
        /// Set to true during reading whenever an attribute, child or requirement fails; callers
        /// check it after construction, and Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;

        #region Comments
        /// <summary>
        /// Comment texts found inside the element, already passed through FormatComment; CreateNode
        /// writes them back as comment children.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        #endregion Comments

        #region Path
        private string _Path = null;
        public string Path
        {
            get { return _Path; }
            // A non-null value that Validate_FileName_String rejects is dropped without error and
            // the old value stays; null always passes so Clear can reset the field.
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _Path = value;
                }
            }
        }
        #endregion Path

        #region ResourceIndex
        private string _ResourceIndex = null;
        public string ResourceIndex
        {
            get { return _ResourceIndex; }
            // Accepts null, or text Convert.ToInt64 can parse. "12" and "-3" are stored, while
            // "abc" (FormatException) or a number beyond the Int64 range (OverflowException) is
            // swallowed and the previous value stays. The parsed number is discarded; the text is
            // kept as given.
            set
            {
                if (value != null)
                {
                    try
                    {
                        System.Convert.ToInt64(value);
                        _ResourceIndex = value;
                    }
                    catch
                    {
                    }
                }
                else
                {
                    _ResourceIndex = value;
                }
            }
        }
        #endregion ResourceIndex


        /// <summary>
        /// A null node yields an empty instance, which DeepClone relies on; Clear runs first so
        /// every field starts from a known state.
        /// </summary>
        public DefaultIcon(XmlNode node)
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
            ResourceIndex = null;
        }

        /// <summary>
        /// Starts from an empty instance and copies only the two attribute values through their
        /// setters; the copy's comment list is empty and its IsBadEntry is false.
        /// </summary>
        public DefaultIcon DeepClone()
        {
            DefaultIcon duplicate = new DefaultIcon(null);

            if (_Path != null)
            {
               duplicate.Path = (String)_Path.Clone();
            }

            if (_ResourceIndex != null)
            {
               duplicate.ResourceIndex = (String)_ResourceIndex.Clone();
            }

            return duplicate;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the com namespace by URI. If it is absent, adds it under the "com" prefix
            // and looks it up again. The element's prefix and URI then come from that stored
            // entry.
            NameSpace match = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (match == null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                match = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, match.Key, "DefaultIcon", match.Value);

            if (Path != null)
            {
                XmlAttribute xmlAttr = WriteManifestDoc.CreateAttribute("Path");
                xmlAttr.Value = Path;
                xmlNode.Attributes.Append(xmlAttr);
            }

            if (ResourceIndex != null)
            {
                XmlAttribute xmlAttr = WriteManifestDoc.CreateAttribute("ResourceIndex");
                xmlAttr.Value = ResourceIndex;
                xmlNode.Attributes.Append(xmlAttr);
            }


            if (XmlCommentList != null)
            {
                foreach (String commentItem in XmlCommentList)
                {
                    XmlComment xmlComment = WriteManifestDoc.CreateComment(commentItem);
                    xmlNode.AppendChild(xmlComment);
                }
            }

            return xmlNode;
        }

        /// <summary>
        /// Reads attributes first, then children. Each iteration has its own try/catch, so one
        /// failure flags the entry and is logged while the loop moves on.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // Names are matched after Trim_NS; any attribute other than Path or
                    // ResourceIndex marks the entry bad.
                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        case "Path":
                            Path = attr.Value;
                            if (!(attr.Value.Equals(Path)))
                            {
                                IsBadEntry = true;
                            }
                            break;
                        case "ResourceIndex":
                            ResourceIndex = attr.Value;
                            // The setter may have dropped the value, so a mismatch means it was
                            // rejected. For example, ResourceIndex="x" leaves the property null,
                            // Equals(null) is false, and the entry is flagged.
                            if (!(attr.Value.Equals(ResourceIndex)))
                            {
                                IsBadEntry = true;
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    // Child names are compared as-is, so only comment nodes pass; any element or
                    // text child marks the entry bad.
                    switch (child.Name)
                    {
                        case "#comment":
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(child.InnerText));
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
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
        /// Both attributes are required. Either being null, including after a rejected value, fails
        /// the check.
        /// </summary>
        private bool VerifyRequirements()
        {
            if ((Path == null)
            || (ResourceIndex == null))
            {
                return false;
            }

            return true;    //Success
        }
    }
}
