/*
 * Holds one com4 OutOfProcessClass manifest element. The constructor clears state and, when given
 * a node, parses its attributes and comment children; CreateNode writes the same data back as a
 * new element. Each property setter validates its input and silently keeps the old value when
 * validation fails. ReadInXmlNodeData detects a rejection by comparing the stored value with the
 * raw attribute text, and then sets IsBadEntry. IsBadEntry accumulates during parsing and is reset
 * only by Clear, so callers read it after construction to decide whether to keep the entry.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com4
{
    public class OutOfProcessClass
    {
        /// <summary>
        /// Set during parsing when an attribute is rejected, unknown or throws, when a child
        /// throws, or when Id is missing; Clear resets it to false.
        /// </summary>
        public bool                                 IsBadEntry              = false;

        private string                              _Id                     = null;
        private string                              _DisplayName            = null;
        private string                              _EnableOleDefaultHandler= null;
        public string                               Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // A null value always clears the field. A non-null value is stored only if it
                // passes the GUID check, otherwise the previous value stays, and ReadInXmlNodeData
                // relies on that to detect bad input.
                if ((value == null) || (GeneralTypes.Statics.Validate_GUID_String(value) == true))
                {
                    _Id = value;
                }
            }
        }
        public string                               DisplayName
        {
            get
            {
                return _DisplayName;
            }
            set
            {
                string  corrected   = value;
                if (corrected != null)
                {
                    // Whitespace-only input becomes null, so "   " clears the name instead of
                    // being validated; any other input is validated and stored in trimmed form.
                    corrected = corrected.Trim();
                    if (corrected.Length == 0)
                    {
                        corrected = null;
                    }
                }
                if ((corrected == null) || (GeneralTypes.Statics.Validate_DisplayName_String(corrected) == true))
                {
                    _DisplayName = corrected;
                }
            }
        }
        public string                               EnableOleDefaultHandler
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
                        // Only values that Convert_To_Boolean turns into a non-null result are
                        // kept. The original text is stored rather than a normalized form, so it
                        // is written back verbatim; a throwing conversion leaves the previous
                        // value.
                        if (GeneralTypes.Statics.Convert_To_Boolean(value) != null)
                        {
                            _EnableOleDefaultHandler = value;
                        }
                    }
                    catch (Exception)
                    {
                        // DO NOTHING
                    }
                }
                else
                {
                    _EnableOleDefaultHandler = null;
                }
            }
        }
        public List<string>                         XmlCommentList          { get; set; } = new List<string>();

        public                                      OutOfProcessClass               (XmlNode node)
        {
            // Clear runs first so the properties start from null; a null node yields an empty
            // instance, which DeepClone uses.
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        public void                                 Clear                           ()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Id                      = null;
            DisplayName             = null;
            EnableOleDefaultHandler = null;
        }
        public OutOfProcessClass                    DeepClone                       ()
        {
            OutOfProcessClass   clone   = new OutOfProcessClass(null);
            // The clone is built from a null node and receives copies of the three attribute
            // values through the validating setters; its comment list and IsBadEntry start fresh.
            if (_Id != null) clone.Id = (string)_Id.Clone();
            if (_DisplayName != null) clone.DisplayName = (string)_DisplayName.Clone();
            if (EnableOleDefaultHandler != null) clone.EnableOleDefaultHandler = (string)EnableOleDefaultHandler.Clone();
            return clone;
        }
        public XmlNode                              CreateNode                      (XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the com4 namespace by URI and registers it under the "com4" prefix only
            // when absent, so the element uses whatever prefix the shared definitions already give
            // that URI.
            NameSpace   NS          = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode     baseNode    = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, "OutOfProcessClass", NS.Value);
            if (Id != null)
            {
                // Attributes are created without a namespace and only for non-null values, so a
                // cleared property is omitted from the output.
                XmlAttribute    attribute   = WriteManifestDoc.CreateAttribute("Id");
                attribute.Value = Id;
                baseNode.Attributes.Append(attribute);
            }
            if (DisplayName != null)
            {
                XmlAttribute    attribute   = WriteManifestDoc.CreateAttribute("DisplayName");
                attribute.Value = DisplayName;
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
                // Stored comments are reattached as child comment nodes after the attributes, in
                // the order they were parsed.
                foreach (var cmtStr in XmlCommentList)
                {
                    XmlComment  comment = WriteManifestDoc.CreateComment(cmtStr);
                    baseNode.AppendChild(comment);
                }
            }
            return baseNode;
        }
        private void                                ReadInXmlNodeData               (XmlNode node)
        {
            foreach (XmlAttribute NodeAttribute in node.Attributes)
            {
                try
                {
                    // Trim_NS strips any prefix so the switch matches on the local attribute name.
                    string  nodeAttributeName   = GeneralTypes.Statics.Trim_NS(NodeAttribute.Name);
                    switch (nodeAttributeName)
                    {
                        case "Id":
                            Id = NodeAttribute.Value;
                            // If the setter rejected the value, Id stays null and this comparison
                            // fails, which marks the entry bad and logs the raw value.
                            if (NodeAttribute.Value.Equals(Id) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NodeAttribute.Name, NodeAttribute.Value);
                            }
                            break;
                        case "DisplayName":
                            DisplayName = NodeAttribute.Value;
                            // Because the setter trims, a value such as " Foo " is stored as "Foo"
                            // and this comparison still flags it, just as it flags a rejected
                            // value that left null.
                            if (NodeAttribute.Value.Equals(DisplayName) == false)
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
                        default:
                            // Any attribute other than the three known ones makes the entry bad.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(NodeAttribute.Name, NodeAttribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from one attribute is logged and marks the entry bad, but the
                    // loop continues with the next attribute.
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
                            // Comment children are kept for CreateNode; their text goes through
                            // FormatComment first.
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(SubNode.InnerText));
                            break;
                        default:
                            // Unknown child elements are only logged and do not set IsBadEntry,
                            // unlike unknown attributes.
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
            // Runs after all attributes are read, so a missing Id is reported once, whatever the
            // attribute order.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool                                VerifyRequirements              ()
        {
            // Id is the only required attribute; DisplayName and EnableOleDefaultHandler may be
            // absent.
            if (Id == null)
            {
                return false;
            }
            return true;
        }
    }
}
