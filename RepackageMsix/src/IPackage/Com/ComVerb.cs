/*
 * Reads one Verb element in the manifest namespace bound to prefix com, holds its four string
 * attributes, and writes them back as a new element. The constructor calls Clear and then
 * ReadInXmlNodeData. Each attribute is assigned through a property setter that stores only null or
 * a value its validator accepts. The reader then compares the stored value with the raw text to
 * detect a rejection. Reading never throws to the caller: each problem sets IsBadEntry and is sent
 * to the event log, so callers must test IsBadEntry after construction. CreateNode and DeepClone
 * work only from the stored fields.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix.IPackage.Com
{
    public class ComVerb
    {
        /// <summary>
        /// Once set, this flag stays set until Clear runs. It is raised by an unknown attribute,
        /// any child other than a comment, a value its setter rejects, an exception while reading,
        /// or missing required attributes.
        /// </summary>
        public bool IsBadEntry = false;

        private string _Id; // required
        public string Id
        {
            get { return _Id; }
            set
            {
                // A value that fails validation is dropped without an exception, and the previous
                // value stays. The reader notices this only by comparing the property with the
                // attribute text afterwards.
                if (value is null || value.Validate_VerbIndexCom_String())
                    _Id = value;
            }
        }

        private string _DisplayName; // required
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                // The value is trimmed and an all-blank value becomes null. For example, " Open "
                // is stored as "Open", so the reader sees that it differs from the raw text and
                // flags the entry even though a value was kept.
                string NewValue = value?.Trim();
                if (NewValue?.Length == 0)
                    NewValue = null;

                if (NewValue is null || NewValue.Validate_DisplayName_String())
                    _DisplayName = NewValue;
            }
        }

        private string _AppendMenuFlag; // required
        public string AppendMenuFlag
        {
            get { return _AppendMenuFlag; }
            set
            {
                if (value is null || value.Validate_AppendMenuCom_String())
                    _AppendMenuFlag = value;
            }
        }

        private string _OleVerbFlag; // required
        public string OleVerbFlag
        {
            get { return _OleVerbFlag; }
            set
            {
                if (value is null || value.Validate_OleVerbCom_String())
                    _OleVerbFlag = value;
            }
        }

        // **********

        public List<string> XmlCommentList { get; set; } = new List<string>();

        // **********

        public ComVerb(XmlNode node)
        {
            // Reset first so every field starts null before reading. With a null node nothing is
            // read or logged, which DeepClone relies on to get an empty target.
            Clear();

            if (node is not null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Id = null;
            DisplayName = null;
            AppendMenuFlag = null;
            OleVerbFlag = null;
        }

        public ComVerb DeepClone()
        {
            // Only the four attributes are copied, and they go through the setters again. The
            // clone therefore has an empty comment list and IsBadEntry false.
            ComVerb CloneTarget = new ComVerb(null);

            if (_Id is not null) CloneTarget.Id = (string)_Id.Clone();
            if (_DisplayName is not null) CloneTarget.DisplayName = (string)_DisplayName.Clone();
            if (_AppendMenuFlag is not null) CloneTarget.AppendMenuFlag = (string)_AppendMenuFlag.Clone();
            if (_OleVerbFlag is not null) CloneTarget.OleVerbFlag = (string)_OleVerbFlag.Clone();
            return CloneTarget;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Find the prefix registered for DeclareNameSpace.uri. If there is none, register
            // prefix com in the shared NameSpaceDefinitions and look it up again, so the
            // declaration is added only the first time it is needed.
            NameSpace DeclareNameSpaceTarget = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (DeclareNameSpaceTarget is null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                DeclareNameSpaceTarget = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // Key is passed as the element prefix and Value as its namespace URI, giving a
            // prefixed Verb element in that namespace.
            XmlNode ElementNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpaceTarget.Key, "Verb", DeclareNameSpaceTarget.Value);

            // Attributes are created without prefix or namespace, and only for non-null fields. A
            // field left null by a rejected or missing value is simply absent from the output.
            if (Id is not null)
            {
                XmlAttribute Attrib = WriteManifestDoc.CreateAttribute("Id");
                Attrib.Value = Id;
                _ = ElementNode.Attributes.Append(Attrib);
            }
            if (DisplayName is not null)
            {
                XmlAttribute Attrib = WriteManifestDoc.CreateAttribute("DisplayName");
                Attrib.Value = DisplayName;
                _ = ElementNode.Attributes.Append(Attrib);
            }
            if (AppendMenuFlag is not null)
            {
                XmlAttribute Attrib = WriteManifestDoc.CreateAttribute("AppendMenuFlag");
                Attrib.Value = AppendMenuFlag;
                _ = ElementNode.Attributes.Append(Attrib);
            }
            if (OleVerbFlag is not null)
            {
                XmlAttribute Attrib = WriteManifestDoc.CreateAttribute("OleVerbFlag");
                Attrib.Value = OleVerbFlag;
                _ = ElementNode.Attributes.Append(Attrib);
            }
            // Stored comments become child comment nodes in the order they were read.
            if (XmlCommentList is not null)
                foreach (string XmlComment in XmlCommentList)
                {
                    XmlComment SubElementComment = WriteManifestDoc.CreateComment(XmlComment);
                    _ = ElementNode.AppendChild(SubElementComment);
                }

            return ElementNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute XmlAttrib in node.Attributes)
            {
                try
                {
                    // The name is matched after Trim_NS, while the log calls receive the full
                    // attribute name.
                    switch (XmlAttrib.Name.Trim_NS())
                    {
                        case "Id":
                            // Assign through the setter, then compare. If the validator rejected
                            // the text, Id keeps its earlier value (null after Clear), Equals
                            // returns false, and the entry is flagged.
                            Id = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(Id))
                                IsBadEntry = true;
                            break;

                        case "DisplayName":
                            // With DisplayName the comparison also fails for text that trimming
                            // changed or that was all blank, because the setter stores the trimmed
                            // value or null.
                            DisplayName = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(DisplayName))
                                IsBadEntry = true;
                            break;

                        case "AppendMenuFlag":
                            AppendMenuFlag = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(AppendMenuFlag))
                                IsBadEntry = true;
                            break;

                        case "OleVerbFlag":
                            OleVerbFlag = XmlAttrib.Value;
                            if (!XmlAttrib.Value.Equals(OleVerbFlag))
                                IsBadEntry = true;
                            break;

                        // Any attribute name not listed above flags the entry and is logged but
                        // otherwise ignored.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(XmlAttrib.Name, XmlAttrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from one attribute is logged and flagged, and the loop goes on
                    // with the next attribute.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode XmlSubNode in node.ChildNodes)
            {
                try
                {
                    // Only comment nodes are accepted as children, matched on the exact name
                    // "#comment". Any other node, including a text node named "#text", flags the
                    // entry.
                    if (XmlSubNode.Name == "#comment")
                        XmlCommentList.Add(FormatComment(XmlSubNode.InnerText));
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, XmlSubNode.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Checked after every attribute and child has been read. A rejected value leaves its
            // field null, so it is reported a second time here as a missing requirement.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        // ###########################################

        private bool VerifyRequirements()
        {
            // All four attributes must end up non-null. For example, an element carrying only Id
            // and DisplayName fails because AppendMenuFlag and OleVerbFlag stay null.
            if (Id is  null || DisplayName is null || AppendMenuFlag is null || OleVerbFlag is null)
                return false;
            return true;
        }
    }
}
