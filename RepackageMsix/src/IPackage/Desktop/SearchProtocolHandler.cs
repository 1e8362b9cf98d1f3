/*
 * Models a desktop SearchProtocolHandler element that holds up to 100 SearchProtocol children plus
 * any XML comments. The constructor parses an XmlNode, CreateNode writes the element back under
 * the desktop namespace, and the CLSID queries delegate to each SearchProtocol. No attribute is
 * accepted on this element. Any attribute, unknown child or failing SearchProtocol sets IsBadEntry
 * and logs an event.
 */
namespace RepackageMsix.IPackage.Desktop
{
    using global::RepackageMsix.IPackage.GeneralTypes;
    using global::RepackageMsix.Statics;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class SearchProtocolHandler
    {
        /// <summary>
        /// Set during reading when anything in the node is rejected; ApplicationExtension checks it
        /// to decide whether to keep this object.
        /// </summary>
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<SearchProtocol> SearchProtocolList { get; set; } = new List<SearchProtocol>();

        /// <summary>
        /// A null node gives an empty instance, which is what DeepClone starts from.
        /// </summary>
        public SearchProtocolHandler(XmlNode node)
        {
            this.Clear();
            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            this.IsBadEntry = false;
            this.XmlCommentList.Clear();
            this.SearchProtocolList.Clear();
        }

        /// <summary>
        /// Each SearchProtocol is copied through its own DeepClone into a fresh handler. The new
        /// handler keeps the cleared IsBadEntry and comment list from its constructor.
        /// </summary>
        public SearchProtocolHandler DeepClone()
        {
            SearchProtocolHandler newOne = new SearchProtocolHandler(null);
            foreach (var item in this.SearchProtocolList)
            {
                newOne.SearchProtocolList.Add(item.DeepClone());
            }
            return newOne;
        }

        /// <summary>
        /// Returns true on the first SearchProtocol that references the CLSID, and false for an
        /// empty list.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (var item in this.SearchProtocolList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true on the first SearchProtocol that defines the CLSID.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (var item in this.SearchProtocolList)
            {
                if (item.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }

            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null)
            {
                // if it has not been declared, then declare it.
                NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // Key is the prefix and Value the URI of the desktop namespace entry.
            XmlNode root = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "SearchProtocolHandler", nameSpace.Value);

            if (this.SearchProtocolList != null)
            {
                foreach (var item in this.SearchProtocolList)
                {
                    XmlNode child = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(child);
                }
            }

            // Comments are appended after all SearchProtocol children, so their original position
            // among the elements is not kept.
            if (this.XmlCommentList != null)
            {
                foreach (var item in this.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    root.AppendChild(comment);
                }
            }

            return root;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Every attribute present marks the entry bad and is logged as unknown, since this
            // loop accepts no attribute name.
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    string name = attr.Name.Trim_NS();

                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                }
                catch (Exception z)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(z, node.Name);
                }
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    // Comment nodes are kept as formatted text. Any other node name, text nodes
                    // included, falls to the default case and is rejected as unknown.
                    switch (child.Name.Trim_NS())
                    {
                        case "#comment":
                            this.XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
                            break;
                        case "SearchProtocol":
                            SearchProtocol t3 = new SearchProtocol(child);
                            if (t3.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerText);
                            }
                            else
                            {
                                // Caps the list at 100 entries. With 100 already stored, the 101st
                                // valid SearchProtocol is dropped, marks the handler bad and is
                                // logged as too many.
                                if (this.SearchProtocolList.Count < 100)
                                {
                                    this.SearchProtocolList.Add(t3);
                                }
                                else
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, "Too many entries.");
                                }
                            }

                            break;
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception z)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(z, node.Name);
                }
            }

            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// No required values are defined for this element, so the check always passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
