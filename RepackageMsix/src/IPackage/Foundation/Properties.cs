/*
 * Holds the values of a package manifest's Properties element, reads them from an XmlNode and
 * writes them back out as a new element. The constructor clears every member and then, when given
 * a node, parses each child into a nullable flag, a validated string, a nested object or a list
 * entry. Children are matched by their name after Trim_NS, and for several names also by the
 * literal prefix written in the document. Problems found while reading are logged and set
 * IsBadEntry instead of stopping the read, and a final check requires DisplayName, Logo and
 * PublisherDisplayName. CreateNode rebuilds the element in a fixed order, registers each extension
 * namespace it uses in the caller's NameSpaceDefinitions, and appends the saved comments last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Foundation
{
    using IPackage = global::RepackageMsix.IPackage;
    /// <summary>
    /// A null scalar member means the element was absent or its value was rejected, and CreateNode
    /// then skips it. An empty list likewise produces no output, so a freshly cleared instance
    /// writes an empty Properties element.
    /// </summary>
    public class Properties
    {
        /// <summary>
        /// Reading sets this to true for any attribute on Properties, an unknown child element, a
        /// rejected value, a caught exception or a missing required child. Only Clear resets it,
        /// and CreateNode neither reads nor sets it.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Filled from #comment children after FormatComment. CreateNode emits these after every
        /// element, so a comment's original position among the children is not kept.
        /// </summary>
        public List<String> XmlCommentList { get; set; } = new List<string>();

        #region Element Section
        
        // Framework
        public bool? Framework { get; set; } = null;

        // DisplayName
        private string _DisplayName = null;
        /// <summary>
        /// Each validating setter follows one pattern: null is always stored, and a non-null value
        /// is stored only if its validator returns true. A rejected value is dropped silently and
        /// the previous value stays. ReadInXmlNodeData depends on this: it assigns, then compares
        /// the stored value with the input to detect a rejection.
        /// </summary>
        public string DisplayName { get => _DisplayName; set { if (value is null) { _DisplayName = value; } else if (GeneralTypes.Statics.Validate_ResourceReference_String(value)) { _DisplayName = value; } } }

        // PublisherDisplayName
        private string _PublisherDisplayName = null;
        /// <summary>
        /// Uses the same resource reference check as DisplayName. Both are among the three values
        /// VerifyRequirements insists on.
        /// </summary>
        public string PublisherDisplayName { get => _PublisherDisplayName; set { if (value is null) { _PublisherDisplayName = value; } else if (GeneralTypes.Statics.Validate_ResourceReference_String(value)) { _PublisherDisplayName = value; } } }

        // Description
        private string _Description = null;
        /// <summary>
        /// Has its own validator and is optional: VerifyRequirements does not look at it.
        /// </summary>
        public string Description { get => _Description; set { if (value is null) { _Description = value; } else if (GeneralTypes.Statics.Validate_Description_String(value)) { _Description = value; } } }

        // Logo
        private string _Logo = null;
        /// <summary>
        /// A value that fails the image file check leaves Logo null after a fresh read. That null
        /// is then also reported by VerifyRequirements as a missing requirement.
        /// </summary>
        public string Logo { get => _Logo; set { if (value is null) { _Logo = value; } else if (GeneralTypes.Statics.Validate_ImageFile_String(value)) { _Logo = value; } } }

        // ResourcePackage
        public bool? ResourcePackage { get; set; } = null;

        // uap:SupportedUsers
        private string _SupportedUsers = null;
        /// <summary>
        /// Filled from any child whose trimmed name is SupportedUsers, whatever its prefix.
        /// CreateNode always writes it under the uap namespace.
        /// </summary>
        public string Uap_SupportedUsers { get => _SupportedUsers; set { if (value is null) { _SupportedUsers = value; } else if (GeneralTypes.Statics.Validate_SupportedUsers_String(value)) { _SupportedUsers = value; } } }

        // uap6:AllowExecution
        public bool? Uap6_AllowExecution { get; set; } = null;
        
        // desktop6:RegistryWriteVirtualization
        // desktop6:FileSystemWriteVirtualization
        private string _RegistryWriteVirtualization = null;
        /// <summary>
        /// String form read from a desktop6-prefixed RegistryWriteVirtualization. It is separate
        /// from the object-valued Virtualization_RegistryWriteVirtualization below, and both can be
        /// set and written at the same time.
        /// </summary>
        public string Desktop6_RegistryWriteVirtualization { get => _RegistryWriteVirtualization; set { if (value is null) { _RegistryWriteVirtualization = value; } else if (GeneralTypes.Statics.Validate_VirtualizationState_String(value)) { _RegistryWriteVirtualization = value; } } }

        private string _Desktop6_FileSystemWriteVirtualization = null;
        /// <summary>
        /// Uses the same virtualization state validator as the registry string above. It is filled
        /// only from a desktop6-prefixed FileSystemWriteVirtualization.
        /// </summary>
        public string Desktop6_FileSystemWriteVirtualization { get => _Desktop6_FileSystemWriteVirtualization; set { if (value is null) { _Desktop6_FileSystemWriteVirtualization = value; } else if (GeneralTypes.Statics.Validate_VirtualizationState_String(value)) { _Desktop6_FileSystemWriteVirtualization = value; } } }

        // FileSystemWriteVirtualization
        // RegistryWriteVirtualization
        public IPackage.Virtualization.FileSystemWriteVirtualization Virtualization_FileSystemWriteVirtualization { get; set; } = null;
        /// <summary>
        /// These two objects come from elements with the virtualization prefix, and each parses and
        /// writes its own content. The registry object is also filled from a RegistryVirtualization
        /// element.
        /// </summary>
        public IPackage.Virtualization.RegistryWriteVirtualization Virtualization_RegistryWriteVirtualization { get; set; } = null;

        // ResCap6_ModificationPackage
        public bool? ResCap6_ModificationPackage { get; set; } = null;

        // Uap10:AllowExternalContent
        public bool? Uap10_AllowExternalContent { get; set; } = null;

        // Uap10 PackageIntegrity\Content@Enforcement
        public List<IPackage.Uap10.Content> Uap10_PackageIntegrity {get;set;} = new List<IPackage.Uap10.Content>();

        // Uap13 AutoUpdate
        public IPackage.Uap13.AutoUpdate Uap13_AutoUpdate { get; set; } = null;

        // Uap15 DependencyTarget
        public List<IPackage.Uap15.DependencyTarget> Uap15_DependencyTargetList { get; set; } = new List<global::RepackageMsix.IPackage.Uap15.DependencyTarget>();

        // Unap16 UpdateWhileInUse
        public List<IPackage.Uap16.UpdateWhileInUse> Uap16_UpdateWhileInUseList { get; set; } = new List<IPackage.Uap16.UpdateWhileInUse>();

        // Unap17 UpdateWhileInUse
        public List<IPackage.Uap17.UpdateWhileInUse> Uap17_UpdateWhileInUseList { get; set; } = new List<IPackage.Uap17.UpdateWhileInUse>();

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the object from a Properties node, or leaves it empty when the node is null.
        /// </summary>
        public Properties(XmlNode node)
        {
            // Clear runs first so reading starts from nulls and empty lists. The
            // reject-keeps-old-value rule of the setters needs that starting point: a rejected
            // value must leave null, not a leftover, for the later comparison to detect it.
            Clear();

            // With a null node nothing is read and VerifyRequirements is not run. IsBadEntry
            // therefore stays false even though the three required values are null.
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        #endregion

        #region Clear
        /// <summary>
        /// Public, so an instance can be reset and reused. Every member returns to null or an empty
        /// list, and IsBadEntry goes back to false.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            // The lists are emptied in place rather than replaced. Any other holder of the same
            // list instance sees it emptied too.
            XmlCommentList.Clear();

            // Framework
            Framework = null;

            // DisplayName
            DisplayName = null;

            // PublisherDisplayName
            PublisherDisplayName = null;

            // Description
            Description = null;

            // Logo
            Logo = null;

            // ResourcePackage
            ResourcePackage = null;

            // uap:SupportedUsers
            Uap_SupportedUsers = null;

            // uap6:AllowExecution
            Uap6_AllowExecution = null;

            // desktop6:RegistryWriteVirtualization
            Desktop6_RegistryWriteVirtualization = null;
            // The desktop6 string and the virtualization object are independent members, so each
            // is reset on its own.
            Desktop6_FileSystemWriteVirtualization = null;
            Virtualization_FileSystemWriteVirtualization = null;
            Virtualization_RegistryWriteVirtualization = null;

            // ResCap6_ModificationPackage
            ResCap6_ModificationPackage = null;

            // Uap10:AllowExternalContent
            Uap10_AllowExternalContent = null;
            // Emptied in place, as with the comment list. ReadInXmlNodeData later replaces this
            // list with a new one instead of adding to it.
            Uap10_PackageIntegrity.Clear();

            // Uap13 AutoUpdate
            Uap13_AutoUpdate = null;

            // Uap15 DependencyTarget
            Uap15_DependencyTargetList.Clear();

            // Unap16 UpdateWhileInUse
            Uap16_UpdateWhileInUseList.Clear();

            // Unap17 UpdateWhileInUse
            Uap17_UpdateWhileInUseList.Clear();
        }

        #endregion

        #region Output XML
        /// <summary>
        /// Builds a new Properties element owned by WriteManifestDoc but does not attach it; the
        /// caller appends the returned node. As a side effect, each extension namespace the output
        /// needs is added to NameSpaceDefinitions if it is not already listed. The element is
        /// written from the stored values regardless of IsBadEntry.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Create the Properties node
            XmlNode PropertiesElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Properties", null);

            // Nullable flags are written only when they hold a value.
            if (Framework is not null)
            {
                // Create the <Framework> element
                XmlNode FrameworkElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Framework", null);
                // For example, true gives "True" from ToString, which is lowered to "true". False
                // becomes "false" the same way.
                FrameworkElement.InnerXml = Framework.ToString().ToLower();

                PropertiesElement.AppendChild(FrameworkElement);
            }

            // Strings are written only when they are non-null and non-empty, so an empty string
            // produces no element.
            if (DisplayName is not null && DisplayName.Length > 0)
            {
                // Create the <DisplayName> element
                XmlNode DisplayNameElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, "DisplayName", null);
                // Setting InnerXml parses the string as markup. A stored value with an unescaped
                // ampersand or an unmatched angle bracket makes this assignment throw an
                // XmlException.
                DisplayNameElement.InnerXml = DisplayName;

                PropertiesElement.AppendChild(DisplayNameElement);
            }

            if (PublisherDisplayName is not null && PublisherDisplayName.Length > 0)
            {
                // Create the <PublisherDisplayName> element
                XmlNode PublisherDisplayNameElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, "PublisherDisplayName", null);
                PublisherDisplayNameElement.InnerXml = PublisherDisplayName;

                PropertiesElement.AppendChild(PublisherDisplayNameElement);
            }

            // Description is placed between PublisherDisplayName and Logo. The order of these
            // blocks is the order of the output children.
            if (Description is not null && Description.Length > 0)
            {
                // Create the <Description> element
                XmlNode DescriptionElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Description", null);
                DescriptionElement.InnerXml = Description;

                PropertiesElement.AppendChild(DescriptionElement);
            }

            if (Logo is not null && Logo.Length > 0)
            {
                // Create the <Logo> element
                XmlNode LogoElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Logo", null);
                LogoElement.InnerXml = Logo;

                PropertiesElement.AppendChild(LogoElement);
            }

            if (ResourcePackage is not null)
            {
                // Create the <ResourcePackage> element
                XmlNode ResourcePackageElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, "ResourcePackage", null);
                ResourcePackageElement.InnerXml = ResourcePackage.ToString().ToLower();

                PropertiesElement.AppendChild(ResourcePackageElement);
            }

            // SupportedUsers is the first element that needs an extension namespace. The
            // lookup-then-register steps below are repeated for each namespaced element.
            if (Uap_SupportedUsers is not null && Uap_SupportedUsers.Length > 0)
            {
                // Get the uap NameSpace from our NameSpaceDefinitions list
                NameSpace AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap.DeclareNameSpace.uri);
                // If the uap URI is not listed yet, it is added under the prefix uap and looked up
                // again. AddNs.Key then supplies the prefix and AddNs.Value the URI for
                // CreateNode. If the URI was already listed under another prefix, that existing
                // prefix is used.
                if (AddNs == null)
                {
                    NameSpaceDefinitions.AddToList("uap", IPackage.Uap.DeclareNameSpace.uri);
                    // This second lookup has to find the entry just added, because AddNs.Key is
                    // dereferenced next.
                    AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap.DeclareNameSpace.uri);
                }

                // Create the <uap:SupportedUsers> element
                XmlNode Uap_SupportedUsersElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, AddNs.Key, "SupportedUsers", AddNs.Value);
                Uap_SupportedUsersElement.InnerXml = Uap_SupportedUsers;

                PropertiesElement.AppendChild(Uap_SupportedUsersElement);
            }

            // Written as "true" or "false" under rescap6, registering that namespace on first use.
            if (ResCap6_ModificationPackage is not null)
            {
                // Get the Rescap6 NameSpace from our NameSpaceDefinitions list
                NameSpace AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Rescap6.DeclareNameSpace.uri);
                if (AddNs == null)
                {
                    NameSpaceDefinitions.AddToList("rescap6", IPackage.Rescap6.DeclareNameSpace.uri);
                    AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Rescap6.DeclareNameSpace.uri);
                }

                // Create the <rescap6:ModificationPackage> element
                XmlNode ResCap6_ModificationPackageElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, AddNs.Key, "ModificationPackage", AddNs.Value);
                ResCap6_ModificationPackageElement.InnerXml = ResCap6_ModificationPackage.ToString().ToLower();

                PropertiesElement.AppendChild(ResCap6_ModificationPackageElement);
            }

            // Whichever desktop6 value is written first registers the namespace. The second
            // desktop6 block then finds it already listed.
            if (Desktop6_FileSystemWriteVirtualization is not null && Desktop6_FileSystemWriteVirtualization.Length > 0)
            {
                // Get the Desktop6 NameSpace from our NameSpaceDefinitions list
                NameSpace AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Desktop6.DeclareNameSpace.uri);
                if (AddNs == null)
                {
                    NameSpaceDefinitions.AddToList("desktop6", IPackage.Desktop6.DeclareNameSpace.uri);
                    AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Desktop6.DeclareNameSpace.uri);
                }

                // Create the <desktop6:FileSystemWriteVirtualization> element
                XmlNode Desktop6_FileSystemWriteVirtualizationElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, AddNs.Key, "FileSystemWriteVirtualization", AddNs.Value);
                Desktop6_FileSystemWriteVirtualizationElement.InnerXml = Desktop6_FileSystemWriteVirtualization;

                PropertiesElement.AppendChild(Desktop6_FileSystemWriteVirtualizationElement);
            }

            // Same desktop6 lookup as above. This element is placed after
            // FileSystemWriteVirtualization, whatever order the input had.
            if (Desktop6_RegistryWriteVirtualization is not null && Desktop6_RegistryWriteVirtualization.Length > 0)
            {
                // Get the Desktop6 NameSpace from our NameSpaceDefinitions list
                NameSpace AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Desktop6.DeclareNameSpace.uri);
                if (AddNs == null)
                {
                    NameSpaceDefinitions.AddToList("desktop6", IPackage.Desktop6.DeclareNameSpace.uri);
                    AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Desktop6.DeclareNameSpace.uri);
                }

                // Create the <desktop6:RegistryWriteVirtualization> element
                XmlNode Desktop6_RegistryWriteVirtualizationElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, AddNs.Key, "RegistryWriteVirtualization", AddNs.Value);
                Desktop6_RegistryWriteVirtualizationElement.InnerXml = Desktop6_RegistryWriteVirtualization;

                PropertiesElement.AppendChild(Desktop6_RegistryWriteVirtualizationElement);
            }

            // Written as "true" or "false" under uap6.
            if (Uap6_AllowExecution is not null)
            {
                // Get the Uap6 NameSpace from our NameSpaceDefinitions list
                NameSpace AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap6.DeclareNameSpace.uri);
                if (AddNs == null)
                {
                    NameSpaceDefinitions.AddToList("uap6", IPackage.Uap6.DeclareNameSpace.uri);
                    AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap6.DeclareNameSpace.uri);
                }

                // Create the <uap6:AllowExecution> element
                XmlNode Uap6_AllowExecutionElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, AddNs.Key, "AllowExecution", AddNs.Value);
                Uap6_AllowExecutionElement.InnerXml = Uap6_AllowExecution.ToString().ToLower();

                PropertiesElement.AppendChild(Uap6_AllowExecutionElement);
            }

            // Registers uap10. The PackageIntegrity block below uses the same namespace and then
            // finds it already listed.
            if (Uap10_AllowExternalContent is not null)
            {
                // Get the Uap10 NameSpace from our NameSpaceDefinitions list
                NameSpace AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap10.DeclareNameSpace.uri);
                if (AddNs == null)
                {
                    NameSpaceDefinitions.AddToList("uap10", IPackage.Uap10.DeclareNameSpace.uri);
                    AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap10.DeclareNameSpace.uri);
                }

                // Create the <uap10:AllowExternalContent> element
                XmlNode Uap10_AllowExternalContentElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, AddNs.Key, "AllowExternalContent", AddNs.Value);
                // Unlike the other flags, this one is written as a digit: true gives "1" and false
                // gives "0".
                if (Uap10_AllowExternalContent is true)
                    Uap10_AllowExternalContentElement.InnerXml = "1";
                else
                    Uap10_AllowExternalContentElement.InnerXml = "0";

                PropertiesElement.AppendChild(Uap10_AllowExternalContentElement);
            }

            // Writes one PackageIntegrity container with one Content child per list item. Nothing
            // is written for a null or empty list.
            if (Uap10_PackageIntegrity != null && Uap10_PackageIntegrity.Count() > 0)
            {
                // Get the Uap10 NameSpace from our NameSpaceDefinitions list
                NameSpace AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap10.DeclareNameSpace.uri);
                if (AddNs == null)
                {
                    NameSpaceDefinitions.AddToList("uap10", IPackage.Uap10.DeclareNameSpace.uri);
                    AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap10.DeclareNameSpace.uri);
                }

                // Create the <uap10:PackageIntegrity> element
                XmlNode PackageIntegrityElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, AddNs.Key, "PackageIntegrity", AddNs.Value);

                foreach (IPackage.Uap10.Content Content in Uap10_PackageIntegrity)
                {

                    XmlNode ContentElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, AddNs.Key, "Content", AddNs.Value);

                    // Create the Enforcement attribute
                    XmlAttribute EnforcementAttribute = WriteManifestDoc.CreateAttribute("Enforcement");
                    // Enforcement is an unprefixed attribute created with no namespace, copied
                    // from each item as stored.
                    EnforcementAttribute.Value = Content.Enforcement;
                    ContentElement.Attributes.Append(EnforcementAttribute);

                    PackageIntegrityElement.AppendChild(ContentElement);
                }

                PropertiesElement.AppendChild(PackageIntegrityElement);
            }

            // The virtualization objects build their own elements. They receive
            // NameSpaceDefinitions, so any namespace registration for them happens inside their
            // CreateNode, not here.
            if (Virtualization_FileSystemWriteVirtualization != null)
            {
                // Create the Inner Element
                XmlNode Virtualization_FileSystemWriteVirtualizationElement = ((IPackage.Virtualization.FileSystemWriteVirtualization)Virtualization_FileSystemWriteVirtualization).CreateNode(WriteManifestDoc, NameSpaceDefinitions);

                PropertiesElement.AppendChild(Virtualization_FileSystemWriteVirtualizationElement);
            }

            if (Virtualization_RegistryWriteVirtualization != null)
            {
                // Create the Inner Element
                XmlNode Virtualization_RegistryWriteVirtualizationElement = ((IPackage.Virtualization.RegistryWriteVirtualization)Virtualization_RegistryWriteVirtualization).CreateNode(WriteManifestDoc, NameSpaceDefinitions);

                PropertiesElement.AppendChild(Virtualization_RegistryWriteVirtualizationElement);
            }

            // The uap13 namespace is registered here before the element is built. The element
            // itself comes from AutoUpdate.CreateNode, which receives the same namespace list.
            if (Uap13_AutoUpdate != null)
            {
                // Get the Uap13 NameSpace from our NameSpaceDefinitions list
                NameSpace AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap13.DeclareNameSpace.uri);
                if (AddNs == null)
                {
                    NameSpaceDefinitions.AddToList("uap13", IPackage.Uap13.DeclareNameSpace.uri);
                    AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap13.DeclareNameSpace.uri);
                }

                // Create the Inner Element
                XmlNode Uap13_AutoUpdateElement = Uap13_AutoUpdate.CreateNode(WriteManifestDoc, NameSpaceDefinitions);

                PropertiesElement.AppendChild(Uap13_AutoUpdateElement);
            }

            // Each list item becomes its own uap15:DependencyTarget element directly under
            // Properties, without a wrapper. Two read entries give two sibling elements.
            if (Uap15_DependencyTargetList.Count != 0)
            {
                // Get the Uap15 NameSpace from our NameSpaceDefinitions list
                NameSpace AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap15.DeclareNameSpace.uri);
                if (AddNs == null)
                {
                    NameSpaceDefinitions.AddToList("uap15", IPackage.Uap15.DeclareNameSpace.uri);
                    AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap15.DeclareNameSpace.uri);
                }

                foreach (IPackage.Uap15.DependencyTarget item in Uap15_DependencyTargetList)
                {
                    // Create the <uap15:DependencyTarget> element
                    XmlNode DependencyTargetElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, AddNs.Key, "DependencyTarget", AddNs.Value);
                    // item.Value is written through ToString and lowercased, like the flags above.
                    DependencyTargetElement.InnerText = item.Value.ToString().ToLower();

                    PropertiesElement.AppendChild(DependencyTargetElement);
                }
            }

            // As with DependencyTarget, every entry becomes a separate sibling element under
            // uap16.
            if (Uap16_UpdateWhileInUseList.Count != 0)
            {
                // Get the Uap16 NameSpace from our NameSpaceDefinitions list
                NameSpace AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap16.DeclareNameSpace.uri);
                if (AddNs == null)
                {
                    NameSpaceDefinitions.AddToList("uap16", IPackage.Uap16.DeclareNameSpace.uri);
                    AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap16.DeclareNameSpace.uri);
                }

                foreach (IPackage.Uap16.UpdateWhileInUse item in Uap16_UpdateWhileInUseList)
                {
                    // Create the <uap16:UpdateWhileInUse> element
                    XmlNode UpdateWhileInUseElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, AddNs.Key, "UpdateWhileInUse", AddNs.Value);
                    // InnerText escapes markup characters, so unlike the InnerXml assignments
                    // above this cannot throw on an ampersand.
                    UpdateWhileInUseElement.InnerText = item.Value.ToString();

                    PropertiesElement.AppendChild(UpdateWhileInUseElement);
                }
            }

            // Same as the uap16 block but for the uap17 list. The two lists are written one after
            // the other, so all uap16 entries come before all uap17 entries.
            if (Uap17_UpdateWhileInUseList.Count != 0)
            {
                // Get the Uap17 NameSpace from our NameSpaceDefinitions list
                NameSpace AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap17.DeclareNameSpace.uri);
                if (AddNs == null)
                {
                    NameSpaceDefinitions.AddToList("uap17", IPackage.Uap17.DeclareNameSpace.uri);
                    AddNs = NameSpaceDefinitions.FindByUrl(IPackage.Uap17.DeclareNameSpace.uri);
                }

                foreach (IPackage.Uap17.UpdateWhileInUse item in Uap17_UpdateWhileInUseList)
                {
                    // Create the <uap17:UpdateWhileInUse> element
                    XmlNode UpdateWhileInUseElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, AddNs.Key, "UpdateWhileInUse", AddNs.Value);
                    UpdateWhileInUseElement.InnerText = item.Value.ToString();

                    PropertiesElement.AppendChild(UpdateWhileInUseElement);
                }
            }

            //comment handling
            if (XmlCommentList is not null)
            {
                // Comments go in after every element. A comment that stood before DisplayName in
                // the input ends up as the last child here.
                foreach (string CommentText in XmlCommentList)
                {
                    // Any Comments
                    XmlComment CommentElement = WriteManifestDoc.CreateComment(CommentText);

                    // Append comments to the PropertiesElement
                    PropertiesElement.AppendChild(CommentElement);
                }
            }

            // The node is returned unattached. Namespace entries added above stay in the caller's
            // NameSpaceDefinitions.
            return PropertiesElement;
        }
        #endregion

        #region Input XML
        /// <summary>
        /// Fills the members from the node's children, one switch case per known name, then checks
        /// the required values. Nothing is thrown: each problem is logged through the RepackageMsix
        /// event log helpers and sets IsBadEntry.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // These prefixes are compared with the lowercased prefix text found in ChildNode.Name,
            // not with namespace URIs. An input that binds the same URI to a different prefix
            // falls into the else branches below and is flagged.
            string desktop6 = Desktop6.DeclareNameSpace.prefix;
            string rescap6 = Rescap6.DeclareNameSpace.prefix;
            string uap = Uap.DeclareNameSpace.prefix;
            string uap10 = Uap10.DeclareNameSpace.prefix;
            string uap13 = Uap13.DeclareNameSpace.prefix;
            string virtualization = Virtualization.DeclareNameSpace.prefix;
            string uap15 = Uap15.DeclareNameSpace.prefix;
            string uap16 = Uap16.DeclareNameSpace.prefix;
            string uap17 = Uap17.DeclareNameSpace.prefix;

            // Properties accepts no attributes, so every attribute present is logged as unknown
            // and marks the entry bad.
            foreach (XmlAttribute Att in node.Attributes)
            {
                try
                {
                    string AttName = GeneralTypes.Statics.Trim_NS(Att.Name);

                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(Att.Name, Att.Value, node.Name);
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }


            // Each child is handled inside its own try, so a failure on one child does not stop
            // the children after it.
            foreach (XmlNode ChildNode in node.ChildNodes)
            {
                try
                {
                    // The case labels are unprefixed names, so matching goes by the name Trim_NS
                    // returns. Where the prefix matters, the case checks it again from
                    // ChildNode.Name.
                    switch (GeneralTypes.Statics.Trim_NS(ChildNode.Name))
                    {
                        // Comment nodes report their name as #comment. Their text is kept, so
                        // CreateNode can write it back.
                        case "#comment":
                            // extract our comment
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(ChildNode.InnerText));
                            break;

                        // Convert_To_Boolean returns null for text it does not recognise, and that
                        // null is what marks a bad value here. If Framework appears twice, the
                        // later one wins.
                        case "Framework":
                            try
                            {
                                string Work = (ChildNode.InnerXml == null) ? ChildNode.InnerText : ChildNode.InnerXml;
                                Framework = GeneralTypes.Statics.Convert_To_Boolean(Work);
                                if (Framework == null)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Framework.ToString());
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // For example, if DisplayName's text fails
                        // Validate_ResourceReference_String, the setter keeps the earlier value,
                        // which is null after Clear. Work.Equals(null) is then false, so the entry
                        // is flagged and the null is logged.
                        case "DisplayName":
                            try
                            {
                                string Work = (ChildNode.InnerXml == null) ? ChildNode.InnerText : ChildNode.InnerXml;
                                DisplayName = Work;
                                // The same assign-then-compare test is used for every validated
                                // string below.
                                if (Work.Equals(DisplayName) != true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, DisplayName);
                                }
                            }
                            catch (Exception e)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        case "PublisherDisplayName":
                            try
                            {
                                // For an element, InnerXml is not null, so this always uses
                                // InnerXml, matching how the value is written back.
                                string Work = (ChildNode.InnerXml == null) ? ChildNode.InnerText : ChildNode.InnerXml;
                                PublisherDisplayName = Work;
                                if (Work.Equals(PublisherDisplayName) != true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, PublisherDisplayName);
                                }
                            }
                            catch (Exception e)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        case "Description":
                            try
                            {
                                // InnerXml is never null for an element, so the InnerText fallback
                                // is not reached.
                                string Work = (ChildNode.InnerXml == null) ? ChildNode.InnerText : ChildNode.InnerXml;
                                Description = Work;
                                if (Work.Equals(Description) != true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Description);
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // A rejected Logo is logged here, and since Logo stays null,
                        // VerifyRequirements reports it again at the end.
                        case "Logo":
                            try
                            {
                                string Work = (ChildNode.InnerXml == null) ? ChildNode.InnerText : ChildNode.InnerXml;
                                Logo = Work;
                                if (Work.Equals(Logo) != true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Logo);
                                }
                            }
                            catch (Exception e)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // An element's Value is null, so this case reads InnerText. That is the
                        // entity-decoded text, unlike DisplayName, which keeps InnerXml.
                        case "ResourcePackage":
                            try
                            {
                                string Work = (ChildNode.Value == null) ? ChildNode.InnerText : ChildNode.Value;
                                ResourcePackage = GeneralTypes.Statics.Convert_To_Boolean(Work);
                                if (ResourcePackage == null)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, ResourcePackage.ToString());
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // The prefix is not checked here, so a SupportedUsers child under any
                        // prefix fills Uap_SupportedUsers.
                        case "SupportedUsers":
                            try
                            {
                                string Work = (ChildNode.Value == null) ? ChildNode.InnerText : ChildNode.Value;
                                Uap_SupportedUsers = Work;
                                if (Work.Equals(Uap_SupportedUsers) != true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Uap_SupportedUsers);
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // The prefix is not checked here either. The value is parsed as a boolean,
                        // and unrecognised text is flagged.
                        case "ModificationPackage":
                            try
                            {
                                string Work = (ChildNode.InnerXml == null) ? ChildNode.InnerText : ChildNode.InnerXml;
                                ResCap6_ModificationPackage = GeneralTypes.Statics.Convert_To_Boolean(Work);
                                if (ResCap6_ModificationPackage == null)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, ResCap6_ModificationPackage.ToString());
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // Two elements share this local name. Splitting on a colon gives exactly
                        // two parts only for a prefixed name, so an unprefixed
                        // FileSystemWriteVirtualization falls to the final else and is flagged.
                        case "FileSystemWriteVirtualization":
                            try
                            {
                                string[] Element = ChildNode.Name.Split(':');
                                if (Element.Count() == 2)
                                {
                                    // With the desktop6 prefix, the element's InnerXml is kept as
                                    // a validated string.
                                    if (Element[0].ToLower().Equals(desktop6))
                                    {
                                        string Work = (ChildNode.InnerXml == null) ? ChildNode.InnerText : ChildNode.InnerXml;
                                        Desktop6_FileSystemWriteVirtualization = Work;
                                        if (Work.Equals(Desktop6_FileSystemWriteVirtualization) != true)
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                        }
                                    }
                                    else if (Element[0].ToLower().Equals(virtualization))
                                    {
                                        // With the virtualization prefix, the nested class parses
                                        // the node itself. Its result is kept only if it reports
                                        // no problem; otherwise the member keeps its earlier
                                        // value.
                                        IPackage.Virtualization.FileSystemWriteVirtualization VirtualFS = new IPackage.Virtualization.FileSystemWriteVirtualization(ChildNode);
                                        if (VirtualFS.IsBadEntry)
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, ChildNode.InnerText);
                                        }
                                        else
                                        {
                                            Virtualization_FileSystemWriteVirtualization = VirtualFS;
                                        }
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // Same two-way prefix split as FileSystemWriteVirtualization. Here the
                        // desktop6 form reads InnerText rather than InnerXml.
                        case "RegistryWriteVirtualization":
                            try
                            {
                                string[] Element = ChildNode.Name.Split(':');
                                if (Element.Count() == 2)
                                {
                                    if (Element[0].ToLower().Equals(desktop6))
                                    {
                                        string Work = (ChildNode.Value == null) ? ChildNode.InnerText : ChildNode.Value;
                                        Desktop6_RegistryWriteVirtualization = Work;
                                        if (Work.Equals(Desktop6_RegistryWriteVirtualization) != true)
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_RegistryWriteVirtualization);
                                        }
                                    }
                                    else if (Element[0].ToLower().Equals(virtualization))
                                    {
                                        // The object replaces any value set earlier by a
                                        // RegistryWriteVirtualization or RegistryVirtualization
                                        // child, so the last one read wins.
                                        IPackage.Virtualization.RegistryWriteVirtualization VirtualReg = new IPackage.Virtualization.RegistryWriteVirtualization(ChildNode);
                                        if (VirtualReg.IsBadEntry)
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, ChildNode.InnerText);
                                        }
                                        else
                                        {
                                            Virtualization_RegistryWriteVirtualization = VirtualReg;
                                        }
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // Only the virtualization prefix is accepted for this name. The node is
                        // parsed by the RegistryWriteVirtualization class and stored in the same
                        // member, so on output it is written by that class's CreateNode.
                        case "RegistryVirtualization":
                            try
                            {
                                string[] Element = ChildNode.Name.Split(':');
                                if (Element.Count() == 2)
                                {
                                    if (Element[0].ToLower().Equals(virtualization))
                                    {
                                        IPackage.Virtualization.RegistryWriteVirtualization VirtualReg = new IPackage.Virtualization.RegistryWriteVirtualization(ChildNode);
                                        if (VirtualReg.IsBadEntry)
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, ChildNode.InnerText);
                                        }
                                        else
                                        {
                                            Virtualization_RegistryWriteVirtualization = VirtualReg;
                                        }
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // Parsed as a boolean from InnerText, with no prefix check.
                        case "AllowExecution":
                            try
                            {
                                string Work = (ChildNode.Value == null) ? ChildNode.InnerText : ChildNode.Value;
                                Uap6_AllowExecution = GeneralTypes.Statics.Convert_To_Boolean(Work);
                                if (Uap6_AllowExecution == null)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Uap6_AllowExecution.ToString());
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // Parsed as a boolean from InnerXml. Unrecognised text is flagged, and the
                        // member stays null.
                        case "AllowExternalContent":
                            try
                            {
                                string Work = (ChildNode.InnerXml == null) ? ChildNode.InnerText : ChildNode.InnerXml;
                                Uap10_AllowExternalContent = GeneralTypes.Statics.Convert_To_Boolean(Work);
                                if (Uap10_AllowExternalContent == null)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Uap10_AllowExternalContent.ToString());
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // Builds a new list and assigns it only after every child has been read.
                        // An exception partway through leaves the earlier list in place, and a
                        // second PackageIntegrity replaces the first instead of adding to it.
                        case "PackageIntegrity":
                            try
                            {
                                XmlNodeList ContentNodeList = ChildNode.ChildNodes;
                                List<IPackage.Uap10.Content> ContentNodeData = new List<IPackage.Uap10.Content> { };

                                foreach (XmlNode node_Content in ContentNodeList)
                                {
                                    // Any child of PackageIntegrity whose trimmed name is not
                                    // Content is logged as an unknown element.
                                    if (GeneralTypes.Statics.Trim_NS(node_Content.Name).Equals("Content"))
                                    {
                                        // reset the data
                                        IPackage.Uap10.Content NodeData = new IPackage.Uap10.Content() { };

                                        // Only an attribute named exactly Enforcement is read,
                                        // with no prefix trimming. Other attributes are ignored
                                        // without a flag, and a Content element without
                                        // Enforcement is still added.
                                        foreach (XmlAttribute Att in node_Content.Attributes)
                                        {
                                            if (Att.Name.Equals("Enforcement"))
                                            {
                                                NodeData.Enforcement = Att.Value;
                                                // The same assign-then-compare test as the validated
                                                // strings. It flags a value that the Content object
                                                // did not store as given.
                                                if (Att.Value.Equals(NodeData.Enforcement) != true)
                                                {
                                                    IsBadEntry = true;
                                                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(Att.Name, Att.Value, node_Content.Name);
                                                }
                                            }
                                        }


                                        ContentNodeData.Add(NodeData);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node_Content.Name, ChildNode.Name);
                                    }
                                }

                                Uap10_PackageIntegrity = ContentNodeData;
                            }
                            catch (Exception e)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // Only the uap13 prefix is accepted. The AutoUpdate class parses the node,
                        // and its result is kept only when it reports no problem.
                        case "AutoUpdate":
                            try
                            {
                                string[] Element = ChildNode.Name.Split(':');
                                if (Element.Count() == 2)
                                {
                                    if (Element[0].ToLower().Equals(uap13))
                                    {
                                        IPackage.Uap13.AutoUpdate AU = new IPackage.Uap13.AutoUpdate(ChildNode);
                                        if (AU.IsBadEntry)
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, ChildNode.InnerText);
                                        }
                                        else
                                        {
                                            Uap13_AutoUpdate = AU;
                                        }
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // Each accepted DependencyTarget is appended, so several of them
                        // accumulate in input order.
                        case "DependencyTarget":
                            try
                            {
                                string[] Element = ChildNode.Name.Split(':');
                                if (Element.Count() == 2)
                                {
                                    if (Element[0].ToLower().Equals(uap15))
                                    {
                                        string Work = (ChildNode.Value == null) ? ChildNode.InnerText : ChildNode.Value;

                                        IPackage.Uap15.DependencyTarget DT = new IPackage.Uap15.DependencyTarget() { };
                                        // GetValueOrDefault turns unrecognised text into false
                                        // without setting IsBadEntry. For example, a value the
                                        // converter cannot read is stored and later written as
                                        // false.
                                        DT.Value = GeneralTypes.Statics.Convert_To_Boolean(Work).GetValueOrDefault();

                                        Uap15_DependencyTargetList.Add(DT);
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;

                        // The text is taken once before the prefix test. The uap16 and uap17 forms
                        // then go to separate lists, each appended in input order.
                        case "UpdateWhileInUse":
                            try
                            {
                                string[] Element = ChildNode.Name.Split(':');
                                if (Element.Count() == 2)
                                {
                                    string Work = (ChildNode.Value == null) ? ChildNode.InnerText : ChildNode.Value;
                                    if (Element[0].ToLower().Equals(uap16))
                                    {
                                        IPackage.Uap16.UpdateWhileInUse UpdateWhileInUse = new IPackage.Uap16.UpdateWhileInUse() { };
                                        // A value that fails Validate_UpdateWhileInUse_String is
                                        // dropped without setting IsBadEntry or logging.
                                        if (GeneralTypes.Statics.Validate_UpdateWhileInUse_String(Work))
                                        {
                                            UpdateWhileInUse.Value = Work;
                                            Uap16_UpdateWhileInUseList.Add(UpdateWhileInUse);
                                        }
                                    }
                                    else if (Element[0].ToLower().Equals(uap17))
                                    {
                                        IPackage.Uap17.UpdateWhileInUse UpdateWhileInUse = new IPackage.Uap17.UpdateWhileInUse() { };
                                        if (GeneralTypes.Statics.Validate_UpdateWhileInUse_String(Work))
                                        {
                                            UpdateWhileInUse.Value = Work;
                                            Uap17_UpdateWhileInUseList.Add(UpdateWhileInUse);
                                        }
                                    }
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                    }
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, ChildNode.Name, Desktop6_FileSystemWriteVirtualization);
                                }
                            }
                            catch (Exception e)
                            {
                                RepackageMsix.DumpManifestEventToEventLog_Exception(e, ChildNode.Name);
                            }
                            break;


                        // Any name without a case, after Trim_NS, is logged as an unknown element
                        // of this node.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(ChildNode.Name, node.Name);
                            break;
                    }

                }
                catch (Exception e)
                {
                    // Catches exceptions thrown outside the inner try blocks, such as from Trim_NS
                    // or FormatComment, flags the entry, and moves on to the next child.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }



            // Runs after every child has been read, so the required values may appear in any
            // order.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Checks only for null. Because the setters drop invalid values, a required element that
        /// is present but rejected also counts as missing here.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (DisplayName == null) { return false; };
            if (Logo == null) { return false; };
            if (PublisherDisplayName == null) { return false; };

            return true;
        }
        #endregion
    }
}
