/*
 * Reads and writes a search-terms collection holding up to five Term strings taken from the text
 * of Term children. The reader logs every attribute as unknown, logs other children, drops terms
 * past the fifth and accepts an empty collection. CreateNode writes the collection element plus
 * one Term element per stored string, both in the rescap namespace.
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
    public class SettingsExtensionAppSearchTermsCollection
    {
        //XSD ATTIBUTES - NONE

        public bool IsBadEntry;

        // OPTIONAL 0-5 
        //  term
        //ST_Display_Name
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Terms are plain strings rather than objects, so their text is not validated on the way
        /// in or out.
        /// </summary>
        public List<string> TermList { get; set; } = new List<string>();

        //CONSTRUCTORS
        public SettingsExtensionAppSearchTermsCollection(XmlNode node)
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
            TermList.Clear();
            return;
        }

        //METHODS -
        public SettingsExtensionAppSearchTermsCollection DeepClone()
        {
            //memberwise clone does not work correctly
            //this returns a SettingsExtensionAppSearchTermsCollection
            SettingsExtensionAppSearchTermsCollection newObject = new SettingsExtensionAppSearchTermsCollection(null);

            //TermList
            foreach (var value in this.TermList)
            {
                // Only the terms are copied; XmlCommentList and IsBadEntry stay as the constructor
                // leaves them.
                newObject.TermList.Add((string)value.Clone());
            }

            return newObject;
        }

        // \Package\Extensions\Extension
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            // Looks up the rescap prefix once, registering it under "rescap" when absent, and
            // reuses it for the collection and every Term.
            NameSpace rescap_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (rescap_NameSpace == null)
            {
                NameSpaceDefinitions.AddToList("rescap", DeclareNameSpace.uri);
                rescap_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode createdNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, rescap_NameSpace.Key, NodeName, rescap_NameSpace.Value);

            //must add attributes before elements

            //attributes - NONE

            foreach (var value in this.TermList)
            {
                // Term elements are created in the rescap namespace, so like the parent they carry
                // the rescap prefix.
                XmlNode term_node = WriteManifestDoc.CreateNode(XmlNodeType.Element, rescap_NameSpace.Key, "Term", rescap_NameSpace.Value);
                // Setting InnerText stores the string as a text node, so characters such as < or &
                // are escaped on output and read back unchanged.
                term_node.InnerText = value;
                createdNode.AppendChild(term_node);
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
                    // No attributes are defined, so the Trim_NS result is ignored and every
                    // attribute flags the entry as bad.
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

                        case "Term":
                            // InnerText joins all descendant text, so markup nested inside a Term
                            // is flattened: a Term holding ab followed by an element holding c is
                            // stored as "abc". For the cap, six Term children keep the first five
                            // and log one "Too many entries".
                            string ctext = subNode.InnerText;
                            if (this.TermList.Count < 5)
                            {
                                this.TermList.Add(ctext);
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
                            // Unknown children are logged but leave IsBadEntry unchanged.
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
            // Zero terms is valid and the reader never stores more than five, so after reading
            // this returns true and no Missing Requirements event comes from here.
            if (TermList.Count > 5) { return false; }

            return true;
        }
    } //end of class
} //end of namespace
