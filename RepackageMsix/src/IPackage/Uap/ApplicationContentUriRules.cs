/*
 * Represents the uap ApplicationContentUriRules element as a list of Rule children plus the XML
 * comments inside it. It is read from an XmlNode and written back into a manifest document.
 * Reading takes up to 100 Rule elements, logs and flags anything else, and finally requires
 * between 1 and 100 rules. Unlike the cloudfiles list classes, a rule that reports itself bad is
 * still kept, and an unknown child element marks the whole entry bad. CreateNode declares the
 * namespace under the uap prefix if the shared NameSpaces list lacks it, then appends each rule's
 * own node followed by the stored comments.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using System.Xml.Schema;
namespace RepackageMsix.IPackage.Uap
{
    public class ApplicationContentUriRules
    {
        public bool IsBadEntry;
        public List<Rule> RuleList { get; set; } = new List<Rule>();
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public ApplicationContentUriRules(XmlNode node)
        {
            Clear();
            if (node != null)
                ReadInXmlNodeData(node);
        }//Constructor

        public void Clear()
        {
            // Both lists are emptied in place, so the list objects themselves are kept.
            IsBadEntry = false;
            RuleList.Clear();
            XmlCommentList.Clear();
        }//Clear

        public ApplicationContentUriRules DeepClone()
        {
            // Starts cleared from a null node; each rule is copied through its own DeepClone and
            // each comment string is added to the new list.
            var clone = new ApplicationContentUriRules(null);
            foreach (var item in RuleList)
                clone.RuleList.Add(item.DeepClone());
            foreach (var item in XmlCommentList)
                clone.XmlCommentList.Add((string)item.Clone());
            return clone;
        }//DeepClone

        public XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc
            , NameSpaces NameSpaceDefinitions
            , NameSpace Node_Ns)
        {
            // If the URI is not yet declared it is registered under the uap prefix and looked up
            // again, so every element written later shares that entry.
            var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }//if

            // Key is passed as the prefix and Value as the namespace URI, per the
            // XmlDocument.CreateNode(type, prefix, name, namespaceURI) overload.
            var Element_Node = WriteManifestDoc.CreateNode(XmlNodeType.Element
                , ns.Key, "ApplicationContentUriRules", ns.Value);
            foreach (var item in RuleList)
            {
                var ChildNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                Element_Node.AppendChild(ChildNode);
            }//foreach

            // Comments are placed after every Rule element, so their position among the rules is
            // not preserved.
            if (XmlCommentList != null)
                foreach (var comment in XmlCommentList)
                {
                    XmlComment xmlComment = WriteManifestDoc.CreateComment(comment);
                    Element_Node.AppendChild(xmlComment);
                }//foreach

            return Element_Node;
        }//CreateNode

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Only child nodes are examined here; attributes on the node itself are not read.
            foreach (var theParentChildNode in node.ChildNodes)
            {
                // ChildNodes yields XmlNode items, so the cast succeeds for every entry.
                var Child_Node = (XmlNode)theParentChildNode;
                try
                {
                    switch (Child_Node.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(Child_Node.InnerText.FormatComment());
                            break;
                        case "Rule":
                            // The cap is checked before the rule is parsed: when 100 rules are
                            // stored, the 101st and any later ones are neither parsed nor kept,
                            // only logged.
                            if (RuleList.Count < 100)
                            {
                                var rule = new Rule(Child_Node);
                                // A rule that reports itself bad flags this entry and is logged,
                                // but it is still added to the list.
                                if (rule.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name
                                        , Child_Node.Name, Child_Node.InnerXml);
                                }//if
                                RuleList.Add(rule);
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name
                                   , "Too many entries." , Child_Node.Name);
                            }//if                           
                            break;
                        // Unlike the cloudfiles list classes, an unknown child element marks this
                        // entry bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name
                                , Child_Node.Name);
                            break;
                    }//switch
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }//try
            }//foreach

            // Runs after all children are read, so the rule count is final.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name
                   , "Missing Requirements.", node.InnerText);
            }//if
        }//ReadInXmlNodeData

        private bool VerifyRequirements()
        {
            // Requires 1 to 100 rules. For example, an element holding only comments has 0 rules,
            // fails here and is reported as missing requirements.
            if (RuleList.Count < 1 || RuleList.Count > 100)
                return false;
            return true;
        }//VerifyRequirements
    }//Class
}//Namespace
