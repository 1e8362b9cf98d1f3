using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap3
{
    /// <summary>
    /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-extension
    /// 
    /// AppService definition. Found in an Extension.
    ///   Parent: Extension/AppExtensions
    ///   Children: None
    /// </summary>
    [Serializable()]
    public class AppService
    {
        #region Private/Public Variables

        /// <summary>
        /// Set when the node read in had bad or unknown data.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appservice-name
        ///    type: AppServiceName
        /// 
        /// Example:
        /// "AppServiceCustomName"
        /// </summary>
        private string _Name = null;

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appservice-name
        /// This member type is ASCII-WindowsID Type
        /// 
        /// Type: ASCII-WindowsID
        /// A Windows App Identifier
        /// 
        /// ASCII version of WindowsID https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/appxmanifestschema/type-windowsid
        /// Similar to:
        ///          - https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/appx8.1schema/type-windowsid
        ///          - https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/type-windowsid
        ///                   
        /// </summary>
        private string _ServerName = null;
        #endregion

        #region Public methods

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appservice-name
        ///    type: AppServiceName
        /// 
        /// Example:
        /// "AppServiceCustomName"
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                /// <BadValue>
                /// If empty we have a validate,
                /// Otherwise we pass the original string on for debugging
                /// </BadValue>
                if (value == null || GeneralTypes.Statics.Validate_AppServiceName_String(value))
                {
                    // A refused value leaves the previous Name in place, which ReadInXmlNodeData
                    // detects by comparison.
                    _Name = value;
                }
                /* (do nothing, keep original) */
            }
        }

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appservice-servername
        /// This member type is ASCII-WindowsID Type
        /// 
        /// type: ASCII-WindowsID
        /// Example:
        /// "Microsoft.Wpf.SampleExplorer.AppServices_8wekyb3d8bbwe"
        /// </summary>
        public string ServerName
        {
            get
            {
                return _ServerName;
            }
            set
            {
                /// <BadValue>
                /// If empty we have a validate,
                /// Otherwise we pass the original string on for debugging
                /// </BadValue>
                if (value == null || GeneralTypes.Statics.Validate_AsciiWindowsId_String(value))
                {
                    // ServerName is checked against the ASCII-WindowsID rule; a refused value
                    // keeps the previous one.
                    _ServerName = value;
                }
                /* (do nothing, keep original) */
            }
        }

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-uap4-appservice
        /// [AppService Attribute] A bool representing whether more than one Windows
        /// App can utilize this service simultaneously.
        ///
        /// Written out in the uap4 namespace.
        /// </summary>
        public bool? SupportsMultipleInstances_uap4 { get; set; } = null;

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-supportsremotesystems
        /// [AppService Attribute] A bool indicating whether the app service may be exposed to remote systems.
        /// </summary>
        public bool? SupportsRemoteSystems { get; set; } = null;

        /// <summary>
        /// This list is for comments. We always read in the data (so we can report
        /// bad-data in the node).
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="node">
        /// If not null we read in the data. This is so you can construct
        /// an empty one vs. one based on the XmlNode.
        /// </param>
        public AppService(XmlNode node)
        {
            // Clear sets both nullable flags to null, so an instance built from null writes
            // neither attribute.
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
            IsBadEntry = false;

            XmlCommentList.Clear();

            Name = null;
            ServerName = null;
            SupportsMultipleInstances_uap4 = null;
            SupportsRemoteSystems = null;
        }
        
        /// <summary>
        /// Return a deep copy of this class/object/instance
        /// </summary>
        /// <returns></returns>
        public AppService DeepClone()
        {
            // The clone starts empty; comments and IsBadEntry are not copied.
            AppService nn = new AppService(null);

            if (_Name != null)
            {
                nn.Name = (string)_Name.Clone();
            }

            if (_ServerName != null)
            {
                nn.ServerName = (string)_ServerName.Clone();
            }

            // bool? is a value type, so plain assignment makes a full copy.
            nn.SupportsMultipleInstances_uap4 = SupportsMultipleInstances_uap4;
            nn.SupportsRemoteSystems = SupportsRemoteSystems;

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
            // AppService holds no clsid data, so both checks are always false.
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
            // Only the uap3 prefix is registered here; uap4 is added below only when
            // SupportsMultipleInstances is written.
            NameSpace thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNameSpace == null)
            {
                NameSpaceDefinitions.AddToList("uap3",
                                               DeclareNameSpace.uri);
                thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode retNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                                          thisNameSpace.Key, "AppService",
                                                          thisNameSpace.Value);

            if (Name != null)
            {
                /// <name>Name</name>
                /// 
                XmlAttribute tmpAttr1 = WriteManifestDoc.CreateAttribute("Name");
                tmpAttr1.Value = Name;
                retNode.Attributes.Append(tmpAttr1);
            }

            if (ServerName != null)
            {
                /// <name>ServerName</name>
                /// 
                XmlAttribute tmpAttr1 = WriteManifestDoc.CreateAttribute("ServerName");
                tmpAttr1.Value = ServerName;
                retNode.Attributes.Append(tmpAttr1);
            }

            // Only written when a value was read or set; null means the attribute was absent and
            // stays absent.
            if (SupportsMultipleInstances_uap4.HasValue)
            {
                /// <name>SupportsMultipleInstances_uap4</name>
                /// 
                NameSpace thisNameSpace1 = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
                if (thisNameSpace1 == null)
                {
                    NameSpaceDefinitions.AddToList("uap4",
                                                   Uap4.DeclareNameSpace.uri);
                    thisNameSpace1 = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
                }

                // Written with the uap4 prefix to match how the attribute is read, since Trim_NS
                // drops the prefix on read.
                XmlAttribute tmpAttr1 = WriteManifestDoc.CreateAttribute(thisNameSpace1.Key, "SupportsMultipleInstances",
                                                                         thisNameSpace1.Value);
                // bool.ToString gives "True" or "False", and XML schema booleans must be
                // lowercase, so the text is written as "true" or "false".
                tmpAttr1.Value = SupportsMultipleInstances_uap4.ToString().ToLower();
                retNode.Attributes.Append(tmpAttr1);
            }

            if (SupportsRemoteSystems.HasValue)
            {
                /// <name>SupportsRemoteSystems</name>
                /// 
                XmlAttribute tmpAttr1 = WriteManifestDoc.CreateAttribute("SupportsRemoteSystems");
                // Unprefixed and lowercase, like SupportsMultipleInstances but with no namespace.
                tmpAttr1.Value = SupportsRemoteSystems.ToString().ToLower();
                retNode.Attributes.Append(tmpAttr1);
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
                    // Prefixes are stripped, so uap4:SupportsMultipleInstances matches its case
                    // here.
                    switch (tempAttribute.Name.Trim_NS())
                    {
                        /// <name>Name</name>   (required)
                        ///
                        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appservice-name
                        ///    type: AppServiceName
                        /// 
                        /// Example: Name="AppServiceCustomName"
                        case "Name":
                            {
                                Name = tempAttribute.Value;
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

                        /// <name>ServerName</name>
                        /// 
                        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-appservice-servername
                        ///    type: ASCII-WindowsID
                        /// 
                        ///    Example:
                        ///    "Microsoft.Wpf.SampleExplorer.AppServices_8wekyb3d8bbwe"
                        case "ServerName":
                            {
                                ServerName = tempAttribute.Value;
                                if (!tempAttribute.Value.Equals(ServerName))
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

                        /// <name>SupportsMultipleInstances</name> 
                        /// 
                        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-uap4-appservice
                        /// [AppService Attribute] A bool representing whether more than one Windows App 
                        /// can utilize this service simultaneously.
                        case "SupportsMultipleInstances":
                            {
                                // There is no check after the conversion; how a value that is not
                                // a boolean is handled depends on Convert_To_Boolean, and a throw
                                // is caught below.
                                SupportsMultipleInstances_uap4 = tempAttribute.Value.Convert_To_Boolean();
                                break; // break in switch
                            }

                        /// <name>SupportsRemoteSystems</name> 
                        /// 
                        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/attribute-extension-supportsremotesystems
                        /// A boolean indicating whether an app extension may be exposed to remote systems.
                        /// For calling and being called by a fulltrust background task, the two components must use the same value for 
                        /// the AppExtension.SupportsRemoteSystems property. Default is false if not specified.
                        case "SupportsRemoteSystems":
                            {
                                SupportsRemoteSystems = tempAttribute.Value.Convert_To_Boolean();
                                break; // break in switch
                            }

                        // Unknown attributes are logged but do not set IsBadEntry here, unlike in
                        // AppExtension.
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
            // Only Name is required; ServerName may be absent.
            if (Name == null)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
