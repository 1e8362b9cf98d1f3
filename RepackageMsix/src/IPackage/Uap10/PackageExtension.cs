/*
 * Extends the shared package extension model with the uap10 Category attribute and three kinds of
 * child element: HostRuntime, InstalledLocationVirtualization and MediaContentDecryptionModule.
 * Reading first lets the base class process the node, then picks out Category and the three child
 * kinds. It keeps only children that parsed without being flagged and flags this extension for any
 * that were. CreateNode writes a uap10 Extension element, passes it to the base class's
 * AddToCreatedNode, and appends the children grouped by kind. A missing or rejected Category marks
 * the whole extension as bad.
 */
namespace RepackageMsix.IPackage.Uap10
{
    using IPackage = global::RepackageMsix.IPackage;
    public class PackageExtension : PackageExtensionBase
    {
        private string _Category;

        /// <summary>
        /// Kept only if null or accepted by Validate_ExtensionCategory_Uap10_String with its flags
        /// as given; a rejected value is dropped without error.
        /// </summary>
        public string Category
        {
            get => _Category;
            set
            {
                if (value is null || GeneralTypes.Statics.Validate_ExtensionCategory_Uap10_String(value, false, true))
                {
                    _Category = value;
                }
            }
        }

        /// <summary>
        /// The reader adds only children whose own IsBadEntry stayed false.
        /// </summary>
        public System.Collections.Generic.List<HostRuntime> HostRuntimeList { get; set; } = new();

        public System.Collections.Generic.List<InstalledLocationVirtualization> InstalledLocationVirtualizationList { get; set; } = new();

        public System.Collections.Generic.List<MediaContentDecryptionModule> MediaContentDecryptionModuleList { get; set; } = new();

        /// <summary>
        /// Clear runs first so the lists are empty and Category is null before parsing; a null node
        /// yields an empty extension.
        /// </summary>
        public PackageExtension(System.Xml.XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Resets the base state before this class's own fields and lists.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Category = null;
            HostRuntimeList.Clear();
            InstalledLocationVirtualizationList.Clear();
            MediaContentDecryptionModuleList.Clear();
        }

        /// <summary>
        /// Hides the base DeepClone: it starts from the base Clone() result, sets Category again
        /// through its setter, then adds a deep copy of each child in the three lists.
        /// </summary>
        public new PackageExtension DeepClone()
        {
            var E = (PackageExtension)Clone();

            if (_Category != null) { E.Category = (string)_Category.Clone(); }
            foreach (var hostruntime in HostRuntimeList)
            {
                E.HostRuntimeList.Add(hostruntime.DeepClone());
            }
            foreach (var installedlocationvirtualization in InstalledLocationVirtualizationList)
            {
                E.InstalledLocationVirtualizationList.Add(installedlocationvirtualization.DeepClone());
            }
            foreach (var mediacontentdecryptionmodule in MediaContentDecryptionModuleList)
            {
                E.MediaContentDecryptionModuleList.Add(mediacontentdecryptionmodule.DeepClone());
            }
            return E;
        }

        /// <summary>
        /// The element is named Extension in the uap10 namespace, which is registered under the
        /// uap10 prefix if not yet known.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var test = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (test is null)
            {
                NameSpaceDefinitions.AddToList("uap10", DeclareNameSpace.uri);
                test = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var node = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, test.Key, "Extension", test.Value);

            if (Category != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("Category");
                attr.Value = Category;
                node.Attributes.Append(attr);
            }
            // Called after the Category attribute and before the child elements, with the resolved
            // namespace entry passed along.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, test, node);
            // Children are written grouped by kind in this fixed order, so their interleaving in
            // the source manifest is not preserved.
            if (HostRuntimeList != null)
            {
                foreach (var _class in HostRuntimeList)
                {
                    var _node = _class.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(_node);
                }
            }
            if (InstalledLocationVirtualizationList != null)
            {
                foreach (var _property in InstalledLocationVirtualizationList)
                {
                    var _node = _property.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(_node);
                }
            }
            if (MediaContentDecryptionModuleList != null)
            {
                foreach (var _server in MediaContentDecryptionModuleList)
                {
                    var _node = _server.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(_node);
                }
            }

            return node;
        }

        /// <summary>
        /// The base reads the node first; this override then handles only Category and the three
        /// child kinds, with no default cases, so other attributes and elements are not flagged
        /// here.
        /// </summary>
        public override void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            base.ReadInXmlNodeData(node);

            foreach (System.Xml.XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (IPackage.GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        case "Category":
                            Category = attr.Value;
                            // A rejected Category flags the entry without an event log record;
                            // when Category is still null, VerifyRequirements below logs it.
                            if (!attr.Value.Equals(Category))
                            {
                                IsBadEntry = true;
                            }
                            break;
                    }
                }
                catch (System.Exception err)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }

            foreach (System.Xml.XmlNode xmlnode in node.ChildNodes)
            {
                try
                {
                    switch (IPackage.GeneralTypes.Statics.Trim_NS(xmlnode.Name))
                    {
                        case "HostRuntime":
                            // Each child parses itself in its constructor; a flagged child is
                            // discarded and its inner XML is logged against this element.
                            var Hostruntime = new HostRuntime(xmlnode);
                            if (!Hostruntime.IsBadEntry) { HostRuntimeList.Add(Hostruntime); }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlnode.Name, xmlnode.InnerXml);
                            }
                            break;
                        case "InstalledLocationVirtualization":
                            var Installedlocationvirtualization = new IPackage.Uap10.InstalledLocationVirtualization(xmlnode);
                            if (!Installedlocationvirtualization.IsBadEntry) { InstalledLocationVirtualizationList.Add(Installedlocationvirtualization); }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlnode.Name, xmlnode.InnerXml);
                            }
                            break;
                        case "MediaContentDecryptionModule":
                            var mediacontentdecryptionmodule = new IPackage.Uap10.MediaContentDecryptionModule(xmlnode);
                            if (!mediacontentdecryptionmodule.IsBadEntry) { MediaContentDecryptionModuleList.Add(mediacontentdecryptionmodule); }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlnode.Name, xmlnode.InnerXml);
                            }
                            break;
                    }
                }
                catch (System.Exception err)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }

            // Checked after both loops, so it sees Category from the attribute pass.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (Category is null)
                return (false);
            return (true);
        }
    }
}
