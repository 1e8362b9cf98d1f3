/*
 * Models a desktop7 SystemFileAssociation element: a required FileType and seven optional text
 * attributes, with comment children kept as text. Each property setter accepts null or a validated
 * value and otherwise ignores the assignment. ReadInXmlNodeData assigns the raw attribute text and
 * compares it with what was stored to detect rejections, setting IsBadEntry and logging.
 * CreateNode writes the non-null attributes in a fixed order under the desktop7 prefix,
 * registering it in the shared NameSpaces list if needed, and appends the comments last. DeepClone
 * rebuilds an instance through the same setters.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GeneralTypes = RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Desktop7
{
    public class SystemFileAssociation
    {
        /// <summary>
        /// Set by any rejected or unknown attribute, an exception, or a missing FileType. Only
        /// Clear resets it.
        /// </summary>
        public bool IsBadEntry;

        private string _FileType;
        public string FileType
        {
            get
            {
                return _FileType;
            }
            // FileType uses Validate_FileType_String. A failing value is dropped and the old one
            // kept, which is what the read loop checks for.
            set
            {
                if ((value == null) || GeneralTypes.Statics.Validate_FileType_String(value))
                    _FileType = value;
            }
        }

        private string _FullDetails;
        public string FullDetails
        {
            get
            {
                return _FullDetails;
            }
            // FullDetails and the six setters after it share this rule: null clears, and anything
            // else is stored only if Validate_NonEmpty_String accepts it.
            set
            {
                if ((value == null) || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _FullDetails = value;
            }
        }

        private string _PreviewDetails;
        public string PreviewDetails
        {
            get
            {
                return _PreviewDetails;
            }
            set
            {
                if ((value == null) || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _PreviewDetails = value;
            }
        }

        private string _PreviewTitle;
        public string PreviewTitle
        {
            get
            {
                return _PreviewTitle;
            }
            set
            {
                if ((value == null) || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _PreviewTitle = value;
            }
        }

        private string _TileInfo;
        public string TileInfo
        {
            get
            {
                return _TileInfo;
            }
            set
            {
                if ((value == null) || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _TileInfo = value;
            }
        }

        private string _ExtendedTileInfo;
        public string ExtendedTileInfo
        {
            get
            {
                return _ExtendedTileInfo;
            }
            set
            {
                if ((value == null) || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _ExtendedTileInfo = value;
            }
        }

        private string _InfoTip;
        public string InfoTip
        {
            get
            {
                return _InfoTip;
            }
            set
            {
                if ((value == null) || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _InfoTip = value;
            }
        }

        private string _QuickTip;
        public string QuickTip
        {
            get
            {
                return _QuickTip;
            }
            set
            {
                if ((value == null) || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                    _QuickTip = value;
            }
        }

        /// <summary>
        /// Formatted comment texts from the element's comment children, written back after the
        /// attributes.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public SystemFileAssociation(XmlNode node)
        {
            // Clearing first gives a null node an empty entry with IsBadEntry false, which
            // DeepClone builds on.
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }

        /// <summary>
        /// Assigning null through each setter always succeeds, so every field ends up null.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            FileType = null;
            FullDetails = null;
            PreviewDetails = null;
            PreviewTitle = null;
            TileInfo = null;
            ExtendedTileInfo = null;
            InfoTip = null;
            QuickTip = null;
        }

        public SystemFileAssociation DeepClone()
        {
            // Each non-null string is assigned through its setter, so it is validated again on the
            // way into the clone.
            SystemFileAssociation clone = new SystemFileAssociation(null);

            if (_FileType != null)
                clone.FileType = (string)_FileType.Clone();
            if (_FullDetails != null)
                clone.FullDetails = (string)_FullDetails.Clone();
            if (_PreviewDetails != null)
                clone.PreviewDetails = (string)_PreviewDetails.Clone();
            if (_PreviewTitle != null)
                clone.PreviewTitle = (string)_PreviewTitle.Clone();
            if (_TileInfo != null)
                clone.TileInfo = (string)_TileInfo.Clone();
            if (_ExtendedTileInfo != null)
                clone.ExtendedTileInfo = (string)_ExtendedTileInfo.Clone();
            if (_InfoTip != null)
                clone.InfoTip = (string)_InfoTip.Clone();
            if (_QuickTip != null)
                clone.QuickTip = (string)_QuickTip.Clone();
            return clone;
        }

        /// <summary>
        /// Returns false for any argument, because none of this element's attributes hold a class
        /// id.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return false;
        }

        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the prefix as "desktop7" if it is missing and looks it up again, so ns is
            // non-null and later elements reuse the same prefix.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode result = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "SystemFileAssociation", ns.Value);

            // Attributes are written unprefixed, only when set, in the fixed order FileType,
            // FullDetails, PreviewDetails, PreviewTitle, TileInfo, ExtendedTileInfo, InfoTip,
            // QuickTip, whatever their order in the source.
            if (FileType != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("FileType");
                attr.Value = FileType;
                result.Attributes.Append(attr);
            }
            if (FullDetails != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("FullDetails");
                attr.Value = FullDetails;
                result.Attributes.Append(attr);
            }
            if (PreviewDetails != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("PreviewDetails");
                attr.Value = PreviewDetails;
                result.Attributes.Append(attr);
            }
            if (PreviewTitle != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("PreviewTitle");
                attr.Value = PreviewTitle;
                result.Attributes.Append(attr);
            }
            if (TileInfo != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("TileInfo");
                attr.Value = TileInfo;
                result.Attributes.Append(attr);
            }
            if (ExtendedTileInfo != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("ExtendedTileInfo");
                attr.Value = ExtendedTileInfo;
                result.Attributes.Append(attr);
            }
            if (InfoTip != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("InfoTip");
                attr.Value = InfoTip;
                result.Attributes.Append(attr);
            }
            if (QuickTip != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("QuickTip");
                attr.Value = QuickTip;
                result.Attributes.Append(attr);
            }

            // Do comment stuff last

            if (XmlCommentList != null)
                foreach(string comment in XmlCommentList)
                {
                    // Comments are appended after the attributes. Since this method adds no child
                    // elements, they are the element's only child nodes.
                    XmlComment xCmt = WriteManifestDoc.CreateComment(comment);
                    result.AppendChild(xCmt);
                }

            return result;
        }

        /// <summary>
        /// Attributes are read first, then children, then the FileType requirement. Each attribute
        /// and child has its own try block, so one failure does not stop the rest.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // Each known name goes through its setter and then a raw-versus-stored
                    // comparison. A mismatch means the setter rejected the text, which is logged
                    // with the node name, attribute name and value.
                    switch (GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        case "FileType":
                            FileType = attr.Value;
                            // Example: if Validate_FileType_String rejects the text, FileType
                            // keeps its earlier value, null after Clear, so
                            // attr.Value.Equals(null) is false and the entry is flagged.
                            if (!attr.Value.Equals(FileType))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "FullDetails":
                            FullDetails = attr.Value;
                            if (!attr.Value.Equals(FullDetails))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "PreviewDetails":
                            PreviewDetails = attr.Value;
                            if (!attr.Value.Equals(PreviewDetails))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "PreviewTitle":
                            PreviewTitle = attr.Value;
                            if (!attr.Value.Equals(PreviewTitle))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "TileInfo":
                            TileInfo = attr.Value;
                            if (!attr.Value.Equals(TileInfo))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "ExtendedTileInfo":
                            ExtendedTileInfo = attr.Value;
                            if (!attr.Value.Equals(ExtendedTileInfo))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "InfoTip":
                            InfoTip = attr.Value;
                            if (!attr.Value.Equals(InfoTip))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        case "QuickTip":
                            QuickTip = attr.Value;
                            if (!attr.Value.Equals(QuickTip))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;
                        // An attribute with any other name is logged as unknown and flags the
                        // entry.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childnode.Name))
                    {
                        case "#comment":
                            // Comment children are kept after StaticClass.FormatComment.
                            XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText));
                            break;

                        // Other children are logged as unknown elements but, unlike unknown
                        // attributes, do not set IsBadEntry; in this loop only an exception does.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Runs after both loops, so a FileType that was missing or rejected is reported once
            // as a missing requirement.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Only FileType is required; the seven text attributes may all be absent.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (FileType == null)
                return false;
            return true;
        }
    }
}
