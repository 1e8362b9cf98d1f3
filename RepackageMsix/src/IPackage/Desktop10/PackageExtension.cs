using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop10
{
    /// <summary>
    /// Holds one desktop10 extension entry: the Category attribute plus its child declarations,
    /// read from a manifest node and written back out with CreateNode.
    /// </summary>
    public class PackageExtension : PackageExtensionBase
    {
        private string _Category;




        public string Category
        {
            get { return _Category; }
            // A value that fails validation is dropped silently and the old value stays, so
            // callers find out about a rejection by reading Category back and comparing it.
            set
            {
                if (value == null)
                {
                    _Category = value;
                    return;
                }
                // Called with app false and pkg true, so only the package-level category names are
                // accepted here.
                if (Statics.Validate_ExtensionCategory_Desktop10_String(value, false, true))
                {
                    _Category = value;
                    return;
                }
            }
        }



        public List<Folder> FolderList { get; set; } = new List<Folder>();



        public DataShortcuts DataShortcutsItem { get; set; } = null;



        public List<CustomEventLog> CustomEventLogList { get; set; } = new List<CustomEventLog>();



        public List<IconHandler> IconHandlerList { get; set; } = new List<IconHandler>();



        public List<PredefinedTriggerEvents> PredefinedTriggerEventsList { get; set; } = new List<PredefinedTriggerEvents>();



        public SupportedProtocols SupportedProtocolsItem { get; set; } = null;


        // *** Constructor ***
        public PackageExtension(XmlNode node)
        {
            // Clear runs first so that every list exists and is empty before the base and local
            // readers append to it.
            Clear();
            if (node != null)
            {
                // The override reads the base data before this class's own attributes and
                // children, so the base part of the node is read once.
                ReadInXmlNodeData(node);
            }
            return;
        }


        // *** Methods ***
        public override void Clear()
        {
            // The base is reset before the local fields, matching the order used when reading.
            base.Clear();
            Category = null;
            FolderList.Clear();
            DataShortcutsItem = null;
            CustomEventLogList.Clear();
            IconHandlerList.Clear();
            PredefinedTriggerEventsList.Clear();
            SupportedProtocolsItem = null;
        }
        /// <summary>
        /// The copy starts from base.Clone and then gets fresh copies of every list item and both
        /// single items, so changes to the copy never reach this object's children.
        /// </summary>
        public PackageExtension DeepClone()
        {
            // Create a instance of the current object to clone (this)...
            PackageExtension theClone = (PackageExtension)base.Clone();
            // Clone string objects and assigning them to the current object at the same time...
            if (_Category != null)
            {
                // This goes through the setter, which validates again; a stored category always
                // passed validation, so it is kept.
                theClone.Category = (string)_Category.Clone();
            }
            // Clone the lists and all objects in the lists...
            foreach (Folder f in FolderList)
            {
                theClone.FolderList.Add(f.DeepClone());
            }
            // Clone a list singlton object and all its component lists...
            theClone.DataShortcutsItem = DataShortcutsItem?.DeepClone();
            // Clone lists...
            foreach (CustomEventLog cel in CustomEventLogList)
            {
                theClone.CustomEventLogList.Add(cel.DeepClone());
            }
            foreach (IconHandler ih in IconHandlerList)
            {
                theClone.IconHandlerList.Add(ih.DeepClone());
            }
            foreach (PredefinedTriggerEvents pte in PredefinedTriggerEventsList)
            {
                theClone.PredefinedTriggerEventsList.Add(pte.DeepClone());
            }
            // Clone singlton object and all its component lists...
            theClone.SupportedProtocolsItem = SupportedProtocolsItem?.DeepClone();
            // Return the clone...
            return theClone;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            // Each namespace is looked up by URI and registered under a fixed prefix only when
            // missing, so repeat calls never add a duplicate definition.
            NameSpace nsDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsDef == null)
            {
                NameSpaceDefinitions.AddToList("desktop10", DeclareNameSpace.uri);
                nsDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode xmlnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsDef.Key, Node_Name, nsDef.Value);
            // The desktop6 and uap11 namespaces are declared here even though this element does
            // not use them, so children written later find them already present.
            NameSpace nsDef_desktop6 = NameSpaceDefinitions.FindByUrl(Desktop6.DeclareNameSpace.uri);
            if (nsDef_desktop6 == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", Desktop6.DeclareNameSpace.uri);
                nsDef_desktop6 = NameSpaceDefinitions.FindByUrl(Desktop6.DeclareNameSpace.uri);
            }
            NameSpace nsDef_uap11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
            if (nsDef_uap11 == null)
            {
                NameSpaceDefinitions.AddToList("uap11", Uap11.DeclareNameSpace.uri);
                nsDef_uap11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
            }
            // A null category is left out of the output rather than written as an empty attribute.
            if (Category != null)
            {
                XmlAttribute Category_Attr = WriteManifestDoc.CreateAttribute("Category");
                Category_Attr.Value = Category;
                xmlnode.Attributes.Append(Category_Attr);
            }
            // Shared base attributes go on after Category, so they follow it in the output.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, nsDef, xmlnode);
            // Write all children objects...
            if (FolderList != null)
            {
                foreach (Folder f in FolderList)
                {
                    XmlNode xmlnode_child = f.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    xmlnode.AppendChild(xmlnode_child);
                }
            }
            if (DataShortcutsItem != null)
            {
                xmlnode.AppendChild(DataShortcutsItem.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            }
            if (CustomEventLogList != null)
            {
                foreach (CustomEventLog c in CustomEventLogList)
                {
                    XmlNode xmlnode_child = c.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    xmlnode.AppendChild(xmlnode_child);
                }
            }
            if (IconHandlerList != null)
            {
                foreach (IconHandler i in IconHandlerList)
                {
                    XmlNode xmlnode_child = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    xmlnode.AppendChild(xmlnode_child);
                }
            }
            if (PredefinedTriggerEventsList != null)
            {
                foreach (PredefinedTriggerEvents p in PredefinedTriggerEventsList)
                {
                    XmlNode xmlnode_child = p.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    xmlnode.AppendChild(xmlnode_child);
                }
            }
            if (SupportedProtocolsItem != null)
            {
                xmlnode.AppendChild(SupportedProtocolsItem.CreateNode(WriteManifestDoc, NameSpaceDefinitions));
            }
            return xmlnode;
        }
        public override void ReadInXmlNodeData(XmlNode node)
        {
            base.ReadInXmlNodeData(node);
            // Read in node attributes...
            foreach (XmlAttribute na in node.Attributes)
            {
                // Use an try...catch to help debug code if it trys to write to a readonly location...
                try
                {
                    // Figure out what Attribute it is manipulating...
                    switch (GeneralTypes.Statics.Trim_NS(na.Name))
                    {
                        case "Category":
                            // Assigning through the setter lets it reject the value; if the stored
                            // value differs from the source text afterward, the value was
                            // rejected.
                            Category = na.Value;
                            // Unlike the other readers, a rejected category sets the flag without
                            // writing a bad-value event.
                            if (!na.Value.Equals(Category))
                            {
                                IsBadEntry = true;
                            }
                            break;
                    }
                }
                catch (Exception exp)
                {
                    // Flag that this node has an error...
                    IsBadEntry = true;
                    // Dump event to event viewer log...
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exp, node.Name);
                }
            }
            // Read in node children...
            foreach (XmlNode nc in node.ChildNodes)
            {
                // Use an try...catch to help debug code if it trys to write to a readonly location...
                try
                {
                    // Figure out what Element its manipulating...
                    switch (GeneralTypes.Statics.Trim_NS(nc.Name))
                    {
                        case "Folder":
                            // A child that is flagged bad is logged and dropped, so the lists only
                            // hold entries that passed their own checks.
                            var folder = new Folder(nc);
                            if (folder.IsBadEntry)
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nc.Name, nc.InnerText);
                            }
                            else
                            {
                                FolderList.Add(folder);
                            }
                            break;
                        case "DataShortcuts":
                            var datashortcuts = new DataShortcuts(nc);
                            if (datashortcuts.IsBadEntry)
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nc.Name, nc.InnerText);
                            }
                            else
                            {
                                // If there are several DataShortcuts elements, the last valid one
                                // wins.
                                DataShortcutsItem = datashortcuts;
                            }
                            break;
                        case "CustomEventLog":
                            var customeventlog = new CustomEventLog(nc);
                            if (customeventlog.IsBadEntry)
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nc.Name, nc.InnerText);
                            }
                            else
                            {
                                CustomEventLogList.Add(customeventlog);
                            }
                            break;
                        case "IconHandler":
                            var iconhandler = new IconHandler(nc);
                            if (iconhandler.IsBadEntry)
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nc.Name, nc.InnerText);
                            }
                            else
                            {
                                IconHandlerList.Add(iconhandler);
                            }
                            break;
                        case "PredefinedTriggerEvents":
                            var predefinedtriggerevents = new PredefinedTriggerEvents(nc);
                            if (predefinedtriggerevents.IsBadEntry)
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nc.Name, nc.InnerText);
                            }
                            else
                            {
                                PredefinedTriggerEventsList.Add(predefinedtriggerevents);
                            }
                            break;
                        case "SupportedProtocols":
                            var supportedprotocols = new SupportedProtocols(nc);
                            if (supportedprotocols.IsBadEntry)
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nc.Name, nc.InnerText);
                            }
                            else
                            {
                                // If there are several SupportedProtocols elements, the last valid
                                // one wins.
                                SupportedProtocolsItem = supportedprotocols;
                            }
                            break;
                        // Unknown children are ignored here; the child classes flag unknown
                        // elements as errors instead.
                        default:
                            // Not an issue... so long as I'm not interested, this is just getting past children I don't use...
                            break;
                    }
                }
                catch (Exception exp)
                {
                    // Flag that this node has an error...
                    IsBadEntry = true;
                    // Dump event to event viewer log...
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exp, node.Name);
                }
            }
            // Verify nesssisary requirements are met...
            if (!VerifyRequirements())
            {
                // Flag that this node has an error...
                IsBadEntry = true;
                // Dump event to event viewer log...
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
            return;
        }
        /// <summary>
        /// Category is the only required value here; empty child lists still pass.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Category == null)
            {
                return false;
            }
            return true;
        }
    }
}
