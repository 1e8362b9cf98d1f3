/*
 * Collects the ClassicAppCompatKey children of a ClassicAppCompatKeys element. The reader builds a
 * ClassicAppCompatKey from each such child and keeps it only when its IsBadEntry is false, up to
 * 10000 entries. It flags this object for refused keys, excess keys, any attribute and exceptions.
 * CreateNode writes the fixed-name container in the rescap4 namespace with one ClassicAppCompatKey
 * child per kept entry.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;

using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;


namespace RepackageMsix.IPackage.Rescap4
{
    /// <summary>
    /// TYPE: XSD COMPLEX TYPE
    /// </summary>
    public class ClassicAppCompatKeys
    {
        //XSD ATTIBUTES - NONE

        //fyi
        //XSD AppxManifest_Restricted_v4.96.0.xsd
        //error with "ut:any_namespace_other_element"
        //EXCERPTED FROM XSD
        //<xs:complexType name="ut:any_namespace_other_element">
        //  <xs:sequence>
        //    <xs:any maxOccurs="unbounded" minOccurs="0" namespace="##other" />
        //  </xs:sequence>
        //  <xs:anyAttribute namespace="##other" />
        //</xs:complexType>

        public bool IsBadEntry;

        // OPTIONAL MULTIPLE 0 - many 
        //  comment
        //string
        public List<string> XmlCommentList { get; set; } = new List<string>();

        // OPTIONAL MULTIPLE 0 - many 
        //  classicAppCompatKey
        //ClassicAppCompatKey
        public List<ClassicAppCompatKey> ClassicAppCompatKeyList { get; set; } = new List<ClassicAppCompatKey>();

        //CONSTRUCTORS
        public ClassicAppCompatKeys(XmlNode node)
        {
            // Clear runs before reading so both lists are empty and IsBadEntry false.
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
            ClassicAppCompatKeyList.Clear();
            return;
        }

        //METHODS -
        public ClassicAppCompatKeys DeepClone()
        {
            //memberwise clone does not work correctly
            //this returns a ClassicAppCompatKeys
            ClassicAppCompatKeys newObject = new ClassicAppCompatKeys(null);

            //ClassicAppCompatKeyList
            foreach (var value in this.ClassicAppCompatKeyList)
            {
                // Each key is copied through its own DeepClone, so the two containers share no key
                // objects.
                newObject.ClassicAppCompatKeyList.Add(value.DeepClone());
            }

            return newObject;
        }

        // \Package\Extensions\Extension
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the "rescap4" prefix for the URI when the registry lacks it; the child
            // keys then find the same entry instead of adding it again.
            NameSpace rescap4_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (rescap4_NameSpace == null)
            {
                NameSpaceDefinitions.AddToList("rescap4", DeclareNameSpace.uri);
                rescap4_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode createdNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, rescap4_NameSpace.Key, "ClassicAppCompatKeys", rescap4_NameSpace.Value);

            //must add attributes before elements

            foreach (var value in this.ClassicAppCompatKeyList)
            {
                // Children are written in list order, each named "ClassicAppCompatKey".
                XmlNode acay_node = value.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ClassicAppCompatKey");
                createdNode.AppendChild(acay_node);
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
                    // No attributes are defined, so the Trim_NS result is unused and every
                    // attribute marks the container bad.
                    GeneralTypes.Statics.Trim_NS(attribute.Name);
                    //XSD ATTIBUTES - NONE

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
                        //SPECIAL
                        case "ClassicAppCompatKey":
                            // A flagged key is dropped without a log here, since the key logged
                            // its own problem while reading; only the container's IsBadEntry is
                            // set. Example: 10003 valid keys keep the first 10000 and log "Too
                            // many entries" three times.
                            ClassicAppCompatKey acay = new ClassicAppCompatKey(subNode);
                            if (acay.IsBadEntry)
                            {
                                IsBadEntry = true;
                            }
                            else
                            {
                                if (this.ClassicAppCompatKeyList.Count < 10000)
                                {
                                    this.ClassicAppCompatKeyList.Add(acay);
                                }
                                else
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, "Too many entries");
                                }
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
            // The reader stops adding at 10000 and an empty list is allowed, so after reading this
            // returns true and no Missing Requirements event comes from this class.
            if (this.ClassicAppCompatKeyList.Count > 10000) { return false; }
            return true;
        }
    } //end of class
} //end of namespace
