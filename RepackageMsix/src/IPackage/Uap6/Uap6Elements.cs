/*
 * Models uap6 manifest content. PackageExtension reads its node in the constructor. The base class
 * parses the shared attributes first, and then Category and a LoaderSearchPathOverride child are
 * taken. Any other non-comment child, a parse exception or an unusable Category sets IsBadEntry
 * and is logged. CreateNode writes the element back with Category, the base attributes and the
 * child, in that order. BarcodeScannerProvider is a plain ManifestElement wrapper.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap6
{
    /// <summary>
    /// A uap6 package Extension: Category, the shared base attributes and its LoaderSearchPathOverride children.
    /// </summary>
    public class PackageExtension : PackageExtensionBase
    {
        public string Category
        {
            get => _Category;
            // Validate_ExtensionCategory_Uap6_String decides acceptance; a rejected value is
            // dropped and the field keeps its prior value, which ReadInXmlNodeData detects
            // afterwards.
            set { if (value == null || GeneralTypes.Statics.Validate_ExtensionCategory_Uap6_String(value, false, true)) _Category = value; }
        }
        private string _Category;
        public LoaderSearchPathOverride loaderSearchPathOverride { get; set; }

        public PackageExtension(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            if (NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
            }
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Extension", ns.Value);
            if (Category != null)
            {
                // Category is written as an unqualified attribute, with no prefix or namespace.
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Category");
                attr.Value = Category;
                node.Attributes.Append(attr);
            }
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, ns, node);
            if (loaderSearchPathOverride != null)
            {
                node.AppendChild(loaderSearchPathOverride.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            }
            return node;
        }

        public override void ReadInXmlNodeData(XmlNode node)
        {
            // The base reads first, so IsBadEntry may already be true before this override's
            // checks add to it.
            base.ReadInXmlNodeData(node);
            XmlAttribute category = node.Attributes["Category"];
            if (category != null)
            {
                Category = category.Value;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    // Matched by local name alone, in any namespace. A second
                    // LoaderSearchPathOverride replaces the first, while |= keeps the bad state of
                    // both.
                    if (child.LocalName == "LoaderSearchPathOverride")
                    {
                        loaderSearchPathOverride = new LoaderSearchPathOverride(child);
                        IsBadEntry |= loaderSearchPathOverride.IsBadEntry;
                    }
                    else if (child.Name != global::RepackageMsix.Statics.StaticClass.xmlCommentString)
                    {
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
            // Category is required and must have passed its check.
            if (Category == null || (category != null && category.Value != Category))
            {
                // Example: a Category the setter rejects leaves Category null, so the entry is
                // flagged and reported as missing requirements along with the node's text.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
    }

    /// <summary>The uap6:BarcodeScannerProvider element, kept as read.</summary>
    public class BarcodeScannerProvider : ManifestElement
    {
        public BarcodeScannerProvider(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "BarcodeScannerProvider") { }
        public BarcodeScannerProvider DeepClone() => CloneInto(new BarcodeScannerProvider(null));
    }
}
