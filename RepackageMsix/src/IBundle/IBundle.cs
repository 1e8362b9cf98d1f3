/*
 * Reads the root of a bundle manifest into objects and builds a new XmlDocument from them.
 * ReadFromManifest clears the state and requires exactly one Bundle element. It then records its
 * namespace declarations, ignorable prefixes and schema versions, and passes each child node to a
 * wrapper chosen by the child's unprefixed name. Each wrapper gets a schema index taken from a
 * one-digit prefix or from the year in the default namespace. CreateNewManifestDoc writes the root
 * attributes first, then the comment and the wrapper nodes in a fixed order. WriteToManifest and
 * the string methods all build their output through CreateNewManifestDoc.
 */
using RepackageMsix.IBundle.Build;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

namespace RepackageMsix.IBundle
{
    public class IBundle
    {
        /// <summary>
        /// Set only by the constructor and used only by the two CurrentBundleManifest methods;
        /// WriteToManifest and CreateNewManifestDoc use their own parameter of the same name
        /// instead.
        /// </summary>
        private BundleManifestSchema BundleAppxSchema = null;

        public NameSpaces NameSpaceDefinitions { get; set; } = new NameSpaces();
        /// <summary>
        /// Space-separated list of prefixes, kept in sorted order by AddToIgnorableNamespaces, or
        /// null when there are none.
        /// </summary>
        public String IgnorableNameSpaces { get; set; } = null;
        /// <summary>
        /// Integer part of the root's SchemaVersion attribute, for example 2 for "2.0"; 0 means the
        /// attribute is left out on write.
        /// </summary>
        public Int32 BundleSchemaVersion { get; set; } = 0;
        /// <summary>
        /// Index 0 to 5 taken from the year in the default xmlns URL; children with no one-digit
        /// prefix are read with this index.
        /// </summary>
        public Int32 DefaultSchemaVersion { get; set; } = 0;
        /// <summary>
        /// Text of the last comment child read; when it is null, CreateNewManifestDoc writes a
        /// fixed comment in its place.
        /// </summary>
        public String man_BundleComment { get; set; } = null;
        public Wrapper_Identity man_Identity { get; set; } = null;
        public Wrapper_Packages man_Packages { get; set; } = null;
        public Wrapper_OptionalBundle man_OptionalBundle { get; set; } = null;
        public Build.Metadata man_BuildMetadata { get; set; } = null;

        public IBundle(BundleManifestSchema Schema)
        {
            Clear();
            BundleAppxSchema = Schema;
        }

        public void Clear()
        {
            NameSpaceDefinitions.ClearList();
            IgnorableNameSpaces = null;
            man_BundleComment = null;
            man_Identity = null;
            man_Packages = null;
            man_OptionalBundle = null;
            man_BuildMetadata = null;
        }

