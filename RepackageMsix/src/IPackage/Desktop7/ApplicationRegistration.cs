/*
 * Represents one desktop7 application registration with a display name, a file path, an
 * application name and an optional description, read from and written back to a manifest element.
 * Each setter validates and silently keeps the old value on failure, and the reader compares the
 * stored value with the raw attribute to flag rejected input through IsBadEntry. Comments found
 * among the children are kept and written back after the attributes. It reports no CLSID, so it
 * never contributes a match to ApplicationExtension's CLSID searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.Statics;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop7
{
    public class ApplicationRegistration
    {
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Name;
        /// <summary>
        /// The value is trimmed first, and an empty or whitespace-only value becomes null. A value
        /// such as ' Foo ' is stored as 'Foo' if it passes the display-name check, and a rejected
        /// value leaves the old one.
        /// </summary>
        public string Name { get => _Name; set { string tmp = value; if (tmp != null) { tmp = tmp.Trim(); if (tmp.Length == 0) { tmp = null; } } if (tmp == null || GeneralTypes.Statics.Validate_DisplayName_String(tmp)) _Name = tmp; } }

        private string _Path;
        /// <summary>
        /// Path must pass the file-name check. ApplicationName and ApplicationDescription below
        /// only need to be non-empty, and each ignores a rejected value in the same way.
        /// </summary>
        public string Path { get => _Path; set { if (value == null || GeneralTypes.Statics.Validate_FileName_String(value)) _Path = value; } }

        private string _ApplicationName;
        public string ApplicationName { get => _ApplicationName; set { if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value)) _ApplicationName = value; } }

        private string _ApplicationDescription;
        public string ApplicationDescription { get => _ApplicationDescription; set { if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value)) _ApplicationDescription = value; } }

        public ApplicationRegistration(XmlNode node) { Clear(); if (node != null) { ReadInXmlNodeData(node); } }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Name = null;
            Path = null;
            ApplicationName = null;
            ApplicationDescription = null;
        }

        public ApplicationRegistration DeepClone()
        {
            ApplicationRegistration retVal = new ApplicationRegistration(null);

            // Values go back through the setters; Name is already trimmed, so trimming again
            // leaves it unchanged. Comments and IsBadEntry are not copied, so the clone starts
            // with both from Clear.
            if (this._Name != null) retVal.Name = (string)this._Name.Clone();
            if (this._Path != null) retVal.Path = (string)this._Path.Clone();
            if (this._ApplicationName != null) retVal.ApplicationName = (string)this._ApplicationName.Clone();
            if (this._ApplicationDescription != null) retVal.ApplicationDescription = (string)this._ApplicationDescription.Clone();

            return retVal;
        }
        /// <summary>
        /// Both CLSID queries answer false for any input, including null.
        /// </summary>
        public bool HasClsidReference(string clsid) { return false; }
        public bool HasClsidDefinition(string clsid) { return false; }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace declareNameSpace_ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (declareNameSpace_ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", DeclareNameSpace.uri);
                declareNameSpace_ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode retVal = WriteManifestDoc.CreateNode(XmlNodeType.Element, declareNameSpace_ns.Key, "ApplicationRegistration", declareNameSpace_ns.Value);

            // Attributes are written unprefixed, in a fixed order and only when set, so a
            // description left null is simply omitted.
            if (Name != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("Name"); attr.Value = Name; retVal.Attributes.Append(attr); }
            if (Path != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("Path"); attr.Value = Path; retVal.Attributes.Append(attr); }
            if (ApplicationName != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("ApplicationName"); attr.Value = ApplicationName; retVal.Attributes.Append(attr); }
            if (ApplicationDescription != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("ApplicationDescription"); attr.Value = ApplicationDescription; retVal.Attributes.Append(attr); }

            if (XmlCommentList != null) {foreach (string s in XmlCommentList) {XmlComment comment = WriteManifestDoc.CreateComment(s);retVal.AppendChild(comment);} }
            return retVal;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (attr.Name.Trim_NS())
                    {
                        // The comparison uses the raw attribute, so any trimming counts as a
                        // change. ' Foo' is stored as 'Foo' yet still flags the entry, and a
                        // whitespace-only name stores null and is flagged too.
                        case "Name": Name = attr.Value; if (!attr.Value.Equals(Name)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); } break;
                        case "Path": Path = attr.Value; if (!attr.Value.Equals(Path)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); } break;
                        case "ApplicationName": ApplicationName = attr.Value; if (!attr.Value.Equals(ApplicationName)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); } break;
                        case "ApplicationDescription": ApplicationDescription = attr.Value; if (!attr.Value.Equals(ApplicationDescription)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value); } break;
                        default: this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name); break;
                    }
                }
                catch (Exception ex) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {
                    switch (n.Name.Trim_NS())
                    {
                        case "#comment": XmlCommentList.Add(StaticClass.FormatComment(n.InnerText)); break;
                        // Unknown child elements are only logged; they do not mark the
                        // registration bad.
                        default: RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name); break;
                    }
                }
                catch (Exception ex) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            // Name, Path and ApplicationName are required, while ApplicationDescription may be
            // absent.
            if (this.Name == null) { return false; }
            if (this.Path == null) { return false; }
            if (this.ApplicationName == null) { return false; }
            return true;
        }
    }
}
