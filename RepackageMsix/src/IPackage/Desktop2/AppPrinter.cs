/*
 * Models one desktop2 AppPrinter manifest element with a display name, parameters and an optional
 * uap11 data format. The constructor clears state and, given a node, parses its attributes and
 * comment children. The property setters silently drop values that fail validation.
 * ReadInXmlNodeData compares the stored value with the raw text to catch those drops and sets
 * IsBadEntry. CreateNode writes the stored values back as an element, registering the desktop2 and
 * uap11 prefixes in the shared NameSpaces list when needed, and appends the collected comments
 * after everything else.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GeneralTypes = RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using Uap11 = RepackageMsix.IPackage.Uap11;

namespace RepackageMsix.IPackage.Desktop2
{
    public class AppPrinter
    {
        /// <summary>
        /// Set during parsing whenever an attribute, a child or the requirement check fails, so
        /// callers can decide whether to keep the entry. Only Clear resets it.
        /// </summary>
        public bool IsBadEntry;

        private string _DisplayName;
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            // Trims the value and turns an empty or all-whitespace string into null before
            // validating. A value that fails validation is ignored and the old value stays.
            // Example: "  Ink " is stored as "Ink".
            set
            {
                string temp = value;
                if (temp != null)
                {
                    temp = temp.Trim();
                    if (temp.Length == 0)
                        temp = null;
                }
                if ((temp == null) || GeneralTypes.Statics.Validate_DisplayName_String(temp))
                    _DisplayName = temp;
            }
        }

        private string _Parameters;
        public string Parameters
        {
            get
            {
                return _Parameters;
            }
            // Null always clears. Any other value is kept only if Validate_NonEmpty_String accepts
            // it; otherwise the setter does nothing, which ReadInXmlNodeData detects by
            // comparison.
            set
            {
                if ((value == null) || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _Parameters = value;
            }
        }

        private string _Uap11_DataFormat;
        public string Uap11_DataFormat
        {
            get
            {
                return _Uap11_DataFormat;
            }
            // Null clears. Other values are kept only if Uap11.Statics.Validate_DataFormat_String
            // accepts them, otherwise the assignment is ignored.
            set
            {
                if ((value == null) || Uap11.Statics.Validate_DataFormat_String(value))
                    _Uap11_DataFormat = value;
            }
        }

        /// <summary>
        /// Comment texts gathered from the element's comment children after
        /// StaticClass.FormatComment. CreateNode writes them back after the attributes.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public AppPrinter(XmlNode node)
        {
            // Clear runs first, so a null node yields an empty entry with IsBadEntry false.
            // DeepClone builds on that.
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            DisplayName = null;
            Parameters = null;
            Uap11_DataFormat = null;
        }

        /// <summary>
        /// Builds an empty instance and copies each non-null string through the public setters, so
        /// the values are validated again on the way in.
        /// </summary>
        public AppPrinter DeepClone()
        {
            AppPrinter clone = new AppPrinter(null);
            if (_DisplayName != null)
                clone.DisplayName = (string)_DisplayName.Clone();
            if (_Parameters != null)
                clone.Parameters = (string)_Parameters.Clone();
            if (_Uap11_DataFormat != null)
                clone.Uap11_DataFormat = (string)_Uap11_DataFormat.Clone();
            return clone;
        }

        /// <summary>
        /// Returns false for any argument, because none of this element's attributes hold a class
        /// id.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return false;
        }

        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the desktop2 prefix. If it is absent, it is added as "desktop2" and looked
            // up again, so ns is non-null below and later elements reuse the same prefix.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop2", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode result = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "AppPrinter", ns.Value);

            // Resolves the uap11 prefix for the DataFormat attribute in the same way, registering
            // it as "uap11" if the definitions lack it.
            NameSpace ns_Uap11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
            if (ns_Uap11 == null)
            {
                NameSpaceDefinitions.AddToList("uap11", Uap11.DeclareNameSpace.uri);
                ns_Uap11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
            }

            if (DisplayName != null)
            {
                // DisplayName and Parameters are created without a namespace, so they are written
                // unprefixed; only DataFormat carries the uap11 prefix.
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("DisplayName");
                attr.Value = DisplayName;
                result.Attributes.Append(attr);
            }

            if (Parameters != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Parameters");
                attr.Value = Parameters;
                result.Attributes.Append(attr);
            }

            if (Uap11_DataFormat != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute(ns_Uap11.Key, "DataFormat", ns_Uap11.Value);
                attr.Value = Uap11_DataFormat;
                result.Attributes.Append(attr);
            }

            // Do comment stuff last

            if (XmlCommentList != null)
                foreach (string comment in XmlCommentList)
                {
                    // Comments go after the attributes regardless of where they sat in the source
                    // element, so their original position is not kept.
                    XmlComment xCmt = WriteManifestDoc.CreateComment(comment);
                    result.AppendChild(xCmt);
                }

            return result;
        }

        /// <summary>
        /// Each attribute is handled in its own try block, so one failure is logged and flagged
        /// without stopping the rest. Children are scanned next and the required fields are checked
        /// last.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        case "DisplayName":
                            DisplayName = attr.Value;
                            // The setter rejects bad input silently, so a mismatch between the raw
                            // text and the stored value marks a rejection. For DisplayName,
                            // trimming also counts: " Ink" is stored as "Ink" but still flags the
                            // entry, and "" becomes null and flags it.
                            if (!attr.Value.Equals(DisplayName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "Parameters":
                            Parameters = attr.Value;
                            if (!attr.Value.Equals(Parameters))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "DataFormat":
                            Uap11_DataFormat = attr.Value;
                            if (!attr.Value.Equals(Uap11_DataFormat))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                       // Any attribute whose Trim_NS form is not one of the three names is logged
                       // as unknown and makes the entry bad.
                       default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                   }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    // Only comment nodes are accepted, and the name is compared as is. Any other
                    // child node, element or text, is logged as unknown and marks the entry bad.
                    if (childnode.Name == "#comment")
                    {
                        XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Runs after all attributes and children, so a missing or rejected DisplayName or
            // Parameters is reported once, with the element's inner text.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// DisplayName and Parameters are both required; Uap11_DataFormat is optional.
        /// </summary>
        private bool VerifyRequirements()
        {
            if ((DisplayName == null) || (Parameters == null))
                return false;
            return true;
        }
    }
}
