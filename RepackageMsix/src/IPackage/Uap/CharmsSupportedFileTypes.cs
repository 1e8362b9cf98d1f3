/*
 * Reads a charms file-type element into a list of FileType entries, an optional
 * SupportsAnyFileType value and XML comments, and writes them back under a caller-chosen element
 * name. Construction clears state and, for a non-null node, walks attributes and then children.
 * Unknown or failing items set IsBadEntry and are logged without stopping the read. FileType
 * children are parsed by FileType and kept only when not flagged. Output order is file types, then
 * SupportsAnyFileType, then comments.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
    public class CharmsSupportedFileTypes
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<FileType> FileTypes { get; set; } = new List<FileType>();
        /// <summary>
        /// Inner text of a SupportsAnyFileType child. Null means there was no such child, and a
        /// later child of that name overwrites an earlier one.
        /// </summary>
        public string SupportsAnyFileType { get; set; }

        public CharmsSupportedFileTypes(XmlNode node)
        {
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            FileTypes.Clear();
            SupportsAnyFileType = null;
        }
        public CharmsSupportedFileTypes DeepClone()
        {
            CharmsSupportedFileTypes r = new CharmsSupportedFileTypes(null);
            // Strings are copied with Clone, and each file type through its own DeepClone, into an
            // instance built from a null node and therefore empty.
            if (this.SupportsAnyFileType != null) r.SupportsAnyFileType = (string)this.SupportsAnyFileType.Clone();
            foreach (FileType item in FileTypes) r.FileTypes.Add(item.DeepClone());
            return r;
        }
        /// <summary>
        /// Node_Name is supplied by the caller, so the same content can be written under whichever
        /// element name the parent needs.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Both the element and the SupportsAnyFileType child use the uap prefix and namespace
            // resolved above.
            XmlNode element = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, Node_Name, ns.Value);
            if (this.FileTypes != null)
            {
                foreach (FileType item in this.FileTypes)
                {
                    XmlNode subElement = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    element.AppendChild(subElement);
                }
            }
            // Only null omits the child; an empty string still produces an empty
            // SupportsAnyFileType element.
            if (this.SupportsAnyFileType != null)
            {
                XmlNode subElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "SupportsAnyFileType", ns.Value);
                subElement.InnerText = SupportsAnyFileType;
                element.AppendChild(subElement);
            }
            if (this.XmlCommentList != null)
            {
                foreach (string item in this.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    element.AppendChild(comment);
                }
            }

            return element;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            // Every attribute on this element is treated as unknown, flagged and logged.
            foreach (XmlAttribute myXmlAttribute in node.Attributes)
            {
                try
                {
                    string Attribute = GeneralTypes.Statics.Trim_NS(myXmlAttribute.Name);
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(myXmlAttribute.Name, myXmlAttribute.Value, node.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode myXmlNode in node.ChildNodes)
            {
                // Each child is handled inside its own try, so one exception is logged and the
                // remaining children are still read.
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(myXmlNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(myXmlNode.InnerText));
                            break;
                        case "FileType":
                            // Unlike the launch action lists elsewhere, FileTypes has no upper
                            // limit on its count.
                            FileType item = new FileType(myXmlNode);
                            if (item.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, myXmlNode.Name, myXmlNode.Value);
                            }
                            else
                                this.FileTypes.Add(item);
                            break;
                        case "SupportsAnyFileType":
                            // Takes the text as it is, with no validation.
                            SupportsAnyFileType = myXmlNode.InnerText;
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, myXmlNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            if (!this.VerifyRequirements())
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
}
