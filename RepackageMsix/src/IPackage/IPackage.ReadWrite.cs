/*
 * Reads the single root Package element of an app manifest into this object's sections, and builds
 * a new manifest document back from those sections. ReadFromManifest first calls Clear. It then
 * records the namespace declarations and the ignorable prefix list from the root's attributes, and
 * hands each known child element to the constructor of the matching section class. Anything
 * unknown, bad or throwing is logged and flagged, and reading still continues with the rest.
 * CreateNewManifestDoc writes the namespaces found both in the schema set and in the stored
 * definitions, then asks each non-null section to build its own node against the same
 * NameSpaceDefinitions, in a fixed order. WriteToManifest saves that document to a file, and
 * AddToIgnorableNamespaces keeps IgnorableNameSpaces as a space-separated list that new entries
 * are merged into by sort order.
 */
using System;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.Foundation;

namespace RepackageMsix.IPackage
{
    public partial class IPackage
    {
        /// <summary>
        /// Space-separated prefixes such as "a b", or null after Clear. AddToIgnorableNamespaces
        /// merges entries into it in sort order, and CreateNewManifestDoc writes only those
        /// declared prefixes that appear in this list.
        /// </summary>
        public string IgnorableNameSpaces
        {
            get;
            set;
        }

        /// <summary>
        /// Text of the last comment node found directly under Package while reading. It is written
        /// back as the first child of the root; when it is null, a fixed default comment is written
        /// instead.
        /// </summary>
        public string man_PackageComment
        {
            get;
            set;
        }

        /// <summary>
        /// Prefix-to-URL pairs taken from the root's xmlns attributes, with the default namespace
        /// stored under an empty key. The object is created once; Clear empties it rather than
        /// replacing it, and every section's CreateNode receives it to resolve prefixes.
        /// </summary>
        public NameSpaces NameSpaceDefinitions
        {
            get;
            set;
        } = new NameSpaces();

        /// <summary>
        /// This and each section below stays null when its element is absent from the source, and
        /// CreateNewManifestDoc then writes nothing for it.
        /// </summary>
        public Foundation.Identity man_Identity
        {
            get;
            set;
        }

        public Foundation.Properties man_Properties
        {
            get;
            set;
        }

        public Foundation.Resources man_Resources
        {
            get;
            set;
        }

        public Foundation.Dependencies man_Dependencies
        {
            get;
            set;
        }

        public Foundation.Capabilities man_Capabilities
        {
            get;
            set;
        }

        public GenTemplate.Metadata man_GenTemplate
        {
            get;
            set;
        }

        public Foundation.PackageExtensions man_PackageExtensions
        {
            get;
            set;
        }

        public Foundation.Applications man_Applications
        {
            get;
            set;
        }

        public Build.Metadata man_BuildMetadata
        {
            get;
            set;
        }

        /// <summary>
        /// Starts from the same empty state that ReadFromManifest resets to before reading.
        /// </summary>
        public IPackage()
        {
            Clear();
        }

        /// <summary>
        /// The NameSpaces instance is emptied in place rather than replaced, so any other holder of
        /// a reference to it sees the cleared list.
        /// </summary>
        public void Clear()
        {
            this.NameSpaceDefinitions.ClearList();
            this.IgnorableNameSpaces = null;
            this.man_PackageComment = null;

            this.man_Identity = null;
            this.man_Properties = null;
            this.man_Resources = null;
            this.man_Dependencies = null;
            this.man_Capabilities = null;
            this.man_PackageExtensions = null;
            this.man_Applications = null;
            this.man_GenTemplate = null;
            this.man_BuildMetadata = null;
        }

