/*
 * Models a COM extension element of a package manifest and its ComInterface children. It reads
 * them from parsed XML, deep-clones them, answers identifier lookups and writes them back out as
 * XML. Reading runs top-down: ApplicationExtension reads its base data and its Category attribute,
 * then builds ComServer and ComInterface children. Each child parses its own subtree and reports
 * failure through IsBadEntry; a bad child is dropped, and the parent is flagged and an event is
 * logged instead. Writing mirrors that: CreateNode registers the namespace in the shared
 * NameSpaces collection when it is missing, then emits the attribute, the base content and the
 * children in a fixed order. The CLSID, ProgID and IID queries search the child lists for a given
 * identifier.
 */
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Com2
{
    /// <summary>
    /// Extends ExtensionBase with a Category attribute and two child lists. IsBadEntry collects
    /// every problem met while reading, and Clear resets it through base.Clear.
    /// </summary>
    public class ApplicationExtension : ExtensionBase
    {
        // Inner Tags
        public List<ComServer> ComServerList { get; set; } = new List<ComServer>();
        public List<ComInterface> ComInterfaceList { get; set; } = new List<ComInterface>();

        // Attributes
        private string _Category = null;
        public string Category
        {
            get { return this._Category; }
            // Null is always accepted; any other value is stored only when the validator returns
            // true. A rejected value is dropped silently and the old value stays, so callers that
            // must detect rejection compare afterwards, as ReadInXmlNodeData does.
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_ExtensionCategory_Com_String(value, true, false))
                {
                    this._Category = value;
                }
            }
        }

        /// <summary>
        /// A null node gives an empty instance, which DeepClone relies on to get a blank target.
        /// </summary>
        public ApplicationExtension(XmlNode node)
        {
            // Clearing first means reading always starts from default values, not from whatever
            // the base constructor left.
            this.Clear();

            // Initialize New Instance with Data (if available)
            if (node != null)
            {
                // The derived override reads the base data first, then its own.
                this.ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Category is reset through the setter, which works because null skips validation.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            // Attributes
            this.Category = null;

            // Inner Tags
            this.ComServerList.Clear();
            this.ComInterfaceList.Clear();
        }

        /// <summary>
        /// The result of Clone is held as an ExtensionBase, so each base field is copied onto the
        /// new instance by hand. A field added to ExtensionBase must also be added to this list, or
        /// clones will lose it.
        /// </summary>
        public ApplicationExtension DeepClone()
        {
            ApplicationExtension extension = new ApplicationExtension(null);

            // Derived Class
            ExtensionBase Base = this.Clone();
            extension.IsBadEntry = Base.IsBadEntry;
            // A new list is built, so adding comments to the clone does not change the source's
            // list.
            extension.XmlCommentList = new List<string>(Base.XmlCommentList);
            extension.Executable = Base.Executable;
            extension.EntryPoint = Base.EntryPoint;
            extension.RuntimeType = Base.RuntimeType;
            extension.StartPage = Base.StartPage;
            extension.ResourceGroup = Base.ResourceGroup;
            extension.Uap10_TrustLevel = Base.Uap10_TrustLevel;
            extension.Uap10_RuntimeBehavior = Base.Uap10_RuntimeBehavior;
            extension.Uap10_HostId = Base.Uap10_HostId;
            extension.Uap10_Parameters = Base.Uap10_Parameters;
            extension.Uap11_Id = Base.Uap11_Id;
            extension.Uap11_Subsystem = Base.Uap11_Subsystem;
            extension.Uap11_SupportsMultipleInstances = Base.Uap11_SupportsMultipleInstances;
            extension.Uap11_ResourceGroup = Base.Uap11_ResourceGroup;
            extension.Uap11_CurrentDirectoryPath = Base.Uap11_CurrentDirectoryPath;
            extension.Uap11_Parameters = Base.Uap11_Parameters;
            extension.Desktop7_CompatMode = Base.Desktop7_CompatMode;
            extension.Desktop7_Scope = Base.Desktop7_Scope;

            // Attributes
            if (this._Category != null)
            {
                // This assignment goes through the setter, so the value is validated again. A null
                // Category is skipped by the guard and stays null in the clone.
                extension.Category = (string)this._Category.Clone();
            }

            // Inner Tags
            foreach (ComServer entry in this.ComServerList)
            {
                // Each child is deep-cloned, so the clone and the source share no ComServer or
                // ComInterface entries.
                extension.ComServerList.Add(entry.DeepClone());
            }
            foreach (ComInterface entry in this.ComInterfaceList)
            {
                extension.ComInterfaceList.Add(entry.DeepClone());
            }

            return extension;
        }

        /// <summary>
        /// Returns true as soon as any ComServer reports the CLSID and false for an empty list.
        /// Unlike HasProgIdDefinition, Category is not checked.
        /// </summary>
        public Boolean HasClsidReference(String clsid)
        {
            foreach (ComServer comServer in this.ComServerList)
            {
                if (comServer.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same search as HasClsidReference, but it asks each ComServer about definitions rather
        /// than references.
        /// </summary>
        public Boolean HasClsidDefinition(String clsid)
        {
            foreach (ComServer comServer in this.ComServerList)
            {
                if (comServer.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A ProgID counts only when Category is exactly "windows.comServer", using case-sensitive
        /// Equals. A null progid always returns false.
        /// </summary>
        public Boolean HasProgIdDefinition(String progid)
        {
            if (progid != null)
            {
                // Category can be null on an entry that failed its requirement check, in which
                // case this returns false.
                if (this.Category != null && this.Category.Equals("windows.comServer"))
                {
                    foreach (ComServer comServer in this.ComServerList)
                    {
                        if (comServer.HasProgIdDefinition(progid))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses ordinal, case-sensitive string equality, so an IID stored in upper case does not
        /// match the same IID passed in lower case. Only Interface entries are checked; ProxyStub
        /// and TypeLib entries are not. A null iid matches an Interface whose Id is null.
        /// </summary>
        public Boolean HasIid(String iid)
        {
            if (this.ComInterfaceList != null)
            {
                foreach (ComInterface comInterface in this.ComInterfaceList)
                {
                    if (comInterface.Com_InterfaceList != null)
                    {
                        foreach (Interface com_Interface in comInterface.Com_InterfaceList)
                        {
                            if (com_Interface.Id == iid)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The element name comes from the caller, but the namespace is always the one from
        /// DeclareNameSpace.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, String Node_Name)
        {
            // NameSpaceDefinitions is shared across the whole manifest being written. Registering
            // the URI under "com2" the first time lets later elements find and reuse the same
            // declaration.
            NameSpace NameSpaceDecl = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NameSpaceDecl == null)
            {
                NameSpaceDefinitions.AddToList("com2", DeclareNameSpace.uri);
                NameSpaceDecl = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node;
            if (NameSpaceDecl != null)
            {
                node = WriteManifestDoc.CreateNode(XmlNodeType.Element, NameSpaceDecl.Key, Node_Name, NameSpaceDecl.Value);
            }
            else
            {
                // Used only when the lookup still fails after registration; the prefix and URI
                // then come straight from DeclareNameSpace.
                node = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpace.prefix, Node_Name, DeclareNameSpace.uri);
            }

            if (this.Category != null)
            {
                // The Category attribute is created without a namespace and is left out entirely
                // when Category is null.
                XmlAttribute xmlAttribute = WriteManifestDoc.CreateAttribute("Category");
                xmlAttribute.Value = this.Category;
                node.Attributes.Append(xmlAttribute);
            }

            // The order of calls fixes the output order: Category, then the base class content,
            // then ComServer children, then ComInterface children.
            this.AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, NameSpaceDecl, node);

            if (this.ComServerList != null)
            {
                foreach (ComServer entry in this.ComServerList)
                {
                    // Each child builds its own node against the same document and namespace
                    // collection, so it may register further namespaces there.
                    XmlNode entry_node = entry.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(entry_node);
                }
            }

            if (this.ComInterfaceList != null)
            {
                foreach (ComInterface entry in this.ComInterfaceList)
                {
                    XmlNode entry_node = entry.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(entry_node);
                }
            }

            return node;
        }

        /// <summary>
        /// Problems never throw out of this method; each one sets IsBadEntry, is logged, and
        /// reading moves on to the next attribute or child.
        /// </summary>
        public override void ReadInXmlNodeData(XmlNode node)
        {
            base.ReadInXmlNodeData(node);

            // Only Category is recognised here; other attributes fall through the switch without
            // being flagged.
            foreach (XmlAttribute xmlAttribute in node.Attributes)
            {
                try
                {
                    String attribute_name = GeneralTypes.Statics.Trim_NS(xmlAttribute.Name);
                    switch (attribute_name)
                    {
                        case "Category":
                            this.Category = xmlAttribute.Value;
                            // Detects a value the setter rejected. For example, after Clear a
                            // rejected value leaves Category null, and comparing the value with
                            // null is false, so the entry is marked bad. If this method runs again
                            // without Clear, the earlier value stays in place and the comparison
                            // is made against it.
                            if (!xmlAttribute.Value.Equals(this.Category))
                            {
                                this.IsBadEntry = true;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Each attribute has its own try block, so one failure does not stop the
                    // remaining attributes from being read.
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Child nodes other than ComServer and ComInterface, including comments, are ignored
            // here and are not flagged.
            foreach (XmlNode xnode in node.ChildNodes)
            {
                try
                {
                    String xnode_name = GeneralTypes.Statics.Trim_NS(xnode.Name);
                    switch (xnode_name)
                    {
                        case "ComServer":
                            {
                                // Splitting "prefix:ComServer" on ':' gives two parts, and the
                                // first part, lower-cased, must equal DeclareNameSpace.prefix. Any
                                // other prefix flags the entry and discards the child.
                                String[] splitItem = xnode.Name.Split(new Char[] { ':' });
                                if (splitItem.Count() == 2)
                                {
                                    String name_ns = DeclareNameSpace.prefix;
                                    if (splitItem[0].ToLower().Equals(name_ns))
                                    {
                                        ComServer entry = new ComServer(xnode);
                                        // A bad child is not added. The parent is flagged instead,
                                        // and the child's inner XML is logged.
                                        if (entry.IsBadEntry)
                                        {
                                            this.IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xnode.Name, xnode.InnerXml);
                                        }
                                        else
                                        {
                                            this.ComServerList.Add(entry);
                                        }
                                    }
                                    else
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xnode.Name);
                                    }
                                }
                                else
                                {
                                    // Names without a prefix, or with more than one colon, skip
                                    // the prefix check and are parsed the same way as a matching
                                    // prefix.
                                    ComServer entry = new ComServer(xnode);
                                    if (entry.IsBadEntry)
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xnode.Name, xnode.InnerXml);
                                    }
                                    else
                                    {
                                        this.ComServerList.Add(entry);
                                    }
                                }
                            }
                            break;
                        case "ComInterface":
                            {
                                // Same prefix rule as for ComServer, applied to ComInterface
                                // children.
                                String[] splitItem = xnode.Name.Split(new Char[] { ':' });
                                if (splitItem.Count() == 2)
                                {
                                    String name_ns = DeclareNameSpace.prefix;
                                    if (splitItem[0].ToLower().Equals(name_ns))
                                    {
                                        ComInterface entry = new ComInterface(xnode);
                                        if (entry.IsBadEntry)
                                        {
                                            this.IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xnode.Name, xnode.InnerXml);
                                        }
                                        else
                                        {
                                            this.ComInterfaceList.Add(entry);
                                        }
                                    }
                                    else
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xnode.Name);
                                    }
                                }
                                else
                                {
                                    ComInterface entry = new ComInterface(xnode);
                                    if (entry.IsBadEntry)
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xnode.Name, xnode.InnerXml);
                                    }
                                    else
                                    {
                                        this.ComInterfaceList.Add(entry);
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Requirement Check
            if (!VerifyRequirements())
            {
                // Runs after all attributes and children are read, so a missing or rejected
                // Category flags the entry even when every child parsed cleanly.
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// The only mandatory item is a non-null Category.
        /// </summary>
        private Boolean VerifyRequirements()
        {
            // Mandatory Data
            if (this.Category == null) { return false; }

            return true;
        }
    }



    /// <summary>
    /// Groups ProxyStub, Interface and TypeLib children under one element. It accepts no attributes
    /// of its own.
    /// </summary>
    public class ComInterface
    {
        /// <summary>
        /// Public field, so the parent can read it to decide whether to keep this entry.
        /// </summary>
        public Boolean IsBadEntry = false;
        public List<String> XmlCommentList { get; set; } = new List<String>();

        public List<ProxyStub> Com_ProxyStubList { get; set; } = new List<ProxyStub>();
        public List<Interface> Com_InterfaceList { get; set; } = new List<Interface>();
        public List<TypeLib> Com_TypeLibList { get; set; } = new List<TypeLib>();



        /// <summary>
        /// A null node gives an empty instance, as DeepClone uses.
        /// </summary>
        public ComInterface(XmlNode node)
        {
            this.Clear();

            // Initialize New Instance with Data (if available)
            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            this.IsBadEntry = false;

            this.XmlCommentList.Clear();

            // The three lists are replaced with new instances rather than emptied, so a list
            // reference obtained earlier keeps its old contents. XmlCommentList, by contrast, is
            // emptied in place.
            this.Com_ProxyStubList = new List<ProxyStub>();
            this.Com_InterfaceList = new List<Interface>();
            this.Com_TypeLibList = new List<TypeLib>();
        }

        /// <summary>
        /// Rebuilds each of the three lists from every entry's own DeepClone.
        /// </summary>
        public ComInterface DeepClone()
        {
            ComInterface comInterface = new ComInterface(null);

            foreach (ProxyStub entry in this.Com_ProxyStubList)
            {
                comInterface.Com_ProxyStubList.Add(entry.DeepClone());
            }
            foreach (Interface entry in this.Com_InterfaceList)
            {
                comInterface.Com_InterfaceList.Add(entry.DeepClone());
            }
            foreach (TypeLib entry in this.Com_TypeLibList)
            {
                comInterface.Com_TypeLibList.Add(entry.DeepClone());
            }

            return comInterface;
        }

        // Create A XML Node with Data
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Same namespace lookup and registration under "com2" as in
            // ApplicationExtension.CreateNode.
            NameSpace NameSpaceDecl = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NameSpaceDecl == null)
            {
                NameSpaceDefinitions.AddToList("com2", DeclareNameSpace.uri);
                NameSpaceDecl = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, NameSpaceDecl.Key, "ComInterface", NameSpaceDecl.Value);

            // Children are written grouped by kind (ProxyStub, then Interface, then TypeLib),
            // whatever order they had in the source.
            foreach (ProxyStub entry in this.Com_ProxyStubList)
            {
                XmlNode entry_node = entry.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                node.AppendChild(entry_node);
            }

            foreach (Interface entry in this.Com_InterfaceList)
            {
                XmlNode entry_node = entry.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                node.AppendChild(entry_node);
            }

            foreach (TypeLib entry in this.Com_TypeLibList)
            {
                XmlNode entry_node = entry.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                node.AppendChild(entry_node);
            }

            if (this.XmlCommentList != null)
            {
                // Comments are appended after all child elements, so their original positions
                // between elements are not kept.
                foreach (String commentdata in this.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(commentdata);
                    node.AppendChild(comment);
                }
            }

            return node;
        }

        // Read In Parsed XML Node Data
        private void ReadInXmlNodeData(XmlNode node)
        {
            // ComInterface defines no attributes, so every attribute is logged as unknown and
            // marks the entry bad. The loop still goes on through the remaining attributes.
            foreach (XmlAttribute xmlAttribute in node.Attributes)
            {
                try
                {
                    String attribute_name = GeneralTypes.Statics.Trim_NS(xmlAttribute.Name);
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xmlAttribute.Name, xmlAttribute.Value, node.Name);
                }
                catch (Exception ex)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode xnode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(xnode.Name))
                    {
                        case "#comment":
                            // Comment text is stored after FormatComment so that CreateNode can
                            // write it back as an XML comment.
                            this.XmlCommentList.Add(StaticClass.FormatComment(xnode.InnerText));
                            break;

                        case "ProxyStub":
                            {
                                ProxyStub entry = new ProxyStub(xnode);
                                if (entry.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xnode.Name, xnode.InnerXml);
                                }
                                else
                                {
                                    // The cap counts all three kinds of entry together, and an
                                    // entry is added only while that total is below 10000. For
                                    // example, at 9999 entries the next one is added (total
                                    // 10000), and any one after that is rejected with "Too many
                                    // entries".
                                    if ((this.Com_ProxyStubList.Count + this.Com_InterfaceList.Count + this.Com_TypeLibList.Count) < 10000)
                                    {
                                        this.Com_ProxyStubList.Add(entry);
                                    }
                                    else
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xnode.Name, "Too many entries");
                                    }
                                }
                            }
                            break;

                        case "Interface":
                            {
                                Interface entry = new Interface(xnode);
                                if (entry.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xnode.Name, xnode.InnerXml);
                                }
                                else
                                {
                                    // Same shared cap: Interface entries count against the total
                                    // of all three lists.
                                    if ((this.Com_ProxyStubList.Count + this.Com_InterfaceList.Count + this.Com_TypeLibList.Count) < 10000)
                                    {
                                        this.Com_InterfaceList.Add(entry);
                                    }
                                    else
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xnode.Name, "Too many entries");
                                    }
                                }
                            }
                            break;

                        case "TypeLib":
                            {
                                TypeLib entry = new TypeLib(xnode);
                                if (entry.IsBadEntry)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xnode.Name, xnode.InnerXml);
                                }
                                else
                                {
                                    // Same shared cap: TypeLib entries count against the total of
                                    // all three lists.
                                    if ((this.Com_ProxyStubList.Count + this.Com_InterfaceList.Count + this.Com_TypeLibList.Count) < 10000)
                                    {
                                        this.Com_TypeLibList.Add(entry);
                                    }
                                    else
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xnode.Name, "Too many entries");
                                    }
                                }
                            }
                            break;

                        default:
                            // An unknown child element is logged but, unlike an unknown attribute,
                            // does not set IsBadEntry.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xnode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Each child has its own try block, so one failing child does not stop the
                    // others from being read.
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Requirement Check
            if (!VerifyRequirements())
            {
                // Runs after every child is read and uses the same limit as the add guards.
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Fails only when the combined total is above 10000. The add guards stop at exactly 10000,
        /// and a total of 10000 passes this check.
        /// </summary>
        private Boolean VerifyRequirements()
        {
            // Conditional Requirement
            if ((this.Com_ProxyStubList.Count + this.Com_InterfaceList.Count + this.Com_TypeLibList.Count) > 10000) { return false; }

            return true;
        }
    }
}
