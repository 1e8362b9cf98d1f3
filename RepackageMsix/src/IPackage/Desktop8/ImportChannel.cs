/*
 * Models a desktop8 ImportChannel element with a required Name attribute, optional text content
 * and preserved XML comments. Reading goes through the property setters, which quietly refuse
 * invalid values. The reader then compares what was stored with the raw value to detect a refusal
 * and report it. Problems set IsBadEntry and are logged through the RepackageMsix event helpers
 * instead of being thrown, and VerifyRequirements runs last to require a Name. CreateNode writes
 * the element back under the desktop8 prefix from the shared NameSpaces list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop8
{
    public class ImportChannel
    {
        public bool IsBadEntry;
        private string _Name;
        public string ValueAsText { get; set; }
        /// <summary>
        /// When a non-null value fails Validate_URI_String, the setter keeps the old value and
        /// raises no error. Callers can detect the refusal only by reading Name back.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_URI_String(value))
                {
                    _Name = value;
                }
            }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public ImportChannel(XmlNode node)
        {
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
            ValueAsText = null;
            Name = null;
        }

        /// <summary>
        /// Name is assigned through the setter, so it is validated again, while ValueAsText is
        /// copied without checks. Comments are not carried into the copy, and IsBadEntry starts
        /// false.
        /// </summary>
        public ImportChannel DeepClone()
        {
            ImportChannel returnValue = new ImportChannel(null);
            if (ValueAsText != null)
            {
                returnValue.ValueAsText = (String)ValueAsText.Clone();
            }
            if (_Name != null)
            {
                returnValue.Name = (String)_Name.Clone();
            }
            return returnValue;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace item = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (item == null)
            {
                NameSpaceDefinitions.AddToList("desktop8", DeclareNameSpace.uri);
                item = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode returnValue = WriteManifestDoc.CreateNode(XmlNodeType.Element, item.Key, "ImportChannel", item.Value);
            if (ValueAsText != null)
            {
                // The text is set as InnerText, so any markup characters in ValueAsText are
                // escaped instead of being parsed into child nodes.
                returnValue.InnerText = ValueAsText;
            }
            // The attribute is created without a prefix, so it sits in no namespace even though
            // the element uses the desktop8 one.
            if (_Name != null)
            {
                XmlAttribute newAttributeNode = WriteManifestDoc.CreateAttribute("Name");
                newAttributeNode.Value = Name;
                returnValue.Attributes.Append(newAttributeNode);
            }
            // Comments are appended after the text. For example, reading "a<!--c-->b" stores text
            // "b" and comment "c", which is written back as "b<!--c-->".
            if (XmlCommentList != null)
            {
                foreach (String listItem in XmlCommentList)
                {
                    XmlComment newNode = WriteManifestDoc.CreateComment(listItem);
                    returnValue.AppendChild(newNode);
                }
            }
            return returnValue;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute eachAttribute in node.Attributes)
            {
                try
                {
                    String sName = GeneralTypes.Statics.Trim_NS(eachAttribute.Name);
                    switch (sName)
                    {
                        case "Name":
                            {
                                // Clear left Name null, so a refused value keeps Name null and
                                // Equals returns false, and the value is logged as bad.
                                // VerifyRequirements then reports the missing Name as well.
                                Name = eachAttribute.Value;
                                if (!eachAttribute.Value.Equals(Name))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, eachAttribute.Name, eachAttribute.Value);
                                }
                                break;
                            }
                        // Name is the only attribute allowed, so any other attribute marks the
                        // entry bad.
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(eachAttribute.Name, eachAttribute.Value, node.Name);
                                break;
                            }
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode eachChild in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(eachChild.Name))
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(eachChild.InnerText));
                                break;
                            }
                        // ValueAsText is overwritten for each text child, so when comments split
                        // the content, the last text run wins.
                        case "#text":
                            {
                                ValueAsText = eachChild.InnerText;
                                if (!eachChild.InnerText.Equals(ValueAsText))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, eachChild.Name, eachChild.InnerText);
                                }
                                break;
                            }
                        // Any other child is logged but leaves IsBadEntry unchanged.
                        default:
                            {
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, eachChild.Name);
                                break;
                            }

                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Name is the only required value, and an empty text body is allowed.
        /// </summary>
        private Boolean VerifyRequirements()
        {
            if (Name == null)
            {
                return false;
            }
            return true;
        }

    }
}
