/*
 * Parses one resource qualifier element with three optional attributes, Language, Scale and
 * DxFeatureLevel, and writes them back as unprefixed attributes. The setters keep a value only
 * when it is null or accepted by its Statics validator, and reading assigns and then compares to
 * spot a rejected value. Only comments are allowed as child nodes; any other child is logged as
 * unknown. VerifyRequirements always succeeds, so the closing check never adds a log entry and
 * problems come only from attributes and children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2016
{
    using global::RepackageMsix.IPackage.GeneralTypes;

    public class Resource
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Language and DXFeatureLevel both use Validate_NonEmpty_String, while Scale uses
        /// Validate_Scale_All_String.
        /// </summary>
        private string _Language = null;
        public string Language
        {
            get { return _Language; }
            set { if ((value == null) || (Statics.Validate_NonEmpty_String(value))) _Language = value; }
        }
        private string _Scale = null;
        public string Scale
        {
            get { return _Scale; }
            set { if ((value == null) || (Statics.Validate_Scale_All_String(value))) _Scale = value; }
        }
        private string _DxFeatureLevel = null;
        /// <summary>
        /// The property is spelled DXFeatureLevel, but the attribute read and written is
        /// "DxFeatureLevel".
        /// </summary>
        public string DXFeatureLevel
        {
            get { return _DxFeatureLevel; }
            set { if ((value == null) || (Statics.Validate_NonEmpty_String(value))) _DxFeatureLevel = value; }
        }

        public Resource(XmlNode node)
        {
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            this._Language = null;
            this._Scale = null;
            this._DxFeatureLevel = null;
        }

        /// <summary>
        /// Values are set again through the validating setters; comments and the flag are not
        /// copied.
        /// </summary>
        public Resource DeepClone()
        {
            Resource R = new Resource(null);

            if (_Language != null) R.Language = (String) _Language.Clone();
            if (_Scale != null) R.Scale = (String)_Scale.Clone();
            if (_DxFeatureLevel != null) R.DXFeatureLevel = (String)_DxFeatureLevel.Clone();
            return R;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode ResourceNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            if (this.Language != null)
            {
                XmlAttribute Language_Attribute = WriteManifestDoc.CreateAttribute("Language");
                Language_Attribute.Value = this.Language;
                ResourceNode.Attributes.Append(Language_Attribute);
            }
            if (this.Scale != null)
            {
                XmlAttribute Scale_Attribute = WriteManifestDoc.CreateAttribute("Scale");
                Scale_Attribute.Value = this.Scale;
                ResourceNode.Attributes.Append(Scale_Attribute);
            }
            if (this.DXFeatureLevel != null)
            {
                // Uses the attribute spelling that ReadInXmlNodeData matches, so a parsed value
                // round-trips under the same name.
                XmlAttribute DXFeatureLevel_Attribute = WriteManifestDoc.CreateAttribute("DxFeatureLevel");
                DXFeatureLevel_Attribute.Value = this.DXFeatureLevel;
                ResourceNode.Attributes.Append(DXFeatureLevel_Attribute);
            }
            return ResourceNode;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute Xml_Attribute in node.Attributes)
            {
                try
                {
                    // Matching is case-sensitive after Trim_NS, so an attribute spelled
                    // "DXFeatureLevel" lands in the default branch as unknown.
                    switch (Statics.Trim_NS(Xml_Attribute.Name))
                    { 
                        // Example: if Validate_NonEmpty_String rejects Language="", _Language
                        // stays null, "".Equals(null) is false, and the entry is flagged bad
                        // without a log entry of its own.
                        case "Language": this.Language = Xml_Attribute.Value; if (!(Xml_Attribute.Value.Equals(this.Language))) this.IsBadEntry = true; break;  //xs:string
                        case "Scale": this.Scale = Xml_Attribute.Value; if (!(Xml_Attribute.Value.Equals(this.Scale))) this.IsBadEntry = true; break;  //xs:string
                        case "DxFeatureLevel": this.DXFeatureLevel = Xml_Attribute.Value; if (!(Xml_Attribute.Value.Equals(this.DXFeatureLevel))) this.IsBadEntry = true; break;  //xs:string
                        default: { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(Xml_Attribute.Name, Xml_Attribute.Value, node.Name); } break;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            foreach (XmlNode Xml_Node in node.ChildNodes)
            {
                try
                {
                    switch (Statics.Trim_NS(Xml_Node.Name))
                    {
                        case "#comment": this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(Xml_Node.InnerText)); break;
                        default: { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Xml_Node.Name); } break;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            if (!VerifyRequirements()) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        /// <summary>
        /// No attribute is required, so an element with none passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
