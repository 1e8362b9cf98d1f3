/*
 * Models a com4 DefaultIcon element, holding an icon file path and an optional resource index,
 * read from and written back to manifest XML. The constructor parses attributes through validating
 * setters that ignore bad input, and ReadInXmlNodeData detects a rejection by comparing the stored
 * value with the attribute text. Problems are logged and recorded in IsBadEntry instead of being
 * thrown, and a missing Path fails the requirement check.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;
using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix.IPackage.Com4
{
    public class DefaultIcon
    {
        /// <summary>
        /// Set when an attribute is unknown, rejected or throws, or when Path is missing after
        /// reading.
        /// </summary>
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Path;
        public string Path
        {
            get => _Path;
            set
            {
                // Validate_FileName_String decides which paths are accepted; a rejected path
                // leaves the previous value, which is null on a freshly cleared object.
                if (value == null || GeneralTypes.Statics.Validate_FileName_String(value))
                    _Path = value;
            }
        }

        private string _ResourceIndex;
        public string ResourceIndex
        {
            get => _ResourceIndex;
            set
            {
                // Null clears the index directly, which Clear relies on.
                if (value == null)
                {
                    _ResourceIndex = null;
                    return;
                }
                try
                {
                    // The parse only tests the text; the original string is stored unchanged. For
                    // example "-2" is accepted as "-2", while "1.5", "abc" or "" throw
                    // FormatException and "3000000000" throws OverflowException, all swallowed
                    // below so the old value stays.
                    Convert.ToInt32(value);
                    _ResourceIndex = value;
                }
                catch
                {
                }
            }
        }

        public DefaultIcon(XmlNode node)
        {
            Clear();
            if (node == null)
                return;
            ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Path = null;
            ResourceIndex = null;
        }
        /// <summary>
        /// Copies Path and ResourceIndex through their setters; comments and the flag are not
        /// copied.
        /// </summary>
        public DefaultIcon DeepClone()
        {
            DefaultIcon results = new DefaultIcon(null);
            if (_Path != null)
                results.Path = (string)_Path.Clone();
            if (_ResourceIndex != null)
                results.ResourceIndex = (string)_ResourceIndex.Clone();
            return results;
        }
        /// <summary>
        /// Builds an unattached DefaultIcon element, registering the com4 namespace first if
        /// NameSpaceDefinitions lacks it.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace manifestNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (manifestNameSpace == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                manifestNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode result = WriteManifestDoc.CreateNode(XmlNodeType.Element, manifestNameSpace.Key, "DefaultIcon", manifestNameSpace.Value);
            // Attributes are written unprefixed and only when set; comments follow them as the
            // only children.
            if (Path != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Path");
                attribute.Value = Path;
                result.Attributes.Append(attribute);
            }
            if (ResourceIndex != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("ResourceIndex");
                attribute.Value = ResourceIndex;
                result.Attributes.Append(attribute);
            }

            //Write The Comment List.
            if (XmlCommentList != null)
                foreach (string comment in XmlCommentList)
                {
                    XmlComment xmlComment = WriteManifestDoc.CreateComment(comment);
                    _ = result.AppendChild(xmlComment);
                }

            return result;
        }
        /// <summary>
        /// Reads each attribute in its own try block, then child comments, then checks that Path is
        /// present.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // check Attributes.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "Path":
                            Path = attribute.Value;
                            // A path refused by the setter leaves Path null, so Equals(null) is
                            // false and the icon is flagged.
                            if (attribute.Value.Equals(Path) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "ResourceIndex":
                            ResourceIndex = attribute.Value;
                            // For example ResourceIndex="5" is stored and compares equal, while
                            // ResourceIndex="abc" is refused, leaves null and flags the icon.
                            if (attribute.Value.Equals(ResourceIndex) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        // Any attribute besides Path and ResourceIndex marks the icon bad.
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

            // Check nodes
            foreach (XmlNode node2 in node.ChildNodes)
            {
                try
                {
                    // Comments are kept; other children are logged as unknown without setting
                    // IsBadEntry.
                    if (node2.Name.Trim_NS() == "#comment")
                    {
                        XmlCommentList.Add(FormatComment(node2.InnerText));
                        continue;
                    }
                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, node2.Name);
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

        private bool VerifyRequirements()
        {
            // Path is the one required value; ResourceIndex may stay null.
            if (Path == null)
                return false;

            return true;
        }
    }
}
