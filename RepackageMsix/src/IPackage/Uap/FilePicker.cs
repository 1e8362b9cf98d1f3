/*
 * Holds a list of supported-file-type entries read from the SupportedFileTypes children of an
 * XmlNode, each parsed by CharmsSupportedFileTypes, and writes them back under an element name the
 * caller picks. The element takes no attributes, so any attribute marks the entry bad; child
 * entries that report an error are logged and left out of the list, while valid ones keep their
 * source order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap
{
    public class FilePicker
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Filled in document order by ReadInXmlNodeData; CreateNode writes one child per item in
        /// the same order.
        /// </summary>
        public List<CharmsSupportedFileTypes> CharmsSupportedFileTypesList { get; set; } = new List<CharmsSupportedFileTypes>();

        public FilePicker(XmlNode node)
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
            CharmsSupportedFileTypesList.Clear();
        }
        /// <summary>
        /// Each list item is deep-cloned so the copy owns its own entries; the inner braces only
        /// scope the loop.
        /// </summary>
        public FilePicker DeepClone()
        {
            FilePicker cl = new FilePicker(null);
            {
                foreach (CharmsSupportedFileTypes item in CharmsSupportedFileTypesList)
                {
                    cl.CharmsSupportedFileTypesList.Add(item.DeepClone());
                }
            }
            return cl;
        }
        /// <summary>
        /// Returns false whatever CLSID is given, and HasClsidDefinition below does the same.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return false;
        }
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }
        /// <summary>
        /// Node_Name lets the caller choose the element's local name inside the uap namespace,
        /// which is looked up or registered first; child entries are always written as
        /// SupportedFileTypes, followed by stored comments.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode chxmlnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, Node_Name, ns.Value);
            if (CharmsSupportedFileTypesList != null)
            {
                foreach (var item in CharmsSupportedFileTypesList)
                {
                    XmlNode chnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "SupportedFileTypes");
                    chxmlnode.AppendChild(chnode);
                }
            }
            if (XmlCommentList != null)
            {
                foreach (var item in XmlCommentList)
                {
                    XmlComment cmcomment = WriteManifestDoc.CreateComment(item);
                    chxmlnode.AppendChild(cmcomment);
                }
            }
            return chxmlnode;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute chattr in node.Attributes)
            {
                try
                {
                    // The switch has only a default branch, so every attribute, whatever its name,
                    // is logged as unknown and flags the entry.
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(chattr.Name))
                    {
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(chattr.Name, chattr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception err)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }
            foreach (XmlNode chnode in node.ChildNodes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(chnode.Name))
                    {
                        case "#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(chnode.InnerText));
                            break;
                        case "SupportedFileTypes":
                            // A flagged child is logged with its InnerXml and dropped, so the list
                            // holds only entries that parsed without error.
                            CharmsSupportedFileTypes new_SupportedFileTypes = new CharmsSupportedFileTypes(chnode);
                            if (new_SupportedFileTypes.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, chnode.Name, chnode.InnerXml);
                                break;
                            }
                            this.CharmsSupportedFileTypesList.Add(new_SupportedFileTypes);
                            break;
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, chnode.Name);
                            break;
                    }
                }
                catch (Exception err)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// No child is required: an element with no SupportedFileTypes passes this check and yields
        /// an empty list.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
