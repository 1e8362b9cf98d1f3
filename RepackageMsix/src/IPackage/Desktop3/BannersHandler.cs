/*
 * Models a BannersHandler element that carries a single required GUID in Clsid. The constructor
 * clears state and parses the node's attributes and comment children, setting IsBadEntry instead
 * of throwing. CreateNode writes the element back under the desktop3 namespace. The CLSID lookups
 * let a parent ask whether this element points at a given class id.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop3
{
    public class BannersHandler
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        private string _Clsid;

        #region Properties
        /// <summary>
        /// Stored without trimming, and only when the value is null or accepted by
        /// Validate_GUID_String. A rejected value is dropped and the previous one kept.
        /// </summary>
        public string Clsid
        {
            get { return _Clsid; }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_GUID_String(value))
                {
                    _Clsid = value;
                }
            }
        }
        #endregion

        #region Constructor
        public BannersHandler(XmlNode node)
        {
            Clear();

            if (node != null) { ReadInXmlNodeData(node); }
        }
        #endregion

        #region Zero This Class
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            this.Clsid = null;
        }
        #endregion

        #region DeepClone
        public BannersHandler DeepClone()
        {
            // Built from a null node, so it starts cleared; only Clsid is copied, through its
            // setter.
            BannersHandler dc = new BannersHandler(null);
            if (this._Clsid != null) { dc.Clsid = (string)_Clsid.Clone(); }
            return dc;
        }
        #endregion

        #region FindClsId
        /// <summary>
        /// Matches case-insensitively by lowering both sides, so upper-case and lower-case forms of
        /// the same GUID compare equal. Clsid is non-null on any entry that parsed without
        /// IsBadEntry, because VerifyRequirements requires it.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            if (Clsid.ToLower().Equals(clsid.ToLower())) { return true; }
            return false;
        }
        #endregion

        #region FindClsId
        /// <summary>
        /// This element only refers to a CLSID and never defines one, so this returns false for any
        /// input.
        /// </summary>
        public bool HasClsidDefinition(string clsid) { return false; }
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
                nameSpace.Key, "BannersHandler", nameSpace.Value);

            #region Attributes
            if (Clsid != null)
            {
                var Clsid = WriteManifestDoc.CreateAttribute("Clsid");
                Clsid.Value = this.Clsid;
                root.Attributes.Append(Clsid);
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
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case "Clsid":
                            {
                                // A value the GUID validator rejects leaves Clsid null. The
                                // mismatch check then logs it as a bad value, and
                                // VerifyRequirements later flags the entry again for the missing
                                // Clsid.
                                Clsid = attribute.Value;
                                if (!attribute.Value.Equals(Clsid))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(
                                        node.Name, attribute.Name, attribute.Value);
                                }
                            }
                            break;
                        // Any attribute besides Clsid is logged as unknown and flags the entry.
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
                    // Comments are kept; any other child node is logged as an unknown element.
                    if (childNode.Name == "#comment")
                    {
                        this.XmlCommentList.Add(
                            StaticClass.FormatComment(childNode.InnerText));
                    }
                    else
                    {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(
                            node.Name, childNode.Name);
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
            // Clsid is the only required value.
            if (Clsid == null) { return false; }
            return true;
        }
        #endregion

    }
}
