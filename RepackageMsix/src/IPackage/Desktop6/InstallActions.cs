/*
 * Models a desktop6 InstallActions element that holds up to 100 InstallAction children and the XML
 * comments inside it. Parsing builds each InstallAction from its child node and keeps only those
 * that did not flag themselves. It sets IsBadEntry and logs an event for every attribute, unknown
 * child, rejected child, overflow or caught exception. CreateNode writes each kept action and then
 * each comment under an InstallActions element in the desktop6 namespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Desktop6
{
    public class InstallActions
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Holds only actions that parsed without a flag, in input order.
        /// </summary>
        public List<InstallAction> InstallActionsList { get; set; } = new List<InstallAction>();
        public InstallActions(XmlNode node)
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
            InstallActionsList.Clear();
        }

        /// <summary>
        /// Each action is deep-cloned into a fresh instance that starts from a null node.
        /// </summary>
        public InstallActions DeepClone()
        {
            var clone = new InstallActions(null);
            foreach (var i in this.InstallActionsList)
                clone.InstallActionsList.Add(i.DeepClone());
            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // If the desktop6 uri is not registered yet, it is added under that prefix and looked
            // up again before the element is created.
            var thisNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNs == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                thisNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var Main = WriteManifestDoc.CreateNode(XmlNodeType.Element, thisNs.Key, "InstallActions", thisNs.Value);
            if (InstallActionsList != null)
            {
                foreach (var i in InstallActionsList)
                {
                    var node2 = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    Main.AppendChild(node2);
                }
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
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // Only a default arm exists, so any attribute at all flags this element.
                    switch (attr.Name)
                    {
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(n.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                            break;
                        case "InstallAction":
                            var ws90 = new InstallAction(n);
                            // A flagged action is logged with its inner XML and skipped; the break
                            // leaves the switch, so the count check below is not reached.
                            if (ws90.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                break;
                            }
                            // The cap is checked before adding. With 100 actions already stored, a
                            // 101st valid action is refused and the entry is flagged with a Too
                            // many entries event; parsing then continues with the next child.
                            if (Enumerable.Count(this.InstallActionsList) < 100)
                                InstallActionsList.Add(ws90);
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", n.Name); }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            // VerifyRequirements returns true in every case, so an InstallActions element with no
            // actions still passes.
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
