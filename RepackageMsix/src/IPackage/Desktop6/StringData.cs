/*
 * Maps desktop6 manifest elements between XmlNode trees and plain objects: StringData with its
 * DataItem children, BinaryData, LevelData, KeywordAnyData, KeywordAllData, TriggerEvents,
 * UninstallActions and UninstallAction. Each constructor calls Clear and then, for a non-null
 * node, ReadInXmlNodeData. That method walks attributes and children, logs every unknown name,
 * rejected value or caught exception through the RepackageMsix event-log helpers, and sets
 * IsBadEntry instead of throwing. Container classes build one child object per matching element
 * and keep it only when that child is not bad and the count cap is not reached. Every class except
 * DataItem has a CreateNode that writes the object back as an element, registering the desktop6
 * prefix for DeclareNameSpace.uri in the shared NameSpaces when it is missing. DeepClone builds a
 * fresh object through the null-node constructor and copies the data values, but not
 * XmlCommentList or IsBadEntry.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.IPackage.Desktop6
{

    /// <summary>
    /// Holds the DataItem children of one StringData element; the element accepts no attributes,
    /// and its only accepted children are comments and DataItem elements.
    /// </summary>
    public class StringData
    {
        /// <summary>
        /// Set to true by ReadInXmlNodeData whenever an attribute, a child, an overflow or a caught
        /// exception is rejected; only Clear sets it back to false.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// Each stored entry is a comment's text after it has passed through FormatComment.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();  // can have multiple instances
        /// <summary>
        /// Receives only DataItems whose own IsBadEntry was false, and holds at most 10000 of them.
        /// </summary>
        public List<DataItem> DataItems { get; set; } = new List<DataItem>();  // can have multiple instances   0..*

        /// <summary>
        /// A null node gives an empty object, which is how DeepClone gets a blank instance without
        /// reading any XML.
        /// </summary>
        public StringData(System.Xml.XmlNode node)
        {
            // Clear runs before reading, so a null node leaves exactly the state that Clear
            // produces.
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }
        /// <summary>
        /// Empties the existing list objects rather than replacing them, so any reference to these
        /// lists held elsewhere also sees them emptied.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            DataItems.Clear();
        }

        /// <summary>
        /// Only DataItems are carried over, each through its own DeepClone; the copy starts with no
        /// comments and IsBadEntry false.
        /// </summary>
        public StringData DeepClone()
        {
            StringData tmp = new StringData(null);
            foreach (DataItem item in DataItems)
                tmp.DataItems.Add(item.DeepClone());
            return tmp;
        }

        /// <summary>
        /// Builds a StringData element with one DataItem child per stored item, each carrying its
        /// Value as element text.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The namespace entry is found by URI; nsd.Key is then passed as the prefix and
            // nsd.Value as the namespace URI of each created element.
            NameSpace nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsd == null)
            {
                // Registering changes the shared NameSpaceDefinitions, so later CreateNode calls
                // given the same object find the entry on the first lookup.
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // XmlDocument.CreateNode only creates the element; it stays detached until the caller
            // appends the returned node somewhere.
            System.Xml.XmlNode StringDataNode = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, nsd.Key, "StringData", nsd.Value);
            foreach (DataItem item in DataItems)
            {
                // Each DataItem child is created with the same prefix and namespace as its
                // StringData parent.
                System.Xml.XmlNode DataItemNode = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, nsd.Key, "DataItem", nsd.Value);
                // Value is plain text and is written as the element's text, even when it was read
                // from the Value attribute.
                DataItemNode.InnerText = item.Value;
                StringDataNode.AppendChild(DataItemNode);
            }
            return StringDataNode;
        }

        /// <summary>
        /// Reads attributes first, then children, then runs the requirement check; each attribute
        /// and each child has its own try block, so one failure is logged and the walk goes on with
        /// the next node.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            // StringData defines no attributes, so every attribute present is reported as unknown
            // and marks the entry bad.
            foreach (System.Xml.XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    string Attrib_Name = GeneralTypes.Statics.Trim_NS(attrib.Name);
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Children are matched by the name returned by Trim_NS; XML comment nodes carry the
            // node name #comment.
            foreach (System.Xml.XmlNode child in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(child.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                            break;

                        case "DataItem":
                            // The DataItem reads its whole subtree in its own constructor; only
                            // its resulting IsBadEntry flag is checked here.
                            DataItem dif = new DataItem(child);
                            if (dif.IsBadEntry)
                            {
                                // A bad DataItem is logged with its inner XML and not stored, so
                                // it is absent when this object is written back or cloned.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                            }
                            else
                            {
                                // Caps the list at 10000: when 10000 items are already stored, the
                                // 10001st good DataItem is logged as too many and dropped, and so
                                // is every later one.
                                if (DataItems.Count < 10000)
                                    DataItems.Add(dif);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", child.Name);
                                }
                            }
                            break;

                        default:
                            // Any other child name is reported as an unknown element and marks the
                            // whole StringData bad.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Runs after every child has been read; VerifyRequirements here always returns true,
            // so zero DataItems is accepted.
            if (VerifyRequirements() == false)
            {   //Missing Requirements.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }
        private bool VerifyRequirements()
        {
            // 0..* can have multiple instances
            return true;
        }
    }





    /// <summary>
    /// One DataItem whose Value comes from a Value attribute or, failing that, from the element's
    /// text; a missing Value makes the entry bad.
    /// </summary>
    public class DataItem
    {
        /// <summary>
        /// Set when the Value attribute is rejected, an unknown attribute appears, an exception is
        /// caught or no Value was found; StringData drops the item when this is true.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// ReadInXmlNodeData adds nothing to this list, because it does not walk the element's
        /// child nodes one by one.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();  // can have multiple instances

        /// <summary>
        /// Backing field for Value; it stays null until some string passes the setter.
        /// </summary>
        private string _Value;
        public string Value
        {               // 0..1 Shall have
            get { return _Value; }
            set
            {
                // Null is always accepted so that Clear can reset the field; any other string is
                // stored only when Validate_NonEmpty_String accepts it, and a rejected string
                // leaves the previous value in place.
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _Value = value;
            }
        }
        /// <summary>
        /// A null node yields an empty item, which DeepClone uses as its starting point.
        /// </summary>
        public DataItem(System.Xml.XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            // Goes through the setter, which always accepts null.
            Value = null;
        }

        /// <summary>
        /// Copies only Value, passing it through the validating setter again; string.Clone returns
        /// the same instance, so the copy shares the immutable string.
        /// </summary>
        public DataItem DeepClone()
        {
            DataItem tmp = new DataItem(null);
            if (_Value != null) tmp.Value = (string)_Value.Clone();
            return tmp;
        }

        /// <summary>
        /// Takes Value from the attribute if it is accepted, otherwise from the element text, and
        /// then checks that some Value ended up stored.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    // The attribute name is matched exactly, without Trim_NS, so a prefixed
                    // attribute such as x:Value goes to the unknown branch.
                    switch (attrib.Name)
                    {
                        case "Value":
                            Value = attrib.Value;
                            // XML allows one Value attribute per element, so Value was null before
                            // this assignment; if the setter refused the string, Value is still
                            // null and Equals returns false.
                            if (attrib.Value.Equals(Value) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Example: <DataItem>abc</DataItem> has no Value attribute, so Value is still null
            // here and the text abc is taken below.
            if (Value == null)
            {
                // An element with no child nodes at all, such as <DataItem/>, skips the fallback
                // and leaves Value null.
                if (node.ChildNodes != null)
                    if (node.ChildNodes.Count > 0)
                    {
                        // The Value attribute takes precedence; the element text is used only when
                        // no accepted attribute value was stored, so a rejected attribute still
                        // falls back to the element content. InnerText decodes entities, so the
                        // value is plain text like an attribute value.
                        Value = node.InnerText;
                        // Equality fails only when the setter rejected the element text and Value
                        // stayed null, which then also trips the requirement check below.
                        if (node.InnerText.Equals(Value) == false)
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, "Value", node.InnerXml);
                        }
                    }
            }

            // Runs last so it sees the final Value from either source; a rejected attribute with
            // no usable text logs Missing Requirements on top of the BadValue entry logged above.
            if (VerifyRequirements() == false)
            {   //Missing Requirements.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }
        /// <summary>
        /// Value is required: the item is bad when neither the attribute nor the element text
        /// supplied an accepted value.
        /// </summary>
        private bool VerifyRequirements()
        {

            // 0..1 Shall have
            if (Value == null) return false;

            return true;
        }
    }




    /*
  <!--18362-->
<xs:element name="BinaryData" type="BinaryDataType" />
<xs:complexType name="BinaryDataType">
  <xs:simpleContent>
    <xs:extension base="xs:base64Binary">
      <xs:attribute name="File" type="ValidRelativeFileNameType" use='optional' />
    </xs:extension>
  </xs:simpleContent>
</xs:complexType>

Manual
<BinaryData File="DataFile1.txt">DVtbhfhCtfhjfghry</BinaryData>  <!-- Example-->

   */
    public class BinaryData
    {
        /// <summary>
        /// Set by an unknown attribute or child element, a rejected File or a caught exception;
        /// VerifyRequirements here cannot set it because it always returns true.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// Filled with formatted comment texts in document order.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();  // can have multiple instances

        /// <summary>
        /// Stays null when File is absent or rejected, and CreateNode then omits the attribute.
        /// </summary>
        private string _File;
        public string File
        {               // 0..1 can have
            get { return _File; }
            set
            {
                // Null always passes; any other string must pass Validate_FileName_String, and a
                // rejected one leaves the old value.
                if (value == null || GeneralTypes.Statics.Validate_FileName_String(value))
                    _File = value;
            }
        }

        // The base64 text content of the element.
        public string Value { get; set; }

        /// <summary>
        /// A null node gives an empty BinaryData with File and Value both null.
        /// </summary>
        public BinaryData(System.Xml.XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            // File goes through its setter, which accepts null; Value has no check of its own.
            File = null;
            Value = null;
        }

        /// <summary>
        /// Copies File through its validating setter and Value by reference, which is enough for an
        /// immutable string; comments and IsBadEntry are not carried over.
        /// </summary>
        public BinaryData DeepClone()
        {
            BinaryData tmp = new BinaryData(null);
            if (_File != null) tmp.File = (string)_File.Clone();
            tmp.Value = Value;
            return tmp;
        }

        /// <summary>
        /// Writes File as an attribute when it is set and Value as the element text when it is set,
        /// under the desktop6 prefix resolved as in the other writers.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsd == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            System.Xml.XmlNode BinaryDataNode = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, nsd.Key, "BinaryData", nsd.Value);
            if (File != null)
            {
                // CreateAttribute with a single name creates an attribute with no namespace, so it
                // is written as plain File and not as desktop6:File.
                System.Xml.XmlAttribute Att_File = WriteManifestDoc.CreateAttribute("File");
                Att_File.Value = File;
                BinaryDataNode.Attributes.Append(Att_File);
            }
            if (Value != null)
                BinaryDataNode.InnerText = Value;
            return BinaryDataNode;
        }


        /// <summary>
        /// Reads File from the attributes and the base64 text from #text children; the text is
        /// stored as read and is not decoded or checked as base64 here.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    // Exact-name match without Trim_NS, so a prefixed File attribute is reported
                    // as unknown.
                    switch (attrib.Name)
                    {
                        case "File":
                            File = attrib.Value;
                            // Equals fails only when the setter rejected the file name and File
                            // kept its earlier null.
                            if (attrib.Value.Equals(File) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (System.Xml.XmlNode child in node.ChildNodes)
            {
                try
                {
                    // Comments and the text content are allowed as children; any element child
                    // is reported as unknown and marks the entry bad.
                    switch (GeneralTypes.Statics.Trim_NS(child.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                            break;

                        case "#text":
                            // Each #text child replaces the previous Value, so with text split by
                            // a comment, as in AAAA<!--x-->BBBB, Value ends up as BBBB.
                            Value = child.InnerText;
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // VerifyRequirements always returns true for BinaryData, so this branch does not log
            // anything.
            if (VerifyRequirements() == false)
            {   //Missing Requirements.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }
        private bool VerifyRequirements()
        {
            // File is optional in the schema, so nothing is required here.
            return true;
        }
    }



    /// <summary>
    /// Holds one Value taken from the Value attribute or, when that attribute is absent, from the
    /// element text; a missing Value marks the entry bad.
    /// </summary>
    public class LevelData
    {
        /// <summary>
        /// Set by an unknown attribute, a caught exception, a failed value check or a missing
        /// Value.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();  // can have multiple instances



        /// <summary>
        /// Backing field for Value; null means no value was found.
        /// </summary>
        private string _Value;
        public string Value
        {               // 0..1 Shall have
            get { return _Value; }
            // Unlike DataItem, the setter stores any string, an empty one included, without
            // validation.
            set { _Value = value; }
        }

        /// <summary>
        /// A null node gives an empty LevelData with Value null.
        /// </summary>
        public LevelData(System.Xml.XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Value = null;
        }
        /// <summary>
        /// Copies only Value; the new object starts with no comments and IsBadEntry false.
        /// </summary>
        public LevelData DeepClone()
        {
            LevelData tmp = new LevelData(null);
            if (_Value != null) tmp.Value = (string)_Value.Clone();
            return tmp;
        }

        /// <summary>
        /// Writes a LevelData element carrying Value as an attribute when Value is set, and no
        /// attribute otherwise.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsd == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            System.Xml.XmlNode LevelDataNode = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, nsd.Key, "LevelData", nsd.Value);
            // Value is written back as an attribute even when it was read from the element's text.
            if (Value != null)
            {
                // Created without a namespace, so the output attribute is plain Value.
                System.Xml.XmlAttribute Att_Value = WriteManifestDoc.CreateAttribute("Value");
                Att_Value.Value = Value;
                LevelDataNode.Attributes.Append(Att_Value);
            }
            return LevelDataNode;
        }
        /// <summary>
        /// Reads the attribute first, falls back to the element text, and runs the requirement
        /// check last.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    // Attribute names are matched exactly, without Trim_NS.
                    switch (attrib.Name)
                    {
                        case "Value":
                            // Because the setter accepts every string, Value="" stores an empty
                            // string that counts as present: the text fallback is skipped and the
                            // requirement check passes.
                            Value = attrib.Value;
                            // Required
                            if (attrib.Value.Equals(Value) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Falls back to the element text only when no Value attribute was present.
            if (Value == null)
            {
                // Example: <LevelData>3</LevelData> has no attributes, so the InnerText 3 becomes
                // Value and is later written back as Value="3".
                if (node.ChildNodes != null)
                    if (node.ChildNodes.Count > 0)
                    {
                        Value = node.InnerText;
                        if (node.InnerText.Equals(Value) == false)
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, "Value", node.InnerXml);
                        }
                    }
            }

            // Fails when neither a Value attribute nor any child node supplied a value, as with
            // <LevelData/>, which logs Missing Requirements and marks the entry bad.
            if (VerifyRequirements() == false)
            {   //Missing Requirements.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }
        private bool VerifyRequirements()
        {

            // 0..1 Shall have
            if (Value == null) return false;

            return true;
        }

    }



    /// <summary>
    /// Same single-Value shape and reading order as LevelData, written back as a KeywordAnyData
    /// element.
    /// </summary>
    public class KeywordAnyData
    {
        /// <summary>
        /// Set by an unknown attribute, a caught exception, a failed value check or a missing
        /// Value.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();  // can have multiple instances


        private string _Value;
        public string Value
        {               // 0..1 Shall have
            get { return _Value; }
            // No validation in the setter; every string, empty included, is stored as given.
            set { _Value = value; }
        }
        /// <summary>
        /// A null node gives an empty KeywordAnyData with Value null.
        /// </summary>
        public KeywordAnyData(System.Xml.XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Value = null;
        }
        /// <summary>
        /// Copies only Value; comments and IsBadEntry are not carried over.
        /// </summary>
        public KeywordAnyData DeepClone()
        {
            KeywordAnyData tmp = new KeywordAnyData(null);
            if (_Value != null) tmp.Value = (string)_Value.Clone();
            return tmp;
        }

        /// <summary>
        /// Resolves the desktop6 entry as the other writers do, registering it when absent, then
        /// emits the element with an optional Value attribute.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsd == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            System.Xml.XmlNode KeywordAnyDataNode = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, nsd.Key, "KeywordAnyData", nsd.Value);
            // A value read from the element's text is written back as a Value attribute, so the
            // output shape can differ from the input.
            if (Value != null)
            {
                System.Xml.XmlAttribute Att_Value = WriteManifestDoc.CreateAttribute("Value");
                Att_Value.Value = Value;
                KeywordAnyDataNode.Attributes.Append(Att_Value);
            }
            return KeywordAnyDataNode;
        }
        /// <summary>
        /// Attribute first, element text second, requirement check last, each attribute read in its
        /// own try block.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    // Exact-name match, so a prefixed attribute such as x:Value is reported as
                    // unknown.
                    switch (attrib.Name)
                    {
                        case "Value":
                            // An empty Value attribute is stored as an empty string, which blocks
                            // the text fallback and satisfies the requirement check.
                            Value = attrib.Value;
                            // Required
                            if (attrib.Value.Equals(Value) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Value from the attribute wins; the element text is used only when the attribute is
            // absent.
            if (Value == null)
            {
                // Example: <KeywordAnyData>word</KeywordAnyData> yields Value word, which
                // CreateNode later writes as Value="word".
                if (node.ChildNodes != null)
                    if (node.ChildNodes.Count > 0)
                    {
                        Value = node.InnerText;
                        if (node.InnerText.Equals(Value) == false)
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, "Value", node.InnerXml);
                        }
                    }
            }

            // Logs Missing Requirements only when Value is still null after both sources, as for
            // <KeywordAnyData/>.
            if (VerifyRequirements() == false)
            {   //Missing Requirements.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }
        private bool VerifyRequirements()
        {

            // 0..1 Shall have
            if (Value == null) return false;

            return true;
        }

    }




    /// <summary>
    /// Same single-Value shape and reading order as LevelData and KeywordAnyData, written back as a
    /// KeywordAllData element.
    /// </summary>
    public class KeywordAllData
    {
        /// <summary>
        /// Set by an unknown attribute, a caught exception, a failed value check or a missing
        /// Value.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();  // can have multiple instances

        private string _Value;
        public string Value
        {               // 0..1 Shall have
            get { return _Value; }
            // Stores any string as given; no validation is applied.
            set { _Value = value; }
        }
        /// <summary>
        /// A null node gives an empty KeywordAllData with Value null.
        /// </summary>
        public KeywordAllData(System.Xml.XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Value = null;
        }
        /// <summary>
        /// Copies only Value; the copy has no comments and IsBadEntry false.
        /// </summary>
        public KeywordAllData DeepClone()
        {
            KeywordAllData tmp = new KeywordAllData(null);
            if (_Value != null) tmp.Value = (string)_Value.Clone();
            return tmp;
        }

        /// <summary>
        /// Emits a KeywordAllData element under the resolved desktop6 prefix, registering the
        /// namespace on first use.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsd == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            System.Xml.XmlNode KeywordAllDataNode = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, nsd.Key, "KeywordAllData", nsd.Value);
            // A value taken from the element's text is emitted as the Value attribute.
            if (Value != null)
            {
                System.Xml.XmlAttribute Att_Value = WriteManifestDoc.CreateAttribute("Value");
                Att_Value.Value = Value;
                KeywordAllDataNode.Attributes.Append(Att_Value);
            }
            return KeywordAllDataNode;
        }

        /// <summary>
        /// Reads the Value attribute, then falls back to the element text, then checks that a Value
        /// exists.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    // Attribute names are compared exactly, so only an unprefixed Value is
                    // recognised.
                    switch (attrib.Name)
                    {
                        case "Value":
                            // Value="" is kept as an empty string, which counts as present for
                            // both the fallback test and VerifyRequirements.
                            Value = attrib.Value;
                            // Required
                            if (attrib.Value.Equals(Value) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Value from the attribute wins; the element text is used only when the attribute is
            // absent.
            if (Value == null)
            {
                if (node.ChildNodes != null)
                    if (node.ChildNodes.Count > 0)
                    {
                        // Example: <KeywordAllData>a b</KeywordAllData> yields Value "a b".
                        Value = node.InnerText;
                        if (node.InnerText.Equals(Value) == false)
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, "Value", node.InnerXml);
                        }
                    }
            }

            // Fails only for an element with neither a Value attribute nor child nodes, which is
            // then logged and marked bad.
            if (VerifyRequirements() == false)
            {   //Missing Requirements.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {

            // 0..1 Shall have
            if (Value == null) return false;

            return true;
        }

    }



    /*
      <!--18362-->
    <xs:element name="TriggerEvents" type="TriggerEventsType" />
    <xs:complexType name="TriggerEventsType">
      <xs:sequence>
        <xs:element name="TriggerCustom" type="TriggerCustomType" minOccurs="0" maxOccurs="unbounded" />
      </xs:sequence>
    </xs:complexType>

    Manual
    	  <desktop6:TriggerEvents>
    		  <desktop6:!--18362-->
    		  <desktop6:TriggerCustom>
    		    <desktop6:!--18362-->
    		    <desktop6:TriggerEvent Type="RuntimeBroker" />
    			  <desktop6:ActivableOperation>
    				<desktop6:ServiceId>{B1AEBACF-8E83-4025-9A6A-F2B96851D38D}</desktop6:ServiceId>
    				<desktop6:ActivationInfo>SampleRefInfo</desktop6:ActivationInfo>
    			  </desktop6:ActivableOperation>
    		  </desktop6:TriggerCustom>
    		</desktop6:TriggerEvents>
       */
    public class TriggerEvents
    {
        /// <summary>
        /// Set when an attribute, an unknown child, a bad TriggerCustom, an overflow or a caught
        /// exception is met.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// Comment texts are kept here and written after all TriggerCustom children by CreateNode,
        /// so their position relative to those children is not preserved.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();  // can have multiple instances
        /// <summary>
        /// Holds only TriggerCustom objects whose own IsBadEntry was false, at most 10000 of them.
        /// </summary>
        public List<TriggerCustom> TriggerCustomList { get; set; } = new List<TriggerCustom>();  // 18362 0..*

        /// <summary>
        /// A null node gives an empty TriggerEvents with no children or comments.
        /// </summary>
        public TriggerEvents(System.Xml.XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            TriggerCustomList.Clear();
        }

        /// <summary>
        /// Each TriggerCustom is copied through its own DeepClone; comments and IsBadEntry are not
        /// carried over.
        /// </summary>
        public TriggerEvents DeepClone()
        {
            TriggerEvents tmp = new TriggerEvents(null);
            foreach (TriggerCustom item in TriggerCustomList)
                tmp.TriggerCustomList.Add(item.DeepClone());
            return tmp;
        }

        /// <summary>
        /// Writes a TriggerEvents element, asks each TriggerCustom for its node with the same
        /// document and NameSpaceDefinitions, and then appends the stored comments.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsd == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            System.Xml.XmlNode TriggerEventsNode = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, nsd.Key, "TriggerEvents", nsd.Value);
            // The list property has a public setter, so a caller may have replaced it with null;
            // the check skips the loop in that case.
            if (TriggerCustomList != null)
            {
                foreach (TriggerCustom item in TriggerCustomList)
                {
                    System.Xml.XmlNode TriggerCustomNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    TriggerEventsNode.AppendChild(TriggerCustomNode);
                }
            }
            // Comments go after every TriggerCustom child, so a comment that preceded a child in
            // the input ends up after it.
            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    System.Xml.XmlComment Comment = WriteManifestDoc.CreateComment(item);
                    TriggerEventsNode.AppendChild(Comment);
                }
            }
            return TriggerEventsNode;
        }


        /// <summary>
        /// Same reading pattern as StringData: attributes, then children, then the requirement
        /// check, each node in its own try block.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    // TriggerEvents defines no attributes, so every attribute is reported as
                    // unknown and marks the entry bad.
                    string Attrib_Name = attrib.Name;
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (System.Xml.XmlNode child in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(child.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                            break;

                        case "TriggerCustom":
                            // TriggerCustom reads its own subtree in its constructor; only the
                            // resulting IsBadEntry flag is checked here.
                            TriggerCustom tcn = new TriggerCustom(child);
                            if (tcn.IsBadEntry)
                            {
                                // A bad TriggerCustom is logged with its inner XML and not stored,
                                // so it is missing when this object is written back.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                            }
                            else
                            {
                                // With 10000 already stored, the next good TriggerCustom is
                                // dropped; unlike StringData, the overflow is logged through the
                                // BadValue helper with the text Too many entries.
                                if (TriggerCustomList.Count < 10000) // 0..* can have multiple instances
                                    TriggerCustomList.Add(tcn);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, "Too many entries.");
                                }
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // VerifyRequirements here always returns true, so an empty TriggerEvents element is
            // accepted.
            if (VerifyRequirements() == false)
            {   //Missing Requirements.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }
        private bool VerifyRequirements()
        {
            // 0..* can have multiple instances
            return true;
        }
    }



    /*
      <!--17763-->
    <xs:element name="UninstallActions" type="UninstallActionsType"/>
    <xs:complexType name="UninstallActionsType">
      <xs:sequence>
        <xs:element name="UninstallAction" type="UninstallActionType" minOccurs="0" maxOccurs="unbounded"/>
      </xs:sequence>
    </xs:complexType>

    Manual
        <desktop6:UninstallActions>
        <!--17763-->
        <desktop6:UninstallAction File="tfdfvhggh6ghky" Name="uxtrtg6gg" Arguments="uyhgftdft6" />
      </desktop6:UninstallActions>
     */

    public class UninstallActions
    {
        /// <summary>
        /// Set when an attribute, an unknown child, a bad UninstallAction, an overflow or a caught
        /// exception is met.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// Written back after all UninstallAction children by CreateNode.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();  // can have multiple instances
        /// <summary>
        /// Holds only UninstallAction objects that parsed without problems, capped at 100.
        /// </summary>
        public List<UninstallAction> UninstallActionsList { get; set; } = new List<UninstallAction>();  // 17763 0..*  (0..100)


        /// <summary>
        /// A null node gives an empty UninstallActions with no children or comments.
        /// </summary>
        public UninstallActions(System.Xml.XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            UninstallActionsList.Clear();
        }
        /// <summary>
        /// Each UninstallAction is copied through its own DeepClone; comments are not carried over.
        /// </summary>
        public UninstallActions DeepClone()
        {
            UninstallActions tmp = new UninstallActions(null);
            foreach (UninstallAction item in UninstallActionsList)
                tmp.UninstallActionsList.Add(item.DeepClone());
            return tmp;
        }

        /// <summary>
        /// Writes an UninstallActions element, appends each UninstallAction's own node and then the
        /// stored comments.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsd == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            System.Xml.XmlNode UninstallActionsNode = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, nsd.Key, "UninstallActions", nsd.Value);
            // Guards against a caller having set the public list property to null.
            if (UninstallActionsList != null)
            {
                foreach (UninstallAction item in UninstallActionsList)
                {
                    System.Xml.XmlNode UninstallActionNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    UninstallActionsNode.AppendChild(UninstallActionNode);
                }
            }
            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    System.Xml.XmlComment Comment = WriteManifestDoc.CreateComment(item);
                    UninstallActionsNode.AppendChild(Comment);
                }
            }
            return UninstallActionsNode;
        }


        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    // The switch has only a default branch, so every attribute is reported as
                    // unknown and marks the entry bad.
                    switch (attrib.Name)
                    {
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (System.Xml.XmlNode child in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(child.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                            break;

                        case "UninstallAction":
                            // The UninstallAction constructor validates File, Name and Arguments;
                            // a missing File or Name makes it bad.
                            UninstallAction uan = new UninstallAction(child);
                            if (uan.IsBadEntry)
                            {
                                // A bad UninstallAction is logged with its inner XML and not
                                // stored.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                            }
                            else
                            {
                                // Count() is the LINQ extension from System.Linq, which on a List
                                // gives the same number as Count; with 100 stored, the 101st good
                                // UninstallAction is logged as too many and dropped.
                                if (UninstallActionsList.Count() < 100) // 0..* can have multiple instances (0..100)
                                    UninstallActionsList.Add(uan);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", child.Name);
                                }
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // VerifyRequirements here always returns true, so zero UninstallAction children are
            // accepted.
            if (VerifyRequirements() == false)
            {   //Missing Requirements.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }
        private bool VerifyRequirements()
        {
            // 0..* can have multiple instances
            return true;
        }
    }




    /*
      <!--17763-->
    <xs:element name="UninstallAction" type="UninstallActionType" />
    <xs:complexType name="UninstallActionType">
      <xs:attribute name="File" type="ValidRelativeFileNameType" use="required" />
      <xs:attribute name="Name" type="xs:string" use="required" />
      <xs:attribute name="Arguments" type="xs:string" use="optional" />
    </xs:complexType>

    Manual
    <desktop6:UninstallAction File="tfdfvhggh6ghky" Name="uxtrtg6gg" Arguments="uyhgftdft6" />
    */
    public class UninstallAction
    {
        /// <summary>
        /// Set by a rejected or unknown attribute, any non-comment child, a caught exception, or a
        /// missing File or Name.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// Collected from comment children and written back after the attributes by CreateNode.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();  // can have multiple instances


        /// <summary>
        /// Required by VerifyRequirements; stays null when absent or rejected by
        /// Validate_FileName_String.
        /// </summary>
        private string _File;
        public string File
        {               // 0..1 Shall have
            get { return _File; }
            set
            {
                // Null always passes; a rejected file name leaves the previous value in place.
                if (value == null || GeneralTypes.Statics.Validate_FileName_String(value))
                    _File = value;
            }
        }
        /// <summary>
        /// Required by VerifyRequirements; a rejected string leaves the field null.
        /// </summary>
        private string _Name;
        public string Name
        {               // 0..1 Shall have
            get { return _Name; }
            set
            {
                // Validate_NonEmpty_String decides whether a non-null Name is stored.
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _Name = value;
            }
        }
        /// <summary>
        /// Optional; CreateNode omits the attribute while it is null.
        /// </summary>
        private string _Arguments;
        public string Arguments
        {               // 0..1 can have
            get { return _Arguments; }
            set
            {
                // Uses the same non-null check as Name; a rejected value leaves the previous one.
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _Arguments = value;
            }
        }

        /// <summary>
        /// A null node gives an empty UninstallAction with all three attributes null.
        /// </summary>
        public UninstallAction(System.Xml.XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            File = null;
            Name = null;
            Arguments = null;
        }

        /// <summary>
        /// Each string goes back through its validating setter; comments and IsBadEntry are not
        /// copied.
        /// </summary>
        public UninstallAction DeepClone()
        {
            UninstallAction tmp = new UninstallAction(null);
            if (_File != null) tmp.File = (string)_File.Clone();
            if (_Name != null) tmp.Name = (string)_Name.Clone();
            if (_Arguments != null) tmp.Arguments = (string)_Arguments.Clone();
            return tmp;
        }
        /// <summary>
        /// Appends attributes in the order File, Name, Arguments, each only when non-null and each
        /// without a namespace, followed by the stored comments as child nodes.
        /// </summary>
        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsd == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                nsd = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            System.Xml.XmlNode UninstallActionNode = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, nsd.Key, "UninstallAction", nsd.Value);
            if (File != null)
            {
                System.Xml.XmlAttribute Att_File = WriteManifestDoc.CreateAttribute("File");
                Att_File.Value = File;
                UninstallActionNode.Attributes.Append(Att_File);
            }
            if (Name != null)
            {
                System.Xml.XmlAttribute Att_Name = WriteManifestDoc.CreateAttribute("Name");
                Att_Name.Value = Name;
                UninstallActionNode.Attributes.Append(Att_Name);
            }
            if (Arguments != null)
            {
                System.Xml.XmlAttribute Att_Arguments = WriteManifestDoc.CreateAttribute("Arguments");
                Att_Arguments.Value = Arguments;
                UninstallActionNode.Attributes.Append(Att_Arguments);
            }
            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    System.Xml.XmlComment Comment = WriteManifestDoc.CreateComment(item);
                    UninstallActionNode.AppendChild(Comment);
                }
            }
            return UninstallActionNode;
        }


        /// <summary>
        /// The only reader in this file whose attribute switch matches names after Trim_NS;
        /// children may only be comments.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attrib.Name))
                    {


                        case "File":
                            File = attrib.Value;
                            // Equals fails when the setter kept the earlier null because the file
                            // name was rejected.
                            if (attrib.Value.Equals(File) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        case "Name":
                            Name = attrib.Value;
                            // Same rejection test as File: a refused string leaves Name null, so
                            // the comparison fails.
                            if (attrib.Value.Equals(Name) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        case "Arguments":
                            Arguments = attrib.Value;
                            // Arguments is optional, but a rejected value is still logged and
                            // marks the entry bad.
                            if (attrib.Value.Equals(Arguments) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Only comments are accepted as children; text or element children are reported as
            // unknown.
            foreach (System.Xml.XmlNode child in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(child.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Example: File="u.exe" with no Name attribute leaves Name null, so the check fails
            // and Missing Requirements is logged; UninstallActions then drops the item.
            if (VerifyRequirements() == false)
            {   //Missing Requirements.
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }
        private bool VerifyRequirements()
        {
            // Arguments is optional and is not checked here.
            if (File == null || Name == null) return false;
            return true;
        }
    }



}
