/*
 * Converts five kinds of com4 manifest elements between XmlNode trees and plain objects:
 * TreatAsClass, TypeLib, TypeLibPath, TypeLibRef and TypeLibVersion. Each constructor parses its
 * node at once. Attribute values go through property setters that silently ignore text failing a
 * GeneralTypes.Statics validator, and the read loop compares the stored value with the raw text to
 * set IsBadEntry and log through RepackageMsix. TypeLib nests TypeLibVersion items, which in turn
 * nest TypeLibPath items for 32-bit and 64-bit paths, and a bad child is logged, dropped and flags
 * its parent. CreateNode writes the same shape back, registering the com4 namespace on first use,
 * and DeepClone copies values and nested lists.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com4
{
    /// <summary>
    /// Holds one TreatAsClass element. Id and TreatAs are required, DisplayName and AutoConvertTo
    /// are optional, and XML comments found inside the element are kept so they can be written
    /// back.
    /// </summary>
    public class TreatAsClass
    {
        /// <summary>
        /// Comment texts read from child comment nodes after FormatComment has processed them.
        /// Clear empties this list in place rather than replacing it.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Set by ReadInXmlNodeData when an attribute is rejected, unknown or throws, or when a
        /// required value is missing. It is meaningful as soon as the constructor returns, and
        /// Clear resets it to false.
        /// </summary>
        public bool IsBadEntry = false;

        string _Id;

        /// <summary>
        /// The setter accepts null or a string that passes Validate_GUID_String. Any other value is
        /// ignored and the previous one stays, which is what lets the read loop detect bad input by
        /// comparing afterwards.
        /// </summary>
        public string Id
        {
            get { return _Id; }
            set
            {
                if(value == null || GeneralTypes.Statics.Validate_GUID_String(value))
                    _Id = value;
            }
        }

        string _DisplayName;

        public string DisplayName
        {
            get { return _DisplayName; }
            // Trims first and turns a blank result into null, so "   " clears the value. A
            // non-blank trimmed text is kept only if Validate_DisplayName_String accepts it,
            // otherwise the old value remains.
            set
            {
                string temp = value;
                if (temp != null)
                {
                    temp = temp.Trim();
                    if (temp.Length == 0)
                        temp = null;
                }
                if (temp == null || GeneralTypes.Statics.Validate_DisplayName_String(temp))
                    _DisplayName = temp;
            }
        }

        string _TreatAs;

        public string TreatAs
        {
            get { return _TreatAs; }
            // Same rule as Id: null or a string passing Validate_GUID_String, anything else
            // silently ignored.
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_GUID_String(value))
                    _TreatAs = value;
            }
        }

        string _AutoConvertTo;

        public string AutoConvertTo
        {
            get { return _AutoConvertTo; }
            // Same GUID rule as Id and TreatAs. This attribute is optional, so null is a normal
            // state.
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_GUID_String(value))
                    _AutoConvertTo = value;
            }
        }

        /// <summary>
        /// A null node yields an empty instance, which DeepClone uses as its starting point. A
        /// non-null node is parsed here, so callers can inspect IsBadEntry right after
        /// construction.
        /// </summary>
        public TreatAsClass(XmlNode node)
        {
            Clear();

            if (node != null)
                ReadInXmlNodeData(node);
        }

        /// <summary>
        /// Assigning null through the setters always succeeds, because every setter here lets null
        /// through without validation.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Id = null;
            DisplayName = null;
            TreatAs = null;
            AutoConvertTo = null;
        }

        /// <summary>
        /// Copies the four attribute values through the setters into a fresh empty instance.
        /// XmlCommentList stays empty and IsBadEntry stays false on the copy, since only attribute
        /// values are carried over.
        /// </summary>
        public TreatAsClass DeepClone()
        {
            TreatAsClass new_class = new TreatAsClass(null);

            if (_Id != null)
                new_class.Id = (string)_Id.Clone();

            if (_DisplayName != null)
                new_class.DisplayName = (string)_DisplayName.Clone();

            if (TreatAs != null)
                new_class.TreatAs = (string)_TreatAs.Clone();

            if (_AutoConvertTo != null)
                new_class.AutoConvertTo = (string)_AutoConvertTo.Clone();

            return new_class;
        }

        /// <summary>
        /// Builds a TreatAsClass element in the com4 namespace and adds only the attributes that
        /// are non-null, so a value that was rejected on read is simply absent from the output.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Finds the prefix registered for DeclareNameSpace.uri. If none exists yet, it is
            // added under the prefix com4 and looked up again, so ns.Key serves as the prefix and
            // ns.Value as the namespace URI below.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "TreatAsClass", ns.Value);

            if (Id != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Id");
                attrib.Value = Id;
                node.Attributes.Append(attrib);
            }

            if (DisplayName != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("DisplayName");
                attrib.Value = DisplayName;
                node.Attributes.Append(attrib);
            }

            if (TreatAs != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("TreatAs");
                attrib.Value = TreatAs;
                node.Attributes.Append(attrib);
            }

            if (AutoConvertTo != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("AutoConvertTo");
                attrib.Value = AutoConvertTo;
                node.Attributes.Append(attrib);
            }

            // Comments are appended after the attributes as child nodes, so after a round trip
            // they appear in the order they were read but not necessarily in their original
            // position.
            if (XmlCommentList != null)
            {
                foreach (string s in XmlCommentList)
                {
                    XmlComment new_comment = WriteManifestDoc.CreateComment(s);
                    node.AppendChild(new_comment);
                }
            }

            return node;
        }

        /// <summary>
        /// Works in three passes: attributes, then child nodes, then the requirement check. Each
        /// attribute and each child has its own try block, so one failure flags the entry but the
        /// remaining items are still read.
        /// </summary>
        void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    // The switch matches the name returned by Trim_NS, so the case labels are bare
                    // attribute names.
                    switch (GeneralTypes.Statics.Trim_NS(attrib.Name))
                    {
                        case "Id":
                            // Assign, then compare. A rejected value leaves Id unchanged, and that
                            // is null because Clear ran in the constructor. For example, Id="xyz"
                            // fails Validate_GUID_String, Id stays null, "xyz".Equals(null) is
                            // false, and the entry is flagged and logged.
                            Id = attrib.Value;
                            if (!attrib.Value.Equals(Id))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        case "DisplayName":
                            // The setter trims, so the comparison sees the trimmed text. " Word "
                            // is stored as "Word" and still flags the entry because the raw and
                            // stored strings differ. An empty or all-blank value stores null and
                            // is flagged as well.
                            DisplayName = attrib.Value;
                            if (!attrib.Value.Equals(DisplayName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        case "TreatAs":
                            TreatAs = attrib.Value;
                            if (!attrib.Value.Equals(TreatAs))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        case "AutoConvertTo":
                            AutoConvertTo = attrib.Value;
                            if (!attrib.Value.Equals(AutoConvertTo))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        // Any attribute name other than the four handled above marks the entry bad
                        // and is not stored, so it is dropped when the node is written back.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception except)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(except, node.Name);
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {

                        // "#comment" is the XmlNode.Name of a comment node. Its inner text is
                        // formatted and saved so that CreateNode can reproduce it.
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;

                        // Other child nodes, including text nodes, are only logged. Unlike an
                        // unknown attribute, they do not set IsBadEntry.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception except)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(except, node.Name);
                }
            }

            // Runs after all attributes have been read, so it sees their final values. A required
            // attribute that was rejected counts as missing here too, which produces a second log
            // entry.
            if(!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// True only when both Id and TreatAs hold validated values. DisplayName and AutoConvertTo
        /// may stay null.
        /// </summary>
        bool VerifyRequirements() 
        {
            if (Id == null || TreatAs == null)
                return false;

            return true;
        }
    }
    // *********************************************************************
    // *********************************************************************

    public class TypeLib
    {
        /// <summary>
        /// Holds the TypeLibVersion items parsed from Version children. The read loop adds only
        /// versions that are not flagged bad and stops adding once 1000 are held.
        /// </summary>
        public List<TypeLibVersion> VersionList { get; set; } = new List<TypeLibVersion>();

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public bool IsBadEntry = false;

        string _Id;

        /// <summary>
        /// Same GUID rule as the other Id properties in this file: invalid text is ignored and the
        /// old value kept.
        /// </summary>
        public string Id
        {
            get { return _Id; }
            set
            {
                if(value == null || GeneralTypes.Statics.Validate_GUID_String(value))
                    _Id = value;
            }
        }

        /// <summary>
        /// Parses the node immediately. Passing null gives the empty instance that DeepClone fills.
        /// </summary>
        public TypeLib(XmlNode node)
        {
            Clear();

            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Id = null;
            // Clear replaces the list with a new one rather than emptying it, so a reference to
            // the old list obtained earlier keeps its items.
            VersionList = new List<TypeLibVersion>();
        }

        /// <summary>
        /// Each version is cloned through TypeLibVersion.DeepClone, so the copy shares no list or
        /// version object with the source. Comments and IsBadEntry are not copied.
        /// </summary>
        public TypeLib DeepClone()
        {
            TypeLib new_typelib = new TypeLib(null);

            if (_Id != null)
                new_typelib.Id = (string)_Id.Clone();

            foreach (TypeLibVersion s in VersionList)
            {
                new_typelib.VersionList.Add(s.DeepClone());
            }

            return new_typelib;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Uses the same namespace lookup and registration as the other CreateNode methods,
            // with the fixed element name TypeLib.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "TypeLib", ns.Value);

            if (Id != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Id");
                attrib.Value = Id;
                node.Attributes.Append(attrib);
            }

            // Each version writes itself as a Version element with its own path children inside
            // it. All versions are appended before the saved comments.
            foreach (TypeLibVersion v in VersionList)
            {
                XmlNode child = v.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Version");
                node.AppendChild(child);
            }

            if (XmlCommentList != null)
            {
                foreach (string s in XmlCommentList)
                {
                    XmlComment new_comment = WriteManifestDoc.CreateComment(s);
                    node.AppendChild(new_comment);
                }
            }

            return node;
        }

        /// <summary>
        /// Compares typelib with Id ignoring case, after stripping braces. For example, "{Ab12}"
        /// becomes "Ab12" and matches an Id of "ab12". Null input returns false.
        /// </summary>
        public bool IsTypelibDefined(string typelib)
        {
            if (typelib != null)
            {
                string new_typelib = typelib;
                // Only the leading "{" is checked. The last character is removed without being
                // inspected.
                if (typelib.StartsWith("{"))
                {
                    new_typelib = typelib.Substring(1, typelib.Length - 2);
                }

                // ToLower on both sides makes the match case-insensitive. Id must be non-null
                // here, because it is dereferenced without a check.
                if (Id.ToLower().Equals(new_typelib.ToLower()))
                {
                    return true;
                }
            }
            return  false;
        }

        void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    // Id is the only attribute this element accepts. Every other name falls to the
                    // default case and flags the entry.
                    switch (GeneralTypes.Statics.Trim_NS(attrib.Name))
                    {
                        case "Id":
                            // Uses the same assign-then-compare check as the other classes: an
                            // invalid GUID leaves Id null, and the comparison then fails.
                            Id = attrib.Value;
                            if (!attrib.Value.Equals(Id))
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
                catch (Exception except)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(except, node.Name);
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;

                        // Each Version child is parsed completely by the TypeLibVersion
                        // constructor before this method decides whether to keep it.
                        case "Version":
                            TypeLibVersion version = new TypeLibVersion(childNode);
                            // A version that flagged itself is logged with its InnerXml, left out
                            // of VersionList, and marks this TypeLib bad too.
                            if (version.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                            }
                            else if(VersionList.Count < 1000)
                            {
                                VersionList.Add(version);
                            }
                            else
                            {
                                // Reached when 1000 versions are already stored. The extra valid
                                // version is dropped and the entry is flagged with "Too many
                                // entries".
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                            }
                            break;

                        // Unknown child elements are logged but do not mark the TypeLib bad.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception except)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(except, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Requires an Id and no more than 1000 versions. A TypeLib with zero versions still
        /// passes.
        /// </summary>
        bool VerifyRequirements() 
        {
            if (Id == null)
                return false;

            if (VersionList.Count > 1000)
                return false;

            return true;
        }
    }
    // *********************************************************************
    // *********************************************************************

    public class TypeLibPath
    {
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public bool IsBadEntry = false;

        string _Path;

        /// <summary>
        /// The setter accepts null or a string passing Validate_FileName_String. Invalid text is
        /// ignored and the previous value kept.
        /// </summary>
        public string Path
        {
            get { return _Path; }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_FileName_String(value))
                    _Path = value;
            }
        }

        string _ResourceId;

        /// <summary>
        /// Stores the original string only if Convert.ToInt32 parses it to a positive number. For
        /// example, "12" is kept, while "0" and "-3" are ignored. "abc", or a number outside the
        /// Int32 range, throws inside the try and is ignored too. The parsed number itself is not
        /// stored, only the text.
        /// </summary>
        public string ResourceId
        {
            get { return _ResourceId; }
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
                        int iv = Convert.ToInt32(value);
                        // Zero is excluded, so the smallest accepted value is 1.
                        if(iv > 0)
                            _ResourceId = value;
                    }
                    catch
                    {
                        // Do Nothing
                    }
                }
            }
        }

        /// <summary>
        /// Called by TypeLibVersion for each Win32Path and Win64Path child, and with null by
        /// DeepClone.
        /// </summary>
        public TypeLibPath(XmlNode node)
        {
            Clear();

            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Path = null;
            ResourceId = null;
        }

        /// <summary>
        /// Copies Path and ResourceId through the setters. Comments and IsBadEntry are not carried
        /// over.
        /// </summary>
        public TypeLibPath DeepClone()
        {
            TypeLibPath new_typelibpath = new TypeLibPath(null);

            if (_Path != null)
                new_typelibpath.Path = (string)_Path.Clone();

            if (_ResourceId != null)
                new_typelibpath.ResourceId = (string)_ResourceId.Clone();

            return new_typelibpath;
        }

        /// <summary>
        /// The caller chooses NodeName: TypeLibVersion passes Win32Path or Win64Path, so this one
        /// class writes both elements.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // The element takes the com4 prefix and URI. The attributes below are created without
            // a namespace.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, NodeName, ns.Value);

            if (Path != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Path");
                attrib.Value = Path;
                node.Attributes.Append(attrib);
            }

            if (ResourceId != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("ResourceId");
                attrib.Value = ResourceId;
                node.Attributes.Append(attrib);
            }

            if (XmlCommentList != null)
            {
                foreach (string s in XmlCommentList)
                {
                    XmlComment new_comment = WriteManifestDoc.CreateComment(s);
                    node.AppendChild(new_comment);
                }
            }

            return node;
        }

        /// <summary>
        /// Reads the Path and ResourceId attributes and comment children. Only Path is required.
        /// </summary>
        void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attrib.Name))
                    {
                        case "Path":
                            Path = attrib.Value;
                            if (!attrib.Value.Equals(Path))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        case "ResourceId":
                            // A value the setter refuses leaves ResourceId null. For example,
                            // ResourceId="0" gives "0".Equals(null), which is false, so the entry
                            // is flagged.
                            ResourceId = attrib.Value;
                            if (!attrib.Value.Equals(ResourceId))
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
                catch (Exception except)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(except, node.Name);
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;

                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception except)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(except, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Only Path is required. A missing or rejected ResourceId does not fail this check.
        /// </summary>
        bool VerifyRequirements()
        {
            if (Path == null)
                return false;

            return true;
        }
    }
    // *********************************************************************
    // *********************************************************************

    public class TypeLibRef
    {
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public bool IsBadEntry = false;

        string _Id;

        /// <summary>
        /// Same GUID validation as the other Id properties: invalid text leaves the field
        /// unchanged.
        /// </summary>
        public string Id
        {
            get { return _Id; }
            set
            {
                if(value == null || GeneralTypes.Statics.Validate_GUID_String(value))
                    _Id = value;
            }
        }

        string _VersionNumber;

        /// <summary>
        /// Kept only if Validate_VersionCom_String accepts it. TypeLibVersion.VersionNumber uses
        /// the same validator.
        /// </summary>
        public string VersionNumber
        {
            get { return _VersionNumber; }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_VersionCom_String(value))
                    _VersionNumber = value;
            }
        }

        /// <summary>
        /// Parses the node straight away. With null, it produces the empty instance used by
        /// DeepClone.
        /// </summary>
        public TypeLibRef(XmlNode node)
        {
            Clear();

            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Id = null;
            VersionNumber = null;
        }

        /// <summary>
        /// Copies Id and VersionNumber only. XmlCommentList and IsBadEntry start fresh on the copy.
        /// </summary>
        public TypeLibRef DeepClone()
        {
            TypeLibRef new_typelibref = new TypeLibRef(null);

            if (_Id != null)
                new_typelibref.Id = (string)_Id.Clone();

            if (_VersionNumber != null)
                new_typelibref.VersionNumber = (string)_VersionNumber.Clone();

            return new_typelibref;
        }

        /// <summary>
        /// As with TypeLibPath, the element name comes from the caller rather than being fixed
        /// here.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, NodeName, ns.Value);

            if (Id != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Id");
                attrib.Value = Id;
                node.Attributes.Append(attrib);
            }

            if (VersionNumber != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("VersionNumber");
                attrib.Value = VersionNumber;
                node.Attributes.Append(attrib);
            }

            if (XmlCommentList != null)
            {
                foreach (string s in XmlCommentList)
                {
                    XmlComment new_comment = WriteManifestDoc.CreateComment(s);
                    node.AppendChild(new_comment);
                }
            }

            return node;
        }

        /// <summary>
        /// Accepts Id and VersionNumber attributes. Any other attribute flags the entry, and
        /// unknown child elements are only logged.
        /// </summary>
        void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attrib.Name))
                    {
                        case "Id":
                            Id = attrib.Value;
                            if (!attrib.Value.Equals(Id))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        case "VersionNumber":
                            // The assign-then-compare check means a version string the validator
                            // refuses leaves VersionNumber null and flags the entry.
                            VersionNumber = attrib.Value;
                            if (!attrib.Value.Equals(VersionNumber))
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
                catch (Exception except)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(except, node.Name);
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;

                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception except)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(except, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Only Id is required. VersionNumber may be absent.
        /// </summary>
        bool VerifyRequirements()
        {
            if (Id == null)
                return false;

            return true;
        }
    }
    // *********************************************************************
    // *********************************************************************

    public class TypeLibVersion
    {
        /// <summary>
        /// Win32Path and Win64Path children are kept in separate lists so that CreateNode can write
        /// each back under its own element name. Unlike the versions in TypeLib, these lists have
        /// no size cap.
        /// </summary>
        public List<TypeLibPath> Win32PathList { get; set; } = new List<TypeLibPath>();
        public List<TypeLibPath> Win64PathList { get; set; } = new List<TypeLibPath>();
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public bool IsBadEntry = false;

        string _VersionNumber;

        public string VersionNumber
        {
            get { return _VersionNumber; }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_VersionCom_String(value))
                    _VersionNumber = value;
            }
        }

        string _LocaleId;

        public string LocaleId
        {
            get { return _LocaleId; }
            set
            {
                // Kept only if Validate_HexadecimalCom_String accepts it. Otherwise the previous
                // value stays.
                if (value == null || GeneralTypes.Statics.Validate_HexadecimalCom_String(value))
                    _LocaleId = value;
            }
        }

        string _LibraryFlag;

        public string LibraryFlag
        {
            get { return _LibraryFlag; }
            set
            {
                // Kept only if Validate_LibFlagCom_String accepts it. Otherwise the previous value
                // stays.
                if (value == null || GeneralTypes.Statics.Validate_LibFlagCom_String(value))
                    _LibraryFlag = value;
            }
        }

        string _HelpDirectory;

        public string HelpDirectory
        {
            get { return _HelpDirectory; }
            set
            {
                // Validate_NonEmpty_String decides acceptance. No trimming happens here, unlike
                // with DisplayName.
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _HelpDirectory = value;
            }
        }

        string _DisplayName;

        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                // Trims and maps a blank result to null, following the same rule as
                // TreatAsClass.DisplayName.
                string temp = value;
                if (temp != null)
                {
                    temp = temp.Trim();
                    if (temp.Length == 0)
                        temp = null;
                }
                if (temp == null || GeneralTypes.Statics.Validate_DisplayName_String(temp))
                    _DisplayName = temp;
            }
        }

        /// <summary>
        /// TypeLib calls this for each Version child and then reads IsBadEntry to decide whether to
        /// keep the result.
        /// </summary>
        public TypeLibVersion(XmlNode node)
        {
            Clear();

            if (node != null)
                ReadInXmlNodeData(node);
        }

        /// <summary>
        /// Replaces both path lists with new ones and empties XmlCommentList in place. Every string
        /// property is reset to null through its setter.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            VersionNumber = null;
            LocaleId = null;
            LibraryFlag = null;
            HelpDirectory = null;
            DisplayName = null;
            Win32PathList = new List<TypeLibPath>();
            Win64PathList = new List<TypeLibPath>();
        }

        /// <summary>
        /// Copies the five attributes and deep-clones every path in both lists, so no TypeLibPath
        /// object is shared with the source.
        /// </summary>
        public TypeLibVersion DeepClone()
        {
            TypeLibVersion new_typelibversion = new TypeLibVersion(null);

            if (_VersionNumber != null)
                new_typelibversion.VersionNumber = (string)_VersionNumber.Clone();

            if (_LocaleId != null)
                new_typelibversion.LocaleId = (string)_LocaleId.Clone();

            if (_LibraryFlag != null)
                new_typelibversion.LibraryFlag = (string)_LibraryFlag.Clone();

            if (_HelpDirectory != null)
                new_typelibversion.HelpDirectory = (string)_HelpDirectory.Clone();

            if (_DisplayName != null)
                new_typelibversion.DisplayName = (string)_DisplayName.Clone();

            foreach (TypeLibPath s in Win32PathList)
            {
                new_typelibversion.Win32PathList.Add(s.DeepClone());
            }

            foreach (TypeLibPath s in Win64PathList)
            {
                new_typelibversion.Win64PathList.Add(s.DeepClone());
            }

            return new_typelibversion;
        }

        /// <summary>
        /// Writes the attributes, then all Win32Path children, then all Win64Path children, then
        /// the comments. How these were interleaved in the source is not preserved.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, NodeName, ns.Value);

            if (VersionNumber != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("VersionNumber");
                attrib.Value = VersionNumber;
                node.Attributes.Append(attrib);
            }

            if (LocaleId != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("LocaleId");
                attrib.Value = LocaleId;
                node.Attributes.Append(attrib);
            }

            if (LibraryFlag != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("LibraryFlag");
                attrib.Value = LibraryFlag;
                node.Attributes.Append(attrib);
            }

            if (HelpDirectory != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("HelpDirectory");
                attrib.Value = HelpDirectory;
                node.Attributes.Append(attrib);
            }

            if (DisplayName != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("DisplayName");
                attrib.Value = DisplayName;
                node.Attributes.Append(attrib);
            }

            foreach (TypeLibPath v in Win32PathList)
            {
                // Each path is written with the element name that matches its list, so TypeLibPath
                // itself does not need to know its architecture.
                XmlNode child = v.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Win32Path");
                node.AppendChild(child);
            }

            foreach (TypeLibPath v in Win64PathList)
            {
                XmlNode child = v.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Win64Path");
                node.AppendChild(child);
            }

            if (XmlCommentList != null)
            {
                foreach (string s in XmlCommentList)
                {
                    XmlComment new_comment = WriteManifestDoc.CreateComment(s);
                    node.AppendChild(new_comment);
                }
            }

            return node;
        }

        /// <summary>
        /// Reads five optional attributes, then the path and comment children. Only VersionNumber
        /// is checked as required at the end.
        /// </summary>
        void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attrib.Name))
                    {
                        case "VersionNumber":
                            VersionNumber = attrib.Value;
                            if (!attrib.Value.Equals(VersionNumber))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        case "LocaleId":
                            // A LocaleId that fails the hexadecimal check stays null, so the
                            // comparison fails and the entry is flagged.
                            LocaleId = attrib.Value;
                            if (!attrib.Value.Equals(LocaleId))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        case "LibraryFlag":
                            LibraryFlag = attrib.Value;
                            if (!attrib.Value.Equals(LibraryFlag))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        case "HelpDirectory":
                            HelpDirectory = attrib.Value;
                            if (!attrib.Value.Equals(HelpDirectory))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;

                        case "DisplayName":
                            DisplayName = attrib.Value;
                            if (!attrib.Value.Equals(DisplayName))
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
                catch (Exception except)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(except, node.Name);
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;

                        case "Win32Path":
                            // Each path child is fully parsed first, and TypeLibPath's own
                            // requirement check runs inside its constructor.
                            TypeLibPath typelibpathwin32 = new TypeLibPath(childNode);
                            if (typelibpathwin32.IsBadEntry)
                            {
                                // A bad path is logged and left out while this version is flagged.
                                // TypeLib then discards the whole version because of that flag.
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                            }
                            else
                            {
                                Win32PathList.Add(typelibpathwin32);
                            }
                            break;

                        case "Win64Path":
                            TypeLibPath typelibpathwin64 = new TypeLibPath(childNode);
                            if (typelibpathwin64.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                            }
                            else
                            {
                                Win64PathList.Add(typelibpathwin64);
                            }
                            break;

                        // Unknown children are logged without flagging the version.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception except)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(except, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Only VersionNumber is required. A version with no path children at all still passes.
        /// </summary>
        bool VerifyRequirements()
        {
            if (VersionNumber == null)
                return false;

            return true;
        }
    }
}
