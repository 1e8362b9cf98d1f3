/*
 * Represents the desktop9 FileExplorerClassicDragDropContextMenuHandler element, which holds a
 * list of ExtensionHandler children and nothing else. The constructor reads an XmlNode and stores
 * the comments and the handlers that pass their own checks. It sets IsBadEntry if any attribute is
 * present or any handler fails, and ApplicationExtension keeps the instance only when that flag is
 * false. CreateNode writes the handlers back in list order under the desktop9 prefix, and the
 * CLSID lookups and DeepClone walk that same list.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop9
{
    public class FileExplorerClassicDragDropContextMenuHandler
    {
        /// <summary>
        /// False after Clear; set to true during reading, and reading itself never resets it.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string> { };
        /// <summary>
        /// Only unflagged handlers are added, in document order.
        /// </summary>
        public List<ExtensionHandler> ExtensionHandlerList { get; set; } = new List<ExtensionHandler> { };

        /// <summary>
        /// A null node leaves the list empty, giving the blank instance that DeepClone fills.
        /// </summary>
        public FileExplorerClassicDragDropContextMenuHandler(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }//CONSTRUCTOR
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ExtensionHandlerList.Clear();
        }//Clear
        /// <summary>
        /// Each handler is deep-cloned into the new instance in the same order.
        /// </summary>
        public FileExplorerClassicDragDropContextMenuHandler DeepClone()
        {
            FileExplorerClassicDragDropContextMenuHandler n = new FileExplorerClassicDragDropContextMenuHandler(null);
            foreach (var i in ExtensionHandlerList)
                n.ExtensionHandlerList.Add(i.DeepClone());
            return n;
        }//DeepClone
        /// <summary>
        /// Stops at the first handler that reports a reference to the CLSID; false when the list is
        /// empty.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (var i in ExtensionHandlerList)
                if (i.HasClsidReference(clsid))
                    return true;
            return false;
        }//HasClsidReference
        /// <summary>
        /// Stops at the first handler that reports a definition for the CLSID; false when the list
        /// is empty.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (var i in ExtensionHandlerList)
                if (i.HasClsidDefinition(clsid))
                    return true;
            return false;
        }//HasClsidDefinition
        /// <summary>
        /// The desktop9 namespace entry is looked up by URI and added with the prefix desktop9 if
        /// missing, so the caller's NameSpaceDefinitions may gain an entry. Each handler's node is
        /// then appended in list order.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var Desktop9NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (Desktop9NS == null)
            {
                NameSpaceDefinitions.AddToList("desktop9", DeclareNameSpace.uri);
                Desktop9NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Desktop9NS.Key, "FileExplorerClassicDragDropContextMenuHandler", Desktop9NS.Value);

            foreach (ExtensionHandler eh in ExtensionHandlerList)
            {
                XmlNode newNODE = eh.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Node.AppendChild(newNODE);
            }

            return Node;
        }//CreateNode


        private void ReadInXmlNodeData(XmlNode node)
        {
            // This element takes no attributes, so each one present, whatever its name, flags the
            // entry and is logged as unknown.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string attrib_name = global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(attribute.Name);
                    //UnKnown attribute is a bad entry. Regardless of Manifest Editor behavior, if the AppxManifest has unknown attribute, then reject the entry.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }//foreach Attribute
            // Each child is read in its own try block, so an exception while building one handler
            // flags the element and reading continues with the next child.
            foreach (XmlNode cn in node.ChildNodes)
            {
                try
                {
                    string child_name = global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(cn.Name);
                    switch (child_name)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(cn.InnerText));
                            break;
                        case "ExtensionHandler":
                            // A rejected handler is not stored but marks the whole element bad,
                            // which makes ApplicationExtension drop it.
                            var eh = new ExtensionHandler(cn);
                            if (eh.IsBadEntry)
                                IsBadEntry = true;
                            else
                                ExtensionHandlerList.Add(eh);
                            break;
                        default:
                            // Unrecognised child names are logged only.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, cn.Name);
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
        /// Mirrors IsBadEntry, so any earlier rejection adds a Missing Requirements event; zero
        /// handlers is acceptable.
        /// </summary>
        private bool VerifyRequirements() //if requirements are not met, return false
        {
            if (IsBadEntry)
                return false;

            return true;
        }//VerifyRequirements

    }
}//Namespace
