/*
 * Models a uap5 VideoRendererExtensionProfiles element: a container of
 * VideoRendererExtensionProfile children plus XML comments, with no attributes of its own. Parsing
 * builds a profile from each child node, keeps only those that parsed cleanly and stops accepting
 * them at 1000. Every rejection is recorded in IsBadEntry and the event log. VideoRendererEffect
 * creates, clones and writes these groups, and CreateNode passes each stored profile the same
 * document and namespace list, so they share one set of prefixes.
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
    public class VideoRendererExtensionProfiles
    {
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Holds only profiles whose IsBadEntry was false when they were parsed, at most 1000 of
        /// them.
        /// </summary>
        public List<VideoRendererExtensionProfile> VideoRendererExtensionProfileList { get; set; } = new List<VideoRendererExtensionProfile>();
        /// <summary>
        /// A null node leaves an empty container; DeepClone relies on this to start its copy.
        /// </summary>
        public VideoRendererExtensionProfiles(XmlNode node)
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

            this.VideoRendererExtensionProfileList.Clear();
        }

        /// <summary>
        /// Each profile is deep-cloned into the new list; this container's comments are not copied.
        /// </summary>
        public VideoRendererExtensionProfiles DeepClone()
        {
            VideoRendererExtensionProfiles cloneObj = new VideoRendererExtensionProfiles(null);
            foreach (VideoRendererExtensionProfile item in this.VideoRendererExtensionProfileList)
            {
                cloneObj.VideoRendererExtensionProfileList.Add(item.DeepClone());
            }


            return (cloneObj);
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
            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "VideoRendererExtensionProfiles", ns.Value);
            // Registers the wincap3 prefix even though this element writes no wincap3 attribute,
            // so that namespace is in the list whenever a profiles group is written.
            NameSpace ns3 = NameSpaceDefinitions.FindByUrl(Wincap3.DeclareNameSpace.uri);
            if (null == ns3)
            {
                NameSpaceDefinitions.AddToList("wincap3", Wincap3.DeclareNameSpace.uri);
                ns3 = NameSpaceDefinitions.FindByUrl(Wincap3.DeclareNameSpace.uri);
            }
            // Profiles are written before the container's comments, so the comments always come
            // after them in the output.
            if (null != this.VideoRendererExtensionProfileList)
            {
                foreach (VideoRendererExtensionProfile obj in this.VideoRendererExtensionProfileList)
                {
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

            // This element takes no attributes; each one is logged as unknown and flags the
            // container.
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
                    // Child names go through Trim_NS before matching.
                    string nodeName = GeneralTypes.Statics.Trim_NS(childNode.Name);
                    switch (nodeName)
                    {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(childNode.InnerText));


                            continue;
                        case "VideoRendererExtensionProfile":
                            VideoRendererExtensionProfile p = new VideoRendererExtensionProfile(childNode);
                            // A profile with any problem is dropped and the container is flagged,
                            // with the child's inner text logged as the bad value.
                            if (p.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerText);


                                continue;
                            }

                            // Once 1000 profiles are stored, Count() is no longer below 1000, so
                            // the 1001st valid profile and every later one are rejected and logged
                            // as too many entries.
                            if (VideoRendererExtensionProfileList.Count() < 1000)
                            {
                                this.VideoRendererExtensionProfileList.Add(p);
                                continue;
                            }
                            else
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries.");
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
                    // Exceptions are caught per child, so a failing profile is logged and the
                    // remaining children are still read.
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
        /// Always true, so an empty group is accepted; only the loops above can flag it.
        /// </summary>
        private bool VerifyRequirements()
        {

            return (true);
        }
    }
}
