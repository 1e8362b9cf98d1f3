/*
 * Models a desktop-namespace Extension element of an application manifest. The constructor reads
 * an XmlNode into a Category value and four typed child lists, CreateNode writes the same data
 * back as a new element, and DeepClone builds an independent copy. Writing shares a NameSpaces
 * registry: each writer in these files looks up its namespace URI there and registers it when it
 * is missing. A rejected or missing Category, or a child whose own parse fails, sets IsBadEntry
 * and logs an event through the RepackageMsix logging helpers, and rejected children are dropped
 * rather than stored. The CLSID queries search only the SearchProtocolHandler children.
 */
namespace RepackageMsix.IPackage.Desktop
{
    using global::RepackageMsix.IPackage.GeneralTypes;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Holds the namespace URI and prefix that the Desktop element classes use to look up or
    /// declare their namespace while writing.
    /// </summary>
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/desktop/windows10";
        /// <summary>
        /// Computed once from uri when the class is first initialised, so a later change to uri
        /// does not update it.
        /// </summary>
        public static string URI = DeclareNameSpace.uri.ToUpper();
        public static string prefix = "desktop";
    }

    public class ApplicationExtension : ExtensionBase
    {
        /// <summary>
        /// Backing field; the setter's validation guards writes through the property, and DeepClone
        /// reads this field directly.
        /// </summary>
        private string _Category;
        public string Category
        {
            get
            {
                return this._Category;
            }

            set
            {
                // A value that fails the category check is dropped without an error, and the
                // previous value stays. Null is always accepted so Clear can reset it.
                // ReadInXmlNodeData relies on this to detect a rejection by comparing afterwards.
                if (value == null || value.Validate_ApplicationExtensionCategory_Desktop_String())
                {
                    this._Category = value;
                }
            }
        }

        /// <summary>
        /// The four child lists are created by initialisers before the constructor body runs. Clear
        /// can therefore empty them, and CreateNode's null checks only find null if a caller
        /// assigns it.
        /// </summary>
        public List<FullTrustProcess> FullTrustProcessList { get; set; } = new List<FullTrustProcess>();

        public List<StartupTask> StartupTaskList { get; set; } = new List<StartupTask>();

        public List<ToastNotificationActivation> ToastNotificationActivationList { get; set; } = new List<ToastNotificationActivation>();

        public List<SearchProtocolHandler> SearchProtocolHandlerList { get; set; } = new List<SearchProtocolHandler>();

        /// <summary>
        /// Passing null yields an empty, cleared instance, which DeepClone uses as its starting
        /// point; a non-null node is parsed into this object.
        /// </summary>
        public ApplicationExtension(XmlNode node)
        {
            this.Clear();
            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Resets base data first, then this class's fields. The constructor calls it before
        /// reading, so parsing starts from empty lists and a null Category.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.Category = null;
            this.FullTrustProcessList.Clear();
            this.StartupTaskList.Clear();
            this.ToastNotificationActivationList.Clear();
            this.SearchProtocolHandlerList.Clear();
        }

        /// <summary>
        /// Builds a copy from an empty instance. Base values are taken from the result of Clone and
        /// assigned one by one, and the comment list gets a new List holding the same strings. Each
        /// child is copied through its own DeepClone, so the copy's child lists hold new objects.
        /// </summary>
        public ApplicationExtension DeepClone()
        {
            ApplicationExtension newOne = new ApplicationExtension(null);

            // Copy Base Data
            ExtensionBase oldone = this.Clone();
            newOne.IsBadEntry = oldone.IsBadEntry;
            newOne.XmlCommentList = new List<string>(oldone.XmlCommentList);
            newOne.Executable = oldone.Executable;
            newOne.EntryPoint = oldone.EntryPoint;
            newOne.RuntimeType = oldone.RuntimeType;
            newOne.StartPage = oldone.StartPage;
            newOne.ResourceGroup = oldone.ResourceGroup;
            newOne.Uap10_TrustLevel = oldone.Uap10_TrustLevel;
            newOne.Uap10_RuntimeBehavior = oldone.Uap10_RuntimeBehavior;
            newOne.Uap10_HostId = oldone.Uap10_HostId;
            newOne.Uap10_Parameters = oldone.Uap10_Parameters;
            newOne.Uap11_Id = oldone.Uap11_Id;
            newOne.Uap11_Subsystem = oldone.Uap11_Subsystem;
            newOne.Uap11_SupportsMultipleInstances = oldone.Uap11_SupportsMultipleInstances;
            newOne.Uap11_ResourceGroup = oldone.Uap11_ResourceGroup;
            newOne.Uap11_CurrentDirectoryPath = oldone.Uap11_CurrentDirectoryPath;
            newOne.Uap11_Parameters = oldone.Uap11_Parameters;
            newOne.Desktop7_CompatMode = oldone.Desktop7_CompatMode;
            newOne.Desktop7_Scope = oldone.Desktop7_Scope;

            // Assigning through the property runs the category check again on the copied value.
            if (this._Category != null)
            {
                newOne.Category = (string)this._Category.Clone();
            }
            foreach (var item in this.FullTrustProcessList)
            {
                newOne.FullTrustProcessList.Add(item.DeepClone());
            }
            foreach (var item in this.StartupTaskList)
            {
                newOne.StartupTaskList.Add(item.DeepClone());
            }
            foreach (var item in this.ToastNotificationActivationList)
            {
                newOne.ToastNotificationActivationList.Add(item.DeepClone());
            }
            foreach (var item in this.SearchProtocolHandlerList)
            {
                newOne.SearchProtocolHandlerList.Add(item.DeepClone());
            }

            return newOne;
        }

        /// <summary>
        /// Returns true as soon as any SearchProtocolHandler child reports a reference to the given
        /// CLSID. The other child kinds are not consulted, and an empty list gives false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (var item in this.SearchProtocolHandlerList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same search as HasClsidReference, but asks each SearchProtocolHandler whether it defines
        /// the CLSID.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (var item in this.SearchProtocolHandlerList)
            {
                if (item.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }

            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the desktop URI in the shared registry; when absent it is registered under
            // the prefix from DeclareNameSpace and looked up again.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null)
            {
                // if it has not been declared, then declare it.
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // Key supplies the prefix and Value the namespace URI, following the
            // XmlDocument.CreateNode(type, prefix, name, namespaceURI) overload.
            XmlNode root = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "Extension", nameSpace.Value);

            if (this.Category != null)
            {
                // Category is written as an unprefixed attribute with no namespace.
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Category");
                attr.Value = this.Category;
                root.Attributes.Append(attr);
            }

            // Base-class content is added to root at this point: after the Category attribute and
            // before the child elements appended below.
            this.AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, nameSpace, root);

            // Children are written grouped by kind in a fixed order (FullTrustProcess,
            // StartupTask, ToastNotificationActivation, SearchProtocolHandler), whatever their
            // order in the source XML.
            if (this.FullTrustProcessList != null)
            {
                foreach (var item in this.FullTrustProcessList)
                {
                    XmlNode child = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(child);
                }
            }

            if (this.StartupTaskList != null)
            {
                foreach (var item in this.StartupTaskList)
                {
                    XmlNode child = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(child);
                }
            }

            if (this.ToastNotificationActivationList != null)
            {
                foreach (var item in this.ToastNotificationActivationList)
                {
                    XmlNode child = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(child);
                }
            }

            if (this.SearchProtocolHandlerList != null)
            {
                foreach (var item in this.SearchProtocolHandlerList)
                {
                    XmlNode child = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(child);
                }
            }

            return root;
        }

        public override void ReadInXmlNodeData(XmlNode node)
        {
            // Base data is read first; the loops below then add this class's attribute and
            // children to the same object.
            base.ReadInXmlNodeData(node);

            // Each attribute is handled inside its own try block, so an exception marks the entry
            // bad and is logged without stopping the remaining attributes.
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // Only Category is acted on in this switch; other attribute names pass through
                    // without effect here.
                    switch (attr.Name.Trim_NS())
                    {
                        case "Category":
                            this.Category = attr.Value;
                            // The setter silently drops a value that fails validation, so a
                            // mismatch shows rejection. After Clear, Category is null; a rejected
                            // value leaves it null, and attr.Value.Equals(null) is false, which
                            // sets IsBadEntry.
                            if (!attr.Value.Equals(this.Category))
                            {
                                this.IsBadEntry = true;
                            }

                            break;
                    }
                }
                catch (Exception z)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(z, node.Name);
                }
            }

            // Known child elements are parsed into their own objects. One whose IsBadEntry is set
            // is logged with its inner text and not added, while unmatched names reach the empty
            // default case.
            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    switch (child.Name.Trim_NS())
                    {
                        case "FullTrustProcess":
                            FullTrustProcess v = new FullTrustProcess(child);
                            if (v.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerText);
                            }
                            else
                            {
                                this.FullTrustProcessList.Add(v);
                            }

                            break;
                        case "StartupTask":
                            StartupTask t11 = new StartupTask(child);
                            if (t11.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerText);
                            }
                            else
                            {
                                this.StartupTaskList.Add(t11);
                            }

                            break;
                        case "ToastNotificationActivation":
                            ToastNotificationActivation t12 = new ToastNotificationActivation(child);
                            if (t12.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerText);
                            }
                            else
                            {
                                this.ToastNotificationActivationList.Add(t12);
                            }

                            break;
                        case "SearchProtocolHandler":
                            SearchProtocolHandler t18 = new SearchProtocolHandler(child);
                            if (t18.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerText);
                            }
                            else
                            {
                                this.SearchProtocolHandlerList.Add(t18);
                            }

                            break;
                        default:
                            break;
                    }
                }
                catch (Exception z)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(z, node.Name);
                }
            }

            // Runs after all attributes are read, so an absent Category and a rejected one both
            // end here as null and mark the entry bad.
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Category is the only value this check requires.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.Category == null)
            {
                return false;
            }

            return true;
        }
    }
}
