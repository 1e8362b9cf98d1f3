/*
 * Models one restricted-capability Capability element. The constructor clears the object and, when
 * given a node, reads its Name attribute and comment children. It sets IsBadEntry and logs an
 * event for each value, attribute or child it cannot accept. CreateNode builds the element back in
 * the rescap namespace with Name and the kept comments. The Name setter is the only value filter,
 * and the reader detects a refusal by comparing the stored value with the attribute text.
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
    /// Holds the restricted-capabilities namespace URI and prefix; the Rescap writers register this
    /// URI under "rescap" when the output manifest does not yet declare it.
    /// </summary>
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities";
        /// <summary>
        /// Static fields initialise in textual order, so uri is already set here; URI is a one-time
        /// upper-cased copy and does not follow later changes to uri.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "rescap";
    }

    /// <summary>
    /// TYPE: XSD COMPLEX TYPE
    /// </summary>
    public class Capability
    {
        //XSD ATTIBUTES - ALPHABETIC ORDER - ALL MANDATORY
        //  Name

        public bool IsBadEntry;

        // REQUIRED 1
        //  Name
        private string _Name = null;
        public string Name
        {
            get { return _Name; }
            // Null always clears the name; a non-null value is stored only if the
            // restricted-capability validator accepts it, otherwise the previous value silently
            // stays, so callers must read Name back to see whether the assignment took.
            set
            {
                if ((value == null) ||
                    GeneralTypes.Statics.Validate_Capability_Windows_Restricted_Party_String(value))
                {
                    _Name = value;
                }
            }
        }

        // OPTIONAL MULTIPLE 0 - many 
        //  comment
        //string
        public List<string> XmlCommentList { get; set; } = new List<string>();

        //CONSTRUCTORS
        public Capability(XmlNode node)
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
            this.Name = null;
            return;
        }

        //METHODS -
        public Capability DeepClone()
        {
            //memberwise clone does not work correctly
            //this returns a Capability
            Capability newObject = new Capability(null);

            //Name
            if (this._Name != null) { newObject.Name = (string)this._Name.Clone(); }

            // The clone gets only Name, passed through the setter again; its comment list is empty
            // and IsBadEntry false, as the constructor left them.
            return newObject;
        }

        // \Package\Extensions\Extension
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Prefix and URI come from the shared NameSpaces registry; a missing rescap URI is
            // added under "rescap" and looked up again, so this element and every later one use
            // the registry's own entry.
            NameSpace rescap_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (rescap_NameSpace == null)
            {
                NameSpaceDefinitions.AddToList("rescap", DeclareNameSpace.uri);
                rescap_NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode createdNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, rescap_NameSpace.Key, "Capability", rescap_NameSpace.Value);

            //must add attributes before elements

            //  Name
            if ((this.Name != null) && (this.Name.Length > 0))
            {
                // A null or empty Name writes no attribute, so a written element can lack Name
                // even though the reader requires it.
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Name");
                attribute.Value = this.Name;
                createdNode.Attributes.Append(attribute);
            }

            //now elements

            //
            // COMMENTS
            //
            if (this.XmlCommentList != null)
            {
                foreach (var value in this.XmlCommentList)
                {
                    XmlComment xmlComment = WriteManifestDoc.CreateComment(value);
                    createdNode.AppendChild(xmlComment);
                }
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
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        //XSD ATTIBUTES - ALPHABETIC ORDER - ALL MANDATORY
                        //  Name

                        case "Name":
                            this.Name = attribute.Value;
                            // After a refusal Name is still null from Clear, so Equals fails and a
                            // BadValue event is logged; VerifyRequirements then reports the same
                            // missing Name, so one refused Name="X" yields two events and
                            // IsBadEntry true.
                            if (!attribute.Value.Equals(this.Name))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        //
                        //NOT DEFINED
                        //
                        default:
                            // Any attribute whose Trim_NS result is not "Name" marks the entry
                            // bad; the loop then continues with the next attribute.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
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
                        // Comments are kept through FormatComment so CreateNode can write them
                        // back; every other child, text nodes included, falls to the default
                        // branch and marks the entry bad.
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
                            break;

                        //NOT DEFINED
                        default:
                            this.IsBadEntry = true;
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
            if (this.Name == null) { return false; }

            return true;
        }
    } //end of class
} //end of namespace
