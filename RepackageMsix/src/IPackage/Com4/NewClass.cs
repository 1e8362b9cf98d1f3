/*
 * Reads one com4 class element of a package manifest into typed properties, lets callers copy it,
 * and writes it back out as XML. The constructor calls Clear and then ReadInXmlNodeData. Each
 * attribute goes through a validating property setter, and each known child element is built as
 * its own type from its node and kept only if that object does not report IsBadEntry.
 * VerifyRequirements then checks that Id survived. DeepClone builds an empty instance and copies
 * values back through the same setters. CreateNode writes the attributes, then the comments, then
 * the child elements in a fixed order, under the com4 namespace.
 */
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using static RepackageMsix.IPackage.Com4.Verbs;

namespace RepackageMsix.IPackage.Com4
{
    public class NewClass
    {
        /// <summary>
        /// Set to true by a rejected or unknown attribute, a rejected child element, an exception
        /// while reading, or a missing Id. Clear resets it to false. Nothing in this class reads
        /// it; the code that builds the object decides what to do with a bad entry.
        /// </summary>
        public bool IsBadEntry = false;
        /// <summary>
        /// Holds the text of XML comments found directly under the element, in document order.
        /// CreateNode writes them back before any child element, so comments that sat between
        /// children move ahead of all of them on output.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        //
        // Name: Id
        //
        // Description (in the schema): A GUID attribute that provides the ID for the new COM class.
        // This must be the class ID that COM uses to instantiate objects of this class.
        //
        // Parameter Value: Required. GUID.
        private string _Id;
        /// <summary>
        /// Every setter in this class follows one rule: null always clears the field, while a
        /// non-null value that fails validation is dropped without error and the previous value
        /// stays. ReadInXmlNodeData relies on this by comparing the raw attribute with the property
        /// after assignment.
        /// </summary>
        public string Id
        {
            get
            { // Required
                return _Id;
            }
            set
            { // Required
                if (value== null) { _Id = null; return; }
                // A rejected GUID leaves _Id as it was, which is null straight after Clear. That
                // null is what VerifyRequirements later reports as missing.
                if (!(GeneralTypes.Statics.Validate_GUID_String(value))) { return; }
                _Id = value;
            }
        }
        //
        // Name: DisplayName
        //
        // Description (in the schema): A string attribute that provides a friendly name for the COM class
        //
        // Parameter Value: Optional. Whitespace not allowed. Only “ascii32 to 127” allowed.
        private string _DisplayName;
        public string DisplayName
        {
            get
            { // Optional
                return _DisplayName;
            }
            set
            { // Optional
                // Surrounding whitespace is trimmed, and a value that is all whitespace becomes
                // null. For example, " Sheet " is stored as "Sheet". ReadInXmlNodeData then
                // compares " Sheet " with "Sheet", finds them unequal, and marks the entry bad
                // even though a value was kept.
                if (value!= null)
                {
                    value = value.Trim();
                    if (value.Length == 0) { value = null; }
                }
                if (value== null) { _DisplayName = null; return; }
                // Validation runs on the trimmed text. If it fails, the earlier DisplayName is
                // kept.
                if (GeneralTypes.Statics.Validate_DisplayName_String(value))
                {
                    _DisplayName = value;
                }
            }
        }
        //
        // Name: ProgId
        //
        // Description (in the schema): A string attribute that provides a version-specific progID for the class
        //
        // Parameter Value: not always required.
        private string _ProgId;
        public string ProgId
        {
            get
            {
                return _ProgId;
            }
            set
            {
                if (value== null) { _ProgId = null; return; }
                if (GeneralTypes.Statics.Validate_ProgId_String(value))
                {
                    _ProgId = value;
                }
            }
        }
        //      
        //     VersionIndependentProgId sample from docs.microsoft.com/en-us/windows/msix/desktop/desktop-to-uwp-manual-conversion
        //                              <com:Class Id="5FD1EAC3-86A9-405B-95B1-1147A9E605FA"
        //                                         VersionIndependentProgId="Excel.Sheet"
        //                                         ProgId="Excel.Sheet.12">
        //
        // Name: VersionIndependentProgId
        //
        // Description (in the schema): A string attribute that provides a version -independent progID for the class
        //
        // Parameter Value: Optional	
        private string _VersionIndependentProgId;
        /// <summary>
        /// Uses the same validator as ProgId, so both attributes accept the same set of strings.
        /// </summary>
        public string VersionIndependentProgId
        {
            get
            { // Optional
                return _VersionIndependentProgId;
            }
            set
            { // Optional
                if (value== null) { _VersionIndependentProgId = null; return; }
                if (GeneralTypes.Statics.Validate_ProgId_String(value))
                {
                    _VersionIndependentProgId = value;
                }
            }
        }
        //
        // Name: AutoConvertTo
        //
        // Description (in the schema): A GUID attribute that specifies another class ID to which this class can auto -convert.
        //                               The new class will indicate that it supports automatic conversion to the target class.
        //
        // Parameter Value: Optional. GUID.
        private string _AutoConvertTo;
        /// <summary>
        /// Checked the same way as Id. An invalid GUID is ignored, but unlike Id its absence does
        /// not fail VerifyRequirements.
        /// </summary>
        public string AutoConvertTo
        {
            get
            { // Optional
                return _AutoConvertTo;
            }
            set
            { // Optional
                if (value == null) { _AutoConvertTo = null; return; }
                if (GeneralTypes.Statics.Validate_GUID_String(value))
                {
                    _AutoConvertTo = value;
                }
            }
        }
        //
        // Name: InsertableObject
        //
        // Description (in the schema): A Boolean attribute that defines whether the class's default insertable state should be “true”
        //
        // Parameter Value: Optional.	
        private string _InsertableObject;
        /// <summary>
        /// Stores the original text, not a converted bool, so "true" or "1" is written back exactly
        /// as it was read.
        /// </summary>
        public string InsertableObject
        {
            get
            { // Optional.
                return _InsertableObject;
            }
            set
            { // Optional.
                if (value != null)
                { // Optional. Must be resolvable as a Boolean type.;
                    // Convert_To_Boolean returning null means the text could not be read as a
                    // Boolean, so the earlier value stays. If the conversion throws, the exception
                    // is swallowed and the earlier value also stays. In either case the caller
                    // sees a mismatch, not an exception.
                    try
                    { 
                        if (GeneralTypes.Statics.Convert_To_Boolean(value)==null) { return; }
                        _InsertableObject = value;
                    }
                    catch { }
                }
                else
                { 
                    _InsertableObject = null;
                }
            }
        }
        //
        // Name: ShortDisplayName
        //
        // Description (in the schema): A string attribute that provides a friendly name for the COM class
        // that can be used in cluttered UIs
        //              
        // Parameter Value: Optional. No whitespace. Only “ascii32 to 127” allowed.
        private string _ShortDisplayName;
        /// <summary>
        /// Unlike DisplayName, this value is not trimmed before validation, so leading or trailing
        /// spaces reach Validate_ShortDisplayName_String as they are.
        /// </summary>
        public string ShortDisplayName
        {
            get
            {
                return _ShortDisplayName;
            }
            set
            {
                if (value == null) { _ShortDisplayName = null; return; }
                if (GeneralTypes.Statics.Validate_ShortDisplayName_String(value))
                {
                    _ShortDisplayName = value;
                }
            }
        }
        //
        // Format: One element.
        //
        // Element Name: ImplementedCategories
        //
        public ImplementedCategories implementedCategories { get; set; } = null;
        //
        // Format: 0 or more. No Maximum.
        //
        // Element Name: Conversion
        //
        public List<Conversion> ConversionList { get; set; } = new List<Conversion>();
        //
        // Format: 0 or more. No Maximum.
        //
        // Element Name: DataFormats
        //
        public List<DataFormats> DataFormatsList { get; set; } = new List<DataFormats>();
        //
        // Format: 0 or more. No Maximum.
        //
        // Element Name: MiscStatus
        //
        public List<MiscStatus> MiscStatusList { get; set; } = new List<MiscStatus>();
        //
        // Format: 0 or 1 only.
        //
        // Element Name: Verbs
        //
        public List<Verbs> VerbsList { get; set; } = new List<Verbs>();
        //
        // Format: 0 or 1 only.
        //
        // Element Name: DefaultIcon
        //
        public List<DefaultIcon> DefaultIconList { get; set; } = new List<DefaultIcon>();
        //
        // Format: 0 or 1 only.
        //
        // Element Name: ToolboxBitmap32
        //
        public ToolboxBitmap32 toolboxBitmap32 { get; set; } = null;
        //
        // Format: 0 or 1 only.
        //
        // Element Name: TypeLib
        //
        public List<TypeLib> TypeLibList { get; set; } = new List<TypeLib>();
        // Constructors
        public NewClass(XmlNode node)
        { Clear();
            // A null node gives an empty instance. DeepClone uses this to get a blank target
            // before filling it in.
            if (node!= null)
            { ReadInXmlNodeData(node); }
        }
        //
        // Functions
        public void Clear()
        { IsBadEntry = false;
            // Each property is reset through its setter. The null branch always succeeds, so
            // validation cannot leave a stale value behind here.
            XmlCommentList.Clear();
            Id = null;
            DisplayName = null;
            ProgId = null;
            VersionIndependentProgId = null;
            AutoConvertTo = null;
            InsertableObject = null;
            ShortDisplayName = null;
            // The lists are replaced with new instances, not cleared. A list a caller took earlier
            // keeps its old items and is no longer attached to this object.
            implementedCategories = null;
            // IEnumerable Items
            ConversionList = new List<Conversion>();
            // IEnumerable Items
            DataFormatsList = new List<DataFormats>();
            // IEnumerable Items
            MiscStatusList = new List<MiscStatus>();
            // IEnumerable Items
            VerbsList = new List<Verbs>();
            // IEnumerable Items
            DefaultIconList = new List<DefaultIcon>();
            // ToolboxBitmap32 and ImplementedCategories are single objects, not lists, so null
            // means the element is absent.
            toolboxBitmap32 = null;
            // IEnumerable Items
            TypeLibList = new List<TypeLib>();
        }
        /// <summary>
        /// Copies every attribute and child element by going back through the setters and each
        /// child's own DeepClone. A value that was accepted once passes validation again. Calling
        /// Clone on a string returns the same immutable instance.
        /// </summary>
        public NewClass DeepClone()
        { NewClass NewInstance = new NewClass(null);
            // The backing fields are read and the public setters are written, so the copy goes
            // through the same validation as parsed input.
            if (_Id!= null) { NewInstance.Id = (string)_Id.Clone(); }
            if (_DisplayName!= null) { NewInstance.DisplayName = (string)_DisplayName.Clone(); }
            if (_ProgId!= null) { NewInstance.ProgId = (string)_ProgId.Clone(); }
            if (_VersionIndependentProgId!= null) { NewInstance.VersionIndependentProgId = (string)_VersionIndependentProgId.Clone(); }
            if (_AutoConvertTo!= null) { NewInstance.AutoConvertTo = (string)_AutoConvertTo.Clone(); }
            if (_InsertableObject!= null) { NewInstance.InsertableObject = (string)_InsertableObject.Clone(); }
            if (_ShortDisplayName!= null) { NewInstance.ShortDisplayName = (string)_ShortDisplayName.Clone(); }
            // Clone element list.
            if (implementedCategories!= null) { NewInstance.implementedCategories = implementedCategories.DeepClone(); }
            // IEnumerable Items
            foreach (Conversion Clone_Item in ConversionList)
            { NewInstance.ConversionList.Add(Clone_Item.DeepClone()); }
            // IEnumerable Items
            foreach (DataFormats Clone_Item in DataFormatsList)
            { NewInstance.DataFormatsList.Add(Clone_Item.DeepClone()); }
            // IEnumerable Items
            foreach (MiscStatus Clone_Item in MiscStatusList)
            { NewInstance.MiscStatusList.Add(Clone_Item.DeepClone()); }
            // IEnumerable Items
            foreach (DefaultIcon Clone_Item in DefaultIconList)
            { NewInstance.DefaultIconList.Add(Clone_Item.DeepClone()); }
            // IEnumerable Items
            foreach (Verbs Clone_Item in VerbsList)
            { NewInstance.VerbsList.Add(Clone_Item.DeepClone()); }
            // Clone element list.
            if (toolboxBitmap32!= null) { NewInstance.toolboxBitmap32 = toolboxBitmap32.DeepClone(); }
            // IEnumerable Items
            foreach (TypeLib Clone_Item in TypeLibList)
            { NewInstance.TypeLibList.Add(Clone_Item.DeepClone()); }
            //
            return NewInstance;
        }
        /// <summary>
        /// NodeName is chosen by the caller, so the same class can be written under different
        /// element names. Nothing here requires Id to be set, so an object that failed reading can
        /// still be written, just without that attribute.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            //
            NameSpace com4NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // When the com4 URI has not been registered yet, it is added under the "com4" prefix
            // and looked up again. The element creation that follows needs a non-null entry, so it
            // relies on AddToList making the URI findable.
            if (com4NameSpace == null)
            { NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                com4NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The element takes the prefix from the namespace entry's Key and the URI from its
            // Value. The attributes below are created without a namespace.
            XmlNode Element_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, com4NameSpace.Key, NodeName, com4NameSpace.Value);
            //
            // Id Attribute
            if (Id!= null)
            { XmlAttribute xa= WriteManifestDoc.CreateAttribute("Id");
                // Only non-null properties become attributes. A value that was rejected while
                // reading is therefore left out of the output entirely, not written as it was
                // read.
                xa.Value = Id;
                Element_Node.Attributes.Append(xa);
            }
            // DisplayName Attribute
            if (DisplayName!= null)
            { XmlAttribute xa = WriteManifestDoc.CreateAttribute("DisplayName");
                xa.Value = DisplayName;
                Element_Node.Attributes.Append(xa);
            }
            // ProgId Attribute
            if (ProgId!= null)
            { XmlAttribute xa = WriteManifestDoc.CreateAttribute("ProgId");
                xa.Value = ProgId;
                Element_Node.Attributes.Append(xa);
            }
            // VersionIndependentProgId Attribute
            if (VersionIndependentProgId!= null)
            { XmlAttribute xa = WriteManifestDoc.CreateAttribute("VersionIndependentProgId");
                xa.Value = VersionIndependentProgId;
                Element_Node.Attributes.Append(xa);
            }
            // AutoConvertTo Attribute
            if (AutoConvertTo!= null)
            { XmlAttribute xa = WriteManifestDoc.CreateAttribute("AutoConvertTo");
                xa.Value = AutoConvertTo;
                Element_Node.Attributes.Append(xa);
            }
            // InsertableObject Attribute
            if (InsertableObject!= null)
            { XmlAttribute xa = WriteManifestDoc.CreateAttribute("InsertableObject");
                xa.Value = InsertableObject;
                Element_Node.Attributes.Append(xa);
            }
            // ShortDisplayName Attribute
            if (ShortDisplayName!= null)
            { XmlAttribute xa = WriteManifestDoc.CreateAttribute("ShortDisplayName");
                xa.Value = ShortDisplayName;
                Element_Node.Attributes.Append(xa);
            }
            // Comments
            // String List
            if (XmlCommentList!=null)
            {
                // Comments go in before any child element, in the order they were collected.
                foreach (string xs in XmlCommentList)
                { 
                    XmlComment xc = WriteManifestDoc.CreateComment(xs);
                    Element_Node.AppendChild(xc);
                }
            }
            // Elements
            // NOT IEnumerable
            if (implementedCategories!= null) 
            { XmlNode xn = implementedCategories.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                // Child elements are written in a fixed order: ImplementedCategories, Conversion,
                // DataFormats, MiscStatus, Verbs, DefaultIcon, ToolboxBitmap32, TypeLib. This
                // order is independent of the order in the source node.
                Element_Node.AppendChild(xn);
            }
            // IEnumerable
            foreach (Conversion Item_Element in ConversionList)
            { XmlNode xn = Item_Element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Element_Node.AppendChild(xn);
            }
            // IEnumerable
            foreach (DataFormats Item_Element in DataFormatsList)
            { XmlNode xn = Item_Element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Element_Node.AppendChild(xn);
            }
            // IEnumerable
            foreach (MiscStatus Item_Element in MiscStatusList)
            { XmlNode xn = Item_Element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Element_Node.AppendChild(xn);
            }
            // IEnumerable
            foreach (Verbs Item_Element in VerbsList)
            { XmlNode xn = Item_Element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Element_Node.AppendChild(xn);
            }
            // IEnumerable
            foreach (DefaultIcon Item_Element in DefaultIconList)
            { XmlNode xn = Item_Element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Element_Node.AppendChild(xn);
            }
            // NOT IEnumerable
            if (toolboxBitmap32!= null) 
            { XmlNode xn = toolboxBitmap32.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ToolboxBitmap32");
                // ToolboxBitmap32 is given its element name explicitly, while the other children
                // supply their own names.
                Element_Node.AppendChild(xn);
            }
            // IEnumerable
            foreach (TypeLib Item_Element in TypeLibList)
            { XmlNode xn = Item_Element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Element_Node.AppendChild(xn);
            }
            //
            return Element_Node;
        }
        //
        //---------------------------------------------------------------
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Each attribute has its own try block, so an exception on one attribute marks the
            // entry bad and logs it, and the remaining attributes are still read.
            foreach (XmlAttribute xa in node.Attributes)
            {
                try
                {
                    // Matching uses the name after Trim_NS, while the log calls below pass the raw
                    // names.
                    switch (GeneralTypes.Statics.Trim_NS(xa.Name))
                    {
                        case "Id":
                            // The setter may ignore the value. If it does, xa.Value no longer
                            // equals Id. If Id is still null, Equals(null) simply returns false,
                            // so no exception is thrown and the mismatch is reported as a bad
                            // value.
                            Id = xa.Value;
                            if (!(xa.Value.Equals(Id))) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value); }
                            break;
                        case "DisplayName":
                            // Because DisplayName trims its input, padded text takes the bad-value
                            // branch here even though a trimmed value was stored.
                            DisplayName = xa.Value;
                            if (!(xa.Value.Equals(DisplayName))) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value); }
                            break;
                        case "ProgId":
                            ProgId = xa.Value;
                            if (!(xa.Value.Equals(ProgId))) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value); }
                            break;
                        case "VersionIndependentProgId":
                            VersionIndependentProgId = xa.Value;
                            if (!(xa.Value.Equals(VersionIndependentProgId))) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value); }
                            break;
                        case "AutoConvertTo":
                            AutoConvertTo = xa.Value;
                            if (!(xa.Value.Equals(AutoConvertTo))) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value); }
                            break;
                        case "InsertableObject":
                            // An InsertableObject value that Convert_To_Boolean cannot read leaves
                            // the property at null, and is reported as a bad value.
                            InsertableObject = xa.Value;
                            if (!(xa.Value.Equals(InsertableObject))) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value); }
                            break;
                        case "ShortDisplayName":
                            ShortDisplayName = xa.Value;
                            if (!(xa.Value.Equals(ShortDisplayName))) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xa.Name, xa.Value); }
                            break;
                        default:
                            // An attribute with an unknown name marks the whole class bad. An
                            // unknown child element, by contrast, is only logged.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xa.Name, xa.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while setting or comparing a value is logged against the
                    // parent element name and marks the entry bad.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Child nodes are read after all attributes, so the attributes are already set when
            // the children are built.
            foreach (XmlNode sub_node in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(sub_node.Name))
                    {
                        case "#comment":
                            // The comment text passes through FormatComment before it is stored,
                            // so the output may differ from the source comment.
                            XmlCommentList.Add(StaticClass.FormatComment(sub_node.InnerText));
                            break;
                        case "ImplementedCategories":
                            {
                                // Each child type reads its own node in its constructor. A child
                                // that reports IsBadEntry is thrown away and marks this class bad,
                                // and nothing more is logged at this level. A second valid
                                // ImplementedCategories replaces the first.
                                ImplementedCategories categories = new ImplementedCategories(sub_node);
                                if (categories.IsBadEntry)
                                { IsBadEntry = true; break; }
                                else
                                { implementedCategories=categories; }
                            }
                            break;
                        case "Conversion":
                            {
                                Conversion conversion = new Conversion(sub_node);
                                if (conversion.IsBadEntry) { IsBadEntry = true; break; }
                                else
                                { ConversionList.Add(conversion); }
                            }
                            break;
                        case "DataFormats":
                            {
                                DataFormats _DataFormats = new DataFormats(sub_node);
                                if (_DataFormats.IsBadEntry)
                                { IsBadEntry = true; break; }
                                else
                                { DataFormatsList.Add(_DataFormats); }
                            }
                            break;
                        case "MiscStatus":
                            {
                                MiscStatus miscStatus = new MiscStatus(sub_node);
                                if (miscStatus.IsBadEntry)
                                { IsBadEntry = true; break; }
                                else
                                { MiscStatusList.Add(miscStatus); }
                            }
                            break;
                        case "DefaultIcon":
                            {
                                DefaultIcon deficns = new DefaultIcon(sub_node);
                                if (deficns.IsBadEntry)
                                { IsBadEntry = true; break; }
                                else
                                { DefaultIconList.Add(deficns); }
                            }
                            break;
                        case "ToolboxBitmap32":
                            {
                                // As with ImplementedCategories, the last valid ToolboxBitmap32
                                // wins, and earlier ones are dropped without notice.
                                ToolboxBitmap32 newToolboxBitmap = new ToolboxBitmap32(sub_node);
                                if (newToolboxBitmap.IsBadEntry)
                                { IsBadEntry = true; break; }
                                else { toolboxBitmap32 = newToolboxBitmap; }
                            }
                            break;
                        case "TypeLib":
                            {
                                TypeLib typeLib = new TypeLib(sub_node);
                                if (typeLib.IsBadEntry)
                                { IsBadEntry= true; break; }
                                else { TypeLibList.Add(typeLib); }
                            }
                            break;
                        case "Verbs":
                            {
                                // Every valid Verbs element is added, so repeated Verbs,
                                // DefaultIcon or TypeLib elements all end up in their lists and
                                // are all written back by CreateNode.
                                Verbs vrbs = new Verbs(sub_node);
                                if (vrbs.IsBadEntry)
                                { IsBadEntry = true; break; }
                                else { VerbsList.Add(vrbs); }
                            }
                            break;
                        // Children with unknown names land here and are logged as unknown.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, sub_node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            // Runs once, after every attribute and child has been read. An invalid Id is therefore
            // logged twice: first as a bad value, then here as a missing requirement.
            if (!(VerifyRequirements()))
            { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }
        //
        private bool VerifyRequirements()
        {
            // Required
            if (Id == null)
            { return false; }
            // Id is the only required value. For example, an element with ProgId="Excel.Sheet.12"
            // but no Id fails this check and is marked bad.
            return true;
        }
    }
}
