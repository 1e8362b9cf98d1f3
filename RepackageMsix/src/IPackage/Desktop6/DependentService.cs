/*
 * Holds one desktop6 DependentService element: a Name attribute checked by
 * Validate_ServiceName_String, plus any XML comments inside it. Parsing reads the attributes and
 * children, sets IsBadEntry and logs an event for anything it cannot accept, and then requires a
 * Name. CreateNode writes the element back in the desktop6 namespace and registers that namespace
 * if needed. Dependencies creates, checks and clones these objects through the same constructor
 * and DeepClone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Desktop6
{
    public class DependentService
    {
        public bool IsBadEntry;

        private string _Name;
        public string Name
        {
            get
            {
                return _Name;
            }
            // A value that fails Validate_ServiceName_String is dropped silently and the old value
            // stays; null always passes, which lets Clear reset the field.
            set
            {
                if (value == null || Statics.Validate_ServiceName_String(value))
                    _Name = value;
            }
        }

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public DependentService(XmlNode node)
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
            Name = null;
        }

        /// <summary>
        /// Only Name is copied, and it goes through the setter, so it is validated again.
        /// </summary>
        public DependentService DeepClone()
        {
            var clone = new DependentService(null);
            if (this._Name != null)
                clone.Name = (string)this._Name.Clone();
            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            var thisNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNs == null)
            {
                NameSpaceDefinitions.AddToList("desktop6", DeclareNameSpace.uri);
                thisNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var Main = WriteManifestDoc.CreateNode(XmlNodeType.Element, thisNs.Key, "DependentService", thisNs.Value);
            // The Name attribute is added whether or not Name is set.
            XmlAttribute attr = WriteManifestDoc.CreateAttribute("Name");
            attr.Value = Name;
            Main.Attributes.Append(attr);
            if (XmlCommentList != null)
            {
                foreach (var i in XmlCommentList)
                {
                    var node2 = WriteManifestDoc.CreateComment(i);
                    Main.AppendChild(node2);
                }
            }
            return Main;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // The attribute name is compared exactly as written, with no Trim_NS step.
                    if (attr.Name == "Name")
                    {
                        // The setter may refuse the value, so the stored Name is compared with the
                        // input. For a value the validator rejects, Name stays null, Equals(null)
                        // is false, and the entry is flagged with a BadValue event.
                        Name = attr.Value;
                        if (!attr.Value.Equals(Name))
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                        }
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }
            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {
                    // Only comment nodes are accepted; any other child node flags the entry.
                    if (n.Name == "#comment")
                    {
                        XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, n.Name); }
            }
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }
        private bool VerifyRequirements()
        {
            // A missing or refused Name fails here, and after both loops the entry is flagged with
            // a Requirements event.
            if (Name == null)
                return false;
            return true;
        }
    }
}
