/*
 * Represents a cloudfiles Verb element with an Id and a Clsid attribute and any XML comments it
 * contains. Each attribute has a validating setter that accepts null unchecked and silently
 * ignores text that fails its validator. The reader detects a rejected value by comparing the
 * stored property with the attribute text. The constructor clears the object and then parses a
 * non-null node; problems set IsBadEntry, which CloudFilesContextMenus checks before keeping the
 * verb, and each is logged through RepackageMsix. CreateNode writes the element under the
 * cloudfiles namespace, adding only the attributes that are set and then the comments.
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
    public class Verb
    {
        public bool IsBadEntry;
        string _Id;
        /// <summary>
        /// Null is stored as is so Clear can reset it. Other values must pass
        /// Validate_FileTypeAssociationSupportedVerbId_String, or the assignment is ignored and the
        /// old Id stays.
        /// </summary>
        public string Id
        {
            get => _Id;
            set
            {
                if (value == null)
                {
                    _Id = value;
                    return;
                }

                if (!value.Validate_FileTypeAssociationSupportedVerbId_String())
                {
                    return;
                }//if

                _Id = value;
            }//set
        }//Id

        string _Clsid;
        /// <summary>
        /// Same pattern as Id but validated as GUID text: null always succeeds, and a failing
        /// string leaves the previous value in place.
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

        public Verb(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }//Constructor

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            // Both resets go through setters, which accept null without validation.
            Id = null;
            Clsid = null; ;
        }//Clear

        public Verb DeepClone()
        {
            // No node is passed, so nothing is parsed. Each value is set again through its setter
            // and passes, since it was already validated on the way in; String.Clone returns the
            // same immutable string.
            var clone = new Verb(null);
            if (_Id != null)
                clone.Id = (string)_Id.Clone();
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
                , ns.Key, "Verb", ns.Value);

            // Each attribute is written only when its value is present, so a verb with neither
            // value yields a bare Verb element.
            if (Id != null)
            {
                // Attributes are created without a namespace URI and appear unprefixed.
                XmlAttribute Attribute = WriteManifestDoc.CreateAttribute("Id");
                Attribute.Value = Id;
                Element_Node.Attributes.Append(Attribute);
            }//if

            if (Clsid != null)
            {
                XmlAttribute Attribute = WriteManifestDoc.CreateAttribute("Clsid");
                Attribute.Value = Clsid;
                Element_Node.Attributes.Append(Attribute);
            }//if

            // Comments are appended after the attributes and are the element's only children.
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
                        case "Id":
                            // If the validator rejects the text, Id keeps its earlier value, null
                            // on a new object. For example, rejected text leaves Id null,
                            // Equals(null) is false, and the attribute is logged as a bad value.
                            Id = attribute.Value;
                            if (!attribute.Value.Equals(Id))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }//if
                            break;
                        // Same rejection check as Id, using GUID validation.
                        case "Clsid":
                            Clsid = attribute.Value;
                            if (!attribute.Value.Equals(Clsid))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }//if
                            break;
                        // Any attribute name other than Id or Clsid flags the verb as bad.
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
                        // Child elements are not expected; they are logged but do not flag the
                        // verb.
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

            // VerifyRequirements always returns true, so this branch is never taken and a verb
            // missing Id or Clsid is not flagged here.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name
                   , "Missing Requirements.", node.InnerText);
            }//if
        }//ReadInXmlNodeData

        private bool VerifyRequirements()
        {
            // Neither Id nor Clsid is required, so a Verb with no attributes passes.
            return true;
        }//VerifyRequirements
    }//Class
}//Namespace
