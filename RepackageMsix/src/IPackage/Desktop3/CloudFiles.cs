/*
 * Models a CloudFiles element: an optional IconResource attribute plus seven typed lists of child
 * handler elements, each parsed by its own class. The constructor clears every list and then
 * parses the node, passing each recognised child to that child type's constructor. A child is kept
 * only if it reports no IsBadEntry; rejected children are logged and dropped, and this element is
 * flagged. CreateNode and DeepClone walk the seven lists in the same fixed order. The CLSID
 * lookups search them in that order and stop at the first match.
 */
using RepackageMsix.IPackage.Desktop4;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop3
{
    public class CloudFiles
    {
        /// <summary>
        /// Set once any attribute, child, exception or requirement problem is seen while parsing.
        /// This includes a child that was dropped because of its own IsBadEntry.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _IconResource;
        /// <summary>
        /// Each list holds only children that parsed without IsBadEntry. The order of these lists
        /// fixes the order used by DeepClone, the CLSID searches and CreateNode.
        /// </summary>
        public List<CustomStateHandler> CustomStateHandlerList { get; set; } = new List<CustomStateHandler>();
        public List<ThumbnailProviderHandler> ThumbnailProviderHandlerList { get; set; } = new List<ThumbnailProviderHandler>();
        public List<ExtendedPropertyHandler> ExtendedPropertyHandlerList { get; set; } = new List<ExtendedPropertyHandler>();
        public List<BannersHandler> BannersHandlerList { get; set; } = new List<BannersHandler>();
        public List<ContentUriSource> Desktop4_ContentUriSourceList { get; set; } = new List<ContentUriSource>();
        public List<CloudFilesContextMenus> CloudFilesContextMenusList { get; set; } = new List<CloudFilesContextMenus>();
        public List<DesktopIconOverlayHandlers> Desktop4_DesktopIconOverlayHandlersList { get; set; } = new List<DesktopIconOverlayHandlers>();

        #region Properties
        /// <summary>
        /// Stored untrimmed, and only when the value is null or accepted by
        /// Validate_ImageFile_String; otherwise the previous value stays.
        /// </summary>
        public string IconResource
        {
            get { return _IconResource; }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_ImageFile_String(value))
                {
                    _IconResource = value;
                }
            }
        }
        #endregion

        #region Constructor
        public CloudFiles(XmlNode node)
        {
            // Clearing first means a null node, as DeepClone uses, leaves every list empty and
            // IsBadEntry false.
            Clear();

            if (node != null) { ReadInXmlNodeData(node); }
        }
        #endregion

        #region Zero This Class
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            IconResource = null;
            // The lists are emptied in place rather than replaced, so any reference to a list
            // obtained through its getter sees it emptied.
            CustomStateHandlerList.Clear();
            ThumbnailProviderHandlerList.Clear();
            ExtendedPropertyHandlerList.Clear();
            BannersHandlerList.Clear();
            Desktop4_ContentUriSourceList.Clear();
            CloudFilesContextMenusList.Clear();
            Desktop4_DesktopIconOverlayHandlersList.Clear();
        }
        #endregion

        #region DeepClone
        /// <summary>
        /// Builds an empty instance and copies IconResource through its setter. It then appends a
        /// DeepClone of each child in every list, so the copy holds its own child objects rather
        /// than the original's. Comments and IsBadEntry are not copied.
        /// </summary>
        public CloudFiles DeepClone()
        {
            CloudFiles dc = new CloudFiles(null);
            if (this._IconResource != null) { dc.IconResource = (string)_IconResource.Clone(); }
            foreach (var item in this.CustomStateHandlerList)
            { dc.CustomStateHandlerList.Add(item.DeepClone()); }
            foreach (var item in this.ThumbnailProviderHandlerList)
            { dc.ThumbnailProviderHandlerList.Add(item.DeepClone()); }
            foreach (var item in this.ExtendedPropertyHandlerList)
            { dc.ExtendedPropertyHandlerList.Add(item.DeepClone()); }
            foreach (var item in this.BannersHandlerList)
            { dc.BannersHandlerList.Add(item.DeepClone()); }
            foreach (var item in this.Desktop4_ContentUriSourceList)
            { dc.Desktop4_ContentUriSourceList.Add(item.DeepClone()); }
            foreach (var item in this.CloudFilesContextMenusList)
            { dc.CloudFilesContextMenusList.Add(item.DeepClone()); }
            foreach (var item in this.Desktop4_DesktopIconOverlayHandlersList)
            { dc.Desktop4_DesktopIconOverlayHandlersList.Add(item.DeepClone()); }
            return dc;
        }
        #endregion

        #region FindClsId
        /// <summary>
        /// Searches the child lists in declaration order and returns true at the first child that
        /// reports a reference; with every list empty the result is false. Example: if only a
        /// BannersHandler holds the id, the first three lists are scanned without a hit, and the
        /// BannersHandler check returns true.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (var item in CustomStateHandlerList)
            {
                if (item.HasClsidReference(clsid)) { return true; }
            }
            foreach (var item in ThumbnailProviderHandlerList)
            {
                if (item.HasClsidReference(clsid)) { return true; }
            }
            foreach (var item in ExtendedPropertyHandlerList)
            {
                if (item.HasClsidReference(clsid)) { return true; }
            }
            foreach (var item in BannersHandlerList)
            {
                if (item.HasClsidReference(clsid)) { return true; }
            }
            foreach (var item in Desktop4_ContentUriSourceList)
            {
                if (item.HasClsidReference(clsid)) { return true; }
            }
            foreach (var item in CloudFilesContextMenusList)
            {
                if (item.HasClsidReference(clsid)) { return true; }
            }
            foreach (var item in Desktop4_DesktopIconOverlayHandlersList)
            {
                if (item.HasClsidReference(clsid)) { return true; }
            }
            return false;
        }
        #endregion

        #region FindClsId
        /// <summary>
        /// Same search as HasClsidReference, but asks each child whether it defines the id. The
        /// answer comes from each child type's own HasClsidDefinition; BannersHandler, for one,
        /// always answers false.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (var item in CustomStateHandlerList)
            {
                if (item.HasClsidDefinition(clsid)) { return true; }
            }
            foreach (var item in ThumbnailProviderHandlerList)
            {
                if (item.HasClsidDefinition(clsid)) { return true; }
            }
            foreach (var item in ExtendedPropertyHandlerList)
            {
                if (item.HasClsidDefinition(clsid)) { return true; }
            }
            foreach (var item in BannersHandlerList)
            {
                if (item.HasClsidDefinition(clsid)) { return true; }
            }
            foreach (var item in Desktop4_ContentUriSourceList)
            {
                if (item.HasClsidDefinition(clsid)) { return true; }
            }
            foreach (var item in CloudFilesContextMenusList)
            {
                if (item.HasClsidDefinition(clsid)) { return true; }
            }
            foreach (var item in Desktop4_DesktopIconOverlayHandlersList)
            {
                if (item.HasClsidDefinition(clsid)) { return true; }
            }
            return false;
        }
        #endregion

        #region Write Data Out
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the desktop3 namespace by URI and registers it with the prefix "desktop3"
            // if it is absent. Later CreateNode calls that share the same NameSpaces then find the
            // existing entry.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null)
            {
                NameSpaceDefinitions.AddToList("desktop3", DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode root = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                nameSpace.Key, "CloudFiles", nameSpace.Value);

            #region Attributes
            // IconResource is optional and is written only when set.
            if (IconResource != null)
            {
                var IconResource = WriteManifestDoc.CreateAttribute("IconResource");
                IconResource.Value = this.IconResource;
                root.Attributes.Append(IconResource);
            }
            #endregion

            #region Child Elements
            // Child elements are written grouped by list in this fixed order, not in the order
            // they appeared in the source. Example: a source with a BannersHandler before a
            // CustomStateHandler is written with the CustomStateHandler first. Each child builds
            // its own node against the same document and NameSpaces.
            if (CustomStateHandlerList != null)
            {
                foreach (var item in this.CustomStateHandlerList)
                {
                    var childNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(childNode);
                }
            }
            if (ThumbnailProviderHandlerList != null)
            {
                foreach (var item in this.ThumbnailProviderHandlerList)
                {
                    var childNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(childNode);
                }
            }
            if (ExtendedPropertyHandlerList != null)
            {
                foreach (var item in this.ExtendedPropertyHandlerList)
                {
                    var childNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(childNode);
                }
            }
            if (BannersHandlerList != null)
            {
                foreach (var item in this.BannersHandlerList)
                {
                    var childNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(childNode);
                }
            }
            if (Desktop4_ContentUriSourceList != null)
            {
                foreach (var item in this.Desktop4_ContentUriSourceList)
                {
                    var childNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(childNode);
                }
            }
            if (CloudFilesContextMenusList != null)
            {
                foreach (var item in this.CloudFilesContextMenusList)
                {
                    var childNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(childNode);
                }
            }
            if (Desktop4_DesktopIconOverlayHandlersList != null)
            {
                foreach (var item in this.Desktop4_DesktopIconOverlayHandlersList)
                {
                    var childNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(childNode);
                }
            }
            #endregion

            #region Comments
            // Comments are appended after all child elements, so a comment that sat between
            // children in the source ends up at the end of the element.
            if (this.XmlCommentList != null)
            {
                foreach (string item in this.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    root.AppendChild(comment);
                }
            }
            #endregion

            return root;
        }
        #endregion

        #region Constructor Helpers
        private void ReadInXmlNodeData(XmlNode node)
        {
            #region Process Attribute Elements
            // Each attribute is parsed in its own try block, so one failure is logged and the
            // remaining attributes are still read.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case "IconResource":
                            {
                                // If the setter rejects the value, IconResource keeps its cleared
                                // null. That differs from the raw text, so the value is logged as
                                // bad.
                                IconResource = attribute.Value;
                                if (!attribute.Value.Equals(IconResource))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(
                                    attribute.Name, attribute.Value, node.Name);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            #endregion

            #region Process Child Elements
            // Child names are matched after Trim_NS. Each child is parsed in its own try block, so
            // an exception from one child's constructor is logged without stopping the loop.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        // Comment text goes through FormatComment before it is stored, and
                        // CreateNode writes it back as an XML comment.
                        case "#comment":
                            {
                                this.XmlCommentList.Add(
                                    StaticClass.FormatComment(childNode.InnerText));
                            }
                            break;
                        // Each recognised child is parsed by its own constructor. A child that
                        // flags itself bad is logged with its inner text, dropped, and marks this
                        // element bad; a good child is appended to its list. None of these lists
                        // has a count limit.
                        case "CustomStateHandler":
                            {
                                var _temp = new CustomStateHandler(childNode);
                                if (_temp.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, childNode.Name, childNode.InnerText);
                                }
                                else
                                {
                                    // Only children whose own parse passed are kept, so everything
                                    // CreateNode later writes has passed its type's checks.
                                    CustomStateHandlerList.Add(_temp);
                                }
                            }
                            break;
                        case "ThumbnailProviderHandler":
                            {
                                var _temp = new ThumbnailProviderHandler(childNode);
                                if (_temp.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, childNode.Name, childNode.InnerText);
                                }
                                else
                                {
                                    ThumbnailProviderHandlerList.Add(_temp);
                                }
                            }
                            break;
                        case "ExtendedPropertyHandler":
                            {
                                var _temp = new ExtendedPropertyHandler(childNode);
                                if (_temp.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, childNode.Name, childNode.InnerText);
                                }
                                else
                                {
                                    ExtendedPropertyHandlerList.Add(_temp);
                                }
                            }
                            break;
                        case "BannersHandler":
                            {
                                var _temp = new BannersHandler(childNode);
                                if (_temp.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, childNode.Name, childNode.InnerText);
                                }
                                else
                                {
                                    BannersHandlerList.Add(_temp);
                                }
                            }
                            break;
                        // ContentUriSource children go into the list with the Desktop4_ prefix, as
                        // do DesktopIconOverlayHandlers children below.
                        case "ContentUriSource":
                            {
                                var _temp = new ContentUriSource(childNode);
                                if (_temp.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, childNode.Name, childNode.InnerText);
                                }
                                else
                                {
                                    Desktop4_ContentUriSourceList.Add(_temp);
                                }
                            }
                            break;
                        case "CloudFilesContextMenus":
                            {
                                var _temp = new CloudFilesContextMenus(childNode);
                                if (_temp.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, childNode.Name, childNode.InnerText);
                                }
                                else
                                {
                                    CloudFilesContextMenusList.Add(_temp);
                                }
                            }
                            break;
                        case "DesktopIconOverlayHandlers":
                            {
                                var _temp = new DesktopIconOverlayHandlers(childNode);
                                if (_temp.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, childNode.Name, childNode.InnerText);
                                }
                                else
                                {
                                    Desktop4_DesktopIconOverlayHandlersList.Add(_temp);
                                }
                            }
                            break;
                        // Any other element name is logged as unknown and flags this entry, and
                        // the child is not kept.
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(
                                    node.Name, childNode.Name);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            #endregion

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(
                    node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        #endregion

        #region VerifyRequirements
        /// <summary>
        /// Returns true unconditionally, so this element has no required attribute or child, and an
        /// element with no content passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
        #endregion

    }
}
