/*
 * Holds the list of Resource entries for one package. The list is read from a Resources element,
 * deep-copied, and written back with each entry as a Resource child in the same namespace. Parsing
 * keeps only Resource children that parse without a flag, and stops accepting them after 200. Any
 * attribute on the element itself is flagged. No minimum count is enforced, so an empty Resources
 * element is accepted.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IBundle.Bundle2014
{
    public class Resources
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Public with a setter, so callers can replace or edit the list directly. CreateNode
        /// writes whatever it holds; the 200 limit is applied only during parsing.
        /// </summary>
        public List<Resource> ResourceList { get; set; } = new List<Resource>();




        public Resources(XmlNode node)
        {
            Clear();
            if (null != node)
            {
                ReadInXmlNodeData(node);
            }
        } // Ctor
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            ResourceList.Clear();
        } // Clear
        /// <summary>
        /// Each Resource is cloned through its own DeepClone, so the copy's list and entries are
        /// independent of the source.
        /// </summary>
        public Resources DeepClone()
        {
            Resources retval = new Resources(null);
            // Clone dynamic array entries
            foreach (var item in this.ResourceList)
            {
                retval.ResourceList.Add(item.DeepClone());
            }
            return (retval);
        } // DeepClone
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {   // Create element node.
            // Every Resource child gets the same Node_Ns as this element.
            XmlNode retval = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
            // Create child element node Resource.
            foreach (var element in ResourceList)
            {
                XmlNode Resource_Node = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Resource", Node_Ns);
                retval.AppendChild(Resource_Node);
            }
            return (retval);
        } // CreateNode

        private void ReadInXmlNodeData(XmlNode node)
        {   // All Attributes.
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // The switch has only a default branch, so any attribute on Resources flags
                    // the entry and is logged.
                    switch (attr.Name.Trim_NS())
                    {
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                            break;
                    } // switch
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            } // foreach (XmlAttribute attr in node.Attributes)

            // All element nodes.
            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    switch (childnode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(childnode.InnerText.FormatComment());
                            break;
                        case "Resource":
                            Resource Resource1 = new Resource(childnode);
                            // A flagged Resource is logged and then dropped by this break. It
                            // never reaches ResourceList and does not count toward the limit.
                            if (Resource1.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml);
                                break;
                            }
                            // Count < 200 admits up to 200 entries. The 201st valid Resource is
                            // logged as too many and dropped, while later comments are still
                            // collected.
                            if (ResourceList.Count < 200) // maxOccurs of 200.            
                            { ResourceList.Add(Resource1); }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", childnode.Name);
                            }
                            break;
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                            break;
                    } // switch
                }
                catch (Exception ex)
                {
                    // Catches failures from the Resource constructor or logging, so the remaining
                    // siblings are still read.
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            } // foreach (XmlNode childnode in node.ChildNodes)
            // Verify Class requirements are met.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        } // ReadInXmlNodeData(XmlNode node)
        /// <summary>
        /// Always true: the only count rule, the 200 maximum, is enforced while adding, and zero
        /// entries are allowed.
        /// </summary>
        private bool VerifyRequirements()
        {
            return (true);
        } // VerifyRequirements
    } // class Resources
} // namespace RepackageMsix.IBundle.Bundle2014
