/*
 * Reads an AutoPlayHandler element from a package manifest into a list of invoke-action objects
 * plus the XML comments found inside it, and writes the same structure back out as a new element.
 * The constructor clears state and then parses. Each rejected attribute, child or requirement sets
 * IsBadEntry and is logged through the RepackageMsix event-log helpers. The CLSID queries,
 * DeepClone and CreateNode each hand the work to the same method on every stored invoke action.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop3
{
    public class AutoPlayHandler
    {
        /// <summary>
        /// Becomes true when any attribute, child or requirement check is rejected during parsing;
        /// only Clear sets it back to false.
        /// </summary>
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        public List<AutoPlayHandler_InvokeAction> AutoPlayHandler_InvokeActionList { get; set; } = new List<AutoPlayHandler_InvokeAction>();

        /// <summary>
        /// A null node gives an empty handler with no parsing, which DeepClone uses to get a blank
        /// instance.
        /// </summary>
        public AutoPlayHandler(XmlNode node)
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
            AutoPlayHandler_InvokeActionList.Clear();
        }

        /// <summary>
        /// The clone is built from a null node, so it starts with IsBadEntry false and no comments;
        /// only the invoke actions are copied, each through its own DeepClone.
        /// </summary>
        public AutoPlayHandler DeepClone()
        {
            AutoPlayHandler clone = new AutoPlayHandler(null);

            foreach (var o in AutoPlayHandler_InvokeActionList)
            {
                clone.AutoPlayHandler_InvokeActionList.Add(o.DeepClone());
            }

            return clone;
        }

        /// <summary>
        /// Stops at the first invoke action that reports the CLSID; an empty list gives false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (var entry in AutoPlayHandler_InvokeActionList)
            {
                if (entry.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasClsidDefinition(string clsid)
        {
            foreach (var entry in AutoPlayHandler_InvokeActionList)
            {
                if (entry.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }
            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // If the shared namespace list lacks this URI, it is registered under the prefix
            // desktop3 and looked up again, so ns.Key gives the prefix and ns.Value the URI for
            // the new element.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop3", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "AutoPlayHandler", ns.Value);

            if (AutoPlayHandler_InvokeActionList != null)
            {
                foreach (var item in AutoPlayHandler_InvokeActionList)
                {
                    XmlNode element = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    newNode.AppendChild(element);
                }
            }

            // Comments are appended after all invoke actions, so their original positions among
            // the children are lost.
            if (XmlCommentList != null)
            {
                foreach (string sLine in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(sLine);
                    newNode.AppendChild(comment);
                }
            }

            return newNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // This element takes no attributes: each one found is logged as unknown and marks the
            // entry bad.
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    string StrippedName = attrib.Name.Trim_NS();
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            foreach (XmlNode subs in node.ChildNodes)
            {
                // Each child has its own try block, so one failing child is logged and flagged
                // while the rest are still read.
                try
                {
                    string StrippedName = subs.Name.Trim_NS();
                    switch (StrippedName)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(subs.InnerText));
                            break;
                        case "InvokeAction":
                            AutoPlayHandler_InvokeAction item = new AutoPlayHandler_InvokeAction(subs);
                            // A rejected invoke action is logged and dropped. An accepted one is
                            // kept only while fewer than 1000 are stored, so at most 1000 are kept
                            // and the 1001st is reported as too many.
                            if (item.IsBadEntry == true)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subs.Name, subs.InnerText);
                            }
                            else if (AutoPlayHandler_InvokeActionList.Count() < 1000)
                            {
                                AutoPlayHandler_InvokeActionList.Add(item);
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subs.Name, "Too many entries.");
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subs.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Runs after every child is read, so the check sees the final list.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            // verify requirements here

            if (AutoPlayHandler_InvokeActionList.Count > 1000)
            {
                return false;
            }

            return true;
        }
    }
}
