/*
 * Reads and writes an element of the 2017 bundle schema that takes no attributes and no child
 * elements, only XML comments. The constructor calls Clear and then, given a node, reads it. Any
 * attribute, and any child whose name is not the comment marker, sets IsBadEntry and is logged
 * through the RepackageMsix event methods. Comments are stored in XmlCommentList after
 * FormatComment. CreateNode returns an empty element in the given namespace.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IBundle.Bundle2017
{
    public class Bundle
    {
        /// <summary>
        /// Once set, this stays true through the rest of reading; only Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;


        public List<string> XmlCommentList { get; set; } = new List<string>();
        public Bundle(XmlNode node)
        {
            // Clear runs before the null check, so new Bundle(null) gives an empty object rather
            // than one that is only partly set.
            Clear();
            if (node == null) { return; }
            ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
        }
        public Bundle DeepClone()
        {
            return new Bundle(null);
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
        {
            return WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            // The try is inside the loop, so an exception on one attribute is logged and the
            // remaining attributes are still visited.
            foreach (XmlAttribute att in node.Attributes)
            {
                try
                {
                    switch (att.Name.Trim_NS())
                    {
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(att.Name, att.Value, node.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    switch (subNode.Name.Trim_NS())
                    {
                        case Statics.StaticClass.xmlCommentString:
                            this.XmlCommentList.Add(Statics.StaticClass.FormatComment(subNode.InnerText));
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            // VerifyRequirements returns true here, so this branch does not fire for this element.
            if (!this.VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }
        private bool VerifyRequirements()
        {
            return true;
        }



    } //End Bundle
} // End RepackageMsix.IBundle.Bundle2017
