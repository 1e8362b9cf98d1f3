/*
 * Models a uap5 MediaSource element: three validated string attributes, of which AppServiceName is
 * required, plus lists of SupportedFileTypes and SupportedContentTypes children. Reading walks the
 * attributes and then the child nodes, building a child object for each known element and keeping
 * it only if that child reports no bad entry. Anything unknown, rejected or throwing sets
 * IsBadEntry and is logged. CreateNode rebuilds the element in another document, asking each child
 * to build its own node with the same shared namespace list, and the CLSID queries ask each child
 * in turn.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Xml;
using RepackageMsix.Statics;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.IPackage.Uap5
{
    // V6 manifest, Schemas\Extensions\uap5\uap5_Extensions.xsd
    public class MediaSource
    {
        /// <summary>
        /// Set by reading when an attribute or child is unknown, rejected or throws, or when
        /// AppServiceName is absent.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _DisplayName;
        public string DisplayName
        {
            get { return _DisplayName; }
            // Surrounding whitespace is trimmed and a blank result becomes null before validation;
            // a value that fails Validate_DisplayName_String is ignored and the old value kept.
            set { if (value != null) { value = value.Trim(); if (value.Length == 0) { value = null; } } if (value == null || GeneralTypes.Statics.Validate_DisplayName_String(value)) _DisplayName = value; }
        }
        private string _Description;
        public string Description
        {
            get { return _Description; }
            // Same pattern without trimming: a failing value is dropped silently and the field
            // keeps its previous content.
            set { if (value == null || GeneralTypes.Statics.Validate_Description_String(value)) _Description = value; }
        }
        private string _AppServiceName;
        public string AppServiceName
        {
            get { return _AppServiceName; }
            set { if (value == null || GeneralTypes.Statics.Validate_AppServiceName_String(value)) _AppServiceName = value; }
        }
        /// <summary>
        /// Only children that parsed without IsBadEntry are kept here; CreateNode writes them
        /// before the content types list.
        /// </summary>
        public List<SupportedFileTypes> SupportedFileTypesList { get; set; } = new List<SupportedFileTypes>();
        public List<SupportedContentTypes> SupportedContentTypesList { get; set; } = new List<SupportedContentTypes>();
        public MediaSource(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            DisplayName = null;
            Description = null;
            AppServiceName = null;
            SupportedFileTypesList.Clear();
            SupportedContentTypesList.Clear();
        }
        /// <summary>
        /// Strings go back through the validating setters and each child is copied by its own
        /// DeepClone; comments and IsBadEntry are not carried over.
        /// </summary>
        public MediaSource DeepClone()
        {
            MediaSource clone = new MediaSource(null);
            if (_DisplayName != null)
                clone.DisplayName = (string)_DisplayName.Clone();
            if (_Description != null)
                clone.Description = (string)_Description.Clone();
            if (_AppServiceName != null)
                clone.AppServiceName = (string)_AppServiceName.Clone();
            foreach (SupportedFileTypes item in SupportedFileTypesList)
                clone.SupportedFileTypesList.Add(item.DeepClone());
            foreach (SupportedContentTypes item in SupportedContentTypesList)
                clone.SupportedContentTypesList.Add(item.DeepClone());
            return clone;
        }
        /// <summary>
        /// Returns true at the first file-types child, then the first content-types child, that
        /// reports the CLSID; with both lists empty the answer is false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (SupportedFileTypes item in SupportedFileTypesList)
                if (item.HasClsidReference(clsid))
                    return true;
            foreach (SupportedContentTypes item in SupportedContentTypesList)
                if (item.HasClsidReference(clsid))
                    return true;
            return false;
        }
        /// <summary>
        /// Same search as HasClsidReference, but each child is asked whether it defines the CLSID
        /// rather than refers to it.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (SupportedFileTypes item in SupportedFileTypesList)
                if (item.HasClsidDefinition(clsid))
                    return true;
            foreach (SupportedContentTypes item in SupportedContentTypesList)
                if (item.HasClsidDefinition(clsid))
                    return true;
            return false;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Finds the uap5 namespace by URI, adding it under uap5 if absent; the child
            // CreateNode calls receive the same list, so they find it already present.
            NameSpace uProtocol_NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (uProtocol_NS == null)
            {
                NameSpaceDefinitions.AddToList("uap5", DeclareNameSpace.uri);
                uProtocol_NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode xmlOut = WriteManifestDoc.CreateNode(XmlNodeType.Element, uProtocol_NS.Key, "MediaSource", uProtocol_NS.Value);
            // Attributes are written only when set; DisplayName and Description are optional, so a
            // null one is simply left out.
            if (DisplayName != null)
            {
                XmlAttribute DisplayName_Attribute = WriteManifestDoc.CreateAttribute("DisplayName");
                DisplayName_Attribute.Value = DisplayName;
                xmlOut.Attributes.Append(DisplayName_Attribute);
            }
            if (Description != null)
            {
                XmlAttribute Description_Attribute = WriteManifestDoc.CreateAttribute("Description");
                Description_Attribute.Value = Description;
                xmlOut.Attributes.Append(Description_Attribute);
            }
            if (AppServiceName != null)
            {
                XmlAttribute AppServiceName_Attribute = WriteManifestDoc.CreateAttribute("AppServiceName");
                AppServiceName_Attribute.Value = AppServiceName;
                xmlOut.Attributes.Append(AppServiceName_Attribute);
            }
            // Output order is fixed: all file-types children, then all content-types children,
            // then comments, whatever their order in the source.
            if (SupportedFileTypesList != null)
            {
                foreach (SupportedFileTypes item in SupportedFileTypesList)
                {
                    XmlNode child = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    xmlOut.AppendChild(child);
                }
            }
            if (SupportedContentTypesList != null)
            {
                foreach (SupportedContentTypes item in SupportedContentTypesList)
                {
                    XmlNode child = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    xmlOut.AppendChild(child);
                }
            }
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment commentNode = WriteManifestDoc.CreateComment(comment);
                    xmlOut.AppendChild(commentNode);
                }
            }
            return xmlOut;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute item in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(item.Name))
                    {
                        case "DisplayName":
                            // Worked case: an attribute value of ' Video ' is stored as 'Video' by
                            // the trimming setter, so the equality check fails and the entry is
                            // flagged even though a value was kept. A value rejected by validation
                            // leaves DisplayName at its earlier value and fails the same way.
                            DisplayName = item.Value;
                            if (!item.Value.Equals(DisplayName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;
                        case "Description":
                            Description = item.Value;
                            if (!item.Value.Equals(Description))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;
                        case "AppServiceName":
                            AppServiceName = item.Value;
                            if (!item.Value.Equals(AppServiceName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;
                        // Here an unknown attribute marks the entry bad as well as being logged.
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(item.Name, item.Value, node.Name);
                                break;
                            }
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            // Children are read after attributes; each node has its own try, so one failure does
            // not stop the rest.
            foreach (XmlNode item in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(item.Name))
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(StaticClass.FormatComment(item.InnerText));
                                break;
                            }
                        case "SupportedFileTypes":
                            {
                                // The child parses its own node in its constructor. A bad child is
                                // logged and dropped, so the parent keeps only clean children but
                                // is itself flagged.
                                SupportedFileTypes Temp = new SupportedFileTypes(item);
                                if (Temp.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerText);
                                }
                                else
                                {
                                    SupportedFileTypesList.Add(Temp);
                                }
                                break;
                            }
                        case "SupportedContentTypes":
                            {
                                SupportedContentTypes Temp = new SupportedContentTypes(item);
                                if (Temp.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerText);
                                }
                                else
                                {
                                    SupportedContentTypesList.Add(Temp);
                                }
                                break;
                            }
                        // Any other child node, such as a text node named #text, marks the entry
                        // bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, item.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            // Runs after all attributes and children are read, so a valid AppServiceName anywhere
            // in the attribute list satisfies it.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            if (AppServiceName == null) return false;
            return true;
        }
    }
}
