/*
 * Parses a com5 Verbs element into a list of Verb objects, keeping comments, and writes the list
 * back out. ReadInXmlNodeData builds a Verb for each Verb child and drops those with IsBadEntry
 * set. Once 1000 verbs are kept, each further one is logged and flagged instead of added.
 * CreateNode registers the com5 namespace when absent, then emits the verbs followed by the
 * comments.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com5
{
    public class Verbs
    {
        public bool IsBadEntry;
        public List<String> XmlCommentList { get; set; } = new List<System.String>();
        public List<Verb> VerbList { get; set; } = new List<Com5.Verb>();

        public Verbs(XmlNode node)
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
            // VerbList is replaced with a new list, while comments are cleared in place.
            VerbList = new List<Verb>();
        }

        public Verbs DeepClone()
        {
            Verbs rc = new Verbs(null);
            // Each Verb is copied through its own DeepClone; comments and IsBadEntry are not
            // carried over.
            foreach (Verb item in this.VerbList)
            { rc.VerbList.Add(item.DeepClone()); }
            return rc;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            var me = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Verbs", ns.Value);
            // Verbs are written in list order and before comments, so a comment that sat between
            // two verbs in the source comes out after all of them.
            foreach (var item in this.VerbList)
            {
                var node = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                me.AppendChild(node);
            }
            if (XmlCommentList != null)
            {
                foreach (String comment in XmlCommentList)
                {
                    var aa = WriteManifestDoc.CreateComment(comment);
                    me.AppendChild(aa);
                }
            }
            return me;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Verbs takes no attributes; every attribute is logged as unknown and marks the entry
            // bad.
            foreach (XmlAttribute at in node.Attributes) // Process each attribute
            {
                try
                {
                    string attributeName = GeneralTypes.Statics.Trim_NS(at.Name);
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(at.Name, at.Value, node.Name);
                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                }
            }
            foreach (XmlNode nd in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(nd.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(nd.InnerText));
                            break;
                        case "Verb":
                            Com5.Verb fmt = new Com5.Verb(nd);
                            // A Verb that failed its own checks is logged with its inner XML and
                            // not added, though parsing continues.
                            if (fmt.IsBadEntry == true)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nd.Name, nd.InnerXml);
                            }
                            else
                            {
                                // The count is checked before adding. Entries 1 to 1000 are
                                // accepted; when the 1001st valid Verb arrives, Count is 1000 and
                                // 1000 > 1000 is false, so it is rejected.
                                if (1000 > VerbList.Count)
                                {
                                    VerbList.Add(fmt); // max of 1000 verbs
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nd.Name, "Too many entries");
                                }
                            }
                            break;
                        default:
                            // Unknown child elements are logged without marking the entry bad.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nd.Name);
                            break;
                    }
                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// An empty VerbList passes, unlike ReadWritable, which needs at least one Format; only
        /// more than 1000 entries fail.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (1000 < VerbList.Count)
            { return false; }
            return true;
        }

    }
}
