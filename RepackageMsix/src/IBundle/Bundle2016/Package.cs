/*
 * Models one package entry of a bundle: five validated string attributes, Offset and Size as
 * unsigned 64-bit numbers, an optional Resources child and an optional Bundle2018 Dependencies
 * child. The constructor parses attributes after Trim_NS and children by full prefixed name. Any
 * rejected, unknown, duplicate or missing item sets IsBadEntry and is logged. CreateNode writes
 * the attributes in a fixed order, then Resources in the parent's namespace, then Dependencies
 * under the Bundle2018 namespace. That namespace is registered in the shared NameSpaces collection
 * when absent. DeepClone copies everything into a fresh instance.
 */
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using System.Xml.Linq;


namespace RepackageMsix.IBundle.Bundle2016
{
    //  Each Package element represents an app package that is contained in a bundle

    public class Package
    {
        /// <summary>
        /// Set by a rejected or unknown attribute, an unparsable Offset or Size, an unknown or
        /// duplicate child, a child with its own IsBadEntry, a caught exception or a missing
        /// requirement.
        /// </summary>
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string? _Type = null;
        public string? Type
        {
            get { return _Type; }
            // Like every string property here, an invalid value is ignored and the previous value
            // kept. The reader therefore checks the stored value against its input.
            set {if(value==null || IPackage.GeneralTypes.Statics.Validate_PackageType_String(value)) _Type = value; }
        }
        private string? _Version = null;
        public string? Version
        {
            get { return _Version; }
            set {if(value==null || IPackage.GeneralTypes.Statics.Validate_VersionQuad_String(value)) _Version = value; }
        }
        private string? _Architecture = null;
        public string? Architecture
        {
            get {return _Architecture; }
            set {if(value==null || IPackage.GeneralTypes.Statics.Validate_ArchitectureUnrestricted_String (value)) _Architecture = value; }
        }
        private string? _ResourceId = null;
        public string? ResourceId
        {
            get {return _ResourceId; }
            set {if(value==null || IPackage.GeneralTypes.Statics.Validate_ResouceId_String(value)) _ResourceId = value; }
        }
        private string? _FileName = null;
        public string? FileName
        {
            get { return _FileName; }
            set { if (value == null || IPackage.GeneralTypes.Statics.Validate_FileName_String(value)) _FileName = value; }
        }
        /// <summary>
        /// Parsed with ulong.Parse, so only a non-negative whole number that fits in 64 bits is
        /// accepted. It is written back with ToString.
        /// </summary>
        public ulong? Offset { get; set; } = null;

        public ulong? Size { get; set; } = null;

        /// <summary>
        /// Required by VerifyRequirements, unlike Type, Architecture and ResourceId.
        /// </summary>
        public Resources? Resources { get; set; } = null;   //max 1

        //
        //  bundleManifestv2
        //
        public Bundle2018.Dependencies? b4_Dependencies { get; set; } = null;     //min 0, max1



        /// <summary>
        /// Clear runs first so every member starts null. A null node stops there, giving the blank
        /// instance DeepClone fills.
        /// </summary>
        public Package(XmlNode? node)
        {
            Clear();

            if (node != null) ReadInXmlNodeData(node);
        }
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
        }

        /// <summary>
        /// Offset and Size are nullable value types and copy by assignment. Resources and
        /// Dependencies go through their own DeepClone methods.
        /// </summary>
        public Package DeepClone()
        {
            Package rv = new Package(null);

            if (Type != null) rv.Type = (string)_Type.Clone();
            if (_Version != null) rv.Version = (string)_Version.Clone();
            if (_Architecture != null) rv.Architecture = (string)_Architecture.Clone();
            if(_ResourceId != null) rv.ResourceId = (string)_ResourceId.Clone();
            if (_FileName != null) rv.FileName = (string)_FileName.Clone();

            rv.Offset = Offset;
            rv.Size = Size;

            if (Resources != null) rv.Resources = Resources.DeepClone();
            if (b4_Dependencies != null) rv.b4_Dependencies = b4_Dependencies.DeepClone();

            return rv;
        }

        public XmlNode? CreateNode
            (
            XmlDocument WriteManifestDoc,
            NameSpaces NameSpaceDefinitions,
            string Node_Name,
            NameSpace Node_Ns
            )
        {
            XmlNode? rv;

            // Prefix and namespace URI come from Node_Ns. Every attribute below is unprefixed
            // because CreateAttribute is called with a bare name.
            rv = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            //
            //  Add the attribute data to the Node
            //
            if(Type!=null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Type");
                a.Value = Type;
                rv.Attributes.Append(a);
            }
            if(Version!=null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Version");
                a.Value = Version;
                rv.Attributes.Append(a);
            }
            if (Architecture != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Architecture");
                a.Value = Architecture;
                rv.Attributes.Append(a);
            }
            if (ResourceId != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("ResourceId");
                a.Value = ResourceId;
                rv.Attributes.Append(a);
            }
            if(FileName!=null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("FileName");
                a.Value = FileName;
                rv.Attributes.Append(a);
            }
            if (Offset!= null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Offset");
                // Written as decimal text, e.g. an Offset of 4096 becomes "4096".
                a.Value = Offset.ToString();
                rv.Attributes.Append(a);
            }
            if (Size != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Size");
                a.Value = Size.ToString();
                rv.Attributes.Append(a);
            }
            if(Resources!=null)
            {
                // Resources gets the same namespace this element was created with.
                XmlNode? Sub = Resources.CreateNode
                    (
                    WriteManifestDoc,
                    NameSpaceDefinitions,
                    "Resources",
                    Node_Ns
                    );
                rv.AppendChild(Sub);
            }

            //
            //  bundlev2manifest
            //
            if(b4_Dependencies!=null)
            {
                // Dependencies is written in the Bundle2018 namespace, not the parent's. If
                // NameSpaceDefinitions has no entry for that URI, one is added with prefix b4 and
                // looked up again. The entry is created once, and later calls with the same
                // collection find it.
                NameSpace? en = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri);
                if( en == null)
                {
                    NameSpaceDefinitions.AddToList("b4", global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri);
                    en = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri);
                }

