/*
 * Reads a desktop7 ShadowCopyExcludeFiles container, which holds a list of ShadowCopyExcludeFile
 * entries plus any XML comments. Reading accepts no attributes, builds each ShadowCopyExcludeFile
 * child through its own constructor, and keeps only children that are not flagged bad, up to 1000
 * of them. CreateNode writes the container under a chosen element name in the desktop7 namespace
 * and recurses into each entry's CreateNode.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop7
{
    public class ShadowCopyExcludeFiles
    {
        /// <summary>
        /// Set when the container has an attribute, a bad child, too many children, an exception or
        /// a failed requirement check.
        /// </summary>
        public bool IsBadEntry = false; //Don't write bad entries out

        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<ShadowCopyExcludeFile> ShadowCopyExcludeFileList { get; set; } = new List<ShadowCopyExcludeFile>();

        public ShadowCopyExcludeFiles(XmlNode? node)
        { // Clear
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        /// <summary>
        /// The entry list is replaced with a new list rather than cleared, so a list reference
        /// taken earlier keeps its old entries.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ShadowCopyExcludeFileList = new List<ShadowCopyExcludeFile>();
        }

        /// <summary>
        /// Only the entries are copied, each with its own DeepClone; the copy has no comments and
        /// IsBadEntry false.
        /// </summary>
        public ShadowCopyExcludeFiles DeepClone()
        {
            ShadowCopyExcludeFiles t = new ShadowCopyExcludeFiles(null);
            foreach (ShadowCopyExcludeFile thisTemp in ShadowCopyExcludeFileList)
            {
                t.ShadowCopyExcludeFileList.Add(thisTemp.DeepClone());
            }
            return t;
        }

        /// <summary>
        /// NodeName lets a caller write the same content under another element name, still in the
        /// desktop7 namespace. Entries are appended first and comments after them, so in the output
        /// the comments always follow the entries.
        /// </summary>
        public XmlNode? CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName = "ShadowCopyExcludeFiles")
        {
            // Add namespace
            NameSpace curNS = NameSpaceDefinitions.FindByUrl(Desktop7.DeclareNameSpace.uri)!;
            if (curNS == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", Desktop7.DeclareNameSpace.uri);
                curNS = NameSpaceDefinitions.FindByUrl(Desktop7.DeclareNameSpace.uri)!;
            }
            //
            //Each "node" is a XmlElement
            var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, curNS.Key, NodeName, curNS.Value);
            //
            //Each XmlElement may have attributes and/or text "child node"(s).
            //
            foreach (var obj in ShadowCopyExcludeFileList)
            {
                XmlNode? newNode = obj.CreateNode(WriteManifestDoc, NameSpaceDefinitions); // Each child node will be created via recursion
                node.AppendChild(newNode);
            }
            //
            if (XmlCommentList != null)
            {
                foreach (var obj in XmlCommentList)
                {
                    XmlComment newNode = WriteManifestDoc.CreateComment(obj);
                    node.AppendChild(newNode);
                }
            }
            //
            return node;
        }

        /// <summary>
        /// Grab the values from the XmlNode
        /// </summary>
        /// <param name="node"></param>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // This element takes no attributes: every attribute goes to the default case and marks
            // the container bad.
            foreach (XmlAttribute attribute in node.Attributes!)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception exErrorMsg)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exErrorMsg, node.Name);
                }
            }
            foreach (XmlNode childNode in node.ChildNodes!)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;
                        case "ShadowCopyExcludeFile":
                            var toObj = new ShadowCopyExcludeFile(childNode);
                            if (!toObj.IsBadEntry)
                            {
                                // Once 1000 entries are kept, each further valid entry is dropped,
                                // flags the container and logs "Too many entries". Children
                                // rejected as bad are not added and do not count toward the 1000.
                                if (ShadowCopyExcludeFileList.Count < 1000) // Arbitrary
                                {
                                    ShadowCopyExcludeFileList.Add(toObj);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                }
                            }
                            else
                            {
                                // A child flagged bad is left out and flags the container too,
                                // logging the child's inner XML.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                            }
                            break;
                        default:
                            // Unknown child elements are logged but do not mark the container bad.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception exErrorMsg)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exErrorMsg, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText );
            }
        }

        /// <summary>
        /// Make sure required attributes/elements/elements' children are here
        /// </summary>
        /// <returns></returns>
        private bool VerifyRequirements()
        {
            // An empty list passes, so the container has no required content; only a list of more
            // than 1000 entries fails.
            if (ShadowCopyExcludeFileList.Count > 1000)
            { // arbitrary number; doesn't matter
                return false;
            }
            return true;
        }
    }
}
