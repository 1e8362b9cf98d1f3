/*
 * Reads and writes write-virtualization settings as two parallel trees.
 * FileSystemWriteVirtualization holds ExcludedDirectories, which holds ExcludedDirectory entries;
 * RegistryWriteVirtualization does the same with ExcludedKeys and ExcludedKey. Each constructor
 * parses its node, and a null node produces an empty object. Every level ORs its children's
 * IsBadEntry into its own, so a problem deep down shows at the top. DeclareNameSpace.Children does
 * the shared filtering and logging for the container levels. CreateElement registers the namespace
 * in the NameSpaces list the first time any level is written. DeepClone rebuilds each level from a
 * null node and copies down the tree.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Virtualization
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/virtualization/windows10";
        /// <summary>
        /// Upper-case copy of uri, fixed at class initialisation.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "virtualization";

        /// <summary>A new element of this namespace, declaring the namespace on first use.</summary>
        internal static XmlNode CreateElement(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string name)
        {
            // Looking the URI up again after registering means a prefix the list already holds for
            // it is used instead of "virtualization".
            if (NameSpaceDefinitions.FindByUrl(uri) == null)
            {
                NameSpaceDefinitions.AddToList(prefix, uri);
            }
            NameSpace ns = NameSpaceDefinitions.FindByUrl(uri);
            return WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, name, ns.Value);
        }

        /// <summary>The child elements named name; any other element or attribute is reported and calls bad.</summary>
        internal static List<XmlNode> Children(XmlNode node, string name, Action bad)
        {
            List<XmlNode> children = new List<XmlNode>();
            // A null node yields an empty list without calling bad, which is how the DeepClone
            // paths build empty objects.
            if (node == null)
            {
                return children;
            }
            // Container elements take no attributes here, so each attribute counts as bad; bad
            // runs before the log call for each one.
            foreach (XmlAttribute att in node.Attributes)
            {
                bad();
                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                // Both local name and namespace must match; a same-named element in another
                // namespace is reported as unknown.
                if (child.LocalName == name && child.NamespaceURI == uri)
                {
                    children.Add(child);
                }
                else if (child.NodeType == XmlNodeType.Element)
                {
                    // Only element children reach this point; text, whitespace and comment nodes
                    // are skipped without being flagged.
                    bad();
                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                }
            }
            return children;
        }
    }

    /// <summary>The virtualization:FileSystemWriteVirtualization element with its optional ExcludedDirectories child.</summary>
    public class FileSystemWriteVirtualization
    {
        public bool IsBadEntry;
        public ExcludedDirectories ExcludedDirectories { get; set; }

        public FileSystemWriteVirtualization(XmlNode node)
        {
            // The lambda captures this, so Children sets this object's flag directly. If several
            // ExcludedDirectories children appear, the last one replaces the earlier ones, but |=
            // keeps any earlier bad state.
            foreach (XmlNode child in DeclareNameSpace.Children(node, "ExcludedDirectories", () => IsBadEntry = true))
            {
                ExcludedDirectories = new ExcludedDirectories(child);
                IsBadEntry |= ExcludedDirectories.IsBadEntry;
            }
        }

        /// <summary>
        /// IsBadEntry is not copied; the clone starts unflagged because its null node reads
        /// nothing.
        /// </summary>
        public FileSystemWriteVirtualization DeepClone() => new FileSystemWriteVirtualization(null) { ExcludedDirectories = ExcludedDirectories?.DeepClone() };

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            XmlNode node = DeclareNameSpace.CreateElement(WriteManifestDoc, NameSpaceDefinitions, "FileSystemWriteVirtualization");
            if (ExcludedDirectories != null)
            {
                node.AppendChild(ExcludedDirectories.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            }
            return node;
        }
    }

    /// <summary>The virtualization:ExcludedDirectories element, a list of ExcludedDirectory.</summary>
    public class ExcludedDirectories
    {
        public bool IsBadEntry;
        public List<ExcludedDirectory> ExcludedDirectoryList { get; set; } = new List<ExcludedDirectory>();

        public ExcludedDirectories(XmlNode node)
        {
            foreach (XmlNode child in DeclareNameSpace.Children(node, "ExcludedDirectory", () => IsBadEntry = true))
            {
                ExcludedDirectory item = new ExcludedDirectory(child);
                IsBadEntry |= item.IsBadEntry;
                ExcludedDirectoryList.Add(item);
            }
        }

        public ExcludedDirectories DeepClone()
        {
            ExcludedDirectories clone = new ExcludedDirectories(null);
            // The ?. covers a list set to null through the public setter; in that case the clone
            // keeps its own empty list.
            ExcludedDirectoryList?.ForEach(i => clone.ExcludedDirectoryList.Add(i.DeepClone()));
            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            XmlNode node = DeclareNameSpace.CreateElement(WriteManifestDoc, NameSpaceDefinitions, "ExcludedDirectories");
            // Entries are written in list order; a null or empty list gives an empty
            // ExcludedDirectories element.
            ExcludedDirectoryList?.ForEach(i => node.AppendChild(i.CreateNode(WriteManifestDoc, NameSpaceDefinitions)));
            return node;
        }
    }

    /// <summary>The virtualization:ExcludedDirectory element; its text is the excluded entry.</summary>
    public class ExcludedDirectory
    {
        public bool IsBadEntry;
        public string ValueAsText { get; set; }

        public ExcludedDirectory(XmlNode node)
        {
            // InnerText joins the text of all descendant nodes, so any nested markup is flattened
            // into the value.
            ValueAsText = node?.InnerText;
            // A null node is never bad, so clones and hand-built entries start clean. A read node
            // is bad when its text fails Validate_NonEmpty_String, yet ExcludedDirectories still
            // keeps it in the list.
            IsBadEntry = node != null && !GeneralTypes.Statics.Validate_NonEmpty_String(ValueAsText);
        }

        public ExcludedDirectory DeepClone() => new ExcludedDirectory(null) { ValueAsText = ValueAsText };

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            XmlNode node = DeclareNameSpace.CreateElement(WriteManifestDoc, NameSpaceDefinitions, "ExcludedDirectory");
            // A null value is written as an empty element rather than omitted.
            node.InnerText = ValueAsText ?? "";
            return node;
        }
    }

    /// <summary>The virtualization:RegistryWriteVirtualization element with its optional ExcludedKeys child.</summary>
    public class RegistryWriteVirtualization
    {
        public bool IsBadEntry;
        public ExcludedKeys ExcludedKeys { get; set; }

        public RegistryWriteVirtualization(XmlNode node)
        {
            // Same pattern as the file-system branch: the last ExcludedKeys child wins and bad
            // state accumulates.
            foreach (XmlNode child in DeclareNameSpace.Children(node, "ExcludedKeys", () => IsBadEntry = true))
            {
                ExcludedKeys = new ExcludedKeys(child);
                IsBadEntry |= ExcludedKeys.IsBadEntry;
            }
        }

        public RegistryWriteVirtualization DeepClone() => new RegistryWriteVirtualization(null) { ExcludedKeys = ExcludedKeys?.DeepClone() };

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            XmlNode node = DeclareNameSpace.CreateElement(WriteManifestDoc, NameSpaceDefinitions, "RegistryWriteVirtualization");
            if (ExcludedKeys != null)
            {
                node.AppendChild(ExcludedKeys.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            }
            return node;
        }
    }

    /// <summary>The virtualization:ExcludedKeys element, a list of ExcludedKey.</summary>
    public class ExcludedKeys
    {
        public bool IsBadEntry;
        public List<ExcludedKey> ExcludedKeyList { get; set; } = new List<ExcludedKey>();

        public ExcludedKeys(XmlNode node)
        {
            foreach (XmlNode child in DeclareNameSpace.Children(node, "ExcludedKey", () => IsBadEntry = true))
            {
                ExcludedKey item = new ExcludedKey(child);
                IsBadEntry |= item.IsBadEntry;
                ExcludedKeyList.Add(item);
            }
        }

        public ExcludedKeys DeepClone()
        {
            ExcludedKeys clone = new ExcludedKeys(null);
            ExcludedKeyList?.ForEach(i => clone.ExcludedKeyList.Add(i.DeepClone()));
            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            XmlNode node = DeclareNameSpace.CreateElement(WriteManifestDoc, NameSpaceDefinitions, "ExcludedKeys");
            ExcludedKeyList?.ForEach(i => node.AppendChild(i.CreateNode(WriteManifestDoc, NameSpaceDefinitions)));
            return node;
        }
    }

    /// <summary>The virtualization:ExcludedKey element; its text is the excluded entry.</summary>
    public class ExcludedKey
    {
        public bool IsBadEntry;
        public string ValueAsText { get; set; }

        public ExcludedKey(XmlNode node)
        {
            ValueAsText = node?.InnerText;
            // Same rule as ExcludedDirectory: only a read node can be bad, and it is kept in
            // ExcludedKeyList either way.
            IsBadEntry = node != null && !GeneralTypes.Statics.Validate_NonEmpty_String(ValueAsText);
        }

        public ExcludedKey DeepClone() => new ExcludedKey(null) { ValueAsText = ValueAsText };

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            XmlNode node = DeclareNameSpace.CreateElement(WriteManifestDoc, NameSpaceDefinitions, "ExcludedKey");
            // A null value writes an empty ExcludedKey element.
            node.InnerText = ValueAsText ?? "";
            return node;
        }
    }
}
