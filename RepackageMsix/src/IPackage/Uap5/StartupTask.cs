/*
 * Models a uap5 StartupTask element, which has only attributes: a required TaskId, an optional
 * nullable Enabled flag and an optional DisplayName. Reading validates each attribute through its
 * setter, keeps child comments, and flags the entry for anything else or for a missing TaskId.
 * CreateNode writes the attributes and comments back under the uap5 namespace. Both CLSID queries
 * return false.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Xml;
using RepackageMsix.Statics;
using System.Collections.Generic;

namespace RepackageMsix.IPackage.Uap5
{
    // V6 manifest, Schemas\Extensions\uap5\uap5_Extensions.xsd
    public class StartupTask
    {
        /// <summary>
        /// Set during reading on a rejected or unknown attribute, a non-comment child, an
        /// exception, or a missing TaskId.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _TaskId;
        public string TaskId
        {
            get { return _TaskId; }
            // Values rejected by Validate_NonEmpty_String are ignored and the field keeps its
            // earlier value.
            set { if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value)) _TaskId = value; }
        }
        /// <summary>
        /// Null means the attribute was absent; otherwise it is written back as lowercase true or
        /// false.
        /// </summary>
        public bool? Enabled { get; set; }
        private string _DisplayName;
        public string DisplayName
        {
            get { return _DisplayName; }
            // Trims the value and turns a blank one into null before validating, so '  ' clears
            // the name instead of being rejected.
            set { if (value != null) { value = value.Trim(); if (value.Length == 0) { value = null; } } if (value == null || GeneralTypes.Statics.Validate_DisplayName_String(value)) _DisplayName = value; }
        }

        public StartupTask(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }
        /// <summary>
        /// Resets the flag and the comment list; it is called from the constructor, where the other
        /// properties are still null.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
        }
        public StartupTask DeepClone()
        {
            // The constructor with null reads nothing, so the copy starts with only the values set
            // below; comments and IsBadEntry are not copied.
            StartupTask clone = new StartupTask(null);
            if (_TaskId != null)
                clone.TaskId = (string)_TaskId.Clone();
            clone.Enabled = Enabled;
            if (_DisplayName != null)
                clone.DisplayName = (string)_DisplayName.Clone();
            return clone;
        }
        /// <summary>
        /// This type stores no CLSID data, so both queries return false for any input.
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
            // Finds the uap5 namespace by URI, adding it under uap5 if absent, and uses its Key
            // and Value as prefix and namespace URI.
            NameSpace uProtocol_NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (uProtocol_NS == null)
            {
                NameSpaceDefinitions.AddToList("uap5", DeclareNameSpace.uri);
                uProtocol_NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode xmlOut = WriteManifestDoc.CreateNode(XmlNodeType.Element, uProtocol_NS.Key, "StartupTask", uProtocol_NS.Value);
            if (TaskId != null)
            {
                XmlAttribute TaskId_Attribute = WriteManifestDoc.CreateAttribute("TaskId");
                TaskId_Attribute.Value = TaskId;
                xmlOut.Attributes.Append(TaskId_Attribute);
            }
            if (Enabled != null)
            {
                XmlAttribute Enabled_Attribute = WriteManifestDoc.CreateAttribute("Enabled");
                Enabled_Attribute.Value = Enabled.ToString().ToLower();
                xmlOut.Attributes.Append(Enabled_Attribute);
            }
            if (DisplayName != null)
            {
                XmlAttribute DisplayName_Attribute = WriteManifestDoc.CreateAttribute("DisplayName");
                DisplayName_Attribute.Value = DisplayName;
                xmlOut.Attributes.Append(DisplayName_Attribute);
            }
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment commentNode = WriteManifestDoc.CreateComment(comment);
                    xmlOut.AppendChild(commentNode);
                }
            }
            return xmlOut;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute item in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(item.Name))
                    {
                        case "TaskId":
                            TaskId = item.Value;
                            if (!item.Value.Equals(TaskId))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;
                        case "Enabled":
                            // Stored as converted, with no comparison against the source text.
                            Enabled = GeneralTypes.Statics.Convert_To_Boolean(item.Value);
                            break;
                        case "DisplayName":
                            // A DisplayName with surrounding spaces is stored trimmed, so the
                            // comparison below fails and the entry is flagged.
                            DisplayName = item.Value;
                            if (!item.Value.Equals(DisplayName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(item.Name, item.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            foreach (XmlNode item in node.ChildNodes)
            {
                try
                {
                    // Child nodes are compared by raw name without Trim_NS; only comments are
                    // allowed, and any element or text child marks the entry bad.
                    if (item.Name == "#comment")
                    {
                        XmlCommentList.Add(StaticClass.FormatComment(item.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, item.Name);
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            // Only TaskId is required; Enabled and DisplayName may be absent.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            if (TaskId == null) return false;
            return true;
        }
    }
}
