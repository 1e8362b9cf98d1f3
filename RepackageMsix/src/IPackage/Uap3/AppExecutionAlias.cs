/*
 * Models a uap3 AppExecutionAlias manifest element that holds ExecutionAlias children from two
 * namespaces. The constructor resets state, then parses an XmlNode: every attribute is rejected,
 * comments are kept as formatted strings, and each ExecutionAlias child is routed by its written
 * prefix into the desktop list or the uap8 list. Any rejected part sets IsBadEntry and logs an
 * event, but parsing carries on over the remaining nodes. CreateNode reverses the process,
 * registering the needed namespaces in the shared NameSpaces collection and emitting the alias
 * children and then the comments. DeepClone copies both alias lists entry by entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.IPackage.Uap3
{
    public class AppExecutionAlias
    {
        /// <summary>
        /// Set while parsing when an attribute, child or exception is rejected;
        /// ApplicationExtension drops an instance whose flag is true instead of adding it to its
        /// list.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Formatted text of XML comments found among the children; they are written back after all
        /// alias children, so their original position is not kept.
        /// </summary>
        public List<String> XmlCommentList { get; set; } = new List<String>();

        /// <summary>
        /// Holds only entries whose lowercased prefix matched the desktop prefix and that parsed
        /// without IsBadEntry; the uap8 list below follows the same rule with the uap8 prefix.
        /// </summary>
        public List<Desktop.ExecutionAlias> Desktop_ExecutionAliasList { get; set; } = new List<Desktop.ExecutionAlias>();
        public List<Uap8.ExecutionAlias> Uap8_ExecutionAliasList { get; set; } = new List<Uap8.ExecutionAlias>();

        /// <summary>
        /// Passing null yields an empty instance, which DeepClone relies on to build a copy without
        /// parsing.
        /// </summary>
        public AppExecutionAlias(System.Xml.XmlNode node)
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
            Desktop_ExecutionAliasList.Clear();
            Uap8_ExecutionAliasList.Clear();
        }

        /// <summary>
        /// Starts from an empty instance and adds each entry's own DeepClone result to the matching
        /// list, keeping list order.
        /// </summary>
        public AppExecutionAlias DeepClone()
        {
            AppExecutionAlias clone = new AppExecutionAlias(null);

            foreach (var item in Desktop_ExecutionAliasList) 
                clone.Desktop_ExecutionAliasList.Add(item.DeepClone());

            foreach (var item in Uap8_ExecutionAliasList)
                clone.Uap8_ExecutionAliasList.Add(item.DeepClone());

            return clone;
        }

        public bool HasClsidReference(string clsid)
        {
            return false;
        }

        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }

        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // FindByUrl returns null when the uap3 URI is not yet registered; it is then added
            // under the prefix "uap3" and looked up again, because the element needs the entry's
            // Key as prefix and its Value as namespace URI.
            var topNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (topNS == null)
            {
                NameSpaceDefinitions.AddToList("uap3", DeclareNameSpace.uri);
                topNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            var node = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, topNS.Key, "AppExecutionAlias", topNS.Value);

            // The desktop namespace is registered whenever the list object exists, even when it
            // holds no entries.
            if (Desktop_ExecutionAliasList != null)
            {
                if (NameSpaceDefinitions.FindByUrl(Desktop.DeclareNameSpace.uri) == null)
                {
                    NameSpaceDefinitions.AddToList("desktop", Desktop.DeclareNameSpace.uri);
                    NameSpaceDefinitions.FindByUrl(Desktop.DeclareNameSpace.uri);
                }

                // Each child builds its own element with the same document and shared namespace
                // definitions, and is appended in list order.
                foreach (var item in Desktop_ExecutionAliasList)
                {
                    var newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(newNode);
                }
            }

            if (Uap8_ExecutionAliasList != null)
            {
                if (NameSpaceDefinitions.FindByUrl(Uap8.DeclareNameSpace.uri) == null)
                {
                    NameSpaceDefinitions.AddToList("uap8", Uap8.DeclareNameSpace.uri);
                    NameSpaceDefinitions.FindByUrl(Uap8.DeclareNameSpace.uri);
                }

                foreach (var item in Uap8_ExecutionAliasList)
                {
                    var newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(newNode);
                }
            }

            // Comments are appended after all alias elements, wherever they appeared when the
            // element was read.
            if (XmlCommentList != null)
            {
                foreach (var comment in XmlCommentList)
                {
                    var newComment = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(newComment);
                }
            }

            return node;
        }

        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {   // start through all attribute nodes
            // The switch has no named case, so every attribute on this element is reported as
            // unknown and flags the entry.
            foreach (System.Xml.XmlAttribute att in node.Attributes)
            {   // check each attribute to give a value to the desired properties
                // Each attribute gets its own try block, so one failure is logged and the loop
                // moves on to the next attribute.
                try
                {
                    switch (att.Name)  
                    {
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // start through all element nodes
            foreach (System.Xml.XmlNode xmlNode in node.ChildNodes)
            {   // check each node for its value and compare to the desired properties
                try
                {
                    // Matching uses the name returned by Trim_NS, but the ExecutionAlias case
                    // reads the untrimmed name again to pick the target list from its prefix.
                    switch (GeneralTypes.Statics.Trim_NS(xmlNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(xmlNode.InnerText));
                            break;
                        case "ExecutionAlias":
                            // An ExecutionAlias with no prefix cannot be assigned to either list,
                            // so it is rejected in the else branch.
                            if (xmlNode.Name.Contains(':'))
                            {
                                var parts = xmlNode.Name.Split(':');
                                // Exactly two parts are required; a name such as
                                // "a:b:ExecutionAlias" splits into three parts and is rejected as
                                // a bad value.
                                if (parts.Count() == 2)
                                {
                                    var deskNs = Desktop.DeclareNameSpace.prefix;
                                    var uap8Ns = Uap8.DeclareNameSpace.prefix;
                                    // Routing depends on the prefix as written in the source,
                                    // lowercased, not on the namespace URI, so a document that
                                    // binds either namespace to some other prefix has its aliases
                                    // rejected as bad values.
                                    if (parts[0].ToLower().Equals(deskNs))
                                    {
                                        Desktop.ExecutionAlias item = new Desktop.ExecutionAlias(xmlNode);
                                        // A flagged child is logged with its inner XML and left
                                        // out of the list, and the whole element is flagged as
                                        // well.
                                        if (item.IsBadEntry)
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerXml);
                                        }
                                        else
                                        {
                                            Desktop_ExecutionAliasList.Add(item);
                                        }
                                    }
                                    else
                                    {
                                        if (parts[0].ToLower().Equals(uap8Ns))
                                        {
                                            Uap8.ExecutionAlias item = new Uap8.ExecutionAlias(xmlNode);
                                            if (item.IsBadEntry)
                                            {
                                                IsBadEntry = true;
                                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerXml);
                                            }
                                            else
                                            {
                                                Uap8_ExecutionAliasList.Add(item);
                                            }
                                        }
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerXml);
                                        }
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerXml);
                                }
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerXml);
                            }
                            break;
                        // Any other child node name, text nodes included, is logged as an unknown
                        // element.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xmlNode.Name);
                            break;
                    }
                }
                catch (System.Exception ex)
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
