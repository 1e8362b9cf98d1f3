using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop10
{
    /// <summary>
    /// Holds the SupportedProtocol children of one SupportedProtocols element, along with any XML
    /// comments found among them.
    /// </summary>
    public class SupportedProtocols
    {
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public List<SupportedProtocol> SupportedProtocolList { get; set; } = new List<SupportedProtocol>();


        // *** Constructor ***
        public SupportedProtocols(XmlNode node)
        {
            // Setup initial values...
            Clear();
            if (node != null)
            {
                // Read in node data...
                ReadInXmlNodeData(node);
            }
            return;
        }


        // *** Methods ***
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            SupportedProtocolList.Clear();
        }
        public SupportedProtocols DeepClone()
        {
            // Create a instance of the current object to clone (this)...
            SupportedProtocols theClone = new SupportedProtocols(null);
            // Clone the lists and all objects in the lists...
            foreach (SupportedProtocol v in SupportedProtocolList)
            {
                theClone.SupportedProtocolList.Add(v.DeepClone());
            }
            // Return the clone...
            return theClone;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nsDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsDef == null)
            {
                NameSpaceDefinitions.AddToList("desktop10", DeclareNameSpace.uri);
                nsDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode xmlnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsDef.Key, "SupportedProtocols", nsDef.Value);
            if (XmlCommentList != null)
            {
                foreach (string s in XmlCommentList)
                {
                    XmlComment xmlcomment = WriteManifestDoc.CreateComment(s);
                    xmlnode.AppendChild(xmlcomment);
                }
            }
            foreach (SupportedProtocol p in SupportedProtocolList)
            {
                XmlNode xmlnode_child = p.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                xmlnode.AppendChild(xmlnode_child);
            }
            return xmlnode;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            // This element has no attributes of its own; only children are read.
            foreach (XmlNode nc in node.ChildNodes)
            {
                // Use an try...catch to help debug code if it trys to write to a readonly location...
                try
                {
                    // Figure out what Element its manipulating...
                    switch (GeneralTypes.Statics.Trim_NS(nc.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(nc.InnerText));
                            break;
                        case "SupportedProtocol":
                            var supportedprotocol = new SupportedProtocol(nc);
                            if (supportedprotocol.IsBadEntry)
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nc.Name, nc.InnerXml);
                            }
                            else
                            {
                                SupportedProtocolList.Add(supportedprotocol);
                            }
                            break;
                        default:
                            // Weird Node!!! Flag that this node has an error...
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nc.Name);
                            break;
                    }
                }
                catch (Exception exp)
                {
                    // Flag that this node has an error...
                    IsBadEntry = true;
                    // Dump event to event viewer log...
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exp, node.Name);
                }
            }
            // Verify nesssisary requirements are met...
            if (!VerifyRequirements())
            {
                // Flag that this node has an error...
                IsBadEntry = true;
                // Dump event to event viewer log...
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
            return;
        }
        /// <summary>
        /// There can be at most 10000 protocols, and every kept item must pass its own check again.
        /// An empty list passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (SupportedProtocolList.Count > 10000)
            {
                return false;
            }
            foreach (SupportedProtocol item in SupportedProtocolList)
            {
                if (!item.VerifyRequirements())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
