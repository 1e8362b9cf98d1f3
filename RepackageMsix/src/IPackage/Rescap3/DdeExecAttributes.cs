/*
 * Holds four optional DDE execution strings for an element in the rescap3 namespace, read from and
 * written back to manifest XML. The constructor clears the object and, given a node, parses its
 * attributes through setters that accept only null or values passing Validate_NonEmpty_String.
 * Comment children are kept, and anything else is reported and sets IsBadEntry. CreateNode writes
 * the element under a name chosen by the caller, with one attribute per non-null value and the
 * kept comments as children. DeclareNameSpace here resolves to the Rescap3 class declared
 * alongside DesktopAppMigration.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Rescap3
{
    /// <summary>
    /// Each property keeps its last accepted value, and none of the four has to be present.
    /// </summary>
    public class DdeExecAttributes
    {
        /// <summary>
        /// Raised by any rejected value, unknown attribute, unknown child or exception during
        /// parsing; only Clear sets it back to false.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// Comment texts found under the element, after passing through FormatComment, kept in
        /// document order and written back by CreateNode.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _DdeExecCommand;
        public string DdeExecCommand
        {
            get
            {
                return _DdeExecCommand;
            }
            set
            {
                // Null is always accepted so Clear can empty the property. Any other value must
                // pass Validate_NonEmpty_String; otherwise the assignment is dropped without error
                // and the earlier value remains. The other three properties follow the same rule.
                if ((value == null) || (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
                {
                    _DdeExecCommand = value;
                }
            }
        }
        private string _DdeExecApplication;
        public string DdeExecApplication
        {
            get
            {
                return _DdeExecApplication;
            }
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
                {
                    _DdeExecApplication = value;
                }
            }
        }
        private string _DdeExecTopic;
        public string DdeExecTopic
        {
            get
            {
                return _DdeExecTopic;
            }
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
                {
                    _DdeExecTopic = value;
                }
            }
        }
        private string _DdeExecIfExec;
        public string DdeExecIfExec
        {
            get
            {
                return _DdeExecIfExec;
            }
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_NonEmpty_String(value)))
                {
                    _DdeExecIfExec = value;
                }
            }
        }

        public DdeExecAttributes(XmlNode node)
        {
            // Clear gives a known empty state first, so parsing only fills in what the node
            // provides.
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            DdeExecCommand = null;
            DdeExecApplication = null;
            DdeExecTopic = null;
            DdeExecIfExec = null;
            return;
        }
        public DdeExecAttributes DeepClone()
        {
            // The clone is built from a null node and filled through the setters; strings are
            // immutable, and string.Clone hands back the same instance.
            DdeExecAttributes MyClone = new DdeExecAttributes(null);
            if (_DdeExecCommand != null)
            {
                MyClone.DdeExecCommand = (string)_DdeExecCommand.Clone();
            }
            if (_DdeExecApplication != null)
            {
                MyClone.DdeExecApplication = (string)_DdeExecApplication.Clone();
            }
            if (_DdeExecTopic != null)
            {
                MyClone.DdeExecTopic = (string)_DdeExecTopic.Clone();
            }
            if (_DdeExecIfExec != null)
            {
                MyClone.DdeExecIfExec = (string)_DdeExecIfExec.Clone();
            }
            return MyClone;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            // Looks up the rescap3 entry by uri and registers it with the rescap3 prefix if
            // absent, so later elements find the same entry.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // Node_Name sets the local name, so this type can write differently named elements
            // that carry these attributes.
            XmlNode CreatedNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, Node_Name, ns.Value);

            if (DdeExecCommand != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("DdeExecCommand");
                attribute.Value = DdeExecCommand;
                CreatedNode.Attributes.Append(attribute);
            }
            if (DdeExecApplication != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("DdeExecApplication");
                attribute.Value = DdeExecApplication;
                CreatedNode.Attributes.Append(attribute);
            }
            if (DdeExecTopic != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("DdeExecTopic");
                attribute.Value = DdeExecTopic;
                CreatedNode.Attributes.Append(attribute);
            }
            if (DdeExecIfExec != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("DdeExecIfExec");
                attribute.Value = DdeExecIfExec;
                CreatedNode.Attributes.Append(attribute);
            }

            // Comments are appended after all attributes are set, so each becomes a child of the
            // element in the order it was read.
            if(XmlCommentList != null)
            {
                foreach(string comment in XmlCommentList)
                {
                    XmlComment CreatedComment = WriteManifestDoc.CreateComment(comment);
                    CreatedNode.AppendChild(CreatedComment);
                }
            }

            return CreatedNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Each attribute is handled in its own try block, so one failure is logged and the
            // rest are still read.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "DdeExecCommand":
                            {
                                // Example: if the validator accepts DdeExecCommand="open", the
                                // stored value equals the text and nothing is logged. If it
                                // rejects the value, the property stays null, Equals(null) is
                                // false, and the value is logged as bad.
                                DdeExecCommand = attribute.Value;
                                if (!attribute.Value.Equals(DdeExecCommand))
                                {
                                    IsBadEntry=true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;
                        case "DdeExecApplication":
                            {
                                DdeExecApplication = attribute.Value;
                                if (!attribute.Value.Equals(DdeExecApplication))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;
                        case "DdeExecTopic":
                            {
                                DdeExecTopic = attribute.Value;
                                if (!attribute.Value.Equals(DdeExecTopic))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;
                        case "DdeExecIfExec":
                            {
                                DdeExecIfExec = attribute.Value;
                                if (!attribute.Value.Equals(DdeExecIfExec))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;
                        // Any attribute outside the four names is logged as unknown and marks the
                        // entry bad.
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            }
                            break;
                    }
                }

                catch (Exception Error)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(Error, node.Name);
                }
            }
            // Only comment children are kept; any other child name falls to the default, is logged
            // as an unknown element and marks the entry bad.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (childNode.Name.Trim_NS())
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            }
                            break;
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            }
                            break;
                    }
                }
                catch (Exception Error)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(Error, node.Name);
                }
            }
            // VerifyRequirements always returns true, so this branch is never taken for this type.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// No attribute is required, so even an element with none of the four is accepted.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
