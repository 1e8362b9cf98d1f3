/*
 * Models the desktop4 manifest parts for File Explorer context menus. An application extension
 * with a Category holds FileExplorerContextMenus elements, which hold ItemType entries, which hold
 * Verb entries. Each class parses its element when constructed and keeps values through property
 * setters that ignore input their validator rejects. Problems are recorded in IsBadEntry, and a
 * parent drops any child that comes back flagged. DeepClone, the CLSID queries and CreateNode walk
 * the same tree from the top down, each level calling the same method on its children. CreateNode
 * registers the desktop4 namespace on demand before creating each element.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop4
{
    /// <summary>
    /// Holds ItemType children in two lists chosen by namespace prefix, desktop4 and desktop5; both
    /// lists share one size limit during parsing.
    /// </summary>
    public class FileExplorerContextMenus
    {
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<ItemType> ItemTypeList { get; set; } = new List<ItemType>();
        public List<Desktop5.ItemType> Desktop5_ItemTypeList { get; set; } = new List<Desktop5.ItemType>();

        /// <summary>
        /// A null node gives an empty container with no parsing; DeepClone relies on this.
        /// </summary>
        public FileExplorerContextMenus(XmlNode node)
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
            ItemTypeList.Clear();
            Desktop5_ItemTypeList.Clear();
        }

        /// <summary>
        /// Copies both item lists element by element. Comments and IsBadEntry are not carried over,
        /// because the clone is built from a null node.
        /// </summary>
        public FileExplorerContextMenus DeepClone()
        {
            FileExplorerContextMenus clone = new FileExplorerContextMenus(null);

            foreach (var o in ItemTypeList)
            {
                clone.ItemTypeList.Add(o.DeepClone());
            }

            foreach (var o in Desktop5_ItemTypeList)
            {
                clone.Desktop5_ItemTypeList.Add(o.DeepClone());
            }

            return clone;
        }

        /// <summary>
        /// Searches the desktop4 items first and then the desktop5 items, stopping at the first
        /// match; empty lists give false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (var entry in ItemTypeList)
            {
                if (entry.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            foreach (var entry in Desktop5_ItemTypeList)
            {
                if (entry.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasClsidDefinition(string clsid)
        {
            foreach (var entry in ItemTypeList)
            {
                if (entry.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }
            foreach (var entry in Desktop5_ItemTypeList)
            {
                if (entry.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }
            return false;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // If the shared definitions do not yet hold this URI, it is added under the prefix
            // desktop4 and fetched again, so the element always gets a prefix and namespace URI.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "FileExplorerContextMenus", ns.Value);

            foreach (var item in ItemTypeList)
            {
                XmlNode element = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newNode.AppendChild(element);
            }

            // Desktop5 items are written after every desktop4 item, and comments after both, so
            // the original order of mixed children is not kept.
            foreach (var item in Desktop5_ItemTypeList)
            {
                XmlNode element = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newNode.AppendChild(element);
            }

            if (XmlCommentList != null)
            {
                foreach (string sLine in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(sLine);
                    newNode.AppendChild(comment);
                }
            }

            return newNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            // Every attribute on this element is treated as unknown, logged and flagged.
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    string StrippedName = attrib.Name.Trim_NS();
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            foreach (XmlNode subs in node.ChildNodes)
            {
                // Each child is read in its own try block, so an exception is logged and flagged
                // and the loop goes on with the next child.
                try
                {
                    string StrippedName = subs.Name.Trim_NS();
                    switch (StrippedName)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(subs.InnerText));
                            break;
                        case "ItemType":
                            // The prefix of the qualified name picks the parsing type. Example:
                            // "desktop4:ItemType" splits into "desktop4" and "ItemType". The first
                            // part, lowercased, equals DeclareNameSpace.prefix, so a desktop4
                            // ItemType is built. "DESKTOP4:ItemType" takes the same path after
                            // ToLower.
                            string[] values = subs.Name.Split(':');
                            if (values.Count() == 2)
                            {
                                string desktopns = DeclareNameSpace.prefix;
                                string desktop5ns = Desktop5.DeclareNameSpace.prefix;
                                // A two-part name whose prefix matches neither the desktop4 nor
                                // the desktop5 prefix fails both tests: nothing is added, nothing
                                // is logged and IsBadEntry is left as it was.
                                if (values[0].ToLower().Equals(desktopns))
                                {
                                    ItemType item = new ItemType(subs);
                                    // The limit counts both lists together. With 9,999 items
                                    // already stored in total, the next valid one is added; once
                                    // the total reaches 10,000, every further item is flagged and
                                    // logged.
                                    if (item.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subs.Name, subs.InnerXml);
                                    }
                                    else if ((ItemTypeList.Count() + Desktop5_ItemTypeList.Count()) < 10000)
                                    {
                                        ItemTypeList.Add(item);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subs.Name, subs.InnerXml);
                                    }
                                }
                                else if (values[0].ToLower().Equals(desktop5ns))
                                {
                                    Desktop5.ItemType item = new Desktop5.ItemType(subs);
                                    if (item.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subs.Name, subs.InnerXml);
                                    }
                                    else if ((ItemTypeList.Count() + Desktop5_ItemTypeList.Count()) < 10000)
                                    {
                                        Desktop5_ItemTypeList.Add(item);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subs.Name, subs.InnerXml);
                                    }
                                }
                            }
                            else
                            {
                                // A name that does not split into exactly two parts, such as an
                                // unprefixed ItemType, is parsed as a desktop4 item under the same
                                // shared limit.
                                ItemType item = new ItemType(subs);
                                if (item.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subs.Name, subs.InnerXml);
                                }
                                else if ((ItemTypeList.Count() + Desktop5_ItemTypeList.Count()) < 10000)
                                {
                                    ItemTypeList.Add(item);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subs.Name, subs.InnerXml);
                                }
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subs.Name);
                            break;
                    }

                }
                catch (Exception e)
                {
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
            return true;
        }
    }

    /// <summary>
    /// One Type value together with its Verb children; a parsed instance is flagged unless it ends
    /// up with a Type.
    /// </summary>
    public class ItemType
    {
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Type { get; set; }
        /// <summary>
        /// The setter stores null or a value that Validate_FileTypeOrStar_String accepts; any other
        /// value is ignored and the old value stays. Parsing detects the rejection by reading Type
        /// back.
        /// </summary>
        public string Type
        {
            get { return _Type; }
            set
            {
                if (value == null || value.Validate_FileTypeOrStar_String())
                {
                    _Type = value;
                }
            }
        }

        public List<ItemType_Verb> ItemType_VerbList { get; set; } = new List<ItemType_Verb>();

        public ItemType(XmlNode node)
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

            // Assigning null goes through the setter, which always accepts null.
            Type = null;
            ItemType_VerbList.Clear();
        }

        public ItemType DeepClone()
        {
            ItemType clone = new ItemType(null);

            // The copy goes through the validating setter again. String.Clone returns the same
            // instance, so the string is shared, not duplicated.
            if (_Type != null)
            {
                clone.Type = (string)this._Type.Clone();
            }

            foreach (var o in ItemType_VerbList)
            {
                clone.ItemType_VerbList.Add(o.DeepClone());
            }

            return clone;
        }

        public bool HasClsidReference(string clsid)
        {
            foreach (var entry in ItemType_VerbList)
            {
                if (entry.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every verb is an ItemType_Verb, whose HasClsidDefinition returns false unconditionally,
        /// so this method returns false for any input.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (var entry in ItemType_VerbList)
            {
                if (entry.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }
            return false;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the desktop4 namespace under that prefix if it is missing, then uses its
            // prefix and URI for the element.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "ItemType", ns.Value);

            // The attribute is created without a namespace, so it is written unprefixed whatever
            // prefix the input used.
            if (_Type != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Type");
                attrib.Value = Type;
                newNode.Attributes.Append(attrib);
            }

            foreach (var item in ItemType_VerbList)
            {
                XmlNode element = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                newNode.AppendChild(element);
            }

            if (XmlCommentList != null)
            {
                foreach (string sLine in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(sLine);
                    newNode.AppendChild(comment);
                }
            }

            return newNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    string StrippedName = attrib.Name.Trim_NS();
                    // After the assignment, Type equals the attribute value only if the setter
                    // accepted it. Example: after Clear, Type is null. A value the validator
                    // rejects leaves Type null, the Equals test is false, and the entry is
                    // flagged.
                    if (StrippedName == "Type")
                    {
                        Type = attrib.Value;
                        if (attrib.Value.Equals(Type) == false)
                        {
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                        }
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            foreach (XmlNode subs in node.ChildNodes)
            {
                try
                {
                    // Only comments and Verb children are accepted. Rejected verbs are logged and
                    // dropped, and at most 10,000 verbs are stored; each one after that is
                    // flagged.
                    switch (subs.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(subs.InnerText));
                            break;
                        case "Verb":
                            ItemType_Verb item = new ItemType_Verb(subs);
                            if (item.IsBadEntry == true)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subs.Name, subs.InnerXml);
                            }
                            else if (ItemType_VerbList.Count() < 10000)
                            {
                                ItemType_VerbList.Add(item);
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subs.Name, subs.InnerXml);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subs.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Runs after all attributes and children are read, so it sees the final Type.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Type is the only required value. A missing or rejected Type attribute leaves it null,
        /// which flags the item, and the parent then drops it.
        /// </summary>
        private bool VerifyRequirements()
        {
            // verify requirements here
            if (Type == null)
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// One verb holding an Id and a Clsid. Unlike the other classes, it parses in the constructor
    /// and runs no requirements check, so both attributes are optional during parsing.
    /// </summary>
    public class ItemType_Verb
    {
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();

        private string _Id { get; set; }
        /// <summary>
        /// The setter stores null or a value that passes the verb-id validator; anything else is
        /// ignored and caught by the read-back check in the constructor.
        /// </summary>
        public string Id
        {
            get { return _Id; }
            set
            {
                if (value == null || value.Validate_FileTypeAssociationSupportedVerbId_String())
                {
                    _Id = value;
                }
            }
        }

        private string _Clsid { get; set; }
        /// <summary>
        /// The setter stores only null or text that passes Validate_GUID_String; other values leave
        /// Clsid unchanged and are flagged by the constructor's read-back check.
        /// </summary>
        public string Clsid
        {
            get { return _Clsid; }
            set
            {
                if (value == null || value.Validate_GUID_String())
                {
                    _Clsid = value;
                }
            }
        }

        /// <summary>
        /// Gives an empty verb without an XML node; DeepClone uses it.
        /// </summary>
        public ItemType_Verb()
        {
            Clear();
        }
        /// <summary>
        /// The node must not be null, because its attributes are read at once without a null test.
        /// </summary>
        public ItemType_Verb(XmlNode node)
        {
            Clear();

            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    // Attributes are matched on their full qualified name without Trim_NS, so a
                    // prefixed Id or Clsid, such as "p:Id", falls to the default branch and is
                    // reported as unknown.
                    switch (attrib.Name)
                    {
                        case "Id":
                            Id = attrib.Value;
                            if (attrib.Value.Equals(Id) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;
                        case "Clsid":
                            Clsid = attrib.Value;
                            if (attrib.Value.Equals(Clsid) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attrib.Name, attrib.Value);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            foreach (XmlNode subs in node.ChildNodes)
            {
                try
                {
                    // Only comment children are allowed, matched on the raw node name; any element
                    // child flags the verb.
                    if (subs.Name == "#comment")
                    {
                        XmlCommentList.Add(StaticClass.FormatComment(subs.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subs.Name);
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
        }

        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();

            Id = null;
            Clsid = null;
        }

        /// <summary>
        /// The clone is built with the parameterless constructor and copies Id and Clsid through
        /// their validating setters; comments and IsBadEntry are not copied.
        /// </summary>
        public ItemType_Verb DeepClone()
        {
            ItemType_Verb clone = new ItemType_Verb();

            if (_Id != null)
            {
                clone.Id = (string)this._Id.Clone();
            }

            if (_Clsid != null)
            {
                clone.Clsid = (string)this._Clsid.Clone();
            }

            return clone;
        }

        /// <summary>
        /// The comparison ignores case, so "{ABC...}" matches "{abc...}". A verb read without a
        /// Clsid returns false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            // When Clsid is set, the argument must not be null, because ToLower is called on it.
            if (Clsid != null && Clsid.ToLower().Equals(clsid.ToLower()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always false: a verb is never treated as defining a CLSID.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Verb", ns.Value);

            // Id is written before Clsid, each only when it has a value, and saved comments go
            // after both.
            if (_Id != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Id");
                attrib.Value = Id;
                newNode.Attributes.Append(attrib);
            }

            if (_Clsid != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Clsid");
                attrib.Value = Clsid;
                newNode.Attributes.Append(attrib);
            }

            if (XmlCommentList != null)
            {
                foreach (string sLine in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(sLine);
                    newNode.AppendChild(comment);
                }
            }
            return newNode;
        }
    }

    /// <summary>
    /// A desktop4 application extension made of the ExtensionBase parts plus a Category and any
    /// FileExplorerContextMenus children.
    /// </summary>
    public class ApplicationExtension : ExtensionBase
    {
        private string _Category { get; set; }
        /// <summary>
        /// A value that Validate_ApplicationExtensionCategory_Desktop4_String rejects is ignored,
        /// leaving Category unchanged.
        /// </summary>
        public string Category
        {
            get { return _Category; }
            set
            {
                if (value == null || value.Validate_ApplicationExtensionCategory_Desktop4_String())
                {
                    _Category = value;
                }
            }
        }
        public List<FileExplorerContextMenus> FileExplorerContextMenusList { get; set; } = new List<FileExplorerContextMenus>();

        public ApplicationExtension(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                // The override below calls the base reader first, so the base attributes are
                // processed once for each node.
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Resets the base state first, then Category and the context-menu list; the constructor
        /// calls this override before parsing.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Category = null;
            FileExplorerContextMenusList.Clear();
        }

        public ApplicationExtension DeepClone()
        {
            ApplicationExtension clone = new ApplicationExtension(null);

            // Base fields come from the ExtensionBase Clone result and are copied one by one. Any
            // ExtensionBase field not listed here keeps the value that new
            // ApplicationExtension(null) gave it.
            ExtensionBase dcb = Clone();
            clone.IsBadEntry = dcb.IsBadEntry;

            // A new list gives the clone its own list object, holding the same comment strings.
            clone.XmlCommentList = new List<string>(dcb.XmlCommentList);

            clone.Executable = dcb.Executable;
            clone.EntryPoint = dcb.EntryPoint;

            clone.RuntimeType = dcb.RuntimeType;
            clone.StartPage = dcb.StartPage;

            clone.ResourceGroup = dcb.ResourceGroup;

            clone.Uap10_TrustLevel = dcb.Uap10_TrustLevel;
            clone.Uap10_RuntimeBehavior = dcb.Uap10_RuntimeBehavior;
            clone.Uap10_HostId = dcb.Uap10_HostId;
            clone.Uap10_Parameters = dcb.Uap10_Parameters;

            clone.Uap11_Id = dcb.Uap11_Id;
            clone.Uap11_Subsystem = dcb.Uap11_Subsystem;
            clone.Uap11_SupportsMultipleInstances = dcb.Uap11_SupportsMultipleInstances;
            clone.Uap11_ResourceGroup = dcb.Uap11_ResourceGroup;
            clone.Uap11_CurrentDirectoryPath = dcb.Uap11_CurrentDirectoryPath;
            clone.Uap11_Parameters = dcb.Uap11_Parameters;
            clone.Desktop7_CompatMode = dcb.Desktop7_CompatMode;
            clone.Desktop7_Scope = dcb.Desktop7_Scope;



            // Category is assigned again through the validating setter.
            if (_Category != null)
            {
                clone.Category = (string)this._Category.Clone();
            }

            foreach (var o in FileExplorerContextMenusList)
            {
                clone.FileExplorerContextMenusList.Add(o.DeepClone());
            }

            return clone;
        }

        /// <summary>
        /// Only the context-menu lists held by this class are searched; an empty list gives false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (var entry in FileExplorerContextMenusList)
            {
                if (entry.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasClsidDefinition(string clsid)
        {
            foreach (var entry in FileExplorerContextMenusList)
            {
                if (entry.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }
            return false;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the desktop4 namespace under that prefix if it is missing; the element is
            // named Extension in that namespace.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Extension", ns.Value);

            if (_Category != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Category");
                attrib.Value = Category;
                newNode.Attributes.Append(attrib);
            }

            // Category is set first, then AddToCreatedNode adds the ExtensionBase parts, and the
            // context-menu elements are appended after them.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, ns, newNode);

            if (FileExplorerContextMenusList != null)
            {
                foreach (var item in FileExplorerContextMenusList)
                {
                    XmlNode element = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    newNode.AppendChild(element);
                }
            }
            return newNode;
        }

        /// <summary>
        /// Compares each ItemType's Type with fta, ignoring case, across the desktop4 and desktop5
        /// items of every context-menu element. Example: fta ".TXT" matches a Type of ".txt". Apart
        /// from case the match is exact, so a Type of "*" matches only an fta of "*". Desktop4
        /// items added by parsing always have a Type, because an ItemType without one is flagged
        /// and dropped. The fta argument must not be null.
        /// </summary>
        public bool HasFileExplorerContextMenuForFta(string fta)
        {
            foreach (var contextMenus in FileExplorerContextMenusList)
            {
                foreach (var itemType in contextMenus.ItemTypeList)
                {
                    if (itemType.Type.ToLower().Equals(fta.ToLower()))
                    {
                        return true;
                    }
                }
                foreach (var itemType in contextMenus.Desktop5_ItemTypeList)
                {
                    if (itemType.Type.ToLower().Equals(fta.ToLower()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void ReadInXmlNodeData(XmlNode node)
        {
            // The base reader runs first, then this class reads its own parts from the same node.
            base.ReadInXmlNodeData(node);

            // Only Category is read in this loop; other attributes are skipped here and are not
            // reported again. A rejected Category sets IsBadEntry with no log entry of its own;
            // the requirement check below then logs it as missing.
            foreach (XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    string StrippedName = attrib.Name.Trim_NS();
                    if (StrippedName == "Category")
                    {
                        Category = attrib.Value;
                        if (attrib.Value.Equals(Category) == false)
                        {
                            IsBadEntry = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            foreach (XmlNode subs in node.ChildNodes)
            {
                try
                {
                    string StrippedName = subs.Name.Trim_NS();
                    // Only FileExplorerContextMenus children are taken here, with no count limit.
                    // A flagged one is logged and dropped, and all other children are skipped in
                    // this loop.
                    switch (StrippedName)
                    {
                        case "FileExplorerContextMenus":
                            FileExplorerContextMenus item = new FileExplorerContextMenus(subs);
                            if (item.IsBadEntry == true)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subs.Name, subs.InnerText);
                            }
                            else
                            {
                                FileExplorerContextMenusList.Add(item);
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // Runs after all attributes and children are read, so it sees the final Category.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Category is required: a missing or rejected Category flags the extension.
        /// </summary>
        private bool VerifyRequirements()
        {
            // verify requirements here
            if (Category == null)
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// URI is computed from uri when the type is initialized. Static initializers run in textual
    /// order, so uri must stay declared before URI. The prefix has to stay lowercase, because
    /// FileExplorerContextMenus compares it with lowercased prefixes from the input.
    /// </summary>
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/4";
        public static string URI = uri.ToUpper();
        public static string prefix = "desktop4";
    }
}
