/*
 * Models a Logo manifest element whose text content must pass a file-name check and whose optional
 * ResourceId attribute must be a non-empty string. Both setters validate, and they keep the old
 * value when a non-null value fails. The reader detects a rejection by comparing the raw value
 * with what the property now holds. A Logo with no accepted text is flagged bad after reading.
 * CreateNode writes the text, the ResourceId attribute and then the stored comments.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using static RepackageMsix.RepackageMsix;

namespace RepackageMsix.IPackage.Desktop7
{
    public class Logo 
    {
        public bool IsBadEntry = false;

        private string _ResourceId;
        /// <summary>
        /// Null always clears the value. A non-null value is stored only if
        /// Validate_NonEmpty_String accepts it; otherwise the setter leaves the previous value in
        /// place and gives no signal.
        /// </summary>
        public string ResourceId
        {
            get { return _ResourceId; }
            set
            {
                if (value == null)
                {
                    _ResourceId = value;
                    return;
                }
                if (value.Validate_NonEmpty_String())
                {
                    _ResourceId = value;
                    return;
                }
            }
        }

        private string _ValueAsText;
        /// <summary>
        /// The element's text content, handled like ResourceId but checked with
        /// Validate_FileName_String.
        /// </summary>
        public string ValueAsText
        {
            get { return _ValueAsText; }
            set
            {
                if (value == null)
                {
                    _ValueAsText = value;
                    return;
                }
                if (value.Validate_FileName_String())
                {
                    _ValueAsText = value;
                    return;
                }
            }
        }


        public List<string> XmlCommentList { get; set; } = new List<string>() ;
     
        public Logo(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            // Goes through the setters, which accept null, so both fields end up null.
            ResourceId = null;
            ValueAsText = null;
        }

        public Logo DeepClone()
        {
            // Copies only ResourceId and the text, not the comments. Assigning through the setters
            // runs validation again on values that already passed it when stored.
            Logo var = new Logo(null);

            if (_ResourceId != null)
            {
                var.ResourceId = (string)_ResourceId.Clone();
            }
            if (_ValueAsText != null)
            {
                var.ValueAsText = (string)_ValueAsText.Clone();
            }

            return var;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode elem = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, "Logo", NS.Value);

            //Add Attributes to Node

            if (ValueAsText != null)
            {
                // InnerText is set before any comments are appended, because setting InnerText
                // replaces all existing children of the element. In the reverse order the comments
                // would be lost.
                elem.InnerText = ValueAsText;
            }
            if (ResourceId != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("ResourceId");
                a.Value = ResourceId;
                elem.Attributes.Append(a);
            }

            //Add Comments to Node
            if (XmlCommentList != null)
            {
                foreach (var item in XmlCommentList)
                {
                    XmlComment c = WriteManifestDoc.CreateComment(item);
                    elem.AppendChild(c);
                }
            }


            return elem;
        }

      
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string attr = attribute.Name.Trim_NS();
                    switch (attr)
                    {
                        case "ResourceId":
                            ResourceId = attribute.Value;
                            // Detects a rejected value. For example, with ResourceId null and an
                            // invalid input, the setter keeps null, Equals(null) is false, and the
                            // entry is flagged and reported.
                            if (!attribute.Value.Equals(ResourceId))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);

                            }
                            break;
                        default:
                            IsBadEntry = true;
                            DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }


            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    switch (childnode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText));
                            break;
                        // Each text child overwrites the value. If the element has text split
                        // around a comment, only the last text node is kept.
                        case "#text":
                            ValueAsText = childnode.InnerText;
                            if (!childnode.InnerText.Equals(ValueAsText))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerText);
                            }
                            break;
                        default:
                            // Other child elements are reported but do not flag the entry.
                            DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                            break;
                    }

                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
                return;
            }
        }

        /// <summary>
        /// The text value is the only requirement; ResourceId may be absent.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (ValueAsText == null)
            {
                return false;
            }
            return true;

        }
    }
}
