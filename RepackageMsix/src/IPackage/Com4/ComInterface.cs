/*
 * Models a com4 ComInterface manifest element as three lists of ProxyStub, Interface and TypeLib
 * children, plus any XML comments found inside it. The constructor parses an XmlNode into those
 * lists. It hands each child to its own type's constructor and records problems in IsBadEntry and
 * in event log entries; a null node gives an empty instance. CreateNode later rebuilds the element
 * for an output manifest, registering the com4 namespace when needed and letting each child build
 * its own node. The sorted-add methods insert entries in Id order, and IsTypelibDefined reports
 * whether a type library id is already present.
 */
namespace RepackageMsix.IPackage.Com4
{
    using GeneralTypes;
    using global::RepackageMsix.Statics;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Utility / Container class for ProxyStub, Interface, and TypeLib
    /// </summary>
    public class ComInterface
    {
        // https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-com4_comserver_comclass
        // https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-com4_comserver_comclass#remarks
        // https://learn.microsoft.com/en-us/windows/win32/winrt/rule-for-the-winrt-function-char-based-string-parameters
        // https://docs.microsoft.com/en-us/windows/win32/api/winnt/nn-winnt-hstring
        // https://docs.microsoft.com/en-us/windows/win32/api/combaseapi/nf-combaseapi-windowscreatestring
        // https://learn.microsoft.com/en-us/windows/win32/api/hstring/nf-hstring-windowscreatestring#examples
        // https://learn.microsoft.com/en-us/windows/win32/api/rpcndr/ns-rpcndr-midl_wire_marshal_id_extension
        public bool IsBadEntry;

        // Class data
        public List<string> XmlCommentList { get; set; } = [];

        /// <summary>
        /// While reading, these three lists share one cap of 3000 entries, counted as a combined
        /// total rather than per list. Clear replaces each of them with a new list, so a reference
        /// taken earlier keeps its old contents. XmlCommentList is emptied in place instead.
        /// </summary>
        public List<ProxyStub> ProxyStubList { get; set; } = [];

        public List<Interface> InterfaceList { get; set; } = [];

        public List<TypeLib> TypeLibList { get; set; } = [];

        /// <summary>
        /// Passing null skips parsing and leaves an empty, not-bad instance; DeepClone relies on
        /// this to get a blank target.
        /// </summary>
        public ComInterface(XmlNode node)
        {
            // Clear runs before parsing, so the lists and IsBadEntry always start empty and false
            // whatever the property initializers did.
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Clear private manifest data.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ProxyStubList = [];
            InterfaceList = [];
            TypeLibList = [];
        }


        /// <summary>
        /// Only the three entry lists are copied, each element through its own DeepClone, so the
        /// clone shares no ProxyStub, Interface or TypeLib objects with this instance.
        /// </summary>
        public ComInterface DeepClone()
        {
            ComInterface ci = new(null);
            foreach (ProxyStub ps in ProxyStubList)
            {
                ci.ProxyStubList.Add(ps.DeepClone());
            }
            foreach (Interface iface in InterfaceList)
            {
                ci.InterfaceList.Add(iface.DeepClone());
            }
            foreach (TypeLib tl in TypeLibList)
            {
                ci.TypeLibList.Add(tl.DeepClone());
            }
            return ci;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // xmlns:com4="http://schemas.microsoft.com/appx/manifest/com/windows10/4"
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // The namespace is looked up by URI, not by prefix. If the output manifest has not
            // declared it yet, it is registered under the "com4" prefix and then fetched again, so
            // ns is the stored definition.
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The element takes its prefix from ns.Key and its namespace URI from ns.Value, so it
            // matches whatever prefix the definitions list holds for that URI.
            XmlNode ComInterface = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "ComInterface", ns.Value);
            // Children are written in a fixed order: all ProxyStubs, then Interfaces, then
            // TypeLibs, each in its list order. A manifest read in with mixed ordering comes out
            // grouped.
            foreach (ProxyStub ps in ProxyStubList)
            {
                XmlNode node = ps.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                _ = ComInterface.AppendChild(node);
            }
            foreach (Interface iface in InterfaceList)
            {
                XmlNode node = iface.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                _ = ComInterface.AppendChild(node);
            }
            foreach (TypeLib tl in TypeLibList)
            {
                XmlNode node = tl.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                _ = ComInterface.AppendChild(node);
            }
            // Comments are appended after all elements, so a comment read from between two
            // children ends up at the end of the element.
            if (XmlCommentList != null)
            {
                foreach (string comment in XmlCommentList)
                {
                    XmlComment comm = WriteManifestDoc.CreateComment(comment);

                    ComInterface.AppendChild(comm);
                }
            }
            return ComInterface;
        }

        /// <summary>
        /// Put the list in alphabetical order to make the resulting manifest attractive
        /// </summary>
        /// <param name="item"></param>
        public void SortedAddToProxyStubList(ProxyStub item)
        {
            // An empty list goes straight to Add, which gives the same result as the loop below
            // finding no larger Id.
            if (ProxyStubList.Count == 0)
            {
                ProxyStubList.Add(item);
                return;
            }
            bool added = false;
            for (int i = 0; i < ProxyStubList.Count; i++)
            {
                // The item goes in before the first entry whose Id compares greater, using
                // string.Compare with the current culture. For list ["A","C"], adding "B" stops at
                // i=1 and gives ["A","B","C"]. Adding "D" finds nothing greater and is appended.
                // An Id equal to an existing one lands after it, because equality does not count
                // as greater.
                if (string.Compare(ProxyStubList[i].Id, item.Id) > 0)
                {
                    ProxyStubList.Insert(i, item);
                    added = true;
                    break;
                }
            }
            // Not not inserted as it's alphabetically at the end.
            if (!added)
            {
                ProxyStubList.Add(item);
            }
        }

