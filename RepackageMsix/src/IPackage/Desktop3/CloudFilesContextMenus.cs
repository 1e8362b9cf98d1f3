/*
 * Models a CloudFilesContextMenus element whose only content is a list of Verb children plus
 * comments. Parsing rejects every attribute and hands each Verb to CloudFilesContextMenus_Verb. A
 * verb is kept only if it parsed cleanly and fewer than 10,000 are already held; otherwise this
 * entry is flagged. CreateNode, DeepClone and the CLSID lookups all walk that single list.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop3
{
    public class CloudFilesContextMenus
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Holds, in source order, only Verb children that parsed without IsBadEntry, up to 10,000
        /// entries.
        /// </summary>
        public List<CloudFilesContextMenus_Verb> CloudFilesContextMenus_VerbList { get; set; } = new List<CloudFilesContextMenus_Verb>();

        #region Constructor
        public CloudFilesContextMenus(XmlNode node)
        {
            // Clearing first leaves a null-node instance empty, which DeepClone uses as its
            // starting point.
            Clear();

            if (node != null) { ReadInXmlNodeData(node); }
        }
        #endregion

        #region Zero This Class
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            CloudFilesContextMenus_VerbList.Clear();
        }
        #endregion

        #region DeepClone
        public CloudFilesContextMenus DeepClone()
        {
            // Only the verb list is copied, each verb through its own DeepClone. Comments and
            // IsBadEntry stay cleared in the copy.
            CloudFilesContextMenus dc = new CloudFilesContextMenus(null);
            foreach (var item in this.CloudFilesContextMenus_VerbList)
            { dc.CloudFilesContextMenus_VerbList.Add(item.DeepClone()); }
            return dc;
        }
        #endregion

        #region FindClsId
        /// <summary>
        /// Asks each verb in list order, returning true at the first match and false for an empty
        /// list.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (var item in CloudFilesContextMenus_VerbList)
            {
                if (item.HasClsidReference(clsid)) { return true; }
            }
            return false;
        }
        #endregion

        #region FindClsId
        /// <summary>
        /// Same walk as HasClsidReference, but asks each verb whether it defines the id.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (var item in CloudFilesContextMenus_VerbList)
            {
                if (item.HasClsidDefinition(clsid)) { return true; }
            }
            return false;
        }
        #endregion

        #region Write Data Out
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Finds the desktop3 namespace by URI, or registers it under the prefix "desktop3" and
            // looks it up again.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (nameSpace == null)
            {
                NameSpaceDefinitions.AddToList("desktop3", DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode root = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                nameSpace.Key, "CloudFilesContextMenus", nameSpace.Value);

            #region Child Elements
            // Verbs are written in list order and followed by the stored comments, so a comment
            // between verbs in the source ends up after all of them.
            if (CloudFilesContextMenus_VerbList != null)
            {
                foreach (var item in this.CloudFilesContextMenus_VerbList)
                {
                    var childNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    root.AppendChild(childNode);
                }
            }
            #endregion

            #region Comments
            if (this.XmlCommentList != null)
            {
                foreach (string item in this.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    root.AppendChild(comment);
                }
            }
            #endregion

            return root;
        }
        #endregion

        #region Constructor Helpers
        private void ReadInXmlNodeData(XmlNode node)
        {
            #region Process Attribute Elements
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // The switch has only a default branch, so every attribute on this element is
                    // logged as unknown and flags the entry.
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(
                                    attribute.Name, attribute.Value, node.Name);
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
            #endregion

            #region Process Child Elements
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case "#comment":
                            {
                                this.XmlCommentList.Add(
                                    StaticClass.FormatComment(childNode.InnerText));
                            }
                            break;
                        case "Verb":
                            {
                                // Parsing and validation of the verb happen in
                                // CloudFilesContextMenus_Verb; this code only reads the verb's
                                // IsBadEntry.
                                var _temp = new CloudFilesContextMenus_Verb(childNode);
                                // A bad verb is dropped before the cap is checked, so rejected
                                // verbs never use a slot. Example: with 9,999 kept verbs the next
                                // good one is added; with 10,000 kept, it falls through to the
                                // next branch.
                                if (_temp.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, childNode.Name, childNode.InnerText);
                                }
                                else if (CloudFilesContextMenus_VerbList.Count() < 10000)
                                {
                                    CloudFilesContextMenus_VerbList.Add(_temp);
                                }
                                else
                                {
                                    // The over-cap verb is discarded and logged with "Too many
                                    // entries." in place of its inner text.
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, childNode.Name, "Too many entries.");
                                }
                            }
                            break;
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(
                                    node.Name, childNode.Name);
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
            #endregion

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(
                    node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        #endregion

        #region VerifyRequirements
        private bool VerifyRequirements()
        {
            // Always true: the element has no required attribute, and an empty verb list is
            // accepted.
            return true;
        }
        #endregion

    }
}
