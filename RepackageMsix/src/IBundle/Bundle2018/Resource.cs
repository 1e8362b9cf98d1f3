/*
 * Holds one resource entry with Language, Scale and DxFeatureLevel strings, each checked by its
 * setter. Reading takes these three attributes and stores XML comments. Any other attribute or
 * child element sets IsBadEntry and is logged, while a value a setter rejects only sets
 * IsBadEntry. All attributes are optional because VerifyRequirements returns true. CreateNode
 * writes back the values that are set. DeepClone copies the three strings. Resources builds one of
 * these for each Resource child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IBundle.Bundle2018
{
    public class Resource
    {
        public bool IsBadEntry = false;

        private string _Language = null;
        /// <summary>
        /// A non-null value that fails validation is ignored, and the old value stays. Reading
        /// detects this by comparing the stored value with the input.
        /// </summary>
        public string Language { get { return _Language; } set { if ((value == null) || (IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(value))) { _Language = value; } } }
        private string _Scale = null;
        public string Scale { get { return _Scale; } set { if ((value == null) || (IPackage.GeneralTypes.Statics.Validate_Scale_All_String(value))) { _Scale = value; } } }
        private string _DxFeatureLevel = null;
        /// <summary>
        /// The property is spelled DXFeatureLevel, but the attribute both read and written is
        /// "DxFeatureLevel", so the XML name is unaffected.
        /// </summary>
        public string DXFeatureLevel { get { return _DxFeatureLevel; } set { if ((value == null) || (IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(value))) { _DxFeatureLevel = value; } } }


        public List<string> XmlCommentList { get; set; } = new List<string>();
        public Resource(XmlNode node)
        {
            Clear();
            if (node == null) { return; }
            ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            this._Language = null;
            this._Scale = null;
            this._DxFeatureLevel = null;

        }
        public Resource DeepClone()
        {
            // Copies go back through the validating setters, starting from the empty object that
            // new Resource(null) gives.
            var c = new Resource(null);
            if (this._Language != null) { c.Language = (string)this._Language.Clone(); }
            if (this._Scale != null) { c.Scale = (string)this._Scale.Clone(); }
            if (this._DxFeatureLevel != null) { c.DXFeatureLevel = (string)this._DxFeatureLevel.Clone(); }

            return c;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            if (this.Language != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Language");
                a.Value = this.Language;
                node.Attributes.Append(a);
            }
            if (this.Scale != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Scale");
                a.Value = this.Scale;
                node.Attributes.Append(a);
            }
            if (this.DXFeatureLevel != null)
            {
                // This name must match the "DxFeatureLevel" case in reading, or a write-then-read
                // round trip would flag the attribute as unknown.
                var a = WriteManifestDoc.CreateAttribute("DxFeatureLevel");
                a.Value = this.DXFeatureLevel;
                node.Attributes.Append(a);
            }
            return node;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute att in node.Attributes)
            {
                try
                {
                    switch (att.Name.Trim_NS())
                    {
                        case "Language":
                            this.Language = att.Value;
                            // Suppose Language is "" and Validate_NonEmpty_String rejects it.
                            // Language stays null, Equals fails, and IsBadEntry is set without a
                            // log entry.
                            if (!att.Value.Equals((this.Language))) { IsBadEntry = true; }
                            break;
                        case "Scale":
                            this.Scale = att.Value;
                            if (!att.Value.Equals((this.Scale))) { IsBadEntry = true; }
                            break;
                        case "DxFeatureLevel":
                            this.DXFeatureLevel = att.Value;
                            if (!att.Value.Equals((this.DXFeatureLevel))) { IsBadEntry = true; }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            // A Resource takes no child elements, so anything other than a comment is flagged and
            // logged.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (subNode.Name.Trim_NS())
                    {
                        case Statics.StaticClass.xmlCommentString:
                            this.XmlCommentList.Add(Statics.StaticClass.FormatComment(subNode.InnerText));
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }

                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// This always returns true, so an element with no attributes is accepted and the "Missing
        /// Requirements." branch never fires for a Resource.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }



    } //End Class
} // End RepackageMsix.IBundle.Bundle2018