        /// <summary>
        /// Put the list in alphabetical order to make the resulting manifest attractive
        /// </summary>
        /// <param name="item"></param>
        public void SortedAddToInterfaceList(Interface item)
        {
            if (InterfaceList.Count == 0)
            {
                InterfaceList.Add(item);
                return;
            }
            bool added = false;
            for (int i = 0; i < InterfaceList.Count; i++)
            {
                // Same insertion rule as SortedAddToProxyStubList, keyed on Interface.Id.
                if (string.Compare(InterfaceList[i].Id, item.Id) > 0)
                {
                    InterfaceList.Insert(i, item);
                    added = true;
                    break;
                }
            }
            // Not not inserted as it's alphabetically at the end.
            if (!added)
            {
                InterfaceList.Add(item);
            }
        }

        /// <summary>
        /// Put the list in alphabetical order to make the resulting manifest attractive
        /// </summary>
        /// <param name="item"></param>
        public void SortedAddToTypeLibList(TypeLib item)
        {
            if (TypeLibList.Count == 0)
            {
                TypeLibList.Add(item);
                return;
            }
            bool added = false;
            for (int i = 0; i < TypeLibList.Count; i++)
            {
                // Same insertion rule as SortedAddToProxyStubList, keyed on TypeLib.Id.
                if (string.Compare(TypeLibList[i].Id, item.Id) > 0)
                {
                    TypeLibList.Insert(i, item);
                    added = true;
                    break;
                }
            }
            // Not not inserted as it's alphabetically at the end.
            if (!added)
            {
                TypeLibList.Add(item);
            }
        }

        public bool IsTypelibDefined(string typelib)
        {
            // A null argument falls through and returns false.
            if (typelib != null)
            {
                string tl = typelib;
                // Trim leading and trailing { }
                if (typelib.StartsWith("{"))
                {
                    // If the value starts with a brace, the first and last characters are both
                    // dropped, whatever the last one is. "{1234}" becomes "1234", and a value
                    // without a leading brace is passed on unchanged.
                    tl = typelib.Substring(1, typelib.Length - 2);
                }

                // Each TypeLib decides the match itself, and the first true result returns at
                // once.
                foreach (TypeLib type in TypeLibList)
                {
                    if (type.IsTypelibDefined(tl))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Check the entity for unknown values
            foreach (XmlAttribute at in node.Attributes)
            {
                // Every attribute on this element is treated as unknown. The Trim_NS result is
                // discarded, and the element is flagged and logged either way, whether through the
                // normal path or because Trim_NS threw.
                try
                {
                    _ = GeneralTypes.Statics.Trim_NS(at.Name);
                    // Unknown attribute
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(at.Name, at.Value, node.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Each child is handled in its own try block, so an exception from one child flags the
            // entry but does not stop later children from being read.
            foreach (XmlNode child in node.ChildNodes)
            {
                try
                {
                    // Read in the entity data
                    switch (GeneralTypes.Statics.Trim_NS(child.Name))
                    {
                        case "#comment":
                            {
                                // Comments are kept as formatted text so that CreateNode can write
                                // them back out.
                                XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
                            }
                            break;
                        case "ProxyStub":
                            {
                                ProxyStub ps = new(child);
                                // A child whose own parse failed is logged with its inner XML and
                                // is not added, so the lists hold only entries that parsed
                                // cleanly.
                                if (ps.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                }
                                else
                                {
                                    // The total across all three lists must be below 3000 before
                                    // adding, so at most 3000 entries are kept. Later ones are
                                    // logged and dropped, but reading continues.
                                    if (ProxyStubList.Count + InterfaceList.Count + TypeLibList.Count < 3000)
                                    {
                                        ProxyStubList.Add(ps);
                                    }
                                    else
                                    {
                                        // Just skip it
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, "Too many entries");
                                    }
                                }
                            }
                            break;
                        case "Interface":
                            {
                                Interface iface = new(child);
                                if (iface.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                }
                                else
                                {
                                    if (ProxyStubList.Count + InterfaceList.Count + TypeLibList.Count < 3000)
                                    {
                                        InterfaceList.Add(iface);
                                    }
                                    else
                                    {
                                        // Just skip it
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, "Too many entries");
                                    }
                                }
                            }
                            break;
                        case "TypeLib":
                            {
                                TypeLib tl = new(child);
                                if (tl.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerXml);
                                }
                                else
                                {
                                    if (ProxyStubList.Count + InterfaceList.Count + TypeLibList.Count < 3000)
                                    {
                                        TypeLibList.Add(tl);
                                    }
                                    else
                                    {
                                        // Just skip it
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, "Too many entries");
                                    }
                                }
                            }
                            break;
                        // An unrecognised child element is only logged. Unlike a bad attribute, it
                        // leaves IsBadEntry unchanged and the child is simply not kept.
                        default:
                            // Huh?  Unknown child node.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // This check runs once, after all children are read, and marks the whole element bad
            // if the requirements fail.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
            return;
        }

        private bool VerifyRequirements()
        {
            // This rejects a combined total above 3000. The 3000 figure is the same one used by
            // the cap applied while reading.
            if (ProxyStubList.Count + InterfaceList.Count + TypeLibList.Count > 3000)
            {
                // I think this is the upper limit for this field, and it's mostly bogus.
                return false;
            }
            return true;
        }
    }
}
