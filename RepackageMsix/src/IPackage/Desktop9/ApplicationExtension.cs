/*
 * Extends ExtensionBase with the desktop9 Category attribute and two optional File Explorer
 * context-menu handler children. Reading runs the base pass over the node first, then a second
 * pass that looks only at Category and the two handler elements. CreateNode writes Category, calls
 * AddToCreatedNode on the same node, then appends the handlers. The CLSID and file-type queries
 * search the handlers, and DeepClone copies the inherited fields plus these members into a fresh
 * instance.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;
namespace RepackageMsix.IPackage.Desktop9
{
    public class ApplicationExtension : ExtensionBase
    {
        //Attribute
        private string _Category;
        /// <summary>
        /// Null, or a value that passes Validate_ExtensionCategory_Desktop9_String with the
        /// arguments true and false, is stored; anything else is ignored and the old value kept.
        /// </summary>
        public string Category
        {
            get { return _Category; }
            set { if ((value == null) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ExtensionCategory_Desktop9_String(value, true, false)) { _Category = value; } }
        }

        //Elements
        public FileExplorerClassicContextMenuHandler fileExplorerClassicContextMenuHandler { get; set; }
        public FileExplorerClassicDragDropContextMenuHandler fileExplorerClassicDragDropContextMenuHandler { get; set; }


        /// <summary>
        /// Clear runs first and the node is read only when non-null, so new
        /// ApplicationExtension(null) is the blank target that DeepClone fills.
        /// </summary>
        public ApplicationExtension(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }//CONSTRUCTOR
        /// <summary>
        /// Resets the inherited state through base.Clear, then this class's Category and both
        /// handlers.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            //Attributes
            Category = null;
            fileExplorerClassicContextMenuHandler = null;
            fileExplorerClassicDragDropContextMenuHandler = null;

        }//Clear
        /// <summary>
        /// Fields defined by ExtensionBase are read from the object returned by Clone() and
        /// assigned to the new instance one by one. The comment list is copied into a new List so
        /// the two instances do not share it. Category goes through its setter and both handlers
        /// are deep-cloned.
        /// </summary>
        public ApplicationExtension DeepClone()
        {
            ApplicationExtension n = new ApplicationExtension(null);
            var bn = this.Clone();


            n.IsBadEntry = bn.IsBadEntry;

            n.XmlCommentList = new List<string>(bn.XmlCommentList);

            n.Executable = bn.Executable;
            n.EntryPoint = bn.EntryPoint;
            n.RuntimeType = bn.RuntimeType;
            n.StartPage = bn.StartPage;
            n.ResourceGroup = bn.ResourceGroup;
            n.Uap10_TrustLevel = bn.Uap10_TrustLevel;
            n.Uap10_RuntimeBehavior = bn.Uap10_RuntimeBehavior;
            n.Uap10_HostId = bn.Uap10_HostId;
            n.Uap10_Parameters = bn.Uap10_Parameters;
            n.Uap11_Id = bn.Uap11_Id;
            n.Uap11_Subsystem = bn.Uap11_Subsystem;
            n.Uap11_SupportsMultipleInstances = bn.Uap11_SupportsMultipleInstances;
            n.Uap11_ResourceGroup = bn.Uap11_ResourceGroup;
            n.Uap11_CurrentDirectoryPath = bn.Uap11_CurrentDirectoryPath;
            n.Uap11_Parameters = bn.Uap11_Parameters;
            n.Desktop7_CompatMode = bn.Desktop7_CompatMode;
            n.Desktop7_Scope = bn.Desktop7_Scope;

            if (_Category != null)
                n.Category = (string)_Category.Clone();

            if (fileExplorerClassicContextMenuHandler != null)
                n.fileExplorerClassicContextMenuHandler = fileExplorerClassicContextMenuHandler.DeepClone();
            if (fileExplorerClassicDragDropContextMenuHandler != null)
                n.fileExplorerClassicDragDropContextMenuHandler = fileExplorerClassicDragDropContextMenuHandler.DeepClone();


            return n;
        }//DeepClone
        /// <summary>
        /// True when either handler reports a reference to the given CLSID; a missing handler
        /// counts as no match.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            if (fileExplorerClassicContextMenuHandler != null)
                if (fileExplorerClassicContextMenuHandler.HasClsidReference(clsid))
                    return true;
            if (fileExplorerClassicDragDropContextMenuHandler != null)
                if (fileExplorerClassicDragDropContextMenuHandler.HasClsidReference(clsid))
                    return true;
            return false;
        }//HasClsidReference
        /// <summary>
        /// Same search as HasClsidReference, but asks each handler for a definition instead.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            if (fileExplorerClassicContextMenuHandler != null)
                if (fileExplorerClassicContextMenuHandler.HasClsidDefinition(clsid))
                    return true;
            if (fileExplorerClassicDragDropContextMenuHandler != null)
                if (fileExplorerClassicDragDropContextMenuHandler.HasClsidDefinition(clsid))
                    return true;
            return false;
        }//HasClsidDefinition

        /// <summary>
        /// Node_Name supplies the element name, so the caller chooses the element's name. The
        /// prefix and URI come from the desktop9 entry in NameSpaceDefinitions, which is added
        /// under the prefix desktop9 when absent.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            var Desktop9NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (Desktop9NS == null)
            {
                NameSpaceDefinitions.AddToList("desktop9", DeclareNameSpace.uri);
                Desktop9NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Desktop9NS.Key, Node_Name, Desktop9NS.Value);

            //Category
            if (Category != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("Category");
                attr.Value = Category;
                Node.Attributes.Append(attr);
            }
            // Runs after the Category attribute is added and before the handler elements are
            // appended, and receives the desktop9 entry and the node under construction.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, Desktop9NS, Node);

            #region //Elements:
            if (fileExplorerClassicContextMenuHandler != null)
            {
                XmlNode newNODE = fileExplorerClassicContextMenuHandler.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Node.AppendChild(newNODE);
            }
            if (fileExplorerClassicDragDropContextMenuHandler != null)
            {
                XmlNode newNODE = fileExplorerClassicDragDropContextMenuHandler.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Node.AppendChild(newNODE);
            }
            #endregion

            return Node;
        }//CreateNode
        /// <summary>
        /// Searches only the classic context-menu handler, not the drag-drop one, and compares each
        /// ExtensionHandler Type with fta after ToLower on both. For example, fta ".TXT" matches a
        /// handler whose Type is ".txt". Returns false when that handler is absent or its list is
        /// empty.
        /// </summary>
        public bool HasFileExplorerContextMenuForFta(string fta)
        {
            if (fileExplorerClassicContextMenuHandler != null)
                foreach (var eh in fileExplorerClassicContextMenuHandler.ExtensionHandlerList)
                    if (eh.Type.ToLower().Equals(fta.ToLower()))
                        return true;

            return false;
        }//HasFileExplorerContextMenuForFta

        /// <summary>
        /// The base pass runs first on the same node, so IsBadEntry may already be true before this
        /// pass starts.
        /// </summary>
        public override void ReadInXmlNodeData(XmlNode node)
        {
            base.ReadInXmlNodeData(node);
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string attrib_name = global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(attribute.Name);
                    // Only Category is handled here; every other attribute name falls through and
                    // is not flagged by this pass.
                    switch (attrib_name)
                    {
                        case "Category":
                            Category = attribute.Value;
                            // Assign-then-compare catches a value that the Category setter
                            // refused; this case sets IsBadEntry without logging a bad-value
                            // event.
                            if (!attribute.Value.Equals(Category))
                                IsBadEntry = true;
                            break;
                        default:
                            break;

                    }//switch Attribute Name
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }//foreach Attribute
            foreach (XmlNode cn in node.ChildNodes)
            {
                try
                {
                    string child_name = global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(cn.Name);
                    // A handler that comes back flagged is logged with its inner XML and not
                    // stored; a good one replaces any earlier handler of the same kind. Other
                    // child names are ignored by this pass.
                    switch (child_name)
                    {
                        case "FileExplorerClassicContextMenuHandler":
                            var tmp2 = new FileExplorerClassicContextMenuHandler(cn);
                            if (tmp2.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, cn.Name, cn.InnerXml);
                            }
                            else
                                this.fileExplorerClassicContextMenuHandler = tmp2;
                            break;
                        case "FileExplorerClassicDragDropContextMenuHandler":
                            var tmp4 = new FileExplorerClassicDragDropContextMenuHandler(cn);
                            if (tmp4.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, cn.Name, cn.InnerXml);
                            }
                            else
                                this.fileExplorerClassicDragDropContextMenuHandler = tmp4;
                            break;
                        default:
                            break;

                    }//switch child nodes
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }//foreach()

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }//ReadInXmlNodeData

        /// <summary>
        /// Returns false whenever IsBadEntry is already set, including flags raised by the base
        /// pass, so any earlier problem also produces a Missing Requirements event.
        /// </summary>
        private bool VerifyRequirements() //if requirements are not met, return false
        {
            if (IsBadEntry)
                return false;

            return true;
        }//VerifyRequirements
    }
}//namespace
