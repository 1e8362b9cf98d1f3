using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap3
{
    /// <summary>
    /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-extension
    /// 
    ///       AppExtension definition. Found in an Extension.
    ///       Parent: Extension/AppExtensions
    ///       Children: Properties Comment
    /// </summary>
    [Serializable()]
    public class AppExtension
    {
        #region Private/Public Variables

        /// <summary>
        /// Set when the node read in had bad or unknown data.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// Name and Id are the two fields VerifyRequirements insists on; a node read without either
        /// is flagged bad.
        /// </summary>
        private string _Name = null; // required
        private string _Id = null; // required
        private string _PublicFolder = null;
        private string _DisplayName = null;
        private string _Description = null;

        #endregion

        #region Public methods

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appextension-name
        ///    type: AppServiceName
        /// </summary>
        public string Name
        {
            // Returns the last value the setter accepted, which may be older than the value last
            // assigned.
            get
            {
                return _Name;
            }
            // A value that fails validation is dropped silently and the previous value stays.
            // ReadInXmlNodeData detects this by comparing the attribute text with what the getter
            // returns afterwards.
            set
            {
                /// <BadValue>
                /// If empty we have a validate,
                /// Otherwise we pass the original string on for debugging
                /// </BadValue>
                if (value == null || GeneralTypes.Statics.Validate_AppServiceNameLonger_String(value))
                {
                    // Null is always accepted, so Clear can reset the field without going through
                    // the validator.
                    _Name = value;
                }
                /* (do nothing, keep original) */
            }
        }

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appextension-id
        ///    type: AppServiceName
        /// </summary>
        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                /// <BadValue>
                /// If empty we have a validate,
                /// Otherwise we pass the original string on for debugging
                /// </BadValue>
                if (value == null || GeneralTypes.Statics.Validate_AppServiceName_String(value))
                {
                    // Id is checked with the shorter AppServiceName rule, while Name above uses
                    // the longer variant, so the same text can pass for Name and fail for Id.
                    _Id = value;
                }
                /* (do nothing, keep original) */
            }
        }

        public string PublicFolder
        {
            get
            {
                return _PublicFolder;
            }
            set
            {
                /// <BadValue>
                /// If empty we have a validate,
                /// Otherwise we pass the original string on for debugging
                /// </BadValue>
                if (value == null || GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    // PublicFolder is checked as a file name, so a path containing separators may
                    // be rejected, depending on what the validator allows.
                    _PublicFolder = value;
                }
                /* (do nothing, keep original) */
            }
        }

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appextension-displayname
        ///    type: DisplayName
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            set
            {
                string disp = value;
                // Trimming happens before validation, so the value stored and written back out is
                // the trimmed one.
                if (disp != null)
                {
                    disp = disp.Trim();
                    // An attribute holding only blanks, such as "   ", is turned into null, and
                    // CreateNode then leaves DisplayName out entirely.
                    if (disp.Length == 0)
                    {
                        /* empty so we just leave it null */
                        disp = null;
                    }
                }

                /// <BadValue>
                /// An empty or whitespace-only DisplayName is stored as null.
                /// A complete absence of DisplayName in the node is also allowed.
                ///
                /// If not valid, we keep the original value.
                /// </BadValue>
                if (disp == null || GeneralTypes.Statics.Validate_DisplayName_String(disp))
                {
                    _DisplayName = disp;
                }
                /* (do nothing, keep original) */
            }
        }

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appextension-description
        ///    type: UWP-Description
        /// </summary>
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                /// <BadValue>
                /// If Description is empty we allow it. An empty string is allowed
                /// (but prohibits us from pruning the node in WriteOut so it will
                ///  still show up). A complete absence of Description in the node
                ///  is also allowed.
                ///
                /// If not, we just pass the original string on for debugging
                /// </BadValue>
                if (value == null || GeneralTypes.Statics.Validate_Description_String(value))
                {
                    // An empty string passes through here only if the validator accepts it. If
                    // stored, it is not null, so CreateNode still writes Description="".
                    _Description = value;
                }
                /* (do nothing, keep original) */
            }
        }

        /// <summary>
        /// This list is for comments. We always read in the data (so we can report
        /// bad-data in the node).
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Properties
        /// </summary>
        public List<Properties> PropertiesList { get; set; } = new List<Properties>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="node">
        /// If not null we read in the data. This is so you can construct
        /// an empty one vs. one based on the XmlNode.
        /// </param>
        public AppExtension(XmlNode node)
        {
            // Clear runs even for a null node, so an instance built from null starts with every
            // field null and every list empty.
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Reset all the variables and lists so there's no more data.
        /// </summary>
        public void Clear()
        {
            // Clear also goes through the property setters, and null always passes them, so it
            // always resets every value.
            IsBadEntry = false;

            XmlCommentList.Clear();

            Name = null;
            Id = null;
            PublicFolder = null;
            DisplayName = null;
            Description = null;

            PropertiesList.Clear();
        }

        /// <summary>
        /// Return a deep copy of this class/object/instance
        /// </summary>
        /// <returns></returns>
        public AppExtension DeepClone()
        {
            // Built from null, so the copy starts empty and only the values set below are carried
            // over.
            AppExtension nn = new AppExtension(null);
            if (_Name != null)
            {
                // The copy goes through the setters again, but the values were already accepted
                // once, so they pass the same checks.
                nn.Name = (string)_Name.Clone();
            }

            if (_Id != null)
            {
                nn.Id = (string)_Id.Clone();
            }

            if (_PublicFolder != null)
            {
                nn.PublicFolder = (string)_PublicFolder.Clone();
            }

            if (_DisplayName != null)
            {
                nn.DisplayName = (string)_DisplayName.Clone();
            }

            if (_Description != null)
            {
                nn.Description = (string)_Description.Clone();
            }

            // IsBadEntry, the comments and a deep copy of each Properties entry are carried over.
            nn.IsBadEntry = IsBadEntry;

            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    nn.XmlCommentList.Add(item);
                }
            }

            if (PropertiesList != null)
            {
                foreach (Properties item in PropertiesList)
                {
                    nn.PropertiesList.Add(item.DeepClone());
                }
            }

            return nn;
        }

        /// <summary>
        /// This recursively looks for a clsid inside this
        /// class/object/instance to see of the clsid is referenced
        /// or defined here.
        /// </summary>
        /// <param name="clsid">
        /// The clsid the caller asks if we have a reference/definition for
        /// </param>
        /// <returns>
        /// True/False
        /// </returns>
        public bool HasClsidReference(string clsid)
        {
            // The search stops at the first Properties entry that matches. An empty list returns
            // false.
            foreach (Properties tempProperties in PropertiesList)
            {
                if (tempProperties.HasClsidReference(clsid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This recursively looks for a clsid inside this
        /// class/object/instance to see if the clsid is referenced
        /// or defined here.
        /// </summary>
        /// <param name="clsid">
        /// The clsid the caller asks if we have a reference/definition for
        /// </param>
        /// <returns>
        /// True/False
        /// </returns>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (Properties tempProperties in PropertiesList)
            {
                if (tempProperties.HasClsidDefinition(clsid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Create a node with all the data.
        /// </summary>
        /// <param name="WriteManifestDoc">
        /// Our open document, we need this for the document
        /// creation classes.
        /// </param>
        /// <param name="NameSpaceDefinitions">
        /// The users list of name spaces
        /// </param>
        /// <returns>
        /// An XML node with data
        /// </returns>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc,
                                  NameSpaces NameSpaceDefinitions)
        {
            // Finds the uap3 prefix in the caller's namespace list, or registers it, so the
            // element gets a declared prefix. The NameSpaceDefinitions collection is changed as a
            // side effect.
            NameSpace thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNameSpace == null)
            {
                NameSpaceDefinitions.AddToList("uap3",
                                               DeclareNameSpace.uri);
                // Looked up again after adding, so Key and Value come from the list's own entry.
                thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode retNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                                          thisNameSpace.Key, "AppExtension",
                                                          thisNameSpace.Value);

            // Only non-null fields become attributes, so a missing optional field never appears as
            // an empty attribute.
            if (Name != null)
            {
                /// <name>Name</name>
                /// 
                XmlAttribute tmpAttr1 = WriteManifestDoc.CreateAttribute("Name");
                tmpAttr1.Value = Name;
                retNode.Attributes.Append(tmpAttr1);
            }

            if (Id != null)
            {
                /// <name>Id</name>
                /// 
                XmlAttribute tmpAttr1 = WriteManifestDoc.CreateAttribute("Id");
                tmpAttr1.Value = Id;
                retNode.Attributes.Append(tmpAttr1);
            }

            if (PublicFolder != null)
            {
                /// <name>PublicFolder</name>
                /// 
                XmlAttribute tmpAttr1 = WriteManifestDoc.CreateAttribute("PublicFolder");
                tmpAttr1.Value = PublicFolder;
                retNode.Attributes.Append(tmpAttr1);
            }

            if (DisplayName != null)
            {
                /// <name>DisplayName</name>
                /// 
                XmlAttribute tmpAttr1 = WriteManifestDoc.CreateAttribute("DisplayName");
                tmpAttr1.Value = DisplayName;
                retNode.Attributes.Append(tmpAttr1);
            }

            if (Description != null)
            {
                /// <name>Description</name>
                /// 
                XmlAttribute tmpAttr1 = WriteManifestDoc.CreateAttribute("Description");
                tmpAttr1.Value = Description;
                retNode.Attributes.Append(tmpAttr1);
            }

            // Properties children are written before the comments, so re-read comments always move
            // to the end of the element.
            if (PropertiesList != null)
            {
                foreach (Properties item in PropertiesList)
                {
                    XmlNode subNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    retNode.AppendChild(subNode);
                }
            }

            /// <Comments>
            /// This is last so the comment resides at the end of our node, just
            /// before our terminating node.
            /// </Comments>
            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    retNode.AppendChild(comment);
                }
            }

            return retNode;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// This reads in the XML data for this node.
        /// </summary>
        /// <param name="node">
        /// The xml node with this data.
        /// </param>
        private void ReadInXmlNodeData(XmlNode node)
        {
            /// <attributes>
            /// Go over all the attributes
            /// </attributes>
            foreach (XmlAttribute tempAttribute in node.Attributes)
            {
                try
                {
                    // The match is on the full attribute name, with no namespace trimming, unlike
                    // AppService and AppUriHandler; a prefixed "Name" falls through to the default
                    // case.
                    switch (tempAttribute.Name)
                    {
                        /// <name>Name</name> (required)
                        /// 
                        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appextension-name
                        ///         type: AppServiceName
                        /// 
                        /// Example: "Microsoft.BackgroundTasks_8wekyb3d8bbwe"
                        case "Name":
                            {
                                // The setter may refuse the value. If it does, the getter still
                                // returns the previous value, often null, and the Equals check
                                // below catches the mismatch.
                                Name = tempAttribute.Value;
                                // Value is read from an existing attribute, so it is never null
                                // here; a refused value shows up as a mismatch.
                                if (!tempAttribute.Value.Equals(Name))
                                {
                                    /// <BadValue>
                                    /// Bad value. Record it and move on.
                                    /// </BadValue>
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                            node.Name, tempAttribute.Name,
                                            tempAttribute.Value);
                                    break; // break in switch
                                }
                                break; // break in switch
                            }

                        /// <name>Id</name> (required)
                        /// 
                        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appextension-id
                        ///         type: AppServiceName
                        /// 
                        /// Example: "Microsoft.BackgroundTasks_8wekyb3d8bbwe"
                        case "Id":
                            {
                                Id = tempAttribute.Value;
                                if (!tempAttribute.Value.Equals(Id))
                                {
                                    /// <BadValue>
                                    /// Bad value. Record it and move on.
                                    /// </BadValue>
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                            node.Name, tempAttribute.Name,
                                            tempAttribute.Value);
                                    break; // break in switch
                                }
                                break; // break in switch
                            }

                        /// <name>PublicFolder</name>
                        /// (Optional)
                        /// 
                        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appextension-publicfolder
                        ///         type: UWP-PublisherFolder
                        /// 
                        /// The name of a public folder in the same package, that is opened in the
                        ///   the calling context. The folder uses the internal app data
                        ///   storage.
                        /// 
                        /// When the Windows.System.LaunchUriAsync API is called, a folder is opened
                        ///   using the appdata:// scheme. App hosts that specify a PublicFolder value
                        ///   can use Windows.ApplicationModel.Package.Current.getPublisherCacheFolder()
                        ///   to get a StorageFolder that points to this folder.
                        /// 
                        /// In .NET the package name is: Windows.ApplicationModel.Package.Current
                        ///      Package.GetPublisherCacheFolder
                        case "PublicFolder":
                            {
                                PublicFolder = tempAttribute.Value;
                                // If the value was refused while the field is still null, the
                                // mismatch is flagged and the attribute is dropped on write-out.
                                if (!tempAttribute.Value.Equals(PublicFolder))
                                {
                                    /// <BadValue>
                                    /// Bad value. Record it and move on.
                                    /// </BadValue>
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                            node.Name, tempAttribute.Name,
                                            tempAttribute.Value);
                                    break; // break in switch
                                }
                                break; // break in switch
                            }

                        /// <name>DisplayName</name>
                        /// (Optional)
                        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appextension-displayname
                        ///    type: DisplayName
                        case "DisplayName":
                            {
                                DisplayName = tempAttribute.Value;
                                // DisplayName is trimmed by the setter, so " Foo " stores "Foo"
                                // and fails this comparison. Values with leading or trailing
                                // spaces, or blanks only, are therefore flagged bad even though
                                // they are stored.
                                if (!tempAttribute.Value.Equals(DisplayName))
                                {
                                    /// <BadValue>
                                    /// Bad value. Record it and move on.
                                    /// </BadValue>
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                            node.Name, tempAttribute.Name,
                                            tempAttribute.Value);
                                    break; // break in switch
                                }
                                break; // break in switch
                            }

                        /// <name>Description</name>
                        /// (Optional)
                        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appextension-description
                        ///    type: UWP-Description
                        case "Description":
                            {
                                Description = tempAttribute.Value;
                                if (!tempAttribute.Value.Equals(Description))
                                {
                                    /// <BadValue>
                                    /// Bad value. Record it and move on.
                                    /// </BadValue>
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                            node.Name, tempAttribute.Name,
                                            tempAttribute.Value);
                                    break; // break in switch
                                }
                                break; // break in switch
                            }

                        // Any attribute outside the five names above, including namespace
                        // declarations such as xmlns, is logged and marks the entry bad.
                        default:
                            {
                                /// <UnknownAttribute>
                                /// Don't know what this is.
                                /// </UnknownAttribute>
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(
                                        tempAttribute.Name,
                                        tempAttribute.Value, node.Name);
                                break; // break in switch
                            }
                    }
                }
                catch (Exception ee)
                {
                    // An exception on one attribute is logged and the loop carries on with the
                    // next one.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(
                                ee,
                                node.Name);
                }
            }

            /// <subNodes>
            /// Go over all the sub-nodes
            /// </subNodes>
            foreach (XmlNode tempSubNode in node.ChildNodes)
            {
                try
                {
                    // Child names are matched without their namespace prefix, so uap3:Properties
                    // and Properties both reach the same case.
                    switch (tempSubNode.Name.Trim_NS())
                    {
                        /// <name>#comment</name>
                        /// Record Comment(s).
                        /// 
                        case "#comment":
                            {
                                // Comments are kept so CreateNode can write them back at the end
                                // of the element.
                                XmlCommentList.Add(Statics.StaticClass.FormatComment(tempSubNode.InnerText));
                                break; // break in switch
                            }

                        /// <name>Properties</name>
                        /// Properties.
                        case "Properties":
                            {
                                Properties thisProperties = new Properties(tempSubNode);
                                // A bad Properties child is left out of PropertiesList, so it is
                                // lost on write-out, but the parent is flagged.
                                if (thisProperties.IsBadEntry)
                                {
                                    /// <BadValue>
                                    /// The sub-node returned a bad result. Flag it.
                                    /// It's possible it logged the bad sub-nodes as well.
                                    /// </BadValue>
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                            node.Name, tempSubNode.Name,
                                            tempSubNode.InnerXml);
                                    break; // break in switch
                                }
                                PropertiesList.Add(thisProperties);
                                break; // break in switch
                            }

                        // Unknown child elements are logged but do not set IsBadEntry here, unlike
                        // unknown attributes. Whitespace or text nodes, if the document keeps
                        // them, also end up here.
                        default:
                            {
                                /// <UnknownElement>
                                /// Don't know what this is.
                                /// </UnknownElement>
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(
                                        node.Name, tempSubNode.Name);
                                break; // break in switch
                            }
                    }
                }
                catch (Exception ee)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(
                                ee,
                                node.Name);
                }
            }

            /// <requirements>
            /// Test requirements.
            /// </requirements>
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(
                        node.Name,
                        "Missing Requirements.",
                        node.InnerText);
            }
        }

        /// <summary>
        /// Test that all pre-requisites are fulfilled.
        /// </summary>
        /// <returns>
        /// Returns true if the numbers look correct, otherwise false
        /// </returns>
        private bool VerifyRequirements()
        {
            // Name is null when it was absent and also when its value was refused, since the field
            // started out null.
            if (Name == null)
            {
                return false;
            }

            if (Id == null)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
