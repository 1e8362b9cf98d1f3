/*
 * Models the desktop8 Channels container, which holds ImportChannel and Channel children and
 * accepts no attributes of its own. Reading builds each child from its XmlNode and keeps only the
 * children whose own IsBadEntry is false, capping the combined number kept at 1000; any dropped
 * child flags the container. CreateNode writes the kept children back under a desktop8-prefixed
 * element, and DeepClone copies both lists item by item.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop8
{
    public class Channels
    {
        /// <summary>
        /// True when an attribute was present, a child was rejected, or the entry cap was reached;
        /// a rejected child is never stored.
        /// </summary>
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string> { };

        //Elements
        public List<ImportChannel> ImportChannelList { get; set; } = new List<ImportChannel> { };
        public List<Channel> ChannelList { get; set; } = new List<Channel> { };
        /// <summary>
        /// A null node gives an empty container, which DeepClone uses as its target.
        /// </summary>
        public Channels(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }//CONSTRUCTOR

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ImportChannelList.Clear();
            ChannelList.Clear();
        }//Clear

        /// <summary>
        /// Each child is deep-cloned in list order, so the copy and the original share no Channel
        /// or ImportChannel objects.
        /// </summary>
        public Channels DeepClone()
        {
            Channels n = new Channels(null);

            foreach (ImportChannel i in ImportChannelList)
                n.ImportChannelList.Add(i.DeepClone());


            foreach (Channel i in ChannelList)
                n.ChannelList.Add(i.DeepClone());

            return n;
        }//DeepClone
        /// <summary>
        /// Emits every ImportChannel before any Channel, so a source that interleaved the two comes
        /// back grouped by kind. The desktop8 namespace entry is added to NameSpaceDefinitions on
        /// first use.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var Desktop8NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (Desktop8NS == null)
            {
                NameSpaceDefinitions.AddToList("desktop8", DeclareNameSpace.uri);
                Desktop8NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Desktop8NS.Key, "Channels", Desktop8NS.Value);

            foreach (ImportChannel i in ImportChannelList)
            {
                XmlNode newNODE = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Node.AppendChild(newNODE);
            }

            foreach (Channel i in ChannelList)
            {
                XmlNode newNODE = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Node.AppendChild(newNODE);
            }
            return Node;
        }//CreateNode


        private void ReadInXmlNodeData(XmlNode node)
        {
            // The element accepts no attributes, so every attribute present, whatever its name,
            // sets IsBadEntry and is logged as unknown.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string attrib_name = global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(attribute.Name);
                    //UnKnown attribute is a bad entry. Regardless of Manifest Editor behavior, if the AppxManifest has unknown attribute, then reject the entry.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }//foreach Attribute
            foreach (XmlNode cn in node.ChildNodes)
            {
                try
                {
                    string child_name = global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(cn.Name);
                    switch (child_name)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(cn.InnerText));
                            break;
                        // A bad ImportChannel is dropped and flags this container. A good one is
                        // kept only while the combined count of both lists is under 1000: with 999
                        // already kept it becomes the 1000th, and the next good child of either
                        // kind is refused and logged as too many entries.
                        case "ImportChannel":
                            var elem = new ImportChannel(cn);
                            if (!elem.IsBadEntry)
                                if (ImportChannelList.Count + ChannelList.Count < 1000)
                                    ImportChannelList.Add(elem);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, cn.Name, "Too many entries");
                                }

                            else
                                IsBadEntry = true;
                            break;
                        case "Channel":
                            // Same rule as for ImportChannel, using the same combined count.
                            var elem2 = new Channel(cn);
                            if (!elem2.IsBadEntry)
                                if (ImportChannelList.Count + ChannelList.Count < 1000)
                                    ChannelList.Add(elem2);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, cn.Name, "Too many entries");
                                }

                            else
                                IsBadEntry = true;
                            break;
                        default:
                            // Unrecognised children are logged but leave IsBadEntry unchanged.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, cn.Name);
                            break;

                    }//Switch Child Nodes
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }//foreach()

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }//ReadInXmlNodeData

        /// <summary>
        /// Checks the combined count of both lists against 1000; an empty container passes.
        /// </summary>
        private bool VerifyRequirements() //if requirements are not met, return false
        {
            if (ImportChannelList.Count + ChannelList.Count > 1000)
                return false;
            return true;
        }//VerifyRequirements
    }
}//namespace
