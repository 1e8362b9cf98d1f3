/*
 * Keeps the cloudfiles DesktopIconOverlayHandlers element as a list of DesktopIconOverlayHandler
 * children together with its XML comments. The constructor clears the object and parses a non-null
 * node, creating a handler from each matching child and keeping only handlers that do not report
 * themselves bad. Every problem sets IsBadEntry and is logged through RepackageMsix, so a caller
 * can test one flag after construction. CreateNode makes sure the cloudfiles namespace is
 * registered in the shared NameSpaces list, creates the element in the target document and appends
 * the node each handler builds, followed by the stored comments.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using System.Xml.Schema;

namespace RepackageMsix.IPackage.CloudFiles
{
    public class DesktopIconOverlayHandlers
    {
        /// <summary>
        /// Raised by any reading problem in this element or a rejected child; only Clear resets it.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<DesktopIconOverlayHandler> DesktopIconOverlayHandlerList { get; set; } = new List<DesktopIconOverlayHandler>();

        public DesktopIconOverlayHandlers(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }//Constructor

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            // A new list replaces the old one, so references to the previous list still hold their
            // items.
            DesktopIconOverlayHandlerList = new List<DesktopIconOverlayHandler>();
        }//Clear

        public DesktopIconOverlayHandlers DeepClone()
        {
            // Built with no node, so the clone starts cleared and then receives an independent
            // copy of each handler.
            var clone = new DesktopIconOverlayHandlers(null);
            foreach (var item in DesktopIconOverlayHandlerList)
                clone.DesktopIconOverlayHandlerList.Add(item.DeepClone());
            return clone;
        }//DeepClone

        public XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc
            , NameSpaces NameSpaceDefinitions)
        {
            // If the cloudfiles URI is not yet declared, it is added under the cloudfiles prefix
            // and fetched again so the element can be created with it.
            var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }//if

            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }//if

            // Key is used as the prefix and Value as the namespace URI, per the
            // XmlDocument.CreateNode(type, prefix, name, namespaceURI) overload.
            var Element_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element
                , ns.Key, "DesktopIconOverlayHandlers", ns.Value);
            foreach (var item in DesktopIconOverlayHandlerList)
            {
                var ChildNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Element_Node.AppendChild(ChildNode);
            }//foreach

            // Comments go after every handler element, so their original position among the
            // handlers is not kept.
            if (XmlCommentList != null)
                foreach (var comment in XmlCommentList)
                {
                    XmlComment xmlComment = WriteManifestDoc.CreateComment(comment);
                    Element_Node.AppendChild(xmlComment);
                }//foreach

            return Element_Node;
        }//CreateNode

        private void ReadInXmlNodeData(XmlNode node)
        {
            // This element takes no attributes: each attribute is logged as unknown and flags the
            // entry.
            foreach (System.Xml.XmlAttribute attribute in node.Attributes)
                try
                {
                    string value_trim = attribute.Name.Trim_NS();
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name
                        , attribute.Value, node.Name);
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }//try

            foreach (XmlNode Child_Node in node.ChildNodes)
                try
                {
                    switch (Child_Node.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(Child_Node.InnerText.FormatComment());
                            break;
                        case "DesktopIconOverlayHandler":
                            var desktopIconOverlayHandler = new DesktopIconOverlayHandler(Child_Node);
                            // A handler that reports itself bad, for example one whose Clsid is
                            // missing or not a GUID, is logged with its inner XML and not added.
                            if (desktopIconOverlayHandler.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name
                                    , Child_Node.Name, Child_Node.InnerXml);
                            }
                            else
                                if (DesktopIconOverlayHandlerList.Count < 10000)
                                DesktopIconOverlayHandlerList.Add(desktopIconOverlayHandler);
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name
                                    , Child_Node.Name, "Too many entries");
                            }//if
                            break;
                        // Unknown children are logged without marking the entry bad.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Child_Node.Name);
                            break;
                    }//switch
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }//try

            // Checked after all children, so it sees the final count.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name
                   , "Missing Requirements.", node.InnerText);
            }//if
        }//ReadInXmlNodeData

        private bool VerifyRequirements()
        {
            // An empty list is accepted; only more than 10000 handlers fails, a count the reading
            // cap prevents reading alone from producing.
            if (DesktopIconOverlayHandlerList.Count > 10000)
                return false;
            return true;
        }//VerifyRequirements
    }//Class
}//Namespace
