/*
 * Wraps uap5 manifest content for reading and rewriting. DriverDependency and ActivatableClass are
 * ManifestElement subclasses bound to the uap5 prefix and URI, and they deep-copy through
 * CloneInto. AppExecutionAlias parses its node once, in the constructor. It keeps the uap10
 * Subsystem attribute, the valid ExecutionAlias children and the XML comments, and anything else
 * sets IsBadEntry and is logged. CreateNode rebuilds the element in a target document, first
 * registering the uap5 namespace in the shared NameSpaces list, and the uap10 namespace too when a
 * subsystem is written.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap5
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/uap/windows10/5";
        /// <summary>
        /// Upper-case copy of uri, taken once when the class is initialised.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "uap5";
    }

    /// <summary>The uap5:DriverDependency element, kept as read.</summary>
    public class DriverDependency : ManifestElement
    {
        public DriverDependency(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "DriverDependency") { }
        /// <summary>The element's attributes and text, for the report.</summary>
        public string InnerTextValue => Text();

        /// <summary>
        /// Builds a fresh instance from a null node and lets CloneInto copy this element into it;
        /// every ManifestElement wrapper in these files clones the same way.
        /// </summary>
        public DriverDependency DeepClone() => CloneInto(new DriverDependency(null));
    }

    /// <summary>The uap5:ActivatableClass element, kept as read.</summary>
    public class ActivatableClass : ManifestElement
    {
        public ActivatableClass(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "ActivatableClass") { }
        public ActivatableClass DeepClone() => CloneInto(new ActivatableClass(null));
    }

    /// <summary>
    /// A uap5 AppExecutionAlias container with its uap5 ExecutionAlias children and the optional
    /// uap10 Subsystem attribute.
    /// </summary>
    public class AppExecutionAlias
    {
        /// <summary>
        /// Set when an attribute or child fails to parse or validate; a bad ExecutionAlias is
        /// logged and left out of Uap5_ExecutionAliasList rather than kept.
        /// </summary>
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<ExecutionAlias> Uap5_ExecutionAliasList { get; set; } = new List<ExecutionAlias>();
        public string Uap10_Subsystem
        {
            get => _Uap10_Subsystem;
            // A non-null value failing Validate_Subsystem_String is dropped silently and the
            // previous value stays; null is always accepted and clears it.
            set { if (value == null || GeneralTypes.Statics.Validate_Subsystem_String(value)) _Uap10_Subsystem = value; }
        }
        private string _Uap10_Subsystem;

        public AppExecutionAlias(XmlNode node)
        {
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        public AppExecutionAlias DeepClone()
        {
            // Copies the subsystem and a deep copy of each alias; XmlCommentList and IsBadEntry
            // are not carried over, so the clone writes no comments.
            AppExecutionAlias clone = new AppExecutionAlias(null) { Uap10_Subsystem = Uap10_Subsystem };
            foreach (ExecutionAlias item in Uap5_ExecutionAliasList)
                clone.Uap5_ExecutionAliasList.Add(item.DeepClone());
            return clone;
        }

        /// <summary>An alias neither references nor defines a CLSID.</summary>
        public bool HasClsidReference(string clsid) => false;
        public bool HasClsidDefinition(string clsid) => false;

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The URI is registered only if absent, then looked up again, so whatever prefix the
            // list already holds for this URI is the one written.
            if (NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
            }
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "AppExecutionAlias", ns.Value);
            if (Uap10_Subsystem != null)
            {
                // The uap10 namespace is declared only when a subsystem is present, so a manifest
                // without one gains no such declaration.
                if (NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri) == null)
                {
                    NameSpaceDefinitions.AddToList(Uap10.DeclareNameSpace.prefix, Uap10.DeclareNameSpace.uri);
                }
                NameSpace ns10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
                XmlAttribute a = WriteManifestDoc.CreateAttribute(ns10.Key, "Subsystem", ns10.Value);
                a.Value = Uap10_Subsystem;
                node.Attributes.Append(a);
            }
            foreach (ExecutionAlias item in Uap5_ExecutionAliasList)
            {
                node.AppendChild(item.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            }
            // Comments are appended after all aliases, so a comment read between two aliases ends
            // up at the end of the rewritten element.
            foreach (string comment in XmlCommentList)
            {
                node.AppendChild(WriteManifestDoc.CreateComment(comment));
            }
            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute att in node.Attributes)
            {
                // The setter may reject the value, and comparing afterwards tells accepted from
                // rejected. Example: a Subsystem failing validation leaves Uap10_Subsystem null,
                // the comparison fails, and the attribute falls through to be logged as unknown
                // and mark the entry bad.
                if (att.LocalName == "Subsystem" && att.NamespaceURI == Uap10.DeclareNameSpace.uri)
                {
                    Uap10_Subsystem = att.Value;
                    if (Uap10_Subsystem == att.Value)
                        continue;
                }
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                // Each child gets its own try, so an exception in one is logged and marks the
                // entry bad without stopping the rest.
                try
                {
                    if (child.Name == global::RepackageMsix.Statics.StaticClass.xmlCommentString)
                    {
                        XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                    }
                    else if (child.LocalName == "ExecutionAlias" && child.NamespaceURI == DeclareNameSpace.uri)
                    {
                        ExecutionAlias item = new ExecutionAlias(child);
                        if (item.IsBadEntry)
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                        }
                        else
                        {
                            Uap5_ExecutionAliasList.Add(item);
                        }
                    }
                    else
                    {
                        // Any node that is neither a comment nor a uap5 ExecutionAlias ends up
                        // here, text nodes included.
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
        }
    }
}
