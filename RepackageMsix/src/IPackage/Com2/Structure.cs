/*
 * Reads, checks, copies, searches and writes back two Windows app manifest elements in the com2
 * namespace: a ComServer container and a ProxyStubDll entry. ComServer is built from an XmlNode.
 * It sorts each child by its local name and by its literal "com:" or "com3:" prefix into one of
 * nine lists. Later, CreateNode writes each list back under the matching namespace. Any problem
 * found while reading sets IsBadEntry and is logged through the RepackageMsix event-log helpers.
 * The CLSID, ProgId and file-path lookups fan out to each child's own method of the same name and
 * stop at the first match. Passing a null node gives an empty object, which DeepClone uses as the
 * target it fills.
 */
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com2
{
    /// <summary>
    /// Holds the children of a ComServer element, split by kind and by the literal prefix the child
    /// had in the source. That split decides which namespace each entry is written under in
    /// CreateNode.
    /// </summary>
    public class ComServer
    {
        /// <summary>
        /// Set while reading when an attribute, a child or the entry cap fails a check, or when an
        /// exception is caught. Only Clear resets it. One bad child marks the whole server bad, but
        /// the good children are still kept in their lists.
        /// </summary>
        public bool IsBadEntry;
        /// <summary>
        /// Text of the XML comments found among the children, each passed through
        /// StaticClass.FormatComment on read. CreateNode writes them after all element children, so
        /// their position between elements is not kept.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Children read with the "com:" prefix. ExeServer, TreatAsClass and ProgId use one type
        /// for both prefixes, while SurrogateServer and ServiceServer have separate Com3 types.
        /// There is no Com_ list for ServiceServer, since only a "com3:" ServiceServer is accepted.
        /// </summary>
        public List<ExeServer> Com_ExeServerList { get; set; } = new List<ExeServer>();
        public List<SurrogateServer> Com_SurrogateServerList { get; set; } = new List<SurrogateServer>();
        public List<TreatAsClass> Com_TreatAsClassList { get; set; } = new List<TreatAsClass>();
        public List<ProgId> Com_ProgIdList { get; set; } = new List<ProgId>();
        public List<Com3.ServiceServer> Com3_ServiceServerList { get; set; } = new List<Com3.ServiceServer>();
        public List<ExeServer> Com3_ExeServerList { get; set; } = new List<ExeServer>();
        public List<Com3.SurrogateServer> Com3_SurrogateServerList { get; set; } = new List<Com3.SurrogateServer>();
        public List<TreatAsClass> Com3_TreatAsClassList { get; set; } = new List<TreatAsClass>();
        public List<ProgId> Com3_ProgIdList { get; set; } = new List<ProgId>();
        /// <summary>
        /// A null node gives an empty instance. Otherwise the node is parsed at once, and the
        /// caller learns of problems only through IsBadEntry.
        /// </summary>
        public ComServer(XmlNode node)
        {
            // Clear runs first so that every list exists and IsBadEntry starts false before any
            // child is added.
            Clear();

            if (node != null)
                ReadInXmlNodeData(node);
        }


        public void Clear()
        {
            IsBadEntry = false;

            // The comment list is emptied in place, while the entry lists below are replaced with
            // new instances. A reference to an old entry list taken before Clear keeps its
            // contents, but a reference to XmlCommentList sees it emptied.
            XmlCommentList.Clear();

            Com_ExeServerList = new List<ExeServer>();
            Com_SurrogateServerList = new List<SurrogateServer>();
            Com_TreatAsClassList = new List<TreatAsClass>();
            Com_ProgIdList = new List<ProgId>();

            Com3_ServiceServerList = new List<Com3.ServiceServer>();
            Com3_ExeServerList = new List<ExeServer>();
            Com3_SurrogateServerList = new List<Com3.SurrogateServer>();
            Com3_TreatAsClassList = new List<TreatAsClass>();
            Com3_ProgIdList = new List<ProgId>();
        }

        public ComServer DeepClone()
        {
            // A null node skips parsing and yields empty lists for the loops below to fill.
            ComServer CopyThis = new ComServer(null);

            // Each entry is copied through its own DeepClone, so the copy shares no entry objects
            // with this one. XmlCommentList and IsBadEntry are not carried over: the copy starts
            // with no comments and a false flag.
            foreach (ExeServer n in Com_ExeServerList)
                CopyThis.Com_ExeServerList.Add(n.DeepClone());

            foreach (SurrogateServer n in Com_SurrogateServerList)
                CopyThis.Com_SurrogateServerList.Add(n.DeepClone());

            foreach (TreatAsClass n in Com_TreatAsClassList)
                CopyThis.Com_TreatAsClassList.Add(n.DeepClone());

            foreach (ProgId n in Com_ProgIdList)
                CopyThis.Com_ProgIdList.Add(n.DeepClone());


            foreach (Com3.ServiceServer n in Com3_ServiceServerList)
                CopyThis.Com3_ServiceServerList.Add(n.DeepClone());

            foreach (ExeServer n in Com3_ExeServerList)
                CopyThis.Com3_ExeServerList.Add(n.DeepClone());

            foreach (Com3.SurrogateServer n in Com3_SurrogateServerList)
                CopyThis.Com3_SurrogateServerList.Add(n.DeepClone());

            foreach (TreatAsClass n in Com3_TreatAsClassList)
                CopyThis.Com3_TreatAsClassList.Add(n.DeepClone());

            foreach (ProgId n in Com3_ProgIdList)
                CopyThis.Com3_ProgIdList.Add(n.DeepClone());

            return CopyThis;
        }

        /// <summary>
        /// Asks each child in turn whether it refers to the CLSID and returns true at the first
        /// yes. The string is passed on unchanged, so matching rules such as case or braces are
        /// those of the child types. TreatAsClass lists are not searched here.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (SurrogateServer pref in Com_SurrogateServerList)
                if (pref.HasClsidReference(clsid) == true)
                    return true;

            foreach (Com3.SurrogateServer pref in Com3_SurrogateServerList)
                if (pref.HasClsidReference(clsid) == true)
                    return true;

            foreach (ExeServer pref in Com_ExeServerList)
                if (pref.HasClsidReference(clsid) == true)
                    return true;

            foreach (ExeServer pref in Com3_ExeServerList)
                if (pref.HasClsidReference(clsid) == true)
                    return true;

            foreach (ProgId pref in Com_ProgIdList)
                if (pref.HasClsidReference(clsid) == true)
                    return true;

            foreach (ProgId pref in Com3_ProgIdList)
                if (pref.HasClsidReference(clsid) == true)
                    return true;

            foreach (Com3.ServiceServer pref in Com3_ServiceServerList)
                if (pref.HasClsidReference(clsid) == true)
                    return true;


            return false;
        }

        /// <summary>
        /// Same fan-out and the same seven lists as HasClsidReference, but asks whether a child
        /// defines the CLSID rather than refers to it. It returns false when every list is empty.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (SurrogateServer pref in Com_SurrogateServerList)
                if (pref.HasClsidDefinition(clsid) == true)
                    return true;

            foreach (Com3.SurrogateServer pref in Com3_SurrogateServerList)
                if (pref.HasClsidDefinition(clsid) == true)
                    return true;

            foreach (ExeServer pref in Com_ExeServerList)
                if (pref.HasClsidDefinition(clsid) == true)
                    return true;

            foreach (ExeServer pref in Com3_ExeServerList)
                if (pref.HasClsidDefinition(clsid) == true)
                    return true;

            foreach (ProgId pref in Com_ProgIdList)
                if (pref.HasClsidDefinition(clsid) == true)
                    return true;

            foreach (ProgId pref in Com3_ProgIdList)
                if (pref.HasClsidDefinition(clsid) == true)
                    return true;

            foreach (Com3.ServiceServer pref in Com3_ServiceServerList)
                if (pref.HasClsidDefinition(clsid) == true)
                    return true;


            return false;
        }


        /// <summary>
        /// Only ProgId entries of both prefixes are consulted. A null progid returns false without
        /// calling any entry, so the child method never sees null.
        /// </summary>
        public bool HasProgIdDefinition(string progid)
        {
            if(progid!=null)
            {
                foreach (ProgId pref in Com_ProgIdList)
                    if (pref.HasProgIdDefinition(progid) == true)
                        return true;

                foreach (ProgId pref in Com3_ProgIdList)
                    if (pref.HasProgIdDefinition(progid) == true)
                        return true;

            }
                return false;
        }

        /// <summary>
        /// Fans out like the CLSID checks. Unlike HasProgIdDefinition it has no null guard, so a
        /// null filePath reaches every child method.
        /// </summary>
        public bool HasFilePathDefinition(string filePath)
        {
            foreach (SurrogateServer pref in Com_SurrogateServerList)
                if (pref.HasFilePathDefinition(filePath) == true)
                    return true;

            foreach (Com3.SurrogateServer pref in Com3_SurrogateServerList)
                if (pref.HasFilePathDefinition(filePath) == true)
                    return true;

            foreach (ExeServer pref in Com_ExeServerList)
                if (pref.HasFilePathDefinition(filePath) == true)
                    return true;

            foreach (ExeServer pref in Com3_ExeServerList)
                if (pref.HasFilePathDefinition(filePath) == true)
                    return true;

            foreach (ProgId pref in Com_ProgIdList)
                if (pref.HasFilePathDefinition(filePath) == true)
                    return true;

            foreach (ProgId pref in Com3_ProgIdList)
                if (pref.HasFilePathDefinition(filePath) == true)
                    return true;

            foreach (Com3.ServiceServer pref in Com3_ServiceServerList)
                if (pref.HasFilePathDefinition(filePath) == true)
                    return true;


            return false;
        }

        /// <summary>
        /// Builds the ComServer element for output. It first makes sure the com2, com and com3 URIs
        /// are in the shared NameSpaceDefinitions, adding each with its usual prefix only when the
        /// URI is missing. A URI already registered under another prefix keeps that prefix. The
        /// collection is changed as a side effect and is passed on to every child CreateNode.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace InsertNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (InsertNameSpace == null)
            {
                NameSpaceDefinitions.AddToList("com2", DeclareNameSpace.uri);
                // Looking the URI up again after AddToList gets the NameSpace object. Its Key is
                // the prefix and its Value is the URI, and both are used to create the element
                // below.
                InsertNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode CreateThis = WriteManifestDoc.CreateNode(XmlNodeType.Element, InsertNameSpace.Key, "ComServer", InsertNameSpace.Value);

            // The com and com3 namespaces are resolved here and handed to the children, so each
            // child is written under the namespace that matches the prefix it was read with.
            NameSpace InsertNameSpace_com = NameSpaceDefinitions.FindByUrl(Com.DeclareNameSpace.uri);
            if (InsertNameSpace_com == null)
            {
                NameSpaceDefinitions.AddToList("com", Com.DeclareNameSpace.uri);
                InsertNameSpace_com = NameSpaceDefinitions.FindByUrl(Com.DeclareNameSpace.uri);
            }
            NameSpace InsertNameSpace_com3 = NameSpaceDefinitions.FindByUrl(Com3.DeclareNameSpace.uri);
            if (InsertNameSpace_com3 == null)
            {
                NameSpaceDefinitions.AddToList("com3", Com3.DeclareNameSpace.uri);
                InsertNameSpace_com3 = NameSpaceDefinitions.FindByUrl(Com3.DeclareNameSpace.uri);
            }



            //Since ExeServer Elements are not required to Have an Com Prefix, we have to explicitly use the appropriate NameSpaceDefinition.

            foreach (ExeServer CreateEntry in Com_ExeServerList)
            {
                // ExeServer takes the element name and namespace as arguments, so the same type
                // writes both the com and com3 variants.
                XmlNode SubNode = CreateEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ExeServer", InsertNameSpace_com);
                CreateThis.AppendChild(SubNode);
            }

            foreach (SurrogateServer CreateEntry in Com_SurrogateServerList)
            {
                XmlNode SubNode = CreateEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions, InsertNameSpace_com);
                CreateThis.AppendChild(SubNode);
            }

            foreach (TreatAsClass CreateEntry in Com_TreatAsClassList)
            {
                XmlNode SubNode = CreateEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions, InsertNameSpace_com);
                CreateThis.AppendChild(SubNode);
            }


            // ServiceServer gets no namespace argument and resolves its own.
            foreach (Com3.ServiceServer CreateEntry in Com3_ServiceServerList)
            {
                XmlNode SubNode = CreateEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                CreateThis.AppendChild(SubNode);
            }

            // Children are written grouped by kind and prefix in this fixed order, not in source
            // order. For example, a com3 ExeServer that came before a com ExeServer in the source
            // is written after it.
            foreach (ExeServer CreateEntry in Com3_ExeServerList)
            {
                XmlNode SubNode = CreateEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ExeServer", InsertNameSpace_com3);
                CreateThis.AppendChild(SubNode);
            }

            foreach (Com3.SurrogateServer CreateEntry in Com3_SurrogateServerList)
            {
                XmlNode SubNode = CreateEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions, InsertNameSpace_com3);
                CreateThis.AppendChild(SubNode);
            }

            foreach (TreatAsClass CreateEntry in Com3_TreatAsClassList)
            {
                XmlNode SubNode = CreateEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions, InsertNameSpace_com3);
                CreateThis.AppendChild(SubNode);
            }



            // ProgId entries of both prefixes come last, after every server and TreatAsClass
            // entry, with com before com3.
            foreach(ProgId CreateEntry in Com_ProgIdList)
            {
                XmlNode SubNode = CreateEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions, InsertNameSpace_com);
                CreateThis.AppendChild(SubNode);
            }



            foreach (ProgId CreateEntry in Com3_ProgIdList)
            {
                XmlNode SubNode = CreateEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions, InsertNameSpace_com3);
                CreateThis.AppendChild(SubNode);
            }


            // The null check covers a caller that has set the public property to null.
            if (XmlCommentList != null)
                foreach (string CreateEntry in XmlCommentList)
                {
                    XmlComment commentNode = WriteManifestDoc.CreateComment(CreateEntry);
                    CreateThis.AppendChild(commentNode);
                }

            return CreateThis;
        }

        /// <summary>
        /// Parses attributes, then children, into this object. Each attribute and each child has
        /// its own try block, so an exception on one is logged and sets IsBadEntry while the loop
        /// goes on with the next.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute nextAttribute in node.Attributes)
                try
                {
                    // No attribute is expected on this element, so every attribute, whatever its
                    // name, sets IsBadEntry and is logged as unknown.
                    switch (GeneralTypes.Statics.Trim_NS(nextAttribute.Name))
                    {
            
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nextAttribute.Name, nextAttribute.Value, node.Name);
                            break;
                    }

                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                }


            foreach (XmlNode nextNode in node.ChildNodes)
                try
                {
                    // The switch matches the name after Trim_NS, while the branches below test the
                    // raw qualified name for the literal "com:" or "com3:" prefix. A child bound
                    // to the right namespace under any other prefix therefore reaches the
                    // unknown-element log instead.
                    switch (GeneralTypes.Statics.Trim_NS(nextNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(nextNode.InnerText));
                            break;



                        case "ExeServer":   //Lacking any prefix this could either be com or com3, so try to fingure out whick one it is.

                            // The prefix picks both the list and, at output time, the namespace
                            // this entry will be written under.
                            if (nextNode.Name.StartsWith("com:") == true)
                            {
                                ExeServer node_ExeServer = new ExeServer(nextNode);
                                // A child that parsed badly is logged with its inner XML and
                                // dropped. This break leaves the switch, not the loop, so parsing
                                // resumes with the next child.
                                if (node_ExeServer.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, nextNode.InnerXml);
                                    break;
                                }

                                // The cap is checked before adding, so the total across all nine
                                // lists never passes 4000. With 3999 entries, one more is added to
                                // reach 4000, and every later child of any kind is dropped and
                                // logged as "Too many entries".
                                if (CountSubElements() < 4000)
                                    Com_ExeServerList.Add(node_ExeServer);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, "Too many entries");
                                }
                            }
                            else   if (nextNode.Name.StartsWith("com3:") == true)
                            {
                                ExeServer node_ExeServer = new ExeServer(nextNode);
                                if (node_ExeServer.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, nextNode.InnerXml);
                                    break;
                                }

                                if (CountSubElements() < 4000)
                                    Com3_ExeServerList.Add(node_ExeServer);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, "Too many entries");
                                }
                            }
                            else
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nextNode.Name);

                                break;

                        // A "com:" child uses the unqualified SurrogateServer type and a "com3:"
                        // child uses Com3.SurrogateServer. The checks are the same as for
                        // ExeServer.
                        case "SurrogateServer":

                            if (nextNode.Name.StartsWith("com:") == true)
                            {
                                SurrogateServer node_SurrogateServer = new SurrogateServer(nextNode);
                                if (node_SurrogateServer.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, nextNode.InnerXml);
                                    break;
                                }

                                if (CountSubElements() < 4000)
                                    Com_SurrogateServerList.Add(node_SurrogateServer);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, "Too many entries");
                                }
                            }
                            else if (nextNode.Name.StartsWith("com3:") == true)
                            {
                                Com3.SurrogateServer node_SurrogateServer = new Com3.SurrogateServer(nextNode);
                                if (node_SurrogateServer.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, nextNode.InnerXml);
                                    break;
                                }

                                if (CountSubElements() < 4000)
                                    Com3_SurrogateServerList.Add(node_SurrogateServer);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, "Too many entries");
                                }
                            }
                            else
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nextNode.Name);

                            break;

                        // Same flow as ExeServer: one type for both prefixes, a bad parse drops
                        // the child, and the 4000 cap applies.
                        case "TreatAsClass":
                            if (nextNode.Name.StartsWith("com:") == true)
                            {
                                TreatAsClass node_TreatAsClass = new TreatAsClass(nextNode);
                                if (node_TreatAsClass.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, nextNode.InnerXml);
                                    break;
                                }

                                if (CountSubElements() < 4000)
                                    Com_TreatAsClassList.Add(node_TreatAsClass);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, "Too many entries");
                                }
                            }
                            else
                                if (nextNode.Name.StartsWith("com3:") == true)
                            {
                                TreatAsClass node_TreatAsClass = new TreatAsClass(nextNode);
                                if (node_TreatAsClass.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, nextNode.InnerXml);
                                    break;
                                }

                                if (CountSubElements() < 4000)
                                    Com3_TreatAsClassList.Add(node_TreatAsClass);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, "Too many entries");
                                }

                            }
                            else
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nextNode.Name);

                            break;

                        // Same flow again. Which ProgId list an entry lands in decides its
                        // namespace on output and has no effect on HasProgIdDefinition, which
                        // searches both lists.
                        case "ProgId":  //Lacking any prefix this could either be com or com3, so try to fingure out whick one it is.

                            if (nextNode.Name.StartsWith("com:") == true)
                            {
                                ProgId node_ProgId = new ProgId(nextNode);
                                if (node_ProgId.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, nextNode.InnerXml);
                                    break;
                                }

                                if (CountSubElements() < 4000)
                                    Com_ProgIdList.Add(node_ProgId);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, "Too many entries");
                                }
                            }
                            else
                                if (nextNode.Name.StartsWith("com3:") == true)
                            {
                                ProgId node_ProgId = new ProgId(nextNode);
                                if (node_ProgId.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, nextNode.InnerXml);
                                    break;
                                }

                                if (CountSubElements() < 4000)
                                    Com3_ProgIdList.Add(node_ProgId);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, "Too many entries");
                                }
                            }
                            else
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nextNode.Name);

                            break;

                        case "ServiceServer":
                            // Only the "com3:" form is accepted. A "com:" ServiceServer is logged
                            // as unknown and dropped without setting IsBadEntry.
                            if (nextNode.Name.StartsWith("com3:") == true)
                            {
                                Com3.ServiceServer node_ProgId = new Com3.ServiceServer(nextNode);
                                if (node_ProgId.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, nextNode.InnerXml);
                                    break;
                                }

                                if (CountSubElements() < 4000)
                                    Com3_ServiceServerList.Add(node_ProgId);
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nextNode.Name, "Too many entries");
                                }
                            }
                            else
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nextNode.Name);

                            break;

                        default:
                            // Any other child kind is logged but does not set IsBadEntry, unlike
                            // an unknown attribute.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nextNode.Name);
                            break;
                    }

                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                }

            // Runs once, after every attribute and child has been handled.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }


        /// <summary>
        /// Total entries across all nine lists, used for the 4000 cap. Comments are not counted.
        /// </summary>
        private int CountSubElements()
        {
            return Com_ExeServerList.Count +
                   Com_SurrogateServerList.Count +
                   Com_TreatAsClassList.Count +
                   Com_ProgIdList.Count +

                   Com3_ServiceServerList.Count +
                   Com3_ExeServerList.Count +
                   Com3_SurrogateServerList.Count +
                   Com3_TreatAsClassList.Count +
                   Com3_ProgIdList.Count;
        }
        /// <summary>
        /// Only the upper bound is checked, so a ComServer with no children passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (CountSubElements() > 4000)
                return false;

            return true;
        }
    }



    /// <summary>
    /// Namespace data for the com2 elements. Both CreateNode methods look up uri and, when it is
    /// missing, register it under the literal "com2".
    /// </summary>
    public static class DeclareNameSpace
    {
        public static string uri = @"http://schemas.microsoft.com/appx/manifest/com/windows10/2";
        /// <summary>
        /// Computed once from uri when the type is first used. Both are public static fields, so a
        /// later change to uri does not update URI.
        /// </summary>
        public static string URI = uri.ToUpper();


        /// <summary>
        /// CreateNode in both classes writes the literal "com2" instead of reading this field.
        /// </summary>
        public static string prefix = "com2";
    }

    /// <summary>
    /// A ProxyStubDll element with a required Path, an optional ProcessorArchitecture and no child
    /// elements other than comments.
    /// </summary>
    public class ProxyStubDll
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Path;
        public string Path
        {
            get { return _Path; }
            // A non-null value that fails Validate_FileName_String is ignored and the previous
            // value stays. Null is always accepted, which Clear relies on. ReadInXmlNodeData
            // detects an ignored value by comparing the stored value with the attribute.
            set { if (value == null || GeneralTypes.Statics.Validate_FileName_String(value) == true) _Path = value; }
        }

        private string _ProcessorArchitecture;
        public string ProcessorArchitecture
        {
            get { return _ProcessorArchitecture; }
            // Same pattern as Path, using the architecture validator.
            set { if (value == null || GeneralTypes.Statics.Validate_ArchitectureNonNeutral_String(value) == true) _ProcessorArchitecture = value; }
        }

        public ProxyStubDll(XmlNode node)
        {
            Clear();

            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();

            // Null passes the setters' null branch, so these assignments always take effect.
            Path = null;
            ProcessorArchitecture = null;
        }

        public ProxyStubDll DeepClone()
        {
            // String.Clone returns the same instance, so the copy shares the strings. Since
            // strings are immutable, this acts as a copy. The values pass through the validating
            // setters again. Comments and IsBadEntry are not copied.
            ProxyStubDll CopyThis = new ProxyStubDll(null);

            if (_Path != null)
                CopyThis.Path = (string)_Path.Clone();

            if (_ProcessorArchitecture != null)
                CopyThis.ProcessorArchitecture = (string)_ProcessorArchitecture.Clone();

            return CopyThis;
        }


        /// <summary>
        /// Writes the element under the com2 namespace, registering "com2" first if the URI is
        /// missing. Attributes are created without a namespace, null properties are left out, and
        /// XmlCommentList is not written here.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {

            NameSpace InsertNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (InsertNameSpace == null)
            {
                NameSpaceDefinitions.AddToList("com2", DeclareNameSpace.uri);
                InsertNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode CreateThis = WriteManifestDoc.CreateNode(XmlNodeType.Element, InsertNameSpace.Key, "ProxyStubDll", InsertNameSpace.Value);

            if (Path != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("Path");
                att.Value = Path;
                CreateThis.Attributes.Append(att);
            }

            if (ProcessorArchitecture != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("ProcessorArchitecture");
                att.Value = ProcessorArchitecture;
                CreateThis.Attributes.Append(att);
            }

            return CreateThis;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute nextAttribute in node.Attributes)
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(nextAttribute.Name))
                    {
                        case "Path":
                            // The value goes through the validating setter, and a rejected value
                            // leaves the property at its previous value. For example, an invalid
                            // Path leaves Path null after Clear; the attribute value's
                            // Equals(null) is then false, so IsBadEntry is set. This step writes
                            // no log entry.
                            Path = nextAttribute.Value;
                            if (nextAttribute.Value.Equals(Path) == false)
                                IsBadEntry = true;
                            break;

                        case "ProcessorArchitecture":
                            // Same check as Path. A rejected architecture stays null, so the
                            // attribute is also left out when the element is written back.
                            ProcessorArchitecture = nextAttribute.Value;
                            if (nextAttribute.Value.Equals(ProcessorArchitecture) == false)
                                IsBadEntry = true;
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(nextAttribute.Name, nextAttribute.Value, node.Name);
                            break;
                    }

                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                }


            foreach (XmlNode nextNode in node.ChildNodes)
                try
                {
                    // Comments are the only children allowed. Any other node, including text
                    // content, sets IsBadEntry and is logged as unknown.
                    if (nextNode.Name == "#comment")
                    {
                        XmlCommentList.Add(Statics.StaticClass.FormatComment(nextNode.InnerText));
                        continue;
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nextNode.Name);
                    }
                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                }

            // A missing or rejected Path ends up null and fails here. This is where a rejected
            // Path gets logged, since the attribute step only set the flag.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

        }


        /// <summary>
        /// Path is the only required attribute; ProcessorArchitecture may be absent.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Path == null)
                return false;

            return true;
        }
    }
}
