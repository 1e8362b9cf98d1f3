/*
 * Models a ControlPanelItem manifest element and its three nested elements, DefaultIcon,
 * LocalizedString and InfoTip, each held as a ControlPanelItemDefinition. Both classes follow the
 * same cycle: the constructor clears state and, given a node, reads attributes through validating
 * setters, then child nodes, then checks required values. Any rejection, unknown name, exception
 * or missing requirement sets IsBadEntry and is logged through RepackageMsix. ControlPanelItem
 * hands each nested element to a new ControlPanelItemDefinition and keeps it only when that child
 * parsed cleanly. CreateNode rebuilds the element tree in a target document, each class
 * registering the desktop7 namespace in the shared NameSpaces list when it is missing, and
 * DeepClone copies values recursively.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop7
{
    using IPackage = global::RepackageMsix.IPackage;
    public class ControlPanelItem
    {
        /// <summary>
        /// Set by any failed attribute, child or requirement check during parsing, including a
        /// nested definition that came back bad. Only Clear resets it.
        /// </summary>
        public Boolean IsBadEntry = false;

        private string _Name = null;
        /// <summary>
        /// As with every setter here, a non-null value the validator rejects is ignored and the
        /// field keeps its previous value. ReadInXmlNodeData detects this by comparing the field
        /// with the raw text afterwards.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value) == true)
                {
                    _Name = value;
                }
            }
        }

        private string _SystemApplicationName = null;
        /// <summary>
        /// Validated as a non-empty string, and required by VerifyRequirements.
        /// </summary>
        public string SystemApplicationName
        {
            get
            {
                return _SystemApplicationName;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value) == true)
                {
                    _SystemApplicationName = value;
                }
            }
        }

        private string _SystemControlPanelCategory = null;
        /// <summary>
        /// Validated as a non-empty string, and required by VerifyRequirements.
        /// </summary>
        public string SystemControlPanelCategory
        {
            get
            {
                return _SystemControlPanelCategory;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value) == true)
                {
                    _SystemControlPanelCategory = value;
                }
            }
        }

        private string _SystemSoftwareTasksFileUrl = null;
        /// <summary>
        /// Checked with Validate_FileName_String rather than the non-empty check the neighbouring
        /// strings use. It is required by VerifyRequirements.
        /// </summary>
        public string SystemSoftwareTasksFileUrl
        {
            get
            {
                return _SystemSoftwareTasksFileUrl;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_FileName_String(value) == true)
                {
                    _SystemSoftwareTasksFileUrl = value;
                }
            }
        }

        private string _Clsid = null;
        /// <summary>
        /// Must pass the GUID check. HasClsidReference compares against this value.
        /// </summary>
        public string Clsid
        {
            get
            {
                return _Clsid;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_GUID_String(value) == true)
                {
                    _Clsid = value;
                }
            }
        }

        /// <summary>
        /// Assigned only from a child that parsed without IsBadEntry. A bad DefaultIcon child
        /// leaves this null and flags the parent instead.
        /// </summary>
        public ControlPanelItemDefinition DefaultIcon { get; set; } = null;

        /// <summary>
        /// Same rule as DefaultIcon: it stays null unless a clean LocalizedString child was read.
        /// </summary>
        public ControlPanelItemDefinition LocalizedString { get; set; } = null;

        /// <summary>
        /// Same rule as DefaultIcon: it stays null unless a clean InfoTip child was read.
        /// </summary>
        public ControlPanelItemDefinition InfoTip { get; set; } = null;

        public List<string> XmlCommentList { get; set; } = new List<string> { };


        /// <summary>
        /// Passing null gives an empty item, which DeepClone uses as the starting point for its
        /// copy.
        /// </summary>
        public ControlPanelItem(XmlNode node)
        {
            Clear();
            if (node != null)
            { ReadInXmlNodeData(node); }
        }

        /// <summary>
        /// Resets every value to null through the setters. Null always passes them, so the reset
        /// cannot be refused.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Name = null;
            SystemApplicationName = null;
            SystemControlPanelCategory = null;
            SystemSoftwareTasksFileUrl = null;
            Clsid = null;
            DefaultIcon = null;
            LocalizedString = null;
            InfoTip = null;

        }

        /// <summary>
        /// The strings are set again through the validating setters, and the three nested
        /// definitions are cloned with their own DeepClone, so the copy shares no definition
        /// objects. IsBadEntry and XmlCommentList start fresh.
        /// </summary>
        public ControlPanelItem DeepClone()
        {
            var copy = new ControlPanelItem(null);
            { if (this._Name != null) { copy.Name = (string)this._Name.Clone(); } }
            { if (this._SystemApplicationName != null) { copy.SystemApplicationName = (string)this._SystemApplicationName.Clone(); } }
            { if (this._SystemControlPanelCategory != null) { copy.SystemControlPanelCategory = (string)this._SystemControlPanelCategory.Clone(); } }
            { if (this._SystemSoftwareTasksFileUrl != null) { copy.SystemSoftwareTasksFileUrl = (string)this._SystemSoftwareTasksFileUrl.Clone(); } }
            { if (this._Clsid != null) { copy.Clsid = (string)this._Clsid.Clone(); } }
            { if (this.DefaultIcon != null) { copy.DefaultIcon = this.DefaultIcon.DeepClone(); } }
            { if (this.LocalizedString != null) { copy.LocalizedString = this.LocalizedString.DeepClone(); } }
            { if (this.InfoTip != null) { copy.InfoTip = this.InfoTip.DeepClone(); } }
            return copy;
        }

        /// <summary>
        /// Matches case-insensitively by applying ToLower to both sides, so "AB" matches "ab". Both
        /// Clsid and the argument are lower-cased without a check, so callers need both to be
        /// non-null.
        /// </summary>
        public Boolean HasClsidReference(string clsid)
        {
            if (this.Clsid.ToLower().Equals(clsid.ToLower()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false for every argument.
        /// </summary>
        public Boolean HasClsidDefinition(string clsid)
        {
            return false;
        }


        /// <summary>
        /// Namespaces are resolved before the node is built, so the prefix and URI used for the
        /// element are the same entry stored in NameSpaceDefinitions.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            //Allays use the key from the prefix for this URI.  Then use the namespace key and value for all the data.

            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // When the URI is unknown, it is added with the desktop7 prefix and then looked up
            // again to get the stored entry.
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }


            // Also registers the desktop6 URI under the literal prefix "desktop6" when no entry
            // for it exists, so the shared list holds it after this call.
            if (NameSpaceDefinitions.FindByUrl(IPackage.Desktop6.DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", IPackage.Desktop6.DeclareNameSpace.uri);
                var ns6 = NameSpaceDefinitions.FindByUrl(IPackage.Desktop6.DeclareNameSpace.uri);
            }

            //Now create the node with the correct namespace
            XmlNode retNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                ns.Key, "ControlPanelItem", ns.Value);

            //Attributes
            {
                //Name
                if (this.Name != null)
                {
                    // Each attribute is written only when it is non-null, and without a namespace
                    // prefix.
                    XmlAttribute attr = WriteManifestDoc.CreateAttribute("Name");
                    attr.Value = this.Name;
                    retNode.Attributes.Append(attr);
                }

                //SystemApplicationName
                if (this.SystemApplicationName != null)
                {
                    XmlAttribute attr = WriteManifestDoc.CreateAttribute("SystemApplicationName");
                    attr.Value = this.SystemApplicationName;
                    retNode.Attributes.Append(attr);
                }

                //SystemControlPanelCategory
                if (this.SystemControlPanelCategory != null)
                {
                    XmlAttribute attr = WriteManifestDoc.CreateAttribute("SystemControlPanelCategory");
                    attr.Value = this.SystemControlPanelCategory;
                    retNode.Attributes.Append(attr);
                }

                //SystemSoftwareTasksFileUrl
                if (this.SystemSoftwareTasksFileUrl != null)
                {
                    XmlAttribute attr = WriteManifestDoc.CreateAttribute("SystemSoftwareTasksFileUrl");
                    attr.Value = this.SystemSoftwareTasksFileUrl;
                    retNode.Attributes.Append(attr);
                }

                //Clsid
                if (this.Clsid != null)
                {
                    XmlAttribute attr = WriteManifestDoc.CreateAttribute("Clsid");
                    attr.Value = this.Clsid;
                    retNode.Attributes.Append(attr);
                }

            }

            //Child Elements
            {
                //DefaultIcon
                if (this.DefaultIcon != null)
                {
                    // Each definition builds its own element under the desktop7 namespace, using
                    // the element name passed in here.
                    XmlNode child = this.DefaultIcon.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "DefaultIcon");
                    retNode.AppendChild(child);
                }

                //LocalizedString
                if (this.LocalizedString != null)
                {
                    XmlNode child = this.LocalizedString.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "LocalizedString");
                    retNode.AppendChild(child);
                }

                //InfoTip
                if (this.InfoTip != null)
                {
                    XmlNode child = this.InfoTip.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "InfoTip");
                    retNode.AppendChild(child);
                }

            }

            //Return the new element.
            return retNode;
        }

        /// <summary>
        /// Reads attributes, then children, then requirements. The try blocks are per item, so one
        /// bad attribute or child flags the entry but does not stop the rest from being read.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            //Check the attributes of this elements
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (attr.Name.Trim_NS())
                    {
                        case "Name":
                            {
                                //Check for valid values.
                                this.Name = attr.Value;
                                // A rejected value leaves the field null, so the comparison fails,
                                // the entry is flagged and the raw text is logged.
                                if (attr.Value.Equals(this.Name) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                }
                            }
                            break; //Name

                        case "SystemApplicationName":
                            {
                                //Check for valid values.
                                this.SystemApplicationName = attr.Value;
                                if (attr.Value.Equals(this.SystemApplicationName) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                }
                            }
                            break; //SystemApplicationName

                        case "SystemControlPanelCategory":
                            {
                                //Check for valid values.
                                this.SystemControlPanelCategory = attr.Value;
                                if (attr.Value.Equals(this.SystemControlPanelCategory) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                }
                            }
                            break; //SystemControlPanelCategory

                        case "SystemSoftwareTasksFileUrl":
                            {
                                //Check for valid values.
                                this.SystemSoftwareTasksFileUrl = attr.Value;
                                if (attr.Value.Equals(this.SystemSoftwareTasksFileUrl) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                }
                            }
                            break; //SystemSoftwareTasksFileUrl

                        case "Clsid":
                            {
                                //Check for valid values.
                                this.Clsid = attr.Value;
                                if (attr.Value.Equals(this.Clsid) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                }
                            }
                            break; //Clsid

                        // Any attribute not matched above flags the entry.
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break; //default
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            
            //Check the elements of this node
            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    switch (child.Name.Trim_NS())
                    {
                        case "#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                            break; //XmlComment

                        // The child is parsed into a fresh definition. If that definition flags
                        // itself bad, it is dropped, this item is flagged and the child's inner
                        // XML is logged. For example, a DefaultIcon lacking ResourceId fails its
                        // own requirements, so DefaultIcon stays null here.
                        case "DefaultIcon":
                            {
                                var newDefaultIcon = new ControlPanelItemDefinition(child);
                                if (newDefaultIcon.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                }
                                else { this.DefaultIcon = newDefaultIcon; }
                            }
                            break; //DefaultIcon

                        case "LocalizedString":
                            {
                                var newLocalizedString = new ControlPanelItemDefinition(child);
                                if (newLocalizedString.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                }
                                else { this.LocalizedString = newLocalizedString; }
                            }
                            break; //LocalizedString

                        case "InfoTip":
                            {
                                var newInfoTip = new ControlPanelItemDefinition(child);
                                if (newInfoTip.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                }
                                else { this.InfoTip = newInfoTip; }
                            }
                            break; //InfoTip

                        // Any child other than a comment or one of the three known elements marks
                        // the item bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break; //default
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //Are the required entries present?
            if (this.VerifyRequirements() == false)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// All five attributes are required; the three nested definitions are optional.
        /// </summary>
        private Boolean VerifyRequirements()
        {
            if (this.Name == null)
            {
                return false;
            }
            if (this.SystemApplicationName == null)
            {
                return false;
            }
            if (this.SystemControlPanelCategory == null)
            {
                return false;
            }
            if (this.SystemSoftwareTasksFileUrl == null)
            {
                return false;
            }
            if (this.Clsid == null)
            {
                return false;
            }
            return true;
        }

    } //ControlPanelItem

    /// <summary>
    /// Holds the content of a DefaultIcon, LocalizedString or InfoTip element: a text value plus a
    /// numeric ResourceId string. The element name is supplied by the caller when the node is
    /// written.
    /// </summary>
    public class ControlPanelItemDefinition
    {
        /// <summary>
        /// ControlPanelItem reads this flag to decide whether to keep the definition.
        /// </summary>
        public Boolean IsBadEntry = false;

        /// <summary>
        /// Both fields are stored as the exact text that was read; ResourceId is checked only for
        /// being numeric.
        /// </summary>
        private string _ResourceId = null;
        private string _ValueAsText = null;

        /// <summary>
        /// The element's text content, validated with the file-name check.
        /// </summary>
        public string ValueAsText
        {
            get
            {
                return _ValueAsText;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_FileName_String(value) == true)
                {
                    _ValueAsText = value;
                }
            }
        }

        /// <summary>
        /// Accepts null or any string that Convert.ToInt32 can parse, and keeps the original text.
        /// For example, "101" and "-5" pass unchanged, while "abc" (FormatException) or
        /// "99999999999" (OverflowException) is caught and the field keeps its previous value.
        /// </summary>
        public string ResourceId
        {
            get
            {
                return _ResourceId;
            }
            set
            {
                if (value == null)
                {
                    _ResourceId = value;
                }
                else
                {
                    try
                    {
                        // The parsed number is discarded; the call only serves as the validity
                        // test.
                        var itmp = System.Convert.ToInt32(value);
                        _ResourceId = value;
                    }
                    catch { /*Skip*/}
                }
            }
        }

        public List<string> XmlCommentList { get; set; } = new List<string> { };

        /// <summary>
        /// Null yields an empty definition for DeepClone. Otherwise the node is parsed and
        /// IsBadEntry reflects the result.
        /// </summary>
        public ControlPanelItemDefinition(XmlNode node)
        {
            Clear();
            if (node != null)
            { ReadInXmlNodeData(node); }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            ResourceId = null;
            ValueAsText = null;
        }

        /// <summary>
        /// Copies both strings through the setters. Comments and IsBadEntry are not carried over.
        /// </summary>
        public ControlPanelItemDefinition DeepClone()
        {
            var copy = new ControlPanelItemDefinition(null);
            { if (this._ResourceId != null) { copy.ResourceId = (string)this._ResourceId.Clone(); } }
            { if (this._ValueAsText != null) { copy.ValueAsText = (string)this._ValueAsText.Clone(); } }
            return copy;
        }

        /// <summary>
        /// NodeName becomes the element's local name, so one class serves all three element kinds.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            //Allays use the key from the prefix for this URI.  Then use the namespace key and value for all the data.

            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            //Now create the node with the correct namespace
            XmlNode retNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                ns.Key, NodeName, ns.Value);

            //Embeded text
            if (this.ValueAsText != null)
            {
                // The text is assigned as InnerText, so it is escaped rather than parsed as markup.
                retNode.InnerText = this.ValueAsText;
            }


            //Attributes
            {
                //ResourceId
                if (this.ResourceId != null)
                {
                    // Text is set before the comments are appended, because assigning InnerText
                    // replaces all children; comments added earlier would be wiped. Attributes are
                    // not children, so adding ResourceId here is unaffected.
                    XmlAttribute attr = WriteManifestDoc.CreateAttribute("ResourceId");
                    attr.Value = this.ResourceId;
                    retNode.Attributes.Append(attr);
                }
            }

            //Add comments
            { if (this.XmlCommentList != null) { foreach (string s in this.XmlCommentList) { var xxx = WriteManifestDoc.CreateComment(s); retNode.AppendChild(xxx); } } }

            //Return the new element.
            return retNode;
        }

        /// <summary>
        /// Reads the ResourceId attribute, then the child nodes: text nodes supply the value and
        /// comments are kept.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            //Check the attributes of this elements
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    switch (attr.Name.Trim_NS())
                    {

                        // The setter refuses a non-numeric ResourceId, leaving the field null, so
                        // the comparison below fails and the entry is flagged.
                        case "ResourceId":
                            {
                                //Check for valid values.
                                this.ResourceId = attr.Value;
                                if (attr.Value.Equals(this.ResourceId) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                }
                            }
                            break; //ResourceId

                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break; //default
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            
            //Check the elements of this node
            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    switch (child.Name.Trim_NS())
                    {
                        case "#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                            break; //XmlComment

                        // XmlNode.Name is "#text" for text nodes. If the text is split by a
                        // comment, as in "a<!--x-->b", each piece is assigned in turn and the last
                        // one, "b", is kept.
                        case "#text":
                            {
                                //Check for valid values
                                ValueAsText = child.InnerText;
                                if (child.InnerText.Equals(this.ValueAsText) == false)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerText);
                                }
                            }
                            break; //#text

                        // Unknown children are logged but not flagged here, so only the
                        // requirement check below can then mark the definition bad.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break; //default
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //Are the required entries present?
            if (this.VerifyRequirements() == false)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Both the text and ResourceId must be present, so a definition lacking either is rejected
        /// by its ControlPanelItem parent.
        /// </summary>
        private Boolean VerifyRequirements()
        {
            if (this.ValueAsText == null)
            {
                return false;
            }
            if (this.ResourceId == null)
            {
                return false;
            }
            return true;
        }

    }
}
