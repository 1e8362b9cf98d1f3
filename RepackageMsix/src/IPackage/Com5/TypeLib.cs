/*
 * Reads, validates and writes a com5 TypeLib element, which needs both a GUID Id and a
 * VersionNumber checked by the shared GeneralTypes validators. Setters drop values that fail
 * validation. ReadInXmlNodeData notices this by comparing each attribute with the stored property,
 * then sets IsBadEntry and logs the value. Comments among the children are collected for
 * CreateNode, which registers the com5 namespace on first use and always names the element
 * TypeLib.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com5
{
    public class TypeLib
    {
        public bool IsBadEntry;
        private string _Id;
        public string Id
        {
            get { return _Id; }
            set
            {
                // Accepts null or a string that passes the GUID check; anything else is ignored
                // without error, keeping the old value.
                if (null == value || GeneralTypes.Statics.Validate_GUID_String(value))
                {
                    _Id = value;
                }
            }
        }
        private string _VersionNumber;
        public string VersionNumber
        {
            get { return _VersionNumber; }
            set
            {
                // Same rule as Id, using the COM version-number validator.
                if (null == value || GeneralTypes.Statics.Validate_VersionCom_String(value))
                {
                    _VersionNumber = value;
                }
            }
        }
        public List<String> XmlCommentList { get; set; } = new List<System.String>();

        public TypeLib(XmlNode node)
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
            // Assigning null through the setters always succeeds, so Clear leaves both values
            // empty.
            Id = null;
            VersionNumber = null;
        }

        public TypeLib DeepClone()
        {
            // Copies only Id and VersionNumber; the clone starts with no comments and IsBadEntry
            // false.
            TypeLib rc = new TypeLib(null);
            if (null != _Id)
            { rc.Id = (string)_Id.Clone(); }
            if (null != _VersionNumber)
            { rc.VersionNumber = (string)_VersionNumber.Clone(); }
            return rc;
        }

        /// <summary>
        /// Unlike the container types, this element's name is fixed. If the com5 entry is missing
        /// from the shared definitions, it is added first.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var me = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "TypeLib", ns.Value);
            if (null != Id)
            {
                var xmlAttribute = WriteManifestDoc.CreateAttribute("Id");
                xmlAttribute.Value = Id;
                me.Attributes.Append(xmlAttribute);
            }
            if (null != VersionNumber)
            {
                var xmlAttribute = WriteManifestDoc.CreateAttribute("VersionNumber");
                xmlAttribute.Value = VersionNumber;
                me.Attributes.Append(xmlAttribute);
            }
            // Comments become child nodes appended after the attributes are set.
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
                            // A rejected GUID leaves Id null, so Equals returns false and the bad
                            // value is logged.
                            Id = at.Value;
                            if (false == at.Value.Equals(Id))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, at.Name, at.Value);
                                break;
                            }
                            break;
                        case "VersionNumber":
                            VersionNumber = at.Value;
                            if (false == at.Value.Equals(VersionNumber))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, at.Name, at.Value);
                                break;
                            }
                            break;
                        default:
                            // Any attribute other than Id and VersionNumber marks the entry bad.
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
                        // Only comments are expected inside TypeLib; other children are logged but
                        // leave IsBadEntry unchanged.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ee)
                {
                    // The exception is logged and parsing continues with the next child.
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
        /// Both attributes are mandatory. A value rejected by its setter counts as missing here, so
        /// it is reported twice: once as a bad value and once as a missing requirement.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (null == Id)
            { return false; }
            if (null == VersionNumber)
            { return false; }
            return true;
        }

    }
}
