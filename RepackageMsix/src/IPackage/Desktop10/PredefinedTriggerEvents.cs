/*
 * Holds one PredefinedTriggerEvents manifest element in memory, read from an XmlNode and written
 * back out. The constructor calls Clear and then ReadInXmlNodeData, which passes each attribute
 * through a validating property setter and builds a Desktop6 child object for each StringData,
 * BinaryData, LevelData, KeywordAnyData or KeywordAllData element. A rejected value, an unknown
 * attribute or element, a bad child or an exception sets IsBadEntry and logs an event.
 * VerifyRequirements then checks that Action, Subtype and TriggerType are all present. DeepClone
 * copies the attributes and child lists into a fresh instance, and CreateNode rebuilds the element
 * in a target XmlDocument.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop10
{
    public class PredefinedTriggerEvents
    {
        /// <summary>
        /// Set to true by ReadInXmlNodeData on any parse or validation problem and reset only by
        /// Clear; PackageExtension checks it right after construction and leaves out the object
        /// when it is true.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// Backing fields for the three attributes. The setters below write them only with null or
        /// a validated value, while Clear writes null to them directly.
        /// </summary>
        private string _Action;
        private string _Subtype;
        private string _TriggerType;




        /// <summary>
        /// Text of XML comment children, collected in document order while reading; CreateNode
        /// writes them back ahead of all other children.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();



        /// <summary>
        /// Null is stored as is, and a value that passes Validate_Action_String is stored. Any
        /// other value is silently ignored, so the previous value stays. ReadInXmlNodeData relies
        /// on this by comparing the raw attribute with the property after assigning it.
        /// </summary>
        public string Action
        {
            get { return _Action; }
            set
            {
                if (value == null)
                {
                    _Action = value;
                    return;
                }
                if (Statics.Validate_Action_String(value))
                {
                    _Action = value;
                    return;
                }
            }
        }



        /// <summary>
        /// Same pattern as Action, with the check done by
        /// GeneralTypes.Statics.Validate_GUID_String; a rejected string leaves the old Subtype in
        /// place.
        /// </summary>
        public string Subtype
        {
            get { return _Subtype; }
            set
            {
                if (value == null)
                {
                    _Subtype = value;
                    return;
                }
                if (GeneralTypes.Statics.Validate_GUID_String(value))
                {
                    _Subtype = value;
                    return;
                }
            }
        }



        /// <summary>
        /// Same pattern, accepting only the six trigger names in Validate_TriggerType_String. For
        /// example, "DomainJoin" is stored, but "domainjoin" is dropped because the switch is
        /// case-sensitive.
        /// </summary>
        public string TriggerType
        {
            get { return _TriggerType; }
            set
            {
                if (value == null)
                {
                    _TriggerType = value;
                    return;
                }
                if (Statics.Validate_TriggerType_String(value))
                {
                    _TriggerType = value;
                    return;
                }
            }
        }



        /// <summary>
        /// One child list per Desktop6 element type; reading adds only children whose own
        /// IsBadEntry was false.
        /// </summary>
        public List<Desktop6.StringData> Desktop6_StringDataList { get; set; } = new List<Desktop6.StringData>();



        public List<Desktop6.BinaryData> Desktop6_BinaryDataList { get; set; } = new List<Desktop6.BinaryData>();



        public List<Desktop6.LevelData> Desktop6_LevelDataList { get; set; } = new List<Desktop6.LevelData>();



        public List<Desktop6.KeywordAnyData> Desktop6_KeywordAnyDataList { get; set; } = new List<Desktop6.KeywordAnyData>();



        public List<Desktop6.KeywordAllData> Desktop6_KeywordAllDataList { get; set; } = new List<Desktop6.KeywordAllData>();


        // *** Constructor ***
        public PredefinedTriggerEvents(XmlNode node)
        {
            // Setup initial values...
            Clear();
            // A null node gives an empty instance with all attributes null, which DeepClone uses
            // as its starting point; such an instance fails VerifyRequirements until the three
            // attributes are set.
            if (node != null)
            {
                // Read in node data...
                ReadInXmlNodeData(node);
            }
            return;
        }


        // *** Methods ***
        public void Clear()
        {
            // Fields are reset directly rather than through the setters, and the lists are cleared
            // in place, so the list objects made by the property initializers are kept.
            IsBadEntry = false;
            XmlCommentList.Clear();
            _Action = null;
            _Subtype = null;
            _TriggerType = null;
            Desktop6_StringDataList.Clear();
            Desktop6_BinaryDataList.Clear();
            Desktop6_LevelDataList.Clear();
            Desktop6_KeywordAnyDataList.Clear();
            Desktop6_KeywordAllDataList.Clear();
        }
        // *** Methods ***
        public PredefinedTriggerEvents DeepClone()
        {
            // Create a instance of the current object to clone (this)...
            PredefinedTriggerEvents theClone = new PredefinedTriggerEvents(null);
            // Clone string objects and assigning them to the current object at the same time...
            if (_Action != null)
            {
                // Assigning through the property runs validation again. The source field only ever
                // holds null or a value that already passed the same check, so the copied value is
                // stored.
                theClone.Action = (string)_Action.Clone();
            }
            if (_Subtype != null)
            {
                theClone.Subtype = (string)_Subtype.Clone();
            }
            if (_TriggerType != null)
            {
                theClone.TriggerType = (string)_TriggerType.Clone();
            }
            // Clone the lists and all objects in the lists...
            foreach (Desktop6.StringData v in Desktop6_StringDataList)
            {
                // Each child is added through its own DeepClone rather than by reference, and the
                // original list order is kept.
                theClone.Desktop6_StringDataList.Add(v.DeepClone());
            }
            foreach (Desktop6.BinaryData v in Desktop6_BinaryDataList)
            {
                theClone.Desktop6_BinaryDataList.Add(v.DeepClone());
            }
            foreach (Desktop6.LevelData v in Desktop6_LevelDataList)
            {
                theClone.Desktop6_LevelDataList.Add(v.DeepClone());
            }
            foreach (Desktop6.KeywordAnyData v in Desktop6_KeywordAnyDataList)
            {
                theClone.Desktop6_KeywordAnyDataList.Add(v.DeepClone());
            }
            foreach (Desktop6.KeywordAllData v in Desktop6_KeywordAllDataList)
            {
                theClone.Desktop6_KeywordAllDataList.Add(v.DeepClone());
            }
            // Return the clone...
            return theClone;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the desktop10 namespace by URI and, if it is absent, adds it with the key
            // "desktop10", then looks it up again so nsDef is non-null below; an entry that
            // already exists keeps its own key.
            NameSpace nsDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsDef == null)
            {
                NameSpaceDefinitions.AddToList("desktop10", DeclareNameSpace.uri);
                nsDef = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The desktop6 namespace is added to NameSpaceDefinitions the same way, since the
            // child elements written below are Desktop6 types.
            NameSpace nsDef_desktop6 = NameSpaceDefinitions.FindByUrl(Desktop6.DeclareNameSpace.uri);
            if (nsDef_desktop6 == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", Desktop6.DeclareNameSpace.uri);
                nsDef_desktop6 = NameSpaceDefinitions.FindByUrl(Desktop6.DeclareNameSpace.uri);
            }
            // CreateNode takes nsDef.Key as the element prefix and nsDef.Value as its namespace
            // URI.
            XmlNode xmlnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, nsDef.Key, "PredefinedTriggerEvents", nsDef.Value);
            // Attributes are created without a namespace, and only when non-null. A null attribute
            // is simply omitted, so even an instance that fails VerifyRequirements still produces
            // an element.
            if (Action != null)
            {
                XmlAttribute Action_Attr = WriteManifestDoc.CreateAttribute("Action");
                Action_Attr.Value = Action;
                xmlnode.Attributes.Append(Action_Attr);
            }
            if (Subtype != null)
            {
                XmlAttribute Subtype_Attr = WriteManifestDoc.CreateAttribute("Subtype");
                Subtype_Attr.Value = Subtype;
                xmlnode.Attributes.Append(Subtype_Attr);
            }
            if (TriggerType != null)
            {
                XmlAttribute TriggerType_Attr = WriteManifestDoc.CreateAttribute("TriggerType");
                TriggerType_Attr.Value = TriggerType;
                xmlnode.Attributes.Append(TriggerType_Attr);
            }
            // All saved comments go ahead of every child element, so a comment that sat between
            // two children in the source ends up at the top of the element.
            if (XmlCommentList != null)
            {
                foreach (string s in XmlCommentList)
                {
                    XmlComment xmlcomment = WriteManifestDoc.CreateComment(s);
                    xmlnode.AppendChild(xmlcomment);
                }
            }
            // Children are written grouped by type, in the fixed order StringData, BinaryData,
            // LevelData, KeywordAnyData, KeywordAllData. For example, a source order of LevelData
            // then StringData comes out as StringData then LevelData.
            foreach (Desktop6.StringData sd in Desktop6_StringDataList)
            {
                XmlNode xmlnode_child = sd.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                xmlnode.AppendChild(xmlnode_child);
            }
            foreach (Desktop6.BinaryData bd in Desktop6_BinaryDataList)
            {
                XmlNode xmlnode_child = bd.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                xmlnode.AppendChild(xmlnode_child);
            }
            foreach (Desktop6.LevelData ld in Desktop6_LevelDataList)
            {
                XmlNode xmlnode_child = ld.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                xmlnode.AppendChild(xmlnode_child);
            }
            foreach (Desktop6.KeywordAnyData kad in Desktop6_KeywordAnyDataList)
            {
                XmlNode xmlnode_child = kad.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                xmlnode.AppendChild(xmlnode_child);
            }
            foreach (Desktop6.KeywordAllData kad in Desktop6_KeywordAllDataList)
            {
                XmlNode xmlnode_child = kad.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                xmlnode.AppendChild(xmlnode_child);
            }
            return xmlnode;
        }
        /// <summary>
        /// Reads the attributes first, then the child nodes, then checks requirements. Each
        /// attribute and each child is handled in its own try block, so one exception flags the
        /// entry but does not stop the rest from being read.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Read in node attributes...
            foreach (XmlAttribute na in node.Attributes)
            {
                // Use an try...catch to help debug code if it trys to write to a readonly location...
                try
                {
                    // Figure out what Attribute it is manipulating...
                    switch (GeneralTypes.Statics.Trim_NS(na.Name))
                    {
                        // Because the setter silently ignores invalid values, comparing the raw
                        // value with the property detects a rejection. For Action="ActionPause" on
                        // a fresh object, the property stays null, Equals(null) is false, and the
                        // entry is flagged.
                        case "Action":
                            Action = na.Value;
                            if (!na.Value.Equals(Action))
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, na.Name, na.Value);
                            }
                            break;
                        case "Subtype":
                            Subtype = na.Value;
                            if (!na.Value.Equals(Subtype))
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, na.Name, na.Value);
                            }
                            break;
                        case "TriggerType":
                            TriggerType = na.Value;
                            if (!na.Value.Equals(TriggerType))
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, na.Name, na.Value);
                            }
                            break;
                        // Any attribute name other than the three, after Trim_NS, counts as an
                        // error, so one extra attribute makes the whole entry bad.
                        default:
                            // Weird Node!!! Flag that this node has an error...
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(na.Name, na.Value, node.Name);
                            break;
                    }
                }
                catch (Exception exp)
                {
                    // Flag that this node has an error...
                    IsBadEntry = true;
                    // Dump event to event viewer log...
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exp, node.Name);
                }
            }
            // Read in node children...
            foreach (XmlNode nc in node.ChildNodes)
            {
                // Use an try...catch to help debug code if it trys to write to a readonly location...
                try
                {
                    // Figure out what Element its manipulating...
                    switch (GeneralTypes.Statics.Trim_NS(nc.Name))
                    {
                        // Comment nodes have the Name "#comment"; their text goes through
                        // StaticClass.FormatComment before it is kept.
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(nc.InnerText));
                            break;
                        case "StringData":
                            // A child that reports IsBadEntry is logged with its inner XML and
                            // left out of the list. This entry is flagged too, so one bad child
                            // makes the parent bad.
                            var stringdata = new Desktop6.StringData(nc);
                            if (stringdata.IsBadEntry)
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nc.Name, nc.InnerXml);
                            }
                            else
                            {
                                Desktop6_StringDataList.Add(stringdata);
                            }
                            break;
                        case "BinaryData":
                            var ibinarydata = new Desktop6.BinaryData(nc);
                            if (ibinarydata.IsBadEntry)
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nc.Name, nc.InnerXml);
                            }
                            else
                            {
                                Desktop6_BinaryDataList.Add(ibinarydata);
                            }
                            break;
                        case "LevelData":
                            var ileveldata = new Desktop6.LevelData(nc);
                            if (ileveldata.IsBadEntry)
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nc.Name, nc.InnerXml);
                            }
                            else
                            {
                                Desktop6_LevelDataList.Add(ileveldata);
                            }
                            break;
                        case "KeywordAnyData":
                            var ikeywordanydata = new Desktop6.KeywordAnyData(nc);
                            if (ikeywordanydata.IsBadEntry)
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nc.Name, nc.InnerXml);
                            }
                            else
                            {
                                Desktop6_KeywordAnyDataList.Add(ikeywordanydata);
                            }
                            break;
                        case "KeywordAllData":
                            var ikeywordalldata = new Desktop6.KeywordAllData(nc);
                            if (ikeywordalldata.IsBadEntry)
                            {
                                // Flag that this node has an error...
                                IsBadEntry = true;
                                // Dump event to event viewer log...
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nc.Name, nc.InnerXml);
                            }
                            else
                            {
                                Desktop6_KeywordAllDataList.Add(ikeywordalldata);
                            }
                            break;
                        // Every other node name lands here, including text nodes, whose Name is
                        // "#text", so text content inside the element flags the entry.
                        default:
                            // Weird Node!!! Flag that this node has an error...
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nc.Name);
                            break;
                    }
                }
                catch (Exception exp)
                {
                    // Flag that this node has an error...
                    IsBadEntry = true;
                    // Dump event to event viewer log...
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exp, node.Name);
                }
            }
            // Verify nesssisary requirements are met...
            if (!VerifyRequirements())
            {
                // Flag that this node has an error...
                IsBadEntry = true;
                // Dump event to event viewer log...
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
            return;
        }
        /// <summary>
        /// Returns true only when Action, Subtype and TriggerType are all non-null and pass their
        /// validators. For example, Action="ActionStart" and TriggerType="DomainJoin" with no
        /// Subtype returns false at the Subtype check, so ReadInXmlNodeData flags the entry and
        /// logs "Missing Requirements."
        /// </summary>
        public bool VerifyRequirements()
        {
            // Test Action...
            if (Action == null)
            {
                return false;
            }
            else if (!Statics.Validate_Action_String(Action))
            {
                return false;
            }
            // Test _Subtype...
            if (Subtype == null)
            {
                return false;
            }
            else if (!GeneralTypes.Statics.Validate_GUID_String(Subtype))
            {
                return false;
            }
            // Test _TriggerType...
            if (TriggerType == null)
            {
                return false;
            }
            else if (!Statics.Validate_TriggerType_String(TriggerType))
            {
                return false;
            }

            return true;
        }
    }
}
