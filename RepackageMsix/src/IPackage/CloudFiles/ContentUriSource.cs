/*
 * Models the cloudfiles ContentUriSource element, whose only data is a Clsid attribute, together
 * with any XML comments inside it. The constructor clears the object and parses a non-null node.
 * The Clsid setter checks the text as a GUID and silently keeps the old value on failure; the
 * parser detects this by comparing the stored value with the attribute text. Unknown attributes,
 * rejected values, exceptions and a missing Clsid each set IsBadEntry and are logged through
 * RepackageMsix. CreateNode writes the element into a target document under the cloudfiles
 * namespace, registering that namespace in the shared NameSpaces list if it is not there yet.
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
    public class ContentUriSource
    {
        public bool IsBadEntry;
        string _Clsid;
        /// <summary>
        /// Null is always accepted so that Clear can reset the value. A non-null string is stored
        /// only if Validate_GUID_String accepts it; otherwise the previous value stays and no error
        /// is raised.
        /// </summary>
        public string Clsid
        {
            get => _Clsid;
            set
            {
                if (value == null)
                {
                    _Clsid = value;
                    return;
                }

                if (!value.Validate_GUID_String())
                {
                    return;
                }//if

                _Clsid = value;
            }//set
        }//Clsid

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public ContentUriSource(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }//Constructor

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            // Assigning through the setter is fine here because null skips validation.
            Clsid = null; ;
        }//Clear

        public ContentUriSource DeepClone()
        {
            // Starts from a cleared instance. The value goes back through the setter, and since it
            // already passed validation once it passes again. String.Clone returns the same
            // instance, which does no harm because strings are immutable.
            var clone = new ContentUriSource(null);
            if (_Clsid != null)
                clone.Clsid = (string)_Clsid.Clone();
            return clone;
        }//DeepClone

        public XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc
            , NameSpaces NameSpaceDefinitions)
        {
            var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }//if

            var Element_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element
                , ns.Key, "ContentUriSource", ns.Value);

            // A null Clsid leaves the attribute out, so an instance built from a null node writes
            // an empty element.
            if (Clsid != null)
            {
                // Created without a namespace URI, so the attribute is written unprefixed.
                XmlAttribute Attribute = WriteManifestDoc.CreateAttribute("Clsid");
                Attribute.Value = Clsid;
                Element_Node.Attributes.Append(Attribute);
            }//if

            if (XmlCommentList != null)
                foreach (var comment in XmlCommentList)
                {
                    var xmlComment = WriteManifestDoc.CreateComment(comment);
                    Element_Node.AppendChild(xmlComment);
                }//foreach

            return Element_Node;
        }//CreateNode

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "Clsid":
                            // A rejected value leaves Clsid unchanged, which is null on a fresh
                            // object, so the equality test below fails. For example, text that is
                            // not a GUID leaves Clsid null, and Equals(null) is false, so the
                            // attribute is logged as a bad value.
                            Clsid = attribute.Value;
                            if (!attribute.Value.Equals(Clsid))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }//if
                            break;
                        // Any attribute other than Clsid is reported and marks the entry bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name
                                , attribute.Value, node.Name);
                            break;
                    }//switch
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
                        // This element has no child elements of its own; any found are logged and
                        // skipped without marking the entry bad.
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

            // A missing or rejected Clsid is still null at this point, so the entry is also
            // reported for missing requirements.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name
                   , "Missing Requirements.", node.InnerText);
            }//if
        }//ReadInXmlNodeData

        private bool VerifyRequirements()
        {
            // Clsid is the only required value.
            if (Clsid == null)
                return false;
            return true;
        }//VerifyRequirements
    }//Class
}//Namespace