                XmlNode? Sub = b4_Dependencies.CreateNode
                    (
                    WriteManifestDoc,
                    NameSpaceDefinitions,
                    "Dependencies",
                    en
                    );
                rv.AppendChild(Sub);
            }


            return rv;
        }

        /// <summary>
        /// Each attribute and each child is handled in its own try/catch. An exception from a child
        /// constructor is logged against this node and the loop continues.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode? node)
        {
            //
            //  Attributes
            //
            foreach (XmlAttribute xa in node.Attributes)
            {
                try
                {
                    // Attribute names are compared after Trim_NS, while the child switch below
                    // compares raw names.
                    string a = IPackage.GeneralTypes.Statics.Trim_NS(xa.Name);
                    switch (a)
                    {
                        case ("Type"):
                            Type = xa.Value;
                            // Reading Type back detects a value the setter rejected. Equals
                            // against null is false, so a rejected first value also marks the
                            // entry bad.
                            if (!xa.Value.Equals(Type)) IsBadEntry = true;
                            break;

                        case ("Version"):
                            Version = xa.Value;
                            if (!xa.Value.Equals(Version)) IsBadEntry = true;
                            break;

                        case ("Architecture"):
                            Architecture = xa.Value;
                            if (!xa.Value.Equals(Architecture)) IsBadEntry = true;
                            break;

                        case ("ResourceId"):
                            ResourceId = xa.Value;
                            if (!xa.Value.Equals(ResourceId)) IsBadEntry = true;
                            break;

                        case ("FileName"):
                            FileName = xa.Value;
                            if (!xa.Value.Equals(FileName)) IsBadEntry = true;
                            break;

                        case ("Offset"):
                            try
                            {
                                // ulong.Parse throws on empty text, letters, a negative number or
                                // a value above 18446744073709551615. The catch marks the entry
                                // bad without logging, Offset stays null and VerifyRequirements
                                // later reports it missing. For example, "-1" fails and "0" is
                                // accepted.
                                ulong t = ulong.Parse(xa.Value);
                                Offset = t;
                            }
                            catch
                            {
                                IsBadEntry = true;
                            }
                            break;

                        case ("Size"):
                            try
                            {
                                // Same rules as Offset; a failure leaves Size null.
                                ulong t = ulong.Parse(xa.Value);
                                Size = t;
                            }
                            catch
                            {
                                IsBadEntry = true;
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xa.Name, xa.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //
            //  Child Nodes
            //
            foreach (XmlNode x in node.ChildNodes)
            {
                try
                {
                    // Children are matched on their full Name including any prefix. Dependencies
                    // is recognised only when written with the prefix b4, and Resources only
                    // without a prefix.
                    switch (x.Name)
                    {
                        case ("#comment"):
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(x.InnerText));
                            break;
                        
                        // bundleManifestv2
                        case ("b4:Dependencies"):
                            {
                                // The child parses itself in its constructor. A bad child is still
                                // kept if it is the first, with only its flag copied up.
                                Bundle2018.Dependencies xn = new Bundle2018.Dependencies(x);
                                if (xn.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, x.Name, x.InnerXml);
                                }
                                // Only the first b4:Dependencies is kept; a second one is parsed,
                                // logged as too many and dropped.
                                if(b4_Dependencies==null) b4_Dependencies = xn;
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", x.Name);
                                }
                            }
                            break;

                        case ("Resources"):     //max 1
                            {
                                Resources xn = new Resources(x);
                                if (xn.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, x.Name, x.InnerXml);
                                }
                                // Same rule for Resources: the first wins and later ones are
                                // logged and discarded.
                                if(this.Resources==null) this.Resources = xn;
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", x.Name);
                                }
                            }
                            break;

                        // Any other child, including Dependencies under a different prefix, ends
                        // here as unknown.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, x.Name);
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
        /// Type, Architecture, ResourceId and Dependencies may be absent; the other five members
        /// must be set. An Offset or Size that failed to parse counts as absent.
        /// </summary>
        private bool VerifyRequirements()
        {
            if(Version == null) return false;
            if (FileName == null) return false;
            if (Offset == null) return false;
            if(Size == null) return false;
            if(Resources==null) return false;

            return true;
        }
    }
}
