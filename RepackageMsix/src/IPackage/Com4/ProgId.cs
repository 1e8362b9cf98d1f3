/*
 * Represents a com4 ProgId element: a programmatic identifier that can point at a CLSID and at a
 * current-version ProgId, read from manifest XML and written back by CreateNode. The setters
 * validate each value, Id and CurrentVersion as ProgId strings and Clsid as a GUID, and keep the
 * old value when validation fails. Parsing spots a rejection by comparing the stored value with
 * the raw attribute text, and then sets IsBadEntry. The two Has methods let callers locate a
 * ProgId by its own id or by its CurrentVersion.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com4
{
    public class ProgId
    {
        /// <summary>
        /// Set when an attribute is rejected, unknown or throws, when a child throws, or when the
        /// Id requirement fails; Clear resets it.
        /// </summary>
        public bool                 IsBadEntry              = false;

        private string              _Id                     = null;
        private string              _Clsid                  = null;
        private string              _CurrentVersion         = null;
        public string               Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Null clears the field; an invalid ProgId string is ignored and the previous
                // value kept.
                if ((value == null) || (GeneralTypes.Statics.Validate_ProgId_String(value) == true))
                {
                    _Id = value;
                }
            }
        }
        public string               Clsid
        {
            get
            {
                return _Clsid;
            }
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_GUID_String(value) == true))
                {
                    _Clsid = value;
                }
            }
        }
        public string               CurrentVersion
        {
            get
            {
                return _CurrentVersion;
            }
            set
            {
                // CurrentVersion is checked with the same ProgId validation as Id.
                if ((value == null) || (GeneralTypes.Statics.Validate_ProgId_String(value) == true))
                {
                    _CurrentVersion = value;
                }
            }
        }
        public List<string>         XmlCommentList        { get; set; } = new List<string>();

        public                      ProgId                (XmlNode node)
        {
            // Clear runs first so parsing starts from null values; DeepClone relies on a null node
            // giving an empty instance.
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        public void                 Clear                 ()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Id              = null;
            Clsid           = null;
            CurrentVersion  = null;
        }
        public ProgId               DeepClone             ()
        {
            // Copies the three values through the setters into an empty instance; comments and
            // IsBadEntry are not copied.
            ProgId   clone   = new ProgId(null);
            if (_Id             != null) clone.Id           = (string)_Id.Clone();
            if (_Clsid          != null) clone.Clsid        = (string)_Clsid.Clone();
            if (_CurrentVersion != null) clone.CurrentVersion = (string)_CurrentVersion.Clone();
            return clone;
        }
        public XmlNode              CreateNode            (XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Uses whichever prefix the shared definitions give the com4 URI, registering "com4"
            // when the URI is not yet listed.
            NameSpace   NS          = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode     baseNode    = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, "ProgId", NS.Value);
            // Attributes are written unqualified, in Id, Clsid, CurrentVersion order and only when
            // non-null; stored comments follow as child nodes.
            if (Id != null)
            {
                XmlAttribute    attribute   = WriteManifestDoc.CreateAttribute("Id");
                attribute.Value = Id;
                baseNode.Attributes.Append(attribute);
            }
            if (Clsid != null)
            {
                XmlAttribute    attribute   = WriteManifestDoc.CreateAttribute("Clsid");
                attribute.Value = Clsid;
                baseNode.Attributes.Append(attribute);
            }
            if (CurrentVersion != null)
            {
                XmlAttribute    attribute   = WriteManifestDoc.CreateAttribute("CurrentVersion");
                attribute.Value = CurrentVersion;
                baseNode.Attributes.Append(attribute);
            }
            if (XmlCommentList != null)
            {
                foreach (var cmtStr in XmlCommentList)
                {
                    XmlComment  comment = WriteManifestDoc.CreateComment(cmtStr);
                    baseNode.AppendChild(comment);
                }
            }
            return baseNode;
        }
        public bool                 HasProgIdDefinition   (string progid)
        {
            // The comparison is ordinal and case-insensitive, so "App.Doc" matches "app.doc"; a
            // null argument or a null Id returns false.
            if ((progid != null) && (Id != null) && (Id.Equals(progid, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            return false;
        }
        public bool                 HasCurrentVersionProgIdDefinition   (string progid)
        {
            // Same comparison against CurrentVersion, returning true for the entry whose
            // CurrentVersion equals progid.
            if ((progid != null) && (CurrentVersion != null) && (CurrentVersion.Equals(progid, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            return false;
        }
        private void                ReadInXmlNodeData               (XmlNode node)
        {
            foreach (XmlAttribute NodeAttribute in node.Attributes)
            {
                try
                {
                    string  nodeAttributeName   = GeneralTypes.Statics.Trim_NS(NodeAttribute.Name);
                    switch (nodeAttributeName)
                    {
                        case "Id":
                            // A rejected value leaves Id null, so the comparison below fails and
                            // the raw value is logged.
                            Id = NodeAttribute.Value;
                            if (NodeAttribute.Value.Equals(Id) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NodeAttribute.Name, NodeAttribute.Value);
                            }
                            break;
                        case "Clsid":
                            Clsid = NodeAttribute.Value;
                            if (NodeAttribute.Value.Equals(Clsid) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NodeAttribute.Name, NodeAttribute.Value);
                            }
                            break;
                        case "CurrentVersion":
                            CurrentVersion = NodeAttribute.Value;
                            if (NodeAttribute.Value.Equals(CurrentVersion) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NodeAttribute.Name, NodeAttribute.Value);
                            }
                            break;
                        // Any attribute other than Id, Clsid and CurrentVersion marks the entry
                        // bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(NodeAttribute.Name, NodeAttribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception is logged for that one attribute and parsing continues with the
                    // rest.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode SubNode in node.ChildNodes)
            {
                try
                {
                    string  NodeName    = GeneralTypes.Statics.Trim_NS(SubNode.Name);
                    switch (NodeName)
                    {
                        case "#comment":
                            // Comments are formatted and kept for CreateNode; other child elements
                            // are logged but do not mark the entry bad.
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(SubNode.InnerText));
                            break;
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, SubNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Checked once after all attributes, so the position of Id among them does not matter.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool                VerifyRequirements()
        {
            // Id must be present and a valid ProgId string; Clsid and CurrentVersion are optional.
            if (Id == null)
            {
                return false;
            }
            if (!GeneralTypes.Statics.Validate_ProgId_String(Id))
            {
                return false;
            }
            return true;
        }
    }
}
