/*
 * Represents one ConversionFormat element with a FormatName and a StandardFormat attribute: it
 * reads them from XML, checks them through property setters, writes them back and clones them.
 * ConversionFormats builds one of these for each ConversionFormat child and discards it if
 * IsBadEntry is set after construction. Each setter stores only null or a value its validator
 * accepts, and the reader spots a rejected value by comparing the stored property with the raw
 * attribute text. Comment children are kept in order and written back after the attributes, and
 * any other child marks the entry bad.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix.IPackage.Com
{
    public class ConversionFormat
    {
        /// <summary>
        /// Set by an unknown attribute, a rejected value, a child other than a comment, or a caught
        /// exception. Clear resets it, and ConversionFormats reads it to decide whether to keep
        /// this object.
        /// </summary>
        public bool IsBadEntry = false;

        private string _FormatName;
        public string FormatName
        {
            get { return _FormatName; }
            set
            {
                // A value refused by Validate_NonEmpty_String is dropped without an exception, and
                // the field keeps its previous value.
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
                // StandardFormat has its own validator, Validate_HexadecimalCom_String; a refused
                // value is dropped in the same way.
                if (value is null || value.Validate_HexadecimalCom_String())
                    _StandardFormat = value;
            }
        }

        // **********

        public List<string> XmlCommentList { get; set; } = new List<string>();

        // **********

        public ConversionFormat(XmlNode node)
        {
            // Reset so both fields start null. A null node produces an empty object, which
            // DeepClone uses as its target.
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
        }

        public ConversionFormat DeepClone()
        {
            // Only the two attributes are copied, through the setters. Comments are not carried
            // over, and IsBadEntry starts false.
            ConversionFormat CloneTarget = new ConversionFormat(null);

            if (_FormatName is not null) CloneTarget.FormatName = (string)_FormatName.Clone();
            if (_StandardFormat is not null) CloneTarget.StandardFormat = (string)_StandardFormat.Clone();
            return CloneTarget;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Reuse the prefix already bound to DeclareNameSpace.uri, or register com for it
            // first, so the shared NameSpaceDefinitions ends up holding the declaration.
            NameSpace DeclareNameSpaceTarget = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (DeclareNameSpaceTarget is null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                DeclareNameSpaceTarget = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode ElementNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpaceTarget.Key, "ConversionFormat", DeclareNameSpaceTarget.Value);

            // Attributes are written unprefixed, FormatName before StandardFormat, and only when
            // non-null.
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
            // Comments follow the attributes as child comment nodes, in the order they were read.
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
                    // The attribute name is matched after Trim_NS, and the untrimmed name goes to
                    // the log.
                    switch (XmlAttrib.Name.Trim_NS())
                    {
                        case "FormatName":
                            // Assign, then compare: if the setter refused the text, the property
                            // still holds its old value, Equals fails and the entry is flagged.
                            FormatName = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(FormatName))
                                IsBadEntry = true;
                            break;

                        case "StandardFormat":
                            StandardFormat = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(StandardFormat))
                                IsBadEntry = true;
                            break;

                        // Unlisted attributes are logged and flag the entry, and their values are
                        // discarded.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(XmlAttrib.Name, XmlAttrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode XmlSubNode in node.ChildNodes)
            {
                try
                {
                    // Only "#comment" nodes are kept. A text or element child flags the entry and
                    // is logged as unknown.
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
                    // An exception from one child is logged and flagged, and the loop continues.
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
