/*
 * Holds a com4 element that references an out-of-process class by Id, optionally with
 * EnableOleDefaultHandler, parsed from manifest XML and written back to it. Validating setters
 * keep the old value on bad input, and parsing compares stored values with the raw attribute text
 * to set IsBadEntry. CreateNode takes the element name from its caller, so one type can be written
 * under different element names. HasClsidReference lets callers match a reference against a CLSID.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com4
{
    public class OutProcessClassReference
    {
        /// <summary>
        /// Becomes true when an attribute is rejected, unknown or throws while parsing, or when a
        /// child throws; Clear resets it.
        /// </summary>
        public bool                         IsBadEntry      = false;

        private string                      _Id;
        public string                       Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Null clears the field; a non-GUID string is ignored, leaving the prior value.
                if ((value == null) || (GeneralTypes.Statics.Validate_GUID_String(value) == true))
                {
                    _Id = value;
                }
            }
        }
        private string                      _EnableOleDefaultHandler;
        public string                       EnableOleDefaultHandler
        {
            get
            {
                return _EnableOleDefaultHandler;
            }
            set
            {
                if (value != null)
                {
                    try
                    {
                        // Stored only when Convert_To_Boolean yields a non-null result. The raw
                        // text is kept so output matches input, and a conversion exception leaves
                        // the previous value.
                        if (GeneralTypes.Statics.Convert_To_Boolean(value) != null)
                        {
                            _EnableOleDefaultHandler = value;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    _EnableOleDefaultHandler = null;
                }
            }
        }
        public List<string>                 XmlCommentList  { get; set; } = new List<string>();

        public                              OutProcessClassReference(XmlNode node)
        {
            // Clear runs first, so a null node, as DeepClone passes, yields an empty instance.
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        public void                         Clear           ()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Id                      = null;
            EnableOleDefaultHandler = null;
        }
        public OutProcessClassReference     DeepClone       ()
        {
            OutProcessClassReference   clone   = new OutProcessClassReference(null);
            // Copies go through the setters; comments and IsBadEntry are not carried into the
            // clone.
            if (Id                      != null) clone.Id                       = (string)_Id.Clone();
            if (EnableOleDefaultHandler != null) clone.EnableOleDefaultHandler  = (string)EnableOleDefaultHandler.Clone();
            return clone;
        }
        public XmlNode                      CreateNode      (XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace   NS          = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The element name comes from NodeName, under whatever prefix the shared definitions
            // map to the com4 URI; "com4" is added when the URI is not yet registered.
            XmlNode     baseNode    = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, NodeName, NS.Value);
            // Only non-null values are written, as unqualified attributes, followed by any stored
            // comments as child nodes.
            if (Id != null)
            {
                XmlAttribute    attribute   = WriteManifestDoc.CreateAttribute("Id");
                attribute.Value = Id;
                baseNode.Attributes.Append(attribute);
            }
            if (EnableOleDefaultHandler != null)
            {
                XmlAttribute    attribute   = WriteManifestDoc.CreateAttribute("EnableOleDefaultHandler");
                attribute.Value = EnableOleDefaultHandler;
                baseNode.Attributes.Append(attribute);
            }
            if (XmlCommentList != null)
            {
                foreach (var cmtStr in XmlCommentList)
                {
                    XmlComment  comment = WriteManifestDoc.CreateComment(cmtStr);
                    baseNode.AppendChild(comment);
                }
            }
            return baseNode;
        }
        public bool                         HasClsidReference(string clsid)
        {
            // Compares case-insensitively by lowercasing both strings, so "{ABC}" matches "{abc}".
            // Braces are not stripped, so "ABC" does not match "{ABC}".
            if (Id.ToLower().Equals(clsid.ToLower()))
            {
                return true;
            }
            return false;
        }
        private void                        ReadInXmlNodeData               (XmlNode node)
        {
            foreach (XmlAttribute NodeAttribute in node.Attributes)
            {
                try
                {
                    string  nodeAttributeName   = GeneralTypes.Statics.Trim_NS(NodeAttribute.Name);
                    switch (nodeAttributeName)
                    {
                        case "Id":
                            // A rejected GUID leaves Id null, so the comparison below fails and
                            // the raw value is logged.
                            Id = NodeAttribute.Value;
                            if (NodeAttribute.Value.Equals(Id) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NodeAttribute.Name, NodeAttribute.Value);
                            }
                            break;
                        case "EnableOleDefaultHandler":
                            EnableOleDefaultHandler = NodeAttribute.Value;
                            if (NodeAttribute.Value.Equals(EnableOleDefaultHandler) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NodeAttribute.Name, NodeAttribute.Value);
                            }
                            break;
                        // Only Id and EnableOleDefaultHandler are recognized; any other attribute
                        // marks the entry bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(NodeAttribute.Name, NodeAttribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode SubNode in node.ChildNodes)
            {
                try
                {
                    string  NodeName    = GeneralTypes.Statics.Trim_NS(SubNode.Name);
                    switch (NodeName)
                    {
                        case "#comment":
                            // Comments are formatted and kept for CreateNode; other child elements
                            // are logged without marking the entry bad.
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(SubNode.InnerText));
                            break;
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, SubNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // VerifyRequirements here always returns true, so this branch is never taken and an
            // element without Id is accepted.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool                        VerifyRequirements()
        {
            return true;
        }
    }
}