        /// <summary>
        /// Returns false if anything went wrong, but keeps going through the remaining attributes
        /// and children so it can report every problem. The match is by qualified name anywhere in
        /// the document, so only an unprefixed Bundle element counts.
        /// </summary>
        public Boolean ReadFromManifest(XmlDocument manifest)
        {
            Boolean retVal = true;
            Clear();

            XmlNodeList bundleNodes = manifest.GetElementsByTagName("Bundle");
            // GetElementsByTagName returns an empty list rather than null, so zero matches are
            // caught by the count check as well.
            if ((bundleNodes == null) || (bundleNodes.Count == 0))
            {
                retVal = false;
                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(
                    "Bundle",
                    "Required root element named Bundle not found.");
            }
            else if (bundleNodes.Count > 1)
            {
                retVal = false;
                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(
                    "Bundle",
                    "Multiple elements named Bundle found.");
            }
            else
            {
                XmlNode root = bundleNodes[0];
                foreach (XmlAttribute att in root.Attributes)
                {
                    try
                    {
                        switch (att.Name)
                        {
                            case "IgnorableNamespaces":
                                // A double space yields an empty entry, which is passed on and
                                // stored like any other prefix.
                                String[] nssplit = att.Value.Split(' ');
                                for (Int32 i = 0; i < nssplit.Length; i++)
                                {
                                    String ns = nssplit[i];
                                    AddToIgnorableNamespaces(ns);
                                }
                                break;
                            case "SchemaVersion":
                                try
                                {
                                    // The value is truncated rather than rounded, so "1.9" gives
                                    // 1; if it can't be parsed, the previous value is kept.
                                    Double version = Convert.ToDouble(att.Value);
                                    BundleSchemaVersion = (Int32)version;
                                }
                                catch { }
                                break;
                            default:
                                if (att.Name.StartsWith("xmlns:"))
                                {
                                    // For example, "xmlns:uap" is stored under the key "uap".
                                    NameSpaceDefinitions.AddToList(att.Name.Substring(6), att.Value);
                                }
                                else if (att.Name.Equals("xmlns"))
                                {
                                    NameSpaceDefinitions.AddToList("", att.Value);
                                    // Drops the last path segment and keeps the one before it, so
                                    // ".../2016/bundle" gives "2016" and index 2. A value with no
                                    // "/" throws here, and the outer catch marks the read as
                                    // failed.
                                    String xmlFoundationUrl = att.Value.Substring(0, att.Value.LastIndexOf("/"));
                                    xmlFoundationUrl = xmlFoundationUrl.Substring(xmlFoundationUrl.LastIndexOf("/") + 1);
                                    // A year that is not listed leaves DefaultSchemaVersion at its
                                    // previous value.
                                    switch (xmlFoundationUrl)
                                    {
                                        case "2013":
                                            DefaultSchemaVersion = 0;
                                            break;
                                        case "2014":
                                            DefaultSchemaVersion = 1;
                                            break;
                                        case "2016":
                                            DefaultSchemaVersion = 2;
                                            break;
                                        case "2017":
                                            DefaultSchemaVersion = 3;
                                            break;
                                        case "2018":
                                            DefaultSchemaVersion = 4;
                                            break;
                                        case "2019":
                                            DefaultSchemaVersion = 5;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    // Any attribute other than the known ones or a namespace
                                    // declaration makes the read fail.
                                    retVal = false;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, root.Name);
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        retVal = false;
                        RepackageMsix.DumpManifestEventToEventLog_Exception(ex, root.Name);
                    }
                }

                foreach (XmlNode child in root.ChildNodes)
                {
                    try
                    {
                        // A two-character prefix with a digit sets the schema index, so
                        // "b4:Identity" is read with index 4. A longer prefix such as "build"
                        // keeps the default index, and a non-digit such as "bx" fails to convert
                        // and also keeps it.
                        String[] expTargetName = child.Name.Split(':');
                        String prefix = "";
                        String name = child.Name;
                        Int32 nodeSchemaVersion = DefaultSchemaVersion;
                        if (expTargetName.Length == 2)
                        {
                            prefix = expTargetName[0];
                            name = expTargetName[1];
                            if (prefix.Length == 2)
                            {
                                try
                                {
                                    nodeSchemaVersion = Convert.ToInt32(prefix.Substring(1));
                                }
                                catch 
                                { }
                            }
                        }
                        // Child names are matched without their prefix, so "build:Metadata" is
                        // matched as "Metadata". Unknown children
                        // mark the read as failed, but parsing carries on.
                        switch (name)
                        {
                            // XmlComment nodes report their name as "#comment". Text and
                            // whitespace nodes have other names, so they fall to the default case.
                            case "#comment":
                                man_BundleComment = child.Value;
                                break;

                            case "Identity":
                                // A second Identity child replaces the first one, and only the
                                // last one is written back; the same holds for the other cases.
                                man_Identity = new Wrapper_Identity(nodeSchemaVersion, child);
                                if (man_Identity.IsBadEntry)
                                {
                                    retVal = false;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue("Bundle", child.Name, "Bad content.");
                                }
                                break;
                            
                            case "Packages":
                                man_Packages = new Wrapper_Packages(nodeSchemaVersion, child);
                                if (man_Packages.IsBadEntry)
                                {
                                    retVal = false;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue("Bundle", child.Name, "Bad content.");
                                }
                                break;
                            
                            case "OptionalBundle":
                                man_OptionalBundle = new Wrapper_OptionalBundle(nodeSchemaVersion, child);
                                if (man_OptionalBundle.IsBadEntry)
                                {
                                    retVal = false;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue("Bundle", child.Name, "Bad content.");
                                }
                                break;
                            
                            case "Metadata":
                                // Metadata is built without a schema index.
                                man_BuildMetadata = new Build.Metadata(child);
                                if (man_BuildMetadata.IsBadEntry)
                                {
                                    retVal = false;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue("Bundle", child.Name, "Bad content.");
                                }
                                break;
                            
                            default:
                                retVal = false;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement("Bundle", child.Name);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        retVal = false;
                        RepackageMsix.DumpManifestEventToEventLog_Exception(ex, "Bundle");
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns false instead of throwing when the document can't be built or the file can't be
        /// saved.
        /// </summary>
        public Boolean WriteToManifest(String filename, BundleManifestSchema BundleAppxSchema)
        {
            try
            {
                XmlDocument doc = CreateNewManifestDoc(BundleAppxSchema, false);
                if (doc != null)
                {
                    // With PreserveWhitespace off, XmlDocument.Save writes indented output.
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
        /// When forDisplay is true, the root is placed in the bundle namespace. Otherwise it is in
        /// the default namespace read in, the one its children are written in, so they need no
        /// xmlns of their own. Returns null on any exception.
        /// </summary>
        public XmlDocument CreateNewManifestDoc(BundleManifestSchema BundleAppxSchema, Boolean forDisplay)
        {
            try
            {
                XmlDocument retVal = new XmlDocument();

                XmlDeclaration xmldecl;
                xmldecl = retVal.CreateXmlDeclaration("1.0", "utf-8", null);
                retVal.AppendChild(xmldecl);

                // The schemas are only attached to the document here; no validation is run.
                foreach (XmlSchema schema in BundleAppxSchema.GetSchemas())
                {
                    retVal.Schemas.Add(schema);
                }

                XmlNode root;
                if (forDisplay)
                {
                    root = retVal.CreateNode(XmlNodeType.Element, "Bundle", StaticClass.BundleXmlFoundationUrl);
                }
                else
                {
                    // The default namespace read in, so children created in it need no xmlns of
                    // their own.
                    root = retVal.CreateNode(XmlNodeType.Element, "Bundle", NameSpaceDefinitions.FindUrl(""));
                }

                // Two passes keep the unprefixed xmlns ahead of the prefixed ones. A namespace
                // read in is declared only if some supplied schema has that target URL. Namespaces
                // a wrapper adds later in this call are not declared on the root.
                foreach (XmlSchema schema in BundleAppxSchema.GetSchemas())
                {
                    NameSpace ns = NameSpaceDefinitions.FindByUrl(schema.TargetNamespace);
                    if (ns != null)
                    {
                        if ((ns.Key == null) || (ns.Key.Length == 0))
                        {
                            XmlAttribute xmlns = retVal.CreateAttribute("xmlns");
                            xmlns.Value = ns.Value;
                            root.Attributes.Append(xmlns);
                        }
                    }
                }

                foreach (XmlSchema schema in BundleAppxSchema.GetSchemas())
                {
                    NameSpace ns = NameSpaceDefinitions.FindByUrl(schema.TargetNamespace);
                    if (ns != null)
                    {
                        if ((ns.Key != null) && (ns.Key.Length > 0))
                        {
                            XmlAttribute xmlns = retVal.CreateAttribute("xmlns:" + ns.Key);
                            xmlns.Value = ns.Value;
                            root.Attributes.Append(xmlns);
                        }
                    }
                }

                // For example, 2 is written as "2.0".
                if (BundleSchemaVersion > 0)
                {
                    XmlAttribute schemaVersion = retVal.CreateAttribute("SchemaVersion");
                    schemaVersion.Value = BundleSchemaVersion + ".0";
                    root.Attributes.Append(schemaVersion);
                }

                XmlAttribute ignorableNamespaces;
                // Always appended, so a bundle with no ignorable prefixes is written with
                // IgnorableNamespaces="".
                ignorableNamespaces = retVal.CreateAttribute("IgnorableNamespaces");
                ignorableNamespaces.Value = "";
                // Only a declared prefix that the IgnorableNameSpaces read in (or added since) lists
                // is written, so a prefix the source required stays required.
                foreach (NameSpace ns in NameSpaceDefinitions.Namespaces)
                {
                    // Prefixes come out in the order of the declaration list, not in the sorted
                    // order of IgnorableNameSpaces.
                    if (IgnorableNameSpaces != null && IgnorableNameSpaces.Split(' ').Contains(ns.Key))
                    {
                        if (ignorableNamespaces.Value.Length > 0) ignorableNamespaces.Value += " ";
                        ignorableNamespaces.Value += ns.Key;
                    }
                }
                root.Attributes.Append(ignorableNamespaces);

                retVal.AppendChild(root);

                // Length is never negative, so any non-null comment is written, including an empty
                // one.
                if ((man_BundleComment != null) && (man_BundleComment.Length >= 0))
                {
                    XmlComment commentNode = retVal.CreateComment(man_BundleComment);
                    root.AppendChild(commentNode);
                }
                else
                {
                    XmlComment commentNode = retVal.CreateComment("Bundle created by ZalsaTia.");
                    root.AppendChild(commentNode);
                }

                // Children are written in this fixed order whatever order they were read in; a
                // wrapper that returns null is skipped.
                if (man_Identity != null)
                {
                    XmlNode theNode = man_Identity.CreateNode(retVal, NameSpaceDefinitions);
                    if (theNode != null)
                    {
                        root.AppendChild(theNode);
                    }
                }

                if (man_Packages != null)
                {
                    // Packages yields a list of nodes that are appended straight under the root.
                    List<XmlNode> theNodes = man_Packages.CreateNode(retVal, NameSpaceDefinitions);
                    if (theNodes != null)
                    {
                        foreach (XmlNode theNode in theNodes)
                        {
                            root.AppendChild(theNode);
                        }
                    }
                }

                if (man_OptionalBundle != null)
                {
                    XmlNode theNode = man_OptionalBundle.CreateNode(retVal, NameSpaceDefinitions);
                    if (theNode != null)
                    {
                        root.AppendChild(theNode);
                    }
                }

                if (man_BuildMetadata != null)
                {
                    XmlNode theNode = man_BuildMetadata.CreateNode(retVal, NameSpaceDefinitions);
                    if (theNode != null)
                    {
                        root.AppendChild(theNode);
                    }
                }
                return retVal;
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Inserts a prefix into the sorted list without duplicating it. With "b uap", adding
        /// "desktop" passes "b", stops before "uap" and gives "b desktop uap"; adding "b" again
        /// hits the equal case and writes it once. The result is sorted only if the list was sorted
        /// before.
        /// </summary>
        public void AddToIgnorableNamespaces(String name)
        {
            if ((IgnorableNameSpaces == null) || (IgnorableNameSpaces.Length == 0))
            {
                IgnorableNameSpaces = name;
            }
            else
            {
                String[] arr = IgnorableNameSpaces.Split(' ');
                String retVal = "";
                Boolean hasInserted = false;
                foreach (String val in arr)
                {
                    Int32 compRes = name.CompareTo(val);
                    if (compRes < 0)
                    {
                        if (!hasInserted)
                        {
                            if (retVal.Length > 0) retVal += " ";
                            retVal += name;
                            hasInserted = true;
                        }
                        // Once the new name is placed, retVal is non-empty, so each later value
                        // still gets its separating space.
                        retVal += " ";
                        retVal += val;
                    }
                    else if (compRes == 0)
                    {
                        if (retVal.Length > 0) retVal += " ";
                        retVal += name;
                        hasInserted = true;
                    }
                    else
                    {
                        if (retVal.Length > 0) retVal += " ";
                        retVal += val;
                    }
                }
                // A name that sorts after every entry is appended at the end.
                if (!hasInserted)
                {
                    if (retVal.Length > 0) retVal += " ";
                    retVal += name;
                }
                IgnorableNameSpaces = retVal;
            }
        }

        public String CurrentBundleManifestToString()
        {
            try
            {
                // If the document can't be built, doc is null and the next line throws, so the
                // catch returns the message text instead.
                XmlDocument doc = CreateNewManifestDoc(this.BundleAppxSchema, false);
                doc.PreserveWhitespace = false;
                // Putting a newline after each '>' gives roughly one tag per line, with no
                // indentation.
                return doc.OuterXml.Replace(">", ">\n");
            }
            catch (Exception ex)
            {
                return "***** Data to create manifest is invalid ***\n\n" + ex.Message;
            }
        }

        /// <summary>
        /// Indents with tabs. It removes the empty xmlns="" declarations that appear when children
        /// have no namespace under a namespaced root. If writing fails, it falls back to the
        /// one-tag-per-line form.
        /// </summary>
        public String BundleManifestDocToPrettyString(XmlDocument doc)
        {
            try
            {
                var stringBuilder = new System.Text.StringBuilder();
                var settings = new XmlWriterSettings
                {
                    Indent = true,
                    IndentChars = "\t",
                    Encoding = System.Text.Encoding.UTF8
                };
                using (XmlWriter xmlWriter = XmlWriter.Create(stringBuilder, settings))
                {
                    doc.Save(xmlWriter);
                }
                return stringBuilder.ToString().Replace("xmlns=\"\"", "");
            }
            catch
            {
                doc.PreserveWhitespace = true;
                return doc.OuterXml.Replace(">", ">\n");
            }
        }

        public String CurrentBundleManifestToPrettyString()
        {
            // The display form puts the root in the bundle namespace. Returns an empty string when
            // the document can't be built.
            XmlDocument doc = CreateNewManifestDoc(BundleAppxSchema, true);
            if (doc != null)
            {
                return BundleManifestDocToPrettyString(doc);
            }
            return "";
        }
    }
}
