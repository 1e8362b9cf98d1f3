/*
 * Resources models a Resources element that contains Resource children and comments. Reading
 * rejects every attribute, parses each child whose Trim_NS name is Resource, keeps the Resource
 * unless it is flagged, stores formatted comments, and flags anything else. Each failure sets
 * IsBadEntry and writes an event to the log, and a try block per item lets reading continue.
 * Writing creates a Resources element with no namespace and appends each Resource's node in list
 * order, passing the same NameSpaces list down.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Foundation
{
    public class Resources
    {
        /// <summary>
        /// Set during reading on any attribute, a flagged Resource, an unknown child, or an
        /// exception.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<Resource> ResourceList { get; set; } = new List<Resource>();
        public Resources(XmlNode node)
        {
            Clear();
            if (null != node)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Reset ALL values to the current default.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ResourceList.Clear();
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            XmlNode returnNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, @"Resources", null);

            // An empty list produces an empty Resources element.
            if ((null != ResourceList) && (ResourceList.Count() > 0))
            {
                foreach (var Item in ResourceList)
                {
                    // Passing the shared NameSpaces list means the uap namespace is registered
                    // once, by the first Resource that needs it.
                    XmlNode newElement = Item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    returnNode.AppendChild(newElement);
                }
            }

            return returnNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Resources accepts no attributes, so every attribute present is flagged and logged as
            // unknown.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    //attributes on Resources
                    var NoNSName = GeneralTypes.Statics.Trim_NS(attribute.Name);
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //(child=<Resource>[])
            foreach (XmlNode ChildNode in node.ChildNodes)
            {
                // A try block for each child keeps one failing child from stopping the others.
                try
                {
                    if (GeneralTypes.Statics.Trim_NS(ChildNode.Name).Equals(@"Resource"))
                    {
                        Resource loadResource = new Resource(ChildNode);
                        // A flagged Resource is dropped and marks this container bad.
                        if (loadResource.IsBadEntry)
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, ChildNode.Value);
                        }
                        else
                        {
                            ResourceList.Add(loadResource);
                        }
                    }
                    else if (GeneralTypes.Statics.Trim_NS(ChildNode.Name).Equals(@"#comment"))
                    {
                        XmlCommentList.Add(StaticClass.FormatComment(ChildNode.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        // Any other child, text included, is logged together with its InnerXml.
                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, ChildNode.InnerXml);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
