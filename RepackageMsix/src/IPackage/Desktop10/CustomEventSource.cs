/*
 * Models a desktop10 CustomEventSource element, which may contain nested CustomEventSource
 * elements and TypesSupported children. The constructor parses the node's three attributes through
 * validating setters. Any other attribute name, a rejected value, a bad child or a failed
 * requirements check marks the entry bad and logs an event. VerifyRequirements checks the whole
 * subtree recursively. CreateNode writes the attributes first, then the stored comments, then the
 * nested sources, then the TypesSupported children.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop10
{
    public class CustomEventSource
    {
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Set while parsing whenever anything is rejected; a parent reads it to decide whether to
        /// keep this child.
        /// </summary>
        public bool IsBadEntry = false;

        private string? _EventSourceName;
        private string? _CategoryCount;
        private string? _CategoryMessageFile;

        /// <summary>
        /// Nested sources of the same type, so parsing, cloning, writing and verifying all recurse
        /// through this list.
        /// </summary>
        public List<CustomEventSource> CustomEventSourceList { get; set; } = new List<CustomEventSource>();
        public List<TypesSupported> TypesSupportedList { get; set; } = new List<TypesSupported>();

        public CustomEventSource(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            _EventSourceName = null;
            _CategoryCount = null;
            _CategoryMessageFile = null;
            CustomEventSourceList.Clear();
            TypesSupportedList.Clear();
        }

        public CustomEventSource DeepClone()
        {
            // The clone starts from the Clear state, so IsBadEntry is false and the comment list
            // is empty; only the three attributes and the child lists are copied.
            CustomEventSource ret = new(null);
            // Each attribute goes through its validating setter again rather than being assigned
            // to the backing field.
            if (_EventSourceName != null) { ret.EventSourceName = (string)_EventSourceName.Clone(); }
            if (_CategoryCount != null) { ret.CategoryCount = (string)_CategoryCount.Clone(); }
            if (_CategoryMessageFile != null) { ret.CategoryMessageFile = (string)_CategoryMessageFile.Clone(); }

            // Each nested source is cloned recursively, so the copy shares no objects with the
            // original.
            foreach (CustomEventSource customEventSource in CustomEventSourceList)
            { ret.CustomEventSourceList.Add(customEventSource.DeepClone()); }

            foreach (TypesSupported typesSupported in TypesSupportedList)
            { ret.TypesSupportedList.Add(typesSupported.DeepClone()); }

            return ret;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace? nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // Registers the namespace under the prefix desktop10 the first time any element needs
            // it, then looks it up again to get the stored entry.
            if (nameSpace == null) { NameSpaceDefinitions.AddToList("desktop10", DeclareNameSpace.uri); nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            XmlNode createNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace!.Key, "CustomEventSource", nameSpace!.Value);

            if (EventSourceName != null) { XmlAttribute XmlAttributeItem = WriteManifestDoc.CreateAttribute("EventSourceName"); XmlAttributeItem.Value = EventSourceName; createNode.Attributes!.Append(XmlAttributeItem); }
            if (CategoryCount != null) { XmlAttribute XmlAttributeItem = WriteManifestDoc.CreateAttribute("CategoryCount"); XmlAttributeItem.Value = CategoryCount; createNode.Attributes!.Append(XmlAttributeItem); }
            if (CategoryMessageFile != null) { XmlAttribute XmlAttributeItem = WriteManifestDoc.CreateAttribute("CategoryMessageFile"); XmlAttributeItem.Value = CategoryMessageFile; createNode.Attributes!.Append(XmlAttributeItem); }

            // Comments come after the attributes and before any child elements.
            if (XmlCommentList != null) { foreach (string xcl in XmlCommentList) { var XmlComment = WriteManifestDoc.CreateComment(xcl); createNode.AppendChild(XmlComment); } }

            // Each nested source writes its own subtree through this same method.
            foreach (CustomEventSource customEventSource in CustomEventSourceList)
            {
                XmlNode node = customEventSource.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                createNode.AppendChild(node);
            }

            foreach (TypesSupported typesSupported in TypesSupportedList)
            {
                XmlNode node = typesSupported.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                createNode.AppendChild(node);
            }

            return createNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string uwpAttribute = GeneralTypes.Statics.Trim_NS(attribute.Name);
                    switch (uwpAttribute)
                    {
                        // Each setter rejects an invalid value without raising an error, so
                        // comparing against the stored value is how a rejection is detected and
                        // logged.
                        case "EventSourceName": { EventSourceName = attribute.Value; if (!attribute.Value.Equals(EventSourceName)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value); } break; }
                        case "CategoryCount": { CategoryCount = attribute.Value; if (!attribute.Value.Equals(CategoryCount)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value); } break; }
                        case "CategoryMessageFile": { CategoryMessageFile = attribute.Value; if (!attribute.Value.Equals(CategoryMessageFile)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value); } break; }
                        // Unlike the extension classes, this element accepts no attributes beyond
                        // its own three, so any other name marks it bad.
                        default: IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name); break;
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
                        // A nested source that failed its own parse is logged and left out, so
                        // every item kept in the list has already passed its own checks.
                        case "CustomEventSource": { CustomEventSource? item = new(childNode); if (item.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml); continue; } CustomEventSourceList.Add(item); break; }
                        case "TypesSupported": { TypesSupported? item = new(childNode); if (item.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml); continue; } TypesSupportedList.Add(item); break; }
                        // Children with any other name, including comments, are skipped without
                        // being flagged.
                        default: continue;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        /// <summary>
        /// Public and recursive, so a parent can check a whole tree. EventSourceName and
        /// CategoryCount must be present and valid, and CategoryMessageFile is checked only when it
        /// is set.
        /// </summary>
        public bool VerifyRequirements()
        {
            if (EventSourceName == null || !Statics.Validate_EventSourceName_String(EventSourceName)) { return false; }
            if (CategoryCount == null || !Statics.Validate_CategoryCount_String(CategoryCount)) { return false; }
            if (CategoryMessageFile != null && !Statics.Validate_CategoryMessageFile_String(CategoryMessageFile)) { return false; }

            // Caps the number of nested sources directly under this node at 16384; deeper levels
            // are checked by the recursive calls below.
            if (CustomEventSourceList.Count > 16384) { return false; }
            foreach (CustomEventSource customEventSource in CustomEventSourceList)
            {
                if (!customEventSource.VerifyRequirements()) { return false; }
            }

            foreach (TypesSupported typesSupported in TypesSupportedList)
            {
                if (!typesSupported.VerifyRequirements()) { return false; }
            }

            return true;
        }

        public string? EventSourceName
        {
            get
            {
                return _EventSourceName;
            }
            set
            {
                // An invalid value leaves the previous value in place; only null or a value that
                // passes validation is stored.
                if ((value == null) || Statics.Validate_EventSourceName_String(value)) { _EventSourceName = value; }
            }
        }

        public string? CategoryCount
        {
            get
            {
                return _CategoryCount;
            }
            set
            {
                if ((value == null) || Statics.Validate_CategoryCount_String(value)) { _CategoryCount = value; }
            }
        }

        public string? CategoryMessageFile
        {
            get
            {
                return _CategoryMessageFile;
            }
            set
            {
                if ((value == null) || Statics.Validate_CategoryMessageFile_String(value)) { _CategoryMessageFile = value; }
            }
        }
    }
}
