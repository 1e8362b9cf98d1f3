/*
 * Represents one bundle Resource qualifier set: optional Language, Scale and DxFeatureLevel
 * attributes, each guarded by a validating property setter. Parsing assigns each attribute through
 * its setter and compares the stored value with the input to detect rejection. It flags IsBadEntry
 * and logs for any rejected value, unknown attribute, non-comment child or exception. CreateNode
 * writes the attributes under an element name and namespace chosen by the caller, which Resources
 * uses to emit its Resource children.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Xml;
using static System.Net.Mime.MediaTypeNames;

namespace RepackageMsix.IBundle.Bundle2013
{

    public class Resource
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Language = null;
        /// <summary>
        /// The setter accepts null or a value that passes its validator. A rejected value is
        /// ignored silently, leaving the previous value in place.
        /// </summary>
        public string Language
        {
            get { return _Language; }
            set
            {
                if (value == null)
                {
                    _Language = value;
                }
                else if (IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    _Language = value;
                }
            }
        }

        private string _Scale = null;
        public string Scale
        {
            get { return _Scale; }
            // Non-null values must pass Validate_Scale_All_String, a different check from the
            // non-empty test used by Language and DXFeatureLevel.
            set
            {
                if (value == null)
                {
                    _Scale = value;
                }
                else if (IPackage.GeneralTypes.Statics.Validate_Scale_All_String(value))
                {
                    _Scale = value;
                }
            }
        }

        private string _DxFeatureLevel = null;
        public string DXFeatureLevel
        {
            get { return _DxFeatureLevel; }
            set
            {
                if (value == null)
                {
                    _DxFeatureLevel = value;
                }
                else if (IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    _DxFeatureLevel = value;
                }
            }
        }

        public Resource(XmlNode node)
        {
            Clear();
            if (node != null)
            { ReadInXmlNodeData(node); }
        }

        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();
            _Language = null;
            _Scale = null;
            _DxFeatureLevel = null;
        }

        public Resource DeepClone()
        {
            Resource clone = new Resource(null);

            // Copies go through the public setters, so they are validated again; comments are not
            // copied.
            if (_Language != null) { clone.Language = (string)_Language.Clone(); }
            if (_Scale != null) { clone.Scale = (string)_Scale.Clone(); }
            if (_DxFeatureLevel != null) { clone.DXFeatureLevel = (string)_DxFeatureLevel.Clone(); }

            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            // Element name and namespace come from the caller. Comments collected during parsing
            // are not written back.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            if (Language != null)
            {
                XmlAttribute labelAtr = WriteManifestDoc.CreateAttribute("Language"); labelAtr.Value = Language;
                node.Attributes.Append(labelAtr);
            }

            if (Scale != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Scale"); attr.Value = Scale;
                node.Attributes.Append(attr);
            }

            if (DXFeatureLevel != null)
            {
                // The XML attribute is spelled DxFeatureLevel, although the property is
                // DXFeatureLevel.
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("DxFeatureLevel"); attr.Value = DXFeatureLevel;
                node.Attributes.Append(attr);
            }

            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (IPackage.GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        // After assignment the property is compared with the raw text. If
                        // Scale="abc" fails validation, Scale keeps its prior value (null on a
                        // fresh object), "abc".Equals(null) is false, and the entry is marked bad.
                        case "Language": Language = attr.Value; if (!attr.Value.Equals(Language)) { IsBadEntry = true; } break;
                        case "Scale": Scale = attr.Value; if (!attr.Value.Equals(Scale)) { IsBadEntry = true; } break;
                        case "DxFeatureLevel": DXFeatureLevel = attr.Value; if (!attr.Value.Equals(DXFeatureLevel)) { IsBadEntry = true; } break;
                        // Any other attribute name marks the entry bad and is logged with its
                        // value and the element name.
                        default: IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name); break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {   //---------------//------------------------------------------//---------------------------
                    // Any child whose trimmed name is not #comment marks the entry bad and is
                    // logged as an unknown element.
                    if (IPackage.GeneralTypes.Statics.Trim_NS(childnode.Name) == "#comment") { XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText)); }
                    //---------------//------------------------------------------//---------------------------
                    else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name); }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            // Check requirements
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }

        }

        private bool VerifyRequirements()
        {
            return true;
        }

    }

}
