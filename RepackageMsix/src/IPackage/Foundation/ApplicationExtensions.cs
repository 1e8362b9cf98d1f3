using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Foundation
{
    /// <summary>
    /// The Extensions element of an Application: one list per manifest namespace, filled by the
    /// namespace of each Extension child. Unprefixed (foundation) extensions are not kept.
    /// </summary>
    public class ApplicationExtensions
    {
        /// <summary>
        /// Set by any unknown attribute, unknown child, rejected extension or exception while
        /// reading, and never cleared afterwards. A DeepClone starts with it false.
        /// </summary>
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<Uap.ApplicationExtension> Uap_ExtensionsList { get; set; } = new List<Uap.ApplicationExtension>();
        public List<Uap2.ApplicationExtension> Uap2_ExtensionsList { get; set; } = new List<Uap2.ApplicationExtension>();
        public List<Uap3.ApplicationExtension> Uap3_ExtensionsList { get; set; } = new List<Uap3.ApplicationExtension>();
        public List<Uap4.ApplicationExtension> Uap4_ExtensionsList { get; set; } = new List<Uap4.ApplicationExtension>();
        public List<Uap5.ApplicationExtension> Uap5_ExtensionsList { get; set; } = new List<Uap5.ApplicationExtension>();
        public List<Uap6.ApplicationExtension> Uap6_ExtensionsList { get; set; } = new List<Uap6.ApplicationExtension>();
        public List<Uap10.ApplicationExtension> Uap10_ExtensionsList { get; set; } = new List<Uap10.ApplicationExtension>();
        public List<Uap12.ApplicationExtension> Uap12_ExtensionsList { get; set; } = new List<Uap12.ApplicationExtension>();
        public List<Uap13.ApplicationExtension> Uap13_ExtensionsList { get; set; } = new List<Uap13.ApplicationExtension>();
        public List<Desktop.ApplicationExtension> Desktop_ExtensionsList { get; set; } = new List<Desktop.ApplicationExtension>();
        public List<Desktop2.ApplicationExtension> Desktop2_ExtensionsList { get; set; } = new List<Desktop2.ApplicationExtension>();
        public List<Desktop3.ApplicationExtension> Desktop3_ExtensionsList { get; set; } = new List<Desktop3.ApplicationExtension>();
        public List<Desktop4.ApplicationExtension> Desktop4_ExtensionsList { get; set; } = new List<Desktop4.ApplicationExtension>();
        public List<Desktop6.ApplicationExtension> Desktop6_ExtensionsList { get; set; } = new List<Desktop6.ApplicationExtension>();
        public List<Desktop7.ApplicationExtension> Desktop7_ExtensionsList { get; set; } = new List<Desktop7.ApplicationExtension>();
        public List<Desktop9.ApplicationExtension> Desktop9_ExtensionsList { get; set; } = new List<Desktop9.ApplicationExtension>();
        public List<Desktop10.ApplicationExtension> Desktop10_ExtensionsList { get; set; } = new List<Desktop10.ApplicationExtension>();
        public List<Rescap.ApplicationExtension> Rescap_ExtensionsList { get; set; } = new List<Rescap.ApplicationExtension>();
        public List<Rescap2.ApplicationExtension> Rescap2_ExtensionsList { get; set; } = new List<Rescap2.ApplicationExtension>();
        public List<Rescap3.ApplicationExtension> Rescap3_ExtensionsList { get; set; } = new List<Rescap3.ApplicationExtension>();
        public List<Com.ApplicationExtension> Com_ApplicationExtensionList { get; set; } = new List<Com.ApplicationExtension>();
        public List<Com2.ApplicationExtension> Com2_ApplicationExtensionList { get; set; } = new List<Com2.ApplicationExtension>();
        public List<Com4.ApplicationExtension> Com4_ApplicationExtensionList { get; set; } = new List<Com4.ApplicationExtension>();

        /// <summary>A null node gives an empty Extensions element.</summary>
        public ApplicationExtensions(XmlNode manPackageDocument = null)
        {
            if (manPackageDocument != null)
            {
                // Only a real node is parsed, so DeepClone can pass null and fill the lists itself
                // without a second read.
                ReadInXmlNodeData(manPackageDocument);
            }
        }

        /// <summary>The shortcuts of all desktop7 extensions.</summary>
        public List<Desktop7.Shortcut> Get_Desktop7ShortcutList => Desktop7_ExtensionsList.SelectMany(e => e.ShortcutList).ToList();

        /// <summary>
        /// Comments count, so an Extensions element holding only comments still reports true and
        /// will still be written.
        /// </summary>
        public bool HasAnyExtensions()
        {
            // This list has to grow with every new namespace list; otherwise extensions of that
            // namespace are ignored here.
            return XmlCommentList.Count > 0
                || Uap_ExtensionsList.Count > 0
                || Uap2_ExtensionsList.Count > 0
                || Uap3_ExtensionsList.Count > 0
                || Uap4_ExtensionsList.Count > 0
                || Uap5_ExtensionsList.Count > 0
                || Uap6_ExtensionsList.Count > 0
                || Uap10_ExtensionsList.Count > 0
                || Uap12_ExtensionsList.Count > 0
                || Uap13_ExtensionsList.Count > 0
                || Desktop_ExtensionsList.Count > 0
                || Desktop2_ExtensionsList.Count > 0
                || Desktop3_ExtensionsList.Count > 0
                || Desktop4_ExtensionsList.Count > 0
                || Desktop6_ExtensionsList.Count > 0
                || Desktop7_ExtensionsList.Count > 0
                || Desktop9_ExtensionsList.Count > 0
                || Desktop10_ExtensionsList.Count > 0
                || Rescap_ExtensionsList.Count > 0
                || Rescap2_ExtensionsList.Count > 0
                || Rescap3_ExtensionsList.Count > 0
                || Com_ApplicationExtensionList.Count > 0
                || Com2_ApplicationExtensionList.Count > 0
                || Com4_ApplicationExtensionList.Count > 0;
        }

        /// <summary>
        /// Unlike the COM adders, this does not check for duplicates, so the same extension can be
        /// added twice.
        /// </summary>
        public void AddToExtensionList(Uap3.ApplicationExtension extension)
        {
            Uap3_ExtensionsList.Add(extension);
        }

        /// <summary>
        /// Adds a com ExeServer for the CLSID unless some extension already defines that CLSID.
        /// Returns true when it was added.
        /// </summary>
        public bool AddComExeServerIfUnique(string displayName, string clsid, string executable, string arguments, string appId, string progId)
        {
            // A CLSID that is already defined by any extension is not defined a second time, and
            // the caller learns this from the false return.
            if (HasClsidDefinition(clsid))
            {
                return false;
            }
            // The elements are built from a null node, so they start empty and only the properties
            // set here are filled.
            Com.OutOfProcessClass comClass = new Com.OutOfProcessClass(null) { Id = clsid, DisplayName = displayName, ProgId = progId };
            Com.ExeServer server = new Com.ExeServer(null) { Executable = executable, Arguments = arguments, DisplayName = displayName };
            server.Classes.Add(comClass);
            Com.ComServer comServer = new Com.ComServer(null);
            comServer.ExeServers.Add(server);
            // No comment is attached to an exe server.
            AddComServer(comServer, null);
            return true;
        }

        /// <summary>
        /// Adds a com SurrogateServer with one class for the CLSID unless some extension already
        /// defines that CLSID. Returns true when it was added.
        /// </summary>
        public bool AddComSurrogateServerIfUnique(string displayName, string clsid, string path, string threadingModel, string appId, string progId, string xmlComment)
        {
            if (HasClsidDefinition(clsid))
            {
                return false;
            }
            // The surrogate class holds the path and threading model. Its BaseClass below carries
            // the CLSID, display name and ProgId.
            Com.SurrogateClass surrogateClass = new Com.SurrogateClass(null) { Path = path, ThreadingModel = threadingModel };
            surrogateClass.BaseClass = new Com.OutOfProcessClass(null) { Id = clsid, DisplayName = displayName, ProgId = progId };
            Com.SurrogateServer server = new Com.SurrogateServer(null) { DisplayName = displayName, AppId = appId };
            server.Classes.Add(surrogateClass);
            Com.ComServer comServer = new Com.ComServer(null);
            comServer.SurrogateServers.Add(server);
            // A null xmlComment adds no comment. Any other value, even an empty one, is formatted
            // and added.
            AddComServer(comServer, xmlComment);
            return true;
        }

        /// <summary>
        /// Each server gets its own extension in the com list, appended after the existing ones, so
        /// it is written after every extension that was read in.
        /// </summary>
        private void AddComServer(Com.ComServer comServer, string xmlComment)
        {
            // Each added server is wrapped in a windows.comServer extension.
            Com.ApplicationExtension extension = new Com.ApplicationExtension(null) { Category = "windows.comServer" };
            if (xmlComment != null)
            {
                // Goes through the same FormatComment as comments read from a manifest, so written
                // comments look alike.
                extension.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(xmlComment));
            }
            extension.ComServerList.Add(comServer);
            Com_ApplicationExtensionList.Add(extension);
        }

        public bool HasClsidReference(string clsid)
        {
            // Starting with false only lets every namespace line begin with ||. The lines
            // short-circuit on the first extension that references the CLSID.
            return false
                || Uap_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Uap2_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Uap3_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Uap4_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Uap5_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Uap6_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Uap10_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Uap12_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Uap13_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Desktop_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Desktop2_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Desktop3_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Desktop4_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Desktop6_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Desktop7_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Desktop9_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Desktop10_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Rescap2_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Rescap3_ExtensionsList.Any(e => e.HasClsidReference(clsid))
                || Com_ApplicationExtensionList.Any(e => e.HasClsidReference(clsid))
                || Com2_ApplicationExtensionList.Any(e => e.HasClsidReference(clsid))
                || Com4_ApplicationExtensionList.Any(e => e.HasClsidReference(clsid));
        }

        public bool HasClsidDefinition(string clsid)
        {
            // A definition is checked separately from a reference, because the Add…IfUnique
            // methods skip only CLSIDs that are already defined, not ones that are merely
            // referenced.
            return false
                || Uap_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Uap2_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Uap3_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Uap4_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Uap5_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Uap6_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Uap10_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Uap12_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Uap13_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Desktop_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Desktop2_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Desktop3_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Desktop4_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Desktop6_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Desktop7_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Desktop9_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Desktop10_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Rescap2_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Rescap3_ExtensionsList.Any(e => e.HasClsidDefinition(clsid))
                || Com_ApplicationExtensionList.Any(e => e.HasClsidDefinition(clsid))
                || Com2_ApplicationExtensionList.Any(e => e.HasClsidDefinition(clsid))
                || Com4_ApplicationExtensionList.Any(e => e.HasClsidDefinition(clsid));
        }

        /// <summary>Copies every extension through its own DeepClone; comments are not copied.</summary>
        public ApplicationExtensions DeepClone()
        {
            // Passing null keeps the constructor from reading anything. The comment list and
            // IsBadEntry keep their defaults.
            ApplicationExtensions clone = new ApplicationExtensions(null);
            // Each Select is consumed by AddRange here, so the clones exist before this method
            // returns.
            clone.Uap_ExtensionsList.AddRange(Uap_ExtensionsList.Select(e => e.DeepClone()));
            clone.Uap2_ExtensionsList.AddRange(Uap2_ExtensionsList.Select(e => e.DeepClone()));
            clone.Uap3_ExtensionsList.AddRange(Uap3_ExtensionsList.Select(e => e.DeepClone()));
            clone.Uap4_ExtensionsList.AddRange(Uap4_ExtensionsList.Select(e => e.DeepClone()));
            clone.Uap5_ExtensionsList.AddRange(Uap5_ExtensionsList.Select(e => e.DeepClone()));
            clone.Uap6_ExtensionsList.AddRange(Uap6_ExtensionsList.Select(e => e.DeepClone()));
            clone.Uap10_ExtensionsList.AddRange(Uap10_ExtensionsList.Select(e => e.DeepClone()));
            clone.Uap12_ExtensionsList.AddRange(Uap12_ExtensionsList.Select(e => e.DeepClone()));
            clone.Uap13_ExtensionsList.AddRange(Uap13_ExtensionsList.Select(e => e.DeepClone()));
            clone.Desktop_ExtensionsList.AddRange(Desktop_ExtensionsList.Select(e => e.DeepClone()));
            clone.Desktop2_ExtensionsList.AddRange(Desktop2_ExtensionsList.Select(e => e.DeepClone()));
            clone.Desktop3_ExtensionsList.AddRange(Desktop3_ExtensionsList.Select(e => e.DeepClone()));
            clone.Desktop4_ExtensionsList.AddRange(Desktop4_ExtensionsList.Select(e => e.DeepClone()));
            clone.Desktop6_ExtensionsList.AddRange(Desktop6_ExtensionsList.Select(e => e.DeepClone()));
            clone.Desktop7_ExtensionsList.AddRange(Desktop7_ExtensionsList.Select(e => e.DeepClone()));
            clone.Desktop9_ExtensionsList.AddRange(Desktop9_ExtensionsList.Select(e => e.DeepClone()));
            clone.Desktop10_ExtensionsList.AddRange(Desktop10_ExtensionsList.Select(e => e.DeepClone()));
            clone.Rescap_ExtensionsList.AddRange(Rescap_ExtensionsList.Select(e => e.DeepClone()));
            clone.Rescap2_ExtensionsList.AddRange(Rescap2_ExtensionsList.Select(e => e.DeepClone()));
            clone.Rescap3_ExtensionsList.AddRange(Rescap3_ExtensionsList.Select(e => e.DeepClone()));
            clone.Com_ApplicationExtensionList.AddRange(Com_ApplicationExtensionList.Select(e => e.DeepClone()));
            clone.Com2_ApplicationExtensionList.AddRange(Com2_ApplicationExtensionList.Select(e => e.DeepClone()));
            clone.Com4_ApplicationExtensionList.AddRange(Com4_ApplicationExtensionList.Select(e => e.DeepClone()));
            return clone;
        }

        /// <summary>
        /// The element is created without a namespace URI, like the other foundation elements, so it
        /// takes the default namespace of the document.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // A null namespace URI here means the element gets no prefix and sits in the
            // document's default namespace.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Extensions", null);
            // All comments are written first, whatever their place among the Extension children
            // when they were read.
            foreach (string comment in XmlCommentList)
            {
                node.AppendChild(WriteManifestDoc.CreateComment(comment));
            }
            // Output is grouped by namespace in this fixed order, not in the order the children
            // were read. A manifest that mixes namespaces comes back regrouped, and a new
            // namespace list must be added here to be written at all.
            foreach (Uap.ApplicationExtension e in Uap_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            foreach (Uap2.ApplicationExtension e in Uap2_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            foreach (Uap3.ApplicationExtension e in Uap3_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            foreach (Uap4.ApplicationExtension e in Uap4_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            foreach (Uap5.ApplicationExtension e in Uap5_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            foreach (Uap6.ApplicationExtension e in Uap6_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            foreach (Uap10.ApplicationExtension e in Uap10_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            foreach (Uap12.ApplicationExtension e in Uap12_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension"));
            foreach (Uap13.ApplicationExtension e in Uap13_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension"));
            foreach (Desktop.ApplicationExtension e in Desktop_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            foreach (Desktop2.ApplicationExtension e in Desktop2_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            foreach (Desktop3.ApplicationExtension e in Desktop3_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            foreach (Desktop4.ApplicationExtension e in Desktop4_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            foreach (Desktop6.ApplicationExtension e in Desktop6_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            foreach (Desktop7.ApplicationExtension e in Desktop7_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension"));
            foreach (Desktop9.ApplicationExtension e in Desktop9_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension"));
            foreach (Desktop10.ApplicationExtension e in Desktop10_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension"));
            foreach (Rescap.ApplicationExtension e in Rescap_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension"));
            foreach (Rescap2.ApplicationExtension e in Rescap2_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension"));
            foreach (Rescap3.ApplicationExtension e in Rescap3_ExtensionsList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension"));
            foreach (Com.ApplicationExtension e in Com_ApplicationExtensionList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension"));
            foreach (Com2.ApplicationExtension e in Com2_ApplicationExtensionList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension"));
            foreach (Com4.ApplicationExtension e in Com4_ApplicationExtensionList) node.AppendChild(e.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension"));
            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // The Extensions element takes no attributes in this model, so each attribute is
            // reported and marks the entry bad, but reading goes on.
            foreach (XmlAttribute att in node.Attributes)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
            }
            // Each child is handled inside its own try, so an exception in one child is reported
            // and the other children are still read.
            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    // Comments are matched by node name and stored through FormatComment, so the
                    // same text can be written back by CreateNode.
                    if (child.Name == global::RepackageMsix.Statics.StaticClass.xmlCommentString)
                    {
                        XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                    }
                    else if (child.LocalName != "Extension" || !(
                        Read(node, child, Uap.DeclareNameSpace.uri, Uap_ExtensionsList, n => new Uap.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Uap2.DeclareNameSpace.uri, Uap2_ExtensionsList, n => new Uap2.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Uap3.DeclareNameSpace.uri, Uap3_ExtensionsList, n => new Uap3.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Uap4.DeclareNameSpace.uri, Uap4_ExtensionsList, n => new Uap4.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Uap5.DeclareNameSpace.uri, Uap5_ExtensionsList, n => new Uap5.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Uap6.DeclareNameSpace.uri, Uap6_ExtensionsList, n => new Uap6.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Uap10.DeclareNameSpace.uri, Uap10_ExtensionsList, n => new Uap10.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Uap12.DeclareNameSpace.uri, Uap12_ExtensionsList, n => new Uap12.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Uap13.DeclareNameSpace.uri, Uap13_ExtensionsList, n => new Uap13.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Desktop.DeclareNameSpace.uri, Desktop_ExtensionsList, n => new Desktop.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Desktop2.DeclareNameSpace.uri, Desktop2_ExtensionsList, n => new Desktop2.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Desktop3.DeclareNameSpace.uri, Desktop3_ExtensionsList, n => new Desktop3.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Desktop4.DeclareNameSpace.uri, Desktop4_ExtensionsList, n => new Desktop4.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Desktop6.DeclareNameSpace.uri, Desktop6_ExtensionsList, n => new Desktop6.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Desktop7.DeclareNameSpace.uri, Desktop7_ExtensionsList, n => new Desktop7.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Desktop9.DeclareNameSpace.uri, Desktop9_ExtensionsList, n => new Desktop9.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Desktop10.DeclareNameSpace.uri, Desktop10_ExtensionsList, n => new Desktop10.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Rescap.DeclareNameSpace.uri, Rescap_ExtensionsList, n => new Rescap.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Rescap2.DeclareNameSpace.uri, Rescap2_ExtensionsList, n => new Rescap2.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Rescap3.DeclareNameSpace.uri, Rescap3_ExtensionsList, n => new Rescap3.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Com.DeclareNameSpace.uri, Com_ApplicationExtensionList, n => new Com.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Com2.DeclareNameSpace.uri, Com2_ApplicationExtensionList, n => new Com2.ApplicationExtension(n), e => e.IsBadEntry)
                        || Read(node, child, Com4.DeclareNameSpace.uri, Com4_ApplicationExtensionList, n => new Com4.ApplicationExtension(n), e => e.IsBadEntry)))
                    {
                        // An unknown child is not kept, so it is dropped when the manifest is
                        // written again.
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                    }
                }
                catch (Exception ex)
                {
                    // The child that threw is not added to any list.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
        }

        /// <summary>
        /// Takes the child into list when it is in the namespace uri; a bad one is reported and
        /// left out. Returns whether the namespace matched.
        /// </summary>
        private bool Read<T>(XmlNode node, XmlNode child, string uri, List<T> list, Func<XmlNode, T> create, Func<T, bool> isBad)
        {
            // The URI is compared as an exact ordinal string, so case or spacing differences count
            // as no match.
            if (child.NamespaceURI != uri)
            {
                return false;
            }
            // Each list gets its own constructor through create. That keeps one generic path for
            // every namespace.
            T extension = create(child);
            if (isBad(extension))
            {
                // A rejected extension is logged with its inner XML and left out of the list, so
                // it is not written back.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
            }
            else
            {
                list.Add(extension);
            }
            // The match is reported whether or not the extension was accepted. This ends the ||
            // chain in ReadInXmlNodeData at the first matching namespace.
            return true;
        }
    }
}
