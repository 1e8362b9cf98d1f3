/*
 * Holds a Conversion element in the com namespace as two lists of ConversionFormats, one filled
 * from Readable children and one from ReadWritable children, plus any comments. Reading accepts no
 * attributes. Each Readable or ReadWritable child is parsed by constructing a ConversionFormats. A
 * child that reports IsBadEntry is logged and left out, and this object is flagged as well.
 * CreateNode rebuilds the element by asking each child to write itself under the tag its list
 * stands for. DeepClone copies both lists through the children's own DeepClone.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using static RepackageMsix.Statics.StaticClass;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Com
{
    public class Conversion
    {
        /// <summary>
        /// Raised by any attribute, an unexpected child, a failed child or a caught exception.
        /// Reading continues after each of these, so a flagged object can still hold its valid
        /// children.
        /// </summary>
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Readable and ReadWritable children share one type; only the list they are stored in
        /// records which tag they came from, and CreateNode depends on that to choose the element
        /// name.
        /// </summary>
        public List<ConversionFormats> ReadableList { get; set; } = new List<ConversionFormats>();
        public List<ConversionFormats> ReadWritableList { get; set; } = new List<ConversionFormats>();

        // **********

        public Conversion(XmlNode node)
        {
            // Reset first so both lists and the comment list start empty. A null node yields an
            // empty object, as used by DeepClone.
            Clear();

            if (node is not null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ReadableList.Clear();
            ReadWritableList.Clear();
        }

        public Conversion DeepClone()
        {
            // Each child is deep-cloned into the matching list. Comments are not copied, and the
            // clone's IsBadEntry is false.
            Conversion CloneTarget = new Conversion(null);

            foreach (ConversionFormats CFS in ReadableList)
                CloneTarget.ReadableList.Add(CFS.DeepClone());
            foreach (ConversionFormats CFS in ReadWritableList)
                CloneTarget.ReadWritableList.Add(CFS.DeepClone());
            return CloneTarget;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace DeclareNameSpaceTarget = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (DeclareNameSpaceTarget is null)
            {
                // If no prefix is bound to DeclareNameSpace.uri yet, register it as com and look
                // it up again so DeclareNameSpaceTarget is set for the element below.
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                DeclareNameSpaceTarget = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode ElementNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpaceTarget.Key, "Conversion", DeclareNameSpaceTarget.Value);

            // All Readable children are written before any ReadWritable child, and comments come
            // last. Input that mixes them comes out grouped: ReadWritable, comment, Readable is
            // written as Readable, ReadWritable, comment.
            if (ReadableList is not null)
                foreach (ConversionFormats ReadableListElement in ReadableList)
                {
                    // The tag is passed in because ConversionFormats writes whatever element name
                    // it receives.
                    XmlNode SubElement = ReadableListElement.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Readable");
                    _ = ElementNode.AppendChild(SubElement);
                }
            if (ReadWritableList is not null)
                foreach (ConversionFormats ReadWritableListElement in ReadWritableList)
                {
                    XmlNode SubElement = ReadWritableListElement.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ReadWritable");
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
                    // The switch has only a default branch, so every attribute on this element is
                    // reported as unknown and flags the entry.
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
                    // Child names, including "#comment", are matched after Trim_NS.
                    switch (XmlSubNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(FormatComment(XmlSubNode.InnerText));
                            break;

                        case "Readable":
                            ConversionFormats NewReadableObject = new ConversionFormats(XmlSubNode);
                            // A bad child is logged with its inner XML, and the break leaves the
                            // switch before the Add, so the child is discarded. Only children with
                            // IsBadEntry false are kept.
                            if (NewReadableObject.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlSubNode.Name, XmlSubNode.InnerXml);
                                break;
                            }
                            ReadableList.Add(NewReadableObject);
                            break;

                        case "ReadWritable":
                            ConversionFormats NewReadWritableObject = new ConversionFormats(XmlSubNode);
                            if (NewReadWritableObject.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlSubNode.Name, XmlSubNode.InnerXml);
                                break;
                            }
                            ReadWritableList.Add(NewReadWritableObject);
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
                    // children are still processed.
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
