/*
 * Represents one COM in-process server class element of a package manifest. ReadInXmlNodeData
 * parses the element's attributes and child elements into validated properties and nested child
 * objects. CreateNode writes them back as an element in the namespace found by
 * DeclareNameSpace.uri, and DeepClone copies an instance. The property setters validate and
 * normalize each value, and when they reject one they silently keep the old value; the reader
 * finds out by comparing what was stored with the raw attribute. Any problem found while reading
 * sets IsBadEntry and is reported through the RepackageMsix event log helpers, but reading goes
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com4
{
    public class InProcessServerClass
    {
        /// <summary>
        /// Set by ReadInXmlNodeData on any rejected value, unknown attribute, bad or extra child,
        /// exception or missing requirement. Once set it stays true for the rest of the read. Clear
        /// resets it to false, and DeepClone does not copy it, so a clone always starts at false.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Holds the text of XML comments found among the child nodes, each passed through
        /// FormatComment. CreateNode writes them after all child elements, so their original
        /// position among siblings is not kept. DeepClone does not copy this list.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Id;
        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Null always passes, so Clear can reset the field. Any other value must pass the
                // GUID check exactly as given, because it is not trimmed. A rejected value is
                // dropped without error and the previous value stays.
                if (value == null || GeneralTypes.Statics.Validate_GUID_String(value) == true)
                {
                    _Id = value;
                }
            }
        }

        private string _DisplayName;
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            set
            {
                // Whitespace is trimmed and a blank result becomes null before validation, so "
                // Foo  " is checked and stored as "Foo" and "   " clears the field. ProgId,
                // VersionIndependentProgId, AutoConvertTo and ShortDisplayName follow the same
                // steps with their own validators.
                var tmp = value;
                if (tmp != null)
                {
                    tmp = tmp.Trim();
                    if (tmp.Length == 0)
                    {
                        tmp = null;
                    }
                }

                // A non-null value that fails validation is ignored and whatever was stored before
                // remains. No error is raised, so a caller has to compare the result itself, as
                // ReadInXmlNodeData does.
                if (tmp == null || GeneralTypes.Statics.Validate_DisplayName_String(tmp) == true)
                {
                    _DisplayName = tmp;
                }
            }
        }

        private string _Virtualization;
        public string Virtualization
        {
            get
            {
                return _Virtualization;
            }
            set
            {
                // Validated by Statics in this namespace rather than GeneralTypes.Statics. It is
                // not trimmed, so surrounding whitespace reaches the validator unchanged.
                if (value == null || Statics.Validate_Virtualization_String(value) == true)
                {
                    _Virtualization = value;
                }
            }
        }

        private string _ThreadingModel;
        public string ThreadingModel
        {
            get
            {
                return _ThreadingModel;
            }
            set
            {
                // threadingModel may be APARTMENT or STA * 

                #region Normalize Apartment
                if (value == null || GeneralTypes.Statics.Validate_ThreadingModelCom_String(value) == true)
                {
                    _ThreadingModel = value;
                }
                else if (value.ToUpper().Equals("APARTMENT") == true)
                {
                    // Reached only when the validator rejects the value: a case-insensitive match
                    // of APARTMENT, such as "apartment", is stored as "STA". Any other rejected
                    // value leaves the field unchanged.
                    _ThreadingModel = "STA";
                }
                #endregion
            }
        }

        private string _ProgId;
        public string ProgId
        {
            get
            {
                return _ProgId;
            }
            set
            {
                var tmp = value;
                if (tmp != null)
                {
                    tmp = tmp.Trim();
                    if (tmp.Length == 0)
                    {
                        tmp = null;
                    }
                }

                if (tmp == null || GeneralTypes.Statics.Validate_ProgId_String(tmp) == true)
                {
                    _ProgId = tmp;
                }
            }
        }

        private string _VersionIndependentProgId;
        public string VersionIndependentProgId
        {
            get
            {
                return _VersionIndependentProgId;
            }
            set
            {
                var tmp = value;
                if (tmp != null)
                {
                    tmp = tmp.Trim();
                    if (tmp.Length == 0)
                    {
                        tmp = null;
                    }
                }

                if (tmp == null || GeneralTypes.Statics.Validate_ProgId_String(tmp) == true)
                {
                    _VersionIndependentProgId = tmp;
                }
            }
        }

        private string _AutoConvertTo;
        public string AutoConvertTo
        {
            get
            {
                return _AutoConvertTo;
            }
            set
            {
                var tmp = value;
                if (tmp != null)
                {
                    tmp = tmp.Trim();
                    if (tmp.Length == 0)
                    {
                        tmp = null;
                    }
                }

                // Unlike Id, this GUID value is trimmed first, so padding around it is removed
                // before the check.
                if (tmp == null || GeneralTypes.Statics.Validate_GUID_String(tmp) == true)
                {
                    _AutoConvertTo = tmp;
                }
            }
        }

        private bool? _InsertableObject;
        public bool? InsertableObject
        {
            get
            {
                return _InsertableObject;
            }
            set
            {
                // No validation is done. Null means the attribute is absent, and CreateNode then
                // writes no attribute for it.
                _InsertableObject = value;
            }
        }

        private string _ShortDisplayName;
        public string ShortDisplayName
        {
            get
            {
                return _ShortDisplayName;
            }
            set
            {
                var tmp = value;
                if (tmp != null)
                {
                    tmp = tmp.Trim();
                    if (tmp.Length == 0)
                    {
                        tmp = null;
                    }
                }

                if (tmp == null || GeneralTypes.Statics.Validate_ShortDisplayName_String(tmp) == true)
                {
                    _ShortDisplayName = tmp;
                }
            }
        }

        /// <summary>
        /// Each child list holds at most one entry when filled by ReadInXmlNodeData, which refuses
        /// a second one. Code that fills the lists directly is not limited, and CreateNode writes
        /// every entry it finds.
        /// </summary>
        public List<ImplementedCategories> ImplementedCategories { get; set; } = new List<ImplementedCategories>();

        public List<Conversion> Conversions { get; set; } = new List<Conversion>();

        public List<DataFormats> DataFormats { get; set; } = new List<DataFormats>();

        public List<MiscStatus> MiscStatus { get; set; } = new List<MiscStatus>();

        public List<Verbs> Verbs { get; set; } = new List<Verbs>();

        public List<DefaultIcon> DefaultIcons { get; set; } = new List<DefaultIcon>();

        public List<ToolboxBitmap32> ToolboxBitmap32s { get; set; } = new List<ToolboxBitmap32>();

        public List<TypeLib> TypeLibs { get; set; } = new List<TypeLib>();


        //
        // ****** constructor: InProcessServerClass *
        //
        public InProcessServerClass(XmlNode node)
        {
            // Clear runs first so every property starts at null or empty, which the
            // compare-after-set checks in ReadInXmlNodeData depend on. A null node yields an empty
            // instance, which is how DeepClone starts.
            this.Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Setting a property to null always passes its setter. The child lists are emptied in
        /// place rather than replaced, so any other reference to the same list objects sees them
        /// empty.
        /// </summary>
        public void Clear()
        {
            this.IsBadEntry = false;
            this.XmlCommentList.Clear();
            this.Id = null;
            this.DisplayName = null;
            this.Virtualization = null;
            this.ThreadingModel = null;
            this.ProgId = null;
            this.VersionIndependentProgId = null;
            this.AutoConvertTo = null;
            this.InsertableObject = null;
            this.ShortDisplayName = null;
            this.ImplementedCategories.Clear();
            this.Conversions.Clear();
            this.DataFormats.Clear();
            this.MiscStatus.Clear();
            this.Verbs.Clear();
            this.DefaultIcons.Clear();
            this.ToolboxBitmap32s.Clear();
            this.TypeLibs.Clear();
        }

        public InProcessServerClass DeepClone()
        {
            // The null argument skips XML reading and gives a blank instance to fill.
            var sc = new InProcessServerClass(null);

            if (this._Id != null)
            {
                // Values go through the public setters, so each one is validated again on the way
                // in.
                sc.Id = (String)this._Id.Clone();
            }

            if (this._DisplayName != null)
            {
                sc.DisplayName = (String)this._DisplayName.Clone();
            }

            if (this._Virtualization != null)
            {
                sc.Virtualization = (String)this._Virtualization.Clone();
            }

            if (this._ThreadingModel != null)
            {
                sc.ThreadingModel = (String)this._ThreadingModel.Clone();
            }

            if (this._ProgId != null)
            {
                sc.ProgId = (String)this._ProgId.Clone();
            }

            if (this._VersionIndependentProgId != null)
            {
                sc.VersionIndependentProgId = (String)this._VersionIndependentProgId.Clone();
            }

            if (this._AutoConvertTo != null)
            {
                sc.AutoConvertTo = (String)this._AutoConvertTo.Clone();
            }

            // bool? is a value type, so plain assignment copies it, null included.
            sc.InsertableObject = this._InsertableObject;

            if (this._ShortDisplayName != null)
            {
                sc.ShortDisplayName = (String)this._ShortDisplayName.Clone();
            }

            foreach (var i in this.ImplementedCategories)
            {
                // Each child is copied through its own DeepClone, so the clone shares no child
                // objects with this instance.
                sc.ImplementedCategories.Add(i.DeepClone());
            }

            foreach (var i in this.Conversions)
            {
                sc.Conversions.Add(i.DeepClone());
            }

            foreach (var i in this.DataFormats)
            {
                sc.DataFormats.Add(i.DeepClone());
            }

            foreach (var i in this.MiscStatus)
            {
                sc.MiscStatus.Add(i.DeepClone());
            }

            foreach (var i in this.Verbs)
            {
                sc.Verbs.Add(i.DeepClone());
            }

            foreach (var i in this.DefaultIcons)
            {
                sc.DefaultIcons.Add(i.DeepClone());
            }

            foreach (var i in this.ToolboxBitmap32s)
            {
                sc.ToolboxBitmap32s.Add(i.DeepClone());
            }

            foreach (var i in this.TypeLibs)
            {
                sc.TypeLibs.Add(i.DeepClone());
            }

            return sc;
        }

        /// <summary>
        /// Builds a new element named NodeName with an attribute for each non-null property and
        /// child elements from the lists. The element is returned without being appended anywhere
        /// in WriteManifestDoc. As a side effect, NameSpaceDefinitions may gain a com4 entry.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            // Find the namespace
            var NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // When the namespace is not yet in NameSpaceDefinitions, it is added under the com4
            // prefix and looked up again. The code relies on that second lookup finding it.
            if (NS == null)
            {
                // We are missing the Namespace, so lets get it published
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // NS.Key supplies the element's prefix and NS.Value its namespace URI.
            var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, NodeName, NS.Value);


            if (this.Id != null)
            {
                // Attributes are created without a namespace, so they are written unprefixed.
                var attr = WriteManifestDoc.CreateAttribute("Id");
                attr.Value = this.Id;
                node.Attributes.Append(attr);
            }

            if (this.DisplayName != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("DisplayName");
                attr.Value = this.DisplayName;
                node.Attributes.Append(attr);
            }

            if (this.Virtualization != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("Virtualization");
                attr.Value = this.Virtualization;
                node.Attributes.Append(attr);
            }

            if (this.ThreadingModel != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("ThreadingModel");
                attr.Value = this.ThreadingModel;
                node.Attributes.Append(attr);
            }

            if (this.ProgId != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("ProgId");
                attr.Value = this.ProgId;
                node.Attributes.Append(attr);
            }

            if (this.VersionIndependentProgId != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("VersionIndependentProgId");
                attr.Value = this.VersionIndependentProgId;
                node.Attributes.Append(attr);
            }

            if (this.AutoConvertTo != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("AutoConvertTo");
                attr.Value = this.AutoConvertTo;
                node.Attributes.Append(attr);
            }

            // The value is written in lower case, as "true" or "false".
            if (this.InsertableObject != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("InsertableObject");
                attr.Value = this.InsertableObject.Value ? "true" : "false";
                node.Attributes.Append(attr);
            }

            if (this.ShortDisplayName != null)
            {
                var attr = WriteManifestDoc.CreateAttribute("ShortDisplayName");
                attr.Value = this.ShortDisplayName;
                node.Attributes.Append(attr);
            }

            // Child elements are written grouped by kind in this fixed order, whatever their order
            // in the source XML, followed by the saved comments.
            if (this.ImplementedCategories != null)
            {
                foreach (var i in this.ImplementedCategories)
                {
                    var n = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(n);
                }
            }

            if (this.Conversions != null)
            {
                foreach (var i in this.Conversions)
                {
                    var n = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(n);
                }
            }

            if (this.DataFormats != null)
            {
                foreach (var i in this.DataFormats)
                {
                    var n = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(n);
                }
            }

            if (this.MiscStatus != null)
            {
                foreach (var i in this.MiscStatus)
                {
                    var n = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(n);
                }
            }

            if (this.Verbs != null)
            {
                foreach (var i in this.Verbs)
                {
                    var n = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(n);
                }
            }

            if (this.DefaultIcons != null)
            {
                foreach (var i in this.DefaultIcons)
                {
                    var n = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(n);
                }
            }

            if (this.ToolboxBitmap32s != null)
            {
                foreach (var i in this.ToolboxBitmap32s)
                {
                    // Unlike the other children, ToolboxBitmap32 is given its element name
                    // explicitly.
                    var n = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ToolboxBitmap32");
                    node.AppendChild(n);
                }
            }

            if (this.TypeLibs != null)
            {
                foreach (var i in this.TypeLibs)
                {
                    var n = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(n);
                }
            }

            if (this.XmlCommentList != null)
            {
                foreach (var n in this.XmlCommentList)
                {
                    XmlComment child = WriteManifestDoc.CreateComment(n);
                    node.AppendChild(child);
                }
            }

            return node;
        }

        /// <summary>
        /// Compares Id and clsid ignoring case via ToLower, so "ABC" matches "abc". Both must be
        /// non-null, since ToLower is called on each. An entry that passed VerifyRequirements has a
        /// non-null Id.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            if (Id.ToLower().Equals(clsid.ToLower()) == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Performs the same case-insensitive comparison with Id as HasClsidReference, with the
        /// same non-null preconditions.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            if (Id.ToLower().Equals(clsid.ToLower()) == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills the instance from node in two passes, attributes first and then child nodes, and
        /// finally checks the required values. A problem sets IsBadEntry and is logged but never
        /// stops the read, so one bad attribute still lets the rest load. It expects Clear to have
        /// run first.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Read in the attributes
            foreach (XmlAttribute a in node.Attributes)
            {
                // Each attribute has its own try block, so an exception is charged to that
                // attribute and the loop moves on to the next one.
                try
                {
                    // get rid of the namespace portion of the name
                    var nameOnly = GeneralTypes.Statics.Trim_NS(a.Name);

                    switch (nameOnly)
                    {
                        case "Id":
                            this.Id = a.Value;
                            // The setter raises no error, so a rejection is found by comparing the
                            // raw value with what was stored. If the GUID check failed, Id is
                            // still null, Equals returns false, and the entry is flagged and the
                            // raw value logged.
                            if (a.Value.Equals(this.Id) == false)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, a.Name, a.Value);
                            }
                            break;

                        case "DisplayName":
                            this.DisplayName = a.Value;
                            // Because the setter trims, a padded but valid value such as " Foo "
                            // is stored as "Foo" yet still fails this comparison and marks the
                            // entry bad. A blank value becomes null and fails it too. The same
                            // holds for ProgId, VersionIndependentProgId, AutoConvertTo and
                            // ShortDisplayName.
                            if (a.Value.Equals(this.DisplayName) == false)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, a.Name, a.Value);
                            }
                            break;

                        case "Virtualization":
                            this.Virtualization = a.Value;
                            if (a.Value.Equals(this.Virtualization) == false)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, a.Name, a.Value);
                            }
                            break;

                        case "ThreadingModel":
                            this.ThreadingModel = a.Value;
                            // When the normalization branch turns an APARTMENT spelling into
                            // "STA", the stored value differs from the raw one. That attribute is
                            // therefore flagged and logged, although "STA" is kept.
                            if (a.Value.Equals(this.ThreadingModel) == false)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, a.Name, a.Value);
                            }
                            break;

                        case "ProgId":
                            this.ProgId = a.Value;
                            if (a.Value.Equals(this.ProgId) == false)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, a.Name, a.Value);
                            }
                            break;

                        case "VersionIndependentProgId":
                            this.VersionIndependentProgId = a.Value;
                            if (a.Value.Equals(this.VersionIndependentProgId) == false)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, a.Name, a.Value);
                            }
                            break;

                        case "AutoConvertTo":
                            this.AutoConvertTo = a.Value;
                            if (a.Value.Equals(this.AutoConvertTo) == false)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, a.Name, a.Value);
                            }
                            break;

                        case "InsertableObject":
                            // Only a null raw value counts as bad here. Whatever
                            // Convert_To_Boolean returns for any other text is stored without a
                            // check.
                            this.InsertableObject = GeneralTypes.Statics.Convert_To_Boolean(a.Value);
                            if (a.Value == null)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, a.Name, a.Value);
                            }
                            break;

                        case "ShortDisplayName":
                            this.ShortDisplayName = a.Value;
                            if (a.Value.Equals(this.ShortDisplayName) == false)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, a.Name, a.Value);
                            }
                            break;

                        default:
                            // Any attribute name not listed here marks the entry bad, unlike
                            // unknown child elements, which are only logged.
                            this.IsBadEntry = true;
                            global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(a.Name, a.Value, node.Name);
                            break;
                    }
                }
                catch (Exception Ex)
                {
                    // Covers exceptions from validators, converters and logging alike. The
                    // property keeps whatever value it had reached.
                    this.IsBadEntry = true;
                    global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Exception(Ex, node.Name);
                }
            }

            // read in the child tags
            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {
                    // get rid of the namespace portion of the name
                    var nameOnly = GeneralTypes.Statics.Trim_NS(n.Name);

                    switch (nameOnly)
                    {
                        case "#comment":
                            // Comment nodes appear here under the name #comment, and their
                            // formatted text is kept for CreateNode. Text and whitespace nodes, if
                            // present, fall to the default branch.
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(n.InnerText));
                            break;

                        case "ImplementedCategories":
                            // Every child kind follows the same steps. The child parses itself
                            // from n; if it reports IsBadEntry it is discarded and this entry is
                            // marked bad, otherwise it is kept only if its list is still empty.
                            var ic = new ImplementedCategories(n);
                            if (ic.IsBadEntry == true)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                            }
                            else if (this.ImplementedCategories.Count < 1)
                            {
                                this.ImplementedCategories.Add(ic);
                            }
                            else
                            {
                                this.IsBadEntry = true;
                                // A second valid element of the same kind is dropped and reported
                                // as too many entries, so the first one kept wins. A bad element
                                // is never added, so a later valid one can still be accepted: a
                                // bad and then a good DataFormats leaves one DataFormats and
                                // IsBadEntry true.
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", n.Name);
                            }
                            break;

                        case "Conversion":
                            var c = new Conversion(n);
                            if (c.IsBadEntry == true)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                            }
                            else if (this.Conversions.Count < 1)
                            {
                                this.Conversions.Add(c);
                            }
                            else
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", n.Name);
                            }
                            break;

                        case "DataFormats":
                            var df = new DataFormats(n);
                            if (df.IsBadEntry == true)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                            }
                            else if (this.DataFormats.Count < 1)
                            {
                                this.DataFormats.Add(df);
                            }
                            else
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", n.Name);
                            }
                            break;

                        case "MiscStatus":
                            var ms = new MiscStatus(n);
                            if (ms.IsBadEntry == true)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                            }
                            else if (this.MiscStatus.Count < 1)
                            {
                                this.MiscStatus.Add(ms);
                            }
                            else
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", n.Name);
                            }
                            break;

                        case "Verbs":
                            var v = new Verbs(n);
                            if (v.IsBadEntry == true)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                            }
                            else if (this.Verbs.Count < 1)
                            {
                                this.Verbs.Add(v);
                            }
                            else
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", n.Name);
                            }
                            break;

                        case "DefaultIcon":
                            var ic2 = new DefaultIcon(n);
                            if (ic2.IsBadEntry == true)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                            }
                            else if (this.DefaultIcons.Count < 1)
                            {
                                this.DefaultIcons.Add(ic2);
                            }
                            else
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", n.Name);
                            }
                            break;

                        case "ToolboxBitmap32":
                            var tbb32 = new ToolboxBitmap32(n);
                            if (tbb32.IsBadEntry == true)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                            }
                            else if (this.ToolboxBitmap32s.Count < 1)
                            {
                                this.ToolboxBitmap32s.Add(tbb32);
                            }
                            else
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", n.Name);
                            }
                            break;

                        case "TypeLib":
                            var tl = new TypeLib(n);
                            if (tl.IsBadEntry == true)
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml);
                            }
                            else if (this.TypeLibs.Count < 1)
                            {
                                this.TypeLibs.Add(tl);
                            }
                            else
                            {
                                this.IsBadEntry = true;
                                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", n.Name);
                            }
                            break;

                        default:
                            // Unknown child elements are logged but, unlike unknown attributes,
                            // leave IsBadEntry unchanged.
                            global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                            break;
                    }
                }
                catch (Exception Ex)
                {
                    // An exception from a child constructor loses only that child, and later
                    // children are still read.
                    this.IsBadEntry = true;
                    global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Exception(Ex, node.Name);
                }
            }

            // * Verify Requirements 
            if (this.VerifyRequirements() == false)
            {
                // Runs after both passes, so a missing Id or ThreadingModel, including one whose
                // raw value was rejected, is reported once more here together with the element's
                // inner text.
                this.IsBadEntry = true;
                global::RepackageMsix.RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Id and ThreadingModel are the only required values; every other attribute and all child
        /// lists may be empty.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.Id == null || this.ThreadingModel == null)
            {
                return false;
            }
            return true;
        }
    }
}
