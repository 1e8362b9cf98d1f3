/*
 * Models a uap5 SupportedFileTypes element: a container of FileType children plus XML comments,
 * with no attributes of its own. Parsing builds a FileType from each child node and keeps only
 * entries that parsed cleanly, up to 1000 of them. Every rejection sets IsBadEntry and writes an
 * event-log entry. CreateNode, DeepClone and the CLSID queries each walk FileTypeList and call the
 * matching FileType method, so that list is the state they share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

using RepackageMsix.IPackage.Wincap3;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap5
{
    public class SupportedFileTypes
    {
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Holds only FileType objects whose own IsBadEntry was false when they were parsed.
        /// </summary>
        public List<FileType> FileTypeList { get; set; } = new List<FileType>();
        public SupportedFileTypes(XmlNode node)
        {
            this.Clear();
            if (null != node)
            {
                ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            IsBadEntry = false;
            this.XmlCommentList.Clear();

            this.FileTypeList.Clear();
        }

        /// <summary>
        /// Each FileType is deep-cloned; this container's comments are not copied.
        /// </summary>
        public SupportedFileTypes DeepClone()
        {
            SupportedFileTypes cloneObj = new SupportedFileTypes(null);

            foreach (FileType item in this.FileTypeList)
            {
                cloneObj.FileTypeList.Add(item.DeepClone());
            }


            return (cloneObj);
        }
        /// <summary>
        /// Returns true at the first entry that matches. With the FileType shown, every entry
        /// answers false, so the result is false for any clsid.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {


            foreach (FileType item in this.FileTypeList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return (true);
                }
            }


            return (false);
        }
        public bool HasClsidDefinition(string clsid)
        {


            foreach (FileType item in this.FileTypeList)
            {
                if (item.HasClsidDefinition(clsid))
                {
                    return (true);
                }
            }


            return (false);
        }


        public XmlNode CreateNode(XmlDocument WriteManifestDoc,
                                  NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (null == ns)
            {
                NameSpaceDefinitions.AddToList("uap5", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "SupportedFileTypes", ns.Value);

            // Children are written before the container's comments, so in the output the comments
            // always follow the file types, wherever they stood when read.
            if (null != this.FileTypeList)
            {
                foreach (FileType obj in this.FileTypeList)
                {
                    // Each child resolves the uap5 prefix itself, and its lookup finds the entry
                    // this method registered above.
                    XmlNode childNode = obj.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    newNode.AppendChild(childNode);
                }
            }

            if (null != this.XmlCommentList)
            {
                foreach (string comment in this.XmlCommentList)
                {
                    XmlComment cmt = WriteManifestDoc.CreateComment(comment);
                    newNode.AppendChild(cmt);
                }
            }

            return (newNode);
        }
        private void ReadInXmlNodeData(XmlNode node)
        {

            // No attribute is allowed here; each one is logged and flags the container.
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    string attribName = GeneralTypes.Statics.Trim_NS(attrib.Name);
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    // Child names go through Trim_NS before matching, unlike FileType, which
                    // matches text and comment node names directly.
                    string nodeName = GeneralTypes.Statics.Trim_NS(childNode.Name);
                    switch (nodeName)
                    {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(childNode.InnerText));


                            continue;
                        case "FileType":
                            FileType f = new FileType(childNode);
                            // A child with any problem is dropped, not kept. The container is
                            // flagged, and the child's inner text is logged as the bad value.
                            if (f.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerText);


                                continue;
                            }

                            // Caps the list at 1000 entries. With 999 stored, the next entry is
                            // added and the count becomes 1000. From then on Count() is not below
                            // 1000, so each further valid child is rejected as too many.
                            if (FileTypeList.Count() < 1000)
                            {
                                this.FileTypeList.Add(f);
                                continue;
                            }
                            else
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                continue;
                            }

                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Always true, so an empty container is accepted; problems can only come from the loops
        /// above.
        /// </summary>
        private bool VerifyRequirements()
        {

            return (true);
        }
    }
}
