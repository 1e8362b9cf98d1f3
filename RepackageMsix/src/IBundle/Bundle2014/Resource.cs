/*
 * Models one Resource element of the 2014 bundle schema, with three optional attributes: Language,
 * Scale and DxFeatureLevel. Setters run validators from IPackage.GeneralTypes.Statics and keep the
 * old value when a string is rejected; parsing catches that by comparing the stored value with the
 * attribute text. Comments are the only children accepted. Because every attribute is optional, an
 * empty Resource element parses without a flag. CreateNode writes back the non-null attributes
 * under their XML names.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2014
{
    public class Resource
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// The XML attribute is spelled DxFeatureLevel while the property is DXFeatureLevel.
        /// Parsing and CreateNode both use the XML spelling, so reading and writing stay in step.
        /// </summary>
        private string _Language;
        private string _Scale;
        private string _DxFeatureLevel;

        public string Language
        {
            get
            {
                return (_Language);
            }
            set
            {
                // Null always passes. A rejected string leaves _Language as it was and raises no
                // exception.
                if (null == value || IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    this._Language = value;
                }
            }
        } // Language attribute of type NonEmptyString

        public string Scale
        {
            get
            {
                return (_Scale);
            }
            set
            {
                // Scale has its own validator; the same keep-old-value rule applies.
                if (null == value || IPackage.GeneralTypes.Statics.Validate_Scale_All_String(value))
                {
                    this._Scale = value;
                }
            }
        } // Scale attribute of type Scale_All

        public string DXFeatureLevel
        {
            get
            {
                return (_DxFeatureLevel);
            }
            set
            {
                // Uses Validate_NonEmpty_String, the same helper as Language.
                if (null == value || IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    this._DxFeatureLevel = value;
                }
            }
        } // DXFeatureLevel attribute of type NonEmptyString








        /// <summary>
        /// A null node yields an empty, unflagged instance, which DeepClone then fills.
        /// </summary>
        public Resource(XmlNode node)
        {
            Clear();
            if (null != node)
            {
                ReadInXmlNodeData(node);
            }
        } // Ctor
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            _Language = null;
            _Scale = null;
            _DxFeatureLevel = null;
        } // Clear
        /// <summary>
        /// Values pass through the setters again and are validated again; IsBadEntry and
        /// XmlCommentList are not copied.
        /// </summary>
        public Resource DeepClone()
        {
            Resource retval = new Resource(null);
            // Clone element Language.
            if (null != this._Language)
            {
                retval.Language = (String)this._Language.Clone();
            }
            // Clone element Scale.
            if (null != this._Scale)
            {
                retval.Scale = (String)this._Scale.Clone();
            }
            // Clone element DxFeatureLevel.
            if (null != this._DxFeatureLevel)
            {
                retval.DXFeatureLevel = (String)this._DxFeatureLevel.Clone();
            }
            return (retval);
        } // DeepClone
        /// <summary>
        /// Attributes carry no namespace. Node_Ns names only the element, and NameSpaceDefinitions
        /// is passed in but not used here.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode retval = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            // Create attribute for Language.
            if (null != Language)
            {
                XmlAttribute Language_Attribute = WriteManifestDoc.CreateAttribute("Language");
                Language_Attribute.Value = Language;
                retval.Attributes.Append(Language_Attribute);
            }
            // Create attribute for Scale.
            if (null != Scale)
            {
                XmlAttribute Scale_Attribute = WriteManifestDoc.CreateAttribute("Scale");
                Scale_Attribute.Value = Scale;
                retval.Attributes.Append(Scale_Attribute);
            }
            // Create attribute for DxFeatureLevel.
            if (null != DXFeatureLevel)
            {
                XmlAttribute DXFeatureLevel_Attribute = WriteManifestDoc.CreateAttribute("DxFeatureLevel");
                DXFeatureLevel_Attribute.Value = DXFeatureLevel;
                retval.Attributes.Append(DXFeatureLevel_Attribute);
            }
            return (retval);
        } // CreateNode

        private void ReadInXmlNodeData(XmlNode node)
        {   // All Attributes.
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (attr.Name.Trim_NS())
                    {
                        // Attribute Language of type NonEmptyString.
                        case "Language":
                            // Worked case: a rejected Language on a fresh instance leaves Language
                            // null, and attr.Value.Equals(null) is false, so the entry is flagged.
                            // No log line is written here; the parent Resources reports the
                            // element instead.
                            this.Language = attr.Value;
                            if (attr.Value.Equals(Language) == false) { IsBadEntry = true; /* Bad Value */}
                            break;
                        // Attribute Scale of type Scale_All.
                        case "Scale":
                            this.Scale = attr.Value;
                            if (attr.Value.Equals(Scale) == false) { IsBadEntry = true; /* Bad Value */}
                            break;
                        // Attribute DXFeatureLevel of type NonEmptyString.
                        case "DxFeatureLevel":
                            this.DXFeatureLevel = attr.Value;
                            if (attr.Value.Equals(DXFeatureLevel) == false) { IsBadEntry = true; /* Bad Value */}
                            break;
                        // Any other attribute name is flagged and logged with its value.
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    } // switch
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            } // foreach (XmlAttribute attr in node.Attributes)

            // All element nodes.
            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    // Resource has no element content. Comments are collected, and any other child
                    // is flagged as unknown.
                    switch (childnode.Name.Trim_NS())
                    {
                        case "#comment":
                            // The formatted text is stored, but CreateNode does not write comments
                            // back.
                            XmlCommentList.Add(childnode.InnerText.FormatComment());
                            break;
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                            break;
                    } // switch
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            } // foreach (XmlNode childnode in node.ChildNodes)
            // Verify Class requirements are met.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        } // ReadInXmlNodeData(XmlNode node)
        /// <summary>
        /// Always true because none of the three attributes is required, so the
        /// missing-requirements branch above never fires for this class.
        /// </summary>
        private bool VerifyRequirements()
        {
            return (true);
        } // VerifyRequirements
    } // class Resource
} // namespace RepackageMsix.IBundle.Bundle2014
