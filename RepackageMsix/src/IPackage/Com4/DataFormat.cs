/*
 * Models a DataFormats element and its DataFormat entries for a com4 manifest, reading them from
 * XML, deep-copying them and writing them back out. DataFormats parses its node, creating a
 * DataFormat for each DataFormat child and keeping only those that come back without IsBadEntry.
 * Every property setter validates its value and ignores invalid input, leaving the previous value,
 * and the readers spot this by comparing the stored value with the raw attribute text. A
 * DataFormat must end up with AspectFlag, MediumFlag and Direction to pass its requirement check.
 * On write, DataFormats.CreateNode registers the com4 namespace if needed and then asks each entry
 * for its element.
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
    /// One DataFormat entry: five attribute values, each guarded by its own validator, plus any
    /// comments inside the element.
    /// </summary>
    public class DataFormat
    {
        /// <summary>
        /// Set while reading when an attribute is unknown, rejected or throws, or when a required
        /// flag is missing; DataFormats drops any child that comes back with this flag set.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Comments found among the child nodes, written back as comment nodes after the
        /// attributes.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _FormatName;
        public string FormatName
        {
            get => _FormatName;
            set
            {
                // Null always passes so Clear can reset; a non-empty check failure leaves
                // _FormatName unchanged and raises nothing.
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
                // An invalid value is ignored and the old value kept, which ReadInXmlNodeData
                // catches by reading StandardFormat back.
                if (value == null || GeneralTypes.Statics.Validate_HexadecimalCom_String(value))
                    _StandardFormat = value;
            }
        }

        private string _AspectFlag;
        public string AspectFlag
        {
            get => _AspectFlag;
            set
            {
                // Validate_AspectCom_String decides which values are accepted; rejected input
                // leaves _AspectFlag as it was, so after Clear it stays null and the requirement
                // check then fails.
                if (value == null || GeneralTypes.Statics.Validate_AspectCom_String(value))
                    _AspectFlag = value;
            }
        }

        private string _MediumFlag;
        public string MediumFlag
        {
            get => _MediumFlag;
            set
            {
                // Rejected input leaves _MediumFlag unchanged; since MediumFlag is required, a
                // rejected value on a fresh entry both flags the attribute and fails the
                // requirement check.
                if (value == null || GeneralTypes.Statics.Validate_MediumCom_String(value))
                    _MediumFlag = value;
            }
        }

        private string _Direction;
        public string Direction
        {
            get => _Direction;
            set
            {
                // Accepted values depend on Validate_DataFormatDirectionCom_String; a rejected
                // value keeps the old one, and Direction is one of the three required values.
                if (value == null || GeneralTypes.Statics.Validate_DataFormatDirectionCom_String(value))
                    _Direction = value;
            }
        }

        /// <summary>
        /// Null gives an empty object without reading XML, which is how DeepClone and DataFormats
        /// obtain blank instances.
        /// </summary>
        public DataFormat(XmlNode node)
        {
            Clear();
            if (node == null)
                return;
            ReadInXmlNodeData(node);
        }
        /// <summary>
        /// Resets all five values, the flag and the comment list; the constructor calls it before
        /// parsing.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            FormatName = null;
            StandardFormat = null;
            AspectFlag = null;
            MediumFlag = null;
            Direction = null;
        }
        /// <summary>
        /// Copies each non-null value through its setter; the clone starts with an empty comment
        /// list and IsBadEntry false.
        /// </summary>
        public DataFormat DeepClone()
        {
            DataFormat results = new DataFormat(null);
            if (_FormatName != null)
                results.FormatName = (string)_FormatName.Clone();
            if (_StandardFormat != null)
                results.StandardFormat = (string)_StandardFormat.Clone();
            if (_AspectFlag != null)
                results.AspectFlag = (string)_AspectFlag.Clone();
            if (_MediumFlag != null)
                results.MediumFlag = (string)_MediumFlag.Clone();
            if (_Direction != null)
                results.Direction = (string)_Direction.Clone();
            return results;
        }
        /// <summary>
        /// Builds an unattached DataFormat element for the caller to append; unset values are left
        /// out.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The namespace is only looked up here, not registered; DataFormats.CreateNode adds
            // the com4 entry before calling this, so that caller always finds it.
            NameSpace manifestNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            // Attributes are created without a namespace and appear in a fixed order: FormatName,
            // StandardFormat, AspectFlag, MediumFlag, Direction.
            XmlNode result = WriteManifestDoc.CreateNode(XmlNodeType.Element, manifestNameSpace.Key, "DataFormat", manifestNameSpace.Value);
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
            if (AspectFlag != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("AspectFlag");
                attribute.Value = AspectFlag;
                result.Attributes.Append(attribute);
            }
            if (MediumFlag != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("MediumFlag");
                attribute.Value = MediumFlag;
                result.Attributes.Append(attribute);
            }
            if (Direction != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Direction");
                attribute.Value = Direction;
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
        /// Reads attributes one by one inside separate try blocks, then child nodes, then checks
        /// that the three required values are present.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // check Attributes.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // The switch matches the name as returned by Trim_NS; logs still get the full
                    // attribute.Name.
                    switch (attribute.Name.Trim_NS())
                    {
                        case "FormatName":
                            FormatName = attribute.Value;
                            // Reading the property back tells whether the setter accepted the
                            // value: a rejected FormatName stays null, Equals(null) is false, and
                            // the entry is flagged and logged.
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
                        // The same read-back check applies to AspectFlag, MediumFlag and Direction
                        // below, each against its own validator.
                        case "AspectFlag":
                            AspectFlag = attribute.Value;
                            if (attribute.Value.Equals(AspectFlag) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "MediumFlag":
                            MediumFlag = attribute.Value;
                            if (attribute.Value.Equals(MediumFlag) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "Direction":
                            Direction = attribute.Value;
                            if (attribute.Value.Equals(Direction) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        // Any attribute outside the five known names flags the entry.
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
                    // Comments are stored; any other child is logged as unknown without setting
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

            // Runs after all attributes, so a required value that was missing or rejected is
            // caught here even if no attribute error was raised.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            // All three must be set; for example an element with only AspectFlag and MediumFlag
            // fails here because Direction is still null.
            if (AspectFlag == null || MediumFlag == null || Direction == null)
                return false;

            return true;
        }
    }
    /// <summary>
    /// Container for the valid DataFormat children, two optional default values and the element's
    /// own comments.
    /// </summary>
    public class DataFormats
    {
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Holds only children that parsed without IsBadEntry, in document order.
        /// </summary>
        public List<DataFormat> DataFormatList { get; set; } = new List<DataFormat>();

        private string _DefaultFormatName;
        public string DefaultFormatName
        {
            get => _DefaultFormatName;
            set
            {
                // The incoming value is trimmed first and a whitespace-only value becomes null, so
                // the stored name never has surrounding spaces.
                string temp = value;
                // Make sure temp is null or contains string.
                if (temp != null) { temp = temp.Trim(); if (temp.Length == 0) temp = null; }

                // Only the trimmed text is validated and stored; an invalid trimmed value leaves
                // the previous name in place.
                if (temp == null || GeneralTypes.Statics.Validate_NonEmpty_String(temp))
                    _DefaultFormatName = temp;
            }
        }

        private string _DefaultStandardFormat;
        public string DefaultStandardFormat
        {
            get => _DefaultStandardFormat;
            set
            {
                // Unlike DefaultFormatName, this value is not trimmed before validation.
                if (value == null || GeneralTypes.Statics.Validate_HexadecimalCom_String(value))
                    _DefaultStandardFormat = value;
            }
        }

        /// <summary>
        /// Null yields an empty container; DeepClone uses that path.
        /// </summary>
        public DataFormats(XmlNode node)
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
            DefaultFormatName = null;
            DefaultStandardFormat = null;
            // A new list is assigned rather than clearing the old one, so a list obtained earlier
            // from DataFormatList is unaffected.
            DataFormatList = new List<DataFormat>();
        }
        /// <summary>
        /// Copies the two defaults and clones every entry; the container's comments and flag are
        /// not carried over.
        /// </summary>
        public DataFormats DeepClone()
        {
            DataFormats results = new DataFormats(null);
            if (_DefaultFormatName != null)
                results.DefaultFormatName = (string)_DefaultFormatName.Clone();
            if (_DefaultStandardFormat != null)
                results.DefaultStandardFormat = (string)_DefaultStandardFormat.Clone();
            foreach (DataFormat entry in DataFormatList)
                results.DataFormatList.Add(entry.DeepClone());
            return results;
        }
        /// <summary>
        /// Builds the DataFormats element: default attributes first, then one child per kept entry,
        /// then comments.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The com4 namespace is registered here when missing, which is what lets each
            // DataFormat.CreateNode find it.
            NameSpace manifestNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (manifestNameSpace == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                manifestNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode result = WriteManifestDoc.CreateNode(XmlNodeType.Element, manifestNameSpace.Key, "DataFormats", manifestNameSpace.Value);

            if (DefaultFormatName != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("DefaultFormatName");
                attribute.Value = DefaultFormatName;
                result.Attributes.Append(attribute);
            }
            if (DefaultStandardFormat != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("DefaultStandardFormat");
                attribute.Value = DefaultStandardFormat;
                result.Attributes.Append(attribute);
            }

            // Children are written in list order, which matches the order they were read.
            foreach (DataFormat entry in DataFormatList)
            {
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
        /// <summary>
        /// Reads the two default attributes, then the DataFormat children and comments, each inside
        /// its own try block.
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
                        case "DefaultFormatName":
                            DefaultFormatName = attribute.Value;
                            // The comparison uses the raw text against the trimmed stored value: "
                            // Text " is stored as "Text" but " Text ".Equals("Text") is false, so
                            // the container is flagged; a value of only spaces becomes null and is
                            // flagged too.
                            if (attribute.Value.Equals(DefaultFormatName) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "DefaultStandardFormat":
                            DefaultStandardFormat = attribute.Value;
                            // An invalid hexadecimal value is refused by the setter, leaving null,
                            // so the comparison fails and the container is flagged.
                            if (attribute.Value.Equals(DefaultStandardFormat) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        // Any other attribute marks the container bad.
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
                        case "DataFormat":
                            // Each child parses itself; a bad child is logged with its inner XML
                            // and left out of DataFormatList, and the container is flagged.
                            DataFormat newEntry = new DataFormat(node2);
                            if (newEntry.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, node2.Name, node2.InnerXml);
                            }
                            else
                                DataFormatList.Add(newEntry);
                            break;
                        // Unknown child elements are logged but do not set IsBadEntry.
                        default:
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

        /// <summary>
        /// No attribute or child count is required here, so this check passes for every
        /// DataFormats, even one with no DataFormat children.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
