/*
 * Parses a manifest DataFormats element into two validated default attributes, a list of child
 * DataFormat entries and its comments, and writes the same data back out as an element. The
 * constructor runs Clear and, when given a node, reads attributes, then child nodes, then checks
 * that a default is present. Problems never throw: they set IsBadEntry and are logged. Child
 * DataFormat elements are built by their own constructor and are kept only if they report no
 * problem. When writing, the com5 namespace is registered before any element is created, so the
 * DataFormat children can look it up.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com5
{
    /// <summary>
    /// The set of clipboard data formats of a COM class, with its default format.
    /// </summary>
    public class DataFormats
    {
        // <DataFormats>
        public bool IsBadEntry;

        /// <summary>
        /// Specifies the default clipboard format name.
        /// The value for this property must be non-empty.
        /// </summary>
        private string _DefaultFormatName;
        /// <summary>
        /// The setter ignores a non-null value that fails validation and keeps the previous value,
        /// while null always clears it. The reader relies on this by comparing the stored value
        /// with the raw attribute afterward.
        /// </summary>
        public string DefaultFormatName
        {
            get => _DefaultFormatName;
            set { if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value)) { _DefaultFormatName = value; } }
        }
        /// <summary>
        /// Specifies the default clipboard format using a hexadecimal value.
        /// </summary>
        private string _DefaultStandardFormat;
        public string DefaultStandardFormat
        {
            get => _DefaultStandardFormat;
            // The same rule as DefaultFormatName applies: a string rejected by
            // Validate_HexadecimalCom_String is dropped without any error.
            set { if (value == null || GeneralTypes.Statics.Validate_HexadecimalCom_String(value)) { _DefaultStandardFormat = value; } }
        }

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public List<DataFormat> DataFormatList { get; set; } = new List<DataFormat>();


        public DataFormats(XmlNode node)
        {
            Clear();
            if (node is not null) ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            DefaultFormatName = null;
            DefaultStandardFormat = null;

            // The list is replaced with a new instance rather than emptied, so a list reference
            // handed out earlier keeps its entries.
            DataFormatList = new List<DataFormat>();
            // </DataFormats>
        }



        /// <summary>
        /// Values go back through the setters and so are validated again, and each child is copied
        /// with its own DeepClone. The clone starts with an empty comment list and IsBadEntry
        /// false.
        /// </summary>
        public DataFormats DeepClone()
        {
            DataFormats tmp = new DataFormats(null);

            if (_DefaultFormatName != null) { tmp.DefaultFormatName = (string)_DefaultFormatName.Clone(); }
            if (_DefaultStandardFormat != null) { tmp.DefaultStandardFormat = (string)_DefaultStandardFormat.Clone(); }

            foreach (DataFormat tmpDataFormat in DataFormatList)
                tmp.DataFormatList.Add(tmpDataFormat.DeepClone());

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
            NameSpace TmpNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // When the caller's set lacks the namespace, the com5 prefix is added and the
            // namespace is looked up again. DataFormat.CreateNode only looks it up and never adds
            // it, so this must happen before the children are written.
            if (TmpNameSpace == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                TmpNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, TmpNameSpace.Key, "DataFormats", TmpNameSpace.Value);

            if (DefaultFormatName != null) { XmlAttribute atDefaultFormatName = WriteManifestDoc.CreateAttribute("DefaultFormatName"); atDefaultFormatName.Value = DefaultFormatName; node.Attributes.Append(atDefaultFormatName); }
            if (DefaultStandardFormat != null) { XmlAttribute atDefaultStandardFormat = WriteManifestDoc.CreateAttribute("DefaultStandardFormat"); atDefaultStandardFormat.Value = DefaultStandardFormat; node.Attributes.Append(atDefaultStandardFormat); }

            // Children are appended before the comments. Comments that sat between DataFormat
            // elements in the source therefore come out after all of them.
            foreach (DataFormat tmpDataFormat in DataFormatList)
            {
                XmlNode TmpXmlNode = tmpDataFormat.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                node.AppendChild(TmpXmlNode);
            }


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

            foreach (XmlAttribute xmln in node.Attributes)
            {
                // Each attribute has its own try block, so an exception on one is logged and the
                // remaining attributes are still read.
                try
                {
                    switch (xmln.Name.Trim_NS())
                    {
                        // The raw text is compared with the stored property to catch a value the
                        // setter rejected. For example, a DefaultStandardFormat that fails the
                        // hexadecimal check leaves the property null, Equals returns false, and
                        // the entry is flagged.
                        case "DefaultFormatName": DefaultFormatName = xmln.Value; if (!xmln.Value.Equals(DefaultFormatName)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;
                        case "DefaultStandardFormat": DefaultStandardFormat = xmln.Value; if (!xmln.Value.Equals(DefaultStandardFormat)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;

                        // Any attribute other than the two defaults marks the entry bad, even
                        // though reading continues.
                        default: IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xmln.Name, xmln.Value, node.Name); break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            foreach (XmlNode xmln in node.ChildNodes)
            {
                try
                {
                    switch (xmln.Name.Trim_NS())
                    {
                        case "#comment": XmlCommentList.Add(xmln.InnerText.FormatComment()); break;
                        case "DataFormat":
                            {
                                DataFormat tmpData = new DataFormat(xmln);
                                // A child that reports a problem is dropped rather than kept, and
                                // it also marks this parent bad, with the child's inner XML
                                // logged.
                                if (tmpData.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.InnerXml); }
                                else DataFormatList.Add(tmpData);
                                break;
                            }

                        // Unknown child elements are logged but, unlike unknown attributes, do not
                        // set IsBadEntry.
                        default: RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xmln.Name); break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }


            // One of the two default attributes is required; an empty DataFormat list is accepted.
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        } // private void ReadInXmlNodeData(XmlNode node)



        /// <summary>
        /// Returns false only when both defaults are null, which includes the case where the
        /// setters rejected both values.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (DefaultFormatName == null && DefaultStandardFormat == null) return false;
            return true;
        } // private bool VerifyRequirements()
    } // public class DataFormats


}
