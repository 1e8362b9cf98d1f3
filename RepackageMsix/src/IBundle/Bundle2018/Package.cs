/*
 * Holds one package entry of a 2018 bundle: Type, Version, Architecture, ResourceId and FileName
 * strings, Offset and Size numbers, and at most one Resources and one Dependencies child. Reading
 * fills these from an XmlNode. It sets IsBadEntry, and mostly logs through RepackageMsix, on
 * unknown names, rejected or unparsable values, repeated children, exceptions, or a missing
 * Version, FileName, Offset or Size. CreateNode writes back whatever is set and passes the same
 * namespace to the children. DeepClone copies each field and deep-clones the children.
 * OptionalBundle and Packages build one of these for each Package element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IBundle.Bundle2018
{
    public class Package
    {
        public bool IsBadEntry = false;

        private string _Type = null;
        /// <summary>
        /// As with the other string properties, a non-null value that fails validation leaves the
        /// previous value in place instead of throwing.
        /// </summary>
        public string Type { get { return _Type; } set { if ((value == null) || (IPackage.GeneralTypes.Statics.Validate_PackageType_String(value))) { _Type = value; } } }
        private string _Version = null;
        public string Version { get { return _Version; } set { if ((value == null) || (IPackage.GeneralTypes.Statics.Validate_VersionQuad_String(value))) { _Version = value; } } }
        private string _Architecture = null;
        public string Architecture { get { return _Architecture; } set { if ((value == null) || (IPackage.GeneralTypes.Statics.Validate_ArchitectureUnrestricted_String(value))) { _Architecture = value; } } }
        private string _ResourceId = null;
        public string ResourceId { get { return _ResourceId; } set { if ((value == null) || (IPackage.GeneralTypes.Statics.Validate_ResouceId_String(value))) { _ResourceId = value; } } }
        private string _FileName = null;
        public string FileName { get { return _FileName; } set { if ((value == null) || (IPackage.GeneralTypes.Statics.Validate_FileName_String(value))) { _FileName = value; } } }
        /// <summary>
        /// Offset and Size are nullable, so an absent or unparsable attribute stays null, which
        /// VerifyRequirements counts as missing.
        /// </summary>
        public UInt64? Offset { get; set; } = null;
        public UInt64? Size { get; set; } = null;

        /// <summary>
        /// These stay null until the matching child element is read. A second occurrence of either
        /// element is rejected during reading.
        /// </summary>
        public Resources Resources { get; set; } = null;
        public Dependencies Dependencies { get; set; } = null;
        

        public List<string> XmlCommentList { get; set; } = new List<string>();
        public Package(XmlNode node)
        {
            Clear();
            if (node == null) { return; }
            ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            this._Type = null;
            this._Version = null;
            this._Architecture = null;
            this._ResourceId = null;
            this._FileName = null;
            this.Offset = null;
            this.Size = null;
            this.Resources = null;
            this.Dependencies = null;
        }
        public Package DeepClone()
        {
            // new Package(null) returns a cleared object, which the lines below fill.
            var c = new Package(null);
            if (this.Type != null) { c.Type = (string)this._Type.Clone(); }
            if (this._Version != null) { c.Version = (string)this._Version.Clone(); }
            if (this._Architecture != null) { c.Architecture = (string)this._Architecture.Clone(); }
            if (this._ResourceId != null) { c.ResourceId = (string)this._ResourceId.Clone(); }
            if (this._FileName != null) { c.FileName = (string)this._FileName.Clone(); }
            
                // Offset and Size are nullable value types, so plain assignment copies them, null
                // included.
                c.Offset = this.Offset;

                c.Size = this.Size;

            // The children are copied through their own DeepClone, so the copy does not hold the
            // original's child objects.
            if (this.Resources != null) { c.Resources = this.Resources.DeepClone(); }
            if (this.Dependencies != null) { c.Dependencies = this.Dependencies.DeepClone(); }

            return c;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            // The element takes Node_Ns.Key as its prefix and Node_Ns.Value as its URI. The
            // attributes below are created without a namespace.
            var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            if (this.Type != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Type");
                a.Value = this.Type;
                node.Attributes.Append(a);
            }
            if (this.Version != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Version");
                a.Value = this.Version;
                node.Attributes.Append(a);
            }
            if (this.Architecture != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Architecture");
                a.Value = this.Architecture;
                node.Attributes.Append(a);
            }
            if (this.ResourceId != null)
            {
                var a = WriteManifestDoc.CreateAttribute("ResourceId");
                a.Value = this.ResourceId;
                node.Attributes.Append(a);
            }
            if (this.FileName != null)
            {
                var a = WriteManifestDoc.CreateAttribute("FileName");
                a.Value = this.FileName;
                node.Attributes.Append(a);
            }
            // Offset.ToString on the nullable gives the plain decimal digits, for example 4096
            // gives "4096", which the UInt64.Parse in reading accepts again.
            if (this.Offset != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Offset");
                a.Value = this.Offset.ToString();
                node.Attributes.Append(a);
            }
            if (this.Size != null)
            {
                var a = WriteManifestDoc.CreateAttribute("Size");
                a.Value = this.Size.ToString();
                node.Attributes.Append(a);
            }
            // Resources is always written before Dependencies, whatever their order in the input.
            if (this.Resources != null)
            {
                var newNode = this.Resources.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Resources", Node_Ns);
                node.AppendChild(newNode);
            }
            if (this.Dependencies != null)
            {
                var newNode = this.Dependencies.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Dependencies", Node_Ns);
                node.AppendChild(newNode);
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
                        case "Type":
                            this.Type = att.Value;
                            // Suppose Type holds a value that Validate_PackageType_String rejects.
                            // Type keeps its previous value, null when read fresh, so Equals fails
                            // and IsBadEntry is set without a log entry. The same pattern applies
                            // to the next four cases.
                            if (!att.Value.Equals((this.Type))) { IsBadEntry = true; }
                            break;
                        case "Version":
                            this.Version = att.Value;
                            if (!att.Value.Equals((this.Version))) { IsBadEntry = true; }
                            break;
                        case "Architecture":
                            this.Architecture = att.Value;
                            if (!att.Value.Equals((this.Architecture))) { IsBadEntry = true; }

                            break;
                        case "ResourceId":
                            this.ResourceId = att.Value;
                            if (!att.Value.Equals((this.ResourceId))) { IsBadEntry = true; }

                            break;
                        case "FileName":
                            this.FileName = att.Value;
                            if (!att.Value.Equals((this.FileName))) { IsBadEntry = true; }

                            break;
                        case "Offset":
                            // UInt64.Parse throws on values such as "-1", "abc" or anything above
                            // 18446744073709551615. The inner catch sets IsBadEntry without
                            // logging and leaves Offset null, so VerifyRequirements later logs
                            // "Missing Requirements."
                            try
                            {
                                UInt64 tempInt64 = UInt64.Parse(att.Value);
                                this.Offset = tempInt64;
                            }
                            catch { this.IsBadEntry = true; }

                            break;
                        case "Size":
                            // Parsed the same way as Offset. A failure leaves Size null, which
                            // also fails VerifyRequirements.
                            try
                            {
                                UInt64 tempInt64 = UInt64.Parse(att.Value);
                                this.Size = tempInt64;
                            }
                            catch { this.IsBadEntry = true; }

                            break; ;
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
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    // As in the attribute switch, the name is matched without its namespace
                    // prefix, so a prefixed "x:Resources" is read as Resources.
                    switch (subNode.Name.Trim_NS())
                    {
                        case Statics.StaticClass.xmlCommentString:
                            this.XmlCommentList.Add(Statics.StaticClass.FormatComment(subNode.InnerText));
                            break;
                        // A Dependencies element that comes back bad is logged, but it is still
                        // stored if it is the first one.
                        case "Dependencies":
                            var newDependencies = new Dependencies(subNode);
                            if (newDependencies.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            // Only the first Dependencies element is kept. Later ones are logged
                            // as "Too many entries." and discarded.
                            if (this.Dependencies == null) { this.Dependencies = newDependencies; }
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", subNode.Name); }
                            break;
                        case "Resources":
                            var newResources = new Resources(subNode);
                            if (newResources.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
                            }
                            // As with Dependencies, the first Resources element wins and any
                            // repeat is logged and dropped.
                            if (this.Resources == null) { this.Resources = newResources; }
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", subNode.Name); }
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
            // This runs after all attributes and children are read, so a required attribute may
            // appear in any position.
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }
        /// <summary>
        /// Type, Architecture, ResourceId and both children are optional. For example, an element
        /// with Version, FileName and Offset but no Size fails.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (
                (this.Version == null) ||
                (this.FileName == null) ||
                (this.Offset == null) ||
                (this.Size == null)
                )
            {
                return false;
            }
            return true;
        }


    } //End Class
} // End RepackageMsix.IBundle.Bundle2018
