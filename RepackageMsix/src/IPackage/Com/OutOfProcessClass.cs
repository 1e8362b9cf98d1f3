/*
 * Represents one COM class entry of a package manifest: validated string attributes, two optional
 * flags and single-occurrence child collections, which it can rebuild as an element under a name
 * the caller chooses. Parsing relies on the property setters, each of which silently keeps its old
 * value when validation fails. The reader therefore assigns an attribute and then compares the
 * stored value with the input to detect a rejection. Each child kind may appear at most once,
 * unknown attributes and elements are ignored, and the class is valid only if it ends up with an
 * Id. Problems set IsBadEntry and are logged instead of thrown.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com
{
    using IPackage = global::RepackageMsix.IPackage;
    /// <summary>
    /// Build from a node and then check IsBadEntry; a null node yields an empty instance, which
    /// DeepClone starts from.
    /// </summary>
    public class OutOfProcessClass
    {
        #region Member Variables
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Id = null;
        /// <summary>
        /// A string that fails GUID validation is dropped and the previous Id stays; null always
        /// clears it.
        /// </summary>
        public string Id { get { return _Id; } set { if (value == null || value.Validate_GUID_String()) { _Id = value; } } }

        private string _DisplayName = null;
        /// <summary>
        /// Trims the input and turns an empty result into null before validating, so "  Foo  " is
        /// stored as "Foo" and "   " clears the name.
        /// </summary>
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                var tmp = value;
                tmp = tmp?.Trim();
                if ((tmp != null) && (tmp.Length == 0)) { tmp = null; }
                if (tmp == null || tmp.Validate_DisplayName_String()) { _DisplayName = tmp; }
            }
        }

        public bool? EnableOleDefaultHandler { get; set; } = null;

        private string _ProgId = null;
        /// <summary>
        /// An invalid ProgId is dropped without error; the parser notices only by comparing the
        /// stored value with its input afterwards.
        /// </summary>
        public string ProgId { get { return _ProgId; } set { if (value == null || value.Validate_ProgId_String()) { _ProgId = value; } } }

        private string _VersionIndependentProgId = null;
        public string VersionIndependentProgId { get { return _VersionIndependentProgId; } set { if (value == null || value.Validate_ProgId_String()) { _VersionIndependentProgId = value; } } }

        private string _AutoConvertTo = null;
        /// <summary>
        /// Validated as a GUID, with the same keep-old-value rule as Id.
        /// </summary>
        public string AutoConvertTo { get { return _AutoConvertTo; } set { if (value == null || value.Validate_GUID_String()) { _AutoConvertTo = value; } } }

        public bool? InsertableObject { get; set; } = null;

        private string _ShortDisplayName = null;
        public string ShortDisplayName { get { return _ShortDisplayName; } set { if (value == null || value.Validate_ShortDisplayName_String()) { _ShortDisplayName = value; } } }

        /// <summary>
        /// Although these are lists, parsing admits at most one element of each child kind, and
        /// VerifyRequirements also fails on more than one.
        /// </summary>
        public List<ImplementedCategories> ImplementedCategories { get; set; } = new List<ImplementedCategories>();

        public List<Conversion> Conversions { get; set; } = new List<Conversion>();

        public List<DataFormats> DataFormats { get; set; } = new List<DataFormats>();

        public List<IPackage.Com.MiscStatus> MiscStatus { get; set; } = new List<IPackage.Com.MiscStatus>();

        public List<IPackage.Com.Verbs> Verbs { get; set; } = new List<IPackage.Com.Verbs>();

        public List<DefaultIcon> DefaultIcons { get; set; } = new List<DefaultIcon>();

        public List<ToolboxBitmap32> ToolboxBitmap32s { get; set; } = new List<ToolboxBitmap32>();

        #endregion Member Variables

        #region Constructors

        /// <summary>
        /// Clear runs first so every property starts null, giving the post-assignment comparisons
        /// during parsing a known starting state.
        /// </summary>
        public OutOfProcessClass(XmlNode node)
        {
            Clear();
            if (node != null) { ReadInXmlNodeData(node); }
        }

        /// <summary>
        /// Null passes every setter's check, so these assignments reset the strings even though the
        /// setters validate other values.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Id = null;
            DisplayName = null;
            EnableOleDefaultHandler = null;
            ProgId = null;
            VersionIndependentProgId = null;
            AutoConvertTo = null;
            InsertableObject = null;
            ShortDisplayName = null;
            ImplementedCategories.Clear();
            Conversions.Clear();
            DataFormats.Clear();
            MiscStatus.Clear();
            Verbs.Clear();
            DefaultIcons.Clear();
            ToolboxBitmap32s.Clear();
        }

        /// <summary>
        /// Strings are copied through the public setters and so pass validation again. Flags and
        /// comments are copied directly, and each child object is deep-cloned in order. IsBadEntry
        /// stays false from the constructor.
        /// </summary>
        public OutOfProcessClass DeepClone()
        {
            OutOfProcessClass t = new OutOfProcessClass(null);

            if (_Id != null) { t.Id = (string)_Id.Clone(); }
            if (_DisplayName != null) { t.DisplayName = (string)_DisplayName.Clone(); }
            t.EnableOleDefaultHandler = EnableOleDefaultHandler;
            t.InsertableObject = InsertableObject;
            foreach (string e in XmlCommentList) { t.XmlCommentList.Add(e); }
            if (_ProgId != null) { t.ProgId = (string)_ProgId.Clone(); }
            if (_VersionIndependentProgId != null) { t.VersionIndependentProgId = (string)_VersionIndependentProgId.Clone(); }
            if (_AutoConvertTo != null) { t.AutoConvertTo = (string)_AutoConvertTo.Clone(); }
            if (_ShortDisplayName != null) { t.ShortDisplayName = (string)_ShortDisplayName.Clone(); }
            foreach (ImplementedCategories e in ImplementedCategories) { t.ImplementedCategories.Add(e.DeepClone()); }
            foreach (Conversion e in Conversions) { t.Conversions.Add(e.DeepClone()); }
            foreach (DataFormats e in DataFormats) { t.DataFormats.Add(e.DeepClone()); }
            foreach (MiscStatus e in MiscStatus) { t.MiscStatus.Add(e.DeepClone()); }
            foreach (Verbs e in Verbs) { t.Verbs.Add(e.DeepClone()); }
            foreach (DefaultIcon e in DefaultIcons) { t.DefaultIcons.Add(e.DeepClone()); }
            foreach (ToolboxBitmap32 e in ToolboxBitmap32s) { t.ToolboxBitmap32s.Add(e.DeepClone()); }

            return t;
        }

        #endregion Constructors

        #region Functions

        /// <summary>
        /// The caller supplies the element name and namespace. Attributes are created without a
        /// namespace, written only when non-null, and in a fixed order that does not depend on the
        /// input order.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            if (Id != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("Id"); attr.Value = Id; node.Attributes.Append(attr); }
            if (DisplayName != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("DisplayName"); attr.Value = DisplayName; node.Attributes.Append(attr); }
            if (ProgId != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("ProgId"); attr.Value = ProgId; node.Attributes.Append(attr); }
            if (VersionIndependentProgId != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("VersionIndependentProgId"); attr.Value = VersionIndependentProgId; node.Attributes.Append(attr); }
            // A bool? prints "True" or "False"; lowercasing gives the XML forms "true" and
            // "false".
            if (EnableOleDefaultHandler != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("EnableOleDefaultHandler"); attr.Value = EnableOleDefaultHandler.ToString().ToLower(); node.Attributes.Append(attr); }
            if (AutoConvertTo != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("AutoConvertTo"); attr.Value = AutoConvertTo; node.Attributes.Append(attr); }
            if (InsertableObject != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("InsertableObject"); attr.Value = InsertableObject.ToString().ToLower(); node.Attributes.Append(attr); }
            if (ShortDisplayName != null) { XmlAttribute attr = WriteManifestDoc.CreateAttribute("ShortDisplayName"); attr.Value = ShortDisplayName; node.Attributes.Append(attr); }

            // Children follow the attributes, grouped by kind in a fixed order, with saved
            // comments appended last.
            if (ImplementedCategories != null) { foreach (ImplementedCategories e in ImplementedCategories) { XmlNode n = e.CreateNode(WriteManifestDoc, NameSpaceDefinitions); node.AppendChild(n); } }
            if (Conversions != null) { foreach (Conversion e in Conversions) { XmlNode n = e.CreateNode(WriteManifestDoc, NameSpaceDefinitions); node.AppendChild(n); } }
            if (DataFormats != null) { foreach (DataFormats e in DataFormats) { XmlNode n = e.CreateNode(WriteManifestDoc, NameSpaceDefinitions); node.AppendChild(n); } }
            if (MiscStatus != null) { foreach (MiscStatus e in MiscStatus) { XmlNode n = e.CreateNode(WriteManifestDoc, NameSpaceDefinitions); node.AppendChild(n); } }
            if (Verbs != null) { foreach (Verbs e in Verbs) { XmlNode n = e.CreateNode(WriteManifestDoc, NameSpaceDefinitions); node.AppendChild(n); } }
            if (DefaultIcons != null) { foreach (DefaultIcon e in DefaultIcons) { XmlNode n = e.CreateNode(WriteManifestDoc, NameSpaceDefinitions); node.AppendChild(n); } }
            if (ToolboxBitmap32s != null) { foreach (ToolboxBitmap32 e in ToolboxBitmap32s) { XmlNode n = e.CreateNode(WriteManifestDoc, NameSpaceDefinitions); node.AppendChild(n); } }
            if (XmlCommentList != null) { foreach (string e in XmlCommentList) { XmlComment comment = WriteManifestDoc.CreateComment(e); node.AppendChild(comment); } }

            return node;
        }

        /// <summary>
        /// Matches Id case-insensitively by lowercasing both sides; a class without an Id never
        /// matches.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            if (Id != null) { if (Id.ToLower().Equals(clsid.ToLower())) { return true; } }
            return false;
        }

        #endregion Functions

        #region Input Data To Member Variables

        /// <summary>
        /// Attributes are read first, then child elements; the requirement check runs last on the
        /// final state.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute entry in node.Attributes)
            {
                try
                {
                    var attr = entry.Name.Trim_NS();

                    // There is no default branch, so attributes with other names are ignored
                    // without marking the entry bad.
                    switch (attr)
                    {
                        case "Id":
                            // If the setter rejected the value, Id stays null and no longer equals
                            // the input, which is how invalid input is detected and logged.
                            Id = entry.Value;
                            if (!entry.Value.Equals(Id)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.Value); }
                            break;
                        case "DisplayName":
                            // The comparison is against the trimmed result, so a name with leading
                            // or trailing whitespace is also reported as a bad value.
                            DisplayName = entry.Value;
                            if (!entry.Value.Equals(DisplayName)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.Value); }
                            break;
                        case "EnableOleDefaultHandler":
                            // The boolean flags get no comparison check; whatever
                            // Convert_To_Boolean returns is stored.
                            EnableOleDefaultHandler = entry.Value.Convert_To_Boolean();
                            break;
                        case "ProgId":
                            ProgId = entry.Value;
                            if (!entry.Value.Equals(ProgId)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.Value); }
                            break;
                        case "VersionIndependentProgId":
                            VersionIndependentProgId = entry.Value;
                            if (!entry.Value.Equals(VersionIndependentProgId)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.Value); }
                            break;
                        case "AutoConvertTo":
                            AutoConvertTo = entry.Value;
                            if (!entry.Value.Equals(AutoConvertTo)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.Value); }
                            break;
                        case "InsertableObject":
                            InsertableObject = entry.Value.Convert_To_Boolean();
                            break;
                        case "ShortDisplayName":
                            ShortDisplayName = entry.Value;
                            if (!entry.Value.Equals(ShortDisplayName)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.Value); }
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            foreach (XmlNode entry in node.ChildNodes)
            {
                try
                {
                    string name = entry.Name.Trim_NS();

                    // Unlike in ComInterface, element names with no matching case fall through
                    // silently and do not mark the entry bad.
                    switch (name)
                    {
                        // Comments are stored formatted and written back after all child elements.
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(entry.InnerText));
                            break;
                        case "ImplementedCategories":
                            // A child that marked itself bad is logged and dropped; a second valid
                            // occurrence of the same kind is refused as too many entries.
                            ImplementedCategories c = new ImplementedCategories(entry);
                            if (c.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); }
                            else if (ImplementedCategories.Count < 1) { ImplementedCategories.Add(c); }
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", entry.Name); }
                            break;
                        case "Conversion":
                            // Every remaining child kind follows the same one-only rule as
                            // ImplementedCategories.
                            Conversion x = new Conversion(entry);
                            if (x.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); }
                            else if (Conversions.Count < 1) { Conversions.Add(x); }
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", entry.Name); }
                            break;
                        case "DataFormats":
                            DataFormats d = new DataFormats(entry);
                            if (d.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); }
                            else if (DataFormats.Count < 1) { DataFormats.Add(d); }
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", entry.Name); }
                            break;
                        case "MiscStatus":
                            IPackage.Com.MiscStatus m = new IPackage.Com.MiscStatus(entry);
                            if (m.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); }
                            else if (MiscStatus.Count < 1) { MiscStatus.Add(m); }
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", entry.Name); }
                            break;
                        case "Verbs":
                            IPackage.Com.Verbs v = new IPackage.Com.Verbs(entry);
                            if (v.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); }
                            else if (Verbs.Count < 1) { Verbs.Add(v); }
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", entry.Name); }
                            break;
                        case "DefaultIcon":
                            DefaultIcon s = new DefaultIcon(entry);
                            if (s.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); }
                            else if (DefaultIcons.Count < 1) { DefaultIcons.Add(s); }
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", entry.Name); }
                            break;
                        case "ToolboxBitmap32":
                            ToolboxBitmap32 b = new ToolboxBitmap32(entry);
                            if (b.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); }
                            else if (ToolboxBitmap32s.Count < 1) { ToolboxBitmap32s.Add(b); }
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", entry.Name); }
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            // Id is the only required value, so a missing or rejected Id marks the whole class bad
            // even when every child parsed.
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        private bool VerifyRequirements()
        {
            // Besides requiring Id, this rechecks the one-per-kind limit that parsing already
            // enforces.
            if (Id == null || ImplementedCategories.Count > 1 || Conversions.Count > 1 || DataFormats.Count > 1 || MiscStatus.Count > 1 || Verbs.Count > 1 || DefaultIcons.Count > 1 || ToolboxBitmap32s.Count > 1) { return false; }
            return true;
        }

        #endregion Input Data To Member Variables
    }
}
