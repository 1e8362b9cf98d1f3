/*
 * Represents one DataFormat element with five optional string attributes: FormatName,
 * StandardFormat, Aspect, MediumFlag and Direction. Each value passes through a setter that stores
 * only null or a value its own validator accepts. ReadInXmlNodeData assigns each attribute and
 * compares the stored value with the raw text, flagging IsBadEntry on a mismatch, an unknown
 * attribute, a child other than a comment, or an exception. DataFormats constructs one of these
 * per DataFormat child and discards it when IsBadEntry is set. CreateNode writes the stored fields
 * in a fixed order followed by the comments, and DeepClone copies the five fields.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix.IPackage.Com
{
    public class DataFormat
    {
        /// <summary>
        /// Sticky until Clear. DataFormats checks it right after construction to decide whether to
        /// keep this object.
        /// </summary>
        public bool IsBadEntry = false;

        private string _FormatName;
        public string FormatName
        {
            get { return _FormatName; }
            set
            {
                // A value refused by the validator is dropped without an exception, leaving the
                // previous value in place. The other four setters behave the same way with their
                // own validators.
                if (value is null || value.Validate_NonEmpty_String())
                    _FormatName = value;
            }
        }
        private string _StandardFormat;
        public string StandardFormat
        {
            get { return _StandardFormat; }
            set
            {
                if (value is null || value.Validate_HexadecimalCom_String())
                    _StandardFormat = value;
            }
        }
        private string _Aspect;
        public string Aspect
        {
            get { return _Aspect; }
            set
            {
                // Aspect, MediumFlag and Direction are each checked by a separate validator; a
                // refused value never replaces the stored one.
                if (value is null || value.Validate_AspectTypeCom_String())
                    _Aspect = value;
            }
        }
        private string _MediumFlag;
        public string MediumFlag
        {
            get { return _MediumFlag; }
            set
            {
                if (value is null || value.Validate_MediumCom_String())
                    _MediumFlag = value;
            }
        }
        private string _Direction;
        public string Direction
        {
            get { return _Direction; }
            set
            {
                if (value is null || value.Validate_DataFormatDirectionCom_String())
                    _Direction = value;
            }
        }

        // **********

        public List<string> XmlCommentList { get; set; } = new List<string>();

        // **********

        public DataFormat(XmlNode node)
        {
            // Clear runs first so all five fields start null. A null node skips reading, giving
            // the empty object DeepClone builds on.
            Clear();

            if (node is not null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            FormatName = null;
            StandardFormat = null;
            Aspect = null;
            MediumFlag = null;
            Direction = null;
        }

        public DataFormat DeepClone()
        {
            // The five fields are copied through the setters. The comment list is not copied, and
            // IsBadEntry starts false.
            DataFormat CloneTarget = new DataFormat(null);

            if (_FormatName is not null) CloneTarget.FormatName = (string)_FormatName.Clone();
            if (_StandardFormat is not null) CloneTarget.StandardFormat = (string)_StandardFormat.Clone();
            if (_Aspect is not null) CloneTarget.Aspect = (string)_Aspect.Clone();
            if (_MediumFlag is not null) CloneTarget.MediumFlag = (string)_MediumFlag.Clone();
            if (_Direction is not null) CloneTarget.Direction = (string)_Direction.Clone();
            return CloneTarget;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Reuse the prefix bound to DeclareNameSpace.uri, or register com for it and look it
            // up again, so every DataFormat written shares one declaration in
            // NameSpaceDefinitions.
            NameSpace DeclareNameSpaceTarget = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (DeclareNameSpaceTarget is null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                DeclareNameSpaceTarget = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The element takes its prefix from Key and its namespace URI from Value.
            XmlNode ElementNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpaceTarget.Key, "DataFormat", DeclareNameSpaceTarget.Value);

            // Attributes are written unprefixed in this fixed order whatever the input order was,
            // so an input of Direction then FormatName comes out with FormatName first. Null
            // fields are omitted.
            if (FormatName is not null)
            {
                XmlAttribute Attrib = WriteManifestDoc.CreateAttribute("FormatName");
                Attrib.Value = FormatName;
                _ = ElementNode.Attributes.Append(Attrib);
            }
            if (StandardFormat is not null)
            {
                XmlAttribute Attrib = WriteManifestDoc.CreateAttribute("StandardFormat");
                Attrib.Value = StandardFormat;
                _ = ElementNode.Attributes.Append(Attrib);
            }
            if (Aspect is not null)
            {
                XmlAttribute Attrib = WriteManifestDoc.CreateAttribute("Aspect");
                Attrib.Value = Aspect;
                _ = ElementNode.Attributes.Append(Attrib);
            }
            if (MediumFlag is not null)
            {
                XmlAttribute Attrib = WriteManifestDoc.CreateAttribute("MediumFlag");
                Attrib.Value = MediumFlag;
                _ = ElementNode.Attributes.Append(Attrib);
            }
            if (Direction is not null)
            {
                XmlAttribute Attrib = WriteManifestDoc.CreateAttribute("Direction");
                Attrib.Value = Direction;
                _ = ElementNode.Attributes.Append(Attrib);
            }

            // Comments are written after the attributes as child comment nodes, in the order they
            // were read.
            if (XmlCommentList is not null)
                foreach (string XmlComment in XmlCommentList)
                {
                    XmlComment SubElementComment = WriteManifestDoc.CreateComment(XmlComment);
                    _ = ElementNode.AppendChild(SubElementComment);
                }

            return ElementNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute XmlAttrib in node.Attributes)
            {
                try
                {
                    // The attribute name is matched after Trim_NS, and the log receives the
                    // untrimmed name.
                    switch (XmlAttrib.Name.Trim_NS())
                    {
                        case "FormatName":
                            // The same check is used for every case: assign through the setter,
                            // then compare. A refused value leaves the old value (null after
                            // Clear), so Equals fails and the entry is flagged.
                            FormatName = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(FormatName))
                                IsBadEntry = true;
                            break;

                        case "StandardFormat":
                            StandardFormat = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(StandardFormat))
                                IsBadEntry = true;
                            break;

                        case "Aspect":
                            Aspect = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(Aspect))
                                IsBadEntry = true;
                            break;

                        case "MediumFlag":
                            MediumFlag = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(MediumFlag))
                                IsBadEntry = true;
                            break;

                        case "Direction":
                            Direction = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(Direction))
                                IsBadEntry = true;
                            break;

                        // Any other attribute is logged and flags the entry, and its value is
                        // dropped.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(XmlAttrib.Name, XmlAttrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from one attribute is logged and flagged, and the loop moves on
                    // to the next attribute.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode XmlSubNode in node.ChildNodes)
            {
                try
                {
                    // Only "#comment" children are accepted. Any other node flags the entry and is
                    // logged as an unknown element.
                    if (XmlSubNode.Name == "#comment")
                        XmlCommentList.Add(FormatComment(XmlSubNode.InnerText));
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, XmlSubNode.Name);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from one child is logged and flagged, and the other children
                    // are still read.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        // ###########################################

        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
