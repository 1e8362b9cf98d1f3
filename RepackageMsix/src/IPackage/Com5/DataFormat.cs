using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com5
{
    /// <summary>
    /// A clipboard data format supported by a COM class, read from and written to the package manifest.
    /// </summary>
    public class DataFormat
    {
        // <DataFormat>
        public bool IsBadEntry;

        /// <summary>
        /// Specifies the clipboard format name.
        /// The value for this property must be non-empty.
        /// </summary>
        private string _FormatName;
        public string FormatName
        {
            get => _FormatName;
            // A value that fails validation is dropped and the previous value is kept, so a caller
            // can detect rejection by reading the property back and comparing.
            set { if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value)) { _FormatName = value; } }
        }
        /// <summary>
        /// Specifies the clipboard format using a hexadecimal value.
        /// Value must be hexadecimal 
        /// </summary>
        private string _StandardFormat;
        public string StandardFormat
        {
            get => _StandardFormat;
            // Same rule as FormatName: an invalid hexadecimal string leaves the old value in place
            // and no exception is raised.
            set { if (value == null || GeneralTypes.Statics.Validate_HexadecimalCom_String(value)) { _StandardFormat = value; } }
        }
        /// <summary>
        /// Specifies the aspect flag of the data format.
        /// </summary>
        private string _AspectFlag;
        public string AspectFlag
        {
            get => _AspectFlag;
            set { if (value == null || GeneralTypes.Statics.Validate_AspectCom_String(value)) { _AspectFlag = value; } }
        }
        /// <summary>
        /// Specifies the storage medium flag of the data format.
        /// </summary>
        private string _MediumFlag;
        public string MediumFlag
        {
            get => _MediumFlag;
            set { if (value == null || GeneralTypes.Statics.Validate_MediumCom_String(value)) { _MediumFlag = value; } }
        }
        /// <summary>
        /// Specifies the direction in which the data format is supported.
        /// </summary>
        private string _Direction;
        public string Direction
        {
            get => _Direction;
            set { if (value == null || GeneralTypes.Statics.Validate_DataFormatDirectionCom_String(value)) { _Direction = value; } }
        }

        public List<string> XmlCommentList { get; set; } = new List<string>();


        /// <summary>
        /// Passing null builds an empty entry with every attribute unset, which DeepClone relies
        /// on.
        /// </summary>
        public DataFormat(XmlNode node)
        {
            // Clear runs before reading so that every field starts as null and IsBadEntry starts
            // false.
            Clear();
            if (node is not null) ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            FormatName = null;
            StandardFormat = null;
            AspectFlag = null;
            MediumFlag = null;
            Direction = null;
            // </DataFormat>
        }



        /// <summary>
        /// The copy is built through the property setters, so each value is validated again; values
        /// that got in through validation pass again. XmlCommentList is not copied.
        /// </summary>
        public DataFormat DeepClone()
        {
            DataFormat tmp = new DataFormat(null);

            if (_FormatName != null) { tmp.FormatName = (string)_FormatName.Clone(); }
            if (_StandardFormat != null) { tmp.StandardFormat = (string)_StandardFormat.Clone(); }
            if (_AspectFlag != null) { tmp.AspectFlag = (string)_AspectFlag.Clone(); }
            if (_MediumFlag != null) { tmp.MediumFlag = (string)_MediumFlag.Clone(); }
            if (_Direction != null) { tmp.Direction = (string)_Direction.Clone(); }
            return tmp;
        }



        /// <summary>
        /// Creates a node for this object's data in a XmlNode object using the passed XmlDocument object
        /// </summary>
        /// <param name="WriteManifestDoc">Manifest XmlDocument </param>
        /// <param name="NameSpaceDefinitions">NameSpaces that have been passed on the node</param>
        /// <returns></returns>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // No fallback is made here when the namespace is not registered, unlike DataFormats;
            // the caller must have added the com5 namespace first, or TmpNameSpace is null and the
            // next line throws.
            NameSpace TmpNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, TmpNameSpace.Key, "DataFormat", TmpNameSpace.Value);

            // Attributes are written only when set, in a fixed order, so an unset optional value
            // never appears as an empty attribute.
            if (FormatName != null) { XmlAttribute atFormatName = WriteManifestDoc.CreateAttribute("FormatName"); atFormatName.Value = FormatName; node.Attributes.Append(atFormatName); }
            if (StandardFormat != null) { XmlAttribute atStandardFormat = WriteManifestDoc.CreateAttribute("StandardFormat"); atStandardFormat.Value = StandardFormat; node.Attributes.Append(atStandardFormat); }
            if (AspectFlag != null) { XmlAttribute atAspectFlag = WriteManifestDoc.CreateAttribute("AspectFlag"); atAspectFlag.Value = AspectFlag; node.Attributes.Append(atAspectFlag); }
            if (MediumFlag != null) { XmlAttribute atMediumFlag = WriteManifestDoc.CreateAttribute("MediumFlag"); atMediumFlag.Value = MediumFlag; node.Attributes.Append(atMediumFlag); }
            if (Direction != null) { XmlAttribute atDirection = WriteManifestDoc.CreateAttribute("Direction"); atDirection.Value = Direction; node.Attributes.Append(atDirection); }


            // Comments are appended after the attributes, so they become the element's only
            // children.
            if (XmlCommentList != null)
                foreach (string s in XmlCommentList)
                {
                    XmlComment mXmlComment = WriteManifestDoc.CreateComment(s);
                    node.AppendChild(mXmlComment);
                }
            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Each attribute is handled in its own try block, so one failure is logged and the
            // remaining attributes are still read.
            foreach (XmlAttribute xmln in node.Attributes)
            {
                try
                {
                    switch (xmln.Name.Trim_NS())
                    {
                        // The setter silently ignores an invalid value, so a mismatch between the
                        // raw text and the stored property marks the input as rejected. For
                        // example, an empty FormatName leaves the property null, Equals returns
                        // false, and the entry is flagged.
                        case "FormatName": FormatName = xmln.Value; if (!xmln.Value.Equals(FormatName)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;
                        case "StandardFormat": StandardFormat = xmln.Value; if (!xmln.Value.Equals(StandardFormat)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;
                        case "AspectFlag": AspectFlag = xmln.Value; if (!xmln.Value.Equals(AspectFlag)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;
                        case "MediumFlag": MediumFlag = xmln.Value; if (!xmln.Value.Equals(MediumFlag)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;
                        case "Direction": Direction = xmln.Value; if (!xmln.Value.Equals(Direction)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;


                        // An attribute that is not recognised makes the whole entry bad, but the
                        // attributes already read are kept.
                        default: IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xmln.Name, xmln.Value, node.Name); break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            foreach (XmlNode xmln in node.ChildNodes)
            {
                try
                {
                    // An unknown child element is only logged and does not set IsBadEntry, unlike
                    // an unknown attribute.
                    if (xmln.Name.Trim_NS() == "#comment") XmlCommentList.Add(xmln.InnerText.FormatComment());
                    else RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xmln.Name);
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }


            // FormatName or StandardFormat is required, and AspectFlag, MediumFlag and Direction are all
            // required; if one is missing or was rejected, the entry is flagged even when nothing else failed.
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        } // private void ReadInXmlNodeData(XmlNode node)



        private bool VerifyRequirements()
        {
            if ((FormatName == null && StandardFormat == null) || AspectFlag == null || MediumFlag == null || Direction == null) return false;
            return true;
        } // private bool VerifyRequirements()
    } // public class DataFormat
}
