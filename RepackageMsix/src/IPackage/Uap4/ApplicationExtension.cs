/*
 * Models a uap4 application Extension element by extending ExtensionBase with a validated Category
 * and six lists of typed child declarations. Parsing lets the base handle the node first, then
 * reads Category and dispatches each child element by its local name to the matching child class.
 * Only children that parse cleanly are kept; any other problem marks this entry bad. CreateNode
 * writes the element in the uap4 namespace with Category, the base's additions, and then each
 * list's children in a fixed order. DeepClone and the two CLSID queries walk the same six lists.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap3;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Media.TextFormatting;
using System.Xml;

namespace RepackageMsix.IPackage.Uap4
{
    using IPackage = global::RepackageMsix.IPackage;
    /// <summary>
    /// Members not declared here, such as IsBadEntry, XmlCommentList, Executable and the Uap10,
    /// Uap11 and Desktop7 values, come from ExtensionBase.
    /// </summary>
    public class ApplicationExtension : IPackage.ExtensionBase
    {
        string? _Category = null;
        public string? Category
        {
            get
            {
                return (_Category);
            }
            set
            {
                // Null is always accepted so that Clear can reset the field. A non-null value is
                // stored only if the uap4 category validator accepts it; otherwise the old value
                // silently stays, and ReadInXmlNodeData relies on that to detect a rejected value.
                if (value == null || IPackage.GeneralTypes.Statics.Validate_ApplicationExtensionCategory_Uap4_String(value))
                {
                    _Category = value;
                    return;
                }
            }
        }
        /// <summary>
        /// Each list holds one kind of child element, and parsing adds only children whose own
        /// IsBadEntry stayed false.
        /// </summary>
        public List<SharedFonts> Uap4_SharedFontsList { get; set; } = new List<SharedFonts>();
        /// <summary>
        /// Holds uap3 UserDataProvider objects read from UserDataTaskDataProvider children;
        /// CreateNode writes them back under that element name.
        /// </summary>
        public List<Uap3.UserDataProvider> Uap3_UserDataTaskDataProviderList { get; set; } = new List<Uap3.UserDataProvider>();
        public List<MediaCodec> Uap4_MediaCodecList { get; set; } = new List<MediaCodec>();
        public List<ContactPanel> Uap4_ContactPanelList { get; set; } = new List<ContactPanel>();
        public List<LoopbackAccessRules> Uap4_LoopbackAccessRulesList { get; set; } = new List<LoopbackAccessRules>();
        public List<DevicePortalProvider> Uap4_DevicePortalProviderList { get; set; } = new List<DevicePortalProvider>();

        /// <summary>
        /// A null node leaves the object in its cleared state, which is how DeepClone gets an empty
        /// instance to fill.
        /// </summary>
        public ApplicationExtension(XmlNode node)
        {
            // Clear runs before parsing so that Category and every list start empty.
            Clear();
            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }
        public override void Clear()
        {
            // base.Clear resets the shared fields; XmlCommentList is also cleared explicitly here.
            base.Clear();
            XmlCommentList.Clear();
            Category = null;
            Uap4_SharedFontsList.Clear();
            Uap3_UserDataTaskDataProviderList.Clear();
            Uap4_MediaCodecList.Clear();
            Uap4_ContactPanelList.Clear();
            Uap4_LoopbackAccessRulesList.Clear();
            Uap4_DevicePortalProviderList.Clear();
        }
        public ApplicationExtension DeepClone()
        {
            ApplicationExtension nodeMaster = new ApplicationExtension(null);

            // Clone's result is typed as ExtensionBase, so its fields are copied one by one into
            // the new ApplicationExtension.
            IPackage.ExtensionBase extension = Clone();
            nodeMaster.IsBadEntry = extension.IsBadEntry;
            // A new list is built so that the clone's comments are independent of the source list.
            nodeMaster.XmlCommentList = new List<string>(extension.XmlCommentList);
            nodeMaster.Executable = extension.Executable;
            nodeMaster.EntryPoint = extension.EntryPoint;
            nodeMaster.RuntimeType = extension.RuntimeType;
            nodeMaster.StartPage = extension.StartPage;
            nodeMaster.ResourceGroup = extension.ResourceGroup;
            nodeMaster.Uap10_TrustLevel = extension.Uap10_TrustLevel;
            nodeMaster.Uap10_RuntimeBehavior = extension.Uap10_RuntimeBehavior;
            nodeMaster.Uap10_HostId = extension.Uap10_HostId;
            nodeMaster.Uap10_Parameters = extension.Uap10_Parameters;
            nodeMaster.Uap11_Id = extension.Uap11_Id;
            nodeMaster.Uap11_Subsystem = extension.Uap11_Subsystem;
            nodeMaster.Uap11_SupportsMultipleInstances = extension.Uap11_SupportsMultipleInstances;
            nodeMaster.Uap11_ResourceGroup = extension.Uap11_ResourceGroup;
            nodeMaster.Uap11_CurrentDirectoryPath = extension.Uap11_CurrentDirectoryPath;
            nodeMaster.Uap11_Parameters = extension.Uap11_Parameters;
            nodeMaster.Desktop7_CompatMode = extension.Desktop7_CompatMode;
            nodeMaster.Desktop7_Scope = extension.Desktop7_Scope;


            // Category goes through the setter, so it is validated again; a null Category leaves
            // the clone's cleared null in place.
            if (_Category != null) nodeMaster.Category = (string)_Category.Clone();
            // Each child is deep-cloned, so later edits to the copy do not reach the source's
            // children.
            foreach (SharedFonts element in Uap4_SharedFontsList)
            {
                nodeMaster.Uap4_SharedFontsList.Add(element.DeepClone());
            }
            foreach (Uap3.UserDataProvider element in Uap3_UserDataTaskDataProviderList)
            {
                nodeMaster.Uap3_UserDataTaskDataProviderList.Add(element.DeepClone());
            }
            foreach (MediaCodec element in Uap4_MediaCodecList)
            {
                nodeMaster.Uap4_MediaCodecList.Add(element.DeepClone());
            }
            foreach (ContactPanel element in Uap4_ContactPanelList)
            {
                nodeMaster.Uap4_ContactPanelList.Add(element.DeepClone());
            }
            foreach (LoopbackAccessRules element in Uap4_LoopbackAccessRulesList)
            {
                nodeMaster.Uap4_LoopbackAccessRulesList.Add(element.DeepClone());
            }
            foreach (DevicePortalProvider element in Uap4_DevicePortalProviderList)
            {
                nodeMaster.Uap4_DevicePortalProviderList.Add(element.DeepClone());
            }

            return (nodeMaster);
        }
        /// <summary>
        /// Returns true at the first child, in list order, that reports a reference to the CLSID;
        /// with all six lists empty the result is false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (SharedFonts element in Uap4_SharedFontsList)
            {
                if (element.HasClsidReference(clsid) == true)
                {
                    return (true);
                }
            }
            foreach (Uap3.UserDataProvider element in Uap3_UserDataTaskDataProviderList)
            {
                if (element.HasClsidReference(clsid) == true)
                {
                    return (true);
                }
            }
            foreach (MediaCodec element in Uap4_MediaCodecList)
            {
                if (element.HasClsidReference(clsid) == true)
                {
                    return (true);
                }
            }
            foreach(ContactPanel element in Uap4_ContactPanelList)
            {
                if (element.HasClsidReference(clsid) == true)
                {
                    return (true);
                }
            }
            foreach (LoopbackAccessRules element in Uap4_LoopbackAccessRulesList)
            {
                if (element.HasClsidReference(clsid) == true)
                {
                    return (true);
                }
            }
            foreach (DevicePortalProvider element in Uap4_DevicePortalProviderList)
            {
                if (element.HasClsidReference(clsid) == true)
                {
                    return (true);
                }
            }
            return (false);
        }
        /// <summary>
        /// Same short-circuit walk as HasClsidReference, but each child is asked whether it defines
        /// the CLSID.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach(SharedFonts element in Uap4_SharedFontsList)
            {
                if (element.HasClsidDefinition(clsid) == true)
                {
                    return (true);
                }
            }
            foreach (Uap3.UserDataProvider element in Uap3_UserDataTaskDataProviderList)
            {
                if (element.HasClsidDefinition(clsid) == true)
                {
                    return (true);
                }
            }
            foreach (MediaCodec element in Uap4_MediaCodecList)
            {
                if (element.HasClsidDefinition(clsid) == true)
                {
                    return (true);
                }
            }
            foreach(ContactPanel element in Uap4_ContactPanelList)
            {
                if (element.HasClsidDefinition(clsid) == true)
                {
                    return (true);
                }
            }
            foreach (LoopbackAccessRules element in Uap4_LoopbackAccessRulesList)
            {
                if (element.HasClsidDefinition(clsid) == true)
                {
                    return (true);
                }
            }
            foreach (DevicePortalProvider element in Uap4_DevicePortalProviderList)
            {
                if (element.HasClsidDefinition(clsid) == true)
                {
                    return (true);
                }
            }
            return (false);
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Find the uap4 entry, registering it first when the shared list lacks it, so every
            // uap4 element written uses one prefix.
            NameSpace? NS = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList(Uap4.DeclareNameSpace.prefix, Uap4.DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
            }


            // The element is always named Extension in the uap4 namespace, with NS.Key as prefix
            // and NS.Value as URI.
            XmlNode topNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, "Extension", NS.Value);
            // Category is written whenever it is non-null, even as an empty string.
            if (Category != null)
            {
                XmlAttribute xa = WriteManifestDoc.CreateAttribute("Category");
                xa.Value = Category;
                topNode.Attributes.Append(xa);
            }
            // Runs after Category is set and before the child loops, so anything it appends lands
            // between them in output order.
            this.AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, NS, topNode);

            // Children are written list by list in this order, so the output groups them by kind
            // rather than keeping their order in the source manifest.
            if (Uap4_SharedFontsList != null)
            {
                foreach(SharedFonts element in Uap4_SharedFontsList)
                {
                    // Only SharedFonts entries with at least one font are written; an entry whose
                    // Fonts list is null or empty is left out, while the other lists are written
                    // in full.
                    if (element.Fonts != null && element.Fonts.Count > 0)
                    {
                        XmlNode node = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                        topNode.AppendChild(node);
                    }
                }
            }

            if (Uap3_UserDataTaskDataProviderList != null)
            {
                foreach (Uap3.UserDataProvider element in Uap3_UserDataTaskDataProviderList)
                {
                    // The element name is passed in because UserDataProvider objects are written
                    // under UserDataTaskDataProvider here.
                    XmlNode node = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "UserDataTaskDataProvider");
                    topNode.AppendChild (node);
                }
            }
            if (Uap4_MediaCodecList != null)
            {
                foreach (MediaCodec element in Uap4_MediaCodecList)
                {
                    XmlNode node = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    topNode.AppendChild (node);
                }
            }
            if (Uap4_ContactPanelList != null)
            {
                foreach(ContactPanel element in Uap4_ContactPanelList)
                {
                    XmlNode node = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    topNode.AppendChild (node);
                }
            }
            if (Uap4_LoopbackAccessRulesList != null)
            {
                foreach(LoopbackAccessRules element in Uap4_LoopbackAccessRulesList)
                {
                    XmlNode node = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    topNode.AppendChild (node);
                }
            }
            if (Uap4_DevicePortalProviderList != null)
            {
                foreach(DevicePortalProvider element in Uap4_DevicePortalProviderList)
                {
                    XmlNode node = element.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    topNode.AppendChild(node);
                }
            }

            return (topNode);
        }
        public override void ReadInXmlNodeData(XmlNode node)
        {
            // The base parse runs first on the same node; the loops below then handle Category and
            // the known child elements.
            base.ReadInXmlNodeData(node);
            // - Handle attributes

            foreach (XmlAttribute xa in node.Attributes)
            {
                try
                {
                    // Only Category is handled in this loop; other attribute names are skipped
                    // here.
                    if (IPackage.GeneralTypes.Statics.Trim_NS(xa.Name) == "Category")
                    {
                        Category = xa.Value;
                        // If the setter rejected the value, Category keeps its old value, null
                        // after Clear, and so differs from the attribute text. Example: an
                        // unrecognized category string leaves Category null, the string's
                        // Equals(null) is false, and the entry is marked bad; no log is written
                        // here, but VerifyRequirements later logs the missing requirement.
                        if (xa.Value.Equals(Category) == false)
                        {
                            this.IsBadEntry = true;
                        }
                    }
                }
                catch (Exception ee)
                {
                    // A failure on one attribute is logged and the loop moves on to the next one.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                }
            }

            // Each child has its own try, so a child that throws is logged and the rest are still
            // read. Children whose trimmed name matches no case fall through the switch and are
            // ignored.
            foreach (XmlNode nchild in node.ChildNodes)
            {
                try
                {
                    string[] split;
                    string uap3Prefix = IPackage.Uap3.DeclareNameSpace.prefix;
                    string uap4Prefix = IPackage.Uap4.DeclareNameSpace.prefix;

                    // The switch uses the trimmed name, while the prefix checks below split the
                    // full name at ':'.
                    string name = IPackage.GeneralTypes.Statics.Trim_NS(nchild.Name);

                    switch (name)
                    {
                        case ("SharedFonts"):
                            // With a prefix, the prefix must equal uap4 ignoring case:
                            // UAP4:SharedFonts passes and uap3:SharedFonts is logged as an unknown
                            // element. Any other split count, such as a name with no prefix, is
                            // still parsed as SharedFonts.
                            split = nchild.Name.Split(':');
                            if (split.Count() == 2)
                            {
                                if (split[0].ToLower().Equals(uap4Prefix) == true)
                                {
                                    // A child that parsed with IsBadEntry set is logged and
                                    // dropped rather than kept.
                                    SharedFonts sharedFonts = new SharedFonts(nchild);
                                    if (sharedFonts.IsBadEntry == true)
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nchild.Name, nchild.InnerXml);
                                    }
                                    else
                                    {
                                        Uap4_SharedFontsList.Add(sharedFonts);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nchild.Name);
                                }
                            }
                            else
                            {
                                SharedFonts sharedFonts = new SharedFonts(nchild);
                                if (sharedFonts.IsBadEntry == true)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nchild.Name, nchild.InnerXml);
                                }
                                else
                                {
                                    Uap4_SharedFontsList.Add(sharedFonts);
                                }
                            }
                            break;
                        case ("UserDataTaskDataProvider"):
                            // Unlike the uap4 cases, this one checks for the uap3 prefix, and a
                            // child without exactly one prefix is logged as a bad value instead of
                            // being parsed.
                            split = nchild.Name.Split(':');
                            if (split.Count() == 2)
                            {
                                if (split[0].ToLower().Equals(uap3Prefix) == true)
                                {
                                    Uap3.UserDataProvider userDataProvider = new Uap3.UserDataProvider(nchild);
                                    if (userDataProvider.IsBadEntry == true)
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nchild.Name, nchild.InnerXml);
                                    }
                                    else
                                    {
                                        Uap3_UserDataTaskDataProviderList.Add(userDataProvider);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nchild.Name);
                                }
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nchild.Name, nchild.InnerXml);
                            }
                            break;
                        case ("MediaCodec"):
                            // MediaCodec, ContactPanel, LoopbackAccessRules and
                            // DevicePortalProvider follow the SharedFonts rule: the uap4 prefix is
                            // required when a prefix is present, and a name with no prefix is
                            // parsed anyway.
                            split = nchild.Name.Split(':');
                            if (split.Count() == 2)
                            {
                                if (split[0].ToLower().Equals(uap4Prefix) == true)
                                {
                                    MediaCodec mediaCodec = new MediaCodec(nchild);
                                    if (mediaCodec.IsBadEntry == true)
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nchild.Name, nchild.InnerXml);
                                    }
                                    else
                                    {
                                        Uap4_MediaCodecList.Add (mediaCodec);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nchild.Name);
                                }
                            }
                            else
                            {
                                MediaCodec mediaCodec = new MediaCodec(nchild);
                                if (mediaCodec.IsBadEntry == true)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nchild.Name,nchild.InnerXml);
                                }
                                else
                                {
                                    Uap4_MediaCodecList.Add(mediaCodec);
                                }
                            }
                            break;
                        case ("ContactPanel"):
                            split = nchild.Name.Split(':');
                            if (split.Count() == 2)
                            {
                                if (split[0].ToLower().Equals(uap4Prefix) == true)
                                {
                                    ContactPanel contactPanel = new ContactPanel(nchild);
                                    if (contactPanel.IsBadEntry == true)
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nchild.Name, nchild.InnerXml);
                                    }
                                    else
                                    {
                                        Uap4_ContactPanelList.Add(contactPanel);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nchild.Name);
                                }
                            }
                            else
                            {
                                ContactPanel contactPanel = new ContactPanel(nchild);
                                if (contactPanel.IsBadEntry == true)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nchild.Name, nchild.InnerXml);
                                }
                                else
                                {
                                    Uap4_ContactPanelList.Add(contactPanel);
                                }
                            }
                            break;
                        case ("LoopbackAccessRules"):
                            split = nchild.Name.Split(':');
                            if (split.Count() == 2)
                            {
                                if (split[0].ToLower().Equals(uap4Prefix) == true)
                                {
                                    LoopbackAccessRules loopbackAccessRules = new LoopbackAccessRules(nchild);
                                    if (loopbackAccessRules.IsBadEntry == true)
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nchild.Name, nchild.InnerXml);
                                    }
                                    else
                                    {
                                        Uap4_LoopbackAccessRulesList.Add(loopbackAccessRules);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nchild.Name);
                                }
                            }
                            else
                            {
                                LoopbackAccessRules loopbackAccessRules = new LoopbackAccessRules(nchild);
                                if (loopbackAccessRules.IsBadEntry == true)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nchild.Name, nchild.InnerXml);
                                }
                                else
                                {
                                    Uap4_LoopbackAccessRulesList.Add(loopbackAccessRules);
                                }
                            }
                            break;
                        case ("DevicePortalProvider"):
                            split = nchild.Name.Split(':');
                            if (split.Count() == 2)
                            {
                                if (split[0].ToLower().Equals(uap4Prefix) == true)
                                {
                                    DevicePortalProvider devicePortalProvider = new DevicePortalProvider(nchild);
                                    if (devicePortalProvider.IsBadEntry == true)
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nchild.Name, nchild.InnerXml);
                                    }
                                    else
                                    {
                                        Uap4_DevicePortalProviderList.Add(devicePortalProvider);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, nchild.Name);
                                }
                            }
                            else
                            {
                                DevicePortalProvider devicePortalProvider = new DevicePortalProvider(nchild);
                                if (devicePortalProvider.IsBadEntry == true)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, nchild.Name, nchild.InnerXml);
                                }
                                else
                                {
                                    Uap4_DevicePortalProviderList.Add(devicePortalProvider);
                                }
                            }
                            break;
                    }
                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ee, node.Name);
                }
            }

            // Checked after all children, so an extension without a stored Category is flagged and
            // logged even if every child parsed cleanly.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        bool VerifyRequirements()
        {
            // Category is the only requirement. Because the setter drops rejected values, an
            // invalid Category attribute also ends up as null here.
            if (Category == null)
            {
                return (false);
            }
            return (true);
        }
    }
}
