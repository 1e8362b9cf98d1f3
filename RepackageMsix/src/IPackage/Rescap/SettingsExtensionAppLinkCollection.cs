/*
 * Reads and writes a link collection element that must hold one to five Link children, each parsed
 * into a SettingsExtensionAppLink. Reading logs unknown attributes and elements, drops Links past
 * the fifth, and flags the collection as bad when it ends with none. Writing emits the collection
 * element in the rescap namespace with one Link child per list entry, in list order.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;

using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;


namespace RepackageMsix.IPackage.Rescap
{
    /// <summary>
    /// TYPE: XSD COMPLEX TYPE
    /// </summary>
    public class SettingsExtensionAppLinkCollection
    {
        //XSD ATTIBUTES - NONE

        public bool IsBadEntry;

        // REQUIRED 1-5 
        //  link
        //SettingsExtension_AppLink
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Filled by the reader and by DeepClone; CreateNode writes its entries in list order.
        /// </summary>
        public List<SettingsExtensionAppLink> LinkList { get; set; } = new List<SettingsExtensionAppLink>();

        //CONSTRUCTORS
        public SettingsExtensionAppLinkCollection(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            LinkList.Clear();
            return;
        }

        //METHODS -
        public SettingsExtensionAppLinkCollection DeepClone()
        {
            //memberwise clone does not work correctly
            //this returns a SettingsExtensionAppLinkCollection
            SettingsExtensionAppLinkCollection newObject = new SettingsExtensionAppLinkCollection(null);

            //LinkList
            foreach (var value in this.LinkList)
            {
                // Each link is copied through its own DeepClone, so the new list holds separate
                // objects rather than references to this collection's links.
                newObject.LinkList.Add(value.DeepClone());
            }

            return newObject;
        }

        // \Package\Extensions\Extension
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace rescap_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (rescap_NameSpace == null)
            {
                NameSpaceDefinitions.AddToList("rescap", DeclareNameSpace.uri);
                rescap_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // NodeName is the caller's choice of local name for the collection; the children are
            // always written as "Link".
            XmlNode createdNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, rescap_NameSpace.Key, NodeName, rescap_NameSpace.Value);

            //must add attributes before elements

            //attributes - NONE

            foreach (var value in this.LinkList)
            {
                XmlNode link_node = value.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Link");
                createdNode.AppendChild(link_node);
            }

            return createdNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            //
            //process ATTRIBUTES
            //
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // The Trim_NS result is discarded: this type declares no attributes, so every
                    // attribute, whatever its name, sets IsBadEntry and is logged as unknown.
                    GeneralTypes.Statics.Trim_NS(attribute.Name);
                    //attributes - NONE
                    //
                    //NOT DEFINED
                    //
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //
            // process SUB NODES - ELEMENTS
            //
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(subNode.Name))
                    {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
                            break;

                        case "Link":
                            // A Link is kept even if its own IsBadEntry is set; only the count
                            // decides. Example: seven Link children give five entries and two "Too
                            // many entries" events, each setting IsBadEntry.
                            SettingsExtensionAppLink link = new SettingsExtensionAppLink(subNode);
                            if (this.LinkList.Count < 5)
                            {
                                this.LinkList.Add(link);
                            }
                            else
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, "Too many entries");
                            }
                            break;

                        //
                        //NOT DEFINED
                        //
                        default:
                            // Unknown children are logged here but do not set IsBadEntry, unlike
                            // unknown attributes.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //now do test for all REQUIREMENTS
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            // Because the reader stops adding at five, after reading only the empty case fails; a
            // collection with no Link children is logged as Missing Requirements and flagged bad.
            if ((this.LinkList.Count == 0) || (this.LinkList.Count > 5)) { return false; }

            return true;
        }
    } //end of class
} //end of namespace
