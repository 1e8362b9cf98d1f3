/*
 * Reads and writes a VoipCall manifest element and its two kinds of child entries, VoipCallUpgrade
 * and VoipDialPhoneNumber. Each is parsed from an XML node in its constructor and written back
 * with CreateNode. VoipCall accepts no attributes of its own: it parses its children into two
 * lists, drops any child that reports IsBadEntry, and keeps comment text. Problems are logged and
 * recorded in IsBadEntry instead of thrown. The CLSID queries walk both lists, but both child
 * types answer false, so VoipCall returns false for any input.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;


namespace RepackageMsix.IPackage.Uap
{
    public class VoipCall
    {
        /// <summary>
        /// Set during parsing by any attribute, unknown child, rejected child, exception or failed
        /// requirement. Only Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Only children that parsed without IsBadEntry are added; bad ones are logged and left
        /// out.
        /// </summary>
        public List<VoipCallUpgrade> VoipCallUpgradeList { get; set; } = new List<VoipCallUpgrade>();
        public List<VoipDialPhoneNumber> VoipDialPhoneNumberList { get; set; } = new List<VoipDialPhoneNumber>();

        /// <summary>
        /// Null gives an empty instance, which DeepClone uses as its starting point.
        /// </summary>
        public VoipCall(XmlNode node)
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
            VoipCallUpgradeList.Clear();
            VoipDialPhoneNumberList.Clear();
        }
        /// <summary>
        /// Clones each list item through its own DeepClone, so the copy shares no child objects
        /// with the original.
        /// </summary>
        public VoipCall DeepClone()
        {
            VoipCall tempElement = new VoipCall(null);

            foreach (VoipCallUpgrade item in this.VoipCallUpgradeList) { tempElement.VoipCallUpgradeList.Add(item.DeepClone()); }
            foreach (VoipDialPhoneNumber item in this.VoipDialPhoneNumberList) { tempElement.VoipDialPhoneNumberList.Add(item.DeepClone()); }

            return tempElement;
        }
        /// <summary>
        /// Stops at the first match, checking upgrades before dial numbers. Two empty lists yield
        /// false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (VoipCallUpgrade item in this.VoipCallUpgradeList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            foreach (VoipDialPhoneNumber item in VoipDialPhoneNumberList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Walks the lists the same way as HasClsidReference, using each child's
        /// HasClsidDefinition.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (VoipCallUpgrade item in this.VoipCallUpgradeList)
            {
                if (item.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }
            foreach (VoipDialPhoneNumber item in VoipDialPhoneNumberList)
            {
                if (item.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }
            return false;
        }
        
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the uap namespace by URI. When it is missing, it registers it under the
            // "uap" prefix and reads it back, so Node_Ns holds the registered entry when the
            // element is created.
            NameSpace Node_Ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (Node_Ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                Node_Ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode NodeElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, "VoipCall", Node_Ns.Value);

            // Upgrades are written before dial numbers and both before comments, whatever the
            // input order was.
            if (VoipCallUpgradeList != null)
            {
                foreach (VoipCallUpgrade item in this.VoipCallUpgradeList)
                {
                    XmlNode node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NodeElement.AppendChild(node);
                }
            }

            if (VoipDialPhoneNumberList != null)
            {
                foreach (VoipDialPhoneNumber item in VoipDialPhoneNumberList)
                {
                    XmlNode node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NodeElement.AppendChild(node);
                }
            }

            if (XmlCommentList != null)
            {
                foreach (string cmnt in XmlCommentList)
                {
                    XmlNode comment = WriteManifestDoc.CreateComment(cmnt);
                    NodeElement.AppendChild(comment);
                }
            }

            return NodeElement;
        }

        /// <summary>
        /// Each attribute and each child is handled in its own try block, so one failure does not
        /// end the loop.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            //Retrieve the Attributes from the node.
            foreach (XmlAttribute xA in node.Attributes)
            {
                try
                {
                    // This code accepts no attribute here, so every attribute is reported as
                    // unknown and marks the entry bad.
                    string name = xA.Name.Trim_NS();
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xA.Name, xA.Value, node.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //Retrieve the ChildNodes from the node.
            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    switch (child.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(child.InnerText.FormatComment());
                            break;
                        case "VoipCallUpgrade":
                            // A bad upgrade is logged with its inner XML, and the break before the
                            // Add leaves it out of the list.
                            VoipCallUpgrade vcu = new VoipCallUpgrade(child);
                            if (vcu.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                break;
                            }
                            this.VoipCallUpgradeList.Add(vcu);
                            break;
                        case "VoipDialPhoneNumber":
                            VoipDialPhoneNumber vdpn = new VoipDialPhoneNumber(child);
                            if (vdpn.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                break;
                            }
                            this.VoipDialPhoneNumberList.Add(vdpn);
                            break;
                        // Any other child is flagged and logged as an unknown element.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// There are no required members to check, so it returns true and an empty VoipCall element
        /// parses without being flagged.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }

    /// <summary>
    /// Holds one dial-phone-number entry whose text comes from a Value attribute or, when that
    /// attribute is absent, from the element's inner text.
    /// </summary>
    public class VoipDialPhoneNumber
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Value;
        public string Value
        {
            get
            {
                return _Value;
            }
            // There is no validation here, so any string, including an empty one, is stored as
            // given.
            set
            {
                _Value = value;
            }
        }

        public VoipDialPhoneNumber(XmlNode node)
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

            Value = null;
        }
        public VoipDialPhoneNumber DeepClone()
        {
            VoipDialPhoneNumber tempElement = new VoipDialPhoneNumber(null);

            if (this._Value != null) { tempElement.Value = (string)this._Value.Clone(); }
            
            return tempElement;
        }

        /// <summary>
        /// Answers false for any input, so VoipCall's searches never match on this type.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return false;
        }
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }

        /// <summary>
        /// Writes Value as the element's text, never as an attribute, so input read from a Value
        /// attribute comes back as element text. InnerText is set before the comments are appended
        /// because setting it replaces all existing children.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace Node_Ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (Node_Ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                Node_Ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode NodeElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, "VoipDialPhoneNumber", Node_Ns.Value);

            if (this.Value != null)
            {
                NodeElement.InnerText = Value;
            }

            if (XmlCommentList != null)
            {
                foreach (string cmnt in XmlCommentList)
                {
                    XmlNode comment = WriteManifestDoc.CreateComment(cmnt);
                    NodeElement.AppendChild(comment);
                }
            }
            return NodeElement;
        }

        /// <summary>
        /// Only attributes are read here; child nodes, comments included, are not collected, so
        /// XmlCommentList stays empty after parsing.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            //Retrieve the Attributes from the node.
            foreach (XmlAttribute xA in node.Attributes)
            {
                try
                {
                    switch (xA.Name.Trim_NS())
                    {
                        // The attribute name is matched after Trim_NS, and any other attribute is
                        // logged as unknown.
                        case "Value":
                            this.Value = xA.Value;
                            if (!xA.Value.Equals(Value))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xA.Name, xA.Value);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xA.Name, xA.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Falls back to the inner text only when no Value attribute set it. InnerText of an
            // element with no content is an empty string rather than null, so Value becomes "" and
            // passes VerifyRequirements.
            if (Value == null)
            {
                this.Value = node.InnerText;
                if (!node.InnerText.Equals(Value))
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, node.Name, node.InnerXml);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Requires only that Value is non-null, so an empty string passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Value == null) { return false; }
            
            return true;
        }
    }

    /// <summary>
    /// Holds the optional SeamlessCallUpgrade flag of one upgrade entry.
    /// </summary>
    public class VoipCallUpgrade
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Null means the attribute was absent or could not be read, and CreateNode then leaves it
        /// out.
        /// </summary>
        public bool? SeamlessCallUpgrade { get; set; }
        public VoipCallUpgrade(XmlNode node)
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

            SeamlessCallUpgrade = null;
        }
        public VoipCallUpgrade DeepClone()
        {
            VoipCallUpgrade tempElement = new VoipCallUpgrade(null);

            // A nullable bool is a value type, so plain assignment copies it.
            tempElement.SeamlessCallUpgrade = this.SeamlessCallUpgrade;

            return tempElement;
        }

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
            NameSpace Node_Ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (Node_Ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                Node_Ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode NodeElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, "VoipCallUpgrade", Node_Ns.Value);

            if (this.SeamlessCallUpgrade != null)
            {
                XmlAttribute aSeamlessCallUpgrade = WriteManifestDoc.CreateAttribute("SeamlessCallUpgrade");
                // A nullable bool prints "True" or "False", and lowercasing gives "true" or
                // "false". For example, true is written as SeamlessCallUpgrade="true".
                aSeamlessCallUpgrade.Value = SeamlessCallUpgrade.ToString().ToLower();
                NodeElement.Attributes.Append(aSeamlessCallUpgrade);
            }

            if (XmlCommentList != null)
            {
                foreach (string cmnt in XmlCommentList)
                {
                    XmlNode comment = WriteManifestDoc.CreateComment(cmnt);
                    NodeElement.AppendChild(comment);
                }
            }
            return NodeElement;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            //Retrieve the Attributes from the node.
            foreach (XmlAttribute xA in node.Attributes)
            {
                try
                {
                    switch (xA.Name.Trim_NS())
                    {
                        case "SeamlessCallUpgrade":
                            // Conversion goes through Convert_To_Boolean. If that throws, the
                            // catch below logs it and marks the entry bad, and the flag stays
                            // null.
                            SeamlessCallUpgrade = xA.Value.Convert_To_Boolean();
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xA.Name, xA.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Only comment children are accepted; any other child is flagged as an unknown
            // element.
            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    switch (child.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(child.InnerText.FormatComment());
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// There are no required members, so an element without the attribute is valid.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }
} // end of namespace RepackageMsix.IPackage.Uap
