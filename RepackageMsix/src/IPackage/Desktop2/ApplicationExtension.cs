/*
 * Reads and writes a desktop2 application extension: a Category attribute plus AppPrinter,
 * SearchFilterHandler and SearchPropertyHandler children, on top of the shared fields that
 * ExtensionBase handles. Parsing runs the base reader, then takes Category, then sorts each known
 * child into its own list. A child that fails its own parse is dropped and logged. Writing emits
 * the element under the desktop2 namespace, with each list written as a block in a fixed order.
 * The two CLSID queries search the three lists in turn.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap10;
using RepackageMsix.IPackage.Uap11;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop2
{
    public class ApplicationExtension : ExtensionBase
    {
        /// <summary>
        /// Each list keeps only children that parsed without error, in the order they appeared
        /// among children of that type.
        /// </summary>
        public List<AppPrinter> AppPrinterList { get; set; } = new List<AppPrinter>();
        public List<SearchFilterHandler> SearchFilterHandlerList { get; set; } = new List<SearchFilterHandler>();
        public List<SearchPropertyHandler> SearchPropertyHandlerList { get; set; } = new List<SearchPropertyHandler>();

        /// <summary>
        /// Backing field for Category; it holds only null or a value that passed the desktop2
        /// category validator.
        /// </summary>
        private string? _Category;

        /// <summary>
        /// The node is read by this class's override, which starts by calling the base reader
        /// itself.
        /// </summary>
        public ApplicationExtension(XmlNode node) : base()
        {
            // Clear runs before parsing so the base fields and all three lists start empty.
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        public override void Clear()
        {
            base.Clear();
            Category = null;
            AppPrinterList.Clear();
            SearchFilterHandlerList.Clear();
            SearchPropertyHandlerList.Clear();
        }

        public ApplicationExtension DeepClone()
        {
            // A null node skips parsing, leaving an empty instance for the copy steps below.
            ApplicationExtension ret = new(null);

            // The base clone is an ExtensionBase and not this type, so its fields are copied
            // across one at a time.
            ExtensionBase extensionBase = base.Clone();

            ret.IsBadEntry = extensionBase.IsBadEntry;
            ret.XmlCommentList = new List<string>(extensionBase.XmlCommentList);
            ret.Executable = extensionBase.Executable;
            ret.EntryPoint = extensionBase.EntryPoint;
            ret.RuntimeType = extensionBase.RuntimeType;
            ret.StartPage = extensionBase.StartPage;
            ret.ResourceGroup = extensionBase.ResourceGroup;
            ret.Uap10_TrustLevel = extensionBase.Uap10_TrustLevel;
            ret.Uap10_RuntimeBehavior = extensionBase.Uap10_RuntimeBehavior;
            ret.Uap10_HostId = extensionBase.Uap10_HostId;
            ret.Uap10_Parameters = extensionBase.Uap10_Parameters;
            ret.Uap11_Id = extensionBase.Uap11_Id;
            ret.Uap11_Subsystem = extensionBase.Uap11_Subsystem;
            ret.Uap11_SupportsMultipleInstances = extensionBase.Uap11_SupportsMultipleInstances;
            ret.Uap11_ResourceGroup = extensionBase.Uap11_ResourceGroup;
            ret.Uap11_CurrentDirectoryPath = extensionBase.Uap11_CurrentDirectoryPath;
            ret.Uap11_Parameters = extensionBase.Uap11_Parameters;
            ret.Desktop7_CompatMode = extensionBase.Desktop7_CompatMode;
            ret.Desktop7_Scope = extensionBase.Desktop7_Scope;

            // The category is set through the validating setter, and each child in the three lists
            // is cloned deeply.
            if (_Category != null) { ret.Category = (string)_Category.Clone(); }
            foreach(AppPrinter item in this.AppPrinterList)
            { ret.AppPrinterList.Add(item.DeepClone()); }
            foreach (SearchFilterHandler item in this.SearchFilterHandlerList)
            { ret.SearchFilterHandlerList.Add(item.DeepClone()); }
            foreach (SearchPropertyHandler item in this.SearchPropertyHandlerList)
            { ret.SearchPropertyHandlerList.Add(item.DeepClone()); }

            return ret;
        }

        /// <summary>
        /// Returns true on the first match, checking printers, then search filter handlers, then
        /// search property handlers; it returns false when all three lists are empty.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (AppPrinter item in this.AppPrinterList)
            {
                if (item.HasClsidReference(clsid)) { return true; }
            }
            foreach (SearchFilterHandler item in this.SearchFilterHandlerList)
            {
                if (item.HasClsidReference(clsid)) { return true; }
            }
            foreach (SearchPropertyHandler item in this.SearchPropertyHandlerList)
            {
                if (item.HasClsidReference(clsid)) { return true; }
            }

            return false;
        }

        /// <summary>
        /// Asks the children whether they define the CLSID, as opposed to just referring to it,
        /// using the same order and short-circuit as the reference check.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (AppPrinter item in this.AppPrinterList)
            {
                if (item.HasClsidDefinition(clsid)) { return true; }
            }
            foreach (SearchFilterHandler item in this.SearchFilterHandlerList)
            {
                if (item.HasClsidDefinition(clsid)) { return true; }
            }
            foreach (SearchPropertyHandler item in this.SearchPropertyHandlerList)
            {
                if (item.HasClsidDefinition(clsid)) { return true; }
            }

            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace? nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // Uses this namespace's shared prefix when registering for the first time, then looks
            // the entry up again so the stored key and URI are used.
            if (nameSpace == null) { NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri); nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            // The element is always named Extension under the desktop2 namespace.
            XmlNode createNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace!.Key, "Extension", nameSpace!.Value);

            // Category is written before the attributes that the base class adds.
            if (Category != null) { XmlAttribute XmlAttributeItem = WriteManifestDoc.CreateAttribute("Category"); XmlAttributeItem.Value = Category; createNode.Attributes!.Append(XmlAttributeItem); }

            base.AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, nameSpace, createNode);

            // Children are written grouped by type, so an input that interleaved printers and
            // handlers comes out with all printers first, then filter handlers, then property
            // handlers.
            if (AppPrinterList != null)
            {
                foreach (AppPrinter item in AppPrinterList)
                {
                    XmlNode? node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    createNode.AppendChild(node);
                }
            }

            if (SearchFilterHandlerList != null)
            {
                foreach (SearchFilterHandler item in SearchFilterHandlerList)
                {
                    XmlNode? node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    createNode.AppendChild(node);
                }
            }

            if (SearchPropertyHandlerList != null)
            {
                foreach (SearchPropertyHandler item in SearchPropertyHandlerList)
                {
                    XmlNode? node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    createNode.AppendChild(node);
                }
            }

            return createNode;
        }

        public override void ReadInXmlNodeData(XmlNode node)
        {
            // The base reader handles the shared attributes; in this loop only Category is acted
            // on and every other attribute name is left alone.
            base.ReadInXmlNodeData(node);

            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string uwpAttribute = GeneralTypes.Statics.Trim_NS(attribute.Name);
                    switch (uwpAttribute)
                    {
                        case "Category":
                            {
                                Category = attribute.Value;
                                // A value the setter rejected does not match the stored one, so
                                // the entry is marked bad; with Category still null, the
                                // requirements check at the end also logs it.
                                if (!attribute.Value.Equals(Category)) { IsBadEntry = true; }
                                break;
                            }
                        default:
                            break;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    string uwpAttribute = GeneralTypes.Statics.Trim_NS(childNode.Name);
                    switch (uwpAttribute)
                    {
                        case "AppPrinter":
                            {
                                AppPrinter? item = new(childNode);
                                // A child whose own parse failed is logged with its text and
                                // skipped, and the parent is marked bad.
                                if (item.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerText); continue; }
                                AppPrinterList.Add(item);
                                break;
                            }
                        case "SearchFilterHandler":
                            {
                                SearchFilterHandler? item = new(childNode);
                                if (item.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerText); continue; }
                                SearchFilterHandlerList.Add(item);
                                break;
                            }
                        case "SearchPropertyHandler":
                            {
                                SearchPropertyHandler? item = new(childNode);
                                if (item.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerText); continue; }
                                SearchPropertyHandlerList.Add(item);
                                break;
                            }
                        default:
                            // Unrecognised children, comments included, are skipped without
                            // flagging the entry.
                            continue;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        /// <summary>
        /// Category is the only requirement checked at this level.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Category == null) { return false; }

            return true;
        }

        public string? Category
        {
            get
            {
                return _Category;
            }
            set
            {
                // Only null or a value the validator accepts is stored; any other value leaves the
                // previous one in place.
                if ((value == null) || GeneralTypes.Statics.Validate_ExtensionCategory_Desktop2_String(value, true, true)) { _Category = value; }
            }
        }
    }
}
