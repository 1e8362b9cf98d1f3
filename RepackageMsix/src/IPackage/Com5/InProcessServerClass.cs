/*
 * Holds one in-process COM server class entry of a com5 manifest. The constructor clears all state
 * and, when given an XmlNode, reads its attributes and child elements into validated properties
 * and typed child lists; CreateNode writes them back as a new element. Every string setter stores
 * a value only when its validator accepts it, so ReadInXmlNodeData detects a rejected attribute by
 * comparing the raw text with what the property then holds. A rejected, unknown or throwing
 * attribute, a bad or surplus child, or a missing Id or ThreadingModel sets IsBadEntry and logs an
 * event instead of throwing. DeepClone copies into an empty instance, and the Has... methods match
 * CLSIDs and ProgIds without regard to case.
 */
using System;
using System.Collections.Generic;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com5
{
    /// <summary>
    /// The string properties share one pattern: null always clears, a value the validator accepts
    /// replaces the stored one, and a rejected value is dropped with no error, leaving the previous
    /// value in place.
    /// </summary>
    public class InProcessServerClass
    {
        /// <summary>
        /// Set by ReadInXmlNodeData for any problem found while parsing; only Clear sets it back to
        /// false.
        /// </summary>
        public bool IsBadEntry;

        private string? _Id;
        /// <summary>
        /// A string that Validate_GUID_String rejects is ignored, so after a failed set Id still
        /// holds its earlier value, which is null right after Clear.
        /// </summary>
        public string? Id
        {
            get { return _Id; }
            set
            {
                if (value is null) { _Id = null; return; }
                if (GeneralTypes.Statics.Validate_GUID_String(value))
                    _Id = value;
            }
        }

        /// <summary>
        /// Comments found among the child nodes, already passed through StaticClass.FormatComment;
        /// CreateNode writes them after all child elements.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = [];
        private string? _DisplayName;
        /// <summary>
        /// Input is trimmed first, and empty or whitespace-only text becomes null, so " Paint " is
        /// stored as "Paint" and "   " clears the property. Because the stored text then differs
        /// from the raw attribute, the read check in ReadInXmlNodeData marks a padded attribute as
        /// bad even though a value is kept.
        /// </summary>
        public string? DisplayName
        {
            get { return _DisplayName; }
            set
            {
                if (value is not null)
                {
                    value = value.Trim();
                    if (value.Length.Equals(0)) value = null;
                }
                if (value is null) { _DisplayName = null; return; }
                if (GeneralTypes.Statics.Validate_DisplayName_String(value))
                    _DisplayName = value;
            }
        }
        private string? _Virtualization;
        /// <summary>
        /// Validated by Statics.Validate_Virtualization_String, not by a GeneralTypes.Statics
        /// validator like the other properties.
        /// </summary>
        public string? Virtualization
        {
            get { return _Virtualization; }
            set
            {
                if (value is null) { _Virtualization = null; return; }
                if (Statics.Validate_Virtualization_String(value))
                    _Virtualization = value;
            }
        }
        private string? _ThreadingModel;
        /// <summary>
        /// A value the validator rejects gets a second chance: if its ToUpper form equals
        /// "APARTMENT", as "Apartment" does, "STA" is stored. During reading the stored "STA" then
        /// differs from the raw attribute, so ReadInXmlNodeData still marks the entry bad and logs
        /// it, though the value is kept.
        /// </summary>
        public string? ThreadingModel
        {
            get { return _ThreadingModel; }
            set
            {
                if (value is null) { _ThreadingModel = null; return; }
                if (GeneralTypes.Statics.Validate_ThreadingModelCom_String(value))
                    _ThreadingModel = value;
                else if (value.ToUpper().Equals("APARTMENT"))  //<< Kludge for XBox Com object
                    _ThreadingModel = "STA";
            }
        }

        private string? _ProgId;
        /// <summary>
        /// Uses the same Validate_ProgId_String check as VersionIndependentProgId;
        /// HasProgIdDefinition compares against the stored value.
        /// </summary>
        public string? ProgId
        {
            get { return _ProgId; }
            set
            {
                if (value is null) { _ProgId = null; return; }
                if (GeneralTypes.Statics.Validate_ProgId_String(value))
                    _ProgId = value;
            }
        }
        private string? _VersionIndependentProgId;
        public string? VersionIndependentProgId
        {
            get { return _VersionIndependentProgId; }
            set
            {
                if (value is null) { _VersionIndependentProgId = null; return; }
                if (GeneralTypes.Statics.Validate_ProgId_String(value))
                    _VersionIndependentProgId = value;
            }
        }
        private string? _AutoConvertTo;
        /// <summary>
        /// Trimmed and turned to null when blank, like DisplayName, before the GUID check, so "" or
        /// "  " clears the property instead of going to the validator.
        /// </summary>
        public string? AutoConvertTo
        {
            get { return _AutoConvertTo; }
            set
            {
                if (value is not null)
                {
                    value = value.Trim();
                    if (value.Length.Equals(0)) value = null;
                }
                if (value is null) { _AutoConvertTo = null; return; }
                if (GeneralTypes.Statics.Validate_GUID_String(value))
                    _AutoConvertTo = value;
            }
        }
        private bool? _InsertableObject;
        /// <summary>
        /// The only property with no validation; null means the attribute is absent, and CreateNode
        /// then leaves it out.
        /// </summary>
        public bool? InsertableObject
        {
            get { return _InsertableObject; }
            set { _InsertableObject = value; }
        }

        private string? _ShortDisplayName;
        /// <summary>
        /// Unlike DisplayName, the value is not trimmed before Validate_ShortDisplayName_String
        /// sees it.
        /// </summary>
        public string? ShortDisplayName
        {
            get { return _ShortDisplayName; }
            set
            {
                if (value is null) { _ShortDisplayName = null; return; }
                if (GeneralTypes.Statics.Validate_ShortDisplayName_String(value))
                    _ShortDisplayName = value;
            }
        }


        /// <summary>
        /// Each list is filled from matching child elements in document order and holds at most
        /// 4,000 entries. CreateNode writes the lists in the order declared here, so children of
        /// different kinds that were interleaved in the source come out grouped by kind.
        /// </summary>
        public List<ImplementedCategories> ImplementedCategoriesList { get; set; } = [];
        public List<Conversion> ConversionList { get; set; } = [];
        public List<DataFormats> DataFormatsList { get; set; } = [];
        public List<MiscStatus> MiscStatusList { get; set; } = [];
        public List<Verbs> VerbsList { get; set; } = [];
        public List<DefaultIcon> DefaultIconList { get; set; } = [];
        public List<ToolboxBitmap32> ToolboxBitmap32List { get; set; } = [];
        public List<TypeLib> TypeLibList { get; set; } = [];
        /// <summary>
        /// Passing null to the constructor skips XML reading and gives an empty object. Values are
        /// copied back through the setters, so they pass validation a second time.
        /// XmlCommentList and IsBadEntry are not copied.
        /// </summary>
        public InProcessServerClass DeepClone()
        {
            InProcessServerClass rObject = new(null);
            if (_Id is not null) rObject.Id = (string)_Id.Clone();
            if (_DisplayName is not null) rObject.DisplayName = (string)_DisplayName.Clone();
            if (_Virtualization is not null) rObject.Virtualization = (string)_Virtualization.Clone();
            if (_ThreadingModel is not null) rObject.ThreadingModel = (string)_ThreadingModel.Clone();
            if (_ProgId is not null) rObject.ProgId = (string)_ProgId.Clone();
            if (_VersionIndependentProgId is not null) rObject.VersionIndependentProgId = (string)_VersionIndependentProgId.Clone();
            if (_AutoConvertTo is not null) rObject.AutoConvertTo = (string)_AutoConvertTo.Clone();
            // Copied directly, since the InsertableObject setter does no validation.
            rObject.InsertableObject = _InsertableObject;
            if (_ShortDisplayName is not null) rObject.ShortDisplayName = (string)_ShortDisplayName.Clone();
            // Lists are rebuilt from each child's DeepClone result, so adding to or removing from
            // one object's lists never affects the other object's lists.
            foreach (ImplementedCategories w in ImplementedCategoriesList) { rObject.ImplementedCategoriesList.Add(w.DeepClone()); }
            foreach (Conversion w in ConversionList) { rObject.ConversionList.Add(w.DeepClone()); }
            foreach (DataFormats w in DataFormatsList) { rObject.DataFormatsList.Add(w.DeepClone()); }
            foreach (MiscStatus w in MiscStatusList) { rObject.MiscStatusList.Add(w.DeepClone()); }
            foreach (Verbs w in VerbsList) { rObject.VerbsList.Add(w.DeepClone()); }
            foreach (DefaultIcon w in DefaultIconList) { rObject.DefaultIconList.Add(w.DeepClone()); }
            foreach (ToolboxBitmap32 w in ToolboxBitmap32List) { rObject.ToolboxBitmap32List.Add(w.DeepClone()); }
            foreach (TypeLib w in TypeLibList) { rObject.TypeLibList.Add(w.DeepClone()); }
            return rObject;
        }

        /// <summary>
        /// Clear runs before reading so every property starts null and every list starts empty.
        /// </summary>
        public InProcessServerClass(System.Xml.XmlNode? node)
        {
            Clear();
            if (node is not null)
                ReadInXmlNodeData(node);
        }
        /// <summary>
        /// Empties the existing lists in place rather than replacing them. Setting each property to
        /// null always succeeds because every setter handles null before any validation.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Id = null;
            DisplayName = null;
            Virtualization = null;
            ThreadingModel = null;
            ProgId = null;
            VersionIndependentProgId = null;
            AutoConvertTo = null;
            InsertableObject = null;
            ShortDisplayName = null;

            ImplementedCategoriesList.Clear();
            ConversionList.Clear();
            DataFormatsList.Clear();
            MiscStatusList.Clear();
            VerbsList.Clear();
            DefaultIconList.Clear();
            ToolboxBitmap32List.Clear();
            TypeLibList.Clear();
        }
        /// <summary>
        /// Builds a new element named NodeName in the com5 namespace and returns it unattached; the
        /// caller chooses the name and places the node. Only non-null properties become attributes,
        /// and attributes are created without a namespace. Child elements follow in list order, and
        /// saved comments come last.
        /// </summary>
        public System.Xml.XmlNode? CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            // When the com5 URI is not yet registered, it is added under the prefix "com5" and
            // looked up again; the null-forgiving use of xnsN below relies on that second lookup
            // returning the entry.
            NameSpace? xnsN = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (xnsN is null) { NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri); xnsN = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }
            System.Xml.XmlNode xNodeN = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, xnsN!.Key, NodeName, xnsN.Value);
            if (Id is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("Id");
                xxA.Value = Id; xNodeN.Attributes.Append(xxA);
            }
            if (DisplayName is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("DisplayName");
                xxA.Value = DisplayName; xNodeN.Attributes.Append(xxA);
            }
            if (Virtualization is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("Virtualization");
                xxA.Value = Virtualization; xNodeN.Attributes.Append(xxA);
            }
            if (ThreadingModel is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("ThreadingModel");
                xxA.Value = ThreadingModel; xNodeN.Attributes.Append(xxA);
            }
            if (ProgId is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("ProgId");
                xxA.Value = ProgId; xNodeN.Attributes.Append(xxA);
            }
            if (VersionIndependentProgId is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("VersionIndependentProgId");
                xxA.Value = VersionIndependentProgId; xNodeN.Attributes.Append(xxA);
            }
            if (AutoConvertTo is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("AutoConvertTo");
                xxA.Value = AutoConvertTo; xNodeN.Attributes.Append(xxA);
            }
            if (InsertableObject is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("InsertableObject");
                // Written as the schema boolean "true" or "false".
                xxA.Value = InsertableObject.Value ? "true" : "false"; xNodeN.Attributes.Append(xxA);
            }
            if (ShortDisplayName is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("ShortDisplayName");
                xxA.Value = ShortDisplayName; xNodeN.Attributes.Append(xxA);
            }

            foreach (ImplementedCategories v in ImplementedCategoriesList)
            { System.Xml.XmlNode? y = v.CreateNode(WriteManifestDoc, NameSpaceDefinitions); xNodeN.AppendChild(y); }
            foreach (Conversion v in ConversionList)
            { System.Xml.XmlNode? y = v.CreateNode(WriteManifestDoc, NameSpaceDefinitions); xNodeN.AppendChild(y); }
            foreach (DataFormats v in DataFormatsList)
            { System.Xml.XmlNode? y = v.CreateNode(WriteManifestDoc, NameSpaceDefinitions); xNodeN.AppendChild(y); }
            foreach (MiscStatus v in MiscStatusList)
            { System.Xml.XmlNode? y = v.CreateNode(WriteManifestDoc, NameSpaceDefinitions); xNodeN.AppendChild(y); }
            foreach (Verbs v in VerbsList)
            { System.Xml.XmlNode? y = v.CreateNode(WriteManifestDoc, NameSpaceDefinitions); xNodeN.AppendChild(y); }
            foreach (DefaultIcon v in DefaultIconList)
            { System.Xml.XmlNode? y = v.CreateNode(WriteManifestDoc, NameSpaceDefinitions); xNodeN.AppendChild(y); }
            // ToolboxBitmap32 is the only child whose CreateNode takes the element name as an
            // argument.
            foreach (ToolboxBitmap32 v in ToolboxBitmap32List)
            { System.Xml.XmlNode? y = v.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ToolboxBitmap32"); xNodeN.AppendChild(y); }
            foreach (TypeLib v in TypeLibList)
            { System.Xml.XmlNode? y = v.CreateNode(WriteManifestDoc, NameSpaceDefinitions); xNodeN.AppendChild(y); }


            // Comments are appended after every child element, so their original position among
            // the children is not kept.
            if (XmlCommentList is not null)
                foreach (string c in XmlCommentList)
                {
                    System.Xml.XmlComment xc = WriteManifestDoc.CreateComment(c);
                    xNodeN.AppendChild(xc);
                }
            return xNodeN;
        }
        /// <summary>
        /// Lowercases both Id and clsid before comparing, so "{ABCD}" matches "{abcd}".
        /// </summary>
        public bool HasClsidReference(string clsid)    // Caller name may be in references 
        {
            if (Id!.ToLower().Equals(clsid.ToLower())) return true;
            return false;
        }
        /// <summary>
        /// Uses the same comparison as HasClsidReference.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            if (Id!.ToLower().Equals(clsid.ToLower())) return true;
            return false;
        }
        /// <summary>
        /// Returns false when either side is null; otherwise compares ordinally, ignoring case, so
        /// "Foo.Bar.1" matches "FOO.BAR.1".
        /// </summary>
        public bool HasProgIdDefinition(string? progid)
        {
            if (progid is null || ProgId is null) return false;
            if (ProgId.Equals(progid, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
        /// <summary>
        /// Follows the same rules as HasProgIdDefinition, but against VersionIndependentProgId.
        /// </summary>
        public bool HasVersionIndependentProgIdDefinition(string? progid)
        {
            if (progid is null || VersionIndependentProgId is null) return false;
            if (VersionIndependentProgId.Equals(progid, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
        /// <summary>
        /// Parses in three passes: attributes, then child nodes, then the required-field check.
        /// Problems never escape this method: each attribute and each child has its own try, so a
        /// failure is logged, sets IsBadEntry, and parsing continues with the next item.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute r in node.Attributes)
            {
                try
                {
                    // The switch matches the name returned by GeneralTypes.Statics.Trim_NS, while
                    // the log calls pass the untrimmed r.Name.
                    switch (GeneralTypes.Statics.Trim_NS(r.Name))
                    {
                        case "Id":
                            // Rejection is detected by assigning through the setter and then
                            // comparing with the raw text: if the validator refused the value, Id
                            // stays null, the comparison fails, and the attribute is logged as a
                            // bad value. Every string attribute below follows the same pattern.
                            Id = r.Value;
                            if (r.Value.Equals(Id) is false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        case "DisplayName":
                            DisplayName = r.Value;
                            if (r.Value.Equals(DisplayName) is false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        case "Virtualization":
                            Virtualization = r.Value;
                            if (r.Value.Equals(Virtualization) is false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        case "ThreadingModel":
                            ThreadingModel = r.Value;
                            if (r.Value.Equals(ThreadingModel) is false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        case "ProgId":
                            ProgId = r.Value;
                            if (r.Value.Equals(ProgId) is false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        case "VersionIndependentProgId":
                            VersionIndependentProgId = r.Value;
                            if (r.Value.Equals(VersionIndependentProgId) is false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        case "AutoConvertTo":
                            AutoConvertTo = r.Value;
                            if (r.Value.Equals(AutoConvertTo) is false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        case "InsertableObject":
                            // InsertableObject takes whatever
                            // GeneralTypes.Statics.Convert_To_Boolean returns; the check that
                            // follows looks only at the raw text, not at the converted result.
                            InsertableObject = GeneralTypes.Statics.Convert_To_Boolean(r.Value);
                            if (r.Value is null)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        case "ShortDisplayName":
                            ShortDisplayName = r.Value;
                            if (r.Value.Equals(ShortDisplayName) is false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        // Any attribute not listed above marks the entry bad, whereas unknown
                        // child elements are only logged.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(r.Name, r.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Text or whitespace nodes in ChildNodes reach the default case under the name "#text"
            // and are logged as unknown elements.
            foreach (System.Xml.XmlNode n in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(n.Name))
                    {
                        case "#comment":
                            // Comment nodes carry the name "#comment"; their text is formatted and
                            // kept so CreateNode can write it back.
                            XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                            break;
                        case "Conversion":
                            {
                                // The child parses itself in its constructor. A child that reports
                                // IsBadEntry is logged with its inner XML and dropped; the break
                                // leaves the switch before the list is touched.
                                Conversion vd = new(n);
                                if (vd.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                    break;
                                }
                                // Count < 4_000 allows entries 1 through 4,000. The 4,001st valid
                                // child and every later one are dropped, and each logs "Too many
                                // entries" and marks the entry bad.
                                if (ConversionList.Count < 4_000) ConversionList.Add(vd);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, "Too many entries");
                                }
                            }
                            break;
                        case "DataFormats":
                            {
                                DataFormats vd = new(n);
                                if (vd.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                    break;
                                }
                                if (DataFormatsList.Count < 4_000) DataFormatsList.Add(vd);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, "Too many entries");
                                }
                            }
                            break;
                        case "MiscStatus":
                            {
                                MiscStatus vd = new(n);
                                if (vd.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                    break;
                                }
                                if (MiscStatusList.Count < 4_000) MiscStatusList.Add(vd);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, "Too many entries");
                                }
                            }
                            break;
                        case "Verbs":
                            {
                                Verbs vd = new(n);
                                if (vd.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                    break;
                                }
                                if (VerbsList.Count < 4_000) VerbsList.Add(vd);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, "Too many entries");
                                }
                            }
                            break;
                        case "DefaultIcon":
                            {
                                DefaultIcon vd = new(n);
                                if (vd.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                    break;
                                }
                                if (DefaultIconList.Count < 4_000) DefaultIconList.Add(vd);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, "Too many entries");
                                }
                            }
                            break;
                        case "ToolboxBitmap32":
                            {
                                ToolboxBitmap32 vd = new(n);
                                if (vd.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                    break;
                                }
                                if (ToolboxBitmap32List.Count < 4_000) ToolboxBitmap32List.Add(vd);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, "Too many entries");
                                }
                            }
                            break;
                        case "TypeLib":
                            {
                                TypeLib vd = new(n);
                                if (vd.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                    break;
                                }
                                if (TypeLibList.Count < 4_000) TypeLibList.Add(vd);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, "Too many entries");
                                }
                            }
                            break;
                        case "ImplementedCategories":
                            {
                                ImplementedCategories vd = new(n);
                                if (vd.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                                    break;
                                }
                                if (ImplementedCategoriesList.Count < 4_000) ImplementedCategoriesList.Add(vd);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, "Too many entries");
                                }
                            }
                            break;
                        // Unknown children are only logged. They do not set IsBadEntry and are lost
                        // on write.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Runs after all attributes and children, so it sees the final values. Id and
            // ThreadingModel must both be set, and a value rejected by its setter counts as
            // missing. For example, an element with only a valid Id fails here and is logged with
            // its InnerText, while a ThreadingModel of "Apartment" passes because it was stored as
            // "STA".
            if (VerifyRequirements() is false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

            bool VerifyRequirements()
            {
                if (Id is null || ThreadingModel is null) return false;
                return true;
            }
        }
    }
}
