/*
 * Holds the cloudfiles CloudFilesContextMenus element as a list of Verb children plus the XML
 * comments found inside it. The constructor clears state and then parses a non-null node, so
 * passing null gives an empty instance that is not marked bad. Parsing builds a Verb from each
 * Verb child and keeps only verbs that do not report themselves bad. Every problem found while
 * reading sets IsBadEntry and is sent to a RepackageMsix event-log helper. CreateNode makes sure
 * the cloudfiles namespace is in the shared NameSpaces list, then builds the element in the target
 * document and asks each Verb to build its own node.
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
    public class CloudFilesContextMenus
    {
        /// <summary>
        /// Set by any reading problem; only Clear sets it back to false.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<Verb> VerbList { get; set; } = new List<Verb>();

        public CloudFilesContextMenus(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }//Constructor

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            // The verb list is replaced rather than emptied, so a list obtained earlier from the
            // property keeps its items.
            VerbList = new List<Verb>();
        }//Clear

        public CloudFilesContextMenus DeepClone()
        {
            // The null node skips parsing, so the clone starts from the cleared state and then
            // receives an independent copy of each verb.
            var clone = new CloudFilesContextMenus(null);
            foreach (var item in VerbList)
                clone.VerbList.Add(item.DeepClone());
            return clone;
        }//DeepClone

        public XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc
            , NameSpaces NameSpaceDefinitions)
        {
            // A null result means the cloudfiles URI is not declared yet, so it is added under the
            // cloudfiles prefix and looked up again; later elements then reuse that entry.
            var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }//if

            // Key goes in as the prefix and Value as the namespace URI, following the
            // XmlDocument.CreateNode(type, prefix, name, namespaceURI) overload.
            var Element_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element
                , ns.Key, "CloudFilesContextMenus", ns.Value);
            foreach (var item in VerbList)
            {
                var ChildNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Element_Node.AppendChild(ChildNode);
            }//foreach

            // Comments are appended after all Verb elements, so on output they follow the verbs
            // wherever they stood in the source.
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
            // This element takes no attributes, so every attribute, whatever its name, is logged
            // as unknown and marks the entry bad.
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
                        case "Verb":
                            var verb = new Verb(Child_Node);
                            // A verb that reports its own problems is dropped, and its inner XML
                            // is logged.
                            if (verb.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name
                                    , Child_Node.Name, Child_Node.InnerXml);
                            }
                            else
                                if (VerbList.Count < 10000)
                                VerbList.Add(verb);
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name
                                    , Child_Node.Name, "Too many entries");
                            }//if
                            break;
                        // Unknown child elements are logged but, unlike unknown attributes, do not
                        // mark the entry bad.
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

            // Runs after all children are read, so the check sees the final list.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name
                   , "Missing Requirements.", node.InnerText);
            }//if
        }//ReadInXmlNodeData

        /// <summary>
        /// An empty list passes; only a count above 10000 fails, which the cap in the reading loop
        /// prevents reading alone from reaching.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (VerbList.Count > 10000)
                return false;
            return true;
        }//VerifyRequirements
    }//Class
}//Namespace
