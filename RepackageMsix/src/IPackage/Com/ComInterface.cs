/*
 * Models a manifest ComInterface element made of ProxyStub, Interface and TypeLib children, and
 * rebuilds it in another document. The constructor clears all state and then walks the node's
 * children. It builds each child object and inserts it into its list in ascending Id order, and
 * keeps XML comments as formatted text. An attribute, an unknown child, a wrong prefix, a rejected
 * child or an exceeded count sets IsBadEntry and logs an event instead of throwing. CreateNode
 * writes the element back, and the Has/Is lookups let callers test whether a CLSID or type library
 * is covered by the parsed entries.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com
{
    /// <summary>
    /// Parsing never throws to the caller, so construct from a node and then check IsBadEntry
    /// before using the lists.
    /// </summary>
    public class ComInterface
    {
        #region Member Variables
        public bool IsBadEntry = false;

        /// <summary>
        /// Formatted comment text from the source element; CreateNode writes it after all child
        /// elements, so its original position among the elements is not kept.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public List<ProxyStub> ProxyStubList { get; set; } = new List<ProxyStub>();

        public List<Interface> InterfaceList { get; set; } = new List<Interface>();

        public List<TypeLib> TypeLibList { get; set; } = new List<TypeLib>();

        #endregion Member Variables

        #region Constructors

        /// <summary>
        /// Passing null gives an empty instance, which DeepClone uses as the starting point for its
        /// copy.
        /// </summary>
        public ComInterface(XmlNode node)
        {
            Clear();
            if (node != null) { ReadInXmlNodeData(node); }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ProxyStubList.Clear();
            InterfaceList.Clear();
            TypeLibList.Clear();
        }

        /// <summary>
        /// Starts from an empty instance and deep-clones each ProxyStub, Interface and TypeLib in
        /// list order; IsBadEntry starts false from the constructor.
        /// </summary>
        public ComInterface DeepClone()
        {
            ComInterface t = new ComInterface(null);

            foreach (ProxyStub e in ProxyStubList) { t.ProxyStubList.Add(e.DeepClone()); }
            foreach (Interface e in InterfaceList) { t.InterfaceList.Add(e.DeepClone()); }
            foreach (TypeLib e in TypeLibList) { t.TypeLibList.Add(e.DeepClone()); }

            return t;
        }

        #endregion Constructors

        #region Functions

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Reuses the prefix already registered for this URI; only when none exists is the URI
            // registered under the key "com" and looked up again for the element below.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null) { NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri); ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "ComInterface", ns.Value);

            // Children are grouped by kind: all proxy stubs, then interfaces, then type libraries,
            // each in list order, followed by the saved comments.
            if (ProxyStubList != null) { foreach (ProxyStub e in ProxyStubList) { XmlNode n = e.CreateNode(WriteManifestDoc, NameSpaceDefinitions); node.AppendChild(n); } }
            if (InterfaceList != null) { foreach (Interface e in InterfaceList) { XmlNode n = e.CreateNode(WriteManifestDoc, NameSpaceDefinitions); node.AppendChild(n); } }
            if (TypeLibList != null) { foreach (TypeLib e in TypeLibList) { XmlNode n = e.CreateNode(WriteManifestDoc, NameSpaceDefinitions); node.AppendChild(n); } }
            if (XmlCommentList != null) { foreach (string e in XmlCommentList) { XmlComment comment = WriteManifestDoc.CreateComment(e); node.AppendChild(comment); } }

            return node;
        }

        /// <summary>
        /// Keeps the list ordered by BaseClass.Id: the item goes before the first entry whose Id
        /// compares greater, otherwise at the end. Duplicates are not rejected and land after equal
        /// Ids. Example: with Ids "A","C" and new "B", Compare("A","B") &lt; 0 and Compare("C","B")
        /// &gt; 0, so "B" is inserted at index 1.
        /// </summary>
        public void SortedAddToProxyStubList(ProxyStub item)
        {
            if (ProxyStubList.Count == 0) { ProxyStubList.Add(item); return; }

            bool added = false;
            for (int i = 0; i < ProxyStubList.Count; i++)
            {
                if (string.Compare(ProxyStubList[i].BaseClass.Id, item.BaseClass.Id) > 0)
                {
                    ProxyStubList.Insert(i, item);
                    added = true;
                    break;
                }
            }
            if (!added) { ProxyStubList.Add(item); }
        }

        /// <summary>
        /// Same ordered insertion keyed on the interface Id; with Ids "A","C", adding "D" finds no
        /// greater entry and is appended.
        /// </summary>
        public void SortedAddToInterfaceList(Interface item)
        {
            if (InterfaceList.Count == 0) { InterfaceList.Add(item); return; }

            bool added = false;
            for (int i = 0; i < InterfaceList.Count; i++)
            {
                if (string.Compare(InterfaceList[i].Id, item.Id) > 0)
                {
                    InterfaceList.Insert(i, item);
                    added = true;
                    break;
                }
            }
            if (!added) { InterfaceList.Add(item); }
        }

        /// <summary>
        /// Same ordered insertion keyed on the TypeLib Id, which gives the ascending order
        /// CreateNode writes out.
        /// </summary>
        public void SortedAddToTypeLibList(TypeLib item)
        {
            if (TypeLibList.Count == 0) { TypeLibList.Add(item); return; }

            bool added = false;
            for (int i = 0; i < TypeLibList.Count; i++)
            {
                if (string.Compare(TypeLibList[i].Id, item.Id) > 0)
                {
                    TypeLibList.Insert(i, item);
                    added = true;
                    break;
                }
            }
            if (!added) { TypeLibList.Add(item); }
        }

        /// <summary>
        /// Returns true at the first proxy stub that reports a reference to the CLSID; an empty
        /// list gives false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (ProxyStub entry in ProxyStubList)
            {
                if (entry.HasClsidReference(clsid)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Like HasClsidReference, but asks each proxy stub whether it defines the CLSID.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (ProxyStub entry in ProxyStubList)
            {
                if (entry.HasClsidDefinition(clsid)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// A null argument returns false. A value starting with "{" loses its first and last
        /// characters, so "{ABC}" is matched as "ABC".
        /// </summary>
        public bool IsTypelibDefined(string typelib)
        {
            if (typelib != null)
            {
                string tl = typelib;
                if (typelib.StartsWith("{")) { tl = typelib.Substring(1, typelib.Length - 2); }

                foreach (TypeLib entry in TypeLibList)
                {
                    if (entry.IsTypelibDefined(tl)) { return true; }
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the argument directly with each BaseClass.Id, ignoring case under the current
        /// culture and without stripping braces.
        /// </summary>
        public bool IsProxyStubDefined(string clsid)
        {
            foreach (ProxyStub entry in ProxyStubList)
            {
                if (entry.BaseClass.Id.Equals(clsid, StringComparison.CurrentCultureIgnoreCase))
                { return true; }
            }
            return false;
        }
        #endregion Functions

        #region Input Data To Member Variables

        /// <summary>
        /// This element accepts no attributes, so each attribute is logged as unknown and marks the
        /// entry bad. Children are then dispatched by local name, and a final count check runs on
        /// the filled lists.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute entry in node.Attributes)
            {
                try
                {
                    var attr = entry.Name.Trim_NS();
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(entry.Name, entry.Value, node.Name);
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            foreach (XmlNode entry in node.ChildNodes)
            {
                try
                {
                    // fullName keeps any prefix so it can be checked against the expected one; an
                    // unprefixed name splits into a single part and is accepted as is.
                    string[] fullName = entry.Name.Split(':');
                    string name = entry.Name.Trim_NS();

                    switch (name)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(entry.InnerText));
                            break;
                        case "ProxyStub":
                            ProxyStub p = null;
                            // With a prefix, the lowercased prefix must equal
                            // DeclareNameSpace.prefix; otherwise the child is logged and p stays
                            // null, so nothing is added.
                            if (fullName.Count() == 2) { if (fullName[0].ToLower().Equals(DeclareNameSpace.prefix)) { p = new ProxyStub(entry); } else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); } }
                            else { p = new ProxyStub(entry); }

                            if (p != null)
                            {
                                // A child that flagged itself bad is not added. Entries are
                                // refused once the list already holds more than 1000; otherwise
                                // the child is inserted in Id order.
                                if (p.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); }
                                else if (ProxyStubList.Count > 1000) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", entry.Name); }
                                else { SortedAddToProxyStubList(p); }
                            }
                            break;
                        case "Interface":
                            Interface i = null;
                            if (fullName.Count() == 2) { if (fullName[0].ToLower().Equals(DeclareNameSpace.prefix)) { i = new Interface(entry); } else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); } }
                            else { i = new Interface(entry); }

                            if (i != null)
                            {
                                // Same handling as ProxyStub, with a cap of 10000 interfaces.
                                if (i.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); }
                                else if (InterfaceList.Count > 10000) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", entry.Name); }
                                else { SortedAddToInterfaceList(i); }
                            }
                            break;
                        case "TypeLib":
                            TypeLib T = null;
                            if (fullName.Count() == 2) { if (fullName[0].ToLower().Equals(DeclareNameSpace.prefix)) { T = new TypeLib(entry); } else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); } }
                            else { T = new TypeLib(entry); }

                            if (T != null)
                            {
                                // Same handling again, capped at 1000 type libraries.
                                if (T.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, entry.Name, entry.InnerXml); }
                                else if (TypeLibList.Count > 1000) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", entry.Name); }
                                else { SortedAddToTypeLibList(T); }
                            }
                            break;
                        // Any other child name is logged as an unknown element and marks the entry
                        // bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, entry.Name);
                            break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, entry.Name); }
            }

            // Runs after all children, so the caps are judged on the final list sizes.
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        /// <summary>
        /// Returns false only when a list exceeds its cap; no child kind is required, so an empty
        /// element passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (TypeLibList.Count > 1000 || InterfaceList.Count > 10000 || ProxyStubList.Count > 1000) { return false; }
            return true;
        }

        #endregion Input Data To Member Variables
    }
}
