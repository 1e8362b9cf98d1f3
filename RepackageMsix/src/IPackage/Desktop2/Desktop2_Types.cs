/*
 * Defines the desktop2 TypesSupported list element, its TypeSupported items and the desktop2
 * namespace constants they share. TypesSupported accepts no attributes and keeps comments. It
 * accepts up to five valid TypeSupported children and rejects duplicate values. TypeSupported
 * carries one validated Value attribute and allows only comments inside it. Each class parses in
 * its constructor, flags problems through IsBadEntry with a logged event, and writes itself back
 * through CreateNode. When a namespace is missing, CreateNode registers it using DeclareNameSpace.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap10;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Animation;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop2
{
    public class TypesSupported
    {
        /// <summary>
        /// Comments read from the source node; they are written back when the element is created.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public bool IsBadEntry = false;

        /// <summary>
        /// Holds at most five items when filled by the reader, each of which passed its own parse.
        /// </summary>
        public List<TypeSupported> TypeSupportedList { get; set; } = new List<TypeSupported>();

        public TypesSupported(XmlNode node)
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
            TypeSupportedList.Clear();
        }

        public TypesSupported DeepClone()
        {
            // Only the item list is cloned; the clone's comments and IsBadEntry stay at their
            // cleared values.
            TypesSupported ret = new(null);

            foreach (TypeSupported type in TypeSupportedList)
            { ret.TypeSupportedList.Add(type.DeepClone()); }

            return ret;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace? nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null) { NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri); nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            XmlNode createNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace!.Key, "TypesSupported", nameSpace!.Value);


            // Items are written first and comments after them, so comments that sat between items
            // in the source end up at the end of the element.
            if (TypeSupportedList != null)
            {
                foreach (TypeSupported TypeSupported in TypeSupportedList)
                {
                    XmlNode? node = TypeSupported.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    createNode.AppendChild(node);
                }
            }

            if (XmlCommentList != null) { foreach (string xcl in XmlCommentList) { var XmlComment = WriteManifestDoc.CreateComment(xcl); createNode!.AppendChild(XmlComment); } }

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
                        // This element defines no attributes, so every attribute marks it bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            continue;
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
                        // Comment text is kept, after formatting, so it can be written back later.
                        case "#comment": XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText)); break;
                        case "TypeSupported":
                            {
                                TypeSupported? item = new(childNode);
                                if (item.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerText); continue; }
                                // The first five valid items are kept. A sixth or later valid item
                                // reaches the lines below and is logged as too many. For example,
                                // with seven valid items, items six and seven are rejected.
                                if (TypeSupportedList.Count < 5) { TypeSupportedList.Add(item); continue; }

                                IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                break;
                            }
                        default:
                            // Any child other than a comment or TypeSupported, including text,
                            // marks the element bad.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        /// <summary>
        /// Rechecks the limit of five and rejects duplicate values. Each item is compared with
        /// every item, itself included, so a count of 1 is normal. With the values A, B, A, the
        /// first A counts 2 and the method returns false.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (TypeSupportedList.Count > 5) { return false; }

            foreach (TypeSupported typeSupported in TypeSupportedList)
            {
                int count = 0;
                foreach (TypeSupported ts in TypeSupportedList)
                {
                    // Relies on each item's Value being set. Items built by the reader meet this
                    // because one with a null Value fails its own requirements and is never added.
                    if (typeSupported.Value!.Equals(ts.Value)) { count++; }
                }
                if (count > 1) { return false; }
            }

            return true;
        }
    }

    public class TypeSupported
    {
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public bool IsBadEntry = false;

        private string? _Value;

        public TypeSupported(XmlNode node)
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
            // Goes through the setter, which accepts null, so the value is always cleared.
            Value = null;
        }

        public TypeSupported DeepClone()
        {
            TypeSupported ret = new(null);
            // The value is set through the validating setter; comments and IsBadEntry are not
            // carried over.
            if (_Value != null) { ret.Value = (string)_Value.Clone(); }
            return ret;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace? nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null) { NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri); nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            XmlNode createNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace!.Key, "TypeSupported", nameSpace!.Value);

            // The Value attribute is written before any comments.
            if (Value != null) { XmlAttribute XmlAttributeItem = WriteManifestDoc.CreateAttribute("Value"); XmlAttributeItem.Value = Value; createNode.Attributes!.Append(XmlAttributeItem); }

            if (XmlCommentList != null) { foreach (string xcl in XmlCommentList) { var XmlComment = WriteManifestDoc.CreateComment(xcl); createNode.AppendChild(XmlComment); } }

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
                        case "Value":
                            {
                                Value = attribute.Value;
                                // The setter ignores a value that fails validation, so a mismatch
                                // after assigning shows it was rejected and is logged.
                                if (!attribute.Value.Equals(Value)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value); }
                                break;
                            }
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            continue;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    // Only comments are allowed inside this element; any other child node marks it
                    // bad.
                    if (childNode.Name == "#comment") { XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText)); }
                    else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name); }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        private bool VerifyRequirements()
        {
            // Value is required; the setter has already checked its content.
            if (Value == null) { return false; }

            return true;
        }

        public string? Value
        {
            get
            {
                return _Value;
            }
            set
            {
                // Only null or a value the validator accepts is stored.
                if ((value == null) || (Statics.Validate_DesktopEventLoggingType_String(value))) { _Value = value; }
            }
        }
    }

    /// <summary>
    /// Namespace constants that the desktop2 classes use when they register their namespace for the
    /// first time; URI is the upper-case form of uri.
    /// </summary>
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/2";
        public static string URI = uri.ToUpper();
        public static string prefix = "desktop2";
    }
}
