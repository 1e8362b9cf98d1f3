/*
 * Wraps a desktop6 MutablePackageDirectories element that holds at most one
 * MutablePackageDirectory plus the XML comments inside it. Building it from a node parses only the
 * child nodes; its attributes are not read. A child that flags itself is dropped and marks this
 * object bad. CreateNode writes the stored directory and then the comments under a desktop6
 * element, registering the namespace when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Desktop6
{
    public class MutablePackageDirectories
    {
        public bool IsBadEntry;

        /// <summary>
        /// Single slot that stays null until a valid child is parsed or a value is assigned.
        /// </summary>
        public MutablePackageDirectory MutablePackageDirectory { get; set; }

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public MutablePackageDirectories(XmlNode node)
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
            MutablePackageDirectory = null;
        }

        /// <summary>
        /// The directory, if present, is deep-cloned, so the clone does not share that object.
        /// </summary>
        public MutablePackageDirectories DeepClone()
        {
            var clone = new MutablePackageDirectories(null);
            if (this.MutablePackageDirectory != null)
                clone.MutablePackageDirectory = this.MutablePackageDirectory.DeepClone();
            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var thisNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNs == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                thisNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var Main = WriteManifestDoc.CreateNode(XmlNodeType.Element, thisNs.Key, "MutablePackageDirectories", thisNs.Value);
            // With no directory stored, the element is written with nothing but its comments.
            if (MutablePackageDirectory != null)
            {
                var node2 = MutablePackageDirectory.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Main.AppendChild(node2);
            }
            if (XmlCommentList != null)
            {
                foreach (var i in XmlCommentList)
                {
                    var node2 = WriteManifestDoc.CreateComment(i);
                    Main.AppendChild(node2);
                }
            }
            return Main;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Only child nodes are walked; attributes on this element are neither stored nor
            // flagged.
            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(n.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                            break;
                        case "MutablePackageDirectory":
                            var ws89 = new MutablePackageDirectory(n);
                            if (ws89.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                break;
                            }
                            // Each valid child overwrites the slot, so with two valid
                            // MutablePackageDirectory children only the second is kept.
                            this.MutablePackageDirectory = ws89;
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            // VerifyRequirements always succeeds, so an element with no directory is not flagged
            // by this check.
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