        /// <summary>
        /// Returns true only when there is exactly one Package element and every root attribute and
        /// every child handled went through without an unknown name, a bad entry or an exception.
        /// Each problem is logged and makes the result false, but reading goes on, so a false
        /// result can still leave most sections filled. unpackfolder is passed only to the
        /// Applications section.
        /// </summary>
        public bool ReadFromManifest(XmlDocument manifest, string unpackfolder)
        {
            bool bolRetval = true;
            // Earlier content is dropped before reading, even if the read then fails.
            Clear();
            // GetElementsByTagName matches the qualified name at any depth of the document, so a
            // nested element named Package also counts toward the total checked below.
            XmlNodeList xnl = manifest.GetElementsByTagName("Package");
            if ((xnl != null) && (xnl.Count > 0))
            {
                // No match is handled by the outer else and more than one match by the inner else;
                // in both cases nothing is read.
                if (xnl.Count <= 1)
                {
                    XmlNode xn = xnl[0];
                    foreach (XmlAttribute xa in xn.Attributes)
                    {
                        // Each attribute has its own try block, so one that throws is logged and
                        // the loop goes on with the next attribute.
                        try
                        {
                            if (xa.Name == "IgnorableNamespaces")
                            {
                                // Splitting on single spaces and merging the entries one by one
                                // keeps the stored list ordered: "b a" is stored as "a b".
                                string[] ins = xa.Value.Split(' ');
                                foreach (string s in ins)
                                {
                                    this.AddToIgnorableNamespaces(s);
                                }
                            }
                            else if (xa.Name.StartsWith("xmlns:"))
                            {
                                // The six characters of "xmlns:" are cut off, so the attribute
                                // xmlns:uap is stored under the key "uap".
                                this.NameSpaceDefinitions.AddToList(xa.Name.Substring(6), xa.Value);
                            }
                            else if (xa.Name.Equals("xmlns"))
                            {
                                // The default namespace goes under the empty key, which
                                // CreateNewManifestDoc writes back as a plain xmlns attribute.
                                this.NameSpaceDefinitions.AddToList("", xa.Value);
                            }
                            else
                            {
                                // Any other root attribute is not kept; it is logged and makes the
                                // result false.
                                bolRetval = false;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xa.Name, xa.Value, xn.Name);
                            }
                        }
                        catch (Exception ex)
                        {
                            bolRetval = false;
                            RepackageMsix.DumpManifestEventToEventLog_Exception(ex, xn.Name);
                        }
                    }
                    // ChildNodes holds only the direct children, comments included. An element
                    // that appears twice replaces the section read before it.
                    foreach (XmlNode xn2 in xn.ChildNodes)
                    {
                        try
                        {
                            // Matching is on the qualified name, so the two metadata cases match
                            // only when the source uses exactly the prefixes build and
                            // genTemplate.
                            switch (xn2.Name)
                            {
                                // XmlNode.Name of a comment node is "#comment"; when there are
                                // several comments, the last one wins.
                                case "#comment":
                                    this.man_PackageComment = xn2.Value;
                                    break;
                                case "Identity":
                                    // Each section constructor parses its own element, and
                                    // IsBadEntry is read afterwards to report content the section
                                    // rejected.
                                    this.man_Identity = new Foundation.Identity(xn2);
                                    if (this.man_Identity.IsBadEntry)
                                    {
                                        bolRetval = false;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue("Package", xn2.Name, "Bad content.");
                                    }
                                    break;
                                case "Properties":
                                    this.man_Properties = new Foundation.Properties(xn2);
                                    if (this.man_Properties.IsBadEntry)
                                    {
                                        bolRetval = false;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue("Package", xn2.Name, "Bad content.");
                                    }
                                    break;
                                case "Resources":
                                    this.man_Resources = new Foundation.Resources(xn2);
                                    if (this.man_Resources.IsBadEntry)
                                    {
                                        bolRetval = false;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue("Package", xn2.Name, "Bad content.");
                                    }
                                    break;
                                case "Dependencies":
                                    this.man_Dependencies = new Foundation.Dependencies(xn2);
                                    if (this.man_Dependencies.IsBadEntry)
                                    {
                                        bolRetval = false;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue("Package", xn2.Name, "Bad content.");
                                    }
                                    break;
                                case "Capabilities":
                                    this.man_Capabilities = new Foundation.Capabilities(xn2);
                                    if (this.man_Capabilities.IsBadEntry)
                                    {
                                        bolRetval = false;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue("Package", xn2.Name, "Bad content.");
                                    }
                                    break;
                                case "Extensions":
                                    this.man_PackageExtensions = new Foundation.PackageExtensions(xn2);
                                    if (this.man_PackageExtensions.IsBadEntry)
                                    {
                                        bolRetval = false;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue("Package", xn2.Name, "Bad content.");
                                    }
                                    break;
                                case "Applications":
                                    // Applications is the only section that also receives the
                                    // unpack folder.
                                    this.man_Applications = new Foundation.Applications(xn2, unpackfolder);
                                    if (this.man_Applications.IsBadEntry)
                                    {
                                        bolRetval = false;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue("Package", xn2.Name, "Bad content.");
                                    }
                                    break;
                                case "build:Metadata":
                                    this.man_BuildMetadata = new Build.Metadata(xn2);
                                    if (this.man_BuildMetadata.IsBadEntry)
                                    {
                                        bolRetval = false;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue("Package", xn2.Name, "Bad content.");
                                    }
                                    break;
                                case "genTemplate:Metadata":
                                    this.man_GenTemplate = new GenTemplate.Metadata(xn2);
                                    if (this.man_GenTemplate.IsBadEntry)
                                    {
                                        bolRetval = false;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue("Package", xn2.Name, "Bad content.");
                                    }
                                    break;
                                // Any other child, including text or whitespace nodes if present,
                                // is passed over without logging and without affecting the result.
                                default:
                                    if (GeneralTypes.Statics.Trim_NS(xn2.Name).Equals("PhoneIdentity"))
                                    {
                                        break;
                                    }
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception while parsing one child is logged against the Package
                            // element, and reading continues with the next child.
                            bolRetval = false;
                            RepackageMsix.DumpManifestEventToEventLog_Exception(ex, xn.Name);
                        }
                    }
                }
                else
                {
                    bolRetval = false;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement("Package", "Multiple elements named Package found.");
                }
            }
            else
            {
                bolRetval = false;
                RepackageMsix.DumpManifestEventToEventLog_UnknownElement("Package", "Required root element named Package not found.");
            }
            return bolRetval;
        }

