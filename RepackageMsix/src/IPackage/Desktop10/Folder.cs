/*
 * Holds one desktop10 Folder element as seven optional string attributes, read from an XmlNode and
 * written back as a new element. Every setter stores null or a value its Statics validator
 * accepts, and otherwise keeps the previous value without error. ReadInXmlNodeData assigns each
 * attribute and compares the stored property with the raw text. A rejected value, an unknown
 * attribute or an exception sets IsBadEntry and is logged. VerifyRequirements then checks that
 * KnownFolder and RelativePath are present, and CreateNode registers the desktop10 namespace in
 * the shared NameSpaces list if needed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop10
{
    public class Folder
    {
        /// <summary>
        /// CreateNode writes these as comment children; the reader never adds to this list.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _KnownFolder = null;
        /// <summary>
        /// Validated by Validate_KnownFolder_String, and VerifyRequirements requires it to be set.
        /// </summary>
        public string KnownFolder
        {
            get
            {
                return _KnownFolder;
            }
            set
            {
                if (value == null)
                {
                    _KnownFolder = value;
                }
                else if (Statics.Validate_KnownFolder_String(value))
                {
                    _KnownFolder = value;
                }
            }
        }
        private string _RelativePath = null;
        /// <summary>
        /// Required by VerifyRequirements. Any string that Validate_NonEmpty_String accepts is
        /// stored.
        /// </summary>
        public string RelativePath
        {
            get
            {
                return _RelativePath;
            }
            set
            {
                if (value == null)
                {
                    _RelativePath = value;
                }
                else if (GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    _RelativePath = value;
                }
            }
        }
        private string _Name = null;
        /// <summary>
        /// Optional: checked only in its setter, not in VerifyRequirements.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (value == null)
                {
                    _Name = value;
                }
                else if (GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    _Name = value;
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
            // Trims first, turning an all-blank value into null, so "  Docs" becomes "Docs" before
            // Validate_DisplayName_String sees it. Like Name, it is not rechecked by
            // VerifyRequirements.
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
        /// Validated as a file name here, and again in VerifyRequirements when set.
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
        /// Kept as a string and written back unchanged. Its format is whatever
        /// Validate_IconIndex_String accepts.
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
        private string _Description = null;
        /// <summary>
        /// Uses Validate_Description_String, the same check that VerifyRequirements applies.
        /// </summary>
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (value == null)
                {
                    _Description = value;
                }
                else if (GeneralTypes.Statics.Validate_Description_String(value))
                {
                    _Description = value;
                }
            }
        }
        /// <summary>
        /// A sticky flag set during reading on any rejected or unknown attribute, exception or
        /// failed requirement. Only Clear resets it.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// With a null node, the instance stays empty after Clear, which DeepClone relies on.
        /// </summary>
        public Folder(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Resets the backing fields directly instead of through the validating setters.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            _KnownFolder = null;
            _RelativePath = null;
            _Name = null;
            _DisplayName = null;
            _Icon = null;
            _IconIndex = null;
            _Description = null;
        }

        /// <summary>
        /// Each non-null value is copied through its setter. Comments and IsBadEntry are not
        /// copied, so the clone has an empty comment list and IsBadEntry false.
        /// </summary>
        public Folder DeepClone()
        {
            Folder newNode = new Folder(null);
            if (_KnownFolder != null)
            {
                newNode.KnownFolder = (string)_KnownFolder.Clone();
            }
            if (_RelativePath != null)
            {
                newNode.RelativePath = (string)_RelativePath.Clone();
            }
            if (_Name != null)
            {
                newNode.Name = (string)_Name.Clone();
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
            if (_Description != null)
            {
                newNode.Description = (string)_Description.Clone();
            }
            return newNode;
        }

        /// <summary>
        /// Returns an unattached desktop10 Folder element. Its attributes follow a fixed order and
        /// are unprefixed, and the comments come after them as children.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers desktop10 only if the shared list lacks its URI. It then looks it up
            // again, so the stored Key and Value serve as the prefix and namespace URI.
            NameSpace nsDefinition = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nsDefinition == null)
            {
                NameSpaceDefinitions.AddToList("desktop10", DeclareNameSpace.uri);
                nsDefinition = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode targetNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                nsDefinition.Key, "Folder", nsDefinition.Value);
            if (KnownFolder != null)
            {
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("KnownFolder");
                imageAttribute.Value = KnownFolder;
                targetNode.Attributes.Append(imageAttribute);
            }
            if (RelativePath != null)
            {
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("RelativePath");
                imageAttribute.Value = RelativePath;
                targetNode.Attributes.Append(imageAttribute);
            }
            if (Name != null)
            {
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("Name");
                imageAttribute.Value = Name;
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
            if (Description != null)
            {
                XmlAttribute imageAttribute = WriteManifestDoc.CreateAttribute("Description");
                imageAttribute.Value = Description;
                targetNode.Attributes.Append(imageAttribute);
            }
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
        /// Only attributes are read; children such as comments are not examined. Each attribute has
        /// its own try block, so one failure does not stop the rest.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute subNode in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(subNode.Name))
                    {
                        case "KnownFolder":
                            // If the setter rejects the value, KnownFolder keeps its earlier
                            // value. The comparison then fails, and the attribute is logged as
                            // bad.
                            KnownFolder = subNode.Value;
                            if (!subNode.Value.Equals(KnownFolder))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        case "RelativePath":
                            RelativePath = subNode.Value;
                            if (!subNode.Value.Equals(RelativePath))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        case "Name":
                            Name = subNode.Value;
                            if (!subNode.Value.Equals(Name))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        case "DisplayName":
                            // A padded value such as " Docs " is stored trimmed and so fails the
                            // comparison. An empty value fails too, because it stores null.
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
                        case "Description":
                            Description = subNode.Value;
                            if (!subNode.Value.Equals(Description))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.Value);
                            }
                            break;
                        // Names not listed, matched case-sensitively after Trim_NS, are logged as
                        // unknown and discarded.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(subNode.Name, subNode.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Checked once all attributes are read, so a missing KnownFolder or RelativePath is
            // caught here.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Returns false at the first failed rule. Name and DisplayName are not checked here.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (KnownFolder == null)
            {
                return false;
            }
            // Revalidates KnownFolder, which its setter already checked.
            if (!Statics.Validate_KnownFolder_String(KnownFolder))
            {
                return false;
            }
            // RelativePath only has to be present; its content is not rechecked here.
            if (RelativePath == null)
            {
                return false;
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
            if (Description != null)
            {
                if (!Statics.Validate_Description_String(Description))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
