/*
 * Models a ConversionFormats element of a com4 package manifest and the ConversionFormat entries
 * inside it, reading them from XML, deep-copying them and writing them back out. Parsing starts in
 * the ConversionFormats constructor, which builds one ConversionFormat per matching child node and
 * keeps only the entries that parse without problems. Each property setter validates its value and
 * silently keeps the old one when the check fails, so the readers detect a rejection by comparing
 * the stored value with the raw attribute text. Problems are logged through RepackageMsix and
 * recorded in IsBadEntry rather than thrown. Writing runs the other way: the collection's
 * CreateNode emits its element and calls CreateNode on each kept entry.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;
using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix.IPackage.Com4
{
    /// <summary>
    /// One ConversionFormat entry with two optional attribute values and any comments found inside
    /// its element.
    /// </summary>
    public class ConversionFormat
    {
        /// <summary>
        /// Set while reading when an attribute is unknown, rejected or throws, or when the
        /// requirement check fails; ConversionFormats drops any child that comes back with this
        /// flag set.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Comments found among the child nodes, stored after FormatComment and written back as
        /// comment nodes inside the element.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _FormatName;
        public string FormatName
        {
            get => _FormatName;
            set
            {
                // Null is always accepted so Clear can reset the field; a non-null value that
                // fails Validate_NonEmpty_String is ignored without any error, and the previous
                // value stays.
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _FormatName = value;
            }
        }

        private string _StandardFormat;
        public string StandardFormat
        {
            get => _StandardFormat;
            set
            {
                // Same pattern with Validate_HexadecimalCom_String: an invalid value leaves
                // _StandardFormat unchanged, which ReadInXmlNodeData detects afterwards by reading
                // the property back.
                if (value == null || GeneralTypes.Statics.Validate_HexadecimalCom_String(value))
                    _StandardFormat = value;
            }
        }

        /// <summary>
        /// Passing null yields an empty object without touching any XML; DeepClone relies on this
        /// to get a blank instance.
        /// </summary>
        public ConversionFormat(XmlNode node)
        {
            Clear();
            if (node == null)
                return;
            ReadInXmlNodeData(node);
        }
        /// <summary>
        /// Resets every value, including the flag and the comment list; the constructor calls it
        /// before parsing, so parsing always starts from nulls.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            FormatName = null;
            StandardFormat = null;
        }
        /// <summary>
        /// Copies only the two attribute values, through their setters; the clone starts with an
        /// empty comment list and IsBadEntry false.
        /// </summary>
        public ConversionFormat DeepClone()
        {
            ConversionFormat results = new ConversionFormat(null);
            if (_FormatName != null)
                results.FormatName = (string)_FormatName.Clone();
            if (_StandardFormat != null)
                results.StandardFormat = (string)_StandardFormat.Clone();
            return results;
        }
        /// <summary>
        /// Builds a com4 ConversionFormat element in WriteManifestDoc; the element is not attached
        /// anywhere, so the caller must append it.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The com4 namespace is registered on first use so that its prefix is known to
            // NameSpaceDefinitions; the second lookup then returns the entry just added.
            NameSpace manifestNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (manifestNameSpace == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                manifestNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Attributes below are created without a namespace, so they are written unprefixed; a
            // null property is left out entirely.
            XmlNode result = WriteManifestDoc.CreateNode(XmlNodeType.Element, manifestNameSpace.Key, "ConversionFormat", manifestNameSpace.Value);
            if (FormatName != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("FormatName");
                attribute.Value = FormatName;
                result.Attributes.Append(attribute);
            }
            if (StandardFormat != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("StandardFormat");
                attribute.Value = StandardFormat;
                result.Attributes.Append(attribute);
            }

            //Write The Comment List.
            if (XmlCommentList != null)
                foreach (string comment in XmlCommentList)
                {
                    // Comments are appended after the attributes and are the only children this
                    // element ever gets.
                    XmlComment xmlComment = WriteManifestDoc.CreateComment(comment);
                    _ = result.AppendChild(xmlComment);
                }

            return result;
        }
        /// <summary>
        /// Fills the properties from node in three steps: each attribute in its own try block, so
        /// one failure does not stop the others, then the child nodes, then the requirement check.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // check Attributes.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // Matching uses the name as returned by Trim_NS, while the log calls still
                    // receive the full attribute.Name.
                    switch (attribute.Name.Trim_NS())
                    {
                        case "FormatName":
                            FormatName = attribute.Value;
                            // The setter may have refused the value, so the property is read back
                            // and compared with the raw text; an invalid value leaves FormatName
                            // null, Equals(null) is false, and the entry is flagged.
                            if (attribute.Value.Equals(FormatName) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "StandardFormat":
                            StandardFormat = attribute.Value;
                            if (attribute.Value.Equals(StandardFormat) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        // Any attribute other than the two known ones marks the entry bad.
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
                    // Comments are kept; any other child, including a text node, is logged as an
                    // unknown element but does not set IsBadEntry.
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
            return true;
        }
    }
    /// <summary>
    /// Collection wrapper holding the valid ConversionFormat children and the comments of one
    /// element whose name is supplied only at write time.
    /// </summary>
    public class ConversionFormats
    {
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Holds only entries that parsed without IsBadEntry, in document order.
        /// </summary>
        public List<ConversionFormat> ConversionFormatList { get; set; } = new List<ConversionFormat>();

        public ConversionFormats(XmlNode node)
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
            // A new list is assigned rather than clearing the old one, so a list obtained earlier
            // from ConversionFormatList is left as it was.
            ConversionFormatList = new List<ConversionFormat>();
        }
        public ConversionFormats DeepClone()
        {
            // Each entry is copied through its own DeepClone; the collection's comments and flag
            // are not carried over.
            ConversionFormats results = new ConversionFormats(null);
            foreach (ConversionFormat entry in ConversionFormatList)
                results.ConversionFormatList.Add(entry.DeepClone());
            return results;
        }
        /// <summary>
        /// NodeName sets the element's local name, so the caller chooses which element this
        /// collection becomes; child entries are appended first, then the comments.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace manifestNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (manifestNameSpace == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                manifestNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode result = WriteManifestDoc.CreateNode(XmlNodeType.Element, manifestNameSpace.Key, NodeName, manifestNameSpace.Value);
            foreach (ConversionFormat entry in ConversionFormatList)
            {
                // Every child shares NameSpaceDefinitions, whose com4 entry was ensured above.
                XmlNode subNode = entry.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                _ = result.AppendChild(subNode);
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
        private void ReadInXmlNodeData(XmlNode node)
        {
            // check Attributes.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // No attributes are defined for this element, so every attribute falls to
                    // default and flags the collection.
                    switch (attribute.Name.Trim_NS())
                    {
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
                    switch (node2.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(FormatComment(node2.InnerText));
                            break;
                        case "ConversionFormat":
                            // The child parses itself in its constructor; a bad child is logged
                            // with its inner XML and dropped, and the collection is flagged.
                            ConversionFormat newEntry = new ConversionFormat(node2);
                            if (newEntry.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, node2.Name, node2.InnerXml);
                            }
                            else
                                ConversionFormatList.Add(newEntry);
                            break;
                        default:
                            // Unknown children are only logged; IsBadEntry is not set for them.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, node2.Name);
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

        private bool VerifyRequirements()
        {
            // At least one valid entry is required: with no ConversionFormat children, or with
            // every child dropped as bad, the count is 0 and the collection is flagged for missing
            // requirements.
            if (ConversionFormatList.Count < 1)
                return false;

            return true;
        }
    }
}
