/*
 * Models the cloudfiles CustomStateHandler element: a single Clsid attribute plus any XML comments
 * it contains. Construction clears the object and then parses a non-null node. The Clsid setter
 * accepts only text that passes Validate_GUID_String and otherwise keeps the old value without
 * error; reading detects a rejected value by comparing the stored value with the source text.
 * IsBadEntry gathers unknown attributes, rejected or missing Clsid values and exceptions, and each
 * is logged through RepackageMsix. CreateNode rebuilds the element in another document under the
 * cloudfiles namespace, adding that namespace to the shared NameSpaces list on first use.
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
    public class CustomStateHandler
    {
        public bool IsBadEntry;
        string _Clsid;
        /// <summary>
        /// Null is stored unchecked so the value can be reset. Any other string must pass GUID
        /// validation, or the assignment is silently ignored and the previous value remains.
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

        public CustomStateHandler(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }//Constructor

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            // Null goes through the setter without validation.
            Clsid = null; ;
        }//Clear

        public CustomStateHandler DeepClone()
        {
            // Parsing is skipped for a null node. The copied value passes the setter's validation
            // again because it was stored through that same check, and String.Clone hands back the
            // same immutable string.
            var clone = new CustomStateHandler(null);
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
                , ns.Key, "CustomStateHandler", ns.Value);

            // The attribute is only written when a Clsid is present; a cleared instance produces a
            // bare element.
            if (Clsid != null)
            {
                // No namespace URI is given, so the attribute carries no prefix.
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
                            // If validation rejects the text, Clsid keeps its earlier value,
                            // normally null, and the comparison below fails. For example, text
                            // that is not a GUID gives Equals(null), which is false, and the
                            // attribute is logged as a bad value.
                            Clsid = attribute.Value;
                            if (!attribute.Value.Equals(Clsid))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }//if
                            break;
                        // Only Clsid is recognised; any other attribute is logged and flags the
                        // entry.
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
                        // Unknown child elements are logged only and do not set IsBadEntry.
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

            // Checked last, so a rejected Clsid, still null here, is reported a second time as a
            // missing requirement.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name
                   , "Missing Requirements.", node.InnerText);
            }//if
        }//ReadInXmlNodeData

        private bool VerifyRequirements()
        {
            // The handler is incomplete without a Clsid.
            if (Clsid == null)
                return false;
            return true;
        }//VerifyRequirements
    }//Class
}//Namespace
