/*
 * Reads a DataFormats element into two default attributes, DefaultFormatName and
 * DefaultStandardFormat, plus a list of DataFormat children and any comments. Each attribute goes
 * through a setter that keeps only null or a validated value, and the reader flags a mismatch
 * between the stored value and the raw text. Each DataFormat child is parsed by construction. A
 * child with IsBadEntry set is logged and discarded, and this object is flagged. CreateNode writes
 * the attributes, then the kept DataFormat children in order, then the comments. DeepClone copies
 * the defaults and deep-clones each child.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using static RepackageMsix.Statics.StaticClass;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Com
{
    public class DataFormats
    {
        /// <summary>
        /// Raised by an unknown or refused attribute, an unexpected child, a rejected DataFormat or
        /// a caught exception. Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;

        private string _DefaultFormatName;
        public string DefaultFormatName
        {
            get { return _DefaultFormatName; }
            set
            {
                // Both default setters use Validate_NonEmpty_String; a refused value is dropped
                // and the previous value stays.
                if (value is null || value.Validate_NonEmpty_String())
                    _DefaultFormatName = value;
            }
        }
        private string _DefaultStandardFormat;
        public string DefaultStandardFormat
        {
            get { return _DefaultStandardFormat; }
            set
            {
                if (value is null || value.Validate_NonEmpty_String())
                    _DefaultStandardFormat = value;
            }
        }

        // **********

        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Contains only DataFormat children whose IsBadEntry was false, in document order.
        /// </summary>
        public List<DataFormat> DataFormatList { get; set; } = new List<DataFormat>();

        // **********

        public DataFormats(XmlNode node)
        {
            // Reset so both defaults start null and both lists start empty. A null node gives the
            // empty target DeepClone needs.
            Clear();

            if (node is not null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            DefaultFormatName = null;
            DefaultStandardFormat = null;
            DataFormatList.Clear();
        }

        public DataFormats DeepClone()
        {
            // The defaults are copied through the setters and each DataFormat is deep-cloned in
            // order. Comments are not copied, and IsBadEntry starts false.
            DataFormats CloneTarget = new DataFormats(null);

            if (_DefaultFormatName is not null) CloneTarget.DefaultFormatName = (string)_DefaultFormatName.Clone();
            if (_DefaultStandardFormat is not null) CloneTarget.DefaultStandardFormat = (string)_DefaultStandardFormat.Clone();

            foreach (DataFormat DFS in DataFormatList)
                CloneTarget.DataFormatList.Add(DFS.DeepClone());
            return CloneTarget;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Look up the prefix for DeclareNameSpace.uri, registering com if it is absent, so
            // this element and the DataFormat children written below resolve to the same entry.
            NameSpace DeclareNameSpaceTarget = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (DeclareNameSpaceTarget is null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                DeclareNameSpaceTarget = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode ElementNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpaceTarget.Key, "DataFormats", DeclareNameSpaceTarget.Value);

            // The two default attributes are written unprefixed and only when non-null, before any
            // child element.
            if (DefaultFormatName is not null)
            {
                XmlAttribute Attrib = WriteManifestDoc.CreateAttribute("DefaultFormatName");
                Attrib.Value = DefaultFormatName;
                _ = ElementNode.Attributes.Append(Attrib);
            }
            if (DefaultStandardFormat is not null)
            {
                XmlAttribute Attrib = WriteManifestDoc.CreateAttribute("DefaultStandardFormat");
                Attrib.Value = DefaultStandardFormat;
                _ = ElementNode.Attributes.Append(Attrib);
            }

            // Every kept DataFormat is written as a child before the comments. The comments
            // therefore always come last, even if they came first in the input.
            if (DataFormatList is not null)
                foreach (DataFormat DataFormatElement in DataFormatList)
                {
                    XmlNode SubElement = DataFormatElement.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    _ = ElementNode.AppendChild(SubElement);
                }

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
                        case "DefaultFormatName":
                            // Assign, then compare. A value the setter refused leaves the old
                            // value in place, so Equals fails and the entry is flagged.
                            DefaultFormatName = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(DefaultFormatName))
                                IsBadEntry = true;
                            break;

                        case "DefaultStandardFormat":
                            DefaultStandardFormat = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(DefaultStandardFormat))
                                IsBadEntry = true;
                            break;

                        // Any attribute besides the two defaults is logged, flags the entry and is
                        // otherwise ignored.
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
                    // Child names are matched after Trim_NS, so both "#comment" and "DataFormat"
                    // go through the same switch.
                    switch (XmlSubNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(FormatComment(XmlSubNode.InnerText));
                            break;

                        case "DataFormat":
                            DataFormat NewDataObject = new DataFormat(XmlSubNode);
                            // A DataFormat with IsBadEntry set is logged with its inner XML, and
                            // the break skips the Add, so the list keeps only children that parsed
                            // cleanly.
                            if (NewDataObject.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlSubNode.Name, XmlSubNode.InnerXml);
                                break;
                            }
                            DataFormatList.Add(NewDataObject);
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, XmlSubNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from one child is logged and flagged, and the loop continues
                    // with the next child.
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
