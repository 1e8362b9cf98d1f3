/*
 * Reads, validates and writes a com5 toolbox-bitmap element with a required Path attribute and an
 * optional positive numeric ResourceId. Property setters silently ignore values that fail
 * validation. ReadInXmlNodeData detects a rejected value by comparing each attribute with what the
 * property holds afterwards, then logs it and sets IsBadEntry. XML comments among the children are
 * kept, and CreateNode writes them after the attributes, registering the com5 namespace first if
 * needed.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com5
{
    public class ToolboxBitmap32
    {
        public bool IsBadEntry;
        public List<String> XmlCommentList { get; set; } = new List<System.String>();
        private string _Path;
        public string Path
        {
            get { return _Path; }
            set
            {
                // An invalid file name is ignored and the previous value stays; null always
                // passes, so Clear can reset the field.
                if (null == value || GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _Path = value;
                }
            }
        }
        private string _ResourceId;
        public string ResourceId
        {
            get { return _ResourceId; }
            set
            {
                // Null resets the field and skips the numeric check.
                if (null == value)
                {
                    _ResourceId = value;
                    return;
                }
                try
                {
                    // The text must convert to an Int32 above zero. "5" is stored as given, while
                    // "0" or "-3" is ignored. For "abc" or "99999999999", Convert throws a
                    // FormatException or OverflowException that the empty catch swallows, so the
                    // old value remains.
                    if (Convert.ToInt32(value) > 0)
                    { _ResourceId = value; }
                }
                catch
                { }
            }
        }
        public ToolboxBitmap32(XmlNode node)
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
            Path = null;
            ResourceId = null;
        }

        public ToolboxBitmap32 DeepClone()
        {
            ToolboxBitmap32 rc = new ToolboxBitmap32(null);
            // Values pass through the setters again; they were already validated, so they are
            // accepted. Comments and IsBadEntry are not copied.
            if (null != _Path)
            { rc.Path = (string)_Path.Clone(); }
            if (null != _ResourceId)
            { rc.ResourceId = (string)_ResourceId.Clone(); }
            return rc;
        }

        /// <summary>
        /// The element name comes from the caller rather than being fixed here.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var me = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, NodeName, ns.Value);
            if (null != Path)
            {
                // Attributes are created without a namespace, and only for properties that hold a
                // value.
                var xmlAttribute = WriteManifestDoc.CreateAttribute("Path");
                xmlAttribute.Value = Path;
                me.Attributes.Append(xmlAttribute);
            }
            if (null != ResourceId)
            {
                var xmlAttribute = WriteManifestDoc.CreateAttribute("ResourceId");
                xmlAttribute.Value = ResourceId;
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
                        case "Path":
                            // If the setter rejects the value, Path keeps its earlier value (null
                            // after Clear). The comparison below then fails and the attribute is
                            // reported as bad.
                            Path = at.Value;
                            if (false == at.Value.Equals(Path))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, at.Name, at.Value);
                                break;
                            }
                            break;
                        case "ResourceId":
                            // A rejected ResourceId such as "0" leaves the property null, and the
                            // mismatch marks the entry bad, even though ResourceId itself is
                            // optional.
                            ResourceId = at.Value;
                            if (false == at.Value.Equals(ResourceId))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, at.Name, at.Value);
                                break;
                            }
                            break;
                        default:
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
                        // A child element other than a comment is logged as unknown without
                        // marking the entry bad.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ee)
                {
                    // Each child has its own try, so one exception does not stop the remaining
                    // children from being read.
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
        /// Only Path is required; a missing ResourceId passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (null == Path)
            { return false; }
            return true;
        }

    }
}
