/*
 * Models uap7 manifest content. Capability, OSPackageDependency and Properties are ManifestElement
 * wrappers whose typed properties go through the base Get/Set or GetChild/SetChild and drop values
 * that fail validation. Properties writes its ActiveCodePage child in the uap8 namespace.
 * PackageExtension parses its node in the constructor: base attributes first, then Category and
 * any number of uap4 SharedFonts children. It flags the entry bad on unknown children, exceptions
 * or an unusable Category. CreateNode writes Category, the base attributes and the fonts, in that
 * order, registering the uap7 namespace on first use.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap7
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/uap/windows10/7";
        public static string URI = uri.ToUpper();
        public static string prefix = "uap7";
    }

    /// <summary>The uap7:Capability element, kept as read.</summary>
    public class Capability : ManifestElement
    {
        public Capability(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "Capability") { }
        /// <summary>
        /// Null always goes through to Set; a non-null name failing Validate_NonEmpty_String is
        /// ignored and the stored attribute is left unchanged.
        /// </summary>
        public string Name { get => Get("Name"); set { if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value)) Set("Name", value); } }

        public Capability DeepClone() => CloneInto(new Capability(null));
    }

    /// <summary>The uap7:OSPackageDependency element, kept as read.</summary>
    public class OSPackageDependency : ManifestElement
    {
        public OSPackageDependency(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "OSPackageDependency") { }
        /// <summary>The element's attributes and text, for the report.</summary>
        public string InnerTextValue => Text();

        public OSPackageDependency DeepClone() => CloneInto(new OSPackageDependency(null));
    }

    /// <summary>
    /// A uap7 package Extension: Category, the shared base attributes and its uap4 SharedFonts children.
    /// </summary>
    public class PackageExtension : PackageExtensionBase
    {
        public string Category
        {
            get => _Category;
            // Unlike the uap6 extension, Category here only has to pass Validate_NonEmpty_String.
            set { if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value)) _Category = value; }
        }
        private string _Category;
        /// <summary>
        /// Holds uap4 SharedFonts objects inside the uap7 extension; CreateNode writes them in list
        /// order after the base attributes.
        /// </summary>
        public List<Uap4.SharedFonts> Uap7_SharedFontsList { get; set; } = new List<Uap4.SharedFonts>();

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
                // Unqualified attribute: no prefix or namespace is attached to Category.
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Category");
                attr.Value = Category;
                node.Attributes.Append(attr);
            }
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, ns, node);
            foreach (Uap4.SharedFonts item in Uap7_SharedFontsList)
            {
                node.AppendChild(item.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            }
            return node;
        }

        public override void ReadInXmlNodeData(XmlNode node)
        {
            // Shared attributes are read by the base first; the checks below only add to
            // IsBadEntry.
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
                    // Matched by local name in any namespace. A bad SharedFonts still goes into
                    // the list and is rewritten, and only IsBadEntry records the problem. Comment
                    // children are skipped and not stored, so CreateNode writes none back.
                    if (child.LocalName == "SharedFonts")
                    {
                        Uap4.SharedFonts fonts = new Uap4.SharedFonts(child);
                        IsBadEntry |= fonts.IsBadEntry;
                        Uap7_SharedFontsList.Add(fonts);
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
                // Example: a missing Category attribute, or one the setter rejects, leaves
                // Category null, and both cases are reported here as missing requirements.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
    }

    /// <summary>The uap7:Properties element, kept as read.</summary>
    public class Properties : ManifestElement
    {
        public Properties(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "Properties") { }
        /// <summary>The uap8:ActiveCodePage child, e.g. "UTF-8".</summary>
        public string Uap8_ActiveCodePage { get => GetChild("ActiveCodePage"); set => SetChild(Uap8.DeclareNameSpace.prefix, Uap8.DeclareNameSpace.uri, "ActiveCodePage", value); }

        public Properties DeepClone() => CloneInto(new Properties(null));
    }
}
