/*
 * Holds one Extension element of this namespace from an application manifest and moves it both
 * ways between XML and objects. The constructor clears all state, and when given a node
 * ReadInXmlNodeData reads the Category attribute and routes each known child element into a typed
 * list by its element name and prefix. Any invalid input sets IsBadEntry and writes a log event
 * instead of throwing. CreateNode writes the same data back as an Extension element, and DeepClone
 * copies base fields and every list item so the copy shares no list with the source. The clsid
 * queries ask each stored item in turn; the four handler searches look only at the file type
 * association lists, and all of them return at the first hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap;
using System.Xml;

namespace RepackageMsix.IPackage.Uap3
{
    /// <summary>
    /// Derives from ExtensionBase, which supplies the shared fields that DeepClone copies one by
    /// one and whose AddToCreatedNode is called from CreateNode. This class adds Category and the
    /// child lists. Paired lists hold the same element kind parsed by two classes: the Uap_ list
    /// holds the class from the Uap namespace and the Uap3_ list the class from this namespace.
    /// When reading, the prefix written on the element alone decides which list receives it.
    /// </summary>
    public class ApplicationExtension: ExtensionBase
    {
        /// <summary>
        /// Backing store for Category. In this class it is written only through the property setter
        /// and read directly only in DeepClone, so any value it holds is either null or one the
        /// validator accepted.
        /// </summary>
        string _Category; //Optional string
        /// <summary>
        /// Null is always accepted, and Clear relies on that. Any other value is stored only when
        /// Validate_ApplicationExtensionCategory_Uap3_String returns true; otherwise the assignment
        /// is silently ignored and the previous value stays. ReadInXmlNodeData spots a rejection by
        /// comparing the attribute text with this property right after assigning it, and
        /// VerifyRequirements fails as well when no valid value was ever stored.
        /// </summary>
        public string Category { get => _Category; set {if((value == null) || (GeneralTypes.Statics.Validate_ApplicationExtensionCategory_Uap3_String(value))){_Category = value;} } }

        // UAP2 & UAP3
        public List<Uap.FileTypeAssociation>       Uap_FileTypeAssociationList { get; set; } = new List<Uap.FileTypeAssociation >();         //old [Uap3]
        /// <summary>
        /// Receives FileTypeAssociation children that carry this namespace's declared prefix or no
        /// prefix at all; uap-prefixed ones go to the list above. Each item wraps a
        /// Uap.FileTypeAssociation in BaseUAP_FileAssociation, and the handler searches read the
        /// handler fields, Name and file types through that wrapped object.
        /// </summary>
        public List<FileTypeAssociation>           Uap3_FileTypeAssociationList { get; set; } = new List<FileTypeAssociation> ();             //new [Uap2, Uap3]

        // UAP1 & UAP3
        public List<Uap.Protocol>                  Uap_ProtocolList { get; set; } = new List<Uap.Protocol> ();                               //old [Uap3]
        /// <summary>
        /// Receives Protocol children with this namespace's prefix or none; those with the Uap
        /// prefix go to Uap_ProtocolList instead. Both lists are written back, Uap_ items first, in
        /// CreateNode.
        /// </summary>
        public List<Protocol>                      Uap3_ProtocolList { get; set; } = new List<Protocol> ();                                  //new [Uap1, Uap3]

        // UAP1 & UAP3
        public List<Uap.AppService>                Uap_AppServiceList { get; set; } = new List<Uap.AppService> ();                           //old [Uap3]
        /// <summary>
        /// Receives AppService children with this namespace's prefix or none, while Uap-prefixed
        /// ones land in Uap_AppServiceList. Routing follows the same two-part name test used for
        /// FileTypeAssociation.
        /// </summary>
        public List<AppService>                    Uap3_AppServiceList { get; set; } = new List<AppService> ();                              //new [Uap1, Uap3]

        // UAP & UAP5 & UAP8
        public List<AppExecutionAlias>             Uap3_AppExecutionAliasList { get; set; } = new List<AppExecutionAlias>();                 //old [V.10.0.16299.0 and higher: Uap4; V. 10.0.17763.0 Uap5; V. 10.0.18362.0 and higher: Uap8]
        /// <summary>
        /// Each of the three alias lists is capped at 100 entries while reading, and the cap counts
        /// each list on its own, so up to 300 aliases can be held in total.
        /// Uap3_AppExecutionAliasList takes unprefixed and this-namespace-prefixed aliases, this
        /// list takes Uap5-prefixed ones.
        /// </summary>
        public List<Uap5.AppExecutionAlias>        Uap5_AppExecutionAliasList { get; set; } = new List<Uap5.AppExecutionAlias>();              //old [V. 10.0.17763.0 Uap5; V. 10.0.18362.0 and higher: Uap8]
        /// <summary>
        /// Uap8-prefixed AppExecutionAlias elements are parsed into Uap8.ExecutionAlias, a
        /// differently named class from the other two alias lists, but are still written back by
        /// their own CreateNode.
        /// </summary>
        public List<Uap8.ExecutionAlias>           Uap8_AppExecutionAliasList { get; set; } = new List<Uap8.ExecutionAlias>();                 //new [V. 10.0.18362.0 and higher: Uap8]

        // UAP3
        public List<AppExtensionHost>              Uap3_AppExtensionHostList { get; set; } = new List<AppExtensionHost> ();                  //new [Uap2, Uap3]
        /// <summary>
        /// AppExtension, AppExtensionHost and AppUriHandler elements have only this namespace's
        /// class, so they are accepted only unprefixed or with this namespace's prefix; any other
        /// prefix flags the whole entry as bad.
        /// </summary>
        public List<AppExtension>                  Uap3_AppExtensionList { get; set; } = new List<AppExtension> ();                          //old [Uap3]
        public List<AppUriHandler>                 Uap3_AppUriHandlerList { get; set; } = new List<AppUriHandler>();                         //old [Uap3]

        /// <summary>
        /// The three provider lists share the UserDataProvider class. The element name
        /// (AppointmentDataProvider, EmailDataProvider or ContactDataProvider) is not kept in the
        /// item but by which list holds it, and CreateNode passes that name back when writing, so
        /// moving an item between these lists changes the element it is written as.
        /// </summary>
        public List<UserDataProvider>              Uap3_AppointmentDataProviderList { get; set; } = new List<UserDataProvider>();            //old [V. 10.0.19041.0 and higher: Uap3]
        public List<UserDataProvider>              Uap3_EmailDataProviderList { get; set; } = new List<UserDataProvider>();                  //old [V. 10.0.19041.0 and higher: Uap3]
        public List<UserDataProvider>              Uap3_ContactDataProviderList { get; set; } = new List<UserDataProvider>();                //old [V. 10.0.19041.0 and higher: Uap3]


        //------------------------ Public Methods ----------

        public ApplicationExtension(XmlNode node)
        {
            // Clear runs first so every list is empty and Category null even when node is null.
            // DeepClone uses the null form to get a blank object it can fill.
            Clear();
            // A null node yields an empty object without touching IsBadEntry or the log, since no
            // reading and no requirement check happen.
            if (node != null)
            {
                // Reading only appends to the lists and sets Category, so it relies on the Clear
                // above having emptied them first.
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Resets base state and then every list of this class, leaving a blank Extension. Lists
        /// are emptied in place rather than replaced, so a caller holding a reference to one of
        /// them sees it emptied too.
        /// </summary>
        public override void Clear()
        {
            // Base fields are reset first so nothing from a previous read survives in the shared
            // attributes either.
            base.Clear();

            // Goes through the setter, which always takes null, so this reliably clears Category
            // regardless of the validator.
            Category = null;

            // Old-style and new-style lists of the same kind are cleared together; the order among
            // these calls carries no dependency.
            Uap_FileTypeAssociationList.Clear();
            Uap3_FileTypeAssociationList.Clear();

            Uap_ProtocolList.Clear();
            Uap3_ProtocolList.Clear();

            Uap_AppServiceList.Clear();
            Uap3_AppServiceList.Clear();

            Uap3_AppExecutionAliasList.Clear();
            Uap5_AppExecutionAliasList.Clear();
            Uap8_AppExecutionAliasList.Clear();

            Uap3_AppExtensionHostList.Clear();
            Uap3_AppExtensionList.Clear();
            Uap3_AppUriHandlerList.Clear();

            Uap3_AppointmentDataProviderList.Clear();
            Uap3_EmailDataProviderList.Clear();
            Uap3_ContactDataProviderList.Clear();
        }

        /// <summary>
        /// Take This ApplicationExtension Puiblic Class and return an all cloned memory based equavalent
        /// That is not shared in any way with this object
        /// </summary>
        public ApplicationExtension DeepClone()
        {
            // Starts from an empty object built with a null node, so all its lists exist and are
            // empty before items are added. Base state comes from Clone() and only the fields
            // assigned below are carried over; a field later added to ExtensionBase stays at its
            // Clear value in the copy until it is also copied here.
            ApplicationExtension newApplExt = new ApplicationExtension(null);

            // The object returned by Clone() is only read from to fill the new object and is then
            // dropped.
            ExtensionBase cloneBaseDetails = Clone();                   //BaseExt DeepClone is mostly existsing method - IDendity interface
            newApplExt.IsBadEntry = cloneBaseDetails.IsBadEntry;
            // A new list is built from the cloned comment strings so the copy never shares the
            // list instance with cloneBaseDetails or with this object.
            newApplExt.XmlCommentList = new List<string>( cloneBaseDetails.XmlCommentList);

            // Executable and EntryPoint are copied as they are, null included, with no validation
            // step on the way.
            newApplExt.Executable = cloneBaseDetails.Executable;              //Ntoe this also is NULL (forced) for UPA
            newApplExt.EntryPoint = cloneBaseDetails.EntryPoint;              //Ntoe this also is NULL (forced) for UPA

            newApplExt.RuntimeType = cloneBaseDetails.RuntimeType;
            newApplExt.StartPage = cloneBaseDetails.StartPage;
            newApplExt.ResourceGroup = cloneBaseDetails.ResourceGroup;

            // The Uap10_ fields are plain assignments from the base clone; none of them passes
            // through this class's validation.
            newApplExt.Uap10_TrustLevel = cloneBaseDetails.Uap10_TrustLevel;
            newApplExt.Uap10_RuntimeBehavior = cloneBaseDetails.Uap10_RuntimeBehavior;
            newApplExt.Uap10_HostId = cloneBaseDetails.Uap10_HostId;
            newApplExt.Uap10_Parameters = cloneBaseDetails.Uap10_Parameters;

            // The Uap11_ fields are copied the same way; together with the Desktop7_ pair below
            // they complete the base state carried into the copy.
            newApplExt.Uap11_Id = cloneBaseDetails.Uap11_Id;
            newApplExt.Uap11_Subsystem = cloneBaseDetails.Uap11_Subsystem;
            newApplExt.Uap11_SupportsMultipleInstances = cloneBaseDetails.Uap11_SupportsMultipleInstances;
            newApplExt.Uap11_ResourceGroup = cloneBaseDetails.Uap11_ResourceGroup;
            newApplExt.Uap11_CurrentDirectoryPath = cloneBaseDetails.Uap11_CurrentDirectoryPath;
            newApplExt.Uap11_Parameters = cloneBaseDetails.Uap11_Parameters;

            newApplExt.Desktop7_CompatMode = cloneBaseDetails.Desktop7_CompatMode;
            newApplExt.Desktop7_Scope = cloneBaseDetails.Desktop7_Scope;

            // Assigned through the setter, so the validator runs again on the copied text. When
            // this object's Category is null the copy keeps the null set by the constructor's
            // Clear.
            if (_Category != null) { newApplExt.Category = (string)_Category.Clone(); }


            // Every item in every list is replaced by its own DeepClone, in source order. The copy
            // therefore holds new lists and new items, and keeps the order that CreateNode will
            // use when writing children.
            foreach (Uap.FileTypeAssociation element in Uap_FileTypeAssociationList) { newApplExt.Uap_FileTypeAssociationList.Add(element.DeepClone()); }
            foreach (FileTypeAssociation element in Uap3_FileTypeAssociationList) { newApplExt.Uap3_FileTypeAssociationList.Add(element.DeepClone()); }

            foreach (Uap.Protocol element in Uap_ProtocolList) { newApplExt.Uap_ProtocolList.Add(element.DeepClone()); }
            foreach (Protocol element in Uap3_ProtocolList) { newApplExt.Uap3_ProtocolList.Add(element.DeepClone()); }

            foreach (Uap.AppService element in Uap_AppServiceList) { newApplExt.Uap_AppServiceList.Add(element.DeepClone()); }
            foreach (AppService element in Uap3_AppServiceList) { newApplExt.Uap3_AppServiceList.Add(element.DeepClone()); }

            foreach (AppExecutionAlias element in Uap3_AppExecutionAliasList) { newApplExt.Uap3_AppExecutionAliasList.Add(element.DeepClone()); }
            foreach (Uap5.AppExecutionAlias element in Uap5_AppExecutionAliasList) { newApplExt.Uap5_AppExecutionAliasList.Add(element.DeepClone()); }
            foreach (Uap8.ExecutionAlias element in Uap8_AppExecutionAliasList) { newApplExt.Uap8_AppExecutionAliasList.Add(element.DeepClone()); }

            foreach (AppExtensionHost element in Uap3_AppExtensionHostList) { newApplExt.Uap3_AppExtensionHostList.Add(element.DeepClone()); }
            foreach (AppExtension element in Uap3_AppExtensionList) { newApplExt.Uap3_AppExtensionList.Add(element.DeepClone()); }
            foreach (AppUriHandler element in Uap3_AppUriHandlerList) { newApplExt.Uap3_AppUriHandlerList.Add(element.DeepClone()); }

            // The three provider lists are copied into their matching lists, which keeps each
            // item's element name, since that name is defined only by which list holds it.
            foreach (UserDataProvider element in Uap3_AppointmentDataProviderList) { newApplExt.Uap3_AppointmentDataProviderList.Add(element.DeepClone()); }
            foreach (UserDataProvider element in Uap3_EmailDataProviderList) { newApplExt.Uap3_EmailDataProviderList.Add(element.DeepClone()); }
            foreach (UserDataProvider element in Uap3_ContactDataProviderList) { newApplExt.Uap3_ContactDataProviderList.Add(element.DeepClone()); }

            return newApplExt;
        }

        /// <summary>
        /// True if the current object is referenceing this clsid
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            //UAP
            foreach (Uap.FileTypeAssociation uap in Uap_FileTypeAssociationList)
                if (uap.HasClsidReference(clsid)) { return true; }
            // Each loop asks the item itself, so how clsid is compared is up to each item class.
            // The first item that reports the clsid ends the search with true and later lists are
            // not visited. The answer reflects only this object's items, not other parts of the
            // package.
            foreach (FileTypeAssociation ext in Uap3_FileTypeAssociationList)
                if (ext.HasClsidReference(clsid)) { return true; }

            foreach (Uap.Protocol uap in Uap_ProtocolList)
                if (uap.HasClsidReference(clsid)) { return true; }
            foreach (Protocol ext in Uap3_ProtocolList)
                if (ext.HasClsidReference(clsid)) { return true; }

            //UAP1, UAP3
            foreach (Uap.AppService uap in Uap_AppServiceList)
                if (uap.HasClsidReference(clsid)) { return true; }
            foreach (AppService ext in Uap3_AppServiceList)
                if (ext.HasClsidReference(clsid)) { return true; }

            //UAP4, UAP5, UAP8
            foreach (AppExecutionAlias ext in Uap3_AppExecutionAliasList)
                if (ext.HasClsidReference(clsid)) { return true; }
            foreach (Uap5.AppExecutionAlias ext in Uap5_AppExecutionAliasList)
                if (ext.HasClsidReference(clsid)) { return true; }
            foreach (Uap8.ExecutionAlias ext in Uap8_AppExecutionAliasList)
                if (ext.HasClsidReference(clsid)) { return true; }

            //Ext3
            foreach (AppExtensionHost ext in Uap3_AppExtensionHostList)
                if (ext.HasClsidReference(clsid)) { return true; }

            foreach (AppExtension ext in Uap3_AppExtensionList)
                if (ext.HasClsidReference(clsid)) { return true; }

            foreach (AppUriHandler ext in Uap3_AppUriHandlerList)
                if (ext.HasClsidReference(clsid)) { return true; }

            foreach (UserDataProvider ext in Uap3_AppointmentDataProviderList)
                if (ext.HasClsidReference(clsid)) { return true; }

            foreach (UserDataProvider ext in Uap3_EmailDataProviderList)
                if (ext.HasClsidReference(clsid)) { return true; }

            foreach (UserDataProvider ext in Uap3_ContactDataProviderList)
                if (ext.HasClsidReference(clsid)) { return true; }


            // Reached only when no item in any list reported the clsid, which includes the case
            // where every list is empty.
            return false;
        }

        /// <summary>
        /// True if the current object has this clsid defined in it, but no required definition
        /// This object does not know about other Package Objects.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            //UAP
            foreach (Uap.FileTypeAssociation uap in Uap_FileTypeAssociationList)
                if (uap.HasClsidDefinition(clsid)) { return true; }
            // Same walk and order as HasClsidReference, but asking each item for a definition
            // instead of a reference; the result rests entirely on each item's own
            // HasClsidDefinition and stops at the first true.
            foreach (FileTypeAssociation ext in Uap3_FileTypeAssociationList)
                if (ext.HasClsidDefinition(clsid)) { return true; }

            foreach (Uap.Protocol uap in Uap_ProtocolList)
                if (uap.HasClsidDefinition(clsid)) { return true; }
            foreach (Protocol ext in Uap3_ProtocolList)
                if (ext.HasClsidDefinition(clsid)) { return true; }

            //UAP1, UAP3
            foreach (Uap.AppService uap in Uap_AppServiceList)
                if (uap.HasClsidDefinition(clsid)) { return true; }
            foreach (AppService ext in Uap3_AppServiceList)
                if (ext.HasClsidDefinition(clsid)) { return true; }

            //UAP4, UAP5, UAP8
            foreach (AppExecutionAlias ext in Uap3_AppExecutionAliasList)
                if (ext.HasClsidDefinition(clsid)) { return true; }
            foreach (Uap5.AppExecutionAlias ext in Uap5_AppExecutionAliasList)
                if (ext.HasClsidDefinition(clsid)) { return true; }
            foreach (Uap8.ExecutionAlias ext in Uap8_AppExecutionAliasList)
                if (ext.HasClsidDefinition(clsid)) { return true; }

            //Ext3
            foreach (AppExtensionHost ext in Uap3_AppExtensionHostList)
                if (ext.HasClsidDefinition(clsid)) { return true; }

            foreach (AppExtension ext in Uap3_AppExtensionList)
                if (ext.HasClsidDefinition(clsid)) { return true; }

            foreach (AppUriHandler ext in Uap3_AppUriHandlerList)
                if (ext.HasClsidDefinition(clsid)) { return true; }

            foreach (UserDataProvider ext in Uap3_AppointmentDataProviderList)
                if (ext.HasClsidDefinition(clsid)) { return true; }

            foreach (UserDataProvider ext in Uap3_EmailDataProviderList)
                if (ext.HasClsidDefinition(clsid)) { return true; }

            foreach (UserDataProvider ext in Uap3_ContactDataProviderList)
                if (ext.HasClsidDefinition(clsid)) { return true; }

            // Reached when no item defines the clsid, including when all lists are empty.
            return false;
        }

        /// <summary>
        /// Take the data in the Loaded Object and create an XmlNode out of it's attributes and data
        /// To be an element node inside the merging xmlnode document room that has
        /// the right URI associated and previously setup namespaces
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            //Create a local namespace incase its the first instance of this namespace
            NameSpace myNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // Looks the namespace up by URI and, if none is registered yet, adds it under the
            // prefix "uap3" and looks it up again. The registration stays in NameSpaceDefinitions,
            // so any later call that receives the same object reuses it instead of adding a second
            // entry.
            if (myNameSpace == null) { NameSpaceDefinitions.AddToList("uap3", DeclareNameSpace.uri); myNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

            //Create our element based on namesapce and name
            XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, myNameSpace.Key, "Extension", myNameSpace.Value);

            //Create a local namespace UAP incase it's the first instance of this namespace
            NameSpace myNameSpaceUap = NameSpaceDefinitions.FindByUrl(Uap.DeclareNameSpace.uri);
            // The uap namespace is resolved here because the Uap.FileTypeAssociation items are
            // written with it passed in explicitly; every other item class receives only
            // NameSpaceDefinitions and resolves its own namespace.
            if (myNameSpaceUap == null) { NameSpaceDefinitions.AddToList("uap", Uap.DeclareNameSpace.uri); myNameSpaceUap = NameSpaceDefinitions.FindByUrl(Uap.DeclareNameSpace.uri); }

            //Add in our additional special attribute/element specific data
            if (Category != null) { XmlAttribute xmlElement1 = WriteManifestDoc.CreateAttribute("Category"); xmlElement1.Value = this.Category; newNode.Attributes.Append(xmlElement1); }

            // Base attributes are added after Category, so Category is the first attribute on the
            // element. Children are appended only after all attributes, in the fixed list order
            // below.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, myNameSpace, newNode);

            // A list set to null is skipped. Each item builds its node in WriteManifestDoc and is
            // appended in list order, so all old-style entries of a kind come before the new-style
            // entries of the same kind instead of being mixed.
            if (Uap_FileTypeAssociationList != null) { foreach (Uap.FileTypeAssociation item in Uap_FileTypeAssociationList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, myNameSpaceUap); newNode.AppendChild(thisnode); } }
            if (Uap3_FileTypeAssociationList != null) { foreach (FileTypeAssociation item in Uap3_FileTypeAssociationList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions); newNode.AppendChild(thisnode); } }

            if (Uap_ProtocolList != null) { foreach (Uap.Protocol item in Uap_ProtocolList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions); newNode.AppendChild(thisnode); } }
            if (Uap3_ProtocolList != null) { foreach (Protocol item in Uap3_ProtocolList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions); newNode.AppendChild(thisnode); } }

            if (Uap_AppServiceList != null) { foreach (Uap.AppService item in Uap_AppServiceList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions); newNode.AppendChild(thisnode); } }
            if (Uap3_AppServiceList != null) { foreach (AppService item in Uap3_AppServiceList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions); newNode.AppendChild(thisnode); } }

            // Alias lists are written in the order Uap3, Uap5, Uap8, each item producing its own
            // node with its own namespace handling.
            if (Uap3_AppExecutionAliasList != null) { foreach (AppExecutionAlias item in Uap3_AppExecutionAliasList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions); newNode.AppendChild(thisnode); } }
            if (Uap5_AppExecutionAliasList != null) { foreach (Uap5.AppExecutionAlias item in Uap5_AppExecutionAliasList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions); newNode.AppendChild(thisnode); } }
            if (Uap8_AppExecutionAliasList != null) { foreach (Uap8.ExecutionAlias item in Uap8_AppExecutionAliasList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions); newNode.AppendChild(thisnode); } }

            if (Uap3_AppExtensionHostList != null) { foreach (AppExtensionHost item in Uap3_AppExtensionHostList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions); newNode.AppendChild(thisnode); } }
            if (Uap3_AppExtensionList != null) { foreach (AppExtension item in Uap3_AppExtensionList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions); newNode.AppendChild(thisnode); } }
            if (Uap3_AppUriHandlerList != null) { foreach (AppUriHandler item in Uap3_AppUriHandlerList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions); newNode.AppendChild(thisnode); } }

            // The element name is passed in because one UserDataProvider class serves all three
            // provider lists and cannot tell which element it came from.
            if (Uap3_AppointmentDataProviderList != null) { foreach (UserDataProvider item in Uap3_AppointmentDataProviderList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "AppointmentDataProvider"); newNode.AppendChild(thisnode); } }
            if (Uap3_EmailDataProviderList != null) { foreach (UserDataProvider item in Uap3_EmailDataProviderList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "EmailDataProvider"); newNode.AppendChild(thisnode); } }
            if (Uap3_ContactDataProviderList != null) { foreach (UserDataProvider item in Uap3_ContactDataProviderList) { XmlNode thisnode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ContactDataProvider"); newNode.AppendChild(thisnode); } }

            //Return the xmlnde created from this data values
            return newNode;
        }

        /// <summary>
        /// Perform a complicated search of the data described in this object to look for 'fta' being enabled for thumb nail handling.  Just find it, true or false based on comparing strings
        /// </summary>
        public bool HasThumbnailHandlerForFta(string fta)
        {
            // Plain Uap associations are checked directly and Uap3 ones through the Uap
            // association each wraps, so both kinds share the matching rules in
            // ThumbnailHandlerMatches. The first match returns true and later associations are
            // skipped.
            foreach (Uap.FileTypeAssociation foundFTA in Uap_FileTypeAssociationList)
            {
                if (ThumbnailHandlerMatches(foundFTA, fta)) { return true; }
            }
            foreach (FileTypeAssociation foundFTA in Uap3_FileTypeAssociationList)
            {
                if (ThumbnailHandlerMatches(foundFTA.BaseUAP_FileAssociation, fta)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Whether the uap association declares a thumbnail handler and names 'fta'.
        /// </summary>
        private static bool ThumbnailHandlerMatches(Uap.FileTypeAssociation foundFTA, string fta)
        {
            // Nothing matches unless the association declares a thumbnail handler. Then fta is
            // compared, ignoring case, with the Name, with the Name after dropping one leading dot
            // from fta, and with each supported file type value. Example: fta ".JPG" matches Name
            // "jpg" by the second test and file type ".jpg" by the third. fta must be non-null
            // once this block is entered.
            if (foundFTA.Desktop2_ThumbnailHandler != null)
            {
                if (foundFTA.Name.ToLower().Equals(fta.ToLower())) { return true; }
                // StartsWith is checked first, so Substring(1) runs only on a string of length at
                // least one; fta "." becomes an empty string and matches only an empty Name.
                if (fta.StartsWith(".") && foundFTA.Name.ToLower().Equals(fta.Substring(1).ToLower())) { return true; }
                // A missing supported file type list just ends the search for this association,
                // after the two Name tests have already failed.
                if (foundFTA.SupportedFileTypesList != null)
                {
                    foreach (Uap.FileType ft in foundFTA.SupportedFileTypesList.FileTypes)
                    {
                        if (ft.FileTypeValue.ToLower().Equals(fta.ToLower())) { return true; }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Perform a complicated search of the data described in this object to look for 'fta' being enabled for preview nail handling.  Just find it, true or false based on comparing strings
        /// </summary>
        public bool HasPreviewHandlerForFta(string fta)
        {
            // Same approach as the thumbnail search but keyed on Desktop2_DesktopPreviewHandler
            // and without the leading-dot variant: fta ".txt" matches a Name of ".txt" or a file
            // type ".txt", but not a Name "txt".
            foreach (Uap.FileTypeAssociation foundFTA in Uap_FileTypeAssociationList)
            {
                if (foundFTA.Desktop2_DesktopPreviewHandler != null)
                {
                    if (foundFTA.Name.ToLower().Equals(fta.ToLower())) { return true; }
                    if (foundFTA.SupportedFileTypesList != null)
                    {
                        foreach (Uap.FileType ft in foundFTA.SupportedFileTypesList.FileTypes) { if (ft.FileTypeValue.ToLower().Equals(fta.ToLower())) { return true; } }
                    }
                }
            }
            // Uap3 associations are tested through their wrapped BaseUAP_FileAssociation, the same
            // object the thumbnail search passes to ThumbnailHandlerMatches.
            foreach (FileTypeAssociation foundFTA in Uap3_FileTypeAssociationList)
            {
                if (foundFTA.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler != null)
                {
                    if (foundFTA.BaseUAP_FileAssociation.Name.ToLower().Equals(fta.ToLower())) { return true; }
                    if (foundFTA.BaseUAP_FileAssociation.SupportedFileTypesList != null)
                    {
                        foreach (Uap.FileType ft in foundFTA.BaseUAP_FileAssociation.SupportedFileTypesList.FileTypes) { if (ft.FileTypeValue.ToLower().Equals(fta.ToLower())) { return true; } }
                        foreach (Uap.FileType ft in foundFTA.BaseUAP_FileAssociation.SupportedFileTypesList.FileTypes) { if (ft.FileTypeValue.ToLower().Equals(fta.ToLower())) { return true; } }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Perform a complicated search of the data described in this object to look for 'fta' being enabled for  icon nail handling.  Just find it, true or false based on comparing strings
        /// </summary>
        public bool HasIconHandlerForFta(string fta)
        {
            // Keyed on Desktop10_IconHandler rather than a Desktop2 field. A match is
            // case-insensitive equality of fta with the Name or with any supported file type
            // value, with no leading-dot variant.
            foreach (Uap.FileTypeAssociation foundFTA in Uap_FileTypeAssociationList)
            {
                if (foundFTA.Desktop10_IconHandler != null)
                {
                    if (foundFTA.Name.ToLower().Equals(fta.ToLower())) { return true; }
                    if (foundFTA.SupportedFileTypesList != null)
                    {
                        foreach (Uap.FileType ft in foundFTA.SupportedFileTypesList.FileTypes) { if (ft.FileTypeValue.ToLower().Equals(fta.ToLower())) { return true; } }
                    }
                }
            }
            // The wrapped Uap association of each Uap3 entry is checked with the same three tests
            // as the plain entries above.
            foreach (FileTypeAssociation foundFTA in Uap3_FileTypeAssociationList)
            {
                if (foundFTA.BaseUAP_FileAssociation.Desktop10_IconHandler != null)
                {
                    if (foundFTA.BaseUAP_FileAssociation.Name.ToLower().Equals(fta.ToLower())) { return true; }
                    if (foundFTA.BaseUAP_FileAssociation.SupportedFileTypesList != null)
                    {
                        foreach (Uap.FileType ft in foundFTA.BaseUAP_FileAssociation.SupportedFileTypesList.FileTypes) { if (ft.FileTypeValue.ToLower().Equals(fta.ToLower())) { return true; } }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Perform a complicated search of the data described in this object to look for 'fta' being enabled for  property nail handling.  Just find it, true or false based on comparing strings
        /// </summary>
        public bool HasPropertyHandlerForFta(string fta)
        {
            // Keyed on Desktop2_DesktopPropertyHandler. Matching is case-insensitive equality with
            // the Name or any supported file type value, and an association without that handler
            // is skipped whatever its names.
            foreach (Uap.FileTypeAssociation foundFTA in Uap_FileTypeAssociationList)
            {
                if (foundFTA.Desktop2_DesktopPropertyHandler != null)
                {
                    if (foundFTA.Name.ToLower().Equals(fta.ToLower())) { return true; }
                    if (foundFTA.SupportedFileTypesList != null)
                    {
                        foreach (Uap.FileType ft in foundFTA.SupportedFileTypesList.FileTypes) { if (ft.FileTypeValue.ToLower().Equals(fta.ToLower())) { return true; } }
                    }
                }
            }
            // The same test is applied to each Uap3 entry through its wrapped Uap association;
            // false is returned only after both lists are exhausted.
            foreach (FileTypeAssociation foundFTA in Uap3_FileTypeAssociationList)
            {
                if (foundFTA.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler != null)
                {
                    if (foundFTA.BaseUAP_FileAssociation.Name.ToLower().Equals(fta.ToLower())) { return true; }
                    if (foundFTA.BaseUAP_FileAssociation.SupportedFileTypesList != null)
                    {
                        foreach (Uap.FileType ft in foundFTA.BaseUAP_FileAssociation.SupportedFileTypesList.FileTypes) { if (ft.FileTypeValue.ToLower().Equals(fta.ToLower())) { return true; } }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Dig the data out of the node, so we know about it.
        /// this is the point that this object gets data imported from the xml that was loaded at the start
        /// Noting that sub assmelies are responsible for getting back their own data
        /// </summary>
        public override void ReadInXmlNodeData(XmlNode node)
        {
            // The base reader runs first. IsBadEntry is only ever set to true in this method,
            // never cleared, so a failure at either level marks the whole extension bad.
            base.ReadInXmlNodeData(node);

            // These are the declared prefix strings of each namespace. Routing compares them with
            // the prefix actually written in the manifest after lower-casing it, so a manifest
            // that binds these namespaces under other prefixes gets unknown-element events instead
            // of parsed children.
            string Uap_E_Name = Uap.DeclareNameSpace.prefix;
            string Uap3_E_Name = DeclareNameSpace.prefix;
            string Uap5_E_Name = Uap5.DeclareNameSpace.prefix;
            string Uap8_E_Name = Uap8.DeclareNameSpace.prefix;

            //Dig information out the attributes
            foreach (XmlAttribute attribute in node.Attributes)
            {
                // Each attribute gets its own try, so an exception marks the entry bad and is
                // logged while the remaining attributes are still read.
                try
                {
                    // Attributes whose name after Trim_NS is not Category match no case and are
                    // ignored by this loop without any flag or log.
                    switch (attribute.Name.Trim_NS())
                    {
                        case "Category":
                            this.Category = attribute.Value;
                            // The setter drops values the validator rejects, so a mismatch between
                            // the raw text and the stored Category means rejection. Category then
                            // keeps its previous value, null after the constructor's Clear, so
                            // VerifyRequirements also fails and the manifest is logged a second
                            // time.
                            if (!(attribute.Value.Equals(this.Category))) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value); }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A failure here does not stop the read; the children loop below still runs.
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //Dig information out the children of this node
            foreach (XmlNode foundAttribute in node.ChildNodes)
            {
                // Per-child try: an exception while building one child marks the entry bad and is
                // logged, the loop moves to the next child, and children already added stay in
                // their lists.
                try
                {
                    string[] sections;
                    // Child names that match no case are dropped without flagging the entry or
                    // writing a log event.
                    switch (foundAttribute.Name.Trim_NS())
                    {
                        case "FileTypeAssociation":
                            // The prefix is taken from the raw name. Exactly two parts means a
                            // prefix to route on; one part (no prefix) or three or more, for
                            // example "a:b:FileTypeAssociation", falls to the else branch and is
                            // parsed as this namespace's class.
                            sections = foundAttribute.Name.Split(':');
                            if (sections.Count() == 2)
                            {
                                // A bad child is logged with its InnerXml and not stored, so every
                                // list holds only items whose IsBadEntry was false when read.
                                if (sections[0].ToLower().Equals(Uap_E_Name))
                                {
                                    Uap.FileTypeAssociation newObject = new Uap.FileTypeAssociation(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { this.Uap_FileTypeAssociationList.Add(newObject); }
                                }
                                else if (sections[0].ToLower().Equals(Uap3_E_Name))
                                {
                                    FileTypeAssociation newObject = new FileTypeAssociation(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { this.Uap3_FileTypeAssociationList.Add(newObject); }
                                }
                                else { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, foundAttribute.Name); }
                            }
                            else
                            {
                                // An unprefixed element defaults to this namespace's class and
                                // list.
                                FileTypeAssociation newObject = new FileTypeAssociation(foundAttribute);
                                if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                else { this.Uap3_FileTypeAssociationList.Add(newObject); }
                            }
                            break;

                        // Routes exactly like FileTypeAssociation: the Uap prefix goes to
                        // Uap_ProtocolList, this namespace's prefix or none to Uap3_ProtocolList,
                        // and any other prefix is flagged as unknown.
                        case "Protocol":
                            sections = foundAttribute.Name.Split(':');
                            if (sections.Count() == 2)
                            {
                                if (sections[0].ToLower().Equals(Uap_E_Name))
                                {
                                    Uap.Protocol newObject = new Uap.Protocol(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { this.Uap_ProtocolList.Add(newObject); }
                                }
                                else if (sections[0].ToLower().Equals(Uap3_E_Name))
                                {
                                    Protocol newObject = new Protocol(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { this.Uap3_ProtocolList.Add(newObject); }
                                }
                                else { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, foundAttribute.Name); }
                            }
                            else
                            {
                                Protocol newObject = new Protocol(foundAttribute);
                                if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                else { this.Uap3_ProtocolList.Add(newObject); }
                            }
                            break;

                        // AppService follows the same three-way routing between
                        // Uap_AppServiceList, Uap3_AppServiceList and the unknown-element event.
                        case "AppService":
                            sections = foundAttribute.Name.Split(':');
                            if (sections.Count() == 2)
                            {
                                if (sections[0].ToLower().Equals(Uap_E_Name))
                                {
                                    Uap.AppService newObject = new Uap.AppService(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { this.Uap_AppServiceList.Add(newObject); }
                                }
                                else if (sections[0].ToLower().Equals(Uap3_E_Name))
                                {
                                    AppService newObject = new AppService(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { this.Uap3_AppServiceList.Add(newObject); }
                                }
                                else { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, foundAttribute.Name); }
                            }
                            else
                            {
                                AppService newObject = new AppService(foundAttribute);
                                if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                else { this.Uap3_AppServiceList.Add(newObject); }
                            }
                            break;

                        // Aliases are accepted with this namespace's, the Uap5 or the Uap8 prefix;
                        // the Uap prefix is not listed here and is flagged as unknown. Each target
                        // list has its own cap.
                        case "AppExecutionAlias":
                            sections = foundAttribute.Name.Split(':');
                            if (sections.Count() == 2)
                            {
                                if (sections[0].ToLower().Equals(Uap3_E_Name))
                                {
                                    // Cap example: with 100 valid aliases already in the list,
                                    // Count() is 100, the test fails, and the 101st is refused
                                    // with a "Too many entries." event and IsBadEntry set. Items
                                    // stored before it stay.
                                    AppExecutionAlias newObject = new AppExecutionAlias(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { if (this.Uap3_AppExecutionAliasList.Count() < 100) { this.Uap3_AppExecutionAliasList.Add(newObject); } else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", foundAttribute.Name); } }
                                }
                                else if (sections[0].ToLower().Equals(Uap5_E_Name))
                                {
                                    // Uap5 aliases are counted against their own 100-entry cap,
                                    // independent of the Uap3 and Uap8 lists.
                                    Uap5.AppExecutionAlias newObject = new Uap5.AppExecutionAlias(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { if (this.Uap5_AppExecutionAliasList.Count() < 100) { this.Uap5_AppExecutionAliasList.Add(newObject); } else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", foundAttribute.Name); } }
                                }
                                else if (sections[0].ToLower().Equals(Uap8_E_Name))
                                {
                                    // Uap8 aliases are parsed into Uap8.ExecutionAlias and
                                    // likewise capped at 100 in their own list.
                                    Uap8.ExecutionAlias newObject = new Uap8.ExecutionAlias(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { if (this.Uap8_AppExecutionAliasList.Count() < 100) { this.Uap8_AppExecutionAliasList.Add(newObject); } else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", foundAttribute.Name); } }
                                }
                                else { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, foundAttribute.Name); }
                            }
                            else
                            {
                                // Unprefixed aliases share the Uap3 list and its cap with prefixed
                                // ones, so 60 of each in document order gives 100 stored and 20
                                // refused.
                                AppExecutionAlias newObject = new AppExecutionAlias(foundAttribute);
                                if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                else { if (this.Uap3_AppExecutionAliasList.Count() < 100) { this.Uap3_AppExecutionAliasList.Add(newObject); } else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", foundAttribute.Name); } }
                            }
                            break;

                        // The remaining kinds have only this namespace's class, so a two-part name
                        // is accepted only with this namespace's prefix; the Uap, Uap5 or Uap8
                        // prefix is reported as unknown.
                        case "AppExtensionHost":
                            sections = foundAttribute.Name.Split(':');
                            if (sections.Count() == 2)
                            {
                                if (sections[0].ToLower().Equals(Uap3_E_Name))
                                {
                                    AppExtensionHost newObject = new AppExtensionHost(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { this.Uap3_AppExtensionHostList.Add(newObject); }
                                }
                                else { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, foundAttribute.Name); }
                            }
                            else
                            {
                                AppExtensionHost newObject = new AppExtensionHost(foundAttribute);
                                if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                else { this.Uap3_AppExtensionHostList.Add(newObject); }
                            }
                            break;

                        case "AppExtension":
                            sections = foundAttribute.Name.Split(':');
                            if (sections.Count() == 2)
                            {
                                if (sections[0].ToLower().Equals(Uap3_E_Name))
                                {
                                    AppExtension newObject = new AppExtension(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { this.Uap3_AppExtensionList.Add(newObject); }
                                }
                                else { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, foundAttribute.Name); }
                            }
                            else
                            {
                                AppExtension newObject = new AppExtension(foundAttribute);
                                if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                else { this.Uap3_AppExtensionList.Add(newObject); }
                            }
                            break;

                        case "AppUriHandler":
                            sections = foundAttribute.Name.Split(':');
                            if (sections.Count() == 2)
                            {
                                if (sections[0].ToLower().Equals(Uap3_E_Name))
                                {
                                    AppUriHandler newObject = new AppUriHandler(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { this.Uap3_AppUriHandlerList.Add(newObject); }
                                }
                                else { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, foundAttribute.Name); }
                            }
                            else
                            {
                                AppUriHandler newObject = new AppUriHandler(foundAttribute);
                                if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                else { this.Uap3_AppUriHandlerList.Add(newObject); }
                            }
                            break;

                        // Provider elements are all parsed as UserDataProvider; the case label
                        // alone decides which of the three lists receives the item, and so which
                        // element name it is written back with.
                        case "AppointmentDataProvider":
                            sections = foundAttribute.Name.Split(':');
                            if (sections.Count() == 2)
                            {
                                if (sections[0].ToLower().Equals(Uap3_E_Name))
                                {
                                    UserDataProvider newObject = new UserDataProvider(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { this.Uap3_AppointmentDataProviderList.Add(newObject); }
                                }
                                else { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, foundAttribute.Name); }
                            }
                            else
                            {
                                UserDataProvider newObject = new UserDataProvider(foundAttribute);
                                if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                else { this.Uap3_AppointmentDataProviderList.Add(newObject); }
                            }
                            break;

                        case "EmailDataProvider":
                            sections = foundAttribute.Name.Split(':');
                            if (sections.Count() == 2)
                            {
                                if (sections[0].ToLower().Equals(Uap3_E_Name))
                                {
                                    UserDataProvider newObject = new UserDataProvider(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { this.Uap3_EmailDataProviderList.Add(newObject); }
                                }
                                else { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, foundAttribute.Name); }
                            }
                            else
                            {
                                UserDataProvider newObject = new UserDataProvider(foundAttribute);
                                if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                else { this.Uap3_EmailDataProviderList.Add(newObject); }
                            }
                            break;

                        case "ContactDataProvider":
                            sections = foundAttribute.Name.Split(':');
                            if (sections.Count() == 2)
                            {
                                if (sections[0].ToLower().Equals(Uap3_E_Name))
                                {
                                    UserDataProvider newObject = new UserDataProvider(foundAttribute);
                                    if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                    else { this.Uap3_ContactDataProviderList.Add(newObject); }
                                }
                                else { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, foundAttribute.Name); }
                            }
                            else
                            {
                                UserDataProvider newObject = new UserDataProvider(foundAttribute);
                                if (newObject.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, foundAttribute.Name, foundAttribute.InnerXml); }
                                else { this.Uap3_ContactDataProviderList.Add(newObject); }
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

            // Checked once, after all attributes and children, so a missing or rejected Category
            // is reported with the node's InnerText even when every child parsed cleanly.
            if (!VerifyRequirements()) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        }

        //----------------- Special Private Support methods ----------

        bool VerifyRequirements()
        {
            // Category is the only requirement checked. It is null when the attribute was absent
            // or when every value given for it was rejected by the setter.
            if (Category == null) { return false; }


            return true;
        }
    }
}
