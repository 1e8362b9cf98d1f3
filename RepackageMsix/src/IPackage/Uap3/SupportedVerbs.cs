/*
 * Holds the verb list of a file-type association, read from a manifest XmlNode, and writes it back
 * out as a uap3 SupportedVerbs element. The constructor clears state and then parses attributes
 * and children. Each Verb child is sent by its literal prefix to the Uap2 or the Uap3 verb list,
 * and a verb that reports itself bad is dropped. Parsing problems set IsBadEntry and are sent to
 * the event log instead of being thrown, so callers check the flag after construction. CreateNode
 * rebuilds the element through each verb's own CreateNode, and all of them share one NameSpaces
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap2;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap3
{
    public class SupportedVerbs
    {
        /// <summary>
        /// Comment texts found among the children, kept so CreateNode can emit them again; they are
        /// appended after all verbs, not at their original positions.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Parsing only ever sets this to true and only Clear resets it, so a single failing
        /// attribute, child or verb marks the whole element.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// Verbs are kept apart by source namespace so each is written back by its own class; a
        /// Verb with no prefix ends up in Uap3_Verbs.
        /// </summary>
        public List<Uap2.Verb> Uap2_Verbs = new List<Uap2.Verb>();
        public List<Uap3.Verb> Uap3_Verbs = new List<Uap3.Verb>();

        public SupportedVerbs(XmlNode node)
        {
            // Clear runs first so parsing starts from empty lists and IsBadEntry false; a null
            // node leaves an empty instance.
            Clear();
            if (node != null) ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Uap2_Verbs.Clear();            Uap3_Verbs.Clear();        }

        public SupportedVerbs DeepClone()
        {
            // Passing null skips parsing, so the clone starts empty. Only the two verb lists are
            // copied, item by item through each DeepClone, so the comment list and IsBadEntry keep
            // their fresh defaults.
            SupportedVerbs clone = new SupportedVerbs(null);
            foreach (var item in Uap2_Verbs) clone.Uap2_Verbs.Add(item.DeepClone());
            foreach (var item in Uap3_Verbs) clone.Uap3_Verbs.Add(item.DeepClone());
            return clone;
        }

        public bool DoesVerbAlreadyExist(string newVerb)
        {
            // Ids are compared with string.Equals, which is ordinal and case-sensitive, so "Open"
            // and "open" count as different verbs; both lists are searched.
            foreach (var verb in Uap2_Verbs) if (verb.Id.Equals(newVerb)) return true;
            foreach (var verb in Uap3_Verbs) if (verb.Id.Equals(newVerb)) return true;
            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The uap3 namespace is registered on first use and then looked up again, so ns holds
            // the entry the collection actually stored.
            var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap3", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "SupportedVerbs", ns.Value);

            // All Uap2 verbs are emitted before all Uap3 verbs, so a manifest that mixed them
            // comes back grouped by namespace.
            foreach (var item in Uap2_Verbs)
            {
                var childnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                node.AppendChild(childnode);
            }

            foreach (var item in Uap3_Verbs)
            {
                var childnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                node.AppendChild(childnode);
            }

            if (XmlCommentList != null)
            {
                foreach (var comment in XmlCommentList)
                {
                    var c = WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(c);
                }
            }

            return node;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {

            // Attributes carry no data for this element. xmlns declarations are skipped, and any
            // other attribute is only logged, which leaves IsBadEntry alone unless the logging
            // throws.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    if (attribute.Name.ToLower().StartsWith("xmlns"))
                    {
                        //These should always appear even though not listed in schema docs
                        continue;
                    }

                    GeneralTypes.Statics.Trim_NS(attribute.Name);
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                    continue;                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }


            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    // The switch uses the name returned by Trim_NS, while the routing below reads
                    // the untrimmed child.Name to choose the verb class.
                    var childname = GeneralTypes.Statics.Trim_NS(child.Name);
                    switch (childname)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
                            break;

                        case "Verb":
                            {
                                if (child.Name.Contains(":"))
                                {
                                    string[] parts = child.Name.Split(':');
                                    // A name with more than one colon cannot be routed to a
                                    // namespace, so the child is logged and skipped.
                                    if (parts.Count() != 2)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                        continue;
                                    }

                                    var uap2 = Uap2.DeclareNameSpace.prefix;
                                    var uap3 = DeclareNameSpace.prefix;

                                    // The match compares the lowercased prefix text written in the
                                    // document with each namespace's declared prefix, not with the
                                    // namespace URI. A document that binds some other prefix to
                                    // the same URI therefore falls into the final else branch and
                                    // is rejected.
                                    if (parts[0].ToLower().Equals(uap2))
                                    {
                                        var verb2 = new Uap2.Verb(child);
                                        // A verb that flags itself bad is logged with its raw XML
                                        // and not added, so the lists hold only verbs that parsed
                                        // without problems.
                                        if (verb2.IsBadEntry)
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                            continue;
                                        }
                                        Uap2_Verbs.Add(verb2);
                                    }

                                    else if (parts[0].ToLower().Equals(uap3))
                                    {
                                        var verb3 = new Verb(child);
                                        if (verb3.IsBadEntry)
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                            continue;
                                        }
                                        Uap3_Verbs.Add(verb3);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                        continue;
                                    }
                                }
                                else
                                {
                                    var verb = new Verb(child);
                                    if (verb.IsBadEntry)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                        continue;
                                    }
                                    Uap3_Verbs.Add(verb);
                                }
                            }
                            break;

                        default:
                            // Any child other than a comment or a Verb marks the whole element
                            // bad.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    // An exception on one child is caught here, so the loop goes on to the next
                    // child.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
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
            /*
             You can have one or more Verb elements inside the SupportedVerbs element.
             */
            return true;
        }
    }
}
