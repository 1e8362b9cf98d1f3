using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap3
{
    /// <summary>
    /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-extension
    /// 
    /// AppExtensionHost definition. Found in an Extension.
    ///   Parent: Extension/AppExtensions
    ///   Children: Name
    /// </summary>
    [Serializable()]
    public class AppExtensionHost
    {
        #region Private/Public Variables

        /// <summary>
        /// Set when the node read in had bad or unknown data.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// This list is for comments. We always read in the data (so we can report
        /// bad-data in the node).
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-extension-appextensionhost-name
        /// [InnerText is type: AppService]
        ///   A name to identify the extension. Maps to AppServiceDescription.Name.
        /// </summary>
        public List<string> NameList { get; set; } = new List<string>();

        #endregion

        #region Public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="node">
        /// If not null we read in the data. This is so you can construct
        /// an empty one vs. one based on the XmlNode.
        /// </param>
        public AppExtensionHost(XmlNode node)
        {
            // Clear runs first, so an instance built from null starts with no names and no
            // comments.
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
            NameList.Clear();
        }

        /// <summary>
        /// Return a deep copy of this class/object/instance
        /// </summary>
        /// <returns></returns>
        public AppExtensionHost DeepClone()
        {
            AppExtensionHost nn = new AppExtensionHost(null);

            // Only NameList is copied; IsBadEntry and the comments are not carried into the clone.
            foreach (string item in NameList)
            {
                nn.NameList.Add((string)item.Clone());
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
            // This element holds no clsid data, so the answer is always false.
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
        /// Create a node with all the data we parsed in and maintained.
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
            // Adds the uap3 prefix to the caller's namespace list if it is not already there; the
            // list is changed in place.
            NameSpace thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (thisNameSpace == null)
            {
                NameSpaceDefinitions.AddToList("uap3",
                                               DeclareNameSpace.uri);
                thisNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode retNode = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                                          thisNameSpace.Key, "AppExtensionHost",
                                                          thisNameSpace.Value);

            /// <Name>
            /// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-extension-appextensionhost-name
            /// [InnerText is type: AppService]
            /// A name to identify the extension. Maps to AppServiceDescription.Name.
            /// </Name>
            if (NameList != null)
            {
                // Each stored name becomes its own Name child in uap3, in the order it was read.
                foreach (string item in NameList)
                {
                    XmlNode subNode1 = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                                                    thisNameSpace.Key, "Name",
                                                                    thisNameSpace.Value);
                    // The text is assigned as InnerXml, not InnerText, so markup characters in a
                    // stored name are parsed as XML.
                    subNode1.InnerXml = item;
                    retNode.AppendChild(subNode1);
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
                    switch (tempAttribute.Name)
                    {
                        // Every attribute on this element counts as unknown, because no attribute
                        // cases are handled.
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
                    // Matched without the prefix, so Name children in any namespace land in the
                    // Name case.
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

                        /// <name>Name</name>
                        case "Name":
                            {
                                // The value is checked with the same longer AppServiceName rule
                                // used for AppExtension.Name.
                                string name = tempSubNode.Help_GetValueString();
                                if (!GeneralTypes.Statics.Validate_AppServiceNameLonger_String(name))
                                {
                                    /// <BadValue>
                                    /// Bad value. Record it and skip it.
                                    /// </BadValue>
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                            node.Name, tempSubNode.Name,
                                            tempSubNode.InnerXml);
                                    // A Name that fails validation is dropped and does not come
                                    // back on write-out, but the host is flagged bad.
                                    break; // break in switch
                                }

                                NameList.Add(name);
                                break; // break in switch
                            }

                        // Unknown child elements are only logged and do not set IsBadEntry.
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
            /// We don't need to check Name, the number of items is optional even
            /// if the node exists.

            return true;
        }
        #endregion
    }
}
