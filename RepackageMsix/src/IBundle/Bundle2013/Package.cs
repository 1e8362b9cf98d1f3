/*
 * Models one package entry of a bundle: five validated string attributes, two unsigned 64-bit
 * values Offset and Size, a Resources child, and an optional Dependencies child from the 2018
 * bundle namespace. Parsing follows the other manifest classes: setters filter values, nested
 * objects parse themselves and pass their IsBadEntry up, and a final VerifyRequirements pass
 * checks what must be present. CreateNode writes attributes first, then Resources, then
 * Dependencies. It may register the 2018 namespace in the shared NameSpaces collection, so its
 * effect depends on what earlier CreateNode calls already added there.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2013
{
    public class Package
    {
        /// <summary>
        /// Raised by rejected values, unparsable numbers, unknown attributes or children, duplicate
        /// children, flagged nested objects or missing requirements. Within this class only Clear
        /// resets it.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Private backing fields, so outside code can set these values only through the validating
        /// properties.
        /// </summary>
        private string _Type;
        private string _Version;
        private string _Architecture;
        private string _ResourceId;
        private string _FileName;

        /// <summary>
        /// Nullable, so a missing attribute stays distinct from zero. No validator applies, so any
        /// ulong, including 0, is accepted.
        /// </summary>
        public ulong? Offset { get; set; }
        public ulong? Size { get; set; }


        public Resources Resources { get; set; } // BEE element.
        /// <summary>
        /// Kept as a separate member because it belongs to the 2018 bundle namespace and is written
        /// under that namespace, not the package's own.
        /// </summary>
        public Bundle2018.Dependencies b4_Dependencies { get; set; } // BEE element.




        /// <summary>
        /// Like every string property here, null is always accepted, and a rejected string leaves
        /// the old value in place without an exception.
        /// </summary>
        public string Type
        {
            get
            {
                return (_Type);
            }
            set
            {
                if (null == value || IPackage.GeneralTypes.Statics.Validate_PackageType_String(value))
                {
                    this._Type = value;
                }
            }
        } // Type attribute of type PackageType
        public string Version
        {
            get
            {
                return (_Version);
            }
            set
            {
                if (null == value || IPackage.GeneralTypes.Statics.Validate_VersionQuad_String(value))
                {
                    this._Version = value;
                }
            }
        } // Version attribute of type VersionQuad
        public string Architecture
        {
            get
            {
                return (_Architecture);
            }
            set
            {
                // Uses the ArchitectureUnrestricted validator; same keep-old-value rule.
                if (null == value || IPackage.GeneralTypes.Statics.Validate_ArchitectureUnrestricted_String(value))
                {
                    this._Architecture = value;
                }
            }
        } // Architecture attribute of type ArchitectureUnrestricted
        public string ResourceId
        {
            get
            {
                return (_ResourceId);
            }
            set
            {
                if (null == value || IPackage.GeneralTypes.Statics.Validate_ResouceId_String(value))
                {
                    this._ResourceId = value;
                }
            }
        } // ResourceId attribute of type ResouceId
        public string FileName
        {
            get
            {
                return (_FileName);
            }
            set
            {
                if (null == value || IPackage.GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    this._FileName = value;
                }
            }
        } // FileName attribute of type FileName






        /// <summary>
        /// A null node gives an empty instance with no requirement check, which DeepClone fills in.
        /// </summary>
        public Package(XmlNode node)
        {
            Clear();
            if (null != node)
            {
                ReadInXmlNodeData(node);
            }
        } // Ctor
        /// <summary>
        /// Resets every attribute and both children to null; Offset and Size become null, not zero.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            _Type = null;
            _Version = null;
            _Architecture = null;
            _ResourceId = null;
            _FileName = null;
            Offset = null;
            Size = null;
            Resources = null;
            b4_Dependencies = null;
        } // Clear
        /// <summary>
        /// Strings are assigned through the setters and so validated again. Offset and Size are
        /// value types copied directly. Resources and b4_Dependencies are cloned by their own
        /// DeepClone, so the copy shares no nested objects. IsBadEntry and comments are not carried
        /// over.
        /// </summary>
        public Package DeepClone()
        {
            Package retval = new Package(null);
            // Clone element Type.
            if (null != this.Type)
            {
                retval.Type = (String)this._Type.Clone();
            }
            // Clone element Version.
            if (null != this._Version)
            {
                retval.Version = (String)this._Version.Clone();
            }
            // Clone element Architecture.
            if (null != this._Architecture)
            {
                retval.Architecture = (String)this._Architecture.Clone();
            }
            // Clone element ResourceId.
            if (null != this._ResourceId)
            {
                retval.ResourceId = (String)this._ResourceId.Clone();
            }
            // Clone element FileName.
            if (null != this._FileName)
            {
                retval.FileName = (String)this._FileName.Clone();
            }
            // Clone element Offset.
            retval.Offset = Offset;
            // Clone element Size.
            retval.Size = Size;
            // Clone BEE element Resources.
            if (null != this.Resources)
            {
                retval.Resources = this.Resources.DeepClone();
            }
            // Clone BEE element b4_Dependencies.
            if (null != this.b4_Dependencies)
            {
                retval.b4_Dependencies = this.b4_Dependencies.DeepClone();
            }
            return (retval);
        } // DeepClone
        /// <summary>
        /// Attributes are appended in a fixed order (Type, Version, Architecture, ResourceId,
        /// FileName, Offset, Size), whatever their order in the source, and only those that are
        /// set. Attributes carry no namespace.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {   // Create element node.
            XmlNode retval = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            // Create attribute for Type.
            if (null != this.Type)
            {
                XmlAttribute Type_Attribute = WriteManifestDoc.CreateAttribute("Type");
                Type_Attribute.Value = Type;
                retval.Attributes.Append(Type_Attribute);
            }
            // Create attribute for Version.
            if (null != this.Version)
            {
                XmlAttribute Version_Attribute = WriteManifestDoc.CreateAttribute("Version");
                Version_Attribute.Value = Version;
                retval.Attributes.Append(Version_Attribute);
            }
            // Create attribute for Architecture.
            if (null != this.Architecture)
            {
                XmlAttribute Architecture_Attribute = WriteManifestDoc.CreateAttribute("Architecture");
                Architecture_Attribute.Value = Architecture;
                retval.Attributes.Append(Architecture_Attribute);
            }
            // Create attribute for ResourceId.
            if (null != this.ResourceId)
            {
                XmlAttribute ResourceId_Attribute = WriteManifestDoc.CreateAttribute("ResourceId");
                ResourceId_Attribute.Value = ResourceId;
                retval.Attributes.Append(ResourceId_Attribute);
            }
            // Create attribute for FileName.
            if (null != this.FileName)
            {
                XmlAttribute FileName_Attribute = WriteManifestDoc.CreateAttribute("FileName");
                FileName_Attribute.Value = FileName;
                retval.Attributes.Append(FileName_Attribute);
            }
            // Create attribute for Offset.
            if (Offset.HasValue)
            {
                XmlAttribute Offset_Attribute = WriteManifestDoc.CreateAttribute("Offset");
                // Nullable ToString gives the decimal digits of the value, for example 4096
                // becomes "4096", which ulong.Parse reads back on the next load.
                Offset_Attribute.Value = Offset.ToString();
                retval.Attributes.Append(Offset_Attribute);
            }
            // Create attribute for Size.
            if (Size.HasValue)
            {
                XmlAttribute Size_Attribute = WriteManifestDoc.CreateAttribute("Size");
                Size_Attribute.Value = Size.ToString();
                retval.Attributes.Append(Size_Attribute);
            }
            // Create child element node Resources.
            if (null != this.Resources)
            {
                // Resources inherits this element's namespace.
                XmlNode array_Elements = this.Resources.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Resources", Node_Ns);
                retval.AppendChild(array_Elements);
            }
            // Create child element node b4_Dependencies.
            // Lookup namespace declaration if available, otherwise need to insert it.
            if (null != this.b4_Dependencies)
            {
                // The Dependencies child is written in the 2018 bundle namespace. If
                // NameSpaceDefinitions has no entry for that URI yet, one is added with prefix b4
                // and looked up again to get the NameSpace object.
                NameSpace b4_Dependencies_NS = NameSpaceDefinitions.FindByUrl(Bundle2018.DeclareNameSpace.uri);
                if (null == b4_Dependencies_NS)
                {
                    NameSpaceDefinitions.AddToList("b4", Bundle2018.DeclareNameSpace.uri);
                    b4_Dependencies_NS = NameSpaceDefinitions.FindByUrl(Bundle2018.DeclareNameSpace.uri);
                }
                // The Dependencies element gets the b4 namespace even though the Package element
                // itself uses Node_Ns. NameSpaceDefinitions is passed on as well.
                XmlNode b4d = this.b4_Dependencies.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Dependencies", b4_Dependencies_NS);
                retval.AppendChild(b4d);
            }
            return (retval);
        } // CreateNode

        /// <summary>
        /// Attributes are matched after Trim_NS, but child elements are matched on their full Name,
        /// prefix included.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {   // Attributes.
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (attr.Name.Trim_NS())
                    {
                        // Attribute Type of type PackageType.
                        case "Type":
                            this.Type = attr.Value;
                            // Every string attribute is checked the same way: assign through the
                            // validating setter, then compare. A rejected value leaves the
                            // property at its previous value, the comparison fails, and the entry
                            // is flagged without a log line of its own.
                            if (attr.Value.Equals(Type) == false) { IsBadEntry = true; /* Bad Value */}
                            break;
                        // Attribute Version of type VersionQuad.
                        case "Version":
                            this.Version = attr.Value;
                            if (attr.Value.Equals(Version) == false) { IsBadEntry = true; /* Bad Value */}
                            break;
                        // Attribute Architecture of type ArchitectureUnrestricted.
                        case "Architecture":
                            this.Architecture = attr.Value;
                            if (attr.Value.Equals(Architecture) == false) { IsBadEntry = true; /* Bad Value */}
                            break;
                        // Attribute ResourceId of type ResouceId.
                        case "ResourceId":
                            this.ResourceId = attr.Value;
                            if (attr.Value.Equals(ResourceId) == false) { IsBadEntry = true; /* Bad Value */}
                            break;
                        // Attribute FileName of type FileName.
                        case "FileName":
                            this.FileName = attr.Value;
                            if (attr.Value.Equals(FileName) == false) { IsBadEntry = true; /* Bad Value */}
                            break;
                        // Attribute Offset of type ulong.
                        case "Offset":
                            // ulong.Parse failures are caught here, so only this attribute is
                            // affected. Worked cases: "-1" and "18446744073709551616" overflow,
                            // and "12a" is a format error. Each one flags the entry and leaves
                            // Offset null, so VerifyRequirements fails as well.
                            try
                            {
                                Offset = ulong.Parse(attr.Value);
                            }
                            catch
                            {
                                IsBadEntry = true;
                            }
                            break;
                        // Attribute Size of type ulong.
                        case "Size":
                            // Same handling as Offset; an empty Size attribute also fails to
                            // parse.
                            try
                            {
                                Size = ulong.Parse(attr.Value);
                            }
                            catch
                            {
                                IsBadEntry = true;
                            }
                            break;
                        default:
                            this.IsBadEntry = true;
                            // Unknown attribute names, such as a misspelled Offset, are flagged
                            // and logged with their value.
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
                    // Matched on the raw name. An unprefixed Resources, and a Dependencies element
                    // written with exactly the b4 prefix, are recognized; the same elements under
                    // any other prefix fall to the default branch.
                    switch (childnode.Name)
                    {
                        case "#comment":
                            XmlCommentList.Add(childnode.InnerText.FormatComment());
                            break;
                        case "b4:Dependencies":
                            Bundle2018.Dependencies b4D1 = new Bundle2018.Dependencies(childnode);
                            if (b4D1.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml);
                            }
                            // Only the first Dependencies child is kept; later ones are logged as
                            // too many and dropped.
                            if (null == this.b4_Dependencies)
                            {
                                this.b4_Dependencies = b4D1;
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", childnode.Name);
                            }
                            break;
                        case "Resources":
                            // Resources parses itself. As with Dependencies, a flagged child is
                            // still stored if it is the first one.
                            Resources Resources1 = new Resources(childnode);
                            if (Resources1.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml);
                            }
                            if (null == this.Resources)
                            {
                                this.Resources = Resources1;
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", childnode.Name);
                            }
                            break;
                        default:
                            // Unknown children are logged and skipped, and parsing continues with
                            // the next sibling.
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                            break;
                    } // switch
                }
                catch (Exception ex)
                {
                    // Catches failures from the nested constructors, so the remaining siblings are
                    // still read.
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
        /// Version, FileName, Offset, Size and a Resources child are mandatory; Type, Architecture,
        /// ResourceId and Dependencies are optional. A value rejected during parsing leaves its
        /// property null on a fresh instance, so it fails here too.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (    (null == this.Version)
                ||  (null == this.FileName)
                ||  (false == this.Offset.HasValue)
                ||  (false == this.Size.HasValue)
                ||  (null == this.Resources))
            { return (false); }
            return (true);
        } // VerifyRequirements
    } // class Package
} // namespace RepackageMsix.IBundle.Bundle2013
