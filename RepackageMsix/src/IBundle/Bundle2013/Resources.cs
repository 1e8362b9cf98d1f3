/*
 * Models a bundle Resources element holding up to 200 Resource children plus comments. Parsing
 * rejects every attribute on the element, builds a Resource for each Resource child, and keeps it
 * only if it parsed cleanly and the list is below the cap. Any failure sets IsBadEntry and logs an
 * event. CreateNode writes the element under a caller-chosen name and namespace and gives each
 * child the fixed name Resource in that same namespace.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Xml;
using static System.Net.Mime.MediaTypeNames;

namespace RepackageMsix.IBundle.Bundle2013
{
    public class Resources
    {
        /// <summary>
        /// Set during parsing whenever an attribute, child or count check fails; one failure does
        /// not stop the remaining children from being read.
        /// </summary>
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<Resource> ResourceList { get; set; } = new List<Resource>();

        public Resources(XmlNode node)
        {
            Clear();
            if (node != null) { ReadInXmlNodeData(node); }
        }

        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();
            ResourceList.Clear();
        }

        public Resources DeepClone()
        {
            // Clones only ResourceList, one Resource.DeepClone each; comments are not copied.
            Resources clone = new Resources(null);

            foreach (Resource de in ResourceList)
            {
                clone.ResourceList.Add(de.DeepClone());
            }

            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            foreach (Resource rez in ResourceList)
            {
                // Children reuse the container's namespace and the literal name Resource; the
                // collected comments are not written.
                XmlNode resNode = rez.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Resource", Node_Ns);
                node.AppendChild(resNode);
            }

            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    // The switch has only a default case, so any attribute at all marks the
                    // element bad.
                    switch (IPackage.GeneralTypes.Statics.Trim_NS(attr.Name))
                    {
                        default: IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name); break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    // Rejected Resource children do not count toward the 200 limit. With 205 valid
                    // Resource children, the first 200 are kept, and each of the last five is
                    // logged as too many and sets IsBadEntry.
                    switch (IPackage.GeneralTypes.Statics.Trim_NS(childnode.Name))
                    {   //---------------//------------------------------------------//---------------------------
                        case "#comment": XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText)); break;
                        //---------------//------------------------------------------//---------------------------
                        case "Resource":
                            // Create the class for it
                            Resource res = new Resource(childnode);

                            // Check if it has an error.
                            if (res.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml); }
                            // Add the resource if counter is less than 200
                            else if (ResourceList.Count < 200) { ResourceList.Add(res); }
                            // Fail if there are too many
                            else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", childnode.Name); }

                            break;

                        //---------------//------------------------------------------//---------------------------
                        default: IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name); break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception is confined to the current child, and the loop continues.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Check requirements
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }

        }

        private bool VerifyRequirements()
        {
            return true;
        }

    }

}