        /// <summary>
        /// Returns false both when the document could not be built and when saving throws, for
        /// example on a bad path. The file is written from the non-display form, in which
        /// namespaces appear only as literal xmlns attributes.
        /// </summary>
        public bool WriteToManifest(string filename, AppXManifestSchema AppxSchema)
        {
            try
            {
                XmlDocument doc = CreateNewManifestDoc(AppxSchema, false);
                if (doc != null)
                {
                    // With PreserveWhitespace set to false, Save writes the output indented.
                    doc.PreserveWhitespace = false;
                    doc.Save(filename);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Returns null on any exception. forDisplay changes only how the root element is created;
        /// the attributes, comment and sections are built the same way in both cases.
        /// </summary>
        public XmlDocument CreateNewManifestDoc(AppXManifestSchema AppxSchema, bool forDisplay)
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                //// Make it UTF-8!
                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                doc.AppendChild(xmldecl);


                // The schemas are only attached to the document's schema set; nothing here
                // validates against them.
                foreach (System.Xml.Schema.XmlSchema schema in AppxSchema.GetSchemas())
                {
                    doc.Schemas.Add(schema);
                }

                XmlNode root;
                // For display, the root is created in the foundation namespace. For the file it
                // has no namespace URI, and the namespace is carried only by the xmlns attribute
                // added below.
                if (forDisplay)
                {
                    root = doc.CreateNode(XmlNodeType.Element, "Package", Statics.StaticClass.XmlFoundationUrl);
                }
                else
                {
                    root = doc.CreateNode(XmlNodeType.Element, "Package", null);
                }

                // The first pass writes the default namespace. A schema's target namespace gets an
                // attribute only if a stored definition with that URL exists and has an empty key.
                // Stored namespaces that match no schema are not written at all.
                foreach (System.Xml.Schema.XmlSchema schema in AppxSchema.GetSchemas())
                {
                    // look up the namespace url
                    NameSpace myspace = this.NameSpaceDefinitions.FindByUrl(schema.TargetNamespace);
                    if (myspace != null)
                    {
                        if ((myspace.Key == null) || (myspace.Key.Length == 0))
                        {
                            XmlAttribute nd = doc.CreateAttribute("xmlns");
                            nd.Value = myspace.Value;
                            root.Attributes.Append(nd);
                        }
                    }
                }

                // The second pass writes prefixed declarations in schema order, so the plain xmlns
                // attribute always comes before them. For example, a stored pair uap=URL whose URL
                // is a schema's target namespace becomes xmlns:uap="URL".
                foreach (System.Xml.Schema.XmlSchema schema in AppxSchema.GetSchemas())
                {
                    NameSpace myspace = this.NameSpaceDefinitions.FindByUrl(schema.TargetNamespace);
                    if ((myspace != null))
                    {
                        if ((myspace.Key != null) && (myspace.Key.Length > 0))
                        {
                            XmlAttribute nd = doc.CreateAttribute("xmlns:" + myspace.Key);
                            nd.Value = myspace.Value;
                            root.Attributes.Append(nd);
                        }
                    }
                }

                // Only a declared prefix that the source listed as ignorable, or that was added as
                // ignorable since, is written as one, so a prefix the source required stays required.
                XmlAttribute atm = doc.CreateAttribute("IgnorableNamespaces");
                // The list is built in NameSpaceDefinitions order, not in the order of
                // IgnorableNameSpaces, and the attribute is added even when it stays empty.
                atm.Value = "";
                foreach (NameSpace myspace in this.NameSpaceDefinitions.Namespaces)
                {
                    if (this.IgnorableNameSpaces != null && this.IgnorableNameSpaces.Split(' ').Contains(myspace.Key))
                    {
                        if (atm.Value.Length > 0)
                        {
                            atm.Value += " ";
                        }
                        atm.Value += myspace.Key;
                    }
                }
                root.Attributes.Append(atm);

                // The root is attached only after its attributes are in place; the comment and the
                // sections are then appended as its children.
                doc.AppendChild(root);

                // A stored comment is written back as the root's first child; without one, a fixed
                // default comment takes its place.
                if (this.man_PackageComment != null && this.man_PackageComment.Length >= 0)
                {
                    XmlComment comment = doc.CreateComment(this.man_PackageComment);
                    root.AppendChild(comment);
                }
                else
                {
                    XmlComment comment = doc.CreateComment("Package created by ZalsaTia.");
                    root.AppendChild(comment);
                }

                // Sections are appended in this fixed order: Identity, Properties, Resources,
                // Dependencies, Capabilities, Applications, Extensions, then the genTemplate and
                // build metadata. A section whose CreateNode returns null is left out.
                if (this.man_Identity != null)
                {
                    XmlNode node = this.man_Identity.CreateNode(doc, this.NameSpaceDefinitions);
                    if (node != null)
                    {
                        root.AppendChild(node);
                    }
                }

                if (this.man_Properties != null)
                {
                    XmlNode node = this.man_Properties.CreateNode(doc, this.NameSpaceDefinitions);
                    if (node != null)
                    {
                        root.AppendChild(node);
                    }
                }

                if (this.man_Resources != null)
                {
                    XmlNode node = this.man_Resources.CreateNode(doc, this.NameSpaceDefinitions);
                    if (node != null)
                    {
                        root.AppendChild(node);
                    }
                }

                if (this.man_Dependencies != null)
                {
                    XmlNode node = this.man_Dependencies.CreateNode(doc, this.NameSpaceDefinitions);
                    if (node != null)
                    {
                        root.AppendChild(node);
                    }
                }

                if (this.man_Capabilities != null)
                {
                    XmlNode node = this.man_Capabilities.CreateNode(doc, this.NameSpaceDefinitions);
                    if (node != null)
                    {
                        root.AppendChild(node);
                    }
                }

                if (this.man_Applications != null)
                {
                    XmlNode node = this.man_Applications.CreateNode(doc, this.NameSpaceDefinitions);
                    if (node != null)
                    {
                        root.AppendChild(node);
                    }
                }

                if (this.man_PackageExtensions != null)
                {
                    XmlNode node = this.man_PackageExtensions.CreateNode(doc, this.NameSpaceDefinitions);
                    if (node != null)
                    {
                        root.AppendChild(node);
                    }
                }

                if (this.man_GenTemplate != null)
                {
                    XmlNode node = this.man_GenTemplate.CreateNode(doc, this.NameSpaceDefinitions);
                    if (node != null)
                    {
                        root.AppendChild(node);
                    }
                }

                if (this.man_BuildMetadata != null)
                {
                    XmlNode node = this.man_BuildMetadata.CreateNode(doc, this.NameSpaceDefinitions);
                    if (node != null)
                    {
                        root.AppendChild(node);
                    }
                }
                return doc;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Merges one name into the space-separated list while walking the existing entries. The
        /// name is inserted before the first entry that sorts after it under the culture-sensitive
        /// string.CompareTo. An equal entry is replaced by the name, so it appears only once, and a
        /// name that sorts after every entry goes at the end. Order is kept only if the list was
        /// already in order. Example: with "a c", adding "b" gives "a b c", and adding "a" leaves
        /// "a c".
        /// </summary>
        public void AddToIgnorableNamespaces(string name)
        {
            if ((this.IgnorableNameSpaces != null) && (this.IgnorableNameSpaces.Length > 0))
            {
                string[] spacesAcceptable = this.IgnorableNameSpaces.Split(' ');
                string adjustedAcceptable = "";
                bool added = false;
                foreach (string s in spacesAcceptable)
                {
                    int comparenumber = name.CompareTo(s);
                    if (comparenumber < 0)
                    {
                        if (!added)
                        {
                            if (adjustedAcceptable.Length > 0)
                            {
                                adjustedAcceptable += " ";
                            }
                            adjustedAcceptable += name;
                            added = true;
                        }
                        // Once the name is placed, the remaining entries are copied with a
                        // separator. adjustedAcceptable cannot be empty at this point, because the
                        // name was just written or was written earlier.
                        adjustedAcceptable += " ";
                        adjustedAcceptable += s;
                    }
                    else if (comparenumber == 0)
                    {
                        if (adjustedAcceptable.Length > 0)
                        {
                            adjustedAcceptable += " ";
                        }
                        adjustedAcceptable += name;
                        added = true;
                    }
                    else
                    {
                        if (adjustedAcceptable.Length > 0)
                        {
                            adjustedAcceptable += " ";
                        }
                        adjustedAcceptable += s;
                    }
                }
                // Reached when the name sorts after every existing entry.
                if (!added)
                {
                    if (adjustedAcceptable.Length > 0)
                    {
                        adjustedAcceptable += " ";
                    }
                    adjustedAcceptable += name;
                }
                this.IgnorableNameSpaces = adjustedAcceptable;
            }
            else
            {
                // A null or empty list simply becomes the name.
                this.IgnorableNameSpaces = name;
            }
        }
    }
}
