/*
 * Collects the Resource children of a resources element into ResourceList and writes them back in
 * list order under the caller's namespace. Unlike the other list holders here, a Resource that
 * reports itself bad is logged and left out of the list, and at most 200 entries are kept. The
 * element takes no attributes, and VerifyRequirements needs at least one accepted Resource, so an
 * element whose only resources are bad is reported twice: once per bad value and once as missing
 * requirements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2016
{
    public class Resources
    {
        public bool IsBadEntry = false;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Public setter: replacing the list bypasses the 200-entry limit and the bad-entry filter,
        /// which apply only while reading.
        /// </summary>
        public List<Resource> ResourceList { get; set; } = new List<Resource>();

        public Resources(XmlNode node)
        {
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            this.ResourceList.Clear();
        }

        /// <summary>
        /// Resources are cloned in order; comments and the flag are not copied.
        /// </summary>
        public Resources DeepClone()
        {
            Resources R = new Resources(null);

            foreach (Resource A in ResourceList)
            {
                R.ResourceList.Add(A.DeepClone());
            }
            return R;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode Resources_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            foreach (Resource A in ResourceList)
            {
                XmlNode Resource_Node = A.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Resource", Node_Ns);
                Resources_Node.AppendChild(Resource_Node);
            }

            return  Resources_Node;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Any attribute marks the entry bad and is logged, since none is recognised.
            foreach (XmlAttribute Xml_Attribute in node.Attributes)
            {
                try
                {
                    string strKey = global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(Xml_Attribute.Name);

                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(Xml_Attribute.Name, Xml_Attribute.Value, node.Name);
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            foreach (XmlNode Xml_Node in node.ChildNodes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(Xml_Node.Name))
                    {
                        case "#comment": this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(Xml_Node.InnerText)); break;
                        case "Resource":
                            {
                                // Because of the else-if a bad Resource is never stored; with 200
                                // already kept, the 201st good one is refused and logged.
                                Resource A = new Resource(Xml_Node);
                                if (A.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Xml_Node.Name, Xml_Node.InnerXml);
                                }
                                else if (ResourceList.Count < 200)
                                {
                                    this.ResourceList.Add(A);
                                }
                                else
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", Xml_Node.Name);
                                }
                            }
                            break;
                        default: { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Xml_Node.Name); } break;
                    }
                }
                catch (Exception e) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name); }
            }

            if (!VerifyRequirements()) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        /// <summary>
        /// Counts only accepted entries. Example: two Resource children that are both bad leave the
        /// list empty, so this returns false.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.ResourceList.Count < 1) return false;
            return true;
        }
    }
}
