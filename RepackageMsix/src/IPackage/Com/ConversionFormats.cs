/*
 * Container for ConversionFormat children that Conversion uses for both its Readable and its
 * ReadWritable children. It accepts no attributes. It parses each ConversionFormat child by
 * construction, keeps only those whose IsBadEntry is false, and flags itself for the rest.
 * CreateNode takes the element name from the caller, so one class can write either tag. It writes
 * the kept children in order, followed by the stored comments. DeepClone copies the child list
 * element by element.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using static RepackageMsix.Statics.StaticClass;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Com
{
    public class ConversionFormats
    {
        /// <summary>
        /// Raised by any attribute, an unexpected child, a rejected ConversionFormat or a caught
        /// exception. Conversion reads it to decide whether to keep this container.
        /// </summary>
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Holds only children that parsed without IsBadEntry, in document order.
        /// </summary>
        public List<ConversionFormat> ConversionFormatList { get; set; } = new List<ConversionFormat>();

        // **********

        public ConversionFormats(XmlNode node)
        {
            // Reset so both lists start empty. A null node gives the empty target DeepClone needs.
            Clear();

            if (node is not null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ConversionFormatList.Clear();
        }

        public ConversionFormats DeepClone()
        {
            // Each ConversionFormat is deep-cloned in order. Comments are not copied, and
            // IsBadEntry starts false.
            ConversionFormats CloneTarget = new ConversionFormats(null);

            foreach (ConversionFormat CFS in ConversionFormatList)
                CloneTarget.ConversionFormatList.Add(CFS.DeepClone());
            return CloneTarget;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            // Look up the prefix for DeclareNameSpace.uri, registering com first if it is missing,
            // so the element below always gets a prefix and namespace.
            NameSpace DeclareNameSpaceTarget = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (DeclareNameSpaceTarget is null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                DeclareNameSpaceTarget = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // Node_Name supplies the local name. For example, Conversion passes "Readable" or
            // "ReadWritable" and gets a prefixed element with that name.
            XmlNode ElementNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpaceTarget.Key, Node_Name, DeclareNameSpaceTarget.Value);

            foreach (ConversionFormat ConversionFormatElement in ConversionFormatList)
            {
                XmlNode SubElement = ConversionFormatElement.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                _ = ElementNode.AppendChild(SubElement);
            }

            // Comments are appended after all ConversionFormat children, whatever their position
            // was when read.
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
                    // With only a default branch, every attribute on this element counts as
                    // unknown and flags the entry.
                    switch (XmlAttrib.Name.Trim_NS())
                    {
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
                    switch (XmlSubNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(FormatComment(XmlSubNode.InnerText));
                            break;

                        case "ConversionFormat":
                            ConversionFormat NewConversionFormatObject = new ConversionFormat(XmlSubNode);
                            // A ConversionFormat with IsBadEntry set is logged with its inner XML
                            // and left out by the break, so it never reaches ConversionFormatList.
                            if (NewConversionFormatObject.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlSubNode.Name, XmlSubNode.InnerXml);
                                break;
                            }
                            ConversionFormatList.Add(NewConversionFormatObject);
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, XmlSubNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from one child is logged and flagged, and the remaining
                    // children are still read.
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
