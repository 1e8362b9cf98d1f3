/*
 * Holds one desktop10 DataShortcut element as nine optional string attributes, reading them from
 * an XmlNode and writing them back out as a new element. Each property setter stores a value only
 * when it is null or passes its Statics validator, so a rejected value leaves the previous one in
 * place. Reading relies on that: after assigning each attribute it compares the stored property
 * with the raw text. Any mismatch, unknown attribute, exception or failed VerifyRequirements check
 * sets IsBadEntry and is logged, while the remaining attributes are still read. CreateNode
 * registers the namespaces it needs in the shared NameSpaces list before building the element.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop10
{
    public class DataShortcut
    {
        /// <summary>
        /// Comment strings that CreateNode writes as XML comment children. Reading a node never
        /// adds to this list, so it holds only what callers put in it.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _Path = null;
        /// <summary>
        /// Null clears the value. A non-null value is stored only if Validate_FileName_String
        /// accepts it; otherwise the setter returns silently and the old value stays.
        /// VerifyRequirements later also demands that Path pass Validate_KnownFolder_String.
        /// </summary>
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                if (value == null)
                {
                    _Path = value;
                }
                else if (GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _Path = value;
                }
            }
        }
        private string _WorkingDirectory = null;
        /// <summary>
        /// Same rule as Path: null clears, and other values need Validate_FileName_String.
        /// VerifyRequirements also applies Validate_KnownFolder_String, so both checks must pass
        /// for the entry to verify.
        /// </summary>
        public string WorkingDirectory
        {
            get
            {
                return _WorkingDirectory;
            }
            set
            {
                if (value == null)
                {
                    _WorkingDirectory = value;
                }
                else if (GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _WorkingDirectory = value;
                }
            }
        }
        private string _WindowOption = null;
        /// <summary>
        /// Validated with Validate_WindowOption_String. A rejected value is dropped without error,
        /// which ReadInXmlNodeData detects by comparing the stored value with the input.
        /// </summary>
        public string WindowOption
        {
            get
            {
                return _WindowOption;
            }
            set
            {
                if (value == null)
                {
                    _WindowOption = value;
                }
                else if (Statics.Validate_WindowOption_String(value))
                {
                    _WindowOption = value;
                }
            }
        }
        private string _Comment = null;
        /// <summary>
        /// Any value that Validate_NonEmpty_String accepts is stored unchanged. This is a manifest
        /// attribute, separate from the XML comments kept in XmlCommentList.
        /// </summary>
        public string Comment
        {
            get
            {
                return _Comment;
            }
            set
            {
                if (value == null)
                {
                    _Comment = value;
                }
                else if (GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    _Comment = value;
                }
            }
        }

        private string _DisplayName = null;
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            // Trims before validating, and an all-blank value becomes null. For example, " Docs "
            // is stored as "Docs" if Validate_DisplayName_String accepts it, while "   " clears
            // the property instead of being rejected.
            set
            {
                if (value != null)
                {
                    value = value.Trim();
                    if (value.Length == 0)
                    {
                        value = null;
                    }
                }
                if (value == null)
                {
                    _DisplayName = value;
                }
                else if (GeneralTypes.Statics.Validate_DisplayName_String(value))
                {
                    _DisplayName = value;
                }
            }
        }
        private string _Icon = null;
        /// <summary>
        /// Uses the same file name check as Path, and VerifyRequirements repeats that check for a
        /// non-null Icon.
        /// </summary>
        public string Icon
        {
            get
            {
                return _Icon;
            }
            set
            {
                if (value == null)
                {
                    _Icon = value;
                }
                else if (GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _Icon = value;
                }
            }
        }
        private string _IconIndex = null;
        /// <summary>
        /// Kept as text, not a number. Validate_IconIndex_String decides which strings are
        /// accepted, and CreateNode writes them back verbatim.
        /// </summary>
        public string IconIndex
        {
            get
            {
                return _IconIndex;
            }
            set
            {
                if (value == null)
                {
                    _IconIndex = value;
                }
                else if (Statics.Validate_IconIndex_String(value))
                {
                    _IconIndex = value;
                }
            }
        }
        private string _AUMID = null;
        /// <summary>
        /// Stored only if Validate_AUMID_String accepts it; otherwise the earlier value stays.
        /// </summary>
        public string AUMID
        {
            get
            {
                return _AUMID;
            }
            set
            {
                if (value == null)
                {
                    _AUMID = value;
                }
                else if (Statics.Validate_AUMID_String(value))
                {
                    _AUMID = value;
                }
            }
        }
        private string _Uap10_Parameters = null;
        /// <summary>
        /// Filled from the attribute whose name matches "Parameters" after Trim_NS. CreateNode
        /// writes it back in the uap10 namespace rather than desktop10.
        /// </summary>
        public string Uap10_Parameters
        {
            get
            {
                return _Uap10_Parameters;
            }
            set
            {
                if (value == null)
                {
                    _Uap10_Parameters = value;
                }
                else if (GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    _Uap10_Parameters = value;
                }
            }
        }
        /// <summary>
        /// Set when an attribute is rejected, unknown or throws while reading, or when
        /// VerifyRequirements fails. Once true, it stays true until Clear. DataShortcuts leaves out
        /// entries that have it set.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// Clear runs first, so every field starts null and the comment list starts empty. With a
        /// null node the object stays that way, which DeepClone uses to get a blank instance.
        /// </summary>
        public DataShortcut(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }


        /// <summary>
        /// Writes the backing fields directly, bypassing the validating setters, so resetting
        /// cannot be refused.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            _Path = null;
            _WorkingDirectory = null;
            _WindowOption = null;
            _Comment = null;
            _DisplayName = null;
            _Icon = null;
            _IconIndex = null;
            _AUMID = null;
            _Uap10_Parameters = null;
        }

        /// <summary>
        /// Copies each non-null string value through its public setter, so each value passes the
        /// same validation that admitted it. XmlCommentList and IsBadEntry are not copied, so the
        /// clone starts with no comments and IsBadEntry false.
        /// </summary>
        public DataShortcut DeepClone()
        {
            DataShortcut newNode = new DataShortcut(null);
            if (_Path != null)
            {
                newNode.Path = (string)_Path.Clone();
            }
            if (_WorkingDirectory != null)
            {
                newNode.WorkingDirectory = (string)_WorkingDirectory.Clone();
            }
            if (_WindowOption != null)
            {
                newNode.WindowOption = (string)_WindowOption.Clone();
            }
            if (_Comment != null)
            {
                newNode.Comment = (string)_Comment.Clone();
            }
            if (_DisplayName != null)
            {
                newNode.DisplayName = (string)_DisplayName.Clone();
            }
            if (_Icon != null)
            {
                newNode.Icon = (string)_Icon.Clone();
            }
            if (_IconIndex != null)
            {
                newNode.IconIndex = (string)_IconIndex.Clone();
            }
            if (_AUMID != null)
            {
                newNode.AUMID = (string)_AUMID.Clone();
            }
            if (_Uap10_Parameters != null)
            {
                newNode.Uap10_Parameters = (string)_Uap10_Parameters.Clone();
            }
            return newNode;
        }

        /// <summary>
        /// Builds a new desktop10 DataShortcut element in WriteManifestDoc without attaching it;
        /// the caller appends the returned node. An attribute is added in a fixed order for each
        /// non-null property, followed by the comments as child nodes.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the desktop10 namespace in the shared list. If it is absent, registers it
            // under the desktop10 prefix and looks it up again, so Key and Value come from the
            // stored entry.
            NameSpace nsDefinition = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsDefinition == null)
            {
                NameSpaceDefinitions.AddToList("desktop10", DeclareNameSpace.uri);
                nsDefinition = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The uap10 namespace is registered on every call, even when Uap10_Parameters is null
            // and no uap10 attribute is written.
            NameSpace su10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
            if (su10 == null)
            {
                NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
                su10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
            }
            // Key is passed as the prefix and Value as the namespace URI, giving
            // desktop10:DataShortcut when the registered prefix is desktop10.
            XmlNode targetNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                nsDefinition.Key, "DataShortcut", nsDefinition.Value);
            if (Path != null)
            {
                // These attributes are created without a namespace, so they are written
                // unprefixed.
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("Path");
                imageAttribute.Value = Path;
                targetNode.Attributes.Append(imageAttribute);
            }
            if (WorkingDirectory != null)
            {
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("WorkingDirectory");
                imageAttribute.Value = WorkingDirectory;
                targetNode.Attributes.Append(imageAttribute);
            }
            if (WindowOption != null)
            {
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("WindowOption");
                imageAttribute.Value = WindowOption;
                targetNode.Attributes.Append(imageAttribute);
            }
            if (Comment != null)
            {
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("Comment");
                imageAttribute.Value = Comment;
                targetNode.Attributes.Append(imageAttribute);
            }
            if (DisplayName != null)
            {
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("DisplayName");
                imageAttribute.Value = DisplayName;
                targetNode.Attributes.Append(imageAttribute);
            }
            if (Icon != null)
            {
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("Icon");
                imageAttribute.Value = Icon;
                targetNode.Attributes.Append(imageAttribute);
            }
            if (IconIndex != null)
            {
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("IconIndex");
                imageAttribute.Value = IconIndex;
                targetNode.Attributes.Append(imageAttribute);
            }
            if (AUMID != null)
            {
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("AUMID");
                imageAttribute.Value = AUMID;
                targetNode.Attributes.Append(imageAttribute);
            }
            if (Uap10_Parameters != null)
            {
                // The one namespaced attribute, created with the uap10 prefix and URI taken from
                // su10.
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute(su10.Key, "Parameters", su10.Value);
                imageAttribute.Value = Uap10_Parameters;
                targetNode.Attributes.Append(imageAttribute);
            }
            // Comments are appended after the attributes, as children of the element.
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment xmlComment = WriteManifestDoc.CreateComment(comment);
                    targetNode.AppendChild(xmlComment);
                }
            }
            return targetNode;
        }


        /// <summary>
        /// Reads attributes only; child nodes of the element, comments included, are not examined.
        /// Each attribute is handled inside its own try block, so an exception is logged and the
        /// loop moves on to the next attribute.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute subNode in node.Attributes)
            {
                try
                {
                    // Attribute names are matched on the result of Trim_NS, while the log calls
                    // receive the untrimmed name.
                    switch (GeneralTypes.Statics.Trim_NS(subNode.Name))
                    {
                        case "Path":
                            // Assign then compare: if the setter rejected the value, Path keeps
                            // its earlier value (null on a fresh object). The ordinal Equals then
                            // fails, and the entry is marked bad.
                            Path = subNode.Value;
                            if (!subNode.Value.Equals(Path))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        case "WorkingDirectory":
                            WorkingDirectory = subNode.Value;
                            if (!subNode.Value.Equals(WorkingDirectory))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        case "WindowOption":
                            WindowOption = subNode.Value;
                            if (!subNode.Value.Equals(WindowOption))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        case "Comment":
                            Comment = subNode.Value;
                            if (!subNode.Value.Equals(Comment))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        case "DisplayName":
                            // Because the setter trims, a padded value never equals the stored
                            // one. " Docs " stores "Docs" and still marks the entry bad, and an
                            // empty value stores null and does the same.
                            DisplayName = subNode.Value;
                            if (!subNode.Value.Equals(DisplayName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        case "Icon":
                            Icon = subNode.Value;
                            if (!subNode.Value.Equals(Icon))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        case "IconIndex":
                            IconIndex = subNode.Value;
                            if (!subNode.Value.Equals(IconIndex))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        case "AUMID":
                            AUMID = subNode.Value;
                            if (!subNode.Value.Equals(AUMID))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        case "Parameters":
                            // The stored value goes to Uap10_Parameters, which CreateNode writes
                            // back under the uap10 prefix.
                            Uap10_Parameters = subNode.Value;
                            if (!subNode.Value.Equals(Uap10_Parameters))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        // Any name not listed is treated as an error, including one that differs
                        // only in letter case, since the string switch is case-sensitive. The
                        // attribute is logged and not kept.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(subNode.Name, subNode.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Catches whatever throws while this attribute is handled. The entry is marked
                    // bad instead of the constructor failing.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Runs after every attribute has been read, so requirements are judged on the final
            // values. A missing required attribute is reported here, not in the loop.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Returns false at the first failing check. Path and WorkingDirectory are required; the
        /// rest are optional but must pass their validators when set. The method is public, so
        /// DataShortcuts can recheck each entry it keeps.
        /// </summary>
        public bool VerifyRequirements()
        {
            // Path must pass Validate_KnownFolder_String here, in addition to the
            // Validate_FileName_String check in its setter.
            if (Path == null || !Statics.Validate_KnownFolder_String(Path))
            {
                return false;
            }
            if (WorkingDirectory == null || !Statics.Validate_KnownFolder_String(WorkingDirectory))
            {
                return false;
            }
            // Each optional attribute is checked only when set, so a null value passes.
            if (WindowOption != null)
            {
                if (!Statics.Validate_WindowOption_String(WindowOption))
                {
                    return false;
                }
            }
            if (Comment != null)
            {
                if (!GeneralTypes.Statics.Validate_NonEmpty_String(Comment))
                {
                    return false;
                }
            }
            // DisplayName is rechecked here with Validate_NonEmpty_String, not with the
            // Validate_DisplayName_String check its setter uses.
            if (DisplayName != null)
            {
                if (!GeneralTypes.Statics.Validate_NonEmpty_String(DisplayName))
                {
                    return false;
                }
            }
            if (Icon != null)
            {
                if (!GeneralTypes.Statics.Validate_FileName_String(Icon))
                {
                    return false;
                }
            }
            if (IconIndex != null)
            {
                if (!Statics.Validate_IconIndex_String(IconIndex))
                {
                    return false;
                }
            }
            if (AUMID != null)
            {
                if (!Statics.Validate_AUMID_String(AUMID))
                {
                    return false;
                }
            }
            if (Uap10_Parameters != null)
            {
                if (!GeneralTypes.Statics.Validate_NonEmpty_String(Uap10_Parameters))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
