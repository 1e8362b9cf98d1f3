/*
 * Holds a SupportedVerbs element whose Verb children may come from either the uap2 or the uap3
 * namespace, and keeps each kind in its own list. The constructor reads the node: attributes whose
 * names start with xmlns are tolerated, comments are kept, and each Verb is routed by its name
 * prefix to Verb or Uap3.Verb, whose IsBadEntry decides whether it is kept. CreateNode writes the
 * element in the uap2 namespace with all uap2 verbs, then all uap3 verbs, then the saved comments,
 * so the source's interleaving of verbs and comments is not kept. DoesVerbAlreadyExist lets
 * callers check both lists before adding a verb.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap2
{
    // https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-supportedverbs_uap
    public class SupportedVerbs
    {
        /// <summary>
        /// Set by any rejected attribute, child or verb, or by an exception while reading. Only
        /// Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;
        /// <summary>
        /// This is a #comment that was found in the xml. This will be written to a file
        /// </summary>
        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Verbs written with the uap2 prefix, or with no prefix at all, go here. Those with the
        /// uap3 prefix go into Uap3_Verbs.
        /// </summary>
        public System.Collections.Generic.List<Verb> Uap2_Verbs = new System.Collections.Generic.List<Verb>();
        public System.Collections.Generic.List<Uap3.Verb> Uap3_Verbs = new System.Collections.Generic.List<Uap3.Verb>();

        public SupportedVerbs(XmlNode node)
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
            Uap2_Verbs.Clear();
            Uap3_Verbs.Clear();
        }

        /// <summary>
        /// Each verb is copied through its own DeepClone. Comments and IsBadEntry are not carried
        /// over.
        /// </summary>
        public SupportedVerbs DeepClone()
        {
            SupportedVerbs c = new SupportedVerbs(null);

            foreach (var item in Uap2_Verbs)
            {
                c.Uap2_Verbs.Add(item.DeepClone());
            }

            foreach (var item in Uap3_Verbs)
            {
                c.Uap3_Verbs.Add(item.DeepClone());
            }

            return c;
        }

        /// <summary>
        /// Checks both lists, first for an exact Id match and then for a match after passing both
        /// sides through CleanupVerbId. Ids that CleanupVerbId maps to the same string therefore
        /// count as duplicates even when their raw text differs.
        /// </summary>
        public bool DoesVerbAlreadyExist(string newVerb)
        {
            foreach (var item in Uap2_Verbs)
            {
                if (item.Id.Equals(newVerb)) { return true; }
                if (StaticClass.CleanupVerbId(item.Id).Equals(StaticClass.CleanupVerbId(newVerb))) { return true; }
            }

            foreach (var item in Uap3_Verbs)
            {
                if (item.Id.Equals(newVerb)) { return true; }
                if (StaticClass.CleanupVerbId(item.Id).Equals(StaticClass.CleanupVerbId(newVerb))) { return true; }
            }

            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Declares uap2 in NameSpaceDefinitions under that prefix if no entry has its URI yet.
            // The element then takes its prefix and URI from the entry that is found.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap2", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "SupportedVerbs", ns.Value);

            // All uap2 verbs are written before any uap3 verb, whatever their order in the source.
            foreach (Verb item in Uap2_Verbs)
            {
                XmlNode xml = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                xmlNode.AppendChild(xml);
            }

            foreach (Uap3.Verb item in Uap3_Verbs)
            {
                XmlNode xml = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                xmlNode.AppendChild(xml);
            }

            // Comments come last, after every verb, wherever they stood in the source.
            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    var newXC = WriteManifestDoc.CreateComment(item);
                    xmlNode.AppendChild(newXC);
                }
            }

            return xmlNode;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {

            // The switch has only a default arm, so every attribute is judged here by its raw
            // name, without Trim_NS.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {

                    switch (attribute.Name)
                    {
                        default:
                            {
                                // uap2:SupportedVerbs/@xmlns="http://schemas.microsoft.com/appx/manifest/uap/windows10/2"
                                if (attribute.Name.ToLower().StartsWith("xmlns") == false)
                                {
                                    // Any attribute whose lower-cased name does not start with
                                    // xmlns is logged and flags the entry, even though reading
                                    // continues.
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                                }


                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                    continue;
                }
            }


            // The case arms match the name returned by Trim_NS, while the Verb arm below still
            // inspects the full item.Name for a prefix.
            foreach (XmlNode item in node.ChildNodes)
            {
                try
                {
                    string s1 = global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(item.Name);
                    switch (s1)
                    {
                        // This is a comment inside of the xml document.
                        // This will be written to a file.
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(item.InnerText));
                            break;

                        // Either 'uap2:Verb' or 'uap3:Verb' may be found here.
                        case "Verb":
                            // Example: "uap3:Verb" splits into "uap3" and "Verb". The first part,
                            // lower-cased, is compared with each namespace's prefix string, so
                            // routing depends on the literal prefix text and not on the namespace
                            // URI bound to it.
                            if (item.Name.Contains(':'))
                            {
                                // The prefix tells us which namespace the verb comes from.
                                string[] list = item.Name.Split(':');
                                // A name with more than one colon splits into more than two parts
                                // and is rejected as a bad value.
                                if (list.Count() == 2)
                                {
                                    string u2 = DeclareNameSpace.prefix;
                                    string u3 = Uap3.DeclareNameSpace.prefix;

                                    if (list[0].ToLower().Equals(u2))
                                    {
                                        var ifg = new Verb(item);
                                        // A verb that reports IsBadEntry is dropped rather than
                                        // kept, and the whole SupportedVerbs is flagged and logged
                                        // with the verb's inner XML.
                                        if (ifg.IsBadEntry == false)
                                        {
                                            Uap2_Verbs.Add(ifg);
                                        }
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                            break;
                                        }
                                    }
                                    else if (list[0].ToLower().Equals(u3))
                                    {
                                        var uap3Verb = new Uap3.Verb(item);
                                        if (uap3Verb.IsBadEntry == false)
                                        {
                                            Uap3_Verbs.Add(uap3Verb);
                                        }
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // A prefix that is neither uap2 nor uap3, in any letter
                                        // case, is rejected.
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                        break;

                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                    break;
                                }

                            }
                            else
                            {
                                // With no prefix, the child is read as a uap2 Verb.
                                var uap2Verb = new Verb(item);
                                if (uap2Verb.IsBadEntry == false)
                                {
                                    Uap2_Verbs.Add(uap2Verb);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                    break;
                                }

                            }
                            break;


                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, item.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from one child is logged and the loop goes on to the next
                    // child, so the remaining verbs are still read.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                    continue;
                }
            }

            // VerifyRequirements below always returns true, so this branch does not run and an
            // element with no verbs at all is accepted.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;

                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            // OK, this is optional.
            return true;
        }
    }
}
