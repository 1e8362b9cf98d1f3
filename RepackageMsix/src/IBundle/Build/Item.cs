/*
 * Models one build Item entry with optional Name, Version and Value attributes, read from an
 * existing XML node and written into a new manifest document under the build namespace.
 * DeclareNameSpace supplies the namespace URI and prefix. CreateNode registers them in the shared
 * NameSpaces collection on first use, so later Item and Metadata nodes reuse the same prefix.
 * Comments found inside the element are kept and re-emitted as child comments.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Xml;

namespace RepackageMsix.IBundle.Build
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/developer/appx/2015/build";
        /// <summary>
        /// Upper-cased copy of uri, computed once when the class is initialised.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "build";
    }

    public class Item
    {
        /// <summary>
        /// Within this class only CreateNode sets this true, after building the node, when
        /// VerifyRequirements fails; reading a node never sets it.
        /// </summary>
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public string Name { get; set; }
        public string Version { get; set; }
        public string Value { get; set; }

        public Item(XmlNode node)
        {
            Clear();
            if (node != null)
            { ReadInXmlNodeData(node); }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Name = null;
            Version = null;
            Value = null;
        }

        public Item DeepClone()
        {
            // Passing null skips parsing. Only the three attribute strings are copied;
            // XmlCommentList and IsBadEntry start fresh in the clone.
            Item clone = new Item(null);

            if (Name != null) { clone.Name = (string)Name.Clone(); }
            if (Version != null) { clone.Version = (string)Version.Clone(); }
            if (Value != null) { clone.Value = (string)Value.Clone(); }

            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // <build:Item Name="QT" Version="5.0.0.0" Value="QT 5.14.2.0" />

            // Make sure the name space is valid
            NameSpace theNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // If the build namespace is not yet declared, add it with the build prefix and look it
            // up again, so theNameSpace is non-null for the CreateNode call below.
            if (theNameSpace == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri); theNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Create the node
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, theNameSpace.Key, $"Item", theNameSpace.Value);

            // Add Atttributes
            if (Name != null)
            {
                // Each attribute is written only when set, so a null Version produces no Version
                // attribute rather than an empty one.
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Name"); attr.Value = Name;
                node.Attributes.Append(attr);
            }

            if (Version != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Version"); attr.Value = Version;
                node.Attributes.Append(attr);
            }

            if (Value != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Value"); attr.Value = Value;
                node.Attributes.Append(attr);
            }

            // Write out child node comments
            if (XmlCommentList != null)
            {
                foreach (string childnodeComment in XmlCommentList)
                {
                    XmlComment commentEntry = WriteManifestDoc.CreateComment(childnodeComment); node.AppendChild(commentEntry);
                }
            }

            // The node is returned even when Name is missing, so callers must check IsBadEntry
            // afterwards to detect that case.
            if (!VerifyRequirements()) { IsBadEntry = true; }

            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attr in node.Attributes)
                {
                    // Attribute names match case-sensitively, and unlisted attributes are ignored
                    // without marking the entry bad.
                    switch (attr.Name)
                    {
                        case "Name": Name = attr.Value; break;
                        case "Version": Version = attr.Value; break;
                        case "Value": Value = attr.Value; break;
                    }
                }
            }

            foreach (XmlNode childnode in node.ChildNodes)
            {
                // Comment text is stored raw, unlike Metadata, which passes comments through
                // StaticClass.FormatComment.
                if (childnode.NodeType == XmlNodeType.Comment) { XmlCommentList.Add(childnode.Value); }
            }
        }

        private bool VerifyRequirements()
        {
            // Check requirements
            if (Name == null) { return false; }
            
            return true;
        }
    }
}
