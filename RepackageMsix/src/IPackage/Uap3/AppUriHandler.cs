using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap3
{
    /// <summary>
    /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-extension
    /// [AppUriHandler]
    ///   Defines an AppUriHandler extension to register your app as the protocol handler for the URI scheme.
    ///   Parent: AppExtension
    ///   Children: Hosts    
    /// </summary>
    [Serializable()]
    public class AppUriHandler
    {
        #region Private/Public Variables

        /// <summary>
        /// Set when the node read in had bad or unknown data.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/desktop2/attribute-extension-appuri/parameters
        /// [Desktop2]
        /// Optional.
        ///   type: CString
        /// One or more parameters to use when launching your win32 FullTrustProcessLauncher or ProcessLauncher.exe program. Use this to pass additional argument information to your program.
        /// </summary>
        private string _Parameters_Desktop2 = null;

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/uap7/element-uap7-appurihandler
        /// [uap7]
        /// Name of the AppUriHandler extension or AppExtension.
        ///   type: NonEmptyStringType[minLength=1]
        /// </summary>
        private string _Name_Uap7 = null;

        /// <summary>
        /// This list is for comments. We always read in the data (so we can report
        /// bad-data in the node).
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// A list of Hosts (version 1 - version 4).
        /// 
        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-extension-appurihandler-hosts
        /// </summary>
        public List<Uap3.Host> Hosts_Uap3 { get; set; } = new List<Host>();

        
        /// <summary>
        /// A list of Hosts (version 5).
        ///
        /// https://learn.microsoft.com/en-us/uwp/schemas/uap5/element-uap5-appurihandler
        /// </summary>        
        public List<Uap5.Host> Hosts_Uap5 { get; set; } = new List<Uap5.Host>();

        #endregion

        #region Public methods

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/desktop2/attribute-extension-appuri/parameters
        /// [Desktop2]
        /// Optional.
        ///   type: CString
        /// One or more parameters to use when launching your win32 FullTrustProcessLauncher or ProcessLauncher.exe program. Use this to pass additional argument information to your program.
        /// </summary>
        public string Parameters_Desktop2
        {
            get
            {
                return _Parameters_Desktop2;
            }
            set
            {
                /// <BadValue>
                /// If empty we have a validate,
                /// Otherwise we pass the original string on for debugging
                /// </BadValue>
                if (value == null || GeneralTypes.Statics.Validate_Parameters_String(value))
                {
                    // Parameters is checked with the parameters rule; a refused value keeps the
                    // previous one.
                    _Parameters_Desktop2 = value;
                }
                /* (do nothing, keep original) */
            }
        }

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/uap7/element-uap7-appurihandler
        /// [uap7]
        /// Name of the AppUriHandler extension or AppExtension.
        ///   type: NonEmptyStringType[minLength=1]
        /// </summary>
        public string Name_Uap7
        {
            get
            {
                return _Name_Uap7;
            }
            set
            {
                /// <BadValue>
                /// If empty we have a validate,
                /// Otherwise we pass the original string on for debugging
                /// </BadValue>
                if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    // The uap7 Name must not be empty; a refused value keeps the previous one.
                    _Name_Uap7 = value;
                }
                /* (do nothing, keep original) */
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="node">
        /// If not null we read in the data. This is so you can construct
        /// an empty one vs. one based on the XmlNode.
        /// </param>
        public AppUriHandler(XmlNode node)
        {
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
            // Both Host lists are emptied, so the uap3 and uap5 hosts are cleared together.
            IsBadEntry = false;

            XmlCommentList.Clear();

            Parameters_Desktop2 = null;
            Name_Uap7 = null;

            Hosts_Uap3.Clear();
            Hosts_Uap5.Clear();
        }

        /// <summary>
        /// Return a deep copy of this class/object/instance
        /// </summary>
        /// <returns></returns>
        public AppUriHandler DeepClone()
        {
            // The clone starts empty; comments and IsBadEntry are not copied.
            AppUriHandler nn = new AppUriHandler(null);
            if (_Parameters_Desktop2 != null)
            {
                nn.Parameters_Desktop2 = (string)_Parameters_Desktop2.Clone();
            }

            if (_Name_Uap7 != null)
            {
                nn.Name_Uap7 = (string)_Name_Uap7.Clone();
            }

            // Each Host is deep-cloned rather than shared, so changes to the copy do not reach
            // this instance.
            foreach (Host item in Hosts_Uap3)
            {
                nn.Hosts_Uap3.Add(item.DeepClone());
            }

            foreach (Uap5.Host item in Hosts_Uap5)
            {
                nn.Hosts_Uap5.Add(item.DeepClone());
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
            // The element is always uap3; desktop2, uap7 and uap5 are declared only when their
            // data is present.
            NameSpace thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNameSpace == null)
            {
                NameSpaceDefinitions.AddToList("uap3",
                                               DeclareNameSpace.uri);
                thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode retNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                                          thisNameSpace.Key, "AppUriHandler",
                                                          thisNameSpace.Value);

            if (Parameters_Desktop2 != null)
            {
                /// <name>Parameters_Desktop2</name>
                /// 
                NameSpace thisNameSpace1 = NameSpaceDefinitions.FindByUrl(Desktop2.DeclareNameSpace.uri);
                if (thisNameSpace1 == null)
                {
                    NameSpaceDefinitions.AddToList("desktop2",
                                                   Desktop2.DeclareNameSpace.uri);
                    thisNameSpace1 = NameSpaceDefinitions.FindByUrl(Desktop2.DeclareNameSpace.uri);
                }

                XmlAttribute tmpAttr1 = WriteManifestDoc.CreateAttribute(thisNameSpace1.Key, "Parameters",
                                                                         thisNameSpace1.Value);
                tmpAttr1.Value = Parameters_Desktop2;
                retNode.Attributes.Append(tmpAttr1);
            }

            if (Name_Uap7 != null)
            {
                /// <name>Name_Uap7</name>
                /// 
                NameSpace thisNameSpace2 = NameSpaceDefinitions.FindByUrl(Uap7.DeclareNameSpace.uri);
                if (thisNameSpace2 == null)
                {
                    NameSpaceDefinitions.AddToList("uap7",
                                                   Uap7.DeclareNameSpace.uri);
                    thisNameSpace2 = NameSpaceDefinitions.FindByUrl(Uap7.DeclareNameSpace.uri);
                }

                XmlAttribute tmpAttr1 = WriteManifestDoc.CreateAttribute(thisNameSpace2.Key, "Name",
                                                                         thisNameSpace2.Value);
                tmpAttr1.Value = Name_Uap7;
                retNode.Attributes.Append(tmpAttr1);
            }

            // uap3 hosts are written before uap5 hosts, so any interleaving from the source
            // document is lost.
            if (Hosts_Uap3 != null)
            {
                foreach (Host item in Hosts_Uap3)
                {
                    XmlNode subNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    retNode.AppendChild(subNode);
                }
            }

            // The list is never null, so uap5 is declared even when Hosts_Uap5 is empty.
            if (Hosts_Uap5 != null)
            {
                if (NameSpaceDefinitions.FindByUrl(Uap5.DeclareNameSpace.uri) == null)
                {
                    NameSpaceDefinitions.AddToList("uap5",
                                                   Uap5.DeclareNameSpace.uri);
                    // The result is not kept; Uap5.Host.CreateNode is given the same namespace
                    // list and does its own lookup.
                    NameSpaceDefinitions.FindByUrl(Uap5.DeclareNameSpace.uri);
                }

                foreach (Uap5.Host item in Hosts_Uap5)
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
                    // With the prefix stripped, both desktop2:Parameters and uap7:Name match here
                    // no matter which prefix they actually carried.
                    switch (tempAttribute.Name.Trim_NS())
                    {
                        /// <name>Parameters_Desktop2</name> 
                        /// 
                        /// https://learn.microsoft.com/en-us/uwp/schemas/desktop2/attribute-extension-appuri/parameters
                        /// 
                        /// [Desktop2] Parameters:
                        /// Optional.
                        /// type: CString
                        /// 
                        /// One or more parameters to use when launching your
                        /// win32 FullTrustProcessLauncher or ProcessLauncher.exe
                        /// program. Use this to pass additional argument information
                        /// to your program.
                        case "Parameters":
                            {
                                Parameters_Desktop2 = tempAttribute.Value;
                                if (!tempAttribute.Value.Equals(Parameters_Desktop2))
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

                        /// <name>Name_Uap7</name> 
                        /// 
                        /// https://learn.microsoft.com/en-us/uwp/schemas/uap7/element-uap7-appurihandler
                        /// 
                        /// [uap7]
                        /// Name of the AppUriHandler extension or AppExtension.
                        ///   type: NonEmptyStringType[minLength=1]
                        case "Name":
                            {
                                // Any attribute that trims to "Name" is stored as the uap7 Name
                                // and is written back under the uap7 prefix.
                                Name_Uap7 = tempAttribute.Value;
                                if (!tempAttribute.Value.Equals(Name_Uap7))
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

                        // Unknown attributes are logged only and do not flag the entry.
                        default:
                            {
                                /// <UnknownAttribute>
                                /// Don't know what this is.
                                /// </UnknownAttribute>
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(
                                        tempAttribute.Name,
                                        tempAttribute.Value, node.Name);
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

            /// <subNodes>
            /// Go over all the sub-nodes
            /// </subNodes>
            foreach (XmlNode tempSubNode in node.ChildNodes)
            {
                try
                {
                    switch (tempSubNode.Name.Trim_NS())
                    {
                        /// <name>#comment</name>
                        /// Record Comment(s).
                        /// 
                        case "#comment":
                            {
                                XmlCommentList.Add(Statics.StaticClass.FormatComment(tempSubNode.InnerText));
                                break; // break in switch
                            }

                        /// <name>Host</name>
                        case "Host":
                            {
                                /// <NameSpaceHelpWorkaround>
                                /// Host exists in more than one namespace. Detect which
                                /// namespace the node itself was written in by its prefix.
                                /// Without a prefix it is read as a uap3 Host.
                                /// </NameSpaceHelpWorkaround>
                                string[] tempStrings = tempSubNode.Name.Split(new char[] { ':' });

                                // Only the "prefix:Host" form splits into exactly two parts; a
                                // bare Host gives one part and falls through to the uap3 path
                                // below.
                                if (tempStrings.Count() == 2)
                                {
                                    string cousinUap3 = Uap3.DeclareNameSpace.prefix;
                                    string cousinUap5 = Uap5.DeclareNameSpace.prefix;

                                    // The prefix is lowercased before comparison, so "UAP5:Host"
                                    // counts as uap5; this assumes the declared prefixes are
                                    // lowercase.
                                    if (tempStrings[0].ToLower().Equals(cousinUap3))
                                    {
                                        // The source node is passed on unchanged; Host parses its
                                        // own content.
                                        Uap3.Host thisHost = new Uap3.Host(tempSubNode);
                                        if (thisHost.IsBadEntry)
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
                                        Hosts_Uap3.Add(thisHost);
                                        break; // break in switch
                                    }
                                    else if (tempStrings[0].ToLower().Equals(cousinUap5))
                                    {
                                        Uap5.Host thisHost = new Uap5.Host(tempSubNode);
                                        if (thisHost.IsBadEntry)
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
                                        Hosts_Uap5.Add(thisHost);
                                        break; // break in switch
                                    }

                                    /// <UnknownElement>
                                    /// Don't know what this is.
                                    /// </UnknownElement>
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                            node.Name, tempSubNode.Name,
                                            tempSubNode.InnerXml);
                                    // Leaves the switch so the unprefixed fallback below is not
                                    // also run for this node.
                                    break; // break in switch

                                }

                                // Reached only when there is no prefix, in which case the node is
                                // read as a uap3 Host by default.
                                Uap3.Host tempHost = new Uap3.Host(tempSubNode);
                                if (tempHost.IsBadEntry)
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
                                Hosts_Uap3.Add(tempHost);
                                break; // break in switch
                            }

                        // Unknown child elements are logged but do not flag the entry.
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
            // Every attribute and Host list here is optional, so any AppUriHandler passes this
            // check.
            return true;
        }
        #endregion
    }
}
