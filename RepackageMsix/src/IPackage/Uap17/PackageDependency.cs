/*
 * Models a uap17 package dependency element: the common attributes live in a
 * Foundation.PackageDependency, and Type is kept on this class. The constructor clears state and,
 * given a node, parses its attributes into those fields. It sets IsBadEntry and logs the cause for
 * unknown attributes, exceptions, or a missing Name, Publisher or MinVersion. CreateNode turns the
 * fields back into an element in the uap17 namespace, and registers that namespace (and uap6 for
 * Optional) in the shared NameSpaces list when it is absent. DeepClone copies the values into a
 * new instance.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap17
{
    using IPackage = global::RepackageMsix.IPackage;
    /// <summary>
    /// Not derived from ExtensionBase; it carries its own IsBadEntry flag and comment list.
    /// </summary>
    public class PackageDependency
    {
        /// <summary>
        /// Set during parsing when any attribute is unknown, throws, or a required one is missing;
        /// the object is still filled with whatever could be read.
        /// </summary>
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Holds Name, Publisher, MinVersion, MaxMajorVersionTested, Optional and
        /// ProcessorArchitecture; Type is the only attribute stored on this class itself.
        /// </summary>
        public Foundation.PackageDependency Base_PackageDependency { get; set; } = new Foundation.PackageDependency(null);
        string? _Type = null;
        public string? Type
        {
            get
            {
                return(_Type);
            }
            set
            {
                // Null bypasses the validator so that Clear can reset the field; any other
                // rejected string is ignored and the old value stays, with no flag raised.
                if (value == null || IPackage.GeneralTypes.Statics.Validate_PackageDependencyType_String(value) == true)
                {
                    _Type = value;
                    return;
                }
            }
        }

        public PackageDependency(XmlNode? node)
        {
            // Clear runs first so that a parse starts from an empty comment list and null fields.
            Clear();
            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Base_PackageDependency.Clear();
            Type = null;
        }
        public PackageDependency DeepClone()
        {
            // Passing null skips parsing, so the copy starts from the cleared state; IsBadEntry is
            // not copied and stays false.
            PackageDependency nodeMaster = new PackageDependency(null);

            // Assigned through the setter, so the value is validated again.
            nodeMaster.Type = this.Type;
            foreach(string element in XmlCommentList)
            {
                nodeMaster.XmlCommentList.Add(element);
            }
            nodeMaster.Base_PackageDependency = Base_PackageDependency.DeepClone();

            return (nodeMaster);
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            // Look up the uap17 entry; if it is absent, register it and look it up again, so later
            // elements reuse the same prefix.
            NameSpace? NS = NameSpaceDefinitions.FindByUrl(Uap17.DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList(Uap17.DeclareNameSpace.prefix, Uap17.DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(Uap17.DeclareNameSpace.uri);
            }

            // With this XmlDocument.CreateNode overload, NS.Key becomes the element prefix and
            // NS.Value its namespace URI.
            XmlNode topNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, NodeName, NS.Value);
            // Each attribute is written only when it is non-null and non-empty, in this fixed
            // order, which sets the attribute order in the output.
            if (Base_PackageDependency.Name != null && Base_PackageDependency.Name.Length > 0)
            {
                XmlAttribute xa = WriteManifestDoc.CreateAttribute("Name");
                xa.Value = Base_PackageDependency.Name;
                topNode.Attributes.Append(xa);
            }
            if (Base_PackageDependency.MinVersion != null && Base_PackageDependency.MinVersion.Length > 0)
            {
                XmlAttribute xa = WriteManifestDoc.CreateAttribute("MinVersion");
                xa.Value = Base_PackageDependency.MinVersion;
                topNode.Attributes.Append(xa);
            }
            if (Base_PackageDependency.MaxMajorVersionTested != null && Base_PackageDependency.MaxMajorVersionTested.Length > 0)
            {
                XmlAttribute xa = WriteManifestDoc.CreateAttribute("MaxMajorVersionTested");
                xa.Value = Base_PackageDependency.MaxMajorVersionTested;
                topNode.Attributes.Append(xa);
            }
            if (Base_PackageDependency.Publisher != null && Base_PackageDependency.Publisher.Length > 0)
            {
                XmlAttribute xa = WriteManifestDoc.CreateAttribute("Publisher");
                xa.Value = Base_PackageDependency.Publisher;
                topNode.Attributes.Append(xa);
            }
            // Optional is written in the uap6 namespace, which is registered on demand the same
            // way as uap17.
            if (Base_PackageDependency.Optional != null && Base_PackageDependency.Optional.Length > 0)
            {
                NameSpace? NS2 = NameSpaceDefinitions.FindByUrl(IPackage.Uap6.DeclareNameSpace.uri);
                if (NS2 == null)
                {
                    NameSpaceDefinitions.AddToList(IPackage.Uap6.DeclareNameSpace.prefix, IPackage.Uap6.DeclareNameSpace.uri);
                    NS2 = NameSpaceDefinitions.FindByUrl(IPackage.Uap6.DeclareNameSpace.uri);
                }

                XmlAttribute xa = WriteManifestDoc.CreateAttribute(NS2.Key, "Optional", NS2.Value);
                xa.Value = Base_PackageDependency.Optional;
                topNode.Attributes.Append (xa);
            }
            // Unlike the attributes above, an empty string is still written here; only null is
            // skipped.
            if (Base_PackageDependency.ProcessorArchitecture != null)
            {
                XmlAttribute xa = WriteManifestDoc.CreateAttribute("Architecture");
                xa.Value = Base_PackageDependency.ProcessorArchitecture;
                topNode.Attributes.Append(xa);
            }


            if (Type != null && Type.Length > 0)
            {
                XmlAttribute xa = WriteManifestDoc.CreateAttribute("Type");
                xa.Value = Type;
                topNode.Attributes.Append (xa);
            }
            // Stored comments become XmlComment children of the element, in list order.
            if (XmlCommentList != null)
            {
                foreach(string element in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(element);
                    topNode.AppendChild(comment);
                }
            }

            return (topNode);
        }
        void ReadInXmlNodeData(XmlNode node)
        {
            try
            {
                // Enumerating a null Attributes collection would throw here, and the outer handler
                // would catch it.
                foreach (XmlAttribute xa in node.Attributes)
                {
                    try
                    {
                        // Names are matched after Trim_NS. Each matching case copies the raw value
                        // without checks, except Type, which goes through its validating setter.
                        switch (IPackage.GeneralTypes.Statics.Trim_NS(xa.Name))
                        {
                            case ("Name"):
                                Base_PackageDependency.Name =xa.Value;
                                break;
                            case ("Publisher"):
                                Base_PackageDependency.Publisher = xa.Value;
                                break;
                            case ("MinVersion"):
                                Base_PackageDependency.MinVersion = xa.Value;
                                break;
                            case ("MaxMajorVersionTested"):
                                Base_PackageDependency.MaxMajorVersionTested = xa.Value;
                                break;
                            case ("Optional"):
                                Base_PackageDependency.Optional = xa.Value;
                                break;
                            // Both spellings fill one property, so CreateNode writes the value
                            // back under the name Architecture whichever spelling was read.
                            case ("ProcessorArchitecture"):
                            case ("Architecture"):
                                Base_PackageDependency.ProcessorArchitecture = xa.Value;
                                break;
                            case ("Type"):
                                Type = xa.Value;
                                break;
                            default:
                                // An unknown attribute marks the entry bad, but parsing goes on
                                // with the remaining attributes.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xa.Name, xa.Value, node.Name);
                                break;
                        }
                    }
                    catch (Exception ee)
                    {
                        // The per-attribute catch lets one failing attribute be logged without
                        // stopping the loop.
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                    }
                }
            }
            catch (Exception ee)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
            }
            // Runs even after earlier errors, so a missing requirement is logged in addition to
            // any earlier problem.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        bool VerifyRequirements()
        {
            // Only null fails, so an attribute that is present with an empty value passes.
            // Example: Name and Publisher set but no MinVersion attribute returns false.
            if (Base_PackageDependency.Name == null || Base_PackageDependency.Publisher == null || Base_PackageDependency.MinVersion == null)
            {
                return (false);
            }
            return (true);
        }
    }
}
