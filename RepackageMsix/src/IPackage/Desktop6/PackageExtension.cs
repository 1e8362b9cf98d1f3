/*
 * Extends PackageExtensionBase for a desktop6 Extension element, adding a validated Category
 * attribute and lists of MutablePackageDirectories and CustomInstall children. Parsing first runs
 * the base reader on the same node, then reads Category and the two child kinds. Every other
 * attribute and child passes without a flag here, and a missing or refused Category fails the
 * final check. CreateNode writes Category, lets the base add its content through AddToCreatedNode,
 * and then appends the two child lists, all under an Extension element in the desktop6 namespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.Statics;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop6
{
    public class PackageExtension : PackageExtensionBase
    {
        private string _Category;
        public string Category
        {
            get
            {
                return _Category;
            }
            // A value that fails Validate_ExtensionCategory_Desktop6_String with these arguments
            // is ignored; null always passes.
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_ExtensionCategory_Desktop6_String(value, false, true))
                    _Category = value;
            }
        }

        /// <summary>
        /// Holds every MutablePackageDirectories child that parsed without a flag, in input order.
        /// </summary>
        public List<MutablePackageDirectories> MutablePackageDirectoriesList { get; set; } = new List<MutablePackageDirectories>();


        public List<CustomInstall> CustomInstallList { get; set; } = new List<CustomInstall>();

        public PackageExtension(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                // The override calls the base reader first, so base parsing happens once for one
                // construction.
                ReadInXmlNodeData(node);
            }
        }
        /// <summary>
        /// Calls the base Clear first, then empties this class's own state, writing the Category
        /// backing field directly.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            _Category = null;
            MutablePackageDirectoriesList.Clear();
            CustomInstallList.Clear();
        }
        /// <summary>
        /// Declared with new, so a call made through a PackageExtensionBase reference runs the base
        /// DeepClone, not this one.
        /// </summary>
        public new PackageExtension DeepClone()
        {
            // Starts from the object returned by Clone, then sets Category through the setter and
            // appends a deep clone of each child in both lists.
            var clone = (PackageExtension)this.Clone();
            if (this._Category != null)
                clone.Category = (string)this._Category.Clone();
            foreach (var i in this.MutablePackageDirectoriesList)
                clone.MutablePackageDirectoriesList.Add(i.DeepClone());
            foreach (var i in this.CustomInstallList)
                clone.CustomInstallList.Add(i.DeepClone());
            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var thisNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNs == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                thisNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The element is named Extension in the desktop6 namespace, which is registered under
            // that prefix first if the uri was not yet known.
            var Main = WriteManifestDoc.CreateNode(XmlNodeType.Element, thisNs.Key, "Extension", thisNs.Value);
            if (Category != null)
            {
                XmlAttribute attrCategory = WriteManifestDoc.CreateAttribute("Category");
                attrCategory.Value = Category;
                Main.Attributes.Append(attrCategory);
            }

            // Base content is added after the Category attribute and before this class's own child
            // elements, which fixes their order in the written XML.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, thisNs, Main);

            if (MutablePackageDirectoriesList != null)
            {
                foreach (var i in MutablePackageDirectoriesList)
                {
                    var node2 = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    Main.AppendChild(node2);
                }
            }
            if (CustomInstallList != null)
            {
                foreach (var i in CustomInstallList)
                {
                    var node2 = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    Main.AppendChild(node2);
                }
            }
            return Main;
        }

        public override void ReadInXmlNodeData(XmlNode node)
        {
            base.ReadInXmlNodeData(node);
            // The base reader has already run on this node; this loop picks out Category and
            // ignores every other attribute without flagging.
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        case "Category":
                            // The value is checked here as well as in the setter. A refused
                            // Category is skipped silently at this point and is caught by
                            // VerifyRequirements instead.
                            if (GeneralTypes.Statics.Validate_ExtensionCategory_Desktop6_String(attr.Value, false, true))
                            {
                                Category = attr.Value;
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {
                    // Only MutablePackageDirectories and CustomInstall are handled; comments and
                    // all other children are ignored here without a flag.
                    switch (GeneralTypes.Statics.Trim_NS(n.Name))
                    {
                        case "MutablePackageDirectories":
                            var ws16 = new MutablePackageDirectories(n);
                            // A flagged child is logged with its inner XML and not added, and this
                            // extension is flagged as well.
                            if (ws16.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                break;
                            }
                            MutablePackageDirectoriesList.Add(ws16);
                            break;
                        case "CustomInstall":
                            var ws17 = new CustomInstall(n);
                            if (ws17.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                break;
                            }
                            CustomInstallList.Add(ws17);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            // For example, a Category value the validator rejects leaves Category null, so this
            // check fails and the extension is flagged with a Requirements event after both loops.
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        private bool VerifyRequirements()
        {
            // Category is the only field this class requires.
            if (Category == null) return false;
            return true;
        }
    }
}
