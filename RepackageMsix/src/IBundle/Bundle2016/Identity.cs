/*
 * Holds a bundle identity's three attributes, Name, Publisher and Version, each a string that must
 * pass a validator from IPackage.GeneralTypes.Statics before it is stored. The constructor parses
 * an element's attributes into these properties and flags any that are unknown, rejected or
 * missing. CreateNode writes them back as unprefixed attributes on a new element. Child elements
 * are not read.
 */
using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using System.Xml.Linq;


namespace RepackageMsix.IBundle.Bundle2016
{
    //  https://learn.microsoft.com/en-us/uwp/schemas/bundlemanifestschema/element-identity

    //  Specifies the identity of a bundle that is used to ensure that only software from a certain publisher can be used to update this bundle

    public class Identity
    {
        /// <summary>
        /// Set by an unknown or rejected attribute, a caught exception or a missing attribute.
        /// Bundle reads it after construction to flag itself.
        /// </summary>
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Public backing field; writing it directly skips the validator that the Name setter runs.
        /// </summary>
        public string? _Name = null;
        public string? Name
        {
            get { return _Name; }
            // A value that fails validation is dropped without an exception and the previous value
            // stays. Callers detect a rejection by reading the property back, as ReadInXmlNodeData
            // does.
            set { if (value == null || IPackage.GeneralTypes.Statics.Validate_PackageName_String(value)) _Name = value; }
        }
        public string? _Publisher = null;
        public string? Publisher
        {
            get { return _Publisher; }
            set { if (value == null || IPackage.GeneralTypes.Statics.Validate_Publisher_2010_v2_String(value)) _Publisher = value; }
        }
        public string? _Version = null;
        public string? Version
        {
            get { return _Version; }
            set {if(value==null || IPackage.GeneralTypes.Statics.Validate_VersionQuad_String(value)) _Version = value; }
        }

        public Identity(XmlNode? node)
        {
            Clear();

            if (node != null) ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            _Name = null;
            _Publisher = null;
            _Version = null;
        }

        public Identity DeepClone()
        {
            // Assigns through the validating setters; stored values already passed the same check.
            // Comments and IsBadEntry are not copied.
            Identity rv = new Identity(null);

            if (_Name != null) rv.Name = (string)_Name.Clone();
            if (_Publisher != null) rv.Publisher = (string)_Publisher.Clone();
            if (_Version != null) rv.Version = (string)_Version.Clone();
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

            // Attributes are created with a bare name, so they carry no prefix even when the
            // element uses Node_Ns's prefix.
            rv = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            //
            //  Add the attribute data to the Node
            //
            if (Name != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Name");
                a.Value = Name;
                rv.Attributes.Append(a);
            }
            if (Publisher != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Publisher");
                a.Value = Publisher;
                rv.Attributes.Append(a);
            }
            if (Version != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Version");
                a.Value = Version;
                rv.Attributes.Append(a);
            }

            return rv;
        }

        private void ReadInXmlNodeData(XmlNode? node)
        {
            //
            //  Attributes
            //
            foreach (XmlAttribute xa in node.Attributes)
            {
                try
                {
                    string a = IPackage.GeneralTypes.Statics.Trim_NS(xa.Name);
                    switch (a)
                    {
                        case ("Name"):
                            // If the validator rejects the text, Name keeps its earlier value
                            // (null on a first read), the comparison fails and the entry is marked
                            // bad. VerifyRequirements then also reports Name as missing.
                            Name = xa.Value;
                            if (!xa.Value.Equals(Name)) IsBadEntry = true;
                            break;

                        case ("Publisher"):
                            Publisher = xa.Value;
                            if (!xa.Value.Equals(Publisher)) IsBadEntry = true;
                            break;

                        case ("Version"):
                            Version = xa.Value;
                            if (!xa.Value.Equals(Version)) IsBadEntry = true;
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
            //  none for this node

            if (!VerifyRequirements())
            {
                // Reached when any of the three attributes was absent or rejected. The log entry
                // carries the element's inner text.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (Name == null) return false;
            if (Publisher == null) return false;
            if (Version == null) return false;

            return true;
        }
    }
}
