/*
 * Reads, writes and copies the com4 COM elements of a package manifest. ApplicationExtension holds
 * Category plus lists of ComServer and ComInterface children, and Aspect, Class, ClassReference
 * and ClassReferenceSurrogateServer are leaf elements built the same way. Each constructor calls
 * Clear and then, for a non-null node, ReadInXmlNodeData. That method assigns attributes through
 * validating property setters. It sets IsBadEntry and writes to the event log when a value is
 * rejected, an attribute or child is unexpected, or a required value is missing. CreateNode goes
 * the other way: it finds or registers the com4 namespace in the shared NameSpaces collection and
 * writes every non-null value back as an attribute. DeepClone and the Has… lookups let callers
 * copy entries and search them for CLSIDs, ProgIDs and IIDs.
 */
using System;
using static RepackageMsix.IPackage.GeneralTypes.Statics;
using static RepackageMsix.Statics.StaticClass;
using System.Xml;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.IPackage.Com4
{
    /// <summary>
    /// Adds a Category and two child lists to the attributes ExtensionBase handles. Reading and
    /// writing handle the base attributes first, then Category, then the ComServer and ComInterface
    /// children, which each parse and write themselves.
    /// </summary>
    public class ApplicationExtension : ExtensionBase
    {
        /// <summary>
        /// A value that fails Validate_ExtensionCategory_Com4_String is dropped without error and
        /// the previous value stays. Null is always accepted, which lets Clear reset it.
        /// ReadInXmlNodeData notices a dropped value by comparing the attribute with what the
        /// property holds afterward.
        /// </summary>
        public string Category
        {
            get
            {
                return _Category;
            }
            set
            {
                if ((value == null) || Validate_ExtensionCategory_Com4_String(value, true, false))
                {
                    _Category = value;
                }
            }
        }

        /// <summary>
        /// Field initializers run before any constructor body, so the lists already exist when the
        /// constructor calls Clear. When read from XML, only children whose IsBadEntry was false
        /// are added.
        /// </summary>
        public List<ComServer> ComServerList { get; set; } = new List<ComServer>();
        public List<ComInterface> ComInterfaceList { get; set; } = new List<ComInterface>();


        #region Public Constructors
        /// <summary>
        /// Passing null gives an empty instance, which DeepClone uses as the target of its copy.
        /// </summary>
        public ApplicationExtension(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                // The override reads the base attributes first, then this class's own.
                ReadInXmlNodeData(node);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Overrides the base Clear, so a call made through an ExtensionBase reference also empties
        /// Category and both child lists.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Category = null;
            ComServerList.Clear();
            ComInterfaceList.Clear();
        }
        /// <summary>
        /// Copies every base-level property from the ExtensionBase that Clone returns onto a fresh
        /// instance. The comment list goes into a new list, so adding a comment to the copy leaves
        /// the source unchanged. Each child is cloned through its own DeepClone, so the copy's
        /// lists share no ComServer or ComInterface objects with the source.
        /// </summary>
        public ApplicationExtension DeepClone()
        {
            ApplicationExtension ae = new ApplicationExtension(null);
            ExtensionBase Eb = Clone();
            ae.IsBadEntry = Eb.IsBadEntry;
            ae.XmlCommentList = new List<string>(Eb.XmlCommentList);
            ae.Executable = Eb.Executable;
            ae.EntryPoint = Eb.EntryPoint;
            ae.RuntimeType = Eb.RuntimeType;
            ae.StartPage = Eb.StartPage;
            ae.ResourceGroup = Eb.ResourceGroup;
            ae.Uap10_TrustLevel = Eb.Uap10_TrustLevel;
            ae.Uap10_RuntimeBehavior = Eb.Uap10_RuntimeBehavior;
            ae.Uap10_HostId = Eb.Uap10_HostId;
            ae.Uap10_Parameters = Eb.Uap10_Parameters;
            ae.Uap11_Id = Eb.Uap11_Id;
            ae.Uap11_Subsystem = Eb.Uap11_Subsystem;
            ae.Uap11_SupportsMultipleInstances = Eb.Uap11_SupportsMultipleInstances;
            ae.Uap11_ResourceGroup = Eb.Uap11_ResourceGroup;
            ae.Uap11_CurrentDirectoryPath = Eb.Uap11_CurrentDirectoryPath;
            ae.Uap11_Parameters = Eb.Uap11_Parameters;
            ae.Desktop7_CompatMode = Eb.Desktop7_CompatMode;
            ae.Desktop7_Scope = Eb.Desktop7_Scope;
            if (_Category != null)
            {
                // The value passes through the Category setter again, so it is validated a second
                // time.
                ae.Category = (string)_Category.Clone();
            }

            foreach (ComServer cs in ComServerList)
            {
                ae.ComServerList.Add(cs.DeepClone());
            }
            foreach (ComInterface ci in ComInterfaceList)
            {
                ae.ComInterfaceList.Add(ci.DeepClone());
            }
            return ae;
        }

        /// <summary>
        /// Returns true at the first ComServer that reports a reference, and false for an empty
        /// list. Any case folding or deeper search is done by ComServer.HasClsidReference.
        /// </summary>
        public bool HasClsidReference(String clsid)
        {
            foreach (ComServer cs in ComServerList)
            {
                if (cs.HasClsidReference(clsid))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same search as HasClsidReference, but asks each ComServer whether it defines the CLSID
        /// rather than refers to it.
        /// </summary>
        public bool HasClsidDefinition(String clsid)
        {
            foreach (ComServer cs in ComServerList)
            {
                if (cs.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A null progid returns false without searching any child.
        /// </summary>
        public bool HasProgIdDefinition(String progid)
        {
            if (progid != null)
            {
                // A null Category gives false. Only the "windows.comServer" category is searched
                // for ProgIDs.
                if (Category != null && Category.Equals("windows.comServer"))
                {
                    foreach (ComServer cs in ComServerList)
                    {
                        if (cs.HasProgIdDefinition(progid))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Compares with ==, which is ordinal and case-sensitive, unlike Class.HasClsidReference,
        /// which lowercases both sides. So an IID in upper case does not match the same IID stored
        /// in lower case. A null iid matches an Interface whose Id is null.
        /// </summary>
        public bool HasIid(String iid)
        {
            if (ComInterfaceList != null)
            {
                foreach (ComInterface ci in ComInterfaceList)
                {
                    if (ci.InterfaceList != null)
                    {
                        foreach (Interface i in ci.InterfaceList)
                        {
                            if (i.Id == iid)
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
        /// Node_Name lets the caller choose the element name. The com4 URI is looked up in the
        /// shared NameSpaces collection. On first use it is registered under "com4", so later com4
        /// elements written to the same document reuse that prefix.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode newNode;
            if (ns != null)
            {
                newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, Node_Name, ns.Value);
            }
            else
            {
                newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, DeclareNameSpace.prefix, Node_Name, DeclareNameSpace.uri);
            }
            // Output order is Category first, then the base attributes via AddToCreatedNode, then
            // every ComServer, then every ComInterface. A source ordered ComInterface, ComServer,
            // ComInterface is written back as ComServer, ComInterface, ComInterface.
            if (Category != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("Category");
                newAttribute.Value = Category;
                newNode.Attributes.Append(newAttribute);
            }
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, ns, newNode);
            if (ComServerList != null)
            {
                foreach (ComServer cs in ComServerList)
                {
                    XmlNode childNode = cs.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    newNode.AppendChild(childNode);
                }
            }
            if (ComInterfaceList != null)
            {
                foreach (ComInterface ci in ComInterfaceList)
                {
                    XmlNode childNode = ci.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    newNode.AppendChild(childNode);
                }
            }

            return newNode;
        }

        /// <summary>
        /// The base attributes are read first, then Category. This switch has no default, so other
        /// attributes are neither flagged nor logged here.
        /// </summary>
        public override void ReadInXmlNodeData(XmlNode node)
        {
            base.ReadInXmlNodeData(node);

            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "Category":
                            // Clear left Category null before reading. If the setter rejects a
                            // value, Category stays null and the attribute value does not equal
                            // it, so the entry is marked bad. An accepted value compares equal and
                            // leaves IsBadEntry as it was.
                            Category = attribute.Value;
                            if (!attribute.Value.Equals(Category))
                            {
                                IsBadEntry = true;
                            }
                            break;

                    }
                }
                catch (Exception ex)
                {
                    // Each attribute has its own try, so an exception on one is logged and flags
                    // the entry while the loop carries on with the rest.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    string[] nameSpacesplit;
                    // Children are matched by name after Trim_NS. There is no default case, so
                    // comments and any other elements are passed over by this method without a
                    // flag or log entry.
                    switch (childNode.Name.Trim_NS())
                    {
                        case "ComServer":
                            // For "com4:ComServer" the split gives two parts, and the first,
                            // lowercased, must equal DeclareNameSpace.prefix. A name with no
                            // prefix, such as "ComServer", gives one part and is accepted without
                            // a prefix check. Only the source side is lowercased, so the
                            // comparison depends on DeclareNameSpace.prefix being lower case.
                            nameSpacesplit = childNode.Name.Split(':');
                            if (nameSpacesplit.Count() == 2)
                            {
                                string prefix = DeclareNameSpace.prefix;
                                if (nameSpacesplit[0].ToLower().Equals(prefix))
                                {
                                    ComServer cs = new ComServer(childNode);
                                    // A bad child is left out of the list but marks the whole
                                    // extension bad, so its good siblings are still kept and
                                    // written.
                                    if (!cs.IsBadEntry)
                                    {
                                        ComServerList.Add(cs);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                    }
                                }
                                else
                                {
                                    // A ComServer under some other prefix is not parsed at all. It
                                    // is logged as an unknown element and flags the extension.
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                                }
                            }
                            else
                            {
                                ComServer cs = new ComServer(childNode);
                                if (cs.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                }
                                else
                                {
                                    ComServerList.Add(cs);
                                }
                            }
                            break;
                        case "ComInterface":
                            // Follows the ComServer branch step for step, with ComInterface
                            // parsing and its own list.
                            nameSpacesplit = childNode.Name.Split(':');
                            if (nameSpacesplit.Count() == 2)
                            {
                                string prefix = DeclareNameSpace.prefix;
                                if (nameSpacesplit[0].ToLower().Equals(prefix))
                                {
                                    ComInterface ci = new ComInterface(childNode);
                                    if (!ci.IsBadEntry)
                                    {
                                        ComInterfaceList.Add(ci);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                                }
                            }
                            else
                            {
                                ComInterface ci = new ComInterface(childNode);
                                if (ci.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                }
                                else
                                {
                                    ComInterfaceList.Add(ci);
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Category is the only requirement checked here. A Category rejected by its setter
            // only sets IsBadEntry above, so this requirements entry is the log record of it.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        #endregion

        #region Private Properties        
        /// <summary>
        /// Backing field for Category. DeepClone reads it directly to skip the getter.
        /// </summary>
        private string _Category;
        #endregion

        #region Private Methods
        private bool VerifyRequirements()
        {

            if (Category == null)
            {
                return false;
            }
            return true;
        }
        #endregion

    }
    /// <summary>
    /// Holds an Aspect element with two required attributes, Type and OleMiscFlag. Unlike
    /// ApplicationExtension, it collects its own XML comments and flags attributes it does not
    /// know.
    /// </summary>
    public class Aspect
    {
        /// <summary>
        /// Once set by reading, IsBadEntry stays true until Clear runs. Callers inspect it after
        /// construction to decide whether to keep the entry.
        /// </summary>
        public bool IsBadEntry = false;
        /// <summary>
        /// Values that fail Validate_AspectTypeCom_String are dropped and the old value kept. Null
        /// is always accepted, so Clear can reset it.
        /// </summary>
        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                if ((value == null) || Validate_AspectTypeCom_String(value))
                {
                    _Type = value;
                }
            }
        }
        /// <summary>
        /// Works like Type, checking values with Validate_OleMiscCom_String.
        /// </summary>
        public string OleMiscFlag
        {
            get
            {
                return _OleMiscFlag;
            }
            set
            {
                if ((value == null) || Validate_OleMiscCom_String(value))
                {
                    _OleMiscFlag = value;
                }
            }
        }
        /// <summary>
        /// Holds comment text run through FormatComment while reading. CreateNode writes it back as
        /// comment children after the attributes.
        /// </summary>
        public List<String> XmlCommentList { get; set; } = new List<string>();

        private string _Type;
        private string _OleMiscFlag;

        public Aspect(XmlNode node)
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
            Type = null;
            OleMiscFlag = null;
        }
        /// <summary>
        /// The copy gets only Type and OleMiscFlag. IsBadEntry stays false and XmlCommentList stays
        /// empty, because neither is copied.
        /// </summary>
        public Aspect DeepClone()
        {
            Aspect a = new Aspect(null);
            if (_Type != null)
            {
                a.Type = (string)_Type.Clone();
            }
            if (_OleMiscFlag != null)
            {
                a.OleMiscFlag = (string)_OleMiscFlag.Clone();
            }
            return a;
        }

        /// <summary>
        /// There is no fallback branch here as in ApplicationExtension. ns.Key is used directly, so
        /// the lookup after AddToList must return an entry.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Aspect", ns.Value);
            if (Type != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("Type");
                newAttribute.Value = Type;
                newNode.Attributes.Append(newAttribute);
            }
            if (OleMiscFlag != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("OleMiscFlag");
                newAttribute.Value = OleMiscFlag;
                newNode.Attributes.Append(newAttribute);
            }
            if (XmlCommentList != null)
            {
                foreach (String Comment in XmlCommentList)
                {
                    XmlComment newComment = WriteManifestDoc.CreateComment(Comment);
                    newNode.AppendChild(newComment);
                }
            }
            return newNode;
        }
        #region Private Methods
        /// <summary>
        /// Unknown attributes flag the entry. Unknown child elements are only logged and leave
        /// IsBadEntry unchanged. Comment children are kept in XmlCommentList.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "Type":
                            // A Type the setter rejects leaves the property null after Clear, so
                            // the comparison fails and both the flag and a BadValue log entry
                            // follow.
                            Type = attribute.Value;
                            if (!attribute.Value.Equals(Type))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "OleMiscFlag":
                            OleMiscFlag = attribute.Value;
                            if (!attribute.Value.Equals(OleMiscFlag))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        default:
                            // Any attribute other than Type or OleMiscFlag makes the entry bad,
                            // even if both required values are present and valid.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (childNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(childNode.InnerText.FormatComment());
                            break;
                        default:
                            // An unexpected child element is reported, but unlike an unexpected
                            // attribute it does not mark the entry bad.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Both attributes are required. A missing one and a rejected one look the same here,
            // since both leave the property null.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Returns false when either Type or OleMiscFlag is null.
        /// </summary>
        private bool VerifyRequirements()
        {
            if ((Type == null) ||
                (OleMiscFlag == null))
            {
                return false;
            }
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Holds a Class element with a required GUID Id and an optional DisplayName.
    /// </summary>
    public class Class
    {
        public bool IsBadEntry = false;

        /// <summary>
        /// Only values that pass Validate_GUID_String are stored. Anything else is dropped and the
        /// previous value kept.
        /// </summary>
        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if ((value == null) || Validate_GUID_String(value))
                {
                    _Id = value;
                }
            }
        }
        /// <summary>
        /// The value is trimmed before validation, and empty or whitespace-only text becomes null.
        /// So "  My Class  " is validated and stored as "My Class", and "   " clears the property.
        /// A trimmed value that fails Validate_DisplayName_String is dropped and the old value
        /// stays.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            set
            {
                string trimmedValue = value;
                if (trimmedValue != null)
                {
                    trimmedValue = trimmedValue.Trim();
                    if (trimmedValue.Length == 0)
                    {
                        trimmedValue = null;
                    }
                }
                if ((trimmedValue == null) || trimmedValue.Validate_DisplayName_String())
                {
                    _DisplayName = trimmedValue;
                }
            }
        }
        public List<String> XmlCommentList { get; set; } = new List<string>();

        private string _Id;
        private string _DisplayName;

        public Class(XmlNode node)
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
            Id = null;
            DisplayName = null;
        }
        /// <summary>
        /// As in Aspect, only Id and DisplayName are copied. The clone starts with IsBadEntry false
        /// and no comments.
        /// </summary>
        public Class DeepClone()
        {
            Class c = new Class(null);
            if (_Id != null)
            {
                c.Id = (string)_Id.Clone();
            }
            if (_DisplayName != null)
            {
                c.DisplayName = (string)_DisplayName.Clone();
            }
            return c;
        }

        /// <summary>
        /// Writes Id and DisplayName only when set, then the stored comments as children. It relies
        /// on the namespace lookup succeeding after AddToList.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Class", ns.Value);
            if (Id != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("Id");
                newAttribute.Value = Id;
                newNode.Attributes.Append(newAttribute);
            }
            if (DisplayName != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("DisplayName");
                newAttribute.Value = DisplayName;
                newNode.Attributes.Append(newAttribute);
            }
            if (XmlCommentList != null)
            {
                foreach (String Comment in XmlCommentList)
                {
                    XmlComment newComment = WriteManifestDoc.CreateComment(Comment);
                    newNode.AppendChild(newComment);
                }
            }
            return newNode;
        }
        #region Private Methods
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "Id":
                            // The comparison detects a GUID the setter rejected, because Id stays
                            // null after Clear.
                            Id = attribute.Value;
                            if (!attribute.Value.Equals(Id))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "DisplayName":
                            // The comparison is against the trimmed value, so DisplayName=" A "
                            // stores "A" and still sets IsBadEntry. A whitespace-only value stores
                            // null and is flagged the same way.
                            DisplayName = attribute.Value;
                            if (!attribute.Value.Equals(DisplayName))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (childNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(childNode.InnerText.FormatComment());
                            break;
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Only Id is required. DisplayName may be absent.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            if (Id == null)
            {
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// The comparison ignores case because both sides are lowercased, so "{ABCD…}" matches
        /// "{abcd…}". ToLower is called on each, so both Id and clsid must be non-null; Id is null
        /// on an instance built from a null node.
        /// </summary>
        public bool HasClsidReference(String clsid)
        {
            if (Id.ToLower().Equals(clsid.ToLower()))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Always returns false, whatever clsid is passed.
        /// </summary>
        public bool HasClsidDefinition(String clsid)
        {
            return false;
        }
        /// <summary>
        /// Always returns false, whatever filePath is passed.
        /// </summary>
        public bool HasFilePathDefinition(String filePath)
        {
            return false;
        }
    }
    /// <summary>
    /// Holds an element carrying only a GUID Id, written by default as "ClassReference".
    /// </summary>
    public class ClassReference
    {
        public bool IsBadEntry = false;
        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if ((value == null) || Validate_GUID_String(value))
                {
                    _Id = value;
                }
            }
        }
        public List<String> XmlCommentList { get; set; } = new List<string>();

        private string _Id;

        /// <summary>
        /// A null node gives an empty instance, which DeepClone fills.
        /// </summary>
        public ClassReference(XmlNode node)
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
            Id = null;
        }
        /// <summary>
        /// Copies only Id. The clone starts with IsBadEntry false and an empty comment list.
        /// </summary>
        public ClassReference DeepClone()
        {
            ClassReference cr = new ClassReference(null);
            if (_Id != null)
            {
                cr.Id = (string)_Id.Clone();
            }
            return cr;
        }

        /// <summary>
        /// ElementName defaults to "ClassReference". A caller can pass another name to write the
        /// same Id-and-comments shape under a different element.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, String ElementName = "ClassReference")
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, ElementName, ns.Value);
            if (Id != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("Id");
                newAttribute.Value = Id;
                newNode.Attributes.Append(newAttribute);
            }


            if (XmlCommentList != null)
            {
                foreach (String Comment in XmlCommentList)
                {
                    XmlComment newComment = WriteManifestDoc.CreateComment(Comment);
                    newNode.AppendChild(newComment);
                }
            }
            return newNode;
        }
        #region Private Methods
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "Id":
                            // A GUID the setter rejects leaves Id null, so the comparison fails
                            // and the entry is flagged and logged.
                            Id = attribute.Value;
                            if (!attribute.Value.Equals(Id))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (childNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(childNode.InnerText.FormatComment());
                            break;

                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // VerifyRequirements always returns true, so this branch is never taken. A missing Id
            // is not treated as an error.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// There are no required attributes, so an element without Id still reads as valid.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
        #endregion

    }
    /// <summary>
    /// Holds an element with three required attributes: a GUID Id, a file Path and a
    /// ThreadingModel. The caller supplies its element name when writing.
    /// </summary>
    public class ClassReferenceSurrogateServer
    {
        public bool IsBadEntry = false;
        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if ((value == null) || Validate_GUID_String(value))
                {
                    _Id = value;
                }
            }
        }
        /// <summary>
        /// Only values that pass Validate_FileName_String are stored. Anything else is dropped and
        /// the previous value kept.
        /// </summary>
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                if ((value == null) || Validate_FileName_String(value))
                {
                    _Path = value;
                }
            }
        }
        /// <summary>
        /// A valid value is stored unchanged, and null is accepted so Clear can reset it. A value
        /// that fails validation but reads "APARTMENT" in any case, for example "Apartment", is
        /// stored as "STA". Any other failing value is dropped and the previous value kept.
        /// </summary>
        public string ThreadingModel
        {
            get
            {
                return _ThreadingModel;
            }
            set
            {
                if ((value == null) || Validate_ThreadingModelCom_String(value))
                {
                    _ThreadingModel = value;
                }
                else
                {
                    if(value.ToUpper().Equals("APARTMENT"))
                    {
                        _ThreadingModel = "STA";
                    }
                }
            }
        }
        public List<String> XmlCommentList { get; set; } = new List<string>();

        private string _Id;
        private string _Path;
        private string _ThreadingModel;

        public ClassReferenceSurrogateServer(XmlNode node)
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
            Id = null;
            Path = null;
            ThreadingModel = null;
        }
        /// <summary>
        /// Copies Id, Path and ThreadingModel through their setters. IsBadEntry and the comment
        /// list are not copied.
        /// </summary>
        public ClassReferenceSurrogateServer DeepClone()
        {
            ClassReferenceSurrogateServer crss = new ClassReferenceSurrogateServer(null);
            if (_Id != null)
            {
                crss.Id = (string)_Id.Clone();
            }
            if (_Path != null)
            {
                crss.Path = (string)_Path.Clone();
            }
            if (_ThreadingModel != null)
            {
                crss.ThreadingModel = (string)_ThreadingModel.Clone();
            }
            return crss;
        }

        /// <summary>
        /// NodeName has no default, unlike ClassReference.CreateNode, so every caller must name the
        /// element. Attributes are written in the order Id, Path, ThreadingModel, each only if set.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, String NodeName)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, NodeName, ns.Value);
            if (Id != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("Id");
                newAttribute.Value = Id;
                newNode.Attributes.Append(newAttribute);
            }
            if (Path != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("Path");
                newAttribute.Value = Path;
                newNode.Attributes.Append(newAttribute);
            }
            if (ThreadingModel != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("ThreadingModel");
                newAttribute.Value = ThreadingModel;
                newNode.Attributes.Append(newAttribute);
            }
            if (XmlCommentList != null)
            {
                foreach (String Comment in XmlCommentList)
                {
                    XmlComment newComment = WriteManifestDoc.CreateComment(Comment);
                    newNode.AppendChild(newComment);
                }
            }
            return newNode;
        }

        #region Private Methods
        /// <summary>
        /// Id, Path and ThreadingModel are each checked by comparing the raw attribute with the
        /// stored property. Any other attribute flags the entry. Non-comment children are only
        /// logged.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (attribute.Name.Trim_NS())
                    {
                        case "Id":
                            Id = attribute.Value;
                            if (!attribute.Value.Equals(Id))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "Path":
                            Path = attribute.Value;
                            if (!attribute.Value.Equals(Path))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "ThreadingModel":
                            ThreadingModel = attribute.Value;
                            if (!attribute.Value.Equals(ThreadingModel))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (childNode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(childNode.InnerText.FormatComment());
                            break;

                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Fails when any of the three attributes is null, whether it was missing from the XML
            // or rejected by its setter.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// All three attributes must be set. If any one is null, the element is incomplete.
        /// </summary>
        private bool VerifyRequirements()
        {
            if ((Id == null) ||
                (Path == null) ||
                (ThreadingModel == null))
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
