/*
 * Holds one application Extension element of a package manifest in memory: it parses the element
 * from XML, checks it, deep-copies it, answers lookups about it and writes it back out. The
 * constructor clears the object and, when given a node, hands it to ReadInXmlNodeData. That method
 * lets the base class read its part, takes the Category attribute through a validating setter, and
 * sorts each recognised child element into a typed list; FileTypeAssociation, Protocol and
 * AppService are split by their uap or uap3 prefix. A rejected value, a bad child or a thrown
 * exception sets IsBadEntry and is logged rather than stopping the parse, and a missing Category
 * is reported last. CreateNode reverses this: it registers the uap3 and uap10 prefixes in the
 * shared namespace table and appends one child per list entry in a fixed list order, while the
 * query methods scan the lists and stop at the first entry that answers yes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
    using IPackage = global::RepackageMsix.IPackage;
    /// <summary>
    /// Every child list starts as an empty, non-null list and is emptied again by Clear; the list
    /// properties still have public setters, which is why CreateNode tests each list for null
    /// before walking it.
    /// </summary>
    public class ApplicationExtension : ExtensionBase
    {
        /// <summary>
        /// Backing store for Category; inside this class it is written only through the property
        /// setter, so it holds either null or a value that passed validation.
        /// </summary>
        private string _Category;
        /// <summary>
        /// The Uap and Uap3 lists come in pairs for the three element kinds that may appear under
        /// either prefix; the list an entry lands in decides which type writes it back out.
        /// </summary>
        public List<FileTypeAssociation> Uap_FileTypeAssociationList { get; set; } = new List<FileTypeAssociation>();
        public List<IPackage.Uap3.FileTypeAssociation> Uap3_FileTypeAssociationList { get; set; } = new List<IPackage.Uap3.FileTypeAssociation>();
        public List<Protocol> Uap_ProtocolList { get; set; } = new List<Protocol>();
        public List<IPackage.Uap3.Protocol> Uap3_ProtocolList { get; set; } = new List<IPackage.Uap3.Protocol>();
        public string Category
        {
            get
            {
                return _Category;
            }
            set
            {
                // An invalid non-null value is ignored without any error and the previous value
                // stays, so a caller cannot tell from the assignment whether it took;
                // ReadInXmlNodeData detects a rejection by reading the property back. Null always
                // passes, which is how Clear resets it.
                if (value == null || GeneralTypes.Statics.Validate_ApplicationExtensionCategory_Uap_String(value))
                    _Category = value;
            }
        }
        public List<AppService> Uap_AppServiceList { get; set; } = new List<AppService>();
        public List<IPackage.Uap3.AppService> Uap3_AppServiceList { get; set; } = new List<IPackage.Uap3.AppService>();
        public List<AutoPlayContent> Uap_AutoPlayContentList { get; set; } = new List<AutoPlayContent>();
        public List<AutoPlayDevice> Uap_AutoPlayDeviceList { get; set; } = new List<AutoPlayDevice>();
        public List<ShareTarget> Uap_ShareTargetList { get; set; } = new List<ShareTarget>();
        /// <summary>
        /// Open and save pickers share the FilePicker type; keeping them in separate lists is the
        /// only record of which element each came from, and CreateNode passes that element name
        /// back in.
        /// </summary>
        public List<FilePicker> Uap_FileOpenPickerList { get; set; } = new List<FilePicker>();
        public List<FilePicker> Uap_FileSavePickerList { get; set; } = new List<FilePicker>();
        public List<AppointmentsProvider> Uap_AppointmentsProviderList { get; set; } = new List<AppointmentsProvider>();
        public List<WebAccountProvider> Uap_WebAccountProviderList { get; set; } = new List<WebAccountProvider>();
        public List<DialProtocol> Uap_DialProtocolList { get; set; } = new List<DialProtocol>();
        public List<MediaPlayBack> Uap_MediaPlayBackList { get; set; } = new List<MediaPlayBack>();
        public List<VoipCall> Uap_VoipCallList { get; set; } = new List<VoipCall>();
        /// <summary>
        /// Clear runs first so every list and inherited value starts empty before parsing; a null
        /// node yields an empty object, which DeepClone relies on to build its copy.
        /// </summary>
        public ApplicationExtension(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        public override void Clear()
        {
            base.Clear();
            // Category is reset through its setter, which accepts null without calling the
            // validator.
            Category = null;
            Uap_FileTypeAssociationList.Clear();
            Uap3_FileTypeAssociationList.Clear();
            Uap_ProtocolList.Clear();
            Uap3_ProtocolList.Clear();
            Uap_AppServiceList.Clear();
            Uap3_AppServiceList.Clear();
            Uap_AutoPlayContentList.Clear();
            Uap_AutoPlayDeviceList.Clear();
            Uap_ShareTargetList.Clear();
            Uap_FileOpenPickerList.Clear();
            Uap_FileSavePickerList.Clear();
            Uap_AppointmentsProviderList.Clear();
            Uap_WebAccountProviderList.Clear();
            Uap_DialProtocolList.Clear();
            Uap_MediaPlayBackList.Clear();
            Uap_VoipCallList.Clear();
        }
        /// <summary>
        /// Builds an empty instance, copies the inherited values one by one from the result of
        /// Clone, and then fills each list with per-entry DeepClone copies, so the copy and the
        /// original share no list and no child object.
        /// </summary>
        public ApplicationExtension DeepClone()
        {
            ApplicationExtension newObject = new ApplicationExtension(null);
            // Clone comes from the base type and is used here only as a source of inherited
            // values; each value is copied across by hand because the new object was made by the
            // constructor, not by Clone.
            ExtensionBase thisX = Clone();
            newObject.IsBadEntry = thisX.IsBadEntry;
            // A new List is built so that later changes to one object's comment list do not show
            // up in the other; the strings themselves are shared.
            newObject.XmlCommentList = new List<string>(thisX.XmlCommentList);
            newObject.Executable = thisX.Executable;
            newObject.EntryPoint = thisX.EntryPoint;
            newObject.RuntimeType = thisX.RuntimeType;
            newObject.StartPage = thisX.StartPage;
            newObject.ResourceGroup = thisX.ResourceGroup;
            newObject.Uap10_TrustLevel = thisX.Uap10_TrustLevel;
            newObject.Uap10_RuntimeBehavior = thisX.Uap10_RuntimeBehavior;
            newObject.Uap10_HostId = thisX.Uap10_HostId;
            newObject.Uap10_Parameters = thisX.Uap10_Parameters;
            newObject.Uap11_Id = thisX.Uap11_Id;
            newObject.Uap11_Subsystem = thisX.Uap11_Subsystem;
            newObject.Uap11_SupportsMultipleInstances = thisX.Uap11_SupportsMultipleInstances;
            newObject.Uap11_ResourceGroup = thisX.Uap11_ResourceGroup;
            newObject.Uap11_CurrentDirectoryPath = thisX.Uap11_CurrentDirectoryPath;
            newObject.Uap11_Parameters = thisX.Uap11_Parameters;
            newObject.Desktop7_CompatMode = thisX.Desktop7_CompatMode;
            newObject.Desktop7_Scope = thisX.Desktop7_Scope;
            // Category goes back through the setter; a stored value already passed validation, so
            // it is accepted again. The null check keeps Clone from being called on null.
            if (_Category != null)
                newObject.Category = (string)_Category.Clone();
            // Entries are copied in list order, so the copy writes its children in the same order
            // as the original.
            foreach (FileTypeAssociation f in this.Uap_FileTypeAssociationList)
                newObject.Uap_FileTypeAssociationList.Add(f.DeepClone());

            foreach (IPackage.Uap3.FileTypeAssociation f in this.Uap3_FileTypeAssociationList)
                newObject.Uap3_FileTypeAssociationList.Add(f.DeepClone());

            foreach (Protocol p in this.Uap_ProtocolList)
                newObject.Uap_ProtocolList.Add(p.DeepClone());

            foreach (IPackage.Uap3.Protocol p in this.Uap3_ProtocolList)
                newObject.Uap3_ProtocolList.Add(p.DeepClone());

            foreach (AppService a in this.Uap_AppServiceList)
                newObject.Uap_AppServiceList.Add(a.DeepClone());

            foreach (IPackage.Uap3.AppService a in this.Uap3_AppServiceList)
                newObject.Uap3_AppServiceList.Add(a.DeepClone());

            foreach (AutoPlayContent c in this.Uap_AutoPlayContentList)
                newObject.Uap_AutoPlayContentList.Add(c.DeepClone());

            foreach (AutoPlayDevice c in this.Uap_AutoPlayDeviceList)
                newObject.Uap_AutoPlayDeviceList.Add(c.DeepClone());

            foreach (ShareTarget s in this.Uap_ShareTargetList)
                newObject.Uap_ShareTargetList.Add(s.DeepClone());

            foreach (FilePicker f in this.Uap_FileOpenPickerList)
                newObject.Uap_FileOpenPickerList.Add(f.DeepClone());

            foreach (FilePicker f in this.Uap_FileSavePickerList)
                newObject.Uap_FileSavePickerList.Add(f.DeepClone());

            foreach (AppointmentsProvider p in this.Uap_AppointmentsProviderList)
                newObject.Uap_AppointmentsProviderList.Add(p.DeepClone());

            foreach (WebAccountProvider p in this.Uap_WebAccountProviderList)
                newObject.Uap_WebAccountProviderList.Add(p.DeepClone());

            foreach (DialProtocol d in this.Uap_DialProtocolList)
                newObject.Uap_DialProtocolList.Add(d.DeepClone());

            foreach (MediaPlayBack m in this.Uap_MediaPlayBackList)
                newObject.Uap_MediaPlayBackList.Add(m.DeepClone());

            foreach (VoipCall v in this.Uap_VoipCallList)
                newObject.Uap_VoipCallList.Add(v.DeepClone());

            return newObject;
        }
        /// <summary>
        /// Asks each child in each list, in the fixed order of the lists, and returns true at the
        /// first one that reports the CLSID; how a match is judged rests with each child type's own
        /// HasClsidReference. With all lists empty the result is false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (FileTypeAssociation f in this.Uap_FileTypeAssociationList)
                if (f.HasClsidReference(clsid))
                    return true;

            foreach (IPackage.Uap3.FileTypeAssociation f in this.Uap3_FileTypeAssociationList)
                if (f.HasClsidReference(clsid))
                    return true;

            foreach (Protocol p in this.Uap_ProtocolList)
                if (p.HasClsidReference(clsid))
                    return true;

            foreach (IPackage.Uap3.Protocol p in this.Uap3_ProtocolList)
                if (p.HasClsidReference(clsid))
                    return true;

            foreach (AppService a in this.Uap_AppServiceList)
                if (a.HasClsidReference(clsid))
                    return true;

            foreach (IPackage.Uap3.AppService a in this.Uap3_AppServiceList)
                if (a.HasClsidReference(clsid))
                    return true;

            foreach (AutoPlayContent c in this.Uap_AutoPlayContentList)
                if (c.HasClsidReference(clsid))
                    return true;

            foreach (AutoPlayDevice c in this.Uap_AutoPlayDeviceList)
                if (c.HasClsidReference(clsid))
                    return true;

            foreach (ShareTarget s in this.Uap_ShareTargetList)
                if (s.HasClsidReference(clsid))
                    return true;

            foreach (FilePicker f in this.Uap_FileOpenPickerList)
                if (f.HasClsidReference(clsid))
                    return true;

            foreach (FilePicker f in this.Uap_FileSavePickerList)
                if (f.HasClsidReference(clsid))
                    return true;

            foreach (AppointmentsProvider p in this.Uap_AppointmentsProviderList)
                if (p.HasClsidReference(clsid))
                    return true;

            foreach (WebAccountProvider p in this.Uap_WebAccountProviderList)
                if (p.HasClsidReference(clsid))
                    return true;

            foreach (DialProtocol d in this.Uap_DialProtocolList)
                if (d.HasClsidReference(clsid))
                    return true;

            foreach (MediaPlayBack m in this.Uap_MediaPlayBackList)
                if (m.HasClsidReference(clsid))
                    return true;

            foreach (VoipCall v in this.Uap_VoipCallList)
                if (v.HasClsidReference(clsid))
                    return true;

            // Reached only when no list holds a child that reports the CLSID.
            return false;
        }
        /// <summary>
        /// Same scan as HasClsidReference, but each child is asked whether it defines the CLSID
        /// rather than refers to it; the first yes ends the search.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (FileTypeAssociation f in this.Uap_FileTypeAssociationList)
                if (f.HasClsidDefinition(clsid))
                    return true;

            foreach (IPackage.Uap3.FileTypeAssociation f in this.Uap3_FileTypeAssociationList)
                if (f.HasClsidDefinition(clsid))
                    return true;

            foreach (Protocol p in this.Uap_ProtocolList)
                if (p.HasClsidDefinition(clsid))
                    return true;

            foreach (IPackage.Uap3.Protocol p in this.Uap3_ProtocolList)
                if (p.HasClsidDefinition(clsid))
                    return true;

            foreach (AppService a in this.Uap_AppServiceList)
                if (a.HasClsidDefinition(clsid))
                    return true;

            foreach (IPackage.Uap3.AppService a in this.Uap3_AppServiceList)
                if (a.HasClsidDefinition(clsid))
                    return true;

            foreach (AutoPlayContent c in this.Uap_AutoPlayContentList)
                if (c.HasClsidDefinition(clsid))
                    return true;

            foreach (AutoPlayDevice c in this.Uap_AutoPlayDeviceList)
                if (c.HasClsidDefinition(clsid))
                    return true;

            foreach (ShareTarget s in this.Uap_ShareTargetList)
                if (s.HasClsidDefinition(clsid))
                    return true;

            foreach (FilePicker f in this.Uap_FileOpenPickerList)
                if (f.HasClsidDefinition(clsid))
                    return true;

            foreach (FilePicker f in this.Uap_FileSavePickerList)
                if (f.HasClsidDefinition(clsid))
                    return true;

            foreach (AppointmentsProvider p in this.Uap_AppointmentsProviderList)
                if (p.HasClsidDefinition(clsid))
                    return true;

            foreach (WebAccountProvider p in this.Uap_WebAccountProviderList)
                if (p.HasClsidDefinition(clsid))
                    return true;

            foreach (DialProtocol d in this.Uap_DialProtocolList)
                if (d.HasClsidDefinition(clsid))
                    return true;

            foreach (MediaPlayBack m in this.Uap_MediaPlayBackList)
                if (m.HasClsidDefinition(clsid))
                    return true;

            foreach (VoipCall v in this.Uap_VoipCallList)
                if (v.HasClsidDefinition(clsid))
                    return true;

            return false;
        }

        /// <summary>
        /// Builds the Extension element, makes sure the uap3 and uap10 namespaces are known, adds
        /// Category and the inherited attributes, then appends one child per list entry. The prefix
        /// and URI come from the entry that NameSpaceDefinitions holds for this namespace's URI, so
        /// that entry must already be registered; otherwise DefinedNameSpace is null and reading
        /// its Key throws.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace DefinedNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // Creating the element with a prefix and a namespace URI places it in that namespace
            // under the local name Extension.
            XmlNode thisNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, DefinedNameSpace.Key, "Extension", DefinedNameSpace.Value);
            // Registering uap3 and uap10 here changes the caller's NameSpaceDefinitions, so the
            // prefixes stay declared for the rest of the document; the FindByUrl check keeps an
            // entry that already exists, with its prefix, from being added twice.
            if (NameSpaceDefinitions.FindByUrl(IPackage.Uap3.DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList("uap3", IPackage.Uap3.DeclareNameSpace.uri);
                NameSpace nx3 = NameSpaceDefinitions.FindByUrl(IPackage.Uap3.DeclareNameSpace.uri);
            }
            if (NameSpaceDefinitions.FindByUrl(IPackage.Uap10.DeclareNameSpace.uri) == null)
            {
                NameSpaceDefinitions.AddToList("uap10", IPackage.Uap10.DeclareNameSpace.uri);
                NameSpace nx3 = NameSpaceDefinitions.FindByUrl(IPackage.Uap10.DeclareNameSpace.uri);
            }
            if (Category != null)
            {
                // Category is written as a plain attribute with no namespace, and only when it is
                // set; a parsed entry that lacked it was already flagged as bad during reading.
                XmlAttribute NewAttribute = WriteManifestDoc.CreateAttribute("Category");
                NewAttribute.Value = Category;
                thisNode.Attributes.Append(NewAttribute);
            }
            // AddToCreatedNode receives the element and the resolved namespace before any child is
            // appended.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, DefinedNameSpace, thisNode);

            // Children are written grouped by list in this fixed order, not in the order they had
            // in the source manifest. For example, a source element holding Protocol,
            // FileTypeAssociation, Protocol is written back as FileTypeAssociation, Protocol,
            // Protocol.
            if (Uap_FileTypeAssociationList != null)
                foreach (FileTypeAssociation f in Uap_FileTypeAssociationList)
                {
                    // Only the uap FileTypeAssociation is handed this element's resolved
                    // namespace; the other child types receive just the document and the namespace
                    // table.
                    XmlNode exNode = f.CreateNode(WriteManifestDoc, NameSpaceDefinitions, DefinedNameSpace);
                    thisNode.AppendChild(exNode);
                }

            if (Uap3_FileTypeAssociationList != null)
                foreach (IPackage.Uap3.FileTypeAssociation f in Uap3_FileTypeAssociationList)
                {
                    XmlNode exNode = f.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            if (Uap_ProtocolList != null)
                foreach (Protocol p in Uap_ProtocolList)
                {
                    XmlNode exNode = p.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            if (Uap3_ProtocolList != null)
                foreach (IPackage.Uap3.Protocol p in Uap3_ProtocolList)
                {
                    XmlNode exNode = p.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            if (Uap_AppServiceList != null)
                foreach (AppService a in Uap_AppServiceList)
                {
                    XmlNode exNode = a.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            if (Uap3_AppServiceList != null)
                foreach (IPackage.Uap3.AppService a in Uap3_AppServiceList)
                {
                    XmlNode exNode = a.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            if (Uap_AutoPlayContentList != null)
                foreach (AutoPlayContent a in Uap_AutoPlayContentList)
                {
                    XmlNode exNode = a.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            if (Uap_AutoPlayDeviceList != null)
                foreach (AutoPlayDevice a in Uap_AutoPlayDeviceList)
                {
                    XmlNode exNode = a.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            if (Uap_ShareTargetList != null)
                foreach (ShareTarget s in Uap_ShareTargetList)
                {
                    XmlNode exNode = s.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            if (Uap_FileOpenPickerList != null)
                foreach (FilePicker f in Uap_FileOpenPickerList)
                {
                    // One FilePicker type serves both pickers, so the element name is supplied
                    // here from the list the entry sits in.
                    XmlNode exNode = f.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "FileOpenPicker");
                    thisNode.AppendChild(exNode);
                }

            if (Uap_FileSavePickerList != null)
                foreach (FilePicker f in Uap_FileSavePickerList)
                {
                    XmlNode exNode = f.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "FileSavePicker");
                    thisNode.AppendChild(exNode);
                }

            if (Uap_AppointmentsProviderList != null)
                foreach (AppointmentsProvider p in Uap_AppointmentsProviderList)
                {
                    XmlNode exNode = p.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            if (Uap_WebAccountProviderList != null)
                foreach (WebAccountProvider p in Uap_WebAccountProviderList)
                {
                    XmlNode exNode = p.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            if (Uap_DialProtocolList != null)
                foreach (DialProtocol d in Uap_DialProtocolList)
                {
                    XmlNode exNode = d.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            if (Uap_MediaPlayBackList != null)
                foreach (MediaPlayBack m in Uap_MediaPlayBackList)
                {
                    XmlNode exNode = m.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            if (Uap_VoipCallList != null)
                foreach (VoipCall v in Uap_VoipCallList)
                {
                    XmlNode exNode = v.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    thisNode.AppendChild(exNode);
                }

            // The element is created in WriteManifestDoc but not inserted anywhere here; attaching
            // it is left to the caller.
            return thisNode;
        }

        /// <summary>
        /// Looks only at uap file type associations that carry a desktop2 property handler, and
        /// returns true when fta equals the association Name or any listed file type, comparing
        /// after lowering both sides. For example, fta ".PDF" against a listed FileTypeValue ".pdf"
        /// lowers to ".pdf" on both sides and returns true. The uap3 associations are not searched.
        /// </summary>
        public bool HasPropertyHandlerForFta(string fta)
        {
            foreach (FileTypeAssociation ftax in Uap_FileTypeAssociationList)
                if (ftax.Desktop2_DesktopPropertyHandler != null)
                {
                    // fta is lowered on every comparison, so it must not be null once an
                    // association with a handler is reached.
                    if (ftax.Name.ToLower().Equals(fta.ToLower()))
                        return true;
                    // A null SupportedFileTypesList skips the per-type check, leaving only the
                    // Name comparison for that association.
                    if (ftax.SupportedFileTypesList != null)
                        foreach (FileType ft in ftax.SupportedFileTypesList.FileTypes)
                            if (ft.FileTypeValue.ToLower().Equals(fta.ToLower()))
                                return true;
                }
            return false;
        }
        /// <summary>
        /// Same matching as HasPropertyHandlerForFta, over uap associations that carry desktop3
        /// property lists; returns the lists of the first matching association in list order, or
        /// null when none matches.
        /// </summary>
        public IPackage.Desktop3.PropertyLists FindPropertyMetadataListsForFta(string fta)
        {
            foreach (FileTypeAssociation ftax in Uap_FileTypeAssociationList)
                if (ftax.Desktop3_PropertyLists != null)
                {
                    if (ftax.Name.ToLower().Equals(fta.ToLower()))
                        return ftax.Desktop3_PropertyLists;
                    if (ftax.SupportedFileTypesList != null)
                        foreach (FileType ft in ftax.SupportedFileTypesList.FileTypes)
                            if (ft.FileTypeValue.ToLower().Equals(fta.ToLower()))
                                return ftax.Desktop3_PropertyLists;
                }
            return null;
        }
        /// <summary>
        /// Same matching rule, gated on the desktop2 thumbnail handler; only uap associations are
        /// searched.
        /// </summary>
        public bool HasThumbnailHandlerForFta(string fta)
        {
            foreach (FileTypeAssociation ftax in Uap_FileTypeAssociationList)
                if (ftax.Desktop2_ThumbnailHandler != null)
                {
                    if (ftax.Name.ToLower().Equals(fta.ToLower()))
                        return true;
                    if (ftax.SupportedFileTypesList != null)
                        foreach (FileType ft in ftax.SupportedFileTypesList.FileTypes)
                            if (ft.FileTypeValue.ToLower().Equals(fta.ToLower()))
                                return true;
                }
            return false;
        }
        /// <summary>
        /// Same matching rule, gated on the desktop2 preview handler; only uap associations are
        /// searched.
        /// </summary>
        public bool HasPreviewHandlerForFta(string fta)
        {
            foreach (FileTypeAssociation ftax in Uap_FileTypeAssociationList)
                if (ftax.Desktop2_DesktopPreviewHandler != null)
                {
                    if (ftax.Name.ToLower().Equals(fta.ToLower()))
                        return true;
                    if (ftax.SupportedFileTypesList != null)
                        foreach (FileType ft in ftax.SupportedFileTypesList.FileTypes)
                            if (ft.FileTypeValue.ToLower().Equals(fta.ToLower()))
                                return true;
                }
            return false;
        }
        /// <summary>
        /// Unlike the other handler checks, this one also searches the uap3 associations, reaching
        /// their name, file types and icon handler through BaseUAP_FileAssociation.
        /// </summary>
        public bool HasIconHandlerForFta(string fta)
        {
            foreach (FileTypeAssociation ftax in Uap_FileTypeAssociationList)
                if (ftax.Desktop10_IconHandler != null)
                {
                    if (ftax.Name.ToLower().Equals(fta.ToLower()))
                        return true;
                    if (ftax.SupportedFileTypesList != null)
                        foreach (FileType ft in ftax.SupportedFileTypesList.FileTypes)
                            if (ft.FileTypeValue.ToLower().Equals(fta.ToLower()))
                                return true;
                }
            // The uap3 entries are tried only after every uap entry has failed to match.
            foreach (IPackage.Uap3.FileTypeAssociation ftax in Uap3_FileTypeAssociationList)
                if (ftax.BaseUAP_FileAssociation.Desktop10_IconHandler != null)
                {
                    if (ftax.BaseUAP_FileAssociation.Name.ToLower().Equals(fta.ToLower()))
                        return true;
                    if (ftax.BaseUAP_FileAssociation.SupportedFileTypesList != null)
                        foreach (FileType ft in ftax.BaseUAP_FileAssociation.SupportedFileTypesList.FileTypes)
                            if (ft.FileTypeValue.ToLower().Equals(fta.ToLower()))
                                return true;
                }
            return false;
        }
        /// <summary>
        /// Lets the base class read its part first, then reads Category, then dispatches each child
        /// element, and last checks requirements. Each attribute and each child has its own try
        /// block, so one failure marks the extension bad and is logged while the rest are still
        /// read. Attributes and children whose names match no case are passed over without setting
        /// the flag.
        /// </summary>
        public override void ReadInXmlNodeData(XmlNode node)
        {
            // Base reading runs first, so an IsBadEntry it sets stays set; this method only ever
            // sets the flag to true.
            base.ReadInXmlNodeData(node);
            foreach (XmlAttribute att in node.Attributes)
                try
                {
                    // The switch keys on the name after Trim_NS; Category is the only attribute
                    // read at this level.
                    switch (GeneralTypes.Statics.Trim_NS(att.Name))
                    {
                        case "Category":
                            // The setter drops a value that fails validation, so reading the
                            // property back shows whether it was accepted. For example, on a
                            // freshly cleared object an unaccepted value leaves Category null, the
                            // comparison fails and the entry is marked bad; VerifyRequirements
                            // then reports the same null Category a second time.
                            Category = att.Value;
                            if (!att.Value.Equals(Category))
                                IsBadEntry = true;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged against this element's name, and reading moves on to
                    // the next attribute.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            // ChildNodes also yields comment and text nodes; their names match no case, so they
            // pass through without effect.
            foreach (XmlNode xn in node.ChildNodes)
                try
                {
                    // NameSpaces holds the declared uap and uap3 prefixes in that order: index 0
                    // routes to the uap types and index 1 to the uap3 types. The prefix taken from
                    // the document is lowered before the comparison; the declared prefixes are
                    // used as they are.
                    string[] SplitName, NameSpaces = { DeclareNameSpace.prefix, IPackage.Uap3.DeclareNameSpace.prefix };
                    switch (GeneralTypes.Statics.Trim_NS(xn.Name))
                    {
                        // FileTypeAssociations are special, since they can be part of uap or uap3 namespace.
                        case "FileTypeAssociation":
                            // Check which namespace it's in.
                            SplitName = xn.Name.Split(':');
                            // A name with one colon splits into prefix and local name. For
                            // example, "uap3:FileTypeAssociation" gives ["uap3",
                            // "FileTypeAssociation"] and goes to the uap3 list when the declared
                            // uap3 prefix is "uap3"; a name with no prefix gives one part and is
                            // read as the uap type.
                            if (SplitName.Count() == 2)
                            {
                                if (SplitName[0].ToLower().Equals(NameSpaces[0]))
                                {
                                    FileTypeAssociation NewFileTypeAssociation = new FileTypeAssociation(xn);
                                    if (NewFileTypeAssociation.IsBadEntry)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                        // break leaves only the switch, not the foreach, so the
                                        // bad child stays out of the list and parsing continues
                                        // with the next child.
                                        break;
                                    }
                                    Uap_FileTypeAssociationList.Add(NewFileTypeAssociation);
                                }
                                else if (SplitName[0].ToLower().Equals(NameSpaces[1]))
                                {
                                    IPackage.Uap3.FileTypeAssociation NewFileTypeAssociation = new IPackage.Uap3.FileTypeAssociation(xn);
                                    // The uap3 type reports a bad entry the same way, and a bad
                                    // one is likewise logged and left out.
                                    if (NewFileTypeAssociation.IsBadEntry)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                        break;
                                    }
                                    Uap3_FileTypeAssociationList.Add(NewFileTypeAssociation);
                                }
                                else
                                {
                                    // A prefix that matches neither declared prefix is logged as
                                    // an unknown element and the child is dropped without being
                                    // parsed.
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xn.Name);
                                }
                            }
                            else
                            {
                                // With no prefix the element is taken as the uap type.
                                FileTypeAssociation NewFileTypeAssociation = new FileTypeAssociation(xn);
                                if (NewFileTypeAssociation.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                    break;
                                }
                                Uap_FileTypeAssociationList.Add(NewFileTypeAssociation);
                            }
                            break;

                        // Protocols and uap3 Protocols are special, since they can be part of uap or uap3 namespace.
                        case "Protocol":
                            // Check which namespace it's in.
                            SplitName = xn.Name.Split(':');
                            // Protocol is routed by prefix exactly as FileTypeAssociation is
                            // above.
                            if (SplitName.Count() == 2)
                            {
                                if (SplitName[0].ToLower().Equals(NameSpaces[0]))
                                {
                                    Protocol NewProtocol = new Protocol(xn);
                                    if (NewProtocol.IsBadEntry)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                        break;
                                    }
                                    Uap_ProtocolList.Add(NewProtocol);
                                }
                                else if (SplitName[0].ToLower().Equals(NameSpaces[1]))
                                {
                                    IPackage.Uap3.Protocol NewProtocol = new IPackage.Uap3.Protocol(xn);
                                    if (NewProtocol.IsBadEntry)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                        break;
                                    }
                                    Uap3_ProtocolList.Add(NewProtocol);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xn.Name);
                                }
                            }
                            else
                            {
                                Protocol NewProtocol = new Protocol(xn);
                                if (NewProtocol.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                    break;
                                }
                                Uap_ProtocolList.Add(NewProtocol);
                            }
                            break;

                        // AppService and uap3 AppService are special, since they can be part of uap or uap3 namespace.
                        case "AppService":
                            // Check which namespace it's in.
                            SplitName = xn.Name.Split(':');
                            // AppService is routed by prefix exactly as FileTypeAssociation is
                            // above.
                            if (SplitName.Count() == 2)
                            {
                                if (SplitName[0].ToLower().Equals(NameSpaces[0]))
                                {
                                    AppService NewAppService = new AppService(xn);
                                    if (NewAppService.IsBadEntry)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                        break;
                                    }
                                    Uap_AppServiceList.Add(NewAppService);
                                }
                                else if (SplitName[0].ToLower().Equals(NameSpaces[1]))
                                {
                                    IPackage.Uap3.AppService NewAppService = new IPackage.Uap3.AppService(xn);
                                    if (NewAppService.IsBadEntry)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                        break;
                                    }
                                    Uap3_AppServiceList.Add(NewAppService);
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xn.Name);
                                }
                            }
                            else
                            {
                                AppService NewAppService = new AppService(xn);
                                if (NewAppService.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                    break;
                                }
                                Uap_AppServiceList.Add(NewAppService);
                            }
                            break;


                        // The remaining kinds exist under one namespace only, so each is parsed
                        // without looking at its prefix; a child that reports IsBadEntry is logged
                        // with its inner XML and left out of its list.
                        case "AutoPlayContent":
                            AutoPlayContent NewAutoPlayContent = new AutoPlayContent(xn);
                            if (NewAutoPlayContent.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                break;
                            }
                            Uap_AutoPlayContentList.Add(NewAutoPlayContent);
                            break;

                        case "AutoPlayDevice":
                            AutoPlayDevice NewAutoPlayDevice = new AutoPlayDevice(xn);
                            if (NewAutoPlayDevice.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                break;
                            }
                            Uap_AutoPlayDeviceList.Add(NewAutoPlayDevice);
                            break;

                        case "ShareTarget":
                            ShareTarget NewShareTarget = new ShareTarget(xn);
                            if (NewShareTarget.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                break;
                            }
                            Uap_ShareTargetList.Add(NewShareTarget);
                            break;

                        // FilePickers are special, since there's two of them.
                        case "FileOpenPicker":
                            // Both picker elements are parsed by FilePicker; the list that
                            // receives the entry is the only thing that keeps them apart.
                            FilePicker NewFileOpenPicker = new FilePicker(xn);
                            if (NewFileOpenPicker.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                break;
                            }
                            Uap_FileOpenPickerList.Add(NewFileOpenPicker);
                            break;

                        // FilePickers are special, since there's two of them.
                        case "FileSavePicker":
                            FilePicker NewFileSavePicker = new FilePicker(xn);
                            if (NewFileSavePicker.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                break;
                            }
                            Uap_FileSavePickerList.Add(NewFileSavePicker);
                            break;

                        case "AppointmentsProvider":
                            AppointmentsProvider NewAppointmentsProvider = new AppointmentsProvider(xn);
                            if (NewAppointmentsProvider.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                break;
                            }
                            Uap_AppointmentsProviderList.Add(NewAppointmentsProvider);
                            break;

                        case "WebAccountProvider":
                            WebAccountProvider NewWebAccountProvider = new WebAccountProvider(xn);
                            if (NewWebAccountProvider.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                break;
                            }
                            Uap_WebAccountProviderList.Add(NewWebAccountProvider);
                            break;

                        case "DialProtocol":
                            DialProtocol NewDialProtocol = new DialProtocol(xn);
                            if (NewDialProtocol.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                break;
                            }
                            Uap_DialProtocolList.Add(NewDialProtocol);
                            break;

                        case "MediaPlayBack":
                            MediaPlayBack NewMediaPlayBack = new MediaPlayBack(xn);
                            if (NewMediaPlayBack.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                break;
                            }
                            Uap_MediaPlayBackList.Add(NewMediaPlayBack);
                            break;

                        case "VoipCall":
                            VoipCall NewVoipCall = new VoipCall(xn);
                            if (NewVoipCall.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xn.Name, xn.InnerXml);
                                break;
                            }
                            Uap_VoipCallList.Add(NewVoipCall);
                            break;

                    }
                }
                catch (Exception ex)
                {
                    // As with attributes, the exception is logged against the parent element's
                    // name rather than the child that threw, and the loop continues.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            // Runs after every child, so the check sees the fully read state; a failed check marks
            // the entry bad but keeps everything that was read.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                // node.InnerText goes to the log as context for the missing requirement.
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Category is the only requirement checked; no child list has to be non-empty for the
        /// entry to pass.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Category == null)
                return false;
            return true;
        }
    }
}
