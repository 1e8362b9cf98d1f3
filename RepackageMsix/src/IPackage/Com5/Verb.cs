/*
 * Reads, validates and writes a com5 Verb element with four attributes, all required: Id,
 * DisplayName, AppendMenuFlag and OleVerbFlag. Each setter keeps a value only if the matching
 * GeneralTypes validator accepts it, and DisplayName is trimmed first. ReadInXmlNodeData assigns
 * each attribute through its setter and treats any difference between the attribute text and the
 * stored value as bad, so both rejected and trimmed values mark the entry bad. Verbs builds its
 * list from these objects and keeps only those without IsBadEntry.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com5
{
    public class Verb
    {
        /// <summary>
        /// Set by any parsing failure; Verbs reads it and discards this verb when it is true.
        /// </summary>
        public bool IsBadEntry;
        public List<String> XmlCommentList { get; set; } = new List<System.String>();
        private string _Id;
        public string Id
        {
            get { return _Id; }
            set
            {
                // Null clears the field; any other value must pass the verb index check, or it is
                // ignored and the old value stays.
                if (null == value || GeneralTypes.Statics.Validate_VerbIndexCom_String(value))
                {
                    _Id = value;
                }
            }
        }
        private string _DisplayName;
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                // Whitespace is trimmed, and a blank result becomes null, which clears the name
                // without validation. For example, "  Open " is stored as "Open", and "   " as
                // null.
                string val = value; if (null != val) { val = val.Trim(); if (0 == val.Length) { val = null; } }
                // Only non-empty trimmed text reaches the display-name validator; if it fails, the
                // previous name stays.
                if (null == val || GeneralTypes.Statics.Validate_DisplayName_String(val))
                {
                    _DisplayName = val;
                }
            }
        }
        private string _AppendMenuFlag;
        public string AppendMenuFlag
        {
            get { return _AppendMenuFlag; }
            set
            {
                // As with Id, an invalid flag leaves the earlier value untouched.
                if (null == value || GeneralTypes.Statics.Validate_AppendMenuCom_String(value))
                {
                    _AppendMenuFlag = value;
                }
            }
        }
        private string _OleVerbFlag;
        public string OleVerbFlag
        {
            get { return _OleVerbFlag; }
            set
            {
                // Null clears the field; any other value must pass the OLE verb flag check.
                if (null == value || GeneralTypes.Statics.Validate_OleVerbCom_String(value))
                {
                    _OleVerbFlag = value;
                }
            }
        }

        public Verb(XmlNode node)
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
            Id = null;
            DisplayName = null;
            AppendMenuFlag = null;
            OleVerbFlag = null;
        }
        public Verb DeepClone()
        {
            // The setters run again on values that already passed, so the clone holds the same
            // four strings; comments and IsBadEntry are not copied.
            Verb rc = new Verb(null);
            if (null != _Id)
            { rc.Id = (string)_Id.Clone(); }
            if (null != _DisplayName)
            { rc.DisplayName = (string)_DisplayName.Clone(); }
            if (null != _AppendMenuFlag)
            { rc.AppendMenuFlag = (string)_AppendMenuFlag.Clone(); }
            if (null != _OleVerbFlag)
            { rc.OleVerbFlag = (string)_OleVerbFlag.Clone(); }
            return rc;
        }
        /// <summary>
        /// Writes only non-null attributes, in the fixed order Id, DisplayName, AppendMenuFlag,
        /// OleVerbFlag, followed by any comments.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var me = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Verb", ns.Value);
            if (null != Id)
            {
                var xmlAttribute = WriteManifestDoc.CreateAttribute("Id");
                xmlAttribute.Value = Id;
                me.Attributes.Append(xmlAttribute);
            }
            if (null != DisplayName)
            {
                var xmlAttribute = WriteManifestDoc.CreateAttribute("DisplayName");
                xmlAttribute.Value = DisplayName;
                me.Attributes.Append(xmlAttribute);
            }
            if (null != AppendMenuFlag)
            {
                var xmlAttribute = WriteManifestDoc.CreateAttribute("AppendMenuFlag");
                xmlAttribute.Value = AppendMenuFlag;
                me.Attributes.Append(xmlAttribute);
            }
            if (null != OleVerbFlag)
            {
                var xmlAttribute = WriteManifestDoc.CreateAttribute("OleVerbFlag");
                xmlAttribute.Value = OleVerbFlag;
                me.Attributes.Append(xmlAttribute);
            }
            if (XmlCommentList != null)
            {
                foreach (String comment in XmlCommentList)
                {
                    var aa = WriteManifestDoc.CreateComment(comment);
                    me.AppendChild(aa);
                }
            }
            return me;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute at in node.Attributes) // Process each attribute
            {
                try
                {
                    string attributeName = GeneralTypes.Statics.Trim_NS(at.Name);
                    switch (attributeName)
                    {
                        case "Id":
                            Id = at.Value;
                            // Equals compares the raw attribute with what the setter stored; a
                            // rejected value leaves the property at its earlier value (null after
                            // Clear), so the check fails.
                            if (false == at.Value.Equals(Id))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, at.Name, at.Value);
                                break;
                            }
                            break;
                        case "DisplayName":
                            // Because the setter trims, DisplayName=" Open" is stored as "Open".
                            // That fails the Equals check below and marks the verb bad, even
                            // though a value was kept.
                            DisplayName = at.Value;
                            if (false == at.Value.Equals(DisplayName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, at.Name, at.Value);
                                break;
                            }
                            break;
                        case "AppendMenuFlag":
                            AppendMenuFlag = at.Value;
                            if (false == at.Value.Equals(AppendMenuFlag))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, at.Name, at.Value);
                                break;
                            }
                            break;
                        case "OleVerbFlag":
                            OleVerbFlag = at.Value;
                            if (false == at.Value.Equals(OleVerbFlag))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, at.Name, at.Value);
                                break;
                            }
                            break;
                        default:
                            // An unrecognised attribute marks the verb bad, so Verbs will not keep
                            // it.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(at.Name, at.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                }
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(child.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(child.InnerText));
                            break;
                        // Non-comment children are logged only; they do not affect IsBadEntry.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// All four attributes must be present and valid; if any is missing or rejected, the check
        /// fails and Verbs drops this verb.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (null == Id || null == DisplayName || null == AppendMenuFlag || null == OleVerbFlag)
            { return false; }
            return true;
        }
    }
}
