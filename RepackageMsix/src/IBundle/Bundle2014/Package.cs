/*
 * Models one package entry of a bundle: five validated string attributes, Offset and Size as
 * unsigned 64-bit numbers, a Resources child and an optional prefixed b4 Dependencies child built
 * from the Bundle2018 types. Reading follows the same pattern as the other manifest classes: the
 * constructor clears state, parses attributes and then child nodes, flags each problem through
 * IsBadEntry, and ends with VerifyRequirements. CreateNode writes the attributes and children back
 * out and, for Dependencies, may register the b4 namespace in the shared NameSpaceDefinitions, so
 * that collection can change as a side effect of serializing. DeepClone copies the parsed values
 * but not the comments or the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2014
{
    using IBundle = global::RepackageMsix.IBundle;
    using global::RepackageMsix.IPackage.GeneralTypes;

    public class Package
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Each string property follows one rule: the setter stores null or a value its Statics
        /// validator accepts and silently ignores anything else; the backing fields are private
        /// here, so every write goes through a validator except in Clear.
        /// </summary>
        private string _Type = null;
        public string Type
        {
            get { return _Type; }
            set { if ((value == null) || (Statics.Validate_PackageType_String(value))) _Type = value; }
        }
        private string _Version = null;
        public string Version
        {
            get { return _Version; }
            set { if ((value == null) || (Statics.Validate_VersionQuad_String(value))) _Version = value; }
        }
        private string _Architecture = null;
        public string Architecture
        {
            get { return _Architecture; }
            set { if ((value == null) || (Statics.Validate_ArchitectureUnrestricted_String(value))) _Architecture = value; }
        }
        private string _ResourceId = null;
        public string ResourceId
        {
            get { return _ResourceId; }
            set { if ((value == null) || (Statics.Validate_ResouceId_String(value))) _ResourceId = value; }
        }
        private string _FileName = null;
        public string FileName
        {
            get { return _FileName; }
            set { if ((value == null) || (Statics.Validate_FileName_String(value))) _FileName = value; }
        }
        /// <summary>
        /// Offset and Size have no validator; any ulong is stored, and null means the attribute was
        /// absent or failed to parse.
        /// </summary>
        public ulong? Offset { get; set; } = null;
        public ulong? Size { get; set; } = null;
        public Resources Resources { get; set; }

        //B4 extended
        public IBundle.Bundle2018.Dependencies b4_Dependencies { get; set; }

        public Package(XmlNode node)
        {
            Clear();
            if (node != null) ReadInXmlNodeData(node);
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

            //B4 Extended
            this.b4_Dependencies = null;
        }

        /// <summary>
        /// Strings are set again through the validating setters, the nullable ulongs are value
        /// types and copy directly, and Resources and Dependencies use their own DeepClone.
        /// </summary>
        public Package DeepClone()
        {
            Package R = new Package(null);

            if (_Type != null) R.Type = (String)_Type.Clone();
            if (_Version != null) R.Version = (String)_Version.Clone();
            if (_Architecture != null) R.Architecture = (String)_Architecture.Clone();
            if (_ResourceId != null) R.ResourceId = (String)_ResourceId.Clone();
            if (_FileName != null) R.FileName = (String)_FileName.Clone();
            R.Offset = this.Offset;
            R.Size = this.Size;
            if (Resources != null) R.Resources = this.Resources.DeepClone();

            //B4 Extended
            if (b4_Dependencies != null) R.b4_Dependencies = this.b4_Dependencies.DeepClone();
            return R;
        }

        /// <summary>
        /// Attributes are appended in a fixed order (Type, Version, Architecture, ResourceId,
        /// FileName, Offset, Size) regardless of input order, followed by Resources and then
        /// Dependencies.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode PackageNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            if (this.Type != null)
            {
                XmlAttribute Type_Attribute = WriteManifestDoc.CreateAttribute("Type");
                Type_Attribute.Value = this.Type;
                PackageNode.Attributes.Append(Type_Attribute);
            }
            if (this.Version != null)
            {
                XmlAttribute Version_Attribute = WriteManifestDoc.CreateAttribute("Version");
                Version_Attribute.Value = this.Version;
                PackageNode.Attributes.Append(Version_Attribute);
            }
            if (this.Architecture != null)
            {
                XmlAttribute Architecture_Attribute = WriteManifestDoc.CreateAttribute("Architecture");
                Architecture_Attribute.Value = this.Architecture;
                PackageNode.Attributes.Append(Architecture_Attribute);
            }
            if (this.ResourceId != null)
            {
                XmlAttribute ResourceId_Attribute = WriteManifestDoc.CreateAttribute("ResourceId");
                ResourceId_Attribute.Value = this.ResourceId;
                PackageNode.Attributes.Append(ResourceId_Attribute);
            }
            if (this.FileName != null)
            {
                XmlAttribute FileName_Attribute = WriteManifestDoc.CreateAttribute("FileName");
                FileName_Attribute.Value = this.FileName;
                PackageNode.Attributes.Append(FileName_Attribute);
            }
            if (this.Offset != null)
            {
                XmlAttribute Offset_Attribute = WriteManifestDoc.CreateAttribute("Offset");
                // The nullable's ToString writes the stored number in plain decimal, so any
                // whitespace or sign present in the source text is not reproduced.
                Offset_Attribute.Value = this.Offset.ToString();
                PackageNode.Attributes.Append(Offset_Attribute);
            }
            if (this.Size != null)
            {
                XmlAttribute Size_Attribute = WriteManifestDoc.CreateAttribute("Size");
                Size_Attribute.Value = this.Size.ToString();
                PackageNode.Attributes.Append(Size_Attribute);
            }
            if (this.Resources != null)
            {
                // Resources is written in this element's own namespace, unlike Dependencies below.
                XmlNode Resources_Node = this.Resources.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Resources", Node_Ns);
                PackageNode.AppendChild(Resources_Node);
            }

            //B4 Extended
            if (b4_Dependencies != null)
            {
                // Looks up the Bundle2018 namespace by URI; if no prefix is bound yet it registers
                // "b4" and looks it up again, so the NameSpace passed on is the stored entry. A
                // URI already bound under another prefix is reused with that prefix.
                string _msb = IBundle.Bundle2018.DeclareNameSpace.uri;
                NameSpace Ns = NameSpaceDefinitions.FindByUrl(_msb);
                if (Ns == null)
                {
                    NameSpaceDefinitions.AddToList("b4", _msb);
                    Ns = NameSpaceDefinitions.FindByUrl(_msb);
                }

                XmlNode b4_Dependencies_Node = b4_Dependencies.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Dependencies", Ns);
                PackageNode.AppendChild(b4_Dependencies_Node);
            }
            return PackageNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute Xml_Attribute in node.Attributes)
            {
                try
                {
                    switch (Statics.Trim_NS(Xml_Attribute.Name))
                    {
                        case "Type": this.Type = Xml_Attribute.Value; if (!(Xml_Attribute.Value.Equals(this.Type))) this.IsBadEntry = true; break;  //xs:string
                        case "Version": this.Version = Xml_Attribute.Value; if (!(Xml_Attribute.Value.Equals(this.Version))) this.IsBadEntry = true; break;  //xs:string
                        case "Architecture": this.Architecture = Xml_Attribute.Value; if (!(Xml_Attribute.Value.Equals(this.Architecture))) this.IsBadEntry = true; break;  //xs:string
                        case "ResourceId": this.ResourceId = Xml_Attribute.Value; if (!(Xml_Attribute.Value.Equals(this.ResourceId))) this.IsBadEntry = true; break;  //xs:string
                        case "FileName": this.FileName = Xml_Attribute.Value; if (!(Xml_Attribute.Value.Equals(this.FileName))) this.IsBadEntry = true; break;  //xs:string
                        // ulong.Parse accepts surrounding whitespace and a leading sign, so
                        // Offset=" 42 " stores 42. Text such as "-1", "abc" or a value above
                        // ulong.MaxValue throws, is caught here and marks the entry bad without
                        // logging, leaving Offset null.
                        case "Offset": try { ulong v = ulong.Parse(Xml_Attribute.Value); this.Offset = v; } catch { this.IsBadEntry = true; } break; 
                        case "Size": try { ulong v = ulong.Parse(Xml_Attribute.Value); this.Size = v; } catch { this.IsBadEntry = true; } break; 
                        default: { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(Xml_Attribute.Name, Xml_Attribute.Value, node.Name); } break;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            foreach (XmlNode Xml_Node in node.ChildNodes)
            {
                try
                {
                    // Child names are matched as written, without Trim_NS: Dependencies is
                    // recognised only with the literal prefix "b4", and Resources only without a
                    // prefix; any other spelling falls to the default branch.
                    switch (Xml_Node.Name)
                    {
                        case "#comment": this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(Xml_Node.InnerText)); break;
                        //B4 Extended
                        case "b4:Dependencies": 
                            {
                                // A bad Dependencies child is logged but still stored if it is the
                                // first one.
                                IBundle.Bundle2018.Dependencies Child = new IBundle.Bundle2018.Dependencies(Xml_Node);
                                if (Child.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Xml_Node.Name, Xml_Node.InnerXml);
                                }
                                if (b4_Dependencies == null)
                                {
                                    this.b4_Dependencies = Child;
                                }
                                else
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", Xml_Node.Name);
                                }
                            }
                            break;
                        case "Resources":
                            {
                                // Same single-occurrence rule as Dependencies: the first Resources
                                // is kept even when bad, and a second one is logged and dropped.
                                Resources Child = new Resources(Xml_Node);
                                if (Child.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Xml_Node.Name, Xml_Node.InnerXml);
                                }
                                if (this.Resources == null)
                                {
                                    this.Resources = Child;
                                }
                                else
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", Xml_Node.Name);
                                }
                            }
                            break;
                        default: { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Xml_Node.Name); } break;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            if (!VerifyRequirements()) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        /// <summary>
        /// Version, FileName, Offset, Size and Resources are required; Type, Architecture,
        /// ResourceId and Dependencies are optional. A value rejected by a setter or a failed parse
        /// leaves its property null and so also fails here.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Version == null) return false;
            if (FileName == null) return false;
            if (Offset == null) return false;
            if (Size == null) return false;
            if (Resources == null) return false;
            return true;
        }
    }
}
