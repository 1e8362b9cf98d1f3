/*
 * Models the desktop3 application extension element, which holds a Category plus CloudFiles and
 * AutoPlayHandler children. Construction clears all state and, for a non-null node, reads base
 * fields, the Category attribute and the two child kinds, then requires a Category; failures set
 * IsBadEntry and are logged instead of thrown. CreateNode writes the same data back in the same
 * order, DeepClone copies base fields and deep-copies both lists, and the two Has methods search
 * both lists for a CLSID. DeclareNameSpace supplies the namespace URI and prefix used when
 * writing.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop3
{
    using global::RepackageMsix.Statics;
    using GeneralTypes;

    public class ApplicationExtension : ExtensionBase
    {
        private string _Category;
        /// <summary>
        /// A value the Statics validator refuses is ignored, so after Clear a refused Category
        /// stays null and the read marks the entry bad.
        /// </summary>
        public string Category { get => _Category; set { if (value == null || Statics.Validate_ApplicationExtensionCategory_Desktop3_String(value)) _Category = value; } }
        public List<CloudFiles> CloudFilesList { get; set; } = new List<CloudFiles>();
        public List<AutoPlayHandler> AutoPlayHandlerList { get; set; } = new List<AutoPlayHandler>();

        public ApplicationExtension(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                // The override calls base first, so the base fields are read once.
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Calls base.Clear first so the inherited fields are reset before this class's own; the
        /// constructor depends on this to start empty.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Category = null;
            CloudFilesList.Clear();
            AutoPlayHandlerList.Clear();
        }

        /// <summary>
        /// Base fields come from the base Clone result and are assigned one by one; the two lists
        /// are filled with each item's DeepClone, so the clone holds new lists rather than this
        /// object's.
        /// </summary>
        public ApplicationExtension DeepClone()
        {
            ApplicationExtension clone = new ApplicationExtension(null);
            ExtensionBase baseClone = this.Clone();
            clone.IsBadEntry = baseClone.IsBadEntry;
            clone.XmlCommentList = new List<string>(baseClone.XmlCommentList);
            clone.Executable = baseClone.Executable;
            clone.EntryPoint = baseClone.EntryPoint;
            clone.RuntimeType = baseClone.RuntimeType;
            clone.StartPage = baseClone.StartPage;
            clone.ResourceGroup = baseClone.ResourceGroup;
            clone.Uap10_TrustLevel = baseClone.Uap10_TrustLevel;
            clone.Uap10_RuntimeBehavior = baseClone.Uap10_RuntimeBehavior;
            clone.Uap10_HostId = baseClone.Uap10_HostId;
            clone.Uap10_Parameters = baseClone.Uap10_Parameters;
            clone.Uap11_Id = baseClone.Uap11_Id;
            clone.Uap11_Subsystem = baseClone.Uap11_Subsystem;
            clone.Uap11_SupportsMultipleInstances = baseClone.Uap11_SupportsMultipleInstances;
            clone.Uap11_ResourceGroup = baseClone.Uap11_ResourceGroup;
            clone.Uap11_CurrentDirectoryPath = baseClone.Uap11_CurrentDirectoryPath;
            clone.Uap11_Parameters = baseClone.Uap11_Parameters;
            clone.Desktop7_CompatMode = baseClone.Desktop7_CompatMode;
            clone.Desktop7_Scope = baseClone.Desktop7_Scope;
            if (_Category != null)
                clone.Category = (string)_Category.Clone();
            foreach (CloudFiles Item in CloudFilesList)
                clone.CloudFilesList.Add(Item.DeepClone());
            foreach (AutoPlayHandler Item in AutoPlayHandlerList)
                clone.AutoPlayHandlerList.Add(Item.DeepClone());
            return clone;
        }

        /// <summary>
        /// Searches CloudFiles entries first, then AutoPlayHandler entries, and returns true at the
        /// first match; clsid is passed on without a null check.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (CloudFiles Item in CloudFilesList)
                if (Item.HasClsidReference(clsid))
                    return true;
            foreach (AutoPlayHandler Item in AutoPlayHandlerList)
                if (Item.HasClsidReference(clsid))
                    return true;
            return false;
        }

        /// <summary>
        /// Same search order as HasClsidReference, but asks each item whether it defines the CLSID.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (CloudFiles Item in CloudFilesList)
                if (Item.HasClsidDefinition(clsid))
                    return true;
            foreach (AutoPlayHandler Item in AutoPlayHandlerList)
                if (Item.HasClsidDefinition(clsid))
                    return true;
            return false;
        }

        /// <summary>
        /// The element name is always Extension. A missing namespace is registered under
        /// DeclareNameSpace.prefix and looked up again.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            //<Extension Category="windows.cloudFiles">
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode NodeExtension = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Extension", ns.Value);
            if (Category != null)
            {
                XmlAttribute AttCategory = WriteManifestDoc.CreateAttribute("Category");
                AttCategory.Value = Category;
                NodeExtension.Attributes.Append(AttCategory);
            }
            // Called between the Category attribute and the child loops, so whatever the base adds
            // precedes the CloudFiles and AutoPlayHandler elements.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, ns, NodeExtension);
            if (CloudFilesList != null)
            {
                foreach (CloudFiles CloudFilesItem in CloudFilesList)
                {
                    XmlNode NodeItem = CloudFilesItem.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NodeExtension.AppendChild(NodeItem);
                }
            }
            if (AutoPlayHandlerList != null)
            {
                foreach (AutoPlayHandler AutoPlayHandlerItem in AutoPlayHandlerList)
                {
                    XmlNode NodeItem = AutoPlayHandlerItem.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    NodeExtension.AppendChild(NodeItem);
                }
            }
            return NodeExtension;
        }

        public override void ReadInXmlNodeData(XmlNode node)
        {
            base.ReadInXmlNodeData(node);

            foreach (XmlAttribute XmlAttributeItem in node.Attributes)
            {
                try
                {
                    // Only Category is matched here; other attribute names fall through the switch
                    // without error.
                    switch (XmlAttributeItem.Name.Trim_NS())
                    {
                        case "Category":
                            Category = XmlAttributeItem.Value;
                            // A rejected Category is not stored, so the raw attribute no longer
                            // equals the stored value and the entry is flagged.
                            if (XmlAttributeItem.Value.Equals(Category) == false)
                                IsBadEntry = true;
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode XmlNodeItem in node.ChildNodes)
            {
                try
                {
                    // Children are matched by their Trim_NS name only, with no prefix check, and
                    // other names are passed over. A bad child is logged with its InnerText and
                    // left out of its list.
                    switch (XmlNodeItem.Name.Trim_NS())
                    {
                        case "CloudFiles":
                            CloudFiles CloudFilesItem = new CloudFiles(XmlNodeItem);
                            if (CloudFilesItem.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlNodeItem.Name, XmlNodeItem.InnerText);
                                break;
                            }
                            CloudFilesList.Add(CloudFilesItem);
                            break;
                        case "AutoPlayHandler":
                            AutoPlayHandler AutoPlayHandlerItem = new AutoPlayHandler(XmlNodeItem);
                            if (AutoPlayHandlerItem.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlNodeItem.Name, XmlNodeItem.InnerText);
                                break;
                            }
                            AutoPlayHandlerList.Add(AutoPlayHandlerItem);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // A Category that was absent or rejected makes this check fail, which logs Missing
            // Requirements once after all parsing.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (Category == null)
                return false;
            return true;
        }
    }

    /// <summary>
    /// Holds the desktop3 manifest namespace that CreateNode looks up and registers.
    /// </summary>
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/3";
        /// <summary>
        /// Computed once from uri when the type initializes, since static field initializers run in
        /// textual order; it does not change if uri is reassigned later.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "desktop3";
    }
}
