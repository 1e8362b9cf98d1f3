/*
 * Parses a ComServer manifest element into typed lists of child registrations. It writes those
 * lists back out as XML, deep-copies them, and answers lookups by CLSID, ProgID or file path
 * across them. The constructor clears state and hands the node to ReadInXmlNodeData. That method
 * sends each child, by its namespace-trimmed name, to that child type's constructor. It keeps the
 * child when the child reports no error and a 4000-entry cap is not reached, then runs
 * VerifyRequirements. Problems found while parsing set the shared IsBadEntry flag and are logged
 * through RepackageMsix; they do not stop the parse. CreateNode emits the lists in a fixed order,
 * with stored comments last, and adds the com4 and com5 prefixes to the namespace table if they
 * are missing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.Com5;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com4
{
    #region ComServerClass
    /// <summary>
    /// Holds one list per kind of child element, with the com5-namespace InProcessServer and
    /// InProcessHandler variants kept apart from their com4 namesakes. Callers read IsBadEntry
    /// after construction to decide whether the parsed element can be used.
    /// </summary>
    public class ComServer
    {
        /// <summary>
        /// Set to true by any rejected attribute or child, a caught exception, or a failed
        /// VerifyRequirements check. It is never reset except by Clear, so one problem marks the
        /// whole ComServer as bad.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Text of XML comments found among the children, already passed through
        /// StaticClass.FormatComment. CreateNode re-emits them after every child element, so their
        /// original position among the children is not kept.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<Class> ClassList { get; set; } = new List<Class>();
        public List<ExeServer> ExeServerList { get; set; } = new List<ExeServer>();
        public List<ServiceServer> ServiceServerList { get; set; } = new List<ServiceServer>();
        public List<SurrogateServer> SurrogateServerList { get; set; } = new List<SurrogateServer>();
        public List<TreatAsClass> TreatAsClassList { get; set; } = new List<TreatAsClass>();
        public List<ProgId> ProgIdList { get; set; } = new List<ProgId>();
        public List<InProcessServer> InProcessServerList { get; set; } = new List<InProcessServer>();
        public List<InProcessHandler> InProcessHandlerList { get; set; } = new List<InProcessHandler>();
        public List<ManagedInProcessServer> ManagedInProcessServerList { get; set; } = new List<ManagedInProcessServer>();
        /// <summary>
        /// The two Com5 lists are counted toward the entry cap only when a com5 child is being
        /// added. Adding a com4 child counts just the nine com4 lists.
        /// </summary>
        public List<Com5.InProcessServer> Com5_InProcessServerList { get; set; } = new List<Com5.InProcessServer>();
        public List<Com5.InProcessHandler> Com5_InProcessHandlerList { get; set; } = new List<Com5.InProcessHandler>();

        // Constructor
        public ComServer(XmlNode node)
        {
            // Clear runs before parsing so that every list starts empty and IsBadEntry starts
            // false, even though the property initializers already built lists.
            Clear();
            if (node != null)
            {
                // A null node yields an empty, valid object. DeepClone relies on this to get a
                // blank instance to fill.
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Resets the flag and empties every list. The comment list is cleared in place, while the
        /// other lists are replaced with new instances, so references a caller held to the old
        /// typed lists keep their old contents.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ClassList = new List<Class>();
            ExeServerList = new List<ExeServer>();
            ServiceServerList = new List<ServiceServer>();
            SurrogateServerList = new List<SurrogateServer>();
            TreatAsClassList = new List<TreatAsClass>();
            ProgIdList = new List<ProgId>();
            InProcessServerList = new List<InProcessServer>();
            InProcessHandlerList = new List<InProcessHandler>();
            ManagedInProcessServerList = new List<ManagedInProcessServer>();
            Com5_InProcessServerList = new List<Com5.InProcessServer>();
            Com5_InProcessHandlerList = new List<Com5.InProcessHandler>();
        }

        /// <summary>
        /// Builds an independent copy by calling DeepClone on every element of the eleven typed
        /// lists. The clone starts with an empty comment list and IsBadEntry false, because only
        /// the typed lists are copied.
        /// </summary>
        public ComServer DeepClone()
        {
            // Passing null skips parsing, so the new instance starts with empty lists for the
            // loops below to fill.
            ComServer newone = new ComServer(null);

            foreach (Class item in this.ClassList)
            {
                newone.ClassList.Add(item.DeepClone());
            }

            foreach (ExeServer item in this.ExeServerList)
            {
                newone.ExeServerList.Add(item.DeepClone());
            }

            foreach (ServiceServer item in this.ServiceServerList)
            {
                newone.ServiceServerList.Add(item.DeepClone());
            }

            foreach (SurrogateServer item in this.SurrogateServerList)
            {
                newone.SurrogateServerList.Add(item.DeepClone());
            }

            foreach (TreatAsClass item in this.TreatAsClassList)
            {
                newone.TreatAsClassList.Add(item.DeepClone());
            }

            foreach (ProgId item in this.ProgIdList)
            {
                newone.ProgIdList.Add(item.DeepClone());
            }
            foreach (InProcessServer item in this.InProcessServerList)
            {
                newone.InProcessServerList.Add(item.DeepClone());
            }

            foreach (InProcessHandler item in this.InProcessHandlerList)
            {
                newone.InProcessHandlerList.Add(item.DeepClone());
            }

            foreach (ManagedInProcessServer item in this.ManagedInProcessServerList)
            {
                newone.ManagedInProcessServerList.Add(item.DeepClone());
            }

            foreach (Com5.InProcessServer item in this.Com5_InProcessServerList)
            {
                newone.Com5_InProcessServerList.Add(item.DeepClone());
            }

            foreach (Com5.InProcessHandler item in this.Com5_InProcessHandlerList)
            {
                newone.Com5_InProcessHandlerList.Add(item.DeepClone());
            }

            return newone;
        }

        /// <summary>
        /// Builds the ComServer element for the output manifest. Before any child node is created,
        /// it makes sure NameSpaceDefinitions holds entries for both namespace URIs. Each child
        /// then produces its own node from the same document and namespace table.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the com4 and com5 namespaces by URI rather than by prefix, so an existing
            // entry with a different prefix for the same URI is reused as found.
            NameSpace tempns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            NameSpace com5ns = NameSpaceDefinitions.FindByUrl(Com5.DeclareNameSpace.uri);

            // may need to fix namespace issues
            if (tempns == null)
            {
                // The lookup is repeated after adding because the add call does not return the new
                // entry.
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                tempns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The com5 namespace is registered even when both Com5 lists are empty; com5ns itself
            // is not used later in this method.
            if (com5ns == null)
            {
                NameSpaceDefinitions.AddToList("com5", Com5.DeclareNameSpace.uri);
                com5ns = NameSpaceDefinitions.FindByUrl(Com5.DeclareNameSpace.uri);
            }

            // Uses the entry's Key as the element prefix and its Value as the namespace URI,
            // giving, for example, a "com4:ComServer" element when the table was filled by the add
            // call above.
            XmlNode newnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, tempns.Key, "ComServer", tempns.Value);

            foreach (Class item in ClassList)
            {
                XmlNode subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newnode.AppendChild(subnode);
            }

            foreach (ExeServer item in ExeServerList)
            {
                XmlNode subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newnode.AppendChild(subnode);
            }

            foreach (ServiceServer item in ServiceServerList)
            {
                XmlNode subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newnode.AppendChild(subnode);
            }

            foreach (SurrogateServer item in SurrogateServerList)
            {
                XmlNode subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newnode.AppendChild(subnode);
            }

            foreach (TreatAsClass item in TreatAsClassList)
            {
                XmlNode subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newnode.AppendChild(subnode);
            }

            foreach (InProcessServer item in InProcessServerList)
            {
                XmlNode subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newnode.AppendChild(subnode);
            }

            foreach (InProcessHandler item in InProcessHandlerList)
            {
                XmlNode subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newnode.AppendChild(subnode);
            }

            foreach (ManagedInProcessServer item in ManagedInProcessServerList)
            {
                XmlNode subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newnode.AppendChild(subnode);
            }

            // Com5 entries are written after all com4 server and handler entries, whatever their
            // order in the source manifest.
            foreach (Com5.InProcessServer item in Com5_InProcessServerList)
            {
                XmlNode subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newnode.AppendChild(subnode);
            }

            foreach (Com5.InProcessHandler item in Com5_InProcessHandlerList)
            {
                XmlNode subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newnode.AppendChild(subnode);
            }

            // ProgId entries are written after every server entry, although parsing and DeepClone
            // handle them before the in-process lists. The output order of children can therefore
            // differ from the input order.
            foreach (ProgId item in ProgIdList)
            {
                XmlNode subnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newnode.AppendChild(subnode);
            }

            // Comments are appended last, after all child elements.
            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    XmlComment subnodec = WriteManifestDoc.CreateComment(item);
                    newnode.AppendChild(subnodec);
                }
            }

            return newnode;
        }

        /// <summary>
        /// Returns true as soon as any child in the lists refers to the given CLSID, checking them
        /// in the order below. TreatAsClass entries are not searched. Most lists delegate to the
        /// child's own HasClsidReference, while the surrogate and ProgId lists compare ids here.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (Class item in ClassList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            foreach (ExeServer item in ExeServerList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            foreach (ServiceServer item in ServiceServerList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            // Surrogate classes are matched by lowercasing both strings, so "{ABCD}" and "{abcd}"
            // count as equal. A null clsid throws here once any surrogate class exists, and that
            // exception reaches the caller.
            foreach (SurrogateServer item in SurrogateServerList)
            {
                foreach (SurrogateClass subitem in item.ClassList)
                {
                    if (subitem.Id.ToLower().Equals(clsid.ToLower()))
                    {
                        return true;
                    }
                }
            }

            // A ProgId entry counts as a reference when the CLSID it points to matches, compared
            // case-insensitively by lowercasing both sides.
            foreach (ProgId item in ProgIdList)
            {
                if (item.Clsid.ToLower().Equals(clsid.ToLower()))
                {
                    return true;
                }
            }

            foreach (InProcessServer item in InProcessServerList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            foreach (InProcessHandler item in InProcessHandlerList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            foreach (ManagedInProcessServer item in ManagedInProcessServerList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            foreach (Com5.InProcessServer item in Com5_InProcessServerList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            foreach (Com5.InProcessHandler item in Com5_InProcessHandlerList)
            {
                if (item.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            // Reached only when no list produced a match, including when every list is empty.
            return false;
        }

        /// <summary>
        /// Like HasClsidReference, but asks whether a CLSID is defined. ServiceServer classes are
        /// checked here by comparing their Id directly, and a ProgId pointing at the CLSID also
        /// counts as a definition. TreatAsClass entries are again not searched.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (Class item in ClassList)
            {
                if (item.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }

            foreach (ExeServer item in ExeServerList)
            {
                if (item.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }

            foreach (SurrogateServer item in SurrogateServerList)
            {
                foreach (SurrogateClass subitem in item.ClassList)
                {
                    // Case-insensitive match by lowercasing both sides; for example, an Id of
                    // "{1234-AB}" matches "{1234-ab}".
                    if (subitem.Id.ToLower().Equals(clsid.ToLower()))
                    {
                        return true;
                    }
                }
            }

            foreach (ProgId item in ProgIdList)
            {
                if (item.Clsid.ToLower().Equals(clsid.ToLower()))
                {
                    return true;
                }
            }

            // Service servers are checked through their nested ClassList ids instead of a
            // HasClsidDefinition call on the server.
            foreach (ServiceServer item in ServiceServerList)
            {
                foreach (Class subitem in item.ClassList)
                {
                    if (subitem.Id.ToLower().Equals(clsid.ToLower()))
                    {
                        return true;
                    }
                }
            }

            foreach (InProcessServer item in InProcessServerList)
            {
                if (item.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }

            foreach (InProcessHandler item in InProcessHandlerList)
            {
                if (item.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }

            foreach (ManagedInProcessServer item in ManagedInProcessServerList)
            {
                if (item.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }

            foreach (Com5.InProcessServer item in Com5_InProcessServerList)
            {
                if (item.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }

            foreach (Com5.InProcessHandler item in Com5_InProcessHandlerList)
            {
                if (item.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false at once for a null ProgID. Otherwise it checks each ProgId entry for both
        /// its own ProgID and its current-version ProgID, then checks the Com5 in-process servers.
        /// No other list is consulted.
        /// </summary>
        public bool HasProgIdDefinition(string progid)
        {
            if (progid != null)
            {
                foreach (ProgId item in ProgIdList)
                {
                    if (item.HasProgIdDefinition(progid))
                    {
                        return true;
                    }

                    // Both forms are tested for the same entry before moving to the next one, so
                    // either match returns true.
                    if (item.HasCurrentVersionProgIdDefinition(progid))
                    {
                        return true;
                    }
                }

                // Only the Com5 in-process servers are asked here; the com4 InProcessServer list
                // is not checked for ProgIDs.
                foreach (Com5.InProcessServer item in Com5_InProcessServerList)
                {
                    if (item.HasProgIdDefinition(progid))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when any server or class entry names the given file path. ServiceServer,
        /// TreatAsClass and ProgId entries are not searched.
        /// </summary>
        public bool HasFilePathDefinition(string FilePath)
        {
            foreach (Class item in ClassList)
            {
                if (item.HasFilePathDefinition(FilePath))
                {
                    return true;
                }
            }

            foreach (ExeServer item in ExeServerList)
            {
                if (item.HasFilePathDefinition(FilePath))
                {
                    return true;
                }
            }

            foreach (SurrogateServer item in SurrogateServerList)
            {
                foreach (SurrogateClass subitem in item.ClassList)
                {
                    // Lowercasing the stored path before an InvariantCultureIgnoreCase comparison
                    // leaves the result unchanged, so "C:\App\X.dll" matches "c:\app\x.dll".
                    if (subitem.Path.ToLower().Equals(FilePath, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            foreach (InProcessServer item in InProcessServerList)
            {
                if (item.HasFilePathDefinition(FilePath))
                {
                    return true;
                }
            }

            foreach (InProcessHandler item in InProcessHandlerList)
            {
                if (item.HasFilePathDefinition(FilePath))
                {
                    return true;
                }
            }

            foreach (ManagedInProcessServer item in ManagedInProcessServerList)
            {
                if (item.HasFilePathDefinition(FilePath))
                {
                    return true;
                }
            }

            foreach (Com5.InProcessServer item in Com5_InProcessServerList)
            {
                if (item.HasFilePathDefinition(FilePath))
                {
                    return true;
                }
            }

            foreach (Com5.InProcessHandler item in Com5_InProcessHandlerList)
            {
                if (item.HasFilePathDefinition(FilePath))
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsTypelibDefined(string typelib)
        {
            return false;
        }

        /// <summary>
        /// Parses the element in three phases: attributes, then child nodes, then the cross-list
        /// requirement check. Each attribute and each child has its own try/catch, so an exception
        /// in one child is logged and the loop moves on to the next.
        /// </summary>
        void ReadInXmlNodeData(XmlNode node)
        {
            // ComServer accepts no attributes: every attribute found is logged as unknown and
            // marks the entry bad.
            foreach (XmlAttribute item in node.Attributes)
            {
                try
                {
                    string subname = GeneralTypes.Statics.Trim_NS(item.Name);
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(item.Name, item.Value, node.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Children are handled in document order. Each accepted child is appended to its list,
            // so list order follows source order.
            foreach (XmlNode item in node.ChildNodes)
            {
                try
                {
                    // The switch compares names without their prefix, so "com4:Class" and "Class"
                    // both reach the "Class" case. Comment nodes arrive as "#comment".
                    string subname = GeneralTypes.Statics.Trim_NS(item.Name);
                    switch (subname)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(item.InnerText));
                            break;

                        case "Class":
                            {
                                // The child's constructor parses its own subtree and reports
                                // failure through its IsBadEntry flag.
                                Class newitem = new Class(item);
                                if (!newitem.IsBadEntry)
                                {
                                    // The cap counts the nine com4 lists before the add, so the
                                    // 4000th entry is accepted (3999 < 4000) and the 4001st is
                                    // rejected as "Too many entries". The same test guards each
                                    // com4 case below.
                                    if (ClassList.Count + ExeServerList.Count + ServiceServerList.Count + SurrogateServerList.Count + TreatAsClassList.Count + ProgIdList.Count + InProcessServerList.Count + InProcessHandlerList.Count + ManagedInProcessServerList.Count < 4000)
                                    {
                                        ClassList.Add(newitem);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "Too many entries");
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                }
                            }
                            break;

                        case "ExeServer":
                            {
                                ExeServer newitem = new ExeServer(item);
                                if (!newitem.IsBadEntry)
                                {
                                    if (ClassList.Count + ExeServerList.Count + ServiceServerList.Count + SurrogateServerList.Count + TreatAsClassList.Count + ProgIdList.Count + InProcessServerList.Count + InProcessHandlerList.Count + ManagedInProcessServerList.Count < 4000)
                                    {
                                        ExeServerList.Add(newitem);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "Too many entries");
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                }
                            }
                            break;

                        case "ServiceServer":
                            {
                                ServiceServer newitem = new ServiceServer(item);
                                if (!newitem.IsBadEntry)
                                {
                                    if (ClassList.Count + ExeServerList.Count + ServiceServerList.Count + SurrogateServerList.Count + TreatAsClassList.Count + ProgIdList.Count + InProcessServerList.Count + InProcessHandlerList.Count + ManagedInProcessServerList.Count < 4000)
                                    {
                                        ServiceServerList.Add(newitem);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "Too many entries");
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                }
                            }
                            break;

                        case "SurrogateServer":
                            {
                                SurrogateServer newitem = new SurrogateServer(item);
                                if (!newitem.IsBadEntry)
                                {
                                    if (ClassList.Count + ExeServerList.Count + ServiceServerList.Count + SurrogateServerList.Count + TreatAsClassList.Count + ProgIdList.Count + InProcessServerList.Count + InProcessHandlerList.Count + ManagedInProcessServerList.Count < 4000)
                                    {
                                        SurrogateServerList.Add(newitem);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "Too many entries");
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                }
                            }
                            break;

                        case "TreatAsClass":
                            {
                                TreatAsClass newitem = new TreatAsClass(item);
                                if (!newitem.IsBadEntry)
                                {
                                    if (ClassList.Count + ExeServerList.Count + ServiceServerList.Count + SurrogateServerList.Count + TreatAsClassList.Count + ProgIdList.Count + InProcessServerList.Count + InProcessHandlerList.Count + ManagedInProcessServerList.Count < 4000)
                                    {
                                        TreatAsClassList.Add(newitem);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "Too many entries");
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                }
                            }
                            break;

                        case "ProgId":
                            {
                                ProgId newitem = new ProgId(item);
                                if (!newitem.IsBadEntry)
                                {
                                    if (ClassList.Count + ExeServerList.Count + ServiceServerList.Count + SurrogateServerList.Count + TreatAsClassList.Count + ProgIdList.Count + InProcessServerList.Count + InProcessHandlerList.Count + ManagedInProcessServerList.Count < 4000)
                                    {
                                        ProgIdList.Add(newitem);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "Too many entries");
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                }
                            }
                            break;

                        case "InProcessServer":
                            {
                                // Routes by the literal prefix of the qualified name, not by
                                // namespace URI. "com4:InProcessServer" goes to the com4 type. Any
                                // other prefix, or none, falls to the next tests.
                                if (item.Name.ToLower().StartsWith("com4:"))
                                {
                                    InProcessServer newitem = new InProcessServer(item);
                                    if (!newitem.IsBadEntry)
                                    {
                                        if (ClassList.Count + ExeServerList.Count + ServiceServerList.Count + SurrogateServerList.Count + TreatAsClassList.Count + ProgIdList.Count + InProcessServerList.Count + InProcessHandlerList.Count + ManagedInProcessServerList.Count < 4000)
                                        {
                                            InProcessServerList.Add(newitem);
                                        }
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "Too many entries");
                                        }
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                    }
                                }
                                else if (item.Name.ToLower().StartsWith("com5"))
                                {
                                    // Any name starting with "com5" is parsed as the Com5 type;
                                    // here the test has no colon.
                                    Com5.InProcessServer newitem = new Com5.InProcessServer(item);
                                    if (!newitem.IsBadEntry)
                                    {
                                        // The Com5 cap also counts both Com5 lists, so com4 and
                                        // com5 entries together are limited to 4000.
                                        if (ClassList.Count + ExeServerList.Count + ServiceServerList.Count + SurrogateServerList.Count + TreatAsClassList.Count + ProgIdList.Count + InProcessServerList.Count + InProcessHandlerList.Count + ManagedInProcessServerList.Count + Com5_InProcessServerList.Count + Com5_InProcessHandlerList.Count < 4000)
                                        {
                                            Com5_InProcessServerList.Add(newitem);
                                        }
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "Too many entries");
                                        }
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                    }
                                }
                                else
                                {
                                    // An InProcessServer whose prefix is neither com4 nor com5,
                                    // such as an unprefixed one under a default namespace, is
                                    // rejected without being parsed.
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "incorrect namespace");
                                }
                            }
                            break;

                        case "InProcessHandler":
                            {
                                // The handler test checks "com4" without a colon, unlike the
                                // server test, and then routes to com5 or rejects in the same way
                                // as InProcessServer.
                                if (item.Name.ToLower().StartsWith("com4"))
                                {
                                    InProcessHandler newitem = new InProcessHandler(item);
                                    if (!newitem.IsBadEntry)
                                    {
                                        if (ClassList.Count + ExeServerList.Count + ServiceServerList.Count + SurrogateServerList.Count + TreatAsClassList.Count + ProgIdList.Count + InProcessServerList.Count + InProcessHandlerList.Count + ManagedInProcessServerList.Count < 4000)
                                        {
                                            InProcessHandlerList.Add(newitem);
                                        }
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "Too many entries");
                                        }
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                    }
                                }
                                else if (item.Name.ToLower().StartsWith("com5"))
                                {
                                    Com5.InProcessHandler newitem = new Com5.InProcessHandler(item);
                                    if (!newitem.IsBadEntry)
                                    {
                                        if (ClassList.Count + ExeServerList.Count + ServiceServerList.Count + SurrogateServerList.Count + TreatAsClassList.Count + ProgIdList.Count + InProcessServerList.Count + InProcessHandlerList.Count + ManagedInProcessServerList.Count + Com5_InProcessServerList.Count + Com5_InProcessHandlerList.Count < 4000)
                                        {
                                            Com5_InProcessHandlerList.Add(newitem);
                                        }
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "Too many entries");
                                        }
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "incorrect namespace");
                                }
                            }
                            break;

                        case "ManagedInProcessServer":
                            {
                                ManagedInProcessServer newitem = new ManagedInProcessServer(item);
                                if (!newitem.IsBadEntry)
                                {
                                    if (ClassList.Count + ExeServerList.Count + ServiceServerList.Count + SurrogateServerList.Count + TreatAsClassList.Count + ProgIdList.Count + InProcessServerList.Count + InProcessHandlerList.Count + ManagedInProcessServerList.Count < 4000)
                                    {
                                        ManagedInProcessServerList.Add(newitem);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, "Too many entries");
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                }
                            }
                            break;

                        // Unknown children, including text nodes named "#text", are logged but do
                        // not set IsBadEntry.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, item.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from a child's parse or from logging marks the whole ComServer
                    // bad; the remaining children are still processed.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // The check runs after all children are added, and entries that fail it stay in their
            // lists. For example, two Class children leave ClassList with two items but mark the
            // ComServer bad.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, $"Missing Requirements.", node.InnerText);
            }

            return; 
        }

        /// <summary>
        /// Checks limits across the finished lists: at most 4000 entries in total, up to 4000
        /// ProgIds, and at most one element in every other list. Any breach returns false.
        /// </summary>
        private bool VerifyRequirements()
        {
            // This total counts all eleven lists, so it is a broader check than the nine-list cap
            // applied while adding com4 children.
            if (ClassList.Count + ExeServerList.Count + ServiceServerList.Count + SurrogateServerList.Count + TreatAsClassList.Count + ProgIdList.Count + InProcessServerList.Count + InProcessHandlerList.Count + ManagedInProcessServerList.Count + Com5_InProcessServerList.Count + Com5_InProcessHandlerList.Count > 4000)
            {
                return false;
            }

            // Com4 NameSpace
            if (ClassList.Count > 1)
            {
                // Each non-ProgId list allows a single element; a second element of the same kind
                // fails verification.
                return false;
            }
            if (ExeServerList.Count > 1)
            {
                return false;
            }
            if (ServiceServerList.Count > 1)
            {
                return false;
            }
            if (SurrogateServerList.Count > 1)
            {
                return false;
            }
            if (TreatAsClassList.Count > 1)
            {
                return false;
            }
            // ProgIds are the only list allowed more than one element, up to 4000.
            if (ProgIdList.Count > 4000)
            {
                return false;
            }
            if (InProcessServerList.Count > 1)
            {
                return false;
            }
            if (InProcessHandlerList.Count > 1)
            {
                return false;
            }
            if (ManagedInProcessServerList.Count > 1)
            {
                return false;
            }

            // Com5 NameSpace
            if (Com5_InProcessServerList.Count > 1)
            {
                // The Com5 lists follow the same one-element limit as their com4 counterparts.
                return false;
            }
            if (Com5_InProcessHandlerList.Count > 1)
            {
                return false;
            }

            // Reached when every limit holds, including when every list is empty.
            return true;
        }
    }
    #endregion
}
