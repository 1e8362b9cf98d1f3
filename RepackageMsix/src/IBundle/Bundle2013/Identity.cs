/*
 * Models the bundle Identity element, which carries only the Name, Publisher and Version
 * attributes. Each property setter runs a validator from IPackage.GeneralTypes.Statics and
 * silently keeps the old value when the check fails. Parsing detects that by comparing the stored
 * value with the attribute text afterwards. CreateNode writes back only the non-null properties,
 * and VerifyRequirements demands all three.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2013
{
    public class Identity
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// These backing fields are public, so assigning them directly skips the validators the
        /// properties apply. Clear writes them directly.
        /// </summary>
        public string _Name;
        public string _Publisher;
        public string _Version;

        public string Name
        {
            get
            {
                return (_Name);
            }
            set
            {
                // Null is always accepted. A non-null string the validator rejects leaves _Name
                // unchanged, with no exception.
                if (null == value || IPackage.GeneralTypes.Statics.Validate_PackageName_String(value))
                {
                    this._Name = value;
                }
            }
        } // Name attribute of type PackageName
        public string Publisher
        {
            get
            {
                return (_Publisher);
            }
            set
            {
                // Same keep-old-value rule as Name, using the Publisher validator.
                if (null == value || IPackage.GeneralTypes.Statics.Validate_Publisher_2010_v2_String(value))
                {
                    this._Publisher = value;
                }
            }
        } // Publisher attribute of type Publisher_2010_v2
        public string Version
        {
            get
            {
                return (_Version);
            }
            set
            {
                // Same keep-old-value rule, using the VersionQuad validator.
                if (null == value || IPackage.GeneralTypes.Statics.Validate_VersionQuad_String(value))
                {
                    this._Version = value;
                }
            }
        } // Version attribute of type VersionQuad




        /// <summary>
        /// A null node gives an empty, unflagged instance without the requirement check.
        /// </summary>
        public Identity(XmlNode node)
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

            _Name = null;
            _Publisher = null;
            _Version = null;
        } // Clear
        /// <summary>
        /// Values go back through the setters, so they are validated again; values stored earlier
        /// already passed the same checks. String.Clone returns the same instance, which is
        /// harmless because strings are immutable. IsBadEntry and comments are not copied.
        /// </summary>
        public Identity DeepClone()
        {
            Identity retval = new Identity(null);
            // Clone element Name.
            if (null != this._Name)
            {
                retval.Name = (String)this._Name.Clone();
            }
            // Clone element Publisher.
            if (null != this._Publisher)
            {
                retval.Publisher = (String)this._Publisher.Clone();
            }
            // Clone element Version.
            if (null != this._Version)
            {
                retval.Version = (String)this._Version.Clone();
            }
            return (retval);
        } // DeepClone
        /// <summary>
        /// Attributes are created without a namespace, so they come out unprefixed. Node_Ns names
        /// only the element, and NameSpaceDefinitions is not used here.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode retval = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            // Create attribute for Name.
            if (null != Name)
            {
                XmlAttribute Name_Attribute = WriteManifestDoc.CreateAttribute("Name");
                Name_Attribute.Value = Name;
                retval.Attributes.Append(Name_Attribute);
            }
            // Create attribute for Publisher.
            if (null != Publisher)
            {
                XmlAttribute Publisher_Attribute = WriteManifestDoc.CreateAttribute("Publisher");
                Publisher_Attribute.Value = Publisher;
                retval.Attributes.Append(Publisher_Attribute);
            }
            // Create attribute for Version.
            if (null != Version)
            {
                XmlAttribute Version_Attribute = WriteManifestDoc.CreateAttribute("Version");
                Version_Attribute.Value = Version;
                retval.Attributes.Append(Version_Attribute);
            }
            return (retval);
        } // CreateNode

        private void ReadInXmlNodeData(XmlNode node)
        {   // Attributes.
            // Only attributes are read. Child nodes of Identity are never visited, so comments or
            // elements inside it are neither stored in XmlCommentList nor flagged.
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (attr.Name.Trim_NS())
                    {
                        // Attribute Name of type PackageName.
                        case "Name":
                            // Worked case: if the validator rejects the text, Name stays null on a
                            // first read and attr.Value.Equals(null) is false, so the entry is
                            // flagged. The null Name then also fails VerifyRequirements. No log
                            // line is written here; the parent Bundle logs the element through its
                            // BadValue call.
                            this.Name = attr.Value;
                            if (attr.Value.Equals(Name) == false) { IsBadEntry = true; /* Bad Value */}
                            break;
                        // Attribute Publisher of type Publisher_2010_v2.
                        case "Publisher":
                            this.Publisher = attr.Value;
                            if (attr.Value.Equals(Publisher) == false) { IsBadEntry = true; /* Bad Value */}
                            break;
                        // Attribute Version of type VersionQuad.
                        case "Version":
                            this.Version = attr.Value;
                            if (attr.Value.Equals(Version) == false) { IsBadEntry = true; /* Bad Value */}
                            break;
                        // Unknown attribute names are logged one by one with their value, unlike
                        // the rejected values above, which are only flagged.
                        default:
                            // This is a bad node.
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

            // Verify Class requirements are met.
            if (VerifyRequirements() == false)
            {
                // Missing attributes are reported with node.InnerText as context.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        } // ReadInXmlNodeData(XmlNode node)
        /// <summary>
        /// All three attributes are required. Because a rejected value leaves its property null on
        /// a fresh instance, an invalid attribute also fails this check.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (null == this.Name) { return (false); }
            if (null == this.Publisher) { return (false); }
            if (null == this.Version) { return (false); }
            return (true);
        } // VerifyRequirements
    } // class Identity
} // namespace RepackageMsix.IBundle.Bundle2013
