/*
 * Models a desktop6 Dependencies element as a list of DependentService children plus the XML
 * comments found inside it. Building it with a node parses that node at once, while building it
 * with null gives an empty object for DeepClone or for manual assembly. Parsing sets IsBadEntry
 * and logs an event for any attribute, unknown child, rejected child or caught exception, then
 * carries on with the next item. CreateNode writes the element back in the desktop6 namespace and
 * registers that namespace first when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Desktop6
{
    public class Dependencies
    {
        /// <summary>
        /// Parsing raises this for any rejected attribute, child or caught exception; the owner
        /// reads it after construction to decide whether to keep this object.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<DependentService> DependentServices { get; set; } = new List<DependentService>();
        public Dependencies(XmlNode node)
        {
            // Resets all state before parsing so both lists start empty.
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
            DependentServices.Clear();
        }

        /// <summary>
        /// Starts from an empty instance built with a null node and adds a DeepClone of each
        /// DependentService, so the clone's services are separate objects.
        /// </summary>
        public Dependencies DeepClone()
        {
            var clone = new Dependencies(null);
            foreach (var i in this.DependentServices)
                clone.DependentServices.Add(i.DeepClone());
            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The namespace is looked up by its uri; if it is absent it is added under the prefix
            // desktop6 and looked up again before the element is created.
            var thisNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNs == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                thisNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var Main = WriteManifestDoc.CreateNode(XmlNodeType.Element, thisNs.Key, "Dependencies", thisNs.Value);
            if (DependentServices != null)
            {
                foreach (var i in DependentServices)
                {
                    var node2 = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    Main.AppendChild(node2);
                }
            }
            // Comments are appended after every service, so on write they follow the child
            // elements wherever they sat in the input.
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
                    // The switch has only a default arm, so every attribute on this element is
                    // treated as unknown and flags the entry.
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
                    // Child names are matched after passing through Trim_NS; comment nodes report
                    // the name #comment.
                    switch (GeneralTypes.Statics.Trim_NS(n.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                            break;
                        case "DependentService":
                            var ws10 = new DependentService(n);
                            // A service that flagged itself is logged with its inner XML and not
                            // added, and this parent is flagged as well.
                            if (ws10.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                break;
                            }
                            DependentServices.Add(ws10);
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, n.Name); }
            }
            // VerifyRequirements accepts every state here, so this final check never adds a flag
            // for this element.
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
